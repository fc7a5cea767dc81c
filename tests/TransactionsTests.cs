/*
 * Drives the voucher editor (add_doc: t=5 receipts, t=6 payments), the journal editor (add_daily)
 * and the opening-balance editor (add_open_tr), with their lists and prints, over HTTP, checking
 * rendered HTML and rows in tr_p_temps (lines not yet saved) and transactions. Each test makes
 * accounts whose names carry a random suffix, and its finally block calls Cleanup with those names
 * so temp lines, transactions and accounts go even on failure. Grid lines are posted as batch
 * UPDATEEDIT through AddLines, editor actions as callback-panel arguments through Callback, and
 * list actions as toolbar postbacks through Toolbar, with Fields as shorthand for the posted form
 * map.
 */
using Fields = System.Collections.Generic.Dictionary<string, string>;

namespace Brinovel.Tests;

// Receipt and payment vouchers, journal entries, opening balances, their lists and prints.
public class TransactionsTests
{
    /// <summary>
    /// The name prefix of controls in the page's user control. Field values are read and posted
    /// under Uc plus the control id.
    /// </summary>
    const string Uc = "ctl00$ContentPlaceHolder1$uc_test$";
    const string Contact = "/pages/contact_us.aspx";

    /// <summary>
    /// Every test except the one with its own user signs in as the default user.
    /// </summary>
    static Site Login() { Db.WaitForSchema(); var site = new Site(); site.Login(); return site; }

    /// <summary>
    /// Six hex characters from a GUID keep names apart between tests and runs, so Cleanup deletes
    /// only these accounts.
    /// </summary>
    static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N")[..6];

    /// <summary>
    /// The account goes under the parent given, 123 by default. Tests pass 221 for the supplier
    /// side and 121 for cash accounts, and the cast expects an int id.
    /// </summary>
    static int Account(string name, int parent = 123) =>
        (int)Db.Scalar($"insert into customers(name,acc_p_id,comp_id) values ('{name}',{parent},1) returning id");

    static void Cleanup(params string[] names)
    {
        // Accounts are matched by exact name in company 1, so callers pass names as SQL literals
        // need them, with apostrophes doubled.
        string ids = $"select id from customers where comp_id=1 and name in ('{string.Join("','", names)}')";
        // Temp lines go first, whether the account is the line's party or its cash account.
        Db.Exec($"delete from tr_p_temps where cus_id in ({ids}) or cash_id in ({ids})");
        // Whole documents go next: every row sharing a bill_id and p_id with a row of these
        // accounts, so the cash or other side line goes too.
        Db.Exec($"delete from transactions where (bill_id, p_id) in (select bill_id, p_id from transactions where cus_id in ({ids}) or t_cus_id in ({ids}))");
        // Rows left that touch these accounts through cus_id, t_cus_id or cash_id go next, and the
        // accounts themselves go last.
        Db.Exec($"delete from transactions where cus_id in ({ids}) or t_cus_id in ({ids}) or cash_id in ({ids})");
        Db.Exec($"delete from customers where comp_id=1 and name in ('{string.Join("','", names)}')");
    }

    static Page Callback(Site site, Page page, string arg, Fields fields = null) =>
        site.PostBack(page, page.UniqueId("ASPxCallbackPanel1"), arg, fields);

    // Posts new batch rows of the edit grid and applies them (UPDATEEDIT), as the grid's UpdateEdit() does.
    static Page AddLines(Site site, Page page, params (string field, string value)[][] rows)
    {
        string grid = page.UniqueId("ASPxGridView1");
        // NC is the number of new rows, and row k's fields are keyed N<k>; for example, two rows
        // give NC = 2 with N0 and N1.
        var fields = new Fields { [grid + ":NC"] = rows.Length.ToString() };
        for (int k = 0; k < rows.Length; k++)
            foreach (var (field, value) in rows[k]) fields[$"{grid}:N{k}:{field}"] = value;
        return site.PostBack(page, grid, "UPDATEEDIT", fields);
    }

    // Focuses the list row that shows `text` and clicks a toolbar item.
    static Page Toolbar(Site site, Page page, string text, string item)
    {
        // First throws when no row shows the text, so a missing document fails here.
        var row = page.Document.QuerySelectorAll("tr[data-vi]").First(r => r.TextContent.Contains(text));
        string grid = page.UniqueId("ASPxGridView1");
        // Posting the row's visible index as the grid value focuses it before the toolbar item
        // runs.
        return site.PostBack(page, grid, "TOOLBAR|" + item, new Fields { [grid] = row.GetAttribute("data-vi") });
    }

    [Fact]
    public void ReceiptVoucherKeepsItsLinesAndSaveEndsOnTheLicencePage()
    {
        string party = Unique("عميل سند");
        var site = Login();
        try
        {
            int id = Account(party);
            var page = site.Get("pages/add_doc.aspx?t=5");
            page.AssertNoError();
            Assert.Contains("سند قبض", page.Text());
            // The editor's number is read before any line is added, because the temp line must
            // carry it as p_id.
            string trId = page.Value(Uc + "tr_id");

            page = AddLines(site, page, new[] { ("cus_name", id.ToString()), ("amount", "50"), ("curr_name", "0"), ("remarks", "دفعة") });
            page.AssertNoError();
            Assert.Contains(party, page.Document.QuerySelector("[id$=ASPxGridView1]").TextContent);
            // The expected line is p_id = the editor's number, in_ -1, amount 50 in out, cash
            // account -3, tr_type 5 and bill_id -3.
            Assert.Equal($"{trId}|-1|50|-3|5|-3", Db.Scalar($"select concat_ws('|',p_id,in_,out,cash_id,tr_type,bill_id) from tr_p_temps where cus_id={id}"));

            // Save "1" ends on contact_us, and no transaction exists for the party.
            page = Callback(site, page, "1");
            Assert.Equal(Contact, page.Uri.AbsolutePath);
            Assert.Equal(0L, Db.Scalar($"select count(*) from transactions where cus_id={id}"));
        }
        finally { Cleanup(party); }
    }

    [Fact]
    public void VoucherKeepsApostrophesInRemarksAndTheCashName()
    {
        string party = Unique("عميل سند"), cash = Unique("صندوق O'Brien"), note = Unique("سند O'Brien");
        var site = Login();
        try
        {
            // Account builds an SQL literal, so the apostrophe is doubled there; the stored cash
            // name keeps one apostrophe, as the hf value posts it.
            int id = Account(party), cashId = Account(cash.Replace("'", "''"), 121);
            var page = site.Get("pages/add_doc.aspx?t=5");
            // Callback "3" with cbVal in hf selects the cash account by its name.
            page = Callback(site, page, "3", new Fields { [Uc + "hf"] = $"{{\"cbVal\":\"{cash}\"}}" });
            string grid = page.UniqueId("ASPxGridView1");
            // The header remark note is posted in the same request as two new rows; the second row
            // has no remark of its own.
            page = site.PostBack(page, grid, "UPDATEEDIT", new Fields { [grid + ":NC"] = "2", [Uc + "remarks"] = note,
                [grid + ":N0:cus_name"] = id.ToString(), [grid + ":N0:amount"] = "50", [grid + ":N0:curr_name"] = "0", [grid + ":N0:remarks"] = "دفعة O'Brien",
                [grid + ":N1:cus_name"] = id.ToString(), [grid + ":N1:amount"] = "20", [grid + ":N1:curr_name"] = "0" });
            page.AssertNoError();
            Assert.Contains("دفعة O'Brien", page.Document.QuerySelector("[id$=ASPxGridView1]").TextContent);
            // By no_, the first line keeps its own remark and the second takes the voucher's note,
            // and both take the chosen cash account.
            Assert.Equal($"دفعة O'Brien|{cashId},{note}|{cashId}", Db.Scalar($"select string_agg(concat_ws('|',remarks,cash_id),',' order by no_) from tr_p_temps where cus_id={id}"));
            // The B0 key edits batch row 0, a line already in the grid, rather than adding one.
            page = site.PostBack(page, grid, "UPDATEEDIT", new Fields { [grid + ":B0:remarks"] = "دفعة O'Neil" });
            Assert.Equal("دفعة O'Neil", Db.Scalar($"select remarks from tr_p_temps where cus_id={id} order by no_ limit 1"));

            // A saved voucher of that cash account opens with its own line only (the cash line is left out).
            int pId = Convert.ToInt32(Db.Scalar("select coalesce(max(p_id),0)+1 from transactions"));
            // Two rows share p_id 4322+: the party line (in -1) and the cash account's own line
            // (in 1), both with cash_id = the cash account.
            Db.Exec($@"insert into transactions(p_id,p_amount,p_ref_no,p_remarks,cus_id,out,""in"",curr_id,p_curr_id,bill_id,tr_type,cash_id,date_,p_date,user_id,r_user_id,comp_id,remarks)
                values ({pId},30,4322,'{note.Replace("'", "''")}',{id},30,-1,0,0,-3,5,{cashId},'2024-01-13','2024-01-13',1,1,1,'سطر'),
                       ({pId},30,4322,'{note.Replace("'", "''")}',{cashId},30,1,0,0,-3,5,{cashId},'2024-01-13','2024-01-13',1,1,1,'قبض')");
            page = Toolbar(site, site.Get("pages/report_docs.aspx"), note, "Edit");
            // The opened voucher shows one grid row, the party's.
            Assert.Contains(party, Assert.Single(page.Document.QuerySelectorAll("[id$=ASPxGridView1] tr[data-vi]")).TextContent);
        }
        finally { Cleanup(party, cash.Replace("'", "''")); }
    }

    [Fact]
    public void UnknownAccountInTheCallbackKeepsTheVoucherLines()
    {
        string party = Unique("عميل محفوظ"), name = Unique("حساب من السند");
        var site = Login();
        try
        {
            int id = Account(party);
            var page = site.Get("pages/add_doc.aspx?t=5");
            page = AddLines(site, page, new[] { ("cus_name", id.ToString()), ("amount", "40"), ("curr_name", "0"), ("remarks", "دفعة") });
            // An unknown name sent to the panel opens the add-account popup; the grid still shows
            // the one line, and one temp line remains.
            page = Callback(site, page, name);
            Assert.Equal("1", page.Value(Uc + "add_account$ASPxPopupControl2"));
            Assert.Contains(party, Assert.Single(page.Document.QuerySelectorAll("[id$=ASPxGridView1] tr[data-vi]")).TextContent);
            Assert.Equal(1L, Db.Scalar($"select count(*) from tr_p_temps where cus_id={id}"));
        }
        finally { Cleanup(party, name); }
    }

    [Fact]
    public void PaymentVoucherStopsAtTheCashBalanceLessPendingLines()
    {
        string party = Unique("مورد سند"), cash = Unique("صندوق سند");
        var site = Login();
        try
        {
            int id = Account(party, 221), cashId = Account(cash, 121);
            // The cash account gets an opening row of 100 (bill_id -1), which the payment lines
            // are measured against.
            Db.Exec($"insert into transactions(cus_id,date_,\"in\",out,remarks,bill_id,fund_id,curr_id,r_user_id,user_id,comp_id) values ({cashId},'2024-01-01',1,100,'',-1,-13,0,1,1,1)");
            // sys_conf row 14 is set to '0' here and back to '1' in finally, whatever the outcome.
            Db.Exec("update sys_conf set value_='0' where id=14");
            var page = site.Get("pages/add_doc.aspx?t=6");
            Assert.Contains("سند صرف", page.Text());
            page = Callback(site, page, "3", new Fields { [Uc + "hf"] = $"{{\"cbVal\":\"{cash}\"}}" });
            // The chosen cash account's name appears in fund_name.
            Assert.Contains(cash, page.Document.QuerySelector("[id$=fund_name]").TextContent);

            (string, string)[] Line(string amount) => new[] { ("cus_name", id.ToString()), ("amount", amount), ("curr_name", "0") };
            page = AddLines(site, page, Line("150"));
            // 150 exceeds the 100 balance, so the line is refused and the remaining 100 is shown.
            Assert.Contains($"رصيد {cash} المتبقي: 100", page.Html);
            page = AddLines(site, page, Line("80"));
            // 80 fits, so the pending line is in_ 1, out 80, on this cash account.
            Assert.Equal($"1|80|{cashId}", Db.Scalar($"select string_agg(concat_ws('|',in_,out,cash_id),',') from tr_p_temps where cus_id={id}"));
            page = AddLines(site, page, Line("30"));
            // The pending 80 is subtracted first: 100 − 80 = 20 < 30, so 30 is refused with 20
            // shown and the temp line count stays 1.
            Assert.Contains($"رصيد {cash} المتبقي: 20", page.Html);
            Assert.Equal(1L, Db.Scalar($"select count(*) from tr_p_temps where cus_id={id}"));
        }
        finally { Db.Exec("update sys_conf set value_='1' where id=14"); Cleanup(party, cash); }
    }

    [Fact]
    public void UnknownAccountOnALineOpensTheNewAccountPopup()
    {
        string name = Unique("حساب من السند");
        var site = Login();
        try
        {
            var page = site.Get("pages/add_doc.aspx?t=5");
            page = AddLines(site, page, new[] { ("cus_name", name), ("amount", "10"), ("curr_name", "0") });
            // A line whose account name is unknown makes the callback carry cpAddAccount and the
            // name for the client.
            Assert.Contains($"\"cpAddAccount\":true,\"cpCusName\":\"{name}\"", page.Html);

            page = Callback(site, page, name);
            Assert.Equal("1", page.Value(Uc + "add_account$ASPxPopupControl2"));
            Assert.Equal(name, page.Value(Uc + "add_account$acc_name_add"));
            // Panel2 "1" with parent 221 saves the new account and closes the popup (value "0").
            page = site.PostBack(page, page.UniqueId("ASPxCallbackPanel2"), "1", new Fields { [Uc + "add_account$acc_parent_add"] = "221" });
            Assert.Equal("0", page.Value(Uc + "add_account$ASPxPopupControl2"));
            // The new account number starts with its parent's number, 221.
            Assert.StartsWith("221", Db.Scalar($"select acc_no from customers where name='{name}' and acc_p_id=221").ToString());
        }
        finally { Cleanup(name); }
    }

    [Fact]
    public void VoucherAsksForAMissingRateAndKeepsItsOwnRates()
    {
        string party = Unique("عميل عملة"), currName = Unique("عملة سند");
        var site = Login();
        try
        {
            int id = Account(party);
            // The new currency has no rate yet.
            int curr = (int)Db.Scalar($"insert into currency(name,code) values ('{currName}','T') returning id");
            var page = site.Get("pages/add_doc.aspx?t=5");
            // Picking it in the header asks for a rate through a popup that carries the currency
            // name.
            page = Callback(site, page, "1", new Fields { [Uc + "curr"] = curr.ToString() });
            Assert.Equal("1", page.Value(Uc + "add_curr_price$ASPxPopupControl_add_curr"));
            Assert.Equal(currName, page.Value(Uc + "add_curr_price$curr_name_"));
            // The posted 3.75 is stored as today's rate.
            page = site.PostBack(page, page.UniqueId("ASPxCallbackPanel_add_curr"), "1", new Fields { [Uc + "add_curr_price$curr_price_value"] = "3.75" });
            Assert.Equal(3.75m, Db.Scalar($"select price from currency_price where curr_id={curr} and f_date=current_date"));

            page = AddLines(site, page, new[] { ("cus_name", id.ToString()), ("amount", "10"), ("curr_name", curr.ToString()) });
            // A line in that currency takes today's rate of 3.75.
            Assert.Equal(3.75m, Db.Scalar($"select curr_price from tr_p_temps where cus_id={id}"));
            // This opens the voucher's rate list: hf_bill_id is -3, the voucher bill id, and the
            // popup value is "1".
            page = site.PostBack(page, page.UniqueId("add_curr_price_tr_ASPxCallbackPanel_add_curr"), "-1",
                new Fields { [Uc + "add_curr_price_tr$hf_bill_id"] = "{\"cpVal\":\"-3\"}", [Uc + "add_curr_price_tr$pcMain_curr_list"] = "1" });
            string rates = page.UniqueId("ASPxGridView_curr_list");
            Assert.Contains(currName, page.Document.QuerySelector("[id$=ASPxGridView_curr_list]").TextContent);
            // Row 0 is put in edit and its rate saved as 4.
            page = site.PostBack(page, rates, "STARTEDIT|0");
            page = site.PostBack(page, rates, "UPDATEEDIT", new Fields { [rates + "$DXEdit_price"] = "4" });
            page.AssertNoError();
            // The temp line now has rate 4 and curr_mod 1, which marks the line's own rate.
            Assert.Equal("4|1", Db.Scalar($"select concat_ws('|',curr_price,curr_mod) from tr_p_temps where cus_id={id}"));
        }
        finally
        {
            Cleanup(party);
            // Temp lines in the currency are deleted before its rates and the currency itself.
            Db.Exec($"delete from tr_p_temps where p_curr_id in (select id from currency where name='{currName}')");
            Db.Exec($"delete from currency_price where curr_id in (select id from currency where name='{currName}')");
            Db.Exec($"delete from currency where name='{currName}'");
        }
    }

    [Fact]
    public void VouchersListPrintsAndOpensAVoucher()
    {
        string party = Unique("عميل قائمة"), note = Unique("سند مسجل");
        var site = Login();
        try
        {
            int id = Account(party);
            // p_id is max+1 so the seeded voucher gets a number no other document uses; its two
            // rows are the party line and the main cash line (-3).
            int pId = Convert.ToInt32(Db.Scalar("select coalesce(max(p_id),0)+1 from transactions"));
            Db.Exec($@"insert into transactions(p_id,p_amount,p_ref_no,p_remarks,cus_id,out,""in"",curr_id,p_curr_id,bill_id,tr_type,cash_id,date_,p_date,user_id,r_user_id,comp_id,remarks)
                values ({pId},75,4321,'{note}',{id},75,-1,0,0,-3,5,-3,'2024-01-13','2024-01-13',1,1,1,'سطر'),
                       ({pId},75,4321,'{note}',-3,75,1,0,0,-3,5,-3,'2024-01-13','2024-01-13',1,1,1,'قبض')");
            var page = site.Get("pages/report_docs.aspx");
            page.AssertNoError();
            var row = page.Document.QuerySelectorAll("tr[data-vi]").First(r => r.TextContent.Contains(note));
            Assert.Contains("4321", row.TextContent);
            Assert.Contains("الصندوق: الصندوق الرئيسي", page.Text());

            // Print answers with a redirect, and the following GET of print_doc returns the PDF.
            Assert.Contains("\"cp_redirect_url\":\"print_doc.aspx\"", Toolbar(site, page, note, "Print").Html);
            Assert.Equal("application/pdf", site.Get("pages/print_doc.aspx").ContentType);

            page = Toolbar(site, page, note, "Edit");
            // The receipt voucher opens as add_doc with t=5, with its number and reference filled
            // in.
            Assert.Equal("/pages/add_doc.aspx?t=5", page.Uri.PathAndQuery);
            Assert.Equal(pId.ToString(), page.Value(Uc + "tr_id"));
            Assert.Equal("4321", page.Value(Uc + "doc_ref_no"));
            // Only the party line is shown; the cash line is not a grid row.
            var line = Assert.Single(page.Document.QuerySelectorAll("[id$=ASPxGridView1] tr[data-vi]"));
            Assert.Contains(party, line.TextContent);

            // Callback -1 on a loaded voucher ends on contact_us, and both rows are still there.
            Assert.Equal(Contact, Callback(site, page, "-1").Uri.AbsolutePath);
            Assert.Equal(2L, Db.Scalar($"select count(*) from transactions where p_id={pId}"));
        }
        finally { Cleanup(party); }
    }

    [Fact]
    public void JournalIsSavedOnlyWhenDebitsEqualCredits()
    {
        string debit = Unique("حساب مدين"), credit = Unique("حساب دائن");
        var site = Login();
        try
        {
            int d = Account(debit), c = Account(credit, 221);
            var page = site.Get("pages/add_daily.aspx");
            page.AssertNoError();
            // The first account takes 100 in the credit column and the second 60 in the debit
            // column.
            page = AddLines(site, page, new[] { ("cus_name", d.ToString()), ("cr_amount", "100"), ("curr_name", "0") },
                new[] { ("cus_name", c.ToString()), ("db_amount", "60"), ("curr_name", "0") });
            // Ordered by in_: the debit line is in_ -1 with 60, the credit line in_ 1 with 100,
            // and both have journal bill_id -2.
            Assert.Equal("-1|60,1|100", Db.Scalar($"select string_agg(concat_ws('|',in_,out),',' order by in_) from tr_p_temps where cus_id in ({d},{c}) and bill_id=-2"));

            page = Callback(site, page, "1");
            // Debits minus credits is 60 − 100 = −40, so the save is refused and the difference
            // shown.
            Assert.Contains("القيد غير متزن:-40", page.Document.QuerySelector("[id$=label_error]").TextContent);
            // 40 more on the debit side gives 100 = 100, so the save reaches contact_us; no
            // transactions are written.
            page = AddLines(site, page, new[] { ("cus_name", c.ToString()), ("db_amount", "40"), ("curr_name", "0") });
            page = Callback(site, page, "1");
            Assert.Equal(Contact, page.Uri.AbsolutePath);
            Assert.Equal(0L, Db.Scalar($"select count(*) from transactions where cus_id in ({d},{c})"));
        }
        finally { Cleanup(debit, credit); }
    }

    [Fact]
    public void JournalLinesKeepApostrophesAndFollowTheDate()
    {
        string debit = Unique("حساب ملاحظة");
        var site = Login();
        try
        {
            int d = Account(debit);
            var page = site.Get("pages/add_daily.aspx");
            string grid = page.UniqueId("ASPxGridView1");
            // The line remark and the header remark are posted together with one new row.
            page = site.PostBack(page, grid, "UPDATEEDIT", new Fields { [grid + ":NC"] = "1", [grid + ":N0:cus_name"] = d.ToString(),
                [grid + ":N0:cr_amount"] = "100.1", [grid + ":N0:curr_name"] = "0", [grid + ":N0:remarks"] = "O'Brien", [Uc + "remarks"] = "قيد O'Neil" });
            page.AssertNoError();
            // The line remark goes to remarks, the header remark to p_remarks, and 100.1 to out.
            Assert.Equal("O'Brien|قيد O'Neil|100.1", Db.Scalar($"select concat_ws('|',remarks,p_remarks,out) from tr_p_temps where cus_id={d}"));
            // B0 edits the existing row's remark in place.
            page = site.PostBack(page, grid, "UPDATEEDIT", new Fields { [grid + ":B0:remarks"] = "O'Hara" });
            page.AssertNoError();
            Assert.Equal("O'Hara", Db.Scalar($"select remarks from tr_p_temps where cus_id={d}"));
            // Callback "2" with a new date moves both date_ and p_date of the pending lines.
            page = Callback(site, page, "2", new Fields { [Uc + "date_"] = "2024-02-03" });
            Assert.Equal("2024-02-03|2024-02-03", Db.Scalar($"select concat_ws('|',date_,p_date) from tr_p_temps where cus_id={d}"));
        }
        finally { Cleanup(debit); }
    }

    [Fact]
    public void JournalsListPrintsAndOpensAJournal()
    {
        string debit = Unique("حساب قيد"), note = Unique("قيد مسجل");
        var site = Login();
        try
        {
            int d = Account(debit);
            int pId = Convert.ToInt32(Db.Scalar("select coalesce(max(p_id),0)+1 from transactions"));
            // Two journal rows (bill_id -2) of 80 each: the account on in 1 and account -3 on in
            // -1.
            Db.Exec($@"insert into transactions(p_id,p_amount,p_ref_no,p_remarks,cus_id,out,""in"",curr_id,p_curr_id,bill_id,date_,p_date,user_id,r_user_id,comp_id)
                values ({pId},80,8765,'{note}',{d},80,1,0,0,-2,'2024-01-14','2024-01-14',1,1,1),({pId},80,8765,'{note}',-3,80,-1,0,0,-2,'2024-01-14','2024-01-14',1,1,1)");
            var page = site.Get("pages/report_daily.aspx");
            page.AssertNoError();
            Assert.Contains("8765", page.Document.QuerySelectorAll("tr[data-vi]").First(r => r.TextContent.Contains(note)).TextContent);

            Assert.Contains("\"cp_redirect_url\":\"print_daily.aspx\"", Toolbar(site, page, note, "Print").Html);
            Assert.Equal("application/pdf", site.Get("pages/print_daily.aspx").ContentType);

            page = Toolbar(site, page, note, "Edit");
            Assert.Equal("/pages/add_daily.aspx", page.Uri.AbsolutePath);
            Assert.Equal("8765", page.Value(Uc + "doc_ref_no"));
            Assert.Equal(note, page.Value(Uc + "remarks"));
            var grid = page.Document.QuerySelector("[id$=ASPxGridView1]");
            Assert.Contains(debit, grid.TextContent);
            // The footer's third and fourth cells are the two column totals, 80 and 80.
            Assert.Equal(new[] { "80", "80" }, grid.QuerySelectorAll("tfoot td").Skip(2).Take(2).Select(t => t.TextContent.Trim()));

            Assert.Equal(Contact, Callback(site, page, "-1").Uri.AbsolutePath);
            Assert.Equal(2L, Db.Scalar($"select count(*) from transactions where p_id={pId}"));
        }
        finally { Cleanup(debit); }
    }

    [Fact]
    public void EmptyJournalAndVoucherListsIgnoreEditAndPrint()
    {
        Db.WaitForSchema();
        // Spaces become underscores in the user name passed to Db.User.
        string user = Unique("t_list").Replace(' ', '_');
        // The user and role exist only for this test and are dropped in finally.
        int role = Db.User(user, "page_id in (2,3)");
        try
        {
            var site = new Site();
            site.Login(user, "pw");
            foreach (var list in new[] { "pages/report_daily.aspx", "pages/report_docs.aspx" })
            {
                var page = site.Get(list);
                page.AssertNoError();
                // The new user sees no rows in either list.
                Assert.Empty(page.Document.QuerySelectorAll("tr[data-vi]"));
                // Edit, Print and open (custom callback 1) run with no row focused and must not
                // return an error page.
                foreach (var arg in new[] { "TOOLBAR|Edit", "TOOLBAR|Print", "CUSTOMCALLBACK|1" })
                    site.PostBack(page, page.UniqueId("ASPxGridView1"), arg).AssertNoError();
            }
        }
        finally { Db.DropUser(user, role); }
    }

    [Fact]
    public void OpeningBalanceSaveEndsOnTheLicencePageAndNewAccountsComeFromItsPopups()
    {
        string party = Unique("عميل افتتاحي"), unknown = Unique("حساب افتتاحي"), fund = Unique("رأس مال");
        var site = Login();
        try
        {
            Account(party);
            var page = site.Get("pages/add_open_tr.aspx");
            page.AssertNoError();
            Assert.Contains("الأرصدة الافتتاحية ورأس المال", page.Document.QuerySelector("[id$=fund_name]").TextContent);
            // Save "1" with an account and amount ends on contact_us, and no transaction is
            // written for the account.
            Assert.Equal(Contact, Callback(site, page, "1", new Fields { [Uc + "acc_name"] = party, [Uc + "amount"] = "500" }).Uri.AbsolutePath);
            Assert.Equal(0L, Db.Scalar($"select count(*) from transactions t join customers c on c.id=t.cus_id where c.name='{party}'"));

            page = site.Get("pages/add_open_tr.aspx");
            // Callback -1 with an unknown account name opens the add-account popup with that name
            // filled in.
            page = Callback(site, page, "-1", new Fields { [Uc + "acc_name"] = unknown, [Uc + "amount"] = "500" });
            Assert.Equal("1", page.Value(Uc + "add_account$ASPxPopupControl2"));
            Assert.Equal(unknown, page.Value(Uc + "add_account$acc_name_add"));

            // Button 0 of account_money makes the fund account under parent 211 and selects it,
            // both in fund_name and in hf.
            page = site.PostBack(page, page.UniqueId("account_money"), "BUTTON|0", new Fields { [Uc + "account_money"] = fund });
            Assert.Equal(211, Db.Scalar($"select acc_p_id from customers where name='{fund}'"));
            Assert.Contains(fund, page.Document.QuerySelector("[id$=fund_name]").TextContent);
            Assert.Equal($"{{\"cbVal\":\"{fund}\"}}", page.Value(Uc + "hf"));
        }
        finally { Cleanup(party, unknown, fund); }
    }

    [Fact]
    public void OpeningListOpensABalanceWhoseEditorUpdatesDeletesAndSwitchesModes()
    {
        string party = Unique("عميل رصيد");
        var site = Login();
        try
        {
            int id = Account(party);
            // The account has two opening rows (bill_id -1): 1000 with in 1 and 300 with in -1.
            Db.Exec($@"insert into transactions(cus_id,date_,""in"",out,remarks,bill_id,fund_id,curr_id,r_user_id,user_id,comp_id)
                values ({id},'2024-01-01',1,1000,'مدين أول',-1,-13,0,1,1,1),({id},'2024-01-01',-1,300,'دائن أول',-1,-13,0,1,1,1)");
            var page = site.Get("pages/report_opening.aspx");
            page.AssertNoError();
            var cells = page.Document.QuerySelectorAll("tr[data-vi]").First(r => r.TextContent.Contains("دائن أول")).QuerySelectorAll("td").Select(c => c.TextContent.Trim()).ToArray();
            // The in -1 row shows 0 in the first amount column and 300 in the second.
            Assert.Equal(new[] { party, "2024-01-01", "0", "300", "ريال", "الأرصدة الافتتاحية ورأس المال", "دائن أول" }, cells);

            // Edit opens the editor with the account, the amount 300 and side -1, and with l_add
            // hidden.
            page = Toolbar(site, page, "دائن أول", "Edit");
            Assert.Equal("/pages/add_open_tr.aspx", page.Uri.AbsolutePath);
            Assert.Equal(party, page.Value(Uc + "acc_name"));
            Assert.Equal("300", page.Value(Uc + "amount"));
            Assert.Equal("-1", page.Value(Uc + "l_cr_db"));
            Assert.Contains("data-name=\"l_add\" style=\"display:none\"", page.Html);
            // The grid lists the account's other opening row, the 1000 one.
            Assert.Contains("مدين أول", page.Document.QuerySelector("[id$=ASPxGridView1]").TextContent);
            // Callback "2" on the opened balance ends on contact_us.
            Assert.Equal(Contact, Callback(site, page, "2").Uri.AbsolutePath);

            page = site.Get("pages/add_open_tr.aspx");
            // Callback -300 hides l_save.
            page = Callback(site, page, "-300");
            Assert.Contains("data-name=\"l_save\" style=\"display:none\"", page.Html);
            // Callback -200 with an account and fund hides l_add instead.
            page = Callback(site, page, "-200", new Fields { [Uc + "acc_name"] = party, [Uc + "hf"] = "{\"cbVal\":\"الأرصدة الافتتاحية ورأس المال\"}" });
            Assert.Contains("data-name=\"l_add\" style=\"display:none\"", page.Html);
            // Callback "3" then ends on contact_us, and the account still has exactly two opening
            // rows.
            Assert.Equal(Contact, Callback(site, page, "3").Uri.AbsolutePath);
            Assert.Equal(2L, Db.Scalar($"select count(*) from transactions where bill_id=-1 and (cus_id={id} or t_cus_id={id})"));

            page = site.Get("pages/add_open_tr.aspx");
            string grid = page.UniqueId("ASPxGridView1");
            // The custom callback with the account id loads that account's opening rows into the
            // grid.
            page = site.PostBack(page, grid, "CUSTOMCALLBACK|" + id, new Fields { [Uc + "acc_name"] = party });
            var row = page.Document.QuerySelectorAll("tr[data-vi]").First(r => r.TextContent.Contains("مدين أول"));
            // Deleting the 1000 row leaves only the 300 row.
            page = site.PostBack(page, grid, "DELETEROW|" + row.GetAttribute("data-vi"));
            Assert.Equal("دائن أول", Db.Scalar($"select string_agg(remarks,',') from transactions where bill_id=-1 and (cus_id={id} or t_cus_id={id})"));
        }
        finally { Cleanup(party); }
    }
}
