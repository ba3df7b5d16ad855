<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="doctors.aspx.cs" Inherits="Medical_Doctors" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Doctors</h2>
</asp:Content>
