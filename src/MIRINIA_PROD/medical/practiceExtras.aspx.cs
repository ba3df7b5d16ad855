/*
 * Guards a page on load. The "user" session is checked first, and then a permission check on the
 * app-relative page path. Failures of either check redirect away.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;
using System.Reflection;

public partial class Medical_PracticeExtras : System.Web.UI.Page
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
            // Exceptions from either check are logged with this page's label and sent to the error
            // page.
            exception.HandleException("Medical_PracticeExtras:", MethodBase.GetCurrentMethod().Name, Ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
