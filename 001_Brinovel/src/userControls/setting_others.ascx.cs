/*
 * Edits system settings stored as id/value rows in sys_conf. On first load the installed printer
 * list is filled, and fetch_date copies each row's value into the control that matches its id. The
 * save button's click runs save_date, which writes every control back with one update statement
 * per id, storing checkboxes as 1 or 0.
 */
using DevExpress.Web;
using DB;
using mohaseb;
using System;
using System.Data;

public partial class userControls_setting_others : ControlBase
{
  
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        VerifyPermission(23);
        if (!IsPostBack)
        {

            // The list is filled from PrinterSettings.InstalledPrinters, which are the printers of
            // the machine running this code. It is cleared first so that repeated fills do not
            // duplicate entries.
            thermal_printer_name.Items.Clear();
            foreach (string strPrinter in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                thermal_printer_name.Items.Add(strPrinter);
            fetch_date();
        }
    }
    protected void Page_Init(object sender, EventArgs e)
    {
    }
    void fetch_date()
    {
        fun f = define_db();
        DataTable data = f.Get_Data("select * from sys_conf");

        // Each row sets at most one control, chosen by its id; ids outside the handled set are
        // ignored, and a null or empty table leaves the controls unchanged. The id column is cast
        // to int directly, so it must come back as a 32-bit integer.
        if (data != null && data.Rows.Count > 0)
        {
            foreach (DataRow dr in data.Rows)
                if ((int)dr["id"] == 10)
                    printer_type.Value = dr["value_"].ToString();
                else if ((int)dr["id"] == 11)
                    avg_type.Value = dr["value_"].ToString();
                else if ((int)dr["id"] == 1)
                    cash_type_rl.Value = dr["value_"].ToString();
                else if ((int)dr["id"] == 8)
                    thermal_remarks.Text = dr["value_"].ToString();
                else if ((int)dr["id"] == 9)
                    thermal_printer_name.Text = dr["value_"].ToString();
                else if ((int)dr["id"] == 12)
                    account_remarks.Text = dr["value_"].ToString();
                else if ((int)dr["id"] == 7)
                {
                    // Checkbox settings treat the exact string "0" as off and any other value,
                    // including an empty one, as on.
                    if (dr["value_"].ToString() == "0") qty_nevgative.Checked = false;
                    else qty_nevgative.Checked = true;

                }
                else if ((int)dr["id"] == 13)
                {
                    if (dr["value_"].ToString() == "0") cost_price.Checked = false;
                    else cost_price.Checked = true;

                }
                else if ((int)dr["id"] == 14)
                {
                    if (dr["value_"].ToString() == "0") doc_negative.Checked = false;
                    else doc_negative.Checked = true;

                }
                else if ((int)dr["id"] == 15)
                {
                    if (dr["value_"].ToString() == "0") item_price_edit.Checked = false;
                    else item_price_edit.Checked = true;

                }
                else if ((int)dr["id"] == 16)
                {
                    if (dr["value_"].ToString() == "0") paid_amount.Checked = false;
                    else paid_amount.Checked = true;

                }
                else if ((int)dr["id"] == 17)
                {
                    if (dr["value_"].ToString() == "0") bill_type.Checked = false;
                    else bill_type.Checked = true;

                }
                else if ((int)dr["id"] == 18)
                {
                    if (dr["value_"].ToString() == "0") qr_bill.Checked = false;
                    else qr_bill.Checked =true;

                }
            

        }
    }
    static string sql_text(string value)
    {
        // Null becomes an empty string and each single quote is doubled, so O'Neil is written
        // through the literal 'O''Neil'.
        return value == null ? "" : value.Replace("'", "''");
    }
    void save_date()
    {
        fun f = define_db();
        string q = "";
        // Each id gets its own update, and the affected-row counts are not checked; an id with no
        // existing row is not created by an update.
        q = "update sys_conf set value_='" + printer_type.Value.ToString() + "' where id=10";
        f.excute_query_update_del(q);
        q = "update sys_conf set value_='" + avg_type.Value.ToString() + "' where id=11";
        f.excute_query_update_del(q);
        q = "update sys_conf set value_='" + cash_type_rl.Value.ToString() + "' where id=1";
        f.excute_query_update_del(q);
        q = "update sys_conf set value_='" + sql_text(thermal_remarks.Text) + "' where id=8";
        f.excute_query_update_del(q);
        q = "update sys_conf set value_='" + sql_text(thermal_printer_name.Text) + "' where id=9";
        f.excute_query_update_del(q);
        q = "update sys_conf set value_='" + sql_text(account_remarks.Text) + "' where id=12";
        f.excute_query_update_del(q);
        // The ternary yields 1 or 0, which is concatenated inside the quoted value, so a checked
        // box stores '1'.
        q = "update sys_conf set value_='" + ((qty_nevgative.Checked) ? 1 : 0) + "' where id=7";
        f.excute_query_update_del(q);
        q = "update sys_conf set value_='" + ((cost_price.Checked) ? 1 : 0) + "' where id=13";
        f.excute_query_update_del(q);
        q = "update sys_conf set value_='" + ((doc_negative.Checked) ? 1 : 0) + "' where id=14";
        f.excute_query_update_del(q);
        q = "update sys_conf set value_='" + ((item_price_edit.Checked) ? 1 : 0) + "' where id=15";
        f.excute_query_update_del(q);
        q = "update sys_conf set value_='" + ((paid_amount.Checked) ? 1 : 0) + "' where id=16";
        f.excute_query_update_del(q);
        q = "update sys_conf set value_='" + ((bill_type.Checked) ? 1 : 0) + "' where id=17";
        f.excute_query_update_del(q);
        q = "update sys_conf set value_='" + ((qr_bill.Checked) ? 1 : 0) + "' where id=18";
        f.excute_query_update_del(q);
    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        // Focus goes to the name editor when a row's editors are set up.
        if (e.Column.FieldName == "name")
            e.Editor.Focus();

    }
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        // New grid rows start with is_active set to 1.
        e.NewValues["is_active"] = 1;

    }
    protected void ASPxFormLayout1_E2_Click(object sender, EventArgs e)
    {
        save_date();
    }
}
