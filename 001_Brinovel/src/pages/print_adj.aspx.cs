/*
 * Print page that, on first load only, checks permission 2 and redirects to login when pageView is
 * false. It does not switch master pages for mobile browsers.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using mohaseb;
using DevExpress.Web;
using DevExpress.XtraPrinting;
public partial class pages_print_adj : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(2);
            if (!pageView)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }    
}
