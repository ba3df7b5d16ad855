<%@ Page Language="C#" MasterPageFile="~/WebSites/Site/Core.Master" AutoEventWireup="true" CodeFile="search.aspx.cs" Inherits="Search" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Search</h2>
</asp:Content>
