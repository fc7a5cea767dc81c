/*
 * Guards the page on its first load with permission check 1, sending users without the view right
 * to the login page. For mobile browsers it switches to the Main2 master page and flags the
 * session.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using System.Web.UI.DataVisualization.Charting;

public partial class pages_add_account_tree : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            this.VerifyPermission(1);
            if (!pageView)
            {
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
                return;
            }
        }
    }
    protected void Page_PreInit(object sender, System.EventArgs e)
    {
        // The flag is cleared on every request so a value left by an earlier mobile visit does not
        // carry over; PreInit is the last page event where MasterPageFile may still be changed.
        this.Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            this.Session["mobile"] = "1";
        }
    }
}
