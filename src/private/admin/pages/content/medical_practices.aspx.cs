/*
 * Admits only signed-in users with permission to the medical practices page. Without a session
 * user it redirects to /admin, and when handler.ValidatePermission rejects this page's path it
 * redirects to Admin.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_business;
using System.Reflection;

public partial class Medical_Practices : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!framework_library.utils.verifySession("user"))
            {
                Response.Redirect("/admin", false);
            }
            else
            {
                // Permission is checked against Page.AppRelativeVirtualPath, so moving or renaming
                // the page changes which permission applies.
                if (!handler.ValidatePermission(Page.AppRelativeVirtualPath))
                    Response.Redirect("Admin.aspx");
            }
        }
        catch (Exception exc)
        {
            framework_library.exception.HandleException("Admin_Content:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
