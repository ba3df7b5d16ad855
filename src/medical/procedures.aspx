<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="procedures.aspx.cs" Inherits="Medical_Procedures" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Procedures</h2>
</asp:Content>
