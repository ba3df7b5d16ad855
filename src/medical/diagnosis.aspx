<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="diagnosis.aspx.cs" Inherits="Medical_Diagnosis" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Diagnosis</h2>
</asp:Content>
