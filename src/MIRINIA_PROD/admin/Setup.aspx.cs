/*
 * On first load, requires a session and a set-up user. If the query string names a view, it hands
 * that view to the setup1 control as the active panel and reloads the control.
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

public partial class Admin_Setup : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!utils.verifySession("user")) Response.Redirect("/admin", false);
            else
            {
                // Postbacks skip this block, so the view from the query string is applied only on
                // the initial request.
                if (!Page.IsPostBack)
                {
                    oUser user = (oUser)Session["user"];
                    if (!user.isSetup) Response.Redirect("/admin");
                    //Process querystring for panel
                    if (Request.QueryString["view"] != null)
                    {
                        String tpanel = Request.QueryString["view"];
                        // Through dynamic, ActivePanel and ReloadControl are bound at run time. A
                        // missing member fails at that point and lands in the catch.
                        dynamic setupControl = setup1;
                        setupControl.ActivePanel = tpanel;
                        setupControl.ReloadControl();
                    }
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
