<%-- Stand-in for the outside pay gateway: shows the order it was sent as unpaid; it marks nothing paid and stores nothing. --%>
<%@ Page Language="C#" %>
<html><head><meta charset="utf-8" /><title>支付</title></head>
<body>
<p>订单号：<%= Server.HtmlEncode(Request.QueryString["OrderNumber"]) %></p>
<p>名称：<%= Server.HtmlEncode(Request.QueryString["Subject"]) %></p>
<p>金额：<%= Server.HtmlEncode(Request.QueryString["TradeSum"]) %></p>
<p>状态：未付款</p>
</body></html>
