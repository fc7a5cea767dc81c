/*
 * Lists item units in a grid guarded by permission 12. The toolbar's New, Edit and Delete items
 * are shown according to the page's add, edit and delete flags. Page_Load reads the session ids on
 * every request. On first load it also binds the combo, selects its first entry and binds the
 * grid. Toolbar clicks either export the grid or redirect to the import page.
 */
using DB;
using mohaseb;
using DevExpress.Web;
using DevExpress.Web.Data;
using System;
using System.Web;

public partial class userControls_unit_item : mohaseb.ControlBase
{
   
    private String comp_id = "0";
    private String user_id = "1";
    private String br_id = "0";
    private const int form_permission_id = 12;
 

    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        VerifyPermission(form_permission_id);
        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission(form_permission_id);
            // Only client visibility is set, so a button whose flag is false is still rendered but
            // hidden in the browser.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;

            ASPxComboBox1.DataBind();
            // The first combo entry is selected before the grid is bound.
            ASPxComboBox1.SelectedIndex = 0;
            ASPxGridView1.DataBind();
            Page.Title = "وحدات الصنف";
        }
    }
     // Get user info
    void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        // Each of these session keys must exist, or ToString throws a NullReferenceException.
        br_id = Session["br_id"].ToString();
    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        // Puts the cursor in the item editor when a row opens for editing.
        if (e.Column.FieldName == "item_id")
            e.Editor.Focus();


    }

    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {

        switch (e.Item.Name)
        {
            case "ExportToPDF":
                // Exports use the exporter's default file name because no name is passed.
                Exporter.WritePdfToResponse();
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse();
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse();
                break;
            case "Import":
                 {
                     // Import leaves this page for excel_import.aspx. Unknown toolbar items do
                     // nothing.
                     Response.Redirect("excel_import.aspx");
                 }
                 break;
            default:
                 {
                     break;
                 }
        }
    }
}
