/*
 * Manages currencies and their dated prices in two grids, with insert, edit and delete rights tied
 * to permission 14. Choosing a currency sends its id through the price grid's custom callback.
 * That callback filters the price data source and stores the id in Session["curr_id"], which
 * InitNewRow later reads to prefill new price rows. Every insert, update or delete in the price
 * grid starts a background thread that runs the database function update_curr_trs.
 */
using DB;
using mohaseb;
using System;
using System.Threading;
using System.Web;
using System.Web.Profile;
using DevExpress.Web;
using DevExpress.Web.Data;

public partial class userControls_currency : mohaseb.ControlBase
{
    private const int form_permission_id = 14;

    protected void Page_Load(object sender, EventArgs e)
    {
        VerifyPermission(form_permission_id);
     
            
        if (!IsPostBack)
        {        
            VerifyPermission(form_permission_id);
            // The currency grid gets insert and edit rights only. Delete rights are set on the
            // price grid alone.
            ASPxGridView1.SettingsDataSecurity.AllowInsert = pageAdd;
            ASPxGridView1.SettingsDataSecurity.AllowEdit = pageEdit;

            ASPxGridView2.SettingsDataSecurity.AllowInsert = pageAdd;
            ASPxGridView2.SettingsDataSecurity.AllowEdit = pageEdit;
            ASPxGridView2.SettingsDataSecurity.AllowDelete = pageDelete;
            
            ASPxGridView1.DataBind();
        }
    }


    protected void ASPxGridView2_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        // New price rows default to today's date with the time part removed.
        e.NewValues["f_date"] = DateTime.Now.Date;
        DB.fun fun_db = define_db();
        // A missing id or a stored "0" leaves curr_id blank. Otherwise the last selected currency
        // is prefilled, so a stored "5" gives curr_id 5.
        if (Session["curr_id"] != null && !Session["curr_id"].ToString().Equals("0"))
            e.NewValues["curr_id"] = int.Parse(Session["curr_id"].ToString());

    }
   protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {
        
    }
    protected void ASPxGridView2_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            // The same currency id feeds both select parameters of the price data source.
            SqlDataSource2.SelectParameters["curr_id"].DefaultValue = e.Parameters.ToString();
            SqlDataSource2.SelectParameters["curr_id2"].DefaultValue = e.Parameters.ToString();
            // Stored so that later new price rows start with this currency.
            Session["curr_id"] = e.Parameters.ToString();
            ASPxGridView2.DataBind();           
        }

    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        // Focuses the name editor. Only text-box editors get the client key handler, and any other
        // editor type returns early.
        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();
        ASPxTextBox t = e.Editor as ASPxTextBox;
        if (t == null) return;       
        t.ClientSideEvents.KeyDown = "editor_KeyDown";
    }
    protected void ASPxGridView2_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("price"))
            e.Editor.Focus();
        ASPxTextBox t = e.Editor as ASPxTextBox;
        if (t == null) return;
        // Focuses the price editor. Text boxes here get editor_KeyDown2, which is a different
        // client handler from the currency grid's.
        t.ClientSideEvents.KeyDown = "editor_KeyDown2";
    }
    protected void ASPxGridView2_RowUpdated(object sender, ASPxDataUpdatedEventArgs e)
    {
        // Updates, inserts and deletes on the price grid all trigger the same recalculation.
        update_curr_tr_thread();
    }
    protected void ASPxGridView2_RowInserted(object sender, ASPxDataInsertedEventArgs e)
    {
        update_curr_tr_thread();
    }
    protected void ASPxGridView2_RowDeleted(object sender, ASPxDataDeletedEventArgs e)
    {
        update_curr_tr_thread();
    }
    /// <summary>
    /// Runs the database function update_curr_trs. The returned count is ignored.
    /// </summary>
    void update_curr_tr()
     {
        fun db = define_db();
        string query = "select update_curr_trs()";
        db.excute_query_update_del(query); 
     }
    void update_curr_tr_thread()
     {
        // The work runs on a new thread, so the grid event returns without waiting. The thread is
        // never joined.
        ThreadStart ts = new ThreadStart(update_curr_tr);
        Thread t = new Thread(ts);
        t.Start();
     }
}
