/*
 * Restricts the releases page to one case: a session user whose isSetup flag is true, on a setup
 * whose code is EVOL-1, whose licence (found by the setup's licence key) carries that same
 * customer code. Any failed check redirects to /admin, and exceptions are logged and redirect to
 * /error.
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

public partial class Admin_Releases : System.Web.UI.Page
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
                oUser sessionUser = (oUser)Session["user"];
                oSetup setup = handler.ReturnSetup(false);
                if (setup.code == "EVOL-1" && sessionUser.isSetup == true)
                {
                    oLicence licence = licenceHandler.GetLicence(setup.licenceKey);
                    // A matching licence lets the page render by doing nothing further; for
                    // example, a licence with customerCode EVOL-1 passes, while any other code is
                    // sent back to /admin.
                    if (licence.customerCode == setup.code)
                    {
                    }
                    else
                    {
                        Response.Redirect("/admin", false);
                    }
                }
                else
                {
                    Response.Redirect("/admin", false);
                }
            }
        }
        catch (Exception exc)
        {
            framework_library.exception.HandleException("Admin_Content:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
