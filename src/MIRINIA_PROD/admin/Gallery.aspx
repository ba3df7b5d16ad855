<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="Gallery.aspx.cs" Inherits="Admin_Gallery" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Gallery</h2>
</asp:Content>
