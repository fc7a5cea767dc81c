/*
 * Code-behind of a report page whose server code only gates access and chooses a master page.
 * Before init it picks Main2.Master for mobile browsers. On first load it redirects to login when
 * pageView is false.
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

public partial class pages_report_items_details : PageBase
{


    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // The check runs only on the first request; postbacks skip it. The login URL carries
            // this page's full address so login can return here.
            VerifyPermission(18);
            if (!pageView) { Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri)); }
        }
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The flag is reset on every request, so it never carries over from an earlier mobile
        // request.
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }

}
