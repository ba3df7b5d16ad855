/*
 * Drives the home page end to end against the one running site from SiteFixture. Each test seeds
 * rows with raw SQL or changes the setup row, then uses a fresh Client to request pages. It checks
 * the HTML, the redirect Location or the database. What a test added is removed in a finally
 * block, so the cleanup runs even when an assertion fails and later tests in the shared database
 * start from the same state.
 */
using System.Net;
using Xunit;

namespace Site.Tests;

/// <summary>
/// Every class in the "site" collection gets the same SiteFixture instance through its primary
/// constructor, and xUnit does not run tests in one collection in parallel.
/// </summary>
[Collection("site")]
public class HomeTests(SiteFixture site)
{
    [Fact]
    public void HomeShowsMergedContentCarouselAndPromotions()
    {
        // The content row marked inactive and the promotion that ended in 2001 must both be left
        // out. The banner with sequence 2 is inserted before the one with sequence 1, so the
        // carousel order is tested against sequence rather than insertion order.
        site.Sql(@"INSERT INTO pal_Content (title, contentHTML, isActive, sequence) VALUES
            ('Home Welcome', '<p>Welcome to {WebAddress}</p><img src=""{Image Shoulder Conditions}"">', 1, 1),
            ('Home Hidden', '<p>Not active</p>', 0, 2);
          INSERT INTO pal_Gallery (title, fileName, pictureTypeId, isActive) VALUES ('Home Shoulder Conditions', 'shoulder.jpg', 1, 1);
          INSERT INTO pal_Banner (bannerTypeId, fileName, caption, isActive, sequence) VALUES (1, 'second.jpg', 'Salt & Pepper', 1, 2), (1, 'first.jpg', 'First', 1, 1);
          INSERT INTO pal_Promotion (recId, caption, layoutTypeId, isActive, showOnHome, startDate, endDate) VALUES
            (901, 'Column promo', 1, 1, 1, '2000-01-01 00:00:00', '2999-01-01 00:00:00'),
            (902, 'Row promo', 2, 1, 1, '2000-01-01 00:00:00', '2999-01-01 00:00:00'),
            (903, 'Ended promo', 1, 1, 1, '2000-01-01 00:00:00', '2001-01-01 00:00:00');
          INSERT INTO pal_PromotionFile (promotionId, fileName, path, isActive) VALUES (901, 'a', 'col-a.jpg', 1), (902, 'a', 'row-a.jpg', 1), (902, 'b', 'row-b.jpg', 1), (902, 'c', 'row-c.jpg', 1)");
        try
        {
            // A new client has no session cookie and does not follow redirects, so Body is the
            // home page itself.
            string body = site.NewClient().Get("/home").Body;
            // Both placeholders must be replaced: {WebAddress} by the configured address, not the
            // fixture's random port, and the image placeholder by the gallery row's upload path.
            Assert.Contains("<p>Welcome to http://localhost:8080</p><img src=\"upload/gallery/image/Home/shoulder.jpg\">", body);
            Assert.DoesNotContain("Not active", body);
            // first.jpg must come first and be the active item even though it was inserted second.
            Assert.Matches("class=\"item active\"><img src=\"/upload/banner/first.jpg\"[^>]*><div class=\"carousel-caption\">First</div></div><div class=\"item\"><img src=\"/upload/banner/second.jpg\"", body);
            Assert.Contains("<div class=\"carousel-caption\">Salt &amp; Pepper</div>", body);
            Assert.Contains("<h3>Column promo</h3>", body);
            // Line breaks on both sides are turned into the platform's newline, so the match does
            // not depend on which line ending the page uses.
            Assert.Contains("<div class=\"col-md-12\">\r\n<img src=\"/upload/promotion/col-a.jpg\"".Replace("\r\n", Environment.NewLine), body.Replace("\r\n", Environment.NewLine));
            // Promotion 902 has three files, so its row layout must give exactly three half-width
            // image cells.
            Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(body, "<div class=\"col-md-6\">\\s*<img src=\"/upload/promotion/row-").Count);
            Assert.DoesNotContain("Ended promo", body);
        }
        finally
        {
            // These statements empty all five tables, not only the seeded rows.
            site.Sql("DELETE FROM pal_Content; DELETE FROM pal_Gallery; DELETE FROM pal_Banner; DELETE FROM pal_Promotion; DELETE FROM pal_PromotionFile");
        }
    }

    [Fact]
    public void SiteThatIsNoWebsiteSendsVisitorsToSignIn()
    {
        try
        {
            // SetSetup also requests /home so the site reads the changed row. Afterwards a visitor
            // to /home is sent to the admin sign-in.
            site.SetSetup("isWebsite = 0");
            Assert.Equal("/admin", site.NewClient().Get("/home").Location);
            // Once a secure path is set, the redirect becomes absolute on that host.
            site.SetSetup("securePath = 'https://secure.example'");
            Assert.Equal("https://secure.example/admin", site.NewClient().Get("/home").Location);
        }
        finally
        {
            site.SetSetup("isWebsite = 1, securePath = ''");
        }
    }

    [Fact]
    public void AdminAddsTaskWhenTasksModuleIsActive()
    {
        site.AddUser("clinic@test.example", 4);
        site.AddUser("customer@test.example", 1);
        // Activates the module that, for the admin user type, adds the add-task button to the home
        // page.
        site.Sql("INSERT INTO pal_Module (module, control, isActive) VALUES ('Tasks', '', 1)");
        try
        {
            Assert.DoesNotContain("btnAddTask", site.SignIn("customer@test.example").Get("/home").Body);
            Client admin = site.SignIn("clinic@test.example");
            // Post builds its form from Last, and after SignIn that is the login response, so the
            // home page must be fetched before btnAddTask can be found.
            admin.Get("/home");
            // Groups[1].Value is empty when the script is missing, which the next assertion
            // rejects.
            string name = System.Text.RegularExpressions.Regex.Match(admin.Post("btnAddTask").Body, @"CaptureSnapshot\('(canvas-1_tmp\d{16})'\);").Groups[1].Value;
            Assert.NotEqual("", name);

            // The site is shared, so a canvas page (which also makes the folder) may have been opened first; the folder ships with the repository for a fresh site.
            Assert.True(File.Exists(Path.Combine(site.Root, "src/upload/tasks/.gitkeep")));
            Assert.Equal("{\"d\":\"Done\"}", admin.Call("/canvas.aspx/SaveOverlayToFile", $"{{\"overlay\":\"iVBORw0KGgo=\",\"filename\":\"{name}\"}}"));
            // The page method writes the overlay as the given name plus ".png". The file is
            // deleted so no test file stays in the upload folder.
            string file = Path.Combine(site.Root, "src/upload/tasks", name + ".png");
            Assert.True(File.Exists(file));
            File.Delete(file);
        }
        finally
        {
            site.Sql("DELETE FROM pal_Module WHERE module = 'Tasks'");
        }
    }

    [Fact]
    public void FailingHandlerLandsOnErrorAndLogsException()
    {
        // The start date has no valid month or day, so reading this promotion is expected to fail
        // while the home page is built.
        site.Sql("INSERT INTO pal_Promotion (caption, layoutTypeId, isActive, showOnHome, startDate, endDate) VALUES ('Broken', 1, 1, 1, '2000-13-45 00:00:00', '2999-01-01 00:00:00')");
        try
        {
            Page page = site.NewClient().Get("/home");
            Assert.Equal("/error", page.Location);
            // The newest row is taken, so exceptions logged by earlier tests do not match.
            Assert.Contains("FormatException", site.Sql("SELECT Exception FROM pal_Exceptions WHERE module = 'Default:' ORDER BY recId DESC LIMIT 1"));
            Assert.Equal(HttpStatusCode.OK, site.NewClient().Get("/error").Status);
        }
        finally
        {
            site.Sql("DELETE FROM pal_Promotion");
        }
    }
}
