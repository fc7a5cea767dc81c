/*
 * Exercises the price-offer pages end to end through the Site helper and direct SQL. Helpers
 * insert an item with a piece unit and a box unit. When a test needs a stored offer, they also
 * insert a bills2 header with one bill_transactions2 line. Each test then signs in, reaches
 * add_offer.aspx from the report_offer.aspx grid, and sends grid and callback-panel postbacks.
 * Results are checked in the returned HTML, in the items_temp rows where the editor stages lines,
 * and in the stored tables. A class-wide tag keeps names, remarks and the walk-in customer unique
 * to one run, so queries pick out only this run's rows.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Brinovel.Tests;

// Price offers (quotations): the offer editor, its page methods, the offers list and the offer print.
public class OffersTests
{
    /// <summary>
    /// Six hex characters of a fresh GUID, made once per run and shared by every test in the class;
    /// it goes into item names, the unit name, offer remarks and the walk-in customer name, so SQL
    /// filters and page-text checks match only this run's rows.
    /// </summary>
    static readonly string Tag = Guid.NewGuid().ToString("N")[..6];
    /// <summary>
    /// One box unit for the whole run: NewItem inserts it only when the name is absent, so every
    /// item of the run links to the same units row.
    /// </summary>
    static readonly string Carton = "علبة " + Tag;

    /// <summary>
    /// Waits for the schema before the first request, then signs in on a new Site with Login's
    /// default credentials.
    /// </summary>
    static Site SignedIn()
    {
        Db.WaitForSchema();
        var site = new Site();
        site.Login();
        return site;
    }

    static int Id(string sql) => Convert.ToInt32(Db.Scalar(sql));

    // An item sold by the piece (price 5) and by the box of 6.
    static int NewItem(string name)
    {
        // The barcode is 'OF' plus the md5 of the name, so distinct names give distinct barcodes;
        // the page-method test reads it back to look the item up by barcode.
        int id = Id($"insert into items(name, barcode, comp_id, o_br_id) values('{name}', 'OF' || md5('{name}'), 1, 1) returning id");
        // Guarded insert: without the not-exists check, a second NewItem in the same run would add
        // a second unit with this name, and the subselect in the next statement would return two
        // rows and fail.
        Db.Exec($"insert into units(name, code) select '{Carton}', 'BX' where not exists (select 1 from units where name='{Carton}')");
        // u_val 6 makes the box worth six base units; with the base price of 5 set just below, the
        // box price comes out as 6 × 5 = 30, the figure the editor and ProcessRequest_qty are
        // expected to show.
        Db.Exec($"insert into unit_item(item_id, unit_id, u_val) values({id}, (select id from units where name='{Carton}'), 6)");
        Db.Scalar($"select update_item_base_price({id}, 'حبة', 0, 5)");
        return id;
    }

    // An offer with one line, written the way bill_save of offer_edit writes it (walk-in customer in param2, price per base unit).
    static int NewOffer(int item, decimal qty, decimal price, int trType = 8)
    {
        // The id is the current maximum plus one, and bill_no2 is the next number within the
        // tr_type and company 1. cus_id stays null while the walk-in name goes into param2, and
        // amount is qty × price (3 × 5 = 15 for the opened offer). trType 8 is what the offers
        // list shows; passing 7 makes a document the list must leave out.
        int id = Id($@"insert into bills2(id,tr_type,date_,amount,discount_id,d_amount,tax_amount,cus_id,tran_status,bill_type,bill_no2,remarks,
            curr_id,br_id,cash_id,is_back,bill_no,comp_id,user_id,param2)
            values((select coalesce(max(id),0)+1 from bills2),{trType},date('2024-04-01'),{qty * price},1,0,0,Null,'2',0,
            (select coalesce(max(bill_no2),0)+1 from bills2 where tr_type={trType} and comp_id=1),'{Tag}',0,1,-3,0,0,1,1,'عميل {Tag}') returning id");
        // One line whose three quantity columns all equal qty, with u_val 1 so the price is per
        // base unit, and tax_id -1 with t_val 0 so no tax enters the total.
        Db.Exec($@"insert into bill_transactions2(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,
            tax_id,t_val,discount_id,d_val) values({id},{item},0,{qty},{qty},{qty},{price},0,'',0,1,0,-1,0,1,0)");
        return id;
    }

    static string Grid(Page page) => page.UniqueId("ASPxGridView1");
    static string Panel(Page page) => page.UniqueId("ASPxCallbackPanel1");
    static string Field(Page page, string id) => page.Value(page.NameOf(id));
    /// <summary>
    /// Maps a row key to its visible index through the data-vi attribute written just before
    /// data-key; when no row carries the key, the failed match yields an empty string, and that is
    /// what gets posted as the focused index.
    /// </summary>
    static string Vi(Page list, int id) => Regex.Match(list.Html, $"data-vi=\"(\\d+)\" data-key=\"{id}\"").Groups[1].Value;
    /// <summary>
    /// Counts staged editor lines; the condition is pasted into the SQL as is, and count(*) comes
    /// back as a 64-bit value, hence the long cast.
    /// </summary>
    static long TempLines(string where) => (long)Db.Scalar($"select count(*) from items_temp where {where}");

    /// <summary>
    /// Each invalid cell is rendered with a red outline and its message in the title attribute;
    /// decoding the HTML lets texts such as name:Not found compare directly.
    /// </summary>
    static List<string> Errors(Page page) => Regex.Matches(page.Html, "title=\"([^\"]*)\" style=\"outline:1px solid red\"")
        .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();

    /// <summary>
    /// One batch-edit save of a single new row (NC 1, fields under N0). item may be an id or free
    /// text, unit is a unit name, and tax defaults to -1, no tax, as in NewOffer's lines.
    /// </summary>
    static Page AddLine(Site site, Page page, string item, string unit, string qty, string price, string tax = "-1")
    {
        string g = Grid(page);
        return site.PostBack(page, g, "UPDATEEDIT", new Dictionary<string, string>
        {
            [g + ":NC"] = "1", [g + ":N0:item_id"] = item, [g + ":N0:unit_id"] = unit, [g + ":N0:qty"] = qty,
            [g + ":N0:item_price"] = price, [g + ":N0:tax_id"] = tax,
        });
    }

    // A new offer as the list's New button starts it.
    static Page NewOfferPage(Site site)
    {
        var list = site.Get("pages/report_offer.aspx");
        // The toolbar New command on the list grid is what lands on add_offer.aspx; the asserts
        // fail the test if it errors or ends elsewhere.
        var page = site.PostBack(list, Grid(list), "TOOLBAR|New");
        page.AssertNoError();
        Assert.EndsWith("/pages/add_offer.aspx", page.Uri.AbsolutePath);
        return page;
    }

    [Fact]
    public void OfferTakesLinesWithTotalsAndDiscountAndItsSaveEndsOnTheLicencePage()
    {
        var site = SignedIn();
        int item = NewItem("عرض " + Tag);
        var page = NewOfferPage(site);
        Assert.Contains("عرض سعر", page.Html);
        // A new offer shows as its number the next bill_no2 for tr_type 8 in company 1, computed
        // with the same expression NewOffer uses.
        Assert.Equal(Db.Scalar("select coalesce(max(bill_no2),0)+1 from bills2 where tr_type=8 and comp_id=1").ToString(), Field(page, "doc_ref_no"));
        page = AddLine(site, page, item.ToString(), Carton, "2", "30", "1");
        page.AssertNoError();
        Assert.Empty(Errors(page));
        // The staged line keeps qty in boxes but the price per base unit: 30 / 6 = 5, with u_val 6
        // and a tax of 9 on 2 × 30 = 60, so the net reads 60 + 9 = 69.
        Assert.Equal(1, TempLines($"item_id={item} and qty=2 and price=5 and u_val=6 and t_val=9 and tax_id=1"));
        Assert.Contains("الصافي  =  69", page.Text());

        page = AddLine(site, page, item.ToString(), "حبة", "4", "5");
        // A fresh currency, so the check below can tell that the header's currency was copied onto
        // every staged line.
        int currency = Id($"insert into currency(name, code) values('عملة {Tag}', 'O{Tag}') returning id");
        var discount = new Dictionary<string, string>
            { [page.NameOf("$discount")] = "10", [page.NameOf("discount_type")] = "1", [page.NameOf("curr")] = currency.ToString() };
        // Panel callback 2 applies the header fields to the staged lines; the discount of 10 then
        // appears as d_val 5 on each of the two lines.
        page = site.PostBack(page, Panel(page), "2", discount);
        Assert.Equal(2, TempLines($"item_id={item} and d_val=5 and discount_id=1 and curr_id={currency}"));
        Assert.Contains("الصافي  =  79", page.Text());   // 60 + 20 + 9 tax - 10

        // Counts every stored offer header before save callback 1; the count must be the same
        // afterwards.
        long offers = (long)Db.Scalar("select count(*) from bills2");
        page = site.PostBack(page, Panel(page), "1");
        Assert.EndsWith("/pages/contact_us.aspx", page.Uri.AbsolutePath);
        // The save ends on contact_us.aspx and stores nothing, so the header count matches the
        // earlier one.
        Assert.Equal(offers, (long)Db.Scalar("select count(*) from bills2"));
    }

    [Fact]
    public void PageMethodsFindTheItemAndGiveItsUnitsAndOfferPrice()
    {
        var site = SignedIn();
        int item = NewItem("سعر " + Tag);
        NewOfferPage(site);
        JsonElement Call(string method, object args) => site.PageMethod("pages/add_offer.aspx", method, args);
        // Looks the item up by the barcode NewItem derived; the answer is an array whose first
        // element is the id as a string, while an unknown name gives JSON null.
        var found = Call("ProcessRequest_item_id", new { item_name_ = Db.Scalar($"select barcode from items where id={item}").ToString() });
        Assert.Equal(item.ToString(), found[0].GetString());
        Assert.Equal(JsonValueKind.Null, Call("ProcessRequest_item_id", new { item_name_ = "لا يوجد " + Tag }).ValueKind);
        var units = Call("ProcessRequest_units", new { item_id_ = item });
        // Units come back in a fixed order: the piece unit first, then the box.
        Assert.Equal(new[] { "حبة", Carton }, units.EnumerateArray().Select(u => u.GetProperty("name").GetString()));
        // Price asked for the box on tr_type 8: 6 base units × 5 = 30.
        var price = Call("ProcessRequest_qty", new { item_id_ = item.ToString(), unit_name_ = Carton, curr_name_ = "0", tr_type_ = "8", is_back_ = false, branch_id_ = "1", b_tr_id = "0" });
        Assert.Equal("30", price[0].GetString());   // sale price of a box of 6
    }

    // Opens an offer from the list as the user does (double click = custom callback 1 on the focused row).
    static Page Open(Site site, int id)
    {
        var list = site.Get("pages/report_offer.aspx");
        // The grid's own form field carries the focused visible index, found from the key with Vi,
        // so callback 1 opens that row.
        var page = site.PostBack(list, Grid(list), "CUSTOMCALLBACK|1", new Dictionary<string, string> { [Grid(list)] = Vi(list, id) });
        page.AssertNoError();
        Assert.EndsWith("/pages/add_offer.aspx", page.Uri.AbsolutePath);
        return page;
    }

    [Fact]
    public void OpenedOfferShowsItsDataAndDeleteEndsOnTheLicencePageWhilePrintOpensThePrint()
    {
        var site = SignedIn();
        int item = NewItem("فتح " + Tag);
        int offer = NewOffer(item, 3, 5);
        var page = Open(site, offer);
        Assert.Equal(offer.ToString(), Field(page, "tr_id"));
        Assert.Equal("عميل " + Tag, Field(page, "cus_name"));
        Assert.Equal(Tag, Field(page, "remarks"));
        Assert.Equal(item.ToString(), page.Cell(Grid(page) + ":B0:item_id"));
        // The one stored line of 3 × 5, shown with four decimals.
        Assert.Equal("15.0000", page.Cell(Grid(page) + ":B0:item_total"));
        // Opening an offer copies its lines into items_temp for editing.
        Assert.Equal(1, TempLines($"item_id={item} and qty=3 and price=5"));

        // Panel callback -1 deletes from the editor; it ends on contact_us.aspx, and the count of
        // 1 shows the offer's line still in bill_transactions2.
        var deleted = site.PostBack(page, Panel(page), "-1");
        Assert.EndsWith("/pages/contact_us.aspx", deleted.Uri.AbsolutePath);
        Assert.Equal(1L, Db.Scalar($"select count(*) from bill_transactions2 where bill_id={offer}"));

        // Reopens because the delete left the editor; callback 5 answers with a redirect flag to
        // print_offer.aspx, which then serves a PDF, checked by its %PDF opening bytes.
        page = Open(site, offer);
        page = site.PostBack(page, Panel(page), "5");
        Assert.Contains("\"cp_redirect\":true,\"cp_redirect_url\":\"print_offer.aspx\"", page.Html);
        var pdf = site.Get("pages/print_offer.aspx");
        Assert.Equal("application/pdf", pdf.ContentType);
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(pdf.Body, 0, 4));
    }

    [Fact]
    public void OffersListShowsOnlyOffersOpensExportsPrintsAndDeletes()
    {
        var site = SignedIn();
        int item = NewItem("قائمة " + Tag);
        // Two offers and one tr_type 7 document for the same item: the list must show both offers
        // and not the third document.
        int offer = NewOffer(item, 2, 5), other = NewOffer(item, 1, 5), count = NewOffer(item, 1, 5, 7);
        var list = site.Get("pages/report_offer.aspx");
        list.AssertNoError();
        Assert.Contains($"data-key=\"{offer}\"", list.Html);
        Assert.DoesNotContain($"data-key=\"{count}\"", list.Html);
        Assert.Contains("عميل " + Tag, list.Text());

        string g = Grid(list), vi = Vi(list, offer);
        // Toolbar exports act on the list with the offer focused; only the content type of each
        // response is checked.
        var export = site.PostBack(list, g, "TOOLBAR|ExportToXLSX", new Dictionary<string, string> { [g] = vi });
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", export.ContentType);
        export = site.PostBack(list, g, "TOOLBAR|ExportToPDF", new Dictionary<string, string> { [g] = vi });
        Assert.Equal("application/pdf", export.ContentType);
        // Edit opens the focused offer, which shows in the editor's tr_id field.
        var opened = site.PostBack(list, g, "TOOLBAR|Edit", new Dictionary<string, string> { [g] = vi });
        Assert.Equal(offer.ToString(), Field(opened, "tr_id"));
        var printed = site.PostBack(list, g, "TOOLBAR|Print", new Dictionary<string, string> { [g] = Vi(list, other) });
        Assert.Contains("\"cp_redirect_url\":\"print_offer.aspx\"", printed.Html);
        // Print on the other offer makes it the editor's current offer, so a plain GET of
        // add_offer.aspx shows its id.
        Assert.Equal(other.ToString(), Field(site.Get("pages/add_offer.aspx"), "tr_id"));   // the print's offer is the current one

        // DELETEROW carries the visible index in the argument and also as the focused row; the
        // offer's header and lines must both be gone while the other offer stays listed.
        list = site.PostBack(list, g, "DELETEROW|" + vi, new Dictionary<string, string> { [g] = vi });
        list.AssertNoError();
        Assert.Equal(0L, Db.Scalar($"select count(*) from bills2 where id={offer}"));
        Assert.Equal(0L, Db.Scalar($"select count(*) from bill_transactions2 where bill_id={offer}"));
        Assert.DoesNotContain($"data-key=\"{offer}\"", list.Html);
        Assert.Contains($"data-key=\"{other}\"", list.Html);
    }

    [Fact]
    public void OfferListDeleteNeedsTheDeletePrivilege()
    {
        Db.WaitForSchema();
        int offer = NewOffer(NewItem("صلاحية " + Tag), 1, 5);
        string user = "t9_" + Tag;
        // Creates a login whose role holds the privileges this filter selects; the role id is kept
        // for DropUser in the finally block, so the user is removed even when an assert fails.
        int role = Db.User(user, "page_id=13 and priv_id<>4");
        try
        {
            var site = new Site();
            site.Login(user, "pw");
            var list = site.Get("pages/report_offer.aspx");
            string g = Grid(list), vi = Vi(list, offer);
            // The delete is expected to be refused quietly: no error page, and the offer's header
            // and line both still stored.
            list = site.PostBack(list, g, "DELETEROW|" + vi, new Dictionary<string, string> { [g] = vi });
            list.AssertNoError();
            Assert.Equal(1L, Db.Scalar($"select count(*) from bills2 where id={offer}"));
            Assert.Equal(1L, Db.Scalar($"select count(*) from bill_transactions2 where bill_id={offer}"));
        }
        finally { Db.DropUser(user, role); }
    }

    [Fact]
    public void EmptyOffersListIgnoresEditAndPrint()
    {
        Db.WaitForSchema();
        string user = "t9e_" + Tag;
        // A new company and branch with no documents give this user an empty offers list.
        int comp = Id($"insert into companies(name) values('{user}') returning id");
        int br = Id($"insert into branches(name, comp_id) values('{user}', {comp}) returning id");
        int role = Db.User(user, "page_id=13", br, comp);
        try
        {
            var site = new Site();
            site.Login(user, "pw");
            var list = site.Get("pages/report_offer.aspx");
            Assert.Empty(list.Document.QuerySelectorAll("tr[data-vi]"));
            // Edit, Print and the double-click callback on a list with no rows must each answer
            // without an error page.
            foreach (var arg in new[] { "TOOLBAR|Edit", "TOOLBAR|Print", "CUSTOMCALLBACK|1" })
                site.PostBack(list, Grid(list), arg).AssertNoError();
        }
        finally
        {
            Db.DropUser(user, role);
            // Removes the branch and any customers of the new company before the company row
            // itself.
            Db.Exec($"delete from branches where id={br}; delete from customers where comp_id={comp}; delete from companies where id={comp}");
        }
    }

    // Lines go by their key (the stand-in grid, unlike DevExpress, also has the key among a deleted row's values).
    [Fact]
    public void LinesDeletedInTheEditorGridLeaveIt()
    {
        var site = SignedIn();
        int item = NewItem("حذف سطر " + Tag);
        var page = AddLine(site, NewOfferPage(site), item.ToString(), "حبة", "1", "5");
        page = AddLine(site, page, item.ToString(), "حبة", "2", "5");
        Assert.Equal(2, TempLines($"item_id={item}"));
        string g = Grid(page);
        // D0 marks the row at visible index 0 as deleted in a batch save; the qty 1 line, added
        // first, is the one that leaves items_temp.
        page = site.PostBack(page, g, "UPDATEEDIT", new Dictionary<string, string> { [g + ":D0"] = "1" });   // batch delete
        page.AssertNoError();
        Assert.Equal(0, TempLines($"item_id={item} and qty=1"));
        // The qty 2 line now sits at index 0, and the row's delete button removes it too, leaving
        // no staged line for the item.
        page = site.PostBack(page, g, "DELETEROW|0");   // the row's delete button
        page.AssertNoError();
        Assert.Equal(0, TempLines($"item_id={item}"));
    }

    [Fact]
    public void LineWithAnUnknownItemIsRefusedAndOffersTheNewItemPopup()
    {
        var site = SignedIn();
        var page = NewOfferPage(site);
        string name = "صنف غير موجود " + Tag;
        // Counts all staged lines before the refused add; the count must be unchanged after it.
        long lines = TempLines("true");
        var refused = AddLine(site, page, name, "حبة", "1", "5");
        // Unknown item text is refused with the typed name followed by :Not found.
        Assert.Contains(name + ":Not found", Errors(refused));
        // The callback sets cpAddAccount and cpCusName, so the page's script can open the new item
        // popup with the typed name.
        Assert.Contains($"\"cpAddAccount\":true,\"cpCusName\":\"{name}\"", refused.Html);   // the page opens the new item popup with it
        Assert.Equal(lines, TempLines("true"));

        // An empty item field is refused with *Required instead.
        var missing = AddLine(site, page, "", "حبة", "1", "5");
        Assert.Contains("*Required", Errors(missing));
    }
}
