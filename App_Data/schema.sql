-- The members: UserName is also the member's domain name. User ID 0 stands for the site itself.
CREATE TABLE Users (
    UserID INTEGER PRIMARY KEY,
    UserName TEXT NOT NULL UNIQUE,
    DisplayName TEXT NOT NULL,
    UserType INTEGER NOT NULL DEFAULT 1,
    IsMemberAdministrator INTEGER NOT NULL DEFAULT 0,
    UsableRMBMoney REAL NOT NULL DEFAULT 0
);

-- The trade records; UserID is the record's owner.
CREATE TABLE TradeRecords (
    TradeID INTEGER PRIMARY KEY,
    UserID INTEGER NOT NULL,
    OrderNumber TEXT NOT NULL UNIQUE,
    Subject TEXT,
    Body TEXT,
    TradeDescription TEXT,
    Buyer TEXT,
    BuyerUserID INTEGER NOT NULL,
    BuyerPayAccount TEXT,
    Seller TEXT,
    SellerUserID INTEGER NOT NULL,
    SellerPayAccount TEXT,
    Number INTEGER NOT NULL,
    Price REAL NOT NULL,
    PayType INTEGER NOT NULL,
    TradeType INTEGER NOT NULL,
    TradeStatus INTEGER NOT NULL,
    CreateDate TEXT NOT NULL
);
