<%@ Page Language="C#" MasterPageFile="~/WebSites/Site/Core.Master" AutoEventWireup="true" CodeFile="cart.aspx.cs" Inherits="Cart" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Cart</h2>
</asp:Content>
