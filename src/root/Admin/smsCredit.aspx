<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="smsCredit.aspx.cs" Inherits="Admin_SMSCredit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>SMS credit</h2>
</asp:Content>
