/*
 * Shows an item movement report in ASPxGridView1, bound to SqlDataSource1 with company and
 * date-range parameters. On first load it rebuilds the item figures through recreate_items_calc
 * and sets the company parameter. On every request bind_gv copies the date editors' text into the
 * parameters and rebinds. The date editors are captured by their own Load handlers into f_date_
 * and t_date_, and bind_gv needs both to be set. The Edit toolbar item and callback parameter "1"
 * save the focused row's values in the session for report_items_details.aspx.
 */
using System;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DevExpress.Web;
using System.Web.UI.WebControls;
using System.Web.Profile;
using DevExpress.Data.Filtering;
using System.Web.Configuration;
using DevExpress.Web;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Data;
using mohaseb;
using System.Threading;

public partial class userControls_items_balance_list : ControlBase
{
    /// <summary>
    /// Replaced on every request by get_user_info with the session values.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";
    private string br_id = "0";

    /// <summary>
    /// Set by f_date__Load and t_date_Load, and null until those handlers run.
    /// </summary>
    private DevExpress.Web.ASPxDateEdit f_date_;
    private DevExpress.Web.ASPxDateEdit t_date_;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Reads the session on every request. A missing comp_id, user_id or br_id key throws
        // NullReferenceException.
        get_user_info();
        if (!IsPostBack)
    {
            get_user_info();
            // The figures are rebuilt only on first load, not on postbacks or callbacks.
            refresh_items_calc();

            Page.Title = "حركة الأصناف";
    }

        // Runs on every request, so the filters always follow the current editor text.
        bind_gv();
    }


    /// <summary>
    /// Starts refresh_items_calc on a new thread and returns at once, without waiting for it.
    /// </summary>
    private void refresh_items_calc_thread()
    {
        ThreadStart threadDelegate = new ThreadStart(refresh_items_calc);
        Thread newThread = new Thread(threadDelegate);
            newThread.Start();
        
    }

    /// <summary>
    /// The figures are rebuilt before the company parameter is set and the grid is bound, so the
    /// grid reads fresh data.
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
        // An empty editor sends "%" in place of an empty string. get_header treats "%" as empty
        // and leaves that bound out.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = f_date_.Text.Length == 0 ? "%" : f_date_.Text;
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = t_date_.Text.Length == 0 ? "%" : t_date_.Text;
        // With both dates set, the caption gets a from-date phrase and a to-date phrase appended.
        // With neither set, it is the report name alone.
        ASPxGridView1.Columns["title"].Caption = get_header("تقرير حركة الأصناف  : ", f_date_.Text, t_date_.Text);

        SqlDataSource1.DataBind();
        ASPxGridView1.DataBind();


        
        
    }

    private string get_header(string name_, string f_date_, string t_date_)
    {
        string reportHeader = name_;
        if (f_date_.Length > 0 && f_date_ != "%") reportHeader += " من تاريخ " + f_date_;
        if (t_date_.Length > 0 && t_date_ != "%") reportHeader += " إلى تاريخ " + t_date_;
        
        return reportHeader;
    
    }
    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                    DB.fun db = new DB.fun();
                db.export_pdf(this, Exporter, "حركة الأصناف");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("حركة الأصناف");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("حركة الأصناف");
                break;

            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;

            case "New":
                // Clears daily_tr_id before opening add_daily.aspx.
                Session["daily_tr_id"] = "";
                Response.Redirect("add_daily.aspx");
                break;
                case "Edit":
                // Nothing happens when no row is focused. Otherwise the row's id, br_id, f1 and
                // _id are stored for the details page, and a null value in any of them throws.
                if (ASPxGridView1.FocusedRowIndex < 0) break;
                Session["item_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["item_details_br_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "br_id").ToString();
                 
                Session["item_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();
                Session["item_details_br_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
                
                
                Response.Redirect("report_items_details.aspx");
                break;

            case "Refresh":
                bind_gv();
                break;

        }
    }

    /// <summary>
    /// Does the same as the Edit item for parameter "1". Because this runs in a grid callback, the
    /// redirect goes through ASPxWebControl.RedirectOnCallback.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {

            Session["item_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
            Session["item_details_br_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "br_id").ToString();
            Session["item_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();
            Session["item_details_br_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();


            DevExpress.Web.ASPxWebControl.RedirectOnCallback("report_items_details.aspx");
        }

    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the listed numeric fields are formatted by format_number. Other columns keep their
        // default text.
        if (e.Column.FieldName == "f2" || e.Column.FieldName == "f7" || e.Column.FieldName == "f4" || e.Column.FieldName == "f9" || e.Column.FieldName == "f5" || e.Column.FieldName == "f6" || e.Column.FieldName == "f8")
        {
            e.DisplayText = format_number(e.Value);

        }
    }
    protected void ASPxGridView1_SummaryDisplayText(object sender, DevExpress.Web.ASPxGridViewSummaryDisplayTextEventArgs e)
    {


        // Only total summaries are reformatted. Group summaries keep the grid's text.
        if (e.IsTotalSummary ) e.Text = format_number(e.Value);

    }
    protected void f_date__Load(object sender, EventArgs e)
    {
        // Each date editor stores itself in its field when it loads, which gives bind_gv its
        // filter values.
        f_date_ = sender as DevExpress.Web.ASPxDateEdit;
    
    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as DevExpress.Web.ASPxDateEdit;
    }
}
