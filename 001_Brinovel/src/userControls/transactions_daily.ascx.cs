/*
 * Runs a daily journal-entry editor in which lines are staged in a per-session table (tr_p_temps)
 * and then posted to the transactions table under bill_id -2. On first load an existing entry, if
 * named in Session["daily_tr_id"], is copied into staging; grid batch edits then insert, update
 * and delete staging rows keyed by session_id and user_id. The callback panel dispatches on a
 * string parameter to save, delete, refresh header values, print or open an add-account popup.
 * Saving requires the credit and debit totals to match to two decimals and a currency price to
 * exist for non-base currencies. The hidden field hf_opt ("1" new, "2" existing) decides whether
 * posted rows are replaced or only added.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using DevExpress.Web;
using System.Data.SqlClient;

public partial class userControls_transactions_daily : mohaseb.ControlBase
{
    /// <summary>
    /// Company, user and branch ids start with placeholder values; get_user_info overwrites all
    /// three from session state before any query uses them.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";
    private string br_id = "0";
    /// <summary>
    /// Customer lookup query for the account combo box. {0} is filled with comp_id; callers append
    /// a WHERE clause on the outer alias "a", whose columns are id, acc_id, doc_ref_no (the
    /// customer name), acc_parent (the parent account's name) and phone.
    /// </summary>
    private string sql_search = @"
        select a.id ,a.acc_id,a.doc_ref_no,a.acc_parent,a.phone
        from(
        select a.id,a.id_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name doc_ref_no,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0} 
      
        ) as a";
    /// <summary>
    /// Field names that row validation treats as required; it is cleared and refilled on each
    /// validation call.
    /// </summary>
    List<string> col_names = new List<string>();
    
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // Session values and permission 3 are checked on every request, postbacks and callbacks
        // included, before any control is touched.
        get_user_info();
        VerifyPermission(3);
        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission(3);
            if (Session["mobile"] != null)
                ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = FormLayoutAdaptivityMode.SingleColumnWindowLimit;
            // The grid's data source filters by company; on a new entry tr_id keeps its markup
            // default.
            SqlDataSource1.SelectParameters["comp_id"].DefaultValue = comp_id;
            
            // A non-empty Session["daily_tr_id"] means an existing entry is being opened: its
            // posted lines are copied into staging, then the form switches to edit mode.
            if (Session["daily_tr_id"] != null && Session["daily_tr_id"].ToString().Length > 0)
            {
                tr_id.Text = Session["daily_tr_id"].ToString();
                // Staging is filled before the layout binds so the grid shows the copied rows on
                // first render.
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);
                SqlDataSource1.SelectParameters["tr_id"].DefaultValue = Session["daily_tr_id"].ToString();
                ASPxFormLayout1.DataBind();
                reset_fields(false);
            }
            else
            {
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }
            refresh_gv();
            this.Page.Title = "قيد يومي";

        }
    }
    /// <summary>
    /// Refreshes session data through reset_sessions_info, then reads the company, user and branch
    /// ids; it throws if any of the three session keys is missing.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString(); 
    }  
    protected void Page_Init(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null stays null.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Sets the button set for a mode: b true means an existing entry, with edit, delete and print
    /// rights applied; b false means a new entry, where only add is shown and only if the user may
    /// add. It also records the mode in hf_opt cbVal ("1" new, "2" existing), which bill_save and
    /// print_bill read later.
    /// </summary>
    public void hide_controls(bool b)
    {
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_print.ClientVisible = b;
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;
        if (b)
            remarks.Focus();      
        if (b)
        {
            // These assignments override the defaults above, so the permission flags have the
            // final say over each button.
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;
        }
        else
            btn_add.ClientVisible = pageAdd;
        
        
        if(!b)
        hf_opt.Set("cbVal", "1");
        else
        hf_opt.Set("cbVal", "2");
    }
    /// <summary>
    /// Removes every staging row this user holds in the current session, so no leftover lines from
    /// an earlier entry join the next save.
    /// </summary>
    private void reset_table()
    {
        DB.fun db = define_db();
        String a1 = string.Format("delete from tr_p_temps where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]);
        db.excute_query_update_del(a1);        
    }
    /// <summary>
    /// Loads a posted entry into staging: clears the session's staging rows, removes any rows
    /// already staged for the p_id, then copies the p_id's lines with bill_id -2 from
    /// transactions_v, tagging each with this session and user. The two statements are passed
    /// together to ExecuteTransaction.
    /// </summary>
    private void get_temp_TRS(String session_id,String comp_id_,String user_id_,String tr_id_)
    {
        reset_table();
        DB.fun db = define_db();
        String q1 = string.Format(@"delete from tr_p_temps where p_id={0} and session_id='{1}' 
and check_user(user_id,{2}) ", tr_id_, session_id, user_id_);
        String q2=string.Format(@"
insert into tr_p_temps(p_id,p_amount,date_,p_date,p_remarks,p_ref_no 
             ,cus_id,t_cus_id,out,in_,curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id
             ,curr_price,p_curr_price,curr_mod ,param1,param2,session_id,user_id) 
             select  p_id,p_amount,date_,p_date,p_remarks,p_ref_no 
             ,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id
			 ,curr_price,p_curr_price,curr_mod ,param1,param2,'{2}','{3}' 
             from transactions_v
where bill_id=-2 and p_id={0} and comp_id='{1}' and check_user(r_user_id,'{3}')
 ",tr_id_, comp_id_,session_id,user_id_);
        db.ExecuteTransaction(new string[] { q1,q2});
    }
    /// <summary>
    /// Puts the header into new (isNew true) or edit mode. A new entry clears the session pointer
    /// and the staging rows, fills date and currency with defaults only when they are empty, and
    /// gets fresh numbers from set_doc_no.
    /// </summary>
    private void reset_fields(bool isNew)
    {
        if (isNew)
        {
            Session["daily_tr_id"] = "";
            reset_table();
        }
        // The mode is inverted because hide_controls takes "existing entry" as its flag.
        hide_controls(!isNew);
        DB.fun db = define_db();
        
       h_comp_id.Text = comp_id;
       if (isNew)
       {           
           // An existing date or currency choice is kept so the next entry reuses it; otherwise
           // today's date and currency 0 are used.
           date_.Value = (date_.Value == null) ? System.DateTime.Now.Date : date_.Value;
           curr.Value = (curr.Value == null) ? 0 : curr.Value;
           remarks.Text = "";
           tr_id.Text="";
                   
       }
       if (doc_ref_no.Text.ToString().Length == 0)
           doc_ref_no.Focus();
       if(isNew)
        set_doc_no(isNew);
    }

    /// <summary>
    /// Proposes the next reference number as the company's highest numeric p_ref_no among bill_id
    /// -2 rows plus one, e.g. 41 gives 42, or "1" when none exist. A new tr_id is taken from
    /// db.doc_tr_id2 only when the box is empty or force_update is set.
    /// </summary>
    private void set_doc_no(bool force_update)
    {
        DB.fun db = define_db();      
        String max_doc_ref_no = db.excute_query(String.Format("select max(COALESCE(p_ref_no,0)::numeric)+1  from transactions where comp_id={0} and bill_id=-2",comp_id));
        doc_ref_no.Text = (max_doc_ref_no != null && max_doc_ref_no.Length > 0) ? max_doc_ref_no : "1";
        if (tr_id.Text.Length == 0 || force_update)
        {
            String max_doc_no = db.doc_tr_id2;
            tr_id.Text = (max_doc_no != null && max_doc_no.Length > 0) ? max_doc_no : "1";
        }
    }
    
   
    /// <summary>
    /// Serves the account combo's filter: the typed text is quoted with sql_text and matched
    /// anywhere in phone, account number and name joined together, so "055" finds a phone starting
    /// 055 as well as any name containing it.
    /// </summary>
    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        ASPxComboBox comboBox = source as ASPxComboBox;
        DB.fun db = define_db();
        // Callbacks do not run the first-load branch, so session values are reloaded here before
        // comp_id is used.
        get_user_info();
        if (comp_id == null)
            return;
        string q1 =
            string.Format(sql_search+" where (a.phone||a.acc_id::text||a.doc_ref_no) like '%{1}%'",
                comp_id, sql_text(e.Filter));

            DataTable search_dt = db.Get_Data(q1);
             comboBox.DataSource = search_dt;
             comboBox.DataBind();
    }
    protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, ListEditItemRequestedByValueEventArgs e)
    {
        
    }    


/// <summary>
/// Adds one grid line to staging and returns the affected-row count, or 0 when the account or
/// currency is missing or both amounts are non-zero. A line carries a sign in in_ and a magnitude
/// in out: credit 0 and debit 250 give in_ "-1" and out 250; credit 80 gives in_ "1" and out 80.
/// </summary>
private int insert_row(OrderedDictionary NewValues)
    {

        
        // Missing amounts become 0 so the parsing below does not fail on null.
        if (NewValues["cr_amount"] == null)
            NewValues["cr_amount"] = 0;
        if (NewValues["db_amount"] == null)
            NewValues["db_amount"] = 0;
        if (NewValues["cus_name"] == null || (Math.Abs(Double.Parse(NewValues["cr_amount"].ToString())) > 0
            && Math.Abs(Double.Parse(NewValues["db_amount"].ToString())) > 0) || NewValues["curr_name"] == null)
            return 0;
        DB.fun db = define_db();
        
        // Positional values; only some indexes are passed below, in the order of the INSERT's
        // placeholders.
        object[] p1 = {
                       NewValues["cus_name"],date_.Text,
                      (NewValues["cr_amount"] == null || Math.Abs(Double.Parse(NewValues["cr_amount"].ToString()))==0) ? "-1" : "1",
                      Math.Abs(Double.Parse(NewValues["cr_amount"].ToString()))+Math.Abs(Double.Parse(NewValues["db_amount"].ToString())),
                      NewValues["remarks"] ?? "","-2",
                      br_id,comp_id,
                      NewValues["curr_name"],br_id,user_id,
                      Session["session_id"],curr.Value,
                      tr_id.Text,remarks.Text,doc_ref_no.Text
                     };
       
        
        // param2 is written as an empty string; the header currency, document id, header remarks
        // and reference number go into the p_ columns shared by every line of the entry.
        String q6 = @"insert into tr_p_temps(cus_id,date_,p_date,""in_"",out,remarks,bill_id,
            curr_id,user_id,session_id,param2,p_curr_id,p_id,p_remarks,p_ref_no)
            values(?,date(?),date(?),?,?,?,?
            ,?,?,?,''
            ,?,?,?,?)
 ";

       // The date is passed twice, for date_ and p_date.
       return db.excute_query_update_del(q6, p1[0], p1[1], p1[1], p1[2], p1[3], p1[4], p1[5], p1[8], p1[10], p1[11], p1[12], p1[13], p1[14], p1[15]);        
    }
    /// <summary>
    /// Rewrites one staging line with the same validation and sign/magnitude rule as insert_row.
    /// The row is found by Keys["id"] matched to no_, limited to this session and user, and the
    /// affected-row count is returned.
    /// </summary>
    private int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {

        
        if (NewValues["cr_amount"] == null)
            NewValues["cr_amount"] = 0;
        if (NewValues["db_amount"] == null)
            NewValues["db_amount"] = 0;
        if (NewValues["cus_name"] == null || (Math.Abs(Double.Parse(NewValues["cr_amount"].ToString())) > 0
            && Math.Abs(Double.Parse(NewValues["db_amount"].ToString())) > 0) || NewValues["curr_name"] == null)
            return 0;
        DB.fun db = define_db();
        
       
        object[] p1 = {
                       NewValues["cus_name"],date_.Text,
                      (Math.Abs(Double.Parse(NewValues["cr_amount"].ToString())) == 0 ) ? "-1" : "1",
                      Math.Abs(Double.Parse(NewValues["cr_amount"].ToString()))+Math.Abs(Double.Parse(NewValues["db_amount"].ToString())),
                      NewValues["remarks"] ?? "","-2",
                      br_id,comp_id,
                      NewValues["curr_name"].ToString(),br_id,user_id,
                      Session["session_id"],curr.Value,
                      tr_id.Text,remarks.Text,doc_ref_no.Text,Keys["id"]
                     };
       
        String q6 = @"update tr_p_temps set cus_id=?,
date_=date(?),""in_""=?,out=?,
remarks=?,bill_id=?
,curr_id=?,user_id=?,session_id=?
,p_date=date(?),p_curr_id=?,p_remarks=?
where no_=? and session_id=? and user_id=?;";

        // Index 1 (the date) is reused for p_date, and indexes 11 and 10 appear again for the
        // WHERE filters on session and user.
        return db.excute_query_update_del(q6, p1[0], p1[1], p1[2], p1[3], p1[4], p1[5], p1[8], p1[10], p1[11], p1[1], p1[12], p1[14], p1[16], p1[11], p1[10]);

        
    }
    /// <summary>
    /// Removes one staging line and returns the affected-row count, or 0 when the grid supplies no
    /// key. The DELETE takes no_ from NewValues["id"], and session and user from positions 11 and
    /// 10 of the array.
    /// </summary>
    private int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"]==null)
            return 0;
        DB.fun db = define_db();
        
         object[] p1 = {NewValues["cus_name"],date_.Text,
                      null,
                      Math.Abs(Double.Parse(NewValues["amount"].ToString())),
                      NewValues["remarks"],"-3",
                      br_id,comp_id,
                      NewValues["curr_name"],br_id,user_id,
                      Session["session_id"],
                        NewValues["id"]
                     };
         
         String q6 = string.Format(@"delete from  tr_p_temps  where no_='{12}' and session_id='{11}'
        and user_id={10};", p1);

         return db.excute_query_update_del(q6);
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
    /// Depth-first search: checks the direct naming container first, then recurses through each
    /// child in order, returning the first match or null.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control ctrl = parent.FindControl(id);

        if (ctrl == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                ctrl = FindControlDeep(parent.Controls[i], id);

                if (ctrl != null)
                {
                    break;
                }
            }
        }

        return ctrl;
    }
    /// <summary>
    /// Opens the add-account popup for a name the user typed that matched no account. The nested
    /// containers are walked by fixed ids, so the popup's markup must keep those ids; the company
    /// id goes into its hidden field and the typed name fills the name box.
    /// </summary>
    private void add_account_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0)
            return;
        ASPxCallbackPanel myControl = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl popup = myControl.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel pnl = popup.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox add_name = pnl.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox add_p = pnl.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf_comp_id = pnl.FindControl("hf_comp_id") as ASPxHiddenField;
       
        hf_comp_id.Set("cpVal", comp_id);
        popup.ShowOnPageLoad = true;
        add_name.Text = doc_ref_no_add;
        add_p.Focus();
    }

    /// <summary>
    /// For a non-base currency (value other than "0") it opens the currency-price popup, prefilled
    /// with the currency text and the entry date, so a rate can be added before saving.
    /// </summary>
    private void add_currency_price()
    {
        if (curr.Value.ToString() == "0")
            return;
        ASPxCallbackPanel myControl = add_curr_price.FindControl("ASPxCallbackPanel_add_curr") as ASPxCallbackPanel;
        ASPxPopupControl popup = myControl.FindControl("ASPxPopupControl_add_curr") as ASPxPopupControl;
        ASPxPanel pnl = popup.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox curr_add = pnl.FindControl("curr_name_") as ASPxTextBox;
        ASPxTextBox curr_add_date = pnl.FindControl("curr_price_date_") as ASPxTextBox;
        ASPxSpinEdit curr_add_val = pnl.FindControl("curr_price_value") as ASPxSpinEdit;
        ASPxHiddenField hf_comp_id = pnl.FindControl("hf_comp_id") as ASPxHiddenField;
       
        hf_comp_id.Set("cpVal", comp_id);
        popup.ShowOnPageLoad = true;
        curr_add.Text = curr.Text;
        curr_add_date.Text = date_.Text;
        curr_add_val.Focus();
    }
    
    
    
    protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }
    
    /// <summary>
    /// Copies the header date and currency onto every staging line of the current entry and zeroes
    /// the stored prices and mode. The grid is rebound only when at least one row changed.
    /// </summary>
    private void update_doc_total(bool new_p_id)
    {
        DB.fun db=define_db();                
        String q6="";
        if (!new_p_id)
            q6 = "update tr_p_temps set curr_price=0,p_date=date(?),date_=date(?),p_curr_id=?,p_curr_price=0,curr_mod=0   where p_id=? and session_id=? and user_id=?";

        if (db.excute_query_update_del(q6, date_.Text, date_.Text, curr.Value, tr_id.Text, Session["session_id"], user_id)>0)
            refresh_gv();
    }
    /// <summary>
    /// Posts the staged entry. It stops when the licence check fails (redirecting to the contact
    /// page), when the grid is empty, or, in new mode, when get_doc_tr_id_check returns a positive
    /// value for this reference number and id.
    /// </summary>
    private void bill_save(bool reset)
    {
        DB.fun db = define_db();
        if (!db.check_lisence())
        {
            DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0)
            return;
        if (hf_opt.Get("cbVal").ToString() == "1" && db.get_doc_tr_id_check(doc_ref_no.Text,-2,tr_id.Text,comp_id)>0)
            return;
        // Indexes used below: 0 entry id, 1 total, 2 remarks, 3 reference number, 4 date, 5 bill
        // type, 8 session, 9 user, 10 company, 11 recorded user.
        object[] p1 = {
                       (tr_id.Text),GetTotalSummaryValue(),
                      (remarks.Text),
                      (doc_ref_no.Text),
                      date_.Text,"-2",null,null,Session["session_id"],user_id,comp_id,user_id                      
                     };
        // For an existing entry, the recorded user is taken from the posted rows so editing does
        // not change who the entry is recorded under.
        if (hf_opt.Get("cbVal").ToString() == "2")
            p1[11] = db.excute_query("select distinct r_user_id from transactions where p_id=? and comp_id=? \r\n   and bill_id=-2 and p_id<>0", p1[0], p1[10]);
        // Stamps the header total, remarks, reference number, dates and bill type onto each staged
        // line of the entry before it is copied.
        DB.fun.sql_p q6 = new DB.fun.sql_p(@"update tr_p_temps set
p_amount=?,p_remarks=?,p_ref_no=?,p_date=date(?),date_=date(?),bill_id=?
where p_id=? and session_id=? and user_id=?
", p1[1], p1[2], p1[3], p1[4], p1[4], p1[5], p1[0], p1[8], p1[9]);
        
        // Clears the previously posted lines of this entry; the p_id<>0 guard keeps an id of 0
        // from matching anything.
        DB.fun.sql_p q7 = new DB.fun.sql_p(@"delete from transactions 
where p_id=? and comp_id=? and bill_id=-2 and p_id<>0 
", p1[0], p1[10]);

        // Copies staged lines into transactions; the two placeholders fill r_user_id and comp_id
        // as integers.
        DB.fun.sql_p q9 = new DB.fun.sql_p(
      @"insert into transactions(p_id,p_amount,p_remarks,p_ref_no
    ,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,date_,
    p_date,curr_price,p_curr_price,curr_mod ,param1,param2,user_id,r_user_id,comp_id)

    select p_id,p_amount,p_remarks,p_ref_no
,cus_id,t_cus_id,out,in_,curr_id,p_curr_id,bill_id,remarks,date_,p_date,curr_price,p_curr_price,
curr_mod ,param1,param2,user_id,?::integer,?::integer 
     from tr_p_temps where p_id=? and session_id=? and user_id=? "
        ,p1[11], p1[10], p1[0], p1[8], p1[9]);
        int q10 = 0;
        // The old rows are deleted only for an existing entry, so a new entry is inserted without
        // touching posted data.
        if (hf_opt.Get("cbVal").ToString() == "2")
            q10 = db.ExecuteTransaction(new object[] { q6, q7, q9 });
        else
            q10 = db.ExecuteTransaction(new object[] { q6, q9 });
        
        
        if (q10 > 0)
        {
            // With reset, the saved id is kept in Session["daily_p_tr_id"] for printing and the
            // form starts a new entry; without reset, the saved entry is reopened in edit mode
            // from staging.
            if (reset)
            {
                Session["daily_p_tr_id"] = p1[0];
                tr_id.Text = "";
                reset_fields(true);
            }
            else
            {
                Session["daily_tr_id"] = p1[0];
                tr_id.Text = Session["daily_tr_id"].ToString();
                ASPxFormLayout1.DataBind();
                reset_fields(false);
            }
            refresh_gv();
        }
        // The redirect to a previous page runs even when the save affected no rows.
        if (Context.Items["prevPage"] != null)
            DevExpress.Web.ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());


    }
    
    /// <summary>
    /// Deletes the posted lines of the current entry after the same licence and non-empty checks as
    /// saving, then starts a new entry when any row was removed. Staging rows are cleared by
    /// reset_fields, not by the DELETE here.
    /// </summary>
    private void bill_delete()
    {
        DB.fun db = define_db();
         if (!db.check_lisence())
         {
             DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
             return;
         }
        if (ASPxGridView1.VisibleRowCount == 0)
            return;
         object[] p1 = {
                       (tr_id.Text),GetTotalSummaryValue(),
                      (remarks.Text),
                      (doc_ref_no.Text),
                      date_.Text,"-3",null,null,Session["session_id"],user_id,comp_id
                     };
         
       

        
        DB.fun.sql_p q7 = new DB.fun.sql_p(@"delete from transactions 
where p_id=? and comp_id=? and bill_id=-2 and p_id<>0 
", p1[0], p1[10]);

      
        int  q10 = db.ExecuteTransaction(new object[] { q7 });
      

        if (q10 > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }

    }
    /// <summary>
    /// Dispatches client callbacks: "-200" shows edit-mode buttons, "-300" re-enters edit mode, "1"
    /// saves, "-1" deletes, "2" and "3" push header changes to staging, "5" and "13" save and
    /// print. Any other non-numeric text that matches no customer opens the add-account popup with
    /// that text.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        get_user_info();
        if (e.Parameter.Length>0)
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
            if (e.Parameter.ToString().Equals("1"))
            {
                // Both totals are rounded to two decimals before comparing, so 100.004 and 100.001
                // count as balanced.
                if (Math.Round(Double.Parse(GetTotalSummaryValue().ToString()),2) == Math.Round(Double.Parse(GetTotalSummaryValue1().ToString()),2))
                {
                    label_error.Text = "";
                    // A missing price for a non-base currency on the entry date stops the save and
                    // opens the price popup instead.
                    if (curr.Value.ToString() != "0" && check_curr_price_exist(curr.Value.ToString(), date_.Text.ToString())==0)
                    {
                        add_currency_price();
                        return;
                    }
                    bill_save(true);
                }
                else
                {
                    // The shown gap is the first total minus the second, e.g. 150 and 100 show 50.
                    label_error.Text = "* لم يتم الحفظ: القيد غير متزن:" + (Math.Round(Math.Round(Double.Parse(GetTotalSummaryValue().ToString()), 2) - Math.Round(Double.Parse(GetTotalSummaryValue1().ToString()), 2),2));
                    refresh_gv();
                    
                }
                return;
            }
            if (e.Parameter.ToString().Equals("-1"))
            {
                bill_delete();
                return;
            }            
            if (e.Parameter.ToString().Equals("2"))
            {
                update_doc_total(false);
                return;
            }
            if (e.Parameter.ToString().Equals("3"))
            {                
                // Parameter "3" only refreshes when the other hidden field holds a value.
                if (hf.Get("cbVal")==null)
                {                                      
                    return;
                }
                update_doc_total(false);
                return;
            }
            if (e.Parameter.ToString().Equals("5"))
            {
                print_bill();
                return;
            }
            if (e.Parameter.ToString().Equals("13"))
            {
                print_bill2();
                return;
            }
            if (!is_number(e.Parameter.ToString()) && check_cus_exist(e.Parameter.ToString(), comp_id)==0)
                add_account_screen(e.Parameter.ToString());                

        }        
    }

    /// <summary>
    /// Saves without resetting, then asks the client to open the print page. After a successful
    /// save the mode is "2", so the saved id is passed in Session["daily_p_tr_id"]; an unbalanced
    /// entry shows the gap and does not redirect.
    /// </summary>
    private void print_bill()
    {
        if (Math.Round(Double.Parse(GetTotalSummaryValue().ToString()), 2) == Math.Round(Double.Parse(GetTotalSummaryValue1().ToString()), 2))
        {
            label_error.Text = "";
            if (curr.Value.ToString() != "0" && check_curr_price_exist(curr.Value.ToString(), date_.Text.ToString()) == 0)
            {
                add_currency_price();
                return;
            }
            bill_save(false);
        }
        else
        {
            label_error.Text = "* لم يتم الحفظ: القيد غير متزن:" + (Math.Round(Math.Round(Double.Parse(GetTotalSummaryValue().ToString()), 2) - Math.Round(Double.Parse(GetTotalSummaryValue1().ToString()), 2), 2));
            refresh_gv();
            return;
        }
        if (hf_opt.Get("cbVal").ToString() == "2")
            Session["daily_p_tr_id"] = tr_id.Text;

        ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
        ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_daily.aspx";
    }
    /// <summary>
    /// Saves with reset, so a successful save stores the id in Session["daily_p_tr_id"] and clears
    /// the form, then redirects to the print page whenever that session value is set.
    /// </summary>
    private void print_bill2()
    {
        if (Math.Round(Double.Parse(GetTotalSummaryValue().ToString()), 2) == Math.Round(Double.Parse(GetTotalSummaryValue1().ToString()), 2))
        {
            label_error.Text = "";
            if (curr.Value.ToString() != "0" && check_curr_price_exist(curr.Value.ToString(), date_.Text.ToString()) == 0)
            {
                add_currency_price();
                return;
            }
            bill_save(true);
        }
        else
        {
            label_error.Text = "* لم يتم الحفظ: القيد غير متزن:" + (Math.Round(Math.Round(Double.Parse(GetTotalSummaryValue().ToString()), 2) - Math.Round(Double.Parse(GetTotalSummaryValue1().ToString()), 2), 2));
            refresh_gv();
            return;
        }
        if (Session["daily_p_tr_id"] == null)
            return;
        

        ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
        ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_daily.aspx";
    }
    
    protected void CancelEditing(System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }


    /// <summary>
    /// Applies a grid batch: deletes run first, then, unless validation flagged errors through
    /// cpHasErrors, inserts and updates. Each row goes straight to staging, and setting Handled
    /// stops the grid from writing through its own data source.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e)
    {
        get_user_info();
        DB.fun db = define_db();
        ASPxGridView gridView = sender as ASPxGridView;

        foreach (var args in e.DeleteValues)
            delete_row(args.Values, args.Keys);

        if (gridView.JSProperties.ContainsKey("cpHasErrors") && (bool)gridView.JSProperties["cpHasErrors"])
        {
            e.Handled = false;
            return;
        }
        foreach (var args in e.InsertValues)
            insert_row(args.NewValues);
        foreach (var args in e.UpdateValues)
            update_row(args.NewValues, args.Keys);

        e.Handled = true;
    }

        protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
        {
        
        }
 
        protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
        {
       // A new line defaults to the header currency, or 0 when none is chosen, with both amounts
       // at zero.
       if (curr.Value == null)
                    e.NewValues["curr_name"] = 0; else            
                    e.NewValues["curr_name"] = curr.Value;   
                    e.NewValues["cr_amount"] = 0;
                    e.NewValues["db_amount"] = 0;
        }
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        update_row(e.NewValues, e.Keys);
    }
    


        /// <summary>
        /// Requires an account and a currency, rejects a line with both credit and debit set, and
        /// treats a non-numeric account value as an unknown name. For that case it sets client
        /// properties so the page can offer to add the account.
        /// </summary>
        protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
        {
        DB.fun db = define_db();
        
            col_names.Clear();
            col_names.Add("cus_name");
            col_names.Add("curr_name");
            
                // Empty amounts become 0 so the check on both sides parses.
                if (e.NewValues["cr_amount"] == null)
                    e.NewValues["cr_amount"] = 0;
                if (e.NewValues["db_amount"] == null)
                    e.NewValues["db_amount"] = 0;
            foreach (GridViewColumn column in ASPxGridView1.Columns)
            {

                GridViewDataColumn dataColumn = column as GridViewDataColumn;
                if (dataColumn == null) continue;
                if (col_names.Contains(dataColumn.FieldName) && e.NewValues[dataColumn.FieldName] == null)
                    e.Errors[dataColumn] = "*Required";
            }
            if (Math.Abs(Double.Parse(e.NewValues["cr_amount"].ToString())) > 0 
                && Math.Abs(Double.Parse(e.NewValues["db_amount"].ToString())) > 0)
            {                
                    e.Errors[ASPxGridView1.Columns["cr_amount"]] = "*Credit/Debit Amount";
                    e.Errors[ASPxGridView1.Columns["db_amount"]] = "*Credit/Debit Amount";
            }
            // Without an account value the required-field error is already set, so the name lookup
            // is skipped.
            if (e.NewValues["cus_name"] == null)
                return;
             if (!is_number(e.NewValues["cus_name"].ToString()))
             {
                 e.Errors[ASPxGridView1.Columns["cus_name"]] = e.NewValues["cus_name"].ToString() + ":" +"Not found";
                 ASPxGridView1.JSProperties["cpHasErrors"] = true;
                 ASPxGridView1.JSProperties["cpAddAccount"] = true;
                 ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["cus_name"].ToString();

             }
    }
    /// <summary>
    /// Keeps only the first error per column.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }




    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values, e.Keys);
    }

    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Reads the grid's total tagged C2_Sum as an absolute value; First throws if no summary
    /// carries that tag. The balance check compares it with C1_Sum from GetTotalSummaryValue1.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        ASPxSummaryItem summaryItem = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
        return Math.Abs(Double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem).ToString()));
    }
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem summaryItem = ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
        return Math.Abs(Double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem).ToString()));
    }
    /// <summary>
    /// The add button is hidden while the grid is in edit mode.
    /// </summary>
    protected void btnAdd_Load(object sender, EventArgs e)
    {
        
            (sender as ASPxButton).Visible = !ASPxGridView1.IsEditing;

        
       
    }
    protected void ASPxGridView1_ParseValue(object sender, DevExpress.Web.Data.ASPxParseValueEventArgs e)
    {
    }
    protected void ASPxGridView1_StartRowEditing(object sender, DevExpress.Web.Data.ASPxStartRowEditingEventArgs e)
    {

    }
    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }
    
    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {

    }
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {

    }
    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {
        
    }
    /// <summary>
    /// Sums cr_curr_price and db_curr_price as decimals across rows: Start zeroes both running
    /// totals, Calculate adds each row, and Finalize hands back the total matching the summary
    /// item's field.
    /// </summary>
    protected void ASPxGridView1_CustomSummaryCalculate(object sender, DevExpress.Data.CustomSummaryEventArgs e)
    {
        if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Start)
        {
            totalSumCredit = new decimal(0);
            totalSumDebit = new decimal(0);
        }
        if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Calculate)
        {
            totalSumCredit += Convert.ToDecimal(e.GetValue("cr_curr_price"));
            totalSumDebit += Convert.ToDecimal(e.GetValue("db_curr_price"));
        }
        if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Finalize)
        {
            ASPxSummaryItem item = e.Item as ASPxSummaryItem;
            if (item.FieldName == "db_curr_price") e.TotalValue = totalSumDebit;
            else if (item.FieldName == "cr_curr_price") e.TotalValue = totalSumCredit;
        }
    }
    /// <summary>
    /// Running totals shared by the summary passes; each pass resets them at Start.
    /// </summary>
    private decimal totalSumCredit, totalSumDebit;
    
    
    /// <summary>
    /// Credit and debit cells are shown through format_number.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "cr_amount" || e.Column.FieldName == "db_amount")
            e.DisplayText = format_number(e.Value);
        
    }
    /// <summary>
    /// Price totals in the footer use the same number formatting as the cells.
    /// </summary>
    protected void ASPxGridView1_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        if (e.Item.FieldName == "cr_curr_price" || e.Item.FieldName == "db_curr_price")
            e.Text = format_number(e.Value);
    }
}
