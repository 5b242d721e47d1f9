/*
 * Defines a trade record and the numbered kinds it carries: pay channel, trade type, status, and
 * the type and status groups that narrow a trade list. A record gets its owner, creation time and
 * order number when it is constructed. Its sum is computed from price and count, not stored.
 */
using System;

namespace SpaceBuilder.Pay.Account
{
    /// <summary>
    /// The numbers of PayType, TradeStatus and TradeType are what TradeRecords writes and reads
    /// back, so renumbering one changes the meaning of rows already stored.
    /// </summary>
    public enum PayType
    {
        Alipay = 1,
        Inside = 2
    }

    public enum TradeStatus
    {
        NotPay = 1,
        NotDeliver = 2,
        NotRecieve = 3,
        Success = 4,
        Cancel = 5,
        Failed = 6
    }

    public enum TradeType
    {
        Recharge = 1,
        DrawMoney = 2,
        PostIncore = 3,
        BuyService = 4,
        SellService = 5
    }

    /// <summary>
    /// Group values arrive as numbers in the trade list's address; Default (0) puts no condition on
    /// the list.
    /// </summary>
    public enum TradeTypeGroup
    {
        Default = 0,
        Buy = 1,
        Sell = 2
    }

    public enum TradeStatusGroup
    {
        Default = 0,
        Underway = 1,
        Finished = 2,
        Closed = 3
    }

    /// <summary>
    /// A trade of a member (the record's owner) with the site or another member.
    /// </summary>
    public class TradeRecord
    {
        /// <summary>
        /// A new record of that owner, with a unique order number made now.
        /// </summary>
        public TradeRecord(int userID)
        {
            UserID = userID;
            CreateDate = DateTime.Now;
            // Fourteen digits of local time followed by the first ten hex digits of a new GUID, 24
            // characters in all; rows read back overwrite it with the stored value.
            OrderNumber = CreateDate.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        public int UserID { get; private set; }
        public string OrderNumber { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string TradeDescription { get; set; }
        public string Buyer { get; set; }
        public int BuyerUserID { get; set; }
        public string BuyerPayAccount { get; set; }
        public string Seller { get; set; }
        public int SellerUserID { get; set; }
        public string SellerPayAccount { get; set; }
        public int Number { get; set; }
        public float Price { get; set; }
        /// <summary>
        /// Example: Price 12.5 and Number 2 give 25.
        /// </summary>
        public float TradeSum { get { return Price * Number; } }
        public PayType PayType { get; set; }
        public TradeType TradeType { get; set; }
        public TradeStatus TradeStatus { get; set; }
        public DateTime CreateDate { get; set; }

        public string TradeTypeName
        {
            get
            {
                switch (TradeType)
                {
                    case TradeType.Recharge: return "账户充值";
                    case TradeType.DrawMoney: return "账户提现";
                    case TradeType.PostIncore: return "帖子交易";
                    case TradeType.BuyService: return "购买服务";
                    case TradeType.SellService: return "出售服务";
                    // Any number outside the five types, such as one read from an unexpected row,
                    // gives an empty name.
                    default: return string.Empty;
                }
            }
        }
    }
}
