/*
 * Builds accounting and stock documents straight in the database with a tag per test, then drives
 * the report pages through GET and postbacks. It checks the cells, totals and drill-down targets
 * those pages show. The insert helpers record each new bill id and tagged name, so tests refer to
 * names by creation order and Dispose removes only that test's rows. Row finds a grid row by exact
 * cell text, and Open double-clicks it by visible index. That is how most tests move from a report
 * to a statement, a detail report or a document editor. Each expected figure can be worked out
 * from the inserted quantities and prices.
 */
using System.Text.RegularExpressions;

namespace Brinovel.Tests;

// Financial and stock reports, account statements, other reports, grid export.
// Documents are inserted the way the editors' save code writes them (bill_edit, move_edit, adj_edit, doc_in,
// transactions_daily, opening), dated in 2031 so that date ranges isolate them.
public class ReportsTests : IDisposable
{
    /// <summary>
    /// A fresh tag per instance; xUnit builds one instance per test method, so each test's rows
    /// carry their own tag and Dispose clears just those.
    /// </summary>
    readonly string tag = Guid.NewGuid().ToString("N")[..6];
    /// <summary>
    /// Ids from Bill and StockDoc; Dispose deletes their lines first, then the headers.
    /// </summary>
    readonly List<int> bills = new();
    /// <summary>
    /// Every tagged name in creation order; tests index into it, for example names[0] is the branch
    /// and names[1] the item in the items movement test.
    /// </summary>
    readonly List<string> names = new();
    /// <summary>
    /// Id of a second branch when a test creates one; 0 means none was made, and Dispose deletes it
    /// only when set.
    /// </summary>
    int branch2;

    /// <summary>
    /// Runs both database waits before signing in with Login's default credentials.
    /// </summary>
    static Site Login() { Db.WaitForSchema(); Db.WaitIdle(); var site = new Site(); site.Login(); return site; }

    static int Id(string sql) => Convert.ToInt32(Db.Scalar(sql));

    /// <summary>
    /// Appends the tag, so Dispose's name like '% tag' patterns match, and records the full name.
    /// </summary>
    string Name(string name) { name += " " + tag; names.Add(name); return name; }

    /// <summary>
    /// A customers row in company 1 under the given parent account id; tests pass parents 123, 121
    /// and 42 and refer to the row by its returned id.
    /// </summary>
    int Account(string name, int parent) => Id($"insert into customers(name, acc_p_id, comp_id) values('{Name(name)}', {parent}, 1) returning id");

    int Item(string name) => Id($"insert into items(name, item_type_id, comp_id, o_br_id, unit_id) values('{Name(name)}', 0, 1, 1, 0) returning id");

    // bill_edit.bill_save: the header, then the lines (purchases write cost_price, sales sls_u_price); no tax.
    int Bill(int trType, string date, int? cus, int billType, int item, decimal qty, decimal price, int isBack = 0)
    {
        // The id is taken as maximum plus one before the insert, and bill_no2 gets the same
        // number, so a statement row for the bill carries # and this id.
        int id = Id("select coalesce(max(id), 0) + 1 from bills");
        string who = cus == null ? "null" : cus.ToString();
        // amount is qty × price, e.g. 4 × 25 = 100 for the trial balance sale; cus_id is written
        // as null when no customer is given, and param2 holds the tag.
        Db.Exec($@"insert into bills(id,tr_type,date_,due_date,amount,discount_id,d_amount,tax_amount,cus_id,tran_status,bill_type,bill_no2,remarks,
            curr_id,br_id,cash_id,is_back,bill_no,comp_id,user_id,r_user_id,param2,time_)
            values ({id},{trType},date('{date}'),date('{date}'),{qty * price},1,0,0,{who},'2',{billType},'{id}','',0,1,-3,{isBack},0,1,1,1,'{tag}','10:00:00')");
        // tr_type 1 prices the line in sls_u_price; every other type, such as the type 2
        // purchases, uses cost_price.
        Line(id, trType == 1 ? "sls_u_price" : "cost_price", item, qty, price);
        bills.Add(id);
        return id;
    }

    /// <summary>
    /// One untaxed line with u_val 1, so the quantity is in base units and the line is worth qty ×
    /// price.
    /// </summary>
    void Line(int bill, string priceField, int item, decimal qty, decimal price) =>
        Db.Exec($@"insert into bill_transactions(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,{priceField},curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
            values ({bill},{item},0,{qty},{qty},{qty},{price},0,'',0,1,0,-1,0,1,0)");

    // move_edit (tr 3, to_br_id) and adj_edit (tr 4, adj_id) headers; their lines carry cost_price.
    int StockDoc(int trType, string date, string column, int value, int item, decimal qty, decimal price)
    {
        int id = Id("select coalesce(max(id), 0) + 1 from bills");
        // column is pasted into the column list, so the caller picks to_br_id for a transfer or
        // adj_id for an adjustment, and value fills it.
        Db.Exec($@"insert into bills(id,tr_type,date_,amount,tran_status,{column},bill_type,bill_no2,remarks,curr_id,br_id,bill_no,comp_id,user_id)
            values ({id},{trType},date('{date}'),{qty * price},'2',{value},0,'{id}','',0,1,0,1,1)");
        Line(id, "cost_price", item, qty, price);
        bills.Add(id);
        return id;
    }

    // doc_in: one row per party (credit for a receipt) plus the cash line.
    int Receipt(int party, int cash, string date, decimal amount)
    {
        // Both rows share a new p_id and carry the amount in out; in is -1 on the party row and 1
        // on the cash row, and with tr_type 5 the statements open the document in
        // add_doc.aspx?t=5.
        int p = Id("select coalesce(max(p_id), 0) + 1 from transactions");
        Db.Exec($@"insert into transactions(p_id,p_amount,p_ref_no,cus_id,out,""in"",curr_id,p_curr_id,bill_id,tr_type,cash_id,date_,p_date,user_id,r_user_id,comp_id,remarks)
            values ({p},{amount},{p},{party},{amount},-1,0,0,-3,5,{cash},'{date}','{date}',1,1,1,'{tag}'),
                   ({p},{amount},{p},{cash},{amount},1,0,0,-3,5,{cash},'{date}','{date}',1,1,1,'{tag}')");
        return p;
    }

    // transactions_daily: one row per line.
    int Journal(int debit, int credit, string date, decimal amount)
    {
        // The debit account's row has in 1 and the credit account's row in -1, for the same amount
        // under one p_id; with bill_id -2 the statements open it in add_daily.aspx.
        int p = Id("select coalesce(max(p_id), 0) + 1 from transactions");
        Db.Exec($@"insert into transactions(p_id,p_amount,p_remarks,p_ref_no,cus_id,out,""in"",remarks,curr_id,p_curr_id,bill_id,date_,p_date,user_id,r_user_id,comp_id)
            values ({p},{amount},'{tag}',{p},{debit},{amount},1,'{tag}',0,0,-2,'{date}','{date}',1,1,1),
                   ({p},{amount},'{tag}',{p},{credit},{amount},-1,'{tag}',0,0,-2,'{date}','{date}',1,1,1)");
        return p;
    }

    // opening.ascx: the account and its side; the trigger pairs it with the fund.
    void Opening(int account, string date, decimal amount) =>
        Db.Exec($@"insert into transactions(cus_id,date_,""in"",out,remarks,bill_id,fund_id,curr_id,r_user_id,user_id,comp_id)
            values ('{account}','{date}','1','{amount}','{tag}','-1',-13,'0',1,1,1)");

    /// <summary>
    /// Deletes in dependency order: bill lines before their bills, and transactions before the
    /// customers, because the transactions filter finds the test's accounts through customers by
    /// name. The two recreate functions run last, once every row is gone.
    /// </summary>
    public void Dispose()
    {
        // Skipped when no bill was made, since an empty in () list is not valid SQL.
        if (bills.Count > 0)
        {
            Db.Exec($"delete from bill_transactions where bill_id in ({string.Join(",", bills)})");
            Db.Exec($"delete from bills where id in ({string.Join(",", bills)})");
        }
        Db.Exec($"delete from transactions where remarks = '{tag}' or cus_id in (select id from customers where name like '% {tag}')");
        Db.Exec($"delete from items where name like '% {tag}'");
        Db.Exec($"delete from customers where name like '% {tag}'");
        // Runs only when a test created a second branch.
        if (branch2 > 0) Db.Exec($"delete from branches where id = {branch2}");
        Db.Exec("select recreate_items_cost_calc_2(); select recreate_items_cost_calc_1();");
    }

    static string Grid(Page page) => page.UniqueId("ASPxGridView1");

    // The data row whose cells hold `text` (first match): visible index and cell texts.
    static (int vi, string[] cells) Row(Page page, string text, string grid = "ASPxGridView1")
    {
        // Searches only rows with data-vi under the element whose id ends with the grid name, and
        // matches on whole trimmed cell text, so #12 never matches #123.
        var row = page.Document.QuerySelectorAll($"[id$={grid}] tr[data-vi]")
            .FirstOrDefault(r => r.QuerySelectorAll("td").Any(c => c.TextContent.Trim() == text));
        // Fails with the text and the page address when no row matches, instead of a null
        // reference further on.
        Assert.True(row != null, $"no row {text} on {page.Uri}");
        return (int.Parse(row.GetAttribute("data-vi")), row.QuerySelectorAll("td").Select(c => c.TextContent.Trim()).ToArray());
    }

    /// <summary>
    /// Searches every grid on the page for a cell holding exactly this text.
    /// </summary>
    static bool HasRow(Page page, string text) =>
        page.Document.QuerySelectorAll("tr[data-vi] td").Any(c => c.TextContent.Trim() == text);

    // A double click on a grid row: focus it and call back "1" (the code opens what the row refers to).
    static Page Open(Site site, Page page, int vi)
    {
        // The grid's form field carries the visible index as the focused row, and callback 1 asks
        // the page to open it.
        var opened = site.PostBack(page, Grid(page), "CUSTOMCALLBACK|1", new Dictionary<string, string> { [Grid(page)] = vi.ToString() });
        opened.AssertNoError(); // the document opens in its editor
        return opened;
    }

    /// <summary>
    /// Form values for the from and to date fields; to defaults to empty.
    /// </summary>
    static Dictionary<string, string> Dates(Page page, string from, string to = "") =>
        new() { [page.NameOf("f_date")] = from, [page.NameOf("t_date")] = to };

    /// <summary>
    /// Collapses whitespace runs to single spaces, so phrases split across markup compare as plain
    /// text.
    /// </summary>
    static string Text(Page page) => Regex.Replace(page.Text(), @"\s+", " ");

    /// <summary>
    /// Formats a scalar the way the grids show numbers: grouped thousands and no trailing zeros,
    /// e.g. 36.00 becomes 36 and 1234.5 becomes 1,234.5.
    /// </summary>
    static string Money(string sql) => Convert.ToDecimal(Db.Scalar(sql)).ToString("#,0.##", System.Globalization.CultureInfo.InvariantCulture);

    [Fact]
    public void TrialBalanceShowsBillsVouchersAndOpensTheAccountStatement()
    {
        int cus = Account("عميل ميزان", 123);
        int item = Item("صنف ميزان");
        // A credit sale of 4 × 25 = 100 on the 10th and a receipt of 30 on the 12th, both for the
        // new account.
        Bill(1, "2031-01-10", cus, 2, item, 4, 25);
        Receipt(cus, -3, "2031-01-12", 30);
        var site = Login();
        var page = site.Get("pages/report_trail_balance.aspx");
        page.AssertNoError();
        var row = Row(page, names[0]).cells;
        // Over all dates the account's last two cells read 100 and 30, and the difference line
        // reads 0.
        Assert.Equal(new[] { "100", "30" }, row[^2..]);
        Assert.Contains("الفارق 0", Text(page));

        // From the 11th on, the sale drops out, leaving 0 and 30.
        page = site.PostBack(page, Grid(page), "TOOLBAR|Refresh", Dates(page, "2031-01-11", "2031-01-31"));
        Assert.Contains("من تاريخ 2031-01-11 إلى تاريخ 2031-01-31", Text(page));
        Assert.Equal(new[] { "0", "30" }, Row(page, names[0]).cells[^2..]);
        Assert.Contains("الفارق 0", Text(page));

        // Opening a parent row stays on the trial balance; only an account row moves on to its
        // statement.
        var parent = Open(site, page, Row(page, "العملاء").vi);
        Assert.EndsWith("/pages/report_trail_balance.aspx", parent.Uri.AbsolutePath);
        var statement = Open(site, page, Row(page, names[0]).vi);
        statement.AssertNoError();
        Assert.EndsWith("/pages/report_customer_details.aspx", statement.Uri.AbsolutePath);
        Assert.Contains("حركة حساب " + names[0], Text(statement));
        Assert.Equal("100", Row(statement, "مبيعات #" + bills[0]).cells[4]);
    }

    [Fact]
    public void IncomeStatementProfitCountsStockAtBothEndsOfThePeriod()
    {
        int item = Item("صنف دخل");
        // A purchase of 10 × 6 = 60 on March 5 and a sale of 4 × 25 = 100 on March 10.
        Bill(2, "2031-03-05", null, 1, item, 10, 6);
        Bill(1, "2031-03-10", null, 1, item, 4, 25);
        var site = Login();
        var page = site.Get("pages/report_total_accounts.aspx");
        page.AssertNoError();
        // sales 100 - purchases 60 + closing stock 6 x 6; the stock before the purchase day is 0
        foreach (var from in new[] { "2031-03-01", "2031-03-05" })
        {
            // Both period starts are checked against the stock total at Feb 28 for the opening
            // stock, and profit is 76 each time.
            page = site.PostBack(page, Grid(page), "TOOLBAR|Refresh", Dates(page, from, "2031-03-31"));
            Assert.Contains("صافي الربح : 76", Text(page));
            Assert.Equal(76m, Db.Scalar($"select get_accounts_total_report(1, '{from}', '2031-03-31')"));
            // Closing stock is compared with the database function for the end date through Money,
            // so other stock in company 1 need not be known.
            Assert.Equal(Money("select get_items_cost_total('2031-03-31', 1)"), Row(page, "بضاعة آخر المدة").cells[^2]);
            Assert.Equal(Money("select get_items_cost_total('2031-02-28', 1)"), Row(page, "بضاعة أول المدة").cells[^1]);
        }
        // From the 6th, the opening stock must be the total at March 5, which includes the
        // purchase, and profit still comes out at 76.
        page = site.PostBack(page, Grid(page), "TOOLBAR|Refresh", Dates(page, "2031-03-06", "2031-03-31"));
        Assert.Equal(Money("select get_items_cost_total('2031-03-05', 1)"), Row(page, "بضاعة أول المدة").cells[^1]);
        Assert.Contains("صافي الربح : 76", Text(page));
    }

    [Fact]
    public void BalanceSheetBalancesWhenStockMovesOnTheFirstDay()
    {
        int cus = Account("عميل مركز", 123);
        int item = Item("صنف مركز");
        // The purchase falls on the first day of the period, as does the customer's opening
        // balance of 40; a credit sale of 100 follows on the 9th.
        Bill(2, "2031-05-05", null, 1, item, 10, 6);
        Bill(1, "2031-05-09", cus, 2, item, 4, 25);
        Opening(cus, "2031-05-05", 40);
        var site = Login();
        var page = site.Get("pages/report_balance_sheet.aspx");
        page.AssertNoError();
        // a period, an end date only (the stock as it was then, before the sale), no dates
        foreach (var (from, to) in new[] { ("2031-05-05", "2031-05-31"), ("", "2031-05-07"), ("", "") })
        {
            // Panel callback 100 rebuilds the sheet for the given dates; the two side totals must
            // be equal for each date choice.
            page = site.PostBack(page, page.UniqueId("ASPxCallbackPanel1"), "100", Dates(page, from, to));
            string assets = page.Document.QuerySelector("[id$=ASPxLabel1]").TextContent, debts = page.Document.QuerySelector("[id$=ASPxLabel2]").TextContent;
            Assert.Equal(assets, debts);
            Assert.Contains("مخزون البضاعة", page.Document.QuerySelector("[id*=ASPxGridView2]").TextContent);
            if (from != "") Assert.Equal("116", assets); // cash -60, customer 40 + 100, stock 6 x 6
        }
        // The grid's custom callback 100 answers only with a refresh flag.
        page = site.PostBack(page, Grid(page), "CUSTOMCALLBACK|100");
        Assert.Contains("\"cp_refresh\":true", page.Html);
    }

    [Fact]
    public void ItemsMovementFollowsTransfersAndAdjustmentsAndOpensTheirDocuments()
    {
        // The new branch is the first tagged name, so names[0] is the branch and names[1] the
        // item.
        branch2 = Id($"insert into branches(name, comp_id) values('{Name("مخزن")}', 1) returning id");
        int item = Item("صنف حركة");
        // 10 × 5 bought on June 1, 4 moved to the new branch on June 2, and 1 adjusted with adj_id
        // 1 on June 3.
        int purchase = Bill(2, "2031-06-01", null, 1, item, 10, 5);
        int move = StockDoc(3, "2031-06-02", "to_br_id", branch2, item, 4, 5);
        int adj = StockDoc(4, "2031-06-03", "adj_id", 1, item, 1, 5);
        var site = Login();
        var page = site.Get("pages/report_items_balance.aspx");
        page.AssertNoError();
        var main = page.Document.QuerySelectorAll("tr[data-vi]").Select(r => r.QuerySelectorAll("td").Select(c => c.TextContent.Trim()).ToArray())
            .Where(c => c.Contains(names[1])).ToList();
        // Main branch: 10 in and 4 + 1 = 5 out leave 5, worth 5 × 5 = 25; the new branch holds the
        // 4 transferred, worth 4 × 5 = 20.
        Assert.Contains(main, c => c[1] == "الفرع الرئيسي" && c[3..9].SequenceEqual(new[] { "0", "10", "5", "5", "5", "25" }));
        Assert.Contains(main, c => c[1] == names[0] && c[3..9].SequenceEqual(new[] { "0", "4", "0", "4", "5", "20" }));

        // From June 2 the purchase falls before the period, so the main branch row reads 10, 0, 5
        // from its fourth cell: 10 carried in, nothing received, 5 out.
        page = site.PostBack(page, Grid(page), "TOOLBAR|Refresh", Dates(page, "2031-06-02"));
        Assert.Contains(page.Document.QuerySelectorAll("tr[data-vi]"), r => r.TextContent.Contains(names[1]) && r.TextContent.Contains("الفرع الرئيسي")
            && r.QuerySelectorAll("td").Skip(3).Take(3).Select(c => c.TextContent.Trim()).SequenceEqual(new[] { "10", "0", "5" }));

        var vi = page.Document.QuerySelectorAll("tr[data-vi]").First(r => r.TextContent.Contains(names[1]) && r.TextContent.Contains("الفرع الرئيسي")).GetAttribute("data-vi");
        var details = Open(site, page, int.Parse(vi));
        details.AssertNoError();
        Assert.EndsWith("/pages/report_items_details.aspx", details.Uri.AbsolutePath);
        Assert.Contains("حركة الصنف :" + names[1], Text(details));
        Assert.Equal("10", Row(details, "مشتريات").cells[4]);
        // The running balance after the transfer is 10 − 4 = 6, and after the adjustment it is 5.
        Assert.Equal(new[] { "4", "5", "6" }, Row(details, "تحويل مخزني").cells[6..9]);
        Assert.Equal("5", Row(details, "تسوية مخزنية").cells[8]);
        // Each movement row opens its source editor: a bill, the transfer page with t=3, the
        // adjustment page with t=4.
        Assert.EndsWith("/pages/add_bill.aspx", Open(site, details, Row(details, "مشتريات").vi).Uri.AbsolutePath);
        Assert.Equal("?t=3", Open(site, details, Row(details, "تحويل مخزني").vi).Uri.Query);
        Assert.Equal("/pages/add_adj.aspx?t=4", Open(site, details, Row(details, "تسوية مخزنية").vi).Uri.PathAndQuery);
    }

    [Fact]
    public void AccountStatementRunsItsBalanceOverTheRangeAndOpensEachSourceDocument()
    {
        int cus = Account("عميل كشف", 123), expense = Account("مصروف كشف", 42);
        int item = Item("صنف كشف");
        // An opening balance of 200, a credit sale of 2 × 50 = 100, a receipt of 120 and a journal
        // debit of 15 give running balances of 200, 300, 180 and 195.
        Opening(cus, "2031-07-01", 200);
        int bill = Bill(1, "2031-07-03", cus, 2, item, 2, 50);
        int doc = Receipt(cus, -3, "2031-07-05", 120);
        int daily = Journal(cus, expense, "2031-07-07", 15);
        var site = Login();
        var page = site.Get($"pages/report_customer_details.aspx?id={cus}&name={Uri.EscapeDataString(names[0])}");
        page.AssertNoError();
        Assert.Equal(new[] { "200", "0", "200" }, Row(page, "رصيد افتتاحي").cells[4..7]);
        Assert.Equal(new[] { "100", "0", "300" }, Row(page, "مبيعات #" + bill).cells[4..7]);
        Assert.Equal(new[] { "0", "120", "180" }, Row(page, "قبض #" + doc).cells[4..7]);
        // The receipt row names the cash side in its third cell.
        Assert.Equal("الصندوق الرئيسي", Row(page, "قبض #" + doc).cells[2]);
        Assert.Equal(new[] { "15", "0", "195" }, Row(page, "قيد يومي #" + daily).cells[4..7]);
        Assert.Contains("( مدين 195 )", Text(page));

        // Limited to July 4–6, only the receipt shows; its running balance still counts the
        // earlier 300, while the summary covers the range alone and reads -120.
        page = site.PostBack(page, page.UniqueId("ASPxCallbackPanel1"), "100",
            new Dictionary<string, string>(Dates(page, "2031-07-04", "2031-07-06")) { [page.NameOf("cus_name")] = names[0] });
        Assert.False(HasRow(page, "مبيعات #" + bill));
        Assert.Equal(new[] { "0", "120", "180" }, Row(page, "قبض #" + doc).cells[4..7]);
        Assert.Contains("( دائن -120 )", Text(page));

        // With empty dates every row returns, and each kind opens its own editor.
        page = site.PostBack(page, page.UniqueId("ASPxCallbackPanel1"), "100", Dates(page, "", ""));
        Assert.Equal("/pages/add_bill.aspx?t=1", Open(site, page, Row(page, "مبيعات #" + bill).vi).Uri.PathAndQuery);
        Assert.Equal("/pages/add_doc.aspx?t=5", Open(site, page, Row(page, "قبض #" + doc).vi).Uri.PathAndQuery);
        Assert.EndsWith("/pages/add_daily.aspx", Open(site, page, Row(page, "قيد يومي #" + daily).vi).Uri.AbsolutePath);
        Assert.EndsWith("/pages/add_open_tr.aspx", Open(site, page, Row(page, "رصيد افتتاحي").vi).Uri.AbsolutePath);

        // Panel callback 200 answers with a redirect to print_account.aspx, which serves the
        // statement as a PDF.
        var print = site.PostBack(page, page.UniqueId("ASPxCallbackPanel1"), "200", Dates(page, "2031-07-01", ""));
        Assert.Contains("\"cp_redirect_url\":\"print_account.aspx\"", print.Html);
        var pdf = site.Get("pages/print_account.aspx");
        Assert.Equal("application/pdf", pdf.ContentType);
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf.Body, 0, 4));
    }

    [Fact]
    public void CashBoxDayShowsOneDayWithTheBalanceCarriedIn()
    {
        int cash = Account("صندوق يومية", 121), cus = Account("عميل صندوق", 123);
        // Receipts of 70 on August 1 and 30 on August 2 into the new cash account.
        int first = Receipt(cus, cash, "2031-08-01", 70), second = Receipt(cus, cash, "2031-08-02", 30);
        var site = Login();
        var page = site.Get("pages/report_customer_details2.aspx");
        page.AssertNoError();
        // The new cash account must appear among the combo box's options.
        Assert.Contains(page.Document.QuerySelectorAll("[name$=ASPxComboBox1] option"), o => o.TextContent == names[0]);
        var day = new Dictionary<string, string> { [page.NameOf("ASPxComboBox1")] = cash.ToString(), [page.NameOf("ASPxCalendar1")] = "2031-08-02" };
        // Callback -1 with the account and the calendar day loads that single day.
        page = site.PostBack(page, Grid(page), "CUSTOMCALLBACK|-1", day);
        Assert.False(HasRow(page, "قبض #" + first));
        // Only the second receipt shows; its balance of 100 includes the 70 carried in from the
        // day before, while the day's summary reads 30.
        Assert.Equal(new[] { "-", tag, "30", "0", "100" }, Row(page, "قبض #" + second).cells[2..7]);
        Assert.Contains("( مدين 30 )", Text(page));
        Assert.Equal("/pages/add_doc.aspx?t=5", Open(site, page, Row(page, "قبض #" + second).vi).Uri.PathAndQuery);
    }

    [Fact]
    public void OtherReportsMenuOpensEachReportAndItsDrillDowns()
    {
        int cus = Account("عميل تقارير", 123);
        int item = Item("صنف تقارير");
        // A purchase of 10 × 4 on Sept 1, a credit sale of 3 × 10 = 30 on Sept 2, and a journal of
        // 5 debiting the customer on Sept 3.
        Bill(2, "2031-09-01", null, 1, item, 10, 4);
        int sale = Bill(1, "2031-09-02", cus, 2, item, 3, 10);
        Journal(cus, -3, "2031-09-03", 5);
        var site = Login();
        var menu = site.Get("pages/reports_others.aspx");
        menu.AssertNoError();
        var links = menu.Document.QuerySelectorAll("[id$=ASPxNavBar3] a").Select(a => a.GetAttribute("href")).ToList();
        // The menu holds ten report links, and its iframe starts on the first one.
        Assert.Equal(10, links.Count);
        Assert.Equal(links[0].Replace("&amp;", "&"), System.Net.WebUtility.HtmlDecode(Regex.Match(menu.Html, "<iframe src=\"([^\"]+)\"").Groups[1].Value));
        foreach (var link in links)
        {
            var report = site.Get("pages/" + System.Net.WebUtility.HtmlDecode(link));
            report.AssertNoError();
            // Each report loads without an error, and the first header cell of its main grid, when
            // there is one, does not contain the word title.
            Assert.DoesNotContain("title", report.Document.QuerySelector("[id$=ASPxGridView1] th")?.TextContent ?? "");
        }

        var page = site.Get("pages/report_other_template.aspx?id=1&name=x");
        page = site.PostBack(page, Grid(page), "TOOLBAR|Refresh", Dates(page, "2031-09-01", "2031-09-30"));
        // The item row for September: 3 sold for 30, cost 3 × 4 = 12, and 30 − 12 = 18.
        Assert.Equal(new[] { names[1], "3", "30", "12", "18", "7" }, Row(page, names[1]).cells[1..7]);
        // Opening the item drills into report 2, whose sale row reads the id, the date, 3, 10, 4
        // and 18.
        page = Open(site, page, Row(page, names[1]).vi);
        Assert.Equal("?id=2", page.Uri.Query);
        Assert.Equal(new[] { sale.ToString(), "02/09/2031", "3", "10", "4", "18" }, Row(page, sale.ToString()).cells);
        // Here opening a row does not navigate; the callback carries a redirect to the sales bill
        // editor instead.
        Assert.Contains("\"cp_redirect_url\":\"add_bill.aspx?t=1\"", Open(site, page, Row(page, sale.ToString()).vi).Html);

        page = site.Get("pages/report_other_template.aspx?id=6&t=1&name=x");
        // Report 6 with t=1 lists accounts; the customer drills into report 7, whose sale row ends
        // in 30.
        page = Open(site, page, Row(page, names[0]).vi);
        Assert.Equal("?id=7", page.Uri.Query);
        Assert.Equal("30", Row(page, sale.ToString()).cells[^1]);

        page = site.Get("pages/report_other_template.aspx?id=10&name=x");
        // Report 10 on Sept 3 lists the journal, and its row redirects to add_daily.aspx.
        page = site.PostBack(page, Grid(page), "TOOLBAR|Refresh", Dates(page, "2031-09-03", "2031-09-03"));
        Assert.Contains("\"cp_redirect_url\":\"add_daily.aspx\"", Open(site, page, Row(page, names[0]).vi).Html);
    }

    [Fact]
    public void ReportToolbarsExportTheRowsShown()
    {
        int cus = Account("عميل تصدير", 123);
        Receipt(cus, -3, "2031-10-01", 45);
        var site = Login();
        // The same three exports are checked on the trial balance, on a statement and on report
        // 10.
        foreach (var path in new[] { "pages/report_trail_balance.aspx", $"pages/report_customer_details.aspx?id={cus}&name=x", "pages/report_other_template.aspx?id=10&name=x" })
        {
            var page = site.Get(path);
            var xls = site.PostBack(page, Grid(page), "TOOLBAR|ExportToXLS");
            Assert.Equal("application/vnd.ms-excel", xls.ContentType);
            // The statement export is checked for the amount 45; the other two are checked for the
            // account name.
            Assert.Contains(path.Contains("details") ? "45" : names[0], xls.Html);
            var xlsx = site.PostBack(page, Grid(page), "TOOLBAR|ExportToXLSX");
            // XLSX is a zip package, so its first two bytes are PK.
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(xlsx.Body, 0, 2));
            var pdf = site.PostBack(page, Grid(page), "TOOLBAR|ExportToPDF");
            Assert.Equal("application/pdf", pdf.ContentType);
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf.Body, 0, 4));
        }
        var sheet = site.Get("pages/report_balance_sheet.aspx");
        // The balance sheet's grid also exports a PDF.
        Assert.Equal("application/pdf", site.PostBack(sheet, Grid(sheet), "TOOLBAR|ExportToPDF").ContentType);
    }
}
