using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Mohaseb;

public partial class VerifyPhoneNumber : System.Web.UI.Page
{
    // Mono's Page has no ModelState (.NET 4.5); this page binds no model, so it stays empty and valid.
    private readonly System.Web.ModelBinding.ModelStateDictionary ModelState = new System.Web.ModelBinding.ModelStateDictionary();

    protected void Page_Load(object sender, EventArgs e)
    {
        var manager = Context.GetOwinContext().GetUserManager<ApplicationUserManager>();

        // This code allows you exercise the flow without actually sending codes
        // For production use please register a SMS provider in IdentityConfig and generate a code here.
        var phoneNumber = Request.QueryString["PhoneNumber"];
        var code = manager.GenerateChangePhoneNumberToken(User.Identity.GetUserId(), phoneNumber);

        // Kept in the page so Code_Click checks the code against the same number the token was
        // made for.
        HiddenField.Set("PhoneNumber", phoneNumber);

    }

    protected void Code_Click(object sender, EventArgs e)
    {
        if (!ModelState.IsValid)
        {
            Code.ErrorText = "Invalid code";
            Code.IsValid = false;

            return;
        }
        else
        {
            var manager = Context.GetOwinContext().GetUserManager<ApplicationUserManager>();

            var signInManager = Context.GetOwinContext().Get<ApplicationSignInManager>();
            // The token is checked against both the user id and the phone number.
            var result = manager.ChangePhoneNumber(User.Identity.GetUserId(), HiddenField.Get("PhoneNumber").ToString(), Code.Text);
            if (result.Succeeded)
            {
                var user = manager.FindById(User.Identity.GetUserId());
                if (user != null)
                {
                    signInManager.SignIn(user, isPersistent: false, rememberBrowser: false);
                    // Response.Redirect ends the request, so the error below is reached only when
                    // the change failed or the user was not found.
                    Response.Redirect("/Account/Manage.aspx?m=AddPhoneNumberSuccess");
                }
            }
            Code.ErrorText = "Invalid code";
            Code.IsValid = false;
            return;
        }
    }

}
