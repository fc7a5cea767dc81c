/*
 * Drives the transfer, adjustment and count editors, their lists and prints, and the
 * count-difference page over HTTP as a signed-in user, checking both the returned HTML and rows in
 * the database. The helpers seed branches, items and documents straight into the tables, and each
 * name or remark carries a per-run tag so a test finds only its own rows. A test seeds its data,
 * opens or posts back to a page, and then reads grid cells, field values, validation titles or
 * table counts. In the tests that count rows, an editor save ends on the contact_us page and
 * leaves the bill tables unchanged; list print, delete and post are checked separately.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Brinovel.Tests;

// Stock transfers, adjustments, inventory counts and posting count differences (editors, lists, prints).
public class StockTests
{
    /// <summary>
    /// Six hex characters from a new GUID, fixed for the whole class run. It goes into every seeded
    /// name and remark, so matching text (as OpenFromList does on remarks) finds this run's rows
    /// and not earlier ones.
    /// </summary>
    static readonly string Tag = Guid.NewGuid().ToString("N")[..6];
    /// <summary>
    /// The carton unit is tagged too, so each run gets its own unit, which all the items of that
    /// run share.
    /// </summary>
    static readonly string Carton = "صندوق " + Tag;

    /// <summary>
    /// Logs in with the default credentials that Site.Login uses, and returns the site so later
    /// requests carry that session.
    /// </summary>
    static Site SignedIn()
    {
        Db.WaitForSchema();
        var site = new Site();
        site.Login();
        return site;
    }

    /// <summary>
    /// Pairs with "insert … returning id", so the new key comes back in the same statement;
    /// Convert.ToInt32 takes whichever integer type the scalar returns.
    /// </summary>
    static int Id(string sql) => Convert.ToInt32(Db.Scalar(sql));

    /// <summary>
    /// Every branch belongs to company 1 and its name is suffixed with Tag, which is why the list
    /// test searches for "name Tag".
    /// </summary>
    static int NewBranch(string name) => Id($"insert into branches(name, comp_id) values('{name} {Tag}', 1) returning id");

    // An item with 10 pieces of opening stock at cost 2 in the branch, also sold by the carton of 12.
    static int NewItem(string name, int branch = 1)
    {
        // The tagged name feeds the barcode ('ST' plus the md5 of the name), so the barcode is
        // distinct per name and per run; the page-method test looks the item up by this barcode.
        name += " " + Tag;
        // Opening stock is 10 pieces at cost 2 on 2024-01-01, before every document date
        // (2024-02-01). The count-difference row expects these figures: stock 10 and cost 2.0.
        int id = Id($"insert into items(name, barcode, comp_id, o_br_id, o_qty, o_cost, o_date) values('{name}', 'ST' || md5('{name}'), 1, {branch}, 10, 2, '2024-01-01') returning id");
        // The "where not exists" guard inserts the carton unit only once per run, however many
        // items are made.
        Db.Exec($"insert into units(name, code) select '{Carton}', 'CT' where not exists (select 1 from units where name='{Carton}')");
        // u_val 12 makes one carton equal 12 pieces. For example, 10 pieces in stock read as 10/12
        // = 0.833 cartons in the units test.
        Db.Exec($"insert into unit_item(item_id, unit_id, u_val) values({id}, (select id from units where name='{Carton}'), 12)");
        return id;
    }

    // A document with one line of the item in pieces, written the way the editors' save code writes it:
    // transfers (3) and adjustments (4) in bills, counts (7) in bills2; extra = more header columns and values.
    static int NewDoc(int trType, int item, decimal qty, int branch = 1, string extra = "", decimal price = 0)
    {
        // The extra string is split once on '=': "to_br_id=5" adds ",to_br_id" to the columns and
        // ",5" to the values, and "adj_id,r_user_id=1,1" adds two of each. It must therefore hold
        // exactly one '='. An empty string adds nothing.
        string bills = trType == 7 ? "bills2" : "bills", cols = extra.Length > 0 ? "," + extra.Split('=')[0] : "", vals = extra.Length > 0 ? "," + extra.Split('=')[1] : "";
        // Both id and bill_no2 are max+1 inside the insert; bill_no2 counts within this tr_type
        // and company 1. The amount is qty × price, so 3 × 2 = 6 is the figure the adjustment list
        // shows. OpenFromList checks that remarks is Tag and that the date is 2024-02-01.
        int id = Id($@"insert into {bills}(id,tr_type,date_,amount,tran_status,bill_type,bill_no2,remarks,curr_id,br_id,bill_no,comp_id,user_id{cols})
            values((select coalesce(max(id),0)+1 from {bills}),{trType},date('2024-02-01'),{qty * price},'2',0,
            (select coalesce(max(bill_no2),0)+1 from {bills} where tr_type={trType} and comp_id=1),'{Tag}',0,{branch},0,1,1{vals}) returning id");
        // One line in pieces: u_val 1, the same qty in qty, qty_t and qty_pr, and the price as
        // cost_price. Counts write to bill_transactions2, the other types to bill_transactions.
        Db.Exec($@"insert into {(trType == 7 ? "bill_transactions2" : "bill_transactions")}(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,cost_price,curr_id,remark,
            unit_id,u_val,base_unit,t_val,d_val) values({id},{item},0,{qty},{qty},{qty},{price},0,'',0,1,0,0,0)");
        return id;
    }

    /// <summary>
    /// The unique ids of the batch grid and of the callback panel are the targets of every postback
    /// below.
    /// </summary>
    static string Grid(Page page) => page.UniqueId("ASPxGridView1");
    static string Panel(Page page) => page.UniqueId("ASPxCallbackPanel1");
    static string Field(Page page, string id) => page.Value(page.NameOf(id));
    /// <summary>
    /// A batch-grid cell is addressed as "grid:B&lt;visible index&gt;:field".
    /// </summary>
    static string Cell(Page page, int vi, string field) => page.Cell(Grid(page) + ":B" + vi + ":" + field);
    /// <summary>
    /// Counts the editor's pending lines in items_temp, which is where AddLine's rows land before a
    /// save.
    /// </summary>
    static long TempLines(string where) => (long)Db.Scalar($"select count(*) from items_temp where {where}");
    /// <summary>
    /// Collects the option values of the select whose name ends with the given id.
    /// </summary>
    static List<string> Options(Page page, string id) =>
        page.Document.QuerySelectorAll($"select[name$='{id}'] option").Select(o => o.GetAttribute("value")).ToList();
    /// <summary>
    /// Validation messages are the titles of the cells outlined in red, HTML-decoded. An empty list
    /// means the grid accepted the line.
    /// </summary>
    static List<string> Errors(Page page) => Regex.Matches(page.Html, "title=\"([^\"]*)\" style=\"outline:1px solid red\"")
        .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();

    // Enters one new line in the batch grid and commits it (the grid's update).
    static Page AddLine(Site site, Page page, string item, string unit, string qty, string price = null)
    {
        string g = Grid(page);
        // NC = 1 declares one new batch row, whose fields are keyed N0. The posted qty is a
        // string, so "" tests the required check.
        var fields = new Dictionary<string, string> { [g + ":NC"] = "1", [g + ":N0:item_id"] = item, [g + ":N0:unit_id"] = unit, [g + ":N0:qty"] = qty };
        // The price is sent only when given, so a test can leave the cost out; adjustments reject
        // a line without it.
        if (price != null) fields[g + ":N0:item_price"] = price;
        return site.PostBack(page, g, "UPDATEEDIT", fields);
    }

    static void EndsOnLicencePage(Page page) => Assert.EndsWith("/pages/contact_us.aspx", page.Uri.AbsolutePath);

    // Opens the document from its list as the user does (double click = custom callback 1 on the focused row).
    static Page OpenFromList(Site site, string list, string editor, int id)
    {
        var page = site.Get($"pages/{list}.aspx");
        page.AssertNoError();
        // The row's visible index comes from the data-vi attribute beside data-key = id. The grid
        // postback uses this index, not the key.
        string g = Grid(page), vi = Regex.Match(page.Html, $"data-vi=\"(\\d+)\" data-key=\"{id}\"").Groups[1].Value;
        // Posting the visible index as the grid's value focuses that row before custom callback 1
        // runs.
        var opened = site.PostBack(page, g, "CUSTOMCALLBACK|1", new Dictionary<string, string> { [g] = vi });
        opened.AssertNoError();
        Assert.EndsWith($"/pages/{editor}.aspx", opened.Uri.AbsolutePath);
        // These checks prove the editor loaded the seeded document: its id, the Tag remark and the
        // date that NewDoc wrote.
        Assert.Equal(id.ToString(), Field(opened, "tr_id"));
        Assert.Equal(Tag, Field(opened, "remarks"));
        Assert.Equal("2024-02-01", Field(opened, "date_"));
        return opened;
    }

    // The list's print (Crystal PDF) and delete of the document.
    static void PrintAndDeleteFromList(Site site, string list, string print, int id, string table)
    {
        var page = site.Get($"pages/{list}.aspx");
        string g = Grid(page), vi = Regex.Match(page.Html, $"data-vi=\"(\\d+)\" data-key=\"{id}\"").Groups[1].Value;
        // The print toolbar answers with redirect properties in the callback result rather than
        // with the PDF itself.
        var printed = site.PostBack(page, g, "TOOLBAR|Print", new Dictionary<string, string> { [g] = vi });
        Assert.Contains($"\"cp_redirect\":true,\"cp_redirect_url\":\"{print}.aspx\"", printed.Html);
        // A separate GET of the print page returns the report; "%PDF" is the PDF file signature in
        // the first four bytes.
        var pdf = site.Get($"pages/{print}.aspx");
        Assert.Equal("application/pdf", pdf.ContentType);
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(pdf.Body, 0, 4));

        // The delete must remove both the header and its lines, and the returned grid must drop
        // the row. The line table is chosen from the header table name.
        page = site.PostBack(page, g, "DELETEROW|" + vi, new Dictionary<string, string> { [g] = vi });
        page.AssertNoError();
        Assert.Equal(0L, Db.Scalar($"select count(*) from {table} where id={id}"));
        Assert.Equal(0L, Db.Scalar($"select count(*) from {(table == "bills" ? "bill_transactions" : "bill_transactions2")} where bill_id={id}"));
        Assert.DoesNotContain($"data-key=\"{id}\"", page.Html);
    }

    [Fact]
    public void TransferListOpensPrintsAndDeletesATransfer()
    {
        var site = SignedIn();
        int to = NewBranch("فرع مستلم"), item = NewItem("قائمة تحويل");
        // An adjustment is seeded next to the transfer to show that the transfer list keeps only
        // tr_type 3.
        int move = NewDoc(3, item, 4, extra: $"to_br_id={to}"), adjustment = NewDoc(4, item, 1, extra: "adj_id=1");
        var list = site.Get("pages/report_move.aspx");
        Assert.Contains($"data-key=\"{move}\"", list.Html);
        Assert.DoesNotContain($"data-key=\"{adjustment}\"", list.Html);
        Assert.Contains($"فرع مستلم {Tag}", list.Text());

        var page = OpenFromList(site, "report_move", "add_move", move);
        // The editor shows branch 1, which NewDoc writes as the source, and the receiving branch
        // comes from to_br_id.
        Assert.Equal("1", Field(page, "br_name"));
        Assert.Equal(to.ToString(), Field(page, "to_br_name"));
        Assert.Equal(item.ToString(), Cell(page, 0, "item_id"));
        Assert.Equal("4", Cell(page, 0, "qty"));
        // Callback -1 on a loaded document still ends on contact_us, and the bill row is still
        // there afterwards.
        EndsOnLicencePage(site.PostBack(page, Panel(page), "-1"));
        Assert.Equal(1L, Db.Scalar($"select count(*) from bills where id={move}"));

        PrintAndDeleteFromList(site, "report_move", "print_move", move, "bills");
    }

    [Fact]
    public void TransferTakesLinesToTheOtherBranchesAndItsSaveEndsOnTheLicencePage()
    {
        var site = SignedIn();
        int to = NewBranch("فرع التحويل"), item = NewItem("تحويل");
        var page = site.Get("pages/add_move.aspx?id=0");
        page.AssertNoError();
        Assert.Contains("تحويل مخزني", page.Html);
        Assert.Equal("1", Field(page, "br_name"));
        Assert.Contains(to.ToString(), Options(page, "to_br_name"));
        // Branch 1 is the source, so it must not be offered as a target.
        Assert.DoesNotContain("1", Options(page, "to_br_name"));   // not to the branch it leaves

        page = AddLine(site, page, item.ToString(), Carton, "2");
        page.AssertNoError();
        Assert.Empty(Errors(page));
        // The line stays in the chosen unit: qty 2 with u_val 12 taken from unit_item for the
        // carton, not 24 pieces.
        Assert.Equal(1, TempLines($"item_id={item} and qty=2 and u_val=12 and unit_id=(select id from units where name='{Carton}')"));
        Assert.Equal(Carton, Cell(page, 0, "unit_id"));

        long bills = (long)Db.Scalar("select count(*) from bills");
        // The target branch is posted with save argument "1"; the unchanged bills count shows that
        // no document was written.
        page = site.PostBack(page, Panel(page), "1", new Dictionary<string, string> { [page.NameOf("to_br_name")] = to.ToString() });
        EndsOnLicencePage(page);
        Assert.Equal(bills, (long)Db.Scalar("select count(*) from bills"));
    }

    [Fact]
    public void ChangingTheSourceBranchOffersTheOthersAsTargets()
    {
        var site = SignedIn();
        int other = NewBranch("فرع المصدر");
        var page = site.Get("pages/add_move.aspx?id=0");
        // Callback "7" with a new source branch rebuilds the target list, so branch 1 now appears
        // and the new source does not.
        page = site.PostBack(page, Panel(page), "7", new Dictionary<string, string> { [page.NameOf("br_name")] = other.ToString() });
        page.AssertNoError();
        var targets = Options(page, "to_br_name");
        Assert.Contains("1", targets);
        Assert.DoesNotContain(other.ToString(), targets);
        Assert.Equal(targets[0], Field(page, "to_br_name"));   // the first one is chosen
    }
    [Fact]
    public void AdjustmentTakesLinesAtTheUnitCostAndItsSaveEndsOnTheLicencePage()
    {
        var site = SignedIn();
        int item = NewItem("تسوية");
        var page = site.Get("pages/add_adj.aspx?id=0");
        page.AssertNoError();
        Assert.Contains("تسوية مخزنية", page.Html);
        Assert.Equal("1", Field(page, "ASPxRadioButtonList2"));   // shortage by default
        // The line is 1.5 cartons at 24 per carton.
        page = AddLine(site, page, item.ToString(), Carton, "1.5", "24");
        Assert.Empty(Errors(page));
        // 24 per carton / 12 pieces = 2, so the pending line holds the piece price of 2.
        Assert.Equal(1, TempLines($"item_id={item} and qty=1.5 and u_val=12 and price=2"));   // the price is kept per piece
        // The total is 1.5 × 24 = 36, shown with four decimals.
        Assert.Equal("36.0000", Cell(page, 0, "item_total"));

        long bills = (long)Db.Scalar("select count(*) from bills");
        // Radio value "2" is posted with the save, replacing the default "1".
        page = site.PostBack(page, Panel(page), "1", new Dictionary<string, string> { [page.NameOf("ASPxRadioButtonList2")] = "2" });
        EndsOnLicencePage(page);
        Assert.Equal(bills, (long)Db.Scalar("select count(*) from bills"));
    }

    [Fact]
    public void AdjustmentListOpensPrintsAndDeletesAnAdjustment()
    {
        var site = SignedIn();
        int item = NewItem("قائمة تسوية");
        int adjustment = NewDoc(4, item, 3, extra: "adj_id=2", price: 2);
        var list = site.Get("pages/report_adj.aspx");
        // adj_id = 2 and amount 3 × 2 = 6, so the list row shows the type text and then 6.
        Assert.Matches($"data-key=\"{adjustment}\"[^>]*>.*?زيادة.*?6", list.Html);

        var page = OpenFromList(site, "report_adj", "add_adj", adjustment);
        Assert.Equal("2", Field(page, "ASPxRadioButtonList2"));
        // The seeded cost_price of 2 is shown with four decimals.
        Assert.Equal("2.0000", Cell(page, 0, "item_price"));
        EndsOnLicencePage(site.PostBack(page, Panel(page), "-1"));

        PrintAndDeleteFromList(site, "report_adj", "print_adj", adjustment, "bills");
    }

    [Fact]
    public void CountTakesLinesAndItsSaveEndsOnTheLicencePage()
    {
        var site = SignedIn();
        int item = NewItem("جرد");
        var page = site.Get("pages/add_inv.aspx?id=0");
        page.AssertNoError();
        Assert.Contains("جرد مخزني", page.Html);
        // Pieces have u_val 1, so 7 stays 7 in items_temp.
        page = AddLine(site, page, item.ToString(), "حبة", "7");
        Assert.Empty(Errors(page));
        Assert.Equal(1, TempLines($"item_id={item} and qty=7 and u_val=1"));

        // Counts live in bills2, so that table is the one compared around the save.
        long counts = (long)Db.Scalar("select count(*) from bills2");
        EndsOnLicencePage(site.PostBack(page, Panel(page), "1"));
        Assert.Equal(counts, (long)Db.Scalar("select count(*) from bills2"));
    }

    [Fact]
    public void CountListOpensPrintsPostsAndDeletesACount()
    {
        var site = SignedIn();
        int item = NewItem("قائمة جرد");
        int count = NewDoc(7, item, 7);
        var page = OpenFromList(site, "report_inv", "add_inv", count);
        Assert.Equal("7", Cell(page, 0, "qty"));
        EndsOnLicencePage(site.PostBack(page, Panel(page), "-1"));

        page = OpenFromList(site, "report_inv", "add_inv", count);
        // Callback "5" prints from the editor and answers with a redirect to print_inv.
        Assert.Contains("\"cp_redirect_url\":\"print_inv.aspx\"", site.PostBack(page, Panel(page), "5").Html);
        Assert.Equal("application/pdf", site.Get("pages/print_inv.aspx").ContentType);
        // A GET with no id still shows the opened count, so the editor keeps its document across
        // requests, including the print.
        page = site.Get("pages/add_inv.aspx");   // back in the editor after printing: still the same count
        Assert.Equal(Tag, Field(page, "remarks"));
        Assert.Equal("2024-02-01", Field(page, "date_"));

        var list = site.Get("pages/report_inv.aspx");
        string g = Grid(list), vi = Regex.Match(list.Html, $"data-vi=\"(\\d+)\" data-key=\"{count}\"").Groups[1].Value;
        // Posting a count from the list moves to the count-difference page.
        var post = site.PostBack(list, g, "TOOLBAR|Post", new Dictionary<string, string> { [g] = vi });
        post.AssertNoError();
        Assert.EndsWith("/pages/add_inv_check.aspx", post.Uri.AbsolutePath);

        PrintAndDeleteFromList(site, "report_inv", "print_inv", count, "bills2");
    }

    [Fact]
    public void CountDifferencesAreShownPostedOnlyWithALicenceAndPrinted()
    {
        var site = SignedIn();
        // A new branch holds only these two items' opening stock, 10 pieces each, so the
        // differences come only from this count.
        int branch = NewBranch("فرع الجرد"), short_ = NewItem("عجز جرد", branch), even = NewItem("مطابق جرد", branch);
        int count = NewDoc(7, short_, 7, branch);
        // A second line counts the other item at its full stock of 10.
        Db.Exec($"insert into bill_transactions2(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,t_val,d_val) values({count},{even},0,10,10,10,0,0,'',0,1,0,0,0)");
        var page = site.Get("pages/add_inv_check.aspx");
        page.AssertNoError();
        // Callback "7" filters by branch and by a bill range whose first and last number are both
        // the seeded count.
        page = site.PostBack(page, Panel(page), "7", new Dictionary<string, string>
            { [page.NameOf("br_name")] = branch.ToString(), [page.NameOf("f_bill_no")] = count.ToString(), [page.NameOf("t_bill_no")] = count.ToString() });
        page.AssertNoError();
        // The short item has stock 10 and counted 7, so the difference is 7 − 10 = −3, at cost
        // 2.0. The item counted at 10 has no difference and is not listed.
        Assert.Contains($"<td>عجز جرد {Tag}</td><td>حبة</td><td>10</td><td>7</td><td>-3</td><td>2.0", page.Html);   // stock, counted, difference, cost
        Assert.DoesNotContain($"data-key=\"{even}\"", page.Html);

        long bills = (long)Db.Scalar("select count(*) from bills");
        // Posting the differences ends on contact_us and adds no bills.
        EndsOnLicencePage(site.PostBack(page, Panel(page), "1"));
        Assert.Equal(bills, (long)Db.Scalar("select count(*) from bills"));

        // Callback "5" on the same page prints the difference report.
        var printed = site.PostBack(page, Panel(page), "5");
        Assert.Contains("\"cp_redirect_url\":\"print_inv_check.aspx\"", printed.Html);
        Assert.Equal("application/pdf", site.Get("pages/print_inv_check.aspx").ContentType);
    }

    [Fact]
    public void EditorPagesGiveTheItemItsUnitsItsStockAndForAdjustmentsItsCost()
    {
        var site = SignedIn();
        int item = NewItem("وحدات");
        // Call runs a page method of the given editor page; Qty builds the arguments
        // ProcessRequest_qty takes for a unit of this item in branch 1.
        JsonElement Call(string page, string method, object args) => site.PageMethod($"pages/{page}.aspx", method, args);
        object Qty(string unit) => new { item_id_ = item.ToString(), unit_name_ = unit, curr_name_ = "0", tr_type_ = "", is_back_ = false, branch_id_ = "1" };
        foreach (string page in new[] { "add_move", "add_adj", "add_inv" })
        {
            Assert.Contains("PageMethods", site.Get($"pages/{page}.aspx?id=0").Html);   // the client proxy of the page's methods
            // The one-second pause lets the background stock read finish before the quantity is
            // asked for.
            Thread.Sleep(1000);   // the editor reads the stock in the background
            Assert.Equal(item.ToString(), Call(page, "ProcessRequest_item_id", new { item_name_ = Db.Scalar($"select barcode from items where id={item}") })[0].GetString());
            // Pieces come before the carton.
            Assert.Equal(new[] { "حبة", Carton }, Call(page, "ProcessRequest_units", new { item_id_ = item }).EnumerateArray().Select(u => u.GetProperty("name").GetString()));
            var qty = Call(page, "ProcessRequest_qty", Qty(Carton));
            // 10 pieces / 12 per carton = 0.8333… cartons.
            Assert.StartsWith("0.833", qty[1].GetString());   // 10 pieces in stock
            // Only the adjustment editor returns a cost, the piece cost of 2; the others return 0.
            Assert.Equal(page == "add_adj" ? "2" : "0", qty[0].GetString());   // cost of a piece
        }
    }

    [Fact]
    public void LinesNeedItemUnitAndQuantityAndAnUnknownItemOpensTheNewItemPopup()
    {
        var site = SignedIn();
        int item = NewItem("سطر");
        var page = site.Get("pages/add_inv.aspx?id=0");
        // The count line has an empty qty, and the adjustment line has no price. Both are refused,
        // and neither reaches items_temp.
        Assert.Contains("*Required", Errors(AddLine(site, page, item.ToString(), "حبة", "")));
        Assert.Contains("*Required", Errors(AddLine(site, site.Get("pages/add_adj.aspx?id=0"), item.ToString(), "حبة", "1")));   // adjustments need the cost
        Assert.Equal(0, TempLines($"item_id={item}"));

        string name = "صنف جديد " + Tag;
        // A name that is no item is refused with "name:Not found".
        var refused = AddLine(site, page, name, "حبة", "1");
        Assert.Contains(name + ":Not found", Errors(refused));
        // The callback properties cpAddAccount and cpCusName tell the client to offer a new item
        // under that name.
        Assert.Contains($"\"cpAddAccount\":true,\"cpCusName\":\"{name}\"", refused.Html);
        // Posting the name to the panel opens the popup (value "1") with the name filled in.
        page = site.PostBack(refused, Panel(refused), name);   // what the grid's EndCallback sends
        Assert.Equal("1", Field(page, "add_item$ASPxPopupControl2"));
        Assert.Equal(name, Field(page, "add_item$acc_name_add"));
    }

    // A user who is not the admin deletes from the lists an adjustment and a count that the admin wrote:
    // the delete is refused, and the documents keep their lines.
    [Fact]
    public void ARefusedDeleteFromTheListsKeepsTheLines()
    {
        Db.WaitForSchema();
        string clerk = "clerk" + Tag;
        // The clerk's role is made for this test and dropped in finally, even when an assertion
        // fails.
        int role = Db.User(clerk, "true");
        try
        {
            var site = new Site();
            site.Login(clerk, "pw");
            int item = NewItem("حذف مرفوض");
            // r_user_id = 1 marks both documents as written by user 1; the adjustment also needs
            // adj_id.
            foreach (var (list, trType, extra) in new[] { ("report_adj", 4, "adj_id,r_user_id=1,1"), ("report_inv", 7, "r_user_id=1") })
            {
                int id = NewDoc(trType, item, 1, extra: extra);
                var page = site.Get($"pages/{list}.aspx");
                string g = Grid(page), vi = Regex.Match(page.Html, $"data-vi=\"(\\d+)\" data-key=\"{id}\"").Groups[1].Value;
                // The delete returns no error page, yet both the header and the line remain.
                site.PostBack(page, g, "DELETEROW|" + vi, new Dictionary<string, string> { [g] = vi }).AssertNoError();
                Assert.Equal(1L, Db.Scalar($"select count(*) from {(trType == 7 ? "bills2" : "bills")} where id={id}"));
                Assert.Equal(1L, Db.Scalar($"select count(*) from {(trType == 7 ? "bill_transactions2" : "bill_transactions")} where bill_id={id}"));
            }
        }
        finally { Db.DropUser(clerk, role); }
    }

    // Printing a voucher or a journal entry from its list clears its number: opening the print page again prints nothing.
    [Fact]
    public void PrintingAVoucherOrAJournalClearsItsNumber()
    {
        var site = SignedIn();
        try
        {
            // -3 is the bill_id of the seeded voucher and -2 that of the journal entry; each goes
            // to its own list and print page.
            foreach (var (list, print, billId) in new[] { ("report_docs", "print_doc", -3), ("report_daily", "print_daily", -2) })
            {
                string note = $"طباعة {Tag} {billId}";
                Db.Exec($@"insert into transactions(p_id,p_amount,p_ref_no,p_remarks,cus_id,out,""in"",curr_id,p_curr_id,bill_id,tr_type,cash_id,date_,p_date,user_id,r_user_id,comp_id)
                    select coalesce(max(p_id),0)+1,5,1,'{note}',-3,5,1,0,0,{billId},5,-3,'2024-01-13','2024-01-13',1,1,1 from transactions");
                var page = site.Get($"pages/{list}.aspx");
                // The row is found by the tagged note, since p_id is only max+1 and not known
                // ahead.
                string g = Grid(page), vi = page.Document.QuerySelectorAll("tr[data-vi]").First(r => r.TextContent.Contains(note)).GetAttribute("data-vi");
                Assert.Contains($"\"cp_redirect_url\":\"{print}.aspx\"", site.PostBack(page, g, "TOOLBAR|Print", new Dictionary<string, string> { [g] = vi }).Html);
                // The first GET returns the PDF and the second does not, so the print number lasts
                // for one request.
                Assert.Equal("application/pdf", site.Get($"pages/{print}.aspx").ContentType);
                Assert.NotEqual("application/pdf", site.Get($"pages/{print}.aspx").ContentType);
            }
        }
        finally { Db.Exec($"delete from transactions where p_remarks like 'طباعة {Tag} %'"); }
    }

}
