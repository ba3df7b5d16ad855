<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="salesitems.aspx.cs" Inherits="Sales_SalesItems" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Sales items</h2>
</asp:Content>
