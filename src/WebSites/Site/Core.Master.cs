/*
 * Master page shared by the site's pages: on the first request it reads the site setup, processes
 * an encrypted "auth" query value, sets the title and meta tags, theme, terms and privacy text and
 * footer year, and fills the profile form when a user is in Session. Postback handlers cover
 * registration and profile update, login with redirects that carry a fresh auth token, password
 * reset mail, email and SMS subscriptions, contact enquiries, a downloadable PDF and a month-end
 * checklist saved as surface data. The Session "user" entry is the shared state: Page_Load,
 * registration and login set it, and the profile, login and checklist code read it. Most methods
 * catch every exception, log it through exception.HandleException and call
 * Response.Redirect("/error", false), which does not end the response, so the rest of the page
 * lifecycle still runs. The two tips handlers only log.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Routing;
using framework_library;
using framework_business;
using System.Reflection;

public partial class Core : System.Web.UI.MasterPage
{
  /// <summary>
  /// Rebuilds the checklist items for the current month and returns true when at least one checkbox
  /// item is left unticked. Login uses that result to decide whether to open the checklist modal.
  /// </summary>
  private bool BindMonthEndCheckboxListAndShow()
  {
    // Starts as true, so a surface with no checkbox fields counts as complete and the method
    // returns false.
    bool isComplete = true;

    try
    {
      // These direct casts throw if a control of another type has the same id. The thrown
      // exceptions are handled by the catch block below, like the explicit ones.
      UpdatePanel upChecklist = (UpdatePanel)FindControl("upChecklist");
      if (upChecklist == null)
        throw new Exception("upChecklist not found.");

      CheckBoxList chkMonthEndChecklist = (CheckBoxList)upChecklist.FindControl("chkMonthEndChecklist");
      if (chkMonthEndChecklist == null)
        throw new Exception("chkMonthEndChecklist not found.");

      Label lblMonthEndChecklistHead = (Label)upChecklist.FindControl("lblMonthEndChecklistHead");

      // Clearing first stops a rebind after a tick, from the change handler, from adding the items
      // a second time.
      chkMonthEndChecklist.Items.Clear();
      string periodFieldName = "";
      // Six digits, year then two-digit month. It must match the text that
      // chkMonthEndChecklist_SelectedIndexChanged stores in the Period field.
      string periodSearch = DateTime.Now.ToString("yyyyMM");

      if (lblMonthEndChecklistHead != null)
        lblMonthEndChecklistHead.Text = "Month End Checklist - " + DateTime.Now.ToString("MMM yyyy");

      // Every surface named MonthEndChecklist is processed, and its items are added to the same
      // list. periodFieldName is kept from one iteration to the next.
      foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", "MonthEndChecklist", "", "pal_"))
      {
        ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surface.recId.ToString(), "sequence", "pal_");

        if (fields == null || !(fields.Count > 0))
          throw new Exception("No fields found for surface Month End Checklist.");

        #region Find out what the period field name is
        // The field whose display label is "Period" supplies the column name used below to keep
        // only this month's rows.
        foreach (oSurfaceField field in fields)
        {
          if (field.surfaceFieldDisplay == "Period")
          {
            periodFieldName = field.surfaceFieldName;
            break;
          }
        }

        if (periodFieldName == "")
          throw new Exception("No Period field found for surface Month End Checklist.");
        #endregion

        // Rows are read by field name, so a column must exist for periodFieldName and for each
        // checkbox field's surfaceFieldName.
        DataTable surfacedata = xData.GetSurfaceData(surface.recId, false);

        foreach (oSurfaceField field in fields)
        {
          // Only fields of the Checkbox type become list items. Period and any other fields are
          // skipped.
          if (field.surfaceFieldTypeId != pNums.FieldType.Checkbox.GetHashCode())
            continue;

          // Underscores in the label are shown as commas. The item value is the field name, which
          // the change handler matches on when it saves.
          ListItem li = new ListItem(field.surfaceFieldDisplay.Replace("_", ","), field.surfaceFieldName);
          li.Attributes.Add("class", "checkbox");
          li.Selected = false;

          // A box is ticked if any row for this month holds "1" in its column. Rows from other
          // months are ignored, and a later "0" never clears an earlier tick.
          foreach (DataRow dr in surfacedata.Rows)
          {
            if (dr[periodFieldName].ToString() != periodSearch)
              continue;

            foreach (DataColumn dc in surfacedata.Columns)
            {
              if (dc.ColumnName == field.surfaceFieldName)
              {
                if (dr[dc].ToString() == "1")
                  li.Selected = true;

                break;
              }
            }
          }

          chkMonthEndChecklist.Items.Add(li);

          // One unticked item is enough to mark the checklist incomplete.
          if (!li.Selected)
            isComplete = false;
        }
      }
    }
    catch (Exception err)
    {
      exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      // With endResponse false the method still returns, using whatever isComplete was when the
      // exception occurred.
      Response.Redirect("/error", false);
    }

    // Inverted: true means work remains, not that the list is complete.
    return !isComplete;
  }

  /// <summary>
  /// set page section titles for optimistaion 
  /// </summary>
  private void SetupPageOptimisation()
  {
    // The empty defaults mean that pages outside the switch keep whatever title the markup or
    // Page_Load sets.
    String PageTitle = String.Empty;
    String keywords = String.Empty;
    String description = String.Empty;

    try
    {
      // Lower-cased so the case labels match whatever the casing of the request path.
      String FilePath = Page.AppRelativeVirtualPath.ToLower();

      switch (FilePath)
      {
        case "~/default.aspx":
          break;
        case "~/canvas.aspx":
          // The canvas name comes from the route. Only the first matching canvas supplies the SEO
          // values, and if none is found the title stays empty and nothing is applied.
          string canvasTitle = handler.GetRoutedData("canvas-title");
          ArrayList alCanvas = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name", canvasTitle, "", "pal_");

          foreach (oCanvas p in alCanvas)
          {
            PageTitle = p.seoTitle;
            keywords = p.seoKeywords;
            description = p.seoDescription;

            break;
          }
          break;
        case "~/media.aspx":
          PageTitle = "Media";
          keywords = "Media";
          description = "Media";
          break;
        default:
          break;
      }

      // Tags are written only when a title was found. Page_Load later overwrites Page.Title for
      // the default and error pages.
      if (PageTitle != string.Empty)
        AddPageOptimisation(PageTitle, keywords, description);
    }
    catch (Exception err)
    {
      exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Adds the title and meta tags
  /// </summary>
  /// <param name="PageTitle"></param>
  /// <param name="keywords"></param>
  /// <param name="description"></param>
  private void AddPageOptimisation(String PageTitle, String keywords, String description)
  {
    // Sets the page title and fills the content attribute of the two meta controls in the master
    // markup.
    Page.Title = PageTitle;
    metKeywords.Attributes.Add("content", keywords);
    metDescription.Attributes.Add("content", description);
  }

  /// <summary>
  /// Scans active content in sequence order. A title containing "terms" fills lblTerms and one
  /// containing "privacy" fills lblPrivacy. A later match overwrites an earlier one, and one title
  /// can fill both labels.
  /// </summary>
  void PopulateTerms()
  {
    try
    {
      ArrayList alContent = xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "isActive", "1", "sequence", "pal_");

      foreach (oContent c in alContent)
      {
        if (c.title.ToLower().Contains("terms"))
        {
          lblTerms.Text = c.contentHTML;
        }
        if (c.title.ToLower().Contains("privacy"))
        {
          lblPrivacy.Text = c.contentHTML;
        }
      }
    }
    catch (Exception err)
    {
      exception.HandleException("Palette Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Switches the registration form into update mode for a signed-in user. The password box is not
  /// filled.
  /// </summary>
  private void PopulateUserValues(oUser _usr)
  {
    try
    {
      lblRegProfileHeading.Text = "Update My Details";

      txbRegName.Text = _usr.name;
      txbRegLastName.Text = _usr.surname;
      txbRegTelephone.Text = _usr.tel;
      txbRegEmail.Text = _usr.email;
      // A stored cookieId ticks remember-me. The box is never unticked here.
      if (_usr.cookieId != string.Empty)
        chkRegRememberMe.Checked = true;
      chkRegTerms.Checked = _usr.isTermsAccepted;

      // Same enable and style rule as chkRegTerms_CheckedChanged, so the Update button is usable
      // only once terms are accepted.
      if (chkRegTerms.Checked)
      {
        btnRegister.Enabled = true;
        btnRegister.CssClass = "btn btn-success";
      }
      else
      {
        btnRegister.Enabled = false;
        btnRegister.CssClass = "btn";
      }

      // Only the first subscriber with this email sets the box. If none exists, the checkbox keeps
      // its markup default.
      foreach (oSubscriber sub in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriber), "email", _usr.email, "", "pal_"))
      {
        chkSubscribe.Checked = sub.isActive;
        break;
      }

      // SMS subscriptions are matched on the user's telephone number, not on the email.
      foreach (oSubscriberSMS subSms in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriberSMS), "mobile", _usr.tel, "", "pal_"))
      {
        chkSubscribeSMS.Checked = subSms.isActive;
        break;
      }

      btnRegister.Text = "Update";
    }
    catch (Exception err)
    {
      exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Everything runs on the first request only. Postbacks keep control state from view state and
  /// leave the work to the event handlers.
  /// </summary>
  protected void Page_Load(object sender, EventArgs e)
  {
    oUser u = new oUser();
    oSetup su = new oSetup();

    try
    {
      if (!Page.IsPostBack)
      {
        // The site setup decides whether the Google sign-in block is shown, and its code is
        // compared with the token's first part.
        su = handler.ReturnSetup(false);

        divGoogleSignIn.Visible = su.isGoogleSignIn;

        // The token is URL-decoded, decrypted and split on "|". Its layout, setup code|user
        // id|date with an optional fourth "reg" part, is the one produced by
        // SendSecureRegistrationEmail and btnLogin_Click.
        if (Request.QueryString["auth"] != null && Request.QueryString["auth"] != string.Empty)
        {
          encryption enc = new encryption(ConfigurationManager.AppSettings["EncryptionKey"]);
          string strRead = enc.DecodeUrlString(Request.QueryString["auth"]);
          string dec = enc.decryptData(strRead);
          string[] decread = dec.Split(char.Parse("|"));
          bool replog = true;

          // A token with fewer than three parts is ignored.
          if (decread.Length >= 3)
          {
            // The token must carry this site's code and a non-zero numeric user id. Otherwise
            // replog is cleared.
            if (decread[0] != su.code)
              replog = false;

            int userId = 0;
            int.TryParse(decread[1], out userId);
            if (userId == 0)
              replog = false;

            // Four parts means a registration link. Only the "reg" marker is acted on, and any
            // other fourth part clears replog.
            if (decread.Length == 4)
            {
              switch (decread[3])
              {
                case "reg":
                  // Activates the user from the link and sets hfReg to "1" so the login panel can
                  // react. A user who is already active gets "0".
                  foreach (oUser us in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", decread[1], "", "pal_", true))
                  {
                    if (!us.isActive)
                    {
                      us.isActive = true;
                      xData.UpdateTyped("recId", us.recId.ToString(), typeof(oUser), us, "pal_", true);
                      hfReg.Value = "1";
                      // The login update panel is refreshed so the new hfReg value reaches the
                      // client.
                      upLogin.Update();
                    }
                    else
                    {
                      hfReg.Value = "0";
                    }
                    break;
                  }
                  break;
                default:
                  replog = false;
                  break;
              }
            }
            else
            {
              // A three-part login token is honoured only on the calendar day it was issued. A
              // date that will not parse stays MinValue and fails the test.
              DateTime tokendate = DateTime.MinValue;
              DateTime.TryParse(decread[2], out tokendate);

              if (tokendate.Date != DateTime.Now.Date)
              {
                replog = false;
              }

              if (replog)
              {
                // The Session user is restored only for an active account. An inactive one is
                // silently skipped.
                foreach (oUser us in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", decread[1], "", "pal_", true))
                {
                  if (us.isActive)
                  {
                    Session["user"] = us;
                  }

                  break;
                }
              }
            }
          }
          else
          {
            replog = false;
          }
        }
        else
        {
          hfReg.Value = "0";
        }

        // SetupPageOptimisation runs before the default and error cases below, so on those two
        // pages the customer-name title wins.
        SetupPageOptimisation();
        PopulateTerms();
        SetTheme();

        lblYear.Text = DateTime.Now.Year.ToString();

        oSetup s = handler.ReturnSetup(false);
        string pageTitle = s.customer;
        // Example: customer "X Website" with tradingAs "Y" gives "X Website t/a Y". The label then
        // shows "X t/a Y", while Page.Title keeps " Website". The " t/a " check stops the suffix
        // being added twice.
        if (s.tradingAs != String.Empty && !pageTitle.Contains(" t/a "))
          pageTitle += " t/a " + s.tradingAs;

        lblCustomerName.Text = pageTitle.Replace(" Website", "");

        String FilePath = Page.AppRelativeVirtualPath.ToLower();

        switch (FilePath)
        {
          case "~/default.aspx":

            Page.Title = pageTitle;

            break;
          case "~/error.aspx":

            Page.Title = pageTitle;

            break;
        }

        // Fills the profile form whenever a user is signed in, whether from an earlier visit or
        // from the token just processed.
        if (utils.verifySession("user"))
        {
          u = (oUser)Session["user"];
          PopulateUserValues(u);
        }
      }
    }
    catch (Exception err)
    {
      exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Swaps the href of the link control with id "theme" to /css/Themes/&lt;theme&gt;.css. If the
  /// setup has no theme, or no such link exists, nothing changes.
  /// </summary>
  void SetTheme()
  {
    try
    {
      oSetup set = handler.ReturnSetup(false);

      if (set.theme != null && set.theme != string.Empty)
      {
        HtmlLink lnkTheme = this.Page.Master.FindControl("theme") as HtmlLink;
        if (lnkTheme != null)
          lnkTheme.Href = "/css/Themes/" + set.theme + ".css";
      }
    }
    catch (Exception err)
    {
      exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Handles both a new registration and an update by the signed-in user. Which one depends on
  /// whether the user record already has a recId.
  /// </summary>
  protected void btnRegister_Click(object sender, EventArgs e)
  {
    try
    {
      oSetup set = handler.ReturnSetup(false);

      encryption enc = new encryption(ConfigurationManager.AppSettings["EncryptionKey"]);
      oUser u = new oUser();

      // Clears the logout flag so a fresh sign-in is not treated as logged out.
      Session["logout"] = null;

      if (utils.verifySession("user"))
        u = (oUser)Session["user"];

      u.customerCode = set.code;
      u.isActive = true;
      u.name = txbRegName.Text;
      u.surname = txbRegLastName.Text;
      u.email = txbRegEmail.Text;
      u.tel = txbRegTelephone.Text;
      // The password is replaced by the encrypted textbox value on every save. Login compares
      // against this same encrypted form.
      u.password = enc.encryptValue(txbRegPassword.Text);
      // The anonymous id is stored as cookieId only when remember-me is ticked and anonymous
      // identification supplied one. Otherwise it is cleared.
      if (Request.AnonymousID != null && chkRegRememberMe.Checked)
      {
        u.cookieId = Request.AnonymousID;
      }
      else
      {
        u.cookieId = string.Empty;
      }

      u.isTermsAccepted = chkRegTerms.Checked;

      // Upsert by email. An existing subscriber is updated, even to inactive, but a new one is
      // saved only when the box is ticked.
      oSubscriber sub = new oSubscriber();

      foreach (oSubscriber x in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriber), "email", u.email, "", "pal_"))
      {
        sub = x;
        break;
      }

      sub.name = u.name;
      sub.email = u.email;
      sub.isActive = chkSubscribe.Checked;

      if (sub.recId > 0)
        xData.UpdateTyped("recId", sub.recId.ToString(), typeof(oSubscriber), sub, "pal_", false);
      else
      {
        if (sub.isActive)
          sub.recId = xData.SaveTyped("recId", typeof(oSubscriber), sub, "pal_", false);
      }

      // Same upsert rule for SMS, keyed on the telephone number.
      oSubscriberSMS subSms = new oSubscriberSMS();

      foreach (oSubscriberSMS x in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriberSMS), "mobile", u.tel, "", "pal_"))
      {
        subSms = x;
        break;
      }

      subSms.name = u.name;
      subSms.mobile = u.tel;
      subSms.isActive = chkSubscribeSMS.Checked;

      if (subSms.recId > 0)
        xData.UpdateTyped("recId", subSms.recId.ToString(), typeof(oSubscriberSMS), subSms, "pal_", false);
      else
      {
        if (subSms.isActive)
          subSms.recId = xData.SaveTyped("recId", typeof(oSubscriberSMS), subSms, "pal_", false);
      }

      // An existing user is updated, refreshed in Session, and the page reloads without its query
      // string so any auth token is dropped.
      if (u.recId > 0)
      {
        u.dateUpdated = DateTime.Now;
        if (xData.UpdateTyped("recId", u.recId.ToString(), typeof(oUser), u, "pal_", true))
        {
          Session["user"] = u;
          Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
      }
      else
      {
        // Criteria are comma-joined, giving email, 1 and the site code, so a duplicate means an
        // active user with the same email on this site.
        if (!xData.VerifyExists("recId", typeof(oUser), "email,isActive,customerCode", u.email + ",1," + set.code, "", "pal_", true))
        {
          u.dateCreated = DateTime.Now;
          u.userType = pNums.UserType.Customer.GetHashCode();
          // With a secure path configured, new accounts start inactive and are activated by the
          // emailed link that Page_Load handles.
          if (set.securePath != String.Empty)
          {
            u.isActive = false;
          }
          u.recId = xData.SaveTyped("recId", typeof(oUser), u, "pal_", true);

          if (u.recId > 0)
          {
            if (set.securePath != String.Empty)
            {
              if (SendSecureRegistrationEmail(u))
              {
                lblRegResult.Visible = true;
                lblRegResult.Text = "Thank you for your registering, we have emailed you the steps to login.";
                upRegister.Update();
              }
              else
              {
                // If the confirmation mail cannot be sent, the new user is deleted so the same
                // email can register again.
                xData.DeleteTyped("recId", u.recId.ToString(), typeof(oUser), "pal_", true);
                lblRegResult.Visible = true;
                lblRegResult.Text = "Registration failed, please ensure email details are valid and try again.";
                upRegister.Update();
              }
            }
            else
            {
              // Without a secure path the user is signed in at once. They are sent to the first
              // active secure landing canvas in sequence, else to a fixed page for one setup code,
              // else back to the current URL.
              Session["user"] = u;
              SendRegistrationEmail(u);

              string defaultCanvas = string.Empty;

              foreach (oCanvas x in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "isActive,isSecureLandingPage", "1,1", "sequence", "pal_"))
              {
                defaultCanvas = x.name.ToLower();
                break;
              }

              if (defaultCanvas != string.Empty)
              {
                Response.Redirect(set.securePath + "/pages/" + defaultCanvas, false);
              }
              else if (set.code == "SHOU-1")
              {
                Response.Redirect("/pages/patient~info", false);
              }
              else
              {
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
              }
            }
          }
        }
        else
        {
          lblRegResult.Visible = true;
          lblRegResult.Text = "A user already exists with this email address";
          upRegister.Update();
        }
      }
    }
    catch (Exception err)
    {
      exception.HandleException("Register:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  protected void btnAcceptPayTerms_Click(object sender, EventArgs e)
  {
    // Opens the payment modal on the client after the postback by registering a jQuery call as a
    // startup script.
    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modPay", "$('#modPay').modal();", true);
  }

  /// <summary>
  /// Sends the welcome mail using the first email template whose name contains "registration", with
  /// fields merged from the user. The send result is not used, and with no template the body and
  /// subject are empty.
  /// </summary>
  void SendRegistrationEmail(oUser regUser)
  {
    string content = string.Empty;
    string subject = string.Empty;
    oEmail email = new oEmail();
    bool sendMail = false;

    foreach (oTemplate t in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", pNums.TemplateType.Email.GetHashCode().ToString(), "", "pal_"))
    {
      if (t.templateName.ToLower().Contains("registration"))
      {
        content = t.templateContent;
        subject = t.templateName;
        break;
      }
    }

    utils.MergeHTMData(ref content, utils.BuildFieldCodeList(regUser, false));

    oSetup s = handler.ReturnSetup(false);

    email.fromAddress = s.communicationEmail;
    email.toAddress = regUser.email;
    email.Subject = subject;
    email.Body = content;

    sendMail = communication.SendAnEmail(email, s.sendingEmailName);
  }

  /// <summary>
  /// Builds the activation mail and returns true only when a template whose name contains "secure
  /// registration" exists and the send succeeded. A false result makes btnRegister_Click delete the
  /// new user.
  /// </summary>
  bool SendSecureRegistrationEmail(oUser regUser)
  {
    string content = string.Empty;
    string subject = string.Empty;
    oEmail email = new oEmail();
    oSetup s = handler.ReturnSetup(false);
    bool sendMail = false;
    bool emailAvailable = false;

    foreach (oTemplate t in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", pNums.TemplateType.Email.GetHashCode().ToString(), "", "pal_"))
    {
      if (t.templateName.ToLower().Contains("secure registration"))
      {
        content = t.templateContent;
        subject = t.templateName;
        emailAvailable = true;
        break;
      }
    }

    utils.MergeHTMData(ref content, utils.BuildFieldCodeList(regUser, false));

    string encCode = string.Empty;
    encryption enc = new encryption(ConfigurationManager.AppSettings["EncryptionKey"]);
    // Token layout: setup code|user id|date as yyyy-MM-dd|reg, then encrypted and URL-encoded.
    // Page_Load treats the fourth "reg" part as an activation request.
    encCode = HttpUtility.UrlEncode(enc.encryptValue(s.code + "|" + regUser.recId.ToString() + "|" + DateTime.Now.ToString("yyyy-MM-dd") + "|reg"));
    // The {secureAuth} placeholder in the template becomes the full activation link to the secure
    // home page.
    content = content.Replace("{secureAuth}", s.securePath + "/home?auth=" + encCode);

    email.fromAddress = s.communicationEmail;
    email.toAddress = regUser.email;
    email.Subject = subject;
    email.Body = content;

    if (emailAvailable)
    {
      sendMail = communication.SendAnEmail(email, s.sendingEmailName);
    }

    return sendMail;
  }

  /// <summary>
  /// Runs on the terms checkbox postback. The register button is enabled and styled as a success
  /// button only while terms are ticked.
  /// </summary>
  protected void chkRegTerms_CheckedChanged(object sender, EventArgs e)
  {
    try
    {
      if (chkRegTerms.Checked)
      {
        btnRegister.Enabled = true;
        btnRegister.CssClass = "btn btn-success";
      }
      else
      {
        btnRegister.Enabled = false;
        btnRegister.CssClass = "btn";
      }
    }
    catch (Exception err)
    {
      exception.HandleException("Register:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Signs a user in by email and password, then either shows the month-end checklist or redirects
  /// with an auth token. A failed match does nothing visible.
  /// </summary>
  protected void btnLogin_Click(object sender, EventArgs e)
  {
    try
    {
      oSetup set = handler.ReturnSetup(false);

      Session["logout"] = null;
      encryption enc = new encryption(ConfigurationManager.AppSettings["EncryptionKey"]);
      bool validUser = false;
      int userType = 0;

      // Stored passwords are encryptValue output, so the lookup is made on the encrypted form of
      // the typed password.
      string encPass = enc.encryptValue(txtPassword.Value);
      string email = txtEmail.Value;
      string encCode = string.Empty;

      foreach (oUser u in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "email,password", email + "," + encPass, "", "pal_", true))
      {
        // A user is accepted when their customer code matches this site. A user from one other
        // fixed code is also accepted if their type ranks above Client and is not DataLoader.
        if (u.customerCode == set.code)
        {
          validUser = true;
        }
        else if ((u.customerCode == "EVOL-1" && u.userType > pNums.UserType.Client.GetHashCode()) && u.userType != (int)pNums.UserType.DataLoader)
        {
          validUser = true;
        }

        if (validUser)
        {
          // The first accepted user gets a logon timestamp and is put in Session, then the loop
          // stops.
          userType = u.userType;
          u.dateLoggedOn = DateTime.Now;
          xData.UpdateTyped("recId", u.recId.ToString(), typeof(oUser), u, "pal_", true);

          if (set.securePath != string.Empty)
          {
            Session["user"] = u;
            // The three-part token, code|id|date, is built only when a secure path exists.
            // Otherwise encCode stays empty and redirects end with an empty "?auth=".
            encCode = HttpUtility.UrlEncode(enc.encryptValue(set.code + "|" + u.recId.ToString() + "|" + DateTime.Now.ToString("yyyy-MM-dd")));
          }
          else
          {
            Session["user"] = u;
          }
          break;
        }
      }

      if (validUser)
      {
        // For one setup code, the configured MonthEndUser email, compared case-insensitively,
        // stays on the page: the navigation control is reloaded, then the checklist modal opens if
        // items are unticked, or the login modal closes.
        if (set.code == "SHOU-1" && ConfigurationManager.AppSettings["MonthEndUser"] != null && ConfigurationManager.AppSettings["MonthEndUser"].ToUpper() == email.ToUpper())
        {
          // ReloadControl is bound at run time. A missing control or method throws and falls into
          // the catch block.
          object ctrl = this.FindControl("navigation1");

          ((dynamic)ctrl).ReloadControl();

          if (BindMonthEndCheckboxListAndShow())
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modChecklist", "ShowChecklistModal();", true);
          else
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "closeLogin", "$('#modLogin').modal('hide');", true);
        }
        else if (userType == pNums.UserType.Customer.GetHashCode() && set.code == "SHOU-1")
          Response.Redirect(set.securePath + "/pages/patient~info?auth=" + encCode, false);
        else
        {
          string defaultCanvas = string.Empty;

          // Only customer accounts go to the first active secure landing canvas. Other users fall
          // through to the page-based redirect.
          if (userType == pNums.UserType.Customer.GetHashCode())
          {
            foreach (oCanvas x in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "isActive,isSecureLandingPage", "1,1", "sequence", "pal_"))
            {
              defaultCanvas = x.name.ToLower();
              break;
            }
          }

          if (defaultCanvas != string.Empty)
          {
            Response.Redirect(set.securePath + "/pages/" + defaultCanvas + "?auth=" + encCode, false);
          }
          else
          {
            // A canvas page returns to the same canvas under the secure path. Every other page
            // goes to the secure home.
            string FilePath = Page.AppRelativeVirtualPath.ToLower();

            switch (FilePath)
            {
              case "~/default.aspx":
                Response.Redirect(set.securePath + "/home?auth=" + encCode, false);
                break;
              case "~/canvas.aspx":
                string canvasTitle = handler.GetRoutedData("canvas-title");
                Response.Redirect(set.securePath + "/pages/" + canvasTitle + "?auth=" + encCode, false);
                break;
              case "~/error.aspx":
                Response.Redirect(set.securePath + "/home?auth=" + encCode, false);
                break;
              default:
                Response.Redirect(set.securePath + "/home?auth=" + encCode, false);
                break;
            }
          }
        }
      }
    }
    catch (Exception err)
    {
      exception.HandleException("Login:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Upserts an email subscriber as active, then does the same for SMS when a mobile number was
  /// entered. Any successful save shows the same thank-you text.
  /// </summary>
  protected void btnSubscribe_Click(object sender, EventArgs e)
  {
    try
    {
      oSubscriber s = new oSubscriber();

      foreach (oSubscriber sub in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriber), "email", txbEmailSubscribe.Text, "", "pal_"))
      {
        s = sub;
        break;
      }

      s.email = txbEmailSubscribe.Text;
      s.name = txtNameSubscribe.Text;
      s.isActive = true;

      if (s.recId > 0)
      {
        if (xData.UpdateTyped("recId", s.recId.ToString(), typeof(oSubscriber), s, "pal_", false))
        {
          lblResultSubscribe.Visible = true;
          lblResultSubscribe.Text = "Thank you for subscribing.";
        }
      }
      else
      {
        s.recId = xData.SaveTyped("recId", typeof(oSubscriber), s, "pal_", false);

        if (s.recId > 0)
        {
          lblResultSubscribe.Visible = true;
          lblResultSubscribe.Text = "Thank you for subscribing.";
        }
      }

      if (txbMobileSubscribe.Text != string.Empty)
      {
        oSubscriberSMS sms = new oSubscriberSMS();

        foreach (oSubscriberSMS subSms in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriberSMS), "mobile", txbMobileSubscribe.Text, "", "pal_"))
        {
          sms = subSms;
          break;
        }

        sms.mobile = txbMobileSubscribe.Text;
        sms.name = txtNameSubscribe.Text;
        sms.isActive = true;

        if (sms.recId > 0)
        {
          if (xData.UpdateTyped("recId", sms.recId.ToString(), typeof(oSubscriberSMS), sms, "pal_", false))
          {
            lblResultSubscribe.Visible = true;
            lblResultSubscribe.Text = "Thank you for subscribing.";
          }
        }
        else
        {
          sms.recId = xData.SaveTyped("recId", typeof(oSubscriberSMS), sms, "pal_", false);

          if (sms.recId > 0)
          {
            lblResultSubscribe.Visible = true;
            lblResultSubscribe.Text = "Thank you for subscribing.";
          }
        }
      }
    }
    catch (Exception err)
    {
      exception.HandleException("Subscribe:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  protected void btnClose_Click(object sender, EventArgs e)
  {
    try
    {
      // Reloads the current address without its query string, which also drops any auth token.
      Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
    }
    catch (Exception err)
    {
      exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  protected void lnkForgot_Click(object sender, EventArgs e)
  {
    try
    {
      // Swaps the login panel for the forgotten-password panel on the server side.
      pnlLogin.Visible = false;
      pnlForgot.Visible = true;
    }
    catch (Exception err)
    {
      exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  protected void lnkBackToLogin_Click(object sender, EventArgs e)
  {
    try
    {
      pnlLogin.Visible = true;
      pnlForgot.Visible = false;
      // The client renderButton function is called again after the panels are swapped back.
      ScriptManager.RegisterStartupScript(this, this.GetType(), "renderButton", "renderButton();", true);
    }
    catch (Exception err)
    {
      exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Issues a reset code and mail to each active user with this email on this site. "not found" is
  /// shown only when there are no matches.
  /// </summary>
  protected void btnReset_Click(object sender, EventArgs e)
  {
    string encCode = string.Empty;
    bool validEmail = false;

    try
    {
      oSetup su = handler.ReturnSetup(false);

      foreach (oUser u in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "isActive,email,customerCode", "1," + txtResetEmail.Value + "," + su.code, "", "pal_", true))
      {
        validEmail = true;

        // Reset links use the ResetKey setting, a key separate from the EncryptionKey used for
        // login tokens.
        encryption enc = new encryption(ConfigurationManager.AppSettings["ResetKey"]);
        u.isReset = true;
        // A new six-character code is saved on the user before the mail is sent. The mail carries
        // only its encrypted form, in the {encCode} placeholder.
        u.resetCode = utils.RandomString(6, true);
        u.dateUpdated = DateTime.Now;
        if (xData.UpdateTyped("recId", u.recId.ToString(), typeof(oUser), u, "pal_", true))
        {
          encCode = HttpUtility.UrlEncode(enc.encryptValue(u.resetCode));

          oEmail em = new oEmail();
          string content = string.Empty;
          string subject = string.Empty;

          foreach (oTemplate t in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", pNums.TemplateType.Email.GetHashCode().ToString(), "", "pal_"))
          {
            if (t.templateName.ToLower().Contains("reset"))
            {
              content = t.templateContent;
              subject = t.templateName;
              break;
            }
          }

          // Relative image paths are made absolute with the WebAddy setting so images load inside
          // a mail client.
          content = content.Replace("src=\"/images", "src=\"" + ConfigurationManager.AppSettings["WebAddy"] + "/images");
          content = content.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);
          content = content.Replace("{encCode}", encCode);

          em.fromAddress = su.communicationEmail;
          em.toAddress = u.email;
          em.Body = content;
          // The configured "subject" pattern wraps the template name through its {content}
          // placeholder.
          em.Subject = ConfigurationManager.AppSettings["subject"].Replace("{content}", subject);

          // A failed send after a successful update leaves the result label hidden, because
          // validEmail is already true.
          if (communication.SendAnEmail(em, su.sendingEmailName))
          {
            lblResultReset.Visible = true;
            lblResultReset.Text = "Success, we have sent you further instructions.";
          }
        }
      }

      if (!validEmail)
      {
        lblResultReset.Visible = true;
        lblResultReset.Text = "email address not found.";
      }
    }
    catch (Exception err)
    {
      exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Mails a contact enquiry built from the first template whose name contains "contact" or
  /// "website enquiry". Placeholders are replaced with the raw textbox values.
  /// </summary>
  protected void btnSendContact_Click(object sender, EventArgs e)
  {
    try
    {
      // The subscribe box may not exist in the markup, so every use below checks it for null.
      CheckBox chkSubscribeContact = FindControl("chkSubscribeContact") as CheckBox;

      oSetup s = handler.ReturnSetup(false);
      oEmail email = new oEmail();
      string content = string.Empty;
      string subject = string.Empty;

      foreach (oTemplate t in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", pNums.TemplateType.Email.GetHashCode().ToString(), "", "pal_"))
      {
        if (t.templateName.ToLower().Contains("contact") || t.templateName.ToLower().Contains("website enquiry"))
        {
          content = t.templateContent;
          subject = t.templateName;
          break;
        }
      }

      content = content.Replace("src=\"/images", "src=\"" + ConfigurationManager.AppSettings["WebAddy"] + "/images");
      content = content.Replace("{ContactFromEmail}", txtContactFromEmail.Text);
      content = content.Replace("{ContactName}", txtContactName.Text);
      content = content.Replace("{ContactMessageBody}", txtContactMessage.Text);

      if (chkSubscribeContact != null && chkSubscribeContact.Checked)
      {
        content = content.Replace("{sub}", "Yes");
      }
      else
      {
        content = content.Replace("{sub}", "No");
      }

      // Enquiries go to the configured admin address with a blind copy to support, not to the
      // site's communication email.
      email.fromAddress = ConfigurationManager.AppSettings["from"];
      email.toAddress = ConfigurationManager.AppSettings["admin"];
      email.bccAddress = ConfigurationManager.AppSettings["support"];
      email.Subject = subject;
      email.Body = content;

      // For one setup code, the subject depends on a hidden field value, success shows a browser
      // alert, and no subscription is saved.
      if (s.code == "SHOU-1")
      {
        HtmlInputHidden hfContactType = (HtmlInputHidden)Page.FindControl("lblContactHidden");
        if (hfContactType != null && hfContactType.Value == "Ask Dr Jansen")
          email.Subject = ConfigurationManager.AppSettings["subject"].Replace("{content}", "Enquiry for Dr Jansen");
        else
          email.Subject = ConfigurationManager.AppSettings["subject"].Replace("{content}", subject);

        if (communication.SendAnEmail(email, ""))
        {
          ScriptManager.RegisterStartupScript(this, this.GetType(), "showalert", "alert('Thank you for your enquiry, it has been sent.');", true);
        }
        else
        {
          lblContactResult.Text = "There was an error trying to send your enquiry.";
          lblContactResult.Visible = true;
        }
      }
      else
      {
        if (communication.SendAnEmail(email, ""))
        {
          // Other sites upsert the sender as an active subscriber, keyed by email, only after the
          // mail was sent and the box is ticked.
          if (chkSubscribeContact != null && chkSubscribeContact.Checked)
          {
            oSubscriber sub = new oSubscriber();
            sub.email = txtContactFromEmail.Text;
            sub.name = txtContactName.Text;
            sub.isActive = true;

            foreach (oSubscriber x in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriber), "email", sub.email, "", "pal_"))
            {
              sub.recId = x.recId;
              break;
            }

            if (sub.recId > 0)
              xData.UpdateTyped("recId", sub.recId.ToString(), typeof(oSubscriber), sub, "pal_", false);
            else
            {
              sub.recId = xData.SaveTyped("recId", typeof(oSubscriber), sub, "pal_", false);
            }
          }

          lblContactResult.Text = "Thank you for your enquiry, it has been sent. ";
          lblContactResult.Visible = true;
        }
        else
        {
          lblContactResult.Text = "There was an error trying to send your enquiry.";
          lblContactResult.Visible = true;
        }
      }
    }
    catch (Exception err)
    {
      exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Saves the whole checklist as a new surface item for the current month each time a box changes,
  /// then rebinds the list.
  /// </summary>
  protected void chkMonthEndChecklist_SelectedIndexChanged(object sender, EventArgs e)
  {
    try
    {
      CheckBoxList chkMonthEndChecklist = (CheckBoxList)sender;

      if (chkMonthEndChecklist != null)
      {
        DateTime period = DateTime.Now;
        string periodSearch = period.ToString("yyyyMM");

        ArrayList alSurface = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", "MonthEndChecklist", "", "pal_");

        if (alSurface == null || !(alSurface.Count > 0))
          throw new Exception("Month End Checklist surface could not be found.");

        // Only the first MonthEndChecklist surface is written to, although the binding reads every
        // surface with that name.
        oSurface surface = (oSurface)alSurface[0];

        ArrayList alFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surface.recId.ToString(), "", "pal_");

        if (alFields == null || !(alFields.Count > 0))
          throw new Exception("No fields found for Month End Checklist surface.");

        ArrayList alData = new ArrayList();

        foreach (oSurfaceField sf in alFields)
        {
          #region Period

          if (sf.surfaceFieldDisplay == "Period")
          {
            // Existing data for this month is found through its Period value and removed first,
            // field data then the item, so one item per month remains.
            foreach (oSurfaceFieldData field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceFieldValueChar",
               surface.recId + "," + sf.recId + "," + periodSearch, "", "pal_"))
            {
              // The item row is deleted only when deleting its field data reported success.
              if (xData.DeleteTyped("surfaceItemId", field.surfaceItemId.ToString(), typeof(oSurfaceFieldData), "pal_"))
              {
                if (xData.DeleteTyped("recId", field.surfaceItemId.ToString(), typeof(oSurfaceItem), "pal_"))
                {
                }
              }
            }

            // A Period record holding this month's six-digit string ties the new item to the
            // month.
            oSurfaceFieldData dataPeriod = new oSurfaceFieldData();
            dataPeriod.surfaceFieldID = sf.recId;
            dataPeriod.surfaceId = surface.recId;
            dataPeriod.surfaceFieldValueChar = periodSearch;

            alData.Add(dataPeriod);
          }
          #endregion
          #region Checkboxes
          if (sf.surfaceFieldTypeId == pNums.FieldType.Checkbox.GetHashCode())
          {
            oSurfaceFieldData data = new oSurfaceFieldData();
            data.surfaceFieldID = sf.recId;
            data.surfaceId = surface.recId;
            // Defaults to unticked, so a checkbox field with no matching list item is stored as
            // false.
            data.surfaceFieldValueBool = false;

            foreach (ListItem li in chkMonthEndChecklist.Items)
            {
              if (li.Value == sf.surfaceFieldName)
              {
                if (li.Selected)
                  data.surfaceFieldValueBool = true;
                break;
              }
            }

            alData.Add(data);
          }
          #endregion
        }

        // With no signed-in user the item is recorded as created by id 0.
        int createdBy = 0;
        if (utils.verifySession("user"))
          createdBy = ((oUser)Session["user"]).recId;

        oSurfaceItem item = new oSurfaceItem();
        item.createdBy = createdBy;
        item.dateCreated = DateTime.Now;
        item.isActive = true;
        item.isDeleted = false;
        item.surfaceId = surface.recId;
        // The item is saved first because each field data record needs its new recId as
        // surfaceItemId.
        item.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), item, "pal_", false);

        foreach (oSurfaceFieldData d in alData)
        {
          d.surfaceItemId = item.recId;
        }

        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), alData, "pal_", false);

        // Rebinding reads back what was just saved.
        BindMonthEndCheckboxListAndShow();
      }
      else throw new Exception("Checkboxlist is null.");
    }
    catch (Exception err)
    {
      exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Records a download request by email, optionally subscribes the visitor, mails the admin, and
  /// then reveals the download button. Exceptions here are logged with no redirect to /error.
  /// </summary>
  protected void btnSubmitTips_Click(object sender, EventArgs e)
  {
    try
    {
      oDownloadSubmission ds = new oDownloadSubmission();
      // These controls are looked up by id and used without null checks. A missing one throws into
      // the catch block.
      TextBox txbEmail = this.FindControl("txbEmail") as TextBox;
      TextBox txbName = this.FindControl("txbName") as TextBox;
      TextBox txbTelephone = this.FindControl("txbTelephone") as TextBox;
      Button btnDownloadTips = this.FindControl("btnDownloadTips") as Button;
      UpdatePanel upDownload = this.FindControl("upDownload") as UpdatePanel;
      CheckBox chkSubscribeTips = this.FindControl("chkSubscribeTips") as CheckBox;

      ds.dateSubmitted = DateTime.Now;
      ds.email = txbEmail.Text;
      ds.name = txbName.Text;
      ds.tel = txbTelephone.Text;

      // Upsert keyed by email: an earlier submission is overwritten with the new name, phone and
      // time.
      foreach (oDownloadSubmission x in xData.GetTypedByCriteriaSpecific("recId", typeof(oDownloadSubmission), "email", txbEmail.Text, "", "pal_"))
      {
        ds.recId = x.recId;
        break;
      }

      if (ds.recId > 0)
      {
        xData.UpdateTyped("recId", ds.recId.ToString(), typeof(oDownloadSubmission), ds, "pal_", false);
      }
      else
      {
        ds.recId = xData.SaveTyped("recId", typeof(oDownloadSubmission), ds, "pal_", false);
      }

      // The subscription, the mail and the button all depend on the submission having a recId.
      if (ds.recId > 0)
      {
        oSubscriber sub = new oSubscriber();

        if (chkSubscribeTips.Checked)
        {
          sub = new oSubscriber();
          sub.email = txbEmail.Text;
          sub.name = txbName.Text;
          sub.isActive = true;

          foreach (oSubscriber x in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriber), "email", sub.email, "", "pal_"))
          {
            sub.recId = x.recId;
            break;
          }

          if (sub.recId > 0)
          {
            xData.UpdateTyped("recId", sub.recId.ToString(), typeof(oSubscriber), sub, "pal_", false);
          }
          else
          {
            sub.recId = xData.SaveTyped("recId", typeof(oSubscriber), sub, "pal_", false);
          }
        }

        oEmail email = new oEmail();

        email.Subject = "Northwind Software Website - Download Submission";
        email.fromAddress = ConfigurationManager.AppSettings["from"];
        email.toAddress = ConfigurationManager.AppSettings["admin"];
        email.bccAddress = ConfigurationManager.AppSettings["bcc"];
        // The admin mail body comes from an internal template with the submission's fields merged
        // in. {sub} reports yes or no for the subscribe box.
        string content = utils.ConvertHTMLFiletoString(Server.MapPath("~/templates/internal/DownloadSubmission.htm"));

        utils.MergeHTMData(ref content, utils.BuildFieldCodeList(ds, false));
        content = content.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);
        if (chkSubscribeTips.Checked)
        {
          content = content.Replace("{sub}", "yes");
        }
        else
        {
          content = content.Replace("{sub}", "no");
        }

        email.Body += content;

        // The send result is ignored. The button is shown whether or not the mail went out.
        communication.SendAnEmail(email, "");

        btnDownloadTips.Visible = true;
        upDownload.Update();

      }
    }
    catch (Exception err)
    {
      exception.HandleException("Tips:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);

    }
  }

  /// <summary>
  /// Streams a PDF as an attachment in place of the page.
  /// </summary>
  protected void btnDownloadTips_Click(object sender, EventArgs e)
  {
    try
    {
      // Clearing first drops any output already buffered.
      this.Response.Clear();
      this.Response.ContentType = "Application/pdf";
      Response.AppendHeader("Content-Disposition", "attachment; filename=Northwind_Software_15Tips.pdf");
      // TransmitFile writes the file to the response without loading it into memory.
      Response.TransmitFile(Server.MapPath("~/upload/file/Northwind_Software_15Tips.pdf"));
      Response.Flush();
      // SuppressContent keeps the page markup from being appended after the file.
      Response.SuppressContent = true;
      // CompleteRequest skips the remaining pipeline without the thread abort that Response.End
      // causes.
      ApplicationInstance.CompleteRequest();
    }
    catch (Exception err)
    {
      exception.HandleException("Tips:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
    }
  }
}
