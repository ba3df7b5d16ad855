<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="Users.aspx.cs" Inherits="Admin_Users" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Users</h2>
</asp:Content>
