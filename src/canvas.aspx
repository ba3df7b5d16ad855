<%@ Page Language="C#" MasterPageFile="~/WebSites/Site/Core.Master" AutoEventWireup="true" CodeFile="norleno_live/ajax/Canvas.aspx.cs" Inherits="Canvas" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <div id="divCanvasHeading" runat="server" class="text-center canvasHeading"></div>
    <asp:Button ID="btnAddTask" runat="server" Text="Add task" CssClass="btn btn-default" OnClick="btnAddTask_Click" />
    <asp:Button ID="btnCloseChildApp" runat="server" Text="Close" CssClass="btn btn-default" OnClick="btnCloseChildApp_Click" />
    <div id="divActiveApp"></div>
    <% if (ActiveApp != string.Empty) { %>
    <script>
        $.ajax({ type: 'POST', url: '/canvas.aspx/LoadUserControl', data: JSON.stringify({ message: '' }), contentType: 'application/json; charset=utf-8', dataType: 'json',
            success: function (r) { $('#divActiveApp').append($.parseHTML(r.d)); } });
    </script>
    <% } %>
</asp:Content>
