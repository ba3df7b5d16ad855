using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;

namespace framework_business
{
    /// <summary>What the Canvas page sets on a surface app's control before it renders it.</summary>
    public interface ISurfaceBase
    {
        oSurface SurfaceApp { get; set; }
        oSurfaceItem SurfaceAppItem { get; set; }
        int SurfaceAppItemId { get; set; }
        int ParentSurfaceId { get; set; }
        int ParentSurfaceItemId { get; set; }
        bool IsChildSurface { get; set; }
        bool IsSubChildSurface { get; set; }
        bool IsClone { get; set; }
        void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isRefresh);
    }

    /// <summary>The user control that the generated surface controls inherit: a control per field, whose ID is the field's name.</summary>
    public class SurfaceBase : UserControl, ISurfaceBase
    {
        public oSurface SurfaceApp { get; set; }
        public oSurfaceItem SurfaceAppItem { get; set; }
        public int SurfaceAppItemId { get; set; }
        public int ParentSurfaceId { get; set; }
        public int ParentSurfaceItemId { get; set; }
        public bool IsChildSurface { get; set; }
        public bool IsSubChildSurface { get; set; }
        public bool IsClone { get; set; }

        /// <summary>Fills each field's control from the item's data: read-only when viewing, empty when new (isRefresh fills the same way).</summary>
        public virtual void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isRefresh)
        {
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", SurfaceApp.recId.ToString(), "sequence"))
            {
                oSurfaceFieldData data = new oSurfaceFieldData();
                if (!isNew && item != null)
                    foreach (oSurfaceFieldData d in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldId", item.recId + "," + field.recId))
                    {
                        data = d;
                        break;
                    }

                Control control = FindControl(field.surfaceFieldName);
                if (control is CheckBox)
                {
                    ((CheckBox)control).Checked = data.surfaceFieldValueBool;
                    ((CheckBox)control).Enabled = !isView;
                }
                else if (control is TextBox)
                {
                    ((TextBox)control).Text = data.surfaceFieldValueChar;
                    ((TextBox)control).ReadOnly = isView;
                }
            }
        }
    }

    public static class surfaceHandler
    {
        /// <summary>Writes outputPath + surface.name + ".ascx" from the template with a row per field, under its parent in sequence, in place of {SurfaceFields};
        /// an existing file stays unless overwrite.</summary>
        public static void BuildSurfaceAppTemplate(oSurface surface, string templatePath, string outputPath, bool overwrite)
        {
            string folder = HostingEnvironment.MapPath(outputPath);
            utils.validateFolder(folder);
            string file = Path.Combine(folder, surface.name + ".ascx");
            if (File.Exists(file) && !overwrite)
                return;

            StringBuilder rows = new StringBuilder();
            AppendFieldRows(rows, xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surface.recId.ToString(), "sequence"), 0);

            string content = utils.ConvertHTMLFiletoString(HostingEnvironment.MapPath(templatePath));
            utils.ConvertStringtoHTMLFile(content.Replace("{SurfaceFields}", rows.ToString()), file);
        }

        /// <summary>Appends a row for each field under parentId in sequence, each followed by the rows of its own children.</summary>
        static void AppendFieldRows(StringBuilder rows, ArrayList fields, int parentId)
        {
            foreach (oSurfaceField field in fields)
                if (field.parentId == parentId)
                {
                    string tag = field.surfaceFieldTypeId == pNums.FieldType.Checkbox.GetHashCode() ? "asp:CheckBox" : "asp:TextBox";
                    rows.AppendLine("<div><label>" + HttpUtility.HtmlEncode(field.surfaceFieldDisplay) + "</label> <" + tag + " ID=\"" + field.surfaceFieldName + "\" runat=\"server\" /></div>");
                    AppendFieldRows(rows, fields, field.recId);
                }
        }
    }
}
