<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="promotions.aspx.cs" Inherits="Admin_Promotions" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Promotions</h2>
</asp:Content>
