<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="content.aspx.cs" Inherits="Admin_Content" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Content</h2>
</asp:Content>
