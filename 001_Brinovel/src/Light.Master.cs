/*
 * Master page whose code-behind adds no behaviour; its load handler is empty.
 */
using System;
using System.Web;
using Microsoft.AspNet.Identity;
using Microsoft.Owin.Security;
using System.Web.UI;
using mohaseb;
using DB;

public partial class LightMaster : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
