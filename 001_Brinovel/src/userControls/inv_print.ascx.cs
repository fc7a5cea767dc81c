/*
 * Streams the Inv_print Crystal report as an inline PDF for the id in Session inv_tr_id, on the
 * first load only. load_crystal loads the .rpt, sets the company, id and user parameters straight
 * from Session, exports into the response and closes the document. Page_Unload closes it again on
 * every request, whether or not a report was loaded.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using DevExpress.Web;
using System.Web.UI.DataVisualization.Charting;

public partial class userControls_inv_print : mohaseb.ControlBase
{
    private string comp_id = "0";
    private string user_id = "1";

    private CrystalDecisions.CrystalReports.Engine.ReportDocument rprt = new CrystalDecisions.CrystalReports.Engine.ReportDocument();

    protected void Page_Load(object sender, EventArgs e)
    {
        this.reset_sessions_info();
        // Session must hold comp_id and user_id on every request, including postbacks, or ToString
        // throws.
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();

        if (!IsPostBack)
        {
            this.reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();

            // A null or empty inv_tr_id, such as "", skips the report.
            if (Session["inv_tr_id"] != null && Session["inv_tr_id"].ToString().Length > 0)
            {
                load_crystal();
            }
        }
    }

    private void load_crystal()
    {
        rprt.Load(Server.MapPath("~/userControls/reports/Inv_print.rpt"));
        rprt.FileName = Server.MapPath("~/userControls/reports/Inv_print.rpt");
        pgstore.Control.SetDatabaseLogon(rprt);

        CrystalReportViewer1.ReportSource = rprt;
        CrystalReportViewer1.DisplayGroupTree = false;

        rprt.SetParameterValue("p_comp_id", Session["comp_id"]);
        // The same company id is set on the first subreport; the .rpt must contain at least one
        // subreport.
        rprt.SetParameterValue("p_comp_id", Session["comp_id"], rprt.Subreports[0].Name);
        rprt.SetParameterValue("p_p_id", Session["inv_tr_id"]);
        rprt.SetParameterValue("p_user_id", Session["user_id"]);

        // Keeps the viewer from reusing old parameter values when refreshed.
        CrystalReportViewer1.ReuseParameterValuesOnRefresh = false;

        rprt.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, this.Response, false, "");

        CrystalReportViewer1.Visible = true;


        rprt.Close();
    }
    protected void Page_Unload(object sender, EventArgs e)
    {
        rprt.Close();
    }
}
