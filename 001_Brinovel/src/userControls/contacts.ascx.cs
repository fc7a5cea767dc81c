/*
 * Shows a support contact text and, while the license check fails, the device identifier read by
 * read_imei together with two activation buttons. A callback with parameter 1 sends a subscription
 * request for that identifier with the entered name and phone. Parameter 2 asks for an activation
 * result and, on success, replaces the hd_valid row for the identifier with encrypted values and
 * reruns the license check.
 */
using System;

using mohaseb;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Management;

using DevExpress.Web;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


 
public partial class userControls_contacts : ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
       
        
        string str = "للتواصل والدعم\r\n            " +
            "\r\n" +
                "شركة المثال للبرمجيات\r\n" +
                "           رقم جوال:-\r\n0500000000\r\n\r\nالإيميل:\r\nsupport@contact.example\r\n\r\n";

        if (!IsPostBack)
        {
            ASPxLabel1.Text = str;

            hide_activation();

        }
    }

    private void hide_activation()
    {
        DB.fun db = define_db();
        // The identifier and buttons are shown client-side only when check_lisence returns false;
        // otherwise they keep whatever visibility the markup gives them.
        if (!db.check_lisence())
        {
            db.read_imei();
            ASPxLabel2.Text = DB.fun.imei;
            ASPxButton1.ClientVisible = true;
            ASPxButton2.ClientVisible = true;
        }
    }

    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0)
        {
            ASPxLabel_error.Text = "";
            DB.fun db = define_db();
            if (e.Parameter == "1")
            {
                // A failed internet check only sets a message; send_request still runs, and its
                // outcome text replaces that message.
                if (db.check_internet() == false)
                {

                    ASPxLabel_error.Text = "*تأكد من إتصالك بالإنترنت*";

                }
                if (db.send_request(DB.fun.imei, cus_name_add.Text, cus_gsm_add.Text))
                {
                    ASPxLabel_error.Text = "*تم تسجيل طلبك بنجاح*";
                }
                else
                {
                    ASPxLabel_error.Text = "*لم يتم تسجيل الطلب*";
                }
                return;
            }
            else if (e.Parameter == "2")
            {
                if (db.check_internet() == false)
                {
                    ASPxLabel_error.Text = "*تأكد من إتصالك بالإنترنت*";
                }
                string new_code = db.check_activation(DB.fun.imei);
                // check_activation answers -1 and 0 as two distinct failures; any other value is
                // shown to the user as the subscription end and then stored.
                if (new_code == "-1")
                {
                    ASPxLabel_error.Text = "*تأكد من إتصالك بالإنترنت*";
                    return;
                }
                else if (new_code == "0")
                {
                    ASPxLabel_error.Text = "*تواصل مع فريق البرنامج لتجديد الإشتراك*";
                    return;
                }
                else
                {
                    ASPxLabel_error.Text = "تم الإشتراك بنجاح حتى تاريخ :" + new_code;
                    string code2 = "SUCESS" + DB.fun.imei;
                    ASPxLabel_error.ForeColor = System.Drawing.Color.Blue;
                    
                    // Deleting before inserting means repeated activations replace the earlier
                    // hd_valid row for this identifier rather than add another. f2 holds the
                    // encrypted returned code and f3 the encrypted text built from SUCESS plus the
                    // identifier.
                    db.excute_query("delete from hd_valid where f1='" + DB.fun.imei + "'");
                    db.excute_query(string.Format(@"insert into hd_valid(f1,f2,f3) values('{0}','{1}','{2}')",
                        DB.fun.imei, Encrypt.EncryptString(new_code), Encrypt.EncryptString(code2)));
                    hide_activation();
                }
            }
        }
    }
}
