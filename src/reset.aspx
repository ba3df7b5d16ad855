<%@ Page Language="C#" MasterPageFile="~/WebSites/Site/Core.Master" AutoEventWireup="true" CodeFile="reset.aspx.cs" Inherits="Reset" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:Panel ID="pnlResetPassword" runat="server" Visible="false">
        <h2>Choose a new password</h2>
        <input type="password" id="txtResetPassword" runat="server" class="form-control" placeholder="New password" />
        <asp:Button ID="btnReset" runat="server" Text="Save password" CssClass="btn btn-primary" OnClick="btnReset_Click" />
    </asp:Panel>
    <asp:Panel ID="pnlResetExpired" runat="server" Visible="false">
        <h2>This reset link has expired.</h2>
    </asp:Panel>
</asp:Content>
