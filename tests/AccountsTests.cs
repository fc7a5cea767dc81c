/*
 * Exercises the chart-of-accounts pages (tree and grid), the accounts list and the Excel import of
 * accounts. It fetches pages through Site, posts the grid callbacks a browser would send, and
 * checks both the returned HTML and the database rows through Db. Each test logs in a fresh Site
 * and creates accounts under names made unique by Unique. It removes those accounts in a finally
 * block through DeleteAccounts, so runs do not trip over each other's rows. Grid commands go to
 * the grid's unique id as strings such as ADDNEW, STARTEDIT|index or CUSTOMCALLBACK|argument, and
 * edit-row values travel as DXEdit_ form fields built by Editors.
 */
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace Brinovel.Tests;

// Chart of accounts (tree and grid), accounts list with balances, Excel import of accounts.
public class AccountsTests
{
    /// <summary>
    /// Waits for the schema before logging in, because each test sends SQL of its own right after
    /// the first page request.
    /// </summary>
    static Site Login() { Db.WaitForSchema(); var site = new Site(); site.Login(); return site; }

    /// <summary>
    /// Appends a space and the first six hex characters of a new GUID (the "N" format has no
    /// dashes), so repeated or parallel runs do not collide on account names that the tests later
    /// put straight into SQL literals.
    /// </summary>
    static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N")[..6];

    /// <summary>
    /// Every PostBack target and every DXEdit_ field name in these tests starts from this id of the
    /// grid on the current page.
    /// </summary>
    static string Grid(Page page) => page.UniqueId("ASPxGridView1");

    // The grid row whose cells hold `text`: its visible index and cell texts.
    static (int vi, string[] cells) Row(Page page, string text)
    {
        // Only rows carrying data-vi count, and a cell must equal the text exactly after trimming,
        // so a longer name that merely contains it is not picked; the first such row wins.
        var row = page.Document.QuerySelectorAll("tr[data-vi]")
            .FirstOrDefault(r => r.QuerySelectorAll("td").Any(c => c.TextContent.Trim() == text));
        Assert.True(row != null, $"no row {text} on {page.Uri}");
        // data-vi is the visible index that STARTEDIT, DELETEROW and DETAIL take; the cells keep
        // column order, so callers read them by position (cells[1] is the number in the tree grid,
        // cells[4..] the balances in the list).
        return (int.Parse(row.GetAttribute("data-vi")), row.QuerySelectorAll("td").Select(c => c.TextContent.Trim()).ToArray());
    }

    /// <summary>
    /// Turns each (field, value) pair into the form key &lt;grid&gt;$DXEdit_&lt;field&gt;;
    /// ToDictionary throws if the same field is given twice.
    /// </summary>
    static Dictionary<string, string> Editors(Page page, params (string field, string value)[] values) =>
        values.ToDictionary(v => Grid(page) + "$DXEdit_" + v.field, v => v.value);

    // The value of the option that the edit row's list offers under `text`.
    static string Option(Page page, string field, string text)
    {
        // Compares the option's untrimmed text with the label and returns its value attribute, so
        // the tests post the stored key rather than the label shown.
        var option = page.Document.QuerySelectorAll($"select[name='{Grid(page)}$DXEdit_{field}'] option").FirstOrDefault(o => o.TextContent == text);
        Assert.True(option != null, $"no {text} in the list of {field}");
        return option.GetAttribute("value");
    }

    // Presses the edit row's Update, which the grid offers beside Cancel.
    static Page Update(Site site, Page page, params (string field, string value)[] values)
    {
        // Checks that an edit row is open (an Update link directly followed by Cancel inside the
        // grid), so an ADDNEW or STARTEDIT that failed surfaces here rather than at a later
        // assertion.
        Assert.NotNull(page.Document.QuerySelector("[id$=ASPxGridView1] a[data-cmd=UPDATEEDIT] + a[data-cmd=CANCELEDIT]"));
        // Only the listed editors are posted with UPDATEEDIT; with no values, just the command
        // goes.
        return site.PostBack(page, Grid(page), "UPDATEEDIT", Editors(page, values));
    }

    static void DeleteAccounts(string where)
    {
        // Transactions are removed first, matched on either cus_id or t_cus_id, so rows that point
        // at the accounts from either side are gone before the accounts are deleted; the filter is
        // pasted as raw SQL into both subqueries and into the second statement.
        Db.Exec($"delete from transactions where cus_id in (select id from customers where {where}) or t_cus_id in (select id from customers where {where})");
        Db.Exec($"delete from customers where {where}");
    }

    [Fact]
    public void ChartTreeAddsAndRenamesAccountsUnderTheSelectedParent()
    {
        string name = Unique("حساب شجرة"), renamed = Unique("حساب معدل");
        var site = Login();
        try
        {
            var page = site.Get("pages/account_tree2.aspx");
            page.AssertNoError();
            Assert.Contains("العملاء", page.Document.QuerySelector("[id$=treeView]").TextContent);

            // Selecting the group by name through the custom callback makes it the parent of rows
            // added next; the assertions below expect its id to be 122.
            page = site.PostBack(page, Grid(page), "CUSTOMCALLBACK|البنوك");
            page = site.PostBack(page, Grid(page), "ADDNEW");
            page = Update(site, page, ("acc_name", name));
            page.AssertNoError();
            Assert.Equal(122, Db.Scalar($"select acc_p_id from customers where name='{name}'"));
            // The second cell must equal the largest acc_no under parent 122, so the new account
            // was numbered above all its siblings.
            Assert.Equal(Db.Scalar("select max(acc_no) from customers where acc_p_id=122").ToString(), Row(page, name).cells[1]);

            // The visible index is looked up again because each postback re-renders the grid.
            page = site.PostBack(page, Grid(page), "STARTEDIT|" + Row(page, name).vi);
            page = Update(site, page, ("acc_name", renamed));
            // Renaming keeps the parent: exactly one row with the new name, still under 122.
            Assert.Equal(1L, Db.Scalar($"select count(*) from customers where name='{renamed}' and acc_p_id=122"));
            // The update's response must carry the custom property cpParentValue set to 122.
            Assert.Contains("\"cpParentValue\":122", page.Html);

            // Posting the parent id to the callback panel reloads the tree, which must then show
            // the new name.
            page = site.PostBack(page, page.UniqueId("ASPxCallbackPanel1"), "122");
            Assert.Contains(renamed, page.Document.QuerySelector("[id$=treeView]").TextContent);
        }
        finally { DeleteAccounts($"name in ('{name}','{renamed}')"); }
    }

    [Fact]
    public void ChartTreeNumbersNewGroupsAfterTheirParentAndKeepsSystemGroupsNames()
    {
        string name = Unique("مجموعة");
        var site = Login();
        try
        {
            var page = site.Get("pages/account_tree2.aspx");
            page = site.PostBack(page, Grid(page), "CUSTOMCALLBACK|البنوك");
            // Read before the group is added: the expected id is the parent id followed by its
            // child count plus one (+ binds before ||); with 3 children under 122 it is '122'||4,
            // cast to 1224.
            var expected = Db.Scalar("select ('122'||count(*)+1)::int from account_tree where parent_id=122");
            page = site.PostBack(page, Grid(page), "ADDNEW");
            // The option labelled رئيسي makes the new row a group, so it lands in account_tree
            // instead of customers.
            page = Update(site, page, ("acc_name", name), ("acc_type", Option(page, "acc_type", "رئيسي")));
            Assert.Equal(expected, Db.Scalar($"select id from account_tree where name='{name}' and parent_id=122"));
            // Row asserts the new group appears in the refreshed grid.
            Row(page, name);

            page = site.PostBack(page, Grid(page), "CUSTOMCALLBACK|الأصول المتداولة");
            page = site.PostBack(page, Grid(page), "STARTEDIT|" + Row(page, "العملاء").vi);
            // The attempted new name is the group name plus "x", so the cleanup's like pattern
            // would also remove it if the rename were stored.
            page = Update(site, page, ("acc_name", name + "x"));
            // The row for id 123 must keep its stored name after the edit.
            Assert.Equal("العملاء", Db.Scalar("select name from account_tree where id=123"));
        }
        finally { Db.Exec($"delete from account_tree where name like '{name}%'"); }
    }

    [Fact]
    public void ChartGridAddsAnAccountWithTheNumberItProposes()
    {
        string name = Unique("حساب دليل");
        var site = Login();
        try
        {
            var page = site.Get("pages/add_account_tree.aspx");
            page.AssertNoError();
            page = site.PostBack(page, Grid(page), "ADDNEW");
            // The typed editors are kept in one dictionary so the callback below carries them; the
            // option labelled فرعي makes the row an account rather than a group.
            var typed = Editors(page, ("acc_name", name), ("parent_id", "122"), ("acc_type", Option(page, "acc_type", "فرعي")));
            // The expected number comes from the database function get_acc_no for parent 122 and
            // type 1, read before the page is asked to propose one.
            var expected = Db.Scalar("select get_acc_no(122, 1)").ToString();
            // The callback argument carries parent 122 and type 1; the page must answer with the
            // proposed number in acc_no while keeping the typed name.
            page = site.PostBack(page, Grid(page), "CUSTOMCALLBACK|122|1", typed);
            Assert.Equal(expected, page.Value(Grid(page) + "$DXEdit_acc_no"));
            Assert.Equal(name, page.Value(Grid(page) + "$DXEdit_acc_name"));

            // Nothing is posted with this update, yet the saved account must carry the proposed
            // number, as the next assertion checks.
            page = Update(site, page);
            page.AssertNoError();
            Assert.Equal(long.Parse(expected), Db.Scalar($"select acc_no from customers where name='{name}' and acc_p_id=122"));

            var (vi, _) = Row(page, "البنوك");
            // Expanding the detail of the row for group 122 renders a nested grid whose id
            // contains _d<vi>_122, and that grid must list the new account.
            page = site.PostBack(page, Grid(page), "DETAIL|" + vi);
            Assert.Contains(name, page.Document.QuerySelector($"[id*=ASPxGridView1_d{vi}_122]").TextContent);
        }
        finally { DeleteAccounts($"name='{name}'"); }
    }

    [Fact]
    public void ChartGridToolbarExportsAndOpensTheImport()
    {
        var site = Login();
        var page = site.Get("pages/add_account_tree.aspx");
        // The export answers with a file instead of a page; only its content type is checked.
        var file = site.PostBack(page, Grid(page), "TOOLBAR|ExportToXLSX");
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file.ContentType);
        // The Import toolbar command must land on the Excel import page.
        Assert.Equal("/pages/excel_import_account.aspx", site.PostBack(page, Grid(page), "TOOLBAR|Import").Uri.AbsolutePath);
    }

    [Fact]
    public void AccountsListShowsBalancesAndOpensTheStatement()
    {
        string name = Unique("عميل رصيد");
        var site = Login();
        try
        {
            // A bare account under parent 123 in company 1, with no transactions yet.
            Db.Exec($"insert into customers(name,acc_p_id,comp_id) values ('{name}',123,1)");
            // One row with amount 750 and "in" set to 1.
            Db.Exec($"insert into transactions(cus_id,date_,\"in\",out,remarks,bill_id,fund_id,curr_id,r_user_id,user_id,comp_id) select id,'2024-01-01','1','750','','-1',-13,'0',1,1,1 from customers where name='{name}'");
            // A second row with amount 200 and "in" set to -1.
            Db.Exec($"insert into transactions(p_id,p_amount,p_ref_no,cus_id,out,\"in\",curr_id,p_curr_id,bill_id,tr_type,cash_id,date_,p_date,user_id,r_user_id,comp_id) select 900001,200,1,id,200,-1,0,0,-3,5,-3,'2024-01-13','2024-01-13',1,1,1 from customers where name='{name}'");
            var page = site.Get("pages/report_accounts.aspx");
            page.AssertNoError();
            var (vi, cells) = Row(page, name);
            // The columns from the fifth on read 750 and 200 for the two amounts and 550 for their
            // difference, 750 - 200.
            Assert.Equal(new[] { "750", "200", "550" }, cells[4..]);

            // The grid's own field carries the visible index as the focused row, and
            // CUSTOMCALLBACK|1 opens that account's statement page.
            page = site.PostBack(page, Grid(page), "CUSTOMCALLBACK|1", new Dictionary<string, string> { [Grid(page)] = vi.ToString() });
            Assert.Equal("/pages/report_customer_details.aspx", page.Uri.AbsolutePath);
        }
        finally { DeleteAccounts($"name='{name}'"); }
    }

    [Fact]
    public void AccountsListDeletesOnlyUnusedAccounts()
    {
        string unused = Unique("حساب فارغ"), used = Unique("حساب مستخدم");
        var site = Login();
        try
        {
            Db.Exec($"insert into customers(name,acc_p_id,comp_id) values ('{unused}',123,1),('{used}',123,1)");
            // a voucher (t_cus_id NULL) for the used account and a walk-in transfer bill (cus_id NULL)
            Db.Exec($"insert into transactions(p_id,p_amount,p_ref_no,cus_id,out,\"in\",curr_id,p_curr_id,bill_id,tr_type,cash_id,date_,p_date,user_id,r_user_id,comp_id) select 900002,10,1,id,10,-1,0,0,-3,5,-3,'2024-01-13','2024-01-13',1,1,1 from customers where name='{used}'");
            Db.Exec("insert into bills(id,tr_type,date_,amount,cus_id,bill_no2,remarks,curr_id,br_id,to_br_id,is_back,bill_no,comp_id,user_id,param2) values (900002,3,'2024-01-10',0,Null,'900002','',0,1,1,0,0,1,1,'')");
            var page = site.Get("pages/report_accounts.aspx");
            // The account that has a transaction must survive its DELETEROW.
            page = site.PostBack(page, Grid(page), "DELETEROW|" + Row(page, used).vi);
            Assert.Equal(1L, Db.Scalar($"select count(*) from customers where name='{used}'"));
            // The account without transactions is deleted and no longer appears in the re-rendered
            // list.
            page = site.PostBack(page, Grid(page), "DELETEROW|" + Row(page, unused).vi);
            Assert.Equal(0L, Db.Scalar($"select count(*) from customers where name='{unused}'"));
            Assert.DoesNotContain(unused, page.Html);
        }
        finally { Db.Exec("delete from bills where id=900002"); DeleteAccounts($"name in ('{unused}','{used}')"); }
    }

    [Fact]
    public void AccountsListExportsItsBalances()
    {
        var site = Login();
        var page = site.Get("pages/report_accounts.aspx");
        // The XLS export's body is searched as text for an account name and the balance header.
        var file = site.PostBack(page, Grid(page), "TOOLBAR|ExportToXLS");
        Assert.Equal("application/vnd.ms-excel", file.ContentType);
        Assert.Contains("الصندوق الرئيسي", file.Html);
        Assert.Contains("الرصيد", file.Html);
    }

    // The sample workbook with the parent of its first account left empty.
    static byte[] WithoutParent(byte[] book)
    {
        // The bytes are copied into a growable MemoryStream so the archive can be opened in Update
        // mode; leaveOpen true keeps the stream usable after the archive is disposed.
        var copy = new MemoryStream();
        copy.Write(book);
        using (var zip = new ZipArchive(copy, ZipArchiveMode.Update, true))
        {
            var entry = zip.GetEntry("xl/worksheets/sheet1.xml");
            string xml;
            using (var reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
            // The entry is replaced rather than edited in place: read fully, deleted, then created
            // again under the same name.
            entry.Delete();
            // Declared after the archive, the writer is disposed first at the end of the block, so
            // the new entry is complete before the archive writes itself out.
            using var writer = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open());
            // Cell B2, the first data row's parent holding the number 123, becomes a shared-string
            // cell (t="s"); if the sheet's XML does not contain this exact text, Replace changes
            // nothing and the workbook keeps its parent.
            writer.Write(xml.Replace("<c r=\"B2\"><v>123</v></c>", "<c r=\"B2\" t=\"s\"><v>14</v></c>"));
        }
        // Read after the archive's Dispose, which is when the updated zip is written into the
        // stream.
        return copy.ToArray();
    }

    /// <summary>
    /// The three account names the sample workbook is expected to hold; SampleWhere turns them into
    /// the SQL filter used to clean up before and after the import test.
    /// </summary>
    static readonly string[] SampleNames = { "عميل نموذجي", "مورد نموذجي", "مصروف نموذجي" };
    static string SampleWhere => "name in ('" + string.Join("','", SampleNames) + "')";


    [Fact]
    public void ExcelImportLoadsTheSampleAccountsWithOpeningBalances()
    {
        var site = Login();
        // Leftovers of an earlier run are removed first, so the import does not report the sample
        // accounts as existing.
        DeleteAccounts(SampleWhere);
        try
        {
            var page = site.Get("pages/excel_import_account.aspx");
            page.AssertNoError();
            // The sample button answers with the workbook itself from UploadFiles.
            var sample = site.Click(page, "ASPxButton1");
            Assert.EndsWith("/UploadFiles/Account_Sample.xlsx", sample.Uri.AbsolutePath);
            using (var zip = new ZipArchive(new MemoryStream(sample.Body)))
                Assert.Contains("رصيد دائن", new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open()).ReadToEnd());

            // an empty parent is the default parent (123), not a group whose name is empty
            Db.Exec("insert into account_tree(id, name, parent_id, p) values(4299, '', 42, 1) on conflict do nothing");
            // The same edited workbook is uploaded twice, once to import it and once to check that
            // a repeat is refused.
            var book = WithoutParent(sample.Body);
            page = site.Upload(page, "ASPxUploadControl2", "accounts.xlsx", book);
            page.AssertNoError();
            // CUSTOMCALLBACK|1 runs the import; on success the page moves to the chart grid page.
            page = site.PostBack(page, Grid(page), "CUSTOMCALLBACK|1");
            Assert.Equal("/pages/add_account_tree.aspx", page.Uri.AbsolutePath);
            // The first account, whose parent cell was emptied, must fall under 123; the second
            // must be under 221.
            Assert.Equal(123, Db.Scalar("select acc_p_id from customers where name='عميل نموذجي'"));
            Assert.Equal(221, Db.Scalar("select acc_p_id from customers where name='مورد نموذجي'"));
            // Opening balances are summed from cus_tr_curr_view, where a row whose t_cus_id is the
            // account counts as -out_ and any other as in*out_; the customer nets to 1000 and the
            // supplier to -2500.
            Assert.Equal(1000m, Db.Scalar("select sum(case when t_cus_id=b_id then -out_ else \"in\"*out_ end) from cus_tr_curr_view where b_name='عميل نموذجي' and comp_id=1"));
            Assert.Equal(-2500m, Db.Scalar("select sum(case when t_cus_id=b_id then -out_ else \"in\"*out_ end) from cus_tr_curr_view where b_name='مورد نموذجي' and comp_id=1"));

            page = site.Get("pages/excel_import_account.aspx");
            page = site.Upload(page, "ASPxUploadControl2", "accounts.xlsx", book);
            page = site.PostBack(page, Grid(page), "CUSTOMCALLBACK|1");
            // The second import stays on the import page with cpFailure set, and all three rows
            // are marked as existing accounts.
            Assert.Equal("/pages/excel_import_account.aspx", page.Uri.AbsolutePath);
            Assert.Contains("\"cpFailure\":true", page.Html);
            Assert.Equal(3, Regex.Matches(page.Document.QuerySelector("[id$=ASPxGridView1]").TextContent, "الحساب موجود مسبقا").Count);
            // The customer still has exactly one transaction, so the refused import added no
            // opening balance again.
            Assert.Equal(1L, Db.Scalar("select count(*) from transactions t join customers c on c.id=t.cus_id where c.name='عميل نموذجي'"));
        }
        finally { DeleteAccounts(SampleWhere); Db.Exec("delete from account_tree where id=4299"); }
    }

    [Fact]
    public void ExcelImportTakesASheetWithAColumnAfterTheAddress()
    {
        var site = Login();
        string name = Unique("حساب بملاحظة");
        try
        {
            // A workbook built by ItemsTests.Workbook: a header row and one data row, with a notes
            // column after the address column.
            var page = site.Upload(site.Get("pages/excel_import_account.aspx"), "ASPxUploadControl2", "accounts.xlsx", ItemsTests.Workbook(
                new object[] { "اسم الحساب", "الحساب الرئيسي", "الهاتف", "رصيد مدين", "رصيد دائن", "العنوان", "ملاحظات" },
                new object[] { name, 123, "0500000003", 0, 0, "مكة", "عميل جديد" }));
            page.AssertNoError();
            page = site.PostBack(page, Grid(page), "CUSTOMCALLBACK|1");
            Assert.Equal("/pages/add_account_tree.aspx", page.Uri.AbsolutePath);
            // The account must be imported with its parent, company and the address from the sixth
            // column despite the column that follows it.
            Assert.Equal(1L, Db.Scalar($"select count(*) from customers where name='{name}' and comp_id=1 and acc_p_id=123 and address='مكة'"));
        }
        finally { DeleteAccounts($"name='{name}'"); }
    }
}
