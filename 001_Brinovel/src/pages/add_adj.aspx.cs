/*
 * Inventory adjustment page. On first load it checks the view privilege for page 7 and sends users
 * without it to login, and mobile browsers get Main2.Master. Three static web methods serve the
 * page's script: item cost with the quantity on hand in a chosen unit, an item id lookup by name
 * within the session's company, and the item's units. Because these methods are static, they read
 * Session through HttpContext.Current and get a DB.fun from ControlBase.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web.Localization;
using DevExpress.Data;
using CrystalDecisions.CrystalReports.Engine;
using System.Management;
using System.Net.Mail;
using DevExpress.Web;
using Microsoft.Owin.Security;
using QRCoder;
using DevExpress.Data.Filtering;
using System.Data.SqlClient;
using System.Threading;
using mohaseb;
using System.Web.Services;

public partial class pages_add_adj : PageBase
{

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // 07 is simply 7. The check runs only on first load, not on postbacks.
            VerifyPermission(07);
            if (!pageView) { Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri)); }
        }
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }

    [System.Web.Services.WebMethod()]
    public static String[] ProcessRequest_qty(string item_id_, string unit_name_, string curr_name_, string tr_type_, bool is_back_, string branch_id_)
    {
        DB.fun db = ControlBase.define_db2();
        double cost = db.get_item_cost(item_id_);
        double avgQty = 0;
        // The chosen unit's u_val divides the stored quantity. With item_qty 24 and u_val 12,
        // avgQty is 2.
        double d1 = Double.Parse(db.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id='" + (item_id_ ?? "").Replace("'", "''") + "' and b.name='" + (unit_name_ ?? "").Replace("'", "''") + "' "));
        // item_balance is a table kept in the session. Without it, the quantity returned stays 0.
        System.Data.DataTable dt = (System.Data.DataTable)HttpContext.Current.Session["item_balance"];
        if (dt != null)
        {
            // Only the first row that matches both the item and the branch is used.
            DataRow[] drs = dt.Select(string.Format("item_name={0} and br_id={1}", item_id_, branch_id_));
            if (drs.Length > 0)
                avgQty = double.Parse(drs[0]["item_qty"].ToString()) / d1;
        }
        // The array holds the cost first and the quantity second, each formatted with the current
        // culture.
        return new String[]{
            cost.ToString(),avgQty.ToString()
        };
    }

    [System.Web.Services.WebMethod()]
    public static String[] ProcessRequest_item_id(string item_name_)
    {
        // A null or empty name returns null without any query.
        if (item_name_ == null || item_name_.Length == 0)
            return null;
        DB.fun db = ControlBase.define_db2();
        // This needs comp_id in the session, which UserSession.restore fills.
        String[] s = db.get_item_id(item_name_, HttpContext.Current.Session["comp_id"].ToString());
        if (s == null)
            return null;

        return s;
    }

    [System.Web.Services.WebMethod()]
    public static System.Collections.IEnumerable ProcessRequest_units(int item_id_)
    {
        // This returns the item's units ordered by u_val, as built by DataProvider.GetUnits.
        return DataProvider.GetUnits(item_id_);
    }

}
