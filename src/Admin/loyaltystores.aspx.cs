/*
 * Guards the loyalty stores admin page. A request without a "user" session is sent to /admin, and
 * a signed-in user without permission for this path is sent to Admin.aspx. Exceptions are logged
 * and redirected to /error.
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

public partial class Admin_LoyaltyStores : System.Web.UI.Page {
    protected void Page_Load(object sender, EventArgs e) {
        try {
            if (!utils.verifySession("user")) {
                Response.Redirect("/admin", false);
            }
            else {
                if (!handler.ValidatePermission(this.Page.AppRelativeVirtualPath)) {
                    Response.Redirect("Admin.aspx");
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("Admin_LoyaltyStores:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
