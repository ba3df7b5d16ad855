<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="tasks.aspx.cs" Inherits="Admin_Tasks" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Tasks</h2>
</asp:Content>
