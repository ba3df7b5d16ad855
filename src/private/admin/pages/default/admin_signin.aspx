<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" CodeFile="admin_signin.aspx.cs" Inherits="Admin_SignIn" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>Sign in</title>
    <link rel="stylesheet" href="/node_modules/bootstrap/dist/css/bootstrap.min.css" />
    <script src="/js/site.js"></script>
    <script src="<%= System.Configuration.ConfigurationManager.AppSettings["GooglePlatform"] %>?onload=renderButton"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <div class="container">
            <img id="imgLogo" runat="server" alt="" />
            <asp:Panel ID="pnlLogin" runat="server">
                <input type="text" id="txtEmail" runat="server" class="form-control" placeholder="Email" />
                <input type="password" id="txtPassword" runat="server" class="form-control" placeholder="Password" />
                <asp:Button ID="btnLogin" runat="server" Text="Sign in" CssClass="btn btn-primary" OnClick="btnLogin_Click" />
                <asp:LinkButton ID="lnkForgot" runat="server" Text="Forgot password?" OnClick="lnkForgot_Click" />
                <asp:Panel ID="pnlResult" runat="server" Visible="false" CssClass="alert alert-danger">The email or password is not right.</asp:Panel>
                <div id="divGoogleSignIn" runat="server"><div id="googleSignIn"></div></div>
            </asp:Panel>
            <asp:Panel ID="pnlForgot" runat="server" Visible="false">
                <input type="text" id="txtResetEmail" runat="server" class="form-control" placeholder="Email" />
                <asp:Button ID="btnReset" runat="server" Text="Reset password" CssClass="btn btn-primary" OnClick="btnReset_Click" />
                <asp:Label ID="lblResultReset" runat="server" Visible="false" />
                <asp:LinkButton ID="lnkBackToLogin" runat="server" Text="Back to sign in" OnClick="lnkBackToLogin_Click" />
            </asp:Panel>
        </div>
    </form>
</body>
</html>
