/*
 * Lists the current user's trade records, filtered by a trade type group and a trade status group
 * that arrive as query string numbers. OnLoad reads the two filters and, on first load, DataBind
 * runs BindData. BindData highlights the toolbar button for the status, sets the title for the
 * type, fetches the records and binds them to the repeater. Each row is filled in
 * TradeRecordsRepeater_ItemDataBound from the record and from whether the viewer is its buyer or
 * its seller. The four toolbar buttons never rebind; they redirect to the list URL for their
 * status, and that new request passes through OnLoad again.
 */
using System;
using SpaceBuilder.Components;
using SpaceBuilder.Pay.Account;
using System.Web.UI.WebControls;
using SpaceBuilder.Controls.Utils;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using TunyNet.Data.Utils;
using TunyNet.Utils;
using SpaceBuilder.Utils;
using System.Web;


namespace SpaceBuilder.Trades.Controls
{
    public class ManageTradeRecords : TradeAdminControl
    {
        /// <summary>
        /// Both filters start at Default, which OnLoad keeps when the query string has no positive
        /// value.
        /// </summary>
        private TradeTypeGroup tradeTypeGroup = TradeTypeGroup.Default;
        private TradeStatusGroup tradeStatusGroup = TradeStatusGroup.Default;

        private SBContext sbContext;
        private Literal pageTitle;
        private HtmlTable toolbarTable;
        private LinkButton allTradeButton;
        private LinkButton underwayTradeButton;
        private LinkButton finishedTradeButton;
        private LinkButton closedTradeButton;
        private Repeater tradeRecordsRepeater;
        private Pager pager;

        protected override void OnInit(EventArgs e)
        {
            if (this.SkinName == null) this.ExternalSkinFileName = "Commons/Skin-ManageTradeRecords.ascx";
            else this.ExternalSkinFileName = this.SkinName;

            sbContext = SBContext.Current;
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Only positive values replace the defaults. Any positive integer is cast, even one
            // the enum does not name, and such a value matches none of the cases in BindData.
            if (sbContext.GetIntFromQueryString("TradeTypeGroup", 0) > 0)
                this.TradeTypeGroup = (TradeTypeGroup)sbContext.GetIntFromQueryString("TradeTypeGroup", 0);
            if (sbContext.GetIntFromQueryString("TradeStatusGroup", 0) > 0)
                this.TradeStatusGroup = (TradeStatusGroup)sbContext.GetIntFromQueryString("TradeStatusGroup", 0);

            // Binding only on the first request is enough, because the toolbar buttons answer a
            // postback with a redirect rather than a rebind.
            if (!this.Page.IsPostBack)
            {
                this.DataBind();
            }
        }

        public override void DataBind()
        {
            base.DataBind();

            // The record list is loaded on every DataBind call on this control, not only the one
            // made in OnLoad.
            this.BindData();
        }

        protected override void AttachChildControls()
        {
            pageTitle = this.FindControl("PageTitle") as Literal;
            toolbarTable = this.FindControl("ToolbarTable") as HtmlTable;
            allTradeButton = this.FindControl("AllTradeButton") as LinkButton;
            allTradeButton.Click += new EventHandler(AllTradeButton_Click);
            underwayTradeButton = this.FindControl("UnderwayTradeButton") as LinkButton;
            underwayTradeButton.Click += new EventHandler(UnderwayTradeButton_Click);
            finishedTradeButton = this.FindControl("FinishedTradeButton") as LinkButton;
            finishedTradeButton.Click += new EventHandler(FinishedTradeButton_Click);
            closedTradeButton = this.FindControl("ClosedTradeButton") as LinkButton;
            closedTradeButton.Click += new EventHandler(ClosedTradeButton_Click);
            tradeRecordsRepeater = this.FindControl("TradeRecordsRepeater") as Repeater;
            // Row contents are filled per item during the repeater's DataBind in BindData.
            tradeRecordsRepeater.ItemDataBound += new RepeaterItemEventHandler(TradeRecordsRepeater_ItemDataBound);
            pager = this.FindControl("Pager") as Pager;
        }

        #region 绑定

        private void BindData()
        {
            // The toolbar is hidden only for the Default type combined with the Underway status;
            // every other pair shows it.
            if (this.TradeTypeGroup == TradeTypeGroup.Default && this.TradeStatusGroup == TradeStatusGroup.Underway) toolbarTable.Visible = false;

            // The button for the current status group gets the selected style; a status outside
            // these four highlights none.
            switch (this.TradeStatusGroup)
            {
                case TradeStatusGroup.Default: allTradeButton.CssClass = "selectedToolbarButton"; break;
                case TradeStatusGroup.Underway: underwayTradeButton.CssClass = "selectedToolbarButton"; break;
                case TradeStatusGroup.Finished: finishedTradeButton.CssClass = "selectedToolbarButton"; break;
                case TradeStatusGroup.Closed: closedTradeButton.CssClass = "selectedToolbarButton"; break;
            }

            // The query is scoped to the domain user being viewed, whose access TradeAdminControl
            // checks at construction.
            TradeQuery tradeQuery = new TradeQuery();
            tradeQuery.UserID = this.CurrentDomainUser.UserID;
            tradeQuery.TradeTypeGroup = this.TradeTypeGroup;
            tradeQuery.TradeStatusGroup = this.TradeStatusGroup;

            // Buy is titled as spending and Sell as income; an unlisted group leaves the title
            // unset.
            switch (this.TradeTypeGroup)
            {
                case TradeTypeGroup.Default:
                    if (pageTitle != null) pageTitle.Text = "进行中的交易";
                    this.SetPageTitle("进行中的交易");
                    break;
                case TradeTypeGroup.Buy:
                    if (pageTitle != null) pageTitle.Text = "支出的交易";
                    this.SetPageTitle("支出的交易");
                    break;
                case TradeTypeGroup.Sell:
                    if (pageTitle != null) pageTitle.Text = "收入的交易";
                    this.SetPageTitle("收入的交易");
                    break;
            }

            // The pager gets the total record count and the query's page size, and the repeater
            // gets the returned records.
            PagingDataSet<TradeRecord> tradeRecords = TradeRecords.GetTradeRecords(tradeQuery);
            pager.TotalRecords = tradeRecords.TotalRecords;
            pager.PageSize = tradeQuery.PageSize;
            tradeRecordsRepeater.DataSource = tradeRecords.Records;
            tradeRecordsRepeater.DataBind();
        }

        private void TradeRecordsRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no record, so only item and alternating
            // rows are filled. Each control lookup below also tolerates that control being absent
            // from the skin template.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                TradeRecord tradeRecord = e.Item.DataItem as TradeRecord;
                if (tradeRecord != null)
                {
                    HyperLink orderNumber = e.Item.FindControl("OrderNumber") as HyperLink;
                    if (orderNumber != null) orderNumber.Text = tradeRecord.OrderNumber;
                    Literal tradeType = e.Item.FindControl("TradeType") as Literal;
                    if (tradeType != null) tradeType.Text = tradeRecord.TradeTypeName;
                    Image payTypeImage = e.Item.FindControl("PayTypeImage") as Image;
                    if (payTypeImage != null)
                    {
                        // Alipay and in-site balance payments get an icon and a tooltip; any other
                        // pay type hides the icon.
                        switch (tradeRecord.PayType)
                        {
                            case PayType.Alipay:
                                payTypeImage.ImageUrl = "/Images/CommonIcons/icon_alipay16.gif";
                                payTypeImage.ToolTip = "通过支付宝支付";
                                break;
                            case PayType.Inside:
                                payTypeImage.ImageUrl = "/Images/CommonIcons/icon_PayInSite.gif";
                                payTypeImage.ToolTip = "采用站内余额支付";
                                break;
                            default:
                                payTypeImage.Visible = false;
                                break;
                        }
                    }
                    HyperLink tradeToUser = e.Item.FindControl("TradeToUser") as HyperLink;
                    if (tradeToUser != null)
                    {
                        // When the record's owner is its seller, the other party is the buyer;
                        // otherwise it is the seller. User ID 0 marks the site side, as
                        // DepositMoney and DrawMoney set it, so that party is shown by name
                        // without a link.
                        if (tradeRecord.UserID == tradeRecord.SellerUserID)
                        {
                            tradeToUser.Text = tradeRecord.Buyer;
                            if (tradeRecord.BuyerUserID != 0)
                            {
                                tradeToUser.NavigateUrl = UserUrls.Instance().UserChannelHome(tradeRecord.BuyerUserID, UserDomainMenuType.Default);
                                tradeToUser.Attributes["target"] = "_blank";
                            }
                        }
                        else
                        {
                            tradeToUser.Text = tradeRecord.Seller;
                            if (tradeRecord.SellerUserID != 0)
                            {
                                tradeToUser.NavigateUrl = UserUrls.Instance().UserChannelHome(tradeRecord.SellerUserID, UserDomainMenuType.Default);
                                tradeToUser.Attributes["target"] = "_blank";
                            }
                        }
                    }
                    HyperLink subject = e.Item.FindControl("Subject") as HyperLink;
                    if (subject != null)
                    {
                        // StringUtils.Trim shortens the subject to 16 for the column, and the
                        // tooltip keeps the full subject.
                        subject.Text = StringUtils.Trim(tradeRecord.Subject, 16);
                        subject.ToolTip = tradeRecord.Subject;

                        // Only these three trade types open their subject link in a new window.
                        switch (tradeRecord.TradeType)
                        {
                            case TradeType.PostIncore:
                            case TradeType.BuyService:
                            case TradeType.SellService:
                                subject.Attributes["target"] = "_blank";
                                break;
                        }
                    }
                    Literal tradeSum = e.Item.FindControl("TradeSum") as Literal;
                    if (tradeSum != null) tradeSum.Text = tradeRecord.TradeSum.ToString();

                    Literal tradeStatus = e.Item.FindControl("TradeStatus") as Literal;
                    if (tradeStatus != null)
                    {
                        string labelText;
                        // For the three waiting states, the label names the viewer as the one to
                        // act when the viewer is the buyer of an unpaid or unreceived trade, or
                        // the seller of an undelivered one; otherwise it names the site. Statuses
                        // not listed get an empty label.
                        switch (tradeRecord.TradeStatus)
                        {
                            case TradeStatus.NotPay:
                                if (tradeRecord.BuyerUserID == this.CurrentDomainUser.UserID) labelText = "等待我去付款";
                                else labelText = "等待" + Globals.SiteName + "去付款";
                                break;
                            case TradeStatus.NotDeliver:
                                if (tradeRecord.BuyerUserID == this.CurrentDomainUser.UserID) labelText = "等待" + Globals.SiteName + "去发货";
                                else labelText = "等待我去发货";
                                break;
                            case TradeStatus.NotRecieve:
                                if (tradeRecord.BuyerUserID == this.CurrentDomainUser.UserID) labelText = "等待我确认收货";
                                else labelText = "等待" + Globals.SiteName + "确认收货";
                                break;
                            case TradeStatus.Success:
                                labelText = "交易成功";
                                break;
                            case TradeStatus.Cancel:
                                labelText = "交易取消";
                                break;
                            case TradeStatus.Failed:
                                labelText = "交易失败";
                                break;
                            default:
                                labelText = string.Empty;
                                break;
                        }
                        tradeStatus.Text = labelText;
                    }
                    Literal createDate = e.Item.FindControl("CreateDate") as Literal;
                    if (createDate != null) createDate.Text = Formatter.FormatDate(tradeRecord.CreateDate);

                    // Unpaid recharge and PostIncore records get a Pay link built by the same
                    // resolver that DepositMoney redirects to. A user who left the payment page
                    // can therefore pay later, in a new window.
                    if (tradeRecord.TradeStatus == TradeStatus.NotPay && (tradeRecord.TradeType == TradeType.Recharge || tradeRecord.TradeType == TradeType.PostIncore))
                    {
                        HyperLink payButton = e.Item.FindControl("PayButton") as HyperLink;
                        if (payButton != null)
                        {
                            payButton.Visible = true;
                            payButton.NavigateUrl = TradeRecords.ResolvePayUrl(tradeRecord);
                            payButton.ToolTip = "如果在生成订单时，您没有在支付宝付款，请点击此处开始付款";
                            payButton.Attributes["target"] = "_blank";
                        }
                    }
                }
            }
        }

        #endregion

        #region 事件处理

        // 全部
        protected void AllTradeButton_Click(object sender, EventArgs e)
        {
            // Passing -1 as the status makes the next request's OnLoad ignore it, so the status
            // falls back to Default and the All button is highlighted. The current type group is
            // carried along.
            string allTradeUrl = PayUrls.Instance().ManageTradeRecords(this.CurrentUser.UserType, this.CurrentUserDomainName, (int)this.TradeTypeGroup, -1);
            this.Context.Response.Redirect(allTradeUrl, true);
        }

        // 进行中的
        protected void UnderwayTradeButton_Click(object sender, EventArgs e)
        {
            // Each status button keeps the current type group and swaps in its own status group.
            string underwayTradeUrl = PayUrls.Instance().ManageTradeRecords(this.CurrentUser.UserType, this.CurrentUserDomainName, (int)this.TradeTypeGroup, (int)TradeStatusGroup.Underway);
            this.Context.Response.Redirect(underwayTradeUrl, true);
        }

        // 已完成的
        protected void FinishedTradeButton_Click(object sender, EventArgs e)
        {
            string finishedTradeUrl = PayUrls.Instance().ManageTradeRecords(this.CurrentUser.UserType, this.CurrentUserDomainName, (int)this.TradeTypeGroup, (int)TradeStatusGroup.Finished);
            this.Context.Response.Redirect(finishedTradeUrl, true);
        }

        // 已关闭的
        protected void ClosedTradeButton_Click(object sender, EventArgs e)
        {
            string closedTradeUrl = PayUrls.Instance().ManageTradeRecords(this.CurrentUser.UserType, this.CurrentUserDomainName, (int)this.TradeTypeGroup, (int)TradeStatusGroup.Closed);
            this.Context.Response.Redirect(closedTradeUrl, true);
        }

        #endregion

        #region 属性

        /// <summary>
        /// Plain wrappers over the fields, so a host page can also set the filters before OnLoad;
        /// positive query string values still override them there.
        /// </summary>
        public TradeTypeGroup TradeTypeGroup { get { return tradeTypeGroup; } set { tradeTypeGroup = value; } }
        public TradeStatusGroup TradeStatusGroup { get { return tradeStatusGroup; } set { tradeStatusGroup = value; } }

        #endregion
    }
}
