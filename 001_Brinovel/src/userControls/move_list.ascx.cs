/*
 * Lists bill records of transaction type 3 in a grid with export, new, edit, print and delete
 * actions. Actions that open a record store its id and the type in session, then move to
 * add_move.aspx or hand print_move.aspx to the client. Deletion removes a bill's transaction lines
 * and then the bill itself in one transaction.
 */
using System;
using DevExpress.Web;
using DB;
using mohaseb;

public partial class userControls_move_list : ControlBase
{


    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(6);
            // Toolbar buttons are shown or hidden on the client by the pageAdd, pageEdit and
            // pageDelete flags, which are read after VerifyPermission(6).
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;
            // Session tr_type 3 is the same value the delete query filters on.
            Session["tr_type"] = 3;
            ASPxGridView1.DataBind();
            this.Page.Title = "تحويل مخزني";
        }


    }

    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                fun fu = new fun();
                fu.export_pdf(this, Exporter, "تحويل مخزني");

                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("تحويل مخزني");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("تحويل مخزني");
                break;
            case "New":
                // New clears move_tr_id so an id left over from an earlier edit is not carried
                // into add_move.aspx.
                Session["move_tr_id"] = "";
                Session["tr_type"] = 3;
                Response.Redirect("add_move.aspx");
                break;
            case "Edit":
                Session["move_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["tr_type"] = 3;
                Response.Redirect("add_move.aspx");
                break;
            case "Print":
                Session["move_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                // Print does not redirect on the server; it passes a flag and the target URL to
                // the client through cp_ JS properties.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_move.aspx";
                break;


        }
    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            Session["move_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
            Session["tr_type"] = 3;
            ASPxGridView.RedirectOnCallback("add_move.aspx");

        }
    }

    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        fun f = define_db();
        // Only slots 0, 6, 9 and 10 are filled, matching the format placeholders. For example, id
        // 42, user 5 and company 2 give "where id=42 and comp_id='2' and tr_type=3 and
        // check_user(r_user_id,5)".
        object[] args = new object[11];
        args[0] = e.Keys["id"];
        args[6] = 3;
        args[9] = Session["user_id"];
        args[10] = Session["comp_id"];
        string qu = string.Format(@"delete from bill_transactions 
where bill_id={0}
", args);
        string qu2 = string.Format(@"delete from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", args);
        // Transaction lines are deleted first, then the bill, both in one transaction. A positive
        // result cancels the grid's own delete step, because the rows are already removed here.
        int res = f.ExecuteTransaction(qu, qu2);
        if (res > 0) e.Cancel = true;
    }

    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "amount")
        {
            e.DisplayText = format_number(e.Value);
        }
    }
}
