/*
 * Admits only super admins. A request without a "user" session goes to /admin, and any other user
 * type goes to /home.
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

public partial class Admin : System.Web.UI.Page {
    protected void Page_Load(object sender, EventArgs e) {
        if (!utils.verifySession("user")) {
            Response.Redirect("/admin");
        }
        else {
            oUser cUser = (oUser)Session["user"];
            // GetHashCode on the enum gives its integer value, which is compared with the stored
            // userType.
            if (cUser.userType != pNums.UserType.SuperAdmin.GetHashCode()) {
                Response.Redirect("/home");
            }
        }
    }
}
