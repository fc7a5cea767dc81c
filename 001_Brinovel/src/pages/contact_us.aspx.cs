/*
 * Empty code-behind with no permission check, redirect or mobile master handling.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class pages_contact_us : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
         
    }
}
