/*
 * Connects ASP.NET Identity to the users table. Startup registers the managers per OWIN context,
 * and CustomUserManager overrides lookup, creation, password and phone-number operations with SQL
 * run through DB.fun. Identity passes user ids as strings, so user_no turns each one into a number
 * for the SQL and gives -1 for anything non-numeric. A phone-change code is never stored: it is
 * recomputed from the user, the number and the current hour and compared when confirmed.
 * IdentityHelper keeps redirects after login on local paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Owin;

[assembly: Microsoft.Owin.OwinStartup(typeof(Startup))]

// Registers the user and sign-in managers that pages take from the OWIN context.
public class Startup
{
    public void Configuration(IAppBuilder app)
    {
        // Each request's OWIN context gets its own fresh instance of each manager.
        app.CreatePerOwinContext<CustomUserManager>(() => new CustomUserManager());
        app.CreatePerOwinContext<ApplicationUserManager>(() => new ApplicationUserManager());
        app.CreatePerOwinContext<CustomSignInManager>(() => new CustomSignInManager());
        app.CreatePerOwinContext<ApplicationSignInManager>(() => new ApplicationSignInManager());
    }
}

public class CustomUser : IUser<string>
{
    public string Id { get; set; }
    public string UserName { get; set; }
    public string comp_id { get; set; }
    public string br_id { get; set; }
}

public class ApplicationUser : CustomUser
{
    public string Email { get; set; }
}

// The users of table users (plain-text pw, as Login and ChangePassword compare it).
public class CustomUserManager : UserManager<CustomUser>
{
    private static string sql_text(string value)
    {
        // Single quotes are doubled so the value can sit inside a quoted SQL literal, and null
        // becomes an empty string.
        return (value ?? "").Replace("'", "''");
    }

    private static long user_no(string userId)
    {
        long id;
        // Null or non-numeric ids become -1.
        return long.TryParse(userId, out id) ? id : -1;
    }

    public override CustomUser FindById(string userId)
    {
        // The left join keeps a user whose branch row is missing; comp_id then reads as an empty
        // string.
        DataTable dt = new DB.fun().Get_Data("select a.id,a.username,a.br_id,b.comp_id from users a left join branches b on a.br_id=b.id where a.id=" + user_no(userId));
        if (dt == null || dt.Rows.Count == 0)
            return null;
        DataRow dr = dt.Rows[0];
        return new CustomUser { Id = dr["id"].ToString(), UserName = dr["username"].ToString(), br_id = dr["br_id"].ToString(), comp_id = dr["comp_id"].ToString() };
    }

    public override bool HasPassword(string userId)
    {
        // This is true only when the query returns exactly "1", meaning the user has a non-empty
        // pw.
        return new DB.fun().excute_query("select count(*) from users where COALESCE(pw,'')<>'' and id=" + user_no(userId)) == "1";
    }

    // A self-registered user works in the first branch and has no role (no privileges) until an admin gives one.
    public override IdentityResult Create(CustomUser user, string password)
    {
        if (string.IsNullOrEmpty(user.UserName) || string.IsNullOrEmpty(password))
            return IdentityResult.Failed("User name and password are required.");
        DB.fun db = new DB.fun();
        // Any result other than "0", including no value at all, rejects the name.
        if (db.excute_query("select count(*) from users where username='" + sql_text(user.UserName) + "'") != "0")
            return IdentityResult.Failed("Name " + user.UserName + " is already taken.");
        // name is set to the user name, and the branch is the lowest branch id not below zero.
        // is_active is 1 and all_br is 0. Email is empty unless the user is an ApplicationUser.
        db.excute_query_update_del(string.Format(@"insert into users(username,pw,name,br_id,is_active,all_br,email)
values('{0}','{1}','{0}',(select min(id) from branches where id>=0),1,0,'{2}')", sql_text(user.UserName), sql_text(password),
            sql_text(user is ApplicationUser ? ((ApplicationUser)user).Email : null)));
        // The new id is read back by user name, which the check above kept unique for this insert.
        user.Id = db.excute_query("select id from users where username='" + sql_text(user.UserName) + "'");
        return user.Id == null ? IdentityResult.Failed("The user was not created.") : IdentityResult.Success;
    }

    public override IdentityResult AddPassword(string userId, string password)
    {
        // The where clause only matches a user whose pw is empty, so an existing password is never
        // overwritten. Any affected-row count other than 1 is reported as a failure.
        int r = new DB.fun().excute_query_update_del(string.Format("update users set pw='{0}' where id={1} and COALESCE(pw,'')=''", sql_text(password), user_no(userId)));
        return r == 1 ? IdentityResult.Success : IdentityResult.Failed("User already has a password set.");
    }

    // Only local logins exist.
    public override IList<UserLoginInfo> GetLogins(string userId)
    {
        return new List<UserLoginInfo>();
    }

    public override IdentityResult RemoveLogin(string userId, UserLoginInfo login)
    {
        return IdentityResult.Failed("No such external login.");
    }

    // A random key made once per application, that only the server holds.
    private static readonly byte[] phone_code_key = new HMACSHA256().Key;

    // A six-digit code for the user and number, valid during the hour it is made, keyed with the server's secret.
    public override string GenerateChangePhoneNumberToken(string userId, string phoneNumber)
    {
        // The hour part makes the code change at each full UTC hour. A code made at 10:59 no
        // longer matches at 11:00.
        string text = userId + "|" + phoneNumber + "|" + DateTime.UtcNow.ToString("yyyyMMddHH") + "|" + HttpRuntime.AppDomainAppId;
        byte[] hash = new HMACSHA256(phone_code_key).ComputeHash(Encoding.UTF8.GetBytes(text));
        // The first four hash bytes are read as an unsigned int, reduced modulo 1000000 and padded
        // to six digits, so 42 becomes "000042".
        return (BitConverter.ToUInt32(hash, 0) % 1000000).ToString("D6");
    }

    public override IdentityResult ChangePhoneNumber(string userId, string phoneNumber, string token)
    {
        // The token is recomputed from the same inputs and compared. gsm is written only when the
        // code matches.
        if (token != GenerateChangePhoneNumberToken(userId, phoneNumber))
            return IdentityResult.Failed("Invalid code");
        new DB.fun().excute_query_update_del(string.Format("update users set gsm='{0}' where id={1}", sql_text(phoneNumber), user_no(userId)));
        return IdentityResult.Success;
    }
}

public class ApplicationUserManager : CustomUserManager
{
}

public class CustomSignInManager : SignInManager<CustomUser, string>
{
}

public class ApplicationSignInManager : CustomSignInManager
{
}

public static class IdentityHelper
{
    public static bool IsLocalUrl(string url)
    {
        return !string.IsNullOrEmpty(url) && ((url[0] == '/' && (url.Length == 1 || (url[1] != '/' && url[1] != '\\'))) || (url.Length > 1 && url[0] == '~' && url[1] == '/'));
    }

    public static void RedirectToReturnUrl(string returnUrl, HttpResponse response)
    {
        // Anything that is not local goes to the site root.
        if (IsLocalUrl(returnUrl))
            response.Redirect(returnUrl);
        else
            response.Redirect("~/");
    }
}
