/*
 * Guards the medical admins page. A request with no "user" session goes to /admin, and one without
 * permission for this path goes to Admin.aspx.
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

public partial class Medical_MedAdmins : System.Web.UI.Page {
    #region Events
    protected void Page_Load(object sender, EventArgs e) {
        if (!utils.verifySession("user")) {
            // Both redirects in this method use the default overload, which ends the response
            // immediately.
            Response.Redirect("/admin");
        }
        else {
            if (!handler.ValidatePermission(this.Page.AppRelativeVirtualPath)) {
                Response.Redirect("Admin.aspx");
            }
        }
    }
    #endregion
}
