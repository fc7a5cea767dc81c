/*
 * Drives editing in a user grid: focuses the name editor, and for the br_id combo hooks a callback
 * and fills branches for the row's comp_id. The fill sets the branch data source's comp_id
 * parameter, then rebinds the combo. New rows start with preset flags.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using DevExpress.Data.Filtering;

public partial class userControls_users : System.Web.UI.UserControl {
	protected void Page_Load(object sender, EventArgs e) {
	}
	protected void grid_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e) {
		if (e.Column.FieldName.Equals("name"))
			e.Editor.Focus();
		if (!grid.IsEditing || e.Column.FieldName != "br_id")
			return;
		ASPxComboBox cmb = e.Editor as ASPxComboBox;
		cmb.Callback += new CallbackEventHandlerBase(cmbBranch_OnCallback);
		// Rows without a key, such as new rows, get no initial branch list.
		if (e.KeyValue == DBNull.Value || e.KeyValue == null)
			return;
		object value = grid.GetRowValuesByKeyValue(e.KeyValue, new string[] { "comp_id" });
		if (value == DBNull.Value)
			return;
		int comp_id = (int)value;
		FillBranchCombo(cmb, comp_id);
	}
	protected void FillBranchCombo(ASPxComboBox cmb, int comp_id) {
		if (string.IsNullOrEmpty(comp_id.ToString()))
			return;
		// The parameter must be set before DataBindItems so the rebind queries that company's
		// branches.
		SqlDataSource_branches.SelectParameters["comp_id"].DefaultValue = comp_id.ToString();
		cmb.DataBindItems();
	}
	private void cmbBranch_OnCallback(Object source, CallbackEventArgsBase e) {
		int comp_id = -1;
		// If the parameter fails to parse, TryParse sets comp_id to 0, not -1.
		Int32.TryParse(e.Parameter, out comp_id);
		FillBranchCombo(source as ASPxComboBox, comp_id);
	}

	protected void grid_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e) {
		e.NewValues["is_active"] = 1;
		e.NewValues["all_br"] = 0;
	}
}
