<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="Projects.aspx.cs" Inherits="Admin_Projects" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Projects</h2>
</asp:Content>
