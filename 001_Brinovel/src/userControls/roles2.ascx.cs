/*
 * Edits which pages each role may use, four privilege flags per page, in a grid bound to the role
 * chosen in ASPxComboBox1. Batch edits go through update_item, which deletes and re-inserts
 * role_privilege links one privilege at a time. A callback panel adds roles and rebinds the combo
 * and grid. Each master row opens a detail vertical grid. GetData separately returns customers and
 * account tree nodes under one parent.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using System.Collections.Generic;
using mohaseb;

public partial class userControls_roles2 : mohaseb.ControlBase
{
    /// <summary>
    /// Customer ids are shifted by 1000000, so customer 15 appears as 1000015 next to account tree
    /// ids. Customers match both parent and company, and tree nodes match parent only. Both parts
    /// share one column layout so the union lines up.
    /// </summary>
    public static DataView GetData(int parent_id, object comp_id)
    {
        System.Web.UI.WebControls.SqlDataSource ds = new System.Web.UI.WebControls.SqlDataSource();
        ds.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString;
        ds.ProviderName = System.Configuration.ConfigurationManager.ConnectionStrings["connectionString"].ProviderName;
        ds.SelectCommand = string.Format(@"select a.id+1000000 acc_id,name acc_name,acc_p_id::text parent_id,
(select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 'فرعي' acc_type,gsm phone,a.email,a.address address
from customers a where a.acc_p_id={0} and a.comp_id={1}

union
select 
id as acc_id, name as acc_name, parent_id::text,
(select b.name from account_tree b where b.id = a.parent_id ) acc_parent,'رئيسي' acc_type,'' phone,'' email,'' address
  from account_tree a where a.parent_id={2}  order by  acc_id ", parent_id,comp_id, parent_id);
        // Select returns an IEnumerable; the as-cast yields null if it is not a DataView.
        return ds.Select(DataSourceSelectArguments.Empty) as DataView;
    }
    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            ASPxComboBox1.DataBind();
            ASPxComboBox1.SelectedIndex = 0;
        }
    }



    /// <summary>
    /// Rebinds the privileges grid for the role now selected in the combo.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = (ASPxComboBox1.Value).ToString();
        ASPxGridView1.DataBind();
    }
    protected void ASPxGridView1_HtmlRowPrepared(object sender, DevExpress.Web.ASPxGridViewTableRowEventArgs e)
    {
    }

    /// <summary>
    /// Each edited row is saved through update_item. e.Handled stops the grid from running its own
    /// batch update.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e)
    {
       
        string  role_id = ( ASPxComboBox1.Value).ToString();
        foreach (var args in e.UpdateValues)
        {
            object page_id = args.Keys[0].ToString();
            update_item(role_id , args.NewValues, args.Keys);
        }
        e.Handled = true;
    }
    protected void ASPxGridView2_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
      
    }
    /// <summary>
    /// NewValues p1 to p4 are flags for privileges 1 to 4. The (int) cast needs each one to be a
    /// boxed int; a null or other type throws.
    /// </summary>
    private void update_item(string role_id, System.Collections.Specialized.OrderedDictionary NewValues, System.Collections.Specialized.OrderedDictionary Keys)
    {

        object[] vals = new object[6];

        vals[0] = Keys["id"];
        vals[1] = role_id;
        vals[2] = NewValues["p1"];
        vals[3] = NewValues["p2"];
        vals[4] = NewValues["p3"];
        vals[5] = NewValues["p4"];

        string[] sqls = new string[2];
        
        // For each privilege the old link is deleted, then re-inserted when the flag is 1. With
        // the flag off, the second statement repeats the delete. Each privilege runs in its own
        // transaction, so p1=1 and p2=0 gives delete+insert for 1 and delete+delete for 2.
        for (int priv_id = 1; priv_id <= 4; priv_id++)
        {
            // The role_id<>0 condition means role 0's links are never deleted.
            sqls[0] = string.Format(@"delete from role_privilege where role_id={1} 
        and page_priv_id=(select id from page_privilege where page_id={0} and priv_id={2}) 
        and role_id<>0", vals[0], vals[1], priv_id);
            if ((int)vals[priv_id + 1] == 1)
                sqls[1] = string.Format(@"insert into role_privilege(role_id,page_priv_id)
                values({1} ,(select id from page_privilege where page_id={0} and priv_id={2}))", vals[0], vals[1], priv_id);
            else
                sqls[1] = sqls[0];

            DB.fun db = define_db();
            bool res = db.ExecuteTransaction(sqls) > 0;
        }
    }
    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
    {

    }
    protected void ASPxGridView2_RowUpdating1(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
       
    }
    protected void ASPxGridView2_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        
    }

    protected void ASPxGridView1_HtmlDataCellPrepared(object sender, DevExpress.Web.ASPxGridViewTableDataCellEventArgs e)
    {
    }
    /// <summary>
    /// Stores the detail row's master key in Session as page_id and sets the role filter before the
    /// vertical grid selects.
    /// </summary>
    protected void detailGrid_DataSelect(object sender, EventArgs e)
    {
        ASPxVerticalGrid detailGrid = sender as ASPxVerticalGrid;
        Session["page_id"] = (DevExpress.Web.ASPxGridView.GetDetailRowKeyValue(detailGrid)).ToString();
        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = (ASPxComboBox1.Value).ToString();

    }

    /// <summary>
    /// The update is always cancelled, so the vertical grid writes nothing itself.
    /// </summary>
    protected void ASPxGridView2_RecordUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        string role_id = (ASPxComboBox1.Value).ToString();
        object page_id = e.Keys[0].ToString();
        int val = (int)e.NewValues["enable_"];
        e.Cancel = true;
        
    }


    protected void btOK_Click(object sender, EventArgs e)
    {
     
        pcLogin.ShowOnPageLoad = false;
    }
    /// <summary>
    /// "customsave" adds a role with the typed name, treating null as empty. It then rebinds the
    /// combo and grid, marks Session role_tab_active as 1 and sends cpRefresh to the client. "0"
    /// and "refresh" rebind for the selected role, and "refresh" also reloads the combo and
    /// collapses the detail rows.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        if (e.Parameter == "customsave")
        {
            DB.fun db = define_db();

            db.excute_query_update_del(@"insert into roles(name) values('" + (tbLogin.Text ?? "").Replace("'", "''") + "')");
            ASPxComboBox1.DataBind();
            ASPxGridView1.DataBind();
            Session["role_tab_active"] = 1;

            pcLogin.ShowOnPageLoad = false;
            ASPxCallbackPanel1.JSProperties["cpRefresh"] = true;
        }
        else if (e.Parameter == "0")
        {
            SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = (ASPxComboBox1.Value).ToString();
            ASPxGridView1.DataBind();
        }
        else if (e.Parameter == "refresh")
        {

            ASPxComboBox1.DataBind();
            SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = (ASPxComboBox1.Value).ToString();
            ASPxGridView1.DataBind();
            ASPxGridView1.CollapseAll();
            ASPxGridView1.CollapseAll();

        }
    }
    /// <summary>
    /// Each row created is expanded, so detail rows open by default.
    /// </summary>
    protected void ASPxGridView1_HtmlRowCreated(object sender, DevExpress.Web.ASPxGridViewTableRowEventArgs e)
    {
        ASPxGridView1.DetailRows.ExpandRowByKey(e.KeyValue);
    }
    /// <summary>
    /// Rebinds the vertical grid inside the detail template of the current master row.
    /// </summary>
    protected void ASPxGridView1_DetailRowExpandedChanged(object sender, DevExpress.Web.ASPxGridViewDetailRowEventArgs e)
    {

        (ASPxGridView1.FindDetailRowTemplateControl(ASPxGridView1.FindVisibleIndexByKeyValue(ASPxGridView1.GetMasterRowKeyValue()), "ASPxGridView2") as ASPxVerticalGrid).DataBind();

    }
}
