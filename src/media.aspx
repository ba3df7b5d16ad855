<%@ Page Language="C#" MasterPageFile="~/WebSites/Site/Core.Master" AutoEventWireup="true" CodeFile="media.aspx.cs" Inherits="Media" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Media</h2>
</asp:Content>
