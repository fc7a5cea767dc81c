/*
 * Lists quotation documents in a grid with toolbar actions for export, new, edit, print and
 * delete. Each action that opens a document stores its id in Session offer_tr_id (empty for new)
 * and sets tr_type to 8. It then redirects to add_offer.aspx or, for print, has client script go
 * to print_offer.aspx. Permission 13 is checked on every load. The pageAdd, pageEdit and
 * pageDelete flags decide which toolbar items show and whether deletion runs.
 */
using DevExpress.Web;
using DevExpress.Web.Data;
using System;
using System.Web.UI;

using mohaseb;

public partial class userControls_offer_list : ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        VerifyPermission(13);
        if (!IsPostBack)
        {
            reset_sessions_info();
            Session["tr_type"] = 8;
            VerifyPermission(13);

            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;
            ASPxGridView1.DataBind();
            Page.Title = "عرض سعر";
        }
    }


    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun db = new DB.fun();
                db.export_pdf(this, Exporter, "عرض سعر");
                break;
            case "ExportToXLS":

                Exporter.WriteXlsToResponse("عرض سعر");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("عرض سعر");
                break;

            case "New":
                Session["offer_tr_id"] = "";
                Session["tr_type"] = 8;
                Response.Redirect("add_offer.aspx");
                break;
            case "Edit":
                // A negative FocusedRowIndex means no row is focused, so Edit and Print do nothing
                // in that case.
                if (ASPxGridView1.FocusedRowIndex < 0) break;
                Session["offer_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();

                Session["tr_type"] = 8;
                Response.Redirect("add_offer.aspx");
                break;
            case "Print":
                if (ASPxGridView1.FocusedRowIndex < 0) break;
                Session["offer_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                // Print does not redirect on the server; cp_redirect and cp_redirect_url reach
                // client script through JSProperties.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_offer.aspx";
                break;
        }
    }
    /// <summary>
    /// Parameter 1 opens the focused row for editing, using RedirectOnCallback because this runs
    /// inside a grid callback.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            if (ASPxGridView1.FocusedRowIndex < 0) return;
            Session["offer_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();

            Session["tr_type"] = 8;

            DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_offer.aspx");
        }
    }


    protected void ASPxGridView1_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {
        if (!pageDelete) { e.Cancel = true; return; }
        DB.fun db = define_db();

        // Only placeholders 0, 6, 9 and 10 are used: row id, tr_type 8, user id and company id;
        // the other arguments fill unused slots. Lines in bill_transactions2 are deleted before
        // their bills2 header, both passed to one ExecuteTransaction call.
        string sql2 = string.Format(@"delete from bill_transactions2 
where bill_id in (select id from bills2 where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9}))
", e.Keys["id"], 0, 0, 0, 0, 0, 8, "", 0, Session["user_id"], Session["comp_id"]);

        string sql = string.Format(@"delete from bills2 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", e.Keys["id"], 0, 0, 0, 0, 0, 8, "", 0, Session["user_id"], Session["comp_id"]);
        int val = db.ExecuteTransaction(sql2, sql);
        // When the SQL removed rows, the grid's own delete is cancelled because the data is
        // already gone.
        if (val > 0)
            e.Cancel = true;
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the amount column gets its display text replaced, through format_number.
        if (e.Column.FieldName == "amount")
        {
            e.DisplayText = format_number(e.Value);
        }
    }
}
