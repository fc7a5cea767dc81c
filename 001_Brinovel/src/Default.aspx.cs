/*
 * Home page. On first load it shows a contact label, starts a background database and licence
 * check, and restores the session or redirects to login. update_db runs on its own thread under
 * the shared update_lock. It keeps the date of each last successful step in Application values.
 * The SQL scripts, the block check and the update notice run again only when their stored date is
 * not today or their DB.fun flag says they are not done. The scripts also run again whenever the
 * database lacks the current app_ver.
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

public partial class _Default : PageBase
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
            // The check starts on a separate thread, so the page does not wait for the scripts to
            // finish.
            update_db_thread();
            // This runs after the thread has started, so the check begins even when the visitor is
            // then sent to login.
            reset_sessions_info();

        }

    }
      protected void Page_PreInit(object sender, EventArgs e)
      {
          // The flag is cleared on every request so it stays set only for mobile browsers. The
          // master page can only be changed in PreInit, before it is applied.
          Session["mobile"] = null;
          if (Request.Browser.IsMobileDevice)
          {
              this.MasterPageFile = "~/Main2.Master";
              Session["mobile"] = "1";
          }
      }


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
          // A second request waits for the running update to finish instead of running the same
          // scripts at the same time.
          ThreadStart ts = new ThreadStart(() => { lock (update_lock) update_db(); });
          Thread t1 = new Thread(ts);
          t1.Start();
      }

      private void update_db()
      {

          DB.fun db = define_db();
          db.excute_query_update_del("create table if not exists logs(id serial,name text unique,date_ date default date (now()));");
          // Log rows dated yesterday or earlier are deleted, so only today's rows remain.
          db.excute_query_update_del("delete from logs where date_<=date(now())-1;");
          // The query filters on DB.fun.app_ver, so when it yields no name, the scripts below run.
          string app_ver = db.excute_query("select name from app_ver where name='" + DB.fun.app_ver + "'");

          //find db note update in this day.
          if (Application["db_date"] == null || app_ver == null || app_ver != DB.fun.app_ver || Application["db_date"].ToString() != System.DateTime.Now.ToShortDateString())
          {
              // The date is stored before the scripts run. A script that fails is therefore not
              // rerun the same day unless the version check triggers it.
              Application["db_date"] = DateTime.Now.ToShortDateString();
              db.read_xml_file(System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, "sql/sql.xml"));
              db.read_xml_file(System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, "sql/fn.xml"));
              db.read_xml_file(System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, "sql/all.xml"));
              db.read_xml_file(System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, "sql/tree.xml"));

          }

          #region block
          //find block in this day.
          if (Application["block_date"] == null || !DB.fun.block_done || Application["block_date"].ToString() != System.DateTime.Now.ToShortDateString())
          {
              // A new day clears block_done, so the check below runs fully again.
              if (Application["block_date"] != null)
                  if (Application["block_date"].ToString() != System.DateTime.Now.ToShortDateString())
                      DB.fun.block_done = false;
              db.read_imei();
              db.check_black_list_mac(DB.fun.imei);
              // The date is stored only when the check has set block_done, so a check that does
              // not finish runs again on the next call.
              if (DB.fun.block_done)
                  Application["block_date"] = DateTime.Now.ToShortDateString();
          }
          #endregion
          #region update
          // Once the update notice is done and dated today, the method returns here.
          if (Application["update_date"] != null && DB.fun.update_done)
              if (Application["update_date"].ToString() == System.DateTime.Now.ToShortDateString())
              {
                  return;
              }
          // A new day clears update_done before check_app_notify runs again.
          if (Application["update_date"] != null)
              if (Application["update_date"].ToString() != System.DateTime.Now.ToShortDateString())
                  DB.fun.update_done = false;
          db.check_app_notify();
          if (DB.fun.update_done)
              Application["update_date"] = DateTime.Now.ToShortDateString();
          #endregion
      }

}
