/*
 * Drives the admin area end to end through the shared site fixture. Each test seeds users,
 * permission rows or setup values with SQL, signs in through the real forms or page methods, and
 * asserts on redirect locations, status codes, page bodies, sent mail and database rows. Tests
 * that change shared state, such as setup columns, pal_Permission or AccessUsers, undo it in
 * finally blocks, because the "site" collection shares one fixture. The user types given to
 * AddUser follow pNums.UserType: 5 SuperAdmin, 4 ClinicAdmin, 3 Client and 1 Customer.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests;

[Collection("site")]
public class AdminTests(SiteFixture site)
{
    /// <summary>
    /// This is the page method the Google sign-in posts the profile JSON to. Its answer wraps the
    /// next page's URL in "d", or an empty string for an unknown email.
    /// </summary>
    const string GoogleLogin = "/private/admin/pages/default/admin_signin.aspx/GoogleLogin";

    /// <summary>
    /// Page paths without ".aspx". They refuse a super admin who has no permission row, while Open
    /// lists pages that the same user reaches without one.
    /// </summary>
    static readonly string[] Guarded = { "Admin/banners", "Admin/loyaltygroups", "Admin/loyaltystores", "Admin/media", "Admin/productbrands",
        "Admin/promotions", "Admin/surface", "medical/conditions", "medical/doctors", "medical/medadmins", "medical/procedures", "medical/symptoms",
        "sales/salesitems", "root/Admin/campaigns", "root/Admin/content", "root/Admin/productCategories", "root/Admin/smsCredit", "root/Admin/templates",
        "root/medical_trauma", "MIRINIA_PROD/admin/Canvas", "MIRINIA_PROD/admin/Gallery", "MIRINIA_PROD/admin/Products", "MIRINIA_PROD/admin/SurfaceCode",
        "MIRINIA_PROD/admin/Users", "MIRINIA_PROD/medical/ICD10", "MIRINIA_PROD/medical/practiceExtras", "private/admin/pages/content/medical_practices" };

    static readonly string[] Open = { "root/Admin/support", "medical/diagnosis", "medical/tariffs", "root/Admin/report", "root/Admin/tasks",
        "MIRINIA_PROD/admin/Calendar", "MIRINIA_PROD/admin/Jobcards", "private/admin/pages/content/admin_faq" };

    /// <summary>A client that posted the sign-in form at /admin; its last page is the answer.</summary>
    Client SignIn(string email, string password = "secret")
    {
        Client c = site.NewClient();
        // The sign-in page is loaded first so that there is a form for Post to submit.
        c.Get("/admin");
        // The answer to this post, whether a redirect or the form shown again, is left in Last for
        // the caller to check.
        c.Post("btnLogin", ("txtEmail", email), ("txtPassword", password));
        return c;
    }

    [Fact]
    public void SignInSendsUsersOnAndShowsWrongPassword()
    {
        site.AddUser("signin.admin@test.example", 5);
        // A user with another customer code still reaches Admin.aspx, and /admin then forwards
        // that user straight to it.
        site.AddUser("signin.evol@test.example", 5, "EVOL-1");
        site.AddUser("signin.customer@test.example", 1);
        Client vendor = SignIn("admin@software-vendor.example", "<ADMIN_PASSWORD>");
        Assert.Equal("/Admin.aspx", vendor.Last.Location);
        Assert.Equal(HttpStatusCode.OK, vendor.Get("/Admin.aspx").Status);
        Assert.Equal("/Admin.aspx", SignIn("signin.admin@test.example").Last.Location);
        Client evol = SignIn("signin.evol@test.example");
        Assert.Equal("/Admin.aspx", evol.Last.Location);
        Assert.Equal("/Admin.aspx", evol.Get("/admin").Location);
        // A signed-in customer opening the admin sign-in page is sent to /home instead.
        Assert.Equal("/home", site.SignIn("signin.customer@test.example").Get("/admin").Location);

        Page wrong = SignIn("signin.admin@test.example", "wrong").Last;
        Assert.Equal(HttpStatusCode.OK, wrong.Status);
        Assert.Contains("pnlResult", wrong.Body);
        // A failed sign-in shows the result panel on the same page. No logo appears, because
        // logoUploaded is empty in the default setup.
        Assert.DoesNotContain("upload/image/", wrong.Body);
        try
        {
            // With isWebsite off, a signed-in admin lands on /home instead of /Admin.aspx, and the
            // sign-in page shows the uploaded logo. The path prefix is matched loosely because it
            // may be written relative.
            site.SetSetup("isWebsite = 0, logoUploaded = 'logo.png'");
            Assert.Equal("/home", SignIn("signin.admin@test.example").Last.Location);
            Assert.Matches("<img src=\"[./]*upload/image/logo.png\" id=\"imgLogo\"", site.NewClient().Get("/admin").Body);
        }
        finally
        {
            // Restores the values the rest of the collection expects, even when an assertion above
            // fails.
            site.SetSetup("isWebsite = 1, logoUploaded = ''");
        }
    }

    [Fact]
    public void ForgottenPasswordMailsLinkThatOpensReset()
    {
        site.AddUser("forgot.admin@test.example", 5);
        Client c = site.NewClient();
        c.Get("/admin");
        // The reset panel is opened through its link before btnReset can be posted.
        c.Post("@lnkForgot");
        Assert.Contains("Email address not found.", c.Post("btnReset", ("txtResetEmail", "forgot.nobody@test.example")).Body);
        Assert.Contains("Success: We have sent you further instructions.", c.Post("btnReset", ("txtResetEmail", "forgot.admin@test.example")).Body);
        Assert.Contains("renderButton();", c.Post("@lnkBackToLogin").Body);

        // Single fails the test unless exactly one mail was sent to that address.
        string mail = site.Mails("forgot.admin@test.example").Single();
        Assert.Contains("Subject: Northwind Software - Password Reset", mail);
        // The match stops at the first quote or whitespace, so the link is found whether the mail
        // puts it in an href or in plain text.
        string link = Regex.Match(mail, @"/reset\.aspx\?q=[^""\s]+").Value;
        Assert.Contains("Choose a new password", site.NewClient().Get(link).Body);
    }

    [Fact]
    public void GoogleLoginSignsInKnownUsersOnly()
    {
        int id = site.AddUser("google.admin@test.example", 5);
        // Builds the profile JSON in the shape the sign-in script sends; only the email and name
        // vary between calls.
        string Profile(string email, string name) =>
            $"{{\"name\":\"{name}\",\"email\":\"{email}\",\"profileId\":\"g-1\",\"givenName\":\"Gia\",\"familyName\":\"User\",\"imageURL\":\"http://img.example/g.png\"}}";
        Client c = site.NewClient();
        Assert.Equal("{\"d\":\"/Admin.aspx\"}", c.Call(GoogleLogin, Profile("google.admin@test.example", "Gia User")));
        Assert.Equal(HttpStatusCode.OK, c.Get("/Admin.aspx").Status);
        // A second call with the same profileId and a new name updates the stored row, which is
        // checked column by column below.
        c.Call(GoogleLogin, Profile("google.admin@test.example", "Gia Renamed"));
        Assert.Equal($"{id}|g-1|Gia Renamed|Gia|User|http://img.example/g.png",
            site.Sql("SELECT userId, profileId, name, givenName, familyName, imageURL FROM pal_GoogleUser WHERE email = 'google.admin@test.example'"));

        Client stranger = site.NewClient();
        // An unknown email gets an empty target, stays signed out and leaves no pal_GoogleUser
        // row.
        Assert.Equal("{\"d\":\"\"}", stranger.Call(GoogleLogin, Profile("google.stranger@test.example", "Stranger")));
        Assert.Equal("/admin", stranger.Get("/Admin.aspx").Location);
        Assert.Equal("0", site.Sql("SELECT count(*) FROM pal_GoogleUser WHERE email = 'google.stranger@test.example'"));
    }

    [Fact]
    public void MasterSendsNobodyToSignInClosesAndLogsOut()
    {
        site.AddUser("master.admin@test.example", 5);
        // Without a session, a page under the admin master page redirects to sign-in and shows no
        // log-out link.
        Page nobody = site.NewClient().Get("/medical/diagnosis.aspx");
        Assert.Equal("/admin", nobody.Location);
        Assert.DoesNotContain("lnkLogOut", nobody.Body);
        Client c = SignIn("master.admin@test.example");
        c.Get("/Admin.aspx?view=any");
        // Closing drops the view query string and returns to the plain Admin.aspx as an absolute
        // URL.
        Assert.Matches("^http://[^/]+/Admin.aspx$", c.Post("btnClose").Location);
        c.Get("/Admin.aspx");
        // Logging out sends the client to sign-in, and the same session then no longer opens
        // Admin.aspx.
        Assert.Equal("/admin", c.Post("@lnkLogOut").Location);
        Assert.Equal("/admin", c.Get("/Admin.aspx").Location);
    }

    [Fact]
    public void AdminPageKeepsOnlySuperAdmins()
    {
        site.AddUser("landing.admin@test.example", 5);
        site.AddUser("landing.clinic@test.example", 4);
        Assert.Contains("<h2>Administration</h2>", SignIn("landing.admin@test.example").Get("/Admin.aspx").Body);
        Page clinic = SignIn("landing.clinic@test.example").Get("/Admin.aspx");
        // A clinic admin (type 4) is signed in but is sent to /home without the page body.
        Assert.Equal("/home", clinic.Location);
        Assert.DoesNotContain("<h2>Administration</h2>", clinic.Body);
        Assert.Equal("/admin", site.NewClient().Get("/Admin.aspx").Location);
    }

    [Fact]
    public void GuardedPagesOpenForPermittedTypesOnly()
    {
        site.AddUser("guard.refused@test.example", 5);
        site.AddUser("guard.permitted@test.example", 3);
        // Grants type 3 every guarded page, in the same "~/path.aspx" form that ValidatePermission
        // compares against.
        site.Sql("INSERT INTO pal_Permission (userType, pagePath) VALUES " + string.Join(",", Guarded.Select(p => $"(3, '~/{p}.aspx')")));
        try
        {
            Assert.Equal("/admin", site.NewClient().Get("/Admin/banners.aspx").Location);
            Assert.Equal("/admin", site.NewClient().Get("/root/Admin/support.aspx").Location);
            Client refused = SignIn("guard.refused@test.example");
            // A super admin with no permission row is sent to the Admin.aspx in the page's own
            // folder, which itself opens for them.
            Assert.Equal("/Admin/Admin.aspx", refused.Get("/Admin/banners.aspx").Location);
            Assert.Equal("/root/Admin/Admin.aspx", refused.Get("/root/Admin/campaigns.aspx").Location);
            Assert.Contains("<h2>Administration</h2>", refused.Get("/root/Admin/Admin.aspx").Body);
            foreach (string p in Open)
                Assert.Equal(p + " 200", p + " " + (int)refused.Get("/" + p + ".aspx").Status);

            Client permitted = site.SignIn("guard.permitted@test.example");
            foreach (string p in Guarded)
                Assert.Equal(p + " 200", p + " " + (int)permitted.Get("/" + p + ".aspx").Status);
            // After all these redirects, no ThreadAbortException may have been logged, since
            // HandleException rethrows it without writing a row.
            Assert.Equal("0", site.Sql("SELECT count(*) FROM pal_Exceptions WHERE Exception LIKE '%ThreadAbort%'"));

            permitted.Get("/Admin/banners.aspx");
            // The permission is removed while the page is open, so the postback must check
            // permission again and redirect.
            site.Sql("DELETE FROM pal_Permission WHERE userType = 3");
            Assert.Equal("/Admin/Admin.aspx", permitted.Post("btnSearch").Location);
        }
        finally
        {
            site.Sql("DELETE FROM pal_Permission WHERE userType = 3");
        }
    }

    [Fact]
    public void LicensedPagesRefuseWithoutLicence()
    {
        int id = site.AddUser("licence.setup@test.example", 5);
        // isSetup is set on this user only; each licensed page must still refuse them under every
        // setup code tried.
        site.Sql($"UPDATE pal_User SET isSetup = 1 WHERE recId = {id}");
        site.AddUser("licence.plain@test.example", 5);
        Client setupUser = SignIn("licence.setup@test.example");
        try
        {
            Assert.Equal("/admin", setupUser.Get("/MIRINIA_PROD/admin/Projects.aspx").Location);
            site.SetSetup("code = 'FENLENIA-1'");
            Assert.Equal("/admin", setupUser.Get("/Admin/customers.aspx").Location);
            site.SetSetup("code = 'EVOL-1'");
            Assert.Equal("/admin", setupUser.Get("/private/admin/pages/content/admin_releases.aspx").Location);
        }
        finally
        {
            // Puts back SITE-1, the code the Setup page test expects to see.
            site.SetSetup("code = 'SITE-1'");
        }
        // Without isSetup, the same page refuses the user as well.
        Assert.Equal("/admin", SignIn("licence.plain@test.example").Get("/MIRINIA_PROD/admin/Projects.aspx").Location);
    }

    [Fact]
    public void SetupShowsAskedPanelToSetupUsersOnly()
    {
        Client vendor = SignIn("admin@software-vendor.example", "<ADMIN_PASSWORD>");
        // The view query string picks the panel. The email panel shows the setup's address but not
        // the site code.
        string email = vendor.Get("/MIRINIA_PROD/admin/Setup.aspx?view=email").Body;
        Assert.Contains("<dd>info@northwind.example</dd>", email);
        Assert.DoesNotContain("SITE-1", email);
        Assert.Contains("<dd>SITE-1</dd>", vendor.Get("/MIRINIA_PROD/admin/Setup.aspx?view=site").Body);

        site.AddUser("setup.plain@test.example", 5);
        Page plain = SignIn("setup.plain@test.example").Get("/MIRINIA_PROD/admin/Setup.aspx?view=site");
        // A super admin without isSetup is sent back to sign-in and never sees the site code.
        Assert.Equal("/admin", plain.Location);
        Assert.DoesNotContain("SITE-1", plain.Body);
    }

    [Fact]
    public void ImportReadsActiveLegacyUsersAndSavesNone()
    {
        // Seeds one active and one purged legacy user. The import reads them but must create no
        // pal_User rows.
        site.Sql(@"INSERT INTO AccessUsers (userFirstname, userLastname, userEmailAddress, isActive, isPurged) VALUES
            ('Old', 'User', 'legacy.old@test.example', 1, 0), ('Gone', 'User', 'legacy.gone@test.example', 1, 1)");
        try
        {
            Client c = site.NewClient();
            c.Get("/test.aspx");
            Assert.Equal(HttpStatusCode.OK, c.Post("btnImport").Status);
            // Neither legacy email reaches pal_User, so a successful import post saves nothing.
            Assert.Equal("0", site.Sql("SELECT count(*) FROM pal_User WHERE email LIKE 'legacy.%'"));
        }
        finally
        {
            site.Sql("DELETE FROM AccessUsers");
        }
    }
}
