/*
 * Edits a single stock document of tr_type 3. The header is stored in bills and the lines in
 * bill_transactions, but the grid edits a per-session scratch table, items_temp, keyed by
 * session_id and user_id. When an existing document is opened, its lines are copied into
 * items_temp. Grid batch edits then insert, update and delete only there, and a save callback
 * copies the scratch rows into bill_transactions in the same transaction as the bills header.
 * Session keys move_tr_id and tr_type carry the open document across requests. ASPxCallbackPanel1
 * callbacks dispatch on a parameter string, and a background thread refreshes
 * Session["item_balance"] after load, save and target changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data.SqlClient;

using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Linq;


using DevExpress.Web;
using DevExpress.Web.Data;

using mohaseb;


public partial class userControls_move_edit : ControlBase 
{
    /// <summary>
    /// Defaults only; get_user_info overwrites all three from the session on every Page_Load, and
    /// they are then formatted straight into SQL text.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";

     /// <summary>
     /// Query template whose {0} placeholder takes comp_id. It excludes customers whose acc_p_id
     /// text starts with 211, and it returns the parent name from account_tree and gsm (or '') as
     /// phone.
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
    /// Refilled on every RowValidating call with the names of the columns that must not be null.
    /// </summary>
    List<string> col_names = new List<string>();


    /// <summary>
    /// Session[...] returns null for a missing key, so ToString throws unless comp_id, user_id and
    /// br_id were already stored by the login flow.
    /// </summary>
    private void get_user_info()
    {
        base.reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
       
    }


    /// <summary>
    /// Every request refreshes the ids and checks the move permission. Only the first GET chooses
    /// between opening a stored document and starting a new one.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        this.VerifyPermission((int)UserControlPermissionNames.move);
        if (!IsPostBack)
        {
            get_user_info();
            this.VerifyPermission((int)UserControlPermissionNames.move);
            // An id in the query string clears move_tr_id, so the check below then always takes
            // the new-document branch; the id value itself is never read.
            if (Request.QueryString["id"] != null) { Session["move_tr_id"] = ""; Session["tr_type"] = 3; }
            // Opening a stored document copies its lines into items_temp before binding, so the
            // grid shows them. The two SqlDataSource1 parameters select the header that the form
            // layout binds to.
            if (Session["move_tr_id"] != null && Session["move_tr_id"].ToString().Length > 0)
            {
                tr_id.Text = Session["move_tr_id"].ToString();
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);
                SqlDataSource1.SelectParameters["tr_id"].DefaultValue = Session["move_tr_id"].ToString();
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();

                // The form is bound before reset_fields(false), so the bound header values are
                // kept rather than cleared.
                ASPxFormLayout1.DataBind();
                reset_fields(false);
            }
            else
            {
                // New document: stale scratch rows for this session are removed first;
                // reset_fields(true) then assigns the next document number.
                Session["tr_type"] = 3;
                reset_table();
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }

            // Runs after br_name has a value, because update_item_qty parses br_name.Value as an
            // int.
            item_qty_thread();
            Page.Title = "تحويل مخزني";
        }

    }


    /// <summary>
    /// Starts the balance refresh on a new thread and returns without waiting; the result only
    /// appears later in Session["item_balance"].
    /// </summary>
    private void item_qty_thread()
    {
        System.Threading.ThreadStart childref = new System.Threading.ThreadStart(update_item_qty);
        System.Threading.Thread th = new System.Threading.Thread(childref);
        th.Start();

    }

    /// <summary>
    /// tr_id stays 0 when no document is open. int.Parse(br_name.Value...) throws if br_name is
    /// null or not numeric, and is_edit is always passed as false.
    /// </summary>
    private void update_item_qty()
    {
        DB.fun db = define_db();

        int tr_id = 0;
        bool is_edit = false;
        if (Session["move_tr_id"]!=null && Session["move_tr_id"].ToString()!="")
            tr_id = int.Parse(Session["move_tr_id"].ToString());

        Session["item_balance"] = db.update_item_qty_balance
            (tr_id, 0, int.Parse(br_name.Value.ToString()), 1, false, is_edit,Session["user_id"].ToString(), Session["session_id"].ToString());

    }

    /// <summary>
    /// b is true for a stored document (reset_fields passes !isNew). In that case add, delete and
    /// print follow pageEdit, pageDelete and pageView. When b is false, only add is shown (per
    /// pageAdd) and delete and print stay hidden. cbVal "1" marks a new document and "2" a stored
    /// one, which bill_save reads to pick update or insert.
    /// </summary>
    public void hide_controls(bool b)
    {

        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_print.ClientVisible = b;

        // With submit behavior off, clicking these buttons does not post the page form; the client
        // script drives them instead.
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;
        if(b)remarks.Focus();
        if (b)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;
        }
        else
        {
            btn_add.ClientVisible = pageAdd;
        }

        if (!b)
            hf_opt.Set("cbVal", "1");
        else
            hf_opt.Set("cbVal", "2");

    }

    /// <summary>
    /// Clears only this session's scratch rows, and only where check_user(user_id, current user)
    /// holds for the row.
    /// </summary>
    private void reset_table()
    {
        DB.fun db = define_db();
        string str_remove_temp =
        string.Format(
            " delete from items_temp where check_user(user_id,{0}) and session_id='{1}' "
            , user_id, Session["session_id"]);



        db.excute_query_update_del(str_remove_temp);
    }


    /// <summary>
    /// Copies the stored lines of bill tr_id_ into items_temp, stamped with this session and user.
    /// The delete and insert run in one ExecuteTransaction call, so a failed insert leaves no
    /// half-cleared scratch table. Each row's price column receives cost_price+sls_u_price.
    /// </summary>
    private void get_temp_TRS(String session_id, String comp_id_, String user_id_,String tr_id_)
    {
        reset_table();
        DB.fun db = define_db();
        string str_remove_temp = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ", tr_id_, session_id, user_id_);

        string str = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,'{2}','{3}'
             from bill_transactions 
where bill_id={0}  ", tr_id_, comp_id_, session_id, user_id_);



        db.ExecuteTransaction(new string[] { str_remove_temp,str});
        // Both statements are written to the log as a single text.
        db.insert_log("query=" + str_remove_temp + "\n" + str);

    }


    /// <summary>
    /// isNew true starts a blank document; false keeps the current values and only adjusts button
    /// state.
    /// </summary>
    private void reset_fields(bool isNew)
    {
        if (isNew)
        {
            // Clearing move_tr_id makes the next bill_save take the insert branch instead of the
            // update branch.
            Session["move_tr_id"] = "";
            reset_table();
        }
        hide_controls(!isNew);
        DB.fun db = define_db();

        h_comp_id.Text = comp_id;


        if (isNew)
        {
            // An already chosen date and br_name survive into the next new document; only when
            // empty do they fall back to today and the user's br_id.
            date_.Value = (date_.Value == null ? DateTime.Now.Date : date_.Value);
            amount.Text = "";
            tr_id.Text = "";
            remarks.Text = "";
            br_name.Value =(br_name.Value == null?br_id:br_name.Value);
            if (to_br_name.Items.Count > 0) to_br_name.SelectedIndex = 0;

        }

        if (doc_ref_no.Text.ToString().Length == 0)
            doc_ref_no.Focus();

        // tr_type must be 3 before set_doc_no, because its query filters bills by
        // Session["tr_type"].
        Session["tr_type"] = 3;
        
        if (isNew) set_doc_no(isNew);
    }


    /// <summary>
    /// Next number = max(bill_no2)+1 over this company's bills of the current tr_type. For example,
    /// a max of 41 gives "42". A null or empty result (no matching bills) gives "1".
    /// </summary>
    private void set_doc_no(bool force_update)
    {

        DB.fun db = define_db();
        string doc_ref_no_ =
            db.excute_query(
                string.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills where comp_id={0} and tr_type={1}", comp_id, Session["tr_type"].ToString()));
        doc_ref_no.Text = (doc_ref_no_ == null || doc_ref_no_.Length == 0) ? "1" : doc_ref_no_;
        // tr_id is replaced only when it is empty or when the caller forces it; both
        // reset_fields(true) and callback "4" force it.
        if(tr_id.Text.Length == 0 || force_update)
            tr_id.Text = (doc_ref_no_ == null || doc_ref_no_.Length == 0) ? "1" : doc_ref_no_;
    }


    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil. Convert.ToString(null) yields "", so a null value becomes an empty literal.
    /// </summary>
    private string sql_text(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }


    /// <summary>
    /// Returns 0 without touching the database when item_id, unit_id or qty is null; otherwise it
    /// returns the affected-row count. Placeholders used: {0} item_id, {1} unit name, {2} quantity,
    /// {4} remark, {10} user, {11} session, {12} curr_id 0.
    /// </summary>
    private int insert_row(OrderedDictionary NewValues)
    {
        int result = 0;

        if (NewValues["item_id"] == null || NewValues["unit_id"] == null
            || NewValues["qty"] == null)
            return 0;
        DB.fun db = define_db();
        object[] val = {    NewValues["item_id"]
                        , sql_text(NewValues["unit_id"])
                        , Math.Abs(double.Parse( NewValues["qty"].ToString()))
                        ,1
                        , sql_text(NewValues["remark"])
                        ,1
                        ,22
                        , comp_id
                        ,1
                        ,1
                        ,user_id
                        , Session["session_id"]
                        ,0
                        };

        // qty, qty_t and qty_pr all get the same quantity. item_type_id, unit_id, u_val and
        // base_unit come from subqueries: unit_id is resolved from the unit name through
        // units.name. The base_unit subquery uses {0} unquoted, so item_id must be numeric text
        // there.
        string str = string.Format(@"insert into items_temp(item_id,item_type_id,qty,qty_t,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}'

,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},
{10},'{11}')"
            , val);

        result = db.excute_query_update_del(str);

        return result;
    }

    /// <summary>
    /// Uses the same value mapping as insert_row. The row is matched on no_ = Keys["id"] ({16})
    /// plus session_id and user_id, so only this session's scratch rows can change. curr_id is
    /// reset to 0.
    /// </summary>
    private int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null
            || NewValues["qty"] == null)
            return 0;
        int result;
        DB.fun db = define_db();

        object[] val = {    NewValues["item_id"]
                        , sql_text(NewValues["unit_id"])
                        , Math.Abs( double.Parse(NewValues["qty"].ToString()))
                        ,2
                        , sql_text(NewValues["remark"])
                        ,1
                        ,22
                        , comp_id
                        ,1
                        ,1
                        ,user_id
                        ,Session["session_id"]
                        ,0
                        ,"-"
                        ,"-"
                        ,"-"
             
            , Keys["id"]
                        };
        string str = string.Format(
          @"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),
unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},

remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')

)
,curr_id={12}

,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};"
          , val);



        result = db.excute_query_update_del(str);


        return result;
    }

    /// <summary>
    /// Returns 0 when Keys["id"] is null. Otherwise it deletes the scratch row whose no_ equals the
    /// "id" entry of the values passed in, limited to this session and user.
    /// </summary>
    private int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null)
            return 0;
        int result;
        DB.fun db = define_db();
        object[] val = { "0"
            ,1
            ,22
            , comp_id
                        , 1
                        ,1
                        ,0
                        ,0
                        ,0
                        ,0
                        ,user_id
                        , Session["session_id"]
                        ,NewValues["id"]
                        };
        string str = string.Format(
            @"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};"

          , val);


        result = db.excute_query_update_del(str);

        return result;
    }


    /// <summary>
    /// Rebinding makes the grid re-read items_temp, so totals and rows reflect the last write.
    /// </summary>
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
    /// Depth-first search. parent.FindControl covers the parent's naming container, then each child
    /// subtree is searched in order, and the first match is returned. The result is null when
    /// nothing matches.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control result = parent.FindControl(id);
        if (result == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                result = FindControlDeep(parent.Controls[i], id);
                if (result != null)
                {
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Walks fixed control ids inside add_account. Each lookup uses `as`, so a missing control
    /// gives null and the next member access throws. It stores comp_id under cpVal, opens the popup
    /// with the typed text as the name, and focuses the parent combo. Empty text does nothing.
    /// </summary>
    private void add_account_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0)
            return;
        ASPxCallbackPanel callbackPanel = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl popup = callbackPanel.FindControl("ASPxPopupControl2") as ASPxPopupControl;

        ASPxPanel panel = popup.FindControl("ASPxPanel1") as ASPxPanel;

        ASPxTextBox acc_name_add = panel.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_add = panel.FindControl("acc_parent_add") as ASPxComboBox;

        ASPxHiddenField hf_comp_id = panel.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);
        popup.ShowOnPageLoad = true;
        acc_name_add.Text = doc_ref_no_add;
        acc_parent_add.Focus();
    }

    /// <summary>
    /// Same walk as add_account_screen, but inside add_item. It is reached from the callback when
    /// typed text is not numeric and check_item_exist returns 0.
    /// </summary>
    private void add_item_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0)
            return;
        ASPxCallbackPanel callbackPanel = add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl popup = callbackPanel.FindControl("ASPxPopupControl2") as ASPxPopupControl;

        ASPxPanel panel = popup.FindControl("ASPxPanel1") as ASPxPanel;

        ASPxTextBox acc_name_add = panel.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_add = panel.FindControl("acc_parent_add") as ASPxComboBox;

        ASPxHiddenField hf_comp_id = panel.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);
        popup.ShowOnPageLoad = true;
        acc_name_add.Text = doc_ref_no_add;
        acc_parent_add.Focus();
    }

    protected void ASPxGridView1_RowDeleted(object sender, ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }

    /// <summary>
    /// Tr_type missing or "1" retitles the form and customer caption; any other value is
    /// overwritten with 3.
    /// </summary>
    private void update_title()
    {
        if (Session["tr_type"] == null || Session["tr_type"].ToString() == "1")
        {
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة بيع";
            ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "العميل";
        }
        else Session["tr_type"]=3;
    }


    private void update_doc_total(bool new_p_id)
    {

        DB.fun db = define_db();
      
       
    }

    /// <summary>
    /// A failed license check redirects to the contact page. An empty grid returns without setting
    /// cp_bill_succ or cp_error, so the client gets no result flag.
    /// </summary>
    private void bill_save()
    {
        DB.fun db = define_db();
        if (!db.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0)
            return;
        bool isNew = hf_opt.Get("cbVal").ToString() == "1";
        // Indices used below: 0 tr_id, 1 absolute amount sum, 2 remarks, 3 doc_ref_no, 4 date
        // text, 6 to_br_name, 8 session, 9 and 11 user, 10 comp, 12 tr_type, 17 curr_id 0, 18
        // br_name, 20 bill_no 0, 21 document id.
        object[] val = {
                tr_id.Text
                ,GetTotalSummaryValue1()
                , remarks.Text
    			,doc_ref_no.Text
    			,date_.Text
                ,0 
    			,Convert.ToString(to_br_name.Value)
                ,"0"
                ,Session["session_id"]
                ,user_id
                ,comp_id
                ,user_id
                ,Session["tr_type"]
               , Math.Abs(double.Parse(GetTotalSummaryValue2().ToString()))
                ,0
                ,0
                ,0
                ,0 //17 curr_id
                ,Convert.ToString(br_name.Value) //18 br id
                ,0
                ,0 // 20 bill_no
                ,Session["move_tr_id"]//21
      };
        int result = 0;
        // Update only when the form is marked as a stored document (cbVal "2") and move_tr_id
        // names it; anything else inserts a new bills row.
        if ( hf_opt.Get("cbVal").ToString() == "2" && Session["move_tr_id"] != null && Session["move_tr_id"].ToString() != "")
        {

            // The ? markers are bound in order: date←4, amount←1, to_br_id←6, bill_no2←3,
            // remarks←2, curr_id←17, br_id←18, bill_no←20, user_id←11, id←21.
            string str = @"update bills set date_=date(?)
,amount=?,cus_id=0,tran_status=2,to_br_id=?,
bill_no2=?,remarks=?,curr_id=?,br_id=?,
bill_no=? ,user_id=?
where id=?";

         
            // Stored lines are deleted and then re-inserted from items_temp, so the edited grid
            // replaces the document's lines wholesale.
            string str_remove =
                           "delete from bill_transactions where bill_id=?";

            string str2_2 = "";
            // When tr_type is not "3" the insert text stays empty; reset_fields always sets 3, so
            // it is normally filled.
            if (Session["tr_type"].ToString() == "3")
            str2_2 = @"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select ?,item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id=? and user_id=? ";
          
            // The order matters: the header update comes first, then the delete, then the insert.
            // Deleting after the insert would wipe the fresh lines.
            result = db.ExecuteTransaction(new object[] { new DB.fun.sql_p(str, val[4], val[1], val[6], val[3], val[2], val[17], val[18], val[20], val[11], val[21]),
                new DB.fun.sql_p(str_remove, val[21]), new DB.fun.sql_p(str2_2, val[21], val[8], val[9]) });


        }
        else
        {
            // New id = max(id)+1 across all bills of every company, e.g. 120 gives 121; an empty
            // table gives 1.
            val[21] =  db.excute_query(  "select COALESCE(max(id),0) +1  from bills ");
              
            // Bound in order: id←21, tr_type←12, date←4, amount←1, to_br_id←6, bill_no2←3,
            // remarks←2, curr_id←17, br_id←18, bill_no←20, comp_id←10, user_id←11. tran_status is
            // fixed at '2' and bill_type at 0.
            string str = @"insert into bills(id,tr_type,date_,amount,tran_status,
to_br_id,bill_type,bill_no2,remarks,curr_id,br_id,bill_no,comp_id,user_id) 
values(?,?,date(?),?
,'2',?,0,?,?,?,?,
?,?,?)";
          
            string str2_2 = "";
            // Here {21}, {8} and {9} are formatted into the text. The transaction array therefore
            // mixes a bound sql_p statement with a plain string.
            if (Session["tr_type"].ToString() == "3")
            str2_2 = string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", val);
       
            result = db.ExecuteTransaction(new object[] { new DB.fun.sql_p(str, val[21], val[12], val[4], val[1], val[6], val[3], val[2], val[17], val[18], val[20], val[10], val[11]), str2_2 });



        }
        // On success the client gets cp_bill_succ, and the form restarts as a new document: new
        // number, empty items_temp and a rebound grid. Balances are then refreshed. A result of 0
        // or less sets cp_error.
        if (result > 0)
        {

            ASPxCallbackPanel1.JSProperties["cp_bill_succ"] = true;
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();

            get_user_info();
            item_qty_thread();
           
        }
        else
            ASPxCallbackPanel1.JSProperties["cp_error"] = true;

        // The prevPage redirect runs after both success and failure.
        if (Context.Items["prevPage"] != null)
            ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());
    }

    /// <summary>
    /// Uses the same license and empty-grid guards as bill_save. Lines are deleted before the
    /// header because their subquery selects through bills; once the header is gone it would match
    /// nothing. Both statements require the same id, comp_id, tr_type and check_user(r_user_id,
    /// user).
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
        // Only indices 0, 6, 9 and 10 are bound into the statements below.
        object[] val = {
                tr_id.Text
                ,GetTotalSummaryValue()
                , remarks.Text
    			,doc_ref_no.Text
    			,date_.Text
                ,"-3"
                ,Session["tr_type"]
                ,-1
                ,Session["session_id"]
                ,user_id
                ,comp_id
      };

        string str =
                        @"delete from bill_transactions 
where bill_id in (select id from bills where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?))
";

        string str_head = @"delete from bills 
where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?)
";

        int result =
            db.ExecuteTransaction(new object[] { new DB.fun.sql_p(str, val[0], val[10], val[6], val[9]), new DB.fun.sql_p(str_head, val[0], val[10], val[6], val[9]) });

        if (result > 0)
        {

            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();

        }





    }



    private void restore_fund_name()
    {

        if (hf.Contains("cbVal")) hf.Get("cbVal");



    }

    /// <summary>
    /// An empty parameter does nothing. "-200" shows the stored-document buttons, "-300" refreshes
    /// state while keeping values, "1" saves and "-1" deletes. "2", "3" and "4" go through
    /// update_doc_total; "4" also takes a fresh number. "5" prints and "7" reloads the target list.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        restore_fund_name();

        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString().Equals("-200"))
            {
                hide_controls(true);
                return;
            }
            else if (e.Parameter.ToString().Equals("-300"))
            {
                reset_fields(false);
                return;
            }
            else if (e.Parameter.ToString().Equals("1"))
            {
                bill_save();
                return;
            }
            else if (e.Parameter.ToString().Equals("-1"))
            {
                bill_delete();
                return;
            }
            else if (e.Parameter.ToString().Equals("2"))
            {
                update_doc_total(false);
                return;
            }
            else if (e.Parameter.ToString().Equals("3"))
            {
                // Callback "3" stops early when the cbVal entry is null.
                if (hf.Get("cbVal") == null)
                {
                    return;
                }
                update_doc_total(false);
                return;
            }
            else if (e.Parameter.ToString().Equals("4"))
            {
                set_doc_no(true);
                update_doc_total(true);
                return;
            }
           
            else if (e.Parameter.ToString().Equals("5"))
            {
                // print_move.aspx reads the document from move_tr_id; the client performs the
                // redirect when it sees cp_redirect.
                Session["move_tr_id"] = tr_id.Text;
                Session["tr_type"] = 3;
                ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
                ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_move.aspx";
                return;
            }

            else if (e.Parameter.ToString().Equals("7"))
            {
                // The target list is rebound and its first entry selected, then balances are
                // recomputed for the current br_name.
                to_br_name.DataBind();
                if (to_br_name.Items.Count > 0) to_br_name.SelectedIndex = 0;
                item_qty_thread();
                return;

            }
            else if (!is_number(e.Parameter.ToString())
              && check_item_exist(e.Parameter.ToString(), comp_id) == 0)
            {
                // Only non-numeric text with no matching item opens the add-item popup. Numeric
                // parameters not matched above fall through with no action.
                add_item_screen(e.Parameter.ToString());

            }
        }
    }


    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }


    /// <summary>
    /// Cancels the pending grid operation and closes its edit form.
    /// </summary>
    protected void CancelEditing(CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }

    /// <summary>
    /// Deletions are applied first, even when errors exist. If RowValidating flagged cpHasErrors,
    /// inserts and updates are skipped and e.Handled stays false. Otherwise inserts then updates go
    /// to items_temp, and e.Handled = true keeps the grid from running its own data-source
    /// commands.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        restore_fund_name();

        DB.fun db = define_db();
        ASPxGridView gridView = sender as ASPxGridView;


        foreach (var values in e.DeleteValues)
            delete_row(values.Values, values.Keys);

        // The (bool) cast throws if cpHasErrors holds anything other than a bool.
        if (gridView.JSProperties.ContainsKey("cpHasErrors") && (bool)gridView.JSProperties["cpHasErrors"])
        {
            e.Handled = false;
            return;
        }

        foreach (var values in e.InsertValues)
            insert_row(values.NewValues);

        foreach (var values in e.UpdateValues)
            update_row(values.NewValues, values.Keys);

        e.Handled = true;

       
        get_user_info();
    }

 


    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
      
    }

    protected void OnInit_unit(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Null or non-integer values are ignored; an integer value rebinds the combo from its
    /// configured source.
    /// </summary>
    protected void OnItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {
        int value = 0;
        if (e.Value == null || !int.TryParse(e.Value.ToString(), out value))
            return;
        ASPxComboBox comboBox = source as ASPxComboBox;
        comboBox.DataBind();
    }



    /// <summary>
    /// Has two modes. A numeric cbVal in h_item_id loads that item's units into the combo.
    /// Otherwise a cpVal like "-1|57|abc" (split into "-1", "57", "abc") asks for a price: "57" and
    /// "abc" go to get_item_price, and the result returns as cpPrice.
    /// </summary>
    protected void OnItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
       
        ASPxComboBox names = source as ASPxComboBox;

        int item_id = GetCurrentItemId();

        string param = GetCurrentParam();

        if (item_id != -1)
        {
            // After this reset GetCurrentItemId yields -1, so the next request cannot reuse this
            // item id.
            h_item_id.Set("cbVal", "-1");
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = item_id.ToString();
            names.DataSource = SqlDataSource_units;
            names.DataBind();
        }
        else if (param.Length > 0 && param.Contains("|"))
        {
           
            string [] parms = param.Split('|');
            if (parms[0] == "-1" && parms.Length > 2)
            {
                DB.fun db = define_db();
                // r_tr_id is forced to "0" before the lookup, and Session["tr_type"] must parse as
                // an int.
                Session["r_tr_id"] = "0";
                double cost_price = db.get_item_price(parms[1], "0", int.Parse(Session["tr_type"].ToString()), false
                            , Session["r_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), parms[2]);
                // cpQty is always sent as 10.
                double qty = 10;
                names.JSProperties["cpPrice"] = cost_price;
                names.JSProperties["cpQty"] = qty;
            }
        }
    }

    /// <summary>
    /// Returns -1 when cbVal is absent or not numeric; the caller treats -1 as "no item selected".
    /// </summary>
    int GetCurrentItemId()
    {
        object fieldValue = null;
        if (h_item_id.TryGet("cbVal", out fieldValue))
        {
            if (is_number(fieldValue.ToString()))
                return Convert.ToInt32(fieldValue);
            else
                return -1;
            
        }
        return -1;
    }

    /// <summary>
    /// Returns "" when cpVal is absent, which skips the price branch of the caller.
    /// </summary>
    string GetCurrentParam()
    {
        object fieldValue = null;
        if (hf.TryGet("cpVal", out fieldValue))
        {
            return fieldValue.ToString();

        }
        return "";
    }

    /// <summary>
    /// New grid rows start with the user's br_id from the session.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["br_id"] = br_id;
       
    }

    /// <summary>
    /// A single-row update writes straight to items_temp through update_row.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
    {

        update_row(e.NewValues, e.Keys);


    }




    /// <summary>
    /// Any of item_id, unit_id or qty left null gets "*Required", and validation stops there. A
    /// non-numeric item_id gets a "Not found" error plus client flags. cpHasErrors makes
    /// BatchUpdate skip inserts and updates, and cpCusName carries the typed text for the add
    /// popup.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        DB.fun db = define_db();
        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");

        bool hasRequired = true;
        foreach (GridViewColumn column in ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = column as GridViewDataColumn;
            if (dataColumn == null || !col_names.Contains(dataColumn.FieldName)) continue;
            if (e.NewValues[dataColumn.FieldName] == null )
            {
                e.Errors[dataColumn] = "*Required";
                hasRequired = false;
            }
        }
        if (!hasRequired)
            return;



        if (e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null) return;

        if (!is_number(e.NewValues["item_id"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();
        }
    }
    /// <summary>
    /// Keeps the first error recorded for a column; later messages for it are dropped.
    /// </summary>
    void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }
    protected void ASPxGridView1_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values, e.Keys);
    }
    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {


    }

    /// <summary>
    /// Net = base + |tax| − round(discount), where base = amount − |tax| when the tax sum is
    /// negative, else amount. With amount 100, tax −15 and discount 4.6: 85 + 15 − 5 = 95. With
    /// amount 100, tax 15 and discount 0: 115.
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {
        string amount = GetTotalSummaryValue1().ToString();
        string tax_value = GetTotalSummaryValue2().ToString();
        string discount_value = GetTotalSummaryValue3().ToString();
      
         return ((double.Parse(tax_value) < 0 ? double.Parse(amount) - Math.Abs(double.Parse(tax_value)) : double.Parse(amount))
                + Math.Abs(double.Parse(tax_value))
                - Math.Round(double.Parse(discount_value)));
            
    }


    /// <summary>
    /// Builds multi-line text from resource labels. The amount, tax and discount lines are omitted
    /// when their value prints as "0"; the net line, computed as in GetTotalSummaryValue_total, is
    /// always added. For amount 100 and tax 15, the net shown is 115.
    /// </summary>
    protected object GetTotalSummaryValue()
    {

        object total = Resources.Resource.total;
        string amount = GetTotalSummaryValue1().ToString();
        string tax_value = GetTotalSummaryValue2().ToString();
        string discount_value = GetTotalSummaryValue3().ToString();
        if (amount != "0")
            total += "= " + ((double.Parse(tax_value) < 0 ? double.Parse(amount) - Math.Abs(double.Parse(tax_value)) : double.Parse(amount)));
        if (tax_value != "0")
            total += "\n" + Resources.Resource.tax + "=   " + Math.Abs(double.Parse(tax_value));

       
        if (discount_value != "0")
            total += "\n" + Resources.Resource.discount + "   =  " + Math.Round(double.Parse(discount_value));
        total += "\n" + Resources.Resource.net + "  =  " + ((double.Parse(tax_value) < 0 ? double.Parse(amount) - Math.Abs(double.Parse(tax_value)) : double.Parse(amount))
                + Math.Abs(double.Parse(tax_value))
                - Math.Round(double.Parse(discount_value)));
        return total;
    }
    /// <summary>
    /// First throws InvalidOperationException when no summary has the tag C1_Sum; the returned
    /// value is made absolute.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
    }
    /// <summary>
    /// The sign is kept, because a negative tax sum changes the base in both total methods.
    /// </summary>
    protected object GetTotalSummaryValue2()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
        return double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString());
    }
    protected object GetTotalSummaryValue3()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C3_Sum");
        return     Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
    }
  
    /// <summary>
    /// Hides the add button on the server while the grid is in edit mode.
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
        bool isNewVisible = ASPxGridView1.IsNewRowEditing;
    }



    /// <summary>
    /// The amount box must equal the full summary text from GetTotalSummaryValue; on a mismatch
    /// that text becomes the error, prefixed with "*".
    /// </summary>
    protected void amount_Validation(object sender, ValidationEventArgs e)
    {
        string value = GetTotalSummaryValue().ToString();

        if (value.Length == 0)
        {
            e.IsValid = true;
            return;
        }
        if (!amount.Text.Equals(value))
        {
            e.IsValid = false;
            e.ErrorText = "*"+value;
            return;
        }
        else
        {
            e.IsValid = true;
            if (amount.Text.Length == 0)
                amount.Text = value;
        }

    }

    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }

    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Only the fund_name item is touched: its hyperlink shows the bound value and gets an empty
    /// NavigateUrl. A null bound value makes ToString throw.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {
            ASPxHyperLink hlink = e.LayoutItem.GetNestedControl() as ASPxHyperLink;
            hlink.Text = e.NestedControlValue.ToString();
            hlink.NavigateUrl = "";

        }
    }

    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {

    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

    }
    /// <summary>
    /// Price, qty and total cells are displayed through format_number; other columns keep their
    /// default text.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" || e.Column.FieldName == "item_total")
            e.DisplayText = format_number(e.Value);
    }
}
