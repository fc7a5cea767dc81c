/*
 * Backs a bill-entry page and three session-enabled page methods used for item lookups.
 * ProcessRequest_item_id resolves a typed item name within the session's company, and
 * ProcessRequest_units lists an item's units. ProcessRequest_qty returns prices plus stock in the
 * chosen unit, read from an item_balance DataTable kept in session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using mohaseb;
using System.Data;
using System.Web.Security;
using System.Net.Mail;
using System.Web.Configuration;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;
using System.Collections;
using System.Web.Services;
using System.Runtime.Remoting.Contexts;
using System.Security.Policy;

public partial class pages_add_bill : PageBase
{

    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack && !IsCallback)
        {
            // t=1 or a missing t checks permission 15; any other value, such as t=2, checks 16.
            if (Request.QueryString["t"] != null)
                if (Request.QueryString["t"].ToString() == "1")
                    VerifyPermission(15);
                else
                    VerifyPermission(16);
            else
                VerifyPermission(15);

            if (!pageView)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }


    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static string[] ProcessRequest_qty(string item_id_, string unit_name_, string curr_name_, string tr_type_, bool is_back_, string branch_id_,string b_tr_id)
    {
        DB.fun MyDB = new DB.fun();
        // tr_type_ must be an integer string or int.Parse throws; for returns the source bill id
        // is forwarded, otherwise "0".
        double b = MyDB.get_item_price(item_id_, curr_name_, int.Parse(tr_type_), is_back_, is_back_ ? b_tr_id : "0", int.Parse(tr_type_),unit_name_);
        double i = 0;

        double un_num = double.Parse(MyDB.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id=" + long.Parse(item_id_) + " and b.name='" + (unit_name_ ?? "").Replace("'", "''") + "' "));

        var sess_table = HttpContext.Current.Session["item_balance"] as DataTable;
        if (sess_table != null)
        {
            DataRow[] row;
            row = sess_table.Select(string.Format("item_name={0} and br_id={1}", item_id_, branch_id_));
            // Dividing by u_val converts the stored quantity to the chosen unit: item_qty 24 with
            // u_val 12 gives 2. With no session table, or no row for this item and branch, the
            // quantity stays 0.
            if (row.Length > 0) { i = double.Parse(row[0]["item_qty"].ToString()) / un_num; }
        }

        double w_price = 0;
        // Same lookup priced as a buy bill, giving the purchase price beside the sale price.
        w_price = MyDB.get_item_price(item_id_, curr_name_, (int)DB.BillType.BUY_BILL, is_back_, is_back_ ? b_tr_id : "0", (int)DB.BillType.BUY_BILL,unit_name_);


        // Read by position: price, quantity in the chosen unit, buy price.
        return new string[] { b.ToString(), i.ToString(),w_price.ToString() };

    }
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static string[] ProcessRequest_item_id(string item_name_)
    {

        // Blank names return null before any database work; a missing comp_id in session makes
        // ToString throw.
        if (item_name_ == null || item_name_.Length == 0)
            return null;

        DB.fun MyDB = new DB.fun();
        string[] b =   MyDB.get_item_id(item_name_, HttpContext.Current.Session["comp_id"].ToString());

        if (b == null)
            return null;

        return b;
    }
    [WebMethod(EnableSession = true)]
    public static IEnumerable ProcessRequest_units(int item_id_)
    {
        return DataProvider.GetUnits(item_id_);
    }

   
}
