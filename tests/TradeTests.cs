/*
 * Drives the running site over HTTP and checks the trade pages: who may open them, deposits,
 * withdrawals, and the trade list's order, filters and pages. All tests of the class share one
 * SiteFixture, and so one site process and database, which is why each test signs up members under
 * names of its own. Results are checked against stored rows through SiteFixture.Sql and against
 * the returned HTML through regular expressions.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    public class TradeTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public TradeTests(SiteFixture site) { this.site = site; }

        private long Count(string where, params object[] values)
        {
            // SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long.
            return (long)site.Sql("SELECT COUNT(*) FROM TradeRecords WHERE " + where, values);
        }

        [Fact]
        public void TradePagesAreOpenToTheOwnerAndMemberAdministratorsOnly()
        {
            site.AddMember("owner");
            site.AddMember("other");
            // The third argument makes this member an administrator of members, who may open
            // another member's trade list.
            site.AddMember("manager", 0, 1);
            Assert.Equal(HttpStatusCode.OK, new Browser(site).SignIn("owner").Get("/ManageTradeRecords.aspx?UserDomainName=owner"));
            Assert.Equal(HttpStatusCode.OK, new Browser(site).SignIn("manager").Get("/ManageTradeRecords.aspx?UserDomainName=owner"));

            Browser other = new Browser(site).SignIn("other");
            // A refused request comes back as a server error whose page carries the
            // SBExceptionType's name; DrawMoney without UserDomainName names no domain.
            Assert.Equal(HttpStatusCode.InternalServerError, other.Get("/ManageTradeRecords.aspx?UserDomainName=owner"));
            Assert.Contains("Authority_Groups", other.Html);
            Assert.Equal(HttpStatusCode.InternalServerError, other.Get("/DrawMoney.aspx"));
            Assert.Contains("UserDomainNotFound", other.Html);
        }

        [Fact]
        public void DepositStoresAnUnpaidRechargeAndSendsTheMemberToTheGateway()
        {
            int userID = site.AddMember("depositor");
            Browser browser = new Browser(site).SignIn("depositor");
            browser.Get("/DepositMoney.aspx?UserDomainName=depositor");
            // Only 50 reaches the gateway; the single stored row below shows the zero, negative
            // and empty sums stored nothing. The .x and .y fields post an image button's click.
            foreach (string sum in new[] { "0", "-5", "", "50" })
                Assert.Equal(HttpStatusCode.OK, browser.Post("TradeSum", sum, "DepositImageButton.x", "5", "DepositImageButton.y", "5"));

            Assert.Contains("/stubs/PayGateway.aspx", browser.Url);
            Assert.Contains("金额：50", browser.Html);
            string orderNumber = Regex.Match(browser.Html, "订单号：(\\w+)").Groups[1].Value;
            Assert.Equal(1, Count("UserID = @p0", userID));
            // A recharge (TradeType 1) left unpaid (TradeStatus 1), with the member as buyer and
            // seller ID 0.
            Assert.Equal(1, Count("OrderNumber = @p0 AND TradeType = 1 AND TradeStatus = 1 AND Price = 50 AND BuyerUserID = @p1 AND SellerUserID = 0", orderNumber, userID));
        }

        [Fact]
        public void DrawMoneyChecksAmountAccountAndBalance()
        {
            int userID = site.AddMember("drawer", 35.5);
            Browser browser = new Browser(site).SignIn("drawer");
            browser.Get("/DrawMoney.aspx?UserDomainName=drawer");
            Assert.Contains("35.50", browser.Html);
            // A sum above the balance and an empty sum both get the range message, whose upper end
            // is the balance with two decimals.
            foreach (string sum in new[] { "50", "" })
            {
                browser.Post("TradeSum", sum, "SellerPayAccount", "drawer@example.com", "DrawMoneyButton", "");
                Assert.Contains("范围为：10-35.50</span>", browser.Html);
            }
            browser.Post("TradeSum", "20", "SellerPayAccount", "drawer at example", "DrawMoneyButton", "");
            Assert.Contains("请输入正确的支付宝账户</span>", browser.Html);
            // Neither the range errors nor the bad account stored a row.
            Assert.Equal(0, Count("UserID = @p0", userID));

            browser.Post("TradeSum", "20", "SellerPayAccount", "drawer@example.com", "DrawMoneyButton", "");
            Assert.Contains("statusMessage success", browser.Html);
            // A withdrawal (TradeType 2), unpaid, with the member as seller, buyer ID 0 and the
            // account stored.
            Assert.Equal(1, Count("UserID = @p0 AND TradeType = 2 AND TradeStatus = 1 AND Price = 20 AND BuyerUserID = 0 AND SellerUserID = @p0 AND SellerPayAccount = 'drawer@example.com'", userID));

            // Below 10 the button is rendered disabled with its own message; a zero balance gets
            // another.
            site.AddMember("poor", 5);
            browser.SignIn("poor").Get("/DrawMoney.aspx?UserDomainName=poor");
            Assert.Matches("disabled=\"disabled\"[^>]*DrawMoneyButton", browser.Html);
            Assert.Contains("余额少于10元", browser.Html);
            site.AddMember("broke", 0);
            browser.SignIn("broke").Get("/DrawMoney.aspx?UserDomainName=broke");
            Assert.Contains("没有人民币余额", browser.Html);
        }

        /// <summary>
        /// A member with recharges (bought) and withdrawals (sold), one a day, the newest last; the order numbers
        /// start with the member's name.
        /// </summary>
        private Browser Trader(string userName)
        {
            int userID = site.AddMember(userName);
            // Each entry is label, TradeType (1 recharge, 2 withdrawal) and TradeStatus; recharges
            // make the member buyer with seller 0, withdrawals the reverse, and each row is dated
            // a day after the previous.
            string[] records = { "R-NOTPAY 1 1", "R-SUCCESS 1 4", "W-NOTPAY 2 1", "W-NOTRECIEVE 2 3", "W-CANCEL 2 5", "R-FAILED 1 6" };
            for (int i = 0; i < records.Length; i++)
            {
                string[] record = records[i].Split(' ');
                bool recharge = record[1] == "1";
                site.Sql("INSERT INTO TradeRecords (UserID, OrderNumber, Subject, Buyer, BuyerUserID, Seller, SellerUserID, Number, Price, PayType, TradeType, TradeStatus, CreateDate) VALUES (@p0, @p1, @p2, @p3, @p4, 'Site', @p5, 1, 10, 1, @p6, @p7, @p8)",
                    userID, userName + ":" + record[0], "Subject of " + record[0], recharge ? userName : "Site", recharge ? userID : 0, recharge ? 0 : userID,
                    record[1], record[2], "2026-12-0" + (i + 1));
            }
            return new Browser(site).SignIn(userName);
        }

        private static string Orders(Browser browser)
        {
            // Takes from each order-number cell the text after the colon, that is the label, in
            // page order.
            return string.Join(" ", Regex.Matches(browser.Html, "OrderNumber_\\d+\">[^:<]*:([^<]*)").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void TradeListFillsEachRowNewestFirst()
        {
            Browser browser = Trader("trader");
            browser.Get("/ManageTradeRecords.aspx?UserDomainName=trader");
            Assert.Equal("R-FAILED W-CANCEL W-NOTRECIEVE W-NOTPAY R-SUCCESS R-NOTPAY", Orders(browser));
            string row = Regex.Match(browser.Html, "<tr class=\"tradeRecord\">(?:(?!</tr>).)*R-NOTPAY.*?</tr>", RegexOptions.Singleline).Value;
            // The unpaid recharge row: its type name, the icon of PayType 1, seller Site, the
            // subject cut to 16 characters, price 10, status text, date and a gateway link.
            Assert.Matches("<td>账户充值</td>.*icon_alipay16.gif.*TradeToUser_\\d+\">Site</a>.*>Subject of R-NOT</a>.*<td>10</td>.*等待我去付款.*2026-12-01.*PayGateway.aspx", row.Replace("\n", ""));
            // Of the six rows only that one gets a gateway link; the unpaid withdrawal gets none.
            Assert.Single(Regex.Matches(browser.Html, "PayGateway.aspx"));
            Assert.Contains("等待示例站点确认收货", browser.Html.Substring(browser.Html.IndexOf("W-NOTRECIEVE")));
        }

        [Fact]
        public void TradeListNarrowsByTypeAndStatusGroup()
        {
            Browser browser = Trader("grouper");
            // Each entry is the query, then the labels expected newest first. Example:
            // TradeStatusGroup=1 means statuses 1, 2 and 3, which match W-NOTRECIEVE, W-NOTPAY and
            // R-NOTPAY.
            string[] groups =
            {
                "TradeTypeGroup=1 R-FAILED R-SUCCESS R-NOTPAY", "TradeTypeGroup=2 W-CANCEL W-NOTRECIEVE W-NOTPAY",
                "TradeStatusGroup=1 W-NOTRECIEVE W-NOTPAY R-NOTPAY", "TradeStatusGroup=2 R-SUCCESS",
                "TradeStatusGroup=3 R-FAILED W-CANCEL", "TradeTypeGroup=1&TradeStatusGroup=1 R-NOTPAY"
            };
            foreach (string group in groups)
            {
                string query = group.Split(' ')[0];
                browser.Get("/ManageTradeRecords.aspx?UserDomainName=grouper&" + query);
                Assert.Equal(group.Substring(query.Length + 1), Orders(browser));
                // The toolbar is hidden for underway trades of no type group only.
                Assert.Equal(query != "TradeStatusGroup=1", browser.Html.Contains("AllTradeButton"));
            }

            // The postback starts from the last address visited, type group 1 and status group 1;
            // the button keeps the type group and sets status group 2.
            browser.Post("__EVENTTARGET", "FinishedTradeButton");
            Assert.EndsWith("?UserDomainName=grouper&TradeTypeGroup=1&TradeStatusGroup=2", browser.Url);
            Assert.Equal("R-SUCCESS", Orders(browser));
            browser.Post("__EVENTTARGET", "AllTradeButton");
            // All drops the status group, as PayUrls.ManageTradeRecords does for a status group
            // below 1.
            Assert.EndsWith("?UserDomainName=grouper&TradeTypeGroup=1", browser.Url);
            Assert.Equal("R-FAILED R-SUCCESS R-NOTPAY", Orders(browser));
        }

        [Fact]
        public void TradeListPagerFillsTheNextPage()
        {
            Browser browser = Trader("pages");
            // Copies the six rows with "-OLD" appended and an earlier shared date, giving twelve
            // rows, more than the default page of 10.
            site.Sql("INSERT INTO TradeRecords (UserID, OrderNumber, Subject, Buyer, BuyerUserID, Seller, SellerUserID, Number, Price, PayType, TradeType, TradeStatus, CreateDate) SELECT UserID, OrderNumber || '-OLD', Subject, Buyer, BuyerUserID, Seller, SellerUserID, Number, Price, PayType, TradeType, TradeStatus, '2026-11-01' FROM TradeRecords WHERE OrderNumber LIKE 'pages:%'");
            browser.Get("/ManageTradeRecords.aspx?UserDomainName=pages&TradeTypeGroup=0");
            Assert.Equal(10, Orders(browser).Split(' ').Length);

            // HtmlDecode undoes the &amp; that the pager's attribute encoding wrote; the link
            // keeps the address's other values and adds PageIndex.
            string next = WebUtility.HtmlDecode(Regex.Match(browser.Html, "href=\"([^\"]*PageIndex=2)\"").Groups[1].Value);
            Assert.Equal("/ManageTradeRecords.aspx?UserDomainName=pages&TradeTypeGroup=0&PageIndex=2", next);
            browser.Get(next);
            // The copies share one date, so TradeID DESC orders them, and the last two are the
            // copies of the first two rows inserted.
            Assert.Equal("R-SUCCESS-OLD R-NOTPAY-OLD", Orders(browser));
        }
    }
}
