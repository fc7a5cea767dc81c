/*
 * Handles entry, editing and deletion of single transactions between a chosen account and a fund
 * account, and shows a grid of the selected account's transactions. Page_Load loads the company,
 * user and branch ids from session on every request. On first load it resets the form and, when
 * Session["tr_row"] holds a row, switches to edit mode with that row. Client callbacks reach
 * ASPxCallbackPanel1_Callback, which turns a typed account name into an id (or opens the
 * add-account popup) and requires a currency price for a non-zero currency before add_tran writes
 * to the transactions table. The hidden field key "cbVal" carries the chosen fund name across
 * requests, and refresh_gv rebinds the grid after each successful write.
 */
using System;
using System.Web.Profile;
using System.Data;

using System.Web;
using Microsoft.AspNet.Identity.Owin;
using DevExpress.Web;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DevExpress.Data;

public partial class userControls_transactions_opening : mohaseb.ControlBase
{


    /// <summary>
    /// Placeholder values that get_user_info overwrites at the start of each handler that calls it.
    /// </summary>
    String comp_id = "0";
    string user_id = "-1";
    string br_id = "0";

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs before VerifyPermission and before any handler, so the session ids are set for the
        // whole request.
        get_user_info();

        VerifyPermission((int)PagePermission.Add_Permission);

        if (!IsPostBack)
        {

            get_user_info();

            VerifyPermission((int)PagePermission.Add_Permission);

            if (Session["mobile"] != null)
                ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = FormLayoutAdaptivityMode.SingleColumnWindowLimit;
            ASPxFormLayout1.DataBind();
            ASPxGridView1.DataBind();
            // Passing true clears the stored fund name and loads the default fund, so a fresh form
            // never reuses a fund from an earlier visit.
            reset_fields(true);
            // A stored row puts the form into edit mode; the callback clears it after add_tran
            // runs.
            if (Session["tr_row"] != null)
                fetch_values(Session["tr_row"] as object[]);
            Page.Title = "رصيد إفتتاحي";
        }
        // Runs on every request, callbacks included, so the grid's data source parameters are set
        // before DevExpress binds it.
        refresh_gv();

    }

    private void get_user_info()
    {
        reset_sessions_info();
        // Calling ToString on a missing session entry throws NullReferenceException, so these keys
        // must be set before the control loads.
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    /// <summary>
    /// Expects the row layout 0 id, 2 account name, 3 date, 4 and 5 the two amount columns, 6
    /// remarks, 7 currency, 8 fund name.
    /// </summary>
    private void fetch_values(object[] values)
    {
        acc_name.Text = values[2].ToString();

        date_.Value = values[3];
        // Only one of the two amount columns is expected to be non-zero, so their sum is that
        // amount, e.g. 250 and 0 give 250.
        amount.Text = (double.Parse(values[4].ToString()) + double.Parse(values[5].ToString())).ToString();
        // A plain string test: "0" in column 5 picks side "1", and any other text, including
        // "0.00", picks "-1"; add_tran's update reads this to decide which column gets the
        // account.
        if (values[5].ToString() == "0")
            l_cr_db.Value = "1";
        else
            l_cr_db.Value = "-1";
        remarks.Text = values[6].ToString();
        tr_id.Text = values[0].ToString();
        curr.Text = values[7].ToString();

        fund_name.Text = values[8].ToString();
        hf.Set("cbVal", values[8]);
        hide_controls(true);
        fund_name.Text = hf.Get("cbVal").ToString();
        refresh_gv();
        // Clears grid focus so no grid row looks selected while the loaded row is being edited.
        ASPxGridView1.FocusedRowIndex = -1;
    }

    /// <summary>
    /// true puts the form in edit mode (save group, save button submits) and false in add mode (add
    /// group, credit and debit buttons submit).
    /// </summary>
    public void hide_controls(bool b)
    {

        ASPxFormLayout1.FindItemOrGroupByName("l_save").ClientVisible = b;

        ASPxFormLayout1.FindItemOrGroupByName("l_add").ClientVisible = !b;
        btn_save.UseSubmitBehavior = b;
        btn_credit.UseSubmitBehavior = !b;
        btn_debit.UseSubmitBehavior = !b;
        if (b)
            amount.Focus();
        if (!b)
        {
            // The final visibility follows the pageAdd or pageEdit permission flag, overriding the
            // value set at the top.
            ASPxFormLayout1.FindItemOrGroupByName("l_add").ClientVisible = pageAdd;
            return;
        }
        ASPxFormLayout1.FindItemOrGroupByName("l_save").ClientVisible = pageEdit;
    }

    private void reset_fields(bool first)
    {
        // All buttons are switched off first, then hide_controls(false) turns credit and debit
        // back on.
        btn_credit.UseSubmitBehavior = false;
        btn_debit.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_save.UseSubmitBehavior = false;
        hide_controls(false);
        // Keeps a date the user already chose so several entries can share it; only an empty date
        // falls back to today.
        date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
        // Currency "0" skips the currency-price check in the callback.
        curr.Value = curr.Value == null ? "0" : curr.Value;
        DB.fun db = define_db();
        if (first)
        {
            hf.Set("cbVal", null);
            // Loads the name of the customer row with id -13 for this company as the default fund.
            fund_name.Text = db.excute_query("select name from customers where id=-13 and comp_id=" + comp_id);
        }
        else if (hf.Get("cbVal") != null)
            fund_name.Text = hf.Get("cbVal").ToString();
        amount.Text = "";
        remarks.Text = "";
        tr_id.Text = "";
        if (acc_name.Text.ToString().Length == 0)
            acc_name.Focus();
        else
            amount.Focus();
        // Rebinds the account combo with every account of the company, unfiltered.
        populate_search_data();
    }


    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        DB.fun db = define_db();
        get_user_info();
        if (comp_id == null) return;
        // sql_search takes comp_id as {0}; the filter, with quotes doubled, is {1} and is matched
        // against phone, account number and name joined into one string.
        string sql = String.Format(sql_search + " where (a.phone||a.acc_id::text||a.acc_name) like '%{1}%'", comp_id, sql_text(e.Filter));
        DataTable dt = db.Get_Data(sql);
        acc_name.DataSource = dt;
        acc_name.DataBind();

    }

    protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, ListEditItemRequestedByValueEventArgs e)
    {

    }

    private void populate_search_data()
    {
        DB.fun db = define_db();
        CustomUserManager manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();
        if (comp_id == null) return;
        string sql = String.Format(sql_search, comp_id);
        DataTable dt = db.Get_Data(sql);
        acc_name.DataSource = dt;
        acc_name.DataBind();
    }


    /// <summary>
    /// mode is the numeric js_mode value as text; Update and Delete change an existing row, and any
    /// other value inserts a new row with mode stored in the "in" column.
    /// </summary>
    protected void add_tran(string mode)
    {
        get_user_info();
        DB.fun db = define_db();
        if (db.check_lisence() == false)
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        // The update and delete statements match only rows with bill_id -1, this company, and
        // where check_user accepts the current user.
        if (mode.Equals(((int)js_mode.Update).ToString()))
        {
            object[] arr_current_bill = new object[]
            {
                sql_text(acc_name.Value),
                sql_text(date_.Text),
                "1",
                Math.Abs(double.Parse(amount.Text)),
                sql_text(remarks.Text),
                "-1",
                sql_text(hf.Get("cbVal") == null?fund_name.Text:hf.Get("cbVal")),
                comp_id,
                sql_text(curr.Value),
                sql_text(tr_id.Text),
                user_id
            };
            string sql = "";
            // Side "1" writes the account to cus_id and the fund to t_cus_id; other sides swap the
            // two.
            if (l_cr_db.Value.ToString().Equals("1"))
                sql = String.Format(@"update transactions 
            set cus_id='{0}',date_='{1}'
            ,""in""='{2}',out='{3}',remarks='{4}',bill_id='{5}'
            ,t_cus_id=(select id from customers where name='{6}' and comp_id={7})
            ,fund_id=(select id from customers where name='{6}' and comp_id={7}),user_id={10},
comp_id={7},
           curr_id='{8}' where id='{9}' and bill_id=-1 and comp_id={7} and check_user(r_user_id,{10})", arr_current_bill);
            else
                sql = String.Format(@"update transactions 
            set t_cus_id='{0}',date_='{1}'
            ,""in""='{2}',out='{3}',remarks='{4}',bill_id='{5}'
            ,cus_id=(select id from customers where name='{6}' and comp_id={7})
            ,fund_id=(select id from customers where name='{6}' and comp_id={7}),user_id={10},
           curr_id='{8}' where id='{9}' and bill_id=-1 and comp_id={7} and check_user(r_user_id,{10})", arr_current_bill);

            // When no row changes, the fields are left as they are and the grid is not refreshed.
            int response = db.excute_query_update_del(sql);
            if (response <= 0)
            {
                return;
            }
            reset_fields(false);
            refresh_gv();
            return;
        }
        if (mode.Equals(((int)js_mode.Delete).ToString()))
        {

            object[] arr_current_bill = new object[]
            {
                sql_text(tr_id.Text),
                comp_id,
                user_id,
            };
            string sql = "";
            sql = String.Format(@"delete from transactions where id='{0}' and comp_id={1} 
and bill_id=-1 and check_user(r_user_id,{2})", arr_current_bill);

            int response = db.excute_query_update_del(sql);
            if (response <= 0)
            {
                return;
            }
            reset_fields(false);
            refresh_gv();

            return;
        }

        // Values go through "?" placeholders in this order: account, date, mode, amount, remarks,
        // -1, then fund name and comp_id for the fund_id lookup, currency, user_id twice
        // (r_user_id and user_id), and comp_id again.
        object[] arr_bill = new object[]
        {
            acc_name.Value,
            date_.Text,
            mode,//bill_type
            Math.Abs(double.Parse(amount.Text)),//the amount is always positive
            remarks.Text,
            "-1",//bill number will not be inserted
            hf.Get("cbVal") == null?fund_name.Text:hf.Get("cbVal"),//cf_id
            comp_id,
            curr.Value,
            user_id
        };
        // Math.Abs above turns "-50" into 50; an empty or non-numeric amount makes double.Parse
        // throw before this runs.
        int response1 = db.excute_query_update_del(@"insert into transactions
(cus_id,date_,""in"",out,remarks,bill_id,fund_id,curr_id,r_user_id,user_id,comp_id) 
values(?,?,?,?,?,?
            ,(select id from customers where name=? and comp_id=?),?,?,?,?)", arr_bill[0], arr_bill[1], arr_bill[2], arr_bill[3], arr_bill[4],
            arr_bill[5], arr_bill[6], arr_bill[7], arr_bill[8], arr_bill[9], arr_bill[9], arr_bill[7]);
        if (response1 <= 0)
        {
            return;
        }
        reset_fields(false);
        refresh_gv();

    }

    /// <summary>
    /// Doubles each single quote so text fits inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null stays null.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    private void refresh_gv()
    {
        // Skips binding until the combo value is a numeric id; a name typed but not yet resolved
        // is ignored.
        if (acc_name.Value == null || acc_name.Text.ToString().Length == 0) return;
        if (!is_number(acc_name.Value.ToString()))
            return;
        SqlDataSource_gv.SelectParameters["comp_id"].DefaultValue = comp_id;
        SqlDataSource_gv.SelectParameters["b_id"].DefaultValue = acc_name.Value.ToString();
        ASPxGridView1.DataBind();
    }

    public void ListnerMethod(string message)
    {
        remarks.Text = message;
    }

    /// <summary>
    /// Lists the company's accounts, leaving out those whose parent id starts with 211, the parent
    /// under which account_money_ButtonClick creates fund accounts.
    /// </summary>
    private string sql_search =
        @"
        select a.id,a.acc_id,a.acc_name,a.acc_parent,a.phone
        from(
        select a.id,a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0} and a.acc_p_id::text not like '211%'
      
        ) as a ";

    /// <summary>
    /// Reaches the text box and parent combo through the nested callback panel, popup and panel of
    /// the add_account control; a missing control gives a NullReferenceException.
    /// </summary>
    private void add_account_screen(string acc_name_add)
    {
        get_user_info();

        ASPxCallbackPanel ASPxCallbackPanel2 = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl ASPxPopupControl2 = ASPxCallbackPanel2.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel ASPxPanel1 = ASPxPopupControl2.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_add2 = ASPxPanel1.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_add = ASPxPanel1.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxButton btn_add2 = ASPxPanel1.FindControl("btn_add") as ASPxButton;
        ASPxHiddenField hf_comp_id = ASPxPanel1.FindControl("hf_comp_id") as ASPxHiddenField;
        // The popup reads the company id from this hidden field under the key "cpVal".
        hf_comp_id.Set("cpVal", comp_id);
        ASPxPopupControl2.ShowOnPageLoad = true;
        acc_name_add2.Text = acc_name_add;
        acc_parent_add.Focus();
    }

    /// <summary>
    /// Opens the currency-price popup with the current currency and date filled in, so the user
    /// only types the price.
    /// </summary>
    private void add_currency_price()
    {
        if (curr.Value.ToString() == "0")
            return;
        ASPxCallbackPanel ASPxCallbackPanel_add_curr = add_curr_price.FindControl("ASPxCallbackPanel_add_curr") as ASPxCallbackPanel;
        ASPxPopupControl ASPxPopupControl_add_curr = ASPxCallbackPanel_add_curr.FindControl("ASPxPopupControl_add_curr") as ASPxPopupControl;
        ASPxPanel ASPxPanel1 = ASPxPopupControl_add_curr.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox curr_name_ = ASPxPanel1.FindControl("curr_name_") as ASPxTextBox;
        ASPxTextBox curr_price_date_ = ASPxPanel1.FindControl("curr_price_date_") as ASPxTextBox;
        ASPxSpinEdit curr_price_value = ASPxPanel1.FindControl("curr_price_value") as ASPxSpinEdit;
        ASPxHiddenField hf_comp_id = ASPxPanel1.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);
        ASPxPopupControl_add_curr.ShowOnPageLoad = true;

        curr_name_.Text = curr.Text;
        curr_price_date_.Text = date_.Text;

        curr_price_value.Focus();
    }

    /// <summary>
    /// A non-empty parameter becomes the grid's account id, but only when the combo already holds a
    /// numeric id; otherwise the combo value is used, or "0" when it is empty.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        get_user_info();
        if (e.Parameters.Length > 0)
        {
            if (!is_number(acc_name.Value.ToString()))
                return;
            SqlDataSource_gv.SelectParameters["comp_id"].DefaultValue = comp_id;
            SqlDataSource_gv.SelectParameters["b_id"].DefaultValue = e.Parameters.ToString();
            ASPxGridView1.DataBind();
            return;
        }

        SqlDataSource_gv.SelectParameters["comp_id"].DefaultValue = comp_id;
        SqlDataSource_gv.SelectParameters["b_id"].DefaultValue = (acc_name.Value == null ? "0" : acc_name.Value.ToString());
        ASPxGridView1.DataBind();
    }

    protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
     
    }

    /// <summary>
    /// A non-empty parameter is a js_mode value; Back and Refresh only change the form, any other
    /// value goes on to a write.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString().Equals(((int)js_mode.Back).ToString()))
            {
                hide_controls(true);
                // Throws if no fund name is stored under "cbVal".
                fund_name.Text = hf.Get("cbVal").ToString();
                return;

            }
            if (e.Parameter.ToString().Equals(((int)js_mode.Refresh).ToString()))
            {
                reset_fields(false);
                return;

            }
            // A non-numeric value means the user typed a name that was not picked from the list.
            if (!is_number(acc_name.Value.ToString()))
            {

                // An unknown name opens the add-account popup with the name filled in, and nothing
                // is saved on this callback.
                if (check_cus_exist(acc_name.Text, comp_id) == 0)
                {//new customer
                    add_account_screen(acc_name.Text);
                    return;
                }
                DB.fun db = define_db();
                string sql1_ = string.Format("select id from customers where comp_id={0} and name='{1}'", comp_id, sql_text(acc_name.Text));
                // Replaces the typed name with the id of the customer that has that exact name in
                // this company.
                acc_name.Value = db.excute_query(sql1_);

            }

            if (curr.Value.ToString() != "0")
                if (check_curr_price_exist(curr.Value.ToString(), date_.Text.ToString()) == 0)
                {
                    // Tells the client script that the save was stopped so the price popup can be
                    // filled in first.
                    ASPxGridView1.JSProperties["cpHasError"] = true;
                    add_currency_price();
                    return;
                }

            add_tran(e.Parameter.ToString());
            // Cleared even when add_tran returned early without writing, so the form leaves edit
            // mode for later loads.
            Session["tr_row"] = null;

        }
    }

    /// <summary>
    /// Creates a new fund account under parent 211, selects it as the fund, closes the popup and
    /// rebinds the fund list so it shows up.
    /// </summary>
    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
        account_money.Validate();
        if (account_money.Text.Length > 0)
        {
            DB.fun db = define_db();
            int response = db.excute_query_update_del(
                    String.Format("insert into customers(name,acc_p_id,comp_id) values('{0}',211,{1})",
            sql_text(account_money.Text), comp_id));
            if (response > 0)
            {
                fund_name.Text = account_money.Text;
                ASPxPopupControl1.ShowOnPageLoad = false;
                ASPxRadioButtonList1.DataBind();
                hf.Set("cbVal", account_money.Text);
                account_money.Text = "";
                remarks.Focus();

            }
        }
    }

    /// <summary>
    /// Uses the same filter as add_tran's delete, and always cancels the event so the grid's own
    /// data source never runs a delete; the grid is refreshed only when a row was removed.
    /// </summary>
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        DB.fun db = define_db();
        string sql = string.Format(@"delete from transactions where id={0} 
and comp_id={1} and check_user(r_user_id,{2}) and bill_id=-1", e.Keys["id"], comp_id, user_id);
            int response = db.excute_query_update_del(sql);
            if (response > 0)
                refresh_gv();
            e.Cancel = true;

    }

    /// <summary>
    /// Only the credit and debit amount columns are formatted with format_number; other columns
    /// keep their default text.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "cr_amount" || e.Column.FieldName == "db_amount")
        {
            e.DisplayText = format_number(e.Value);
        }
    }
}
