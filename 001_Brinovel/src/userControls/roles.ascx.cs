/*
 * Manages role privileges. ASPxComboBox1 picks a role, ASPxGridView1 lists pages, and each page
 * row holds a nested ASPxGridView2 bound to SqlDataSource_priv through page_id and role_id
 * parameters. Changes to enable_, saved in a batch or one record at a time, go to update_item,
 * which replaces the role_privilege row in one transaction. ASPxCallbackPanel1 callbacks add a
 * role from tbLogin or rebind for the selected role.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DevExpress.Web;
using System.Web.UI.WebControls;
using System.Web.Profile;
using DevExpress.Data.Filtering;
using System.Web.Configuration;
using DevExpress.Web;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Data;
using mohaseb;

public partial class userControls_roles : ControlBase
{
    /// <summary>
    /// Returns one account-tree level for a parent and company. Customer ids are offset by 1000000,
    /// and comp_id is parsed as long.
    /// </summary>
    public static DataView GetData(int parent_id, object comp_id)
    {
        SqlDataSource source = new SqlDataSource();
        source.ConnectionString = ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString;
        source.ProviderName = ConfigurationManager.ConnectionStrings["connectionString"].ProviderName;
        source.SelectCommand = string.Format(@"select a.id+1000000 acc_id,name acc_name,acc_p_id::text parent_id,
(select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 'فرعي' acc_type,gsm phone,a.email,a.address address
from customers a where a.acc_p_id={0} and a.comp_id={1}

union
select 
id as acc_id, name as acc_name, parent_id::text,
(select b.name from account_tree b where b.id = a.parent_id ) acc_parent,'رئيسي' acc_type,'' phone,'' email,'' address
  from account_tree a where a.parent_id={2}  order by  acc_id ", parent_id, long.Parse(Convert.ToString(comp_id)), parent_id);

        
        return source.Select(DataSourceSelectArguments.Empty) as DataView;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
     
        if (!IsPostBack)
        {

// Selects the first role so ASPxComboBox1.Value has a value when callbacks later call ToString on
// it.
this.ASPxComboBox1.DataBind(); 
            this.ASPxComboBox1.SelectedIndex = 0;
        }
        
    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // Any custom callback reloads privileges for the role currently selected.
        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
        ASPxGridView1.DataBind();
    }
    protected void ASPxGridView1_HtmlRowPrepared(object sender, DevExpress.Web.ASPxGridViewTableRowEventArgs e)
    {

    }
/// <summary>
/// Each changed row's key is its page privilege id. enable_ is cast to int, so it must arrive as a
/// boxed int. Setting Handled stops the grid's own update.
/// </summary>
protected void ASPxGridView2_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e)
    {
        ASPxGridView privilages = sender as ASPxGridView;
        string role_id = ASPxComboBox1.Value.ToString();
        foreach (DevExpress.Web.Data.ASPxDataUpdateValues res in e.UpdateValues)
        {
            string page_priv_id = res.Keys[0].ToString();
            int enable_ = (int)res.NewValues["enable_"];
            update_item(role_id, page_priv_id, privilages, enable_);
        }
        e.Handled = true;
    }
    protected void ASPxGridView2_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
    }

    private void update_item(string role_id, string page_priv_id, ASPxGridView gv, int status)
    {
        long role_no = long.Parse(role_id);
        long page_priv_no = long.Parse(page_priv_id);
        // Two statements run as one transaction: first the delete of the existing pair, then an
        // insert when status is 1, or the same delete again otherwise. For role 3, privilege 7 and
        // status 1, the pair is deleted and inserted again. Rows of role 0 are excluded from the
        // delete.
        string[] sqlstring = { string.Format(@"delete from role_privilege where role_id={0} and page_priv_id={1} and role_id<>0", role_no, page_priv_no), "" };
        if (status == 1)
            sqlstring[1] = string.Format(@"insert into role_privilege(role_id,page_priv_id)
                values({0} ,{1})", role_no, page_priv_no);
        else
            sqlstring[1] = sqlstring[0];
        DB.fun db = define_db();
        db.ExecuteTransaction(sqlstring);
    }
    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
    {
         
    }
    protected void ASPxGridView2_RowUpdating1(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        
    }
    protected void ASPxGridView2_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        
    }

    protected void ASPxGridView1_HtmlDataCellPrepared(object sender, DevExpress.Web.ASPxGridViewTableDataCellEventArgs e)
    {
        // Reads id for every cell, but only the priv_det column goes on to bind a nested grid.
        int page_id = Convert.ToInt32(e.GetValue("id"));
        if (e.DataColumn.Name != "priv_det") return ;

        ASPxGridView tmpmaster_detail = sender as ASPxGridView;
        ASPxGridView tmpChild = (ASPxGridView)tmpmaster_detail.FindRowCellTemplateControlByKey(e.KeyValue, (GridViewDataColumn)tmpmaster_detail.Columns["priv_det"], "ASPxGridView2");

        // The shared data source parameters are set just before each nested DataBind, so each
        // row's grid binds with its own page_id and the selected role.
        SqlDataSource_priv.SelectParameters["page_id"].DefaultValue = e.KeyValue.ToString();
        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
        tmpChild.DataBind();
    }
    
    protected void detailGrid_DataSelect(object sender, EventArgs e)
    {
        ASPxVerticalGrid grid = sender as ASPxVerticalGrid;
        // Stores the detail row key as page_id in the session and points the role parameter at the
        // selection.
        Session["page_id"] = ASPxGridView.GetDetailRowKeyValue(grid).ToString();
        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();

    }

    /// <summary>
    /// A single record update takes the same path as a batch. Cancel stops the data source's own
    /// update.
    /// </summary>
    protected void ASPxGridView2_RecordUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        string role_id = ASPxComboBox1.Value.ToString();
        string page_priv_id = e.Keys[0].ToString();
        ASPxGridView _thisGrid = sender as ASPxGridView;

        int enable_ = (int)e.NewValues["enable_"];
        update_item(role_id, page_priv_id, _thisGrid, enable_);
          
        e.Cancel = true;
    }

  
    protected void btOK_Click(object sender, EventArgs e)
    {

        pcLogin.ShowOnPageLoad = false;
    }
    /// <summary>
    /// "customsave" inserts a role named from tbLogin with quotes doubled, rebinds, and sets
    /// role_tab_active to 1. It then closes the popup and sets cpRefresh for client script. "0"
    /// rebinds for the current role, and "refresh" also rebinds the combo and collapses the grid.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        if (e.Parameter == "customsave")
        {
            DB.fun db = new DB.fun();
                // This DB.fun takes its connection string directly from the configuration entry.
                db.conn_string = ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString;


            db.excute_query_update_del("insert into roles(name) values('" + (tbLogin.Text ?? "").Replace("'", "''") + "')");

            this.ASPxComboBox1.DataBind();
            ASPxGridView1.DataBind();
            Session["role_tab_active"] = 1;




            pcLogin.ShowOnPageLoad = false;
            ASPxCallbackPanel1.JSProperties["cpRefresh"] = true;
        }

        if (e.Parameter == "0")
        {

            SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
            ASPxGridView1.DataBind();
        }


        if (e.Parameter == "refresh")
        {
            this.ASPxComboBox1.DataBind();
            SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
            ASPxGridView1.DataBind();
            ASPxGridView1.CollapseAll();
            ASPxGridView1.CollapseAll();
        }



    }
protected void ASPxGridView1_HtmlRowCreated(object sender, DevExpress.Web.ASPxGridViewTableRowEventArgs e)
    {
        // Each row, as it is created, expands its own detail row, so page details show expanded.
        this.ASPxGridView1.DetailRows.ExpandRowByKey(e.KeyValue);
    }

    protected void ASPxGridView1_DetailRowExpandedChanged(object sender, ASPxGridViewDetailRowEventArgs e)
    {
        // The nested control is looked up as an ASPxVerticalGrid. If it is not one, 'as' gives
        // null and nothing is bound.
        ASPxVerticalGrid detailGrid = ASPxGridView1.FindDetailRowTemplateControl(e.VisibleIndex, "ASPxGridView2") as ASPxVerticalGrid;
        if (detailGrid != null)
            detailGrid.DataBind();
    }
}
