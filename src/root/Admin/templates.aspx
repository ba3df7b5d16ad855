<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="templates.aspx.cs" Inherits="Admin_Templates" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Templates</h2>
</asp:Content>
