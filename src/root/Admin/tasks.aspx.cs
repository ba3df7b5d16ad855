/*
 * Code-behind for the admin tasks page, whose load handler sends any exception to the shared
 * exception handler and then to the error page.
 */
using System;
using System.Reflection;

public partial class Admin_Tasks : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Admin_Content:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
