/*
 * Adds an item record from a popup. Each page load copies the company and user ids from session
 * into fields. A callback from the callback panel with a non-empty parameter inserts the typed
 * name and the chosen type for that company, and hides the popup once the insert reports affected
 * rows.
 */
using DevExpress.Web;
using System;
using DB;
using mohaseb;
public partial class userControls_add_item : ControlBase
{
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

            acc_parent_add.ClientSideEvents.KeyDown = "editor_KeyDown";
        }

    }
    // Declare an event delegate.
    public event EventHandler AccountAdded;

    // The method that fires the event.
    protected virtual void OnAccountAdded(EventArgs e)
    {
        // If there are any subscribers, the event fires.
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
            fun f = define_db();
            // The branch is the company's lowest-id branch with id zero or above, picked in a
            // subquery. Single quotes in the name and type are doubled so they stay inside the SQL
            // literals; for example, O'Hara becomes O''Hara.
            string q = string.Format(@"insert into items(name,item_type_id,comp_id,o_br_id) values('{0}','{1}','{2}'
,(select id from branches where comp_id='{2}' and id>=0 order by id limit 1))",
               (acc_name_add.Text ?? "").Replace("'", "''"), acc_parent_add.Value.ToString().Replace("'", "''"), comp_id);
            int res = f.excute_query_update_del(q);
            if (res > 0)
                ASPxPopupControl2.ShowOnPageLoad = false;
        }
    }
}
