<%@ Control Language="C#" %>
<h2><asp:Literal ID="PageTitle" runat="server" /></h2>
<table id="ToolbarTable" runat="server"><tr><td>
<asp:LinkButton ID="AllTradeButton" runat="server" Text="全部" />
<asp:LinkButton ID="UnderwayTradeButton" runat="server" Text="进行中的" />
<asp:LinkButton ID="FinishedTradeButton" runat="server" Text="已完成的" />
<asp:LinkButton ID="ClosedTradeButton" runat="server" Text="已关闭的" />
</td></tr></table>
<table>
<tr><th>订单号</th><th>类型</th><th>支付方式</th><th>交易对方</th><th>名称</th><th>金额</th><th>状态</th><th>日期</th><th></th></tr>
<asp:Repeater ID="TradeRecordsRepeater" runat="server"><ItemTemplate><tr class="tradeRecord">
<td><asp:HyperLink ID="OrderNumber" runat="server" /></td>
<td><asp:Literal ID="TradeType" runat="server" /></td>
<td><asp:Image ID="PayTypeImage" runat="server" /></td>
<td><asp:HyperLink ID="TradeToUser" runat="server" /></td>
<td><asp:HyperLink ID="Subject" runat="server" /></td>
<td><asp:Literal ID="TradeSum" runat="server" /></td>
<td><asp:Literal ID="TradeStatus" runat="server" /></td>
<td><asp:Literal ID="CreateDate" runat="server" /></td>
<td><asp:HyperLink ID="PayButton" runat="server" Visible="false" Text="付款" /></td>
</tr></ItemTemplate></asp:Repeater>
</table>
<sb:Pager ID="Pager" runat="server" />
