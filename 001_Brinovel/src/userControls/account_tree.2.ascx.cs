using DevExpress.Web;
using System;
using System.Data;
using System.Web.UI;

using mohaseb;

public class MyDetailTemplate : ITemplate
{
    ASPxGridView grid;
    protected void grid_DetailRowGetButtonVisibility(object sender, ASPxGridViewDetailRowButtonEventArgs e)
    {
        DataView data_table = userControls_account_tree.GetData(Convert.ToInt32(e.KeyValue), comp_id);
        if (data_table.Table.Rows.Count == 0)
        {
            e.ButtonState = GridViewDetailRowButtonState.Hidden;
        }
    }
    object comp_id = 0;
    public MyDetailTemplate(object comp_id)
    {
        this.comp_id = comp_id;
    }
    protected void grid_DataBinding(object sender, EventArgs e)
    {
        if (grid.Columns["acc_id"] != null)
            grid.Columns["acc_id"].Visible = false;
        if (grid.Columns["acc_name"] != null)
            grid.Columns["acc_name"].Caption = "إسم الحساب";
        if (grid.Columns["acc_parent"] != null)
            grid.Columns["acc_parent"].Caption = "الحساب الرئيسي";

        if (grid.Columns["parent_id"] != null)
            grid.Columns["parent_id"].Visible = false;

        if (grid.Columns["type_"] != null)
            grid.Columns["type_"].Visible = false;

        if (grid.Columns["acc_type"] != null)
            grid.Columns["acc_type"].Caption = "نوع الحساب";

        if (grid.Columns["email"] != null)
            grid.Columns["email"].Caption = "الإيميل";

        if (grid.Columns["address"] != null)
            grid.Columns["address"].Caption = "العنوان";

        if (grid.Columns["phone"] != null)
            grid.Columns["phone"].Caption = "التلفون";
    }

    void ITemplate.InstantiateIn(Control container)
    {
        GridViewDetailRowTemplateContainer templateContainer = container as GridViewDetailRowTemplateContainer;
        grid = new ASPxGridView();
        grid.ID = templateContainer.KeyValue.ToString();
        container.Controls.Add(grid);

        grid.DataSource = userControls_account_tree.GetData(Convert.ToInt32(templateContainer.KeyValue), comp_id);
        grid.KeyFieldName = "acc_id";

        grid.SettingsDetail.ShowDetailRow = true;
        grid.SettingsDetail.AllowOnlyOneMasterRowExpanded = true;
        grid.Templates.DetailRow = new MyDetailTemplate(comp_id);

        grid.DetailRowGetButtonVisibility += new ASPxGridViewDetailRowButtonEventHandler(grid_DetailRowGetButtonVisibility);
        grid.DataBinding += new System.EventHandler(grid_DataBinding);

        grid.DataBind();

    }
}
