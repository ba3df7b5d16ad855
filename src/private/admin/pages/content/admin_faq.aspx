<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="admin_faq.aspx.cs" Inherits="Admin_FAQ" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>FAQ</h2>
</asp:Content>
