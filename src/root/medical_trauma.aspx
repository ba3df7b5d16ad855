<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="medical_trauma.aspx.cs" Inherits="Medical_Trauma" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Medical trauma</h2>
</asp:Content>
