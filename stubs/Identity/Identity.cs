// Stand-in for Microsoft.AspNet.Identity (+ .Owin, .EntityFramework): user and sign-in managers whose
// work is done by the project's own subclasses (App_Code), signing in on a forms-authentication cookie.
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Web;
using System.Web.Security;

namespace Microsoft.AspNet.Identity
{
    public interface IUser<out TKey>
    {
        TKey Id { get; }
        string UserName { get; set; }
    }

    public class IdentityResult
    {
        /// <summary>
        /// Succeeded depends only on whether Errors is empty, so IdentityResult.Failed() with no
        /// messages counts as a success here, while in ASP.NET Identity this constructor always
        /// makes a failed result and supplies a default error when none is given.
        /// </summary>
        public IdentityResult(params string[] errors) { Errors = errors ?? new string[0]; }

        public bool Succeeded { get { return ((ICollection<string>)Errors).Count == 0; } }

        public IEnumerable<string> Errors { get; private set; }

        public static IdentityResult Success { get { return new IdentityResult(); } }

        public static IdentityResult Failed(params string[] errors) { return new IdentityResult(errors); }
    }

    public sealed class UserLoginInfo
    {
        public UserLoginInfo(string loginProvider, string providerKey)
        {
            LoginProvider = loginProvider;
            ProviderKey = providerKey;
        }

        public string LoginProvider { get; set; }
        public string ProviderKey { get; set; }
    }

    // The operations the pages call; a subclass over the application's user table does the work.
    public abstract class UserManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey>
    {
        public abstract TUser FindById(TKey userId);
        public abstract bool HasPassword(TKey userId);
        public abstract IdentityResult Create(TUser user, string password);
        public abstract IdentityResult AddPassword(TKey userId, string password);
        public abstract IList<UserLoginInfo> GetLogins(TKey userId);
        public abstract IdentityResult RemoveLogin(TKey userId, UserLoginInfo login);
        public abstract string GenerateChangePhoneNumberToken(TKey userId, string phoneNumber);
        public abstract IdentityResult ChangePhoneNumber(TKey userId, string phoneNumber, string token);

        public void Dispose() { }
    }

    public abstract class UserManager<TUser> : UserManager<TUser, string> where TUser : class, IUser<string>
    {
    }

    public static class IdentityExtensions
    {
        // The forms ticket carries the user name as its name and the user id as its user data.
        public static string GetUserId(this IIdentity identity)
        {
            // Only a FormsIdentity yields an id here; ASP.NET Identity reads the name-identifier
            // claim of a ClaimsIdentity instead and throws on a null identity, where this returns
            // null.
            FormsIdentity forms = identity as FormsIdentity;
            return forms == null ? null : forms.Ticket.UserData;
        }

        public static string GetUserName(this IIdentity identity)
        {
            return identity == null ? null : identity.Name;
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public class SignInManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey>
    {
        /// <summary>
        /// rememberBrowser is ignored and no claims identity or OWIN cookie is issued; the
        /// library's SignIn also sets a two-factor remember-browser cookie when rememberBrowser is
        /// true.
        /// </summary>
        public void SignIn(TUser user, bool isPersistent, bool rememberBrowser)
        {
            FormsAuthentication.Initialize(); // else Timeout is still zero on the first sign-in after a start
            HttpContext context = HttpContext.Current;
            DateTime now = DateTime.Now;
            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, user.UserName, now,
                now.Add(FormsAuthentication.Timeout), isPersistent, Convert.ToString(user.Id), FormsAuthentication.FormsCookiePath);
            HttpCookie cookie = new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticket));
            cookie.Path = FormsAuthentication.FormsCookiePath;
            cookie.HttpOnly = true;
            if (isPersistent) cookie.Expires = ticket.Expiration;
            context.Response.Cookies.Set(cookie);
            context.User = new GenericPrincipal(new FormsIdentity(ticket), new string[0]);
        }

        public void Dispose() { }
    }

    public static class OwinContextExtensions
    {
        public static T GetUserManager<T>(this Microsoft.Owin.IOwinContext context) where T : class
        {
            return context.Get<T>();
        }
    }
}

namespace Microsoft.AspNet.Identity.EntityFramework
{
    internal static class NamespaceMarker { }
}

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder CreatePerOwinContext<T>(Func<T> createCallback) where T : class;
    }
}

namespace Microsoft.Owin
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class OwinStartupAttribute : Attribute
    {
        public OwinStartupAttribute(Type startupType) { StartupType = startupType; }

        public Type StartupType { get; private set; }
    }

    public interface IOwinContext
    {
        Security.IAuthenticationManager Authentication { get; }
        T Get<T>();
    }

    // One context per request; the per-context objects come from the factories that the application's
    // startup class registers (found through [assembly: OwinStartup]) the first time a context is asked for.
    internal sealed class OwinContext : IOwinContext, global::Owin.IAppBuilder
    {
        private static readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();
        private static bool started;
        private readonly Dictionary<Type, object> items = new Dictionary<Type, object>();

        public Security.IAuthenticationManager Authentication { get { return new Security.AuthenticationManager(); } }

        public T Get<T>()
        {
            object item;
            if (!items.TryGetValue(typeof(T), out item))
            {
                Func<object> create;
                lock (factories) create = factories.TryGetValue(typeof(T), out create) ? create : null;
                item = create == null ? null : create();
                items[typeof(T)] = item;
            }
            return (T)item;
        }

        public global::Owin.IAppBuilder CreatePerOwinContext<T>(Func<T> createCallback) where T : class
        {
            factories[typeof(T)] = () => createCallback();
            return this;
        }

        internal static OwinContext Start()
        {
            OwinContext context = new OwinContext();
            lock (factories)
            {
                if (!started)
                {
                    started = true;
                    foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                        foreach (OwinStartupAttribute startup in assembly.GetCustomAttributes(typeof(OwinStartupAttribute), false))
                        {
                            object instance = Activator.CreateInstance(startup.StartupType);
                            startup.StartupType.GetMethod("Configuration").Invoke(instance, new object[] { context });
                        }
                }
            }
            return context;
        }
    }
}

namespace Microsoft.Owin.Security
{
    public class AuthenticationProperties
    {
        private readonly Dictionary<string, string> dictionary = new Dictionary<string, string>();

        public IDictionary<string, string> Dictionary { get { return dictionary; } }
        public string RedirectUri { get; set; }
    }

    public class AuthenticationDescription
    {
        public string AuthenticationType { get; set; }
    }

    public interface IAuthenticationManager
    {
        void SignOut(params string[] authenticationTypes);
        void Challenge(AuthenticationProperties properties, params string[] authenticationTypes);
        IEnumerable<AuthenticationDescription> GetExternalAuthenticationTypes();
    }

    // Only the local cookie exists: signing out drops it; there are no external providers to challenge.
    internal sealed class AuthenticationManager : IAuthenticationManager
    {
        public void SignOut(params string[] authenticationTypes)
        {
            FormsAuthentication.SignOut();
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(""), new string[0]);
        }

        public void Challenge(AuthenticationProperties properties, params string[] authenticationTypes) { }

        public IEnumerable<AuthenticationDescription> GetExternalAuthenticationTypes()
        {
            return new AuthenticationDescription[0];
        }
    }
}

namespace System.Web
{
    public static class HttpContextExtensions
    {
        public static Microsoft.Owin.IOwinContext GetOwinContext(this HttpContext context)
        {
            Microsoft.Owin.IOwinContext owin = context.Items["owin.Context"] as Microsoft.Owin.IOwinContext;
            if (owin == null) context.Items["owin.Context"] = owin = Microsoft.Owin.OwinContext.Start();
            return owin;
        }
    }
}
