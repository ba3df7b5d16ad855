/*
 * Handles password-reset links. The "q" value is decrypted with the ResetKey setting and matched
 * to an active user of this installation, and the form is shown only for a user flagged for reset
 * and updated less than 12 hours ago. Any other link shows the expired panel, and a missing "q"
 * goes to /home. The reset button saves the new password for the user held in session.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;
using framework_library;
using framework_business;

public partial class Reset : System.Web.UI.Page {
    protected void Page_Load(object sender, EventArgs e) {
        Boolean hasReset = false;

        try {
            if (!this.Page.IsPostBack) {
                #region "Query String"
                if (Request.QueryString["q"] != null && Request.QueryString["q"] != string.Empty) {
                    encryption enc = new encryption(System.Configuration.ConfigurationManager.AppSettings["ResetKey"]);
                    String code = string.Empty;
                    try {
                        // A failed decryption is swallowed, and code stays as it was.
                        code = enc.decryptData(Request.QueryString["q"]);
                    }
                    catch {}

                    oSetup oSetup = handler.ReturnSetup(false);

                    // The user must be active, hold this reset code and carry the setup's customer
                    // code.
                    ArrayList aUser = xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "isActive,resetCode,customerCode", "1," + code+ "," + oSetup.code, "", "pal_", true);
                    foreach (oUser oUserItem in aUser) {
                        // The 12-hour window counts from dateUpdated: a user updated at 09:00
                        // passes until just before 21:00. The first passing user wins and ends the
                        // loop.
                        if (oUserItem.isReset && oUserItem.dateUpdated.AddHours(12) > DateTime.Now) {
                            Session["userRST"] = oUserItem;
                            hasReset = true;
                            break;
                        }
                        else {
                            hasReset = false;
                        }
                    }

                    if (hasReset) {
                        pnlResetPassword.Visible = true;
                        pnlResetExpired.Visible = false;
                    }
                    else {
                        pnlResetPassword.Visible = false;
                        pnlResetExpired.Visible = true;
                    }
                }
                else {
                    Response.Redirect("/home", false);
                }
                #endregion
            }
        }
        catch (Exception ex) {
            exception.HandleException("Reset:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    protected void btnReset_Click(object sender, EventArgs e) {
        try {
            // The click only acts when Page_Load has stored a userRST session from a valid link;
            // otherwise it does nothing.
            if (utils.verifySession("userRST")) {
                oUser cUser = (oUser)Session["userRST"];
                // The new password is encrypted with the EncryptionKey setting, which is a
                // different setting from the ResetKey used for links.
                encryption enc = new encryption(System.Configuration.ConfigurationManager.AppSettings["EncryptionKey"]);
                cUser.password = enc.encryptValue(this.txtResetPassword.Value);
                // Clearing isReset and resetCode and stamping dateUpdated makes the same link fail
                // the Page_Load check afterwards.
                cUser.isReset = false;
                cUser.resetCode = string.Empty;
                cUser.dateUpdated = DateTime.Now;

                if (xData.UpdateTyped("recId", cUser.recId.ToString(), typeof(oUser), cUser, "pal_", true)) {
                    // Once the update succeeds, the reset user becomes the signed-in "user".
                    Session["user"] = cUser;
                    Response.Redirect("/home", false);
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("Reset:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
