<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="symptoms.aspx.cs" Inherits="Medical_Symptoms" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Symptoms</h2>
</asp:Content>
