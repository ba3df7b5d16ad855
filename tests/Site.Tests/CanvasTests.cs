/*
 * Exercises the Canvas page and its page methods against the running site. Each test inserts
 * surfaces, fields, canvases or items with SQL, loads /pages/{name} or posts JSON to
 * /canvas.aspx/{method}, and checks the JSON answer, database rows, the generated .ascx file and
 * any written uploads. Page methods answer in ASP.NET AJAX form, wrapping the result in a "d"
 * property, except GetSurfaceData, which returns DataTables JSON as is. Files written under the
 * site root are deleted afterwards, and errors are read back from pal_Exceptions by module and
 * method.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests;

/// <summary>The Canvas page (/pages/{name}) and its page methods, called as the page's script calls them.</summary>
[Collection("site")]
public class CanvasTests(SiteFixture site)
{
    /// <summary>
    /// Appends SQLite's last_insert_rowid to the statement, so one call both inserts and returns
    /// the new row's id.
    /// </summary>
    int Insert(string sql) => int.Parse(site.Sql(sql + "; SELECT last_insert_rowid()"));

    /// <summary>An active canvas named as its surface, which has a text field and a checkbox; returns the surface's id.</summary>
    int CanvasWithSurface(string name)
    {
        // The fields are type 1 (text) and type 2 (checkbox) per pNums.FieldType. Both sit at the
        // top level (parentId 0) with sequence 1 and 2. The canvas carries the surface's name, so
        // /pages/{name} finds it.
        int surfaceId = Insert($"INSERT INTO pal_Surface (name) VALUES ('{name}')");
        site.Sql($@"INSERT INTO pal_SurfaceField (surfaceId, parentId, surfaceFieldName, surfaceFieldDisplay, surfaceFieldTypeId, sequence) VALUES
            ({surfaceId}, 0, 'fName', 'First name', 1, 1), ({surfaceId}, 0, 'fOk', 'Consent', 2, 2);
          INSERT INTO pal_Canvas (name, seoTitle, seoKeywords, seoDescription, isActive, sequence, surfaceId)
            VALUES ('{name}', '{name} title', '{name} words', '{name} text', 1, 1, {surfaceId})");
        return surfaceId;
    }

    /// <summary>
    /// BuildSurfaceAppTemplate writes the generated control here, named after the surface with an
    /// .ascx extension.
    /// </summary>
    string SurfaceFile(string name) => Path.Combine(site.Root, "src/controls/surface", name + ".ascx");

    /// <summary>
    /// Reads the newest logged error for a Canvas page method, so each test sees the failure it
    /// just caused.
    /// </summary>
    string LastException(string method) => site.Sql($"SELECT Exception FROM pal_Exceptions WHERE module = 'Canvas:' AND method = '{method}' ORDER BY recId DESC LIMIT 1");

    [Fact]
    public void CanvasShowsItsHeadingSeoAndSurfaceApp()
    {
        // Deleting the file first proves that loading the page builds it, since an existing file
        // is kept unless overwrite is set.
        File.Delete(SurfaceFile("OpenApp"));
        CanvasWithSurface("OpenApp");
        site.Sql("INSERT INTO pal_Canvas (name, isActive, surfaceId) VALUES ('OffApp', 0, 0)");

        // The lowercase URL still finds the canvas named OpenApp.
        string body = site.NewClient().Get("/pages/openapp").Body;
        Assert.Matches("id=\"[^\"]*divCanvasHeading\"[^>]*>OpenApp</div>", body);
        Assert.Matches(@"<title>\s*OpenApp title\s*</title>", body);
        Assert.Contains("name=\"keywords\" content=\"OpenApp words\"", body);
        Assert.Contains("url: '/canvas.aspx/LoadUserControl'", body);
        string control = File.ReadAllText(SurfaceFile("OpenApp"));
        // The expected row is exactly what AppendFieldRows writes: the encoded label, then the
        // control whose ID is the field name.
        Assert.Contains("<div><label>First name</label> <asp:TextBox ID=\"fName\" runat=\"server\" /></div>", control);
        Assert.Contains("<asp:CheckBox ID=\"fOk\" runat=\"server\" />", control);

        body = site.NewClient().Get("/pages/OffApp").Body;
        // An inactive canvas renders an empty heading and no script call to load a control.
        Assert.Matches("divCanvasHeading\"[^>]*></div>", body);
        Assert.DoesNotContain("url: '/canvas.aspx/LoadUserControl'", body);
    }

    [Fact]
    public void AddTaskCapturesSnapshotThatIsSavedAsPng()
    {
        int canvasId = Insert("INSERT INTO pal_Canvas (name, isActive, surfaceId) VALUES ('TaskCanvas', 1, 0)");
        Client client = site.NewClient();
        client.Get("/pages/TaskCanvas");
        // The snapshot name is "canvas", the canvas id, "_tmp" and 16 digits. It is captured from
        // the script and reused as the file name below.
        string name = Regex.Match(client.Post("btnAddTask").Body, @"CaptureSnapshot\('(canvas" + canvasId + @"_tmp\d{16})'\);").Groups[1].Value;
        Assert.NotEqual("", name);

        // The saved file must hold exactly the bytes that the Base64 overlay decodes to, with a
        // .png extension added to the name.
        Assert.Equal("{\"d\":\"Done\"}", client.Call("/canvas.aspx/SaveOverlayToFile", $"{{\"overlay\":\"iVBORw0KGgo=\",\"filename\":\"{name}\"}}"));
        string file = Path.Combine(site.Root, "src/upload/tasks", name + ".png");
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, File.ReadAllBytes(file));
        File.Delete(file);

        client.Get("/pages/NoSuchCanvas");
        // When no canvas is found, the button redirects to /error and logs its message under
        // btnAddTask_Click.
        Assert.Equal("/error", client.Post("btnAddTask").Location);
        Assert.Contains("CanvasId could not be determined.", LastException("btnAddTask_Click"));
    }

    [Fact]
    public void LoadUserControlRendersTheSurfaceInputsAndTakesTheParcelOnce()
    {
        int surfaceId = CanvasWithSurface("LoadApp");
        Client client = site.NewClient();
        client.Get("/pages/LoadApp");

        string html = System.Text.Json.JsonDocument.Parse(client.Call("/canvas.aspx/LoadUserControl", "{\"message\":\"\"}")).RootElement.GetProperty("d").GetString();
        // Rendered input names join the control ID, which is ucSurface plus the surface id, to the
        // field name with "$".
        Assert.Contains($"<input type=\"text\" name=\"ucSurface{surfaceId}$fName\"", html);
        Assert.Contains($"type=\"checkbox\" name=\"ucSurface{surfaceId}$fOk\"", html);
        Assert.DoesNotContain("Field settings", html);
        // The second call returns an empty string, so what the page load prepared for the control
        // is used by the first call only.
        Assert.Equal("{\"d\":\"\"}", client.Call("/canvas.aspx/LoadUserControl", "{\"message\":\"\"}"));
    }

    [Fact]
    public void SavePositionsMovesFieldsAndRebuildsControlForAllowedUserOnly()
    {
        int surfaceId = CanvasWithSurface("MoveApp");
        int groupId = Insert($@"INSERT INTO pal_SurfaceField (surfaceId, parentId, surfaceFieldName, surfaceFieldDisplay, surfaceFieldTypeId, sequence) VALUES
            ({surfaceId}, 0, 'tbl1', 'Table', 1, 7), ({surfaceId}, 0, 'grpA', 'Group', 1, 8)");
        site.AddUser("move-customer@test.example", 1);
        site.AddUser("move-admin@test.example", 4);
        // Each list names elements by a prefix plus a field name; the assertions below show what
        // the lists do to the rows.
        string json = "{\"Ids\":[\"li_srtfName\"],\"GrpIds\":[\"gsrtgrpA\"],\"TbIds\":[\"x_li_ftbl1\"],\"PIds\":[\"toggrpA\"]}";
        // Lists each field as name:parentId:sequence, so one string shows every move.
        string fields = $"SELECT group_concat(surfaceFieldName || ':' || parentId || ':' || sequence, ' ') FROM pal_SurfaceField WHERE surfaceId = {surfaceId}";

        Client customer = site.SignIn("move-customer@test.example");
        customer.Get("/pages/MoveApp");
        Assert.Equal("{\"d\":\"Done\"}", customer.Call("/canvas.aspx/SavePositions", json));
        // A customer (type 1) still gets Done, but every row stays as it was.
        Assert.Equal("fName:0:1 fOk:0:2 tbl1:0:7 grpA:0:8", site.Sql(fields));

        Client admin = site.SignIn("move-admin@test.example");
        admin.Get("/pages/MoveApp");
        Assert.Equal("{\"d\":\"Done\"}", admin.Call("/canvas.aspx/SavePositions", json));
        // For the clinic admin, fName is renamed grpA_Firstname and moved under grpA with sequence
        // 1, while tbl1 and grpA are each set to sequence 1.
        Assert.Equal($"grpA_Firstname:{groupId}:1 fOk:0:2 tbl1:0:1 grpA:0:1", site.Sql(fields));
        // Each field follows its own group, whatever the separate series of sequences say.
        Assert.Matches("(?s)<label>Group</label> <asp:TextBox ID=\"grpA\".*<label>First name</label> <asp:TextBox ID=\"grpA_Firstname\" runat=\"server\" />.*<label>Consent</label>", File.ReadAllText(SurfaceFile("MoveApp")));
    }

    [Fact]
    public void BodyPartsAreStoredCommaJoinedAndReturned()
    {
        // SaveBodyData updates an existing data row for item 8801 and field 8802, so the row must
        // exist first.
        int dataId = Insert("INSERT INTO pal_SurfaceFieldData (surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldValueChar) VALUES (0, 8801, 8802, '')");
        int complaintId = Insert("INSERT INTO pal_MedicalPatientComplaints (bodyMap) VALUES ('')");
        Client client = site.NewClient();

        // The answer and the stored value are the part ids joined by commas in the order sent; the
        // names are not stored.
        Assert.Equal("{\"d\":\"3,7\"}", client.Call("/canvas.aspx/SaveBodyData", "{\"bodyParts\":[{\"id\":3,\"part\":\"head\"},{\"id\":7,\"part\":\"knee\"}],\"itemId\":\"8801\",\"fieldId\":\"8802\"}"));
        Assert.Equal("3,7", site.Sql($"SELECT surfaceFieldValueChar FROM pal_SurfaceFieldData WHERE recId = {dataId}"));
        Assert.Equal("{\"d\":\"5\"}", client.Call("/canvas.aspx/ComplaintBodySave", $"{{\"bodyParts\":[{{\"id\":5,\"part\":\"arm\"}}],\"recId\":\"{complaintId}\"}}"));
        Assert.Equal("5", site.Sql($"SELECT bodyMap FROM pal_MedicalPatientComplaints WHERE recId = {complaintId}"));

        // A complaint that does not exist: the parts come back, nothing is stored.
        Assert.Equal("{\"d\":\"9\"}", client.Call("/canvas.aspx/ComplaintBodySave", "{\"bodyParts\":[{\"id\":9,\"part\":\"leg\"}],\"recId\":\"0\"}"));
        Assert.Equal("0", site.Sql("SELECT count(*) FROM pal_MedicalPatientComplaints WHERE bodyMap = '9'"));
    }

    [Fact]
    public void ImageMapPointsAreSavedAndRenumberedOnDelete()
    {
        Client client = site.NewClient();
        int[] ids = new int[3];
        for (int i = 0; i < 3; i++)
        {
            // The second point's X is not a number and is stored as 0, while the others store 10
            // and 12.
            string x = i == 1 ? "left" : "1" + i;
            string answer = client.Call("/canvas.aspx/SaveImageMapPoint", $"{{\"surfaceItemId\":\"7701\",\"surfaceFieldId\":\"7702\",\"positionX\":\"{x}\",\"positionY\":\"20\",\"sequence\":\"{i + 1}\",\"imageNotes\":\"n{i}\"}}");
            // Each answer's "d" is the new point's recId.
            ids[i] = int.Parse(Regex.Match(answer, "^\\{\"d\":\"(\\d+)\"\\}$").Groups[1].Value);
        }
        string points = "SELECT group_concat(recId || ':' || posX || ':' || sequence, ' ') FROM (SELECT * FROM pal_ImageMap WHERE surfaceItemId = 7701 ORDER BY recId)";
        Assert.Equal($"{ids[0]}:10:1 {ids[1]}:0:2 {ids[2]}:12:3", site.Sql(points));

        // Deleting the first point renumbers the remaining points from 1, keeping their order.
        client.Call("/canvas.aspx/DeleteImageMapPoint", $"{{\"recId\":\"{ids[0]}\",\"surfaceItemId\":\"7701\",\"surfaceFieldId\":\"7702\"}}");
        Assert.Equal($"{ids[1]}:0:1 {ids[2]}:12:2", site.Sql(points));
    }

    [Fact]
    public void SearchesAnswerSiteUsersAndCalendarEntries()
    {
        // Only users whose customerCode matches the site's code are searched. Zora has the same
        // surname under OTHER-1 and is left out.
        int userId = Insert("INSERT INTO pal_User (customerCode, name, surname, email, isActive) VALUES ('SITE-1', 'Zelda', 'Quillon', 'zq@search.example', 1)");
        site.Sql("INSERT INTO pal_User (customerCode, name, surname, email, isActive) VALUES ('OTHER-1', 'Zora', 'Quillon', 'zo@search.example', 1)");
        Client client = site.NewClient();
        string zelda = $"{{\"d\":[\"Zelda Quillon-{userId}\"]}}";
        // The prefix matches surname or email regardless of case, and each hit reads "name
        // surname-recId".
        Assert.Equal(zelda, client.Call("/canvas.aspx/SearchUsers", "{\"prefix\":\"quill\"}"));
        Assert.Equal(zelda, client.Call("/canvas.aspx/SearchUsers", "{\"prefix\":\"zq@search\"}"));
        // A prefix containing a quote finds nothing and causes no error.
        Assert.Equal("{\"d\":[]}", client.Call("/canvas.aspx/SearchUsers", "{\"prefix\":\"O'Quill\"}"));

        int entryId = Insert("INSERT INTO pal_CalendarEntry (calendarId, title) VALUES (6601, 'Team Meeting')");
        site.Sql("INSERT INTO pal_CalendarEntry (calendarId, title) VALUES (6601, 'Lunch'), (6602, 'Meeting room')");
        // Only entries of calendar 6601 containing "meet" are found, so "Meeting room" in 6602 is
        // not. A calendar id that is not a number gives an empty list.
        Assert.Equal($"{{\"d\":[\"Team Meeting-{entryId}\"]}}", client.Call("/canvas.aspx/SearchCalendar", "{\"prefix\":\"meet\",\"calendarId\":\"6601\"}"));
        Assert.Equal("{\"d\":[]}", client.Call("/canvas.aspx/SearchCalendar", "{\"prefix\":\"meet\",\"calendarId\":\"first\"}"));
    }

    [Fact]
    public void SurfaceDataIsSearchedOrderedAndPagedForDataTables()
    {
        int surfaceId = CanvasWithSurface("TableApp");
        int[] items = new int[3];
        string[] names = { "Bert", "Anna", "Cara" };
        for (int i = 0; i < 3; i++)
        {
            // The fixed ids 999, 1000 and 1001 sort differently as text and as numbers; the
            // ascending recId check below expects numeric order.
            items[i] = Insert($"INSERT INTO pal_SurfaceItem (recId, surfaceId, isActive, isDeleted) VALUES ({999 + i}, {surfaceId}, 1, 0)");
            site.Sql($"INSERT INTO pal_SurfaceFieldData (surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldValueChar) SELECT {surfaceId}, {items[i]}, recId, '{names[i]}' FROM pal_SurfaceField WHERE surfaceId = {surfaceId} AND surfaceFieldName = 'fName'");
        }
        // A deleted item, which must be left out of every count and page.
        site.Sql($"INSERT INTO pal_SurfaceItem (surfaceId, isActive, isDeleted) VALUES ({surfaceId}, 1, 1)");
        site.AddUser("table-user@test.example", 3);
        Client client = site.SignIn("table-user@test.example");
        // Builds a DataTables server-side request: pages of two rows, one search value, one order
        // column, and the columns recId, fName and fOk.
        string Call(string surface, string search, int start, int column = 1, string dir = "desc") => client.Call("/canvas.aspx/GetSurfaceData",
            $"{{\"parameters\":{{\"draw\":4,\"start\":{start},\"length\":2,\"search\":{{\"value\":\"{search}\",\"regex\":false}},\"order\":[{{\"column\":{column},\"dir\":\"{dir}\"}}]," +
            "\"columns\":[{\"data\":0,\"name\":\"recId\"},{\"data\":1,\"name\":\"fName\"},{\"data\":2,\"name\":\"fOk\"}]}," + $"\"surface\":\"{surface}\"}}");

        // Descending by fName gives Cara then Bert. Both totals are 3, since the deleted item is
        // not counted.
        Assert.Equal($"{{\"draw\":4,\"recordsTotal\":3,\"recordsFiltered\":3,\"data\":[[\"{items[2]}\",\"Cara\",\"\"],[\"{items[0]}\",\"Bert\",\"\"]]}}", Call(surfaceId.ToString(), "", 0));
        Assert.Contains($"\"data\":[[\"{items[1]}\",\"Anna\",\"\"]]", Call(surfaceId.ToString(), "", 2));
        // The search ignores case, so "ER" matches only Bert and recordsFiltered drops to 1.
        Assert.Contains($"\"recordsFiltered\":1,\"data\":[[\"{items[0]}\",\"Bert\",\"\"]]", Call(surfaceId.ToString(), "ER", 0));
        Assert.Contains("\"data\":[[\"999\",\"Bert\",\"\"],[\"1000\",\"Anna\",\"\"]]", Call(surfaceId.ToString(), "", 0, 0, "asc"));
        // A surface given by name rather than by id answers null.
        Assert.Equal("{\"d\":null}", Call("TableApp", "", 0));
    }

    [Fact]
    public void SaveAudioWritesTheDataUrlsBytes()
    {
        Client client = site.NewClient();
        client.Get("/pages/AudioCanvas");
        string file = Path.Combine(site.Root, "src/upload/tasks/canvas-audio.wav");
        // The bytes after "base64," in the data URL are written under upload/tasks with the given
        // file name.
        client.Call("/canvas.aspx/SaveAudio", "{\"Url\":\"data:audio/wav;base64,UklGRg==\",\"Filename\":\"canvas-audio.wav\"}");
        Assert.Equal("RIFF", File.ReadAllText(file));
        File.Delete(file);

        // A Url that is not a data URL writes no file and logs a FormatException under SaveAudio.
        client.Call("/canvas.aspx/SaveAudio", "{\"Url\":\"not a data url\",\"Filename\":\"canvas-audio.wav\"}");
        Assert.False(File.Exists(file));
        Assert.Contains("FormatException", LastException("SaveAudio"));
    }
}
