/*
 * Saves a new price for a currency from a DevExpress callback panel. Page_Load and the callback
 * both reload the company and user ids from session. The callback inserts the price row and
 * touches tr_p_temps. It hides the popup only when the insert changed a row.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using mohaseb;
public partial class userControls_add_curr_price : mohaseb.ControlBase
{
    
   
    public event EventHandler AccountAdded;
    /// <summary>
    /// Defaults only; each request overwrites them from Session in Page_Load.
    /// </summary>
    string comp_id = "0", user_id = "1";
 
    protected void Page_Load(object sender, EventArgs e)
    {


        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();

        if (!IsPostBack)
        {
            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            curr_price_value.ClientSideEvents.KeyDown = "editor_KeyDown";
            curr_price_value.Focus();

         

        }
    }

    private static string sql_text(string value)
    {
        if (value == null)
            return null;
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Raises AccountAdded only when a handler is attached.
    /// </summary>
    protected virtual void OnAccountAdded(EventArgs e)
    {
        if (AccountAdded != null)
            this.AccountAdded(this, e);
    }
    protected void ASPxCallbackPanel_add_curr_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        
        // An empty callback parameter does nothing; any non-empty value triggers the save.
        if (e.Parameter.Length > 0)
        {
            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();


            DB.fun db = define_db();

            // The currency is found by its name, and the price is stored as an absolute value, so
            // -2.5 becomes 2.5.
            string qq = @"insert into currency_price(curr_id,f_date,price)
values((select id from currency where name=?),?,abs(?::numeric))";

            int res = db.excute_query_update_del(qq, curr_name_.Text, curr_price_date_.Text.ToString(), curr_price_value.Text);


            // Rewrites every row with a nonzero curr_id or p_curr_id to its own values, so no
            // stored value changes; it runs even when the insert failed.
            db.excute_query(@"update tr_p_temps set curr_id=curr_id,p_curr_id=p_curr_id where (curr_id!=0 or p_curr_id!=0) ;");
           
            // With res of 0 the popup stays open for another try.
            if (res > 0)

                ASPxPopupControl_add_curr.ShowOnPageLoad = false;

           
        }
    }
}
