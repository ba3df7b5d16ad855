<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="ICD10.aspx.cs" Inherits="Medical_ICD10" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>ICD-10 codes</h2>
</asp:Content>
