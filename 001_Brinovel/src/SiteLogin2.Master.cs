/*
 * Login master variant with no menu trimming: its load handler does nothing. get_app_ver, the
 * ApplicationCookie sign-out on logout and the add_bill links for menu items named 1 and 2 work as
 * in the other login master.
 */
using mohaseb;
using System;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class RootMaster2 : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {

        }
    }

    public static string get_app_ver()
    {
        string s;
        // Returns the version column of the highest-id app_notif row with action_type 1.
        s = "select ver from app_notif where action_type=1 order by id desc limit 1";
        DB.fun db = ControlBase.define_db2();
        return db.excute_query(s);
    }
    protected void HeadLoginStatus_LoggingOut(object sender, LoginCancelEventArgs e)
    {
        Context.GetOwinContext().Authentication.SignOut("ApplicationCookie");
    }
    protected void ASPxMenu1_ItemClick(object source, DevExpress.Web.MenuItemEventArgs e)
    {

    }


    protected void ASPxMenu1_ItemDataBound(object source, DevExpress.Web.MenuItemEventArgs e)
    {
        if (e.Item.Name == "1")
        {
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=1&id=0";
        }
        else if (e.Item.Name == "2")
        {
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=2&id=0";
        }
    }
}
