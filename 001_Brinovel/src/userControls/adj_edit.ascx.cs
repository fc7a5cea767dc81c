/*
 * Edits one bill and its item lines. The lines are staged in items_temp, keyed by the current
 * session id and user, edited through a batch grid, and then copied into bills and
 * bill_transactions when saved. On the first load, Page_Load reads the company, user and branch
 * from the session. It then either rebuilds the staging rows from a saved bill (when
 * Session["adj_tr_id"] is set) or clears them for a blank document. Grid edits write straight to
 * items_temp. The callback panel dispatches save, delete, print and refresh commands by a
 * parameter string. Session keys adj_tr_id, tr_type and session_id are the shared state. Item
 * balances are recomputed on a background thread after loads, saves and batch edits.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using DevExpress.Data;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.Web.Data;
public partial class userControls_adj_edit : mohaseb.ControlBase
{
    /// <summary>
    /// Placeholder defaults only; get_user_info overwrites all three from the session on every
    /// Page_Load and again in BatchUpdate.
    /// </summary>
    string comp_id="0";
    string user_id="1";
    string br_id = "0";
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
    /// Field names that must be non-null for a grid row; RowValidating clears and refills this list
    /// on each call.
    /// </summary>
    List<string> col_names = new List<string>();

    /// <summary>
    /// reset_sessions_info comes from the base class. The three ToString calls throw if any of the
    /// session keys is missing, so those keys must be set before this control loads.
    /// </summary>
    private void get_user_info()
    {
       reset_sessions_info();
       comp_id = Session["comp_id"].ToString();
       user_id = Session["user_id"].ToString();
       br_id = Session["br_id"].ToString();
    }
    /// <summary>
    /// Runs on every request, including callbacks, so identity and permission 7 are rechecked each
    /// time; the document setup inside only runs on the first GET.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
         get_user_info();
        VerifyPermission(7);
        if (!IsPostBack)
        {           
            get_user_info();
            VerifyPermission(7);
            // An "id" query value empties the stored document id, which makes the check below fail
            // and sends the page into the blank-document branch.
            if (Request.QueryString["id"] != null)
            {
                 Session["adj_tr_id"] ="";
                 Session["tr_type"] = 4;
                }        
            // Existing document: its saved lines are copied into staging first, so the grid shows
            // them. The data source parameters let the form layout bind the saved header, and
            // reset_fields(false) keeps those values while showing edit buttons.
            if (Session["adj_tr_id"] != null && Session["adj_tr_id"].ToString().Length > 0)
            {               
                tr_id.Text = Session["adj_tr_id"].ToString();                
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);                
                SqlDataSource1.SelectParameters["tr_id"].DefaultValue = Session["adj_tr_id"].ToString();
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
                ASPxFormLayout1.DataBind();
                reset_fields(false);
            }
            else
            {
                // New document: tr_type is fixed at 4 and any staged rows left from this session
                // are removed before binding.
                Session["tr_type"] = 4;
                reset_table();
                ASPxFormLayout1.DataBind();
                reset_fields(true);                
            }
          // Started after either branch so the balance stored in Session["item_balance"] reflects
          // the document just loaded.
          item_qty_thread();
        }

    }
    /// <summary>
    /// Gives the unit_id combo column its data source during Init, before the grid binds or
    /// processes edits.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        ((GridViewDataComboBoxColumn)ASPxGridView1.Columns["unit_id"]).PropertiesComboBox.DataSource = SqlDataSource_units;
    }
    /// <summary>
    /// The thread is started and not joined, so the request can finish before update_item_qty does;
    /// its only output is Session["item_balance"].
    /// </summary>
    private void item_qty_thread()
    {
        System.Threading.ThreadStart t = new System.Threading.ThreadStart(update_item_qty);
        System.Threading.Thread thread = new System.Threading.Thread(t);
        thread.Start();
    }
    /// <summary>
    /// Rebuilds item calculations, then asks for balances for the current document id (0 when none,
    /// e.g. adj_tr_id "15" gives 15) and the branch chosen in br_name. br_name.Value must parse as
    /// an int. is_edit stays false.
    /// </summary>
    private void update_item_qty()
    {
        DB.fun dbo = define_db();
        dbo.recreate_items_calc();
        int sal_id = 0;
        bool is_edit = false;

        if(Session["adj_tr_id"] != null && Session["adj_tr_id"].ToString()!="")
            sal_id = int.Parse(Session["adj_tr_id"].ToString());
        Session["item_balance"] = dbo.update_item_qty_balance(sal_id, 0, int.Parse(br_name.Value.ToString()), 1, false, is_edit, Session["user_id"].ToString(), Session["session_id"].ToString());
    }
    /// <summary>
    /// b is true when an existing document is shown. The unconditional visibility settings at the
    /// top are then replaced by the permission flags (pageEdit, pageDelete, pageView, or pageAdd
    /// for a new document). hf_opt cbVal becomes "2" for existing and "1" for new; bill_save reads
    /// it to choose update or insert.
    /// </summary>
    public void hide_controls(bool b)
    {        
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_print.ClientVisible = b;
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior= false;
        if(b)
            remarks.Focus();
        if (b) { 
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;
        }
        else
            btn_add.ClientVisible=pageAdd;
        if (!b)
        { hf_opt.Set("cbVal", "1"); }
       else
       {   hf_opt.Set("cbVal", "2"); }
    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
    /// becomes it''s. A null stays null, which string.Format writes as empty text.
    /// </summary>
    string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }
    /// <summary>
    /// Removes this session's staging rows for which check_user(user_id, current user) holds. It is
    /// called before loading or starting a document so old lines never mix in.
    /// </summary>
    void reset_table()
    {
        DB.fun dbo = define_db();
        string str = string.Format(@"delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]);
        dbo.excute_query_update_del(str);
    }
    /// <summary>
    /// Only builds the statement; update_row runs it after a row update succeeds. It fills remarks
    /// for this document's tr_p_temps row only where the remarks are still null or empty.
    /// </summary>
    string update_p_remarks()
    {
        string str = string.Format(@"update tr_p_temps set remarks='" + sql_text(remarks.Text) + "' where (remarks is null or remarks='') and user_id={0} and session_id='{1}' and p_id='" + sql_text(tr_id.Text) + "' "
            , user_id, Session["session_id"]);
        return str;
    }
    /// <summary>
    /// Rebuilds staging from saved lines. reset_table clears it first, then the delete and insert
    /// run in one transaction, so the grid never shows a half-copied bill.
    /// </summary>
    void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_)
    {
        //clear temp 
        reset_table();
        DB.fun dbo = define_db();
        
        // Placeholders {1} and {2} are the session id and user id; the tr_id_ argument at {0} is
        // not referenced in this text.
        string str1str
            = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) "
, tr_id_,session_id, user_id_);
         //items
        string str2 = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,'{2}','{3}'
             from bill_transactions 
where bill_id={0}  "
            , tr_id_,comp_id_,session_id, user_id_);

        dbo.ExecuteTransaction(new string[] { str1str,str2 });
        // Logs the exact SQL text that was just run.
        dbo.insert_log("query=" + str1str + "\n" + str2);
    }

    /// <summary>
    /// With isNew true, clears the stored document id and staging, blanks the amount, remarks and
    /// id, and defaults the date to today and the branch to the user's branch. With false, the
    /// current field values are kept. Either way the buttons follow !isNew.
    /// </summary>
    void reset_fields(bool isNew)
    {
         if (isNew) { 
             //session values
             Session["adj_tr_id"] ="";
            //end of session values
            reset_table();
        }
        hide_controls(!isNew);
  
  
        DB.fun dbo = define_db();
        h_comp_id.Text = comp_id;

        if (isNew) { 
            date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;            
            amount.Text = "";
            remarks.Text = "";
            tr_id.Text = "" ;
            br_name.Value = br_name.Value == null ? br_id : br_name.Value;
        }
        
        // Puts the cursor on the reference number only when it is still empty.
        if (doc_ref_no.Text.ToString().Length == 0)
            doc_ref_no.Focus();

        // The braceless if covers the whole if/else below, so the document type is set only when
        // the radio list has no value yet. It comes from the "t" query value if present, otherwise
        // 1 with tr_type 4.
        if (ASPxRadioButtonList2.Value == null)
            if (Request.QueryString["t"] != null)
            {
                //adj
                ASPxRadioButtonList2.Value = int.Parse(Request.QueryString["t"]);
                // update_title is only reached on this query-string path.
                update_title();
            }
            else
            {
                ASPxRadioButtonList2.Value = 1;
                Session["tr_type"] = 4;
            }

        

        // Only a new document gets a freshly computed number; an existing one keeps its stored
        // numbers.
        if(isNew)
            set_doc_no(isNew);


    }
    /// <summary>
    /// The next number is the largest bill_no2 for this company and tr_type plus one, e.g. 41 gives
    /// "42". A null or empty result gives "1". doc_ref_no is always overwritten, but tr_id only
    /// when it is empty or force_update is true.
    /// </summary>
    void set_doc_no(bool force_update)
    {
        DB.fun dbo = define_db();
        // last doc_no.
        string doc_no = dbo.excute_query(string.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills where comp_id={0} and tr_type={1}", comp_id,Session["tr_type"].ToString()));
        doc_ref_no.Text = (doc_no != null && doc_no.Length!=0) ? doc_no : "1";
        if (tr_id.Text.Length == 0 || force_update)
        {
            // last no.
            tr_id.Text = (doc_no != null && doc_no.Length != 0) ? doc_no : "1";
        }
    }

    /// <summary>
    /// Returns 0 without writing if item, unit, quantity or price is missing; otherwise it returns
    /// the affected row count. Quantity and price are made positive (-3 becomes 3), and
    /// double.Parse throws on non-numeric text. The unit value is treated as a unit name and
    /// resolved through the units table.
    /// </summary>
    int insert_row(OrderedDictionary NewValues)
    {

        //check for required nulls
        if(NewValues["item_id"] == null || NewValues["unit_id"] == null 
            || NewValues["qty"] == null  || NewValues["item_price"] == null)
            return 0;

        DB.fun dbo = define_db();

        object[] x = new object[16];
        x[0] = sql_text(NewValues["item_id"]);
        x[1] = sql_text(NewValues["unit_id"]);
        x[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        x[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        x[4] = sql_text(NewValues["remark"]);
        x[6] = NewValues["item_total"];
        x[7] = comp_id;

        x[10] = user_id;
        x[11] = Session["session_id"];
        x[12] = 0;
        // Placeholders used are {0} item, {1} unit name, {2} quantity (written to qty, qty_t and
        // qty_pr), {3} entered price, {4} remark, {10} user, {11} session and {12} currency 0. The
        // stored price is whatever get_item_base_price returns for item, unit and entered price.
        string str = string.Format(@"insert into items_temp(item_id,item_type_id,qty,qty_t,price,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}',
get_item_base_price({0},'{1}',{3})
,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},
{10},'{11}')", x);
        
        return dbo.excute_query_update_del(str);

    }

    /// <summary>
    /// Same checks and conversions as insert_row, but it targets the staging row whose no_ equals
    /// the grid key, restricted to this session and user.
    /// </summary>
    int update_row(OrderedDictionary NewValues,OrderedDictionary Keys)
    {
        //check for required nulls
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null
            || NewValues["qty"] == null || NewValues["item_price"] == null)
            return 0;

          DB.fun dbo = define_db();
          object[] x = new object[17];
          x[0] = sql_text(NewValues["item_id"]);
          x[1] = sql_text(NewValues["unit_id"]);
          x[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
          x[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));           
          x[4] = sql_text(NewValues["remark"]);
          x[6] = NewValues["item_total"];
          x[7] = comp_id;
          
          x[10] = user_id;
          x[11] = Session["session_id"];
          x[12] = 0;
          x[16] = sql_text(Keys["id"]);
          string str = string.Format(@"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},
price=get_item_base_price({0},'{1}',{3})
,remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12}

,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};", x);
          // The remarks statement runs only when the row update changed something, so a missed key
          // leaves tr_p_temps untouched.
          string str2 = update_p_remarks();
          int affected_rows = dbo.excute_query_update_del(str);
          if (affected_rows > 0)
              dbo.excute_query_update_del(str2);
         return affected_rows;

    }

    /// <summary>
    /// Returns 0 when the grid key is missing. The row removed is matched on no_ using the "id"
    /// entry of the values dictionary, inside this session and user.
    /// </summary>
    int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {

        //check for required nulls
        if (Keys["id"] == null)
            return 0; 

          DB.fun dbo = define_db();
          object[] x = new object[13];
          x[10] = user_id;
          x[11] = Session["session_id"];
          x[12] = sql_text(NewValues["id"]);
          

          string str = string.Format(@"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};", x);
         return dbo.excute_query_update_del(str);

    }
    /// <summary>
    /// Rebinding makes the grid re-read staging through its data source, so direct SQL changes
    /// become visible.
    /// </summary>
    void refresh_gv()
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
    /// Depth-first search: it tries the direct FindControl first, then recurses into each child in
    /// order. The first match wins, and null comes back when nothing matches.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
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
    /// Does nothing for empty text. Otherwise it walks a fixed chain of named controls inside
    /// add_account, pre-fills the name with the typed text, passes the company id and opens the
    /// popup. Any missing control in that chain throws a NullReferenceException.
    /// </summary>
    void add_account_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0)
            return;     
        ASPxCallbackPanel account_cb = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl account_pop = account_cb.FindControl("ASPxPopupControl2") as ASPxPopupControl;


        ASPxPanel p1 = account_pop.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_add = p1.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_add = p1.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf_comp_id= p1.FindControl("hf_comp_id") as ASPxHiddenField;

        hf_comp_id.Set("cpVal", comp_id);       
        account_pop.ShowOnPageLoad=true;
        acc_name_add.Text = doc_ref_no_add;
        acc_parent_add.Focus();
    }

    /// <summary>
    /// Same steps as add_account_screen but inside add_item. The callback uses it when typed text
    /// is not a number and no matching item exists.
    /// </summary>
    void add_item_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0)
            return;
        ASPxCallbackPanel account_cb = add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl account_pop = account_cb.FindControl("ASPxPopupControl2") as ASPxPopupControl;


        ASPxPanel p1 = account_pop.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_add = p1.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_add = p1.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf_comp_id = p1.FindControl("hf_comp_id") as ASPxHiddenField;

        hf_comp_id.Set("cpVal", comp_id);
        account_pop.ShowOnPageLoad = true;
        acc_name_add.Text = doc_ref_no_add;
        acc_parent_add.Focus();

    }
    /// <summary>
    /// Re-reads staging so the removed line disappears from the grid.
    /// </summary>
    protected void ASPxGridView1_RowDeleted(object sender, ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }
    /// <summary>
    /// A null or "1" tr_type keeps the first pair of captions. Any other value is forced to 4 and
    /// gets the second pair, so tr_type is never left at another value after this runs.
    /// </summary>
    void update_title()
    {
        if (Session["tr_type"] == null || Session["tr_type"].ToString() == "1")
        {
           
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption ="فاتورة بيع";
            ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "العميل";
        }
        else
        {
            Session["tr_type"] = 4;            
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة شراء";
            ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "المورد";
        }

    }

    void update_doc_total(bool new_p_id)
    {
        DB.fun dbo = define_db();       
        
        
    }
    /// <summary>
    /// Stops with a redirect when the licence check fails, and does nothing when the grid has no
    /// rows. The total stored in amount is GetTotalSummaryValue_total, and the radio list value is
    /// stored as adj_id.
    /// </summary>
    void bill_save()
    {
         DB.fun dbo = define_db();
        bool lic = dbo.check_lisence();
        if (!lic){
             ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
             return;
        }
        if (ASPxGridView1.VisibleRowCount == 0)
            return;

        bool new_p_id = (hf_opt.Get("cbVal").ToString() == "1") ? true : false;

        // Placeholder map for the statements below: {1} total, {2} remarks, {3} reference, {4}
        // date text, {6} radio value, {8} session, {9}/{11} user, {10} company, {12} tr_type, {17}
        // currency 0, {18} branch, {20} bill_no 0, {21} bill id.
        object[] x = new object[30];
        x[0] = tr_id.Text;
        x[1] = GetTotalSummaryValue_total();
        x[2] = sql_text(remarks.Text);
        x[3] = sql_text(doc_ref_no.Text);
        // The editor's text goes straight into SQL date(), so its format must be one the database
        // accepts.
        x[4] = sql_text(date_.Text);                                  
           x[6] = int.Parse(ASPxRadioButtonList2.Value.ToString());           

            x[8] = Session["session_id"];
            x[9] = user_id;
            x[10] = comp_id;
            x[11] = user_id;
        x[12] = Session["tr_type"];            
           x[13] = Math.Abs(double.Parse( GetTotalSummaryValue2().ToString()));
        
        x[17] = 0;
         x[18]=br_name.Value;
            x[20] = 0;           
            int affected_rows = 0;

            // Update only when the form is in edit mode ("2") and a stored document id exists.
            // Otherwise a new bill is inserted, even if hf_opt says edit.
            if (hf_opt.Get("cbVal").ToString() == "2"
                        && Session["adj_tr_id"] != null && Session["adj_tr_id"].ToString() != "")
            {
                  // update
                x[21] = Session["adj_tr_id"];
                // Rewrites the header, deletes all old lines and re-inserts staging as the new
                // lines in one transaction. When tr_type is not "4", the third statement stays
                // empty, so the old lines are deleted and nothing replaces them.
                string str2 = string.Format(@"update bills set date_=date('{4}')
,amount={1},cus_id=0,tran_status=2,adj_id={6},
bill_no2='{3}',remarks='{2}',curr_id={17},br_id={18},
bill_no={20} ,user_id={11},comp_id={10}
where id={21}", x);
 string str4 = string.Format(@"delete from bill_transactions where bill_id={21}", x);
                string str5 = "";
                if (Session["tr_type"].ToString() == "4") { 
                string str6 = string.Format(
@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' "
    , x);
                str5 =str6;
                }

                    affected_rows = dbo.ExecuteTransaction(new string[] { str2
                , str4
                , str5
                });
            }
            else
            {
                // The new id is the current maximum id across all bills plus one; COALESCE makes
                // it 1 for an empty table.
                x[21] = dbo.excute_query("select COALESCE(max(id),0) +1  from bills ");
                string str2 = string.Format(@"insert into bills(id,tr_type,date_,amount,tran_status,
adj_id,bill_type,bill_no2,remarks,curr_id,br_id,bill_no,comp_id,user_id) 
values({21},{12},date('{4}'),{1}
,'2',{6},0,'{3}','{2}',{17},{18},
{20},{10},{9})"
                                  , x);
                
 string str5 = "";
                // Staged lines are copied with price stored as cost_price, only for tr_type "4",
                // and in the same transaction as the header insert.
                if (Session["tr_type"].ToString() == "4") { 
                string str6 = string.Format(
@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' "
    , x);str5=str6;}
                    affected_rows = dbo.ExecuteTransaction(new string[] { str2
                , str5
                });}

            

        // On success the client receives cp_bill_succ, the form resets to a new document, and
        // balances are recomputed. On failure only cp_error is sent and the form keeps its data.
        if (affected_rows > 0)
        {

            ASPxCallbackPanel1.JSProperties["cp_bill_succ"] = true;
            tr_id.Text = "";
                reset_fields(true);            
                refresh_gv();
                item_qty_thread();
            }
            else
            { ASPxCallbackPanel1.JSProperties["cp_error"] = true; }
           
        
        // A previous page stored in Context.Items sends the callback there after either outcome.
        if (Context.Items["prevPage"] != null)
            ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());
    }
    /// <summary>
    /// Same licence and empty-grid guards as bill_save. Lines are deleted before the header in one
    /// transaction. The header delete also requires this company, the current tr_type and
    /// check_user on r_user_id, so it may match nothing even after the lines are gone.
    /// </summary>
    void bill_delete()
    {
        DB.fun dbo = define_db();
        bool lic = dbo.check_lisence();
        if (!lic)
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0)
            return;

        
        object[] x = new object[11];
        x[0] = tr_id.Text;
        x[1] = GetTotalSummaryValue();
        x[2] = remarks.Text;
        x[3] = doc_ref_no.Text;
        x[4] = date_.Text;
        x[5] = "-3";
        x[6] = Session["tr_type"];
        x[8] = Session["session_id"];
        x[9] = user_id;
        x[10] = comp_id;


        string str3 = string.Format(@"delete from bill_transactions 
where bill_id={0}
", x);
        string str2 = string.Format(@"delete from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", x);
        int affected_rows = dbo.ExecuteTransaction(new string[] { 
            str3
            ,str2 
            
                });
        // Only a non-zero result resets the form to a blank document.
        if (affected_rows > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }
    }
    private void restore_fund_name()
    {

        if (hf.Contains("cbVal"))
        {
            hf.Get("cbVal");
        }

    }

    /// <summary>
    /// The client sends a command code. "-200" shows edit buttons, "-300" reapplies
    /// reset_fields(false), "1" saves, "-1" deletes, "2"/"3"/"4" recalculate ("4" also renumbers),
    /// "5" prints, and "7" refreshes balances. Other text opens the add-item screen when it is
    /// non-numeric and unknown. An empty parameter does nothing.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {

        

        restore_fund_name();

        if (e.Parameter.Length > 0) 
        {
            if (e.Parameter.ToString().Equals("-200"))
            {
                //load grid view
                hide_controls(true);               
                return;
            }
            else if (e.Parameter.ToString().Equals("-300"))
            {
                //btn new
                reset_fields(false);
                return;
            }
            else if (e.Parameter.ToString().Equals("1"))
            {
                //btn submit
                bill_save();
                return;
            }
            else if (e.Parameter.ToString().Equals("-1"))
            {
                //btn delete
                bill_delete();
                return;
            }
            else if (e.Parameter.ToString().Equals("2"))
            {
                //re-calculate
                update_doc_total(false);
                return;
            }
            else if (e.Parameter.ToString().Equals("3"))
            {
                //tax_type_changed
                if (hf.Get("cbVal") == null)
                {
                    return;
                }
                else
                {
                    update_doc_total(false);
                }
                return;
            }
            else if (e.Parameter.ToString().Equals("4"))
            {
                //tr type changed

                set_doc_no(true);
                update_doc_total(true);                
                return;
            }
            else if (e.Parameter.ToString().Equals("5"))
            {
                //print transaction independantly
                Session["adj_tr_id"] = tr_id.Text;
                Session["tr_type"] =4;
         
                ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
         ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_adj.aspx";
                return;
            }
            else if (e.Parameter.ToString().Equals("7"))
            {
                //update item qty
                item_qty_thread();
                return;
            }
            else if (!is_number(e.Parameter.ToString())
                && check_item_exist(e.Parameter.ToString(),comp_id)==0)
            {
                //new item
                add_item_screen(e.Parameter.ToString());
                 return;
            }

        }

         

    }
    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {

    }
    

    /// <summary>
    /// Cancels the pending grid operation and closes the edit form.
    /// </summary>
    protected void CancelEditing(System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }
    /// <summary>
    /// Deletes run first. If RowValidating has flagged cpHasErrors, the method stops there, so the
    /// deletes are already applied but no inserts or updates are. Return values are ignored, so
    /// rows skipped for missing values fail silently.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        
           get_user_info();
        restore_fund_name();  
DB.fun dbo = define_db();
            ASPxGridView gridView = sender as ASPxGridView;
            
            foreach (ASPxDataDeleteValues values in e.DeleteValues)
            {
                delete_row(values.Values, values.Keys);
            }
            //check err
            if(gridView.JSProperties.ContainsKey("cpHasErrors")
                && (bool)gridView.JSProperties["cpHasErrors"])
            {
                //cancel update
                e.Handled = true;
                return;
            }

            //continue
            foreach (ASPxDataInsertValues values in e.InsertValues)
            {
                insert_row(values.NewValues);
            }
            foreach (DevExpress.Web.Data.ASPxDataUpdateValues values in e.UpdateValues)
            {
                update_row(values.NewValues, values.Keys);
            }

          // Marking the event handled stops the grid from sending the batch to its own data
          // source, since staging was already written above.
          e.Handled = true;
          item_qty_thread();//refresh item qty
    }


    protected void OnInit_unit(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Rebinds the combo only when the requested value is an integer; any other value is ignored.
    /// </summary>
    protected void OnItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {
        if (e.Value == null || !int.TryParse(e.Value.ToString(), out int value))
            return;

        ASPxComboBox comboBox = source as ASPxComboBox;
        comboBox.DataBind();

    }
    /// <summary>
    /// There are two modes. A numeric id in h_item_id loads that item's units and resets h_item_id
    /// to "-1", so the next request falls through. Otherwise a cpVal such as "-1|25|3" (first part
    /// "-1", at least three parts) looks up a price for item "25" and sends it with quantity 1 to
    /// the client.
    /// </summary>
    protected void OnItemsRequestedByFilterCondition(object source,
        ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        ASPxComboBox comboBox = source as ASPxComboBox;
        int item_id = GetCurrentItemId();
        string param = GetCurrentParam();
        if (item_id != -1)
        {
            h_item_id.Set("cbVal", "-1");


            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = item_id.ToString();
            comboBox.DataSource = SqlDataSource_units;
            comboBox.DataBind();

            return;
        }
        else
        if (param.Length > 0)
        {

            if (param.Contains("|"))
            {
                string[] xx = param.Split('|');
                if (xx[0] == "-1" && xx.Length > 2)
                {
                    DB.fun db0 = define_db();
                    Session["r_tr_id"] = "0";
                    double item_price = db0.get_item_price(xx[1], "0", int.Parse(Session["tr_type"].ToString()), false, Session["r_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), xx[2]);
                    double item_qty = 1d;
                    comboBox.JSProperties["cpPrice"] = item_price;
                    comboBox.JSProperties["cpQty"] = item_qty;
                }
            }

        }
    }

    /// <summary>
    /// Returns -1 when the hidden field has no cbVal or it is not numeric, so -1 means no item
    /// selected.
    /// </summary>
    private int GetCurrentItemId()
    {
        object value = null;
        if (h_item_id.TryGet("cbVal", out value))
        {
            if (is_number(value.ToString())) {
                return Convert.ToInt32(value);
            }
            return -1;
        }
        return -1;
    }
    /// <summary>
    /// Empty text when cpVal is absent, which skips the price lookup.
    /// </summary>
    private string GetCurrentParam()
    {
        object value = null;
        if (hf.TryGet("cpVal", out value))
        {
            return value.ToString();
        }
        return "";
    }


    /// <summary>
    /// New grid rows start with the user's branch id.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["br_id"] = br_id;
    }

    /// <summary>
    /// Writes the edited row straight into staging using the same rules as the batch path.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
    {
        
        update_row(e.NewValues,e.Keys);
    }
    /// <summary>
    /// Every required column with a null value gets "*Required"; here isEmpty stays true only when
    /// nothing is missing. With all values present, a non-numeric item_id marks the column "Not
    /// found" and sets cpHasErrors for BatchUpdate, plus cpAddAccount and cpCusName carrying the
    /// typed text.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, ASPxDataValidationEventArgs e)
    {
        
        DB.fun dbo = define_db();
        
        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
        col_names.Add("item_price");
        bool isEmpty = true;
        foreach (GridViewColumn column in ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = column as GridViewDataColumn;
            if (dataColumn == null) continue;
            if (col_names.Contains(dataColumn.FieldName))
            if (e.NewValues[dataColumn.FieldName] == null)
            {
                e.Errors[dataColumn] = "*Required";
                isEmpty = false;
            }
        }
        if(!isEmpty)
            return;

        if( e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null)
            return;
        if (!is_number(e.NewValues["item_id"].ToString()))
        {
                e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() +  ":Not found";
            
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString(); 
        }
    }
    void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }
    
    protected void ASPxGridView1_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values,e.Keys);
    }
   
    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {
       
     
    }

    /// <summary>
    /// C1 and C3 are absolute, C2 keeps its sign. For C2 ≥ 0, the net is C1 + C2 − round(C3), e.g.
    /// 100 + 15 − 5 = 110 when C3 is 4.6. For C2 &lt; 0, the C2 terms cancel, so the net is C1 −
    /// round(C3). Math.Round rounds halves to even (2.5 gives 2).
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {
        string[] ar = new string[3];
        ar[0] = GetTotalSummaryValue1().ToString();
        ar[1] = GetTotalSummaryValue2().ToString();
        ar[2] = GetTotalSummaryValue3().ToString();

        return (double.Parse(ar[1]) >= 0 ? double.Parse(ar[0]) : (double.Parse(ar[0]) - Math.Abs(double.Parse(ar[1]))))                                         
                                         + Math.Abs(double.Parse(ar[1])) - Math.Round(double.Parse(ar[2]));
    }
    /// <summary>
    /// Builds display text with resource labels. The total, tax and discount lines appear only when
    /// their value text is not "0", and the net line is always added, using the same formula as
    /// GetTotalSummaryValue_total.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        object total_text= Resources.Resource.total;

        string[] ar = new string[3];
        ar[0] = GetTotalSummaryValue1().ToString();
        ar[1] = GetTotalSummaryValue2().ToString();
        ar[2] = GetTotalSummaryValue3().ToString();
        if (ar[0] != "0")
        total_text = total_text+ "= " + (double.Parse(ar[1]) >= 0 ? double.Parse(ar[0]) : (double.Parse(ar[0]) - Math.Abs(double.Parse(ar[1]))));
            

        if( ar[1] !="0")  
            total_text = total_text  + "\n" + Resources.Resource.tax+ "=   " + Math.Abs(double.Parse(ar[1]));

        if(ar[2]!="0")
        total_text = total_text + "\n" + Resources.Resource.discount + "   =  " + Math.Round(double.Parse(ar[2]));
        total_text = total_text + "\n" + Resources.Resource.net + "  =  "  + ((double.Parse(ar[1]) >= 0 ? double.Parse(ar[0]) : (double.Parse(ar[0]) - Math.Abs(double.Parse(ar[1]))))
            + Math.Abs(double.Parse(ar[1])) - Math.Round(double.Parse(ar[2])));
        return total_text;
    }
    /// <summary>
    /// First throws when no total summary item has the tag "C1_Sum", so the grid markup must define
    /// all three tags.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));

    }
    /// <summary>
    /// Kept signed because its sign selects the formula in the two total methods.
    /// </summary>
    protected object GetTotalSummaryValue2()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
        return double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString());
    }
    protected object GetTotalSummaryValue3()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C3_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
    }
    /// <summary>
    /// Hides the button while a grid row is being edited.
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
        if (ASPxGridView1.IsNewRowEditing)
        {

        }
    }
 
    /// <summary>
    /// The amount is valid only when it equals the whole summary text exactly. On a mismatch the
    /// expected text is shown as the error.
    /// </summary>
    protected void amount_Validation(object sender, ValidationEventArgs e)
    {
       string str= GetTotalSummaryValue().ToString();
        if (str.Length == 0)
        {
            e.IsValid = true;
            return;}
       if (!amount.Text.Equals(str))
       {
           e.IsValid = false;
           e.ErrorText = "*" + str;
       }else{
           e.IsValid = true;
           if(amount.Text.Length==0)
         amount.Text = str;}
    }
    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }

    
    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {
       
    }

    /// <summary>
    /// For the fund_name item, the hyperlink shows the bound value with an empty link. A null value
    /// or a non-hyperlink control throws here.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
        

        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {
            var hyperlink = e.LayoutItem.GetNestedControl() as ASPxHyperLink;            
                hyperlink.Text = e.NestedControlValue.ToString();
                hyperlink.NavigateUrl = "";           

            
        }
    }
    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {

    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
       
    }
    /// <summary>
    /// Price, quantity and line total are displayed through the base class format_number; other
    /// columns keep default text.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" || e.Column.FieldName == "item_total")
            e.DisplayText = format_number(e.Value);
           
    }
}
