/*
 * Covers the public forms on the home page and in the master page: registration, login by form and
 * by link, password reset, contact, subscribe, tips download and the month-end checklist, plus the
 * master's setup-driven header and footer. Client postbacks rebuild their form from the client's
 * last page, so each Post follows a Get or a Post of the page that holds the field. Results are
 * read back as mails from the pickup folder through Mails and as database rows through the sqlite3
 * command, whose output joins columns with "|". Setup changes and seeded rows are undone in
 * finally blocks because the site and database are shared.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests;

[Collection("site")]
public class PublicSiteTests(SiteFixture site)
{
    /// <summary>Fills the register form on a fresh home page, ticks the terms (which enables the button) and registers.</summary>
    static Page Register(Client c, string email, params (string, string)[] more)
    {
        // Starts from a new home page so that the register fields are on Last.
        c.Get("/home");
        Assert.Contains("disabled", Regex.Match(c.Last.Body, "<input[^>]*btnRegister[^>]*>").Value);
        // Posting the box as the event target is an auto postback. The page that comes back has
        // the box ticked and the button enabled, and the next Post picks up the ticked box from
        // it.
        c.Post("@chkRegTerms", ("chkRegTerms", "on"));
        // The extra pairs are added after the fixed fields, so a later pair with the same name
        // overwrites the fixed value in the form.
        return c.Post("btnRegister", new[] { ("txbRegName", "Ann"), ("txbRegLastName", "Lee"), ("txbRegTelephone", "0821112222"), ("txbRegEmail", email), ("txbRegPassword", "secret") }.Concat(more).ToArray());
    }

    /// <summary>
    /// Returns the first match HTML-decoded, so that for example an encoded "&amp;amp;" in a query
    /// string becomes "&amp;". It returns "" when nothing matches.
    /// </summary>
    static string Link(string mail, string pattern) => WebUtility.HtmlDecode(Regex.Match(mail, pattern).Value);

    [Fact]
    public void RegisterSignsInMailsAndUpdatesDetails()
    {
        // A secure landing page is the target of the redirect after registration.
        site.Sql("INSERT INTO pal_Canvas (name, isActive, isSecureLandingPage, sequence) VALUES ('Welcome', 1, 1, 1)");
        try
        {
            Client c = site.NewClient();
            Page page = Register(c, "ann@reg.example", ("chkSubscribe", "on"), ("chkSubscribeSMS", "on"));
            Assert.Equal("/pages/welcome", page.Location);
            // The user row must take the setup's customer code, be an active type 1 user and store
            // "secret" in its encrypted form.
            Assert.Equal($"SITE-1|1|1|{SiteFixture.SecretCipher}", site.Sql("SELECT customerCode, userType, isActive, password FROM pal_User WHERE email = 'ann@reg.example'"));
            Assert.Equal("1|1", site.Sql("SELECT (SELECT isActive FROM pal_Subscriber WHERE email = 'ann@reg.example'), (SELECT isActive FROM pal_SubscriberSMS WHERE mobile = '0821112222')"));
            // Assert.Single fails unless exactly one mail went to this address.
            Assert.Contains("Dear Ann", Assert.Single(site.Mails("To: ann@reg.example")));

            page = c.Get("/home");
            // When signed in, the same form becomes an update form filled with the user's details.
            Assert.Contains("Update My Details", page.Body);
            Assert.Contains("value=\"ann@reg.example\"", page.Body);
            // The update goes through the register button. The name change must reach the existing
            // row rather than create a new user.
            c.Post("btnRegister", ("txbRegName", "Anne"), ("txbRegPassword", "secret"));
            Assert.Equal("Anne", site.Sql("SELECT name FROM pal_User WHERE email = 'ann@reg.example'"));

            // A second registration with the same address, from a new session, must be refused.
            Assert.Contains("A user already exists with this email address", Register(site.NewClient(), "ann@reg.example").Body);
        }
        finally
        {
            site.Sql("DELETE FROM pal_Canvas");
        }
    }

    [Fact]
    public void SecureRegistrationMailsActivationLinkOrUndoes()
    {
        try
        {
            // With a secure path set, registration leaves the user inactive and mails a sign-in
            // link instead.
            site.SetSetup("securePath = 'https://secure.example'");
            Assert.Contains("we have emailed you the steps to login", Register(site.NewClient(), "sec@reg.example").Body);
            Assert.Equal("0", site.Sql("SELECT isActive FROM pal_User WHERE email = 'sec@reg.example'"));
            string link = Link(Assert.Single(site.Mails("To: sec@reg.example")), "https://secure.example/home\\?auth=[^\"]+");
            // The secure host is cut off so that the link's path and token are requested from the
            // local server, which activates the user.
            site.NewClient().Get(link.Substring("https://secure.example".Length));
            Assert.Equal("1", site.Sql("SELECT isActive FROM pal_User WHERE email = 'sec@reg.example'"));

            // With no sending address configured, mailing fails, and the new user row must not
            // remain.
            site.SetSetup("communicationEmail = ''");
            Assert.Contains("Registration failed", Register(site.NewClient(), "nomail@reg.example").Body);
            Assert.Equal("0", site.Sql("SELECT count(*) FROM pal_User WHERE email = 'nomail@reg.example'"));
        }
        finally
        {
            site.SetSetup("securePath = '', communicationEmail = 'info@northwind.example'");
        }
    }

    [Fact]
    public void LoginChecksPasswordAndCode()
    {
        site.AddUser("login@site.example", 1);
        // Types 4 and 6 share a customer code that differs from the setup's code.
        site.AddUser("vendor@evol.example", 4, "EVOL-1");
        site.AddUser("loader@evol.example", 6, "EVOL-1");

        Client c = site.SignIn("login@site.example");
        // Without a secure path the login redirect carries an empty auth value.
        Assert.Equal("/home?auth=", c.Last.Location);
        // dateLoggedOn is compared as text, so any value written after 2000 passes.
        Assert.NotEqual("", site.Sql("SELECT dateLoggedOn FROM pal_User WHERE email = 'login@site.example' AND dateLoggedOn > '2000'"));
        Assert.Contains("Update My Details", c.Get("/home").Body);
        Assert.Contains("Update My Details", site.SignIn("vendor@evol.example").Get("/home").Body);
        Assert.DoesNotContain("Update My Details", site.SignIn("loader@evol.example").Get("/home").Body);

        c = site.NewClient();
        c.Get("/home");
        // A wrong password gives no redirect, and the session stays signed out.
        Assert.Null(c.Post("btnLogin", ("txtEmail", "login@site.example"), ("txtPassword", "wrong")).Location);
        Assert.DoesNotContain("Update My Details", c.Get("/home").Body);
    }

    [Fact]
    public void LoginLinkSignsInOnlyWithValidToken()
    {
        site.AddUser("link@site.example", 1);
        string link;
        try
        {
            // The setup change sits inside try so that the finally block restores it even if
            // signing in throws, and it is restored before the link is used.
            site.SetSetup("securePath = 'https://secure.example'");
            link = site.SignIn("link@site.example").Last.Location;
        }
        finally
        {
            site.SetSetup("securePath = ''");
        }
        Assert.StartsWith("https://secure.example/home?auth=", link);
        Assert.Contains("Update My Details", site.NewClient().Get(link.Substring("https://secure.example".Length)).Body);

        Client other = site.NewClient();
        // A token that does not validate must not sign the session in, which the following page
        // load checks.
        other.Get("/home?auth=" + WebUtility.UrlEncode("bm90IGEgdG9rZW4="));
        Assert.DoesNotContain("Update My Details", other.Get("/home").Body);
    }

    [Fact]
    public void ForgottenPasswordMailsLinkThatResetsPassword()
    {
        site.AddUser("reset@site.example", 1);
        Client c = site.NewClient();
        c.Get("/home");
        // The forgot link is a link button, so it is posted as the event target to show the reset
        // panel.
        c.Post("@lnkForgot");
        Assert.Contains("email address not found.", c.Post("btnReset", ("txtResetEmail", "nobody@site.example")).Body);
        Assert.Contains("Success, we have sent you further instructions.", c.Post("btnReset", ("txtResetEmail", "reset@site.example")).Body);
        Assert.Contains("renderButton();", c.Post("@lnkBackToLogin").Body);

        string mail = Assert.Single(site.Mails("To: reset@site.example"));
        Assert.Contains("Subject: Northwind Software - Password Reset", mail);
        string link = Link(mail, "http://localhost:8080/reset.aspx\\?q=[^\"]+").Substring("http://localhost:8080".Length);

        // Without a query string the reset page sends visitors home.
        Assert.Equal("/home", site.NewClient().Get("/reset.aspx").Location);
        // Setting dateUpdated far in the past makes the mailed link count as expired. Setting it
        // back to now makes the same link valid again.
        site.Sql("UPDATE pal_User SET dateUpdated = '2000-01-01 00:00:00' WHERE email = 'reset@site.example'");
        Assert.Contains("This reset link has expired.", site.NewClient().Get(link).Body);
        site.Sql("UPDATE pal_User SET dateUpdated = datetime('now', 'localtime') WHERE email = 'reset@site.example'");

        Client r = site.NewClient();
        Assert.DoesNotContain("This reset link has expired.", r.Get(link).Body);
        // The longer suffix is given because Name returns the first field whose name ends with the
        // text, and another button ending in btnReset could come first.
        Assert.Equal("/home", r.Post("MainContent$btnReset", ("txtResetPassword", "newpass")).Location);
        // After a successful reset, isReset is 0 and resetCode is empty.
        Assert.Equal("0|", site.Sql("SELECT isReset, resetCode FROM pal_User WHERE email = 'reset@site.example'"));
        c = site.NewClient();
        c.Get("/home");
        Assert.Equal("/home?auth=", c.Post("btnLogin", ("txtEmail", "reset@site.example"), ("txtPassword", "newpass")).Location);
    }

    [Fact]
    public void ContactSubscribeAndTips()
    {
        Client c = site.NewClient();
        c.Get("/home");
        Assert.Contains("Thank you for your enquiry, it has been sent.", c.Post("btnSendContact", ("txtContactName", "Cid"), ("txtContactFromEmail", "cid@contact.example"), ("txtContactMessage", "Hello there"), ("chkSubscribeContact", "on")).Body);
        // The mail is found by the sender address the visitor entered, which appears in its body.
        string mail = Assert.Single(site.Mails("cid@contact.example"));
        Assert.Contains("From: website@northwind.example", mail);
        Assert.Contains("To: admin@northwind.example", mail);
        Assert.Contains("<p>Message: Hello there</p><p>Subscribe: Yes</p>", mail);
        Assert.Equal("1", site.Sql("SELECT count(*) FROM pal_Subscriber WHERE email = 'cid@contact.example'"));

        c.Get("/home");
        // The first subscribe has no mobile number. The second, with the same email, must update
        // the name and add an SMS row rather than add a second subscriber.
        c.Post("btnSubscribe", ("txtNameSubscribe", "Sue"), ("txbEmailSubscribe", "sue@sub.example"), ("txbMobileSubscribe", ""));
        Assert.Contains("Thank you for subscribing.", c.Post("btnSubscribe", ("txtNameSubscribe", "Susan"), ("txbEmailSubscribe", "sue@sub.example"), ("txbMobileSubscribe", "0831234567")).Body);
        Assert.Equal("1|Susan|1", site.Sql("SELECT count(*), name, (SELECT count(*) FROM pal_SubscriberSMS WHERE mobile = '0831234567') FROM pal_Subscriber WHERE email = 'sue@sub.example'"));

        c.Get("/home");
        // The tips form stores a download submission without subscribing, and the mail reports
        // "no".
        Page page = c.Post("btnSubmitTips", ("txbName", "Tia"), ("txbEmail", "tia@tips.example"), ("txbTelephone", "0841234567"));
        Assert.Equal("Tia|0841234567", site.Sql("SELECT name, tel FROM pal_DownloadSubmission WHERE email = 'tia@tips.example'"));
        Assert.Equal("0", site.Sql("SELECT count(*) FROM pal_Subscriber WHERE email = 'tia@tips.example'"));
        mail = Assert.Single(site.Mails("tia@tips.example"));
        Assert.Contains("<p>Telephone: 0841234567</p>", mail);
        Assert.Contains("<p>Subscribe: no</p>", mail);
        Assert.Contains("btnDownloadTips", page.Body);
        // The download button answers with the PDF bytes themselves, not a page.
        Assert.StartsWith("%PDF", c.Post("btnDownloadTips").Body);
    }

    [Fact]
    public void MonthEndUserGetsChecklistUntilMonthIsComplete()
    {
        // Canvas "Reports" is active and "Hidden" is not. Surface 801 has one text field and two
        // boolean checklist fields.
        site.Sql(@"INSERT INTO pal_Canvas (name, isActive, sequence) VALUES ('Reports', 1, 2), ('Hidden', 0, 1);
          INSERT INTO pal_Surface (recId, name) VALUES (801, 'MonthEndChecklist');
          INSERT INTO pal_SurfaceField (surfaceId, surfaceFieldName, surfaceFieldDisplay, surfaceFieldTypeId, sequence) VALUES
            (801, 'Period', 'Period', 1, 1), (801, 'Bank', 'Bank_reconciled', 2, 2), (801, 'Vat', 'VAT filed', 2, 3)");
        try
        {
            // The checklist is shown only when the user's customer code equals the setup code, so
            // both are set to the same value.
            site.SetSetup("code = 'SHOU-1'");
            site.AddUser("monthend@northwind.example", 4, "SHOU-1");
            // The login box posts back asynchronously; the reloaded navigation must come with the answer.
            Client a = site.NewClient();
            a.Get("/home");
            // AsyncPost adds the ScriptManager fields and the delta header, so the answer is a
            // partial update. The navigation must already list active canvases only.
            string delta = a.AsyncPost("upLogin", "btnLogin", ("txtEmail", "monthend@northwind.example"), ("txtPassword", "secret")).Body;
            Assert.Contains("href=\"/pages/Reports\"", delta);
            Assert.DoesNotContain("/pages/Hidden", delta);

            Client c = site.SignIn("monthend@northwind.example");
            Assert.Contains("ShowChecklistModal();", c.Last.Body);
            Assert.Contains("Bank,reconciled", c.Last.Body);

            // Each list item auto-posts on its own, with its value sent as ticked.
            c.Post("@chkMonthEndChecklist$0", ("chkMonthEndChecklist$0", "Bank"));
            c.Post("@chkMonthEndChecklist$1", ("chkMonthEndChecklist$1", "Vat"));
            // Expects the period as the current year and month followed by both booleans. The
            // server and the test must share a local clock for this to hold.
            Assert.Equal(DateTime.Now.ToString("yyyyMM") + "|1|1", site.Sql(@"SELECT group_concat(coalesce(nullif(surfaceFieldValueChar, ''), surfaceFieldValueBool), '|') FROM pal_SurfaceFieldData
                WHERE surfaceItemId = (SELECT max(recId) FROM pal_SurfaceItem WHERE surfaceId = 801)"));
            // Two ticks must update one checklist item, not create two.
            Assert.Equal("1", site.Sql("SELECT count(*) FROM pal_SurfaceItem WHERE surfaceId = 801"));

            // Once both fields are ticked, a new sign-in closes the login modal instead of opening
            // the checklist.
            Assert.Contains("$('#modLogin').modal('hide');", site.SignIn("monthend@northwind.example").Last.Body);
        }
        finally
        {
            site.SetSetup("code = 'SITE-1'");
            site.Sql("DELETE FROM pal_Canvas; DELETE FROM pal_Surface; DELETE FROM pal_SurfaceField; DELETE FROM pal_SurfaceItem; DELETE FROM pal_SurfaceFieldData");
        }
    }

    [Fact]
    public void MasterShowsSetupTermsAndPageMeta()
    {
        site.Sql("INSERT INTO pal_Content (title, contentHTML, isActive, sequence) VALUES ('Terms of use', '<p>Our terms</p>', 1, 1), ('Privacy policy', '<p>Our privacy</p>', 1, 2)");
        try
        {
            // These setup values drive the trading name, the theme stylesheet and the Google
            // sign-in block in the master page.
            site.SetSetup("tradingAs = 'Northwind Trading', theme = 'dark', isGoogleSignIn = 1");
            Client c = site.NewClient();
            Page page = c.Get("/media.aspx");
            Assert.Matches(@"<title>\s*Media\s*</title>", page.Body);
            Assert.Contains("name=\"keywords\" content=\"Media\"", page.Body);
            Assert.Contains("href=\"/css/Themes/dark.css\"", page.Body);
            // The trading name is appended to the company name after "t/a".
            Assert.Contains("Northwind Software t/a Northwind Trading", page.Body);
            Assert.Contains(">" + DateTime.Now.Year + "<", page.Body);
            Assert.Contains("<p>Our terms</p>", page.Body);
            Assert.Contains("<p>Our privacy</p>", page.Body);
            Assert.Contains("divGoogleSignIn", page.Body);
            // Accepting the payment terms answers with script that opens the payment modal.
            Assert.Contains("$('#modPay').modal();", c.Post("btnAcceptPayTerms").Body);

            site.SetSetup("isGoogleSignIn = 0");
            Assert.DoesNotContain("divGoogleSignIn", site.NewClient().Get("/home").Body);
            // These pages, including ones in nested folders, must all render the master footer.
            foreach (string path in new[] { "/search.aspx", "/root/cart.aspx", "/root/unsubscribe.aspx", "/root/medical_schemes.aspx", "/MIRINIA_PROD/modules/products.aspx" })
                Assert.Contains("Northwind Software t/a Northwind Trading", site.NewClient().Get(path).Body);
        }
        finally
        {
            site.SetSetup("tradingAs = '', theme = ''");
            site.Sql("DELETE FROM pal_Content");
        }
    }
}
