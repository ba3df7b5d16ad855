<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="medical_practices.aspx.cs" Inherits="Medical_Practices" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Medical practices</h2>
</asp:Content>
