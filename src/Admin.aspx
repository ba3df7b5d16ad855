<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="admin.aspx.cs" Inherits="Admin" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Administration</h2>
</asp:Content>
