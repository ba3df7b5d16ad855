/*
 * Shows error details on the error page, but only while a debugger is attached. In that case it
 * reads the stored exception records and shows the text of one of them in the label.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Error : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Diagnostics.Debugger.IsAttached)
        {
            // The records are ordered by recId descending, so the single record taken before the
            // break is the one with the highest recId.
            ArrayList errors = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oExceptions), "", "", "recId DESC");
            foreach (oExceptions latest in errors)
            {
                lblException.Text = latest.Exception;
                break;
            }
        }
    }
}
