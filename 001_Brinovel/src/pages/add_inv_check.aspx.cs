/*
 * Verifies permission 8 on first load and redirects to login when pageView is false. Mobile
 * browsers are switched to the Main2 master page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using mohaseb;
using System.Web.Security;
using System.Net.Mail;
using System.Web.Configuration;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;

public partial class pages_add_inv_check : PageBase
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

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Cleared on each request and set to "1" only for mobile devices.
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }
}
