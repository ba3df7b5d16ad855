<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="productCategories.aspx.cs" Inherits="Admin_ProductCategories" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Product categories</h2>
</asp:Content>
