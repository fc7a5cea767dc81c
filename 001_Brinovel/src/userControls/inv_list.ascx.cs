/*
 * Lists inventory-count documents of transaction type 7 in a grid and routes toolbar actions to
 * export, create, edit, print, post and delete them. The focused row's id reaches add_inv.aspx or
 * print_inv.aspx through Session["inv_tr_id"], with Session["tr_type"] fixed at 7. Deleting
 * removes a document and its lines from bills2 and bill_transactions2 in one transaction.
 */
using System;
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
using DevExpress.Web.Data;

using DevExpress.Data;
using DevExpress.Data.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq.Helpers;
using App_Code;
public partial class userControls_inv_list : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        if (!IsPostBack)
        {
            reset_sessions_info();
            // tr_type is pinned to 7 on the first load and again before each redirect, because the
            // bill and statement lists store other values under the same key.
            Session["tr_type"] = 7;
            ASPxGridView1.DataBind();
           

        }

    }

    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {

            case "ExportToPDF":
                {
                    DB.fun fn = new DB.fun();
                    fn.export_pdf(this, Exporter, @"جرد مخزني");
                    break;
                }
            case "ExportToXLS":
                {
                    Exporter.WriteXlsToResponse(@"جرد مخزني");
                    break;
                }
            case "ExportToXLSX":
                {
                    Exporter.WriteXlsxToResponse(@"جرد مخزني");
                    break;
                }
            case "New":
                {
                    // An empty inv_tr_id tells add_inv.aspx to start a new document.
                    Session["inv_tr_id"] = "";
                    Session["tr_type"] = 7;
                    Response.Redirect("add_inv.aspx");
                    break;
                }
            case "Edit":
                {
                    // Edit, Print and Post act only when a row is focused.
                    if (ASPxGridView1.FocusedRowIndex >= 0)
                    {
                        Session["inv_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }).ToString();
                        Session["tr_type"] = 7;
                        Response.Redirect("add_inv.aspx");
                    }
                    break;

                }
            case "Print":
                {
                    if (ASPxGridView1.FocusedRowIndex >= 0)
                    {
                        Session["inv_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }).ToString();
                        // Print does not redirect on the server; instead the JS properties let
                        // client script open print_inv.aspx.
                        ASPxGridView1.JSProperties["cp_redirect"] = true;
                        ASPxGridView1.JSProperties["cp_redirect_url"] = "print_inv.aspx";
                    }
                    break;
                }

            case "Post":
                {
                    if (ASPxGridView1.FocusedRowIndex >= 0)
                    {

                        // Post uses RedirectOnCallback, the redirect form for grid callbacks.
                        DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_inv_check.aspx");

                    }
                    break;
                }
        }
    }

    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            if (e.Parameters == "1")
            {
                // Parameter "1" stores the focused row's id and type 7, then opens add_inv.aspx,
                // and other values do nothing.
                Session["inv_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }).ToString();
                Session["tr_type"] = 7;
                DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_inv.aspx");
            }
        }
    }

    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        DB.fun fn = define_db();
        // Only slots 0, 6, 9 and 10 are used by the format placeholders, with the type fixed at 7
        // and comp_id quoted.
        object[] args = new object[11];
        args[0] = e.Keys["id"];
        args[6] = 7;
        args[9] = Session["user_id"];
        args[10] = Session["comp_id"];
        // The line rows are deleted before the document row they are selected through, and both
        // statements require the same id, company, type and check_user match.
        var ss = new[]{
        string.Format(@"delete from bill_transactions2 
where bill_id in (select id from bills2 where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9}))
",args),
        string.Format(@"delete from bills2 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
",args)
       };
        // A positive count cancels the grid's own delete because the rows are already removed;
        // otherwise the data source delete goes ahead.
        int i = fn.ExecuteTransaction(ss); if (i > 0) e.Cancel = true;


    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the amount column is formatted with format_number.
        if (e.Column.FieldName == "amount") e.DisplayText = format_number(e.Value);
    
}
}
