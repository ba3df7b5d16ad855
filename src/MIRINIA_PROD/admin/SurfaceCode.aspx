<%@ Page Language="C#" MasterPageFile="~/private/admin/Administration.Master" AutoEventWireup="true" CodeFile="SurfaceCode.aspx.cs" Inherits="Admin_SurfaceCode" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Surface code</h2>
</asp:Content>
