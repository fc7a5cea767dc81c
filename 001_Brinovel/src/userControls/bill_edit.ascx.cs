/*
 * Edits one sales or purchase bill inside an ASP.NET user control built on DevExpress controls.
 * The bill's lines are kept in a scratch table, items_temp, keyed by session_id and user_id. The
 * grid's batch edits insert, update and delete rows there, and bill_save copies them into
 * bill_transactions under a bills header in a single transaction. Page_Load reads the transaction
 * type from query string "t" into Session["tr_type"], then either copies an existing bill's lines
 * into items_temp or clears the table for a new bill. Later actions arrive through
 * ASPxCallbackPanel1_Callback, whose string code picks save, delete, print, new bill or a totals
 * refresh. Settings from sys_conf are cached as Session["param_N"] strings, and several database
 * helpers run on background threads.
 */
using DevExpress.Web;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class userControls_bill_edit : mohaseb.ControlBase
{

    /// <summary>
    /// Holds the sys_conf rows from the most recent get_params call; get_params copies the values
    /// it needs into Session.
    /// </summary>
    DataTable dt_param;

    /// <summary>
    /// These defaults are replaced by get_user_info from Session; a new control instance is built
    /// for each request, so handlers call get_user_info before they use the ids.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";
    /// <summary>
    /// Base customer search with {0} for the company id. Callers append a where clause on the outer
    /// alias "a". The phone is coalesced to '' so a customer with no phone still yields non-null
    /// text when phone, number and name are concatenated for filtering.
    /// </summary>
    string sql_search = @"
        select a.id ,a.acc_id,a.acc_name  ,a.acc_parent,a.phone
        from(
        select a.id,a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0}
      
        ) as a ";

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal (it's becomes
    /// it''s); null stays null, and string.Format renders that as empty text.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Copies company, user and branch ids from Session after the base-class reset; ToString throws
    /// if any of the three keys is missing.
    /// </summary>
    void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    /// <summary>
    /// Makes the grid's item_id column a combo fed by SqlDataSource_items that shows "name" and
    /// stores the integer "item_id".
    /// </summary>
    private void bind_items()
    {
        GridViewDataComboBoxColumn item_id = (GridViewDataComboBoxColumn)ASPxGridView1.Columns["item_id"];
        item_id.PropertiesComboBox.DataSource = SqlDataSource_items;
        item_id.PropertiesComboBox.TextField = "name";
        item_id.PropertiesComboBox.ValueField = "item_id";
        item_id.PropertiesComboBox.ValueType = typeof(Int32);
    }


    protected void Page_Init(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Calls get_params synchronously so param_15 and param_16 are in Session before they are read.
    /// param_15 "0" locks price and total editing; param_16 "0" hides the paid amount and "1" shows
    /// it, and any other value leaves its visibility unchanged.
    /// </summary>
    private void check_item_price_edit()
    {
        get_params();
        if (Session["param_15"].ToString() == "0")
        {
            (ASPxGridView1.Columns["item_price"] as GridViewDataColumn).ReadOnly = true;
            (ASPxGridView1.Columns["item_total"] as GridViewDataColumn).ReadOnly = true;
        }

        if (Session["param_16"].ToString() == "0")
        {
            ASPxFormLayout1.FindItemOrGroupByName("paid_amount").Visible = false;
        }
        else
            if (Session["param_16"].ToString() == "1")
        {
            ASPxFormLayout1.FindItemOrGroupByName("paid_amount").Visible = true;
        }
    }
    /// <summary>
    /// Full initialisation runs only on the first request (neither postback nor callback); every
    /// request then ends with a permission check once the transaction type is known.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        if (!IsPostBack && !Page.IsCallback)
        {

            get_user_info();
            if (Session["mobile"] != null)
            ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = DevExpress.Web.FormLayoutAdaptivityMode.SingleColumnWindowLimit;

            // "0" means no source bill, which is what return mode looks for in reset_fields,
            // update_item_qty and bill_save.
            Session["b_tr_id"] = "0";

            // When the transaction type in the URL differs from the session's, the bill being
            // edited is forgotten so that a sale id is not opened as a purchase or the reverse.
            if (Session["tr_type"] != null && Session["tr_type"].ToString() != Request.QueryString["t"])
            {
                Session["bill_tr_id"] = "";
                Session["tr_type"] = Request.QueryString["t"];
            }


            // An explicit "id" in the query string also clears the remembered bill, so the page
            // drops to the new-bill branch below.
            if (Request.QueryString["id"] != null)
            {
                Session["bill_tr_id"] = "";
                Session["tr_type"] = Request.QueryString["t"];
            
            }
            // Settings are loaded synchronously here; the thread started next reads sys_conf again
            // in the background.
            check_item_price_edit();
            get_params_thread();
            // A non-empty Session["bill_tr_id"] means an existing bill is reopened for editing.
            if(Session["bill_tr_id"]!=null&& Session["bill_tr_id"].ToString()!=""&&Session["tr_type"]!=null&& Session["bill_tr_id"].ToString().Length>0)
            {
                tr_id.Text = Session["bill_tr_id"].ToString();
                // Replaces this session's items_temp rows with the saved lines of the bill, so the
                // grid shows them.
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);
                // SqlDataSource1 is filtered by transaction type before the form binds to it.
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
                ASPxFormLayout1.DataBind();
                
                // The document number and bill id are handed to client script through hidden
                // fields.
                hf_tr_id.Set("cbVal", doc_ref_no.Text);
                hf_b_tr_id.Set("cbVal", tr_id.Text);
                check_permissions();
                // false puts the form in edit mode; the paid-amount field is then hidden for an
                // existing bill, whatever param_16 says.
                reset_fields(false);
                ASPxFormLayout1.FindItemOrGroupByName("paid_amount").Visible = false;
            }
            else
            {
                // New-bill branch: the remembered bill and hidden ids are cleared. Permission 15
                // is checked when the URL gives no type; otherwise check_permissions picks it from
                // the type.
                Session["bill_tr_id"] = "";
                hf_tr_id.Set("cbVal", null);
                hf_b_tr_id.Set("cbVal", null);
                if ((Request.QueryString["t"] != null))
                {
                    Session["tr_type"] = Request.QueryString["t"];
                    check_permissions();
                }
                else
                    VerifyPermission(15);
                // Clears this session's scratch rows before the empty form binds.
                reset_table();
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }
            
            // Stock balances are refreshed in the background into Session["item_balance"] for
            // RowValidating.
            item_qty_thread();
            // The page title follows the type: "1" shows the sale-bill title, "2" the
            // purchase-bill title.
            if (Session["tr_type"] != null && Session["tr_type"].ToString() == "1")
                this.Page.Title = "فاتورة بيع";
            else if (Session["tr_type"] != null && Session["tr_type"].ToString() == "2")
                this.Page.Title = "فاتورة شراء";

            

        }
        // Runs on postbacks and callbacks too; check_permissions itself does nothing during grid
        // callbacks.
        if (Session["tr_type"] != null)
            check_permissions();

        
    }
    /// <summary>
    /// Starts get_params on a new thread and returns at once. Code that needs the values straight
    /// away calls get_params directly instead.
    /// </summary>
    private void get_params_thread()
    {

        ThreadStart starter = new ThreadStart(get_params);
        Thread thread = new Thread(starter);
        thread.Start();
    }
    /// <summary>
    /// Reads all sys_conf rows and stores value_ of ids 7, 13, 15, 16, 17 and 18 as strings in
    /// Session["param_N"]. An id with no row leaves any earlier session value in place, and a null
    /// table leaves all of them unchanged.
    /// </summary>
    void get_params()
    {
        DB.fun db = define_db();
        dt_param = db.Get_Data("select id,value_ from sys_conf");
        if (dt_param != null)
        {
            DataRow[] dr = dt_param.Select("id = 7");
            if (dr.Length > 0)
                Session["param_7"] = dr[0]["value_"].ToString() ; 

            dr = dt_param.Select("id = 13");
            if (dr.Length > 0)
                Session["param_13"] = dr[0]["value_"].ToString(); 

            dr = dt_param.Select("id = 15");
            if (dr.Length > 0)
                Session["param_15"] = dr[0]["value_"].ToString();

            dr = dt_param.Select("id = 16");
            if (dr.Length > 0)
                Session["param_16"] = dr[0]["value_"].ToString();
            dr = dt_param.Select("id = 17");
            if (dr.Length > 0)
                Session["param_17"] = dr[0]["value_"].ToString();
            dr = dt_param.Select("id = 18");
            if (dr.Length > 0)
                Session["param_18"] = dr[0]["value_"].ToString();
        }
    }
    /// <summary>
    /// Writes only when page tracing is on. Frame 1 of the stack is the caller; if it can't be read
    /// the text stays "Undetermined method". Time parts are not padded, so 5 min 7 s 42 ms prints
    /// as 5:7:42.
    /// </summary>
    private void writeTrace(bool enteringFunction)
    {
        if (Trace.IsEnabled)
        {
            string methodName = "Undetermined method";
            string direction = enteringFunction ? "Entering" : "Exiting";

            try
            {
                System.Diagnostics.StackTrace stackTrace = new
                    System.Diagnostics.StackTrace();
                // Get the calling method name
                methodName = stackTrace.GetFrame(1).GetMethod().Name;
            }
            catch (Exception) { }

            // Write the method name and the time (including milliseconds)
            Trace.Write(
                direction + ":" +
                methodName + "#" +
                DateTime.Now.Minute + ":" +
                DateTime.Now.Second + ":" +
                DateTime.Now.Millisecond);
        }
    }
    /// <summary>
    /// Skipped during grid callbacks. Type "1" checks permission 15 and any other type checks 16;
    /// it expects Session["tr_type"] to be set, since ToString throws on null.
    /// </summary>
    private void check_permissions()
    {
        if (ASPxGridView1.IsCallback)
            return;

        if (Session["tr_type"].ToString() == "1")
            VerifyPermission(15);
        else
            VerifyPermission(16);

    }

    /// <summary>
    /// Runs check_permissions on its own thread without waiting for it.
    /// </summary>
    private void check_permissions_thread()
    {

        ThreadStart starter = new ThreadStart(check_permissions);
        Thread thread = new Thread(starter);
        thread.Start();
    }
    /// <summary>
    /// Runs update_item_qty on its own thread without waiting; callers go on while the balances
    /// load.
    /// </summary>
    private void item_qty_thread()
    {

        ThreadStart starter = new ThreadStart(update_item_qty);
        Thread thread = new Thread(starter);
        thread.Start();
    }
    /// <summary>
    /// Works out which bill the balance query should treat as already counted. The bill being
    /// edited comes from bill_tr_id, but a non-zero b_tr_id (the source of a new bill) overrides
    /// it, and is_edit becomes true only when that source exists and the return box is ticked. The
    /// DataTable result is stored in Session["item_balance"] for the quantity checks in
    /// RowValidating.
    /// </summary>
    private void update_item_qty()
    {
        DB.fun db = define_db();
        int b_tr_id = 0;
        Boolean is_edit = false;
        if (Session["bill_tr_id"] != null && Session["bill_tr_id"].ToString() != "")
            b_tr_id = int.Parse(Session["bill_tr_id"].ToString());

        if (Session["b_tr_id"] != null && Session["b_tr_id"].ToString() != "0")
            {
            b_tr_id = int.Parse(Session["b_tr_id"].ToString());
            if (chk_is_back.Checked)
                is_edit = true;
            }



        Session["item_balance"] = db.update_item_qty_balance(b_tr_id, 0, int.Parse(br_name.Value.ToString()),
            int.Parse(Session["tr_type"].ToString()),chk_is_back.Checked, is_edit
            , Session["user_id"].ToString(), Session["session_id"].ToString());
    }
    /// <summary>
    /// Runs update_items_calc on its own thread without waiting.
    /// </summary>
    private void update_items_calc_thread()
    {

        ThreadStart starter = new ThreadStart(update_items_calc);
        Thread thread = new Thread(starter);
        thread.Start();
    }
    /// <summary>
    /// Asks the database helper to rebuild its item calculations; reset_fields triggers it when
    /// param_13 is "1".
    /// </summary>
    private void update_items_calc()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();
    }

    /// <summary>
    /// hide is true for an existing bill (callers pass !isNew). The first assignments are defaults
    /// that the branches below replace. Edit mode shows add, delete and print by the page's edit,
    /// delete and view rights, while new mode shows only add, by the add right. hf_opt becomes "1"
    /// for new and "2" for existing, and bill_save uses it to choose insert or update.
    /// </summary>
    public void hide_controls(bool hide)
    {
        
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = hide;
        btn_print.ClientVisible = hide;
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;
        if (hide)
            remarks.Focus();

        if (hide)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;
        }
        else
        {
            btn_add.ClientVisible = pageAdd;
        }
        if (!hide)
            hf_opt.Set("cbVal", "1");
        else
            hf_opt.Set("cbVal", "2");
    }

    /// <summary>
    /// Removes this session's scratch lines wherever check_user accepts the row's user for the
    /// current user.
    /// </summary>
    void reset_table()
    {
        DB.fun db = define_db();
        string sql = string.Format
            (@"delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]);
        db.excute_query_update_del(sql);

    }
    /// <summary>
    /// Only builds the SQL; update_row runs it after a successful row update. It copies the bill
    /// remarks onto this bill's tr_p_temps rows whose remarks are empty, and quotes are doubled
    /// through sql_text.
    /// </summary>
    private string update_p_remarks()
    {
        return string.Format
            (@"update tr_p_temps set remarks='" + sql_text(remarks.Text) + "' where (remarks is null or remarks='') and user_id={0} and session_id='{1}' and p_id='" + sql_text(tr_id.Text) + "' ",
            user_id, Session["session_id"]);
    }

    /// <summary>
    /// Loads a saved bill into the scratch table: reset_table first, then a transaction that
    /// deletes again and copies the bill's lines from bill_transactions. bill_save writes the line
    /// price into cost_price for purchases and sls_u_price otherwise, so adding the two reads it
    /// back from whichever column holds it.
    /// </summary>
    private void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_)
    {
        reset_table();
        DB.fun db = define_db();
        string sql = string.Format
            (@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ", tr_id_, session_id, user_id_);


        string sql2 = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,'{2}','{3}'
             from bill_transactions 
where bill_id={0}  ", tr_id_, comp_id_, session_id, user_id_);

        db.ExecuteTransaction(new String[] { sql, sql2 });
    }
    /// <summary>
    /// Picks the default bill type from param_17: "1" selects option 1 and anything else option 2.
    /// Settings are loaded synchronously if they are not cached yet.
    /// </summary>
    private void set_default_bill_type()
    {
        if (Session["param_17"] == null)
            get_params() ;
         if (Session["param_17"].ToString() == "1")
        {
            ASPxRadioButtonList2.Value = 1;
        }
        else
        {
            ASPxRadioButtonList2.Value = 2;
        }
    }
    /// <summary>
    /// Prepares the form for a new bill (isNew) or for editing the current one. In return mode
    /// (source bill set and return ticked) a new bill keeps the scratch lines copied from the
    /// source, shows the "selected" column so lines can be dropped, and prefixes the remarks with a
    /// return note and the source document number. Otherwise the scratch lines are cleared.
    /// </summary>
    private void reset_fields(bool isNew)
    {
        ASPxGridView1.Columns["selected"].Visible = false;
        if (isNew)
        {
            Session["bill_tr_id"] = "";
            if (Session["b_tr_id"] != null && Session["b_tr_id"].ToString() != "0"
                && chk_is_back.Checked)
            {
                remarks.Text = "مرتجع للفاتورة# " + hf_tr_id.Get("cbVal");
                ASPxGridView1.Columns["selected"].Visible = true;
            }
            else
                reset_table();
        }

        hide_controls(!isNew);
        DB.fun db = define_db();



        h_comp_id.Text = comp_id;

        // An empty fund name defaults to the customer whose id is stored in sys_conf id 1, and
        // falls back to customer id -3 of the company.
        if (fund_name.Text.Length == 0)
        {
            if (isNew)
            {
                fund_name.Text = db.excute_query("select name from customers where id=(select value_::integer from sys_conf where id=1) and comp_id=" + comp_id);
                if (fund_name.Text.Length == 0)
                    fund_name.Text = db.excute_query("select name from customers where id=-3 and comp_id=" + comp_id);

            }
        }

        if(isNew)
        {
            // Fields that already have values keep them; empty ones get today, currency 0, the
            // session branch and discount type "1".
            date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
            due_date.Value = due_date.Value == null ? DateTime.Now.Date : due_date.Value;
            curr.Value = curr.Value == null ? 0 : curr.Value;
            amount.Text = "";
            if (Session["b_tr_id"] != null && Session["b_tr_id"].ToString() != "0"
                && chk_is_back.Checked)
                remarks.Text = "مرتجع للفاتورة# " + hf_tr_id.Get("cbVal");
            else
            {
                remarks.Text = "";
                chk_is_back.Checked = false;
                cus_name.Value = "";
                set_default_bill_type();
            }

            tr_id.Text = "";

            br_name.Value = br_name.Value == null ? br_id : br_name.Value;
            discount_type.Value = discount_type.Value == null ? "1" : discount_type.Value;
            discount.Text = "";
        }
        if (doc_ref_no.Text.ToString().Length == 0)
            doc_ref_no.Focus();

        // With no bill type chosen, the default is applied and the type comes from the URL (1 if
        // absent). It is stored as an int here, and the string comparisons elsewhere still match
        // because they call ToString.
        if (ASPxRadioButtonList2.Value == null)
        {
            set_default_bill_type();
            if (Request.QueryString["t"] != null)
                Session["tr_type"] = int.Parse(Request.QueryString["t"]);
            else
                Session["tr_type"] = 1;
        }

        update_title();
        // The fund-name box is shown only for bill type "1".
        if (ASPxRadioButtonList2.Value.ToString() == "1")
            fund_name.ClientVisible = true;
        else
            fund_name.ClientVisible = false;


        // A new bill gets the next document number and id.
        if(isNew)
            set_doc_no(isNew);



        // With param_13 "1", item calculations are rebuilt in the background after each reset.
        if (Session["param_13"] == null)
            get_params();

        if (Session["param_13"].ToString() == "1")
            update_items_calc_thread();

    }

    /// <summary>
    /// Fills the customer combo as the user types. {0} takes the company id and {1} the escaped
    /// filter, matched anywhere inside phone + account number + name; typing 050 matches any
    /// customer whose phone, number or name contains it.
    /// </summary>
    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {

        DB.fun db = define_db();
        get_user_info();
        if (comp_id == null)
            return;
        String sql = string.Format(sql_search + " where (a.phone||a.acc_id::text||a.acc_name) like '%{1}%'", comp_id, sql_text(e.Filter));
        DataTable cus = db.Get_Data(sql);

        cus_name.DataSource = cus;
        cus_name.DataBind();



    }

    protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, ListEditItemRequestedByValueEventArgs e)
    {
    }


    /// <summary>
    /// Binds the customer combo to every customer of the company, with no filter.
    /// </summary>
    private void populate_search_data()
    {
        DB.fun db = define_db();
        var manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();
        if (comp_id == null)
            return;
        string sql = string.Format(sql_search, comp_id);
        DataTable cus2 = db.Get_Data(sql);

        cus_name.DataSource = cus2;
        cus_name.DataBind();
    }
    /// <summary>
    /// Next document number = highest bill_no2 + 1 for this company and type; for example 41 gives
    /// "42", and an empty result gives "1". tr_id is overwritten only when empty or forced. The
    /// else belongs to the inner if, so nothing changes when the outer test fails.
    /// </summary>
    private void set_doc_no(bool force_update)
    {
        DB.fun db = define_db();

        string tmp = db.excute_query(string.Format
            ("select max(COALESCE(bill_no2,0)::numeric)+1  from bills where comp_id={0} and tr_type={1}"
            , comp_id, Session["tr_type"]));

        if (tmp != null && tmp.Length != 0)
            doc_ref_no.Text = tmp;
        else
            doc_ref_no.Text = "1";

        if (tr_id.Text.Length == 0 || force_update)
          if (tmp != null && tmp.Length != 0)
            tr_id.Text = tmp;
        else
            tr_id.Text = "1";
        
    }
    /// <summary>
    /// Adds one grid line to items_temp and returns the rows affected (0 if item, unit, qty or
    /// price is missing). Array slots match the format placeholders: {0} item, {1} unit name (units
    /// are looked up by name), {2} qty, {3} price, {4} remark, {5} tax, {10} user, {11} session,
    /// {12} currency. Qty and price are made positive, so -3 is stored as 3. get_tax_value receives
    /// qty*price, e.g. 2*15=30.
    /// </summary>
    private int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null || NewValues["item_price"] == null)
            return 0;
        DB.fun db = define_db();
        object[] param = new object[16];
        param[0] = NewValues["item_id"];
        param[1] = sql_text(NewValues["unit_id"]);
        param[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        param[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        param[4] = sql_text(NewValues["remark"]);
        param[5] = NewValues["tax_id"];
        param[6] = NewValues["item_total"];
        param[7] = comp_id;
        param[10] = user_id;
        param[11] = Session["session_id"];
        param[12] = curr.Value;

        string sql = "";
        sql = string.Format
        (@"insert into items_temp(item_id,item_type_id,qty,qty_t,price,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,tax_id,t_val,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}',
get_item_base_price({0},'{1}',{3})
,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},{5},
get_tax_value({5},{2}*{3}),
{10},'{11}')"
            , param);

        int rows = db.excute_query_update_del(sql);
        // After a sale line that is not a return, param_15 "1" makes update_item_base_price store
        // the entered price for the item, unit and currency.
        if (rows > 0 && Session["tr_type"].ToString() == "1" && !chk_is_back.Checked)
        {

            if (Session["param_15"] == null)
                get_params();
            if (Session["param_15"].ToString() == "1")
            {
                sql = string.Format("select update_item_base_price({0},'{1}','{12}','{3}')", param);
                db.excute_query_update_del(sql);

            }
        }

        return rows;
    }

    /// <summary>
    /// Same placeholder layout as insert_row, plus {16} the row key matched against no_ and {17}
    /// the "selected" flag. A "selected" value of "0" (the column shown in return mode) deletes the
    /// line instead of updating it. An update resets qty_t and qty_pr to the new qty.
    /// </summary>
    private int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null || NewValues["item_price"] == null)
            return 0;

        DB.fun db = define_db();
        object[] param = new object[20];
        param[0] = NewValues["item_id"];
        param[1] = sql_text(NewValues["unit_id"]);
        param[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        param[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        param[4] = sql_text(NewValues["remark"]);
        param[5] = NewValues["tax_id"];
        param[6] = NewValues["item_total"];
        param[7] = comp_id;
        param[10] = user_id;
        param[11] = Session["session_id"];
        param[12] = curr.Value;
        param[16] = Keys["id"];
        param[17] = NewValues["selected"];
        string sql = "";
        if (param[17] != null && param[17].ToString() == "0")
            sql = string.Format
            (@"delete from items_temp where no_='{16}' and session_id='{11}' 
and user_id={10};", param);
        else
            sql = string.Format
                (@"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},
price=get_item_base_price({0},'{1}',{3})
,remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12},
tax_id={5},t_val=get_tax_value({5},{2}*{3})

,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};", param);

        // After a successful change the bill remarks are copied to empty tr_p_temps rows, and for
        // a sale that is not a return the base price is updated, here without checking param_15.
        string remarks_update = update_p_remarks();
        int rows = db.excute_query_update_del(sql);
        if (rows > 0)
        {
            db.excute_query_update_del(remarks_update);
            string sqlu = string.Format("select update_item_base_price({0},'{1}','{12}','{3}')", param);
            if (Session["tr_type"].ToString() == "1" && !chk_is_back.Checked)
                db.excute_query_update_del(sqlu);

        }
        return rows;
    }
    /// <summary>
    /// Returns 0 when the grid gives no key; otherwise deletes the scratch line whose no_ matches,
    /// limited to this session and user.
    /// </summary>
    private int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null)
            return 0;

        DB.fun db = define_db();
        object[] param = new object[13];
        param[10] = user_id;
        param[11] = Session["session_id"];
        param[12] = NewValues["id"];
        string sql = string.Format
            (@"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};", param);
        return db.excute_query_update_del(sql);
    }
    private void refresh_gv()
    {
        ASPxGridView1.DataBind();
    }

    protected void UserControlChild1_AccountAdded(object sender, EventArgs e)
    {

    }

    public void ListnerMethod(string message)
    {
        btn_add.Text = "focus";
    }
    /// <summary>
    /// Depth-first search: FindControl on the parent first, then each child in order, recursing;
    /// returns the first match or null.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control c = parent.FindControl(id);
        if (c == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                c = FindControlDeep(parent.Controls[i], id);
                if (c != null)
                {
                    break;
                }
            }
        }
        return c;
    }

    /// <summary>
    /// Opens the add-account popup of the add_account control. The chain of fixed ids must exist,
    /// since each cast is used without a null check. The popup is prefilled with the typed name and
    /// company, and its parent account is chosen by transaction type: "221" for type 2, "123"
    /// otherwise.
    /// </summary>
    private void add_account_screen(String acc_name_add)
    {
        get_user_info();
        ASPxCallbackPanel ASPxCallbackPanel2 = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl pc2 = ASPxCallbackPanel2.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel p = pc2.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox tmp_txt = p.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox cb = p.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxButton btn_add = p.FindControl("btn_add") as ASPxButton;
        ASPxHiddenField hf_comp_id_add_acc = p.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id_add_acc.Set("cpVal", comp_id);
        pc2.ShowOnPageLoad = true;

        tmp_txt.Text = acc_name_add;
        if (Session["tr_type"].ToString() == "2")
            cb.Value = "221";
        else
            cb.Value = "123";
        cb.Focus();



    }

    /// <summary>
    /// Opens the add-item popup with the typed text when the text is not empty; the navigation by
    /// fixed ids matches add_account_screen.
    /// </summary>
    private void add_item_screen(String doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0)
            return;
        ASPxCallbackPanel ASPxCallbackPanel2 = add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl pc2 = ASPxCallbackPanel2.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel p = pc2.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox tmp_txt = p.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox cb = p.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf_comp_id_add_acc = p.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id_add_acc.Set("cpVal", comp_id);
        pc2.ShowOnPageLoad = true;

        tmp_txt.Text = doc_ref_no_add;

        cb.Focus();



    }
    /// <summary>
    /// Opens the currency-price popup, prefilled with the currency and bill date, so a price can be
    /// entered before saving; currency "0" needs none.
    /// </summary>
    private void add_currency_price()
    {
        if (curr.Value.ToString() == "0")
            return;
        ASPxCallbackPanel ASPxCallbackPanel2 = add_curr_price.FindControl("ASPxCallbackPanel_add_curr") as ASPxCallbackPanel;
        ASPxPopupControl pc2 = ASPxCallbackPanel2.FindControl("ASPxPopupControl_add_curr") as ASPxPopupControl;
        ASPxPanel p = pc2.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox curr_name = p.FindControl("curr_name_") as ASPxTextBox;
        ASPxTextBox curr_date = p.FindControl("curr_price_date_") as ASPxTextBox;
        ASPxSpinEdit curr_price = p.FindControl("curr_price_value") as ASPxSpinEdit;
        ASPxHiddenField hf_comp_id_add_acc = p.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id_add_acc.Set("cpVal", comp_id);
        pc2.ShowOnPageLoad = true;

        curr_name.Text = curr.Text;
        curr_date.Text = date_.Text;

        curr_price.Focus();



    }
    protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }


    /// <summary>
    /// A null type or "1" uses the sale captions (customer label); any other type uses the purchase
    /// captions (supplier label).
    /// </summary>
    private void update_title()
    {
        if (Session["tr_type"] == null || Session["tr_type"].ToString() == "1")
        {
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة بيع";
            ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "العميل";
        }
        else
        {
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة شراء";
            ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "المورد";

        }

    }
    /// <summary>
    /// Spreads the bill-level discount over this session's scratch lines and sets their currency
    /// and discount type. The entered discount is made positive (empty counts as 0). Type "0"
    /// passes the full value to get_disc_value for each line; any other type first divides it by
    /// the line count, so 30 over 3 lines passes 10 with each line's qty*price*u_val. The grid is
    /// rebound only if rows changed.
    /// </summary>
    void update_doc_total(bool new_p_id)
    {
        DB.fun db = define_db();
        string sql = "";
        double temp = Math.Abs(double.Parse(discount.Text.Length == 0 ? "0" : discount.Text));


        sql = string.Format
            ("update items_temp set  curr_id='" + curr.Value +
            "',discount_id='" + discount_type.Value
            + "',d_val="
                + (discount_type.Value.ToString() == "0" ? "get_disc_value(" + discount_type.Value + ", " + temp + ", (qty * price * u_val)::numeric)"
            : "get_disc_value(" + discount_type.Value + ", " + temp + "/(select count(*)::numeric from items_temp where session_id='{0}' and user_id={1}), (qty * price * u_val)::numeric)")
            + "   where session_id='{0}' and user_id={1}", Session["session_id"], user_id);



        if (db.excute_query_update_del(sql) > 0)
        {
            refresh_gv();
        }
    }
    /// <summary>
    /// For a new bill returns the text box value; otherwise the name of the customer that the first
    /// tr_p_temps row of this bill (lowest no_) references through cash_id.
    /// </summary>
    public string get_fund_name()
    {
        if (Session["bill_tr_id"] == null || Session["bill_tr_id"].ToString().Length == 0)
            return fund_name.Text;
        DB.fun db = define_db();
        string sql = string.Format(@"select b.name from tr_p_temps a,customers b where a.cash_id=b.id
                and p_id={0} and session_id='{1}' and user_id={2} order by no_ limit 1", Session["bill_tr_id"], Session["session_id"], user_id);
        return db.excute_query(sql);
    }
    /// <summary>
    /// Saves the bill. A failed licence check redirects the callback; an empty grid does nothing.
    /// hf_opt "1" means a new bill.
    /// </summary>
    private void bill_save(bool reset)
    {

        DB.fun db = define_db();

        if (!db.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }

        if (ASPxGridView1.VisibleRowCount == 0)
            return;

        if (hf_opt.Get("cbVal").ToString() == "1")
        {

            // For a new bill, a positive result from get_doc_tr_id_check2 stops the save with no
            // message, while get_bill_tr_id_check2 > 0 only renumbers through set_doc_no(true).
            if (db.get_doc_tr_id_check2(doc_ref_no.Text
                , int.Parse(ASPxRadioButtonList2.Value.ToString()), tr_id.Text, comp_id) > 0)
                return;
            if (db.get_bill_tr_id_check2(doc_ref_no.Text
                , int.Parse(ASPxRadioButtonList2.Value.ToString()), comp_id) > 0)
                set_doc_no(true);
        }



        // Placeholder map for the SQL below: {1} net total, {13} absolute tax, {14} discount type,
        // {15} discount, {16} customer id, {19} return flag, {20} source bill for a return (else
        // "0"), {21} bill id, {22} the customer text as typed.
        object[] param = new object[30];
        param[0] = tr_id.Text;
        param[1] = GetTotalSummaryValue_total();
        param[2] = sql_text(remarks.Text);
        param[3] = sql_text(doc_ref_no.Text);
        param[4] = date_.Text;
        param[5] = due_date.Text;
        param[6] = int.Parse(ASPxRadioButtonList2.Value.ToString());
        param[7] = sql_text(fund_name.Text);
        param[8] = Session["session_id"];
        param[9] = user_id;
        param[10] = comp_id;
        param[11] = user_id;
        param[12] = Session["tr_type"];
        param[13] = Math.Abs(double.Parse(GetTotalSummaryValue2().ToString()));
        param[14] = discount_type.Value;
        param[15] = GetTotalSummaryValue3();
        param[16] = cus_name.Value;
        param[17] = curr.Value;
        param[18] = br_name.Value;
        param[19] = chk_is_back.Checked ? 1 : 0;
        param[20] = (chk_is_back.Checked && Session["b_tr_id"] != null && Session["b_tr_id"].ToString().Length>0) ? Session["b_tr_id"]:"0";
        param[22] = sql_text(cus_name.Text);

        // A customer value that is not a number becomes SqlInt32.Null, which formats as the SQL
        // keyword Null, except for bill type "2", which the callback already resolves to an id.
        if (!is_number(Convert.ToString(param[16])) && ASPxRadioButtonList2.Value.ToString()!="2")
        {
            param[16] = SqlInt32.Null;
        }
        int rows = 0;
        // Existing bill: in one transaction the header is updated, its lines are deleted and the
        // scratch lines are copied back. cash_id is found by matching the fund name to a customer
        // name of the company.
        if (hf_opt.Get("cbVal").ToString() == "2" && Session["bill_tr_id"] != null && Session["bill_tr_id"].ToString()!="")
        {
            param[21] = Session["bill_tr_id"];
            string str_u = string.Format
                    (@"update bills set date_=date('{4}'),due_date=date('{5}')
,amount={1},discount_id={14},d_amount={15},tax_amount={13},cus_id={16},tran_status=2,bill_type={6},
bill_no2='{3}',remarks='{2}',curr_id={17},br_id={18},cash_id=(select id from customers where name='{7}' and comp_id='{10}'),
is_back={19},bill_no={20},user_id={10} ,param2='{22}'
where id={21}", param);


            string str_d = string.Format
                    (@"delete from bill_transactions where bill_id={21}", param);

            string str_i = "";
            // Purchases (type 2) store the line price in cost_price and other types in
            // sls_u_price; get_temp_TRS reads back whichever was used.
            if (Session["tr_type"].ToString() == "2")
                str_i= string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", param);
            else
                str_i= string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", param);

            rows = db.ExecuteTransaction(new string[] { str_u, str_d, str_i });

        }
        else
        {
            // New id = highest id in all bills + 1 (1 for an empty table), and the header and
            // lines are inserted in one transaction. time_ stores the current time as HH24:MI:SS
            // text.
            param[21] = db.excute_query("select COALESCE(max(id),0) +1  from bills ");

            
            string str_u = string.Format
                    (@"insert into bills(id,tr_type,date_,due_date,amount,discount_id,d_amount,tax_amount,cus_id,tran_status,
bill_type,bill_no2,remarks,curr_id,br_id,cash_id,is_back,bill_no,comp_id,user_id,r_user_id,param2,time_)
values({21},{12},date('{4}'),date('{5}'),{1},{14},{15},{13}
,{16},'2',{6},'{3}','{2}',{17},{18},(select id from customers where name='{7}' and comp_id='{10}')
,{19},{20},{10},{11},{11},'{22}',to_char(current_timestamp, 'HH24:MI:SS'))", param);
            string str_i = "";
            if (Session["tr_type"].ToString() == "2")
                str_i= string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", param);
            else
                str_i= string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", param);


            rows = db.ExecuteTransaction(new string[] { str_u, str_i });


        }

        // On success the client is told through cp_bill_succ. With reset, the saved id goes to
        // Session["p_tr_id"] for printing and a fresh bill is prepared; without reset, the form
        // stays on the saved bill in edit mode. Failure sets cp_error.
        if (rows > 0)
        {
            ASPxCallbackPanel1.JSProperties["cp_bill_succ"] = true;
            if (reset)
            {
                check_item_price_edit();
                Session["p_tr_id"] = param[21];
                tr_id.Text = "";
                Session["b_tr_id"] = "0";
                hf_tr_id.Set("cbVal", null);
                ASPxFormLayout1.DataBind();
                reset_fields(true);
                item_qty_thread();
                
            }
            else
            {
                Session["bill_tr_id"] = param[21];
                tr_id.Text = Session["bill_tr_id"].ToString();
                ASPxFormLayout1.DataBind();

                reset_fields(false);

            }

            refresh_gv();

        }
        else
            ASPxCallbackPanel1.JSProperties["cp_error"] = true;
        // If Context.Items holds "prevPage", the callback is redirected there after saving.
        if (Context.Items["prevPage"] != null)
            ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());
    }
    /// <summary>
    /// Deletes the bill in one transaction, lines first and then the header. The ? markers of each
    /// sql_p are bound in order to id, company, type and user, and check_user(r_user_id, user)
    /// limits which bills qualify.
    /// </summary>
    private void bill_delete()
    {
        DB.fun db = define_db();

        if (!db.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }

        if (ASPxGridView1.VisibleRowCount == 0)
            return;

        object[] param = new object[11];
        param[0] = tr_id.Text;
        param[1] = GetTotalSummaryValue();
        param[2] = remarks.Text;
        param[3] = doc_ref_no.Text;
        param[4] = date_.Text;
        param[5] = -3;
        param[6] = Session["tr_type"];
        param[7] = fund_name.Text;
        param[8] = Session["session_id"];
        param[9] = user_id;
        param[10] = comp_id;
        DB.fun.sql_p str_d = new DB.fun.sql_p
                (@"delete from bill_transactions 
where bill_id in (select id from bills where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?))
", param[0], param[10], param[6], param[9]);

        DB.fun.sql_p str_dd = new DB.fun.sql_p
                (@"delete from bills 
where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?)
", param[0], param[10], param[6], param[9]);

        int rows = db.ExecuteTransaction(new object[] { str_d, str_dd });

        if (rows > 0)
        {

            tr_id.Text = "";

            reset_fields(true);
            refresh_gv();

        }

    }

    /// <summary>
    /// The client keeps the chosen fund name in hf "cbVal"; it is written back into the text box
    /// before a callback or batch update uses it.
    /// </summary>
    private void restore_fund_name()
    {
        if (hf.Contains("cbVal") && hf.Get("cbVal") != null)
            fund_name.Text = hf.Get("cbVal").ToString();
    }
    /// <summary>
    /// Saves without reset, so the form stays on the bill; after a successful save hf_opt is "2",
    /// so the printed id is tr_id. sys_conf 18 "1" encodes the bytes from generate_qr as Base64 and
    /// draws a QR code (ECC level Q, 20 pixels per module). The full image is then overwritten at
    /// the same path by a half-size copy, and Session["qr_code"] ends up holding that file path.
    /// </summary>
    private void print_bill()
    {


        bill_save(false);
        if (hf_opt.Get("cbVal").ToString() == "2")
            Session["p_tr_id"] = tr_id.Text;




        if (get_sys_conf("18") == "1")
        {
            DB.fun db = define_db();
            //generate qr data for bill
            byte[] qr_data = db.generate_qr(comp_id, tr_id.Text, Session["tr_type"].ToString());

            Session["qr_code"] = Convert.ToBase64String(qr_data);


            QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
            QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(Session["qr_code"].ToString(), QRCoder.QRCodeGenerator.ECCLevel.Q);
            QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
            System.Drawing.Bitmap qrBitmap = qrCode.GetGraphic(20);
            qrBitmap.Save(MapPath("~/UploadFiles/" + tr_id.Text + "_" + Session["tr_type"] + "_" + "bill.png"));
            Session["qr_code"] = MapPath("~/UploadFiles/" + tr_id.Text + "_" + Session["tr_type"] + "_" + "bill.png");
            System.Drawing.Bitmap qrBitmapSmall = new System.Drawing.Bitmap(qrBitmap, new System.Drawing.Size(qrBitmap.Width / 2, qrBitmap.Height / 2));
            qrBitmapSmall.Save(Session["qr_code"].ToString());
            qrBitmapSmall.Dispose(); qrBitmap.Dispose(); qrCode.Dispose(); qrCodeData.Dispose(); qrGenerator.Dispose();
        }
        else
            Session["qr_code"] = null;


        // sys_conf 10 "0" sends the client to print_bill.aspx through callback properties;
        // otherwise, if sys_conf 9 gives a printer path, ReceiptPrint prints there, with "0" in
        // place of the QR path when QR is off.
        if (get_sys_conf("10") == "0")
        {
            ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
            ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_bill.aspx";
            return;
        }

        string printer_path = get_sys_conf("9");
        if (printer_path.Length > 0)
        {
            if (get_sys_conf("18") == "0" || Session["qr_code"]==null)
                Session["qr_code"] = "0";
            Printer.ReceiptPrint r = new Printer.ReceiptPrint();

            r.Print(printer_path, Session["p_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), Session["comp_id"].ToString(), Session["qr_code"].ToString(), MapPath("~/UploadFiles/"));

        }

    }
    /// <summary>
    /// Same flow as print_bill, but the save resets the form, so the printed id is the one
    /// bill_save stored in Session["p_tr_id"]; hf_opt is "1" after the reset, so that id is not
    /// overwritten.
    /// </summary>
    private void print_bill2()
    {


        bill_save(true);
        if (hf_opt.Get("cbVal").ToString() == "2")
            Session["p_tr_id"] = tr_id.Text;




        if (get_sys_conf("18") == "1")
        {
            DB.fun db = define_db();
            //generate qr data for bill
            byte[] qr_data = db.generate_qr(comp_id, tr_id.Text, Session["tr_type"].ToString());

            Session["qr_code"] = Convert.ToBase64String(qr_data);


            QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
            QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(Session["qr_code"].ToString(), QRCoder.QRCodeGenerator.ECCLevel.Q);
            QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
            System.Drawing.Bitmap qrBitmap = qrCode.GetGraphic(20);
            qrBitmap.Save(MapPath("~/UploadFiles/" + tr_id.Text + "_" + ASPxRadioButtonList2.Value.ToString() + "_" + "bill.png"));
            Session["qr_code"] = MapPath("~/UploadFiles/" + tr_id.Text + "_" + Session["tr_type"]  + "_" + "bill.png");
            System.Drawing.Bitmap qrBitmapSmall = new System.Drawing.Bitmap(qrBitmap, new System.Drawing.Size(qrBitmap.Width / 2, qrBitmap.Height / 2));
            qrBitmapSmall.Save(Session["qr_code"].ToString());
            qrBitmapSmall.Dispose(); qrBitmap.Dispose(); qrCode.Dispose(); qrCodeData.Dispose(); qrGenerator.Dispose();
        }
        else
            Session["qr_code"] = null;


        if (get_sys_conf("10") == "0")
        {
            ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
            ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_bill.aspx";
            return;
        }

        string printer_path = get_sys_conf("9");
        if (printer_path.Length > 0)
        {
            if (get_sys_conf("18") == "0" || Session["qr_code"] == null)
                Session["qr_code"] = "0";
            Printer.ReceiptPrint r = new Printer.ReceiptPrint();

            r.Print(printer_path, Session["p_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), Session["comp_id"].ToString(), Session["qr_code"].ToString(), MapPath("~/UploadFiles/"));

        }

    }
    /// <summary>
    /// Dispatches client callbacks by parameter code: "-200" edit-mode buttons, "-300" re-init in
    /// edit mode, "1" save, "-1" delete, "2" discount refresh, "3" restore fund name, "4" fund-name
    /// visibility, "5" print and stay, "13" print and start new, "6" new bill from current, "7"
    /// balances, "10" commit grid edit, "11"/"12" paid-amount check.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {


        get_user_info();
        restore_fund_name();


        if (e.Parameter.Length > 0)
        {

            if (e.Parameter.ToString().Equals("-200"))
            {
                hide_controls(true);
                return;

            }
            if (e.Parameter.ToString().Equals("-300"))
            {
                reset_fields(false);
                return;

            }
            if (e.Parameter.ToString().Equals("1"))//save
            {

                // Before saving, a foreign currency with no price for the bill date opens the
                // currency-price popup and stops the save.
                if (curr.Value.ToString() != "0" && check_curr_price_exist(curr.Value.ToString(), date_.Text.ToString()) == 0)
                {
                    add_currency_price();
                    return;
                }

                // For bill type "2" a typed customer name must exist: if not, the add-account
                // popup opens and the save stops; if it does, the name is replaced by the customer
                // id.
                if (ASPxRadioButtonList2.Value.ToString() == "2" && !is_number(cus_name.Value.ToString()))
                {
                    if (check_cus_exist(cus_name.Text, comp_id) == 0)
                    {
                        add_account_screen(cus_name.Text);
                        return;
                    }
                    else
                        cus_name.Value = get_cus_id(cus_name.Value.ToString(), comp_id);



                }

                bill_save(true);
                return;
            }

            if (e.Parameter.ToString().Equals("-1")) //delete
            {
                bill_delete();
                return;
            }

            if (e.Parameter.ToString().Equals("2"))//update grid
            {
                update_doc_total(false);
                return;
            }
            if (e.Parameter.ToString().Equals("3"))//restore fun_name
            {
                if (hf.Get("cbVal") == null)
                {
                    return;
                }

                fund_name.Text = hf.Get("cbVal").ToString();
                update_doc_total(false);
                return;
            }
            if (e.Parameter.ToString().Equals("4"))//toggle fund name
            {
                if (ASPxRadioButtonList2.Value.ToString() == "1")
                    fund_name.ClientVisible = true;
                else
                    fund_name.ClientVisible = false;
                return;
            }
            if (e.Parameter.ToString().Equals("5"))//prpare for print
            {
                print_bill();
                return;
            }

            if (e.Parameter.ToString().Equals("13"))
            {
                print_bill2();
                return;
            }

            if (e.Parameter.ToString().Equals("6"))//new bill
            {
                // The current bill becomes the source (b_tr_id) of the new one, which is how
                // return mode later finds its lines and reference number.
                Session["b_tr_id"] = Session["bill_tr_id"];
                hf_b_tr_id.Set("cbVal", Session["bill_tr_id"].ToString());
                reset_fields(true);
                date_.Value = DateTime.Now.Date;
                due_date.Value = DateTime.Now.Date;
                item_qty_thread();
                return;
            }

            if (e.Parameter.ToString().Equals("7"))//refresh item quantities
            {
                item_qty_thread();
                return;
            }

            if (e.Parameter.ToString().Equals("10"))//update row_update
            {
                ASPxGridView1.UpdateEdit();
                return;
            }
            if (e.Parameter.ToString().Equals("11"))
            {
                // hf_change "1" means discount inputs changed, so they are spread again before the
                // paid amount is checked.
                if (hf_change.Contains("cbVal") && hf_change.Get("cbVal").ToString() == "1")
                    update_doc_total(false);
                update_reset_amount();
            }
            if (e.Parameter.ToString().Equals("12"))//update p_amount totals
            {
                update_reset_amount();
            }

            else
                if (!is_number(e.Parameter.ToString()) && check_item_exist(e.Parameter.ToString(), comp_id) == 0)
                    add_item_screen(e.Parameter.ToString());


        }

    }
    /// <summary>
    /// Shows the change due: paid minus net total. An empty paid field clears the message. A
    /// negative result says the paid amount is less than the bill, and zero (or a zero total)
    /// clears the label. Otherwise it shows the remainder, e.g. paid 100 on a net of 85 shows 15.
    /// </summary>
    private void update_reset_amount()
    {
        if (p_amount.Text.Length == 0)
        {
            label_error.Text = "";
            return;
        }

        double total = GetTotalSummaryValue_total();
        double start = double.Parse(p_amount.Text) - GetTotalSummaryValue_total();

        if (start < 0)
        {
            label_error.Text = "المبلغ المدفوع أقل من قيمة الفاتورة";

        }
        else
            if (start == 0 || total == 0)
        {
            label_error.Text = "";
        }
        else
        {
            label_error.Text = "الباقي : " + start;

        }

    }
    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {


    }
    protected void CancelEditing(CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();



    }
    /// <summary>
    /// Applies the grid's batch edits to items_temp: deletes first, then inserts and updates. If
    /// RowValidating set cpHasErrors, the batch stops after the deletes. After an inserted row the
    /// grid moves to its last page. cpHasChnage tells the client something changed, and e.Handled
    /// stops the grid's own data-source update.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e)
    {


        get_user_info();

        restore_fund_name();
        DB.fun db = define_db();
        // Handle all the data modification operations

        int rows = 0;
        ASPxGridView gridView = sender as ASPxGridView;

        foreach (DevExpress.Web.Data.ASPxDataDeleteValues command in e.DeleteValues)
        {
            rows = delete_row(command.Values, command.Keys);
            gridView.JSProperties["cpHasChnage"] = true;
        }
        if (gridView.JSProperties.ContainsKey("cpHasErrors") && (bool)gridView.JSProperties["cpHasErrors"])
        {
            gridView.JSProperties["cpHasErrors"] = true;
            e.Handled = true;
            return;

        }

        foreach (DevExpress.Web.Data.ASPxDataInsertValues command in e.InsertValues)
        {
            rows = insert_row(command.NewValues);
            if (rows > 0)
                ASPxGridView1.PageIndex = ASPxGridView1.PageCount - 1;
            gridView.JSProperties["cpHasChnage"] = true;
        }

        foreach (DevExpress.Web.Data.ASPxDataUpdateValues command in e.UpdateValues)
        {
            rows = update_row(command.NewValues, command.Keys);
            gridView.JSProperties["cpHasChnage"] = true;
        }


        e.Handled = true;
        item_qty_thread();

    }

    protected void OnInit_unit(object sender, EventArgs e)
    {


    }
    /// <summary>
    /// Rebinds the combo only when the requested value is an integer id; other values are ignored.
    /// </summary>
    protected void OnItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {

        if ((e.Value == null))
            return;
        int value = 0;
        if (!Int32.TryParse(e.Value.ToString(), out value))
            return;

        ASPxComboBox comboBox = source as ASPxComboBox;
        comboBox.DataBind();
    }

    /// <summary>
    /// Serves two kinds of combo request. A numeric h_item_id binds the units of that item; the id
    /// is then reset to "-1" so later requests are not taken for units. Otherwise hf "cpVal" in the
    /// form "-1|item|x" (at least three parts) looks up the item price and returns it in cpPrice,
    /// with cpQty and the hint fixed at 10.
    /// </summary>
    protected void OnItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {

        ASPxComboBox comboBox = source as ASPxComboBox;
        int item_id = GetCurrentItemId();
        string param = GetCurrentParam();
        if (item_id != -1 )
        {

            h_item_id.Set("cbVal", "-1");
            // Bind the combo box to the corresponding units.
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = item_id.ToString();
            comboBox.DataSource = SqlDataSource_units;
            comboBox.DataBind();
            return;

        }
        if (param.Length > 0 && param.Contains("|"))
        {
            hf.Set("cbVal", "-1");
            string[] param_values = param.Split(new char[] { '|' });
            if (param_values[0] == "-1" && param_values.Length>2)
            {
                DB.fun db = define_db();
                Session["b_tr_id"] = "0";
                double item_price = db.get_item_price(param_values[1], curr.Value.ToString(), int.Parse(Session["tr_type"].ToString()), chk_is_back.Checked, Session["b_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), param_values[2]);
                double item_qty = 10;
                comboBox.JSProperties["cpPrice"] = item_price;
                comboBox.JSProperties["cpQty"] = item_qty;
                ASPxHint1.Content = item_qty.ToString();
                ASPxHint1.TargetSelector = "qty";
            }
        }
    }


    /// <summary>
    /// Returns the item id the client put in h_item_id, or -1 when it is missing or not numeric.
    /// </summary>
    private int GetCurrentItemId()
    {
        // Retrieve the current item ID specified at the client side.
        object value = null;
        if (h_item_id.TryGet("cbVal", out value))
        {
            if (is_number(value.ToString()))
                return Convert.ToInt32(value);

            return -1;
        }
        return -1;

    }

    /// <summary>
    /// Returns the client's hf "cpVal" text, or "" when it is absent.
    /// </summary>
    private string GetCurrentParam()
    {
        // Retrieve the current parameter specified at the client side.
        object value = null;
        if (hf.TryGet("cpVal", out value))
            return value.ToString();
        return "";

    }

    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {


        // New rows start with tax_id -1.
        e.NewValues["tax_id"] = -1;
    }
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        update_row(e.NewValues,e.Keys);

    }
    /// <summary>
    /// Validates a grid row. Any of item, unit, qty or price missing is marked "*Required" and ends
    /// the checks. A non-numeric item means a name typed outside the list; cpAddAccount and
    /// cpCusName let the client offer to add it.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {




        DB.fun db = define_db();
        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
        col_names.Add("item_price");

        bool required_fields = true;
        foreach (GridViewColumn col in ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = col as GridViewDataColumn;

            if (dataColumn == null) continue;


            if (col_names.Contains(dataColumn.FieldName) && e.NewValues[dataColumn.FieldName] == null)
            {
                e.Errors[dataColumn] = "*Required";
                required_fields = false;
            }






        }
        if (!required_fields)
            return;


        if (e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null)
        {
            return;
        }

        //check item name

        if (!is_number(e.NewValues["item_id"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = (e.NewValues["item_id"].ToString()) + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();
        }

        //qty balance check
        if (Session["tr_type"] != null && Session["tr_type"].ToString() == "1"
            && !chk_is_back.Checked)
        {
            if (Session["param_7"] == null)
                get_params();
            if (Session["param_7"].ToString() == "0")
            {
                double item_qty = 0;
                double u_val = db.get_item_u_val(e.NewValues["item_id"].ToString(), e.NewValues["unit_id"].ToString(), comp_id);
                DataTable dt2 = System.Web.HttpContext.Current.Session["item_balance"] as DataTable;
                if (dt2 != null)
                {
                    DataRow[] r6 = dt2.Select(string.Format("item_name={0} and br_id={1}", e.NewValues["item_id"], br_name.Value));
                    if (r6.Length > 0)
                        item_qty = double.Parse(r6[0]["item_qty"].ToString()) / u_val;

                }

                if (double.Parse(e.NewValues["qty"].ToString()) > item_qty)
                {
                    e.Errors[ASPxGridView1.Columns["qty"]] = "الكمية المتاحة : " + item_qty;
                    ASPxGridView1.JSProperties["cpHasErrors"] = true;
                }

            }

            if (Session["tr_type"] != null && Session["tr_type"].ToString() == "1"
           && !chk_is_back.Checked)
            {
                if (Session["param_13"] == null)
                 get_params();
                
                if (Session["param_13"].ToString() == "0")
                {
                    double item_price = 0;
                    double u_val = db.get_item_u_val(e.NewValues["item_id"].ToString(), e.NewValues["unit_id"].ToString(), comp_id);
                    item_price = db.get_item_cost(e.NewValues["item_id"].ToString(), date_.Text.ToString(), comp_id) / u_val;
                    double curr_price = db.get_currency_price(curr.Value.ToString(), date_.Text);
                    item_price = item_price / curr_price;
                    if (double.Parse(e.NewValues["item_price"].ToString()) < item_price)
                    {
                        e.Errors[ASPxGridView1.Columns["item_price"]] = "سعر التكلفة : " + item_price;
                        return;
                    }

                }
            }
        }
        //return qty check
        if (chk_is_back.Checked)
        {
            db.excute_query("select value_ from sys_conf where id=7");
            if (Session["param_7"] == null)
                get_params();

            if (Session["param_7"].ToString() == "0")
            {
                double item_qty = 0;
                double u_val = db.get_item_u_val(e.NewValues["item_id"].ToString(), e.NewValues["unit_id"].ToString(), comp_id);
                DataTable dt2 = System.Web.HttpContext.Current.Session["item_balance"] as DataTable;
                if (dt2 != null)
                {
                    DataRow[] r6 = dt2.Select(string.Format("item_name={0} and br_id={1}", e.NewValues["item_id"], br_name.Value));
                    if (r6.Length > 0)
                        item_qty = double.Parse(r6[0]["item_qty"].ToString()) / u_val;

                }

                if (double.Parse(e.NewValues["qty"].ToString()) > item_qty)
                {
                    e.Errors[ASPxGridView1.Columns["qty"]] = "الكمية المتاحة : " + item_qty;
                }
            }
        }
    }

    /// <summary>
    /// Keeps the first error per column; a later error for the same column is ignored.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors,
        GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }

    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {

        delete_row(e.Values, e.Keys);
    }

    /// <summary>
    /// Net bill total from the grid summaries. A negative tax is treated as already inside the line
    /// sum, so it is subtracted and added back; a positive tax is added. The discount is rounded
    /// and subtracted. Sum 200, tax 30, discount 10.4 gives 220; tax -30 gives 190.
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {
        string[] values = new string[3];
        values[0] = GetTotalSummaryValue1().ToString();
        values[1] = GetTotalSummaryValue2().ToString();
        values[2] = GetTotalSummaryValue3().ToString();

        double tax = double.Parse(values[1]);
        double total = tax < 0 ? double.Parse(values[0]) - Math.Abs(tax) : double.Parse(values[0]);
        return total + Math.Abs(tax) - Math.Round(double.Parse(values[2]));
    }

    /// <summary>
    /// Builds the multi-line summary text with localized labels. Total, tax and discount lines are
    /// left out when their value prints as "0"; the net line is always present and uses the same
    /// arithmetic as GetTotalSummaryValue_total.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        object result = Resources.Resource.total;
        string[] values = new string[3];
        values[0] = GetTotalSummaryValue1().ToString();
        values[1] = GetTotalSummaryValue2().ToString();
        values[2] = GetTotalSummaryValue3().ToString();

        double tax = double.Parse(values[1]);
        double total = tax < 0 ? double.Parse(values[0]) - Math.Abs(tax) : double.Parse(values[0]);
        double disc = Math.Round(double.Parse(values[2]));

        if (values[0] != "0")
            result = result + "= " + format_number(total);
        if (values[1] != "0")
            result = result + "\n" + Resources.Resource.tax + "=   " + format_number(Math.Abs(tax));
        if (values[2] != "0")
            result = result + "\n" + Resources.Resource.discount + "   =  " + format_number(disc);
        result = result + "\n" + Resources.Resource.net + "  =  " + format_number(total + Math.Abs(tax) - disc);
        return result;
    }

    /// <summary>
    /// Summary items are found by their Tag, and First throws if a tag is missing. C1 (line sum)
    /// and C3 (discount) are returned as absolute values, while C2 (tax) keeps its sign for the
    /// total calculations.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.Cast<ASPxSummaryItem>().First(i => i.Tag == "C1_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
    }

    protected object GetTotalSummaryValue2()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.Cast<ASPxSummaryItem>().First(i => i.Tag == "C2_Sum");
        return double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString());
    }

    protected object GetTotalSummaryValue3()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.Cast<ASPxSummaryItem>().First(i => i.Tag == "C3_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
    }


    protected void btnAdd_Load(object sender, EventArgs e)
    {
        ASPxButton button = sender as ASPxButton;
        // The add button is hidden while the grid is in edit mode.
        button.Visible = !ASPxGridView1.IsEditing;
    }

    /// <summary>
    /// The amount is valid only when its text equals the formatted summary exactly; on a mismatch
    /// the error shows the expected text.
    /// </summary>
    protected void amount_Validation(object sender, ValidationEventArgs e)
    {

        string v = GetTotalSummaryValue().ToString();
        if (v.Length == 0)
        {
            e.IsValid = true;
            return;
        }
        if (!amount.Text.Equals(v))
        {
            e.IsValid = false; e.ErrorText = "*" + v;
           
        }
        else
        {
            e.IsValid = true;
            if (amount.Text.Length == 0)
                amount.Text = v;
        }
    }
    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {


    }
    /// <summary>
    /// For the fund_name item the nested hyperlink shows the bound value and is given an empty
    /// link.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, DevExpress.Web.LayoutItemDataBoundEventArgs e)
    {
        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {
            var label = e.LayoutItem.GetNestedControl() as DevExpress.Web.ASPxHyperLink;
            label.Text = e.NestedControlValue.ToString();
            label.NavigateUrl = "";
        }

       
    }
    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {
    }


    protected void cus_name_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
        // The first button stores the customer's id ("-" becomes "0") and name in Session for a
        // details view.
        if (e.ButtonIndex == 0)
        {
            if (cus_name.Value != null)
            {
                Session["cus_details_id"] = cus_name.Value.ToString() == "-" ? "0" : cus_name.Value.ToString();
                Session["cus_details_name"] = cus_name.Text.ToString();
            }

        }
    }

    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Price, quantity and total cells are shown through format_number.
        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" || e.Column.FieldName == "item_total")
        {



            e.DisplayText = format_number(e.Value);



        }
    }
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        int x = e.Parameters.Length;
    }

    /// <summary>
    /// Names of the required columns, refilled on each RowValidating call.
    /// </summary>
    List<string> col_names = new List<string>();
}
