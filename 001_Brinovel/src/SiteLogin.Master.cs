/*
 * Login-area master page that trims its menu by privilege. On first load it binds the menu. For a
 * user with user_id in session, it hides each item whose 1-based position appears as an id in the
 * inherited priv_list table; for anyone else, it hides every item. It also offers the same
 * latest-version query as the other masters and signs the application cookie out on logout.
 */
using mohaseb;
using System;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class RootMaster : mohaseb.MasterBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            ASPxMenu1.DataBind();
            if (Session["user_id"] != null)
            {
                DataTable dt = priv_list;
                if (dt != null)
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Row ids are 1-based positions, so id 3 hides Items[2]; ids larger than
                        // the item count are skipped.
                        if ((int)dr["id"]<=ASPxMenu1.Items.Count)
                        ASPxMenu1.Items[(int)dr["id"]-1].ClientVisible = false;
                    }
            }
            else
            {
                // Without a session user, no menu item is left visible.
                for (int i = 0; i < ASPxMenu1.Items.Count; i++)
                    ASPxMenu1.Items[i].ClientVisible = false;
            }
        }
    }

    public static string get_app_ver()
    {
        string s;
        s = "select ver from app_notif where action_type=1 order by id desc limit 1";
        DB.fun db = ControlBase.define_db2();
        return db.excute_query(s);
    }
    protected void HeadLoginStatus_LoggingOut(object sender, LoginCancelEventArgs e)
    {
        // Only the OWIN authentication type named ApplicationCookie is signed out.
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
