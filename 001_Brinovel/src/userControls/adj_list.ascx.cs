/*
 * Lists the bills of transaction type 4 in a DevExpress grid and sends the user to add_adj.aspx or
 * print_adj.aspx for the chosen row. Page_Load checks the user_profile_adj permission and then
 * shows the New, Edit and Delete toolbar buttons according to pageAdd, pageEdit and pageDelete.
 * Navigation passes state through Session: "adj_tr_id" holds the selected bill id, and "tr_type"
 * is set to 4 before each redirect. Deleting a row removes the bill's transaction lines and then
 * the bill itself in a single ExecuteTransaction call.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Web.Profile;

public partial class userControls_adj_list : mohaseb.ControlBase
{
    //*************************
    protected  void Page_Load(Object sender, EventArgs e)
  {
    

    reset_sessions_info();
  
    // This runs on every request, postbacks included, so the permission check happens before any
    // grid event is handled.
    VerifyPermission((int)Session_item.user_profile_adj);


    if (!IsPostBack)
      {

       
        reset_sessions_info();
       

        VerifyPermission((int)Session_item.user_profile_adj);


       
        // The toolbar buttons are shown or hidden only on the first load, from the permission
        // flags.
        ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
        ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
        ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;
        Session["tr_type"] = 4;

        ASPxGridView1.DataBind();

     }

  
    }
    //*************************
    //***********************
    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
           
            case "ExportToPDF":
               
                DB.fun my_fun = new DB.fun();
                my_fun.export_pdf(this,Exporter,"تسوية مخزنية");
               
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("تسوية مخزنية");

                
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("تسوية مخزنية");
                break;
            case "New":
                // An empty id marks that no existing bill is selected, whereas Edit stores the
                // focused row's id.
                Session["adj_tr_id"] = "";
                Session["tr_type"] = 4; 
                Response.Redirect("add_adj.aspx");
                break;
            case "Edit":                
                   // With no focused row the index is -1, so the button does nothing.
                   if (ASPxGridView1.FocusedRowIndex < 0) break;
                   Session["adj_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();

                    Session["tr_type"] = 4;

                    Response.Redirect("add_adj.aspx");

                break;
            case "Print":

                 if (ASPxGridView1.FocusedRowIndex < 0) break;
                 Session["adj_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                // Print does not redirect on the server. It sets cp_redirect and cp_redirect_url
                // so that client script can act on them after the callback.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_adj.aspx";
                                 
                break;

            
        }
    }

    //***********************************
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        // Parameter "1" from the client opens the focused row for editing. RedirectOnCallback is
        // used because a normal Response.Redirect cannot run inside a grid callback.
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {

            Session["adj_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();

            Session["tr_type"] = 4;
            ASPxGridView.RedirectOnCallback("add_adj.aspx");
        }


    }
    //***********************
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {

        DB.fun my_fun = define_db();

        // Only placeholders {0}, {6}, {9} and {10} appear in the SQL. The empty strings and zeros
        // only fill the positions between them. For example, key 15, user 3 and company "2" give
        // "id=15 and comp_id='2' and tr_type=4 and check_user(r_user_id,3)".
        string sqlDeleting_tr = string.Format(
        @"delete from bill_transactions 
where bill_id in (select id from bills where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9}))
", e.Keys["id"], "", "", "", 
                                            "", "", 4, 0, 0, Session["user_id"],Session["comp_id"]);

        // This uses the same filter as the line deletion. It runs second, so the child rows in
        // bill_transactions are removed before their bill.
        string sqlDeleting = string.Format(
        @"delete from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
",e.Keys["id"],"","","","","",4,0,0,Session["user_id"], Session["comp_id"]);

        // Both statements go to ExecuteTransaction as one batch. A positive result cancels the
        // grid's own delete handling.
        int out_ = my_fun.ExecuteTransaction(new string[] { sqlDeleting_tr, sqlDeleting });
        if (out_ > 0)
            e.Cancel = true;

    }
    //******************************
    // *************************
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the amount column is reformatted; every other column keeps its default text.
        if (e.Column.FieldName == "amount" )
            e.DisplayText = format_number(e.Value);
      

    }
}
