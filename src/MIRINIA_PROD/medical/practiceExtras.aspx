<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="practiceExtras.aspx.cs" Inherits="Medical_PracticeExtras" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Practice extras</h2>
</asp:Content>
