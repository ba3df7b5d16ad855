<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="medadmins.aspx.cs" Inherits="Medical_MedAdmins" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Medical admins</h2>
</asp:Content>
