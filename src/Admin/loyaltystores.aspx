<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="loyaltystores.aspx.cs" Inherits="Admin_LoyaltyStores" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Loyalty stores</h2>
</asp:Content>
