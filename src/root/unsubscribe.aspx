<%@ Page Language="C#" MasterPageFile="~/WebSites/Site/Core.Master" AutoEventWireup="true" CodeFile="unsubscribe.aspx.cs" Inherits="Unsubscribe" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Unsubscribe</h2>
</asp:Content>
