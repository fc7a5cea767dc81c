using System;
using System.Web.UI;
using System.Web.UI.WebControls;

public class LightMaster2 : MasterPage
{
    protected ContentPlaceHolder MainContent;

    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
