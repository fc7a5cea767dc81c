/*
 * Empty code-behind with no permission check or mobile master handling.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using mohaseb;
public partial class pages_upgrade : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
     
    }
}
