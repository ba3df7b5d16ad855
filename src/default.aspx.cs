/*
 * Builds the public home page on its first load. When the installation is not a public website,
 * anonymous visitors are sent to the admin path. The page then fills the banner carousel, merges
 * active content blocks and gallery image paths into one HTML label, and appends the active home
 * promotions. On every request, postbacks included, super and clinic admins see the add-task panel
 * when an active Tasks module exists. The add-task button stores a timestamped snapshot name in
 * session and asks the browser to capture the snapshot.
 */
using System;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;
using System.Text;
using System.Reflection;

public partial class _Default : System.Web.UI.Page {
    /// <summary>
    /// Gallery image paths are built from this root, a picture-type folder and the file name, e.g.
    /// upload/gallery/image/{type}/{file}.
    /// </summary>
    private const String imagePath = "upload/gallery/image/";
    private const String taskImagePath = "~/upload/tasks/";

    #region Page Events
    protected void Page_Load(object sender, EventArgs e) {
        try {
            // Everything in this block runs only on the first request; postbacks skip straight to
            // the task-panel check further down.
            if (!this.Page.IsPostBack) {
                // are we logged in?
                Boolean hasLogon = false;
                if (utils.verifySession("user"))
                    hasLogon = true;

                // The panel starts hidden, and only the role and module check below can turn it
                // on.
                this.upAddTask.Visible = false;
                String contentHomeTop = "";
                String contentHome = "";

                // are we on the website?
                oSetup oSetup = handler.ReturnSetup(true);
                // A non-website installation is for signed-in users only. Anonymous visitors are
                // sent to /admin, prefixed by securePath when it is non-empty. Because the
                // redirect passes false, the rest of this block still runs.
                if (!oSetup.isWebsite && !hasLogon) {
                    if (oSetup.securePath != string.Empty) {
                        Response.Redirect(oSetup.securePath + "/admin", false);
                    }
                    else {
                        Response.Redirect("/admin", false);
                    }
                }

                // The carousel markup for the Home banner type comes back as a string and is
                // placed in the label as it is.
                this.lblBanners.Text = handler.ReturnBannerCarousel(pNums.BannerType.Home.GetHashCode(), "Slider", true, true, true);

                #region Content
                // Active content is ordered by sequence, and that order is kept when the blocks
                // are concatenated below.
                ArrayList aContent = xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "isActive", "1", "sequence", "pal_", false);
                foreach (oContent oContent in aContent) {
                    // Titles are matched in lower case. A title containing "top" goes to the top
                    // section, and one containing "home" but not "top" goes to the main section.
                    // So "Home Top" lands only in the top part and "Home Intro" only in the main
                    // part, while titles with neither word are dropped.
                    if (oContent.title.ToLower().Contains("home") && !oContent.title.ToLower().Contains("top")) {
                        contentHome += oContent.contentHTML;
                    }
                    if (oContent.title.ToLower().Contains("top")) {
                        contentHomeTop += oContent.contentHTML;
                    }
                }
                // The {WebAddress} token is replaced with the WebAddy app setting in both
                // sections.
                contentHome = contentHome.Replace("{WebAddress}", System.Configuration.ConfigurationManager.AppSettings["WebAddy"]);
                contentHomeTop = contentHomeTop.Replace("{WebAddress}", System.Configuration.ConfigurationManager.AppSettings["WebAddy"]);
                #endregion

                #region Gallery Images
                ArrayList aImages = xData.GetTypedByCriteriaSpecific("recId", typeof(oGallery), "isActive", "1", "", "pal_", false);
                String imagePrePostOperative = "";
                String imageShoulderConditions = "";
                String imageAskDoctor = "";
                String imagePublicationsTestimonials = "";
                foreach (oGallery oImage in aImages) {
                    String imageType = "";
                    // This loop finds the PictureType member whose value equals pictureTypeId, and
                    // its name becomes the image's folder. The folder stays empty when no member
                    // matches.
                    foreach (pNums.PictureType pictureType in Enum.GetValues(typeof(pNums.PictureType))) {
                        if ((int)pictureType == oImage.pictureTypeId)
                            imageType = pictureType.ToString();
                    }
                    // Each of four exact, case-sensitive titles fills one image slot. A later
                    // gallery row with the same title overwrites an earlier one.
                    if (oImage.title == "Home Pre Post Operative Care")
                        imagePrePostOperative = imagePath + imageType + "/" + oImage.fileName;
                    else
                        if (oImage.title == "Home Shoulder Conditions")
                            imageShoulderConditions = imagePath + imageType + "/" + oImage.fileName;
                        else
                            if (oImage.title == "Home Ask Dr Morgan")
                                imageAskDoctor = imagePath + imageType + "/" + oImage.fileName;
                            else
                                if (oImage.title == "Home Publications Testimonials")
                                    imagePublicationsTestimonials = imagePath + imageType + "/" + oImage.fileName;
                }

                // Each image token is replaced in both sections with its path. A token whose image
                // was not found is replaced with an empty string, so it is simply removed.
                contentHome = contentHome.Replace("{Image Pre Post Operative Care}", imagePrePostOperative);
                contentHome = contentHome.Replace("{Image Shoulder Conditions}", imageShoulderConditions);
                contentHome = contentHome.Replace("{Image Ask Dr Morgan}", imageAskDoctor);
                contentHome = contentHome.Replace("{Image Publications Testimonials}", imagePublicationsTestimonials);
                contentHomeTop = contentHomeTop.Replace("{Image Pre Post Operative Care}", imagePrePostOperative);
                contentHomeTop = contentHomeTop.Replace("{Image Shoulder Conditions}", imageShoulderConditions);
                contentHomeTop = contentHomeTop.Replace("{Image Ask Dr Morgan}", imageAskDoctor);
                contentHomeTop = contentHomeTop.Replace("{Image Publications Testimonials}", imagePublicationsTestimonials);
                #endregion

                // The top section is placed ahead of the main section in one label.
                this.lblHomeContent.Text = contentHomeTop + contentHome;

                SetHomePromotions();
            }

            // This check runs on every request, postbacks included, so the panel's visibility is
            // decided each time.
            if (utils.verifySession("user")) {
                oUser cUser = (oUser)Session["user"];
                if (cUser.userType == pNums.UserType.SuperAdmin.GetHashCode() || cUser.userType == pNums.UserType.ClinicAdmin.GetHashCode()) {
                    // show add task button
                    ArrayList aModule = xData.GetTypedByCriteriaBegins("recId", typeof(oModule), "module", "Tasks", "", "pal_", false);
                    // Only the first module returned for the "Tasks" criterion is checked. A null
                    // or empty result leaves the panel hidden.
                    if (aModule != null && aModule.Count > 0) {
                        oModule cModule = (oModule)aModule[0];
                        if (cModule.isActive)
                            this.upAddTask.Visible = true;
                    }
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("Default:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Adds one HTML block for each active home promotion whose date range covers today, ordered by
    /// endDate, then shows the promotion panel if anything was added. Each block is a centred
    /// caption followed by the promotion's active files: one image per row for the Column layout,
    /// two per row for the Row layout.
    /// </summary>
    private void SetHomePromotions() {
        PlaceHolder plcHtmlPromotion = this.plcPromotion;
        Panel pnlHtmlPromotion = this.pnlPromotion;

        // Nothing is rendered unless both the placeholder and its panel exist.
        if (plcHtmlPromotion != null && pnlHtmlPromotion != null) {
            // Criteria names and values pair up by position: isActive=1, showOnHome=1, startDate
            // on or before today and endDate on or after today. Today is expressed as the short
            // date string.
            ArrayList aPromotions = xData.GetTypedByCriteriaSpecific("recId", typeof(oPromotion), "isActive,showOnHome,startDate,endDate", "1,1,~<=" + DateTime.Now.ToShortDateString() + ",~>=" + DateTime.Now.ToShortDateString(), "endDate", "pal_", false);
            foreach (oPromotion oPromo in aPromotions) {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<div class=\"row\"><div class=\"col-md-12 text-center\">");
                sb.AppendLine("<h3>" + oPromo.caption + "</h3>");
                sb.AppendLine("</div></div>");

                // In the Column layout, each file gets its own full-width row.
                if (oPromo.layoutTypeId == pNums.LayoutType.Column.GetHashCode()) {
                    ArrayList aPromotionFiles = xData.GetTypedByCriteriaSpecific("recId", typeof(oPromotionFile), "promotionId,isActive", oPromo.recId.ToString() + ",1", "fileName", "pal_", false);
                    foreach (oPromotionFile oPromoFile in aPromotionFiles) {
                        sb.AppendLine("<div class=\"row\">");
                        sb.AppendLine("<div class=\"col-md-12\">");
                        sb.AppendLine("<img src=\"/upload/promotion/" + oPromoFile.path + "\" class=\"img-responsive img-center\">");
                        sb.AppendLine("</div>");
                        sb.AppendLine("</div>");
                    }
                }

                // In the Row layout, files are paired two per row: an odd count opens a row and an
                // even count closes it. With three files, the first row holds files 1 and 2 and
                // the second holds file 3 alone.
                if (oPromo.layoutTypeId == pNums.LayoutType.Row.GetHashCode()) {
                    Int32 count = 1;
                    ArrayList aPromotionFiles = xData.GetTypedByCriteriaSpecific("recId", typeof(oPromotionFile), "promotionId,isActive", oPromo.recId.ToString() + ",1", "fileName", "pal_", false);
                    foreach (oPromotionFile oPromoFile in aPromotionFiles) {
                        if(count%2 != 0) {
                            sb.AppendLine("<div class=\"row\">");
                        }

                        sb.AppendLine("<div class=\"col-md-6\">");
                        sb.AppendLine("<img src=\"/upload/promotion/" + oPromoFile.path + "\" class=\"img-responsive img-center\">");
                        sb.AppendLine("</div>");
                        
                        if(count%2 == 0) {
                            sb.AppendLine("</div>");
                        }

                        count++;
                    }

                    // After the loop, count is one more than the number of files. An even count
                    // therefore means an odd number of files and a row still open, which is closed
                    // here. With three files, count ends at 4.
                    if (count % 2 == 0) {
                        sb.AppendLine("</div>");
                    }
                }

               // A promotion with no files still adds its caption block as a separate
               // LiteralControl.
               plcHtmlPromotion.Controls.Add(new LiteralControl(sb.ToString()));
            }

            // The panel becomes visible only once the placeholder holds at least one control.
            if (plcHtmlPromotion.Controls.Count > 0) {
                pnlHtmlPromotion.Visible = true;
            }
        }
    }
    #endregion

    /// <summary>
    /// Builds a temporary snapshot name from canvas id -1 and the current time to hundredths of a
    /// second, giving "canvas-1_tmp" followed by the yyyyMMddHHmmssff digits. The name and canvas
    /// id are stored in session for later steps.
    /// </summary>
    protected void btnAddTask_Click(object sender, EventArgs e) {
        try {
            #region Tmp Snap Shot
            Int32 canvasId = -1;
            String tmpSnapName = "canvas" + canvasId.ToString() + "_tmp" + DateTime.Now.ToString("yyyyMMddHHmmssff");
            Session["overlaySnapshotName"] = tmpSnapName;
            Session["overlayCanvasId"] = canvasId;
            // The script runs CaptureSnapshot in the browser once the page loads. The fixed key
            // myHomeSnap allows only one registration per response.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myHomeSnap", "CaptureSnapshot('" + tmpSnapName + "');", true);
            #endregion
        }
        catch (Exception ex) {
            exception.HandleException("Home:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
