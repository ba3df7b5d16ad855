/*
 * Protects a page on load. A missing "user" session redirects to the admin root, and a failed
 * permission check on the page path redirects to Admin.aspx.
 */
using System;
using System.Web;
using framework_library;
using framework_business;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;

public partial class Admin_SurfaceCode : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!utils.verifySession("user")) Response.Redirect("/admin", false);
            else
            {
                if (!handler.ValidatePermission(Page.AppRelativeVirtualPath)) Response.Redirect("Admin.aspx");
            }
        }
        catch (Exception Ex)
        {
            // Any failure is logged with this page's label, then sent to the error page.
            exception.HandleException("Admin_SurfaceCode:", MethodBase.GetCurrentMethod().Name, Ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
