/*
 * User control whose Page_Load is empty. It derives from UserControl instead of ControlBase, so
 * helpers such as define_db are not inherited here.
 */
using System;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DevExpress.Web;
using System.Web.UI.WebControls;
using System.Web.Profile;
using DevExpress.Data.Filtering;
using System.Web.Configuration;
using DevExpress.Web;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Data;

public partial class userControls_logs : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
