/*
 * Shows a DevExpress page control whose tabs each hold a user control loaded from a fixed path
 * list. On the first request, a session flag makes the second tab active once and is then cleared.
 * One helper fills only the chosen tab and empties the rest, while the other fills every tab.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class userControls_user_setting : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // The flag is read only when the page is not posting back, and clearing it makes it
            // open the tab just once.
            if (Session["role_tab_active"] != null)
            {
                ASPxPageControl1.ActiveTabIndex = 1;
                Session["role_tab_active"] = null;
            }
        }
    }
    private void load_user_controls(int tab_index)
    {
        // Paths are indexed by tab position, so path i is the control for tab i.
        string[] uc_path = new string[ASPxPageControl1.TabPages.Count];
        uc_path[0] = "~/userControls/comp_branch.ascx";
        uc_path[1] = "~/userControls/roles.ascx";
        uc_path[2] = "~/userControls/users.ascx";

        for (int i = 0; i < ASPxPageControl1.TabPages.Count; i++)
        {
            if (i == tab_index)
            {
                Control uc = LoadControl(uc_path[i]);
                // Clearing before adding keeps at most one loaded control in the tab, even if the
                // helper runs twice.
                ASPxPageControl1.TabPages[i].Controls.Clear();
                ASPxPageControl1.TabPages[i].Controls.Add(uc);
            }
            else
            {
                // Other tabs are emptied, so only the chosen tab's control is built; for example,
                // tab_index 2 loads only users.ascx.
                ASPxPageControl1.TabPages[i].Controls.Clear();
            }

        }
    }

    private void load_user_controls()
    {
        string[] uc_path = new string[ASPxPageControl1.TabPages.Count];
        uc_path[0] = "~/userControls/comp_branch.ascx";
        uc_path[1] = "~/userControls/roles.ascx";
        uc_path[2] = "~/userControls/users.ascx";

        for (int i = 0; i < ASPxPageControl1.TabPages.Count; i++)
        {
            Control uc = LoadControl(uc_path[i]);
            ASPxPageControl1.TabPages[i].Controls.Clear();
            ASPxPageControl1.TabPages[i].Controls.Add(uc);
        }
    }

    protected void ASPxPageControl1_ActiveTabChanging1(object source, DevExpress.Web.TabControlCancelEventArgs e)
    {
    }
}
