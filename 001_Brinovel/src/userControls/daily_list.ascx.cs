/*
 * Lists daily journal entries in a DevExpress grid and routes toolbar actions: it exports to PDF,
 * XLS or XLSX, and passes the focused row's p_id through Session to the add and print pages.
 * Permission 3 is checked on every request, and on the first load its add, edit and delete flags
 * decide which toolbar buttons are visible.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.AspNet.Identity.Owin;
using DevExpress.Web;
using DevExpress.Web.Data;
using mohaseb;


public partial class userControls_daily_list : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {

        reset_sessions_info();
        VerifyPermission(3);

        if (!IsPostBack )
        {
            reset_sessions_info();
            VerifyPermission(3);

            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;
            ASPxGridView1.DataBind();
        }
    }

    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun conn = new DB.fun();

                conn.export_pdf(this, Exporter, "قيود يومية");


                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("قيود يومية");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("قيود يومية");
                break;
            case "New":
                // An empty id, instead of the p_id that Edit stores, is what add_daily.aspx
                // receives for a new entry.
                Session["daily_tr_id"] = "";
                Response.Redirect("add_daily.aspx");
                break;
            case "Edit":
                // With no focused row (index -1) nothing happens.
                if (ASPxGridView1.FocusedRowIndex < 0) break;
                Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "p_id" }).ToString();
                Response.Redirect("add_daily.aspx");
                break;
            case "Print":
                if (ASPxGridView1.FocusedRowIndex < 0) break;
                Session["daily_p_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "p_id" }).ToString();
                // The redirect is left to client script that reads these cp_ properties, instead
                // of the server leaving the page.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_daily.aspx";
                break;
        }
    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

        if (e.Parameters.Length > 0)
        {
            // Parameter 1 is the only value handled; RedirectOnCallback is used because a callback
            // cannot navigate with Response.Redirect.
            if (e.Parameters == "1")
            {
                if (ASPxGridView1.FocusedRowIndex < 0) return;
                Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "p_id" }).ToString();
                DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_daily.aspx");

            }
        }
    }

    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {

        // Only the p_amount column gets formatted text; the underlying value is unchanged.
        if ((e.Column.FieldName == "p_amount")) e.DisplayText = format_number(e.Value);
    }
    
}
