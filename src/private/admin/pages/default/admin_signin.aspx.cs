/*
 * Signs administrators in and resets their passwords. A user counts as signed in once an oUser is
 * stored in Session["user"], through one of three paths: vendor credentials from app settings, an
 * email and encrypted password matched against stored users, or a Google profile posted to the
 * static GoogleLogin page method. The password path accepts only users whose customerCode equals
 * the current setup code or EVOL-1. The vendor path builds an EVOL-1 user itself. The setup record
 * from handler.ReturnSetup decides the logo, whether Google sign-in is shown and where a signed-in
 * user is sent.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_library;
using framework_business;
using System.Reflection;
using System.Web.Services;

public partial class Admin_SignIn : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Setup is read before the postback check because the Google sign-in visibility at the end
        // is set on postbacks too.
        oSetup setup = handler.ReturnSetup(false);
        if (!Page.IsPostBack)
        {
            // On a first visit, a signed-in super admin of this setup or of EVOL-1 goes to
            // Admin.aspx. A super admin of another customer stays on this page, and any other user
            // type goes to /home.
            if (utils.verifySession("user"))
            {
                oUser sessionUser = (oUser)Session["user"];
                // GetHashCode on the enum yields its underlying integer, which is compared with
                // the stored userType number.
                if (sessionUser.userType == pNums.UserType.SuperAdmin.GetHashCode())
                {
                    if (setup.code == sessionUser.customerCode)
                    {
                        Response.Redirect("Admin.aspx", false);
                    }
                    else if (sessionUser.customerCode == "EVOL-1")
                    {
                        Response.Redirect("Admin.aspx", false);
                    }
                }
                else
                    Response.Redirect("/home", false);
            }

            // Without an uploaded logo, the image keeps the source set in the markup.
            if (setup.logoUploaded != string.Empty)
                imgLogo.Src = "~/upload/image/" + setup.logoUploaded;
        }
        divGoogleSignIn.Visible = setup.isGoogleSignIn;
    }
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        bool login = false;
        try
        {
            // Vendor credentials come straight from app settings and skip the user table. The
            // session gets an in-memory super admin with recId -1 and customerCode EVOL-1 that is
            // never saved.
            if (txtEmail.Value == ConfigurationManager.AppSettings["VendorEmail"] && txtPassword.Value == ConfigurationManager.AppSettings["VendorPassword"])
            {
                oUser usrEvolution = new oUser
                {
                    customerCode = "EVOL-1",
                    name = "Palette Admin User",
                    email = txtEmail.Value,
                    isSetup = true,
                    recId = -1,
                    isActive = true,
                    userType = pNums.UserType.SuperAdmin.GetHashCode()
                };
                Session["user"] = usrEvolution;
                login = true;
            }
            else
            {
                // Stored passwords are compared in encrypted form, so the typed password is
                // encrypted with the EncryptionKey setting before the lookup.
                encryption enc = new encryption(ConfigurationManager.AppSettings["EncryptionKey"]);
                string pEmail = txtEmail.Value;
                string pPassword = enc.encryptValue(txtPassword.Value);

                oSetup cnSetup = handler.ReturnSetup(false);
                // The criteria pair each listed field with the matching comma-separated value:
                // email, encrypted password and isActive 1. The first returned user tied to this
                // setup's code, or to EVOL-1, is signed in, and matches for other customers are
                // skipped.
                foreach (oUser clsUser in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "email,password,isActive", pEmail + "," + pPassword + ",1", "", "pal_", true))
                {
                    if (cnSetup.code == clsUser.customerCode)
                    {
                        Session["user"] = clsUser;
                        login = true;
                        break;
                    }
                    else if (clsUser.customerCode == "EVOL-1")
                    {
                        Session["user"] = clsUser;
                        login = true;
                        break;
                    }
                }
            }

            if (login)
            {
                Response.Redirect(GetRedirectPath(), false);
            }
            else
            {
                // With no accepted match the result panel is shown, without saying which check
                // failed.
                pnlResult.Visible = true;
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("SignIn:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Hides the failure panel and picks the landing page from the setup: isWebsite false gives
    /// /home, true gives Admin.aspx.
    /// </summary>
    private string GetRedirectPath()
    {
        pnlResult.Visible = false;

        oSetup setup = handler.ReturnSetup(false);

        if (!setup.isWebsite)
        {
            return "/home";
        }
        else
        {
            return "Admin.aspx";
        }
    }


    /// <summary>
    /// Called from client script with the Google profile fields. Being static, it has no page
    /// instance and works through HttpContext.Current.Session. It returns the path for the browser
    /// to open: empty when no matching user exists, /error after an exception.
    /// </summary>
    [WebMethod]
    public static string GoogleLogin(string name, string email, string profileId, string givenName, string familyName, string imageURL)
    {
        try
        {
            string redirectPath = "";
            oGoogleUser objGProfile = new oGoogleUser();
            // A stored Google profile for the email is reused, the last one returned if several
            // match; otherwise the new profile created above is filled in.
            foreach (oGoogleUser clsGProfile in xData.GetTypedByCriteriaSpecific("recId", typeof(oGoogleUser), "email", email, "", "pal_", true))
                objGProfile = clsGProfile;

            // The profile is overwritten with the values just received on every sign-in.
            objGProfile.email = email;
            objGProfile.familyName = familyName;
            objGProfile.givenName = givenName;
            objGProfile.imageURL = imageURL;
            objGProfile.name = name;
            objGProfile.profileId = profileId;

            oUser clsUser = new oUser();
            oSetup cnSetup = handler.ReturnSetup(false);
            // The user is looked up by email and by a customerCode criterion built from this
            // setup's code and EVOL-1; the last match is kept.
            foreach (oUser item in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "email,customerCode", email + ",~()" + cnSetup.code + "|EVOL-1", "", "pal_", true))
            {
                clsUser = item;
            }
            // A recId of 0 means the loop found nothing, so no session is set, the profile is not
            // saved and an empty path is returned.
            if (clsUser.recId == 0)
            {
                //no user
            }
            else
            {
                objGProfile.userId = clsUser.recId;
                HttpContext.Current.Session["user"] = clsUser;

                // An existing profile is updated in place; a new one is inserted and takes the id
                // that SaveTyped returns.
                if (objGProfile.recId > 0)
                    xData.UpdateTyped("recId", objGProfile.recId.ToString(), typeof(oGoogleUser), objGProfile, "pal_", true);
                else
                    objGProfile.recId = xData.SaveTyped("recId", typeof(oGoogleUser), objGProfile, "pal_", true);

                if (!cnSetup.isWebsite)
                {
                    redirectPath = "/home";
                }
                else
                {
                    // This path starts with a slash, unlike the Admin.aspx from GetRedirectPath,
                    // so it resolves from the site root wherever the browser navigates from.
                    redirectPath = "/Admin.aspx";
                }

            }
            return redirectPath;

        }
        catch (Exception exc)
        {
            exception.HandleException("SignIn:", MethodBase.GetCurrentMethod().Name, exc, HttpContext.Current.Session["user"], true);
            return "/error";
        }
    }



    protected void lnkForgot_Click(object sender, EventArgs e)
    {
        pnlLogin.Visible = false;
        pnlForgot.Visible = true;
    }

    protected void lnkBackToLogin_Click(object sender, EventArgs e)
    {
        pnlLogin.Visible = true;
        pnlForgot.Visible = false;

        // Returning to the login panel is a postback, so a startup script calling renderButton()
        // is registered to run once the returned page loads.
        ScriptManager.RegisterStartupScript(this, GetType(), "renderButton", "renderButton();", true);
    }

    protected void btnReset_Click(object sender, EventArgs e)
    {
        string encCode = string.Empty;
        bool userExist = false;
        try
        {
            // The criteria name only this setup's code, not EVOL-1 as the sign-in lookups do, and
            // require the user to be active.
            oSetup setup = handler.ReturnSetup(false);
            foreach (oUser clsUser in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "isActive,email,customerCode", "1," + txtResetEmail.Value + "," + setup.code, "", "pal_", true))
            {
                userExist = true;
                encryption enc = new encryption(ConfigurationManager.AppSettings["ResetKey"]);
                // Each matching user gets a fresh six-character reset code saved with isReset set.
                // If several users match, each gets its own code and email.
                clsUser.isReset = true;
                clsUser.resetCode = utils.RandomString(6, true);
                clsUser.dateUpdated = DateTime.Now;
                if (xData.UpdateTyped("recId", clsUser.recId.ToString(), typeof(oUser), clsUser, "pal_", true))
                {
                    // The mailed code is encrypted with the separate ResetKey setting and
                    // URL-encoded so it can sit inside a link.
                    encCode = HttpUtility.UrlEncode(enc.encryptValue(clsUser.resetCode));

                    //send email
                    oEmail email = new oEmail();
                    string template = string.Empty;
                    string templateName = string.Empty;
                    // The first email template whose name contains reset, in any letter case,
                    // supplies the body and the subject text. With no such template the body is
                    // empty.
                    foreach (oTemplate clsTemplate in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", pNums.TemplateType.Email.GetHashCode().ToString(), "", "pal_", false))
                    {
                        if (clsTemplate.templateName.ToLower().Contains("reset"))
                        {
                            template = clsTemplate.templateContent;
                            templateName = clsTemplate.templateName;
                            break;
                        }
                    }

                    // Relative image sources and the {WebAddress} token become absolute addresses
                    // built from the WebAddy setting, and {encCode} receives the encoded reset
                    // code.
                    template = template.Replace("src=\"/images", "src=\"" + ConfigurationManager.AppSettings["WebAddy"] + "/images");
                    template = template.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);

                    template = template.Replace("{encCode}", encCode);
                    email.fromAddress = setup.communicationEmail;
                    email.toAddress = clsUser.email;
                    email.Body = template;
                    email.Subject = ConfigurationManager.AppSettings["subject"].Replace("{content}", templateName);
                    // Success is reported only when sending works. A failed update or send leaves
                    // the label hidden, and no not-found message appears because a user did match.
                    if (communication.SendAnEmail(email, setup.sendingEmailName))
                    {
                        lblResultReset.Visible = true;
                        lblResultReset.Text = "Success: We have sent you further instructions.";
                    }
                }



            }
            // Shown only when the loop found no active user of this setup with the given email.
            if (!userExist)
            {
                lblResultReset.Visible = true;
                lblResultReset.Text = "Email address not found.";
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
