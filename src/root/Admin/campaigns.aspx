<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="campaigns.aspx.cs" Inherits="Admin_Campaigns" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Campaigns</h2>
</asp:Content>
