/*
 * Lists and removes the external logins of the signed-in user through the OWIN user manager.
 * Page_Load and GetLogins both set CanRemoveExternalLogins, but GetLogins also counts a local
 * password, so a user with one external login and a password may still remove it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Mohaseb;

public partial class ManageLogins : System.Web.UI.Page
{
    protected string SuccessMessage
    {
        get;
        private set;
    }

    protected bool CanRemoveExternalLogins
    {
        get;
        private set;
    }

    private bool HasPassword(CustomUserManager manager)
    {
        return manager.HasPassword(User.Identity.GetUserId());
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        var manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();
        var accounts = manager.GetLogins(User.Identity.GetUserId());
        CanRemoveExternalLogins = accounts.Count > 1;

        SuccessMessage = String.Empty;
    }

    public IEnumerable<UserLoginInfo> GetLogins()
    {            
        var manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();
        var accounts = manager.GetLogins(User.Identity.GetUserId());
        CanRemoveExternalLogins = accounts.Count() > 1 || HasPassword(manager);
        return accounts;
    }

    public void RemoveLogin(string loginProvider, string providerKey)
    {

        var manager = Context.GetOwinContext().GetUserManager<ApplicationUserManager>();
        var signInManager = Context.GetOwinContext().Get<ApplicationSignInManager>();
        var result = manager.RemoveLogin(User.Identity.GetUserId(), new UserLoginInfo(loginProvider, providerKey));
        string msgid = String.Empty;
        if (result.Succeeded)
        {
            var user = manager.FindById(User.Identity.GetUserId());
            // After a successful removal the user is signed in again so the cookie reflects the
            // changed logins, and the query string asks the page for the success message; a failed
            // removal redirects with no message.
            signInManager.SignIn(user, isPersistent: false, rememberBrowser: false);
            msgid = "?m=RemoveLoginSuccess";
        }
        Response.Redirect("~/Account/ManageLogins.aspx" + msgid);
    }
}
