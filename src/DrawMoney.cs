/*
 * Lets the user request a withdrawal of their usable balance to a payout account they enter.
 * AttachChildControls wires the skin's controls and sets the validators from the current balance;
 * when that balance is 10 or less it also disables the button. On first load, OnLoad shows the
 * title and the balance with two decimals. On click the sum is checked again in code, and if every
 * validator passes, an unpaid DrawMoney record is stored and a success message is shown, with no
 * redirect.
 */
using System;
using SpaceBuilder.Components;
using System.Web.UI.WebControls;
using SpaceBuilder.Controls.Utils;
using System.Web.UI.HtmlControls;
using SpaceBuilder.Pay.Account;

namespace SpaceBuilder.Trades.Controls
{
    public class DrawMoney : TradeAdminControl
    {
        private SBContext sbContext;
        private Literal pageTitle;
        private Literal pageSubTitle;
        private StatusMessage statusMessage;
        private TextBox sellerPayAccount;
        private RegularExpressionValidator sellerPayAccountRegularValidator;
        private TextBox tradeSum;
        private RangeValidator tradeSumRangeValidator;
        private Button drawMoneyButton;

        protected override void OnInit(EventArgs e)
        {
            if (this.SkinName == null) this.ExternalSkinFileName = "Commons/Skin-DrawMoney.ascx";
            else this.ExternalSkinFileName = this.SkinName;

            sbContext = SBContext.Current;
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            this.EnsureChildControls();
            base.OnLoad(e);

            if (!this.Page.IsPostBack)
            {
                this.DataBind();

                if (pageTitle != null) pageTitle.Text = "账户提现";
                this.SetPageTitle("账户提现");
                if (pageSubTitle != null) pageSubTitle.Text = this.CurrentUser.Statistics.UsableRMBMoney.ToString("F2");
            }
        }

        protected override void AttachChildControls()
        {
            pageTitle = this.FindControl("PageTitle") as Literal;
            pageSubTitle = this.FindControl("PageSubTitle") as Literal;
            statusMessage = this.FindControl("StatusMessage") as StatusMessage;
            sellerPayAccount = this.FindControl("SellerPayAccount") as TextBox;
            sellerPayAccountRegularValidator = this.FindControl("SellerPayAccountRegularValidator") as RegularExpressionValidator;
            // The payout account must match this e-mail style pattern before Page.IsValid can be
            // true.
            sellerPayAccountRegularValidator.ValidationExpression = "^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$";
            tradeSum = this.FindControl("TradeSum") as TextBox;
            tradeSumRangeValidator = this.FindControl("TradeSumRangeValidator") as RangeValidator;
            tradeSumRangeValidator.MinimumValue = "10";
            // The range runs from 10 to the usable balance: a balance of 35.5 gives a maximum of
            // "35.50", and at 10 or below the maximum is also "10".
            if (this.CurrentUser.Statistics.UsableRMBMoney > 10f) tradeSumRangeValidator.MaximumValue = this.CurrentUser.Statistics.UsableRMBMoney.ToString("F2");
            else tradeSumRangeValidator.MaximumValue = "10";
            tradeSumRangeValidator.ErrorMessage = "您当前可以提现的金额范围为：" + tradeSumRangeValidator.MinimumValue + "-" + tradeSumRangeValidator.MaximumValue;
            drawMoneyButton = this.FindControl("DrawMoneyButton") as Button;
            drawMoneyButton.Click += new EventHandler(DrawMoneyButton_Click);

            // With a balance of 10 or less there is nothing to withdraw, so the button is disabled
            // and an error is shown. An exactly zero balance gets its own message.
            if (this.CurrentUser.Statistics.UsableRMBMoney <= 10f)
            {
                statusMessage.Visible = true;
                statusMessage.MessageType = StatusMessageType.Error;
                if (this.CurrentUser.Statistics.UsableRMBMoney == 0f) statusMessage.Text = "您当前账户没有人民币余额，不能提现";
                else statusMessage.Text = "您当前账户人民币余额少于10元，不能提现";
                drawMoneyButton.Enabled = false;
            }
        }

        protected void DrawMoneyButton_Click(object sender, EventArgs e)
        {
            float drawSum;
            // Marks the range validator invalid, so its range message is shown, when the text does
            // not parse or the sum is NaN, infinite, not positive or above the live balance.
            // Example: with a balance of 35.5, an input of 40 fails here.
            if (!float.TryParse(tradeSum.Text, out drawSum) || float.IsNaN(drawSum) || float.IsInfinity(drawSum) || drawSum <= 0f || this.CurrentUser.Statistics.UsableRMBMoney < drawSum) tradeSumRangeValidator.IsValid = false;

            // Page.IsValid also reflects the account pattern and range validators, which the
            // button's validation runs before this handler.
            if (!this.Page.IsValid) return;

            drawMoneyButton.Enabled = false;

            // A withdrawal is stored as the user selling to the site: the site is the buyer with
            // user ID 0, and the user is the seller, paid to the account typed above.
            TradeRecord tradeRecord = new TradeRecord(this.CurrentDomainUser.UserID);
            tradeRecord.Body = "账户提现";
            tradeRecord.Buyer = Globals.SiteName;
            tradeRecord.BuyerUserID = 0;
            tradeRecord.BuyerPayAccount = "payments@site.example";
            tradeRecord.Number = 1;
            tradeRecord.PayType = PayType.Alipay;
            // This parse cannot fail here, since text that does not parse was rejected above.
            tradeRecord.Price = float.Parse(tradeSum.Text);
            tradeRecord.Seller = this.CurrentUser.DisplayName;
            tradeRecord.SellerPayAccount = sellerPayAccount.Text;
            tradeRecord.SellerUserID = this.CurrentDomainUser.UserID;
            tradeRecord.Subject = "账户提现(" + this.CurrentUser.DisplayName + ")";
            tradeRecord.TradeDescription = "账户提现";
            tradeRecord.TradeStatus = TradeStatus.NotPay;
            tradeRecord.TradeType = TradeType.DrawMoney;

            TradeRecords.CreateTradeRecord(tradeRecord);

            statusMessage.Visible = true;
            statusMessage.MessageType = StatusMessageType.Success;
            statusMessage.Text = "您的账户提现账单生成成功，客服人员将在24小时之内把提现金额支付到您的支付宝账户。然后请您进行发货操作，提现的金额才能最终到达您的支付宝账户";
        }

    }
}
