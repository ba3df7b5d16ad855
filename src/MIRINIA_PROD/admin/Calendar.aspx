<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="Calendar.aspx.cs" Inherits="Admin_Calendar" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Calendar</h2>
</asp:Content>
