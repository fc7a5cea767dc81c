/*
 * End-to-end tests for the items area (the items grid, units, unit conversions, sale prices,
 * currencies and rates, and Excel import) that sign in through Site, drive the DevExpress grids
 * with postbacks, and check the results with SQL through Db. Each test makes its own rows with
 * names suffixed by Tag, so runs against a shared database don't collide, and most of them find
 * rows by these names. StartEdit and Save are the shared way to open and submit a grid's edit row.
 * Workbook builds the .xlsx files that Import uploads, and Import then runs the import.
 */
using System.IO.Compression;
using System.Security;
using System.Text;

namespace Brinovel.Tests;

// Items, units, unit conversions, sale prices, currencies and rates, Excel import of items.
public class ItemsTests
{
    /// <summary>
    /// Six hex characters from a fresh Guid, fixed once per test run and appended to every name and
    /// barcode the tests create, so unique-name checks in the database don't fail on earlier runs'
    /// rows.
    /// </summary>
    static readonly string Tag = Guid.NewGuid().ToString("N")[..6];

    /// <summary>
    /// Waits for the schema before the first request, then returns a logged-in Site that the test
    /// uses for all its later requests.
    /// </summary>
    static Site SignedIn()
    {
        Db.WaitForSchema();
        var site = new Site();
        site.Login();
        return site;
    }

    /// <summary>
    /// Scalars come back as different numeric types (count(*) yields a long, as the 0L asserts
    /// show), so Convert.ToInt32 is used rather than a cast.
    /// </summary>
    static int Id(string sql) => Convert.ToInt32(Db.Scalar(sql));

    /// <summary>
    /// Writes straight to the database for company 1 and branch 1; a null barcode becomes the SQL
    /// literal null instead of a quoted empty string.
    /// </summary>
    static int NewItem(string name, string barcode = null) =>
        Id($"insert into items(name, barcode, comp_id, o_br_id) values('{name}', {(barcode == null ? "null" : $"'{barcode}'")}, 1, 1) returning id");

    static int NewUnit(string name) => Id($"insert into units(name, code) values('{name}', '{name}') returning id");

    /// <summary>
    /// The form field name of a grid editor is the grid's UniqueID plus "$DXEdit_" and the column's
    /// field name.
    /// </summary>
    static string Edit(Page page, string grid, string field) => page.UniqueId(grid) + "$DXEdit_" + field;

    // Starts editing visible row vi (the grids page by 20 rows).
    static Page StartEdit(Site site, Page page, string grid, int vi)
    {
        // Visible indexes count across all pages, so the grid first moves to page vi / 20 before
        // it opens the row. For example, vi 45 posts PAGE|2 and then STARTEDIT|45.
        if (vi >= 20) page = site.PostBack(page, page.UniqueId(grid), "PAGE|" + vi / 20);
        return site.PostBack(page, page.UniqueId(grid), "STARTEDIT|" + vi);
    }

    // Presses Update of the grid's edit row (offered beside Cancel) with the editors' values.
    static Page Save(Site site, Page page, string grid, Dictionary<string, string> values, params string[] unchecked_)
    {
        // Fails fast unless the grid shows an Update link directly followed by Cancel, that is,
        // unless an edit or new row is open.
        Assert.NotNull(page.Document.QuerySelector($"[id$={grid}] a[data-cmd=UPDATEEDIT] + a[data-cmd=CANCELEDIT]"));
        var form = page.Fields();
        foreach (var v in values) form[Edit(page, grid, v.Key)] = v.Value;
        // Taking a field out of the form posts it the way a browser posts an unchecked checkbox,
        // which omits it, so listing "is_active" here clears that flag.
        foreach (var f in unchecked_) form.Remove(Edit(page, grid, f));
        form["__EVENTTARGET"] = page.UniqueId(grid);
        form["__EVENTARGUMENT"] = "UPDATEEDIT";
        return site.Post(page, form);
    }

    [Fact]
    public void ItemsGridAddsAndEditsAnItem()
    {
        var site = SignedIn();
        int box = NewUnit("كرتون " + Tag);
        var page = site.Get("pages/items.aspx");
        page.AssertNoError();
        page = site.PostBack(page, page.UniqueId("ASPxGridView1"), "ADDNEW");
        page = Save(site, page, "ASPxGridView1", new()
        {
            ["name"] = "صنف " + Tag, ["item_type_id"] = "0", ["barcode"] = "BC" + Tag, ["unit_id"] = "0", ["unit_item_id"] = box.ToString(),
            ["unit_item_val"] = "12", ["o_qty"] = "5", ["o_cost"] = "2.5", ["o_date"] = "2024-01-01", ["e_date"] = "2025-06-30", ["remarks"] = "r",
        });
        page.AssertNoError();
        // The new row must carry every entered value, be active by default, and get the lowest
        // non-negative branch of company 1 as its opening branch.
        int id = Id($"select id from items where name='صنف {Tag}' and comp_id=1 and barcode='BC{Tag}' and o_qty=5 and o_cost=2.5 and o_date='2024-01-01' " +
                    "and e_date='2025-06-30' and is_active=1 and o_br_id=(select min(id) from branches where comp_id=1 and id>=0)");
        // An entered factor of 12 is stored as its reciprocal in unit_item: 1/12 rounds to
        // 0.083333.
        Assert.Equal(0.083333m, Db.Scalar($"select round(u_val, 6) from unit_item where item_id={id} and unit_id={box}"));

        // The row's visible index is the number of company-1 items with a smaller id, which relies
        // on the grid listing items in id order.
        page = StartEdit(site, page, "ASPxGridView1", Id($"select count(*) from items where comp_id=1 and id<{id}"));
        Assert.Equal("BC" + Tag, page.Value(Edit(page, "ASPxGridView1", "barcode")));
        // Clearing the barcode must store null, and leaving out is_active must deactivate the
        // item. The factor 6 is then stored as 1/6 = 0.166667.
        Save(site, page, "ASPxGridView1", new() { ["unit_item_val"] = "6", ["barcode"] = "" }, "is_active").AssertNoError();
        Assert.Equal(0, Id($"select is_active from items where id={id} and barcode is null"));
        Assert.Equal(0.166667m, Db.Scalar($"select round(u_val, 6) from unit_item where item_id={id} and unit_id={box}"));
    }

    [Fact]
    public void SavingAnItemKeepsItsUnchangedUnitFactor()
    {
        var site = SignedIn();
        int item = NewItem("عامل " + Tag), carton = NewUnit("كرتونة " + Tag);
        // The factor is stored directly as 12 here, not as a reciprocal, to check that a save
        // which doesn't touch it leaves it exactly as stored.
        Db.Exec($"insert into unit_item(item_id, unit_id, u_val) values({item}, {carton}, 12)");   // a carton of 12 pieces
        var page = StartEdit(site, site.Get("pages/items.aspx"), "ASPxGridView1", Id($"select count(*) from items where comp_id=1 and id<{item}"));
        Save(site, page, "ASPxGridView1", new() { ["remarks"] = "ملاحظة" }).AssertNoError();
        Assert.Equal("12", Db.Scalar($"select u_val from unit_item where item_id={item} and unit_id={carton}").ToString());
    }

    [Fact]
    public void ItemsGridRefusesDuplicateNameOrBarcode()
    {
        var site = SignedIn();
        NewItem("مكرر " + Tag, "DUP" + Tag);
        // The first two rows repeat the seeded barcode and then the seeded name, and both must be
        // refused. The last two have empty barcodes, which must both be saved, because an empty
        // barcode becomes null and doesn't count as a duplicate.
        foreach (var (name, barcode) in new[] { ("آخر " + Tag, "DUP" + Tag), ("مكرر " + Tag, "NEW" + Tag), ("بلا باركود 1 " + Tag, ""), ("بلا باركود 2 " + Tag, "") })
        {
            var page = site.Get("pages/items.aspx");
            page = site.PostBack(page, page.UniqueId("ASPxGridView1"), "ADDNEW");
            Save(site, page, "ASPxGridView1", new() { ["name"] = name, ["barcode"] = barcode, ["item_type_id"] = "0" }).AssertNoError();
        }
        Assert.Equal(0L, Db.Scalar($"select count(*) from items where name='آخر {Tag}' or barcode='NEW{Tag}'"));
        Assert.Equal(2L, Db.Scalar($"select count(*) from items where name like 'بلا باركود _ {Tag}' and barcode is null"));

        var empty = site.Get("pages/items.aspx");
        empty = site.PostBack(empty, empty.UniqueId("ASPxGridView1"), "ADDNEW");
        // A name of only a space must count as empty: the page shows its name-required message and
        // saves nothing, not even the unique barcode.
        empty = Save(site, empty, "ASPxGridView1", new() { ["name"] = " ", ["barcode"] = "EMPTY" + Tag, ["item_type_id"] = "0" });
        Assert.Contains("أدخل اسم الصنف", empty.Html);
        Assert.Equal(0L, Db.Scalar($"select count(*) from items where barcode='EMPTY{Tag}'"));
    }

    [Fact]
    public void ItemTypeAndUnitAreAddedFromTheirPopups()
    {
        var site = SignedIn();
        var page = site.Get("pages/items.aspx");
        // The callback panel's parameter picks what is added: "1" posts the item-type popup's text
        // and "2" posts the unit popup's text.
        page = site.PostBack(page, page.UniqueId("ASPxCallbackPanel1"), "1", new Dictionary<string, string> { [page.NameOf("item_type_add")] = "نوع " + Tag });
        page = site.PostBack(page, page.UniqueId("ASPxCallbackPanel1"), "2", new Dictionary<string, string> { [page.NameOf("unit_add")] = "وحدة " + Tag });
        page.AssertNoError();
        Assert.Equal(1L, Db.Scalar($"select count(*) from item_type where name='نوع {Tag}' and comp_id=1"));
        Assert.Equal(1L, Db.Scalar($"select count(*) from units where name='وحدة {Tag}' and code='وحدة {Tag}'"));
        page = site.PostBack(page, page.UniqueId("ASPxGridView1"), "ADDNEW");
        // The unit just added must already be offered in the new row's unit dropdown, without
        // reloading the page.
        Assert.Contains("وحدة " + Tag, page.Document.QuerySelector($"select[name='{Edit(page, "ASPxGridView1", "unit_id")}']").TextContent);
    }

    [Fact]
    public void UnitConversionsOfTheFocusedItem()
    {
        var site = SignedIn();
        int item = NewItem("تحويل " + Tag), unit = NewUnit("علبة " + Tag);
        var page = site.Get("pages/items.aspx");
        int vi = Id($"select count(*) from items where comp_id=1 and id<{item}");
        // The items grid must show the page that holds the item, so that the focused index posted
        // below points at a row on that page.
        if (vi >= 20) page = site.PostBack(page, page.UniqueId("ASPxGridView1"), "PAGE|" + vi / 20);
        string grid4 = page.UniqueId("ASPxGridView4"), panel = page.UniqueId("callbackPanel");
        // Focuses the item in three ways at once: the callback argument is its id, the hidden
        // field's cbVal holds it, and the items grid's posted value is its visible index.
        page = site.PostBack(page, panel, item.ToString(), new Dictionary<string, string> { [page.NameOf("hf")] = $"{{\"cbVal\":{item}}}", [page.UniqueId("ASPxGridView1")] = vi.ToString() });
        // Before anything is added, the conversions grid shows exactly one row for the new item,
        // whose key begins with that item's unit_item id.
        Assert.Single(page.Document.QuerySelectorAll($"[id$=ASPxGridView4] tr[data-key^='{Id($"select id from unit_item where item_id={item}")}|']"));

        page = site.PostBack(page, grid4, "ADDNEW");
        Assert.Equal("تحويل " + Tag, page.Value(Edit(page, "ASPxGridView4", "item_name")));
        // A negative factor is accepted and stored as its absolute value: -6 becomes 6.
        page = Save(site, page, "ASPxGridView4", new() { ["unit_id"] = unit.ToString(), ["u_val"] = "-6" });
        Assert.Contains("\"cpUpdate\":true", page.Html);
        // Refreshing the panel with "-1" must close the edit row; the editor name vanishes from
        // the markup.
        page = site.PostBack(page, panel, "-1");
        Assert.DoesNotContain(Edit(page, "ASPxGridView4", "u_val"), page.Html);
        Assert.Equal(6m, Db.Scalar($"select u_val from unit_item where item_id={item} and unit_id={unit}"));

        // Visible index 1 is the conversion this test added, listed after the row the item already
        // had.
        page = site.PostBack(site.PostBack(page, grid4, "STARTEDIT|1"), grid4, "UPDATEEDIT", new Dictionary<string, string> { [Edit(page, "ASPxGridView4", "u_val")] = "12" });
        Assert.Equal(12m, Db.Scalar($"select u_val from unit_item where item_id={item} and unit_id={unit}"));
        site.PostBack(site.PostBack(page, panel, "-1"), grid4, "DELETEROW|1").AssertNoError();
        // Deleting the conversion must remove its row and leave the item's other conversion in
        // place.
        Assert.Equal(0L, Db.Scalar($"select count(*) from unit_item where item_id={item} and unit_id={unit}"));
    }

    [Fact]
    public void ItemsExportToXlsxAndPdf()
    {
        var site = SignedIn();
        NewItem("تصدير " + Tag);
        var page = site.Get("pages/items.aspx");
        var xlsx = site.PostBack(page, page.UniqueId("ASPxGridView1"), "TOOLBAR|ExportToXLSX");
        // The XLSX is a zip package, so the test opens it and looks for the item's name in the
        // first worksheet's XML.
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", xlsx.ContentType);
        using (var zip = new ZipArchive(new MemoryStream(xlsx.Body)))
            Assert.Contains("تصدير " + Tag, new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()).ReadToEnd());
        var pdf = site.PostBack(page, page.UniqueId("ASPxGridView1"), "TOOLBAR|ExportToPDF");
        // A PDF begins with the ASCII bytes "%PDF".
        Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf.Body, 0, 4));
    }

    [Fact]
    public void UnitsPageAddsRenamesAndRefusesADuplicate()
    {
        var site = SignedIn();
        var page = site.Get("pages/units.aspx");
        page.AssertNoError();
        page = Save(site, site.PostBack(page, page.UniqueId("ASPxGridView1"), "ADDNEW"), "ASPxGridView1", new() { ["name"] = "لتر " + Tag, ["code"] = "L" });
        int id = Id($"select id from units where name='لتر {Tag}' and code='L'");
        Assert.Contains("لتر " + Tag, page.Text());
        page = StartEdit(site, page, "ASPxGridView1", Id($"select count(*) from units where id<{id}"));
        page = Save(site, page, "ASPxGridView1", new() { ["name"] = "ليتر " + Tag });
        Assert.Equal("ليتر " + Tag, Db.Scalar($"select name from units where id={id}"));

        page = Save(site, site.PostBack(page, page.UniqueId("ASPxGridView1"), "ADDNEW"), "ASPxGridView1", new() { ["name"] = "ليتر " + Tag });
        // 23505 is PostgreSQL's unique-violation SQLSTATE. A second unit with the renamed name
        // must surface that error, keep the edit row open with its name editor, and leave only one
        // such unit.
        Assert.Contains("23505", page.Html);
        Assert.NotNull(page.Value(Edit(page, "ASPxGridView1", "name")));
        Assert.Equal(1L, Db.Scalar($"select count(*) from units where name='ليتر {Tag}'"));
    }

    [Fact]
    public void UnitItemPageAddsEditsAndDeletesAConversion()
    {
        var site = SignedIn();
        string name = "وحدات " + Tag;
        int item = NewItem(name), unit = NewUnit("دزينة " + Tag);
        var page = site.Get("pages/unit_item.aspx");
        page.AssertNoError();
        page = site.PostBack(page, page.UniqueId("ASPxGridView1"), "ADDNEW");
        // A negative factor is stored as its absolute value, so -24 becomes 24.
        page = Save(site, page, "ASPxGridView1", new() { ["item_id"] = item.ToString(), ["unit_id"] = unit.ToString(), ["u_val"] = "-24" });
        Assert.Equal(24m, Db.Scalar($"select u_val from unit_item where item_id={item} and unit_id={unit}"));
        // This grid lists conversions ordered by item name and then factor, so the row's visible
        // index is the count of rows that sort before (name, 24) in a row comparison.
        int vi = Id($"select count(*) from unit_item a join items b on b.id=a.item_id where b.comp_id=1 and (b.name, a.u_val) < ('{name}', 24)");
        page = Save(site, StartEdit(site, page, "ASPxGridView1", vi), "ASPxGridView1", new() { ["u_val"] = "12" });
        Assert.Equal(12m, Db.Scalar($"select u_val from unit_item where item_id={item} and unit_id={unit}"));
        site.PostBack(page, page.UniqueId("ASPxGridView1"), "DELETEROW|" + vi).AssertNoError();
        // One row remains for the item, the conversion it already had before the test added its
        // own.
        Assert.Equal(1L, Db.Scalar($"select count(*) from unit_item where item_id={item}"));
    }

    [Fact]
    public void ItemPricePageSetsOnePricePerItem()
    {
        var site = SignedIn();
        string name = "سعر " + Tag;
        int item = NewItem(name);
        var page = site.Get("pages/item_price.aspx");
        page.AssertNoError();
        page = site.PostBack(page, page.UniqueId("ASPxGridView1"), "ADDNEW");
        // The price is stored as its absolute value (-12.5 becomes 12.5), and the currency
        // defaults to 0 when none is given.
        page = Save(site, page, "ASPxGridView1", new() { ["item_id"] = item.ToString(), ["sls_u_price"] = "-12.5", ["date_"] = "2024-02-01" });
        Assert.Equal(1L, Db.Scalar($"select count(*) from item_price where item_id={item} and sls_u_price=12.5 and curr_id=0 and date_='2024-02-01'"));
        int vi = Id($"select count(*) from item_price a join items b on b.id=a.item_id where b.comp_id=1 and b.name<'{name}'");
        // Editing must update the existing price row, not add a second one for the same item.
        Save(site, StartEdit(site, page, "ASPxGridView1", vi), "ASPxGridView1", new() { ["sls_u_price"] = "15" }).AssertNoError();
        Assert.Equal(15m, Db.Scalar($"select sls_u_price from item_price where item_id={item}"));
        Assert.Equal(1L, Db.Scalar($"select count(*) from item_price where item_id={item}"));
    }

    [Fact]
    public void CurrencyRatesCloseThePreviousRateAndRepriceTransactions()
    {
        var site = SignedIn();
        var page = site.Get("pages/currency.aspx");
        page.AssertNoError();
        page = Save(site, site.PostBack(page, page.UniqueId("ASPxGridView1"), "ADDNEW"), "ASPxGridView1", new() { ["name"] = "عملة " + Tag, ["code"] = "C" + Tag });
        int curr = Id($"select id from currency where name='عملة {Tag}'");
        // A transaction in the new currency dated 2024-03-01, which falls inside the first rate's
        // period. It is deleted in the finally block so the shared database isn't left with it.
        int tr = Id($"insert into transactions(p_id, cus_id, out, \"in\", curr_id, bill_id, date_, comp_id, user_id, r_user_id) values(0, -3, 10, 1, {curr}, -2, '2024-03-01', 1, 1, 1) returning id");
        try
        {
            string grid2 = page.UniqueId("ASPxGridView2");
            // Loads the rates grid for the new currency and posts the currency grid's focused
            // index along with it.
            page = site.PostBack(page, grid2, "CUSTOMCALLBACK|" + curr, new Dictionary<string, string> { [page.UniqueId("ASPxGridView1")] = Id($"select count(*) from currency where id<{curr}").ToString() });
            foreach (var (price, date) in new[] { ("3.75", "2024-01-01"), ("3.8", "2024-06-01") })
            {
                page = site.PostBack(page, grid2, "ADDNEW");
                // Each new rate row must start with the currency already set from the focused
                // currency row.
                Assert.Equal(curr.ToString(), page.Value(Edit(page, "ASPxGridView2", "curr_id")));
                page = Save(site, page, "ASPxGridView2", new() { ["price"] = price, ["f_date"] = date });
            }
            Assert.Contains("3.8", page.Text());
            // Adding the 2024-06-01 rate must close the earlier rate on the day before,
            // 2024-05-31, and leave the new rate open-ended, with a null t_date.
            Assert.Equal("2024-05-31", Db.Scalar($"select t_date::text from currency_price where curr_id={curr} and f_date='2024-01-01'"));
            Assert.Null(Db.Scalar($"select t_date from currency_price where curr_id={curr} and f_date='2024-06-01'"));
            // The transaction is repriced at 3.75, the rate whose period holds 2024-03-01, and
            // that may happen some time after the save. The loop polls up to 50 times at 200 ms,
            // about 10 seconds, before the assert.
            for (int i = 0; i < 50 && (decimal)Db.Scalar($"select curr_price from transactions where id={tr}") != 3.75m; i++) Thread.Sleep(200);
            Assert.Equal(3.75m, Db.Scalar($"select curr_price from transactions where id={tr}"));
        }
        finally { Db.Exec($"delete from transactions where id={tr}"); }
    }

    // A one-sheet workbook (inline strings, numbers as numbers), as a user would fill the sample.
    internal static byte[] Workbook(params object[][] rows)
    {
        // Only the common prefix of the OpenXML namespace URIs; each part adds the rest.
        const string ns = "http://schemas.openxmlformats.org/";
        var sheet = new StringBuilder();
        for (int r = 0; r < rows.Length; r++)
        {
            // Rows and cells are numbered from 1 in A1 style, and a cell's column letter is 'A'
            // plus its index, which covers at most 26 columns.
            sheet.Append($"<row r=\"{r + 1}\">");
            // Strings become XML-escaped inline strings, so no shared-strings part is needed.
            // Anything else is written in the invariant culture, so 2.5 is written as "2.5"
            // whatever the machine's locale.
            for (int c = 0; c < rows[r].Length; c++)
                sheet.Append(rows[r][c] is string s
                    ? $"<c r=\"{(char)('A' + c)}{r + 1}\" t=\"inlineStr\"><is><t>{SecurityElement.Escape(s)}</t></is></c>"
                    : $"<c r=\"{(char)('A' + c)}{r + 1}\"><v>{Convert.ToString(rows[r][c], System.Globalization.CultureInfo.InvariantCulture)}</v></c>");
            sheet.Append("</row>");
        }
        // The five parts of a minimal package: content types, the package relationship to the
        // workbook, the workbook with one sheet, its relationship to the worksheet, and the
        // worksheet itself.
        var parts = new Dictionary<string, string>
        {
            ["[Content_Types].xml"] = $"<Types xmlns=\"{ns}package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
            ["_rels/.rels"] = $"<Relationships xmlns=\"{ns}package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{ns}officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
            ["xl/workbook.xml"] = $"<workbook xmlns=\"{ns}spreadsheetml/2006/main\" xmlns:r=\"{ns}officeDocument/2006/relationships\"><sheets><sheet name=\"s\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
            ["xl/_rels/workbook.xml.rels"] = $"<Relationships xmlns=\"{ns}package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{ns}officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
            ["xl/worksheets/sheet1.xml"] = $"<worksheet xmlns=\"{ns}spreadsheetml/2006/main\"><sheetData>{sheet}</sheetData></worksheet>",
        };
        var stream = new MemoryStream();
        // The archive must be disposed before the bytes are read, because disposing writes the
        // zip's central directory. leaveOpen keeps the MemoryStream usable for ToArray.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            foreach (var part in parts)
                using (var writer = new StreamWriter(zip.CreateEntry(part.Key).Open())) writer.Write(part.Value);
        return stream.ToArray();
    }


    /// <summary>
    /// Follows the path a user takes: the items toolbar's Import leads to excel_import.aspx, the
    /// workbook is uploaded and must be reported valid, and a CUSTOMCALLBACK with "1" runs the
    /// import.
    /// </summary>
    static Page Import(Site site, byte[] workbook)
    {
        var page = site.Get("pages/items.aspx");
        page = site.PostBack(page, page.UniqueId("ASPxGridView1"), "TOOLBAR|Import");
        Assert.EndsWith("/pages/excel_import.aspx", page.Uri.AbsolutePath);
        page = site.Upload(page, "ASPxUploadControl2", "items.xlsx", workbook);
        page.AssertNoError();
        Assert.Contains("\"isValid\":true", page.Html);
        return site.PostBack(page, page.UniqueId("ASPxGridView1"), "CUSTOMCALLBACK|1");
    }

    [Fact]
    public void SampleWorkbookHasTheImportColumns()
    {
        var site = SignedIn();
        var page = site.Get("pages/excel_import.aspx");
        page.AssertNoError();
        var sample = site.Click(page, "ASPxButton1");
        Assert.EndsWith("/UploadFiles/Items_Sample.xlsx", sample.Uri.AbsolutePath);
        using var zip = new ZipArchive(new MemoryStream(sample.Body));
        var xml = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()).ReadToEnd();
        int at = 0;
        // Each header is searched for from where the previous one was found, so the assert checks
        // both that all eight are present and that they appear in this order.
        foreach (var header in new[] { "اسم الصنف", "الباركود", "كمية أول المدة", "تكلفة الوحدة", "الوحدة", "نوع الصنف", "سعر البيع", "ملاحظات" })
            Assert.True((at = xml.IndexOf(header, at)) >= 0, header);
    }

    [Fact]
    public void ExcelImportCreatesItemsUnitsTypesAndPrices()
    {
        var site = SignedIn();
        // Headers are taken by position, not by their text. The second row has only a name, so
        // every other field must fall back to defaults: quantity 0, a null barcode, and unit and
        // type 0.
        var page = Import(site, Workbook(
            new object[] { "الاسم", "الباركود", "الكمية", "التكلفة", "الوحدة", "النوع", "السعر", "ملاحظات" },
            new object[] { "مستورد " + Tag, "IMP" + Tag, 10, 2.5, "رزمة " + Tag, "فئة " + Tag, 7, "ملاحظة" },
            new object[] { "مستورد 2 " + Tag }));
        page.AssertNoError();
        Assert.EndsWith("/pages/items.aspx", page.Uri.AbsolutePath);
        int id = Id($"select i.id from items i join units u on u.id=i.unit_id join item_type t on t.id=i.item_type_id where i.name='مستورد {Tag}' " +
                    $"and i.barcode='IMP{Tag}' and i.o_qty=10 and i.o_cost=2.5 and u.name='رزمة {Tag}' and t.name='فئة {Tag}' and i.remarks='ملاحظة' and i.o_br_id=1");
        // The seventh column becomes the item's sale price.
        Assert.Equal(7m, Db.Scalar($"select sls_u_price from item_price where item_id={id}"));
        Assert.Equal(1L, Db.Scalar($"select count(*) from items where name='مستورد 2 {Tag}' and o_qty=0 and barcode is null and unit_id=0 and item_type_id=0"));
    }

    [Fact]
    public void ExcelImportListsBadRowsAndImportsNothing()
    {
        var site = SignedIn();
        NewItem("موجود " + Tag, "EX" + Tag);
        // After the header, each row breaks one rule: no name, a barcode already in use, a name
        // already in use, the same name twice in the file, and a quantity that isn't a number. The
        // last row is valid.
        var page = Import(site, Workbook(
            new object[] { "الاسم", "الباركود", "الكمية" },
            new object[] { "", "E1" + Tag, 1 },
            new object[] { "جديد " + Tag, "EX" + Tag },
            new object[] { "موجود " + Tag },
            new object[] { "مزدوج " + Tag, "", 1 },
            new object[] { "مزدوج " + Tag, "", 2 },
            new object[] { "كمية " + Tag, "", "abc" },
            new object[] { "سليم " + Tag, "OK" + Tag, 3 }));
        page.AssertNoError();
        Assert.EndsWith("/pages/excel_import.aspx", page.Uri.AbsolutePath);
        // When any row fails, the page stays on the import page, reports the failure, and lists
        // each row's message.
        Assert.Contains("\"cpFailure\":true", page.Html);
        foreach (var message in new[] { "اسم الصنف مطلوب", "الباركود مكرر", "الصنف موجود مسبقا", "الصنف مكرر في الملف", "الكمية غير صحيحة" })
            Assert.Contains(message, page.Text());
        // The import is all or nothing: not even the valid row, or the first of the two repeated
        // rows, may be saved.
        Assert.Equal(0L, Db.Scalar($"select count(*) from items where name in ('سليم {Tag}', 'جديد {Tag}', 'كمية {Tag}', 'مزدوج {Tag}')"));
    }

    [Fact]
    public void ExcelImportTakesASheetWithColumnsAfterTheRemarks()
    {
        var site = SignedIn();
        // Columns after the remarks column must be ignored rather than making the sheet invalid,
        // and empty unit and type cells are accepted.
        var page = Import(site, Workbook(
            new object[] { "الاسم", "الباركود", "الكمية", "التكلفة", "الوحدة", "النوع", "السعر", "ملاحظات", "المورد", "المخزن" },
            new object[] { "عريض " + Tag, "", 4, 1.5, "", "", 0, "ملاحظة", "مورد", "رئيسي" }));
        page.AssertNoError();
        Assert.EndsWith("/pages/items.aspx", page.Uri.AbsolutePath);
        Assert.Equal(1L, Db.Scalar($"select count(*) from items where name='عريض {Tag}' and o_qty=4 and o_cost=1.5 and remarks='ملاحظة'"));
    }
}
