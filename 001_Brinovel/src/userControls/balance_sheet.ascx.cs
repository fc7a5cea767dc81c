/*
 * Builds a two-sided financial position report from ledger data. On every request it reads the
 * company, user and branch ids from the session, and on the first load it also rebuilds item cost
 * data. It then fills two grids nested in the first row of ASPxGridView1, one per account prefix
 * "1" and "2". Each nested grid is bound to SQL from get_sql_select, bounded by the text of two
 * date editors that their Load handlers capture. calc_summary writes each side's total into a
 * footer label of the outer grid, and toolbar clicks export the outer grid or redirect to other
 * pages.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Web.Profile;
using System.Data;
public partial class userControls_balance_sheet : mohaseb.ControlBase
{
     /// <summary>
     /// These defaults are overwritten from session by get_user_info before any query is built.
     /// comp_id is concatenated directly into every SQL filter.
     /// </summary>
     string comp_id = "0";
     string user_id = "1";
     string br_id = "0";
 protected   void  Page_Load(Object sender, EventArgs e)
    {

    
        // comp_id must come from the session before populate_gvs runs, because get_sql_select
        // embeds it in every query.
        get_user_info();
      if (!IsPostBack)
        {
        
       
           get_user_info();
           // Item cost data is recreated before the first population, so the inventory row built
           // in get_sql_select uses current figures.
           refresh_items_calc();
           populate_gvs();
       }
       // On the first load the grids are populated twice (once inside the branch and once here).
       // On postbacks they are populated only here.
       populate_gvs();

    }
   
    //***************************
    private void refresh_items_calc()
    {
        DB.fun my_fun = define_db();
        my_fun.recreate_items_calc();

       
        // populate_gvs looks up the nested grids in row 0 of this grid, so this grid has to be
        // bound and have a row for them to be found.
        ASPxGridView1.DataBind();

    }
    
    //***************************
    string f_date_inp;
    //***************************
    ASPxDateEdit f_date_;
    protected void f_date_Load(object sender, EventArgs e)
    {
        // The editor is kept for populate_gvs. `as` leaves the field null if the sender is another
        // type, and populate_gvs then treats both dates as unbounded.
        f_date_ = sender as ASPxDateEdit;
      

    }
    //***************************
    ASPxDateEdit t_date_;
    protected void t_date_Load(object sender, EventArgs e)
    {

        t_date_ = sender as ASPxDateEdit;
        

    }
    //***************************
    // ***************************
    private string get_header(string name_, string _f_date_, string _t_date_)
    {
        string header_ = name_;


        // Either argument being empty or "%" means no bound, so that part of the header is
        // omitted; with both unbounded the header is just name_.
        if (_f_date_.Length > 0 && _f_date_ != "%")
        {
            header_ = header_ + " من تاريخ " + _f_date_;
        }
        if (_t_date_.Length > 0 && _t_date_ != "%")
        {
            header_ = header_ + " إلى تاريخ " + _t_date_;
        }
        return header_;
    }

    //***************************
    //***************************
    private void populate_gvs()
    {
        DB.fun my_fun = define_db();

        //*************    
        string f_date_inp = "%";
        string t_date_inp = "%";
        //**************

        if (f_date_ != null && t_date_ != null)
        {
          
            // The caption is only updated when both date editors were captured during this
            // request.
            ASPxGridView1.Columns["title"].Caption = get_header("تقرير المركز المالي  : ",
                                                                        f_date_.Text, t_date_.Text);

            // Quotes are doubled because the text lands inside SQL string literals. Empty text
            // falls back to "%", which date_query and get_sql_select read as no bound.
            f_date_inp = (f_date_ != null && f_date_.Text.Length > 0) ? f_date_.Text.Replace("'", "''") : "%";
            t_date_inp = (t_date_ != null && t_date_.Text.Length > 0) ? t_date_.Text.Replace("'", "''") : "%";
        }

        //*****************************
        ASPxGridView gv_f1 = ASPxGridView1.FindRowCellTemplateControl(0, ASPxGridView1.
                                 Columns["f1"] as GridViewDataColumn, "ASPxGridView2") as ASPxGridView;

        // Prefix "1" feeds the grid in column f1 and footer 1; prefix "2" below feeds column f2
        // and footer 2.
        DataTable dt_1 = my_fun.Get_Data(get_sql_select("1", f_date_inp, t_date_inp));

        
        // If the query or the nested grid is missing, this side is skipped and its footer label
        // keeps its previous text.
        if (dt_1 != null && gv_f1 != null)
        {
            gv_f1.DataSource = dt_1;

            gv_f1.DataBind();

     //------------------
            calc_summary(gv_f1, 1);
        }

        //*****************************
        ASPxGridView gv_f2 = ASPxGridView1.FindRowCellTemplateControl(0, ASPxGridView1.
                                  Columns["f2"] as GridViewDataColumn, "ASPxGridView3") as ASPxGridView;

        DataTable dt_2 = my_fun.Get_Data(get_sql_select("2", f_date_inp, t_date_inp));

       
        if (dt_2 != null && gv_f2 != null)
        {
            gv_f2.DataSource = dt_2;

            gv_f2.DataBind();
       //------------------
            calc_summary(gv_f2,2);

        }
    }
   
    /// <summary>
    /// Each of the three keys must exist in the session, otherwise ToString throws.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }
    //*****************************************
    private string get_sql_select(string acc_p_id, string f_date_inp, string t_date_inp)
    {
        string result_ = "";

        // The inner union has three parts. The first gives one row per two-digit account prefix,
        // with cus_id -100 and f5 1. The second gives one row per account, with cus_id 0 and f5 2.
        // The third is a single synthetic row with f5 1: inventory cost '12999' for prefix "1", or
        // unposted profit '21999' for prefix "2". The outer query sums f2 per key, returns f5 as
        // f3, and drops rows whose total is zero.
        result_ = "select \n"
           + "a._id id,a.cus_id,a.f1,sum(a.f2) f2,a.f5 f3\n"
         + "        from\n"
           + "        (\n"
         + "        select substr(a.f_id::text,1,2)||'' as _id,-100 cus_id, (select aa.name from account_tree aa where  aa.id::text=substr(a.f_id::text,1,2) )\n"
		 + "\t\t f1,                     \n"
         + (acc_p_id.Equals("1") ? "-1*" : "1*") 
		 +  (@"                       (COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)  end )),0) 
    					  -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end) else 0 end )),0)) AS f2,0 f3,
					")
         + @"
    				0 f4,1 f5,a.date_,0 f6,'' f7
					 
                          FROM cus_tr_curr_view a    
                          where  a.a_id is not null   
                           and a.f_id::text like '" + acc_p_id + "%' " 
          
           +" and a.comp_id="+comp_id + date_query("a.date_",f_date_inp,t_date_inp) +" and  (a.b_id not in (-14) "
			
            + ") \n"

            + "          group by a.f_id, substr(a.f_id::text,1,2) ,a.date_\n"
				  + "        \t\t\t\t  union all\n"
				  + "        \t\t\t\t  \n"
				  + "        \t\t\t\t  select a.f_id||'' as _id,0 cus_id, a.f_name f1,                                            \n"
         + (acc_p_id.Equals("1") ? "-1*" : "1*")
         + @"(COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)  end )),0) 
    					  -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end) else 0 end )),0))  AS f2,  					    
                          0 f3,0 f4  
    					 ,2 f5,a.date_ ,0 f6,'' f7				    
                         FROM cus_tr_curr_view a   
                          where  a.a_id is not null    " + 
 "and a.comp_id=" +comp_id + date_query("a.date_",f_date_inp,t_date_inp) + 
 "and a.f_id::text like '" + acc_p_id + "%' "
+" and  (a.b_id not in (-14))" + "                           group by a.f_name,a.f_id ,a.date_\n"

            + (acc_p_id.Equals("1") ? " union all select '12999',-1000000,'مخزون البضاعة',"
            + (f_date_inp.Equals("%") ? " get_items_cost_total('" + t_date_inp + "'," + comp_id + ")" : " get_items_cost_total('" + t_date_inp + "'," + comp_id + ")-get_items_cost_total((date '" + f_date_inp + "' - 1)::text," + comp_id + ")") + 
			" ,0,0,1,date('now'),0,'' " 
			: " union all select '21999',-1000000,'أرباح/خسائر (غير مرحلة)',"
			+" get_accounts_total_report("+comp_id+",'" + f_date_inp + "','" + t_date_inp + "') " 
			+ " ,0,0,1,date('now'),0,'' ")

            + "        \t\t\t\t  order by 1 ,2) a \t\t\t\t\t"
          
            + " group by  a._id,a.cus_id,a.f1,a.f5,a.f6,a.f7\n"
 + " having (sum(a.f2) +sum(a.f3))!=0     \t\t\t\t  order by a._id ,a.f6,a.cus_id ,a.f7 \n"
            ;

       
        //************************
        return result_;
    }
    //*************************
   //******************************
    private string date_query(string col_name, string f_date, string t_date)
    {
        // Builds the date filter for col_name. Both bounds set gives between; one bound gives >=
        // or <=; both "%" gives just a space. The trailing space keeps the filter from running
        // into following SQL text.
        string result_ = "";
        if (f_date != "%" && t_date != "%")
        {
            result_ = result_ + " and " + col_name + " between '" + f_date + "' and '" + t_date + "'";
        }
        else if (f_date != "%" && t_date == "%")
        {
            result_ = result_ + " and " + col_name + " >= '" + f_date + "'";
        }
        else if (f_date == "%" && t_date != "%")
        {
            result_ = result_ + " and " + col_name + " <= '" + t_date + "'";
        }


        

        //************************
        return result_ + " ";
    }
    //*************************

    //**********************************
   
    //************************
   protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
     {
       // Exports use the grid exporter and "المركز المالي" as the file name.
       switch (e.Item.Name)
       {
            
           case "ExportToPDF":
               Exporter.WritePdfToResponse("المركز المالي");
               break;
           case "ExportToXLS":
               Exporter.WriteXlsToResponse("المركز المالي");
               break;
           case "ExportToXLSX":
               Exporter.WriteXlsxToResponse("المركز المالي");
               break;
           case "Import":
               Response.Redirect("excel_import_account.aspx");
               break;
           case "New":
               Session["daily_tr_id"] = "";
               Response.Redirect("add_daily.aspx");
               break;
           case "Edit":
               // The focused row's id and name are stored in the session for the details page,
               // even when no redirect follows.
               Session["cus_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
               Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();

               // Only rows with f5 "2" (single accounts) open customer details; group and
               // synthetic rows stay on this page.
               string t_ = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f5").ToString(); 
               if( t_=="2")
               {
               Response.Redirect("report_customer_details.aspx");
               }
               break;
            
       }
     }
    //***********************************
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    { 
            // Parameter "100" sets the client property cp_refresh, which the client side can read
            // after the callback.
            if (e.Parameters.Length > 0 && e.Parameters == "100")
            {
               ASPxGridView1.JSProperties["cp_refresh"] = true;
            }
    }
    //***********************************
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        // The same "100" parameter, sent to the panel, rebuilds both nested grids with the current
        // dates.
        if (e.Parameter.Length > 0 && e.Parameter == "100")
        {
            populate_gvs();
        }
    }
    //*****************************
    //**************************
    protected void calc_summary(ASPxGridView gv_f, int footer_id)
    {
        double sum_ = 0.0;
        // Only rows with f3 "1" are added: the prefix group rows and the synthetic
        // inventory/profit row. Account rows (f3 "2") repeat amounts already inside their group,
        // so leaving them out avoids counting them twice.
        for (int i = 0; i < gv_f.VisibleRowCount; i++)
        {
            // double.Parse uses the current culture, so the f2 text must match its number format.
            if(gv_f.GetRowValues(i, "f3").ToString()=="1")
                sum_ = sum_ + double.Parse(gv_f.GetRowValues(i, "f2").ToString());
          
        }
        // footer_id 1 writes to ASPxLabel1 under column f1; any other value writes to ASPxLabel2
        // under column f2.
        if (footer_id == 1)
        {

            ((ASPxLabel)ASPxGridView1.FindFooterCellTemplateControl(ASPxGridView1.Columns["f1"], "ASPxLabel1")).Text =format_number(sum_);
        }
        else 
        {

            ((ASPxLabel)ASPxGridView1.FindFooterCellTemplateControl(ASPxGridView1.Columns["f2"], "ASPxLabel2")).Text = format_number(sum_);
        }
    }
    //*********************************
    protected void ASPxGridView2_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the amount column f2 is reformatted through format_number; other columns show their
        // default text.
        if (e.Column.FieldName == "f2")
            e.DisplayText = format_number(e.Value);

    }
    //*********************************
    protected void ASPxGridView3_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Same formatting rule as ASPxGridView2, applied to the second side's amounts.
        if (e.Column.FieldName == "f2")
            e.DisplayText = format_number(e.Value);

    }
}
