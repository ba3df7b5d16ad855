<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="surface.aspx.cs" Inherits="Admin_Surface" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Surfaces</h2>
</asp:Content>
