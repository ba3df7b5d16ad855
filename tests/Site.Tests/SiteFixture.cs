using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests;

/// <summary>Starts the site with the README's start script on a free port over a fresh database, and stops it at the end.</summary>
public sealed class SiteFixture : IDisposable
{
    public readonly string Root, Db, MailDir;
    public readonly int Port;
    readonly Process server;

    public SiteFixture()
    {
        Root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(Root, "start.sh"))) Root = Path.GetDirectoryName(Root);
        Db = Path.Combine(Root, "src/App_Data/site.db");
        MailDir = Path.Combine(Root, "src/App_Data/mail");
        // File.Delete does nothing when the file is missing, so a first run works too.
        File.Delete(Db);
        // Old mails are removed so Mails sees only this run's.
        if (Directory.Exists(MailDir)) Directory.Delete(MailDir, true);

        // Port 0 lets the system choose a free port; the listener is stopped so the site can bind
        // it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        ProcessStartInfo start = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Root, RedirectStandardOutput = true, RedirectStandardError = true };
        start.Environment["PORT"] = Port.ToString();
        server = Process.Start(start);
        // Both streams are read and dropped so the child never blocks on a full output pipe.
        server.OutputDataReceived += (s, e) => { };
        server.ErrorDataReceived += (s, e) => { };
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();

        // Polls once a second for up to five minutes; a refused connection surfaces as an
        // AggregateException from the blocking call.
        for (DateTime until = DateTime.Now.AddMinutes(5); ; Thread.Sleep(1000))
        {
            try { if (new Client(this).Get("/home").Status == HttpStatusCode.OK) break; }
            catch (AggregateException) { }
            // Gives up at once if the start script has exited.
            if (DateTime.Now > until || server.HasExited) throw new Exception("The site did not start.");
        }
    }

    /// <summary>The password "secret" as the site stores it (encrypted with the site's password key).</summary>
    public const string SecretCipher = "d14cgXcrEwReWgf6g598QI==";

    public Client NewClient() => new Client(this);

    /// <summary>Makes an active user whose password is "secret" and returns its id.</summary>
    public int AddUser(string email, int userType, string code = "SITE-1")
    {
        // The values go into the SQL text as they are, so email and code must not contain a quote.
        Sql($"INSERT INTO pal_User (customerCode, userType, name, surname, email, password, isActive) VALUES ('{code}', {userType}, 'Test', 'User', '{email}', '{SecretCipher}', 1)");
        // max(recId) picks the newest row if the email was added more than once.
        return int.Parse(Sql($"SELECT max(recId) FROM pal_User WHERE email = '{email}'"));
    }

    /// <summary>A client signed in through the public login form.</summary>
    public Client SignIn(string email)
    {
        Client c = NewClient();
        c.Get("/home");
        // The login answer stays in Last, where callers read its Location.
        c.Post("btnLogin", ("txtEmail", email), ("txtPassword", "secret"));
        return c;
    }

    /// <summary>Runs SQL on the site's database through the sqlite3 command and returns what it prints.</summary>
    public string Sql(string sql)
    {
        // The SQL is passed as one argument, never through a shell; rows come back with sqlite3's
        // default "|" between columns, which the tests compare against.
        ProcessStartInfo start = new ProcessStartInfo("sqlite3", new[] { Db, sql }) { RedirectStandardOutput = true, RedirectStandardError = true };
        using Process p = Process.Start(start);
        string output = p.StandardOutput.ReadToEnd();
        string error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        // A failing statement throws with sqlite3's own error text.
        if (p.ExitCode != 0) throw new Exception(error);
        return output.Trim();
    }

    /// <summary>Changes the setup row and has the site read it again (the home page reloads it).</summary>
    public void SetSetup(string assignments)
    {
        Sql("UPDATE pal_Setup SET " + assignments);
        // The home page reloads the setup, so each change is followed by one request.
        NewClient().Get("/home");
    }

    /// <summary>The mails in the pickup folder (headers and decoded body) that contain the text.</summary>
    public List<string> Mails(string contains) =>
        Directory.Exists(MailDir) ? Directory.GetFiles(MailDir).Select(Decode).Where(m => m.Contains(contains)).ToList() : new List<string>();

    static string Decode(string file)
    {
        // Headers end at the first blank line, with CRLF or LF; a file without one throws here.
        string[] parts = File.ReadAllText(file).Split(new[] { "\r\n\r\n", "\n\n" }, 2, StringSplitOptions.None);
        // The body is decoded when "base64" appears anywhere in the headers.
        return parts[0] + "\n\n" + (parts[0].Contains("base64") ? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])) : parts[1]);
    }

    public void Dispose()
    {
        // Kills the whole tree, since bash starts the site as a child process.
        server.Kill(true);
        server.WaitForExit();
    }
}

/// <summary>
/// Every class in the collection shares one fixture, and so one site and database.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }

public record Page(HttpStatusCode Status, string Location, string Body, string Path);

/// <summary>A browser's part: keeps the session cookie and posts Web Forms postbacks (hidden fields, inputs and the named button).</summary>
public sealed class Client
{
    readonly HttpClient http;
    public Page Last;
    string asyncPanel;

    public Client(SiteFixture site)
    {
        // Redirects are not followed so tests can read Location; the cookie container keeps the
        // session between requests.
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:" + site.Port) };
    }

    public Page Get(string path) => Last = Send(new HttpRequestMessage(HttpMethod.Get, path), path);

    /// <summary>Posts the last page's form back. Fields are named by the end of their name ("txtEmail"); a null value unticks a box.
    /// The button is named the same way; a name starting with "@" is posted as __EVENTTARGET (link buttons, auto postbacks).</summary>
    public Page Post(string button, params (string Name, string Value)[] fields)
    {
        Dictionary<string, string> form = new();
        foreach (Match m in Regex.Matches(Last.Body, @"<input\b[^>]*>"))
        {
            string name = Attr(m.Value, "name"), type = Attr(m.Value, "type") ?? "text";
            // As a browser does: buttons are never posted, and a box or radio counts as ticked
            // when "checked" appears anywhere in its tag.
            if (name == null || type is "submit" or "button" or "image" || (type is "checkbox" or "radio" && !m.Value.Contains("checked"))) continue;
            // A ticked box without a value posts "on".
            form[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : ""));
        }
        // Only textareas whose content holds no markup are picked up.
        foreach (Match m in Regex.Matches(Last.Body, @"<textarea\b[^>]*name=""([^""]+)""[^>]*>([^<]*)</textarea>"))
            form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        foreach (var (name, value) in fields)
        {
            string full = Name(name);
            if (value == null) form.Remove(full); else form[full] = value;
        }
        // A submit button posts its own name; the value is arbitrary.
        if (button.StartsWith("@")) form["__EVENTTARGET"] = Name(button.Substring(1));
        else form[Name(button)] = "x";
        // The script manager field names the panel and the control, as "ctl00$panel|button".
        if (asyncPanel != null) { form["ctl00$ScriptManager1"] = "ctl00$" + asyncPanel + "|" + Name(button); form["__ASYNCPOST"] = "true"; }
        string action = WebUtility.HtmlDecode(Regex.Match(Last.Body, @"<form[^>]*action=""([^""]*)""").Groups[1].Value);
        // The form's action is resolved against the last page's path, so relative actions work on
        // nested pages.
        Uri target = new Uri(new Uri(http.BaseAddress, Last.Path), action);
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, target) { Content = new FormUrlEncodedContent(form) };
        if (asyncPanel != null) request.Headers.Add("X-MicrosoftAjax", "Delta=true");
        return Last = Send(request, target.PathAndQuery);
    }

    /// <summary>Posts as the button's async postback of the master's UpdatePanel does; the answer is the panels' delta, not a page.</summary>
    public Page AsyncPost(string panel, string button, params (string Name, string Value)[] fields)
    {
        asyncPanel = panel;
        // The panel is cleared even on failure, so later posts are ordinary ones.
        try { return Post(button, fields); } finally { asyncPanel = null; }
    }

    /// <summary>Calls a page method as page script does: JSON in, the answer's "d" out as JSON text.</summary>
    public string Call(string pageMethod, string json)
    {
        HttpResponseMessage r = http.PostAsync(pageMethod, new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result;
        // The raw body is returned, still wrapped in "d".
        return r.Content.ReadAsStringAsync().Result;
    }

    /// <summary>The full name of the field or button whose name ends with the given one.</summary>
    public string Name(string end)
    {
        // Matches a name or __doPostBack target that equals the given end or ends with "$" or ":"
        // plus it; the first one in the page wins.
        Match m = Regex.Match(Last.Body, @"(?:name=""|__doPostBack\((?:&#39;|'))([^""'&]*[$:]" + Regex.Escape(end) + @"|" + Regex.Escape(end) + @")[""'&]");
        if (!m.Success) throw new Exception("No field " + end + " on " + Last.Path);
        return m.Groups[1].Value;
    }

    Page Send(HttpRequestMessage request, string path)
    {
        HttpResponseMessage r = http.SendAsync(request).Result;
        // OriginalString keeps a relative Location relative, as the tests compare it.
        return new Page(r.StatusCode, r.Headers.Location?.OriginalString, r.Content.ReadAsStringAsync().Result, path);
    }

    static string Attr(string tag, string name)
    {
        // The name goes into the pattern unescaped, so it must be a plain attribute name.
        Match m = Regex.Match(tag, @"\b" + name + @"=""([^""]*)""");
        return m.Success ? m.Groups[1].Value : null;
    }
}
