/*
 * Shows the newest upgrade notice. On first load it reads the latest app_notif row with
 * action_type 1, puts its action_det and remarks into the label, and loads its url in the iframe.
 * The callback handler only creates a database helper when the parameter is non-empty.
 */
using System;
using System.Data;
using System.Linq;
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
using mohaseb;

public partial class userControls_upgrade_uc : ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack) fetch_update();
    }

    private void fetch_update()
    {
        DB.fun db = define_db();
        // Ordering by id descending with limit 1 takes the newest matching row. When there is
        // none, the label and iframe stay unchanged.
        DataTable dt = db.Get_Data("select * from app_notif where action_type=1 order by id desc limit 1");
        if (dt != null && dt.Rows.Count > 0)
        {
            // The description and remarks are joined with a newline between them.
            ASPxLabel_desc.Text = dt.Rows[0]["action_det"].ToString() + " \n " + dt.Rows[0]["remarks"].ToString();
            urIframe.Attributes.Add("src", dt.Rows[0]["url"].ToString());
        }
    }



    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0 )
        {
             

        DB.fun db = define_db();

        }
        

    }
}
