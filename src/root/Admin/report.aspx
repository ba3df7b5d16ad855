<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="report.aspx.cs" Inherits="Admin_Report" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Report</h2>
</asp:Content>
