<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="Setup.aspx.cs" Inherits="Admin_Setup" %>
<%@ Register Src="~/controls/setup.ascx" TagPrefix="uc" TagName="setup" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Setup</h2>
    <uc:setup ID="setup1" runat="server" />
</asp:Content>
