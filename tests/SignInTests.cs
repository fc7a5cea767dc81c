/*
 * Signs in through the login form with Site, then walks the desktop and mobile frames. It checks
 * redirects, menu visibility and the account pages against rows read back with Db. Tests that need
 * a restricted or throwaway account build it with MakeUser, which gives a fresh role every
 * privilege except the denied page and privilege pairs. DropUser removes that account in a finally
 * block. Test users are named with an i3 prefix and are dropped before they are created, so rows
 * left by a failed run do not clash.
 */
using System.Text.RegularExpressions;

namespace Brinovel.Tests;

// Sign in, the frames and navigation, home, licence and notice pages, account pages.
public class SignInTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test first waits until the app has
    /// created its schema.
    /// </summary>
    public SignInTests() { Db.WaitForSchema(); }

    // A user of its own role that holds every privilege except the (page, privilege) pairs denied.
    private static void MakeUser(string name, string password, params (int page, int priv)[] denied)
    {
        // Clears any user, grants and role left by an earlier run, because the new role is looked
        // up again by its name.
        DropUser(name);
        Db.Exec($"insert into roles(name) values('{name}')");
        // Builds the exclusion clause: denied pairs (2,1) and (9,1) give " and
        // (p.page_id,p.priv_id) not in ((2,1),(9,1))". With no denied pairs the clause is empty
        // and the role gets every privilege.
        string except = denied.Length == 0 ? "" : " and (p.page_id,p.priv_id) not in (" + string.Join(",", denied.Select(d => $"({d.page},{d.priv})")) + ")";
        // Cross-joins the named role with page_privilege, so the role gets one grant for each page
        // privilege row that is not excluded.
        Db.Exec($"insert into role_privilege(role_id,page_priv_id) select r.id,p.id from roles r,page_privilege p where r.name='{name}'{except}");
        // The password is stored exactly as given, and the user is put in branch 1 with the role
        // just made.
        Db.Exec($"insert into users(username,pw,name,br_id,role_id) select '{name}','{password}','{name}',1,id from roles where name='{name}'");
    }

    /// <summary>
    /// Deletes the user and the role's grants before the role itself.
    /// </summary>
    private static void DropUser(string name)
    {
        Db.Exec($"delete from users where username='{name}'");
        Db.Exec($"delete from role_privilege where role_id in (select id from roles where name='{name}')");
        Db.Exec($"delete from roles where name='{name}'");
    }

    /// <summary>
    /// Returns the style of the menu entry that holds the link with this data-path, or an empty
    /// string when the entry has no style. A missing link throws, which fails the test.
    /// </summary>
    private static string Style(Page page, string selector, string path) =>
        page.Document.QuerySelector($"{selector} a[data-path='{path}']").ParentElement.GetAttribute("style") ?? "";

    [Fact]
    public void LoginLandsOnHomeOrTheReturnUrlAndRejectsAWrongPassword()
    {
        var home = new Site().Login();
        home.AssertNoError();
        Assert.EndsWith("/Default.aspx", home.Uri.AbsolutePath);
        // The admin home shows six nav bar groups and a link to add_move with id 0.
        Assert.Equal(6, home.Document.QuerySelectorAll("#ctl00_ASPxNavBar2 .dxnb-group").Length);
        Assert.NotNull(home.Document.QuerySelector("#ctl00_ASPxNavBar2 a[href='pages/add_move.aspx?id=0']"));

        var site = new Site();
        // An absolute url that points back at this site is followed after login.
        var login = site.Get("Account/Login.aspx?url=" + Uri.EscapeDataString(Site.Url + "pages/upgrade.aspx"));
        var back = site.Click(login, "btnLogin", new Dictionary<string, string> { [login.NameOf("tbUserName")] = "admin", [login.NameOf("tbPassword")] = "admin" });
        Assert.Equal("/pages/upgrade.aspx", back.Uri.AbsolutePath);

        site = new Site();
        // The ReturnUrl parameter, an escaped relative path, is also followed.
        login = site.Get("Account/Login.aspx?ReturnUrl=%2fpages%2fcontact_us.aspx");
        back = site.Click(login, "btnLogin", new Dictionary<string, string> { [login.NameOf("tbUserName")] = "admin", [login.NameOf("tbPassword")] = "admin" });
        Assert.Equal("/pages/contact_us.aspx", back.Uri.AbsolutePath);

        // a url of another site is not followed: the login ends on the home page
        site = new Site();
        login = site.Get("Account/Login.aspx?url=" + Uri.EscapeDataString("http://example.invalid/pages/upgrade.aspx"));
        back = site.Click(login, "btnLogin", new Dictionary<string, string> { [login.NameOf("tbUserName")] = "admin", [login.NameOf("tbPassword")] = "admin" });
        // The redirect must stay on the site's own host and port.
        Assert.Equal(new Uri(Site.Url).Authority, back.Uri.Authority);
        Assert.EndsWith("/Default.aspx", back.Uri.AbsolutePath);

        var wrong = new Site().Login("admin", "not-the-password");
        Assert.EndsWith("/Account/Login.aspx", wrong.Uri.AbsolutePath);
        // A wrong password stays on the login page and shows its message.
        Assert.Contains("Invalid user", wrong.Html);
    }

    [Fact]
    public void HomeShowsSupportTextAndNeedsASignedInUser()
    {
        var site = new Site();
        var anonymous = site.Get("Default.aspx");
        Assert.EndsWith("/Account/Login.aspx", anonymous.Uri.AbsolutePath);
        // Anonymous requests are sent to login with a url= parameter that carries the page that
        // was asked for.
        Assert.Contains("url=", anonymous.Uri.Query);

        site.Login();
        var home = site.Get("Default.aspx");
        home.AssertNoError();
        Assert.Contains("support@vendor.example", home.Text());
        // The frame header names the signed-in user.
        Assert.Contains("admin", home.Document.QuerySelector(".frame-head").TextContent);
    }

    [Fact]
    public void MissingPrivilegesHideMenuItemsAndTheirPagesSendToLogin()
    {
        // No view/add on page 2 (vouchers), no view on page 9 (items), nothing on page 14 (currencies).
        MakeUser("i3_limited", "pw3", (2, 1), (2, 2), (9, 1), (14, 1), (14, 2), (14, 3), (14, 4));
        try
        {
            var site = new Site();
            var home = site.Login("i3_limited", "pw3");
            home.AssertNoError();
            // The items with paths 0.2, 0.3 and 2.0 are hidden while 0.0 stays shown, and group 3
            // is hidden as a whole.
            Assert.Contains("display:none", Style(home, "#ctl00_ASPxNavBar2", "0.2"));
            Assert.Contains("display:none", Style(home, "#ctl00_ASPxNavBar2", "0.3"));
            Assert.Contains("display:none", Style(home, "#ctl00_ASPxNavBar2", "2.0"));
            Assert.DoesNotContain("display:none", Style(home, "#ctl00_ASPxNavBar2", "0.0"));
            Assert.Contains("display:none", home.Document.QuerySelector("#ctl00_ASPxNavBar2 .dxnb-group[data-i='3']").GetAttribute("style") ?? "");

            var denied = site.Get("pages/under.aspx");
            Assert.EndsWith("/Account/Login.aspx", denied.Uri.AbsolutePath);
            // Both sides are lower-cased, so the match does not depend on the letter case of the
            // escaped characters.
            Assert.Contains("url=" + Uri.EscapeDataString(Site.Url + "pages/under.aspx").ToLower(), denied.Uri.Query.ToLower());

            // The account frame hides menu item id-1 of every page the role may not view.
            var account = site.Get("Account/Manage.aspx");
            Assert.Contains("display:none", Style(account, "#ctl00_ASPxMenu1", "1"));
            Assert.Contains("display:none", Style(account, "#ctl00_ASPxMenu1", "8"));
            Assert.DoesNotContain("display:none", Style(account, "#ctl00_ASPxMenu1", "0"));

            // The admin session opens the same page, which shows the redirect above comes from the
            // missing privileges and not from the page itself.
            var allowed = new Site();
            allowed.Login();
            var page = allowed.Get("pages/under.aspx");
            page.AssertNoError();
            Assert.EndsWith("/pages/under.aspx", page.Uri.AbsolutePath);
        }
        finally { DropUser("i3_limited"); }
    }

    [Fact]
    public void LicencePageShowsTheMachineIdAndAnswersWithoutInternet()
    {
        var site = new Site();
        site.Login();
        var page = site.Get("pages/contact_us.aspx");
        page.AssertNoError();
        // The machine id label must have text, and the request button must be visible.
        Assert.False(string.IsNullOrWhiteSpace(page.Document.QuerySelector("[id$=contacts_ASPxLabel2]").TextContent));
        Assert.DoesNotContain("display:none", page.Document.QuerySelector("[id$=contacts_ASPxButton1]").GetAttribute("style") ?? "");

        // Both calls post back to the callback panel: argument 1 sends the request with a name and
        // phone number, and argument 2 asks for activation.
        string panel = page.UniqueId("ASPxCallbackPanel1");
        var request = site.PostBack(page, panel, "1", new Dictionary<string, string> { [page.NameOf("cus_name_add")] = "i3", [page.NameOf("cus_gsm_add")] = "0500000001" });
        request.AssertNoError();
        // The request gets the not-recorded message in the error label instead of a server error.
        Assert.Contains("*لم يتم تسجيل الطلب*", request.Document.QuerySelector("[id$=ASPxLabel_error]").TextContent);

        var activate = site.PostBack(page, panel, "2");
        Assert.Contains("*تأكد من إتصالك بالإنترنت*", activate.Document.QuerySelector("[id$=ASPxLabel_error]").TextContent);
        // The failed activation writes no row to hd_valid.
        Assert.Equal(0L, Db.Scalar("select count(*) from hd_valid"));
    }

    [Fact]
    public void UpgradeNoticeShowsOnItsPageAndInTheMobileMenu()
    {
        // Removes a row with this fixed id left by an earlier run, so the insert below cannot
        // collide.
        Db.Exec("delete from app_notif where id=9003");
        // The row's action_det and remarks are the texts checked below, and its url becomes the
        // iframe source.
        Db.Exec("insert into app_notif(id,app_id,ver,url,remarks,action_type,action_det) values(9003,'3','9.9','about:blank','ملاحظة i3',1,'إصدار i3')");
        try
        {
            var site = new Site();
            site.Login();
            var page = site.Get("pages/upgrade.aspx");
            page.AssertNoError();
            Assert.Contains("إصدار i3", page.Text());
            Assert.Contains("ملاحظة i3", page.Text());
            Assert.Equal("about:blank", page.Document.QuerySelector("iframe[id$=urIframe]").GetAttribute("src"));

            // On the mobile frame, the menu item with path 8 links to the upgrade page and is bold
            // while this notice exists.
            var mobile = new Site(mobile: true).Login();
            var upgrade = mobile.Document.QuerySelector("#ctl00_ASPxMenu1 a[data-path='8']");
            Assert.Equal("pages/upgrade.aspx", upgrade.GetAttribute("href"));
            Assert.Contains("font-weight:bold", upgrade.ParentElement.GetAttribute("style"));
        }
        finally { Db.Exec("delete from app_notif where id=9003"); }
        // With no newer version announced the item is not shown.
        if (Db.Scalar("select count(*) from app_notif where action_type=1") is 0L)
            Assert.Null(new Site(mobile: true).Login().Document.QuerySelector("#ctl00_ASPxMenu1 a[data-path='8']"));
    }

    [Fact]
    public void MobileBrowsersGetTheMobileFrames()
    {
        var site = new Site(mobile: true);
        var login = site.Get("Account/Login.aspx");
        login.AssertNoError();
        // A mobile user agent gets the mobile login page, which is marked by a mobile class on the
        // body.
        Assert.Contains("mobile", login.Document.Body.ClassName);

        var home = site.Login();
        home.AssertNoError();
        // The home page has no element with the desktop nav bar class, yet its menu and nav bar
        // still carry the mobile links: bills of type 1 and 2, and entries 3, 4 and 7.
        Assert.Null(home.Document.QuerySelector("#ctl00_ASPxNavBar2.dxnavbar"));
        Assert.Equal("pages/add_bill.aspx?t=1&id=0", home.Document.QuerySelector("#ctl00_ASPxMenu1 a[data-name='1']").GetAttribute("href"));
        Assert.Equal("pages/add_bill.aspx?t=2&id=0", home.Document.QuerySelector("#ctl00_ASPxMenu1 a[data-name='2']").GetAttribute("href"));
        foreach (var name in new[] { "3", "4", "7" })
            Assert.NotNull(home.Document.QuerySelector($"#ctl00_ASPxNavBar2 a[data-name='{name}']"));
        Assert.Contains("support@vendor.example", home.Text());
    }

    [Fact]
    public void ChangePasswordChecksTheCurrentOneAndLogOutEndsTheSession()
    {
        MakeUser("i3_pw", "old-pw");
        try
        {
            var site = new Site();
            site.Login("i3_pw", "old-pw");
            var page = site.Get("Account/ChangePassword.aspx");
            page.AssertNoError();
            // A wrong current password shows an error and leaves the stored password unchanged.
            var wrong = site.Click(page, "btnChangePassword", new Dictionary<string, string> { [page.NameOf("tbCurrentPassword")] = "bad", [page.NameOf("tbPassword")] = "new-pw" });
            Assert.Contains("Error:", wrong.Document.QuerySelector("[id$=ErrorMessage]").TextContent);
            Assert.Equal("old-pw", Db.Scalar("select pw from users where username='i3_pw'"));

            // Reloads the form, so the second attempt posts fresh fields instead of those from the
            // error response.
            page = site.Get("Account/ChangePassword.aspx");
            var done = site.Click(page, "btnChangePassword", new Dictionary<string, string> { [page.NameOf("tbCurrentPassword")] = "old-pw", [page.NameOf("tbPassword")] = "new-pw" });
            done.AssertNoError();
            Assert.Equal("/Account/Manage.aspx", done.Uri.AbsolutePath);
            Assert.Contains("تم تغيير كلمة المرور", done.Text());
            Assert.Equal("new-pw", Db.Scalar("select pw from users where username='i3_pw'"));

            // Finds the login status control's postback target in the page source, where the
            // apostrophes around it appear encoded as &#39;.
            string logout = Regex.Match(done.Html, @"__doPostBack\(&#39;([^&]*HeadLoginStatus[^&]*)&#39;").Groups[1].Value;
            var after = site.PostBack(done, logout);
            Assert.EndsWith("/Account/Login.aspx", after.Uri.AbsolutePath);
            // A later request is sent back to login, so the session cookie no longer signs the
            // user in.
            Assert.EndsWith("/Account/Login.aspx", site.Get("Default.aspx").Uri.AbsolutePath);
        }
        finally { DropUser("i3_pw"); }
    }

    [Fact]
    public void APasswordWithABackslashSignsInAfterTheChange()
    {
        MakeUser("i3_bs", "old-pw");
        try
        {
            var site = new Site();
            site.Login("i3_bs", "old-pw");
            var page = site.Get("Account/ChangePassword.aspx");
            site.Click(page, "btnChangePassword", new Dictionary<string, string> { [page.NameOf("tbCurrentPassword")] = "old-pw", [page.NameOf("tbPassword")] = @"new\pw" });
            // The backslash is stored literally, and the new password signs in a fresh session.
            Assert.Equal(@"new\pw", Db.Scalar("select pw from users where username='i3_bs'"));
            Assert.EndsWith("/Default.aspx", new Site().Login("i3_bs", @"new\pw").Uri.AbsolutePath);
        }
        finally { DropUser("i3_bs"); }
    }

    [Fact]
    public void AUserWithoutAPasswordSetsOne()
    {
        MakeUser("i3_nopw", "");
        try
        {
            var site = new Site();
            site.Login("i3_nopw", "");
            var page = site.Get("Account/ChangePassword.aspx");
            // A user with an empty password sees the Set password header and sets one with the set
            // button, without giving a current password.
            Assert.Equal("Set password", page.Document.QuerySelector("[id$=PageHeader]").TextContent);
            var done = site.Click(page, "btnSetPassword", new Dictionary<string, string> { [page.NameOf("tbPassword")] = "set-pw" });
            Assert.Contains("تم تعيين كلمة المرور", done.Text());
            Assert.Equal("set-pw", Db.Scalar("select pw from users where username='i3_nopw'"));
        }
        finally { DropUser("i3_nopw"); }
    }

    [Fact]
    public void RegisterCreatesAndSignsInAUserOnce()
    {
        DropUser("i3_reg");
        try
        {
            var site = new Site();
            var page = site.Get("Account/Register.aspx");
            page.AssertNoError();
            var fields = new Dictionary<string, string>
                { [page.NameOf("tbUserName")] = "i3_reg", [page.NameOf("tbEmail")] = "i3@example.org", [page.NameOf("tbPassword")] = "reg-pw" };
            // Creating the user also signs this session in, so the home header shows the new name.
            var home = site.Click(page, "btnCreateUser", fields);
            home.AssertNoError();
            Assert.Contains("i3_reg", home.Document.QuerySelector(".frame-head").TextContent);
            Assert.Equal("reg-pw", Db.Scalar("select pw from users where username='i3_reg'"));
            Assert.Equal("i3@example.org", Db.Scalar("select email from users where username='i3_reg'"));

            // A second, anonymous session that posts the same fields is refused with a taken-name
            // message.
            var again = new Site();
            page = again.Get("Account/Register.aspx");
            var taken = again.Click(page, "btnCreateUser", fields);
            Assert.Contains("already taken", taken.Document.QuerySelector("[id$=ErrorMessage]").TextContent);
        }
        finally { DropUser("i3_reg"); }
    }

    [Fact]
    public void ManageLoginsListsNoExternalLogins()
    {
        var site = new Site();
        site.Login();
        var page = site.Get("Account/ManageLogins.aspx");
        page.AssertNoError();
        // The page shows its text for an empty list of external logins.
        Assert.Contains("لا توجد تسجيلات دخول خارجية", page.Text());
    }

    [Fact]
    public void VerifyPhoneNumberRejectsAWrongCode()
    {
        MakeUser("i3_phone", "pw4");
        try
        {
            var site = new Site();
            site.Login("i3_phone", "pw4");
            var page = site.Get("Account/VerifyPhoneNumber.aspx?PhoneNumber=0501112233");
            page.AssertNoError();
            // The phone number from the query string is carried in the hidden field.
            Assert.Contains("0501112233", page.Value(page.NameOf("HiddenField")));
            var wrong = site.Click(page, "btnCode", new Dictionary<string, string> { [page.NameOf("Code")] = "wrong" });
            wrong.AssertNoError();
            Assert.Contains("Invalid code", wrong.Html);
            // A rejected code leaves the user's gsm column null.
            Assert.Null(Db.Scalar("select gsm from users where username='i3_phone'"));
        }
        finally { DropUser("i3_phone"); }
    }
}
