<%@ Control Language="C#" %>
<h2><asp:Literal ID="PageTitle" runat="server" /></h2>
<p>充值金额：<asp:TextBox ID="TradeSum" runat="server" /> 元</p>
<asp:ImageButton ID="DepositImageButton" runat="server" ImageUrl="~/Images/deposit.gif" AlternateText="充值" Width="60" Height="22" />
