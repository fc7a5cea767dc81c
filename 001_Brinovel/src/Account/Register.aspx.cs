/*
 * Creates an account from the user name, email and password fields through the OWIN user manager,
 * then signs the new user in for the browser session only and returns to ReturnUrl.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using Mohaseb;

public partial class Register : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    protected void btnCreateUser_Click(object sender, EventArgs e)
    {

        var manager = Context.GetOwinContext().GetUserManager<ApplicationUserManager>();

        var signInManager = Context.GetOwinContext().Get<ApplicationSignInManager>();

        var user = new ApplicationUser() { UserName = tbUserName.Text, Email = tbEmail.Text };
        IdentityResult result = manager.Create(user, tbPassword.Text);

        if (result.Succeeded)
        {
            signInManager.SignIn(user, isPersistent: false, rememberBrowser: false);

            IdentityHelper.RedirectToReturnUrl(Request.QueryString["ReturnUrl"], Response);
        }
        else
        {
            // Only the first error reported by the manager is shown.
            ErrorMessage.Text = result.Errors.FirstOrDefault();
        }
    }

}
