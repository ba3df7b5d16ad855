<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="Jobcards.aspx.cs" Inherits="Admin_Jobcards" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Job cards</h2>
</asp:Content>
