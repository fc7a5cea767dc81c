/*
 * Shows an account statement for one customer in a grid grouped by currency, with a
 * credit-minus-debit balance labelled for each group. The date and customer editors are captured
 * from their own Load events into fields. bind_gv reads those fields to set the data source's
 * f_date and t_date parameters and the grid caption. Toolbar, grid and panel callbacks export,
 * refresh or print the statement through print_account.aspx, or open the focused row's source
 * entry. get_tr_url picks the target page for that entry and fills the session keys the page is
 * given.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Hosting;
using DevExpress.Utils.Zip;
using DevExpress.Web;
using DevExpress.Export.Xl;
using DevExpress.XtraPrinting;
using DevExpress.Export;
using DevExpress.Data;
using DevExpress.Data.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq.Helpers;

using DevExpress.Xpo;
using DevExpress.Web.Data;
using DevExpress.Web.Internal;
using System.Drawing.Imaging;
using App_Code;
using DevExpress.Web.Rendering;
using System.Web.UI.DataVisualization.Charting;
using App_GlobalResources;
using mohaseb;
using DevExpress.Utils;

public partial class userControls_customer_details_list : mohaseb.ControlBase
{
    /// <summary>
    /// These defaults are replaced from session by get_user_info on every load.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";
    /// <summary>
    /// These fields stay null until each editor's Load handler runs, which is why bind_gv and
    /// fetch_cus_name check them for null before use.
    /// </summary>
    private ASPxDateEdit f_date_;
    private ASPxDateEdit t_date_;
    private ASPxComboBox inp_cus_name;
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        if (!IsPostBack)
        {
            get_user_info();
            ApplyGroup(0);
            // When both id and name are in the query string, they replace the statement customer
            // in session, and an id of "-" becomes "0".
            if (Request.QueryString["id"] != null && Request.QueryString["name"] != null)
            {
                Session["cus_details_name"] = Request.QueryString["name"];
                Session["cus_details_id"] = Request.QueryString["id"] == "-" ? "0" : Request.QueryString["id"];
            }
            // Without a customer name in session, the first load returns early and skips the
            // caption and bind_gv.
            if (Session["cus_details_name"] == null) return;

            ASPxGridView1.Columns["title"].Caption = "كشف حساب :  " + Session["cus_details_name"].ToString();
            this.Page.Title = "كشف حساب"; 
        }
      
        // On postbacks and callbacks the grid is rebound every time with the current editor
        // values.
        bind_gv();
         
    }
    public string GenerateFooter()
    {
        return get_sys_conf("12");
    }
    /// <summary>
    /// Only index 0 has a layout, which groups by curr_name. It is applied inside BeginUpdate and
    /// EndUpdate, then every group is expanded.
    /// </summary>
    private void ApplyGroup(int layoutIndex)
    {
        ASPxGridView1.BeginUpdate();
        try
        {
            ASPxGridView1.ClearSort();
            switch (layoutIndex)
            {

                case (0):
                    ASPxGridView1.GroupBy(ASPxGridView1.Columns["curr_name"]);
                    break;
            }
        }
        finally
        {
            ASPxGridView1.EndUpdate();
        }
        ASPxGridView1.ExpandAll();
    }
    /// <summary>
    /// These running totals are shared across the CustomSummaryCalculate calls for a group, and the
    /// Start step resets them so each group begins at zero.
    /// </summary>
    decimal totalSumCredit;
    decimal totalSumDebit;

    protected void ASPxGridView1_SummaryDisplayText(object sender, DevExpress.Web.ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        // Only group summaries are relabelled. A negative value takes the first label and zero or
        // positive takes the second, so cr 500 with db 200 gives 300 and the second label.
        if (e.IsGroupSummary)
        {
            double b = double.Parse(e.Value.ToString());
            string text = "";
            if (b < 0) text = "دائن";
            else text = "مدين";

            e.Text = "  ( " + text + " " + format_number(e.Value) + "  )  ";
        }
    }

    protected void ASPxGridView1_CustomSummaryCalculate(object sender, DevExpress.Data.CustomSummaryEventArgs e)
    { if (e.IsGroupSummary)
    {
        if (e.SummaryProcess == CustomSummaryProcess.Start)
        {
            totalSumCredit = 0;
            totalSumDebit = 0;
        }
        else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
        {
         
            totalSumCredit +=Convert.ToDecimal( e.GetValue("cr"));
            totalSumDebit +=Convert.ToDecimal(e.GetValue("db"));

        }
        else if (e.SummaryProcess == CustomSummaryProcess.Finalize)
        {

            // The group total is credit minus debit, and that is the value SummaryDisplayText
            // labels.
            e.TotalValue = totalSumCredit - totalSumDebit;

        }
    }
    }

    /// <summary>
    /// reset_sessions_info runs before the session reads. comp_id, user_id and br_id must then be
    /// present, or ToString throws on a null entry.
    /// </summary>
    private void get_user_info()
    {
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
                {
                    DB.fun fn = new DB.fun();

                    // Exports are named by the customer combo's current text.
                    fn.export_pdf(this, Exporter, inp_cus_name.Text);
                    break;
                }
            case "ExportToXLS":
                {
                    Exporter.WriteXlsToResponse(inp_cus_name.Text);
                    break;
                }
            case "ExportToXLSX":
                {

                    Exporter.WriteXlsxToResponse(inp_cus_name.Text);
                    break;
                }
            case "Import":
                {
                    Response.Redirect("excel_import_account.aspx");
                    break;
                }
            case "Edit":
                {
                    string tr_url = "";
                    
                    // get_tr_url stores the session keys for the target page before the redirect
                    // uses its URL.
                    tr_url = get_tr_url();


                    Response.Redirect(tr_url);
     
                    break;

                }
            case "Refresh":
                {
                    bind_gv();
                    break;
                }

            
        }
    }

    private void bind_gv()
    {
        // An empty or missing date editor sends "%" as the parameter value.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = (f_date_ == null || f_date_.Text.Length == 0) ? "%" : f_date_.Text;
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = (t_date_ == null || t_date_.Text.Length == 0) ? "%" : t_date_.Text;
        ApplyGroup(0);

        // The caption is rebuilt only when both date editors exist; a missing customer combo
        // leaves just ":" in place of the name.
        if (f_date_ != null && t_date_ != null) ASPxGridView1.Columns["title"].Caption = get_header("حركة حساب    " + (inp_cus_name == null ? ":" : inp_cus_name.Text) + " : ", f_date_.Text, t_date_.Text);
        SqlDataSource1.DataBind();
        ASPxGridView1.DataBind();
         ASPxGridView1.ExpandAll();
    }
    /// <summary>
    /// Appends a from-part and a to-part only for dates that are non-empty and not "%". For
    /// example, f_date_ "%" with a set t_date_ adds only the to-part.
    /// </summary>
    private string get_header(string name_, string f_date_, string t_date_)
    {

        string title_ = name_;
        if (f_date_.Length > 0 && f_date_ != "%") title_ += " من تاريخ " + f_date_;

        if (t_date_.Length > 0 && t_date_ != "%") title_ += " إلى تاريخ " + t_date_;
        return title_;
    }
    private void fetch_cus_name()
    {
        // Puts the session customer name back into the combo, so the customer chosen earlier shows
        // again after a reload.
        if (Session["cus_details_name"] != null && inp_cus_name != null) inp_cus_name.Text = Session["cus_details_name"].ToString();


    }

    /// <summary>
    /// Each Load handler keeps a reference to its editor so later handlers in the same request can
    /// read its text and value.
    /// </summary>
    protected void f_date__Load(object sender, EventArgs e)
    {
        f_date_ = sender as ASPxDateEdit;
    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as ASPxDateEdit;
    }
    protected void cus_name_Load(object sender, EventArgs e)
    {
        inp_cus_name = sender as ASPxComboBox;
        fetch_cus_name();
    }
    protected void inp_cus_name__SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
         
        if (e.Parameters.Length > 0)
        {
            if (e.Parameters == "1")
            {
                string tr_url = "";
                
                    tr_url = get_tr_url();
                

                DevExpress.Web.ASPxWebControl.RedirectOnCallback(tr_url);
            }

        }
    }
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString() == "100")
            {
                // Parameter "100" makes the combo's selected value the statement customer and
                // rebinds the grid, "200" prepares printing, and any other value does nothing.
                Session["cus_details_id"] = inp_cus_name.Value;
                bind_gv();
            }
            else if (e.Parameter.ToString() == "200") print_bill();
        }
    }
    private void print_bill()
    {
        Session["inp_cus_id"] = inp_cus_name.Value;

        // When the combo has no numeric value, the id of the current statement customer is used
        // instead.
        if ((Session["inp_cus_id"] == null || !is_number(Session["inp_cus_id"].ToString())) && Session["cus_details_id"] != null) Session["inp_cus_id"] = Session["cus_details_id"];
        Session["inp_cus_name"] = inp_cus_name.Text;
        Session["inp_f_date"] = (f_date_.Text.Length == 0 ? "%" : f_date_.Text);
        Session["inp_t_date"] = (t_date_.Text.Length == 0 ? "%" : t_date_.Text);
        // The client is told to open print_account.aspx only when a customer id was found; the
        // name and dates are stored in either case.
        if (Session["inp_cus_id"] != null)
        {
            ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
            ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_account.aspx";
        }


    }

    /// <summary>
    /// Reads bill_id and bill_tr_type from the focused row to choose a page. A positive bill_id
    /// goes to add_bill.aspx for sale or buy types and to add_adj.aspx for ADJUST. A bill_id of -3
    /// goes to add_doc.aspx and -2 to add_daily.aspx, both with org_p_id, while -1 goes to
    /// add_open_tr.aspx with row values. Any other combination returns an empty string.
    /// </summary>
    private string get_tr_url()
    {
        string tr_url = "";
        int bill_id = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "bill_id" }).ToString());
        int bill_tr_type = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "bill_tr_type" }).ToString());
        if (bill_id > 0 && (bill_tr_type == (int)DB.BillType.SALE_BILL || bill_tr_type == (int)DB.BillType.BUY_BILL))
        {
            Session["tr_type"] = bill_tr_type;
            Session["bill_tr_id"] = bill_id;
            tr_url = "add_bill.aspx?t=" + Session["tr_type"];
        }
        else if (bill_id > 0 && bill_tr_type == (int)DB.BillType.ADJUST)
        {

            Session["tr_type"] = bill_tr_type;
            Session["adj_tr_id"] = bill_id;
            tr_url = "add_adj.aspx?t=" + Session["tr_type"];
        }
        else if (bill_id == -3)
        {

            Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "bill_tr_type" }).ToString();
            Session["doc_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "org_p_id" }).ToString();
            tr_url = "add_doc.aspx?t=" + Session["tr_type"];
        }
        else if (bill_id == -2)
        {
            Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "org_p_id" }).ToString();
            // This branch does not set tr_type, so the URL carries whatever Session["tr_type"]
            // already holds.
            tr_url = "add_daily.aspx?t=" + Session["tr_type"];
        }
        else if (bill_id == -1)
        {

            string name1 = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "name" }).ToString();
            string name2 = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "fund_name" }).ToString();
            // When name equals fund_name, the third slot takes other_account instead of name, so
            // Session["tr_row"] keeps the same nine-slot order in both branches.
            if (name1 == name2)
            {
                string[] s1 = { "_id", "b_id", "other_account", "date_", "cr", "db", "org_remarks"
                ,"curr_name"
                ,"fund_name"
            };
                Session["tr_row"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, s1)
                  as object[];
            }
            else
            {

                string[] s = { "_id", "b_id", "name", "date_", "cr", "db", "org_remarks"
                 ,"curr_name"
                ,"fund_name"
            };
                Session["tr_row"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, s)
                   as object[];
            }
            tr_url = "add_open_tr.aspx";
        }
        return tr_url;
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // cr, db and bal pass through format_number, and all other columns keep their default
        // text.
        if (e.Column.FieldName == "cr" ||e.Column.FieldName == "db" ||e.Column.FieldName == "bal" ) e.DisplayText = format_number(e.Value);

    }
}
