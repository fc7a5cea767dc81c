/*
 * Lets a signed-in user change or first set a local password. On the first load, Page_Load asks
 * the user manager whether a password exists and, if not, switches the form to set mode. The
 * change button writes the new password to the users table directly and then signs the user in
 * again. The set button goes through the identity manager instead. Both redirect to the manage
 * page with a status value on success.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Mohaseb;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using System.Web.Profile;
using System.Web.SessionState;
using DB;

public partial class ChangePassword : PageBase,IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        var manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();
        // The check runs only on the first load; on postback the controls keep the visibility set
        // here through view state.
        if (!IsPostBack)
        {
            // Determine if the user has set up a local password and show the form accordingly
            bool hasPassword = manager.HasPassword(User.Identity.GetUserId());
            if (!hasPassword)
            {
                PageHeader.InnerText = "Set password";
                PageDescription.InnerText = "You do not have a local password for this site. Add a local password so you can log in without an external login.";
                tbCurrentPassword.Visible = false;
                btnChangePassword.Visible = false;
                btnSetPassword.Visible = true;
            }
        }
    }

    private static string escape_sql(string value)
    {
        if (value == null)
            return value;
        return value.Replace("\\", "\\\\").Replace("'", "''");
    }

    protected void btnChangePassword_Click(object sender, EventArgs e)
    {
        var manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();
        CustomSignInManager signInManager = Context.GetOwinContext().Get<CustomSignInManager>();
        DB.fun db = define_db();
        string s = "update users set pw=? where id=? and pw=?;";
        // The update matches both the user's id and the entered current password, so a wrong
        // current password changes no row.
        int r = db.excute_query_update_del(s, tbPassword.Text, User.Identity.GetUserId(), tbCurrentPassword.Text);
        // Exactly one changed row counts as success; zero rows, as with a wrong current password,
        // shows the error.
        if (r==1)
        {
            CustomUser cu = new CustomUser();
            cu.UserName = User.Identity.GetUserName();
            cu.Id = User.Identity.GetUserId();
            // Signs in again, not persistent, with a user built from the current identity's name
            // and id, before redirecting.
            signInManager.SignIn(cu, false, false);
            Response.Redirect("~/Account/Manage.aspx?m=ChangePwdSuccess");
        }
        else
        {
            ErrorMessage.Text = "Error:" + User.Identity.GetUserId();

        }
    }

    protected void btnSetPassword_Click(object sender, EventArgs e)
    {
        // IsValid reflects the page validators, so no password is added when any of them failed.
        if (IsValid)
        {
            // Create the local login info and link the local account to the user
            var manager = Context.GetOwinContext().GetUserManager<ApplicationUserManager>();
            IdentityResult result = manager.AddPassword(User.Identity.GetUserId(), tbPassword.Text);
            if (result.Succeeded)
            {
                Response.Redirect("~/Account/Manage.aspx?m=SetPwdSuccess");
            }
            else
            {
                // Only the first error from the identity result is shown.
                ErrorMessage.Text = result.Errors.FirstOrDefault();
            }
        }
    }
}
