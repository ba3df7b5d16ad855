<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="loyaltygroups.aspx.cs" Inherits="Admin_LoyaltyGroups" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Loyalty groups</h2>
</asp:Content>
