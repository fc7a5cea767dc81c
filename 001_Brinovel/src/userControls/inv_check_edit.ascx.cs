/*
 * Builds an inventory check for one branch. refresh_gv has the database layer rebuild a per-branch
 * view inv_check_v_<branch> for the chosen bill range and date, then shows only items whose
 * difference is non-zero at 7 decimals. Client actions arrive in ASPxCallbackPanel1_Callback as
 * parameter codes: "1" posts the differences as two adjustment bills, one for negative differences
 * and one for positive ones, and "5" hands print filters over through Session. Grid batch edits go
 * to the items_temp scratch table, scoped by session id and user, through insert_row, update_row
 * and delete_row, and a background thread then recomputes item balances.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Web;
using System.Data.SqlClient;
using DevExpress.Web.Data;
using System.Collections.Specialized;
using Microsoft.AspNet.Identity;
using System.Web.UI.WebControls;
using System.Data;



    public partial class userControls_inv_check_edit:mohaseb.ControlBase
    {
        /// <summary>
        /// These are defaults until get_user_info copies the Session values over them; the queries
        /// and grid defaults below read these fields.
        /// </summary>
        private String comp_id = "0";
        private String user_id = "1";
        private String br_id = "0";
        /// <summary>
        /// Query template whose {0} takes a company id; it lists customers with their parent
        /// account name and phone, leaving out customers whose acc_p_id text starts with 211.
        /// </summary>
        String sql_search ="\r\n        select a.id,a.acc_id,a.doc_ref_no,a.acc_parent,a.phone\r\n        from(\r\n        select a.id,a.id_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name doc_ref_no,acc_p_id::text parent_id,\r\n                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,\r\n        a.email,a.address address\r\n                from customers a\r\n                where a.comp_id={0} and a.acc_p_id::text not like '211%'\r\n      \r\n        ) as a";
        /// <summary>
        /// Refilled in RowValidating with the three required grid field names before each check.
        /// </summary>
        private List<string> col_names = new List<string>();
        /// <summary>
        /// Calls reset_sessions_info first, then reads the company, user and branch ids from
        /// Session; a missing entry makes ToString throw.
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
            // Runs on every request, callbacks and batch updates included, so handlers later in
            // the lifecycle see the Session ids instead of the field defaults.
            get_user_info();
            VerifyPermission((int)mohaseb.global.permissions.bill);

            if (!IsPostBack)
            {
                get_user_info();
                VerifyPermission((int)mohaseb.global.permissions.bill);
                date_.Value = DateTime.Now;
                // Each combo is bound before SelectedIndex is set so its first item exists;
                // refresh_gv below calls br_name.Value.ToString() and would throw on a null
                // selection.
                br_name.DataBind();
                br_name.SelectedIndex = 0;
                f_bill_no.DataBind();
                t_bill_no.DataBind();
                f_bill_no.SelectedIndex = 0;
                t_bill_no.SelectedIndex = 0;
         
                refresh_gv();

            }
        }
        /// <summary>
        /// The thread is started and not joined, so the request can finish before update_item_qty
        /// writes Session["item_balance"].
        /// </summary>
        private void item_qty_thread()
        {

            System.Threading.ThreadStart threadDelegate = new System.Threading.ThreadStart(update_item_qty);
            System.Threading.Thread newThread = new System.Threading.Thread(threadDelegate);
            newThread.Start();
        }
        private void update_item_qty()
        {
           
                DB.fun db = define_db();
                int reference = 0;
                Boolean is_edit = false;
                // An absent or empty inv_tr_id leaves reference at 0; any other value must parse
                // as an integer.
                if (Session["inv_tr_id"] != null && Session["inv_tr_id"].ToString() != "")
                    reference = Int32.Parse(Session["inv_tr_id"].ToString());
                // br_name must hold a value that parses as int; the result is kept in
                // Session["item_balance"].
                Session["item_balance"] = db.update_item_qty_balance(reference,0,int.Parse(br_name.Value.ToString()), 1, false, is_edit, Session["user_id"].ToString(), Session["session_id"].ToString());

        }
        /// <summary>
        /// The buttons end up visible according to pageEdit (add) and pageView (print), which
        /// overwrite the first true assignments; with UseSubmitBehavior false they do not use the
        /// browser's form submit.
        /// </summary>
        public void hide_controls(Boolean b)
        {

            btn_add.ClientVisible = true;
                btn_print.ClientVisible = true;
      
            btn_add.UseSubmitBehavior = false;

            btn_print.UseSubmitBehavior = false;
            btn_add.ClientVisible = pageEdit;
            btn_print.ClientVisible = pageView;
        }
        
        private void reset_table()
        {
            DB.fun db = define_db();
            // Removes this session's scratch rows that check_user matches to the current user;
            // both ids are formatted straight into the SQL text.
            String sql = string.Format("delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]);
            db.excute_query_update_del(sql);
        }
        private void get_temp_TRS(String session_id, String comp_id_, String user_id_, String tr_id_)
        {
            reset_table();
            DB.fun db = define_db();
            string query = string.Format("delete from items_temp where  session_id='{1}' \r\nand check_user(user_id,{2}) ", tr_id_, session_id, user_id_);
            // Copies every line of bill tr_id_ from bill_transactions2 into items_temp, tags each
            // row with this session and user, and stores cost_price + sls_u_price as the price.
            string query2 = string.Format("\r\ninsert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,\r\nbase_unit,tax_id,t_val,discount_id,d_val,session_id,user_id)\r\n             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,\r\nbase_unit,tax_id,t_val,discount_id,d_val,'{2}','{3}'\r\n             from bill_transactions2 \r\nwhere bill_id={0}  ", tr_id_, comp_id_, session_id, user_id_);

            // Both statements are passed together to ExecuteTransaction, and then their text is
            // written with insert_log.
            db.ExecuteTransaction(new string[] { query, query2 });
            db.insert_log("query=" + query + "\n" + query2);
        }
        /// <summary>
        /// With isNew, it clears the open bill id and the scratch rows, and it fills date and
        /// branch only when they are empty. In both cases Session["tr_type"] is set, which
        /// OnItemsRequestedByFilterCondition later parses as an int.
        /// </summary>
        private void reset_fields(bool isNew)
        {
            if (isNew)
            {
                Session["inv_tr_id"] = "";
                reset_table();
            }
            hide_controls(!isNew);
            DB.fun db = define_db();
            h_comp_id.Text = comp_id;

            if (isNew)
            {
                date_.Value = (date_.Value == null ? DateTime.Now.Date : date_.Value);
                tr_id.Text = "";
                br_name.Value = (br_name.Value == null ? br_id : br_name.Value);
            }
            Session["tr_type"] = (int)mohaseb.global.Bill_type.valued_inventory_check;
        }

        int insert_row(System.Collections.Specialized.OrderedDictionary NewValues)
        {
            // A row without item, unit or quantity is skipped and reports 0 rows; the quantity is
            // stored as an absolute value, so -3 and 3 both insert 3.
            if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null) return 0;
            DB.fun db = define_db();
            object[] p = {
                             NewValues["item_id"],//0
                NewValues["unit_id"],//1
                Math.Abs(Double.Parse(NewValues["qty"].ToString())),//2
              0,
                 NewValues["remark"],//4
                 4,//5
                DateTime.Now,//6
                this.comp_id,//7
                this.user_id,//8
                DateTime.Now,//9
                this.user_id,
                Session["session_id"],
                0
            };


            // unit_id arrives as a unit name: it is turned into units.id, and together with the
            // item it finds u_val in unit_item, while item_type_id and base_unit come from the
            // items row.
            string query = "insert into items_temp(item_id,item_type_id,qty,qty_t,curr_id,remark,unit_id,u_val,\r\nbase_unit,qty_pr,\r\nuser_id,session_id)\r\n            values(?,(select item_type_id from items where id=?),?,?\r\n\r\n,?,?,(select id from units where name=?)\r\n            ,(select u_val from unit_item where item_id=? and unit_id=(select id from units where name=?)),\r\n(select unit_id from items where id=?),?,\r\n?,?)";
            // The markers are filled in order: p[0], p[0], p[2], p[2] for item, type lookup, qty
            // and qty_t; p[12] (0) for curr_id; p[4] for remark; p[1] for the unit lookup; p[0]
            // and p[1] for u_val; p[0] for base_unit; p[2] for qty_pr; then p[10] user and p[11]
            // session.
            int count_r = db.excute_query_update_del(query, p[0], p[0], p[2], p[2], p[12], p[4], p[1], p[0], p[1], p[0], p[2], p[10], p[11]);
            if (count_r > 0)
                refresh_gv();
            return count_r;
        }


        int update_row(System.Collections.Specialized.OrderedDictionary NewValues, System.Collections.Specialized.OrderedDictionary Keys)
        {
            if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null) return 0;
            DB.fun db = define_db();
            object[] p = {
                             NewValues["item_id"],//0
                NewValues["unit_id"],//1
                Math.Abs(Double.Parse(NewValues["qty"].ToString())),//2
              0,
                 NewValues["remark"],//4
                 4,//5
                DateTime.Now,//6
                this.comp_id,//7
                this.user_id,//8
                DateTime.Now,//9
                this.user_id,//10
                Session["session_id"],//11
                0,//12
                null,//13
                null,//14
                null,//15
                Keys["id"]//16
            };


            // The row is found by no_ = Keys["id"] and must also match this session and user, so
            // rows of other sessions are never changed.
            string query = "update items_temp set item_id=?,\r\nitem_type_id=(select item_type_id from items where id=?),\r\nunit_id=(select id from units where name=?),qty=?,qty_t=?,qty_pr=?,\r\n\r\nremark=?,\r\nu_val=(select u_val from unit_item where item_id=? \r\nand unit_id=(select id from units where name=?)\r\n)\r\n,curr_id=?\r\n\r\n,user_id=?,session_id=?\r\n\r\nwhere no_=? and session_id=? and user_id=?;";

            // The fifteen markers in order are p[0], p[0], p[1], then p[2] three times for qty,
            // qty_t and qty_pr, then p[4], p[0], p[1], p[12] for curr_id, p[10] and p[11] as the
            // new user and session, and finally p[16], p[11], p[10] for the WHERE clause.
            int count_r = db.excute_query_update_del(query, p[0], p[0], p[1], p[2], p[2], p[2], p[4], p[0], p[1], p[12], p[10], p[11], p[16], p[11], p[10]);
            if (count_r > 0) refresh_gv();
            return count_r;
        }

        int delete_row(System.Collections.Specialized.OrderedDictionary NewValues, System.Collections.Specialized.OrderedDictionary Keys)
        {
            // Without a key the method returns 0; the statement below uses only p[10], p[11] and
            // p[12].
            if (Keys["id"] == null) return 0;
            DB.fun db = define_db();
            object[] p = {
                             NewValues[""],//0
                NewValues[""],//1
                NewValues[""],//2
                NewValues[""],//3
                 NewValues[""],//4
                 NewValues[""],//5
                
                this.comp_id,//6
                 NewValues[""],//7
                this.user_id,//8
                NewValues[""],//9
              
                this.user_id,//10
                Session["session_id"],//11
                NewValues["id"]//12
            };


            // p is passed as the whole format array, so {10}, {11} and {12} are the user id,
            // session id and NewValues["id"], and the row is removed by no_ within this session
            // and user.
            string query = string.Format("delete from  items_temp  where no_='{12}' and session_id='{11}'\r\n        and user_id={10};", p);
            int count_r = db.excute_query_update_del(query);
            if (count_r > 0) refresh_gv();
            return count_r;
        }




        /// <summary>
        /// Rebuilds and reloads the grid after every change that affects rows; it also runs at the
        /// end of a successful save or delete.
        /// </summary>
        private void refresh_gv()
        {
            DB.fun db = define_db();
            // Bill-number combos with no value are passed as "-1"; a null branch selection throws
            // on ToString.
            String[] p = {
                             br_name.Value.ToString(),//0
                date_.Text,//1
               f_bill_no.Value==null?"-1": f_bill_no.Value.ToString(),
                t_bill_no.Value==null?"-1": t_bill_no.Value.ToString(),
                "0"
            };
         
            // create_inv_check_view has to run before the select, because the select reads the
            // view named inv_check_v_ followed by the branch id.
            db.recreate_items_calc();
            db.create_inv_check_view(p[0],p[2], p[3], p[1]);
            // Rows whose difference rounds to 0 at 7 decimals are hidden, so 0.00000004 is dropped
            // while 0.0000001 is shown.
            DataTable dt = db.Get_Data("select * from inv_check_v_" + p[0] + " where round(diff_qty::numeric,7)<>0 and br_id="+p[0]+" ");
            ASPxGridView1.DataSource = dt;
            ASPxGridView1.DataBind();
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
        /// Returns the first match in depth-first order, or null. Each level tries FindControl on
        /// the parent before it descends into the children in index order.
        /// </summary>
        public Control FindControlDeep(Control parent, string id)
        {
            Control c = parent.FindControl(id);
            if (c == null)
            {
                // we haven't found it yet, so look in the children
                for (int i = 0; i < parent.Controls.Count; i++)
                {
                    // look in the children
                    c = FindControlDeep(parent.Controls[i], id);
                    if (c != null)
                    {
                        // found it in the children, so break out of this for loop
                        break;
                    }
                }
            }
            return c;
        }

        protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
        {
            refresh_gv();
        }
        /// <summary>
        /// Sets fixed captions on the form_title and l_cus_name items when tr_type is unset or "1";
        /// any other tr_type is replaced with valued_inventory_check.
        /// </summary>
        void update_title()
        {
            if (Session["tr_type"] == null || Session["tr_type"].ToString() == "1")
            {
                this.ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة بيع";
                this.ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "العميل";

            }
            else
                Session["tr_type"] = (int)mohaseb.global.Bill_type.valued_inventory_check;
        }
        void update_doc_total(Boolean new_p_id)
        {
            DB.fun db = define_db();
        }
        private void bill_save()
        {
            DB.fun db = define_db();
            // When the license check fails, the callback is redirected to the contact page and
            // nothing is posted.
            if (!db.check_lisence())
            {
                RedirectOnCallback("/pages/contact_us.aspx");
                return;

            }
            // Nothing is posted when the grid shows no rows with a difference.
            if (ASPxGridView1.VisibleRowCount == 0) return;

            if (db.create_inv_check_view(( br_name.Value).ToString(),  f_bill_no.Value.ToString(), t_bill_no.Value.ToString(), date_.Text) == 0)
                error_label.Text = " *** فشلت العملية";
            // Negative differences go into adjustment 1 and positive ones into adjustment 2, each
            // only when matching rows exist; either one succeeding sets the success text.
            if (inv_adj_bill(" <0 ", 1) != 0) //first adjustment
                error_label.Text = "تمت العملية بنجاح";
            if (inv_adj_bill(" >0 ", 2) != 0)//second adjustment
                error_label.Text = "تمت العملية بنجاح";
            refresh_gv();

         

            // A prevPage entry in Context.Items sends the client back there once the save is done.
            if (Context.Items["prevPage"] != null)
            {
                RedirectOnCallback(Context.Items["prevPage"].ToString());
            }
        }


        /// <summary>
        /// cond is a raw comparison appended after round(diff_qty::numeric,7), such as " &lt;0 ".
        /// The method returns 0 when get_inv_check_cnt finds no rows, and otherwise returns what
        /// ExecuteTransaction returns.
        /// </summary>
        int inv_adj_bill(string cond, int adj_id)
        {
            string query = ""; string query2 = "";
            int result = 0;
            DB.fun db = define_db();
            if (db.get_inv_check_cnt(cond , br_name.Value.ToString()) != 0)
            {
                // The new bill id is read from db.bill_tr_id after the count call, and
                // get_bill_tr_id supplies the value stored as bill_no2.
                int tr_id_ = db.bill_tr_id;
           
                int temp_tr_id=db.get_bill_tr_id((int)mohaseb.global.Bill_type.inv_adj_bill, 0, br_name.Value.ToString());
                // The header amount is sum(diff_qty*item_cost) over the matching rows and keeps
                // its sign: a row with diff -2.5 and cost 4 adds -10 to the adjustment-1 bill. The
                // two markers take the date text and Session["comp_id"].
                query = "insert into bills  (id, tr_type, date_, amount, br_id, adj_id, tran_status, bill_type,bill_no2,remarks,curr_id,bill_no,comp_id) values(" + tr_id_ + "," + (int)mohaseb.global.Bill_type.inv_adj_bill + ",?,(select sum(diff_qty*item_cost) from inv_check_v_"+  br_name.Value.ToString()+" where  round(diff_qty::numeric, 7) "+ cond+" and br_id = '" + br_name.Value.ToString()+"'),"+ br_name.Value.ToString() +","+ adj_id+" ,"+2+",0,'"+ temp_tr_id+"','ترحيل فوارق الجرد',0,0 ,?)";
                // One line per matching view row: qty, qty_t and qty_pr take the absolute
                // difference rounded to 7 places (2.5 for -2.5), and cost_price takes item_cost.
                // Type, unit_id and u_val come from the items row, and base_unit is looked up by
                // the unit_item name.
                query2 = "insert into bill_transactions(bill_id, item_id, item_type_id, qty, qty_t, cost_price, curr_id, remark,unit_id,u_val,base_unit,qty_pr)\r\n  select " + tr_id_ + ",b.item_id ,(select c.item_type_id from items c where c.id = b.item_id) ,round(abs(b.diff_qty)::numeric,7) ,round(abs(b.diff_qty)::numeric,7),b.item_cost ,0,'',(select c.unit_id from items c where  c.id = b.item_id),(select c.u_val from items c where c.id = b.item_id),(select id from units where name=b.unit_item),round(abs(b.diff_qty)::numeric, 7)  from inv_check_v_" + br_name.Value.ToString() + " b  where round(b.diff_qty::numeric,7) " + cond + " and br_id='" + br_name.Value.ToString() + "'";

                    // The header, with its date and company parameters, and the lines go to
                    // ExecuteTransaction together.
                    result = db.ExecuteTransaction(new object[] { new DB.fun.sql_p(query, this.date_.Text, Session["comp_id"]), query2 });
            }
            return result;
        }

        private void bill_delete()
        {
            DB.fun db = define_db();
            if (!db.check_lisence())
            {
                RedirectOnCallback("/pages/contact_us.aspx");
                return;

            }
            if (ASPxGridView1.VisibleRowCount == 0) return;

            object[] p = {
                "0",//0  tr_id
                GetTotalSummaryValue(),//1
                   "0",//2  paid
                   "-2" ,//3
                    date_.Text,
                          "-3",
                         Session["tr_type"],
                          "0",
                         Session["session_id"],
                         user_id,
                         comp_id
                        
            };
            // Only p[0] (the bill id from tr_id), p[6] tr_type, p[9] user and p[10] company reach
            // the SQL below.
            p[0] = tr_id.Text;

            // Lines are deleted first because they are selected through their bills2 header; once
            // the header is gone, that subquery would match nothing.
            string bill_tran_query = "delete from bill_transactions2 \r\nwhere bill_id in (select id from bills2 where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?))\r\n";
            string bill_trs_query = "delete from bills2 \r\nwhere id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?)\r\n";
            int result = db.ExecuteTransaction(new object[] { new DB.fun.sql_p(bill_tran_query, p[0], p[10], p[6], p[9]), new DB.fun.sql_p(bill_trs_query, p[0], p[10], p[6], p[9]) });
            // On success the form is reset as a new bill, which also clears Session["inv_tr_id"]
            // and the scratch rows.
            if (result > 0)
            {

                tr_id.Text = "";
                reset_fields(true);
                refresh_gv();
            }
        }

        private void restore_fund_name()
        {
            if (hf.Contains("cbVal"))
                hf.Get("cbVal");
        }
        /// <summary>
        /// Codes -200 and -300 are each tested on their own, and then at most one of 1, -1, 2, 3,
        /// 4, 5 or 7 runs from the chain; an empty or unknown parameter does nothing.
        /// </summary>
        protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
        {
            restore_fund_name();
            if (e.Parameter.Length > 0)
            {
                if (e.Parameter.ToString().Equals("-200"))
                {
                    this.hide_controls(true);
                }
                if (e.Parameter.ToString().Equals("-300"))
                {
                    reset_fields(false);
                }
                if (e.Parameter.ToString().Equals("1"))
                {
                    bill_save();
                }
                else if (e.Parameter.ToString().Equals("-1"))
                {

                    bill_delete();
                }
                else if (e.Parameter.ToString().Equals("2"))
                {
                    update_doc_total(false);
                }
                else if (e.Parameter.ToString().Equals("3"))
                {
                    if (hf.Get("cbVal") == null)
                    {
                        return;
                    }
                    update_doc_total(false);
                }
                else if (e.Parameter.ToString().Equals("4"))
                {
                    update_doc_total(true);
                }
                else if (e.Parameter.ToString().Equals("5"))
                {   Session["p_f_bill_no"] = f_bill_no.Value;
                    // Print filters travel through Session, and p_table names the same per-branch
                    // view that refresh_gv reads. The client receives cp_redirect and
                    // cp_redirect_url pointing to print_inv_check.aspx.
                    Session["p_t_bill_no"] = t_bill_no.Value;
                    Session["p_br_id"] = br_name.Value;
                    Session["p_table"] = "inv_check_v_" + br_name.Value;
                    Session["p_date"] = date_.Text;
                    ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
                    ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_inv_check.aspx";
                }
              
                else if (e.Parameter.ToString().Equals("7"))
                    refresh_gv();
            }
        }

      
        protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
        { }
        #region grid
        /// <summary>
        /// Cancels both the pending event and the grid's edit mode.
        /// </summary>
        protected void CancelEditing(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            ASPxGridView1.CancelEdit();
        }
        /// <summary>
        /// Deletes run before the error check, so they take effect even when cpHasErrors stops the
        /// inserts and updates.
        /// </summary>
        protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
        {

            get_user_info();
            restore_fund_name();
    
            DB.fun db = define_db();
            ASPxGridView gridView = sender as ASPxGridView;
            foreach (ASPxDataDeleteValues values in e.DeleteValues)
                delete_row(values.Values, values.Keys);

            // cpHasErrors is set by RowValidating when item_id is not a number; in that case the
            // inserts and updates are skipped and e.Handled stays false.
            if (gridView.JSProperties.ContainsKey("cpHasErrors") && (bool)gridView.JSProperties["cpHasErrors"])
            {

                e.Handled = false;
                return;
            }

            foreach (ASPxDataInsertValues values in e.InsertValues)
                insert_row(values.NewValues);
            foreach (ASPxDataUpdateValues values in e.UpdateValues)
                update_row(values.NewValues, values.Keys);
            // Handled marks the batch as saved by this code. Each row call has already refreshed
            // the grid, and the item balance is then recomputed on a separate thread.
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
        /// A null or non-integer value is ignored; otherwise the combo is rebound to its current
        /// data source.
        /// </summary>
        protected void OnItemRequestedByValue(object source, DevExpress.Web.ListEditItemRequestedByValueEventArgs e)
        {
            Int32 value;
            if (e.Value == null || !Int32.TryParse(e.Value.ToString(), out value))
                return;

            ASPxComboBox comboBox = source as ASPxComboBox;
            comboBox.DataBind();
        }
        /// <summary>
        /// Two kinds of request share this handler: a numeric item id in h_item_id loads that
        /// item's units, and otherwise a pipe-separated cpVal starting with -1 asks for a price.
        /// </summary>
        protected void OnItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
        {
     
           ASPxComboBox comboBox = source as ASPxComboBox;
            int currentID = GetCurrentItemId();
            String unit_param = GetCurrentParam();

            if (currentID != -1)
            {//item changed
                // Resetting cbVal to -1 makes GetCurrentItemId return -1 next time, so later
                // requests go to the price branch until a new item id is stored.
                h_item_id.Set("cbVal", "-1");
                SqlDataSource_units.SelectParameters["item_id"].DefaultValue = currentID.ToString();
                comboBox.DataSource = SqlDataSource_units;
                comboBox.DataBind();
            }
        
            else if (unit_param.Length > 0 && unit_param.Contains('|'))
            {//change price and qty
                // For cpVal "-1|57|x", list is ["-1","57","x"], and list[1] and list[2] go to
                // get_item_price; fewer than three parts do nothing. Session["tr_type"] must hold
                // an int.
                String[] list = unit_param.Split('|');
                if (list[0] == "-1" && list.Length > 2)
                {
                    DB.fun db = define_db();
                    Session["r_tr_id"] = "0";
                    double price = db.get_item_price(list[1], "0", int.Parse(Session["tr_type"].ToString()), false, Session["r_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()),list[2]);
                    // cpQty is always 10 in this branch, whatever the item.
                    double qty = 10;
                    comboBox.JSProperties["cpPrice"] = price;
                    comboBox.JSProperties["cpQty"] = qty;
                }
            }

        }

        



        /// <summary>
        /// A missing or non-numeric cbVal gives -1, and a stored "-1" also gives -1 whether or not
        /// is_number accepts it.
        /// </summary>
        int GetCurrentItemId()
        {
            object val = null;
            if (h_item_id.TryGet("cbVal", out val))
            {
                if (is_number(val.ToString()))
                    return Convert.ToInt32(val);
                else return -1;
            }
            else
                return -1;
        }
        /// <summary>
        /// Returns the cpVal text from hf, or "" when it is absent.
        /// </summary>
        string GetCurrentParam()
        {
            object val = null;
            if (hf.TryGet("cpVal", out val))
                return val.ToString();
            return "";

        }
        /// <summary>
        /// New rows start with the branch id taken from Session.
        /// </summary>
        protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
        {
            e.NewValues["br_id"] = br_id;
        }
        protected void ASPxGridView1_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
        {
            update_row(e.NewValues, e.Keys);
        }
        protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
        {
            DB.fun db = define_db();
            col_names.Clear();
            col_names.Add("item_id");
            col_names.Add("unit_id");
            col_names.Add("qty");

            // hasError works in reverse: it turns false once a required value is missing, and the
            // method then returns with those columns marked "*Required".
            bool hasError = true;
            foreach (GridViewColumn column in ASPxGridView1.Columns)
            {

                GridViewDataColumn dataColumn = column as GridViewDataColumn;
              
                
                if (dataColumn == null || !col_names.Contains(dataColumn.FieldName)) continue;

                if (e.NewValues[dataColumn.FieldName] == null)
                {

                    e.Errors[dataColumn] = "*Required";
                    hasError = false;

                }
            }

            if (!hasError) return;

            if (e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null) return;

            // A non-numeric item_id is reported as not found, and the cpHasErrors, cpAddAccount
            // and cpCusName properties carry this to the client; cpHasErrors also makes
            // BatchUpdate skip inserts and updates.
            if (!is_number(e.NewValues["item_id"].ToString()))
            {
                e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
                ASPxGridView1.JSProperties["cpHasErrors"] = true;//or your special flag
                ASPxGridView1.JSProperties["cpAddAccount"] = true;//or your special flag
                ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();

            }

        }
        /// <summary>
        /// The first error for a column wins; later texts for the same column are ignored.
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
        /// Let a = |C1|, t = C2 (signed) and d = |C3|. The result is a - round(d) when t &lt; 0 and
        /// a + t - round(d) otherwise. For example, a=100, t=15, d=4.6 gives 110, while t=-15 gives
        /// 95. Math.Round rounds halves to even, so 4.5 becomes 4.
        /// </summary>
        protected double GetTotalSummaryValue_total()
        {
            string[] str = new string[3];
            str[0] = GetTotalSummaryValue1().ToString();
            str[1] = GetTotalSummaryValue2().ToString();
            str[2] = GetTotalSummaryValue3().ToString();
            return (Double.Parse(str[1]) < 0 ? (Double.Parse(str[0]) - Math.Abs(Double.Parse(str[1]))) : Double.Parse(str[0])) + Math.Abs(Double.Parse(str[1])) - Math.Round(Double.Parse(str[2]));
        }
        /// <summary>
        /// Starts from Resources.Resource.total and appends lines, with += on the object
        /// concatenating as a string. The "=" part appears only when C1 is non-zero, and the tax
        /// and discount lines only when their sums are non-zero.
        /// </summary>
        protected Object GetTotalSummaryValue()
        {
            Object result = Resources.Resource.total;
            string[] str = new string[3];
            str[0] = GetTotalSummaryValue1().ToString();
            str[1] = GetTotalSummaryValue2().ToString();
            str[2] = GetTotalSummaryValue3().ToString();
            if (str[0] != "0") // data inserted
                result += "= " + (Double.Parse(str[1]) < 0 ? (Double.Parse(str[0]) - Math.Abs(Double.Parse(str[1]))) : Double.Parse(str[0]));
            if (str[1] != "0") result += "\n" + Resources.Resource.tax + "=   " + Math.Abs(Double.Parse(str[1]));
            if (str[2] != "0") result += "\n" + Resources.Resource.discount + "   =  " + Math.Round(Double.Parse(str[2]));
            // The net line is always added and uses the same formula as
            // GetTotalSummaryValue_total.
            result += "\n" + Resources.Resource.net + "  =  " + ((Double.Parse(str[1]) < 0 ? (Double.Parse(str[0]) - Math.Abs(Double.Parse(str[1]))) : Double.Parse(str[0])) + Math.Abs(Double.Parse(str[1])) - Math.Round(Double.Parse(str[2])));

            return result;
        }
        protected Object GetTotalSummaryValue1()
        {
            // First throws InvalidOperationException when no total summary item carries the C1_Sum
            // tag; the sum is returned as an absolute value, as it is for C3.
            ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
            return Math.Abs(Double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
        }
        protected Object GetTotalSummaryValue2()
        {
            // C2 keeps its sign, and the total methods use that sign to decide how the tax is
            // counted.
            ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
            return Double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString());
        }
        protected Object GetTotalSummaryValue3()
        {
            ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C3_Sum"); //t_cost
            return Math.Abs(Double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
        }
        /// <summary>
        /// While a grid row is being edited, the add button is not rendered.
        /// </summary>
        protected void btnAdd_Load(object sender, EventArgs e)
        {
            (sender as ASPxButton).Visible = !ASPxGridView1.IsEditing;
        }
        protected void ASPxGridView1_ParseValue(object sender, DevExpress.Web.Data.ASPxParseValueEventArgs e)
        {
           
        }

        protected void ASPxGridView1_StartRowEditing(object sender, ASPxStartRowEditingEventArgs e)
        {
            if (!ASPxGridView1.IsNewRowEditing)//not new
            {

            }
        }
        #endregion grid
        protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
        {
        }
        protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
        {
        }
        protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
        {
            // For fund_name, the hyperlink shows the bound value as its text and links nowhere.
            if (e.LayoutItem.FieldName.Equals("fund_name"))
            {
                ASPxHyperLink h = e.LayoutItem.GetNestedControl() as ASPxHyperLink;
                h.Text = e.NestedControlValue.ToString();
                h.NavigateUrl = "";
            }
               
        }
      

        protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
        {

        }


        protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
        {
        }



        protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
        {
            
            // Only these four numeric columns are shown through format_number; all other columns
            // keep their default text.
            if ( e.Column.FieldName == "item_price" || e.Column.FieldName=="inv_qty" || e.Column.FieldName == "br_qty"
                || e.Column.FieldName == "diff_qty")
                e.DisplayText =  format_number( e.Value);
        }
    }
