/*
 * Lets a logged-in user stay on the page only if their user record is flagged as set up and the
 * licence looked up by the setup's licence key has the setup's customer code. Any other case
 * redirects to the admin root, and exceptions are logged and sent to the error page.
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

public partial class Admin_Projects : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!utils.verifySession("user")) Response.Redirect("/admin", false);
            else
            {
                oUser user = (oUser)Session["user"];
                // The setup is fetched before the flag test, so it is loaded even for users who
                // are then redirected.
                oSetup tsetup = handler.ReturnSetup(false);
                if (user.isSetup)
                {
                    //we need to check if the licence code matched the customer code.
                    oLicence lic = licenceHandler.GetLicence(tsetup.licenceKey);
                    // For example, a licence customer code of "A" against a setup code of "B"
                    // sends the user back to the admin root.
                    if (lic.customerCode != tsetup.code)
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
        catch (Exception Ex)
        {
            exception.HandleException("Admin_Content:", MethodBase.GetCurrentMethod().Name, Ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }
}
