/*
 * Imports item rows from an uploaded Excel sheet into a per-user staging table, excel_log. The
 * first load creates the table if needed and clears the user's earlier rows. An upload saves the
 * file under a random name, returns its name, URL and size to the client, and copies the sheet's
 * rows into excel_log. A grid callback then runs validate_excel on the staged rows and either
 * redirects to items.aspx or rebinds the grid and sets cpFailure for client script.
 */
using System;
using System.IO;
using System.Web.UI;

using mohaseb;

public partial class userControls_excel_import : ControlBase
{
    /// <summary>
    /// App-relative folder for saved uploads; MapPath turns it into a disk path and
    /// ResolveClientUrl into the URL sent back.
    /// </summary>
    public const string UploadDirectory = "~/UploadFiles/";

    string comp_id = "0";
    string user_id = "1";
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
       
        user_id = Session["user_id"].ToString();
        if (!IsPostBack)
        {
            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
           
            user_id = Session["user_id"].ToString();

            create_table();

            ASPxGridView1.DataBind();
            ASPxGridView1.ClientVisible = false;
        }
    }

    private void create_table()
    {
        DB.fun db = define_db();
        string sql1 = "create table if not exists excel_log(id serial,f1 text,f2 text,f3 text,f4 text,f5 text,f6 text,f7 text,f8 text,user_id integer,error text)";
        // Clears only this user's staged rows, leaving other users' rows in the shared table.
        string sql2 = "delete from excel_log where user_id=" + user_id;
        db.ExecuteTransaction(sql1, sql2);
    }
    protected void ASPxUploadControl2_FileUploadComplete(object sender, DevExpress.Web.FileUploadCompleteEventArgs e)
    {
        string file_extn = Path.GetExtension(e.UploadedFile.FileName);
        string random_name = System.IO.Path.GetRandomFileName();

        // The random stem keeps the uploaded extension, for example .xlsx, so Excel can still open
        // it while the uploader's own file name is not reused on disk.
        string saved_name = System.IO.Path.ChangeExtension(random_name, file_extn);

        string path = UploadDirectory + saved_name;

        string file_name = MapPath(path);
        e.UploadedFile.SaveAs(file_name);

        string n_string = e.UploadedFile.FileName;
        string url = ResolveClientUrl(path);
        // Integer division truncates: a 1,500-byte file reports 1 KB.
        long size = e.UploadedFile.ContentLength / 1024;
        string size_data = size.ToString() + " KB";

        // Fields are joined with | in the order original name, URL, size.
        e.CallbackData = n_string + "|" + url + "|" + size_data; // send back as e.CallbackData

        process_data(file_name);
    }

    private void process_data(string file_name)
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();

        user_id = Session["user_id"].ToString();
        Microsoft.Office.Interop.Excel.Application excelApp =
    new Microsoft.Office.Interop.Excel.Application();

        if (excelApp != null)
        {
            Microsoft.Office.Interop.Excel.Workbook excelWorkbook = null;
            try
            {
            // The third argument opens the workbook read-only; only the first sheet is read below.
            excelWorkbook = excelApp.Workbooks.Open(file_name,
                0, true, 5, "", "", true,
                Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);

            Microsoft.Office.Interop.Excel.Worksheet excelSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Sheets[1];
            Microsoft.Office.Interop.Excel.Range excelRange = excelSheet.UsedRange;

            int rowCount = excelRange.Rows.Count;
            int colCount = excelRange.Columns.Count;

            DB.fun db = define_db();
            db.excute_query_update_del("delete from excel_log where user_id=" + user_id);
            // Row 1 is skipped as the header. Only columns 1 to 8 are read, into f1 to f8, and
            // slot 8 always carries user_id. f3 and f4 default to 0 when the sheet has fewer
            // columns; for example, a 2-column sheet fills f1 and f2 and stores 0 in f3 and f4.
            for (int i = 2; i <= rowCount; i++)
            {
                string[] field_arr = new string[9];
                field_arr[2] = "0";
                field_arr[3] = "0";
                field_arr[8] = user_id;
                for (int j = 1; j <= colCount && j < field_arr.Length; j++)
                {
                    Microsoft.Office.Interop.Excel.Range cellValue = (excelSheet.Cells[i, j] as Microsoft.Office.Interop.Excel.Range);

                    string val = cellValue.Value == null ? "" : cellValue.Value.ToString().Trim();

                    // Single quotes are doubled so a value such as O'Neil stays inside its quoted
                    // SQL literal.
                    field_arr[j - 1] = val.Replace("'", "''");
                }
                string sql = string.Format(@"insert into excel_log(f1,f2,f3,f4,f5,f6,f7,f8,user_id) values('{0}',
            '{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')", field_arr);


                db.excute_query_update_del(sql);
            }
            }
            finally
            {
            // Closing the workbook and quitting Excel in finally runs even when a cell read or an
            // insert throws.
            if (excelWorkbook != null) excelWorkbook.Close(Type.Missing, Type.Missing, Type.Missing);
            excelApp.Quit();
            }
        }
    }


    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {

        DB.fun db = define_db();
        if (e.Parameters.Length > 0 && e.Parameters.ToString().Equals("1"))
        {
            string val = db.excute_query("select validate_excel(" +comp_id + ","+ user_id+ ")");

            // A result of 0 with staged rows redirects to items.aspx, a result of 0 with no staged
            // rows does nothing, and any other result rebinds the grid and sets cpFailure.
            if (val.Equals("0"))
            {
                string val2 = db.excute_query(" select count(*) from excel_log where user_id=" + Session["user_id"].ToString());
                if (val2 != "0")
                {
                    DevExpress.Web.ASPxWebControl.RedirectOnCallback("items.aspx");
                }
            }
            else
            {
                ASPxGridView1.DataBind();

                ASPxGridView1.JSProperties["cpFailure"] = true;
            }
        }

    }

    protected void ASPxButton1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        Response.Redirect("~/UploadFiles/Items_Sample.xlsx");
    }
    
}
