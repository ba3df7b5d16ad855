/*
 * Admits a setup user to the customers page only when the installation's setup has one specific
 * code and its licence names that same customer code. Every other case, including a missing "user"
 * session, goes back to /admin, and exceptions go to /error.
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

public partial class Admin_Customers : System.Web.UI.Page {
    protected void Page_Load(object sender, EventArgs e) {
        try {
            if (!utils.verifySession("user")) {
                Response.Redirect("/admin", false);
            }
            else {
                oUser cUser = (oUser)Session["user"];

                oSetup oSetup = handler.ReturnSetup(false);
                // Both conditions must hold: the setup code must match, and the session user must
                // be flagged isSetup.
                if (oSetup.code == "FENLENIA-1" && cUser.isSetup) {
                    oLicence oLicence = licenceHandler.GetLicence(oSetup.licenceKey);
                    // The licence is looked up by the setup's licence key. On a match the branch
                    // is empty, so the page simply renders.
                    if (oLicence.customerCode == oSetup.code) {
                    }
                    else {
                        Response.Redirect("/admin", false);
                    }
                }
                else {
                    Response.Redirect("/admin", false);
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("Admin_Content:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
