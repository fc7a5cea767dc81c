/*
 * Lets a user add a child account. Each load refreshes session data, reads the company and user
 * ids and checks permission 1. A non-empty callback on the panel inserts a customers row under the
 * chosen parent and hides the popup when the insert succeeds.
 */
using DevExpress.Web;
using System;
using System.Web.UI;

using mohaseb;

public partial class userControls_add_account : ControlBase
{
    string comp_id = "0";
    string user_id = "1";

    public event EventHandler AccountAdded;

    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        VerifyPermission(1);
        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(1);
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            acc_parent_add.ClientSideEvents.KeyDown = "editor_KeyDown";
        }
    }

    /// <summary>
    /// Raises AccountAdded for any subscribers; the null check skips the call when nothing has
    /// subscribed.
    /// </summary>
    protected virtual void OnAccountAdded(EventArgs e)
    {
        if (AccountAdded != null)
            AccountAdded(this, e);
    }

    protected void ASPxCallbackPanel2_Callback(object sender, CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0)
        {
            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            DB.fun db = define_db();
            // The ? placeholders bind in argument order: name, parent id and company id, then
            // parent id and company id again as the two inputs to get_acc_no, which computes
            // acc_no in the database.
            string sql = @"insert into customers(name,acc_p_id,comp_id,acc_no) values(?,?,?,
get_acc_no(?, ?))";
            int val = db.excute_query_update_del(sql, acc_name_add.Text, acc_parent_add.Value.ToString(), comp_id, acc_parent_add.Value.ToString(), comp_id);
            // Any positive affected-row count counts as success; otherwise the popup stays open.
            if (val > 0)
                ASPxPopupControl2.ShowOnPageLoad = false;
        }
    }
}
