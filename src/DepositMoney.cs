/*
 * Lets the signed-in user start a deposit to their own account. On first load the page only sets
 * its title; a click on the image button turns the typed sum into an unpaid recharge record and
 * redirects to the payment URL resolved for that record. OnInit picks the skin,
 * AttachChildControls looks up its controls and hooks the click, and OnLoad forces that lookup
 * before any field is read.
 */
using System;
using SpaceBuilder.Components;
using System.Web.UI;
using System.Web.UI.WebControls;
using SpaceBuilder.Controls.Utils;
using System.Web.UI.HtmlControls;
using SpaceBuilder.Pay.Account;
using SpaceBuilder.Configuration;

namespace SpaceBuilder.Trades.Controls
{
    public class DepositMoney : TradeAdminControl
    {
        private SBContext sbContext;
        private Literal pageTitle;
        private TextBox tradeSum;
        private ImageButton depositImageButton;

        protected override void OnInit(EventArgs e)
        {
            // A SkinName set by the host page replaces the default skin file.
            if (this.SkinName == null) this.ExternalSkinFileName = "Commons/Skin-DepositMoney.ascx";
            else this.ExternalSkinFileName = this.SkinName;

            sbContext = SBContext.Current;
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Builds the skin's controls first, so the fields assigned in AttachChildControls are
            // set before the title code or the click handler reads them.
            this.EnsureChildControls();
            base.OnLoad(e);

            if (!this.Page.IsPostBack)
            {
                this.DataBind();

                if (pageTitle != null) pageTitle.Text = "账户充值";
                this.SetPageTitle("账户充值");
            }
        }

        protected override void AttachChildControls()
        {
            pageTitle = this.FindControl("PageTitle") as Literal;
            tradeSum = this.FindControl("TradeSum") as TextBox;
            depositImageButton = this.FindControl("DepositImageButton") as ImageButton;
            depositImageButton.Click += new ImageClickEventHandler(DepositImageButton_Click);
        }

        protected void DepositImageButton_Click(object sender, EventArgs e)
        {
            float depositSum;
            // Empty or non-numeric input ends the click without creating a record.
            if (!float.TryParse(tradeSum.Text, out depositSum)) return;
            // float.TryParse accepts NaN and infinity spellings, so those are dropped here along
            // with zero and negative sums; only a finite positive amount, such as 50, goes on.
            if (float.IsNaN(depositSum) || float.IsInfinity(depositSum) || depositSum <= 0f) return;

            depositImageButton.Enabled = false;

            SiteSettings siteSettings = SiteSettingsManager.GetSiteSettings();

            // The depositing user is the buyer and the site is the seller with user ID 0, the same
            // zero that ManageTradeRecords treats as a party with no user page to link.
            TradeRecord tradeRecord = new TradeRecord(this.CurrentDomainUser.UserID);
            tradeRecord.Body = siteSettings.SiteName + " 账户充值";
            tradeRecord.Buyer = this.CurrentDomainUser.DisplayName;
            tradeRecord.BuyerUserID = this.CurrentDomainUser.UserID;
            tradeRecord.Number = 1;
            tradeRecord.PayType = PayType.Alipay;
            tradeRecord.Price = depositSum;
            tradeRecord.Seller = Globals.SiteName;
            tradeRecord.SellerPayAccount = "payments@site.example";
            tradeRecord.SellerUserID = 0;
            tradeRecord.Subject = "账户充值(" + this.CurrentUser.DisplayName + ")";
            tradeRecord.TradeDescription = siteSettings.SiteName + " 账户充值";
            tradeRecord.TradeStatus = TradeStatus.NotPay;
            tradeRecord.TradeType = TradeType.Recharge;

            // The pay URL is resolved from the record before it is stored. ManageTradeRecords
            // calls the same resolver to rebuild a Pay link for unpaid recharges.
            string payUrl = TradeRecords.ResolvePayUrl(tradeRecord);
            TradeRecords.CreateTradeRecord(tradeRecord);

            // Passing true ends the response here, so nothing after the redirect runs.
            this.Context.Response.Redirect(payUrl, true);

        }


    }
}
