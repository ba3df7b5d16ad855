/*
 * Handles the admin product categories page's load. Visitors without a "user" Session entry are
 * redirected to /admin, and users who fail the permission check for this page's path are sent to
 * Admin.aspx. Any exception is logged and leads to the error page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_ProductCategories : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!framework_library.utils.verifySession("user") )
            {
                Response.Redirect("/admin", false);
            }
            else
            {
                // The permission check is keyed on this page's app-relative path.
                if (!framework_business.handler.ValidatePermission(Page.AppRelativeVirtualPath)) Response.Redirect("Admin.aspx");
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Admin_Categories:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
