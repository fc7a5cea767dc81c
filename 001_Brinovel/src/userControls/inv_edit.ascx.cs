/*
 * Edits an inventory document whose item lines are staged in items_temp, keyed by the session id
 * and user, until a save copies them into bills2 and bill_transactions2. On first load, Page_Load
 * reads company, user and branch from the session. If Session["inv_tr_id"] holds an existing
 * document id, its lines are copied into staging; otherwise staging is cleared and a new document
 * number is assigned. Batch edits in the grid become insert, update and delete statements on
 * items_temp, and ASPxCallbackPanel1_Callback maps numeric client commands to save, delete, print
 * and renumber. Session keys "inv_tr_id" and "tr_type" carry state between requests, and hf_opt's
 * "cbVal" ("1" new, "2" existing) tells bill_save whether to insert or update.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;
using DevExpress.Web;
using DevExpress.Web.Data;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Linq;
using Mail;
using mohaseb;
using DevExpress.Data;
using DevExpress.Web.Rendering;
using DevExpress.Utils;


public partial class userControls_inv_edit : ControlBase
{
    


    /// <summary>
    /// Defaults that get_user_info overwrites from the session; the SQL strings below format these
    /// values directly into their text.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";
    
    /// <summary>
    /// Calls reset_sessions_info first, then copies three session keys; ToString on a missing key
    /// throws, so all three keys must be present.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs before the IsPostBack check, so postbacks and callbacks also load company, user and
        // branch and pass permission check 8.
        get_user_info();
        VerifyPermission(8);
        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission(8);
            // An "id" query string starts a new document: clearing inv_tr_id sends control to the
            // else branch below.
            if (Request.QueryString["id"] != null)
            {
                Session["inv_tr_id"] = "";
                Session["tr_type"] = 7;
            }

            // Existing document: its lines are copied into staging, the header data source is
            // pointed at its id and type, and reset_fields(false) keeps the bound header values
            // and sets the buttons for edit mode.
            if (Session["inv_tr_id"] != null && Session["inv_tr_id"].ToString().Length > 0)
            {
                tr_id.Text = Session["inv_tr_id"].ToString();

                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);

                SqlDataSource1.SelectParameters["tr_id"].DefaultValue = Session["inv_tr_id"].ToString();
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
                ASPxFormLayout1.DataBind();
                reset_fields(false);
            }
            else
            {
                // New document: this session's staging rows are cleared, and reset_fields(true)
                // sets the date, the branch and the next number.
                Session["tr_type"] = 7;
                reset_table();
                ASPxFormLayout1.DataBind();
                reset_fields(true);    
            }
            // Runs after br_name is bound, because update_item_qty parses br_name.Value.
            item_qty_thread();
        }
    }
    /// <summary>
    /// Runs on every request, including postbacks, so the unit column's combo box always has its
    /// data source attached.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
         ((GridViewDataComboBoxColumn)ASPxGridView1.Columns["unit_id"]).PropertiesComboBox.DataSource = SqlDataSource_units;
    }

    private void item_qty_thread()
    {
        // update_item_qty runs on a new thread and the request does not wait for it;
        // Session["item_balance"] is replaced whenever the thread finishes.
        System.Threading.ThreadStart _work_thread_s = new System.Threading.ThreadStart(update_item_qty);
        System.Threading.Thread t = new System.Threading.Thread(_work_thread_s);
        t.Start();
    }
    private void update_item_qty()
    {
        DB.fun f = define_db();
        int id = 0;
        bool is_edit = false;
        // id stays 0 for a new document; a non-numeric inv_tr_id makes int.Parse throw.
        if (Session["inv_tr_id"] != null && Session["inv_tr_id"].ToString() != "") id = int.Parse(Session["inv_tr_id"].ToString());
        // br_name.Value must hold a numeric branch id, or int.Parse throws.
        Session["item_balance"] = f.update_item_qty_balance(id, 0, int.Parse(br_name.Value.ToString()), 1, false, is_edit, Session["user_id"].ToString(), Session["session_id"].ToString());
    }
    /// <summary>
    /// b true means an existing document: add, delete and print follow the edit, delete and view
    /// permissions, and cbVal becomes "2". b false means a new document: delete and print stay
    /// hidden, add follows pageAdd, and cbVal becomes "1". bill_save reads cbVal to choose between
    /// update and insert.
    /// </summary>
    public void hide_controls(bool b)
    {
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_print.ClientVisible = b;
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;
        if(b) remarks.Focus();
        if (b)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;
        }
        else btn_add.ClientVisible = pageAdd;
        if (!b)
        {
            hf_opt.Set("cbVal", "1");
        }
        else
        {
            hf_opt.Set("cbVal", "2");
        }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. it's becomes
    /// it''s; null stays null, and string.Format renders it as empty text.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Deletes only rows for the current session id that check_user(user_id, current user) accepts.
    /// </summary>
    private void reset_table()
    {
        DB.fun f = define_db();
        string queryString;
        
        
            queryString = string.Format("delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]
                    );
        

        f.excute_query_update_del(queryString);
    }
    private void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_)
    {
        reset_table();
        DB.fun f = define_db();

        
        // Repeats the delete that reset_table just ran, this time inside the same transaction as
        // the insert. The copy therefore starts from an empty staging set for this session.
        string d_queryString = string.Format(@"delete from items_temp where  session_id='{1}' 
                and check_user(user_id,{2}) ",
                            tr_id_, session_id, user_id_);
        // The staged price is cost_price plus sls_u_price of the saved line; e.g. 10 and 2 give
        // 12. Session and user fill the staging key columns.
        string queryString = string.Format(@"
            insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
            base_unit,tax_id,t_val,discount_id,d_val,session_id,user_id)
                         select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
            base_unit,tax_id,t_val,discount_id,d_val,'{2}','{3}'
                         from bill_transactions2 
            where bill_id={0}  "
           , tr_id_, comp_id_, session_id, user_id_);
      


        // Both statements run as one transaction; the combined SQL is then written to the log.
        f.ExecuteTransaction(new string[] { d_queryString, queryString });
        f.insert_log("query=" + d_queryString + "\n" + queryString );
    }

    /// <summary>
    /// isNew true clears inv_tr_id and staging, blanks the remarks and document id, and fetches the
    /// next number. It also fills the date and branch, but only when they are empty. isNew false
    /// leaves the bound header as it is. hide_controls(!isNew) sets the buttons and the cbVal mode
    /// in either case.
    /// </summary>
    private void reset_fields(bool isNew)
    {

        if (isNew)
        {
            Session["inv_tr_id"] = "";
            reset_table();
        }
        hide_controls(!isNew);

        DB.fun f = define_db();

       

       h_comp_id.Text = comp_id;
        if (isNew)
        {
            // Only an empty date is replaced, so after a save the next new document keeps the date
            // already on the form; br_name behaves the same way.
            date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
            remarks.Text = "";
            tr_id.Text = "";
            br_name.Value = br_name.Value == null ? br_id : br_name.Value; 
        }

        
        if (doc_ref_no.Text.ToString().Length == 0) doc_ref_no.Focus();
        
        // Forced to 7 here because set_doc_no filters bills2 by this session value.
        Session["tr_type"] = 7;

        if ( isNew) set_doc_no(isNew);

    }
    
    /// <summary>
    /// The next number is the largest bill_no2 (null counts as 0, cast to numeric) plus one, within
    /// this company and type; e.g. stored 5 and 9 give "10". A null or empty result, as with no
    /// rows, becomes "1". tr_id is overwritten only when it is empty or force_update is true.
    /// </summary>
    private void set_doc_no(Boolean force_update)
    {
        DB.fun f = define_db();
        
        
        string queryString = f.excute_query(string.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills2 where comp_id={0} and tr_type={1}", comp_id,   Session["tr_type"].ToString()));
       
        doc_ref_no.Text = queryString == null || queryString.Length == 0 ? "1" : queryString;
        if (tr_id.Text.Length == 0 || force_update)  tr_id.Text = queryString == null || queryString.Length == 0 ? "1" : queryString;
    }

    /// <summary>
    /// Returns 0 without touching the database unless item, unit and qty are all present. Slots
    /// used by the template: {0} item id, {1} unit name, {2} quantity, {4} remark, {10} user, {11}
    /// session, {12} currency 0; unused slots render as empty.
    /// </summary>
    private int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null ||  NewValues["unit_id"] == null || NewValues["qty"] == null) return 0;
        int r;
        DB.fun f = define_db();
        object[] queryParameters = new object[16];
        queryParameters[0] = sql_text(NewValues["item_id"]);
        queryParameters[1] = sql_text(NewValues["unit_id"]);
        // The sign is dropped, so -3 is stored as 3 in qty, qty_t and qty_pr; non-numeric text
        // throws FormatException.
        queryParameters[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        queryParameters[4] = sql_text(NewValues["remark"]);
       
        queryParameters[7] = comp_id;
        

        queryParameters[10] = user_id;
        queryParameters[11] = Session["session_id"];
        queryParameters[12] = 0;
        
       
        // The unit column holds the unit's name, and its id is looked up in units by that name.
        // u_val comes from unit_item for this item and unit, and base_unit is the item's own
        // unit_id; a subquery with no match yields null.
        string queryString = string.Format(@"insert into items_temp(item_id,item_type_id,qty,qty_t,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}'

,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id='{0}'),{2},
{10},'{11}')"
           , queryParameters);

       
        r = f.excute_query_update_del(queryString);
        
        // Rebinds the grid only when at least one row changed.
        if (r > 0) refresh_gv();
        
        
        return r;
    }

    /// <summary>
    /// Uses the same slot layout as insert_row, plus {16} = Keys["id"], which is matched against
    /// no_.
    /// </summary>
    private int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null) return 0;
        int r;
        DB.fun f = define_db();
        object[] queryParameters = new object[17];
        queryParameters[0] = sql_text(NewValues["item_id"]);
        queryParameters[1] = sql_text(NewValues["unit_id"]);
        queryParameters[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        queryParameters[4] = sql_text(NewValues["remark"]);
        
        queryParameters[7] = comp_id;
       

      


        queryParameters[10] = user_id;
        queryParameters[11] = Session["session_id"];
        queryParameters[12] = 0;
        queryParameters[16] = (Keys["id"]);
       
        
        // The WHERE clause also requires the current session and user, so only this session's
        // staging row can change; qty, qty_t and qty_pr all get the same absolute quantity.
        string queryString =  string.Format(@"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),
unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},

remark='{4}',
u_val=(select u_val from unit_item where item_id='{0}' 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12}

,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};"
           , queryParameters);

        
        r = f.excute_query_update_del(queryString);
        
        if (r > 0) refresh_gv();
        
        
        return r;
    }

    /// <summary>
    /// Returns 0 when Keys["id"] is null. Otherwise it deletes the staging row whose no_ equals the
    /// "id" entry of NewValues, limited to this session and user. It does not rebind the grid;
    /// callers do.
    /// </summary>
    private int delete_row(OrderedDictionary NewValues,OrderedDictionary Keys)
    {
      
        if (Keys["id"] == null) return 0;
        int r;
        DB.fun f = define_db();
        object[] queryParameters = new object[13];
       
        queryParameters[10] = user_id;
        queryParameters[11] = Session["session_id"];
        queryParameters[12] = NewValues["id"];
        
        string queryString = string.Format(@"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};",
           queryParameters);

        r = f.excute_query_update_del(queryString);

        return r;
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
    /// Depth-first search: FindControl on the parent first, then recursion into each child in
    /// order, stopping at the first hit; returns null when nothing matches.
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
    /// Empty text returns at once. Otherwise it walks add_account's callback panel, popup and
    /// panel, and sets the company id in the hidden field. It then shows the popup, pre-fills the
    /// name box with the text and focuses the parent combo. A missing nested control gives null and
    /// then a NullReferenceException.
    /// </summary>
    private void add_account_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0) return;
        ASPxCallbackPanel callbackPanle = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl ASPxPopupControl2 = callbackPanle.FindControl("ASPxPopupControl2") as ASPxPopupControl;

        ASPxPanel panle = ASPxPopupControl2.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox doc_ref_no_add_c = panle.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_p = panle.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf_ = panle.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_.Set("cpVal", comp_id);
        ASPxPopupControl2.ShowOnPageLoad = true;
        doc_ref_no_add_c.Text = doc_ref_no_add;
        acc_p.Focus();
    }
    /// <summary>
    /// Same walk as add_account_screen, but inside add_item; the callback dispatch calls it when a
    /// typed item is not found.
    /// </summary>
    private void add_item_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0) return;
        ASPxCallbackPanel callbackPanle = add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl ASPxPopupControl2 = callbackPanle.FindControl("ASPxPopupControl2") as ASPxPopupControl;

        ASPxPanel panle = ASPxPopupControl2.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox doc_ref_no_add_c = panle.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_p = panle.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf_ = panle.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_.Set("cpVal", comp_id);
        ASPxPopupControl2.ShowOnPageLoad = true;
        doc_ref_no_add_c.Text = doc_ref_no_add;
        acc_p.Focus();
    }
    private void update_doc_total(Boolean new_p_id)
    {
        DB.fun f = define_db();
    }
    protected void ASPxGridView1_RowDeleted(object sender, ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }
    /// <summary>
    /// A missing tr_type or a value of "1" sets the form and customer captions; any other value is
    /// forced to 7.
    /// </summary>
    private void update_title()
    {
        if(Session["tr_type"] == null || Session["tr_type"].ToString() == "1") 
        {
            this.ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة بيع";
            this.ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "العميل";
        }
        else
        {
            Session["tr_type"] = 7;
        }
    }
    /// <summary>
    /// Steps in order: a failed licence check redirects to the contact page; an empty grid saves
    /// nothing; otherwise the header and lines are written in one transaction. The update path
    /// rewrites the header, deletes the old lines and recopies them from staging, while the insert
    /// path creates a new bills2 row and copies the lines.
    /// </summary>
    private void bill_save()
    {
        DB.fun f = define_db();

        if (!f.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0) return;
        bool isNew = hf_opt.Get("cbVal").ToString() == "1";
        object[] queryParameters = new object[30];
        queryParameters[0] = tr_id.Text;
        // amount is the absolute C1_Sum grid total; slots 17, 18 and 20 give currency 0, the
        // branch from br_name, and bill_no 0.
        queryParameters[1] = GetTotalSummaryValue1();
        queryParameters[2] = sql_text(remarks.Text);
        queryParameters[3] =  doc_ref_no.Text;
        queryParameters[4] = date_.Text;
        
       
        queryParameters[8] = Session["session_id"];
        queryParameters[9] = user_id;
        queryParameters[10] = comp_id;
        queryParameters[11] = user_id;


        queryParameters[12] =  Session["tr_type"];
        queryParameters[13] = Math.Abs(double.Parse(GetTotalSummaryValue2().ToString()));


        queryParameters[17] = 0; queryParameters[18] = br_name.Value; queryParameters[20] = 0;
        int r = 0;
        
        // Updating needs both cbVal "2" and a non-empty inv_tr_id; cbVal "2" with an empty id
        // falls through to insert.
        if (hf_opt.Get("cbVal").ToString() == "2" && Session["inv_tr_id"] != null && Session["inv_tr_id"].ToString() != "")  //update
        {
            queryParameters[21] = Session["inv_tr_id"];
            
            string queryString1 = string.Format(@"update bills2 set date_=date('{4}')
,cus_id=0,tran_status=2,amount={1},
bill_no2='{3}',remarks='{2}',curr_id={17},br_id={18},
bill_no={20} ,user_id={10}
where id={21}",
            queryParameters);


            string queryString2 = string.Format(@"delete from bill_transactions2 where bill_id={21}",
                    queryParameters);
            string queryString3 = "";
            
            // Lines are recopied only when tr_type is "7"; for any other type queryString3 stays
            // empty, while the old lines are still deleted. Staged price is written to cost_price.
            if(Session["tr_type"].ToString() == "7" ) queryString3 = string.Format(@"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' "
                    , queryParameters);
             r = f.ExecuteTransaction(new string[] { queryString1, queryString2 ,queryString3  });
        }
        else //insert
        {
            // The new id is the largest existing id plus one, or 1 for an empty table, read in a
            // separate query before the insert runs.
            queryParameters[21] = f.excute_query("select COALESCE(max(id),0) +1  from bills2 ");
            // The header gets tr_type {12}, tran_status '2', bill_type 0, comp_id {10} and user_id
            // {11}.
            string queryString1 = string.Format(@"insert into bills2(id,tr_type,date_,tran_status,amount,
bill_type,bill_no2,remarks,curr_id,br_id,bill_no,comp_id,user_id) 
values({21},{12},date('{4}')
,'2',{1},0,'{3}','{2}',{17},{18},
{20},{10},{11})",
            queryParameters);
            string queryString2 = "";
            if (Session["tr_type"].ToString() == "7") queryString2 = string.Format(@"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' "
                            , queryParameters);
            r = f.ExecuteTransaction(new string[] { queryString1, queryString2 });
        }
        // On success the client gets cp_bill_succ and the form resets to a new document, which
        // clears staging and assigns the next number. The grid is then rebound and balances
        // refreshed; on failure the client gets cp_error.
        if (r > 0)
        {
            ASPxCallbackPanel1.JSProperties["cp_bill_succ"] = true;
            tr_id.Text = "";
            reset_fields(true);
            get_user_info();
            refresh_gv();
            item_qty_thread();
        }
        else ASPxCallbackPanel1.JSProperties["cp_error"] = true;

        // Redirects whenever a previous page was stored in Context.Items, whether or not the save
        // succeeded.
        if (Context.Items["prevPage"] != null)
            ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());
    }
    /// <summary>
    /// Has the same licence and empty-grid guards as bill_save. Lines are deleted by bill id alone.
    /// The header is deleted only when the id, company and type match and check_user accepts
    /// r_user_id. Both run in one transaction, and on success the form resets to a new document.
    /// </summary>
    private void bill_delete()
    {
        DB.fun f = define_db();
        if (!f.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0) return;
        object[] queryParameters = new object[11];
        queryParameters[0] = tr_id.Text;
        queryParameters[1] = GetTotalSummaryValue();
        queryParameters[2] = remarks.Text;
        queryParameters[3] = doc_ref_no.Text;
        queryParameters[4] = date_.Text;
        queryParameters[5] = "-3";
        queryParameters[6] = Session["tr_type"];
        
        queryParameters[8] = Session["session_id"];
        queryParameters[9] = user_id;
        queryParameters[10] = comp_id;
        
        string queryString1 = string.Format(@"delete from bill_transactions2 
where bill_id={0}
", queryParameters);
        string queryString2 = string.Format(@"delete from bills2 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", queryParameters);
        int r = f.ExecuteTransaction(new string[] { queryString1, queryString2 });
        if (r > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
        }
    }
    private void restore_fund_name()
    {
        if (hf.Contains("cbVal")) hf.Get("cbVal");
    }
    /// <summary>
    /// "-200" switches to edit layout, "-300" re-applies reset_fields(false), "1" saves, "-1"
    /// deletes, and "4" renumbers the document. "5" prepares printing and "7" refreshes balances.
    /// Any other non-numeric text for which check_item_exist returns 0 opens the add-item popup
    /// with that text.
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
                // Stores the document id and type in the session, then tells the client to open
                // print_inv.aspx.
                Session["inv_tr_id"] = tr_id.Text;
                Session["tr_type"] = 7;
                ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
                ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_inv.aspx";
                return;
            }
            else if (e.Parameter.ToString().Equals("7"))
            {
                item_qty_thread();
                return;
            }
            else if (!is_number(e.Parameter.ToString()) && check_item_exist(e.Parameter.ToString(),comp_id) == 0)
            {
                add_item_screen(e.Parameter.ToString());
            }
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
    /// Deletes run first. If row validation set cpHasErrors, inserts and updates are skipped and
    /// e.Handled stays false. Otherwise inserts, then updates, are written to staging, and
    /// e.Handled = true stops the grid from applying the changes itself. The helpers' return counts
    /// are ignored.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        
        get_user_info();
        restore_fund_name();
        DB.fun f = define_db();
        ASPxGridView gv = sender as ASPxGridView;
        
        foreach (ASPxDataDeleteValues values in e.DeleteValues)
        {
            delete_row(values.Values, values.Keys);
        }
        // cpHasErrors is set by ASPxGridView1_RowValidating when an item id is not numeric.
        if (gv.JSProperties.ContainsKey("cpHasErrors") && (bool)gv.JSProperties["cpHasErrors"])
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
        item_qty_thread();
    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {


    }

    
    protected void OnInit_unit(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Only a value that parses as an int rebinds the combo; null or text returns without binding.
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
    /// Two modes, driven by hidden fields. A numeric h_item_id "cbVal" filters the unit list to
    /// that item, and cbVal is then set to "-1" so later requests skip this branch, since
    /// GetCurrentItemId returns -1 for it. Otherwise a price request is read from hf's "cpVal".
    /// </summary>
    protected void OnItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {

       

        ASPxComboBox comboBox = source as ASPxComboBox;

        int id = this.GetCurrentItemId();
        string p = this.GetCurrentParam();
        if (id != -1)
        {
            h_item_id.Set("cbVal", "-1");
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = id.ToString();
            comboBox.DataSource = SqlDataSource_units;
            comboBox.DataBind();
            return;
        }
        if(p.Length > 0 && p.Contains("|"))
        {
            string[] prms = p.Split('|');
            // Needs at least three parts with "-1" first; e.g. "-1|15|3" prices item "15" and
            // passes "3" as the last argument. The price goes to cpPrice, and cpQty is always 10.
            if (prms[0] == "-1" && prms.Length > 2)
            {
                DB.fun f_p = define_db();
                // r_tr_id is reset to "0" before pricing, and that value is passed to
                // get_item_price.
                Session["r_tr_id"] = "0";
                double p_ = f_p.get_item_price(prms[1], "0", int.Parse(Session["tr_type"].ToString()), false, Session["r_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()),prms[2]);
                double q_ = 10;
                comboBox.JSProperties["cpPrice"] = p_;
                comboBox.JSProperties["cpQty"] = q_;
            }
        }
      
    }
    
    /// <summary>
    /// Returns -1 when "cbVal" is absent or not numeric; otherwise the value converted to int.
    /// </summary>
    private int GetCurrentItemId()
    {
        object value = null;
        if (h_item_id.TryGet("cbVal", out value))
        {
            if (is_number(value.ToString()))  return Convert.ToInt32(value);
             else return -1;
        }
        else
        {
            return -1;
        }
    }
    /// <summary>
    /// Returns an empty string when "cpVal" is absent, which skips the price branch.
    /// </summary>
    private string GetCurrentParam()
    {
        object value = null;
        if (hf.TryGet("cpVal", out value))
        {
            return value.ToString();  
        }
        else
        {
            return "";
        }
    }
    /// <summary>
    /// New rows start with the session branch.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["br_id"] = br_id;
    }
    /// <summary>
    /// Writes a single-row edit straight into staging.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
    {

        update_row(e.NewValues, e.Keys);
    }
    List<string> col_names = new List<string>();
    /// <summary>
    /// item_id, unit_id and qty are required, and each missing one gets "*Required" before
    /// validation stops. A non-numeric item id, such as typed text, gets a "Not found" error. It
    /// also sets client flags cpHasErrors, cpAddAccount and cpCusName, which carries the typed
    /// text.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, ASPxDataValidationEventArgs e)
    {
        
        DB.fun f = define_db();

        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
       
        bool row_not_null = true;
        foreach (GridViewColumn column in this.ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = column as GridViewDataColumn;
            if (dataColumn == null) continue;
            if (col_names.Contains(dataColumn.FieldName) && e.NewValues[dataColumn.FieldName] == null)
            {
                e.Errors[dataColumn] = "*Required";
                row_not_null = false;
            }
        }
        if (!row_not_null) return;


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
    /// Keeps the first message per column; later ones are ignored.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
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
    /// Net = base + |tax| - round(discount), where base is C1 minus |C2| when C2 is negative, else
    /// C1. E.g. C1=100, C2=-15, C3=4.6 gives 85+15-5=95; C2=15 gives 100+15-5=110.
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {
        string[] t = new string[3]; ;
        t[0] = GetTotalSummaryValue1().ToString(); t[1] = GetTotalSummaryValue2().ToString();
        t[2] = GetTotalSummaryValue3().ToString();

        return (double.Parse(t[1]) < 0 ? double.Parse(t[0]) - Math.Abs(double.Parse(t[1])) : double.Parse(t[0])) + Math.Abs(double.Parse(t[1])) - Math.Round(double.Parse(t[2]));
    }
    /// <summary>
    /// Builds multi-line text from resource labels. The total, tax and discount lines appear only
    /// when their value's text is not "0", and the net line, computed as in
    /// GetTotalSummaryValue_total, always appears.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        object resulut = Resources.Resource.total;
        string[] data_r = new string[3]; data_r[0] = GetTotalSummaryValue1().ToString(); data_r[1] = GetTotalSummaryValue2().ToString();
        data_r[2] = GetTotalSummaryValue3().ToString();

        if (data_r[0] != "0") resulut += "= " + (double.Parse(data_r[1]) < 0 ? double.Parse(data_r[0]) - Math.Abs(double.Parse(data_r[1])) : double.Parse(data_r[0]));
        if (data_r[1] != "0") resulut += "\n" + Resources.Resource.tax + "=   " + Math.Abs(double.Parse(data_r[1]));
        if (data_r[2] != "0") resulut += "\n" + Resources.Resource.discount + "   =  " + Math.Round(double.Parse(data_r[2]));
        resulut += "\n" + Resources.Resource.net + "  =  " + ((double.Parse(data_r[1]) < 0 ? double.Parse(data_r[0]) - Math.Abs(double.Parse(data_r[1])) : double.Parse(data_r[0])) + Math.Abs(double.Parse(data_r[1])) - Math.Round(double.Parse(data_r[2])));


        return resulut;
    }
    /// <summary>
    /// Finds the summary item by tag; First throws if no item has tag "C1_Sum". C1 and C3 are
    /// returned as absolute values, while C2 keeps its sign.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
    }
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
    /// The add button is hidden while the grid is editing a row.
    /// </summary>
    protected void btnAdd_Load(object sender, EventArgs e)
    {
        ((ASPxButton)sender).Visible = !ASPxGridView1.IsEditing;
    }


    protected void ASPxGridView1_ParseValue(object sender, ASPxParseValueEventArgs e)
    {
    }
    protected void ASPxGridView1_StartRowEditing(object sender, ASPxStartRowEditingEventArgs e)
    {
        
        if (!this.ASPxGridView1.IsNewRowEditing)
        {

        }
    }

    /// <summary>
    /// Customer search for company {0}; it excludes customers whose acc_p_id text begins with '211'
    /// and aliases the name as doc_ref_no.
    /// </summary>
    private string sql_search = @"
        select a.id,a.acc_id,a.doc_ref_no,a.acc_parent,a.phone
        from(
        select a.id,a.id_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name doc_ref_no,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0} and a.acc_p_id::text not like '211%'
      
        ) as a";
    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }
    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// For the fund_name item, the hyperlink shows the bound value as text and gets an empty URL.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {
            ASPxHyperLink hyperLink = e.LayoutItem.GetNestedControl() as ASPxHyperLink;
            hyperLink.Text = e.NestedControlValue.ToString();
            hyperLink.NavigateUrl = "";
        }
    }
    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {
        
    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        
    }
    /// <summary>
    /// Price, quantity and total columns display their values through format_number.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" || e.Column.FieldName == "item_total")
            e.DisplayText = format_number(e.Value);

    }
}
