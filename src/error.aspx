<%@ Page Language="C#" MasterPageFile="~/WebSites/Site/Core.Master" AutoEventWireup="true" CodeFile="root/error.aspx.cs" Inherits="Error" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Sorry, something went wrong.</h2>
    <asp:Label ID="lblException" runat="server" />
</asp:Content>
