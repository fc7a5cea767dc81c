using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using Microsoft.AspNet.Identity;

// What pages, user controls and masters share: the signed-in user's session values and privileges.
public static class UserSession
{
    // Fills Session user_id, br_id and comp_id from the signed-in user when they are missing or belong to
    // another user; false when nobody is signed in.
    public static bool restore(HttpContext context)
    {
        HttpSessionState session = context.Session;
        string id = context.User == null ? null : context.User.Identity.GetUserId();
        // When nobody is signed in, the old user id is dropped so later checks see no session.
        if (string.IsNullOrEmpty(id))
        {
            session.Remove("user_id");
            return false;
        }
        // The session already holds this user, so no query is needed.
        if (session["user_id"] != null && session["user_id"].ToString() == id)
            return true;
        // Inner join, so a user whose branch row is missing fails here and the session is left as
        // it was.
        DataTable dt = new DB.fun().Get_Data("select a.id,a.br_id,b.comp_id from users a,branches b where a.br_id=b.id and a.id=" + long.Parse(id));
        if (dt == null || dt.Rows.Count == 0)
            return false;
        session["user_id"] = dt.Rows[0]["id"].ToString();
        session["br_id"] = dt.Rows[0]["br_id"].ToString();
        session["comp_id"] = dt.Rows[0]["comp_id"].ToString();
        return true;
    }

    public static void redirect_to_login(HttpContext context)
    {
        context.Response.Redirect("~/Account/Login.aspx?url=" + context.Server.UrlEncode(context.Request.Url.AbsoluteUri));
    }

    // Privilege ids 1 view, 2 add, 3 edit, 4 delete that the user's role holds on the page.
    public static bool[] privileges(HttpContext context, int page_id)
    {
        // Five slots, so priv_id indexes the array directly and slot 0 stays unused. All slots are
        // false when nobody is signed in.
        bool[] granted = new bool[5];
        if (!restore(context))
            return granted;
        DataTable dt = new DB.fun().Get_Data(string.Format(@"select b.priv_id from users a,role_privilege c,page_privilege b
where a.id={0} and c.role_id=a.role_id and c.page_priv_id=b.id and b.page_id={1}", long.Parse(context.Session["user_id"].ToString()), page_id));
        if (dt != null)
            foreach (DataRow dr in dt.Rows)
            {
                int priv_id = Convert.ToInt32(dr["priv_id"]);
                // Ids outside 1 to 4 are ignored.
                if (priv_id > 0 && priv_id < granted.Length) granted[priv_id] = true;
            }
        return granted;
    }
}

/// <summary>
/// Base for pages, with the same privilege flags and session restore as ControlBase.
/// </summary>
public class PageBase : System.Web.UI.Page
{
    public bool pageView, pageAdd, pageEdit, pageDelete;
    protected static readonly object update_lock = new object(); // one schema/licence update (Login, Default) at a time

    public DB.fun define_db()
    {
        return new DB.fun();
    }

    public void VerifyPermission(int page_id)
    {
        bool[] granted = UserSession.privileges(Context, page_id);
        pageView = granted[1];
        pageAdd = granted[2];
        pageEdit = granted[3];
        pageDelete = granted[4];
    }

    public void reset_sessions_info()
    {
        if (!UserSession.restore(Context))
            UserSession.redirect_to_login(Context);
    }
}
