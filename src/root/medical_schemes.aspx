<%@ Page Language="C#" MasterPageFile="~/WebSites/Site/Core.Master" AutoEventWireup="true" CodeFile="medical_schemes.aspx.cs" Inherits="Medical_Schemes" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Medical schemes</h2>
</asp:Content>
