/*
 * Shows an income statement in a grid that lists accounts with credit (cr_l) and debit (db_l)
 * columns. On first load it calls recreate_items_calc and sets the company parameter, and on every
 * load bind_gv applies the date range from two date editors, which their own Load handlers
 * capture. The total summary is a custom net figure over rows whose f5 is "1", labelled as profit
 * or loss. Rows with f5 "2" link to the customer details report through the Edit button or the "1"
 * callback, which store the row's id and f1 in Session first.
 */
using System;
using DevExpress.Web;
using mohaseb;
using mohaseb.utilites;

public partial class userControls_total_accounts : ControlBase
{

    /// <summary>
    /// Totals for the custom summary. They are reset at the summary's Start stage and are valid
    /// only within one pass.
    /// </summary>
    private double totalSumCredit;
    private double totalSumDebit;
    /// <summary>
    /// Null on each request until the matching editor's Load event stores it. bind_gv treats a null
    /// editor as having no date.
    /// </summary>
    private ASPxDateEdit f_date_;
    private ASPxDateEdit t_date_;
    
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";
    

    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        if (!IsPostBack)
        {
            get_user_info();
            refresh_items_calc();
            Page.Title =  " قائمة الدخل";
        }

        bind_gv();
    }


    /// <summary>
    /// Runs recreate_items_calc before the grid binds, and only on first load, not on postbacks.
    /// </summary>
    private void refresh_items_calc()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();
        SqlDataSource1.SelectParameters["comp_id"].DefaultValue = Session["comp_id"].ToString();
        ASPxGridView1.DataBind();
    }


    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    private void bind_gv()
    {

        // An absent or empty date is sent as "%". get_header skips "%", so the caption names only
        // the bounds actually given.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = (f_date_ != null && f_date_.Text.Length != 0) ? f_date_.Text : "%";
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = (t_date_ != null && t_date_.Text.Length != 0) ? t_date_.Text : "%";

        // The caption changes only when both editors have been captured.
        if (f_date_ != null && t_date_ != null)
            ASPxGridView1.Columns["title"].Caption = get_header("تقرير قائمة الدخل  : ", f_date_.Text, t_date_.Text);

        SqlDataSource1.DataBind();
        ASPxGridView1.DataBind();

    }

    /// <summary>
    /// Adds a from-part and a to-part for each bound that is present. For example, f_date_ "d1"
    /// with t_date_ "%" yields name_ plus " من تاريخ d1" alone.
    /// </summary>
    private string get_header(string name_, string f_date_, string t_date_)
    {
        if (f_date_.Length > 0 && f_date_ != "%")
            name_ += " من تاريخ " + f_date_;
        if (t_date_.Length > 0 && t_date_ != "%")
            name_ += " إلى تاريخ " + t_date_;
        return name_;

    }

    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun fun = new DB.fun();
                fun.export_pdf(this, Exporter, "قائمة الدخل");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("قائمة الدخل");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("قائمة الدخل");
                break;
            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
            case "New":
                Session["daily_tr_id"] = "";
                Response.Redirect("add_daily.aspx");
                break;
            // Every Edit stores id and f1 in Session, but only rows whose f5 is "2" redirect.
            case "Edit":
                Session["cus_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();
                if (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f5").ToString() == "2")
                {
                    Response.Redirect("report_customer_details.aspx");
                }

                break;
            case "Refresh":
                bind_gv();
                break;
            default:
                break;
        }

    }

    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            if (e.Parameters == "1")
            {
                Session["cus_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();
                if (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f5").ToString() == "2")
                {
                    ASPxWebControl.RedirectOnCallback("report_customer_details.aspx");
                }
            }
        }
    }

    /// <summary>
    /// Sums only rows with f5 equal to "1" and returns debit minus credit. For example, rows with
    /// db_l 100 and cr_l 30, and with db_l 0 and cr_l 50, give 100 - 80 = 20. Rows with any other
    /// f5 add nothing.
    /// </summary>
    protected void ASPxGridView1_CustomSummaryCalculate(object sender, DevExpress.Data.CustomSummaryEventArgs e)
    {
        if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Start)
        {
            totalSumCredit= 0;
            totalSumDebit = 0;
        }
        else if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Calculate)
        {
            if (e.GetValue("f5").ToString() != "1") return;
                
            totalSumCredit += Double.Parse(e.GetValue("cr_l").ToString());
            totalSumDebit += Double.Parse(e.GetValue("db_l").ToString());

        }
        else if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Finalize)
        {
            e.TotalValue = totalSumDebit - totalSumCredit;

        }

    }

    /// <summary>
    /// A positive total gets the profit label, and zero or a negative total gets the loss label.
    /// The number is formatted with format_number in both cases.
    /// </summary>
    protected void ASPxGridView1_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        if (e.IsTotalSummary)
        {
            double f = Double.Parse(e.Value.ToString());
            string t1 = "";
            if (f > 0) t1 = "صافي الربح ";
            else t1 = "صافي الخسارة";

            e.Text = t1 + " : " + format_number(e.Value);
        }

    }

    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "cr_l" ||

             e.Column.FieldName == "db_l")
            e.DisplayText = format_number(e.Value);
    }

    /// <summary>
    /// Stores the editor so bind_gv can read its text; t_date_Load does the same for the end date.
    /// </summary>
    protected void f_date_Load(object sender, EventArgs e)
    {
        f_date_ = (sender as ASPxDateEdit);

    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = (sender as ASPxDateEdit);

    }
}
