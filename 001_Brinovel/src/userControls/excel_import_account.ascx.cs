/*
 * Imports an account list from an uploaded Excel workbook into the excel_log staging table,
 * validates it in the database and forwards to the account tree page when it passes. On first
 * load, create_table ensures the table exists and clears this user's rows. The upload handler
 * saves the file under a random name, returns its name, link and size, and then calls
 * process_data. process_data reads the first sheet through Excel interop and inserts one row per
 * sheet row. The grid callback with "1" runs validate_excel_account, then either redirects or
 * shows the staged rows with a failure flag.
 */
using System;
using System.Linq;
using System.Web;
using DevExpress.Web;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;
using System.Reflection;

public partial class userControls_excel_import_account : mohaseb.ControlBase
{
    private String comp_id = "0";
    private String user_id = "1";
  const string UploadDirectory = "~/UploadFiles/";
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
    void create_table()
    {
        DB.fun fun_db = define_db();
        String create = "create table if not exists excel_log(id serial,f1 text,f2 text,f3 text,f4 text,f5 text,f6 text,f7 text,f8 text,user_id integer,error text)";
        String delete = "delete from excel_log where user_id=" + user_id;
        // Both statements run in one transaction, in this order, so the table exists before the
        // delete.
        fun_db.ExecuteTransaction(new String[]{create,delete});
    }

    protected void ASPxUploadControl2_FileUploadComplete(object sender, DevExpress.Web.FileUploadCompleteEventArgs e)
    {
        string extension = System.IO.Path.GetExtension(e.UploadedFile.FileName);
        // A random file name with the original extension keeps two uploads of the same name apart.
        string fileName = System.IO.Path.ChangeExtension(
        System.IO.Path.GetRandomFileName(), extension);
        string relativeFilePath = UploadDirectory + fileName;
        string path = MapPath(relativeFilePath);
        e.UploadedFile.SaveAs(path);
        string fileNameLabelText = e.UploadedFile.FileName;
        string fileViewHyperLink = ResolveClientUrl(relativeFilePath);
        // Integer division truncates, so 1500 bytes shows as "1 KB" and anything under 1024 bytes
        // shows as "0 KB".
        long fileSizeInKilobytes = e.UploadedFile.ContentLength / 1024;
        string fileSizeLabelText = fileSizeInKilobytes.ToString() + " KB";
        // Returns the original name, the link and the size joined by "|".
        e.CallbackData = fileNameLabelText + "|" + fileViewHyperLink + "|" + fileSizeLabelText;
        process_data(path);
    }


    private void process_data(string file_name)
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        Application excelApp = new Application();
        if (excelApp != null)
        {
            Workbook excelWorkbook = null;
            try
            {
            // Opens the workbook read-only. The remaining arguments are Excel interop's positional
            // Open parameters.
            excelWorkbook = excelApp.Workbooks.Open(file_name,0,true,5,"","",true,Microsoft.Office.Interop.Excel.XlPlatform.xlWindows,
                 "\t",false,false,0,true,1,0);

            // Interop collections are 1-based, so only the first sheet is read.
            Worksheet excelWorksheet = (Worksheet)excelWorkbook.Sheets[1];
            
            Range excelRange = excelWorksheet.UsedRange;
           
            int rowCount = excelRange.Rows.Count;
            int colCount = excelRange.Columns.Count;
            DB.fun fun_db = define_db();
          // Clears this user's earlier rows so that a new upload replaces them.
          fun_db.excute_query_update_del("delete from excel_log where user_id=" + user_id);
          // Starts at row 2, which skips the header row.
          for (int i = 2; i <= rowCount; i++)
          {
              string[] values = new string[7];
              values[3] = "0";//balance
              values[4] = "0";//open_balance
              values[6] = user_id;
                          // The j < values.Length check caps the read at six columns. Columns 1–6
                          // fill values[0..5], so values[6] keeps the user id. The "0" defaults in
                          // values[3] and values[4] survive only when the sheet has fewer than
                          // four or five columns. An empty cell becomes "".
                          for (int j = 1; j <= colCount && j < values.Length; j++)
                          {
                              Range cell = excelWorksheet.Cells[i, j] as Range;
                              string tmp=(cell.get_Value(Type.Missing) == null) ? "" : cell.get_Value(Type.Missing).ToString().Trim();
                              values[j - 1] = tmp.Replace("'", "''");
                          }
                          // The string array is passed as Format's argument array, so {0}–{6} map
                          // to its elements. A slot left null formats as an empty string.
                          string query = string.Format(@"insert into excel_log(f1,f2,f3,f4,f5,f6,user_id) values('{0}',
                          '{1}','{2}','{3}','{4}','{5}',{6})", values);
                          fun_db.excute_query_update_del(query);
          }
            }
            finally
            {
            // The finally block closes the workbook and quits Excel even when reading throws.
            if (excelWorkbook != null) excelWorkbook.Close(Type.Missing, Type.Missing, Type.Missing);
            excelApp.Quit();
            }
        }
    }
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        DB.fun fun_db = define_db();
        if (e.Parameters.Length > 0)
        {
            if (e.Parameters.ToString().Equals("1"))
            {
                String validation_sucess = fun_db.excute_query("select validate_excel_account(" + comp_id + "," + user_id + ")");
                // A result of "0" means validation passed. The page redirects only if this user
                // has staged rows. Otherwise the grid is rebound to show the rows and cpFailure is
                // set for the client.
                if (validation_sucess.Equals("0")) ////// database validation function 
                {
                    String excel_empty=fun_db.excute_query(" select count(*) from excel_log where user_id="+Session["user_id"].ToString());
                    
                    if (!excel_empty.Equals("0"))
                        DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_account_tree.aspx");
                }
                else
                {
                    ASPxGridView1.DataBind();
                    ASPxGridView1.JSProperties["cpFailure"] = true;
                }
            }
        }

    }
  
    protected void ASPxButton1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Sends the browser to the sample workbook.
        Response.Redirect("~/UploadFiles/Account_Sample.xlsx");
    }
}
