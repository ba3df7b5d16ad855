<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="banners.aspx.cs" Inherits="Admin_Banners" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Banners</h2>
</asp:Content>
