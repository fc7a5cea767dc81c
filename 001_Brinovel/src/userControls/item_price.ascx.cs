/*
 * Maintains item sale prices in ASPxGridView1 and, in ASPxGridView4, the unit conversions of one
 * item. Each grid edit builds SQL text, runs it through DB.fun and sets e.Cancel = true so the
 * grid's own data source does not repeat the write. Every number is passed through to_sql_number
 * before it enters the SQL. Saving a price, as an insert or an update, deletes all item_price rows
 * for the item and inserts a single row, both in one transaction, so each item ends with one
 * price. The unit grid is filtered by an item id that arrives as the callbackPanel parameter or
 * from the hidden field cbVal.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Collections.Generic;
using mohaseb;

public partial class userControls_item_price : ControlBase
{
    /// <summary>
    /// These defaults are replaced from Session by get_user_info on every load.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";

    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        VerifyPermission(10);
        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission(10);
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxComboBox1.DataBind();
            ASPxComboBox1.SelectedIndex = 0;
            ASPxGridView1.DataBind();
        }

    }

    /// <summary>
    /// reset_sessions_info runs first. ToString throws if comp_id, user_id or br_id is missing from
    /// Session.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    /// <summary>
    /// Converts a value to invariant-culture decimal text or to the SQL literal null, whatever the
    /// server culture. For example, 12.5 becomes "12.5" and "1,000" becomes "1000", because
    /// NumberStyles.Number accepts group separators and a sign. Null, "abc" or an empty string
    /// become "null".
    /// </summary>
    private static string to_sql_number(object value)
    {
        decimal number;
        if (value != null && decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            return number.ToString(CultureInfo.InvariantCulture);
        return "null";
    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("item_id"))
            e.Editor.Focus();
    }

    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        // A new price row starts with type 0, currency 0 and today's date with the time part
        // removed.
        e.NewValues["item_type_id"] = 0;
        e.NewValues["curr_id"] = 0;
        e.NewValues["date_"] = DateTime.Now.Date;
    }

    /// <summary>
    /// Kept in ViewState so a set value survives postbacks. It reads 650 until something sets it,
    /// and StartTop reads 270.
    /// </summary>
    int StartLeft
    {
        get
        {
            if (ViewState["StartLeft"] == null)
                return 650;
            return (int)ViewState["StartLeft"];
        }
        set { ViewState["StartLeft"] = value; }
    }
    int StartTop
    {
        get
        {
            if (ViewState["StartTop"] == null)
                return 270;
            return (int)ViewState["StartTop"];
        }
        set { ViewState["StartTop"] = value; }
    }

    /// <summary>
    /// cpError carries the validation error count to the client. It is reset to null when there are
    /// no errors, so a count from an earlier attempt does not linger.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        if (e.Errors.Count > 0)
        {
            ASPxGridView1.JSProperties["cpError"] = e.Errors.Count.ToString();
            return;
        }
        else
        {
            ASPxGridView1.JSProperties["cpError"] = null;
            return;
        }
    }

    /// <summary>
    /// Keeps the first message for a column; later messages for the same column are dropped.
    /// </summary>
    void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }

    protected void ASPxButton1_Click(object sender, EventArgs e)
    {
    }

    protected void ASPxButton1_Click1(object sender, EventArgs e)
    {
    }
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
    }
    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun fun = new DB.fun();
                fun.export_pdf(this, Exporter,"أسعار البيع");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("أسعار البيع");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("أسعار البيع");
                break;
            case "Import":
                Response.Redirect("excel_import.aspx");
                break;
        }
    }

    /// <summary>
    /// An empty parameter does nothing. "-1" closes the unit editor and restores the item filter
    /// from cbVal without rebinding. Any other value is taken as the item id: the filter is set to
    /// it and the unit grid is rebound.
    /// </summary>
    protected void callbackPanel_Callback(object sender, CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.Equals("-1"))
            {
                ASPxGridView4.CancelEdit();
                SqlDataSource_unit_item.SelectParameters["item_id"].DefaultValue = hf.Get("cbVal").ToString();
               return;
            }
            SqlDataSource_unit_item.SelectParameters["item_id"].DefaultValue = e.Parameter;
            ASPxGridView4.DataBind();
        }
    }

    protected void ASPxGridView4_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        // The name and unit of the focused price row are read, and only name is used, to prefill
        // item_name.
        object[] row_data = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "name", "unit" }) as object[];
        if (row_data.Length > 0)
          e.NewValues["item_name"] = row_data[0];
    }

    protected void ASPxGridView4_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "unit_name") e.Editor.Focus();

    }

    /// <summary>
    /// The item id comes from cbVal, not from the edited row. abs stores the magnitude of u_val, so
    /// -3 is saved as 3. cpUpdate tells the client the unit grid changed, and e.Cancel stops the
    /// grid's own insert after the manual one.
    /// </summary>
    protected void ASPxGridView4_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        object[] arr = new object[4];
        arr[0] = to_sql_number(hf.Get("cbVal"));
        arr[1] = to_sql_number(e.NewValues["unit_id"]);
        arr[2] = to_sql_number(e.NewValues["u_val"]);

        DB.fun db = define_db();
        string isql = string.Format(@"insert into unit_item(item_id,unit_id,u_val) values({0},{1},abs({2}))", arr);
        db.excute_query_update_del(isql);

        ASPxGridView4.JSProperties["cpUpdate"] = true;
        e.Cancel = true;
    }

    /// <summary>
    /// The row is found by e.Keys["id"], and item_id is also read from e.Keys. Both must therefore
    /// be grid key fields; a missing key becomes SQL null.
    /// </summary>
    protected void ASPxGridView4_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        object[] arr = new object[4];
        arr[0] = to_sql_number(e.Keys["item_id"]);
        arr[1] = to_sql_number(e.NewValues["unit_id"]);
        arr[2] = to_sql_number(e.NewValues["u_val"]);
        arr[3] = to_sql_number(e.Keys["id"]);



        DB.fun db = define_db();
        string isql = string.Format(@"update unit_item set item_id={0},unit_id={1},u_val=abs({2}) where id={3} ", arr);
        db.excute_query_update_del(isql);

        ASPxGridView4.JSProperties["cpUpdate"] = true;
        e.Cancel = true;
    }

    /// <summary>
    /// Deletes by the id key alone and then cancels the grid's own delete.
    /// </summary>
    protected void ASPxGridView4_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        object[] arr = new object[4];
        arr[0] = to_sql_number(e.Keys["id"]);


        DB.fun db = define_db();
        string isql = string.Format(@"delete from unit_item  where id={0} ", arr);
        db.excute_query_update_del(isql);

        ASPxGridView4.JSProperties["cpUpdate"] = true;
        e.Cancel = true;
    }
    /// <summary>
    /// date_ is parsed in the server culture and rewritten as yyyy-MM-dd for SQL date(). The
    /// placeholders are out of order: {3} is the date and {2} is the currency. The delete runs
    /// before the insert in one transaction, which replaces any earlier price for the item.
    /// </summary>
    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        DB.fun db = define_db();

        object[] arr = new object[6];
        arr[0] = to_sql_number(e.NewValues["item_id"]);
        arr[1] = to_sql_number(e.NewValues["sls_u_price"]);
        arr[2] = to_sql_number(e.NewValues["curr_id"]);
        arr[3] = DateTime.Parse(e.NewValues["date_"].ToString()).ToString("yyyy-MM-dd");


        string isql1 = string.Format(@"delete from item_price where item_id={0}", arr);

        string isql = string.Format(@"insert into item_price(item_id,sls_u_price,date_,curr_id
) values({0},abs({1}),date('{3}'),{2})", arr);

        int r_efected = db.ExecuteTransaction(new string[] { isql1, isql });

        // The editor is closed and the grid's own insert cancelled only when the transaction
        // reports affected rows. Otherwise the handler returns without cancelling.
        if (r_efected > 0)
        {
            ASPxGridView1.CancelEdit();
            e.Cancel = true;

        }
    }
    /// <summary>
    /// Same replace-by-item logic as the insert. The row is chosen by the new item_id from the
    /// form, not by the grid key.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        DB.fun db = define_db();
        object[] arr = new object[6];
        arr[0] = to_sql_number(e.NewValues["item_id"]);
        arr[1] = to_sql_number(e.NewValues["sls_u_price"]);
        arr[2] = to_sql_number(e.NewValues["curr_id"]);
        arr[3] = DateTime.Parse(e.NewValues["date_"].ToString()).ToString("yyyy-MM-dd");


        string isql1 = string.Format(@"delete from item_price where item_id={0}", arr);

        string isql = string.Format(@"insert into item_price(item_id,sls_u_price,date_,curr_id
) values({0},abs({1}),date('{3}'),{2})", arr);

        int r_efected =db.ExecuteTransaction(new string[] { isql1, isql });

        if (r_efected > 0)
        {
            ASPxGridView1.CancelEdit();
            e.Cancel = true;

        }

    }

}
