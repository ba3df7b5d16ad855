<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="productbrands.aspx.cs" Inherits="Admin_ProductBrands" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Product brands</h2>
</asp:Content>
