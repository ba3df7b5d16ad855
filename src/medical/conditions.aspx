<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="conditions.aspx.cs" Inherits="Medical_Conditions" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Conditions</h2>
</asp:Content>
