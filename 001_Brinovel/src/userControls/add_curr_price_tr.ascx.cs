/*
 * Lets the user change currency prices for one bill in temporary tr_p_temps rows. The bill id
 * comes from the hf_bill_id value cpVal, and it drives both grid query parameters. A callback with
 * "-1" reloads the grid. A price edit updates the matching currency columns in one transaction and
 * cancels the grid's own update only when rows changed.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using DevExpress.Data;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System.Globalization;
public partial class userControls_add_curr_price_tr : mohaseb.ControlBase
{
    private string comp_id = "0";
    private string user_id = "1";
    protected void Page_Load(object sender, System.EventArgs e)
    {
        reset_sessions_info();
        comp_id = (Session["comp_id"].ToString());
        user_id = (Session["user_id"].ToString());

        if (!this.IsPostBack)
        {
            reset_sessions_info();
            comp_id = (Session["comp_id"].ToString());
            user_id = (Session["user_id"].ToString());          
        }

    }
    /// <summary>
    /// hf_bill_id must hold cpVal; calling ToString on a missing value throws.
    /// </summary>
    private void refresh_gv()
    {
        SqlDataSource1.SelectParameters["bill_id1"].DefaultValue = hf_bill_id.Get("cpVal").ToString();
        SqlDataSource1.SelectParameters["bill_id2"].DefaultValue = hf_bill_id.Get("cpVal").ToString();
        ASPxGridView_curr_list.DataBind();
    }
    public event EventHandler AccountAdded;
    /// <summary>
    /// Raises AccountAdded only when at least one handler is attached.
    /// </summary>
    protected virtual void OnAccountAdded(EventArgs e)
    {
        if (AccountAdded != null)
        {
            AccountAdded(this, e);
        }
    }
    protected void ASPxCallbackPanel_add_curr_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0)
        {
            reset_sessions_info();
            comp_id = (Session["comp_id"].ToString());
            user_id = (Session["user_id"].ToString());

            if (e.Parameter == "-1")
            {
                refresh_gv();
                // The price popup is hidden when the bill has no currency rows.
                if (ASPxGridView_curr_list.VisibleRowCount == 0) pcMain_curr_list.ShowOnPageLoad = false;
            }
        }
    }
    /// <summary>
    /// The grid key holds both id and price, so the old price is read from e.Keys. Invariant
    /// culture keeps the decimal point fixed whatever the server culture is. Two updates change the
    /// direct and the p_ currency columns that match the old price, the bill, the user and the
    /// session.
    /// </summary>
    protected void ASPxGridView_curr_list_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        reset_sessions_info();
        DB.fun func_db = define_db();

        long curr_id = Convert.ToInt64(e.Keys["id"], CultureInfo.InvariantCulture);
        decimal new_price = Convert.ToDecimal(e.NewValues["price"], CultureInfo.InvariantCulture);
        long bill_id = Convert.ToInt64(hf_bill_id.Get("cpVal"), CultureInfo.InvariantCulture);
        decimal old_price = Convert.ToDecimal(e.Keys["price"], CultureInfo.InvariantCulture);

        string sql = string.Format(CultureInfo.InvariantCulture, @"update tr_p_temps set curr_mod=1,
curr_price={1} where curr_id={0} and curr_price={3} and bill_id={2}
 and user_id={4} and session_id='{5}'", curr_id, new_price, bill_id, old_price, Session["user_id"], Session["session_id"]);
        string sql2 = string.Format(CultureInfo.InvariantCulture, @"update tr_p_temps set curr_mod=1,
p_curr_price={1} where p_curr_id={0} and p_curr_price={3} and bill_id={2}
 and user_id={4} and session_id='{5}'", curr_id, new_price, bill_id, old_price, Session["user_id"], Session["session_id"]);
        int r = func_db.ExecuteTransaction(new string[]{sql, sql2 });
        // When no row changes, e.Cancel stays false and the grid goes on with its own update.
        if (r > 0)
        {
            // The client reads cpCurrencyUpdated after the callback.
            ASPxGridView_curr_list.JSProperties["cpCurrencyUpdated"] = true;

            e.Cancel = true; this.ASPxGridView_curr_list.CancelEdit();
            refresh_gv();
        }
    }

   

}
