/*
 * Shows units in an editable grid. Each load calls VerifyPermission(11). On first load, insert and
 * edit are allowed by the pageAdd and pageEdit flags before the grid is bound. The name editor
 * receives focus when a row is edited.
 */
using DB;
using DevExpress.Web;
using mohaseb;
using System;

public partial class userControls_units : ControlBase
{

    string comp_id = "0", user_id = "1";

    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        VerifyPermission(11);
        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(11);
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
         
            ASPxGridView1.SettingsDataSecurity.AllowInsert = pageAdd;
            ASPxGridView1.SettingsDataSecurity.AllowEdit = pageEdit;
         
            ASPxGridView1.DataBind();
            this.Page.Title = "وحدات القياس";
        }

    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "name")
            e.Editor.Focus();

    }
}
