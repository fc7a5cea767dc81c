/*
 * Base classes for user controls and master pages, both built on the signed-in user's session.
 * ControlBase copies the view, add, edit and delete privileges from UserSession into public flags,
 * and can restore the session or send the user to login. It also wraps small lookups and existence
 * counts that each open a new DB.fun. MasterBase lists the page privileges that the user's role
 * lacks. The four flags stay false until VerifyPermission has run, so it has to be called before
 * they are read.
 */
using System;
using System.Data;
using System.Globalization;
using DevExpress.Web;

namespace mohaseb
{
    public class ControlBase : System.Web.UI.UserControl
    {
        /// <summary>
        /// These stay false until VerifyPermission sets them. Index 0 of the privileges array is
        /// never copied into them.
        /// </summary>
        public bool pageView, pageAdd, pageEdit, pageDelete;

        public DB.fun define_db()
        {
            return new DB.fun();
        }

        /// <summary>
        /// It is static so that static web methods, which have no control instance, can still get a
        /// DB.fun.
        /// </summary>
        public static DB.fun define_db2()
        {
            return new DB.fun();
        }

        public void VerifyPermission(int page_id)
        {
            // privileges always returns five entries, all false when nobody is signed in, so
            // indexes 1 to 4 are always in range.
            bool[] granted = UserSession.privileges(Context, page_id);
            pageView = granted[1];
            pageAdd = granted[2];
            pageEdit = granted[3];
            pageDelete = granted[4];
        }

        public void VerifyPermission(pagePrivilages page)
        {
            VerifyPermission((int)page);
        }

        public void reset_sessions_info()
        {
            if (!UserSession.restore(Context))
                UserSession.redirect_to_login(Context);
        }

        public static void RedirectOnCallback(string url)
        {
            ASPxWebControl.RedirectOnCallback(url);
        }

        public string format_number(object value)
        {
            // null and DBNull both give an empty string. Other values are printed with group
            // separators and at most two decimals, for example 1234.5 gives "1,234.5" and 2 gives
            // "2". Text that does not parse is returned unchanged.
            if (value == null || value == DBNull.Value)
                return "";
            double number;
            if (!double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                return value.ToString();
            return number.ToString("#,0.##", CultureInfo.InvariantCulture);
        }

        public bool is_number(string value)
        {
            long number;
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        }

        public int check_cus_exist(string name, string comp_id)
        {
            // When the query yields no value, ?? "0" makes the count zero so int.Parse still gets
            // a number. A result above 0 means the name exists in that company.
            return int.Parse(define_db().excute_query("select count(*) from customers where name=? and comp_id=?", name, comp_id) ?? "0");
        }

        public int check_item_exist(string name, string comp_id)
        {
            // The same text is matched against both the name and the barcode, so a barcode counts
            // as an existing item too.
            return int.Parse(define_db().excute_query("select count(*) from items where (name=? or barcode=?) and comp_id=?", name, name, comp_id) ?? "0");
        }

        public int check_curr_price_exist(string curr_id, string date)
        {
            // Currency id "0" counts as always priced and returns 1 without a query.
            if (curr_id == "0")
                return 1;
            // A price row covers the date when the date lies between f_date and t_date. An empty
            // t_date is replaced by the date itself, so that row stays open-ended.
            return int.Parse(define_db().excute_query("select count(*) from currency_price where curr_id=? and date(?) between f_date and COALESCE(t_date,date(?))", curr_id, date, date) ?? "0");
        }

        public string get_sys_conf(string id)
        {
            return define_db().excute_query("select value_ from sys_conf where id=?", id) ?? "";
        }

        public string get_cus_id(string name, string comp_id)
        {
            // This has no fallback value, unlike get_sys_conf, which turns a missing value into an
            // empty string.
            return define_db().excute_query("select id from customers where name=? and comp_id=?", name, comp_id);
        }
    }

    public class MasterBase : System.Web.UI.MasterPage
    {
        /// <summary>
        /// {0} is the user id. The text selects the page_privilege rows that no role_privilege of
        /// the user's role points to, and callers append their own columns and conditions around
        /// it.
        /// </summary>
        private const string denied = "from page_privilege b where b.id not in (select c.page_priv_id from users a,role_privilege c where a.id={0} and c.role_id=a.role_id)";

        private DataTable get_denied(string columns, string condition)
        {
            // It returns null when nobody is signed in, so readers of priv_list and priv_list2
            // must handle null.
            if (!UserSession.restore(Context))
                return null;
            return new DB.fun().Get_Data("select " + columns + " " + string.Format(denied, long.Parse(Session["user_id"].ToString())) + condition);
        }

        // (page id, privilege id) pairs the user's role does not hold.
        public DataTable priv_list2
        {
            get { return get_denied("b.page_id id,b.priv_id c_id", ""); }
        }

        // Pages the user's role may not view.
        public DataTable priv_list
        {
            // priv_id 1 is the view privilege, so distinct page ids here are the pages the user
            // cannot view.
            get { return get_denied("distinct b.page_id id", " and b.priv_id=1"); }
        }
    }
}
