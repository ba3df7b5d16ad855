/*
 * Guards every page that uses this admin master layout. On each load it sends visitors without a
 * session user back to /admin, and its handlers close the current view or log out. Each handler
 * catches any exception, logs it through exception.HandleException with the session user, and
 * redirects to /error without ending the response at once.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_library;
using framework_business;
using System.Reflection;

public partial class Administration : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!utils.verifySession("user"))
                Response.Redirect("/admin");
        }
        catch (Exception exc)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSearch_Click(object sender, EventArgs e)
    {
        try
        {
 
        }
        catch (Exception exc)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            // Reloads the same page with the query string cut off, so /admin/page.aspx?id=5
            // becomes /admin/page.aspx and any view chosen by query values is closed.
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
        catch (Exception exc)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkLogOut_Click(object sender, EventArgs e)
    {
        try
        {
            // Logging out consists only of setting the session user to null and returning to
            // /admin.
            Session["user"] = null;
            Response.Redirect("/admin", false);
        }
        catch (Exception exc)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
