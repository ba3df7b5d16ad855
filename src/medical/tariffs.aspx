<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="tariffs.aspx.cs" Inherits="Medical_Tariffs" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Tariffs</h2>
</asp:Content>
