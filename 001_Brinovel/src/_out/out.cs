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

public class pages_add_open_tr : PageBase
{
    protected userControls_transactions_opening uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(04);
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

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_add_doc : PageBase
{
    protected userControls_transactions_doc_in uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(02);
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

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_unit_item : PageBase
{
    protected userControls_unit_item uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(12);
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

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_print_inv_check : PageBase
{
    protected userControls_inv_check_print uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(02);
            if (!pageView) { Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri)); }
        }
    }

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_print_bill : PageBase
{
    protected userControls_bill_print uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(02);
            if (!pageView) { Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri)); }
        }
    }

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_print_offer : PageBase
{
    protected userControls_offer_print uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(13);
            if (!pageView) { Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri)); }
        }
    }

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_report_items_details : PageBase
{

    protected userControls_items_balance_details uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(18);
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

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_under : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(02);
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

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_report_other_template : PageBase
{
    protected userControls_report_other_template uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(25);
            if (!pageView) { Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri)); }
        }
    }

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
    protected HtmlForm form1;
}
public class pages_add_offer : PageBase
{
    protected userControls_offer_edit uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(13);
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
    public static String[] ProcessRequest_qty(string item_id_, string unit_name_, string curr_name_, string tr_type_, bool is_back_, string branch_id_, string b_tr_id)
    {
        DB.fun db = ControlBase.define_db2();
        Double value_ = db.get_item_price(item_id_, curr_name_, int.Parse(tr_type_), is_back_, "0", int.Parse(tr_type_), unit_name_);
        double avgQty = 0;
        double d1 = Double.Parse(db.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id='" + (item_id_ ?? "").Replace("'", "''") + "' and b.name='" + (unit_name_ ?? "").Replace("'", "''") + "' "));

        System.Data.DataTable dt = (System.Data.DataTable)HttpContext.Current.Session["item_balance"];
        if (dt != null)
        {
            DataRow[] drs = dt.Select(string.Format("item_name={0} and br_id={1}", item_id_, branch_id_));
            if (drs.Length > 0)
                avgQty = double.Parse(drs[0]["item_qty"].ToString()) / d1;
        }
        return new String[]{
            value_.ToString(),avgQty.ToString()
        };
    }

    [System.Web.Services.WebMethod()]
    public static String[] ProcessRequest_item_id(string item_name_)
    {
        if (item_name_ == null || item_name_.Length == 0)
            return null;
        DB.fun db = ControlBase.define_db2();
        String[] s = db.get_item_id(item_name_, HttpContext.Current.Session["comp_id"].ToString());
        if (s == null)
            return null;

        return s;
    }

    [System.Web.Services.WebMethod()]
    public static System.Collections.IEnumerable ProcessRequest_units(int item_id_)
    {
        return DataProvider.GetCities(item_id_);
    }

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_report_trail_balance : PageBase
{
    protected userControls_trail_balance uc_test;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(19);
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

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_units : PageBase
{
    protected userControls_units uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(11);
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

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_report_adj : PageBase
{
    protected userControls_adj_list uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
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

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class pages_currency : PageBase
{

    protected userControls_currency uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(14);
            if (!pageView) { Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri)); }
        }
    }

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}

public class pages_add_adj : PageBase
{
    protected userControls_adj_edit uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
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
        double d1 = Double.Parse(db.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id='" + (item_id_ ?? "").Replace("'", "''") + "' and b.name='" + (unit_name_ ?? "").Replace("'", "''") + "' "));
        System.Data.DataTable dt = (System.Data.DataTable)HttpContext.Current.Session["item_balance"];
        if (dt != null)
        {
            DataRow[] drs = dt.Select(string.Format("item_name={0} and br_id={1}", item_id_, branch_id_));
            if (drs.Length > 0)
                avgQty = double.Parse(drs[0]["item_qty"].ToString()) / d1;
        }
        return new String[]{
            cost.ToString(),avgQty.ToString()
        };
    }

    [System.Web.Services.WebMethod()]
    public static String[] ProcessRequest_item_id(string item_name_)
    {
        if (item_name_ == null || item_name_.Length == 0)
            return null;
        DB.fun db = ControlBase.define_db2();
        String[] s = db.get_item_id(item_name_, HttpContext.Current.Session["comp_id"].ToString());
        if (s == null)
            return null;

        return s;
    }

    [System.Web.Services.WebMethod()]
    public static System.Collections.IEnumerable ProcessRequest_units(int item_id_)
    {
        return DataProvider.GetCities(item_id_);
    }

    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
}
public class _Default : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string s_label = @"
            
شركة النموذج للبرمجيات
           رقم جوال:-
0500000000

الإيميل:
support@vendor.example

";

        if (!IsPostBack)
        {

            ASPxLabel1.Text = s_label;
            update_db_thread();
            reset_sessions_info();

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

      protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
      protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
      protected DevExpress.Web.ASPxLabel ASPxLabel1;
      protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;

      private void read_hard_disk_SR()
      {
          ManagementObjectSearcher oquery = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
          foreach (ManagementObject wmi_HD in oquery.Get())
          {
              Response.Write("Model : " + wmi_HD["Model"].ToString() + "***");
              Response.Write("Type : " + wmi_HD["InterfaceType"].ToString() + "***");
              Response.Write("Media Type : " + wmi_HD["MediaType"].ToString() + "***");
              Response.Write(" Serial Number : " + wmi_HD["SerialNumber"].ToString() + "###");
          }
      }

      private void update_db_thread()
      {
          ThreadStart ts = new ThreadStart(update_db);
          Thread t1 = new Thread(ts);
          t1.Start();
      }

      private void update_db()
      {

          DB.fun db = define_db();
          db.excute_query_update_del("create table if not exists logs(id serial,name text unique,date_ date default date (now()));");
          db.excute_query_update_del("delete from logs where date_<=date(now())-1;");
          string app_ver = db.excute_query("select name from app_ver where name='" + DB.fun.app_ver + "'");

          //find db note update in this day.
          if (Application["db_date"] == null || app_ver == null || app_ver != DB.fun.app_ver || Application["db_date"].ToString() != System.DateTime.Now.ToShortDateString())
          {
              Application["db_date"] = DateTime.Now.ToShortDateString();
              db.read_xml_file(Server.MapPath("sql\\sql.xml"));
              db.read_xml_file(Server.MapPath("sql\\fn.xml"));
              db.read_xml_file(Server.MapPath("sql\\all.xml"));
              db.read_xml_file(Server.MapPath("sql\\tree.xml"));

          }

          #region block
          //find block in this day.
          if (Application["block_date"] == null || !DB.fun.block_done || Application["block_date"].ToString() != System.DateTime.Now.ToShortDateString())
          {
              if (Application["block_date"] != null)
                  if (Application["block_date"].ToString() != System.DateTime.Now.ToShortDateString())
                      DB.fun.block_done = false;
              db.read_imei();
              db.check_black_list_mac(DB.fun.imei);
              if (DB.fun.block_done)
                  Application["block_date"] = DateTime.Now.ToShortDateString();
          }
          #endregion
          #region update
          if (Application["update_date"] != null && DB.fun.update_done)
              if (Application["update_date"].ToString() == System.DateTime.Now.ToShortDateString())
              {
                  return;
              }
          if (Application["update_date"] != null)
              if (Application["update_date"].ToString() != System.DateTime.Now.ToShortDateString())
                  DB.fun.update_done = false;
          db.check_app_notify();
          if (DB.fun.update_done)
              Application["update_date"] = DateTime.Now.ToShortDateString();
          #endregion
      }

}
