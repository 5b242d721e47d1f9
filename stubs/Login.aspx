<%-- Stand-in for the site's sign-in service: signs in a member that the members table holds; it checks no password. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="SpaceBuilder.Components" %>
<script runat="server">
void SignIn_Click(object sender, EventArgs e)
{
    if (Users.GetUser(UserName.Text) == null) Message.Text = "没有这个会员";
    else if (Request.QueryString["ReturnUrl"] != null) FormsAuthentication.RedirectFromLoginPage(UserName.Text, false);
    else { FormsAuthentication.SetAuthCookie(UserName.Text, false); Message.Text = "已登录"; }
}
</script>
<html><head><meta charset="utf-8" /><title>登录</title></head>
<body><form runat="server">
<p>当前会员：<%= Server.HtmlEncode(User.Identity.Name) %></p>
<p>会员名：<asp:TextBox ID="UserName" runat="server" /> <asp:Button ID="SignIn" runat="server" Text="登录" OnClick="SignIn_Click" /></p>
<p><asp:Literal ID="Message" runat="server" /></p>
</form></body></html>
