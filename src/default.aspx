<%@ Page Language="C#" MasterPageFile="~/WebSites/Site/Core.Master" AutoEventWireup="true" CodeFile="default.aspx.cs" Inherits="_Default" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="upAddTask" runat="server">
        <ContentTemplate>
            <asp:Button ID="btnAddTask" runat="server" Text="Add task" CssClass="btn btn-default" OnClick="btnAddTask_Click" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Label ID="lblBanners" runat="server" />
    <asp:Label ID="lblHomeContent" runat="server" />
    <asp:Panel ID="pnlPromotion" runat="server" Visible="false">
        <asp:PlaceHolder ID="plcPromotion" runat="server" />
    </asp:Panel>
</asp:Content>
