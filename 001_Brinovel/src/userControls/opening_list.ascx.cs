/*
 * Lists transactions in a grid with export, new, edit and print actions, and calls
 * VerifyPermission(4) on every load. Edit, and a callback with parameter "1", store the focused
 * row's id and a fixed set of field values in session for add_open_tr.aspx. New clears both
 * session values before redirecting.
 */
using System;
using DB;
using mohaseb;

public partial class userControls_opening_list : ControlBase
{


    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        // This call runs on postbacks as well as on the first load.
        VerifyPermission(4);
        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(4);
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;
            
            ASPxGridView1.DataBind();
            this.Page.Title = "رصيد إفتتاحي";
        }


    }

    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                Exporter.WritePdfToResponse("رصيد افتتاحي");

                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("رصيد افتتاحي");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("رصيد افتتاحي");
                break;
            case "New":
                Session["opening_tr_id"] = "";
                Session["tr_row"] = null;
                Response.Redirect("add_open_tr.aspx");
                break;
            case "Edit":
                Session["opening_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                 // tr_row holds the values in this field order, so index 0 is id and index 8 is
                 // fund_name; reordering the array changes which value sits at each index.
                 string[] fields = { "id", "b_id", "cus_name", "date_", "cr_amount", "db_amount", "remarks", "curr_name", "fund_name"};
                Session["tr_row"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, fields) as object[];
                Response.Redirect("add_open_tr.aspx");
                break;
            case "Print":
                // Print only records the id; it sets no redirect and no client property.
                Session["opening_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();

                break;


        }
    }

    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            Session["opening_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
            string[] fields = { "id", "b_id", "cus_name", "date_", "cr_amount", "db_amount", "remarks", "curr_name", "fund_name" };
            Session["tr_row"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, fields) as object[];

            // Inside a callback the target page is sent to the client through cp_ JS properties
            // instead of a server redirect.
            ASPxGridView1.JSProperties["cp_redirect"] = true;
            ASPxGridView1.JSProperties["cp_redirect_url"] = "add_open_tr.aspx";

        }
    }




    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Both the credit and debit amount columns go through format_number; other columns keep
        // their default text.
        if (e.Column.FieldName == "cr_amount" || e.Column.FieldName == "db_amount")
        {
            e.DisplayText = format_number(e.Value);
        }
    }
}
