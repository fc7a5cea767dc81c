/*
 * Drives the users page through HTTP requests and postbacks, then checks the result both in the
 * returned HTML and directly in the database. The helpers build control names from the Uc and
 * Roles prefixes, send grid and callback commands through Site.PostBack, and read back form fields
 * or grid cells. Any test that creates rows in roles, users, companies or branches deletes them in
 * a finally block, so a failed assertion still leaves the data as it found it. Each test logs in
 * through its own Site instance, so an admin session and a restricted user's session can run side
 * by side.
 */
namespace Brinovel.Tests;

// The users page (pages/users.aspx, user_setting): companies and branches, roles and privileges, users.
public class UsersTests
{
    /// <summary>
    /// Unique-ID prefix shared by the user control's controls; tab-specific names are appended to
    /// it, e.g. Uc + "comp_branch$ASPxGridView1".
    /// </summary>
    const string Uc = "ctl00$ContentPlaceHolder1$uc_test$";
    const string Roles = Uc + "roles$";

    /// <summary>
    /// Fails the test at once if the page reports an error, so later field lookups never run
    /// against an error page.
    /// </summary>
    static Page OpenUsers(Site site)
    {
        var page = site.Get("pages/users.aspx");
        page.AssertNoError();
        return page;
    }

    // The roles tab after choosing a role in its combo (the combo's change calls the panel's callback "0").
    static Page ChooseRole(Site site, Page page, object roleId) =>
        site.PostBack(page, Roles + "ASPxCallbackPanel1", "0", new Dictionary<string, string> { [Roles + "ASPxComboBox1"] = roleId.ToString() });

    // The privileges grid (vertical grid in the detail row) whose first record is page_privilege id firstPrivId.
    static string PrivGrid(Page page, int firstPrivId) =>
        page.Fields().Single(f => f.Key.StartsWith(Roles) && f.Key.EndsWith(":K0") && f.Value == firstPrivId.ToString()).Key[..^3];

    /// <summary>
    /// Reads the enable_ cells of rows B0 to B3 in order; tests compare them with fixed "1"/"0"
    /// arrays, so the order matters.
    /// </summary>
    static string[] Privileges(Page page, string grid) =>
        Enumerable.Range(0, 4).Select(i => page.Cell($"{grid}:B{i}:enable_")).ToArray();

    /// <summary>
    /// Single throws unless exactly one navigation item links to a URL ending in url; the item
    /// counts as visible only when it has no style attribute at all.
    /// </summary>
    static bool MenuItemVisible(Page page, string url) =>
        page.Document.QuerySelectorAll("li.dxnb-item").Single(li => (li.QuerySelector("a")?.GetAttribute("href") ?? "").EndsWith(url)).GetAttribute("style") == null;

    // A role holding every privilege of page 22 (users), with a user of that role.
    static (int role, string user) RoleWithUser(string name)
    {
        // The name is spliced into the SQL unescaped, so callers pass names without quotes.
        int role = (int)Db.Scalar($"insert into roles(name) values('{name}') returning id");
        Db.Exec($"insert into role_privilege(role_id,page_priv_id) select {role},id from page_privilege where page_id=22");
        // Puts the user in branch 1 and company 1 with password "pw", which the tests use to log
        // in.
        Db.Exec($"insert into users(username,pw,name,br_id,comp_id,role_id) values('{name}','pw','{name}',1,1,{role})");
        return (role, name);
    }

    /// <summary>
    /// Deletes children first: users and role_privilege rows refer to the role, so the role row
    /// goes last.
    /// </summary>
    static void DropRole(int role, string user)
    {
        Db.Exec($"delete from users where username='{user}'");
        Db.Exec($"delete from role_privilege where role_id={role}");
        Db.Exec($"delete from roles where id={role}");
    }

    [Fact]
    public void CompanyAndItsBranchAreAddedInTheCompaniesTab()
    {
        var site = new Site();
        site.Login();
        string grid = Uc + "comp_branch$ASPxGridView1";
        var page = site.PostBack(OpenUsers(site), grid, "ADDNEW");
        page = site.PostBack(page, grid, "UPDATEEDIT", new Dictionary<string, string> { [grid + "$DXEdit_name"] = "t4 شركة", [grid + "$DXEdit_tax_no"] = "300" });
        page.AssertNoError();
        var comp = Db.Scalar("select id from companies where name='t4 شركة'");
        Assert.NotNull(comp);
        try
        {
            Assert.Equal("300", Db.Scalar($"select tax_no from companies where id={comp}"));
            // The visible index is the number of companies with a smaller id, which assumes the
            // grid lists companies by id; with ids 1, 2 and a new 7, vi is 2 and the detail grid
            // is ...$d2$ASPxGridView2.
            var vi = (long)Db.Scalar($"select count(*) from companies where id<{comp}");
            page = site.PostBack(page, grid, "DETAIL|" + vi);
            string detail = $"{grid}$d{vi}$ASPxGridView2";
            page = site.PostBack(page, detail, "ADDNEW");
            // A new branch starts with its active box checked, and the query below expects it
            // stored as 1.
            Assert.Equal("on", page.Value(detail + "$DXEdit_is_active"));
            page = site.PostBack(page, detail, "UPDATEEDIT", new Dictionary<string, string> { [detail + "$DXEdit_name"] = "t4 فرع" });
            page.AssertNoError();
            Assert.Equal(comp, Db.Scalar("select comp_id from branches where name='t4 فرع'"));
            Assert.Equal(1, Db.Scalar("select is_active from branches where name='t4 فرع'"));
            Assert.Contains("t4 فرع", page.Html);
        }
        finally
        {
            // Customer rows for the company are removed before the company itself.
            Db.Exec($"delete from branches where comp_id={comp}; delete from customers where comp_id={comp}; delete from companies where id={comp}");
        }
    }

    [Fact]
    public void NewRoleIsSavedByTheCallbackAndTheRolesTabReopens()
    {
        var site = new Site();
        site.Login();
        var page = OpenUsers(site);
        // The role name holds a single quote, so the lookup below doubles it in SQL to prove the
        // name was saved intact.
        page = site.PostBack(page, Roles + "ASPxCallbackPanel1", "customsave", new Dictionary<string, string> { [Roles + "tbLogin"] = "t4 دور 'جديد'" });
        page.AssertNoError();
        var role = Db.Scalar("select id from roles where name='t4 دور ''جديد'''");
        try
        {
            Assert.NotNull(role);
            // The callback answers with cpRefresh; the next GET then opens tab "1" once, and the
            // GET after it is back on tab "0".
            Assert.Contains("{\"cpRefresh\":true}", page.Html);
            page = OpenUsers(site);
            Assert.Equal("1", page.Value(Uc + "ASPxPageControl1"));
            Assert.NotNull(page.Document.QuerySelector($"select[name='{Roles}ASPxComboBox1'] option[value='{role}']"));
            Assert.Equal("0", OpenUsers(site).Value(Uc + "ASPxPageControl1"));
        }
        finally
        {
            Db.Exec("delete from roles where name like 't4 دور%'");
        }
    }

    [Fact]
    public void PrivilegeTakenAwayHidesTheMenuItemAndDeniesThePage()
    {
        // The clerk starts with every privilege of page 22, so the users menu item shows and the
        // page opens.
        var (role, user) = RoleWithUser("t4_clerk");
        try
        {
            var clerk = new Site();
            clerk.Login(user, "pw");
            Assert.True(MenuItemVisible(clerk.Get("Default.aspx"), "users.aspx"));
            Assert.Equal("/pages/users.aspx", OpenUsers(clerk).Uri.AbsolutePath);

            var admin = new Site();
            admin.Login();
            var page = ChooseRole(admin, OpenUsers(admin), role);
            string users = PrivGrid(page, 85);
            Assert.Equal(new[] { "1", "1", "1", "1" }, Privileges(page, users));
            // The grid whose first privilege is id 1 belongs to another page, for which the role
            // holds nothing.
            Assert.Equal(new[] { "0", "0", "0", "0" }, Privileges(page, PrivGrid(page, 1)));
            // Clearing only B1 turns the cells into 1,0,1,1 and removes the role_privilege row for
            // id 86, which ties B1 to that id.
            page = admin.PostBack(page, users, "UPDATEEDIT", new Dictionary<string, string> { [users + ":B1:enable_"] = "0" });
            page.AssertNoError();
            Assert.Equal(new[] { "1", "0", "1", "1" }, Privileges(page, users));
            Assert.Equal(0L, Db.Scalar($"select count(*) from role_privilege where role_id={role} and page_priv_id=86"));

            // The clerk does not log in again, yet the menu item is gone and the page redirects to
            // login, so privileges are checked on each request.
            Assert.False(MenuItemVisible(clerk.Get("Default.aspx"), "users.aspx"));
            Assert.Contains("Account/Login.aspx", clerk.Get("pages/users.aspx").Uri.ToString());

            page = admin.PostBack(page, users, "UPDATEEDIT", new Dictionary<string, string> { [users + ":B1:enable_"] = "1" });
            // Setting B1 back restores all four rows and, below, the menu item.
            Assert.Equal(4L, Db.Scalar($"select count(*) from role_privilege where role_id={role}"));
            Assert.True(MenuItemVisible(clerk.Get("Default.aspx"), "users.aspx"));
        }
        finally
        {
            DropRole(role, user);
        }
    }

    [Fact]
    public void AdminRoleKeepsItsPrivileges()
    {
        var site = new Site();
        site.Login();
        var page = OpenUsers(site);
        // The grid is read without choosing a role; the count below checks that role 0 still holds
        // 100 rows after B0 and B1 are cleared, and the cells still show all four enabled.
        string grid = PrivGrid(page, 85);
        page = site.PostBack(page, grid, "UPDATEEDIT", new Dictionary<string, string> { [grid + ":B0:enable_"] = "0", [grid + ":B1:enable_"] = "0" });
        page.AssertNoError();
        Assert.Equal(100L, Db.Scalar("select count(*) from role_privilege where role_id=0"));
        Assert.Equal(new[] { "1", "1", "1", "1" }, Privileges(page, grid));
    }

    [Fact]
    public void PagesNeedTheAddPrivilege()
    {
        var (role, user) = RoleWithUser("t4_viewer");
        try
        {
            // view only on page 22 (users); add only on page 23 (settings, backup)
            Db.Exec($"delete from role_privilege where role_id={role}; insert into role_privilege(role_id,page_priv_id) values({role},85),({role},90)");
            var site = new Site();
            site.Login(user, "pw");
            // With id 85 alone, the users page sends the user to login, while the two pages under
            // page 23 open with id 90.
            Assert.Equal("/Account/Login.aspx", site.Get("pages/users.aspx").Uri.AbsolutePath);
            Assert.Equal("/pages/others.aspx", site.Get("pages/others.aspx").Uri.AbsolutePath);
            Assert.Equal("/pages/backup_db.aspx", site.Get("pages/backup_db.aspx").Uri.AbsolutePath);
        }
        finally
        {
            DropRole(role, user);
        }
    }

    [Fact]
    public void UserIsAddedWithABranchOfTheChosenCompany()
    {
        int comp = (int)Db.Scalar("insert into companies(name) values('t4 شركة المستخدم') returning id");
        int br = (int)Db.Scalar($"insert into branches(name,comp_id) values('t4 فرع المستخدم',{comp}) returning id");
        try
        {
            var site = new Site();
            site.Login();
            string grid = Uc + "users$grid";
            var page = site.PostBack(OpenUsers(site), grid, "ADDNEW");
            string edit = grid + "$DXEdit_";
            Assert.Equal("on", page.Value(edit + "is_active"));
            Assert.Null(page.Value(edit + "all_br"));
            // Posting to the branch combo with the company id as its argument reloads its list;
            // excluding the empty option, exactly the one new branch must remain.
            page = site.PostBack(page, edit + "br_id", comp.ToString(), new Dictionary<string, string> { [edit + "comp_id"] = comp.ToString() });
            page.AssertNoError();
            var branches = page.Document.QuerySelectorAll($"select[name='{edit}br_id'] option").Select(o => o.GetAttribute("value")).Where(v => v != "").ToList();
            Assert.Equal(new[] { br.ToString() }, branches);
            page = site.PostBack(page, grid, "UPDATEEDIT", new Dictionary<string, string>
            {
                [edit + "username"] = "t4_user", [edit + "pw"] = "secret", [edit + "name"] = "مستخدم", [edit + "br_id"] = br.ToString(), [edit + "role_id"] = "0",
            });
            page.AssertNoError();
            // concat_ws joins the stored fields, so one comparison checks company, branch, role 0,
            // is_active 1 and all_br 0.
            Assert.Equal($"{comp}|{br}|0|1|0", Db.Scalar("select concat_ws('|',comp_id,br_id,role_id,is_active,all_br) from users where username='t4_user'"));
            var user = new Site();
            // The new user must log in with the password just set and land on Default.aspx.
            Assert.EndsWith("Default.aspx", user.Login("t4_user", "secret").Uri.AbsolutePath);
        }
        finally
        {
            Db.Exec($"delete from users where username='t4_user'; delete from branches where id={br}; delete from customers where comp_id={comp}; delete from companies where id={comp}");
        }
    }

    [Fact]
    public void TestPageHostsTheUsersGrid()
    {
        var site = new Site();
        site.Login();
        // A second page hosting the same users grid: it must load cleanly, show the expected text
        // and contain a control with unique id grid.
        var page = site.Get("pages/page_test_tr.aspx");
        page.AssertNoError();
        Assert.Contains("مدير النظام", page.Text());
        Assert.NotNull(page.UniqueId("grid"));
    }
}
