<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="Canvas.aspx.cs" Inherits="Admin_Canvas" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Canvases</h2>
</asp:Content>
