<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="customers.aspx.cs" Inherits="Admin_Customers" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Customers</h2>
</asp:Content>
