/*
 * Starts an external sign-in. On postback it reads the chosen provider from the form and builds a
 * return address to the external-login registration page, carrying the provider and ReturnUrl. It
 * then issues an OWIN challenge for that provider. GetProviderNames lists the configured external
 * authentication types for the markup to render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using Microsoft.AspNet.Identity;
using Microsoft.Owin.Security;
using Mohaseb;

public partial class OpenAuthProviders : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            string provider = Request.Form["provider"];
            // A postback without a provider field leaves the page to run normally.
            if (provider == null)
                return;

            string redirectUrl = ResolveUrl(string.Format(CultureInfo.InvariantCulture, "~/Account/RegisterExternalLogin.aspx?{0}={1}&returnUrl={2}", "providerName", provider, ReturnUrl));

            var properties = new AuthenticationProperties { RedirectUri = redirectUrl };

            // The state parameter allows us to identify the remote service on the return trip, and also add CSRF protection.
            if (Context.User.Identity.IsAuthenticated)
                properties.Dictionary["XsrfId"] = Context.User.Identity.GetUserId();
            // The challenge with a 401 status lets the OWIN authentication middleware turn the
            // response into a redirect to the provider; ending the response stops the page from
            // rendering.
            Context.GetOwinContext().Authentication.Challenge(properties, provider);

            Response.StatusCode = 401;
            Response.End();
        }
    }
    public string ReturnUrl
    {
        get;
        set;
    }

    public IEnumerable<string> GetProviderNames()
    {
        return Context.GetOwinContext().Authentication.GetExternalAuthenticationTypes().Select(t => t.AuthenticationType);
    }
}
