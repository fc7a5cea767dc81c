/*
 * Builds one of several report grids on a single DevExpress grid, choosing the report from the
 * query-string id. create_grid picks a SQL builder, binds its positional parameters from the
 * session, query string and optional date range, then rebuilds the child columns, key fields and
 * totals. The grid events then take over: custom summaries, display formatting, toolbar exports,
 * and drill-down callbacks. Drill-down writes the focused row's values into session keys and
 * redirects to another report id or an edit page. The next request reads those session keys back
 * as parameters. The date editors hand themselves to the control through their Load handlers;
 * until then the date range stays open ("%").
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using System.Data.SqlClient;
using DevExpress.XtraPrinting;
using DevExpress.Export;
using DevExpress.Web.Data;
using System.Web.Configuration;
using DevExpress.Web.Rendering;
using DevExpress.Data;

public partial class userControls_report_other_template : mohaseb.ControlBase
{

    /// <summary>
    /// Company, user and branch ids for the current request. get_user_info overwrites these
    /// defaults from the session.
    /// </summary>
    string comp_id = "0"; string user_id = "1"; string br_id = "0";
    /// <summary>
    /// Filled by f_date__Load and t_date_Load; create_grid treats null as "no bound".
    /// </summary>
    private ASPxDateEdit f_date_;
    private ASPxDateEdit t_date_;


    protected void Page_Load(object sender, EventArgs e)
    {
        // Loads the session identity before the grid is built. Session["comp_id"] etc. must exist,
        // or ToString throws here.
        get_user_info();
        if (!IsPostBack)
            get_user_info();
        // The grid is rebuilt on every request, including postbacks and callbacks. Its data
        // source, columns and key fields are set only in code, and the callback, summary and
        // export handlers work against that binding.
        create_grid();
    }

    /// <summary>
    /// Builds the band caption from the report name. It appends a from-date phrase and a to-date
    /// phrase only for bounds that are set. With both bounds "%", the caption is just name_.
    /// </summary>
    String get_header(String name_, String f_date_, String t_date_)
    {
        String msg = name_;
        // "%" is the marker create_grid uses for an unset date, so it is excluded along with the
        // empty string.
        if (f_date_.Length > 0 && f_date_ != "%")
            msg += " من تاريخ " + f_date_;

        if (t_date_.Length > 0 && t_date_ != "%")
            msg += " إلى تاريخ " + t_date_;
        return msg;
    }
    /// <summary>
    /// Groups the grid by one column and expands every group. Only layoutIndex 0 has a case; any
    /// other index just clears sorting.
    /// </summary>
    void ApplyGroup(int layoutIndex, String col_name)
    {
        // BeginUpdate/EndUpdate batch the sort reset and grouping into one layout change. The
        // finally block ends the update even if GroupBy throws, such as for an unknown column
        // name.
        ASPxGridView1.BeginUpdate();
        try
        {
            // Existing sort is cleared first, so the new grouping is not combined with an earlier
            // sort order.
            ASPxGridView1.ClearSort();
            switch (layoutIndex)
            {
                case 0:
                    {
                        ASPxGridView1.GroupBy(ASPxGridView1.Columns[col_name]);

                    }
                    break;

            }
        }
        finally
        {
            ASPxGridView1.EndUpdate();
        }
        // Runs after EndUpdate so the groups exist when they are expanded.
        ASPxGridView1.ExpandAll();
    }
    /// <summary>
    /// Dispatches on the query-string id. Each branch follows the same order: set SelectCommand,
    /// add parameters in the same order as the SQL's ? placeholders, set the data source and key
    /// fields, rebuild the band's child columns and total summary, then DataBind. If no id matches,
    /// the grid is left as declared.
    /// </summary>
    void create_grid()
    {

        // "%" means an open bound. date_query, add_date_params and add_price_date_params all test
        // for it, so SQL and parameters stay in step.
        String f_date = "%";
        String t_date = "%";
        // The editors are null until their Load handlers run. An empty editor also leaves the
        // bound open.
        if (f_date_ != null)
            if (f_date_.Text.Length > 0)
                f_date = f_date_.Text;
        if (t_date_ != null)
            if (t_date_.Text.Length > 0)
                t_date = t_date_.Text;
        if (Request.QueryString["id"] == "1"
            )
        {

            // Report 1: sales per branch and item. The parameters are comp_id, then the date
            // bounds, matching the placeholder order in get_sql1.
            refresh_items_calc();
            // Parameters are cleared first because create_grid can run more than once per request
            // (Refresh). Without this, stale parameters would shift the positional binding.
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql1(f_date, t_date);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            add_date_params(f_date, t_date, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            // Composite key separated by semicolons. An item appears once per branch, so _id alone
            // would not be unique.
            ASPxGridView1.KeyFieldName = "_id;f1;f2";

            // Columns[0] is a band column. Its child columns are replaced on each build, so the
            // grid's layout depends entirely on the branch taken.
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_date, t_date);
            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "المخزن"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f2", "الصنف"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f3", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "مجموع البيع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f6", "تكلفة المباع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "الربح"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f7", "رصيد الصنف"));
            ASPxGridView1.TotalSummary.Clear();
            // f5 is the profit column (get_sql1 computes f4 − f6). Its total is a plain sum, and
            // the SummaryDisplayText handler formats it.
            ASPxSummaryItem item1 = new ASPxSummaryItem("f5", DevExpress.Data.SummaryItemType.Sum);
            item1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(item1);
            ASPxGridView1.DataBind();
            Page.Title = Request.QueryString["name"];
        }
        else
        if (Request.QueryString["id"] == "2"
            )
        {
            // Report 2: per-bill sales lines for one item in one branch. The names come from
            // session keys set when a row is drilled into in report 1. The binding order is
            // comp_id, item name (c.name), branch name (b.name), then dates, matching get_sql2.
            refresh_items_calc();
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql2(f_date, t_date);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            SqlDataSource1.SelectParameters.Add("item_name", Session["item_name_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("br_name", Session["br_name_inp"].ToString());
            add_date_params(f_date, t_date, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id";

            // The caption shows "item : branch" from the same session values used as filters.
            ASPxGridView1.Columns[0].Caption = get_header(Session["item_name_inp"].ToString() + " : " + Session["br_name_inp"].ToString(), f_date, t_date);
            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f7", "رقم الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_date("f1", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f2", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f3", "سعر البيع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "تكلفة الشراء"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "الربح"));

            ASPxGridView1.TotalSummary.Clear();
            ASPxSummaryItem item1 = new ASPxSummaryItem("f5", DevExpress.Data.SummaryItemType.Sum);
            item1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(item1);
            ASPxGridView1.DataBind();
        }
        else
      if (Request.QueryString["id"] == "3"
            )
        {

            // Report 3: sales per branch, customer and item. The key includes f9 (the item name)
            // because a customer can have several items per branch.
            refresh_items_calc();
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql3(f_date, t_date);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            add_date_params(f_date, t_date, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;f1;f2;f9";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_date, t_date);

            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "المخزن"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f2", "العميل"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f9", "الصنف"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f3", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "سعر البيع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f6", "تكلفة الشراء"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "الربح"));

            ASPxGridView1.TotalSummary.Clear();
            ASPxSummaryItem item1 = new ASPxSummaryItem("f5", DevExpress.Data.SummaryItemType.Sum);
            item1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(item1);
            ASPxGridView1.DataBind();

        }
        else
      if (Request.QueryString["id"] == "8"
            )
        {

            // Report 8: per-bill lines for one branch, item and customer, reached from report 3.
            // Here the date bounds come first because get_sql3_ places date_query before the name
            // filters and comp_id comes last. Any change to one order must be mirrored in the
            // other.
            refresh_items_calc();
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql3_(f_date, t_date);
            add_date_params(f_date, t_date, "");
            SqlDataSource1.SelectParameters.Add("br_name_inp", Session["br_name_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("item_name_inp", Session["item_name_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("cus_name_inp", Session["cus_name_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;f1;f2;tr_type";
            // The customer name is taken from the query string that report 3's callback put into
            // the redirect URL.
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"] + " : " + Request.QueryString["cus"] + " : " + Session["item_name_inp"].ToString(), f_date, t_date);

            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("bill_no2", "رقم الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f2", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f3", "سعر البيع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "تكلفة الشراء"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "الربح"));

            ASPxGridView1.TotalSummary.Clear();
            ASPxSummaryItem item1 = new ASPxSummaryItem("f5", DevExpress.Data.SummaryItemType.Sum);
            item1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(item1);
            ASPxGridView1.DataBind();

        }
        else
      if (Request.QueryString["id"] == "4"
            )   // report account statment
        {

            // Report 4: net debit/credit balance per account. After comp_id and the dates, two
            // more values fill get_items_cost_total(?,?) in the union row: t_date and comp_id
            // again. t_date_total is added even when it is "%".
            refresh_items_calc();

            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql4(f_date, t_date);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            add_date_params(f_date, t_date, "");
            SqlDataSource1.SelectParameters.Add("t_date_total", t_date);
            SqlDataSource1.SelectParameters.Add("comp_id2", Session["comp_id"].ToString());
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;cus_id;f1";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_date, t_date);

            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "إسم الحساب"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f2", "مدين"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f3", "دائن"));

            ASPxGridView1.TotalSummary.Clear();
            // Custom summary attached to f1. Its value comes from
            // ASPxGridView1_CustomSummaryCalculate as total f3 minus total f2.
            ASPxSummaryItem item = new ASPxSummaryItem("f1", DevExpress.Data.SummaryItemType.Custom);
            item.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(item);

            ASPxGridView1.DataBind();
        }
        else
        if (Request.QueryString["id"] == "5")  // currency statment
        {
            // Report 5: currency balances. get_sql5 repeats the same sub-select twice. Each half
            // needs, in order: the two price-date values, comp_id, then the date bounds. The
            // second half uses the "2" suffix.
            refresh_items_calc();
            DB.fun db = define_db();
            // Name of the currency with id 0, used only in the f2 column caption.
            String curr_currency = db.excute_query("select name from currency where id=0");
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql5(f_date, t_date);
            // Added only when t_date is set. With no to-date, get_sql5 uses date(now()) and has no
            // price placeholders.
            add_price_date_params(t_date, "");
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            add_date_params(f_date, t_date, "");
            add_price_date_params(t_date, "2");
            SqlDataSource1.SelectParameters.Add("comp_id2", Session["comp_id"].ToString());
            add_date_params(f_date, t_date, "2");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;cus_id;f1";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_date, t_date);

            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "إسم الحساب"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f7", "العملة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f2", curr_currency + " رصيد "));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f3", "رصيد أجنبي"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "فارق العملة"));

            ASPxGridView1.TotalSummary.Clear();
            // Custom total over f4; only rows with f5 = 1 count (see CustomSummaryCalculate).
            ASPxSummaryItem item = new ASPxSummaryItem("f4", DevExpress.Data.SummaryItemType.Custom);
            item.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(item);
            // Rows with f5 = 1 come from the first union half of get_sql5, the account-level
            // totals. Those rows are shown in bold.
            GridViewFormatConditionHighlight format1 = new GridViewFormatConditionHighlight();
            format1.FieldName = "f5";
            format1.Expression = "[f5] = 1";
            format1.ApplyToRow = true;
            format1.Format = GridConditionHighlightFormat.Custom;
            format1.RowStyle.Font.Bold = true;
            ASPxGridView1.FormatConditions.Add(format1);
            ASPxGridView1.DataBind();

        }
        else
       if (Request.QueryString["id"] == "6"  // report tran type grouping
       )
        {
            // Report 6: quantity and value per customer, item and bill type, for the transaction
            // type in query string "t". The binding order is comp_id, tr_type, then dates.
            refresh_items_calc();
            DB.fun db = define_db();
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql6(f_date, t_date);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            SqlDataSource1.SelectParameters.Add("tr_type", Request.QueryString["t"]);
            add_date_params(f_date, t_date, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;item_id;cus_id;tr_type";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_date, t_date);

            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "الإسم"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f2", "الصنف"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f3", "نوع الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "إجمالي السعر"));

            ASPxGridView1.TotalSummary.Clear();
            ASPxSummaryItem item = new ASPxSummaryItem("f5", DevExpress.Data.SummaryItemType.Sum);
            item.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(item);
            ASPxGridView1.DataBind();
        }
        else

       if (Request.QueryString["id"] == "7"
            )   // report tran type detials
        {

            // Report 7: the individual bills behind one report 6 row. tr_type, item and customer
            // come from session keys set by the report 6 callback, and are added after the dates
            // to match get_sql7.
            refresh_items_calc();
            DB.fun db = define_db();
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql7(f_date, t_date);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            add_date_params(f_date, t_date, "");
            SqlDataSource1.SelectParameters.Add("tr_type", Session["tr_type_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("item_id", Session["item_id_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("cus_id", Session["cus_id_inp"].ToString());
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;item_id;tr_type;f1";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_date, t_date);

            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "رقم الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f2", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f3", "نوع الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f4", "الصنف"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f6", "إجمالي السعر"));

            ASPxGridView1.TotalSummary.Clear();
            ASPxSummaryItem item = new ASPxSummaryItem("f6", DevExpress.Data.SummaryItemType.Sum);
            item.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(item);
            ASPxGridView1.DataBind();
        }
        else

        if (Request.QueryString["id"] == "9"
)   // report account doc
        {

            // Report 9: bills of one transaction type visible to the current user. user_id fills
            // check_user's second argument.
            refresh_items_calc();
            DB.fun db = define_db();
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql9(f_date, t_date);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            SqlDataSource1.SelectParameters.Add("user_id", Session["user_id"].ToString());
            SqlDataSource1.SelectParameters.Add("tr_type", Request.QueryString["t"]);
            add_date_params(f_date, t_date, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;tr_type";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_date, t_date);

            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("bill_no2", "رقم الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("date_", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("cus_name", "الإسم"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("bill_type_name", "نوع الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_date("due_date", "تاريخ الاستحقاق"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_check("is_back", "مرتجع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("d_amount", "مبلغ التخفيض"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("amount", "مبلغ الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("curr_name", "العملة"));

            ASPxGridView1.TotalSummary.Clear();
            ASPxSummaryItem item = new ASPxSummaryItem("amount", DevExpress.Data.SummaryItemType.Sum);
            item.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(item);
            // Grouping is applied before DataBind, so the first render is already grouped by bill
            // type and fully expanded.
            ApplyGroup(0, "bill_type_name");
            ASPxGridView1.DataBind();
        }
        else

        if (Request.QueryString["id"] == "10"
)   // report account statment account
        {


            // Report 10: account statement lines. Unlike ids 1–9, this branch does not call
            // refresh_items_calc.
            DB.fun db = define_db();

            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql10(f_date, t_date);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            SqlDataSource1.SelectParameters.Add("user_id", Session["user_id"].ToString());
            add_date_params(f_date, t_date, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            // bill_id and b_tr_type are part of the key. The drill-down callback reads them from
            // the focused row to choose its target page.
            ASPxGridView1.KeyFieldName = "_id;bill_id;b_tr_type;tr_type";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_date, t_date);

            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_date("date_", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("cus_name", "الإسم"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("amount", "المبلغ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("doc_type", "ملاحظات"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("curr_name", "العملة"));

            ASPxGridView1.FormatConditions.Clear();
            // Colored up/down arrows on amount, whose sign get_sql10 derives from the direction of
            // the movement.
            GridViewFormatConditionIconSet format1 = new GridViewFormatConditionIconSet();
            format1.FieldName = "amount";
            format1.Format = GridConditionIconSetFormat.PositiveNegativeArrowsColored;
            ASPxGridView1.FormatConditions.Add(format1);

            // Statement lines are grouped per currency, since amounts in different currencies are
            // not added together.
            ApplyGroup(0, "curr_name");
            ASPxGridView1.DataBind();
        }
        else

         if (Request.QueryString["id"] == "11"
)
        {


            // Report 11: daily journal entries, one row per p_id. Also skips refresh_items_calc.
            DB.fun db = define_db();

            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql11(f_date, t_date);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            SqlDataSource1.SelectParameters.Add("user_id", Session["user_id"].ToString());
            add_date_params(f_date, t_date, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "p_id";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_date, t_date);

            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("p_ref_no", "رقم القيد"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_date("p_date", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("curr_name", "العملة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("p_amount", "المبلغ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("p_remarks", "البيان"));

            ASPxGridView1.TotalSummary.Clear();
            ASPxSummaryItem item = new ASPxSummaryItem("p_amount", DevExpress.Data.SummaryItemType.Sum);
            item.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(item);
            ASPxGridView1.DataBind();
        }

    }
    /// <summary>
    /// Returns the date filter clause for col_name with one ? per bound that is set. Both set gives
    /// " and col between ? and ? "; only f_date gives "&gt;= ?"; only t_date gives "&lt;= ?";
    /// neither gives a lone space. add_date_params must add exactly the matching values.
    /// </summary>
    String date_query(String col_name, String f_date, String t_date)
    {
        String query = "";
        if (f_date != "%" && t_date != "%")
            query += " and " + col_name + " between ? and ?";
        else
            if (f_date != "%" && t_date == "%")
            query += " and " + col_name + " >= ?";
        else
                if (f_date == "%" && t_date != "%")
            query += " and " + col_name + " <= ?";

        return query + " ";
    }
    /// <summary>
    /// Adds f_date then t_date, skipping any "%", the same way date_query emits placeholders. The
    /// suffix only keeps names distinct when a query uses the range twice (report 5). Binding is by
    /// position.
    /// </summary>
    private void add_date_params(String f_date, String t_date, String suffix)
    {
        if (f_date != "%")
            SqlDataSource1.SelectParameters.Add("f_date" + suffix, f_date);
        if (t_date != "%")
            SqlDataSource1.SelectParameters.Add("t_date" + suffix, t_date);
    }
    /// <summary>
    /// Adds the to-date twice: once for the "? between f_date and" test and once for
    /// COALESCE(t_date, ?) in get_sql5's currency_price lookup.
    /// </summary>
    private void add_price_date_params(String t_date, String suffix)
    {
        if (t_date != "%")
        {
            SqlDataSource1.SelectParameters.Add("price_date" + suffix, t_date);
            SqlDataSource1.SelectParameters.Add("price_t_date" + suffix, t_date);
        }
    }
    /// <summary>
    /// Net sales per branch and item from items_cost_calc. Normal sales (tr_type 1, is_back 0) add
    /// and returns (is_back 1) subtract. f3 is quantity, f4 is sales value, f6 is cost, and f5 = f4
    /// − f6. Example: a sale of 5 at o_u 10, n_u 7, plus a return of 1 at i_u 10, r_u 7, gives f3 =
    /// 4, f4 = 40, f6 = 28, f5 = 12. f7 is stock in minus stock out across all types. HAVING drops
    /// items with zero net quantity.
    /// </summary>
    string get_sql1(String f_date, String t_date)
    {
        return "select a.item_id as _id, b.name as f1,c.name f2, sum( case  when (a.tr_type=1 and a.is_back=0)  then a.o_q  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 else 0 end) as f3, sum( case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u else 0 end) f4, sum(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end) f6, sum( case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u  else 0 end)  -sum(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end)  f5, sum( case when ( (a.tr_type=2 and a.is_back=0)  or (a.tr_type=1 and a.is_back=1) or (a.tr_type=3 and a.i_q<>0) or a.tr_type=0) then a.i_q else 0 end) - sum( case when ( (a.tr_type=1 and a.is_back=0)  or (a.tr_type=2 and a.is_back=1) or (a.tr_type=3 and a.o_q<>0)) then a.o_q else 0 end) f7,0 f8,'' f9,COALESCE((select code from units where id=c.unit_id),'') f10 from items_cost_calc a,branches b,items c where  a.item_id=c.id and a.br_id=b.id and c.comp_id=? " + date_query("a.date_", f_date, t_date) + " group by b.id,b.name,c.id,c.name,a.item_id,a.br_id  having sum( case when (a.tr_type=1 and a.is_back=0)  then a.o_q  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 else 0 end) <>0 order by a.item_id,a.br_id ";
    }
    /// <summary>
    /// One row per sales line of the chosen item and branch. f2, f3 and f4 are signed quantity,
    /// sale price and cost price, and f5 = quantity×sale price − quantity×cost price for that line.
    /// The returned line's quantity turns negative, and so does its profit.
    /// </summary>
    string get_sql2(String f_date, String t_date)
    {
        return "select a.bill_id as _id, a.date_ as f1, ( case when (a.tr_type=1 and a.is_back=0)  then a.o_q when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q else 0 end) as f2, ( case when (a.tr_type=1 and a.is_back=0)  then a.o_u when (a.tr_type=1 and a.is_back=1)  then a.i_u else 0 end) as f3, (case when a.is_back=0 then a.n_u  when a.is_back=1 then a.r_u else 0 end) f4, ( case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u else 0 end)  -(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end)  f5, a.n_q f6,a.bill_no2 f7,a.tr_type f8 from items_cost_calc a,branches b,items c where  a.item_id=c.id and a.br_id=b.id  and c.comp_id=? and c.name=? and b.name=? and  (a.tr_type=1 ) " + date_query("a.date_", f_date, t_date) + " order by a.item_id,a.br_id,a.bill_id  ";

    }

    /// <summary>
    /// Same sales arithmetic as get_sql1, grouped per branch, customer and item through bills. The
    /// customer name falls back to bills.param2 when no customers row matches the id and company.
    /// </summary>
    string get_sql3(string f_date, string t_date)
    {

        return "select c.cus_id as _id, b.name as f1,COALESCE((select name from customers where id=c.cus_id and comp_id=c.comp_id),c.param2) f2, sum( case  when (a.tr_type=1 and a.is_back=0)  then a.o_q  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 else 0 end) as f3, sum( case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u else 0 end) f4, sum(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end) f6, sum( case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u  else 0 end)  -sum(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end)  f5, sum( case when ( (a.tr_type=2 and a.is_back=0)  or (a.tr_type=1 and a.is_back=1) or (a.tr_type=3 and a.i_q<>0) or a.tr_type=0) then a.i_q else 0 end) - sum( case when ( (a.tr_type=1 and a.is_back=0)  or (a.tr_type=2 and a.is_back=1) or (a.tr_type=3 and a.o_q<>0)) then a.o_q else 0 end) f7,0 f8,e.name f9,e.id f10 from items_cost_calc a,branches b,bills c,items e where  a.br_id=b.id and a.bill_id=c.id  and a.tr_type=1  and a.item_id=e.id and c.comp_id=? " + date_query("a.date_", f_date, t_date) + " group by b.id,b.name,c.cus_id,e.id,e.name,a.br_id,c.comp_id,c.param2  having sum( case when (a.tr_type=1 and a.is_back=0)  then a.o_q  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 else 0 end) <>0 order by c.cus_id,a.br_id ";
    }
    /// <summary>
    /// Per-line detail like get_sql2, with the branch, item and a.name filtered by the three
    /// session names. The date clause comes before those filters in the SQL text, which fixes the
    /// parameter order used in create_grid.
    /// </summary>
    string get_sql3_(string f_date, string t_date)
    {

        return "select a.bill_id as _id,a.bill_no2, a.date_ as f1, ( case when (a.tr_type=1 and a.is_back=0)  then a.o_q when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q else 0 end) as f2, ( case when (a.tr_type=1 and a.is_back=0)  then a.o_u when (a.tr_type=1 and a.is_back=1)  then a.i_u else 0 end) as f3, (case when a.is_back=0 then a.n_u  when a.is_back=1 then a.r_u else 0 end) f4, ( case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u else 0 end)  -(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end)  f5, a.n_q f6,a.bill_no2 f7,a.tr_type  from items_cost_calc a,branches b,items c where  a.item_id=c.id and a.br_id=b.id   " + date_query("a.date_", f_date, t_date) + " and b.name=? and c.name=? and a.name=? and c.comp_id=?  order by a.item_id,a.br_id,a.bill_id  ";
    }


    /// <summary>
    /// Inner query: per account, f2 = |sum of negative movements| − |sum of positive ones|, i.e.
    /// minus the net. A movement is −out_ when the account is the counter-party, otherwise in×out_.
    /// Example: movements +300 and −100 give f2 = −200. The outer query then shows 200 in the f2
    /// column and 0 in f3. The union row adds the goods line from get_items_cost_total. HAVING
    /// drops accounts that net to zero.
    /// </summary>
    String get_sql4(String f_date, String t_date)
    {
        return @"select 
a._id,a.cus_id,a.f1,(case when sum(a.f2)<=0 then abs(sum(a.f2)) else 0 end)  f2,(case when sum(a.f2)>0 then abs(sum(a.f2)) else 0 end)  f3
        from
        (
        				  
        				  select a.f_id||'' as _id,0 cus_id, a.f_name f1,                                            
(COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)  end )),0) 
    					  -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end) else 0 end )),0))  AS f2,  					    
                          0 f3,0 f4  
    					 ,2 f5,a.date_ ,0 f6,'' f7				    
                         FROM cus_tr_curr_view a   
                          where  a.a_id is not null and a.comp_id=?    and (a.b_id!= '-14' and a.f_id::text not like '3%'  and a.f_id::text not like '4%' and a.f_id::text not like '11%' and a.f_id::text not like '23%' and a.f_id::text not like '21%')  
" + date_query("a.date_", f_date, t_date) + @"                          group by a.f_name,a.f_id ,a.date_
 union all select '11999',-1000000,'البضاعة',-1*get_items_cost_total(?,?) ,0,0,1,date(now()),0,''         				  order by 1 ,2) a 					 group by  a._id,a.cus_id,a.f1,a.f5,a.f6,a.f7
 having (sum(a.f2) +sum(a.f3))!=0     				  order by a._id ,a.f6,a.cus_id ,a.f7 
";
    }
    /// <summary>
    /// Two union halves: account-level rows (f5 = 1) and per-customer rows (f5 = 2). For each, f2
    /// is the net from out_, f3 the net from out. f4 = f3 × the currency_price valid at the to-date
    /// (or today) − f2. Example: f3 100, price 3.5, f2 340 gives f4 10. Rows with d_id 0 are
    /// excluded, and HAVING keeps only rows with a nonzero f4.
    /// </summary>
    String get_sql5(String f_date, String t_date)
    {
        return @" select a._id,a.cus_id,a.f1,sum(a.f2) f2,sum(a.f3) f3,sum(a.f4) f4,a.f5,a.f6,a.f7
  from
  (
  select a.f_id||'' as _id,-100 cus_id, a.f_name||COALESCE('-'||(select aa.name from account_tree aa,account_tree bb where aa.id=bb.parent_id and bb.id=a.f_id ) ,'') f1, 
  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end) else 0 end )),0) AS f2,  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end) else 0 end )),0) 
 f3,
   (COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end) else 0 end )),0) 
    ) *(select price from currency_price where curr_id=a.curr_id " + (t_date == "%" ? " and date(now())" : " and ?") + " between f_date and COALESCE(t_date," + (t_date == "%" ? "  date(now())" : "?") + " ))\n   -( \n  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else \n  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else \n  (a.in*a.out_) end)  end )),0) \n    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else \n  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else \n  (a.in*a.out_) end) else 0 end )),0)) as f4 \n   ,1 f5,a.date_,a.d_id f6,a.d_name f7\n  FROM cus_tr_curr_view a \n  where  a.a_id is not null and a.comp_id=?  and a.d_id!=0 \n" + date_query("a.date_", f_date, t_date) + @"    group by a.f_name,a.f_id ,a.date_,a.d_id,a.d_name,a.curr_id 
    union all
    
    select a.f_id||'' as _id,a.b_id cus_id, a.b_name f1,  
  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end) else 0 end )),0)
    AS f2,    
  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end) else 0 end )),0) 
    AS f3,
   
   (COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end) else 0 end )),0) 
    ) *(select price from currency_price where curr_id=a.curr_id " + (t_date == "%" ? " and date(now())" : " and ?") + " between f_date and COALESCE(t_date," + (t_date == "%" ? "  date(now())" : "?") + " ))\n   -( \n  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else \n  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else \n  (a.in*a.out_) end)  end )),0) \n    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else \n  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else \n  (a.in*a.out_) end) else 0 end )),0)) as f4  \n   ,2 f5,a.date_ ,a.d_id f6,a.d_name f7   \n FROM cus_tr_curr_view a \n  where  a.a_id is not null and a.comp_id=?  and a.d_id!=0\n" + date_query("a.date_", f_date, t_date) + @"    group by a.f_name,a.f_id,a.b_id ,a.date_,a.d_id,a.d_name,a.curr_id,a.b_name 
    order by 1,2) a  group by  a._id,a.cus_id,a.f1,a.f5,a.f6,a.f7
     having (sum(a.f4) )!=0     					
	 order by a._id,a.f6,a.cus_id,a.f7 ";
    }

    /// <summary>
    /// Quantity and value per customer, item and bill type for one tr_type. Each line's value is
    /// qty × (sls_u_price + cost_price), with a missing price counted as 0.
    /// </summary>
    string get_sql6(string f_date, string t_date)
    {

        return @"select  a.cus_id _id,d.id item_id,
a.cus_id cus_id,a.tr_type tr_type,
COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2) f1,d.name f2,f.name f3,sum(b.qty) f4,
sum(b.qty * (COALESCE(b.sls_u_price, 0) + COALESCE(b.cost_price, 0))) f5
    from bills a, bill_transactions b, items d,bill_type f
      where a.id = b.bill_id
 and a.comp_id=?
and b.item_id = d.id and a.bill_type=f.id
and a.tr_type = ? " + date_query("a.date_", f_date, t_date) + @"
group by a.cus_id,d.id,d.name,f.id,f.name,a.tr_type,a.comp_id,a.param2";
    }

    /// <summary>
    /// Same measures as get_sql6 but per bill, restricted to one tr_type, item and customer. Its ?
    /// order is comp_id, dates, tr_type, item_id, cus_id.
    /// </summary>
    string get_sql7(string f_date, string t_date)
    {

        return @"select  a.id _id,a.tr_type,d.id item_id,
a.bill_no2 f1,a.date_ f2,f.name f3,d.name f4,sum(b.qty) f5,
sum(b.qty * (COALESCE(b.sls_u_price, 0) + COALESCE(b.cost_price, 0))) f6
    from bills a, bill_transactions b, items d,bill_type f
      where a.id = b.bill_id
 and a.comp_id=? " + date_query("a.date_", f_date, t_date) + @"
and b.item_id = d.id and a.bill_type=f.id
and a.tr_type = ? and b.item_id=? and a.cus_id=?
group by a.cus_id,d.id,d.name,f.id,f.name,a.id,a.date_,a.bill_no2,a.tr_type";
    }



    /// <summary>
    /// All columns of each bill, plus type, customer, branch and currency names, newest first. Rows
    /// are limited by check_user on the bill's r_user_id. The columns report 9 shows (bill_no2,
    /// date_, due_date, is_back, d_amount, amount) come from a.*.
    /// </summary>
    string get_sql9(string f_date, string t_date)
    {
        return @"select a.id as _id, b.name bill_type_name,
        COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2)  cus_name
        ,d.name br_name,e.name curr_name, a.*
from bills a,bill_type b,branches d,currency e
where a.bill_type=b.id 
and a.br_id=d.id and a.curr_id=e.id
         and  a.comp_id=? 
			 and check_user(a.r_user_id,?) and a.tr_type=? " + date_query("a.date_", f_date, t_date) + @"
order by a.date_ desc,a.id desc";
    }

    /// <summary>
    /// Statement lines where the customer is either side of a transaction. _in is 0 when the
    /// customer is the counter-party, otherwise in + 1. amount is −out when _in is 0, otherwise
    /// out; cr_amount and db_amount split it the same way. doc_type is built from the bill, the
    /// transaction type or the journal marker, chosen by bill_id (&gt; 0, −1/−2, −3, 0). Those
    /// bill_id values also drive the drill-down callback.
    /// </summary>
    string get_sql10(string f_date, string t_date)
    {
        return @" SELECT a.ID as _id, 
              
                a.date_ as date_,
(case when (case when (a.t_cus_id=b.id) then 0 else  (a.in+1) end)=0 then -1*out else a.out end) as amount ,d.name curr_name
                ,(case when (a.t_cus_id=b.id) then 'من '||(select name from customers where id=a.cus_id and comp_id=b.comp_id)||'//'||a.remarks 
                 when (a.cus_id=b.id and a.t_cus_id is not null) then 'لـ '
				  ||(select name from customers where id=a.t_cus_id and comp_id=b.comp_id)||'//'||a.remarks 
                  else (a.remarks) end)  as remarks  
                ,(case when (a.t_cus_id=b.id) then 0 else  (a.in+1) end)  as _in
                ,0 as Bal, 
                a.date_ d,
                a.date_  d2,
                b.name cus_name,a.param1 param1,
                a.bill_id bill_id 
                ,a.remarks as org_remarks,
                (case when a.bill_id>0 then a.p_ref_no::text  when a.p_id=0 then '0'||a.id::text when a.p_ref_no::text='' or a.p_ref_no is null then a.p_id::text else a.p_ref_no::text end) p_id 
                 ,(case when (a.t_cus_id=b.id) then 
				   (select name from customers where id=a.cus_id and comp_id=b.comp_id) 
                 when (a.cus_id=b.id and a.t_cus_id is not null) then (select name from customers 
                 where id=a.t_cus_id and comp_id=b.comp_id) else '-' end) other_account,
                 (case when a.bill_id>0 then (select (case when aa.is_back=1 then 'مرتجع ' else '' end)||
                cc.name||' '||bb.name from bills aa,bill_type bb,
                 tran_type cc where aa.id=a.bill_id  
                 and aa.bill_type=bb.id and aa.tr_type=cc.id)
				 ||(case when length(a.remarks)>0 then '#'||a.remarks 
					else (select '#'||bill_no2 from bills where id=a.bill_id) end) 
                 when  a.bill_id in (-1,-2) then (select cc.name from tran_type cc where cc.id=a.bill_id) 
				  ||(case when length(a.remarks)>0 then '#'||a.remarks else '#'
					 ||COALESCE( a.p_ref_no,a.id) end)
                 when  a.bill_id =-3 then (select dd.name||' '||cc.name from tran_type cc,
                 tran_type dd  where cc.id=a.tr_type and dd.id=a.bill_id) 
				  ||(case when length(a.remarks)>0 then '#'||a.remarks else '#'||a.p_ref_no end)
                 when a.bill_id=0 then 'قيد يومي'  else '' end)  doc_type,b.acc_p_id as p_acc_id ,
				 (case when a.bill_id>0 then (select tr_type from bills where id=a.bill_id) else 0 end) b_tr_type
				 ,a.tr_type,a.p_ref_no,a.p_id p_id2,
				  (case when (case when (a.t_cus_id=b.id) then 0 else  (a.in+1) end)=0 then 0 else a.out end) cr_amount,
				 (case when (case when (a.t_cus_id=b.id) then 0 else  (a.in+1) end)=0 then a.out else 0 end) db_amount,
				 b.id b_id,(select name from customers where id=a.fund_id and comp_id=b.comp_id) fund_name,a.cus_id
                 FROM transactions_v AS a, customers AS b ,currency d
              
                WHERE (a.cus_id = b.id or a.t_cus_id=b.id) and a.curr_id=d.id 
				and  b.comp_id=? and a.comp_id=b.comp_id
			 and check_user(a.r_user_id,?)
			 
				" + date_query("a.date_", f_date, t_date) + @"
ORDER BY (d2) desc ,1 desc";
    }

    /// <summary>
    /// Journal entries (bill_id −2, in 1) grouped per entry. p_amount converts each line by
    /// curr_price / p_curr_price, with a zero price treated as 1. Example: out 100, curr_price 2,
    /// p_curr_price 4 gives 50. Ordering by max(id) puts the latest entries first.
    /// </summary>
    string get_sql11(string f_date, string t_date)
    {
        return @" SELECT distinct a.p_id ,a.p_date p_date  ,
            (case when a.in=1 then sum((a.in*out 
            *(case when curr_price=0 then 1 else curr_price end ) 
            /(case when p_curr_price=0 then 1 else p_curr_price end ) 
            )) 
             else 0 end ) 
             p_amount 
            , a.p_remarks p_remarks , 
            (select h.name from currency h where h.id=a.p_curr_id)
curr_name, 
(select h.name from customers h where h.id=a.cash_id and h.comp_id=a.comp_id ) cash_name, 
(select h.name from tran_type h where h.id=a.bill_id) doc_type, 
            a.p_ref_no p_ref_no ,max(a.id) max_id,a.tr_type
             from transactions_v a   
             where  a.bill_id=-2 and a.in=1
				and  a.comp_id=? 
			 and check_user(a.r_user_id,?) " + date_query("a.date_", f_date, t_date) + @"
 group by
a.p_id,a.comp_id,a.p_date,a.p_remarks,a.p_curr_id,a.p_ref_no,a.in ,a.cash_id,a.tr_type ,a.bill_id
            order by max_id desc,a.p_date
desc,a.p_id desc 
";
    }



    #region ref_items_calc
    /// <summary>
    /// Calls the database helper's recreate_items_calc. Report ids 1–9 call it before binding.
    /// </summary>
    void refresh_items_calc()
    {

        DB.fun db = define_db();
        db.recreate_items_calc();

    }
    #endregion
    #region columns
    /// <summary>
    /// reset_sessions_info runs before the session is read. A missing comp_id, user_id or br_id key
    /// makes ToString throw.
    /// </summary>
    void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }
    /// <summary>
    /// Plain bound column. Numeric display is still handled by the CustomColumnDisplayText handler.
    /// </summary>
    protected GridViewDataColumn CreateColumn(string fieldName, string caption)
    {
        GridViewDataColumn column = new GridViewDataColumn();
        column.FieldName = fieldName;
        column.Caption = caption;
        return column;
    }
    /// <summary>
    /// Date column shown as day/month/year regardless of culture.
    /// </summary>
    protected GridViewDataDateColumn CreateColumn_date(string fieldName, string caption)
    {
        GridViewDataDateColumn column = new GridViewDataDateColumn();
        column.FieldName = fieldName;
        column.Caption = caption;
        column.PropertiesDateEdit.DisplayFormatString = "dd/MM/yyyy";
        return column;
    }

    protected GridViewDataCheckColumn CreateColumn_check(string fieldName, string caption)
    {
        GridViewDataCheckColumn column = new GridViewDataCheckColumn();
        column.FieldName = fieldName;
        column.Caption = caption;
        return column;
    }
    /// <summary>
    /// Spin-edit column for numeric fields. Its text is overridden per report in
    /// CustomColumnDisplayText.
    /// </summary>
    protected GridViewDataSpinEditColumn CreateColumn_spin(string fieldName, string caption)
    {
        GridViewDataSpinEditColumn column = new GridViewDataSpinEditColumn();
        column.FieldName = fieldName;
        column.Caption = caption;

        return column;
    }
    #endregion
    #region events
    /// <summary>
    /// Exports use the report name from the query string as the file name. Refresh rebuilds from
    /// the current date editors, which by then have loaded. Id "90" has its own branch with the
    /// same item names.
    /// </summary>
    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {

        if (Request.QueryString["id"] == "90")
        {
            switch (e.Item.Name)
            {
                case "ExportToPDF":
                    // PDF export goes through the helper's export_pdf, which receives this control
                    // and the Exporter; XLS and XLSX write straight to the response.
                    DB.fun db = new DB.fun();
                    db.export_pdf(this, Exporter, Request.QueryString["name"]);

                    break;
                case "ExportToXLS":
                    Exporter.WriteXlsToResponse(Request.QueryString["name"]);
                    break;
                case "ExportToXLSX":
                    Exporter.WriteXlsxToResponse(Request.QueryString["name"]);
                    break;
                case "Import":
                    Response.Redirect("excel_import_account.aspx");
                    break;
                case "Edit":
                    break;
                case "Refresh":
                    create_grid();
                    break;
            }
        }
        else
        {
            switch (e.Item.Name)
            {
                case "ExportToPDF":
                    DB.fun db = new DB.fun();
                    db.export_pdf(this, Exporter, Request.QueryString["name"]);

                    break;
                case "ExportToXLS":
                    Exporter.WriteXlsToResponse(Request.QueryString["name"]);
                    break;
                case "ExportToXLSX":
                    Exporter.WriteXlsxToResponse(Request.QueryString["name"]);

                    break;
                case "Import":
                    Response.Redirect("excel_import_account.aspx");
                    break;
                case "Edit":
                    break;
                case "Refresh":
                    create_grid();
                    break;
            }
        }
    }
    /// <summary>
    /// Drill-down runs when the client sends parameter "1". It reads the focused row, stores values
    /// in session keys the target reads, then redirects. RedirectOnCallback is used between report
    /// ids. The cp_redirect/cp_redirect_url JS properties are used for edit pages, where the
    /// navigation is left to client script.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            if (Request.QueryString["id"] == "1")
            {
                // Branch name (f1) and item name (f2) become the filters for report 2, which reads
                // them back as br_name_inp and item_name_inp.
                Session["br_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();
                Session["item_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f2").ToString();
                ASPxWebControl.RedirectOnCallback("report_other_template.aspx?id=2");
            }
            else
                if (Request.QueryString["id"] == "2")
            {
                // Report 2 rows are always sales, so tr_type is fixed at "1" and _id holds the
                // bill id.
                Session["bill_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
                Session["tr_type"] = "1";
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "add_bill.aspx?t=1";
            }
            else
                if (Request.QueryString["id"] == "3")
            {
                Session["br_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();
                Session["item_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f9").ToString();
                Session["cus_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f2").ToString();
                // The customer name also travels in the URL because report 8's caption reads it
                // from the query string.
                ASPxWebControl.RedirectOnCallback("report_other_template.aspx?id=8&cus=" + Session["cus_name_inp"].ToString() + "&name=" + Request.QueryString["name"]);
            }
            else
                if (Request.QueryString["id"] == "6")
            {
                // Report 7 binds these three session values as tr_type, item_id and cus_id.
                Session["item_id_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "item_id").ToString();
                Session["cus_id_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "cus_id").ToString();
                Session["tr_type_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type").ToString();
                ASPxWebControl.RedirectOnCallback("report_other_template.aspx?id=7");
            }
            else
                    if (Request.QueryString["id"] == "7"|| Request.QueryString["id"] == "8" || Request.QueryString["id"] == "9")
            {
                // For ids 7, 8 and 9, the focused row carries both the bill id and its tr_type, so
                // the edit page opens with the matching type.
                Session["bill_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
                Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type").ToString();
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "add_bill.aspx?t=" + Session["tr_type"].ToString();
            }
            else
                    if (Request.QueryString["id"] == "10")
            {
                // The target depends on bill_id. A positive id is a bill, −2 a daily entry, −1 an
                // opening transaction, −3 a document. 0 matches no branch, so nothing is
                // redirected. int.Parse throws on a non-numeric value.
                Session["bill_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_id").ToString();
                if (int.Parse(Session["bill_tr_id"].ToString()) > 0)
                {

                    // b_tr_type is the linked bill's tr_type from get_sql10, not the transaction's
                    // own tr_type.
                    Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "b_tr_type").ToString();
                    ASPxGridView1.JSProperties["cp_redirect"] = true;
                    ASPxGridView1.JSProperties["cp_redirect_url"] = "add_bill.aspx?t=" + Session["tr_type"].ToString();

                }
                else
                if (int.Parse(Session["bill_tr_id"].ToString()) == -2)
                {
                    Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id2").ToString();
                    ASPxGridView1.JSProperties["cp_redirect"] = true;
                    ASPxGridView1.JSProperties["cp_redirect_url"] = "add_daily.aspx";

                }
                else
                if (int.Parse(Session["bill_tr_id"].ToString()) == -1)
                {
                    String name1 = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "cus_name").ToString();
                    String name2 = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "fund_name").ToString();
                    // When the row's customer is also the fund, the row is handed over from the
                    // other account's side with debit before credit. Otherwise it is handed over
                    // from the customer's side with credit before debit. add_open_tr.aspx reads
                    // Session["tr_row"] in that column order.
                    if (name1.Equals(name2))
                    {
                        Session["opening_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
                        String[] vals = { "_id", "cus_id", "other_account", "date_", "db_amount", "cr_amount", "org_remarks", "curr_name", "fund_name" };
                        Session["tr_row"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, vals) as object[];
                        ASPxGridView1.JSProperties["cp_redirect"] = true;
                        ASPxGridView1.JSProperties["cp_redirect_url"] = "add_open_tr.aspx";
                    }
                    else
                    {
                        Session["opening_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
                        String[] vals = { "_id", "b_id", "cus_name", "date_", "cr_amount", "db_amount", "org_remarks", "curr_name", "fund_name" };
                        Session["tr_row"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, vals) as object[];
                        ASPxGridView1.JSProperties["cp_redirect"] = true;
                        ASPxGridView1.JSProperties["cp_redirect_url"] = "add_open_tr.aspx";
                    }
                }
                else
                if (int.Parse(Session["bill_tr_id"].ToString()) == -3)
                {
                    // Documents use p_id2 (the transaction's p_id) and the transaction's own
                    // tr_type.
                    Session["doc_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id2").ToString();
                    Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type").ToString();
                    ASPxGridView1.JSProperties["cp_redirect"] = true;
                    ASPxGridView1.JSProperties["cp_redirect_url"] = "add_doc.aspx?t=" + Session["tr_type"].ToString();

                }
            }
            else
                        if (Request.QueryString["id"] == "11")
            {
                // p_id is the journal entry id that get_sql11 groups by.
                Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id").ToString();
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "add_daily.aspx";

            }



        }
    }

    /// <summary>
    /// Running totals shared across the Start, Calculate and Finalize calls of one custom summary
    /// pass. They are reset at Start.
    /// </summary>
    private double totalSumCredit;
    private double totalSumDebit;
    #region custom totals
    /// <summary>
    /// Report 4: the total is sum(f3) − sum(f2). Example: f2 rows 100 and 40 with an f3 row of 250
    /// give 110. Report 5: only rows with f5 = 1 are added, so account-level totals are not counted
    /// twice with their per-customer rows. totalSumCredit holds the f4 sum.
    /// </summary>
    protected void ASPxGridView1_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
    {
        if (Request.QueryString["id"] == "4")
        {
            if (e.SummaryProcess == CustomSummaryProcess.Start)
            {
                totalSumCredit = 0;
                totalSumDebit = 0;
                return;
            }
            if (e.SummaryProcess == CustomSummaryProcess.Calculate)
            {
                // double.Parse on the cell text depends on the current culture's number format. A
                // null cell would throw at ToString.
                totalSumCredit = totalSumCredit + double.Parse(e.GetValue("f2").ToString());
                totalSumDebit = totalSumDebit + double.Parse(e.GetValue("f3").ToString());
            }
            if (e.SummaryProcess == CustomSummaryProcess.Finalize)
            {
                e.TotalValue = totalSumDebit - totalSumCredit;
            }
        }
        else
        if (Request.QueryString["id"] == "5")
        {
            if (e.SummaryProcess == CustomSummaryProcess.Start)
            {
                totalSumCredit = 0;
                totalSumDebit = 0;
                return;
            }
            if (e.SummaryProcess == CustomSummaryProcess.Calculate)
            {
                // Skips per-customer rows (f5 = 2) from get_sql5.
                if (e.GetValue("f5").ToString() != "1")
                    return;

                totalSumCredit = totalSumCredit + double.Parse(e.GetValue("f4").ToString());

            }
            if (e.SummaryProcess == CustomSummaryProcess.Finalize)
            {
                e.TotalValue = totalSumCredit;
            }
        }

    }
    #endregion
    /// <summary>
    /// Adds a label before the report 4 and 5 totals. Every other total is just the formatted
    /// number.
    /// </summary>
    protected void ASPxGridView1_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        if (e.IsTotalSummary)
        {
            if (Request.QueryString["id"] == "4")
                e.Text = "الصافي  : " + format_number(e.Value);
            else
                if (Request.QueryString["id"] == "5")
                e.Text = "فارق العملة  : " + format_number(e.Value);
            else
                    
                e.Text = format_number(e.Value);

        }
    }
    /// <summary>
    /// For each report id, only the listed numeric fields get format_number. Any other column keeps
    /// the grid's default text. Each match returns at once, so at most one report block applies.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (Request.QueryString["id"] == "1")
        {
            if (e.Column.FieldName == "f3" || e.Column.FieldName == "f4" || e.Column.FieldName == "f5" || e.Column.FieldName == "f6" || e.Column.FieldName == "f7")
            {
                e.DisplayText = format_number(e.Value);
                return;
            }
        }
        if (Request.QueryString["id"] == "2")
        {
            if (e.Column.FieldName == "f3" || e.Column.FieldName == "f4" || e.Column.FieldName == "f5" || e.Column.FieldName == "f2")
            {
                e.DisplayText = format_number(e.Value);
                return;
            }
        }
        if (Request.QueryString["id"] == "3")
        {
            if (e.Column.FieldName == "f3" || e.Column.FieldName == "f4" || e.Column.FieldName == "f5" || e.Column.FieldName == "f6" )
            {
                e.DisplayText = format_number(e.Value);
                return;
            }
        }
        if (Request.QueryString["id"] == "4")
        {
            if (e.Column.FieldName == "f2" || e.Column.FieldName == "f3")
            {
                e.DisplayText = format_number(e.Value);
                return;
            }
        }
        if (Request.QueryString["id"] == "8")
        {
            if (e.Column.FieldName == "f2" || e.Column.FieldName == "f3" || e.Column.FieldName == "f4" || e.Column.FieldName == "f5")
            {
                e.DisplayText = format_number(e.Value);
                return;
            }
        }
        if (Request.QueryString["id"] == "5")
        {
            if (e.Column.FieldName == "f2" || e.Column.FieldName == "f3" || e.Column.FieldName == "f4"  )
            {
                e.DisplayText = format_number(e.Value);
                return;
            }
        }
        if (Request.QueryString["id"] == "6")
        {
            if ( e.Column.FieldName == "f4" || e.Column.FieldName == "f5" )
            {
                e.DisplayText = format_number(e.Value);
                return;
            }
        }
        if (Request.QueryString["id"] == "7")
        {
            if (e.Column.FieldName == "f5" || e.Column.FieldName == "f6")
            {
                e.DisplayText = format_number(e.Value);
                return;
            }
        }
        if (Request.QueryString["id"] == "9")
        {
            if (e.Column.FieldName == "amount"
                || e.Column.FieldName == "d_amount"
                )
            {
                e.DisplayText = format_number(e.Value);
                return;
            }
        }
        if (Request.QueryString["id"] == "10")
        {
            if (e.Column.FieldName == "amount"
                )
            {
                e.DisplayText = format_number(e.Value);
                return;
            }
        }
        if (Request.QueryString["id"] == "11")
        {
            if (e.Column.FieldName == "p_amount"
                )
            {
                e.DisplayText = format_number(e.Value);
                return;
            }
        }
    }
    /// <summary>
    /// Keeps a reference to the from-date editor so create_grid can read its text. A sender of
    /// another type leaves the field null.
    /// </summary>
    protected void f_date__Load(object sender, EventArgs e)
    {
        this.f_date_ = sender as ASPxDateEdit;
    }
    /// <summary>
    /// Same as the from-date handler, for the to-date editor.
    /// </summary>
    protected void t_date_Load(object sender, EventArgs e)
    {
        this.t_date_ = sender as ASPxDateEdit;
    }

    #endregion
}
