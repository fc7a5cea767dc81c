/*
 * Report page guarded by permission 8 on first load, with a login redirect when pageView is false
 * and the Main2 master page for mobile devices.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using mohaseb;
using DevExpress.Web;

public partial class pages_report_inv : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(8);
            if (!pageView)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }

    /// <summary>
    /// Clearing the flag first stops a stale mobile value from surviving into desktop requests.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }
 
}
