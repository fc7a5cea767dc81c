/*
 * Maintains the items grid for the company chosen in ASPxComboBox1, along with item types, units
 * and each item's alternate units. The main grid's insert and update handlers write their own SQL
 * and then cancel the grid's built-in edit. When the user gives an alternate unit, they also keep
 * one unit_item row in step. A second grid, ASPxGridView4, lists unit_item rows for one item. Its
 * item id comes from the hidden field value cbVal or from a callback parameter. Callback panels
 * add item types and units from popups. Toolbar items export the grid or open the Excel import
 * page.
 */
using System;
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
public partial class userControls_items : mohaseb.ControlBase
{
    /// <summary>
    /// Defaults only; get_user_info replaces them from Session on every request.
    /// </summary>
    string comp_id = "0", user_id = "1", br_id = "0";
    protected void Page_Load(object sender, EventArgs e)
    {
        // The permission check runs on every request, postbacks included, not only on first load.
        get_user_info();
        VerifyPermission(9);

        if (!IsPostBack)
        {
            get_user_info();
            // cbVal holds the item whose units ASPxGridView4 shows; "0" means no item is chosen
            // yet.
            hf.Set("cbVal", "0");
           
            VerifyPermission(9);
            // Add, import and edit buttons follow the pageAdd and pageEdit flags read after
            // VerifyPermission(9).
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New2").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Import").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;

            // Selecting the first entry makes its value the company id used for new items and item
            // types.
            ASPxComboBox1.DataBind();
            ASPxComboBox1.SelectedIndex = 0;
            ASPxGridView1.DataBind();
            Page.Title = "الأصناف";
        }
    }
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    /// <summary>
    /// Doubles single quotes so the text can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil. A null input stays null, and string.Format later writes null as empty text.
    /// </summary>
    private static string sql_text(object value)
    {
        if (value == null)
            return null;
        return value.ToString().Replace("'", "''");
    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("name")) e.Editor.Focus();

    }
    /// <summary>
    /// New rows start with unit 0, today's date and active status.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["unit_id"] = 0;
        e.NewValues["o_date"] = DateTime.Now.Date;
        e.NewValues["is_active"] = 1;

    }
    /// <summary>
    /// Stored in ViewState so it survives postbacks; it falls back to 650 until first set, and
    /// StartTop falls back to 270.
    /// </summary>
    private int StartLeft
    {
        get
        {
            if (ViewState["StartLeft"] == null)
                return 650;
            return (int)ViewState["StartLeft"];
        }
        set { ViewState["StartLeft"] = value; }
    }
    private int StartTop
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
    /// The client reads cpError: it holds the error count as text, or null when validation passed.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        if (e.Errors.Count > 0)
        {
            ASPxGridView1.JSProperties["cpError"] = e.Errors.Count.ToString();
            return;
        }
        ASPxGridView1.JSProperties["cpError"] = null;
    }
    /// <summary>
    /// Keeps only the first error reported for each column; later ones are ignored.
    /// </summary>
    void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column))
            return;
        errors[column] = errorText;
    }
    protected void ASPxButton1_Click(object sender, EventArgs e)
    {
        popup_add.ShowOnPageLoad = true;
    }
    protected void ASPxButton1_Click1(object sender, EventArgs e)
    {
        popup_add.ShowOnPageLoad = true;
    }
    /// <summary>
    /// Parameter "1" adds an item type for the selected company and "2" adds a unit. On failure the
    /// matching popup stays open.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        get_user_info();
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.Equals("1"))
            {
                DB.fun db = define_db();
                string qq = string.Format(@"insert into item_type (name,comp_id) values('{0}','{1}')", sql_text(item_type_add.Text), sql_text(ASPxComboBox1.Value.ToString()));
                int res = db.excute_query_update_del(qq);
                if (res <= 0)
                {

                    return;
                }
                popup_add.ShowOnPageLoad = false;
            }
            if (e.Parameter.Equals("2"))
            {
                DB.fun db = define_db();
                // The unit name fills both name and code.
                string qq = string.Format(@"insert into units (name,code) values('{0}','{0}')", sql_text(unit_add.Text));
                int res = db.excute_query_update_del(qq);
                if (res > 0)
                    ASPxPopupControl2.ShowOnPageLoad = false;
            }
        }
    }

    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {


        switch (e.Item.Name)
        {

            case "ExportToPDF":
                {



                    DB.fun f = new DB.fun();
                    f.export_pdf(this, Exporter, "بيانات الأصناف");

                    break;
                }
            case "ExportToXLS":
                {
                    Exporter.WriteXlsToResponse("بيانات الأصناف");

                    break;
                }
            case "ExportToXLSX":
                {
                    Exporter.WriteXlsxToResponse("بيانات الأصناف");

                    break;
                }
            case "Import":
                {
                    Response.Redirect("excel_import.aspx");
                    break;
                }
        }
    }



    /// <summary>
    /// "-1" cancels editing and points the unit query back at the cbVal item without rebinding. Any
    /// other value is taken as an item id, and the units grid rebinds to it.
    /// </summary>
    protected void callbackPanel_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        get_user_info();


        if (e.Parameter.Length > 0)
        {

            DB.fun db = define_db();
            if (e.Parameter.Equals("-1"))
            {
                ASPxGridView4.CancelEdit();
                SqlDataSource_unit_item.SelectParameters["item_id"].DefaultValue = (hf.Get("cbVal")).ToString();
            }
            else
            {

                SqlDataSource_unit_item.SelectParameters["item_id"].DefaultValue = e.Parameter;
                ASPxGridView4.DataBind();
            }

        }

    }
    /// <summary>
    /// Prefills the item name from the focused row of the main grid; GetRowValues with two fields
    /// returns a two-element array.
    /// </summary>
    protected void ASPxGridView4_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        object[] vals = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "name", "unit_id") as object[]);

        if (vals.Length > 0) e.NewValues["item_name"] = vals[0];

    }
    protected void ASPxGridView4_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "unit_name") e.Editor.Focus();

    }
    /// <summary>
    /// The item id comes from cbVal, not from the grid, so cbVal must already hold the selected
    /// item. The insert is done here, so e.Cancel stops the grid's own insert, and cpUpdate tells
    /// the client to refresh.
    /// </summary>
    protected void ASPxGridView4_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        object[] vals = new object[4];
        vals[0] = hf.Get("cbVal");
        vals[1] = e.NewValues["unit_id"];
        vals[2] = e.NewValues["u_val"];
        DB.fun db = define_db();
        string qq = @"insert into unit_item(item_id,unit_id,u_val) values(?,?,abs(?::numeric))";
        db.excute_query_update_del(qq, vals[0], vals[1], vals[2]);
        ASPxGridView4.JSProperties["cpUpdate"] = true;
        e.Cancel = true;
    }
    /// <summary>
    /// Updates the row matched by the id key, storing u_val as an absolute value, then cancels the
    /// grid's own update.
    /// </summary>
    protected void ASPxGridView4_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        object[] vals = new object[4];
        vals[0] = e.Keys["item_id"];
        vals[1] = e.NewValues["unit_id"];
        vals[2] = e.NewValues["u_val"];
        vals[3] = e.Keys["id"];
        DB.fun db = define_db();
        string qq = @"update unit_item set item_id=?,unit_id=?,u_val=abs(?::numeric) where id=? ";
        db.excute_query_update_del(qq, vals[0], vals[1], vals[2], vals[3]);
        ASPxGridView4.JSProperties["cpUpdate"] = true;
        e.Cancel = true;
    }
    protected void ASPxGridView4_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        object[] vals = new object[4];
        vals[0] = e.Keys["id"];
        DB.fun db = define_db();
        // The vals array is passed as the format arguments, so {0} is the row id in vals[0].
        string qq = string.Format(@"delete from unit_item  where id={0} ", vals);
        db.excute_query_update_del(qq);
        ASPxGridView4.JSProperties["cpUpdate"] = true;
        e.Cancel = true;

    }


    /// <summary>
    /// Missing opening quantity and cost become 0 before the SQL is built.
    /// </summary>
    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        if (e.NewValues["o_qty"] == null)
        {
            e.NewValues["o_qty"] = 0;
        }
        if (e.NewValues["o_cost"] == null)
        {
            e.NewValues["o_cost"] = 0;
        }
        object[] vals = new object[15];
        vals[0] = sql_text(e.NewValues["name"]);
        vals[1] = e.NewValues["item_type_id"];
        vals[2] = e.NewValues["is_active"];
        vals[3] = e.NewValues["o_qty"];
        vals[4] = e.NewValues["o_cost"];
        vals[5] = e.NewValues["o_date"];
        // Dates are written as yyyy-MM-dd using the invariant culture, so the SQL text doesn't
        // depend on the server locale.
        if (vals[5] != null)
            vals[5] = Convert.ToDateTime(vals[5], System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");

        vals[6] = e.NewValues["e_date"];
        if (vals[6] != null)
            vals[6] = Convert.ToDateTime(vals[6], System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
       

        vals[7] = sql_text(e.NewValues["remarks"]);
        vals[8] = e.NewValues["unit_id"];
        vals[9] = sql_text(e.NewValues["barcode"]);
        vals[10] = ASPxComboBox1.Value;
        vals[11] = e.NewValues["unit_item_id"];
        vals[12] = e.NewValues["unit_item_val"];

        // The e_date column and its value are added only when an end date was given, so otherwise
        // the column gets its table default. An empty barcode is stored as NULL. o_br_id is the
        // company's lowest branch id that is 0 or above.
        string qq = string.Format(@"INSERT INTO items(name, item_type_id, is_active, o_qty, o_cost, o_date" + (vals[6] != null ? ",e_date" : "") +
        @",  remarks, unit_id, barcode,comp_id,o_br_id) 
        VALUES ('{0}','{1}','{2}','{3}','{4}','{5}'" + (vals[6] != null ? ",'{6}'" : "") + ",'{7}','{8}',(case when '{9}'='' then null else '{9}' end),'{10}',(select id from branches where comp_id='{10}' and id>=0 order by id limit 1))", vals);
        DB.fun db = define_db();
        int res = db.excute_query_update_del(qq);
        // With res of 0, e.Cancel stays false and the grid goes on with its own insert handling.
        if (res > 0)
        {
            // An alternate unit row is added only when a unit and a nonzero factor are given and
            // that unit differs from the base unit.
            if (e.NewValues["unit_item_id"] != null && e.NewValues["unit_item_val"] != null && e.NewValues["unit_item_val"].ToString() != "0" && !object.Equals(e.NewValues["unit_item_id"], e.NewValues["unit_id"]))
            {
                // The new item is found again by name and company. u_val stores the reciprocal, so
                // a factor of 12 becomes abs(1/12), about 0.0833.
                qq = @"insert into unit_item(item_id,unit_id,u_val)
values((select id from items where name=? and comp_id=?),?,abs(1/?::numeric))";
                db.excute_query_update_del(qq, e.NewValues["name"], vals[10], vals[11], vals[12]);
            }
            e.Cancel = true;
            ASPxGridView1.CancelEdit();
        }
    }




    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        if (e.NewValues["o_qty"] == null)
        {
            e.NewValues["o_qty"] = 0;
        }
        if (e.NewValues["o_cost"] == null)
        {
            e.NewValues["o_cost"] = 0;
        }
        object[] vals = new object[15];
        vals[0] = sql_text(e.NewValues["name"]);
        vals[1] = e.NewValues["item_type_id"];
        vals[2] = e.NewValues["is_active"];
        vals[3] = e.NewValues["o_qty"];
        vals[4] = e.NewValues["o_cost"];
        vals[5] = e.NewValues["o_date"];
        if (vals[5] != null)
            vals[5] = Convert.ToDateTime(vals[5], System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");

        vals[6] = e.NewValues["e_date"];
        if (vals[6] != null)
            vals[6] = Convert.ToDateTime(vals[6], System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
       

        vals[7] = sql_text(e.NewValues["remarks"]);
        vals[8] = e.NewValues["unit_id"];
        vals[9] = sql_text(e.NewValues["barcode"]);
        vals[10] = ASPxComboBox1.Value;
        vals[11] = e.NewValues["unit_item_id"];
        vals[12] = e.NewValues["unit_item_val"];
        // vals[13] is the item key used in the WHERE clause; vals[14] is the existing unit_item
        // row to adjust.
        vals[13] = e.Keys["id"];
        vals[14] = e.Keys["unit_item_id_no"];
        string qq = string.Format(@"update items set name ='{0}', item_type_id ='{1}', is_active ='{2}'
       , o_qty ='{3}', o_cost ='{4}', o_date ='{5}' " + (vals[6] != null ? ",e_date ='{6}'" : "") +
  @" , remarks ='{7}', unit_id ='{8}', barcode =(case when '{9}'='' then null else '{9}' end) where id ='{13}' ", vals);

        DB.fun db = define_db();
        int res = db.excute_query_update_del(qq);
        if (res > 0)
        {
            // Unlike insert, this also needs an existing unit_item row key; without one, no
            // alternate unit row is changed.
            if (e.NewValues["unit_item_id"] != null && e.NewValues["unit_item_val"] != null && e.NewValues["unit_item_val"].ToString() != "0" && e.Keys["unit_item_id_no"] != null && !object.Equals(e.NewValues["unit_item_id"], e.NewValues["unit_id"]))
            {
                // Keeps u_val when its rounded reciprocal already equals the entered factor. For
                // example, stored 0.25 with 4 entered stays 0.25, while 5 entered stores 0.2.
                qq = @"update unit_item set unit_id=?,u_val=case when round(1/u_val,6)=? then u_val else abs(1/?::numeric) end 
where id=?";
                db.excute_query_update_del(qq, vals[11], vals[12], vals[12], vals[14]);
            }
            e.Cancel = true;
            ASPxGridView1.CancelEdit();
        }
    }

    /// <summary>
    /// Quantity, cost and unit factor columns are shown through format_number.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
      if( e.Column.FieldName == "o_qty" || e.Column.FieldName == "o_cost" || e.Column.FieldName == "unit_item_val" )
            e.DisplayText = format_number(e.Value);
    }



}
