/*
 * Shows the movement rows of one item in a grid. The column caption is built from the Session
 * values item_details_name and item_details_br_name. The comp_id, user_id and br_id fields are
 * refreshed from Session on every load. The toolbar exports under the item's name or opens the
 * focused row's source document. get_tr_url maps tr_type 1 or 2 to add_bill, 3 to add_move and 4
 * to add_adj, storing the bill id in the Session key each of those pages uses.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Web.Profile;
public partial class userControls_items_balance_details : mohaseb.ControlBase
{
    /// <summary>
    /// These defaults are replaced from Session by get_user_info on every load.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";
 protected   void  Page_Load(Object sender, EventArgs e)
    {

    
        // This runs on postbacks too, so the fields always hold the current session values.
        get_user_info();
      if (!IsPostBack)
        {
        
       
           get_user_info();
           // Both Session keys must be set, because calling ToString on a missing item throws.
           ASPxGridView1.Columns["title"].Caption = "حركة الصنف :" + Session["item_details_name"].ToString() + "    (  " + Session["item_details_br_name"].ToString() + "   )";
           ASPxGridView1.DataBind();
       
       }
      

    }
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }
    //************************
   protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
     {
       switch (e.Item.Name)
       {
            
           case "ExportToPDF":
               // Every export uses the item's name as its file name.
               Exporter.WritePdfToResponse(Session["item_details_name"].ToString());
               break;
           case "ExportToXLS":
               Exporter.WriteXlsToResponse(Session["item_details_name"].ToString());
               break;
           case "ExportToXLSX":
               Exporter.WriteXlsxToResponse(Session["item_details_name"].ToString());
               break;
           case "Import":
               Response.Redirect("excel_import_account.aspx");
               break;
           case "New":
               // An empty daily_tr_id starts add_daily.aspx without an existing entry.
               Session["daily_tr_id"] = "";
               Response.Redirect("add_daily.aspx");
               break;
           case "Edit":
               if (ASPxGridView1.FocusedRowIndex < 0) break;
               Response.Redirect(get_tr_url());
               break;
            
       }
     }
    //***********************************
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    { 
            // Unlike the toolbar path, this callback also checks that a row is focused before
            // building the URL.
            if (e.Parameters.Length > 0 && e.Parameters == "1" && ASPxGridView1.FocusedRowIndex >= 0)
            {
               ASPxGridView.RedirectOnCallback(get_tr_url());
            }
    }
    private string  get_tr_url()
    {
        string return_url = "";
        // Both values are parsed with int.Parse, which throws if the cell is null or not numeric.
        int bill_id_ = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_id").ToString());
        int tr_type_ = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type").ToString());
        // A bill_id of 0 or less, or a tr_type outside 1 to 4, returns an empty string.
        if (bill_id_ > 0)
        {
            if (tr_type_ == 1 || tr_type_ == 2)
            {
                Session["tr_type"] = tr_type_;
                Session["bill_tr_id"] = bill_id_;
                // For example, bill_id 57 with tr_type 2 sets bill_tr_id to 57 and returns
                // "add_bill.aspx?t=2".
                return_url = "add_bill.aspx?t=" + Session["tr_type"];

            }
            else if (bill_id_ > 0 && tr_type_ == 3)
            {
                Session["tr_type"] = tr_type_;
                Session["move_tr_id"] = bill_id_;
                return_url = "add_move.aspx?t=" + Session["tr_type"];
            }
            else if (bill_id_ > 0 && tr_type_ == 4)
            {
                Session["tr_type"] = tr_type_;
                Session["adj_tr_id"] = bill_id_;
                return_url = "add_adj.aspx?t=" + Session["tr_type"];
            }

        }
        return return_url;

    }
    //**********************************
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only columns f4, f5, f6, f8, f9, f10 and f11 go through format_number.
        if (e.Column.FieldName == "f4" || e.Column.FieldName== "f8" || e.Column.FieldName == "f5" || e.Column.FieldName == "f9"||
            e.Column.FieldName == "f6" || e.Column.FieldName == "f10" ||  e.Column.FieldName == "f11")
        e.DisplayText = format_number(e.Value);

    }
    protected void ASPxGridView1_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
     // Only total summaries are reformatted; group summaries keep their default text.
     if(e.IsTotalSummary)
        e.Text = format_number(e.Value);
    }
}
