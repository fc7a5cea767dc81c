/*
 * Code-behind of a master page whose load handler does nothing.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class LightMaster2 : MasterPage
{

    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
