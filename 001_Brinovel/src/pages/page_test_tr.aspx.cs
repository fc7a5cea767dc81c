/*
 * Runs VerifyPermission(02) on first load; if pageView is then false, signs out the
 * ApplicationCookie and redirects to login, passing the current URL.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;

public partial class _Test: PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack) {
            VerifyPermission(02);
            if (!pageView) {
                HttpContext.Current.GetOwinContext().Authentication.SignOut(new string[] {"ApplicationCookie"});
                // Encoding keeps the current URL's own query string inside the single url
                // parameter.
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
            }
        }
    }

    protected void ASPxButton1_Click(object sender, EventArgs e)
    {
        
    }
}
