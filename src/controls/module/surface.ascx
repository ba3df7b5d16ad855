<%@ Control Language="C#" Inherits="framework_business.SurfaceBase" %>
<form runat="server">
<asp:Panel ID="pnlSurfaceFieldModal" runat="server">
    <h4>Field settings</h4>
</asp:Panel>
{SurfaceFields}
</form>
