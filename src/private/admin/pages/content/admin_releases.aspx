<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="admin_releases.aspx.cs" Inherits="Admin_Releases" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Releases</h2>
</asp:Content>
