<%@ Application Language="C#" %>
<%@ Import Namespace="System.Web.Routing" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        RouteTable.Routes.MapPageRoute("home", "home", "~/default.aspx");
        RouteTable.Routes.MapPageRoute("admin", "admin", "~/private/admin/pages/default/admin_signin.aspx");
        RouteTable.Routes.MapPageRoute("error", "error", "~/error.aspx");
        RouteTable.Routes.MapPageRoute("canvas", "pages/{canvas-title}", "~/canvas.aspx");
    }
</script>
