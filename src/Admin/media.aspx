<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="media.aspx.cs" Inherits="Admin_Media" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Media</h2>
</asp:Content>
