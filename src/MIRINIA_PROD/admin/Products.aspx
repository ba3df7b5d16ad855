<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="Products.aspx.cs" Inherits="Admin_Products" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Products</h2>
</asp:Content>
