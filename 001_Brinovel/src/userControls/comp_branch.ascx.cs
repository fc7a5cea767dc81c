/*
 * Handles events for a master grid and its detail grid: the detail grid's data selection records
 * the master row key, and both grids focus their name editor and attach a client key-down handler
 * while editing.
 */
using System;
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
using DevExpress.Web;
using DevExpress.Web.Data;
using DevExpress.Data;
using DevExpress.Data.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq.Helpers;

public partial class userControls_comp_branch : System.Web.UI.UserControl
{

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Runs when a detail grid fetches its rows and puts the expanded master row's key into
    /// Session["comp_id"], so that session value follows the master row expanded last.
    /// </summary>
    protected void detailGrid_DataSelect(object sender, EventArgs e)
    {
        Session["comp_id"] = (sender as ASPxGridView).GetMasterRowKeyValue();
    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();

        // Only text-box editors get the client handler; every other editor type returns after the
        // focus step.
        ASPxTextBox te = e.Editor as ASPxTextBox;

        if (te == null)
            return;

        te.ClientSideEvents.KeyDown = "editor_KeyDown";

    }
    protected void ASPxGridView2_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();

        ASPxTextBox te = e.Editor as ASPxTextBox;

        if (te == null)
            return;

        // The second grid attaches editor_KeyDown2 and the first attaches editor_KeyDown, so each
        // grid's key handling runs separately on the client.
        te.ClientSideEvents.KeyDown = "editor_KeyDown2";
    }

    protected void ASPxGridView1_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {

    }
    protected void ASPxGridView2_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        // New rows in the second grid start with is_active set to 1.
        e.NewValues["is_active"] = 1;
    }
}
