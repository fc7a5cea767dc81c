/*
 * Shows a trial-balance grid that is bound on every request from SqlDataSource1, using from and to
 * dates taken from two date editors. The editors are captured in their own Load handlers, and a
 * missing or empty date becomes "%". The toolbar exports the grid or moves to other pages. The
 * Edit action and the "1" callback open customer details only for rows whose f5 is "2". A custom
 * total shows credit minus debit summed over rows whose f5 is "1".
 */
using System;
using System.Net.NetworkInformation;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Web;
using DevExpress.Web.Internal;


public partial class userControls_trail_balance : mohaseb.ControlBase
{
    private string comp_id = "0";
    private string user_id = "1";
    private string br_id = "0";
    /// <summary>
    /// These are accumulators for the custom total and are reset when each summary pass starts.
    /// </summary>
    private double totalSumCredit;
    private double totalSumDebit;

    /// <summary>
    /// These stay null during a request until the editors' Load handlers run; bind_gv then treats
    /// them as having no date.
    /// </summary>
    private DevExpress.Web.ASPxDateEdit f_date_;
    private DevExpress.Web.ASPxDateEdit t_date_;
    protected void Page_Load(object sender, System.EventArgs e)
    {

        get_user_info();
        if (!this.IsPostBack)
        {
            get_user_info();
            this.Page.Title = "ميزان المراجعة";
        }

        bind_gv();
    }
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = (Session["comp_id"].ToString());
        user_id = (Session["user_id"].ToString());
        br_id = (Session["br_id"].ToString());
    }
    private void bind_gv()
    {
        // An empty or missing date is passed as "%".
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = (f_date_ != null && f_date_.Text.Length > 0) ? f_date_.Text : "%";
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = (t_date_ != null && t_date_.Text.Length > 0) ? t_date_.Text : "%";

        if (f_date_ != null && t_date_ != null)
            ASPxGridView1.Columns["title"].Caption = get_header("تقرير ميزان المراجعة  : ", f_date_.Text, t_date_.Text);

        SqlDataSource1.DataBind();
        ASPxGridView1.DataBind();
    }
    /// <summary>
    /// Appends the from and to parts only for dates that are non-empty and not "%". For example,
    /// ("X", "1/1", "%") returns X followed by only the from part.
    /// </summary>
    private string get_header(string name_, string f_date_, string t_date_)
    {
        string o = name_;
        if ((f_date_.Length > 0) && (f_date_ != "%"))
            o = o + " من تاريخ " + f_date_;
        if ((t_date_.Length > 0) && (t_date_ != "%"))
            o = o + " إلى تاريخ " + t_date_;
        return o;
    }
   
    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun func = new DB.fun();
                func.export_pdf(this, Exporter, "ميزان المراجعة");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("ميزان المراجعة");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("ميزان المراجعة");
                break;
             case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
            case "New":
                Session["daily_tr_id"] = "";
                Response.Redirect("add_daily.aspx");
                break;
            case "Edit":
                // Stores the focused row's id and f1 for the details page and redirects only when
                // f5 is "2".
                Session["cus_details_id"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id")).ToString();
                Session["cus_details_name"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1")).ToString();
                if ((ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f5")).ToString() == "2")
                {
                    Response.Redirect("report_customer_details.aspx");
                }
                break;
            case "Refresh":
                // Refresh rebinds after the editors have loaded, so the chosen dates reach the
                // query.
                bind_gv();
                break;
        
        }
    }
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            // Parameter "1" repeats the Edit action inside a callback, where RedirectOnCallback
            // replaces Response.Redirect.
            if (e.Parameters == "1")
            {
                Session["cus_details_id"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id")).ToString();
                Session["cus_details_name"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1")).ToString();

                if ((ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f5")).ToString() == "2")
                    DevExpress.Web.ASPxWebControl.RedirectOnCallback("report_customer_details.aspx");
            }
        }
    }
  
    /// <summary>
    /// Adds cr_l and db_l only for rows whose f5 is "1", and the total becomes credit minus debit.
    /// For example, credit 500 and debit 300 give 200. double.Parse uses the current culture, and a
    /// null cell throws.
    /// </summary>
    protected void ASPxGridView1_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
    {
        if (e.SummaryProcess == CustomSummaryProcess.Start)
        {
            totalSumCredit = 0;
            totalSumDebit = 0;
        }
        if (e.SummaryProcess == CustomSummaryProcess.Calculate)
        {
            if ((e.GetValue("f5")).ToString() == "1")
            {
                totalSumCredit = totalSumCredit + double.Parse((e.GetValue("cr_l")).ToString());
                totalSumDebit = totalSumDebit + double.Parse((e.GetValue("db_l")).ToString());
            }
        }
        if (e.SummaryProcess == CustomSummaryProcess.Finalize)
            
                e.TotalValue = totalSumCredit-totalSumDebit;
           
    }
    protected void ASPxGridView1_SummaryDisplayText(object sender, DevExpress.Web.ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        if (e.IsTotalSummary)
        {
            // The total is shown with a label prefix and formatted through format_number.
            e.Text = "الفارق "+format_number( e.Value);
        }
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // The four amount columns are shown through format_number.
        if ((e.Column.FieldName == "cr_l") || (e.Column.FieldName == "db_l")
            || (e.Column.FieldName == "cr_f") || (e.Column.FieldName == "db_f"))
            e.DisplayText = format_number(e.Value);

    }
    protected void f_date_Load(object sender, EventArgs e)
    {
        f_date_ = sender as ASPxDateEdit;
    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as ASPxDateEdit;
    }
   
}
