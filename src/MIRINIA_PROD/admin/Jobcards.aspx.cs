/*
 * Loads with no session or permission check. Its try block is empty, so the logging and error
 * redirect in the catch have no code to guard.
 */
using System;
using System.Web;
using framework_library;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;

public partial class Admin_Jobcards : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            
            
        }
        catch (Exception Ex)
        {
            exception.HandleException("Admin_Content:", MethodBase.GetCurrentMethod().Name, Ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }
}
