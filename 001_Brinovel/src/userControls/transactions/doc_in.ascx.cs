/*
 * Edits one cash document: a header (fund, date, currency, reference number, and a type that is 5
 * or another value) plus grid lines of accounts and amounts. The lines are staged in tr_p_temps
 * under the session and user, and saving copies them into transactions. Page_Load clears that
 * staging area, then either reloads the document named in Session["doc_tr_id"] through
 * get_temp_TRS or starts a new one through reset_fields(true). Grid batch edits go to insert_row,
 * update_row and delete_row, and the callback panel maps string codes to save, delete, print,
 * header refresh and type switch. hf_opt "cbVal" holds "1" for a new document and "2" for a loaded
 * one, which decides whether bill_save first removes the rows already posted.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq;
using DevExpress.Data.Linq.Helpers;
using DevExpress.Web;
using DevExpress.Web.Data;
using DevExpress.Web.ASPxTreeList;
using System.Collections.Specialized;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Linq;
using mohaseb;
using System.Data.OleDb;
using DevExpress.Spreadsheet;
using System.ComponentModel;

public partial class userControls_transactions_doc_in : mohaseb.ControlBase
{
    /// <summary>
    /// Placeholder values only; get_user_info overwrites all three from Session at the start of
    /// every load, callback and batch update.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";
    /// <summary>
    /// Format template whose {0} is the company id; it lists customers whose parent account id,
    /// read as text, does not start with 211, along with the parent account's name and the phone
    /// number (empty when gsm is null).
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
    /// Rebuilt from scratch in ASPxGridView1_RowValidating on each call; it names the grid fields
    /// that must have a value.
    /// </summary>
    List<string> col_names = new List<string>();
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on postbacks too, so comp_id, user_id and br_id match the session before any
        // handler uses them.
        get_user_info();
        VerifyPermission(2);
        

        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission(2);
            if (Session["mobile"] != null)
                ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = FormLayoutAdaptivityMode.SingleColumnWindowLimit;
            // Clears this session's staged lines on first load, so lines left from an earlier
            // visit never show up in the grid.
            reset_table();
            // When the query string type differs from the stored one, the remembered document id
            // is dropped, so a document of one type is not reopened under another type.
            if (Session["tr_type"] != null )
                if(Session["tr_type"].ToString() != Request.QueryString["t"])
                {
                    Session["doc_tr_id"] = null;
                    Session["tr_type"] = Request.QueryString["t"];

                }
                

            // Existing-document path: the posted lines are copied into staging and the form is
            // shown in edit mode.
            if (Session["doc_tr_id"]!=null && Session["tr_type"] != null && Session["doc_tr_id"].ToString().Length>0)
            {
               
                tr_id.Text = Session["doc_tr_id"].ToString();
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text, Session["tr_type"].ToString());
                ASPxFormLayout1.DataBind();
                reset_fields(false);
                // A null date after binding is taken to mean nothing was loaded for this company
                // and type, so the page falls back to a new document.
                if (date_.Value == null)
                {
                    Session["doc_tr_id"] = null;
                    Session["tr_type"] = Request.QueryString["t"];
                    ASPxFormLayout1.DataBind();
                    reset_fields(true);
                }
                    

            } else
            {
                if (Request.QueryString["t"] != null)
                    Session["tr_type"] = Request.QueryString["t"];
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }

            this.Page.Title = "سندات قبض/صرف";


        }
        
     


    }
    /// <summary>
    /// Each Session key is read with ToString, so a missing comp_id, user_id or br_id throws
    /// NullReferenceException here.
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
    /// b is true for a loaded document and false for a new one. The first three assignments are
    /// overridden below by the page permission flags: a loaded document shows add, delete and print
    /// per pageEdit, pageDelete and pageView, while a new one shows only add per pageAdd. It also
    /// stores the mode ("1" new, "2" loaded) in hf_opt for later callbacks.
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
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;
        }
        else
            btn_add.ClientVisible = pageAdd;



        if (b == false)
        {
            hf_opt.Set("cbVal", "1");
        }
        else
        {
            hf_opt.Set("cbVal", "2");
        }


    }

    /// <summary>
    /// Shows the currency price list only when get_tr_currency_list returns at least one row for
    /// bill -3, this user and this session.
    /// </summary>
    private void check_currency()
    {
        DB.fun db1 = this.define_db();
        System.Data.DataTable dt_sup = db1.get_tr_currency_list("-3", Session["user_id"].ToString(), Session["session_id"].ToString());
        if (dt_sup != null && dt_sup.Rows.Count>0)
        {
            curr_price_list.ClientVisible = true;
        }
        else
        {
            curr_price_list.ClientVisible = false;
        }

    }
    /// <summary>
    /// Removes every staged line of this session for which check_user accepts the row's user
    /// against the current one.
    /// </summary>
    private void reset_table()
    {
        DB.fun db1 = this.define_db();
        string query = string.Format(@"delete from tr_p_temps where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]);
        db1.excute_query_update_del(query);
    }
    /// <summary>
    /// Builds a parameterised update that copies the header remarks into lines of this document
    /// whose own remarks are null or empty; insert_row and update_row run it after a successful
    /// write.
    /// </summary>
    private DB.fun.sql_p update_p_remarks()
    {
        return new DB.fun.sql_p(@"update tr_p_temps set remarks=? where (remarks is null or remarks='') and user_id=? and session_id=? and p_id=? ", remarks.Text, user_id, Session["session_id"], tr_id.Text);
    }
    /// <summary>
    /// Loads a posted document for editing. It clears the session's staging, then in one
    /// transaction deletes any staged copy of this id and re-copies its rows from transactions_v
    /// (bill_id -3, this company, this type). The fund's counter-entry is copied with them, so
    /// delete_cash_transactions runs last to leave only the account lines in the grid.
    /// </summary>
    private void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_, string tr_type_)
    {
        reset_table();
        DB.fun db1 = this.define_db();
        DB.fun.sql_p query1 = new DB.fun.sql_p(@"delete from tr_p_temps where p_id=? and session_id=? 
and check_user(user_id,?) ",tr_id_, session_id, user_id_);

        DB.fun.sql_p query2 = new DB.fun.sql_p(@"
insert into tr_p_temps(p_id,p_amount,date_,p_date,p_remarks,p_ref_no 
             ,cus_id,t_cus_id,out,in_,curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id
             ,curr_price,p_curr_price,curr_mod ,param1,param2,session_id,user_id) 
             select  p_id,p_amount,date_,p_date,p_remarks,p_ref_no 
             ,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id
			 ,curr_price,p_curr_price,curr_mod ,param1,param2,?,? 
             from transactions_v
where bill_id=-3 and p_id=? and comp_id=? and check_user(r_user_id,?) 
 and tr_type=?

", session_id, user_id_, tr_id_, comp_id_, user_id_, tr_type_);

        db1.ExecuteTransaction(new object[] { query1, query2 });
        delete_cash_transactions();

    }
    /// <summary>
    /// With isNew true, the document id and staged lines are cleared first; hide_controls then
    /// receives the inverse of isNew, so cbVal becomes "1" for new and "2" for loaded.
    /// </summary>
    private void reset_fields(bool isNew)
    {
        if(isNew)
        {
            Session["doc_tr_id"] = null;
            reset_table();
        }
        hide_controls( (isNew) ? false : true);
        DB.fun db1 = this.define_db();
        this.h_comp_id.Text = comp_id;

        // The default fund is the customer whose id is stored in sys_conf row 1; if that yields no
        // name, customer id -3 of the company is used.
        if (fund_name.Text.Length==0)
        {
            if (isNew)
            {
                fund_name.Text = db1.excute_query("select name from customers where id=(select value_::integer from sys_conf where id=1) and comp_id=" + comp_id);
                if (fund_name.Text.Length == 0)
                    fund_name.Text = db1.excute_query("select name from customers where id=-3 and comp_id=" + comp_id);
            }
        }

        if (isNew)
        {
            // Keeps a date or currency already chosen and only fills in today's date or currency 0
            // when empty.
            date_.Value = (date_.Value==null) ? DateTime.Now.Date : date_.Value;
            curr.Value = (curr.Value == null) ? 0 : curr.Value;
            amount.Text = "";
            remarks.Text = "";
            tr_id.Text = "";
        }
       

        if(doc_ref_no.Text.ToString().Length==0)
            doc_ref_no.Focus();
        // The type comes from query string t when present (int.Parse throws on a non-numeric t),
        // otherwise 5.
        if (ASPxRadioButtonList2.Value == null)
        {
            if (Request.QueryString["t"] != null)
            {
                ASPxRadioButtonList2.Value = int.Parse(Request.QueryString["t"]);
                update_title();
            } else
                ASPxRadioButtonList2.Value = 5;
            

        }
        if (isNew)
            set_doc_no(isNew);
    }
    /// <summary>
    /// The reference number is the highest p_ref_no of this company and type plus one, so with a
    /// maximum of 41 the box shows 42, and "1" when there are no rows. A new id from doc_tr_id2 is
    /// taken when tr_id is empty, or when forced in new-document mode.
    /// </summary>
    private void set_doc_no(bool force_update)
    {
        DB.fun db1 = this.define_db();
        string m_ref_no = db1.excute_query(string.Format("select max(COALESCE(p_ref_no,0)::numeric)+1  from transactions where comp_id={0} and tr_type={1}", comp_id, ASPxRadioButtonList2.Value.ToString()));
        doc_ref_no.Text = (m_ref_no == null || m_ref_no.Length == 0) ? "1" : m_ref_no;

        if (tr_id.Text.Length == 0 || (force_update && hf_opt.Get("cbVal").ToString() == "1"))
        {
            string m_tr_id = db1.doc_tr_id2;
            tr_id.Text = (m_tr_id == null || m_tr_id.Length == 0) ? "1" : m_tr_id;
        }


    }
    /// <summary>
    /// Returns 0 and writes nothing when account, amount or currency is missing, or when the line's
    /// account equals the fund, since the fund's own side is generated at save time.
    /// </summary>
    private int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["cus_name"] == null || NewValues["amount"] == null || NewValues["curr_name"] == null)
            return 0;
        if (NewValues["cus_name"].ToString() == fund_name.Text)
            return 0;
       

        DB.fun db1 = this.define_db();
        // The amount is stored as an absolute value; direction comes only from the type. Type 5
        // gives in_ -1 and any other type gives 1, so -250 entered on type 6 is stored as out 250,
        // in_ 1. The cus_name value goes into cus_id, which RowValidating keeps numeric. The array
        // order matches the placeholders one for one, with param2 fixed to ''.
        object[] parameters = { NewValues["cus_name"],
                                 date_.Text, date_.Text,
                                 (int.Parse(ASPxRadioButtonList2.Value.ToString())==5)? "-1":"1",
                                 Math.Abs(double.Parse(NewValues["amount"].ToString())),
                                 Convert.ToString(NewValues["remarks"]),
                                 "-3",
                                 fund_name.Text,
                                 comp_id,
                                 NewValues["curr_name"],
                                 int.Parse(ASPxRadioButtonList2.Value.ToString()),
                                 user_id,
            Session["session_id"], curr.Value,tr_id.Text,
        remarks.Text,doc_ref_no.Text};


        string query = @"insert into tr_p_temps(cus_id,date_,p_date,""in_"",out,remarks,bill_id,cash_id,
            curr_id,tr_type,user_id,session_id,param2,p_curr_id,p_id,p_remarks,p_ref_no)
            values(?,date(?),date(?),?,?,?,?
            ,(select id from customers where name=? and comp_id=?),?,?,?,?,''
            ,?,?,?,?)
";

        // The remarks copy runs only when the insert changed a row.
        DB.fun.sql_p query_remark_update = update_p_remarks();

        int flag = db1.excute_query_update_del(query, parameters);
        if(flag>0)
            db1.excute_query_update_del(query_remark_update.sql, query_remark_update.args);
        return flag;
    }
    /// <summary>
    /// Same guards as insert_row. The shared array is passed by index in placeholder order: index 1
    /// is reused for p_date, and the final three are the row key, session id and user id for the
    /// WHERE clause. The line's p_id and p_ref_no are not changed here.
    /// </summary>
    private int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (NewValues["cus_name"] == null || NewValues["amount"] == null || NewValues["curr_name"] == null)
            return 0;
        if (NewValues["cus_name"].ToString() == fund_name.Text)
            return 0;


        DB.fun db1 = this.define_db();
        object[] parameters = { NewValues["cus_name"],
                                 date_.Text,
                                 (int.Parse(ASPxRadioButtonList2.Value.ToString())==5)? "-1":"1",
                                 Math.Abs(double.Parse(NewValues["amount"].ToString())),
                                 Convert.ToString(NewValues["remarks"]),
                                 "-3",
                                 fund_name.Text,
                                 comp_id,
                                 NewValues["curr_name"].ToString(),
                                 int.Parse(ASPxRadioButtonList2.Value.ToString()),
                                 user_id,
            Session["session_id"], curr.Value,tr_id.Text,
        remarks.Text,doc_ref_no.Text,Keys["id"]};


        string query = @"update tr_p_temps set cus_id=?,
date_=date(?),""in_""=?,out=?,
remarks=?,bill_id=?,cash_id=(select id from customers where name=? and comp_id=?)
,curr_id=?,tr_type=?,user_id=?,session_id=?
,p_date=date(?),p_curr_id=?,p_remarks=?
where no_=? and session_id=? and user_id=?;";

        DB.fun.sql_p query_remark_update = update_p_remarks();

        int flag = db1.excute_query_update_del(query, parameters[0], parameters[1], parameters[2], parameters[3], parameters[4], parameters[5], parameters[6], parameters[7],
            parameters[8], parameters[9], parameters[10], parameters[11], parameters[1], parameters[12], parameters[14], parameters[16], parameters[11], parameters[10]);
        if (flag > 0)
            db1.excute_query_update_del(query_remark_update.sql, query_remark_update.args);
        return flag;
    }
    /// <summary>
    /// Returns 0 without a key. Of the array, only items 10, 11 and 12 (user id, session id and the
    /// row's id value) appear in the formatted statement.
    /// </summary>
    private int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null)
            return 0;

        DB.fun db1 = this.define_db();
        object[] parameters = { NewValues["cus_name"],
                                 date_.Text,
                                 (int.Parse(ASPxRadioButtonList2.Value.ToString())==5)? "-1":"1",
                                 Math.Abs(double.Parse(NewValues["amount"].ToString())),
                                 NewValues["remarks"],
                                 "-3",
                                 fund_name.Text,
                                 comp_id,
                                 NewValues["curr_name"],
                                 int.Parse(ASPxRadioButtonList2.Value.ToString()),
                                 user_id,
            Session["session_id"],
            NewValues["id"]};


        string query = string.Format(@"delete from  tr_p_temps  where no_='{12}' and session_id='{11}'
        and user_id={10};", parameters);

        return db1.excute_query_update_del(query);

    }
   
    
    /// <summary>
    /// Rebinding makes the grid re-read the staged lines after any change to tr_p_temps.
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
    /// Depth-first search: each naming container's own FindControl is tried before descending into
    /// children, and the first match wins; returns null when nothing matches.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control control = parent.FindControl(id);
        if (control == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                control = FindControlDeep(parent.Controls[i], id);
                if(control != null)
                {
                    break;
                }

            }
        }
        return control;
    }

   
    /// <summary>
    /// Opens the add-account popup inside the add_account control, pre-filled with the typed name
    /// and with the company id in its hidden field. An empty name does nothing.
    /// </summary>
    private void add_account_screen(string doc_ref_no_add)
    {
        
        if (doc_ref_no_add.Length == 0)
            return;
        ASPxCallbackPanel panel = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl pc2 = panel.FindControl("ASPxPopupControl2") as ASPxPopupControl;

        ASPxPanel p1 = pc2.FindControl("ASPxPanel1") as ASPxPanel;
        
        
        ASPxTextBox acc_name_add = p1.FindControl("acc_name_add") as ASPxTextBox;


        ASPxComboBox acc_parent_add = p1.FindControl("acc_parent_add") as ASPxComboBox;

        ASPxHiddenField hf_comp_id = p1.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);

        pc2.ShowOnPageLoad = true;

        acc_name_add.Text = doc_ref_no_add;
        acc_parent_add.Focus();


    }
    /// <summary>
    /// Opens the currency price popup for the header currency and date so a missing rate can be
    /// entered; currency 0 never needs one.
    /// </summary>
    private void add_currency_price()
    {
        if (curr.Value.ToString() == "0")
            return;
        ASPxCallbackPanel panel = add_curr_price.FindControl("ASPxCallbackPanel_add_curr") as ASPxCallbackPanel;
        ASPxPopupControl pc2 = panel.FindControl("ASPxPopupControl_add_curr") as ASPxPopupControl;

        ASPxPanel p1 = pc2.FindControl("ASPxPanel1") as ASPxPanel;


        ASPxTextBox curr_name_ = p1.FindControl("curr_name_") as ASPxTextBox;

        ASPxTextBox curr_price_date_ = p1.FindControl("curr_price_date_") as ASPxTextBox;

        ASPxSpinEdit curr_price_value = p1.FindControl("curr_price_value") as ASPxSpinEdit;
        ASPxHiddenField hf_comp_id = p1.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);
        
        pc2.ShowOnPageLoad = true;

        curr_name_.Text = curr.Text;
        curr_price_date_.Text = date_.Text;
        curr_price_value.Focus();


    }
    /// <summary>
    /// Rebinds after a delete so the grid reflects the staging table.
    /// </summary>
    protected void ASPxGridView1_RowDeleted(object sender, ASPxDataDeletedEventArgs e)
    {
       
        refresh_gv();
    }

    /// <summary>
    /// Sets the form title and the accounts group caption: one pair for type 5 and another for
    /// every other type.
    /// </summary>
    private void update_title()
    {
        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5)
        {
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند قبض";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "من حسابات:";

        }
        else
        {

            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند صرف";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "إلى حسابات:";

        }

    }
    /// <summary>
    /// Pushes header values onto the staged lines and resets every price field to 0. With false it
    /// touches only lines already carrying this document id. With true it stamps all of the
    /// session's lines with the current id, type and direction (-1 for type 5, else 1), which is
    /// how a type switch re-signs existing lines. The grid refreshes only when rows changed.
    /// </summary>
    private void update_doc_total(bool new_p_id)
    {


        DB.fun db1 = this.define_db();
        string iin = "0";
        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5)
        {
            iin = "-1";
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند قبض";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "من حسابات:";
        }
        else
        {
            iin = "1";
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند صرف";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "إلى حسابات:";
        }
        DB.fun.sql_p query = null;
        if (!new_p_id)
            query = new DB.fun.sql_p(
@"update tr_p_temps set curr_price=0,p_date=date(?),date_=date(?)
,p_curr_id=?,p_curr_price=0,curr_mod=0

,cash_id=(select id from customers where name=?  and comp_id=?) 
  where 
p_id=? and session_id=? and user_id=?", date_.Text, date_.Text, curr.Value, fund_name.Text, comp_id, tr_id.Text, Session["session_id"], user_id);
        else
            query = new DB.fun.sql_p(
@"update tr_p_temps set curr_price=0,p_date=date(?),date_=date(?),p_curr_id=?,p_curr_price=0,curr_mod=0
,cash_id=(select id from customers where name=?  and comp_id=?)   , p_id=?,tr_type=?,in_=?  where 
session_id=? and user_id=?
", date_.Text, date_.Text, curr.Value, fund_name.Text, comp_id, tr_id.Text, ASPxRadioButtonList2.Value.ToString(), iin, Session["session_id"], user_id);
       


       

        int flag = db1.excute_query_update_del(query.sql, query.args);
        if (flag > 0)
            refresh_gv();
    }

    /// <summary>
    /// Removes the fund's generated counter-entry: rows whose account equals the cash account and
    /// whose in_ differs from the type's line sign (1 for 6, -1 for 5). For type 5, lines have in_
    /// -1 and bill_save's counter-entry has in_ 1, so only the latter is deleted. Lines in currency
    /// 0 also get their price fields zeroed, all within one transaction.
    /// </summary>
    private void delete_cash_transactions()
    {
        DB.fun.sql_p query = new DB.fun.sql_p(@"delete from tr_p_temps where bill_id=-3 and cus_id=cash_id 
               and in_<>(case when tr_type=6 then 1 when tr_type=5 then -1 else 0 end)
          and cash_id=
         (select id from customers where name = ? and comp_id=?) and session_id=? and check_user(user_id,?)", get_fund_name(), comp_id, Session["session_id"], user_id);

        string query1 = string.Format(@"update tr_p_temps set curr_price=0 where curr_id=0
    and session_id='{0}' and user_id={1}", Session["session_id"], user_id);


        string query2 = string.Format(@"update tr_p_temps set p_curr_price=0 where p_curr_id=0
           and session_id ='{0}'
        and check_user(user_id,{1})", Session["session_id"], user_id);

        DB.fun db1 = this.define_db();
        db1.ExecuteTransaction(new object[] { query, query1,query2 });

    }
    /// <summary>
    /// For a new document the fund comes from the text box; for a loaded one it is the cash account
    /// name on the document's first staged line by no_.
    /// </summary>
    public string get_fund_name()
    {
        if (Session["doc_tr_id"] ==null || Session["doc_tr_id"].ToString().Length==0)
            return fund_name.Text;
        DB.fun db1 = this.define_db();
        string query = @"select b.name from tr_p_temps a,customers b where a.cash_id=b.id
                and p_id=? and session_id=? and user_id=? order by no_ limit 1";
        return db1.excute_query(query, Session["doc_tr_id"], Session["session_id"],user_id);

    }
    /// <summary>
    /// A failed licence check redirects away. An empty grid, or in new mode a positive result from
    /// get_doc_tr_id_check2 for this reference, type and id, ends the method with nothing saved.
    /// </summary>
    private void bill_save(bool reset)
    {
        DB.fun db1 = this.define_db();

        if(!db1.check_lisence())
        {

            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }

        if (ASPxGridView1.VisibleRowCount == 0)
            return;
        if(hf_opt.Get("cbVal").ToString()=="1" && db1.get_doc_tr_id_check2(doc_ref_no.Text, int.Parse(ASPxRadioButtonList2.Value.ToString()), tr_id.Text,comp_id)>0)
            return;
        
         // Strips any counter-entry already staged, so saving again does not leave two fund rows.
         delete_cash_transactions();


        // parameters[1] is the pending total of the staged lines from get_doc_account_pending and
        // becomes the document amount. parameters[11] is the record owner and starts as the
        // current user.
        object[] parameters = { tr_id.Text,db1.get_doc_account_pending(Session["session_id"].ToString(), user_id, tr_id.Text,comp_id),
        remarks.Text, 
        doc_ref_no.Text, 
        date_.Text,
            "-3",int.Parse(ASPxRadioButtonList2.Value.ToString()),
            fund_name.Text,
                Session["session_id"],
                user_id,comp_id,
        user_id
        };
        // When a loaded document is saved again, the owner is read back from the posted rows so
        // r_user_id keeps its first value.
        if (hf_opt.Get("cbVal").ToString() == "2" && Session["doc_tr_id"]!=null && Session["doc_tr_id"].ToString() != "")
            parameters[11] = db1.excute_query(@"select distinct r_user_id from transactions where p_id=? and comp_id=? 
   and bill_id=-3 and p_id<>0", parameters[0], parameters[10]);


        // Stamps the header's amount, remarks, reference, dates, type and cash account onto every
        // staged line of this document before copying.
        DB.fun.sql_p query1 = new DB.fun.sql_p(@"update tr_p_temps set
p_amount=?,p_remarks=?,p_ref_no=?,p_date=date(?),date_=date(?),bill_id=?,tr_type=?,
cash_id=(select id from customers where name=? and comp_id=?)
where p_id=? and session_id=? and user_id=?
", parameters[1], parameters[2], parameters[3], parameters[4], parameters[4], parameters[5], parameters[6], parameters[7], parameters[10], parameters[0], parameters[8], parameters[9]);


        DB.fun.sql_p query1_0 = new DB.fun.sql_p(@"delete from transactions 
where p_id=? and comp_id=? and bill_id=-3 and p_id<>0 ", parameters[0], parameters[10]);



        // Copies each staged line into transactions as posted, with the owner and company
        // appended.
        DB.fun.sql_p query1_1 = new DB.fun.sql_p(@"insert into transactions(p_id,p_amount,p_remarks,p_ref_no
    ,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,date_,
    p_date,curr_price,p_curr_price,tr_type,cash_id,curr_mod ,param1,param2,user_id,r_user_id,comp_id)

    select p_id,p_amount,p_remarks,p_ref_no
,cus_id,t_cus_id,out,in_,curr_id,p_curr_id,bill_id,remarks,date_,p_date,curr_price,p_curr_price,tr_type,
cash_id,curr_mod ,param1,param2,user_id,?,? 
     from tr_p_temps where p_id=? and session_id=? and user_id=? ", parameters[11], parameters[10], parameters[0], parameters[8], parameters[9]);

        // Adds the single fund row: the account is the cash account, out is the document total and
        // in_ is the line sign negated. Its remarks join the type name from tran_type, '/' with
        // p_remarks, and '#' with the reference, e.g. "/rent#17" after the name for remarks rent
        // and reference 17.
        DB.fun.sql_p query1_2 = new DB.fun.sql_p(@"insert into transactions(p_id,p_amount,p_remarks,p_ref_no
          ,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,date_,
          p_date,curr_price,p_curr_price,tr_type,cash_id,curr_mod,param2,user_id,r_user_id,comp_id )
          select p_id,p_amount,p_remarks,p_ref_no
          ,cash_id,t_cus_id
          ,?,in_*-1,
          p_curr_id, p_curr_id
          , bill_id, 
(select name from tran_type where id=?)||
(case when p_remarks=null or p_remarks='' then '' else
'/' || p_remarks end)
          || '#' || p_ref_no,
          date_, p_date,
          p_curr_price, p_curr_price
          , tr_type, cash_id, curr_mod, param2,user_id,?,?
           from tr_p_temps where p_id=? and session_id=? and user_id=? 
order by p_id desc limit 1 ", parameters[1], parameters[6], parameters[11], parameters[10], parameters[0], parameters[8], parameters[9]);

        int flag = 0;
        
        // Only a loaded document ("2") deletes its previously posted rows first; all steps share
        // one transaction, so a failure leaves the old posting in place.
        if (hf_opt.Get("cbVal").ToString() == "2")
            flag = db1.ExecuteTransaction(new object[] { query1, query1_0, query1_1, query1_2 });
        else
             flag = db1.ExecuteTransaction(new object[] { query1, query1_1, query1_2 });

        if (flag > 0)
        {

            // With reset, the saved id goes to doc_p_tr_id for printing and a blank document
            // starts. Otherwise the id stays in doc_tr_id and the form reloads in edit mode.
            if (reset)
            {
                Session["doc_p_tr_id"] = parameters[0];
                tr_id.Text = "";
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            } else
            {
                Session["doc_tr_id"] = parameters[0];
                tr_id.Text = Session["doc_tr_id"].ToString();
                ASPxFormLayout1.DataBind();
                reset_fields(false);
            }
           

            refresh_gv();
        }
        if (this.Context.Items["prevPage"] != null)
            ASPxWebControl.RedirectOnCallback(this.Context.Items["prevPage"].ToString());


    }

    /// <summary>
    /// Deletes the posted rows for this id, company and type; reset_fields(true) then clears the
    /// staged lines too. Building the array calls GetTotalSummaryValue, which needs a summary item
    /// tagged C2_Sum.
    /// </summary>
    private void bill_delete()
    {
        DB.fun db1 = this.define_db();

        if (!db1.check_lisence())
        {

            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }

        if (ASPxGridView1.VisibleRowCount == 0)
            return;

        object[] parameters = { tr_id.Text,
(GetTotalSummaryValue()),
remarks.Text, 
doc_ref_no.Text, 
date_.Text,
"-3",int.Parse(ASPxRadioButtonList2.Value.ToString()),
fund_name.Text,
Session["session_id"],
user_id,comp_id};


        DB.fun.sql_p query2 = new DB.fun.sql_p(@"delete from transactions 
where p_id=? and comp_id=? and bill_id=-3 and p_id<>0 and tr_type=?
", parameters[0], parameters[10], parameters[6]);


        int flag = db1.ExecuteTransaction(new object[] { query2 });
        if (flag > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }

    }
    /// <summary>
    /// hf "cbVal" carries the fund name chosen on the client; this is a separate hidden field from
    /// hf_opt.
    /// </summary>
    private void restore_fund_name()
    {
        if (hf.Contains("cbVal") && hf.Get("cbVal") != null)
            fund_name.Text = hf.Get("cbVal").ToString();
    }
    /// <summary>
    /// Parameter codes: -200 switches the buttons to edit mode; -300 refreshes fields without
    /// clearing; 1 saves and starts new; -1 deletes; 2 pushes the header to the lines; 3 applies a
    /// new fund; 4 switches the type; 5 saves, keeps the document and prints; 13 saves, starts new
    /// and prints. Any other text is treated as an account name.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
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

            if (e.Parameter.ToString().Equals("1"))
            {
                // When the currency is not 0 and has no price for the document date, the price
                // popup opens instead of saving; the user must enter a rate and save again.
                if (curr.Value.ToString() != "0" && 
                    base.check_curr_price_exist(curr.Value.ToString(), date_.Text.ToString())== 0)
                {
                    add_currency_price();
                    return;

                } else
                    bill_save(true);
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

                if (hf.Get("cbVal") != null)
                {
                    fund_name.Text = hf.Get("cbVal").ToString();
                    update_doc_total(false);
                }

                // The accounts list source is filtered by fund name, so it is rebound after the
                // fund changes.
                SqlDataSource_accounts.SelectParameters["fund_name"].DefaultValue = fund_name.Text;
                SqlDataSource_accounts.DataBind();
                return;
            }

            if (e.Parameter.ToString().Equals("4"))
            {
                // A type switch on a new document rebuilds it and takes the next reference number
                // for the new type. A loaded document keeps its id but gets a fresh reference
                // number. Either way, update_doc_total(true) re-signs the staged lines.
                Session["tr_type"] = ASPxRadioButtonList2.Value;
                if (Session["doc_tr_id"]==null || Session["doc_tr_id"].ToString()=="")
                {
                    ASPxFormLayout1.DataBind();
                    reset_fields(true);
                    set_doc_no(true);
                }
                    else
                        set_doc_no(false);
                
                update_doc_total(true);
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

            

            // Text that is not a number and matches no customer of this company opens the
            // add-account popup pre-filled with it. The document is reset first when the selected
            // type differs from the query string type.
            if (!base.is_number(e.Parameter.ToString())
                && base.check_cus_exist(e.Parameter.ToString(), comp_id) == 0)
            {
                if (Convert.ToString(ASPxRadioButtonList2.Value) != Request.QueryString["t"])
                {
                   

                    ASPxFormLayout1.DataBind();
                    reset_fields(true);
                   
                }

                add_account_screen(e.Parameter.ToString());
            }

        }

    }

    /// <summary>
    /// Saves without resetting, so the document stays loaded. The JSProperties travel back with the
    /// callback result as cp_redirect and cp_redirect_url pointing to print_doc.aspx.
    /// </summary>
    private void print_bill()
    {

        bill_save(false);
        if (hf_opt.Get("cbVal").ToString()=="2")
            Session["doc_p_tr_id"] = tr_id.Text;
        
            Session["tr_type"] = ASPxRadioButtonList2.Value;
            ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
            ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_doc.aspx";
       


    }
    /// <summary>
    /// After a successful save, reset_fields(true) has already set cbVal to "1", so the copy from
    /// the now-empty tr_id is skipped and doc_p_tr_id holds the id bill_save stored. With no id
    /// there, no redirect is sent.
    /// </summary>
    private void print_bill2()
    {
        bill_save(true);


        
            if (hf_opt.Get("cbVal").ToString()=="2")
                Session["doc_p_tr_id"] = tr_id.Text;

            if (Session["doc_p_tr_id"] == null)
                return;

            Session["tr_type"] = ASPxRadioButtonList2.Value;
            ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
            ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_doc.aspx";
        

    }
    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {

    }


    /// <summary>
    /// Cancels both the pending operation and the grid's edit mode.
    /// </summary>
    protected void CancelEditing(CancelEventArgs e)
    {

        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }
    // save changes
    protected void ASPxGridView1_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e)
    {
        // Deletes are applied first. If validation flagged an unknown account through cpHasErrors,
        // inserts and updates are skipped and the grid handles the batch itself. Setting Handled
        // to true tells the grid the staged table was already written here.
        get_user_info();
        restore_fund_name();
        DB.fun db1 = this.define_db();
        ASPxGridView returnedGridView = sender as ASPxGridView;

        foreach (var args in e.DeleteValues)
        {
            delete_row(args.Values, args.Keys);
        }

        if (returnedGridView.JSProperties.ContainsKey("cpHasErrors") && (bool)returnedGridView.JSProperties["cpHasErrors"])
        {
            e.Handled = false;
            return;
        }

        foreach (var args in e.InsertValues)
        {
            insert_row(args.NewValues);
        }

        foreach (var args in e.UpdateValues)
        {
            update_row(args.NewValues, args.Keys);
        }



        e.Handled = true;

    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
    }


    /// <summary>
    /// New lines default to the header currency, or 0 when none is chosen.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
       
        if(curr.Value==null)
            e.NewValues["curr_name"] = 0;
        else
            e.NewValues["curr_name"] = curr.Value;

    }
    /// <summary>
    /// Writes single-row edits straight to the staging table.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        update_row(e.NewValues, e.Keys);
    }
    /// <summary>
    /// Account, currency and amount are required. A line using the fund itself skips further
    /// checks. A non-numeric account is reported as not found, and client properties ask the page
    /// to offer adding it.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {

        DB.fun db1 = this.define_db();
        col_names.Clear();
        col_names.Add("cus_name");
        col_names.Add("curr_name");
        col_names.Add("amount");
        foreach (GridViewColumn column in ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = column as GridViewDataColumn;
            if (dataColumn == null) continue;

            if (col_names.Contains(dataColumn.FieldName) && e.NewValues[dataColumn.FieldName] == null)
            {

                e.Errors[dataColumn] = "*Required";
            }
        }


        if (e.NewValues["cus_name"]==null) return;
        if (e.NewValues["cus_name"].ToString() == fund_name.Text)
            return;
        if (!base.is_number(e.NewValues["cus_name"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["cus_name"]] = e.NewValues["cus_name"].ToString() + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["cus_name"].ToString();
        }
        if (e.NewValues["amount"] == null)
            return;

        // For type 6, when sys_conf row 14 is "0", the fund's balance in the header currency must
        // cover the pending total plus this line. Example: balance 1000, pending 700 including
        // this line's old 200, new amount 600: 700-200+600 = 1100 > 1000, so the error reports 500
        // remaining.
        if(Session["tr_type"] != null && Session["tr_type"].ToString() == "6")
        {
            string dd = db1.excute_query("select value_ from sys_conf where id=14");
            if (dd == "0")
            {
                double FundBal =
                    db1.get_account_bal(fund_name.Text, comp_id, curr.Value.ToString());

                double CurrentPending = 0;


                CurrentPending = db1.get_doc_account_pending(Session["session_id"].ToString(), user_id, tr_id.Text, comp_id);
                double PaidAmount = double.Parse(e.NewValues["amount"].ToString());

                if (!e.IsNewRow)
                {
                    CurrentPending -= double.Parse(e.OldValues["amount"].ToString());
                }
                double Remaning = FundBal - CurrentPending;

                if ((CurrentPending + PaidAmount) > FundBal)
                    e.Errors[ASPxGridView1.Columns["amount"]] = "رصيد " + fund_name.Text + " المتبقي: " + Remaning;
            }
        }
        

        

        
        
        



    }

    /// <summary>
    /// Keeps only the first error recorded for a column; later ones for the same column are
    /// ignored.
    /// </summary>
    void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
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
    /// Reads the grid total tagged C2_Sum and returns its absolute value. First throws when no
    /// summary has that tag.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        ASPxSummaryItem unitPriceSummary = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");

        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(unitPriceSummary).ToString()));
    }

    /// <summary>
    /// The add button is hidden while a grid row is being edited.
    /// </summary>
    protected void btnAdd_Load(object sender, EventArgs e)
    {
        ASPxButton btn = (ASPxButton)sender;

        btn.Visible = !ASPxGridView1.IsEditing;
    }
    protected void ASPxGridView1_ParseValue(object sender, ASPxParseValueEventArgs e)
    {

    }
    protected void ASPxGridView1_StartRowEditing(object sender, ASPxStartRowEditingEventArgs e)
    {
        bool isNewRow = ASPxGridView1.IsNewRowEditing;


    }

    /// <summary>
    /// The header amount must equal the grid total as text. A total of 1500 formats as "1500", so
    /// typing "1500.00" fails, and the error shows the expected total.
    /// </summary>
    protected void amount_Validation(object sender, ValidationEventArgs e)
    {
        string gv_value = GetTotalSummaryValue().ToString();
        if (gv_value.Length == 0)
        {

            e.IsValid = true;
            return;
        }
        if (!amount.Text.Equals(gv_value))
        {
            e.IsValid = false;
            e.ErrorText = "*" + gv_value;
        }
        else
        {
            e.IsValid = true;
            if (amount.Text.Length == 0)
                amount.Text = gv_value;
        }


    }


    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {

    }


    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {

       



    }
    /// <summary>
    /// The fund field renders as a hyperlink showing the bound value, with no target.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {


            ASPxHyperLink hl = e.LayoutItem.GetNestedControl() as ASPxHyperLink;
            hl.Text = e.NestedControlValue.ToString();
            hl.NavigateUrl = "";

        }


    }


    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {
      
    }

 

    /// <summary>
    /// Amount cells are formatted by the base class's format_number; other columns keep their
    /// default text.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "amount")
            e.DisplayText = base.format_number(e.Value);
    }
}
