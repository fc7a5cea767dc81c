/*
 * Adds a cash account under a chosen parent account from a popup and then refreshes the account
 * list. On first load, Page_Load prepares the name editor and the parent selector. The callback
 * panel inserts a customers row when its parameter is non-empty, and otherwise only rebinds the
 * radio list.
 */
using DB;
using mohaseb;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using System.Data.SqlClient;

public partial class userControls_add_cash_account : mohaseb.ControlBase
{
    public String comp_id;
    public int account_type;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // Attaches the client-side key handler editor_KeyDown to the account name editor.
            this.account_money.ClientSideEvents.KeyDown = "editor_KeyDown";
            acc_parent_add.DataBind();
            // Preselects the first parent account when the list has any items.
            if (acc_parent_add.Items.Count > 0) 
                this.acc_parent_add.Value = this.acc_parent_add.Items[0].Value;
        }
    }
    protected void ASPxCallbackPanel_add_cash_Callback(object sender, CallbackEventArgsBase e)
    {
        // An empty parameter skips the insert and only rebinds ASPxRadioButtonList1.
        if (e.Parameter.Length > 0)
        {
            comp_id = Session["comp_id"].ToString();
            account_money.Validate();
            // An empty name inserts nothing and leaves the popup open.
            if (account_money.Text.Length <= 0)
            {
                return;
            }
            int comp_no;
            // If the company id in session does not parse as an integer, the callback returns
            // without inserting.
            if (!int.TryParse(comp_id, out comp_no))
            {
                return;
            }
            // Single quotes are doubled because this value is spliced into the SQL text twice.
            string parent_id = acc_parent_add.Value.ToString().Replace("'", "''");
            DB.fun c = define_db();
            // The database function get_acc_no builds the account number from the parent and
            // company. {0} is the escaped name and {1} is the company number.
            int i = c.excute_query_update_del(
               string.Format(@"insert into customers(name,acc_p_id,comp_id,acc_no) 
                values('{0}','" + parent_id + "',{1},get_acc_no('" + parent_id + "', {1}))",
               account_money.Text.Replace("'", "''"),comp_no));
            // The list is rebound and the popup closed only when at least one row was affected.
            if (i > 0)
            {
                ASPxRadioButtonList1.DataBind();
                ASPxPopupControl1.ShowOnPageLoad = false;
            }
        }
        else
            ASPxRadioButtonList1.DataBind();

    }
}
