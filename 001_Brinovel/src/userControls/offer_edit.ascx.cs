/*
 * Edits a transaction of type 8 whose header lives in bills2 and whose lines live in
 * bill_transactions2, staging the lines in items_temp rows keyed by session id and user id while
 * they are edited. On the first load, an id in Session["offer_tr_id"] makes get_temp_TRS copy that
 * bill's lines into the staging table; otherwise reset_fields(true) clears staging and assigns the
 * next document number. Grid batch edits go through delete_row, insert_row and update_row, and
 * each successful change rebinds the grid. The callback panel maps its parameter to save, delete,
 * discount recalculation, document renumbering or a print redirect. bill_save reads hf_opt's
 * "cbVal" (set by hide_controls) to either rewrite the existing bill or insert a new one, copying
 * all staged rows inside one ExecuteTransaction call.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using DevExpress.Web;
using DevExpress.Web.Data;
using System.Collections.Specialized;
using System.Collections.Generic;
using DevExpress.Data;
using System.Web.UI;

public partial class userControls_offer_edit : mohaseb.ControlBase
{
    /// <summary>
    /// Defaults only; Page_Load overwrites all three from the session on every request, including
    /// callbacks, because instance fields do not survive between requests.
    /// </summary>
    string comp_id = "0", user_id = "1", br_id = "0";
    /// <summary>
    /// The {0} placeholder takes the company id; the query lists customers whose parent account id,
    /// read as text, does not begin with '211', along with the parent's name and the phone number
    /// (empty string when gsm is null).
    /// </summary>
    string sql_search = @"
        select a.id,a.acc_id,a.doc_ref_no,a.acc_parent,a.phone
        from(
        select a.id,a.id_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name doc_ref_no,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0} and a.acc_p_id::text not like '211%'
      
        ) as a";
    /// <summary>
    /// Refilled from scratch on each RowValidating call, so it holds only the four required field
    /// names.
    /// </summary>
    List<string> col_names = new List<string>();
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs before the IsPostBack check so that callback handlers, which never reach the block
        // below, still see the current company, user and branch.
        reset_sessions_info(); comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
        VerifyPermission(13);

        if (!IsPostBack)
        {
            reset_sessions_info(); comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            br_id = Session["br_id"].ToString();
            VerifyPermission(13);

            // The header data source is filtered by company; an existing document also sets tr_id
            // and tr_type below before the form binds.
            SqlDataSource1.SelectParameters["comp_id"].DefaultValue = comp_id;
            if (Session["offer_tr_id"] != null && Session["offer_tr_id"].ToString().Length > 0)
            {
                tr_id.Text = Session["offer_tr_id"].ToString();
                // Loads the saved bill's lines into items_temp for this session and user, so the
                // grid shows them and later edits touch only the staging copy.
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);
                SqlDataSource1.SelectParameters["tr_id"].DefaultValue = Session["offer_tr_id"].ToString();
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
                ASPxFormLayout1.DataBind();
                // Passing false keeps the loaded ids and makes hide_controls treat the form as an
                // existing document (hf_opt cbVal "2"), which sends a later save down the update
                // path.
                reset_fields(false); 
            }
            else
            {
                // A new document always starts as type 8; reset_fields(true) then clears staging
                // and fetches the next document number.
                Session["tr_type"] = 8;
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }
            refresh_gv();
            Page.Title = "عرض سعر";
        }
    }

    /// <summary>
    /// Runs on every request so the unit combo column has its data source during grid callbacks as
    /// well as on the first load.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        (ASPxGridView1.Columns["unit_id"] as GridViewDataComboBoxColumn).PropertiesComboBox.DataSource = SqlDataSource_units;
    }


    /// <summary>
    /// The argument is true for an existing document; visibility is first set from it, then
    /// overridden by the page's edit, delete, view or add permission flags.
    /// </summary>
    public void hide_controls(bool b)
    {
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_print.ClientVisible = b;

        // With submit behaviour off, a click does not post the whole form, so the buttons act only
        // through client-side handling.
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;

        if (b) remarks.Focus();
        if (b == true)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;
        }
        else btn_add.ClientVisible = pageAdd;
        // Records the mode for bill_save: "1" means insert a new bill, "2" means update the one in
        // Session["offer_tr_id"].
        if (b == false) 
            hf_opt.Set("cbVal", "1");
        else 
            hf_opt.Set("cbVal", "2");
    }

    /// <summary>
    /// Doubles single quotes so the text can sit inside a quoted SQL literal, e.g. it's becomes
    /// it''s; null stays null.
    /// </summary>
    static string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Empties this session's staging rows that satisfy check_user for the current user, so a new
    /// or reloaded document starts with an empty grid.
    /// </summary>
    void reset_table()
    {
        DB.fun fn = define_db();
        string q = string.Format(@" delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]);
        
        fn.excute_query_update_del(q);
    }
    /// <summary>
    /// Only builds the statement; update_row runs it after a line update succeeds. It fills remarks
    /// on matching tr_p_temps rows only where remarks is null or empty, so text already stored is
    /// never overwritten.
    /// </summary>
    string update_p_remarks()
    {
        return string.Format("update tr_p_temps set remarks='" + sql_text(remarks.Text) + "' where (remarks is null or remarks='') and user_id={0} and session_id='{1}' and p_id='" + sql_text(tr_id.Text) + "' ", user_id, Session["session_id"]);
    }
    /// <summary>
    /// Clears staging, then deletes again and refills it from the bill's saved lines, copying
    /// sls_u_price into the staging price column.
    /// </summary>
    void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_)
    {
        reset_table();

        DB.fun fn = define_db();

        string q0 = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ", tr_id_, session_id, user_id_);
        string q = @"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,?,?
             from bill_transactions2 
where bill_id=?  ";
        // The insert's three ? markers bind in order to session_id, user_id and tr_id_; both
        // statements are handed to ExecuteTransaction as a single call.
        fn.ExecuteTransaction(new object[] { q0, new DB.fun.sql_p(q, session_id, user_id_, tr_id_)});
        fn.insert_log("query=" + q0 + "\n" + q);

    }
    /// <summary>
    /// isNew true starts a blank document (clears Session["offer_tr_id"] and staging, assigns a
    /// number); false keeps the current ids and values.
    /// </summary>
    void reset_fields(bool isNew)
    {
        fund_name.ClientVisible = false;
        Session["tr_type"] = 8;
        if (isNew) { Session["offer_tr_id"] = ""; reset_table(); }


        hide_controls(!isNew);

        DB.fun fn = define_db();
        h_comp_id.Text = comp_id;
        // The fallback fund name comes from customer id -3 of this company and is used only for a
        // new document whose field is still empty.
        if (fund_name.Text.Length == 0)
        { if (isNew)fund_name.Text = fn.excute_query("select name from customers where id=-3 and comp_id=" + comp_id); }
        if (isNew)
        {
            // Each default applies only while the control has no value, so choices the user
            // already made survive a reset.
            date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
            curr.Value = curr.Value == null ? 0 : curr.Value;
            remarks.Text = "";
            tr_id.Text = "";

            br_name.Value = br_name.Value == null ? br_id : br_name.Value;
            discount_type.Value = discount_type.Value == null ? "1" : discount_type.Value;
        }

        if (doc_ref_no.Text.ToString().Length == 0)
            doc_ref_no.Focus();
        Session["tr_type"] = 8;
        if (isNew)
            set_doc_no(isNew);
    }
    /// <summary>
    /// Next number = highest bill_no2 among this company's type-8 bills + 1; e.g. a max of 41 gives
    /// "42". With no such bills the query yields no value and "1" is used.
    /// </summary>
    void set_doc_no(bool force_update)
    {
        DB.fun fn = define_db();
        string b = fn.excute_query(string.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills2 where comp_id={0} and tr_type={1}", comp_id, "8"));
        doc_ref_no.Text = (b == null || b.Length == 0) ? "1" : b;
        // tr_id follows the document number only when it is empty or the caller forces it; for a
        // new bill, bill_save ignores tr_id and computes its own id.
        if (tr_id.Text.Length == 0 || force_update) tr_id.Text = (b == null || b.Length == 0) ? "1" : b; 
    }
    /// <summary>
    /// Returns 0 without touching the database unless item, unit, quantity and price are all
    /// present; otherwise returns the number of inserted rows.
    /// </summary>
    int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null ||
                NewValues["unit_id"] == null ||
                NewValues["qty"] == null ||
                NewValues["item_price"] == null)
            return 0;

        DB.fun fn = define_db();

        // The unit arrives as a unit name and is resolved through units.name; price passes through
        // get_item_base_price(item, unit, price) and tax through get_tax_value(tax, qty*price).
        string q = @"insert into items_temp(item_id,item_type_id,qty,qty_t,price,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,tax_id,t_val,
user_id,session_id)
            values(?,(select item_type_id from items where id=?),?,?,
get_item_base_price(?,?,?)
,?,?,(select id from units where name=?)
            ,(select u_val from unit_item where item_id=? and unit_id=(select id from units where name=?)),
(select unit_id from items where id=?),?,?,
get_tax_value(?,?::numeric*?::numeric),
?,?)";
        // Quantity and price are made positive, so an entry of -3 is stored as 3; a value that
        // does not parse as a double throws.
        object item = NewValues["item_id"], unit = NewValues["unit_id"], tax = NewValues["tax_id"], remark = NewValues["remark"] ?? "",
            qty = Math.Abs(double.Parse(NewValues["qty"].ToString())), price = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        // The arguments are positional and must follow the ? order: qty fills qty, qty_t and
        // qty_pr, and item and unit appear once per subquery that needs them.
        int n = fn.excute_query_update_del(q, item, item, qty, qty, item, unit, price, curr.Value, remark, unit, item, unit, item, qty, tax,
            tax, qty, price, user_id, Session["session_id"]);
        if (n > 0)
            refresh_gv();
        return n;
    }


    /// <summary>
    /// Same required fields as insert_row; the row is matched by its no_ key together with the
    /// session and user, so rows staged by other sessions are untouched.
    /// </summary>
    int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (NewValues["item_id"] == null ||
                NewValues["unit_id"] == null ||
                NewValues["qty"] == null ||
                NewValues["item_price"] == null) return 0;
        DB.fun fn = define_db();

        string q = @"update items_temp set item_id=?,
item_type_id=(select item_type_id from items where id=?),unit_id=(select id from units where name=?),qty=?,qty_t=?,qty_pr=?,
price=get_item_base_price(?,?,?)
,remark=?,
u_val=(select u_val from unit_item where item_id=? 
and unit_id=(select id from units where name=?)
)
,curr_id=?,
tax_id=?,t_val=get_tax_value(?,?::numeric*?::numeric)

,user_id=?,session_id=?

where no_=? and session_id=? and user_id=?;";
        object item = NewValues["item_id"], unit = NewValues["unit_id"], tax = NewValues["tax_id"], remark = NewValues["remark"] ?? "",
            qty = Math.Abs(double.Parse(NewValues["qty"].ToString())), price = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        // The remarks statement is built first and runs only if the line update changed at least
        // one row.
        string up = update_p_remarks();
        // Positional order: the first three quantities fill qty, qty_t and qty_pr; the last three
        // arguments bind the WHERE clause's no_, session_id and user_id.
        int n2 = fn.excute_query_update_del(q, item, item, unit, qty, qty, qty, item, unit, price, remark, item, unit, curr.Value, tax,
            tax, qty, price, user_id, Session["session_id"], Keys["id"], Session["session_id"], user_id);
        if (n2 > 0)
        {
            fn.excute_query_update_del(up);
            refresh_gv();
        }

        return n2;
    }

    /// <summary>
    /// A missing key returns 0; the delete is limited to the current session and user.
    /// </summary>
    int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null) return 0;
        DB.fun fn = define_db();
        string q = @"delete from  items_temp  where no_=? and session_id=?
        and user_id=?;";
        int n = fn.excute_query_update_del(q, Keys["id"], Session["session_id"], user_id);
        if (n > 0)
            refresh_gv();
        return n;
    }
    /// <summary>
    /// Rebinding reruns the grid query with the current user id; every edit path calls this after a
    /// successful change.
    /// </summary>
    void refresh_gv()
    {
        SqlDataSource_gv.SelectParameters["user_id"].DefaultValue = user_id;
        ASPxGridView1.DataBind();
    }

    protected void UserControlChild1_AccountAdded(object sender, EventArgs e)
    {

    }
    public void ListnerMethod(String message)
    {
        btn_add.Text = "focus";
    }

    /// <summary>
    /// Depth-first search: tries the parent's own FindControl, then recurses into each child in
    /// order and returns the first match, or null if none is found.
    /// </summary>
    public Control FindControlDeep(Control parent, String id)
    {

        Control control = parent.FindControl(id);

        if (control == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                control = FindControlDeep(parent.Controls[i], id);
                if (control != null)
                {
                    break;
                }
            }
        }

        return control;
    }
    /// <summary>
    /// Does nothing for empty text; otherwise it walks a fixed chain of controls inside
    /// add_account, expects each one to exist, stores the company id in the popup's hidden field,
    /// and opens the popup with the typed name prefilled.
    /// </summary>
    void add_account_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0) return;
        ASPxCallbackPanel p = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl pp_sup = p.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel p_sup = pp_sup.FindControl("ASPxPanel1") as ASPxPanel;
        DevExpress.Web.ASPxTextBox txt_acc_id_ = p_sup.FindControl("acc_name_add") as DevExpress.Web.ASPxTextBox;
        DevExpress.Web.ASPxComboBox txt_acc_t_sup = p_sup.FindControl("acc_parent_add") as DevExpress.Web.ASPxComboBox;
        DevExpress.Web.ASPxHiddenField hf_comp = p_sup.FindControl("hf_comp_id") as DevExpress.Web.ASPxHiddenField;
        hf_comp.Set("cpVal", comp_id);


        pp_sup.ShowOnPageLoad = true;
        txt_acc_id_.Text = doc_ref_no_add;
        txt_acc_t_sup.Focus();


    }
    /// <summary>
    /// Same chain and behaviour as add_account_screen, but inside the add_item control.
    /// </summary>
    void add_item_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0) return;
        ASPxCallbackPanel p = add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl pp_sup = p.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel p_sup = pp_sup.FindControl("ASPxPanel1") as ASPxPanel;
        DevExpress.Web.ASPxTextBox txt_acc_id_ = p_sup.FindControl("acc_name_add") as DevExpress.Web.ASPxTextBox;
        DevExpress.Web.ASPxComboBox txt_acc_t_sup = p_sup.FindControl("acc_parent_add") as DevExpress.Web.ASPxComboBox;
        DevExpress.Web.ASPxHiddenField hf_comp = p_sup.FindControl("hf_comp_id") as DevExpress.Web.ASPxHiddenField;
        hf_comp.Set("cpVal", comp_id);


        pp_sup.ShowOnPageLoad = true;
        txt_acc_id_.Text = doc_ref_no_add;
        txt_acc_t_sup.Focus();


    }
    protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }

    /// <summary>
    /// A null tr_type or "1" selects the first pair of captions; any other value, such as 8,
    /// selects the second pair.
    /// </summary>
    void update_title()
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
    /// Applies the current currency and discount to every staged row. Discount type "0" passes the
    /// entered value for each row as is; any other type divides it by the staged row count first,
    /// e.g. 30 over 3 rows passes 10 per row.
    /// </summary>
    void update_doc_total(bool new_p_id)
    {
        DB.fun fn = define_db();
        string str = "";
        // The discount is made positive, and a blank field counts as 0.
        double val = Math.Abs(double.Parse(discount.Text.Length == 0 ? "0" : discount.Text));
        str = @"update items_temp set  curr_id=?,discount_id=?,d_val=" +
(discount_type.Value.ToString() == "0" ? "get_disc_value(?, ?::numeric, (qty * price * u_val)::numeric)" :
"get_disc_value(?, ?::numeric/(select count(*)::numeric from items_temp where session_id=? and user_id=?), (qty * price * u_val)::numeric)") +
"   where session_id=? and user_id=?";
        // The split form contains two extra ? markers for the count subquery, so it binds session
        // and user twice.
        int res = discount_type.Value.ToString() == "0"
            ? fn.excute_query_update_del(str, curr.Value, discount_type.Value, discount_type.Value, val, Session["session_id"], user_id)
            : fn.excute_query_update_del(str, curr.Value, discount_type.Value, discount_type.Value, val, Session["session_id"], user_id, Session["session_id"], user_id);
        if (res > 0)
            refresh_gv();
    }
    /// <summary>
    /// A new document returns the field text; an existing one takes the customer named by cash_id
    /// on the first tr_p_temps row by no_ for this document, session and user.
    /// </summary>
    public string get_fund_name()
    {
        if (Session["offer_tr_id"] == null || Session["offer_tr_id"].ToString().Length == 0) return fund_name.Text;
        DB.fun fn = define_db();
        string q = @"select b.name from tr_p_temps a,customers b where a.cash_id=b.id
                and p_id=? and session_id=? and user_id=? order by no_ limit 1";
        return fn.excute_query(q, Session["offer_tr_id"], Session["session_id"], user_id);

    }

    /// <summary>
    /// A failed license check redirects and saves nothing; an empty grid also returns, so a bill
    /// with no lines is never written.
    /// </summary>
    private void bill_save()
    {
        DB.fun fn = define_db();
        if (!fn.check_lisence())
        { ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx"); return; }
        if (ASPxGridView1.VisibleRowCount == 0) return;

        string opt = hf_opt.Get("cbVal").ToString();
        // Slot positions are reused by both SQL paths below, so the order of arguments in each
        // statement must match these indexes.
        object[] p = new object[30];
        p[0] = tr_id.Text;
        // The stored amount is the net total: line sum plus tax minus the rounded discount.
        p[1] = GetTotalSummaryValue_total();
        p[2] = remarks.Text;
        p[3] = doc_ref_no.Text;
        p[4] = date_.Text;
        p[6] = 0;
        p[7] = fund_name.Text;
        p[8] = Session["session_id"];
        p[9] = user_id;
        p[10] = comp_id;
        p[11] = user_id;
        p[12] = Session["tr_type"];
        p[13] = Math.Abs(double.Parse(GetTotalSummaryValue2().ToString()));
        p[14] = discount_type.Value;
        p[15] = GetTotalSummaryValue3();
        p[16] = cus_name.Value;
        p[17] = curr.Value;
        p[18] = br_name.Value;
        p[19] = 0;
        p[20] = "0";
        p[22] = cus_name.Text;
        // A customer value that is not numeric is stored as null instead of being written to
        // cus_id.
        if (!is_number(Convert.ToString(p[16]))) p[16] = null;

        int n_sav = 0;
        if (hf_opt.Get("cbVal").ToString() == "2")
        {
            p[21] = Session["offer_tr_id"];
            // The cash account is looked up by the fund name within this company; tran_status is
            // fixed at 2.
            DB.fun.sql_p q1 = new DB.fun.sql_p(@"update bills2 set date_=date(?)
,amount=?,discount_id=?,d_amount=?,tax_amount=?,cus_id=?,tran_status=2,bill_type=?,
bill_no2=?,remarks=?,curr_id=?,br_id=?,cash_id=(select id from customers where name=? and comp_id=?),
is_back=?,bill_no=?,user_id=? ,param2=?
where id=?", p[4], p[1], p[14], p[15], p[13], p[16], p[6], p[3], p[2], p[17], p[18], p[7], p[10], p[19], p[20], p[10], p[22], p[21]);
            // The statements run in the order update header, delete old lines, reinsert staged
            // lines, so the bill's lines end up matching the grid exactly.
            DB.fun.sql_p q0 = new DB.fun.sql_p(@"delete from bill_transactions2 where bill_id=?", p[21]);
            DB.fun.sql_p q2 = null;
            // Type "2" stores the staged price in cost_price; any other type stores it in
            // sls_u_price.
            if (Session["tr_type"].ToString() == "2")
                q2 = new DB.fun.sql_p(@"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select ?,item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id=? and user_id=? ", p[21], p[8], p[9]);
            else
                q2 = new DB.fun.sql_p(@"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select ?,item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id=? and user_id=? ", p[21], p[8], p[9]);
            n_sav = fn.ExecuteTransaction(new object[] { q1, q0, q2 });
        }
        else
        {
            // A new id is the highest id in the whole bills2 table plus one, across all companies;
            // an empty table gives 1.
            p[21] = fn.excute_query("select COALESCE(max(id),0) +1  from bills2 ");
            DB.fun.sql_p q1 = new DB.fun.sql_p(@"insert into bills2(id,tr_type,date_,amount,discount_id,d_amount,tax_amount,cus_id,tran_status,
bill_type,bill_no2,remarks,curr_id,br_id,cash_id,is_back,bill_no,comp_id,user_id,param2)
values(?,?,date(?),?,?,?,?
,?,'2',?,?,?,?,?,(select id from customers where name=? and comp_id=?)
,?,?,?,?,?)", p[21], p[12], p[4], p[1], p[14], p[15], p[13], p[16], p[6], p[3], p[2], p[17], p[18], p[7], p[10], p[19], p[20], p[10], p[11], p[22]);
            DB.fun.sql_p q2 = null;
            if (Session["tr_type"].ToString() == "2")
                q2 = new DB.fun.sql_p(@"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select ?,item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id=? and user_id=? ", p[21], p[8], p[9]);
            else
                q2 = new DB.fun.sql_p(@"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select ?,item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id=? and user_id=? ", p[21], p[8], p[9]);
            n_sav = fn.ExecuteTransaction(new object[] { q1, q2 });


        }
        // After a successful save the form switches to a fresh document with empty staging.
        if (n_sav > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }
        // When the request context names a previous page, the callback redirects there whether or
        // not the save wrote any rows.
        if (Context.Items["prevPage"] != null)
            ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());
    }

    /// <summary>
    /// Requires a valid license, at least one grid row and delete permission.
    /// </summary>
    private void bill_delete()
    {
        DB.fun fn = define_db();
        if (!fn.check_lisence())
        { ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx"); return; }
        if (ASPxGridView1.VisibleRowCount == 0) return;
        if (!pageDelete) return;


        object[] p = new object[11];
        p[0] = tr_id.Text;
        p[1] = GetTotalSummaryValue();
        p[2] = remarks.Text;
        p[3] = doc_ref_no.Text;
        p[4] = date_.Text;
        p[5] = "-3";
        p[6] = Session["tr_type"];
        p[7] = fund_name.Text;
        p[8] = Session["session_id"];
        p[9] = user_id;
        p[10] = comp_id;
        // Lines are removed before their header row, in the same ExecuteTransaction call; both
        // deletes are limited to this company and type and to rows whose r_user_id passes
        // check_user.
        DB.fun.sql_p q0 = new DB.fun.sql_p(@"delete from bill_transactions2 
where bill_id in (select id from bills2 where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?))
", p[0], p[10], p[6], p[9]);
        DB.fun.sql_p q1 = new DB.fun.sql_p(@"delete from bills2 
where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?)
", p[0], p[10], p[6], p[9]);

        int n_sav = fn.ExecuteTransaction(new object[] { q0, q1 });
        if (n_sav > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }

    }
    /// <summary>
    /// Copies the fund name the client kept in hf back into the field, since callbacks otherwise
    /// see the server-side value.
    /// </summary>
    void restore_fund_name()
    {
        if (hf.Contains("cbVal") && hf.Get("cbVal") != null)
            fund_name.Text = hf.Get("cbVal").ToString();
    }
    /// <summary>
    /// Restores the fund name first so every branch below works with the client's latest choice.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        restore_fund_name();
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString().Equals("-200"))//button click (show btns)
            {
                hide_controls(true);
                return;
            }
            if (e.Parameter.ToString().Equals("-300"))
            {
                reset_fields(false);
                return;
            }//save bill
            if (e.Parameter.ToString().Equals("1"))
            {
                bill_save();
                return;
            }
            //delete bill
            if (e.Parameter.ToString().Equals("-1"))
            {
                bill_delete();
                return;
            }//update summary
            if (e.Parameter.ToString().Equals("2"))
            {
                update_doc_total(false);
                return;
            }//update summary fond name
            if (e.Parameter.ToString().Equals("3"))
            {
                // Parameter "3" with no value in hf does nothing.
                if (hf.Get("cbVal") == null)
                    return;
                fund_name.Text = hf.Get("cbVal").ToString();
                update_doc_total(false);
                return;
            }//update  doc no 
            if (e.Parameter.ToString().Equals("4"))
            {

                // Parameter "4" hides the fund name, renumbers the document and reapplies the
                // discount.
                fund_name.ClientVisible = false;
                set_doc_no(true);
                update_doc_total(true);
                return;
            }//print 
            if (e.Parameter.ToString().Equals("5"))
            {
                // Stores the id and type for the print page; the client reads the cp_redirect
                // properties after the callback and navigates.
                Session["offer_tr_id"] = tr_id.Text;
                Session["tr_type"] = 8;
                ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
                ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_offer.aspx";
            }
        }
    }


    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }

    /// <summary>
    /// Cancels both the pending operation and the grid's edit mode.
    /// </summary>
    protected void CancelEditing(System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }
    /// <summary>
    /// Deletions run first; if validation flagged errors, e.Handled stays false and inserts and
    /// updates are skipped; otherwise Handled true marks the batch as applied here.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        restore_fund_name();

        DB.fun fn = define_db();
        ASPxGridView gv = sender as ASPxGridView;
        foreach (ASPxDataDeleteValues values in e.DeleteValues)
        {
            delete_row(values.Values, values.Keys);
        }

        if (gv.JSProperties.ContainsKey("cpHasErrors")
            && (bool)gv.JSProperties["cpHasErrors"])
        {
            e.Handled = false;
            return;
        }
        foreach (ASPxDataInsertValues values in e.InsertValues)
        {
            insert_row(values.NewValues);
        }

        foreach (ASPxDataUpdateValues values in e.UpdateValues)
        {
            update_row(values.NewValues, values.Keys);
        }
        e.Handled = true;


    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {

    }

    protected void OnInit_unit(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// A value that is not an integer returns without rebinding the combo box.
    /// </summary>
    protected void OnItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {
        int cur;
        if (e.Value == null || !int.TryParse(e.Value.ToString(), out cur))
            return;
        ASPxComboBox comboBox = source as ASPxComboBox;
        comboBox.DataBind();

    }

    /// <summary>
    /// Filters units by the item id kept in h_item_id (skipped when it is -1), then handles a
    /// parameter such as "-1|15|3".
    /// </summary>
    protected void OnItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        ASPxComboBox comboBox = source as ASPxComboBox;

        int itemid = GetCurrentItemId();
        if (itemid != -1)
        {
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = itemid.ToString();

            comboBox.DataSource = SqlDataSource_units;
            comboBox.DataBind();
        }
        string param = GetCurrentParam();
        if (param.Length > 0 && param.Contains("|"))
        {
            string[] fd = param.Split('|');
            // A leading "-1" asks for a price: fd[1] and fd[2] go to get_item_price with the
            // current currency and type, so the parameter needs three parts.
            if (fd[0] == "-1")
            {
                DB.fun fn = define_db();
                Session["r_tr_id"] = "0";
                double xx = fn.get_item_price(fd[1], curr.Value.ToString(), int.Parse(Session["tr_type"].ToString()),false ,
                    Session["r_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), fd[2]);
                // Quantity 10 is fixed and sent to the client beside the looked-up price.
                double qq = 10;
                comboBox.JSProperties["cpPrice"] = xx;
                comboBox.JSProperties["cpQty"] = qq;
            }
        }
    }
    /// <summary>
    /// Returns -1 when h_item_id has no value or the value is not numeric.
    /// </summary>
    int GetCurrentItemId()
    {
        object cbValue = null;
        if (h_item_id.TryGet("cbVal", out cbValue))
        {
            if (is_number(cbValue.ToString()))
                return Convert.ToInt32(cbValue);
            else return -1;
        }
        else return -1;
    }
    /// <summary>
    /// Returns an empty string when hf has no "cpVal".
    /// </summary>
    string GetCurrentParam()
    {
        object cbValue = null;
        if (hf.TryGet("cpVal", out cbValue))
            return cbValue.ToString();
        else return "";
    }


    /// <summary>
    /// A new row defaults to the form's currency (0 when none is chosen) and tax id -1.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        if (curr.Value == null) e.NewValues["curr_name"] = 0;
        else e.NewValues["curr_name"] = curr.Value;
        e.NewValues["tax_id"] = -1;
    }

    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    { update_row(e.NewValues, e.Keys); }

    /// <summary>
    /// Marks each empty required column with "*Required" and stops; a non-numeric item id then
    /// means typed text, and the cp properties tell the client to offer adding that entry.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        DB.fun fn = define_db();
        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
        col_names.Add("item_price");

        bool ok_reqs = true;
        foreach (GridViewColumn column in ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = column as GridViewDataColumn;
            if (dataColumn == null) continue;
            if (col_names.Contains(dataColumn.FieldName))
            {
                if (e.NewValues[dataColumn.FieldName] == null)
                {
                    e.Errors[dataColumn] = "*Required";
                    ok_reqs = false;
                }
            }
        }
        if (!ok_reqs) return;
        if (e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null) return;

        if (!is_number(e.NewValues["item_id"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
            // BatchUpdate reads cpHasErrors to skip inserts and updates.
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();
        }

        return;

    }
    /// <summary>
    /// Only the first error for a column is kept.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
        return;
    }

    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values, e.Keys);
    }

    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// With sums S1 (lines), S2 (tax) and S3 (discount): a negative S2 gives S1 - round(S3);
    /// otherwise S1 + S2 - round(S3). E.g. 100, 15 and 9.6 give 105.
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {
        object[] res = new object[3];
        res[0] = GetTotalSummaryValue1().ToString();
        res[1] = GetTotalSummaryValue2().ToString();
        res[2] = GetTotalSummaryValue3().ToString();
        return (double.Parse(res[1].ToString()) < 0 ? double.Parse(res[0].ToString()) - Math.Abs(double.Parse(res[1].ToString())) : double.Parse(res[0].ToString()))
               + Math.Abs(double.Parse(res[1].ToString())) - Math.Round(double.Parse(res[2].ToString()));
    }
    /// <summary>
    /// Builds the summary text, leaving out any part whose value prints as "0"; the net line uses
    /// the same formula as GetTotalSummaryValue_total.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        object result_s = Resources.Resource.total;
        object[] res = new object[3];
        res[0] = GetTotalSummaryValue1().ToString();
        res[1] = GetTotalSummaryValue2().ToString();
        res[2] = GetTotalSummaryValue3().ToString();
        if(res[0].ToString()!="0") result_s += "= " + (double.Parse(res[1].ToString()) < 0 ? double.Parse(res[0].ToString()) - Math.Abs(double.Parse(res[1].ToString())) : double.Parse(res[0].ToString()));
        if(res[1].ToString()!="0") result_s += "\n"+Resources.Resource.tax+"=   " + Math.Abs(double.Parse(res[1].ToString()));
        if(res[2].ToString()!="0") result_s += "\n"+Resources.Resource.discount+"   =  " + Math.Round(double.Parse(res[2].ToString()));
        result_s += "\n"+Resources.Resource.net+"  =  " + ((double.Parse(res[1].ToString()) < 0 ? double.Parse(res[0].ToString()) - Math.Abs(double.Parse(res[1].ToString())) : double.Parse(res[0].ToString()))
                                    + Math.Abs(double.Parse(res[1].ToString())) - Math.Round(double.Parse(res[2].ToString())));

        return result_s;
    }
    /// <summary>
    /// Finds the summary by its tag; a missing tag makes First throw. Returns the absolute value.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem summaryItem = ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem).ToString()));
    }
    /// <summary>
    /// Keeps the sign, which GetTotalSummaryValue_total relies on.
    /// </summary>
    protected object GetTotalSummaryValue2()
    {
        ASPxSummaryItem summaryItem = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
        return double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem).ToString());
    }
    protected object GetTotalSummaryValue3()
    {
        ASPxSummaryItem summaryItem = ASPxGridView1.TotalSummary.First(i => i.Tag == "C3_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem).ToString()));
    }
    /// <summary>
    /// The add button is hidden while the grid is in edit mode.
    /// </summary>
    protected void btnAdd_Load(object sender, EventArgs e)
    {
        ((ASPxButton)sender).Visible = !ASPxGridView1.IsEditing;
    }

    protected void ASPxGridView1_ParseValue(object sender, DevExpress.Web.Data.ASPxParseValueEventArgs e)
    {
    }

    protected void ASPxGridView1_StartRowEditing(object sender, DevExpress.Web.Data.ASPxStartRowEditingEventArgs e)
    {
        bool isNewRowEditing;
        isNewRowEditing = ASPxGridView1.IsNewRowEditing;
    }

    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {

    }

    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Shows the bound fund name as hyperlink text and clears the link target.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {
            ASPxHyperLink field = e.LayoutItem.GetNestedControl() as ASPxHyperLink;
            field.Text = e.NestedControlValue.ToString();
            field.NavigateUrl = "";
        }

    }

    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {

    }

    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
    }

    /// <summary>
    /// Price, quantity and total columns are shown through format_number; other columns keep their
    /// default text.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" || e.Column.FieldName == "item_total")
            e.DisplayText = format_number(e.Value);
    }
}
