/*
 * Shows a chart of accounts in ASPxGridView1, where each row can expand into a nested detail grid
 * built by MyDetailTemplate, which nests again for each deeper level. GetData fetches one level
 * for a parent id and a company, joining sub-accounts from customers with child main accounts from
 * account_tree. Page_Load reads comp_id and user_id from the session on every request and sets the
 * toolbar by permission on first load. It then installs a new detail template that carries the
 * company chosen in ASPxComboBox1. On each grid data binding, DoSelect saves into
 * Session["SelectResult"] the ids that have children, and DetailRowGetButtonVisibility reads that
 * list to hide expand buttons.
 */
using System;
using System.Collections;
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

public partial class userControls_account_tree : ControlBase
{
    /// <summary>
    /// These defaults are replaced on every request by Page_Load with the session values.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";

    /// <summary>
    /// Returns one tree level sorted by acc_id: customers under parent_id for the given company,
    /// plus account_tree rows whose parent_id matches. Customer ids get 1000000 added, so customer
    /// 5 becomes acc_id 1000005 and cannot clash with an account id. Both branches cast the parent
    /// id to text so the union columns line up. comp_id goes through long.Parse, so a null or
    /// non-numeric value throws FormatException.
    /// </summary>
    public static DataView GetData(int parent_id, object comp_id)
    {
        // The data source is built in code, so this static method needs no page control and
        // MyDetailTemplate can call it.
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

        // With the default DataSet mode, Select returns a DataView over the whole result.
        return source.Select(DataSourceSelectArguments.Empty) as DataView;
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, so it's becomes
    /// it''s. Null becomes an empty string.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? "" : value.ToString().Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
    // Runs on every request, including postbacks and callbacks, so the fields always hold the
    // current session. A missing comp_id or user_id key throws NullReferenceException.
    reset_sessions_info();
    comp_id = Session["comp_id"].ToString();
    user_id = Session["user_id"].ToString();
    

    if (!IsPostBack)
    {
        reset_sessions_info();
        // The permission check must come before the three toolbar lines below, which read pageAdd
        // and pageEdit.
        VerifyPermission(1);
        // New and Import follow the add permission and Edit follows the edit permission.
        // ClientVisible only hides the items in the browser.
        ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
        ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Import").ClientVisible = pageAdd;
        ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        this.ASPxComboBox1.DataBind();
        // Selecting the first company gives ASPxComboBox1.Value a value before the detail template
        // and DoSelect parse it as a number.
        this.ASPxComboBox1.SelectedIndex = 0;
        Page.Title = "دليل الحسابات";
    }
    
    // A template set in code is not kept between requests, so it is recreated on each request with
    // the company selected now.
    this.ASPxGridView1.Templates.DetailRow = new MyDetailTemplate(ASPxComboBox1.Value);
    }


    /// <summary>
    /// An acc_type of "0" adds a main account to account_tree and "1" adds a sub-account to
    /// customers. For any other value e.Cancel stays false and the grid's own insert runs.
    /// </summary>
    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
          if (e.NewValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun db = define_db();
            int p_id = int.Parse(e.NewValues["parent_id"].ToString());
            // The new id is the parent id with the next sibling number appended as text, then cast
            // to integer. For parent 12 with three children, '12'||4 gives 124.
            string sqlstr = "insert into account_tree(id,name,parent_id,p)"
                + " values(('" + p_id + "'||(select count(*)+1 from account_tree where parent_id=" + p_id + "))::integer,'" + sql_text(e.NewValues["acc_name"]) + "'," + p_id + ",1)";
            db.excute_query_update_del(sqlstr);
            // Rebinds, leaves edit mode and cancels, so the grid's data source does not insert the
            // row a second time.
            this.ASPxGridView1.DataBind();
            this.ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
        else if (e.NewValues["acc_type"].ToString().Equals("1"))
        {
            DB.fun db = define_db();
            int p_id = int.Parse(e.NewValues["parent_id"].ToString());
            // The company comes from the combo box selection, not from the session comp_id.
            string sqlstr =
      string
          .Format(
              @"insert into customers(name,gsm,address,email,acc_p_id,acc_no,comp_id) 
             values('{0}','{1}','{2}','{3}','{4}','{5}','{6}')",
              sql_text(e.NewValues["acc_name"])
              , sql_text(e.NewValues["phone"])
              , sql_text(e.NewValues["address"])
              , sql_text(e.NewValues["email"])
              , sql_text(e.NewValues["parent_id"])
              , sql_text(e.NewValues["acc_no"])
              , sql_text(ASPxComboBox1.Value)
              );
            db.excute_query_update_del(sqlstr);
            this.ASPxGridView1.DataBind();
            this.ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }

    }
    
    


    /// <summary>
    /// Collapses all detail rows before saving. The key is cast directly to int, so a key of
    /// another type throws InvalidCastException. The table to update is chosen by the old acc_type,
    /// so changing the type in the editor does not move the row.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
         this.ASPxGridView1.DetailRows.CollapseAllRows();
         int acc_id = (int)e.Keys[0];

         if (e.OldValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun db = define_db();
            int p_id = int.Parse(e.NewValues["parent_id"].ToString());
            // Main accounts only get their name changed, and rows with admin = 1 are never touched
            // by this update.
            string sqlstr =
                string.Format(@"update account_tree set name='{0}' 
                where id={1} and admin<>1",
                    sql_text(e.NewValues["acc_name"]), acc_id);

            db.excute_query_update_del(sqlstr);
            this.ASPxGridView1.DataBind();
            this.ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
        else if (e.OldValues["acc_type"].ToString().Equals("1"))
        {
            DB.fun db = define_db();
            int p_id = int.Parse(e.NewValues["parent_id"].ToString());
            // {5} takes the key and {6} takes acc_no, matching the order of the arguments below.
            // The row is matched on id_no, and rows with id <= 0 are skipped.
            string sqlstr =
                string.Format(@"update customers set name='{0}',gsm='{1}',address='{2}',email='{3}'

            ,acc_p_id='{4}',acc_no='{6}' where id_no={5} and id>0",
                sql_text(e.NewValues["acc_name"])
                , sql_text(e.NewValues["phone"])
                , sql_text(e.NewValues["address"])
                , sql_text(e.NewValues["email"])
                , sql_text(e.NewValues["parent_id"])
                , acc_id
                , sql_text(e.NewValues["acc_no"])
                );
            db.excute_query_update_del(sqlstr);
            this.ASPxGridView1.DataBind();
            this.ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
    }
    
    /// <summary>
    /// Hides the expand button for rows whose key is not in the list DoSelect saved. If that
    /// session entry is missing, the cast yields null and Contains throws.
    /// </summary>
    protected void ASPxGridView1_DetailRowGetButtonVisibility(object sender, ASPxGridViewDetailRowButtonEventArgs e)
    {
        if (!((ArrayList)Session["SelectResult"]).Contains(e.KeyValue)) e.ButtonState = GridViewDetailRowButtonState.Hidden;
    }

    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
        {
            DoSelect();
        }
        /// <summary>
        /// Collects the ids of accounts that have at least one child: a customer of the selected
        /// company under them, or another account_tree row pointing at them. The union removes
        /// duplicates.
        /// </summary>
        private void DoSelect()
    {
        string sqlstr = string.Format(@"select  a.id from account_tree a,customers b 
        where a.id=b.acc_p_id and b.comp_id={0}
        union select a.id from account_tree a,account_tree b where a.id=b.parent_id", long.Parse(Convert.ToString(ASPxComboBox1.Value)));
        DB.fun db = define_db();
        ArrayList SelectResult = new ArrayList();
        DataTable SelectedSet = db.Get_Data(sqlstr);
        foreach (DataRow r in SelectedSet.Rows)
        {
            SelectResult.Add(r["id"]);
        }

        Session["SelectResult"] = SelectResult;
        
  }

    /// <summary>
    /// Holds the acc_no editor captured while this request built the edit form, so CustomCallback
    /// can write a generated number into it. It stays null when no edit form was built.
    /// </summary>
    ASPxTextBox acc_no_edit = null;
    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {

        if (e.Column.FieldName == "acc_name") e.Editor.Focus();

        if (e.Column.FieldName == "acc_no")
        {
            acc_no_edit = e.Editor as ASPxTextBox;
        }

    
    }

    /// <summary>
    /// "0" rebinds and collapses all detail rows. A "parent|type" value suggests an account number
    /// instead. For "12|0" with three existing children, the query returns "124". For any type
    /// other than "0", the database function get_acc_no is called with the parent and the session
    /// company.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters == "0")
        {
            this.ASPxGridView1.DataBind();
            ASPxGridView1.DetailRows.CollapseAllRows();
            return;
        }
        if (e.Parameters.Contains('|'))
        {
            string[] param_ = e.Parameters.Split('|');
            if (acc_no_edit != null)
       {
                // The grid is rebound first so the edit form, and the editor captured from it,
                // exist before the number is written.
                this.ASPxGridView1.DataBind();
                if (param_.Length == 2 )
                {
                    int parent_id;
                    // A non-numeric parent id ends the callback with no change, so only an integer
                    // reaches the SQL text.
                    if (!int.TryParse(param_[0], out parent_id)) return;

                    DB.fun db = define_db();
                        
            string command = "";
            if (param_[1] == "0")
                command = "select '" + param_[0] + "'||count(*)+1 from account_tree where parent_id=" + param_[0];
            else
                command = "select get_acc_no(" + param_[0] + "," + comp_id + ")";


            // Puts the single value returned by the query into the account number editor.
            acc_no_edit.Text = db.excute_query(command);  

                }
            
            }
        }
    }

    /// <summary>
    /// PDF export goes through DB.fun.export_pdf with the page's Exporter, XLS and XLSX are written
    /// straight to the response, and Import redirects. Any other item name does nothing here.
    /// </summary>
    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                {

                    DB.fun tt = new DB.fun();
                    tt.export_pdf(this, Exporter, "دليل الحسابات");
                    break;
                }
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("دليل الحسابات");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("دليل الحسابات");
                break;

            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
        }
    }
}

/// <summary>
/// Each expanded row gets a new child grid of that row's children. The child grid uses a new
/// MyDetailTemplate with the same company, so nesting goes as deep as the tree.
/// </summary>
public class MyDetailTemplate : ITemplate
{
    /// <summary>
    /// The child grid created by the latest InstantiateIn call, which grid_DataBinding changes.
    /// </summary>
    ASPxGridView grid;
    /// <summary>
    /// Hides the expand button when GetData finds no children for the row. This runs one query per
    /// row shown.
    /// </summary>
    protected void grid_DetailRowGetButtonVisibility(object sender, ASPxGridViewDetailRowButtonEventArgs e)
    {
        DataView data_table = userControls_account_tree.GetData(Convert.ToInt32(e.KeyValue), comp_id);
        if (data_table.Table.Rows.Count == 0)
        {
            e.ButtonState = GridViewDetailRowButtonState.Hidden;
        }
    }
    /// <summary>
    /// The company id is passed down unchanged to every nested level.
    /// </summary>
    object comp_id = 0;
    public MyDetailTemplate(object comp_id)
    {
        this.comp_id = comp_id;
    }
    /// <summary>
    /// Hides the id columns and sets the Arabic captions. Each column is changed only if the grid
    /// has it.
    /// </summary>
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
        // The parent row key becomes the grid ID, so key 12 gives ID "12" and sibling detail grids
        // get distinct ids.
        grid.ID = templateContainer.KeyValue.ToString();
        container.Controls.Add(grid);

        grid.DataSource = userControls_account_tree.GetData(Convert.ToInt32(templateContainer.KeyValue), comp_id);
        grid.KeyFieldName = "acc_id";

        grid.SettingsDetail.ShowDetailRow = true;
        // Expanding one row collapses any other expanded row in the same child grid.
        grid.SettingsDetail.AllowOnlyOneMasterRowExpanded = true;
        grid.Templates.DetailRow = new MyDetailTemplate(comp_id);

        // Both handlers are attached before DataBind, so this first bind already fires
        // grid_DataBinding.
        grid.DetailRowGetButtonVisibility += new ASPxGridViewDetailRowButtonEventHandler(grid_DetailRowGetButtonVisibility);
        grid.DataBinding += new System.EventHandler(grid_DataBinding);

        grid.DataBind();

    }
}
