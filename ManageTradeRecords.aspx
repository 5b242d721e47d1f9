<%@ Page Language="C#" %>
<html><head runat="server"><meta charset="utf-8" /></head>
<body><form runat="server"><sb:ManageTradeRecords runat="server" /></form></body></html>
