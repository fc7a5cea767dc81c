/*
 * Exercises the sales and purchase bill editor, the bills list, bill printing and receipt printing
 * by driving the pages through Site and checking both the HTML and the tables. Tests share one
 * static Tag, a random six-character suffix that goes into the carton unit's name, the item names
 * and the remarks of bills made by NewBill, so one run's rows can be told apart. Fixture rows are
 * written straight into items, units, bills and bill_transactions, while lines committed in the
 * editor are checked in items_temp. Settings in sys_conf are switched with Setting and put back in
 * a finally block right after the page that reads them has loaded.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Brinovel.Tests;

// Sales and purchase bills (editor, rules, returns, popups), the bills list, the bill print and the receipt.
public class BillsTests
{
    /// <summary>
    /// Static, so all tests in one run share the same suffix.
    /// </summary>
    static readonly string Tag = Guid.NewGuid().ToString("N")[..6];
    /// <summary>
    /// Created on first use by NewItem's insert-if-missing, then reused by every item of the run.
    /// </summary>
    static readonly string Carton = "كرتون " + Tag;

    static Site SignedIn()
    {
        Db.WaitForSchema();
        var site = new Site();
        site.Login();
        return site;
    }

    /// <summary>
    /// Convert.ToInt32 accepts whichever numeric type Scalar returns and throws if the value does
    /// not fit in an int.
    /// </summary>
    static int Id(string sql) => Convert.ToInt32(Db.Scalar(sql));

    // An item sold by the piece (base unit حبة, price 5) and by the carton of 12, with 10 pieces of opening stock at cost 2.
    static int NewItem(string name)
    {
        // The barcode is "BC" plus the md5 of the name, so each distinct name gets its own
        // barcode, which the page-method test looks up.
        int id = Id($"insert into items(name, barcode, comp_id, o_br_id, o_qty, o_cost, o_date) values('{name}', 'BC' || md5('{name}'), 1, 1, 10, 2, '2024-01-01') returning id");
        // The unit is inserted only when no unit of that name exists, so all items of a run share
        // one carton unit.
        Db.Exec($"insert into units(name, code) select '{Carton}', 'CT' where not exists (select 1 from units where name='{Carton}')");
        // u_val 12 makes one carton worth 12 base units.
        Db.Exec($"insert into unit_item(item_id, unit_id, u_val) values({id}, (select id from units where name='{Carton}'), 12)");
        // The database function sets the base unit's sale price to 5; its result is only read to
        // run it.
        Db.Scalar($"select update_item_base_price({id}, 'حبة', 0, 5)");
        return id;
    }

    // A bill with one line, written the way bill_save writes it (prices per base unit, no tax or discount).
    static int NewBill(int trType, int billType, int item, decimal qty, decimal price, string cusId = "Null")
    {
        // The id and bill_no2 are computed inside the insert as the next free values (bill_no2 per
        // tr_type in company 1), and the amount is qty × price. param2 holds the name that an
        // opened bill shows as its customer.
        int id = Id($@"insert into bills(id,tr_type,date_,due_date,amount,discount_id,d_amount,tax_amount,cus_id,tran_status,bill_type,bill_no2,remarks,
            curr_id,br_id,cash_id,is_back,bill_no,comp_id,user_id,r_user_id,param2,time_)
            values((select coalesce(max(id),0)+1 from bills),{trType},date('2024-03-01'),date('2024-03-01'),{qty * price},1,0,0,{cusId},'2',{billType},
            (select coalesce(max(bill_no2),0)+1 from bills where tr_type={trType} and comp_id=1),'{Tag}',0,1,-3,0,0,1,1,1,'زبون {Tag}',
            to_char(current_timestamp,'HH24:MI:SS')) returning id");
        // Purchases (tr_type 2) keep the price in cost_price, other types in sls_u_price; qty,
        // qty_t and qty_pr all get the same quantity, and u_val 1 keeps the line in base units.
        Db.Exec($@"insert into bill_transactions(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,{(trType == 2 ? "cost_price" : "sls_u_price")},curr_id,remark,
            unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val) values({id},{item},0,{qty},{qty},{qty},{price},0,'',0,1,0,-1,0,1,0)");
        return id;
    }

    /// <summary>
    /// The grid takes batch edits; the callback panel takes numeric arguments that run the page's
    /// commands (save, discount, paid amount, return, and others the tests use).
    /// </summary>
    static string Grid(Page page) => page.UniqueId("ASPxGridView1");
    static string Panel(Page page) => page.UniqueId("ASPxCallbackPanel1");

    // Enters one new line in the batch grid and commits it (the grid's update).
    static Page AddLine(Site site, Page page, int item, string unit, string qty, string price, string tax = "-1")
    {
        // NC is the number of new rows and N0 the first new row; the unit is posted by its name,
        // and the tax defaults to -1, the same value NewBill writes for a line without tax.
        string g = Grid(page);
        return site.PostBack(page, g, "UPDATEEDIT", new Dictionary<string, string>
        {
            [g + ":NC"] = "1", [g + ":N0:item_id"] = item.ToString(), [g + ":N0:unit_id"] = unit, [g + ":N0:qty"] = qty,
            [g + ":N0:item_price"] = price, [g + ":N0:tax_id"] = tax,
        });
    }

    /// <summary>
    /// Collects the title of every element the page outlines in red, HTML-decoded; the tests read
    /// these titles as the grid's validation messages, so an empty list means the line was
    /// accepted.
    /// </summary>
    static List<string> Errors(Page page) => Regex.Matches(page.Html, "title=\"([^\"]*)\" style=\"outline:1px solid red\"")
        .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();

    /// <summary>
    /// B&lt;vi&gt; addresses a saved row by its visible index, as N&lt;i&gt; does a new one; the
    /// menu-link test relies on this giving null when the page has no such row.
    /// </summary>
    static string Cell(Page page, int vi, string field) => page.Cell(Grid(page) + ":B" + vi + ":" + field);

    static string Field(Page page, string id) => page.Value(page.NameOf(id));

    /// <summary>
    /// A popup counts as shown only when its state field holds exactly "1".
    /// </summary>
    static bool PopupShown(Page page, string id) => page.Value(page.NameOf(id)) == "1";

    // Opens a bill from the bills list as the user does (double click = custom callback 1 on the focused row).
    static Page Open(Site site, int t, int id)
    {
        var list = site.Get($"pages/report_bills.aspx?t={t}");
        // The bill's visible index is taken from the row whose data-key is its id; the grid field
        // carries it as the focused row for CUSTOMCALLBACK|1, which must open the editor for the
        // same type.
        string vi = Regex.Match(list.Html, $"data-vi=\"(\\d+)\" data-key=\"{id}\"").Groups[1].Value;
        var page = site.PostBack(list, Grid(list), "CUSTOMCALLBACK|1", new Dictionary<string, string> { [Grid(list)] = vi });
        page.AssertNoError();
        Assert.EndsWith($"/pages/add_bill.aspx?t={t}", page.Uri.ToString());
        return page;
    }

    /// <summary>
    /// Counts items_temp rows matching the filter; the cast requires count(*) to arrive as a long.
    /// </summary>
    static long TempLines(string where) => (long)Db.Scalar($"select count(*) from items_temp where {where}");

    // Sets a setting and gives back its old value.
    static string Setting(int id, string value)
    {
        // A missing setting reads as the empty string; the update then changes no row, and
        // restoring it writes to no row either.
        string old = Db.Scalar($"select value_ from sys_conf where id={id}")?.ToString() ?? "";
        Db.Exec($"update sys_conf set value_='{value}' where id={id}");
        return old;
    }

    [Fact]
    public void SaleBillTakesLinesWithTotalsAndItsSaveEndsOnTheLicencePage()
    {
        var site = SignedIn();
        int item = NewItem("بيع " + Tag);
        var page = site.Get("pages/add_bill.aspx?t=1&id=0");
        page.AssertNoError();
        Assert.Contains("فاتورة بيع", page.Html);
        Assert.Equal("1", Field(page, "ASPxRadioButtonList2"));   // setting 17: cash by default
        Thread.Sleep(1000);   // the page reads the stock in the background
        // Half a carton at 60 per carton with tax 1 is kept per base unit: qty 0.5, price 5 (60 /
        // 12), u_val 12 and tax 4.5.
        page = AddLine(site, page, item, Carton, "0.5", "60", "1");
        page.AssertNoError();
        Assert.Empty(Errors(page));
        Assert.Equal(1, TempLines($"item_id={item} and qty=0.5 and price=5 and u_val=12 and t_val=4.5 and tax_id=1"));
        // The net 34.5 is 0.5 × 60 = 30 plus the 4.5 tax.
        Assert.Contains("الصافي  =  34.5", page.Text());

        // Saving through panel argument 1 ends on the licence page, and the unchanged bill count
        // shows that no bill was stored.
        long bills = (long)Db.Scalar("select count(*) from bills");
        page = site.PostBack(page, Panel(page), "1");
        Assert.EndsWith("/pages/contact_us.aspx", page.Uri.AbsolutePath);
        Assert.Equal(bills, (long)Db.Scalar("select count(*) from bills"));
    }

    [Fact]
    public void DiscountIsSpreadOverTheLinesAndThePaidAmountShowsTheChange()
    {
        var site = SignedIn();
        int item = NewItem("خصم " + Tag);
        var page = site.Get("pages/add_bill.aspx?t=2&id=0");
        // On a purchase bill: 2 pieces at 5 make 10 and one carton at 24 makes 24, 34 in all.
        page = AddLine(site, page, item, "حبة", "2", "5");
        page = AddLine(site, page, item, Carton, "1", "24");
        var discount = new Dictionary<string, string> { [page.NameOf("$discount")] = "10", [page.NameOf("discount_type")] = "1" };
        page = site.PostBack(page, Panel(page), "2", discount);
        // Discount type 1 is an amount split equally: each of the two lines gets 5 of the 10.
        Assert.Equal(2, TempLines($"item_id={item} and d_val=5 and discount_id=1"));
        Assert.Contains("الخصم   =  10", page.Text());
        // The net is 34 - 10 = 24.
        Assert.Contains("الصافي  =  24", page.Text());

        discount[page.NameOf("discount_type")] = "0";   // percent of each line
        page = site.PostBack(page, Panel(page), "2", discount);
        // Type 0 takes 10 percent of each line: 1 from the line worth 10 and 2.4 from the line
        // worth 24.
        Assert.Equal(1, TempLines($"item_id={item} and d_val=1"));
        Assert.Equal(1, TempLines($"item_id={item} and round(d_val, 4)=2.4"));

        // Panel argument 12 posts the paid amount.
        page = site.PostBack(page, Panel(page), "12", new Dictionary<string, string> { [page.NameOf("p_amount")] = "40" });
        Assert.Contains("الباقي : 9", page.Text());   // net 34 - 3 (rounded discount) = 31
        page = site.PostBack(page, Panel(page), "12", new Dictionary<string, string> { [page.NameOf("p_amount")] = "20" });
        // A paid amount below the bill's net brings the shortfall message.
        Assert.Contains("المبلغ المدفوع أقل من قيمة الفاتورة", page.Text());
    }

    [Fact]
    public void SalePriceIsRememberedOnlyWhileTheSettingsLetItBeEdited()
    {
        var site = SignedIn();
        int item = NewItem("سعر " + Tag);
        var page = site.Get("pages/add_bill.aspx?t=1&id=0");
        Thread.Sleep(1000);
        // Half a carton at 72 is accepted while prices are editable, and the item's stored sale
        // price becomes 6 (72 / 12).
        Assert.Empty(Errors(AddLine(site, page, item, Carton, "0.5", "72")));
        Assert.Equal(6m, Db.Scalar($"select sls_u_price from item_price where item_id={item}"));

        // Setting 15 is changed only while the page loads and is restored at once.
        string old = Setting(15, "0");
        try { page = site.Get("pages/add_bill.aspx?t=1&id=0"); }
        finally { Setting(15, old); }
        Assert.DoesNotContain("DXBatch_item_price", page.Html);   // the price cannot be typed,
        Assert.True(page.Fields().ContainsKey(Grid(page) + ":N#:item_price"));   // but the page sets it in the new line
        Thread.Sleep(1000);
        // The line is accepted at the price 8 set by the page.
        Assert.Empty(Errors(AddLine(site, page, item, "حبة", "1", "8")));
        Assert.Equal(1, TempLines($"item_id={item} and price=8"));
        // The stored sale price stays 6, so a price that could not be typed is not written back.
        Assert.Equal(6m, Db.Scalar($"select sls_u_price from item_price where item_id={item}"));
    }

    [Fact]
    public void OpenedPurchaseBillShowsItsDataAndDeleteOrPrintEndOnTheLicencePage()
    {
        var site = SignedIn();
        int item = NewItem("شراء " + Tag);
        // A cash purchase of 4 pieces at 2.5, which the grid shows as a total of 10.0000.
        int bill = NewBill(2, 1, item, 4, 2.5m);
        // Each of the three panel commands is tried on a freshly opened copy of the bill, and each
        // must end on the licence page.
        foreach (string command in new[] { "-1", "13", "5" })
        {
            var page = Open(site, 2, bill);
            Assert.Contains("فاتورة شراء", page.Html);
            Assert.Contains("المورد", page.Html);
            Assert.Equal(bill.ToString(), Field(page, "tr_id"));
            Assert.Equal("زبون " + Tag, Field(page, "cus_name"));
            Assert.Equal(item.ToString(), Cell(page, 0, "item_id"));
            Assert.Equal("10.0000", Cell(page, 0, "item_total"));
            page = site.PostBack(page, Panel(page), command);
            Assert.EndsWith("/pages/contact_us.aspx", page.Uri.AbsolutePath);
        }
        // The bill's single line is still there after all three commands.
        Assert.Equal(1L, Db.Scalar($"select count(*) from bill_transactions where bill_id={bill}"));
    }

    [Fact]
    public void MenuLinkOpensABlankBillAfterAnOpenedOne()
    {
        var site = SignedIn();
        int bill = NewBill(1, 1, NewItem("قائمة جديدة " + Tag), 1, 5);
        Assert.Equal(bill.ToString(), Field(Open(site, 1, bill), "tr_id"));
        // Follows the sales bill link of the home page's menu rather than building the URL.
        var link = site.Get("Default.aspx").Document.QuerySelectorAll("a").First(a => a.TextContent.Trim() == "فاتورة بيع");
        var page = site.Get(link.GetAttribute("href"));
        // The blank bill must not carry the bill opened just before: another tr_id and no first
        // row.
        Assert.NotEqual(bill.ToString(), Field(page, "tr_id"));
        Assert.Null(Cell(page, 0, "item_id"));
    }

    [Fact]
    public void PageMethodsFindTheItemByBarcodeAndGiveItsUnitsPriceAndStock()
    {
        var site = SignedIn();
        int item = NewItem("باركود " + Tag);
        site.Get("pages/add_bill.aspx?t=1&id=0").AssertNoError();
        Thread.Sleep(1000);
        // Calls a page method of add_bill.aspx by name with the anonymous object as its arguments
        // and returns the JSON answer.
        JsonElement Call(string method, object args) => site.PageMethod("pages/add_bill.aspx", method, args);
        // A barcode lookup answers with an array whose first element is the item id; an unknown
        // name gives JSON null.
        var found = Call("ProcessRequest_item_id", new { item_name_ = Db.Scalar($"select barcode from items where id={item}").ToString() });
        Assert.Equal(item.ToString(), found[0].GetString());
        Assert.Equal(JsonValueKind.Null, Call("ProcessRequest_item_id", new { item_name_ = "لا يوجد " + Tag }).ValueKind);
        var units = Call("ProcessRequest_units", new { item_id_ = item });
        // Units are listed with the base unit first, then the carton.
        Assert.Equal(new[] { "حبة", Carton }, units.EnumerateArray().Select(u => u.GetProperty("name").GetString()));
        // The answer is per carton: price 5 × 12 = 60, stock 10 / 12 ≈ 0.833 and cost 2 × 12 = 24.
        var qty = Call("ProcessRequest_qty", new { item_id_ = item.ToString(), unit_name_ = Carton, curr_name_ = "0", tr_type_ = "1", is_back_ = false, branch_id_ = "1", b_tr_id = "0" });
        Assert.Equal("60", qty[0].GetString());                      // sale price of a carton
        Assert.StartsWith("0.833", qty[1].GetString());              // 10 pieces in stock
        Assert.Equal("24", qty[2].GetString());                      // purchase price: the cost
    }

    [Fact]
    public void SaleLinesAreCheckedAgainstStockAndCostButPurchasesAreNot()
    {
        var site = SignedIn();
        int item = NewItem("رصيد " + Tag);
        var page = site.Get("pages/add_bill.aspx?t=1&id=0");
        Thread.Sleep(1000);
        // 11 pieces against the opening stock of 10 are refused, and nothing reaches items_temp.
        var refused = AddLine(site, page, item, "حبة", "11", "5");
        Assert.Contains("الكمية المتاحة : 10", Errors(refused));
        Assert.Equal(0, TempLines($"item_id={item}"));

        // Rebuilds the cost data through the two database functions, in this order, before the
        // page is loaded with setting 13 switched.
        Db.Scalar("select recreate_items_cost_calc_2()");
        Db.Scalar("select recreate_items_cost_calc_1()");
        string old = Setting(13, "0");
        try { page = site.Get("pages/add_bill.aspx?t=1&id=0"); }
        finally { Setting(13, old); }
        Thread.Sleep(1000);
        // With setting 13 at 0 during the load, a sale below the cost of 2 is refused while one at
        // the cost is accepted.
        Assert.Contains("سعر التكلفة : 2", Errors(AddLine(site, page, item, "حبة", "1", "1.5")));
        Assert.Empty(Errors(AddLine(site, page, item, "حبة", "1", "2")));

        page = site.Get("pages/add_bill.aspx?t=2&id=0");
        // On a purchase, 50 pieces at 1, above the stock and below the cost, are accepted.
        Assert.Empty(Errors(AddLine(site, page, item, "حبة", "50", "1")));
        Assert.Equal(1, TempLines($"item_id={item} and qty=50"));
    }

    [Fact]
    public void ReturnOfAnOpenedBillKeepsItsLinesUpToTheSoldQuantity()
    {
        var site = SignedIn();
        int item = NewItem("مرتجع " + Tag);
        int bill = NewBill(1, 1, item, 2, 5);
        var page = Open(site, 1, bill);
        string number = Db.Scalar($"select bill_no2 from bills where id={bill}").ToString();
        // Panel argument 6 with the return box ticked turns the opened bill into a return of it.
        page = site.PostBack(page, Panel(page), "6", new Dictionary<string, string> { [page.NameOf("chk_is_back")] = "on" });
        page.AssertNoError();
        // The remarks name the original bill number, and hf_b_tr_id holds the original id as a
        // JSON cbVal.
        Assert.Equal("مرتجع للفاتورة# " + number, Field(page, "remarks"));
        Assert.Equal($"{{\"cbVal\":\"{bill}\"}}", Field(page, "hf_b_tr_id"));
        Assert.Equal($"{{\"cbVal\":\"1\"}}", Field(page, "hf_opt"));   // a new document
        Assert.Contains("إرجاع", page.Html);                            // the selection column, with its editor,
        Assert.Contains("DXBatch_selected", page.Html);
        // The header texts are collected so the total column's index can address the same column
        // in the footer.
        var headers = page.Document.QuerySelectorAll("[id$=ASPxGridView1] tr.dxgv-header th").Select(th => th.TextContent).ToList();
        Assert.StartsWith("الإجمالي=", page.Document.QuerySelectorAll("[id$=ASPxGridView1] tr.dxgv-footer td")[headers.IndexOf("الإجمالي")].TextContent);   // and the footer in step
        // The return opens with the sold quantity, 2.
        Assert.Equal("2", Cell(page, 0, "qty"));
        Thread.Sleep(1000);   // quantities still returnable, read in the background

        string g = Grid(page);
        // B0 is the saved row; 3 exceeds the 2 sold and is refused.
        var refused = site.PostBack(page, g, "UPDATEEDIT", new Dictionary<string, string> { [g + ":B0:qty"] = "3" });
        Assert.Contains("الكمية المتاحة : 2", Errors(refused));
        // 1 is accepted and reaches items_temp.
        page = site.PostBack(page, g, "UPDATEEDIT", new Dictionary<string, string> { [g + ":B0:qty"] = "1" });
        Assert.Empty(Errors(page));
        Assert.Equal(1, TempLines($"item_id={item} and qty=1"));
        page = site.PostBack(page, g, "UPDATEEDIT", new Dictionary<string, string> { [g + ":B0:selected"] = "0" });
        Assert.Equal(0, TempLines($"item_id={item}"));   // an unticked line is dropped from the return

        page = site.PostBack(page, Panel(page), "1");
        Assert.EndsWith("/pages/contact_us.aspx", page.Uri.AbsolutePath);
    }

    [Fact]
    public void RefusedLinesStayPendingWithTheirErrors()
    {
        var site = SignedIn();
        int item = NewItem("معلق " + Tag);
        var page = site.Get("pages/add_bill.aspx?t=1&id=0");
        string g = Grid(page);
        // the save button first commits the lines through the panel (callback 10); a line without an item refuses them all
        page = site.PostBack(page, Panel(page), "10", new Dictionary<string, string>
        {
            [g + ":NC"] = "2", [g + ":N0:item_id"] = item.ToString(), [g + ":N0:unit_id"] = "حبة", [g + ":N0:qty"] = "1", [g + ":N0:item_price"] = "5",
            [g + ":N1:qty"] = "1",
        });
        // The line without an item brings the required message, and the whole batch is kept
        // pending.
        Assert.Contains("*Required", Errors(page));
        // Both new rows are sent back (NC 2) with the first row's item, and nothing reaches
        // items_temp.
        Assert.Equal("2", page.Value(g + ":NC"));
        Assert.Equal(item.ToString(), page.Value(g + ":N0:item_id"));
        Assert.Equal(0, TempLines($"item_id={item}"));
    }

    [Fact]
    public void PopupsAddTheMissingItemAccountRateAndCashAccount()
    {
        var site = SignedIn();
        int item = NewItem("نافذة " + Tag);
        var page = site.Get("pages/add_bill.aspx?t=2&id=0");
        string name = "صنف جديد " + Tag, g = Grid(page);
        // a line whose item is typed by a name that does not exist: the popup opens and the line stays
        page = site.PostBack(page, Panel(page), name, new Dictionary<string, string> { [g + ":NC"] = "1", [g + ":N0:item_id"] = name });
        // The add-item popup opens prefilled with the typed name, and the grid keeps that name in
        // the line.
        Assert.True(PopupShown(page, "add_item$ASPxPopupControl2"));
        Assert.Equal(name, page.Value(g + ":N0:item_id"));
        Assert.Equal(name, Field(page, "add_item$acc_name_add"));
        // Saving the popup with parent 0 creates the item in company 1 with item type 0 and closes
        // the popup.
        page = site.PostBack(page, page.UniqueId("add_item_ASPxCallbackPanel2"), "1", new Dictionary<string, string> { [page.NameOf("add_item$acc_parent_add")] = "0" });
        Assert.Equal(1L, Db.Scalar($"select count(*) from items where name='{name}' and comp_id=1 and item_type_id=0"));
        Assert.False(PopupShown(page, "add_item$ASPxPopupControl2"));

        page = AddLine(site, page, item, "حبة", "1", "2");
        string supplier = "مورد " + Tag;
        // Saving with payment option 2 and an unknown supplier name opens the add-account popup
        // with parent 221 preset.
        page = site.PostBack(page, Panel(page), "1", new Dictionary<string, string> { [page.NameOf("ASPxRadioButtonList2")] = "2", [page.NameOf("cus_name")] = supplier });
        Assert.True(PopupShown(page, "add_account$ASPxPopupControl2"));
        Assert.Equal("221", Field(page, "add_account$acc_parent_add"));
        // Saving the popup creates the supplier under 221 with an account number starting with
        // 221.
        page = site.PostBack(page, page.UniqueId("add_account_ASPxCallbackPanel2"), "1");
        Assert.Equal(1L, Db.Scalar($"select count(*) from customers where name='{supplier}' and comp_id=1 and acc_p_id=221 and acc_no::text like '221%'"));

        // A new currency has no rate yet, so choosing it opens the rate popup with its name.
        int currency = Id($"insert into currency(name, code) values('عملة {Tag}', 'C{Tag}') returning id");
        page = site.PostBack(page, Panel(page), "1", new Dictionary<string, string> { [page.NameOf("curr")] = currency.ToString() });
        Assert.True(PopupShown(page, "add_curr_price$ASPxPopupControl_add_curr"));
        Assert.Equal("عملة " + Tag, Field(page, "add_curr_price$curr_name_"));
        // The entered rate 3.75 is stored for the current date.
        page = site.PostBack(page, page.UniqueId("add_curr_price_ASPxCallbackPanel_add_curr"), "1",
            new Dictionary<string, string> { [page.NameOf("add_curr_price$curr_price_value")] = "3.75" });
        Assert.Equal(3.75m, Db.Scalar($"select price from currency_price where curr_id={currency} and f_date=current_date"));

        string cash = "صندوق " + Tag;
        // The cash-account popup creates the account under 121.
        page = site.PostBack(page, page.UniqueId("add_cash_account_ASPxCallbackPanel_add_cash"), "1",
            new Dictionary<string, string> { [page.NameOf("add_cash_account$account_money")] = cash });
        Assert.Equal(1L, Db.Scalar($"select count(*) from customers where name='{cash}' and comp_id=1 and acc_p_id=121"));
        Assert.Contains(cash, page.Html);   // offered in the list of cash accounts
        // Panel argument 3 with hf holding the account as a JSON cbVal makes it the bill's fund.
        page = site.PostBack(page, Panel(page), "3", new Dictionary<string, string> { [page.NameOf("$hf")] = JsonSerializer.Serialize(new { cbVal = cash }) });
        Assert.Matches($"fund_name\"[^>]*>{cash}<", page.Html);
    }

    [Fact]
    public void BillsListGroupsByTypeOpensExportsAndDeletes()
    {
        var site = SignedIn();
        int item = NewItem("قائمة " + Tag);
        // A cash sale, a credit sale and a purchase; only the two sales may appear in the sales
        // list.
        int cash = NewBill(1, 1, item, 1, 5), credit = NewBill(1, 2, item, 2, 5), purchase = NewBill(2, 1, item, 3, 2);
        var list = site.Get("pages/report_bills.aspx?t=1");
        list.AssertNoError();
        Assert.Contains($"data-key=\"{cash}\"", list.Html);
        Assert.Contains($"data-key=\"{credit}\"", list.Html);
        Assert.DoesNotContain($"data-key=\"{purchase}\"", list.Html);
        // The list is grouped by bill type, with one group header each for cash and credit.
        Assert.Contains("النوع: نقدي", list.Text());
        Assert.Contains("النوع: آجل", list.Text());

        string g = Grid(list), vi = Regex.Match(list.Html, $"data-vi=\"(\\d+)\" data-key=\"{credit}\"").Groups[1].Value;
        // Toolbar commands act on the row whose visible index is posted in the grid's own field.
        var export = site.PostBack(list, g, "TOOLBAR|ExportToXLSX", new Dictionary<string, string> { [g] = vi });
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", export.ContentType);
        var opened = site.PostBack(list, g, "TOOLBAR|Edit", new Dictionary<string, string> { [g] = vi });
        Assert.Equal(credit.ToString(), Field(opened, "tr_id"));
        // The credit bill opens with payment option 2.
        Assert.Equal("2", Field(opened, "ASPxRadioButtonList2"));

        // Deleting the credit bill removes both the bill and its lines and drops it from the list.
        list = site.PostBack(list, g, "DELETEROW|" + vi, new Dictionary<string, string> { [g] = vi });
        list.AssertNoError();
        Assert.Equal(0L, Db.Scalar($"select count(*) from bills where id={credit}"));
        Assert.Equal(0L, Db.Scalar($"select count(*) from bill_transactions where bill_id={credit}"));
        Assert.DoesNotContain($"data-key=\"{credit}\"", list.Html);
    }

    [Fact]
    public void BillsListOpenedWithoutTypeKeepsTheLinesOfABillItDoesNotDelete()
    {
        var site = SignedIn();
        int bill = NewBill(1, 1, NewItem("بلا نوع " + Tag), 1, 5);
        var list = site.Get("pages/report_bills.aspx");   // lists the sales, but its delete asks for type 0
        string g = Grid(list), vi = Regex.Match(list.Html, $"data-vi=\"(\\d+)\" data-key=\"{bill}\"").Groups[1].Value;
        // The delete completes without an error, yet the bill and its line are both kept.
        site.PostBack(list, g, "DELETEROW|" + vi, new Dictionary<string, string> { [g] = vi }).AssertNoError();
        Assert.Equal(1L, Db.Scalar($"select count(*) from bills where id={bill}"));
        Assert.Equal(1L, Db.Scalar($"select count(*) from bill_transactions where bill_id={bill}"));
    }

    /// <summary>
    /// Finds the bill in the sales list and posts the toolbar Print command with it as the focused
    /// row.
    /// </summary>
    static Page Print(Site site, int bill)
    {
        var list = site.Get("pages/report_bills.aspx?t=1");
        string g = Grid(list), vi = Regex.Match(list.Html, $"data-vi=\"(\\d+)\" data-key=\"{bill}\"").Groups[1].Value;
        return site.PostBack(list, g, "TOOLBAR|Print", new Dictionary<string, string> { [g] = vi });
    }

    [Fact]
    public void PrintShowsTheBillReportWithItsQrCode()
    {
        var site = SignedIn();
        int bill = NewBill(1, 1, NewItem("طباعة " + Tag), 2, 5);
        // Setting 18 is set to 1 for the print and restored afterwards.
        string old = Setting(18, "1");
        Page page;
        try { page = Print(site, bill); }
        finally { Setting(18, old); }
        page.AssertNoError();
        // The callback tells the client to redirect to print_bill.aspx.
        Assert.Contains("\"cp_redirect\":true,\"cp_redirect_url\":\"print_bill.aspx\"", page.Html);
        // The QR code image is written to UploadFiles as <bill>_1_bill.png.
        var qr = site.Get($"UploadFiles/{bill}_1_bill.png");
        Assert.Equal("image/png", qr.ContentType);

        var pdf = site.Get("pages/print_bill.aspx");
        Assert.Equal("application/pdf", pdf.ContentType);
        // The print page answers with a PDF, recognised by its %PDF header.
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(pdf.Body, 0, 4));
    }

    [Fact]
    public void ReceiptGoesToThePrinterNamedInTheSettings()
    {
        var site = SignedIn();
        int bill = NewBill(1, 1, NewItem("إيصال " + Tag), 2, 5);
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
        // Only PDFs written after this time count, with one second of slack before the print.
        var before = DateTime.UtcNow.AddSeconds(-1);
        // Settings 10 and 9 are switched to mode 1 and the printer name Receipt for the print
        // only.
        string mode = Setting(10, "1"), printer = Setting(9, "Receipt");
        Page page;
        try { page = Print(site, bill); }
        finally { Setting(10, mode); Setting(9, printer); }
        page.AssertNoError();
        // No redirect is sent, so the job does not go to the browser.
        Assert.DoesNotContain("\"cp_redirect\":true", page.Html);

        // the CUPS PDF printer that stands in for the receipt printer writes the job as a PDF on 80 mm paper
        FileInfo printed = null;
        // Polls up to 60 times, 500 ms apart (about 30 s), for a non-empty PDF newer than before;
        // the sleep sits in the loop's increment, so it also runs once after the successful check.
        for (int i = 0; i < 60 && printed == null; i++, Thread.Sleep(500))
            printed = Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles("*.pdf").FirstOrDefault(f => f.LastWriteTimeUtc > before && f.Length > 0) : null;
        Assert.NotNull(printed);
        Thread.Sleep(500);
        // The PDF is read as Latin-1 text to find its MediaBox; if none is found the group is
        // empty and int.Parse throws.
        var box = Regex.Match(Encoding.Latin1.GetString(File.ReadAllBytes(printed.FullName)), @"MediaBox \[0 0 (\d+) (\d+)\]");
        // A width of 220 to 230 points matches 80 mm paper, since 80 / 25.4 × 72 ≈ 227.
        Assert.InRange(int.Parse(box.Groups[1].Value), 220, 230);
    }
}
