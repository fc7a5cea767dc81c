/*
 * Shows the selected company's customers and all account_tree rows as one account tree, a grid for
 * adding and editing entries, and a search combo box. On the first request, Page_Load binds the
 * company combo box and caches the combined rows in Session["Nodes"], and the tree's virtual-mode
 * handler builds each level from that cache. Grid inserts and updates write SQL by hand, choosing
 * account_tree for acc_type 0 and customers for acc_type 1, then cancel the grid's own operation.
 * Session["parent_id"] carries the current parent between callbacks, and refresh_gv_datasource
 * copies it into SqlDataSource1. The grid's DataBinding fills Session["SelectResult"], which
 * decides which rows get a detail button.
 */
using System;
using System.Collections;
using System.Net.NetworkInformation;
using System.Data;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Web;
using DevExpress.Web.Internal;

public partial class userControls_account_tree2 : mohaseb.ControlBase
{
    /// <summary>
    /// Both fields are read again from Session on every load; parent_id holds the parent that
    /// filters the grid during one request.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1"; string parent_id = "0";
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Session info is reset before the keys are read, because ToString on a missing
        // Session["comp_id"] or Session["user_id"] would throw.
        reset_sessions_info();
        comp_id = (Session["comp_id"].ToString());
        user_id = (Session["user_id"].ToString());
        VerifyPermission(pagePrivilages.View);

        if (!this.IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(pagePrivilages.View);
            // Whether the grid allows insert and edit follows the pageAdd and pageEdit flags.
            ASPxGridView1.SettingsDataSecurity.AllowInsert = pageAdd;
            ASPxGridView1.SettingsDataSecurity.AllowEdit =pageEdit;

            comp_id = (Session["comp_id"].ToString());
            user_id = (Session["user_id"].ToString());
            // The combo box must be bound with index 0 selected before GetDataTable runs, because
            // selected_comp reads its value as the company filter.
            ASPxComboBox1.DataBind(); ASPxComboBox1.SelectedIndex = 0;
            // The node table is cached so later virtual-mode and callback requests read it without
            // querying again.
            Session["Nodes"] = GetDataTable();
            
            treeView.DataBind();
            treeView.ExpandAll();
            populate_search_data();
            this.Page.Title = "الحسابات";
        }

       
    }
    private void Page_LoadComplete(object sender, EventArgs e)
    {
    }
    protected void Page_Init(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {

        }
    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example a'b
    /// becomes a''b; null gives an empty string.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? "" : value.ToString().Replace("'", "''");
    }
    /// <summary>
    /// Convert.ToInt64 returns 0 for a null combo value, so an empty selection filters customers by
    /// company 0.
    /// </summary>
    private long selected_comp()
    {
        return Convert.ToInt64(ASPxComboBox1.Value);
    }
    /// <summary>
    /// Builds the children of one node from the cached table: every row whose ParentID equals the
    /// requested node's name becomes a child named by its ID. For each child, a second scan looks
    /// for any row naming it as parent. For example, with rows (1, parent 0) and (11, parent 1),
    /// the root request yields node 1, which is not a leaf.
    /// </summary>
    protected void treeView_VirtualModeCreateChildren(object source, DevExpress.Web.TreeViewVirtualModeCreateChildrenEventArgs e)
    {
        List<DevExpress.Web.TreeViewVirtualNode> e1 = new List<DevExpress.Web.TreeViewVirtualNode>();

        // Session["Nodes"] must already be filled by Page_Load or the callback panel; if it is
        // null, data.Rows throws.
        DataTable data = Session["Nodes"] as DataTable;
       

        for (int i = 0; i < data.Rows.Count; i++)
        {
            // The root request has no NodeName, so it maps to "0", which matches the ParentID of
            // top-level rows.
            string par_id = (e.NodeName != null) ? e.NodeName.ToString() : "0";
            if (data.Rows[i]["ParentID"].ToString() == par_id)
            {
                var node = new DevExpress.Web.TreeViewVirtualNode(data.Rows[i]["ID"].ToString(), data.Rows[i]["Title"].ToString());
                e1.Add(node);
                // A node counts as a leaf until the inner scan finds a row that names it as
                // parent.
                node.IsLeaf = true;
                for (int j = 0; j < data.Rows.Count; j++)
                {
                    if (data.Rows[j]["ParentID"].ToString() == node.Name)
                    {
                        node.IsLeaf = false;

                        break;
                    }
                }
            }
        }
        e.Children = e1;
    }
    /// <summary>
    /// Unions the selected company's customers, keyed by acc_no, with every account_tree row, keyed
    /// by its id. PostgreSQL lowers the unquoted aliases to id, title and parentid, and the
    /// case-insensitive DataTable column lookup still finds them as ID, Title and ParentID.
    /// </summary>
    DataTable GetDataTable()
    {
        DataTable table1 = new DataTable();

        string sql = string.Format(@"select a.acc_id id,a.acc_name title,a.parent_id parentid,a.id_no
from
(
select a.acc_no::text as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
(select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
	,a.acc_no id_no
from customers a
where a.comp_id={0}
union
select a.id::text,  a.id::text order_id
,id as acc_id, name as acc_name, parent_id::text,
(select b.name from account_tree b where b.id = a.parent_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
	,a.id
  from account_tree a  order by  order_id,order_id2 desc
	) as a", selected_comp());
        // define_db supplies the DB.fun helper whose Get_Data runs the query and returns the rows.
        DB.fun func1 = define_db();
        table1 = func1.Get_Data(sql);
        return table1;
    }

    /// <summary>
    /// acc_type "0" adds an account_tree row whose id is the parent id followed by its child count
    /// plus one. For example, parent 12 with three children gives "12"||4, which is 124. acc_type
    /// "1" adds a customer instead.
    /// </summary>
    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        if (e.NewValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun func_db = define_db();
            // int.Parse throws on an empty or non-numeric parent_id, so the insert stops before
            // any SQL runs.
            int parent_ = int.Parse(e.NewValues["parent_id"].ToString());
            string sql = "insert into account_tree(id,name,parent_id,p) values(('" + parent_ + "'||(select count(*)+1 from account_tree where parent_id=" + parent_ + "))::integer,'" + sql_text(e.NewValues["acc_name"]) + "'," + parent_ + ",1)";
            func_db.excute_query_update_del(sql);
            // The parent is kept so the refreshed grid and the next new row stay under the same
            // parent.
            Session["parent_id"] = e.NewValues["parent_id"];
            refresh_gv_datasource(); ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            // The row has already been written by hand; cancelling stops the grid's data source
            // from inserting it a second time.
            e.Cancel = true;
        }
        else if (e.NewValues["acc_type"].ToString().Equals("1"))
        {
            DB.fun func_db = define_db();
            int parent_ = int.Parse(e.NewValues["parent_id"].ToString());
            // The customer's acc_no comes from the database function get_acc_no, called with the
            // parent and the company.
            string sql = string.Format(@"insert into customers(name,gsm,address,email,acc_p_id,comp_id,acc_no) 
             values('{0}','{1}','{2}','{3}','{4}','{5}',(select get_acc_no({4},{5})))",
                sql_text(e.NewValues["acc_name"]), sql_text(e.NewValues["phone"]), sql_text(e.NewValues["address"]), sql_text(e.NewValues["email"]), parent_,
                selected_comp());

            func_db.excute_query_update_del(sql);
            Session["parent_id"] = e.NewValues["parent_id"];
            refresh_gv_datasource(); ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
    }
    /// <summary>
    /// Chooses the table by the old acc_type, so an edit cannot switch an entry between account and
    /// customer. The key is unboxed as int and throws if it is stored as another type.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        ASPxGridView1.DetailRows.CollapseAllRows();
       
       
        int row_id = ((int)e.Keys[0]);
        
        if (e.OldValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun func_db = define_db();
            int parent_ = int.Parse(e.NewValues["parent_id"].ToString());
            // Only the name of an account changes, and rows with admin set to 1 are left
            // untouched.
            string sql = string.Format("update account_tree set name='{0}' where id={1} and admin<>1", 
                sql_text(e.NewValues["acc_name"]),row_id);
            func_db.excute_query_update_del(sql);
            Session["parent_id"] = e.NewValues["parent_id"];
            refresh_gv_datasource(); ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
        else if (e.OldValues["acc_type"].ToString().Equals("1"))
        {
            DB.fun func_db = define_db();
            int parent_ = int.Parse(e.NewValues["parent_id"].ToString());
            // A customer is matched by id_no equal to the grid key and may move to a new parent
            // through acc_p_id.
            string sql = string.Format(@"update customers set name='{0}',gsm='{1}',address='{2}',email='{3}'

            ,acc_p_id='{4}' where id_no={5} and id>0"
                , sql_text(e.NewValues["acc_name"]), sql_text(e.NewValues["phone"]), sql_text(e.NewValues["address"]), sql_text(e.NewValues["email"]), sql_text(e.NewValues["parent_id"]),
                row_id);

            func_db.excute_query_update_del(sql);
            Session["parent_id"] = e.NewValues["parent_id"];
            refresh_gv_datasource(); ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
        // Sends the current parent to the client in cpParentValue after either branch has run.
        ASPxGridView1.JSProperties["cpParentValue"] = Session["parent_id"];
    }

    protected void ASPxGridView1_DetailRowGetButtonVisibility(object sender, DevExpress.Web.ASPxGridViewDetailRowButtonEventArgs e)
    {
        // Shows the expand button only for keys listed by DoSelect. A missing list throws, and
        // ArrayList.Contains compares boxed values, so the key's type must match the id column's
        // type.
        if (!((System.Collections.ArrayList)Session["SelectResult"]).Contains(e.KeyValue))
            e.ButtonState = DevExpress.Web.GridViewDetailRowButtonState.Hidden;
    }

    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
    {
        this.DoSelect();
    }
    /// <summary>
    /// Collects the ids of accounts that have customers in the selected company or that have child
    /// accounts, that is, accounts with something to show beneath them.
    /// </summary>
    private void DoSelect()
    {
        string sql = string.Format(@"select  a.id from account_tree a,customers b 
        where a.id=b.acc_p_id and b.comp_id={0}
        union select a.id from account_tree a,account_tree b where a.id=b.parent_id", selected_comp());


        DB.fun func = define_db();


        ArrayList result = new ArrayList();
        DataTable dt_ = func.Get_Data(sql);
        foreach (DataRow row in dt_.Rows)
            result.Add(row["id"]);
        Session["SelectResult"] = result;
    }

    /// <summary>
    /// Focuses the name editor and hooks the client function editor_KeyDown to every text editor in
    /// the edit form.
    /// </summary>
    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "acc_name")
            e.Editor.Focus();

        ASPxTextBox textEdit = e.Editor as ASPxTextBox;
        if (textEdit == null) return;
        textEdit.ClientSideEvents.KeyDown = "editor_KeyDown";
    }

    /// <summary>
    /// The parameter is an account name that is looked up to become the grid's parent. A null
    /// lookup result becomes "-1", and an empty parameter resets the grid to the root "0".
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.ToString().Length > 0)
        {
            DB.fun func = define_db();
            string sql = string.Format("select id from account_tree where name='{0}'", sql_text(e.Parameters.ToString()));
            parent_id = func.excute_query(sql);
            if (parent_id == null) parent_id = "-1";
            Session["parent_id"] = parent_id;
        }
        else
            Session["parent_id"] = "0";
        refresh_gv_datasource();
        ASPxGridView1.DataBind();

    }
    /// <summary>
    /// Puts the Session parent, or "0" when none is stored, into both select parameters, so both
    /// parts of the grid query use the same parent.
    /// </summary>
    private void refresh_gv_datasource()
    {
        if (Session["parent_id"] == null) parent_id = "0";
        else parent_id = Session["parent_id"].ToString();

        SqlDataSource1.SelectParameters["acc_p_id"].DefaultValue = parent_id;
        SqlDataSource1.SelectParameters["parent_id"].DefaultValue = parent_id;
    }

    /// <summary>
    /// A non-empty parameter reloads the node cache, and RefreshVirtualTree drops the built nodes
    /// so the virtual handler rebuilds them from the new rows.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0)
        {
            Session["Nodes"] = GetDataTable();
            treeView.RefreshVirtualTree();
            treeView.DataBind();
            treeView.ExpandAll();
        }
    }

    protected void treeView_ExpandedChanging(object source, DevExpress.Web.TreeViewNodeCancelEventArgs e)
    {
    }

    /// <summary>
    /// Runs the same union of customers and accounts, keeping rows whose concatenated id, name and
    /// parent name contain the typed text. It then rebinds the search combo box.
    /// </summary>
    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(object source, DevExpress.Web.ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        DB.fun func = define_db();
        string sql = string.Format(@"
select a.acc_id,a.acc_name,a.acc_parent
from(
select a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
        (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
        from customers a
        where a.comp_id={0}
        union
        select a.id,  a.id::text order_id
        ,id as acc_id, name as acc_name, parent_id::text,
        (select b.name from account_tree b where b.id = a.parent_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
      from account_tree a  order by  order_id,order_id2 desc
) as a where (a.acc_id::text||a.acc_name||a.acc_parent) like '%{1}%'", selected_comp(), sql_text(e.Filter));
        DataTable dt = func.Get_Data(sql);
        ASPxComboBox2.DataSource = dt;
        ASPxComboBox2.DataBind();
    }

    protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, DevExpress.Web.ListEditItemRequestedByValueEventArgs e)
    {
    }
    protected void FilterMinLengthSpinEdit_ValueChanged(object sender, EventArgs e)
    {
        // The spin value is cast to int, so any fractional part is dropped.
        this.ASPxComboBox2.FilterMinLength = (int)((ASPxSpinEdit)sender).Number;
    }

    /// <summary>
    /// Binds the search combo box to the full, unfiltered account list on the first load.
    /// </summary>
    private void populate_search_data()
    {
        DB.fun func = define_db();
        string sql = string.Format(@"
select a.acc_id,a.acc_name,a.acc_parent
from(
select a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
        (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
        from customers a
        where a.comp_id={0}
        union
        select a.id,  a.id::text order_id
        ,id as acc_id, name as acc_name, parent_id::text,
        (select b.name from account_tree b where b.id = a.parent_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
      from account_tree a  order by  order_id,order_id2 desc
) as a", selected_comp());
        DataTable dt = func.Get_Data(sql);
        ASPxComboBox2.DataSource = dt;
        ASPxComboBox2.DataBind();
    }

    /// <summary>
    /// New rows default to customer type and to the parent kept in Session, when one is stored.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["acc_type"] = 1;
        if(Session["parent_id"]!=null)
        e.NewValues["parent_id"] = Session["parent_id"].ToString();

    }
}
