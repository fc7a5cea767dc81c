/*
 * Lists sale or purchase bills in a grid grouped by bill type, choosing between the two by the
 * query-string value t. Toolbar actions export the grid, create, edit, print or delete bills.
 * Page_Load checks permission on every request and, on the first load, sets toolbar visibility,
 * captions and the grouping. New, Edit and the "1" custom callback pass the chosen bill id to
 * add_bill.aspx through Session["bill_tr_id"] and Session["tr_type"]. Print stores the focused id
 * in Session["p_tr_id"], may write a QR image under UploadFiles, then sends the client to
 * print_bill.aspx or prints straight to a configured printer.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using DevExpress.Xpo;
using DevExpress.Web.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Data;
using DevExpress.Data.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq.Helpers;
using System.Web.Hosting;
using DevExpress.Utils.Zip;
using DevExpress.Web;
using System.Data.SqlClient;
using DevExpress.Export.Xl;
using DevExpress.XtraPrinting;
using DevExpress.Export;
using QRCoder;
using App_Code;
using App_GlobalResources;
using mohaseb;
using System.Drawing;

public partial class userControls_bills_list : mohaseb.ControlBase
{

    protected void Page_Load(object sender, EventArgs e)
    {
        // reset_sessions_info and check_permissions run on every request, postbacks and callbacks
        // included, so permission is checked before any toolbar or grid handler below acts.
        reset_sessions_info();

        check_permissions();
        if (!IsPostBack)
        {
            reset_sessions_info();
            check_permissions();
            // Each toolbar item is shown or hidden by the base class flags pageAdd, pageEdit and
            // pageDelete, which are read after check_permissions has run.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = this.pageAdd;

            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = this.pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = this.pageDelete;
            // Only t equal to "1" gets the sale-bill caption; any other value, or a missing t,
            // gets the purchase-bill caption.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").Text = Request.QueryString["t"]
            == "1" ? "إضافة فاتورة بيع" : "إضافة فاتورة شراء";
            ASPxGridView1.DataBind();





            // The page title stays unchanged when t is missing or is neither "1" nor "2".
            if (Request.QueryString["t"] != null)
            {
                if (Request.QueryString["t"] == "1") this.Page.Title = "المبيعات";

                else if (Request.QueryString["t"] == "2") this.Page.Title = "المشتريات";
            }
            ApplyGroup(0);
        }

    }

  


    /// <summary>
    /// Only index 0 has a layout, which groups by bill_type_name. BeginUpdate and EndUpdate in
    /// try/finally apply the sort clear and the grouping as one refresh, even if grouping throws.
    /// ExpandAll runs afterwards so every group starts open.
    /// </summary>
    private void ApplyGroup(int layoutIndex)
    {
        ASPxGridView1.BeginUpdate();
        try
        {
            ASPxGridView1.ClearSort();
            switch (layoutIndex)
            {

                case (0):
                    ASPxGridView1.GroupBy(ASPxGridView1.Columns["bill_type_name"]);
                    break;
            }
        }
        finally
        {
            ASPxGridView1.EndUpdate();
        }
        ASPxGridView1.ExpandAll();
    }
    /// <summary>
    /// Permission 15 applies when t is "1" or absent, and 16 applies for any other value of t.
    /// </summary>
    private void check_permissions()
    {
        if (Request.QueryString["t"] != null)
        {
            if (Request.QueryString["t"].ToString() == "1") VerifyPermission(15);
            else VerifyPermission(16);
        }
        else VerifyPermission(15);
    }


    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        // sheet_name stays empty when t is missing or is not "1" or "2", so the exported file then
        // gets an empty name.
        string sheet_name = "";
        if (Request.QueryString["t"] != null)
        {
            if (Request.QueryString["t"] == "1") sheet_name = "المبيعات";
            
            else if (Request.QueryString["t"] == "2") sheet_name = "المشتريات";
        }
        switch (e.Item.Name)
        {
            
            case "ExportToPDF":
                {
                    DB.fun fn = new DB.fun();
                    fn.export_pdf(this, Exporter, sheet_name);
                    break;
                }
            case "ExportToXLS":
                {
                    Exporter.WriteXlsToResponse(sheet_name);
                    break;
                }
            case "ExportToXLSX":
                {
                    Exporter.WriteXlsxToResponse(sheet_name);
                    break;
                }
            case "New":
                {
                    // An empty bill_tr_id tells add_bill.aspx to start a new bill instead of the
                    // one opened last; t defaults to "1" when absent.
                    Session["bill_tr_id"] = "";
                    Response.Redirect("add_bill.aspx?t="+(Request.QueryString["t"] ?? "1"));
                    break;
                }
            case "Edit":
                {
                  
                        // A negative FocusedRowIndex means no row is focused, so nothing is stored
                        // and no redirect happens.
                        if (ASPxGridView1.FocusedRowIndex < 0) break;
                        Session["bill_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }).ToString();
                 
                        // tr_type is stored alongside the id so the edit page receives the bill
                        // kind as well.
                        Session["tr_type"] = Request.QueryString["t"] ?? "1";
                        Response.Redirect("add_bill.aspx?t=" + (Request.QueryString["t"] ?? "1"));

               
                    break;

                }
            case "Print":
                {
                   

                      if (ASPxGridView1.FocusedRowIndex < 0) break;
                      Session["p_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }).ToString();
                      Session["tr_type"] = Request.QueryString["t"] ?? "1";
                      // Configuration entry 18 equal to "1" turns on the QR step; any other value
                      // sets Session["qr_code"] to null.
                      if (get_sys_conf("18") == "1")
                      {
                          DB.fun fn = define_db();
                          // generate_qr returns bytes built from the company, bill id and bill
                          // type, and their Base64 text becomes the QR payload.
                          byte[] q = fn.generate_qr(Session["comp_id"].ToString(), Session["p_tr_id"].ToString(), Session["tr_type"].ToString());

                          Session["qr_code"] = Convert.ToBase64String(q);
                   
                          // Session["qr_code"] changes meaning inside this block: it first holds
                          // the Base64 payload, then the file path of the saved image.
                          QRCodeGenerator qrGenerator = new QRCodeGenerator();
                          QRCodeData qrCodeData = qrGenerator.CreateQrCode(Session["qr_code"].ToString(), QRCodeGenerator.ECCLevel.Q);
                          QRCode qrCode = new QRCode(qrCodeData);
                          // GetGraphic(20) draws each QR module 20 pixels wide.
                          Bitmap qrCodeImage = qrCode.GetGraphic(20);

                          // The file name joins the bill id and type, so id 42 with type 1 gives
                          // UploadFiles/42_1_bill.png. Each bill gets its own image, and printing
                          // the same bill again overwrites it.
                          qrCodeImage.Save(MapPath("~/UploadFiles/" + Session["p_tr_id"].ToString() + "_" + Session["tr_type"] + "_bill.png"));
                          Session["qr_code"] = MapPath("~/UploadFiles/" + Session["p_tr_id"].ToString() + "_" + Session["tr_type"] + "_bill.png");
                          // The half-size copy is saved over the same path, so the file ends with
                          // half the width and height; for example, an image 740 pixels wide is
                          // stored at 370.
                          var bmp = new Bitmap(qrCodeImage, new Size(qrCodeImage.Width / 2, qrCodeImage.Height / 2));
                          bmp.Save(Session["qr_code"].ToString());
                          // The bitmaps and QR objects are disposed only after both saves, which
                          // releases their GDI+ resources.
                          bmp.Dispose(); qrCodeImage.Dispose(); qrCode.Dispose(); qrCodeData.Dispose(); qrGenerator.Dispose();


                      }
                      else Session["qr_code"] = null;
                      // Configuration entry 10 equal to "0" selects browser printing, where the
                      // grid's JS properties tell client script to open print_bill.aspx.
                      if (get_sys_conf("10") == "0")
                      {
                          ASPxGridView1.JSProperties["cp_redirect"] = true;
                          ASPxGridView1.JSProperties["cp_redirect_url"] = "print_bill.aspx";
                      }
                      else { 
                        // Otherwise, configuration entry 9 names the printer, and an empty name
                        // means nothing is printed.
                        string printer_name=get_sys_conf("9");
                        if (printer_name.Length>0)
                        {
                            // The receipt printer gets "0" in place of an image path when QR is
                            // off or no image was made.
                            if (get_sys_conf("18") == "0" || Session["qr_code"]==null ) Session["qr_code"] ="0";
                            Printer.ReceiptPrint rb = new Printer.ReceiptPrint();
                            rb.Print(printer_name,Session["p_tr_id"].ToString(), Int32.Parse(Session["tr_type"].ToString()),
                               Session["comp_id"].ToString(),Session["qr_code"].ToString(),MapPath("~/UploadFiles/") );

                        }
                      }
                    break;
                }

        }
    }

    /// <summary>
    /// Copies the sys_conf values with ids 7, 13, 15, 16, 17 and 18 into Session["param_N"]. An id
    /// with no row leaves its session entry unchanged, and a null table changes nothing.
    /// </summary>
    private void get_params()
    {
        DB.fun fn = define_db();

        DataTable dt = fn.Get_Data("select id,value_ from sys_conf");
        if (dt != null)
        {
            DataRow[] found;
            found = dt.Select("id = 7");
            if (found.Length > 0) Session["param_7"] = found[0]["value_"].ToString();
            found = dt.Select("id = 13");
            if (found.Length > 0) Session["param_13"] = found[0]["value_"].ToString();
            found = dt.Select("id = 15");
            if (found.Length > 0) Session["param_15"] = found[0]["value_"].ToString();
            found = dt.Select("id = 16");
            if (found.Length > 0) Session["param_16"] = found[0]["value_"].ToString();
            found = dt.Select("id = 17");
            if (found.Length > 0) Session["param_17"] = found[0]["value_"].ToString();
            found = dt.Select("id = 18");
            if (found.Length > 0) Session["param_18"] = found[0]["value_"].ToString();

        }


    }
    /// <summary>
    /// Parameter "1" opens the focused bill for editing, and other values do nothing.
    /// RedirectOnCallback is used because a grid callback cannot navigate with Response.Redirect.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            if (e.Parameters == "1")
            {
                Session["bill_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }).ToString();
                Session["tr_type"] = Request.QueryString["t"] ?? "1";
                DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_bill.aspx?t=" + (Request.QueryString["t"] ?? "1"));
            }
        }
    }

    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        DB.fun fn = define_db();
        int tr_type;
        // A missing or non-numeric t leaves tr_type at 0, so the delete then matches only bills
        // whose tr_type is 0.
        int.TryParse(Request.QueryString["t"], out tr_type);
        // Only slots 0, 6, 9 and 10 are filled, matching the {0}, {6}, {9} and {10} placeholders.
        // comp_id is inserted in quotes and the other values without them.
        object[] args = new object[11];
        args[0] = e.Keys["id"];
        args[6] = tr_type;
        args[9] = Session["user_id"];
        args[10] = Session["comp_id"];
        // The line rows are deleted first, while the bill row they are selected through still
        // exists; in the reverse order the subquery would find no bill and the lines would remain.
        // Both statements require the same id, company, type and check_user match.
        var ss = new[]{
        string.Format(@"delete from bill_transactions 
where bill_id in (select id from bills where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9}))
",args),
        string.Format(@"delete from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
",args)
       };
        // A positive count from ExecuteTransaction cancels the grid's own delete because the rows
        // are already gone; otherwise the grid's data source delete goes ahead.
        int i = fn.ExecuteTransaction(ss); if (i > 0) e.Cancel = true;
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the two amount columns pass through format_number, and all other columns keep their
        // default text.
        if (e.Column.FieldName == "t_amount" || e.Column.FieldName == "d_amount") e.DisplayText = format_number(e.Value);
         
    }
}
