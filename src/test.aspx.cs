/*
 * The import button reads active, unpurged users from the alternate data source. Each one's first
 * name, last name and email are copied onto a new oUser of patient type with a fixed customer code
 * and an empty password.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;
using System.Net.Mail;

public partial class Test : System.Web.UI.Page {
    protected void btnImport_Click(object sender, EventArgs e) {
        GetUsers();
    }
    private void GetUsers() {
        // The criteria pair up by position, isActive=1 and isPurged=0, with userId as the key
        // column and no sort order.
        ArrayList aUsers = xDataAlt.GetTypedByCriteriaSpecific("userId", typeof(oAccessUsers), "isActive,isPurged", "1,0", "", "", false);
        foreach (oAccessUsers accUser in aUsers) {
            oUser cUser = new oUser();
            cUser.customerCode = "GLOB-1";
            cUser.userType = pNums.UserType.Patient.GetHashCode();
            cUser.name = accUser.userFirstname;
            cUser.surname = accUser.userLastname;
            cUser.email = accUser.userEmailAddress;
            cUser.password = "";
        }
    }
}
