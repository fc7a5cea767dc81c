/*
 * Runs permission check 2 on the first load and redirects to the login page, passing the encoded
 * current URL as url, when pageView is false; postbacks skip the check.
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

public partial class pages_excel_import : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            this.VerifyPermission(2);
            if (!pageView)
            {
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
                return;
            }
        }
    }
}
