<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="support.aspx.cs" Inherits="Admin_Support" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Support</h2>
</asp:Content>
