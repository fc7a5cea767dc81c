/*
 * Renders the Account_print Crystal report as an inline PDF for a customer and date range held in
 * Session. On the first load, when inp_cus_id is non-empty, load_crystal loads the .rpt, sets its
 * parameters from Session and writes the PDF into the response. The report document is closed at
 * the end of load_crystal and again in Page_Unload.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using CrystalDecisions.CrystalReports.Engine;
using DevExpress.Web;
using System.Web.UI.DataVisualization.Charting;

public partial class userControls_account_print : mohaseb.ControlBase
{
    /// <summary>
    /// Defaults are overwritten from Session on every request; load_crystal reads Session directly
    /// rather than these fields.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";

    private ReportDocument rprt = new ReportDocument();

    protected void Page_Load(object sender, EventArgs e)
    {
        this.reset_sessions_info();
        // Session must hold comp_id and user_id on every request, since indexing a missing key
        // yields null and ToString then throws.
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();

        if (!IsPostBack)
        {
            this.reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();

            // Only inp_cus_id is tested: a null or empty value such as "" skips the report.
            // inp_cus_name, inp_f_date and inp_t_date must still be present, because each is read
            // with ToString.
            if (Session["inp_cus_id"] != null && Session["inp_cus_id"].ToString().Length > 0)
            {
                load_crystal();
            }
        }
        
    }
    private void load_crystal()
    {
        rprt.Load(Server.MapPath("~/userControls/reports/Account_print.rpt"));
        rprt.FileName = Server.MapPath("~/userControls/reports/Account_print.rpt");
        pgstore.Control.SetDatabaseLogon(rprt);

        CrystalReportViewer1.ReportSource = rprt;
        CrystalReportViewer1.DisplayGroupTree = false;

        rprt.SetParameterValue("p_comp_id", Session["comp_id"].ToString());
        rprt.SetParameterValue("p_cus_id", Session["inp_cus_id"].ToString());
        rprt.SetParameterValue("p_cus_name", Session["inp_cus_name"].ToString());
        rprt.SetParameterValue("p_f_date", Session["inp_f_date"].ToString());
        rprt.SetParameterValue("p_t_date", Session["inp_t_date"].ToString());

        // Sets the same company id on the first subreport; the .rpt must contain at least one
        // subreport, or Subreports[0] throws.
        rprt.SetParameterValue("p_comp_id", Session["comp_id"].ToString(), rprt.Subreports[0].Name);

        System.Drawing.Printing.PrinterSettings settings = new System.Drawing.Printing.PrinterSettings();

        string printer = this.get_sys_conf("9");


        settings.PrinterName = printer;

        System.Drawing.Printing.PageSettings info = new System.Drawing.Printing.PageSettings();

        // The false argument writes the PDF inline rather than as a download, with an empty file
        // name.
        rprt.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, this.Response, false, "");

        CrystalReportViewer1.Visible = true;


        rprt.Close();
    }
    protected void Page_Unload(object sender, EventArgs e)
    {
        rprt.Close();
    }

}
