<%@ Control Language="C#" %>
<h2><asp:Literal ID="PageTitle" runat="server" /></h2>
<p>可用余额：<asp:Literal ID="PageSubTitle" runat="server" /> 元</p>
<sb:StatusMessage ID="StatusMessage" runat="server" />
<p>支付宝账户：<asp:TextBox ID="SellerPayAccount" runat="server" />
<asp:RegularExpressionValidator ID="SellerPayAccountRegularValidator" runat="server" ControlToValidate="SellerPayAccount" ErrorMessage="请输入正确的支付宝账户" /></p>
<p>提现金额：<asp:TextBox ID="TradeSum" runat="server" /> 元
<asp:RangeValidator ID="TradeSumRangeValidator" runat="server" ControlToValidate="TradeSum" Type="Double" /></p>
<asp:Button ID="DrawMoneyButton" runat="server" Text="提现" />
