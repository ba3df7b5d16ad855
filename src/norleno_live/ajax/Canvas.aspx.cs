/*
 * Serves a canvas page that looks up the active canvas by its routed title and builds a user
 * control template for that canvas's first surface. It keeps the result as a parcel in ViewState
 * and copies it to Session on every request. Static page methods called from client script do the
 * rest of the work: they render that parcel's control to HTML (once per Session copy), save base64
 * images and audio, reorder surface fields and rebuild the template, store body-map selections,
 * search users and calendars, serve DataTables pages as JSON, and add or delete image-map points.
 * LoadActiveCanvasControl must run first, because it fills the Session keys "SurfaceControlParcel"
 * and "InlineApp" that LoadUserControl and SavePositions read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Drawing.Imaging;
using System.Web.Script.Serialization;
using System.Reflection;
using System.Web.Services;
using System.Collections;
using System.Data;
using System.Text;
using System.Xml.Serialization;
using System.Web.UI.HtmlControls;
using framework_business;

public partial class Canvas : System.Web.UI.Page
{
    #region Properties

    /// <summary>
    /// App-relative folders used to build control paths. The task image folder is checked on the
    /// first load and receives the files written by SaveOverlayToFile and SaveAudio.
    /// </summary>
    const string controlPath = "~/controls/";
    const string modulePath = "~/controls/module/";
    const string surfacePath = "~/controls/surface/";
    const string surfacePathCustom = "~/controls/surface_custom/";
    const string compositePath = "~/controls/composite/";
    const string taskImagePath = "~/upload/tasks/";

    /// <summary>
    /// Kept in ViewState so it survives postbacks of this page. 0 means no canvas was found, and
    /// btnAddTask_Click refuses to go on in that case.
    /// </summary>
    public int CanvasId
    {
        get
        {
            if (ViewState["canvasId"] == null) { return 0; }
            else { return (int)ViewState["canvasId"]; }
        }
        set
        {
            ViewState["canvasId"] = value;
        }
    }

    /// <summary>
    /// Holds the parcel's control path in ViewState and returns an empty string until
    /// LoadActiveCanvasControl sets it.
    /// </summary>
    public string ActiveApp
    {
        get
        {
            if (ViewState["activeApp"] == null) { return ""; }
            else { return (string)ViewState["activeApp"]; }
        }
        set
        {
            ViewState["activeApp"] = value;
        }
    }

    /// <summary>
    /// Kept in ViewState, so the parcel type must be serializable. It is null until a surface is
    /// found on the first request.
    /// </summary>
    public oSurfaceControlParcel ActiveParcel
    {
        get
        {
            if (ViewState["activeParcel"] == null) { return null; }
            else { return (oSurfaceControlParcel)ViewState["activeParcel"]; }
        }
        set
        {
            ViewState["activeParcel"] = value;
        }
    }

    #endregion

    protected void Page_Init(object sender, EventArgs e)
    {
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, not only the first. The database lookup happens only when this is
        // not a postback, but the Session copy of the parcel is refreshed each time.
        LoadActiveCanvasControl(Page.IsPostBack);

        if (!Page.IsPostBack)
        {
            framework_library.utils.validateFolder(Server.MapPath(taskImagePath));
        }
    }

    private void LoadActiveCanvasControl(bool isPostBack)
    {
        try
        {
            if (!isPostBack)
            {
                // The field list and value list are paired by position, so the routed title must
                // match name and "1" must match isActive. For example, the title "intake" becomes
                // "intake,1". Only the first canvas returned is used, because of the break at the
                // end of the loop.
                ArrayList _canvases = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name,isActive", handler.GetRoutedData("canvas-title") + ",1");
                foreach (oCanvas _canvas in _canvases)
                {
                    CanvasId = _canvas.recId;
                    divCanvasHeading.InnerText = _canvas.name;

                    ArrayList _surfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", _canvas.surfaceId.ToString());
                    foreach (oSurface _surface in _surfaces)
                    {
                        // For an enum member, GetHashCode yields its underlying integer here, and
                        // that integer is used as the recId of the Surfaces module.
                        ArrayList _mods = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", pNums.Module.Surfaces.GetHashCode().ToString());
                        foreach (oModule _mod in _mods)
                        {
                            // Only the first module is used as the base control for building this
                            // surface's template into the surface folder.
                            surfaceHandler.BuildSurfaceAppTemplate(_surface, controlPath + _mod.control, surfacePath, false);
                            break;
                        }

                        oSurfaceControlParcel _parcel = new oSurfaceControlParcel();
                        // The control is named after the surface and placed in the same surface
                        // folder that was passed to the template build. For example, a surface
                        // named "triage" gives ~/controls/surface/triage.ascx.
                        _parcel.ControlPath = surfacePath + _surface.name + ".ascx";
                        // The control ID is the surface recId prefixed with "ucSurface", for
                        // example ucSurface42.
                        _parcel.ID = "ucSurface" + _surface.recId;
                        _parcel.SurfaceApp = _surface;
                        _parcel.IsNew = true;

                        ActiveApp = _parcel.ControlPath;
                        ActiveParcel = _parcel;
                        // Only the first matching surface becomes the active parcel.
                        break;
                    }
                    break;
                }
            }

            if (ActiveParcel != null)
            {
                // This is rewritten on every request because LoadUserControl clears this key after
                // one use. Refreshing it lets the control be rendered again after a postback.
                Session["SurfaceControlParcel"] = ActiveParcel;
                Session["InlineApp"] = ActiveParcel.SurfaceApp;
            }
        }
        catch (Exception _ex)
        {
            framework_library.exception.HandleException("Canvas:", MethodInfo.GetCurrentMethod().Name, _ex, Session["user"], true);
            // Passing false lets the request finish normally instead of aborting the thread
            // mid-request.
            Response.Redirect("/error", false);
        }
    }

    protected void btnAddTask_Click(object sender, EventArgs e)
    {
        try
        {
            int _canvasId = CanvasId;
            if (_canvasId == 0)
            {
                throw new Exception("CanvasId could not be determined.");
            }
            // The name is "canvas", the canvas id, "_tmp", and 16 digits running from the year
            // down to hundredths of a second, for example canvas7_tmp plus those digits.
            string _name = "canvas" + _canvasId + "_tmp" + DateTime.Now.ToString("yyyyMMddHHmmssff");
            Session["overlaySnapshotName"] = _name;
            Session["overlayCanvasId"] = _canvasId;
            // A snapshot id of 0 marks this overlay as a new snapshot with no saved record yet.
            Session["overlaySnapshotId"] = 0;

            divCanvasHeading.Attributes.Remove("class");
            // The class attribute is removed before it is added, so the heading takes the task
            // styling in place of its previous classes.
            divCanvasHeading.Attributes.Add("class", "canvasHeadingTask text-center canvasHeading");

            // The name holds only letters, digits and an underscore, so it fits inside the quoted
            // script literal as is.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myCanvasSnap", "CaptureSnapshot('" + _name + "');", true);

        }
        catch (Exception _ex)
        {
            framework_library.exception.HandleException("Canvas:", MethodInfo.GetCurrentMethod().Name, _ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


    protected void btnCloseChildApp_Click(object sender, EventArgs e)
    {
        try
        {

        }
        catch (Exception _ex)
        {
            framework_library.exception.HandleException("Canvas:", MethodInfo.GetCurrentMethod().Name, _ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Renders the parcel's surface control to an HTML string outside the normal page lifecycle. It
    /// loads the control on a bare Page, copies every parcel setting onto it through ISurfaceBase,
    /// reloads it, and executes the page into a writer. It returns an empty string when no parcel
    /// is in Session or when any step throws.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string LoadUserControl(string message)
    {
        string html = string.Empty;

        try
        {
            using (Page page = new Page())
            {
                if (framework_library.utils.verifySession("SurfaceControlParcel"))
                {
                    oSurfaceControlParcel _parcel = (oSurfaceControlParcel)HttpContext.Current.Session["SurfaceControlParcel"];

                    // The control at the parcel's path must implement ISurfaceBase. Otherwise the
                    // cast throws and the method returns an empty string.
                    ISurfaceBase userControl = (ISurfaceBase)page.LoadControl(_parcel.ControlPath);
                    ((Control)userControl).ID = _parcel.ID;
                    userControl.SurfaceApp = _parcel.SurfaceApp;
                    userControl.ParentSurfaceItemId = _parcel.ParentSurfaceItemId;
                    userControl.ParentSurfaceId = _parcel.ParentSurfaceId;
                    userControl.SurfaceAppItem = _parcel.SurfaceAppItem;
                    userControl.SurfaceAppItemId = _parcel.SurfaceAppItemId;
                    userControl.IsChildSurface = _parcel.IsChildSurface;
                    userControl.IsSubChildSurface = _parcel.IsSubChildSurface;
                    userControl.IsClone = _parcel.IsClone;
                    userControl.ReloadControl(_parcel.SurfaceAppItem, _parcel.IsView, _parcel.IsNew, false);
                    framework_library.utils.ConvertStringtoHTMLFile(((Control)userControl).UniqueID, HttpContext.Current.Server.MapPath("~/upload/test.txt"));
                    // The modal panel is hidden only when the control contains one with this ID.
                    Panel p = (Panel)((Control)userControl).FindControl("pnlSurfaceFieldModal");
                    if (p != null) p.Visible = false;
                    // The parcel is consumed here, before rendering, so an exception during
                    // Execute still leaves the key cleared.
                    HttpContext.Current.Session["SurfaceControlParcel"] = null;
                    ((Control)userControl).Controls.AddAt(0, new ScriptManager());
                    page.Controls.Add((Control)userControl);

                    using (StringWriter sw = new StringWriter())
                    {
                        // Server.Execute runs the in-memory page as a handler and sends its output
                        // to the writer instead of the response. Passing false means form and
                        // query-string values are not preserved.
                        HttpContext.Current.Server.Execute(page, sw, false);
                        html = sw.ToString();
                    }
                }
            }

        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Canvas:", MethodInfo.GetCurrentMethod().Name, ex, HttpContext.Current.Session["user"], true);
        }

        return html;
    }

    /// <summary>
    /// Renders a control instance stored in Session["ajuc"] inside a server form, which server
    /// controls need to render. The key is cleared only after a successful render, so a failed
    /// render leaves it for a retry. Without the key, the method returns an empty string.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string GetUserControl(string blah)
    {
        string html = string.Empty;

        if (HttpContext.Current.Session["ajuc"] != null)
        {
            try
            {
                Page page = new Page();
                ISurfaceBase userControl = (ISurfaceBase)HttpContext.Current.Session["ajuc"];
                HtmlForm _hf = new HtmlForm();
                _hf.Controls.Add((Control)userControl);
                page.Controls.Add(_hf);
                StringWriter writer = new StringWriter();
                HttpContext.Current.Server.Execute(page, writer, false);
                html = writer.ToString();
                HttpContext.Current.Session["ajuc"] = null;
            }
            catch (Exception ex)
            {
                framework_library.exception.HandleException("Canvas:", "GetUserControl", ex, "", true);
            }
        }

        return html;
    }

    [System.Web.Services.WebMethod]
    public static string SaveOverlayToFile(string overlay, string filename)
    {
        try
        {
            // Path.GetFileName keeps only the final segment of the supplied name, and ".png" is
            // always appended. FileMode.Create replaces any existing file with the same name.
            string pathMain = HttpContext.Current.Server.MapPath(taskImagePath) + Path.GetFileName(filename) + ".png";
            //Convert Base64 Encoded string to Byte Array.
            using (FileStream fs = new FileStream(pathMain, FileMode.Create))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    // The overlay must be plain base64 with no data-URL prefix, unlike the input
                    // to SaveAudio. Invalid input throws and produces the "Error" reply.
                    byte[] data = Convert.FromBase64String(overlay);
                    bw.Write(data);
                    bw.Close();
                }
            }

            return "Done";
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Canvas:", "SaveOverlayToFile", ex, "", true);
            return "Error" + ex.Message;
        }
    }

    /// <summary>
    /// Saves a new field order sent by the client and then rebuilds the surface template. TbIds and
    /// GrpIds each get sequences numbered 1 upward by list position. Ids are renumbered within each
    /// run of equal parent ids from PIds, and each is re-parented under its group. Every matched
    /// field goes into one collection update. The method returns "Done" even when the Session or
    /// role checks skip all the work.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string SavePositions(List<string> Ids, List<string> GrpIds, List<string> TbIds, List<string> PIds)
    {
        try
        {
            if (framework_library.utils.verifySession("InlineApp") && framework_library.utils.verifySession("user"))
            {
                oUser _user = (oUser)HttpContext.Current.Session["user"];
                // The user passes when their type is above Patient and is not SuperAdmin, or when
                // they are SuperAdmin with a mimic type above Patient.
                if (!(_user.userType <= (int)pNums.UserType.Patient || _user.userType == (int)pNums.UserType.SuperAdmin) || (_user.mimicUserType > (int)pNums.UserType.Patient && _user.userType == (int)pNums.UserType.SuperAdmin))
                {
                    oSurface _surface = (oSurface)HttpContext.Current.Session["InlineApp"];

                    ArrayList _collection = new ArrayList();

                    int _sequence = 0;
                    foreach (string tb in TbIds)
                    {
                        _sequence = _sequence + 1;
                        // The field name is the text after "_li_f", so "x_li_fnotes" gives
                        // "notes". If the marker is absent, IndexOf returns -1 and the substring
                        // starts at index 4.
                        string _id = tb.Substring(tb.IndexOf("_li_f") + 5);
                        // Fields are looked up by surface and name, and only the first match is
                        // taken. An id that matches nothing uses up a sequence number but adds no
                        // field.
                        ArrayList _tables = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", _surface.recId.ToString() + "," + _id);
                        foreach (oSurfaceField _field in _tables)
                        {
                            _field.sequence = _sequence;
                            _collection.Add(_field);
                            break;
                        }
                    }

                    _sequence = 0;
                    ArrayList _groups = new ArrayList();
                    foreach (string gp in GrpIds)
                    {
                        _sequence = _sequence + 1;
                        // Group ids have "gsrt" removed, so "gsrtVitals" gives "Vitals".
                        string _id = gp.Replace("gsrt", "");
                        _groups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", _surface.recId.ToString() + "," + _id);
                        foreach (oSurfaceField _field in _groups)
                        {
                            _field.sequence = _sequence;
                            _collection.Add(_field);
                            break;
                        }
                    }

                    _sequence = 0;
                    int _internalSequence = 0;
                    string _old = "";
                    foreach (string i in Ids)
                    {
                        // PIds is read at the same index as Ids, so it must hold at least as many
                        // entries as Ids.
                        string _internalParentId = PIds[_sequence].Replace("tog", "");
                        // The field name is the text after "_srt". If the marker is missing,
                        // IndexOf gives -1 and the name starts at index 3.
                        string _id = i.Substring(i.IndexOf("_srt") + 4);
                        // The internal sequence restarts only when the parent differs from the
                        // previous entry. For example, parents A, A, B, A give 1, 2, 1, 1.
                        if (_internalParentId != _old)
                            _internalSequence = 0;
                        _old = _internalParentId;
                        _sequence = _sequence + 1;
                        _internalSequence = _internalSequence + 1;

                        ArrayList _fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", _surface.recId.ToString() + "," + _id);
                        foreach (oSurfaceField _field in _fields)
                        {
                            _field.sequence = _internalSequence;
                            _groups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", _surface.recId.ToString() + "," + _internalParentId);
                            foreach (oSurfaceField _group in _groups)
                            {
                                _field.parentId = _group.recId;
                                // The field is renamed to the group name, an underscore, and its
                                // display text passed through stripCharacters with spaces removed.
                                // For example, group "Vitals" and display "Heart Rate" give
                                // "Vitals_HeartRate" if stripCharacters leaves that text
                                // unchanged. The lookup above used the field's old name.
                                _field.surfaceFieldName = _group.surfaceFieldName + "_" + framework_library.utils.stripCharacters(_field.surfaceFieldDisplay).Replace(" ", "");
                                break;
                            }
                            _collection.Add(_field);
                            break;
                        }
                    }

                    if (_collection.Count > 0)
                    {
                        if (xData.UpdateTypedCollection("recId", typeof(oSurfaceField), _collection))
                        {
                            ArrayList _mods = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", pNums.Module.Surfaces.GetHashCode().ToString());
                            foreach (oModule _mod in _mods)
                            {
                                surfaceHandler.BuildSurfaceAppTemplate(_surface, controlPath + _mod.control, surfacePath, true);
                                break;
                            }
                        }
                    }

                }
            }

            // This flag is set even when the Session or role checks failed.
            HttpContext.Current.Session["Inline"] = 1;                
            return "Done";
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Canvas:", "SavePositions", ex, "", true);
            return "Error" + ex.Message;
        }
    }

    /// <summary>
    /// Joins the ids of the selected body parts into a comma list, for example ids 3, 7, 12 give
    /// "3,7,12", and an empty list gives "". That text is written into every data row for the given
    /// item and field, and the joined string is returned. Any exception is rethrown unchanged.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string SaveBodyData(List<BodyPart> bodyParts, string itemId, string fieldId)
    {
        try
        {
            string _parts = string.Empty;

            bool _isFirst = true;
            foreach (var _part in bodyParts)
            {
                if (_isFirst)
                {
                    _parts = _parts + _part.id;
                    _isFirst = false;
                }
                else
                    _parts = _parts + "," + _part.id;
            }

            ArrayList _bodyPartData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldId", itemId + "," + fieldId);
            foreach (oSurfaceFieldData _body in _bodyPartData)
            {
                _body.surfaceFieldValueChar = _parts;
                xData.UpdateTyped("recId", _body.recId.ToString(), typeof(oSurfaceFieldData), _body);
            }

            return _parts;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Uses the same comma join as SaveBodyData and stores the result as the body map of each
    /// complaint whose recId matches the one passed in.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string ComplaintBodySave(List<BodyPart> bodyParts, string recId)
    {
        try
        {
            string _parts = string.Empty;

            bool _isFirst = true;
            foreach (var _part in bodyParts)
            {
                if (_isFirst)
                {
                    _parts = _parts + _part.id;
                    _isFirst = false;
                }
                else
                    _parts = _parts + "," + _part.id;
            }

            ArrayList _bodyComplaint = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints), "recId", recId);
            foreach (oMedicalPatientComplaints _body in _bodyComplaint)
            {
                _body.bodyMap = _parts;
                xData.UpdateTyped("recId", _body.recId.ToString(), typeof(oMedicalPatientComplaints), _body);
            }

            return _parts;
        }
        catch (Exception)
        {
            throw;
        }
    }


    [System.Web.Services.WebMethod]
    public static void SaveAudio(string Url, string Filename)
    {
        try
        {
            // Only the final segment of the supplied name is kept, and no extension is added,
            // unlike SaveOverlayToFile.
            string pathMain = HttpContext.Current.Server.MapPath(taskImagePath) + Path.GetFileName(Filename);
            //Convert the data URL's Base64 part to Byte Array.
            byte[] data = Convert.FromBase64String(Url.Substring(Url.IndexOf(",") + 1));
            using (FileStream fs = new FileStream(pathMain, FileMode.Create))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    bw.Write(data);
                    bw.Close();
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Canvas:", "SaveAudio", ex, "", true);
            // The exception is logged and then rethrown, so the client call fails instead of
            // getting a reply string.
            throw;
        }
    }

    [WebMethod]
    public static string[] SearchUsers(string prefix)
    {
        List<string> _results = new List<string>();

        oSetup _setup = handler.ReturnSetup();
        // Single quotes are doubled so the customer code and the prefix sit inside SQL string
        // literals. A null prefix becomes empty, which leaves the pattern as '%%'.
        string code = (_setup.code ?? "").Replace("'", "''");
        string _prefix = (prefix ?? "").Replace("'", "''");

        string _sql = "SELECT recId, name + ' ' + surname AS [user]  FROM pal_User ";
        _sql += "WHERE customerCode = '" + code + "' AND ((surname LIKE '%" + _prefix + "%') OR (name LIKE '%" + _prefix + "%') OR (email LIKE '%" + _prefix + "%')) ";
        DataTable _dtUsers = xData.GetCustomTypedTable(_sql);
        foreach (DataRow _drUser in _dtUsers.Rows)
        {
            // Each result is the full name, a hyphen, and the recId. For example, user "A B" with
            // recId 15 gives "A B-15".
            _results.Add(string.Format("{0}-{1}", _drUser["user"].ToString(), _drUser["recId"].ToString()));
        }
        return _results.ToArray();
    }

    [WebMethod]
    public static string[] SearchCalendar(string prefix, string calendarId)
    {
        List<string> _results = new List<string>();
        int _calendarId = 0;
        // An unparsable or non-positive calendar id returns an empty array without running the
        // search.
        int.TryParse(calendarId, out _calendarId);

        if (_calendarId > 0)
        {
            _results = xCalendar.SearchCalendar(prefix, _calendarId);
        }

        return _results.ToArray();
    }

    /// <summary>
    /// Serves one DataTables page as JSON, written directly to the response by SendResponse, so the
    /// method returns nothing. If the surface id is not positive, nothing is written.
    /// </summary>
    [WebMethod(Description = "Server Side DataTables support", EnableSession = true)]
    [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
    public static void GetSurfaceData(object parameters, string surface)
    {
        DataTableResultSet result = new DataTableResultSet();
        DataTables.DataTableParameters input = DataTables.DataTableParameters.Get(parameters);

        DataTable _dtSurface = new DataTable();

        int _surfaceId = 0;
        int.TryParse(surface, out _surfaceId);
        int _start = 0;
        int _length = 0;
        string _sortColumn = string.Empty;
        string _searchValue = string.Empty;

        if (_surfaceId > 0)
        {
            int _itemId = 0;
            string _itemsList = "";
            int _totalCount = xData.GetSurfaceDataCount(_surfaceId, _itemId, _itemsList);
            _start = input.Start;
            _length = input.Length;

            // Only the first sort entry is used, so Order must contain at least one entry. A
            // column named "lastName" sorted "desc" gives "lastName desc", and an empty name
            // leaves the data unsorted.
            string _sort = input.Columns[input.Order[0].Column].Name;
            if ((_sort != null) && (_sort != String.Empty))
                _sortColumn = input.Columns[input.Order[0].Column].Name + " " + input.Order[0].Direction;

            _searchValue = input.SearchValue;

            _dtSurface = xData.GetSurfaceDataPaged(_surfaceId, _start, _length, _sortColumn, _searchValue, handler.ReturnUser().recId, _itemId, _itemsList);

            result.draw = input.Draw;
            result.recordsTotal = _totalCount;
            // The filtered count comes from fetching with start 0, length -1 and the same search
            // value, then counting the returned rows.
            result.recordsFiltered = xData.GetSurfaceDataPaged(_surfaceId, 0, -1, string.Empty, _searchValue, handler.ReturnUser().recId, _itemId, _itemsList).Rows.Count;

            result.data = handler.ConvertTableToStringLists(_dtSurface);

            SendResponse(HttpContext.Current.Response, result);
        }
    }

    /// <summary>
    /// Replaces any buffered output with the JSON result and adds nosniff and same-origin framing
    /// headers. It then flushes and ends the response, so nothing runs or is written after it.
    /// </summary>
    private static void SendResponse(HttpResponse response, DataTableResultSet result)
    {
        response.Clear();
        response.Headers.Add("X-Content-Type-Options", "nosniff");
        response.Headers.Add("X-Frame-Options", "SAMEORIGIN");
        response.ContentType = "application/json; charset=utf-8";
        response.Write(result.ToJSON());
        response.Flush();
        response.End();
    }

    [System.Web.Services.WebMethod]
    public static string SaveImageMapPoint(string surfaceItemId, string surfaceFieldId, string positionX, string positionY, string sequence, string imageNotes)
    {
        // Each numeric argument that fails to parse is saved as 0.
        int _posX = 0;
        int.TryParse(positionX, out _posX);

        int _posY = 0;
        int.TryParse(positionY, out _posY);

        int _sequence = 0;
        int.TryParse(sequence, out _sequence);

        int _surfaceItemId = 0;
        int.TryParse(surfaceItemId, out _surfaceItemId);

        int _surfaceFieldId = 0;
        int.TryParse(surfaceFieldId, out _surfaceFieldId);

        oImageMap _map = new oImageMap();
        _map.dateSaved = DateTime.Now;
        // New points are saved with isActive set to false. The new recId is returned as a string.
        _map.isActive = false;
        _map.posX = _posX;
        _map.posY = _posY;
        _map.sequence = _sequence;
        _map.surfaceFieldId = _surfaceFieldId;
        _map.surfaceItemId = _surfaceItemId;
        _map.imageMapNote = imageNotes;

        _map.recId = xData.SaveTyped("recId", typeof(oImageMap), _map);

        return _map.recId.ToString();
    }

    /// <summary>
    /// Renumbers the remaining points for the item and field from 1 in their current sequence
    /// order, skipping the point being removed, and then deletes that point. For example, sequences
    /// 1, 2, 3 with the second point deleted become 1, 2. Points are matched by comparing their
    /// recId as a string.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static void DeleteImageMapPoint(string recId, string surfaceItemId, string surfaceFieldId)
    {
        int _sequence = 1;
        ArrayList _points = xData.GetTypedByCriteriaSpecific("recId", typeof(oImageMap), "surfaceItemId,surfaceFieldId", surfaceItemId + "," + surfaceFieldId, "sequence");
        foreach (oImageMap _pt in _points)
        {
            if (_pt.recId.ToString() != recId)
            {
                _pt.sequence = _sequence;
                xData.UpdateTyped("recId", _pt.recId.ToString(), typeof(oImageMap), _pt);
                _sequence++;
            }
        }

        xData.DeleteTyped("recId", recId, typeof(oImageMap));
    }

    /// <summary>
    /// Defines the shape of the client objects that the body-save methods deserialize. Only id is
    /// used to build the joined list.
    /// </summary>
    public class BodyPart
    {
        public int id { get; set; }
        public string part { get; set; }
    }
}
