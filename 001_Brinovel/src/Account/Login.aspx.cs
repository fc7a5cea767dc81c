/*
 * Signs a user in against the users table and maintains shared database state on the first page
 * load. A fresh GET starts a background thread that, under update_lock, creates and trims the logs
 * table, reloads the SQL XML files, and runs the block-list and app-notify checks. Each of these
 * runs at most once per day, tracked by date strings in Application state and static flags on
 * DB.fun. A valid login copies the user's id, company and branch into Session, signs in through
 * the OWIN sign-in manager and redirects to the requested page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using Mohaseb;
using System.Threading;

public partial class Login : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            update_db_thread();
        }

       
    }

    protected void Page_PreInit(Object sender, EventArgs e)
    {
        // The flag is cleared on every request so a desktop request never keeps a mobile value
        // from an earlier one; the master page can only be switched this early, in PreInit.
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice == true)
        {
            this.MasterPageFile = "~/Light2.Master";
            Session["mobile"] = "1";
        }
    }

    private void update_db_thread()
    {
        // The request does not wait for the thread; the lock keeps two threads holding the same
        // update_lock from running update_db at once.
        ThreadStart childref = new ThreadStart(() => { lock (update_lock) update_db(); });
        Thread childThread = new Thread(childref);
        childThread.Start();
    }

    private void update_db()
    {
        DB.fun conn = define_db();
        conn.excute_query_update_del("create table if not exists logs(id serial,name text unique,date_ date default date (now()));");
        // Keeps only today's log rows: any row dated yesterday or earlier is deleted.
        conn.excute_query_update_del("delete from logs where date_<=date(now())-1;");
         
        string check_ver = conn.excute_query("select name from app_ver where name='"+DB.fun.app_ver+"'");
        // Reloads the four XML files when no date is stored, the version row is missing or
        // differs, or the stored date is not today; e.g. a date stored yesterday forces a reload
        // on today's first login page.
        if (Application["db_date"] == null || check_ver == null || check_ver != DB.fun.app_ver || Application["db_date"].ToString() != DateTime.Now.ToShortDateString())
        {
            conn.read_xml_file(System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, "sql/sql.xml"));
            conn.read_xml_file(System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, "sql/fn.xml"));  
            conn.read_xml_file(System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, "sql/all.xml"));  
            conn.read_xml_file(System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, "sql/tree.xml"));  
            Application["db_date"] = DateTime.Now.ToShortDateString();
        }
        if ( Application["block_date"] == null || !DB.fun.block_done  || Application["block_date"].ToString() != DateTime.Now.ToShortDateString())
        {

            // On a new day the static flag is cleared so a success from an earlier day is not
            // reused.
            if ( Application["block_date"] != null)
                if (Application["block_date"].ToString() != DateTime.Now.ToShortDateString() )
                    DB.fun.block_done=false;

            conn.read_imei();
            conn.check_black_list_mac(DB.fun.imei);
            // The date is stored only when the check reports success, so a failed check runs again
            // on the next first page load.
            if (DB.fun.block_done) Application["block_date"] = DateTime.Now.ToShortDateString();
        }

        // Returns early only when today's notify check has already succeeded.
        if (Application["update_date"] != null && DB.fun.update_done)
            if (Application["update_date"].ToString() == DateTime.Now.ToShortDateString()) return ;
        if (Application["update_date"] != null)
            if (Application["update_date"].ToString() != DateTime.Now.ToShortDateString())
                DB.fun.update_done = false; 
         conn.check_app_notify();
         if (DB.fun.update_done) Application["update_date"] = DateTime.Now.ToShortDateString();
    }
    
    private void open_request_page()
    {
        string login_url = Convert.ToString(Request.QueryString["url"]);
        Uri site_url; // the pages send their own absolute address: followed only on this site
        if (Uri.TryCreate(login_url, UriKind.Absolute, out site_url) && site_url.Authority == Request.Url.Authority) login_url = site_url.PathAndQuery;
        if (IdentityHelper.IsLocalUrl(login_url))
        {
            Response.Redirect(login_url);
            return;
        }

        if (Request.QueryString["ReturnUrl"] != null )
            IdentityHelper.RedirectToReturnUrl(Request.QueryString["ReturnUrl"], Response);
        else
            Response.Redirect("~/Default.aspx");
    }

    private static string sql_text(string value)
    {
        // Doubles single quotes so the value stays inside a quoted SQL literal, e.g. O'Neil
        // becomes O''Neil; null becomes an empty string.
        return value == null ? "" : value.Replace("'", "''");
    }

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        if (IsValid)
        {
            var manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();
            var signInManager = Context.GetOwinContext().GetUserManager<CustomSignInManager>();



            DB.fun conn = this.define_db();
            
            string sql = string.Format("select count(*) from users where username='{0}' and pw='{1}';", sql_text(tbUserName.Text), sql_text(tbPassword.Text));

            string res = conn.excute_query(sql);
            // Only a count of exactly one signs in; zero or several matching rows show the
            // invalid-user error.
            if (res.Equals("1"))
            {
                CustomUser user = new CustomUser();
                user.UserName=tbUserName.Text;
                user.Id = conn.excute_query("select id from users where username='" + sql_text(tbUserName.Text) + "' ");
                user.comp_id = conn.excute_query("select b.comp_id from users a,branches b where a.br_id=b.id and a.username='" + sql_text(tbUserName.Text) + "' ");
                user.br_id = conn.excute_query("select br_id from users where username='" + sql_text(tbUserName.Text) + "' ");
                Session["comp_id"] = user.comp_id;
                Session["user_id"] = user.Id;
                Session["br_id"] = user.br_id;

                signInManager.SignIn(user, isPersistent: true, rememberBrowser: false); // if false it remmbers only at current session

                open_request_page();
            }
            else
            {
                tbUserName.ErrorText = "Invalid user";
                tbUserName.IsValid = false;
            }
        }
    }
}
