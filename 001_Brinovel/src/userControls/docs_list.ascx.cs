/*
 * Lists receipt and payment documents in a DevExpress grid grouped by cash_name, with a toolbar
 * that exports the grid or moves the user to the add, edit or print pages. Page_Load checks
 * permission 2 on every request. On first load it also shows or hides the New, Edit and Delete
 * buttons from the pageAdd, pageEdit and pageDelete flags, binds the grid and applies the
 * grouping. Editing, from the toolbar or from the "1" callback, copies the focused row's p_id and
 * tr_type into Session before redirecting, and tr_type also travels as the t query value.
 */
using System;
using DevExpress.Web;
using mohaseb;


public partial class userControls_docs_list : ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        VerifyPermission(2);
        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(2);
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;
            ASPxGridView1.DataBind();
            Page.Title = "سندات قبض/صرف";
            ApplyGroup(0);
        }
    }

    /// <summary>
    /// BeginUpdate/EndUpdate wrap the sort clearing and grouping so they apply as one layout
    /// change, and the finally block runs EndUpdate even if GroupBy throws. Only index 0 adds a
    /// grouping; any other index just clears the sort. ExpandAll runs after EndUpdate so every
    /// group shows open.
    /// </summary>
    private void ApplyGroup(int layoutIndex)
    {
        ASPxGridView1.BeginUpdate();
        try
        {
            ASPxGridView1.ClearSort();
            switch (layoutIndex)
            {
                case 0:
                    ASPxGridView1.GroupBy(ASPxGridView1.Columns["cash_name"]);
                    break;
            }
        }
        finally
        {
            ASPxGridView1.EndUpdate();
        }

        ASPxGridView1.ExpandAll();
    }
    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun fun = new DB.fun();
                fun.export_pdf(this, Exporter, "سندات");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("سندات");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("سندات");
                break;
            case "New":
                // Clearing doc_tr_id keeps an id left from an earlier edit from reaching the add
                // page, and t=5 fixes the type for new documents.
                Session["doc_tr_id"] = null;
                Response.Redirect("add_doc.aspx?t=5");
                break;
            case "Edit":
                // FocusedRowIndex is negative when no row is focused, so nothing is stored and no
                // redirect happens.
                if (ASPxGridView1.FocusedRowIndex < 0) break;
                Session["doc_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id").ToString();
                Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type").ToString();
                Response.Redirect("add_doc.aspx?t=" + Session["tr_type"].ToString());
                break;
            case "Print":
                if (ASPxGridView1.FocusedRowIndex < 0) break;
                Session["doc_p_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id").ToString();
                // Print does not redirect on the server: it returns cp_redirect and
                // cp_redirect_url as JS properties for client script to act on.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_doc.aspx";
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Repeats the Edit hand-off inside a grid callback, where RedirectOnCallback replaces
    /// Response.Redirect. Empty parameters and any value other than "1" are ignored.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            if (e.Parameters == "1")
            {
                if (ASPxGridView1.FocusedRowIndex < 0) return;
                Session["doc_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id").ToString();
                Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type").ToString();
                ASPxWebControl.RedirectOnCallback("add_doc.aspx?t=" + Session["tr_type"].ToString());
            }
        }
    }

    /// <summary>
    /// Only p_amount cells are reformatted, through ControlBase's format_number.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "p_amount")
            e.DisplayText = format_number(e.Value);



    }




}
