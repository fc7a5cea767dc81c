/*
 * Master page that binds its top menu on first load and uses the ninth menu item to flag a newer
 * app version. get_app_ver reads the latest version of action type 1 from app_notif. If that
 * version is null or equals DB.fun.app_ver, the item is hidden; otherwise it is shown bold and
 * underlined. Any exception in this step is caught and ignored, so the page still renders.
 * Data-bound handlers give named entries their add-page links, and clicking a nav bar item clears
 * the tr_id session value.
 */
using System;
using System.Web;
using Microsoft.AspNet.Identity;
using Microsoft.Owin.Security;
using System.Web.UI;
using mohaseb;
using DB;
using DevExpress.Web.Bootstrap;
using System.Web.UI.WebControls;
using DataAccessLayer.BLL;

public partial class MainMaster2 : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            try
            {
                ASPxMenu1.DataBind();
                string ver = get_app_ver();
                // Items[8] is the ninth item, so the menu needs at least nine items; with fewer,
                // the indexer throws and the empty catch leaves the menu as bound.
                if (ver == null || ver == DB.fun.app_ver)
                    ASPxMenu1.Items[8].Visible = false;
                else
                {
                    ASPxMenu1.Items[8].ItemStyle.Font.Underline = true;
                    ASPxMenu1.Items[8].ItemStyle.Font.Bold = true;
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public static string get_app_ver()
    {
        string s;
        // Ordering by id descending with limit 1 picks the version of the most recent action_type
        // 1 row.
        s = "select ver from app_notif where action_type=1 order by id desc limit 1";
        DB.fun db = ControlBase.define_db2();
        return db.excute_query(s);
    }
    protected void ASPxNavBar2_ItemClick(object source, DevExpress.Web.Bootstrap.BootstrapMenuItemEventArgs e)
    {
        // Clears the stored tr_id whenever a nav bar item is clicked.
        Session["tr_id"] = null;
    }
    protected void ASPxNavBar2_ItemDataBound(object source, DevExpress.Web.Bootstrap.BootstrapMenuItemEventArgs e)
    {
        if (e.Item.Name == "3")
        {
            e.Item.NavigateUrl = "pages/add_move.aspx?id=0";
        }
        else if (e.Item.Name == "4")
        {
            e.Item.NavigateUrl = "pages/add_adj.aspx?id=0";
        }
        else if (e.Item.Name == "7")
        {
            e.Item.NavigateUrl = "pages/add_inv.aspx?id=0";
        }
    }
    protected void ASPxMenu1_ItemDataBound(object source, DevExpress.Web.MenuItemEventArgs e)
    {
        if (e.Item.Name == "1")
        {
            // Items named 1 and 2 both open add_bill with id=0 and differ only in the t query
            // value; other items keep their bound link.
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=1&id=0";
        }
        else if (e.Item.Name == "2")
        {
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=2&id=0";
        }
    }
}
