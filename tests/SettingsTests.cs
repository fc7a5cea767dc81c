/*
 * Drives the settings, error-log and backup pages through a signed-in Site session, and checks
 * what they did by reading the database directly with Db. Each test seeds its own rows, using a t4
 * prefix where they are text. Each one then removes or restores those rows in a finally block, so
 * later tests see the data as it was. The settings test snapshots every sys_conf row as one
 * id=value string before it changes anything, and writes each value back afterwards.
 */
using System.Text;

namespace Brinovel.Tests;

// Settings (pages/others.aspx), the error log (pages/logs.aspx), backup and restore (pages/backup_db.aspx).
public class SettingsTests
{
    /// <summary>
    /// Prefix of the posted names of the settings controls; Value and the form dictionary are keyed
    /// by these full names, not by the short control ids.
    /// </summary>
    const string Uc = "ctl00$ContentPlaceHolder1$uc_test$";

    /// <summary>
    /// Builds one comma-separated id=value list ordered by id, such as 1=-3,7=0,10=0. It is
    /// compared whole after a save and also serves as the snapshot restored in the finally block.
    /// </summary>
    static string Conf() => (string)Db.Scalar("select string_agg(id||'='||value_, ',' order by id) from sys_conf");


    [Fact]
    public void SettingsAreShownAndSaved()
    {
        string before = Conf();
        // Creates a customer to pick as the cash account; its returned id is the value
        // cash_type_rl must accept and store in row 1.
        var cash = Db.Scalar("insert into customers(comp_id,name,acc_p_id) values(1,'t4 صندوق الفرع',121) returning id");
        try
        {
            // Rows 1, 12 and 13 get distinct values and rows 7 and 10 get 0, so the page's first
            // values can be traced back: row 1 shows as -3, row 12 as the remark, and row 13 = 1
            // as a checked cost_price.
            Db.Exec("update sys_conf set value_=case id when 12 then 't4 تذييل' when 1 then '-3' when 13 then '1' else '0' end where id in (1,7,10,12,13)");
            var site = new Site();
            site.Login();
            var page = site.Get("pages/others.aspx");
            page.AssertNoError();
            Assert.Equal("t4 تذييل", page.Value(Uc + "account_remarks"));
            Assert.Equal("0", page.Value(Uc + "printer_type"));
            Assert.Equal("-3", page.Value(Uc + "cash_type_rl"));
            Assert.Equal("on", page.Value(Uc + "cost_price"));
            // Fields leaves out unchecked checkboxes, so Value returns null for one.
            Assert.Null(page.Value(Uc + "qty_nevgative"));

            var form = page.Fields();
            form[Uc + "printer_type"] = "1";
            form[Uc + "avg_type"] = "1";
            form[Uc + "cash_type_rl"] = cash.ToString();
            // The apostrophes check that quoted text survives the save and the reload unchanged.
            form[Uc + "thermal_remarks"] = "شكراً 'لزيارتكم'";
            form[Uc + "thermal_printer_name"] = "POS-80";
            form[Uc + "account_remarks"] = "";
            form[Uc + "qty_nevgative"] = "on";
            form[Uc + "qr_bill"] = "on";
            // Dropping a checkbox's field is how a browser posts an unchecked box; row 13 then
            // reads 0 after the save.
            form.Remove(Uc + "cost_price");
            form.Remove(Uc + "bill_type");
            // Targets the form layout's save control, so the post runs as that control's postback.
            form["__EVENTTARGET"] = page.UniqueId("ASPxFormLayout1_E2");
            form["__EVENTARGUMENT"] = "";
            site.Post(page, form).AssertNoError();
            // The whole table is compared, so a row written where it should not be also fails the
            // test; 12= shows that the cleared remark is stored as empty.
            Assert.Equal($"1={cash},7=1,8=شكراً 'لزيارتكم',9=POS-80,10=1,11=1,12=,13=0,14=1,15=1,16=1,17=0,18=1", Conf());

            page = site.Get("pages/others.aspx");
            Assert.Equal(cash.ToString(), page.Value(Uc + "cash_type_rl"));
            Assert.Equal("شكراً 'لزيارتكم'", page.Value(Uc + "thermal_remarks"));
            Assert.Equal("POS-80", page.Value(Uc + "thermal_printer_name"));
            Assert.Equal("on", page.Value(Uc + "qr_bill"));
            Assert.Null(page.Value(Uc + "bill_type"));
        }
        finally
        {
            // Each pair is split at its first '=' only, so a value containing '=' stays whole:
            // 8=a=b restores id 8 with the value a=b.
            foreach (var pair in before.Split(','))
                Db.Exec($"update sys_conf set value_='{pair[(pair.IndexOf('=') + 1)..].Replace("'", "''")}' where id={pair[..pair.IndexOf('=')]}");
            Db.Exec($"delete from customers where id={cash} and comp_id=1");
        }
    }

    [Fact]
    public void LogsPageListsTheLogsTable()
    {
        Db.Exec("insert into logs(name) values('t4 exec_query: خطأ تجريبي')");
        try
        {
            var site = new Site();
            site.Login();
            var page = site.Get("pages/logs.aspx");
            page.AssertNoError();
            Assert.Contains("t4 exec_query: خطأ تجريبي", page.Text());
        }
        finally
        {
            // Removes every t4 log row, including any left behind by an earlier failed run.
            Db.Exec("delete from logs where name like 't4 %'");
        }
    }

    [Fact]
    public void DownloadedBackupRestoresTheDatabaseWhenUploaded()
    {
        var site = new Site();
        site.Login();
        var page = site.Get("pages/backup_db.aspx");
        page.AssertNoError();
        var backup = site.Click(page, "btn_save");
        Assert.Equal(200, backup.Status);
        // A pg_dump archive begins with the bytes PGDMP, so this checks that the download is a
        // real dump and not an error page.
        Assert.Equal("PGDMP", Encoding.ASCII.GetString(backup.Body, 0, 5));

        // Written after the backup was taken, so a real restore must remove it.
        Db.Exec("insert into roles(name) values('t4 بعد النسخة')");
        try
        {
            page = site.Upload(site.Get("pages/backup_db.aspx"), "ASPxUploadControl2", "brinovel.backup", backup.Body);
            page.AssertNoError();
            Assert.Contains("*تمت استعادة النسخة الاحتياطية", page.Text());
            Assert.Equal(0L, Db.Scalar("select count(*) from roles where name='t4 بعد النسخة'"));
            // The admin account survives the restore, and the same session can still load a page
            // afterwards.
            Assert.Equal(1L, Db.Scalar("select count(*) from users where username='admin'"));
            site.Get("pages/users.aspx").AssertNoError();
        }
        finally
        {
            // Still needed when the restore did not take place and the role remains.
            Db.Exec("delete from roles where name='t4 بعد النسخة'");
        }
    }

    [Fact]
    public void FailedRestoreReportsTheErrorAndKeepsTheData()
    {
        Db.Exec("insert into roles(name) values('t4 قبل الاستعادة')");
        try
        {
            var site = new Site();
            site.Login();
            // Uploads plain text instead of a dump; the page must show the syntax error and no
            // success message.
            var page = site.Upload(site.Get("pages/backup_db.aspx"), "ASPxUploadControl2", "notes.txt", Encoding.UTF8.GetBytes("not a backup\n"));
            page.AssertNoError();
            Assert.Contains("syntax error", page.Text());
            Assert.DoesNotContain("تمت استعادة", page.Text());
            // The role added before the failed restore is still there, so the existing data was
            // kept.
            Assert.Equal(1L, Db.Scalar("select count(*) from roles where name='t4 قبل الاستعادة'"));
        }
        finally
        {
            Db.Exec("delete from roles where name='t4 قبل الاستعادة'");
        }
    }
}
