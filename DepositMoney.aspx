<%@ Page Language="C#" %>
<html><head runat="server"><meta charset="utf-8" /></head>
<body><form runat="server"><sb:DepositMoney runat="server" /></form></body></html>
