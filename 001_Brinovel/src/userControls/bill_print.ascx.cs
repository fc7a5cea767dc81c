/*
 * Builds the Bill_print Crystal report for the bill id in Session p_tr_id and decides from system
 * settings whether to stream it as an inline PDF. Page_Load triggers load_crystal only on the
 * first load and only for a non-empty p_tr_id. load_crystal does not close the document itself;
 * closing is left to Page_Unload, which runs on every request.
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

public partial class userControls_bill_print : mohaseb.ControlBase
{
    private string comp_id = "0";
    private string user_id = "1";

    private ReportDocument rprt = new ReportDocument();

    protected void Page_Load(object sender, EventArgs e)
    {
        this.reset_sessions_info();
        // Session must hold comp_id and user_id on every request, or ToString on the null entry
        // throws.
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();

        if (!IsPostBack)
        {
            this.reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();

            if (Session["p_tr_id"] != null && Session["p_tr_id"].ToString().Length > 0)
            {
                load_crystal();
            }
        }
    }

    private void load_crystal()
    {
        rprt.Load(Server.MapPath("~/userControls/reports/Bill_print.rpt"));
        rprt.FileName = Server.MapPath("~/userControls/reports/Bill_print.rpt");
        pgstore.Control.SetDatabaseLogon(rprt);

        CrystalReportViewer1.ReportSource = rprt;
        CrystalReportViewer1.DisplayGroupTree = false;

        rprt.SetParameterValue("p_comp_id", Session["comp_id"].ToString());
        rprt.SetParameterValue("p_p_id", Session["p_tr_id"].ToString());
        rprt.SetParameterValue("p_user_id", Session["user_id"].ToString());

        // A missing qr_code entry is passed to the report as "0"; any present value is passed as
        // its string form.
        if (Session["qr_code"]==null)
        {
            rprt.SetParameterValue("qr_code", "0");
        }
        else
        {
            rprt.SetParameterValue("qr_code", Session["qr_code"].ToString());
        }
        
     
        // Sets the company id on the first subreport as well, so the .rpt must contain at least
        // one subreport.
        rprt.SetParameterValue("p_comp_id", Session["comp_id"].ToString(), rprt.Subreports[0].Name);

        System.Drawing.Printing.PrinterSettings settings = new System.Drawing.Printing.PrinterSettings();

        // Setting 9 is used as the printer name, and its length later decides whether the PDF is
        // sent.
        string printer = this.get_sys_conf("9");


        settings.PrinterName = printer;



        System.Drawing.Printing.PageSettings info = new System.Drawing.Printing.PageSettings();


        // With setting 10 equal to "0", the PDF is always written to the response. With any other
        // value, the PDF is written only if the printer name is empty. For example, setting 10 =
        // "1" with printer "" exports, but setting 10 = "1" with a non-empty printer writes
        // nothing.
        if (this.get_sys_conf("10") == "0")
        {
            rprt.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, this.Response, false, "");
        }
        else
        {
            if (printer.Length == 0)
            {
                rprt.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, this.Response, false, "");
            }
        }

        CrystalReportViewer1.Visible = true;
    }
    protected void Page_Unload(object sender, EventArgs e)
    {
        rprt.Close();
    }
}
