/*
 * Stores trade records, reads one filtered page of a member's records, and builds the addresses of
 * the pay gateway and the trade list. Each call opens its own connection through Database, passes
 * values as @p0, @p1, ... in order, and stores enums as their numbers. GetTradeRecords takes a
 * TradeQuery, which picks up the request's page number when built, and returns the page with the
 * count of all matching rows, which the Pager needs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Web;
using SpaceBuilder.Components;
using SpaceBuilder.Extendable;
using TunyNet.Data.Utils;

namespace SpaceBuilder.Pay.Account
{
    public class TradeQuery
    {
        private int pageSize = 10;
        /// <summary>
        /// Read while the object is built, so a TradeQuery needs a current request; a missing or
        /// non-numeric PageIndex gives 1.
        /// </summary>
        private int pageIndex = SBContext.Current.GetIntFromQueryString("PageIndex", 1);

        public int UserID { get; set; }
        public TradeTypeGroup TradeTypeGroup { get; set; }
        public TradeStatusGroup TradeStatusGroup { get; set; }
        public int PageSize { get { return pageSize; } set { pageSize = value; } }

        /// <summary>
        /// The page, from 1; by default the one the Pager's links carry in the request's address.
        /// </summary>
        public int PageIndex { get { return pageIndex; } set { pageIndex = value; } }
    }

    /// <summary>
    /// The trade records table.
    /// </summary>
    public static class TradeRecords
    {
        private const string Columns = "UserID, OrderNumber, Subject, Body, TradeDescription, Buyer, BuyerUserID, BuyerPayAccount, Seller, SellerUserID, SellerPayAccount, Number, Price, PayType, TradeType, TradeStatus, CreateDate";

        public static void CreateTradeRecord(TradeRecord tradeRecord)
        {
            using (DbConnection connection = Database.Open())
            {
                // The date goes in as year-first text of fixed width, so sorting the column as
                // text follows time.
                Database.Command(connection, "INSERT INTO TradeRecords (" + Columns + ") VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16)",
                    tradeRecord.UserID, tradeRecord.OrderNumber, tradeRecord.Subject, tradeRecord.Body, tradeRecord.TradeDescription,
                    tradeRecord.Buyer, tradeRecord.BuyerUserID, tradeRecord.BuyerPayAccount, tradeRecord.Seller, tradeRecord.SellerUserID,
                    tradeRecord.SellerPayAccount, tradeRecord.Number, tradeRecord.Price, (int)tradeRecord.PayType, (int)tradeRecord.TradeType,
                    (int)tradeRecord.TradeStatus, tradeRecord.CreateDate.ToString("yyyy-MM-dd HH:mm:ss")).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The query's page of its user's records, newest first. Buy holds the records whose owner is the buyer,
        /// Sell those whose owner is the seller; Underway the unfinished statuses, Finished the successful, Closed
        /// the cancelled and failed. Default, or a group with no rule, holds all.
        /// </summary>
        public static PagingDataSet<TradeRecord> GetTradeRecords(TradeQuery query)
        {
            // @p0 is always the owner; the type group's condition compares two columns of the same
            // row and needs no value.
            string where = " WHERE UserID = @p0";
            if (query.TradeTypeGroup == TradeTypeGroup.Buy) where += " AND BuyerUserID = UserID";
            else if (query.TradeTypeGroup == TradeTypeGroup.Sell) where += " AND SellerUserID = UserID";

            List<object> values = new List<object> { query.UserID };
            switch (query.TradeStatusGroup)
            {
                case TradeStatusGroup.Underway: values.AddRange(new object[] { (int)TradeStatus.NotPay, (int)TradeStatus.NotDeliver, (int)TradeStatus.NotRecieve }); break;
                case TradeStatusGroup.Finished: values.Add((int)TradeStatus.Success); break;
                case TradeStatusGroup.Closed: values.AddRange(new object[] { (int)TradeStatus.Cancel, (int)TradeStatus.Failed }); break;
            }
            // A count above 1 means a status group added values. Example: Underway gives [UserID,
            // 1, 2, 3] and the clause " AND TradeStatus IN (@p1, @p2, @p3)"; Default adds nothing
            // and no clause.
            if (values.Count > 1)
            {
                where += " AND TradeStatus IN (@p1";
                for (int i = 2; i < values.Count; i++) where += ", @p" + i;
                where += ")";
            }

            using (DbConnection connection = Database.Open())
            {
                // The count runs before the paging values are appended, so it sees only the
                // filter's parameters.
                int totalRecords = Convert.ToInt32(Database.Command(connection, "SELECT COUNT(*) FROM TradeRecords" + where, values.ToArray()).ExecuteScalar());

                // The parameter numbers come from the count before the two Adds below: for
                // Underway, LIMIT is @p4 and OFFSET @p5. TradeID settles the order of rows with
                // equal CreateDate, so it stays the same from page to page.
                string paging = " ORDER BY CreateDate DESC, TradeID DESC LIMIT @p" + values.Count + " OFFSET @p" + (values.Count + 1);
                values.Add(query.PageSize);
                // Example: PageIndex 3 with PageSize 10 skips 20 rows; a PageIndex of 0 or below
                // is treated as 1.
                values.Add((Math.Max(query.PageIndex, 1) - 1) * query.PageSize);
                List<TradeRecord> records = new List<TradeRecord>();
                using (DbDataReader reader = Database.Command(connection, "SELECT " + Columns + " FROM TradeRecords" + where + paging, values.ToArray()).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The constructor makes a fresh order number and date; both are
                        // overwritten from the row. Text columns holding NULL read as empty
                        // strings.
                        TradeRecord tradeRecord = new TradeRecord(Convert.ToInt32(reader["UserID"]));
                        tradeRecord.OrderNumber = reader["OrderNumber"].ToString();
                        tradeRecord.Subject = reader["Subject"].ToString();
                        tradeRecord.Body = reader["Body"].ToString();
                        tradeRecord.TradeDescription = reader["TradeDescription"].ToString();
                        tradeRecord.Buyer = reader["Buyer"].ToString();
                        tradeRecord.BuyerUserID = Convert.ToInt32(reader["BuyerUserID"]);
                        tradeRecord.BuyerPayAccount = reader["BuyerPayAccount"].ToString();
                        tradeRecord.Seller = reader["Seller"].ToString();
                        tradeRecord.SellerUserID = Convert.ToInt32(reader["SellerUserID"]);
                        tradeRecord.SellerPayAccount = reader["SellerPayAccount"].ToString();
                        tradeRecord.Number = Convert.ToInt32(reader["Number"]);
                        tradeRecord.Price = Convert.ToSingle(reader["Price"]);
                        tradeRecord.PayType = (PayType)Convert.ToInt32(reader["PayType"]);
                        tradeRecord.TradeType = (TradeType)Convert.ToInt32(reader["TradeType"]);
                        tradeRecord.TradeStatus = (TradeStatus)Convert.ToInt32(reader["TradeStatus"]);
                        tradeRecord.CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                        records.Add(tradeRecord);
                    }
                }
                return new PagingDataSet<TradeRecord>(records, totalRecords);
            }
        }

        /// <summary>
        /// The pay gateway's address for the record: its order number, subject and sum.
        /// </summary>
        public static string ResolvePayUrl(TradeRecord tradeRecord)
        {
            // Each value is URL-encoded; TradeSum is Price times Number, e.g. 50 for Price 50 and
            // Number 1.
            return ConfigurationManager.AppSettings["PayGatewayUrl"] + "?OrderNumber=" + HttpUtility.UrlEncode(tradeRecord.OrderNumber)
                + "&Subject=" + HttpUtility.UrlEncode(tradeRecord.Subject) + "&TradeSum=" + HttpUtility.UrlEncode(tradeRecord.TradeSum.ToString());
        }
    }

    public class PayUrls
    {
        private static readonly PayUrls instance = new PayUrls();

        public static PayUrls Instance() { return instance; }

        /// <summary>
        /// The trade list of the domain for those groups; a status group below 1 means all.
        /// </summary>
        public string ManageTradeRecords(UserType userType, string domainName, int typeGroup, int statusGroup)
        {
            string url = "/ManageTradeRecords.aspx?UserDomainName=" + HttpUtility.UrlEncode(domainName) + "&TradeTypeGroup=" + typeGroup;
            // The type group is always written. Example: ("owner", 1, 0) gives
            // "/ManageTradeRecords.aspx?UserDomainName=owner&TradeTypeGroup=1".
            if (statusGroup >= 1) url += "&TradeStatusGroup=" + statusGroup;
            return url;
        }
    }
}
