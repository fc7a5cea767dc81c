/*
 * On every load, points the splitter's ContentUrlPane at the nav bar's selected item URL, so the
 * pane shows the chosen report.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class userControls_reports_others : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
        ASPxSplitter1.GetPaneByName("ContentUrlPane").ContentUrl = ASPxNavBar3.SelectedItem.NavigateUrl;
    }
}
