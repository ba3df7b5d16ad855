<%@ Page Language="C#" MasterPageFile="~/WebSites/Site/Core.Master" AutoEventWireup="true" CodeFile="products.aspx.cs" Inherits="Products" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Products</h2>
</asp:Content>
