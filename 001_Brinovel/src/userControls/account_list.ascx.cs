/*
 * A user control that lists accounts in a grid. Each request reads the company, user and branch
 * ids from session and checks permission; the first load also sets toolbar visibility and binds
 * the grid. Toolbar clicks export the grid, or store the focused row's id and name in session and
 * redirect to other pages. A callback with parameter "1" also redirects. Amount columns are
 * reformatted for display, and a row delete runs a query that skips customers still used by
 * transactions or bills.
 */
using System;
using DevExpress.Web;
using DB;
using mohaseb;

public partial class userControls_account_list : ControlBase
{
    /// <summary>
    /// These defaults are overwritten from session by get_user_info on every load.
    /// </summary>
    string comp_id = "0", user_id = "1", br_id = "0";
    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs on postbacks and callbacks too, so the ids and the permission check hold for
        // every handler below.
        get_user_info();
        VerifyPermission(1);
        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission(1);

            // The inherited pageAdd and pageEdit flags hide these toolbar items on the client when
            // they are false.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Import").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;


            ASPxGridView1.DataBind();
            this.Page.Title = "الحسابات";
        }

    }

    void get_user_info()
    {
        reset_sessions_info();
        // Each session key must be set before this runs, because ToString on a missing key throws.
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }

    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
            fun f = new fun();
            f.export_pdf(this, Exporter, "الحسابات");

                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("الحسابات");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("الحسابات");
                break;
            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
            case "New":

                // An empty id is stored before opening the add page.
                Session["daily_tr_id"] = "";
                

                Response.Redirect("add_daily.aspx");
                break;
            case "Edit":

                // The report page reads the focused row's id and name from these session keys.
                Session["cus_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "name").ToString();
                Response.Redirect("report_customer_details.aspx");

                break;

        }
    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // Only the parameter "1" acts; RedirectOnCallback is used because a normal redirect cannot
        // run inside a grid callback.
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            Session["cus_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
            Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "name").ToString();
            ASPxGridView.RedirectOnCallback("report_customer_details.aspx");

        }
    }

    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the cr, db and balance columns get formatted text.
        if (e.Column.FieldName == "cr" || e.Column.FieldName == "db"|| e.Column.FieldName == "balance")
        {
            e.DisplayText = format_number(e.Value);
        }

    }

    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        fun f = define_db();
        // A row is deleted only when id, id_no and comp_id all match, id is above zero, and no
        // transaction or bill refers to the id.
        string qu = string.Format(@"delete from customers where id>0 and id={0} and id_no={1}  
and comp_id={2} and id not in (select cus_id from transactions)
                and id not in (select t_cus_id from transactions where t_cus_id>0) 
                and id not in (select cus_id from bills where cus_id>0)
", e.Keys["id"],e.Keys["id_no"], Session["comp_id"]);
        int res = f.ExecuteTransaction(qu);
        // A positive result from the query sets e.Cancel on the grid's delete event.
        if (res>0) e.Cancel = true;
    }
}
