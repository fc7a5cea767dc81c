/*
 * Shows one day's cash-box movements in a grid grouped by currency, with per-group balances and a
 * jump from a row to its source entry page. Page_Load reads the session ids on every request. On
 * first load it also sets the combo to "-3" and the calendar to today. bind_gv runs on every
 * request and uses the calendar date as both the from and the to date. CustomSummaryCalculate
 * totals credit minus debit for each group, and SummaryDisplayText labels that total by its sign.
 * Both the toolbar's Edit item and callback parameter "1" use get_tr_url, which stores the focused
 * row's ids in session and chooses the page to open.
 */
using DB;
using mohaseb;
using System;
using System.Data.SqlClient;
using System.Web;
using Microsoft.Office.Interop.Excel;

public partial class userControls_customer_details_cash : mohaseb.ControlBase
{
  private String comp_id = "0";
    private String user_id = "1";
    private String br_id = "0";
  
    /// <summary>
    /// Running totals for the custom summary. They are reset at each Start pass and read at
    /// Finalize.
    /// </summary>
    decimal totalSumCredit;
    decimal totalSumDebit;

    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        if (!IsPostBack)
        {
            get_user_info();
            reset_sessions_info();
           
            ASPxComboBox1.DataBind();
            ASPxComboBox1.Value = "-3";
            ASPxCalendar1.DataBind();
            ASPxCalendar1.SelectedDate = DateTime.Now;
            bind_gv();
            
            
            Page.Title = "حركة الصندوق";
            
        }
        bind_gv();
        
       
    }
    void bind_gv()
    {
        // The selected date is formatted yyyy-MM-dd, and the next line copies it into t_date, so
        // both bounds cover a single day.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = DateTime.Parse(ASPxCalendar1.SelectedDate.ToString()).ToString("yyyy-MM-dd");
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = SqlDataSource1.SelectParameters["f_date"].DefaultValue;
        ApplyGroup(0);
        // The title column caption shows the combo text followed by the same formatted date.
        ASPxGridView1.Columns["title"].Caption = "حركة حساب    "+ASPxComboBox1.Text+" : "  + DateTime.Parse(ASPxCalendar1.SelectedDate.ToString()).ToString("yyyy-MM-dd");
      SqlDataSource1.DataBind();
      ASPxGridView1.DataBind();
    }
    void ApplyGroup(int layoutIndex)
    {
        // The changes are wrapped in BeginUpdate/EndUpdate, with EndUpdate in finally so the grid
        // leaves update mode even if grouping throws.
        ASPxGridView1.BeginUpdate();
        try
        {
            ASPxGridView1.ClearSort();

            switch (layoutIndex)
            {
                // Index 0 groups by curr_name. Any other index only clears the sort.
                case 0: ASPxGridView1.GroupBy(ASPxGridView1.Columns["curr_name"]); break;
            }

        }
        finally
        {
            ASPxGridView1.EndUpdate();
        }
        // Expands the groups after EndUpdate, so every currency group is shown open.
        ASPxGridView1.ExpandAll();
    }
  
 
     // Get user info
    void get_user_info()
    {
        // Each session key must be present. A missing key makes ToString throw a
        // NullReferenceException.
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {

        switch (e.Item.Name)
        {
            case "ExportToPDF":
                // All three exports use the page title as the file name.
                Exporter.WritePdfToResponse("حركة الصندوق");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("حركة الصندوق");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("حركة الصندوق");
                break;
            case "Import":
                {
                    Response.Redirect("excel_import_account.aspx");
                }
                break;
            case "Edit":
                {
                   
                    // With no focused row, Edit does nothing.
                    if (ASPxGridView1.FocusedRowIndex < 0) break;
                    string url = get_tr_url();
                    Response.Redirect(url);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    protected void ASPxGridView1_SummaryDisplayText(object sender, DevExpress.Web.ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        if (e.IsGroupSummary)
        {
            // A negative group total gets the first label, and zero or a positive total gets the
            // second. The amount is formatted with format_number.
            double value = double.Parse(e.Value.ToString());
            String text="";
            if (value < 0) text = "دائن"; else text = "مدين";
            e.Text = "  ( "+text+" "+ format_number(e.Value) + "  )  ";
       
           
        }
    }
    protected void ASPxGridView1_CustomSummaryCalculate(object sender, DevExpress.Data.CustomSummaryEventArgs e)
    {
        if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Start)
        {
            totalSumCredit = 0;
            totalSumDebit = 0;
        }

        if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Calculate)
        {
            // Each row adds its cr and db. Finalize returns credit minus debit, so rows summing to
            // cr 100 and db 40 give 60.
            totalSumCredit += Convert.ToDecimal(e.GetValue("cr"));
            totalSumDebit += Convert.ToDecimal(e.GetValue("db"));
        }
        if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Finalize)
        {
            
            e.TotalValue = totalSumCredit - totalSumDebit;
        }
      
    }

    String get_tr_url()
    {
        String url = "";
        // bill_id and bill_tr_type choose the target page. A positive id with a sale or buy type
        // opens add_bill, and a positive id with ADJUST opens add_adj. The ids -3, -2 and -1 use
        // org_p_id or row values. Any other combination returns an empty URL.
        int bill_id = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, ("bill_id")).ToString());
        int bill_tr_type = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, ("bill_tr_type")).ToString());
        if (bill_id > 0 && (bill_tr_type == (int)DB.BillType.SALE_BILL || bill_tr_type == (int)DB.BillType.BUY_BILL))
        {
            Session["tr_type"] = bill_tr_type;
            Session["bill_tr_id"] = bill_id;
            url = "add_bill.aspx?t=" + Session["tr_type"];

        }
        else if (bill_id > 0 && bill_tr_type == (int)DB.BillType.ADJUST)
        {
            Session["tr_type"] = bill_tr_type;
            Session["adj_tr_id"] = bill_id;
            url = "add_adj.aspx?t=" + Session["tr_type"];

        }
        else if (bill_id == -3)//quity_account
        {
            Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, ("bill_tr_type")).ToString();
            Session["doc_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, ("org_p_id")).ToString();
            url = "add_doc.aspx?t=" + Session["tr_type"];

        }
        else if (bill_id == -2)//قيد
        {
            Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, ("org_p_id")).ToString();
            url = "add_daily.aspx?t=" + Session["tr_type"];
        }
        else if (bill_id == -1)//رصيد المدة
        {
            String acc_name = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, ("name")).ToString();
            // When the row's name equals its fund_name, the third stored column is other_account
            // instead of name. The column order here is the order of the values held in
            // Session["tr_row"].
            if (acc_name == ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, ("fund_name")).ToString())
            {
                String[] columns = { "_id",
                    "b_id","other_account",
                     "date_",
                     "cr",
                     "db",
                  "org_remarks",
                    "curr_name","fund_name"};
                Session["tr_row"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, columns));

            }
            else
            {
                String[] columns = { "_id",
                    "b_id", "name",
                     "date_",
                     "cr",
                     "db",
                  "org_remarks",
                    "curr_name","fund_name"};
                Session["tr_row"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, columns));
            }
            url = "add_open_tr.aspx";
        }
        return url;
    }
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            // "1" opens the focused row's entry page through RedirectOnCallback, because a plain
            // redirect cannot be used inside a grid callback. "-1" rebinds the grid.
            if (e.Parameters == "1")
            {
                string url = get_tr_url();
                DevExpress.Web.ASPxWebControl.RedirectOnCallback(url);
            }
            else if (e.Parameters == "-1")
            {
                bind_gv();
            }
        }
    }

    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Amount columns cr, db and bal are displayed through format_number. Other columns keep
        // their default text.
        if (e.Column.FieldName == "cr" || 
            e.Column.FieldName == "db" ||
            e.Column.FieldName=="bal" )//cross-tab fields
            e.DisplayText = format_number(e.Value);

    }
}
