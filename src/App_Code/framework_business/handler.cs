/*
 * Static helpers that pages call during a request. handler loads the setup row once into
 * application state, reads the signed-in user and route values, builds carousel markup from banner
 * rows, checks page permissions and flattens DataTables into strings. pNums holds the numeric
 * codes that records store, and licenceHandler looks up a licence by its key. ReturnSetup,
 * ReturnUser, GetRoutedData and ValidatePermission read HttpContext.Current, so they need a live
 * request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;

namespace framework_business
{
    public static class handler
    {
        /// <summary>The site's setup row, kept in application state; refresh reads it again.</summary>
        public static oSetup ReturnSetup(bool refresh = false)
        {
            // Application state is shared by every session, so one load serves all requests until
            // a call with refresh replaces it.
            HttpApplicationState app = HttpContext.Current.Application;
            if (refresh || app["setup"] == null)
            {
                oSetup setup = new oSetup();
                // Only the first row in recId order is kept. With no rows, the new empty oSetup is
                // stored, and later calls return that empty object without querying again until
                // refresh.
                foreach (oSetup s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSetup), "", "", "recId"))
                {
                    setup = s;
                    break;
                }
                app["setup"] = setup;
            }
            return (oSetup)app["setup"];
        }

        public static oUser ReturnUser()
        {
            return (oUser)HttpContext.Current.Session["user"];
        }

        public static string GetRoutedData(string key)
        {
            object value = HttpContext.Current.Request.RequestContext.RouteData.Values[key];
            // A missing route key gives an empty string rather than null, so callers can compare
            // the result without a null check.
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>A Bootstrap 3 carousel of the active banners of the type, in sequence.</summary>
        public static string ReturnBannerCarousel(int bannerTypeId, string carouselId, bool showIndicators, bool showControls, bool showCaptions)
        {
            // Indicators and slides are built in the same pass, so the n-th indicator's
            // data-slide-to always points at the n-th slide.
            StringBuilder indicators = new StringBuilder(), items = new StringBuilder();
            int index = 0;
            // Criteria names and values are matched by position in two comma-joined lists; banner
            // type 1 gives the values "1,1", meaning type 1 and active.
            foreach (oBanner b in xData.GetTypedByCriteriaSpecific("recId", typeof(oBanner), "bannerTypeId,isActive", bannerTypeId + ",1", "sequence"))
            {
                // Only the first banner in sequence gets the active class that Bootstrap needs to
                // show a slide at start. Three banners give indexes 0, 1 and 2, with only 0
                // active. Trim turns " active" into the bare class value and leaves an empty class
                // on the rest.
                string active = index == 0 ? " active" : "";
                indicators.Append("<li data-target=\"#" + carouselId + "\" data-slide-to=\"" + index + "\" class=\"" + active.Trim() + "\"></li>");
                items.Append("<div class=\"item" + active + "\"><img src=\"/upload/banner/" + b.fileName + "\" alt=\"" + HttpUtility.HtmlAttributeEncode(b.caption) + "\">");
                // The alt text always carries the caption, encoded for an attribute; the visible
                // caption appears only when asked for and not empty.
                if (showCaptions && b.caption != string.Empty)
                    items.Append("<div class=\"carousel-caption\">" + HttpUtility.HtmlEncode(b.caption) + "</div>");
                items.Append("</div>");
                index++;
            }
            // With no active banners of the type, nothing at all is emitted, not even the wrapper,
            // so the page shows no empty carousel frame.
            if (index == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder("<div id=\"" + carouselId + "\" class=\"carousel slide\" data-ride=\"carousel\">");
            if (showIndicators)
                sb.Append("<ol class=\"carousel-indicators\">" + indicators + "</ol>");
            sb.Append("<div class=\"carousel-inner\" role=\"listbox\">" + items + "</div>");
            if (showControls)
            {
                // Both controls target the same carouselId as the wrapper, which is how Bootstrap
                // binds prev and next to this carousel.
                sb.Append("<a class=\"left carousel-control\" href=\"#" + carouselId + "\" role=\"button\" data-slide=\"prev\"><span class=\"glyphicon glyphicon-chevron-left\"></span></a>");
                sb.Append("<a class=\"right carousel-control\" href=\"#" + carouselId + "\" role=\"button\" data-slide=\"next\"><span class=\"glyphicon glyphicon-chevron-right\"></span></a>");
            }
            return sb.Append("</div>").ToString();
        }

        /// <summary>True when a user is signed in and a permission row names the user's type and the page.</summary>
        public static bool ValidatePermission(string pagePath)
        {
            // This check comes first so that ReturnUser below never yields null; a missing session
            // or user means no permission.
            if (!framework_library.utils.verifySession("user"))
                return false;
            // The two criteria pair up by position. A type 3 user opening "~/Admin/banners.aspx"
            // needs a row with exactly that userType and pagePath, so the path must be in the form
            // that was stored.
            return xData.VerifyExists("recId", typeof(oPermission), "userType,pagePath", ReturnUser().userType + "," + pagePath);
        }

        public static List<List<string>> ConvertTableToStringLists(DataTable table)
        {
            List<List<string>> lists = new List<List<string>>();
            foreach (DataRow dr in table.Rows)
            {
                List<string> row = new List<string>();
                foreach (object value in dr.ItemArray)
                    row.Add(value.ToString());
                lists.Add(row);
            }
            return lists;
        }
    }

    public static class pNums
    {
        /// <summary>
        /// These numbers are stored in records and compared after conversion, as the surface code
        /// does with FieldType.Checkbox; renumbering a member would misread existing rows.
        /// </summary>
        public enum UserType { Customer = 1, Patient = 2, Client = 3, ClinicAdmin = 4, SuperAdmin = 5, DataLoader = 6 }
        public enum BannerType { Home = 1 }
        public enum PictureType { Home = 1 }
        public enum LayoutType { Column = 1, Row = 2 }
        public enum TemplateType { Email = 1 }
        public enum Module { Surfaces = 1 }
        public enum FieldType { Text = 1, Checkbox = 2 }
    }

    public static class licenceHandler
    {
        /// <summary>The licence of that key in the central database, or an empty one.</summary>
        public static oLicence GetLicence(string licenceKey)
        {
            // The first matching row is returned at once. No match gives a new empty oLicence,
            // never null.
            foreach (oLicence licence in xData.GetTypedByCriteriaSpecific("recId", typeof(oLicence), "licenceKey", licenceKey, "", "pal_", true))
                return licence;
            return new oLicence();
        }
    }
}
