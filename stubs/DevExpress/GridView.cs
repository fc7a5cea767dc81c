// Stand-in for DevExpress.Web.ASPxGridView and ASPxVerticalGrid: data binding (DataSourceID,
// IDataSource, DataTable, DataView), keys, sorting, grouping, paging, summaries, focused row,
// Templates, master-detail, inline and batch editing emulated with postbacks, and HTML rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Data;
using DevExpress.Web.Data;

namespace DevExpress.Web
{
/// <summary>Shared engine of ASPxGridView and ASPxVerticalGrid.
/// Postback arguments (__EVENTTARGET = UniqueID): CUSTOMCALLBACK|arg (any unknown argument is also a custom
/// callback), FOCUS|vi, STARTEDIT|vi, ADDNEW, UPDATEEDIT, CANCELEDIT, DELETEROW|vi, TOOLBAR|name, PAGE|i,
/// SORT|field, GROUP|vi (expand/collapse a group row), EXPANDALL, COLLAPSEALL, DETAIL|vi, REFRESH.
/// The field named UniqueID carries the focused visible index. Batch edit fields: UniqueID:K{vi} (row key),
/// UniqueID:B{vi}:{field} (value), UniqueID:D{vi} = 1 (deleted), UniqueID:NC (new row count),
/// UniqueID:N{k}:{field} (new row value).</summary>
public abstract class ASPxGridBase : ASPxWebControl, INamingContainer, IPostBackEventHandler, IPostBackDataHandler
{
	protected ASPxGridBase()
	{
		AutoGenerateColumns = true;
		toolbars.OnAdd = t => { };
	}
	internal sealed class VRow
	{
		internal DataRow Row; internal bool IsGroup; internal int Level; internal string GroupKey; internal object GroupValue;
		internal GridViewDataColumn GroupColumn; internal List<DataRow> GroupRows; internal bool Expanded;
	}

	// ----- markup properties -----
	public string DataSourceID { get => VS("dsid", ""); set { SetVS("dsid", value); dataDirty = true; } }
	object dataSource;
	public object DataSource { get => dataSource; set { dataSource = value; dataDirty = true; } }
	public string KeyFieldName { get => VS("kf", ""); set => SetVS("kf", value); }
	public bool AutoGenerateColumns { get; set; }
	readonly GridViewToolbarCollection toolbars = new GridViewToolbarCollection();
	public GridViewToolbarCollection Toolbars { get => toolbars; }
	public ASPxSummaryItemCollection TotalSummary { get; } = new ASPxSummaryItemCollection();
	public ASPxSummaryItemCollection GroupSummary { get; } = new ASPxSummaryItemCollection();
	public GridViewFormatConditionCollection FormatConditions { get; } = new GridViewFormatConditionCollection();
	public GridViewTemplates Templates { get; } = new GridViewTemplates();
	public ASPxGridViewEditingSettings SettingsEditing { get; } = new ASPxGridViewEditingSettings();
	public ASPxGridViewPagerSettings SettingsPager { get; } = new ASPxGridViewPagerSettings();
	public ASPxGridViewSettings Settings { get; } = new ASPxGridViewSettings();
	public ASPxGridViewBehaviorSettings SettingsBehavior { get; } = new ASPxGridViewBehaviorSettings();
	public ASPxGridViewDetailSettings SettingsDetail { get; } = new ASPxGridViewDetailSettings();
	public ASPxGridViewDataSecuritySettings SettingsDataSecurity { get; } = new ASPxGridViewDataSecuritySettings();
	public ASPxGridViewTextSettings SettingsText { get; } = new ASPxGridViewTextSettings();
	public PropertiesBag SettingsSearchPanel { get; } = new PropertiesBag();
	public PropertiesBag SettingsExport { get; } = new PropertiesBag();
	public PropertiesBag SettingsPopup { get; } = new PropertiesBag();
	public PropertiesBag SettingsCommandButton { get; } = new PropertiesBag();
	public PropertiesBag SettingsResizing { get; } = new PropertiesBag();
	public PropertiesBag SettingsAdaptivity { get; } = new PropertiesBag();
	public PropertiesBag SettingsCookies { get; } = new PropertiesBag();
	public PropertiesBag SettingsContextMenu { get; } = new PropertiesBag();
	public PropertiesBag SettingsFilterControl { get; } = new PropertiesBag();
	public PropertiesBag SettingsCustomizationWindow { get; } = new PropertiesBag();

	internal abstract GridViewColumnCollection ColumnList { get; }

	public event EventHandler BeforePerformDataSelect, DataBound, FocusedRowChanged, PageIndexChanged, CancelRowEditing;
	public event ASPxGridViewCustomCallbackEventHandler CustomCallback;
	public event ASPxDataInitNewRowEventHandler InitNewRow;
	public event ASPxDataInsertingEventHandler RowInserting;
	public event ASPxDataUpdatingEventHandler RowUpdating;
	public event ASPxDataDeletingEventHandler RowDeleting;
	public event ASPxDataInsertedEventHandler RowInserted;
	public event ASPxDataUpdatedEventHandler RowUpdated;
	public event ASPxDataDeletedEventHandler RowDeleted;
	public event ASPxDataValidationEventHandler RowValidating;
	public event ASPxDataBatchUpdateEventHandler BatchUpdate;
	public event ASPxStartRowEditingEventHandler StartRowEditing;
	public event ASPxParseValueEventHandler ParseValue;
	public event ASPxGridViewEditorEventHandler CellEditorInitialize;
	public event ASPxGridViewColumnDisplayTextEventHandler CustomColumnDisplayText;
	public event CustomSummaryEventHandler CustomSummaryCalculate;
	public event ASPxGridViewSummaryDisplayTextEventHandler SummaryDisplayText;
	public event ASPxGridViewToolbarItemClickEventHandler ToolbarItemClick;
	public event ASPxGridViewTableRowEventHandler HtmlRowCreated;
	public event ASPxGridViewDetailRowEventHandler DetailRowExpandedChanged;

	// ----- request state -----
	DataTable table;
	List<VRow> vrows;
	bool dataLoaded, dataDirty, layoutDirty = true, childrenDirty, loaded, rendering;
	IDataSource hookedSource;
	readonly Dictionary<ASPxSummaryItem, object> totals = new Dictionary<ASPxSummaryItem, object>();
	internal readonly Dictionary<GridViewDataColumn, Control> Editors = new Dictionary<GridViewDataColumn, Control>();
	Dictionary<GridViewColumn, string> editErrors; string rowError;
	/// <summary>Per-request batch state, shared by re-created instances (detail rows, Templates).</summary>
	Dictionary<string, string> batchErrors
	{
		get => HttpContext.Current == null ? null : HttpContext.Current.Items["dxbe:" + UniqueID] as Dictionary<string, string>;
		set { if (HttpContext.Current != null) HttpContext.Current.Items["dxbe:" + UniqueID] = value; }
	}
	bool batchCommitted
	{
		get => HttpContext.Current != null && HttpContext.Current.Items["dxbc:" + UniqueID] != null;
		set { if (HttpContext.Current != null) HttpContext.Current.Items["dxbc:" + UniqueID] = value ? (object)true : null; }
	}
	bool building;
	int updateLock;

	// ----- keys, rows -----
	string[] KeyFields { get { return KeyFieldName.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(k => k.Trim()).ToArray(); } }
	internal object KeyOf(DataRow r)
	{
		if (r == null) return null;
		var kf = KeyFields.Where(k => r.Table.Columns.Contains(k)).ToArray();
		if (kf.Length == 0) return r.Table.Rows.IndexOf(r);
		if (kf.Length == 1) return r[kf[0]];
		return string.Join("|", kf.Select(k => Dx.Inv(r[k])));
	}
	internal static string KeyString(object key) { return key == null ? "" : Dx.Inv(key); }
	OrderedDictionary KeysOf(DataRow r)
	{
		var d = new OrderedDictionary();
		if (r == null) return d;
		var kf = KeyFields.Where(k => r.Table.Columns.Contains(k)).ToArray();
		foreach (var k in kf) d[k] = r[k] is DBNull ? null : r[k];
		if (kf.Length == 0) d["index"] = r.Table.Rows.IndexOf(r);
		return d;
	}
	static OrderedDictionary ValuesOf(DataRow r)
	{
		var d = new OrderedDictionary();
		if (r != null) foreach (DataColumn c in r.Table.Columns) d[c.ColumnName] = r[c] is DBNull ? null : r[c];
		return d;
	}

	internal DataTable Table { get { EnsureData(); return table; } }
	internal List<VRow> Rows { get { EnsureLayout(); return vrows; } }

	void EnsureData()
	{
		if (dataLoaded && !dataDirty) return;
		OnDataBinding(EventArgs.Empty); // binding by itself (DataSourceID) raises DataBinding too, as in DevExpress
		LoadData();
	}
	void LoadData()
	{
		BeforePerformDataSelect?.Invoke(this, EventArgs.Empty);
		object ds = dataSource;
		string cacheKey = Page == null ? null : "dxgrid:" + Page.AppRelativeVirtualPath + ":" + UniqueID;
		var session = HttpContext.Current == null ? null : HttpContext.Current.Session;
		// A postback that sets neither DataSource nor DataSourceID reuses the table this stub
		// keeps in Session, which is stored whenever a DataSource that is not an IDataSource was
		// bound. DevExpress keeps no such copy and expects the data source to be assigned again on
		// each request.
		if (ds == null && string.IsNullOrEmpty(DataSourceID) && session != null && cacheKey != null && Page.IsPostBack) ds = session[cacheKey];
		object data = Dx.Select(this, ds, string.IsNullOrEmpty(DataSourceID) || ds != null ? null : DataSourceID);
		table = Dx.ToTable(data) ?? new DataTable();
		if (dataSource != null && !(dataSource is IDataSource) && session != null && cacheKey != null) session[cacheKey] = table;
		var ids = ds == null ? Dx.FindDataSource(this, DataSourceID) : ds as IDataSource;
		if (ids != null && ids != hookedSource) { hookedSource = ids; ids.DataSourceChanged += (s, e) => dataDirty = true; }
		if (AutoGenerateColumns && ColumnList.Count == 0)
			foreach (DataColumn c in table.Columns) ColumnList.Add(CreateAutoColumn(c.ColumnName));
		dataLoaded = true; dataDirty = false; layoutDirty = true; childrenDirty |= !building; // children being built now are built from this data
		totals.Clear();
		foreach (var c in DataColumns) { var cb = c.PropertiesEdit as ComboBoxProperties; if (cb != null) cb.ResetLookup(); }
	}
	internal virtual GridViewColumn CreateAutoColumn(string field) { return new GridViewDataTextColumn { FieldName = field }; }

	public override void DataBind()
	{
		OnDataBinding(EventArgs.Empty);
		LoadData();
		EnsureLayout();
		RecreateChildren();
		DataBound?.Invoke(this, EventArgs.Empty);
	}
	protected override void OnDataBinding(EventArgs e) { base.OnDataBinding(e); }

	// ----- columns -----
	internal IEnumerable<GridViewColumn> AllColumns { get => Flatten(ColumnList); }
	static IEnumerable<GridViewColumn> Flatten(IEnumerable<GridViewColumn> list) { foreach (var c in list) { yield return c; foreach (var x in Flatten(c.Columns)) yield return x; } }
	internal IEnumerable<GridViewDataColumn> DataColumns { get => AllColumns.OfType<GridViewDataColumn>(); }
	/// <summary>Visible leaf columns in display order (grouped columns hidden).</summary>
	internal List<GridViewColumn> Leaves
	{
		get
		{
			var grouped = GroupFields;
			var list = new List<GridViewColumn>();
			Leaf(ColumnList, list, grouped);
			return list;
		}
	}
	void Leaf(IEnumerable<GridViewColumn> cols, List<GridViewColumn> into, string[] grouped)
	{
		foreach (var c in Ordered(cols))
		{
			if (!c.Visible) continue;
			var dc = c as GridViewDataColumn;
			if (dc != null && grouped.Contains(dc.FieldName) && !Settings.ShowGroupedColumns) continue;
			if (c.Columns.Count > 0) Leaf(c.Columns, into, grouped); else into.Add(c);
		}
	}
	static IEnumerable<GridViewColumn> Ordered(IEnumerable<GridViewColumn> cols)
	{
		var l = cols.ToList();
		return l.Select((c, i) => new { c, i }).OrderBy(x => x.c.VisibleIndex >= 0 ? x.c.VisibleIndex : x.i).Select(x => x.c);
	}
	GridViewDataColumn ColumnByField(string f) { return DataColumns.FirstOrDefault(c => c.FieldName == f); }

	// ----- sorting, grouping, paging state -----
	string[] GroupFields
	{
		get
		{
			var g = ViewState["grp"] as string[];
			if (g != null) return g;
			return DataColumns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).Select(c => c.FieldName).ToArray();
		}
		set { ViewState["grp"] = value; layoutDirty = childrenDirty = true; }
	}
	string[] SortFields
	{
		get
		{
			var s = ViewState["sort"] as string[];
			if (s != null) return s;
			return DataColumns.Where(c => c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex).Select(c => c.FieldName + "|" + (c.SortOrder == ColumnSortOrder.Descending ? "d" : "a")).ToArray();
		}
		set { ViewState["sort"] = value; layoutDirty = childrenDirty = true; }
	}
	public int GroupCount { get => GroupFields.Length; }
	public int GroupBy(GridViewColumn column) { return GroupBy(column, GroupFields.Length); }
	public int GroupBy(GridViewColumn column, int value)
	{
		var dc = column as GridViewDataColumn;
		if (dc == null) return -1;
		var g = GroupFields.Where(f => f != dc.FieldName).ToList();
		if (value < 0) { GroupFields = g.ToArray(); return -1; }
		value = Math.Min(value, g.Count);
		g.Insert(value, dc.FieldName);
		GroupFields = g.ToArray();
		return value;
	}
	public void ClearSort() { GroupFields = new string[0]; SortFields = new string[0]; }
	public ColumnSortOrder SortBy(GridViewColumn column, ColumnSortOrder order)
	{
		var dc = column as GridViewDataColumn;
		if (dc == null) return ColumnSortOrder.None;
		var s = SortFields.Where(x => !x.StartsWith(dc.FieldName + "|", StringComparison.Ordinal)).ToList();
		if (order != ColumnSortOrder.None) s.Insert(0, dc.FieldName + "|" + (order == ColumnSortOrder.Descending ? "d" : "a"));
		SortFields = s.ToArray();
		return order;
	}
	/// <summary>
	/// In this stub BeginUpdate and EndUpdate only count nesting, and the private counter is never
	/// read. Changes made between the two calls take effect at once, whereas DevExpress holds back
	/// the grid's update until the matching EndUpdate.
	/// </summary>
	public void BeginUpdate() { updateLock++; }
	public void EndUpdate() { if (updateLock > 0) updateLock--; }
	bool AllGroupsExpanded { get => VS("gexp", SettingsBehavior.AutoExpandAllGroups); set { SetVS("gexp", value); ViewState["gtog"] = null; layoutDirty = childrenDirty = true; } }
	List<string> GroupToggles { get { var t = ViewState["gtog"] as string[]; return t == null ? new List<string>() : t.ToList(); } set { ViewState["gtog"] = value.ToArray(); layoutDirty = childrenDirty = true; } }
	public void ExpandAll() { AllGroupsExpanded = true; }
	public void CollapseAll() { AllGroupsExpanded = false; }
	internal bool IsRowExpanded(int visibleIndex) { var r = RowAt(visibleIndex); return r != null && r.IsGroup && r.Expanded; }
	internal bool IsGroupRow(int visibleIndex) { var r = RowAt(visibleIndex); return r != null && r.IsGroup; }
	void SetGroupExpanded(int vi, bool expanded)
	{
		var r = RowAt(vi);
		if (r == null || !r.IsGroup || r.Expanded == expanded) return;
		var t = GroupToggles;
		if (t.Contains(r.GroupKey)) t.Remove(r.GroupKey); else t.Add(r.GroupKey);
		GroupToggles = t;
	}

	public int PageIndex
	{
		get { int pi = VS("pi", 0); return Math.Max(0, Math.Min(pi, PageCount - 1)); }
		// A negative value is stored as int.MaxValue, which the getter clamps to the last page. In
		// DevExpress, setting PageIndex to -1 shows all rows on a single page instead.
		set { SetVS("pi", value < 0 ? int.MaxValue : value); childrenDirty = true; }
	}
	bool Paged { get => SettingsPager.Mode == GridViewPagerMode.ShowPager && SettingsPager.PageSize > 0; }
	public int PageCount { get => !Paged ? 1 : Math.Max(1, (Rows.Count + SettingsPager.PageSize - 1) / SettingsPager.PageSize); }
	public int VisibleRowCount { get => Rows.Count; }
	internal int VisibleStartIndex { get => Paged ? PageIndex * SettingsPager.PageSize : 0; }
	internal int PageEnd { get => Paged ? Math.Min(Rows.Count, VisibleStartIndex + SettingsPager.PageSize) : Rows.Count; }

	void EnsureLayout()
	{
		EnsureData();
		if (!layoutDirty && vrows != null) return;
		layoutDirty = false;
		var rows = table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToList();
		var keys = new List<KeyValuePair<string, bool>>();
		foreach (var g in GroupFields) if (table.Columns.Contains(g)) keys.Add(new KeyValuePair<string, bool>(g, SortFields.Contains(g + "|d")));
		foreach (var s in SortFields) { var p = s.Split('|'); if (table.Columns.Contains(p[0]) && !keys.Any(k => k.Key == p[0])) keys.Add(new KeyValuePair<string, bool>(p[0], p.Length > 1 && p[1] == "d")); }
		if (keys.Count > 0)
		{
			var idx = rows.Select((r, i) => new { r, i }).ToList();
			idx.Sort((a, b) =>
			{
				foreach (var k in keys) { int c = CompareValues(a.r[k.Key], b.r[k.Key]); if (c != 0) return k.Value ? -c : c; }
				return a.i.CompareTo(b.i);
			});
			rows = idx.Select(x => x.r).ToList();
		}
		vrows = new List<VRow>();
		var groups = GroupFields.Where(g => table.Columns.Contains(g)).ToArray();
		AddRows(rows, groups, 0, "");
	}
	static int CompareValues(object a, object b)
	{
		bool an = a == null || a is DBNull, bn = b == null || b is DBNull;
		if (an || bn) return an == bn ? 0 : an ? -1 : 1;
		var ca = a as IComparable;
		try { return ca != null ? ca.CompareTo(b) : string.CompareOrdinal(a.ToString(), b.ToString()); } catch (ArgumentException) { return string.CompareOrdinal(a.ToString(), b.ToString()); }
	}
	void AddRows(List<DataRow> rows, string[] groups, int level, string path)
	{
		if (level >= groups.Length) { foreach (var r in rows) vrows.Add(new VRow { Row = r, Level = level }); return; }
		string f = groups[level];
		var toggles = GroupToggles;
		int i = 0;
		while (i < rows.Count)
		{
			object v = rows[i][f];
			int j = i;
			while (j < rows.Count && CompareValues(rows[j][f], v) == 0) j++;
			var part = rows.GetRange(i, j - i);
			string key = path + "/" + Dx.Inv(v);
			bool expanded = AllGroupsExpanded ^ toggles.Contains(key);
			vrows.Add(new VRow { IsGroup = true, Level = level, GroupKey = key, GroupValue = v, GroupColumn = ColumnByField(f), GroupRows = part, Expanded = expanded });
			if (expanded) AddRows(part, groups, level + 1, key);
			i = j;
		}
	}
	VRow RowAt(int vi) { var r = Rows; return vi >= 0 && vi < r.Count ? r[vi] : null; }
	internal DataRow DataRowAt(int vi) { var r = RowAt(vi); return r == null || r.IsGroup ? null : r.Row; }

	// ----- row access API -----
	public object GetRowValues(int visibleIndex, params string[] fieldNames)
	{
		var r = DataRowAt(visibleIndex);
		if (fieldNames == null || fieldNames.Length == 0) return null;
		if (fieldNames.Length == 1 && !fieldNames[0].Contains(";")) return FieldValue(r, fieldNames[0]);
		var names = fieldNames.Length == 1 ? fieldNames[0].Split(';') : fieldNames;
		return r == null ? null : names.Select(n => FieldValue(r, n)).ToArray();
	}
	static object FieldValue(DataRow r, string f) { return r == null || !r.Table.Columns.Contains(f) ? null : r[f]; }
	public object GetRowValuesByKeyValue(object keyValue, params string[] fieldNames) { return GetRowValues(FindVisibleIndexByKeyValue(keyValue), fieldNames); }
	public int FindVisibleIndexByKeyValue(object keyValue)
	{
		if (keyValue == null) return -1;
		string k = KeyString(keyValue);
		var rows = Rows;
		for (int i = 0; i < rows.Count; i++) if (!rows[i].IsGroup && KeyString(KeyOf(rows[i].Row)) == k) return i;
		return -1;
	}
	public object GetRowKey(int visibleIndex) { return KeyOf(DataRowAt(visibleIndex)); }
	DataView view;
	object DataRowView(DataRow r)
	{
		if (view == null || view.Table != r.Table) view = new DataView(r.Table, "", "", DataViewRowState.CurrentRows);
		int i = r.Table.Rows.IndexOf(r);
		return i >= 0 && i < view.Count ? view[i] : null;
	}

	// ----- focused row -----
	public int FocusedRowIndex
	{
		get
		{
			object v = ViewState["fr"];
			if (v != null) return (int)v;
			if (!SettingsBehavior.AllowFocusedRow) return -1;
			var rows = Rows;
			for (int i = VisibleStartIndex; i < PageEnd; i++) if (!rows[i].IsGroup) return i;
			return rows.Count > 0 ? 0 : -1;
		}
		set => ViewState["fr"] = value;
	}
	bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
	{
		int i;
		if (!int.TryParse(postCollection[postDataKey], NumberStyles.Integer, Dx.IC, out i)) return false;
		object old = ViewState["fr"];
		ViewState["fr"] = i;
		return old == null || (int)old != i;
	}
	void IPostBackDataHandler.RaisePostDataChangedEvent() { FocusedRowChanged?.Invoke(this, EventArgs.Empty); }

	// ----- master-detail -----
	internal List<string> ExpandedDetails { get { var a = ViewState["det"] as string[]; return a == null ? new List<string>() : a.ToList(); } set { ViewState["det"] = value.ToArray(); if (!building) childrenDirty = true; } }
	internal void SetDetailExpanded(object key, bool expanded)
	{
		string k = KeyString(key);
		var l = ExpandedDetails;
		if (expanded == l.Contains(k)) return;
		if (expanded) { if (SettingsDetail.AllowOnlyOneMasterRowExpanded) l.Clear(); l.Add(k); } else l.Remove(k);
		ExpandedDetails = l;
	}
	public object GetMasterRowKeyValue()
	{
		for (Control c = Parent; c != null; c = c.Parent) { var d = c as GridViewDetailRowTemplateContainer; if (d != null) return d.KeyValue; }
		return null;
	}
	public static object GetDetailRowKeyValue(Control control)
	{
		for (Control c = control; c != null; c = c.Parent) { var d = c as GridViewDetailRowTemplateContainer; if (d != null) return d.KeyValue; }
		return null;
	}

	// ----- summaries -----
	public object GetTotalSummaryValue(ASPxSummaryItem item)
	{
		if (item == null) return 0;
		object v;
		if (!totals.TryGetValue(item, out v)) totals[item] = v = Compute(item, table == null && !dataLoaded ? Table.Rows.Cast<DataRow>().ToList() : Table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToList(), false, -1, 0);
		return v ?? 0;
	}
	internal object GetGroupSummaryValue(int visibleIndex, ASPxSummaryItem item)
	{
		var r = RowAt(visibleIndex);
		return r == null || !r.IsGroup ? null : Compute(item, r.GroupRows, true, r.Level, visibleIndex);
	}
	object Compute(ASPxSummaryItem item, List<DataRow> rows, bool group, int level, int groupHandle)
	{
		string f = item.FieldName;
		bool has = table != null && table.Columns.Contains(f);
		switch (item.SummaryType)
		{
			case SummaryItemType.Count: return rows.Count;
			case SummaryItemType.Custom:
				if (CustomSummaryCalculate == null) return null;
				var start = new CustomSummaryEventArgs(CustomSummaryProcess.Start, item, null, null, -1, group, level, groupHandle);
				CustomSummaryCalculate(this, start);
				object total = start.TotalValue;
				for (int i = 0; i < rows.Count; i++)
				{
					var e = new CustomSummaryEventArgs(CustomSummaryProcess.Calculate, item, rows[i], has ? rows[i][f] : null, i, group, level, groupHandle) { TotalValue = total };
					CustomSummaryCalculate(this, e);
					total = e.TotalValue;
				}
				var fin = new CustomSummaryEventArgs(CustomSummaryProcess.Finalize, item, null, null, -1, group, level, groupHandle) { TotalValue = total };
				CustomSummaryCalculate(this, fin);
				return fin.TotalValue;
			case SummaryItemType.None: return null;
		}
		if (!has) return item.SummaryType == SummaryItemType.Sum ? (object)0m : null;
		var vals = rows.Select(r => r[f]).Where(v => !(v is DBNull) && v != null).ToList();
		Type t = table.Columns[f].DataType;
		bool isDouble = t == typeof(double) || t == typeof(float);
		switch (item.SummaryType)
		{
			case SummaryItemType.Sum:
				if (isDouble) return vals.Sum(v => Convert.ToDouble(v, Dx.IC));
				return vals.Sum(v => ToDecimal(v));
			case SummaryItemType.Average:
				if (vals.Count == 0) return null;
				if (isDouble) return vals.Average(v => Convert.ToDouble(v, Dx.IC));
				return vals.Average(v => ToDecimal(v));
			case SummaryItemType.Min: return vals.Count == 0 ? null : vals.OrderBy(v => v, Comparer<object>.Create(CompareValues)).First();
			case SummaryItemType.Max: return vals.Count == 0 ? null : vals.OrderBy(v => v, Comparer<object>.Create(CompareValues)).Last();
		}
		return null;
	}
	static decimal ToDecimal(object v)
	{
		try { return Convert.ToDecimal(v, Dx.IC); }
		catch (Exception) { decimal d; return decimal.TryParse(Convert.ToString(v, Dx.IC), NumberStyles.Float, Dx.IC, out d) ? d : 0m; }
	}
	internal string SummaryText(ASPxSummaryItem item, object value, bool group, int vi)
	{
		var e = new ASPxGridViewSummaryDisplayTextEventArgs(item, value, item.Format(value), vi, group);
		SummaryDisplayText?.Invoke(this, e);
		return e.EncodeHtml ? Dx.H(e.Text) : e.Text;
	}

	// ----- display text -----
	internal string DisplayText(GridViewDataColumn col, int vi, DataRow r, out bool encode)
	{
		object v = r == null || !r.Table.Columns.Contains(col.FieldName) ? null : r[col.FieldName];
		string text = col.PropertiesEdit.DisplayText(v);
		encode = true;
		if (CustomColumnDisplayText == null) return text;
		var e = new ASPxGridViewColumnDisplayTextEventArgs(col, vi, v, r, text);
		CustomColumnDisplayText(this, e);
		encode = e.EncodeHtml;
		return e.DisplayText ?? "";
	}
	internal string DisplayText(GridViewDataColumn col, int vi, DataRow r) { bool enc; return DisplayText(col, vi, r, out enc); }

	// ----- editing state -----
	internal bool IsBatch { get => SettingsEditing.Mode == GridViewEditingMode.Batch; }
	public bool IsEditing { get => IsNewRowEditing || EditingKey != null; }
	public bool IsNewRowEditing { get => VS("new", false); }
	internal string EditingKey { get => ViewState["ek"] as string; set { ViewState["ek"] = value; childrenDirty = true; } }
	public int EditingRowVisibleIndex { get => IsNewRowEditing ? -1 : EditingKey == null ? -1 : FindVisibleIndexByKeyValueString(EditingKey); }
	int FindVisibleIndexByKeyValueString(string k)
	{
		var rows = Rows;
		for (int i = 0; i < rows.Count; i++) if (!rows[i].IsGroup && KeyString(KeyOf(rows[i].Row)) == k) return i;
		return -1;
	}
	Hashtable NewRowDefaults { get => ViewState["nv"] as Hashtable; set => ViewState["nv"] = value; }

	public void AddNewRow()
	{
		if (IsBatch) return;
		var nv = new OrderedDictionary();
		InitNewRow?.Invoke(this, new ASPxDataInitNewRowEventArgs(nv));
		var h = new Hashtable();
		foreach (DictionaryEntry de in nv) h[de.Key] = de.Value is DBNull ? null : de.Value;
		NewRowDefaults = h;
		ViewState["ek"] = null;
		SetVS("new", true);
		editErrors = null; rowError = null;
		childrenDirty = true;
	}
	public void StartEdit(int visibleIndex)
	{
		var r = DataRowAt(visibleIndex);
		if (r == null || IsBatch) return;
		var e = new ASPxStartRowEditingEventArgs(KeyOf(r));
		StartRowEditing?.Invoke(this, e);
		if (e.Cancel) return;
		SetVS("new", false);
		EditingKey = KeyString(KeyOf(r));
		editErrors = null; rowError = null;
	}
	public void CancelEdit()
	{
		bool was = IsEditing;
		SetVS("new", false);
		EditingKey = null;
		NewRowDefaults = null;
		editErrors = null; rowError = null;
		batchCommitted = true;
		dataDirty = true;
		if (was && CancelRowEditing != null) CancelRowEditing(this, EventArgs.Empty);
	}
	public void UpdateEdit()
	{
		if (IsBatch) { CommitBatch(); return; }
		if (!IsEditing) return;
		EnsureChildControls();
		bool isNew = IsNewRowEditing;
		int vi = EditingRowVisibleIndex;
		DataRow row = isNew ? null : DataRowAt(vi);
		var keys = KeysOf(row);
		var oldValues = ValuesOf(row);
		var newValues = new OrderedDictionary();
		foreach (var kv in Editors)
		{
			object v = EditorValue(kv.Value);
			v = ConvertValue(kv.Key, v);
			if (ParseValue != null) { var pe = new ASPxParseValueEventArgs(kv.Key.FieldName, v, keys); ParseValue(this, pe); v = pe.Value; }
			newValues[kv.Key.FieldName] = v;
		}
		var ve = Validate(isNew, vi, keys, oldValues, newValues);
		if (ve.HasErrors) { editErrors = ve.Errors; rowError = ve.RowError; return; }
		bool stillEditing;
		if (isNew) stillEditing = !DoInsert(newValues);
		else stillEditing = !DoUpdate(keys, oldValues, newValues);
		if (!stillEditing && IsEditing && (isNew ? IsNewRowEditing : EditingKey != null)) { SetVS("new", false); EditingKey = null; NewRowDefaults = null; }
	}
	/// <summary>Required-field errors of the columns' editors, then RowValidating.</summary>
	ASPxDataValidationEventArgs Validate(bool isNew, int vi, OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
	{
		var ve = new ASPxDataValidationEventArgs(isNew, vi, keys, oldValues, newValues);
		foreach (var c in DataColumns)
		{
			var required = c.PropertiesEdit.ValidationSettings.RequiredField;
			if (required.IsRequired && (isNew || newValues.Contains(c.FieldName)) && string.IsNullOrWhiteSpace(Convert.ToString(newValues[c.FieldName])))
				ve.Errors[c] = string.IsNullOrEmpty(required.ErrorText) ? c.Caption + " مطلوب" : required.ErrorText;
		}
		RowValidating?.Invoke(this, ve);
		return ve;
	}
	static object EditorValue(Control c)
	{
		var ed = c as ASPxEditBase;
		if (ed != null) return ed.Value;
		foreach (Control child in c.Controls) { var v = EditorValue(child); if (v != null) return v; }
		var tc = c as ITextControl;
		return tc != null ? tc.Text : null;
	}
	/// <summary>Converts an edited value to the type of its data column (or the editor's value type).</summary>
	internal object ConvertValue(GridViewDataColumn col, object v)
	{
		if (v is string && ((string)v).Length == 0) v = null;
		if (v == null) return null;
		var cb = col.PropertiesEdit as ComboBoxProperties;
		if (cb != null && cb.ValueType != null) return Dx.To(v, cb.ValueType);
		var ck = col.PropertiesEdit as CheckBoxProperties;
		if (ck != null && (ck.ValueType != null || ck.ValueChecked != null)) return v;
		if (table != null && table.Columns.Contains(col.FieldName)) return Dx.To(v, table.Columns[col.FieldName].DataType);
		return v;
	}
	object ParseRaw(GridViewDataColumn col, string raw)
	{
		if (raw == null || raw.Length == 0) return null;
		var ck = col.PropertiesEdit as CheckBoxProperties;
		if (ck != null) return ConvertValue(col, ck.ValueOf(raw == "1" || raw.ToLowerInvariant() == "true" || raw == "on" || (ck.ValueChecked != null && raw == Dx.Inv(ck.ValueChecked))));
		var t = col.PropertiesEdit.DefaultValueType;
		object v = t != null && t != typeof(string) ? Dx.To(raw, t) : raw;
		return ConvertValue(col, v);
	}

	IDataSource EditSource { get => dataSource as IDataSource ?? (string.IsNullOrEmpty(DataSourceID) ? null : Dx.FindDataSource(this, DataSourceID)); }
	bool DoInsert(OrderedDictionary values)
	{
		var e = new ASPxDataInsertingEventArgs(values);
		RowInserting?.Invoke(this, e);
		if (e.Cancel) { dataDirty = true; return false; } // handlers that write the change themselves cancel; the callback re-reads the data
		int affected = 0; Exception ex = null;
		var src = EditSource;
		if (src != null)
		{
			var v = src.GetView("");
			if (v.CanInsert) v.Insert(values, (n, x) => { affected = n; ex = x; return true; });
		}
		dataDirty = true;
		var done = new ASPxDataInsertedEventArgs(affected, ex, values);
		RowInserted?.Invoke(this, done);
		if (ex != null && !done.ExceptionHandled) { rowError = ex.Message; return false; }
		return true;
	}
	bool DoUpdate(OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
	{
		var e = new ASPxDataUpdatingEventArgs(keys, oldValues, newValues);
		RowUpdating?.Invoke(this, e);
		if (e.Cancel) { dataDirty = true; return false; }
		int affected = 0; Exception ex = null;
		var src = EditSource;
		if (src != null)
		{
			var v = src.GetView("");
			if (v.CanUpdate) v.Update(keys, newValues, oldValues, (n, x) => { affected = n; ex = x; return true; });
		}
		dataDirty = true;
		var done = new ASPxDataUpdatedEventArgs(affected, ex, keys, oldValues, newValues);
		RowUpdated?.Invoke(this, done);
		if (ex != null && !done.ExceptionHandled) { rowError = ex.Message; return false; }
		return true;
	}
	bool DoDelete(OrderedDictionary keys, OrderedDictionary values)
	{
		var e = new ASPxDataDeletingEventArgs(keys, values);
		RowDeleting?.Invoke(this, e);
		dataDirty = true;   // shown again as the data now is (code that deletes by itself cancels)
		if (e.Cancel) return false;
		int affected = 0; Exception ex = null;
		var src = EditSource;
		if (src != null)
		{
			var v = src.GetView("");
			if (v.CanDelete) v.Delete(keys, values, (n, x) => { affected = n; ex = x; return true; });
		}
		RowDeleted?.Invoke(this, new ASPxDataDeletedEventArgs(affected, ex, keys, values));
		return true;
	}
	public void DeleteRow(int visibleIndex)
	{
		var r = DataRowAt(visibleIndex);
		if (r != null) DoDelete(KeysOf(r), ValuesOf(r));
	}

	// ----- batch editing -----
	string BatchName(string part) { return UniqueID + ":" + part; }
	internal bool HasPendingBatch { get => IsBatch && !batchCommitted && Dx.Posted(this, BatchName("NC")) != null && (!InTargetCallbackPanel || SameRows); }
	/// <summary>A callback of an enclosing callback panel re-renders its content: the client's pending batch edits stay
	/// while the grid shows the rows they were made on (e.g. after a refused commit), else they are dropped.</summary>
	bool InTargetCallbackPanel
	{
		get { string t = Dx.Posted(this, "__EVENTTARGET"); for (Control c = Parent; c != null; c = c.Parent) if (c is ASPxCallbackPanel && c.UniqueID == t) return true; return false; }
	}
	bool SameRows { get => PostedRowIndices.All(vi => Dx.Posted(this, BatchName("K" + vi)) == KeyString(GetRowKey(vi))); }
	string PostedCell(int vi, string field) { return Dx.Posted(this, BatchName("B" + vi.ToString(Dx.IC) + ":" + field)); }
	IEnumerable<int> PostedRowIndices
	{
		get
		{
			var form = Page.Request.Form;
			string prefix = BatchName("K");
			foreach (string k in form.AllKeys)
			{
				int vi;
				if (k != null && k.StartsWith(prefix, StringComparison.Ordinal) && int.TryParse(k.Substring(prefix.Length), NumberStyles.Integer, Dx.IC, out vi)) yield return vi;
			}
		}
	}
	int PostedNewCount { get { int n; return int.TryParse(Dx.Posted(this, BatchName("NC")), NumberStyles.Integer, Dx.IC, out n) ? n : 0; } }
	internal IEnumerable<GridViewDataColumn> EditableColumns { get => Leaves.OfType<GridViewDataColumn>().Where(c => c.FieldName.Length > 0 && c.DataItemTemplate == null); }

	/// <summary>Applies the posted batch changes: RowValidating per changed row, then BatchUpdate, or the row events.</summary>
	void CommitBatch()
	{
		if (Page == null || !Page.IsPostBack) return;
		EnsureData();
		var args = new ASPxDataBatchUpdateEventArgs();
		var errors = new Dictionary<string, string>();
		var fields = EditableColumns.ToList();
		foreach (int vi in PostedRowIndices)
		{
			string key = Dx.Posted(this, BatchName("K" + vi));
			var row = table.Rows.Cast<DataRow>().FirstOrDefault(r => KeyString(KeyOf(r)) == key);
			if (row == null) continue;
			if (Dx.Posted(this, BatchName("D" + vi)) == "1") { args.DeleteValues.Add(new ASPxDataDeleteValues(KeysOf(row), ValuesOf(row))); continue; }
			var newValues = ValuesOf(row);
			bool changed = false;
			foreach (var c in fields)
			{
				string raw = PostedCell(vi, c.FieldName);
				if (raw == null) continue;
				object old = table.Columns.Contains(c.FieldName) ? row[c.FieldName] : null;
				if (raw == RawValue(c, old)) continue;
				newValues[c.FieldName] = ParseRaw(c, raw);
				changed = true;
			}
			if (!changed) continue;
			var ve = Validate(false, vi, KeysOf(row), ValuesOf(row), newValues);
			if (ve.HasErrors) { AddErrors(errors, "B" + vi, ve); continue; }
			args.UpdateValues.Add(new ASPxDataUpdateValues(KeysOf(row), ValuesOf(row), newValues));
		}
		int n = PostedNewCount;
		for (int k = 0; k < n; k++)
		{
			if (Dx.Posted(this, BatchName("N" + k + ":__del")) == "1") continue;
			var nv = new OrderedDictionary();
			foreach (var c in DataColumns.Where(c => c.FieldName.Length > 0))
			{
				string raw = Dx.Posted(this, BatchName("N" + k + ":" + c.FieldName));
				nv[c.FieldName] = raw == null ? null : ParseRaw(c, raw);
			}
			var ve = Validate(true, -(k + 1), new OrderedDictionary(), new OrderedDictionary(), nv);
			if (ve.HasErrors) { AddErrors(errors, "N" + k, ve); continue; }
			args.InsertValues.Add(new ASPxDataInsertValues(nv, -(k + 1)));
		}
		if (errors.Count > 0) { batchErrors = errors; return; }
		BatchUpdate?.Invoke(this, args);
		if (!args.Handled)
		{
			foreach (var d in args.DeleteValues) DoDelete(d.Keys, d.Values);
			foreach (var i in args.InsertValues) DoInsert(i.NewValues);
			foreach (var u in args.UpdateValues) DoUpdate(u.Keys, u.OldValues, u.NewValues);
		}
		dataDirty = true;
		batchCommitted = true;
		childrenDirty = true;
	}
	static void AddErrors(Dictionary<string, string> into, string prefix, ASPxDataValidationEventArgs ve)
	{
		foreach (var e in ve.Errors) { var dc = e.Key as GridViewDataColumn; if (dc != null) into[prefix + ":" + dc.FieldName] = e.Value; }
		into[prefix] = ve.RowError ?? string.Join("; ", ve.Errors.Values);
	}
	/// <summary>Raw (posted) form of a value: invariant text; combo values by their value; check boxes 1/0.</summary>
	internal string RawValue(GridViewDataColumn c, object v)
	{
		var ck = c.PropertiesEdit as CheckBoxProperties;
		if (ck != null) return ck.IsChecked(v) ? "1" : "0";
		if (v is DateTime) return ((DateTime)v).ToString(((DateTime)v).TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-ddTHH:mm", Dx.IC);
		return Dx.Inv(v);
	}

	// ----- postback commands -----
	void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
	{
		MarkCallbackTarget();
		EnsureChildControls();
		string arg = eventArgument ?? "";
		int bar = arg.IndexOf('|');
		string cmd = bar < 0 ? arg : arg.Substring(0, bar), rest = bar < 0 ? "" : arg.Substring(bar + 1);
		int vi;
		int.TryParse(rest.Split('|')[0], NumberStyles.Integer, Dx.IC, out vi);
		switch (cmd)
		{
			case "CUSTOMCALLBACK": RaiseCustomCallback(rest); break;
			case "FOCUS":
				if (FocusedRowIndex != vi) { FocusedRowIndex = vi; FocusedRowChanged?.Invoke(this, EventArgs.Empty); }
				break;
			case "STARTEDIT": FocusedRowIndex = vi; StartEdit(vi); break;
			case "ADDNEW": AddNewRow(); break;
			case "UPDATEEDIT": UpdateEdit(); break;
			case "CANCELEDIT": CancelEdit(); break;
			case "DELETEROW": DeleteRow(vi); break;
			case "PAGE": PageIndex = vi; PageIndexChanged?.Invoke(this, EventArgs.Empty); break;
			case "SORT":
				var col = ColumnByField(rest);
				if (col != null && SettingsBehavior.AllowSort) { bool asc = SortFields.Contains(rest + "|a"); SortBy(col, asc ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending); }
				break;
			case "GROUP": SetGroupExpanded(vi, !IsRowExpanded(vi)); break;
			case "EXPANDALL": ExpandAll(); break;
			case "COLLAPSEALL": CollapseAll(); break;
			case "DETAIL":
				var key = KeyOf(DataRowAt(vi));
				if (key == null) break;
				bool now = !ExpandedDetails.Contains(KeyString(key));
				SetDetailExpanded(key, now);
				DetailRowExpandedChanged?.Invoke(this, new ASPxGridViewDetailRowEventArgs(vi, now));
				break;
			case "TOOLBAR":
				var item = toolbars.Select(t => t.Items.FindByName(rest)).FirstOrDefault(i => i != null)
					?? toolbars.SelectMany(t => ASPxMenuBase.All(t.Items.Cast<MenuItem>())).OfType<GridViewToolbarItem>().FirstOrDefault(i => i.DisplayText == rest);
				if (item != null && ToolbarItemClick != null) ToolbarItemClick(this, new ASPxGridViewToolbarItemClickEventArgs(item));
				break;
			case "REFRESH": dataDirty = true; break;
			default: RaiseCustomCallback(arg); break;
		}
	}
	void RaiseCustomCallback(string p) { CustomCallback?.Invoke(this, new ASPxGridViewCustomCallbackEventArgs(p)); }

	// ----- view state -----
	protected override void TrackViewState()
	{
		base.TrackViewState();
		ItemState.Track(ColumnList); ItemState.Track(toolbars); ItemState.Track(TotalSummary);
	}
	protected override object SaveViewState()
	{
		ViewState["cols"] = ItemState.Save(ColumnList);
		ViewState["tbs"] = ItemState.Save(toolbars);
		return base.SaveViewState();
	}
	protected override void LoadViewState(object savedState)
	{
		base.LoadViewState(savedState);
		ItemState.Load(ColumnList, ViewState["cols"]);
		ItemState.Load(toolbars, ViewState["tbs"]);
	}

	// ----- child controls (Templates, editors) -----
	protected override void OnInit(EventArgs e)
	{
		base.OnInit(e);
		foreach (var c in ColumnList) c.SetGrid(this);
	}
	protected override void OnLoad(EventArgs e) { base.OnLoad(e); loaded = true; }
	/// <summary>A column was shown or hidden: editors, templates and footers are built again for the new columns.</summary>
	internal void ColumnsChanged() { if (!building) childrenDirty = true; }
	void RecreateChildren()
	{
		ChildControlsCreated = false;
		EnsureChildControls();
	}
	// Values of the edit row's editors when they are rebuilt in the same request (e.g. DataBind in a callback).
	Dictionary<string, object> keptValues;
	string editorsFor;
	protected override void CreateChildControls()
	{
		keptValues = Editors.Count > 0 && !IsBatch ? Editors.ToDictionary(kv => kv.Key.FieldName, kv => EditorValue(kv.Value)) : null;
		Controls.Clear();
		Editors.Clear();
		childrenDirty = false;
		if (Page == null) return;
		building = true;
		try { BuildChildren(); }
		catch (Exception) when (!loaded) { Controls.Clear(); Editors.Clear(); dataLoaded = false; childrenDirty = true; }
		finally { building = false; }
	}
	void BuildChildren()
	{
		foreach (var c in DataColumns) { var cb = c.PropertiesEdit as ComboBoxProperties; if (cb != null) cb.Owner = this; }
		var rows = Rows;
		int editVi = IsNewRowEditing ? -1 : EditingRowVisibleIndex;
		var leaves = Leaves;
		for (int vi = VisibleStartIndex; vi < PageEnd; vi++)
		{
			var vr = rows[vi];
			if (vr.IsGroup) continue;
			object key = KeyOf(vr.Row);
			// HtmlRowCreated gets a new TableRow here that is never rendered, so a handler's
			// changes to e.Row have no effect. In DevExpress, e.Row is the row that is actually
			// output.
			HtmlRowCreated?.Invoke(this, new ASPxGridViewTableRowEventArgs(GridViewRowType.Data, vi, key, vr.Row, new TableRow()));
			if (vi == editVi && !IsBatch) CreateEditors(vi, vr.Row, key);
			foreach (var c in leaves.OfType<GridViewDataColumn>())
			{
				if (c.DataItemTemplate == null || (vi == editVi && SettingsEditing.Mode == GridViewEditingMode.Inline)) continue;
				var cont = new GridViewDataItemTemplateContainer(this, vi, DataRowView(vr.Row), key, c, DisplayText(c, vi, vr.Row)) { ID = "c" + vi + "_" + leaves.IndexOf(c) };
				c.DataItemTemplate.InstantiateIn(cont);
				Controls.Add(cont);
				cont.DataBind();
			}
			if (Templates.DetailRow != null && ExpandedDetails.Contains(KeyString(key)))
			{
				var d = new GridViewDetailRowTemplateContainer(this, vi, DataRowView(vr.Row), key) { ID = "d" + vi };
				Templates.DetailRow.InstantiateIn(d);
				Controls.Add(d);
				d.DataBind();
			}
		}
		if (IsNewRowEditing && !IsBatch) CreateEditors(-1, null, null);
		if (IsBatch) CreateEditors(int.MinValue, null, null);
		foreach (var c in leaves.Where(c => c.FooterTemplate != null))
		{
			var f = new GridViewFooterCellTemplateContainer(this, c) { ID = "f" + leaves.IndexOf(c) };
			c.FooterTemplate.InstantiateIn(f);
			Controls.Add(f);
			f.DataBind();
		}
	}
	/// <summary>Editors of the edit row (vi), the new row (-1) or the shared batch editors (int.MinValue).</summary>
	void CreateEditors(int vi, DataRow row, object key)
	{
		var defaults = NewRowDefaults;
		var leaves = Leaves;
		var cols = SettingsEditing.Mode == GridViewEditingMode.Inline || IsBatch ? leaves.OfType<GridViewDataColumn>() : DataColumns.Where(c => c.Visible);
		string forKey = vi == -1 ? "\n" : KeyString(key);
		var kept = editorsFor == forKey ? keptValues : null;
		editorsFor = forKey;
		foreach (var c in cols.ToList())
		{
			if (c.FieldName.Length == 0 || !c.EditFormVisible || (IsBatch && (c.ReadOnly || c.DataItemTemplate != null))) continue;
			object v;
			if (kept == null || !kept.TryGetValue(c.FieldName, out v))
				v = row != null ? (row.Table.Columns.Contains(c.FieldName) ? row[c.FieldName] : null) : defaults != null ? defaults[c.FieldName] : null;
			if (v is DBNull) v = null;
			string id = (IsBatch ? "DXBatch_" : "DXEdit_") + System.Text.RegularExpressions.Regex.Replace(c.FieldName, "[^A-Za-z0-9_]", "_");
			if (c.EditItemTemplate != null)
			{
				var cont = new GridViewEditItemTemplateContainer(this, vi, row == null ? null : DataRowView(row), key, c, Dx.Inv(v)) { ID = id };
				c.EditItemTemplate.InstantiateIn(cont);
				Controls.Add(cont);
				cont.DataBind();
				Editors[c] = cont;
				continue;
			}
			var ed = c.PropertiesEdit.CreateEditor();
			ed.ID = id;
			c.PropertiesEdit.Setup(ed);
			if (c.ReadOnly) ed.ReadOnly = true;
			Controls.Add(ed);
			if (ed is ASPxComboBox) ((ASPxComboBox)ed).DataBindItems();
			ed.Value = v;
			Editors[c] = ed;
			CellEditorInitialize?.Invoke(this, new ASPxGridViewEditorEventArgs(c, vi == int.MinValue ? -1 : vi, ed, key, v));
		}
	}

	public Control FindDetailRowTemplateControl(int visibleIndex, string id) { return FindIn("d" + visibleIndex, id); }
	public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataColumn column, string id)
	{
		if (column == null) return null;
		EnsureFreshChildren();
		return FindIn("c" + visibleIndex + "_" + Leaves.IndexOf(column), id);
	}
	public Control FindRowCellTemplateControlByKey(object key, GridViewDataColumn column, string id) { return FindRowCellTemplateControl(FindVisibleIndexByKeyValue(key), column, id); }
	public Control FindFooterCellTemplateControl(GridViewColumn column, string id) { EnsureFreshChildren(); return FindIn("f" + Leaves.IndexOf(column), id); }
	public Control FindEditRowCellTemplateControl(GridViewDataColumn column, string id) { EnsureFreshChildren(); Control c; return Editors.TryGetValue(column, out c) ? c.FindControl(id) : null; }
	Control FindIn(string containerId, string id)
	{
		EnsureFreshChildren();
		var cont = Controls.Cast<Control>().FirstOrDefault(c => c.ID == containerId);
		return cont == null ? null : cont.FindControl(id);
	}
	void EnsureFreshChildren() { if (childrenDirty && ChildControlsCreated && !rendering) RecreateChildren(); else EnsureChildControls(); }

	protected override void OnPreRender(EventArgs e)
	{
		if (dataDirty || childrenDirty || layoutDirty) { EnsureData(); EnsureLayout(); RecreateChildren(); }
		base.OnPreRender(e);
	}
	protected override void AddClientOptions(Dictionary<string, object> o)
	{
		o["focused"] = FocusedRowIndex;
		o["allowFocus"] = SettingsBehavior.AllowFocusedRow;
		if (IsBatch) o["batch"] = true;
		if (ToolbarItemClick != null) o["serverToolbar"] = true;
		if (SettingsBehavior.ProcessFocusedRowChangedOnServer) o["focusOnServer"] = true;
		if (SettingsBehavior.ConfirmDelete) o["confirmDelete"] = SettingsText.ConfirmDelete ?? "?";
		o["keys"] = KeyFields;
		o["editing"] = IsEditing;
		o["newRow"] = IsNewRowEditing;
		o["pageIndex"] = PageIndex;
		o["pageCount"] = PageCount;
		o["newRowTop"] = SettingsEditing.NewItemRowPosition == GridViewNewItemRowPosition.Top;
	}
	protected override string CssClassName { get => "dxgv"; }
	protected override void RenderContents(HtmlTextWriter w)
	{
		rendering = true;
		try { RenderGrid(w); } finally { rendering = false; }
	}
	internal abstract void RenderGrid(HtmlTextWriter w);

	// ----- rendering helpers shared by both grids -----
	internal void RenderFocusField(HtmlTextWriter w) { w.Write("<input type=\"hidden\" id=\"" + ClientID + "_FR\" name=\"" + UniqueID + "\" value=\"" + FocusedRowIndex.ToString(Dx.IC) + "\" />"); }
	internal void RenderToolbars(HtmlTextWriter w)
	{
		foreach (var tb in toolbars)
		{
			if (!tb.Visible) continue;
			w.Write("<div class=\"dxgv-toolbar\" data-name=\"" + Dx.Attr(tb.Name) + "\" style=\"padding:3px 0\">");
			RenderToolbarItems(w, tb.Items.Cast<MenuItem>());
			w.Write("</div>");
		}
		if (Settings.ShowTitlePanel && !string.IsNullOrEmpty(SettingsText.Title)) w.Write("<div class=\"dxgv-title\" style=\"font-weight:bold;text-align:center\">" + Dx.H(SettingsText.Title) + "</div>");
	}
	void RenderToolbarItems(HtmlTextWriter w, IEnumerable<MenuItem> items)
	{
		foreach (var mi in items)
		{
			if (!mi.Visible) continue;
			var ti = mi as GridViewToolbarItem;
			string text = ti != null ? ti.DisplayText : mi.Text;
			string cmd = ti == null ? "Custom" : ti.Command.ToString();
			w.Write("<span class=\"dxgv-tbitem\"" + (mi.ClientVisible ? "" : " style=\"display:none\"") + ">");
			if (mi.Items.Count > 0) { w.Write("<span class=\"dxgv-tbgroup\">" + Dx.H(text) + ": </span>"); RenderToolbarItems(w, mi.Items); }
			else w.Write("<button type=\"button\" class=\"dxgv-tbbtn\" data-name=\"" + Dx.Attr(mi.Name.Length > 0 ? mi.Name : text) + "\" data-cmd=\"" + cmd + "\"" + (mi.Enabled && mi.ClientEnabled ? "" : " disabled=\"disabled\"") +
				" onclick=\"return dx.o('" + ClientID + "').toolbar(this,event)\">" + Dx.H(text) + "</button> ");
			w.Write("</span>");
		}
	}
	internal void RenderPager(HtmlTextWriter w)
	{
		if (Paged && SettingsPager.Visible && (PageCount > 1 || SettingsPager.AlwaysShowPager)) GridPagerRenderer.Render(w, UniqueID, PageIndex, PageCount);
	}
	internal string CellError(string key) { string e; return batchErrors != null && batchErrors.TryGetValue(key, out e) ? e : null; }
	internal string EditError(GridViewColumn c) { string e; return editErrors != null && editErrors.TryGetValue(c, out e) ? e : null; }
	internal string RowError { get { return rowError ?? (editErrors != null && editErrors.Count > 0 ? string.Join("; ", editErrors.Values) : null); } }

	/// <summary>A batch cell: display text plus a hidden input with the raw value (pending posted values survive postbacks).
	/// A cell of a data row posts its value only once changed (the client then names its input).</summary>
	internal void RenderBatchCell(HtmlTextWriter w, GridViewDataColumn c, string prefix, int vi, DataRow row, object defaultValue, string tag)
	{
		string name = BatchName(prefix + ":" + c.FieldName);
		string raw = row != null ? RawValue(c, row.Table.Columns.Contains(c.FieldName) ? row[c.FieldName] : null) : RawValue(c, defaultValue);
		string text;
		string posted = HasPendingBatch ? Dx.Posted(this, name) : null;
		bool changed = posted != null && posted != raw;
		if (changed) { raw = posted; text = c.PropertiesEdit.DisplayText(ParseRaw(c, posted)); }
		else text = row != null ? DisplayText(c, vi, row) : c.PropertiesEdit.DisplayText(defaultValue);
		string err = CellError(prefix + ":" + c.FieldName);
		w.Write("<" + tag + " class=\"dxgv-bc" + (changed ? " dxgv-changed" : "") + "\" data-f=\"" + Dx.Attr(c.FieldName) + "\"" +
			(err != null ? " title=\"" + Dx.Attr(err) + "\" style=\"outline:1px solid red\"" : "") + "><span class=\"dxgv-bt\">" + Dx.H(text) + "</span>" +
			(err != null ? "<span class=\"dxgv-celler\" style=\"color:red;font-size:smaller\">" + Dx.H(err) + "</span>" : "") + "<input type=\"hidden\" " + (row == null || changed ? "name" : "data-name") + "=\"" + Dx.Attr(name) + "\" value=\"" + Dx.Attr(raw) + "\" /></" + tag + ">");
	}
	internal string BatchPrefixName(string part) { return BatchName(part); }
	internal IEnumerable<int> PendingNewRows
	{
		get { if (!HasPendingBatch) yield break; int n = PostedNewCount; for (int k = 0; k < n; k++) if (Dx.Posted(this, BatchName("N" + k + ":__del")) != "1") yield return k; }
	}
	internal bool PendingDeleted(int vi) { return HasPendingBatch && Dx.Posted(this, BatchName("D" + vi)) == "1"; }
	internal Hashtable BatchNewDefaults()
	{
		var nv = new OrderedDictionary();
		InitNewRow?.Invoke(this, new ASPxDataInitNewRowEventArgs(nv));
		var h = new Hashtable();
		foreach (DictionaryEntry de in nv) h[de.Key] = de.Value;
		return h;
	}
	internal object PendingNewValue(int k, GridViewDataColumn c) { string raw = Dx.Posted(this, BatchName("N" + k + ":" + c.FieldName)); return raw == null ? null : ParseRaw(c, raw); }
	internal string RowDataJson(DataRow r)
	{
		var d = new Dictionary<string, object>();
		foreach (var c in DataColumns) if (c.FieldName.Length > 0 && r.Table.Columns.Contains(c.FieldName)) d[c.FieldName] = r[c.FieldName];
		foreach (var k in KeyFields) if (r.Table.Columns.Contains(k)) d[k] = r[k];
		return Dx.Json(d);
	}
	internal void RenderBatchEditors(HtmlTextWriter w)
	{
		w.Write("<div class=\"dxgv-beditors\" style=\"display:none\">");
		foreach (var kv in Editors) { w.Write("<span data-f=\"" + Dx.Attr(kv.Key.FieldName) + "\">"); kv.Value.RenderControl(w); w.Write("</span>"); }
		w.Write("</div>");
		w.Write("<input type=\"hidden\" name=\"" + BatchName("NC") + "\" id=\"" + ClientID + "_NC\" value=\"" + PendingNewRows.Count() + "\" />");
	}
	internal Control ChildById(string id) { return Controls.Cast<Control>().FirstOrDefault(c => c.ID == id); }

	/// <summary>The rows as displayed, for the exporter: header captions, then one line per row (group rows as captions).</summary>
	internal void GetExportData(out List<string> headers, out List<string[]> lines, out string[] footer)
	{
		var leaves = Leaves.OfType<GridViewDataColumn>().Where(c => c.FieldName.Length > 0).ToList();
		headers = leaves.Select(c => c.HeaderText).ToList();
		lines = new List<string[]>();
		var rows = Rows;
		for (int vi = 0; vi < rows.Count; vi++)
		{
			var vr = rows[vi];
			if (vr.IsGroup)
			{
				var line = new string[Math.Max(1, leaves.Count)];
				line[0] = new string(' ', vr.Level * 2) + (vr.GroupColumn == null ? "" : vr.GroupColumn.HeaderText + ": ") + (vr.GroupColumn == null ? Dx.Inv(vr.GroupValue) : DisplayText(vr.GroupColumn, vi, vr.GroupRows[0]));
				lines.Add(line);
				continue;
			}
			lines.Add(leaves.Select(c => DisplayText(c, vi, vr.Row)).ToArray());
		}
		footer = null;
		if (TotalSummary.Count > 0)
		{
			footer = leaves.Select(c => string.Join(" ", TotalSummary.Where(s => s.Visible && (s.ShowInColumn.Length > 0 ? s.ShowInColumn == c.FieldName || s.ShowInColumn == c.Name : s.FieldName == c.FieldName))
				.Select(s => HttpUtility.HtmlDecode(SummaryText(s, GetTotalSummaryValue(s), false, -1))))).ToArray();
		}
	}
}

/// <summary>The detail rows of a master grid.</summary>
public class GridViewDetailRows
{
	readonly ASPxGridView grid;
	internal GridViewDetailRows(ASPxGridView grid) { this.grid = grid; }
	public void ExpandRowByKey(object keyValue) { grid.SetDetailExpanded(keyValue, true); }
	public void CollapseRowByKey(object keyValue) { grid.SetDetailExpanded(keyValue, false); }
	public void CollapseAllRows() { grid.ExpandedDetails = new List<string>(); }
	public bool IsVisible(int visibleIndex) { return grid.ExpandedDetails.Contains(ASPxGridBase.KeyString(grid.GetRowKey(visibleIndex))); }
}

/// <summary>Grid. See ASPxGridBase for the postback arguments and form fields.</summary>
public class ASPxGridView : ASPxGridBase
{
	readonly GridViewColumnCollection columns = new GridViewColumnCollection();
	public ASPxGridView() { columns.OnAdd = c => c.SetGrid(this); DetailRows = new GridViewDetailRows(this); }
	protected override string ClientType { get => "GridView"; }
	public GridViewColumnCollection Columns { get => columns; }
	internal override GridViewColumnCollection ColumnList { get => columns; }
	public GridViewDetailRows DetailRows { get; }
	public event ASPxGridViewTableRowEventHandler HtmlRowPrepared;
	public event ASPxGridViewTableDataCellEventHandler HtmlDataCellPrepared;
	public event ASPxGridViewDetailRowButtonEventHandler DetailRowGetButtonVisibility;

	internal override void RenderGrid(HtmlTextWriter w)
	{
		RenderFocusField(w);
		RenderToolbars(w);
		var leaves = Leaves;
		bool detail = SettingsDetail.ShowDetailRow && Templates.DetailRow != null;
		int colCount = leaves.Count + (detail ? 1 : 0);
		w.Write("<table class=\"dxgv-table\" style=\"border-collapse:collapse;width:100%\" border=\"1\">");
		if (Settings.ShowColumnHeaders) RenderHeaders(w, detail);
		w.Write("<tbody>");
		bool newRowTop = SettingsEditing.NewItemRowPosition == GridViewNewItemRowPosition.Top;
		if (IsNewRowEditing && newRowTop) RenderEditRow(w, -1, null, leaves, detail, colCount);
		if (IsBatch && newRowTop) RenderPendingNewRows(w, leaves, detail);
		var rows = Rows;
		int editVi = IsNewRowEditing ? -1 : EditingRowVisibleIndex;
		if (rows.Count == 0 && !IsNewRowEditing)
			w.Write("<tr class=\"dxgv-empty\"><td colspan=\"" + colCount + "\" style=\"text-align:center\">" + Dx.H(SettingsText.EmptyDataRow ?? "No data to display") + "</td></tr>");
		for (int vi = VisibleStartIndex; vi < PageEnd; vi++)
		{
			var vr = rows[vi];
			if (vr.IsGroup) { RenderGroupRow(w, vi, vr, colCount); continue; }
			if (vi == editVi) { RenderEditRow(w, vi, vr.Row, leaves, detail, colCount); continue; }
			RenderDataRow(w, vi, vr.Row, leaves, detail);
			var d = ChildById("d" + vi);
			if (d != null) { w.Write("<tr class=\"dxgv-detail\"><td colspan=\"" + colCount + "\">"); d.RenderControl(w); w.Write("</td></tr>"); }
		}
		if (IsNewRowEditing && !newRowTop) RenderEditRow(w, -1, null, leaves, detail, colCount);
		if (IsBatch && !newRowTop) RenderPendingNewRows(w, leaves, detail);
		w.Write("</tbody>");
		if (Settings.ShowFooter) RenderFooter(w, leaves, detail);
		w.Write("</table>");
		if (IsBatch) RenderBatchTemplate(w, leaves, detail);
		RenderPager(w);
	}
	void RenderHeaders(HtmlTextWriter w, bool detail)
	{
		int depth = Depth(Columns);
		w.Write("<thead>");
		for (int level = 0; level < depth; level++)
		{
			w.Write("<tr class=\"dxgv-header\">");
			if (detail && level == 0) w.Write("<th rowspan=\"" + depth + "\"></th>");
			RenderHeaderLevel(w, Columns, 0, level, depth);
			w.Write("</tr>");
		}
		w.Write("</thead>");
	}
	int Depth(IEnumerable<GridViewColumn> cols) { int d = 0; foreach (var c in cols.Where(c => c.Visible)) d = Math.Max(d, c.Columns.Count > 0 ? 1 + Depth(c.Columns) : 1); return d; }
	int LeafCount(GridViewColumn c) { var l = Leaves; return c.Columns.Count == 0 ? (l.Contains(c) ? 1 : 0) : c.Columns.Where(x => x.Visible).Sum(x => LeafCount(x)); }
	void RenderHeaderLevel(HtmlTextWriter w, IEnumerable<GridViewColumn> cols, int cur, int level, int depth)
	{
		foreach (var c in cols.Where(c => c.Visible))
		{
			int leafs = LeafCount(c);
			if (leafs == 0) continue;
			if (cur == level)
			{
				int rowspan = c.Columns.Count > 0 ? 1 : depth - level;
				var dc = c as GridViewDataColumn;
				string inner = Dx.H(c.HeaderText);
				var cmd = c as GridViewCommandColumn;
				if (cmd != null && cmd.ShowNewButtonInHeader && SettingsDataSecurity.AllowInsert) inner = Cmd("ADDNEW", SettingsText.CommandNew ?? "New", "AddNewRow()");
				else if (dc != null && SettingsBehavior.AllowSort && dc.FieldName.Length > 0) inner = "<a href=\"javascript:void(0)\" onclick=\"__doPostBack('" + UniqueID + "','SORT|" + Dx.Attr(dc.FieldName).Replace("'", "\\'") + "')\">" + inner + "</a>";
				w.Write("<th" + (leafs > 1 ? " colspan=\"" + leafs + "\"" : "") + (rowspan > 1 ? " rowspan=\"" + rowspan + "\"" : "") + (c.Width.IsEmpty ? "" : " style=\"width:" + c.Width + "\"") + ">" + inner + "</th>");
			}
			else if (c.Columns.Count > 0) RenderHeaderLevel(w, c.Columns, cur + 1, level, depth);
		}
	}
	string Cmd(string arg, string text, string js) { return "<a href=\"javascript:void(0)\" class=\"dxgv-cmd\" data-cmd=\"" + arg + "\" onclick=\"return dx.o('" + ClientID + "')." + js + "\">" + Dx.H(text) + "</a> "; }
	void RenderGroupRow(HtmlTextWriter w, int vi, VRow vr, int colCount)
	{
		string value = vr.GroupColumn == null ? Dx.H(Dx.Inv(vr.GroupValue)) : Dx.H(DisplayText(vr.GroupColumn, vi, vr.GroupRows[0]));
		var sums = GroupSummary.Where(s => s.Visible).Select(s => SummaryText(s, GetGroupSummaryValue(vi, s), true, vi)).ToList();
		w.Write("<tr class=\"dxgv-group\" data-vi=\"" + vi + "\"><td colspan=\"" + colCount + "\" style=\"padding-inline-start:" + (vr.Level * 16 + 4) + "px\">");
		w.Write("<a href=\"javascript:void(0)\" onclick=\"__doPostBack('" + UniqueID + "','GROUP|" + vi + "')\">" + (vr.Expanded ? "&#9660;" : "&#9654;") + "</a> ");
		w.Write((vr.GroupColumn == null ? "" : Dx.H(vr.GroupColumn.HeaderText) + ": ") + value + " (" + vr.GroupRows.Count + ")" + (sums.Count > 0 ? " " + string.Join(", ", sums) : ""));
		w.Write("</td></tr>");
	}
	string RowStyle(DataRow r, int vi, object key, TableRow tr)
	{
		var sb = new StringBuilder();
		foreach (var f in FormatConditions.OfType<GridViewFormatConditionHighlight>().Where(f => f.Enabled && f.ApplyToRow))
			if (Matches(f, r)) sb.Append(f.Css);
		if (tr != null) sb.Append(Dx.Css(tr.ControlStyle)).Append(tr.Style.Value);
		return sb.ToString();
	}
	static bool Matches(GridViewFormatConditionHighlight f, DataRow r)
	{
		if (f.Expression.Length == 0) return true;
		// The condition's Expression is evaluated with DataTable.Select syntax rather than the
		// DevExpress criteria language. An expression that syntax cannot parse makes the condition
		// simply not match.
		try { return r.Table.Select(f.Expression).Contains(r); } catch (Exception) { return false; }
	}
	void RenderDataRow(HtmlTextWriter w, int vi, DataRow r, List<GridViewColumn> leaves, bool detail)
	{
		object key = KeyOf(r);
		TableRow tr = null;
		if (HtmlRowPrepared != null) { tr = new TableRow(); HtmlRowPrepared(this, new ASPxGridViewTableRowEventArgs(GridViewRowType.Data, vi, key, r, tr)); }
		bool deletedPending = IsBatch && PendingDeleted(vi);
		string style = RowStyle(r, vi, key, tr) + (deletedPending ? "text-decoration:line-through;opacity:.5;" : "");
		w.Write("<tr class=\"dxgv-row" + (vi == FocusedRowIndex && SettingsBehavior.AllowFocusedRow ? " dxgv-focused" : "") + (tr != null && tr.CssClass.Length > 0 ? " " + tr.CssClass : "") +
			"\" data-vi=\"" + vi + "\" data-key=\"" + Dx.Attr(KeyString(key)) + "\" data-v=\"" + Dx.Attr(RowDataJson(r)) + "\"" + (style.Length > 0 ? " style=\"" + Dx.Attr(style) + "\"" : "") + ">");
		if (detail)
		{
			var be = new ASPxGridViewDetailRowButtonEventArgs(vi, key, DetailRows.IsVisible(vi));
			DetailRowGetButtonVisibility?.Invoke(this, be);
			bool show = be.ButtonState != GridViewDetailRowButtonState.Hidden && SettingsDetail.ShowDetailButtons;
			w.Write("<td class=\"dxgv-detailbtn\">" + (show ? "<a href=\"javascript:void(0)\" onclick=\"__doPostBack('" + UniqueID + "','DETAIL|" + vi + "')\">" + (be.IsExpanded ? "&#8722;" : "+") + "</a>" : "") + "</td>");
		}
		if (IsBatch) w.Write("<input type=\"hidden\" name=\"" + BatchPrefixName("K" + vi) + "\" value=\"" + Dx.Attr(KeyString(key)) + "\" />" + (deletedPending ? "<input type=\"hidden\" name=\"" + BatchPrefixName("D" + vi) + "\" value=\"1\" />" : ""));
		var editable = IsBatch ? EditableColumns.ToList() : null;
		for (int i = 0; i < leaves.Count; i++)
		{
			var c = leaves[i];
			var cmd = c as GridViewCommandColumn;
			if (cmd != null) { w.Write("<td class=\"dxgv-cmdcell\">" + CommandLinks(cmd, vi) + "</td>"); continue; }
			var dc = c as GridViewDataColumn;
			if (dc == null) { w.Write("<td></td>"); continue; }
			if (IsBatch && editable.Contains(dc)) { RenderBatchCell(w, dc, "B" + vi, vi, r, null, "td"); continue; }
			var cont = ChildById("c" + vi + "_" + i);
			object value = r.Table.Columns.Contains(dc.FieldName) ? r[dc.FieldName] : null;
			TableCell cell = null;
			// Only the prepared cell's ControlStyle and a non-empty Text reach the output, and the
			// Text is written unencoded. Its CSS class, attributes and child controls are dropped,
			// while DevExpress renders the cell object itself.
			if (HtmlDataCellPrepared != null) { cell = new TableCell(); HtmlDataCellPrepared(this, new ASPxGridViewTableDataCellEventArgs(dc, vi, key, r, value, cell)); }
			var sb = new StringBuilder();
			foreach (var f in FormatConditions.OfType<GridViewFormatConditionHighlight>().Where(f => f.Enabled && !f.ApplyToRow && f.FieldName == dc.FieldName))
				if (Matches(f, r)) sb.Append(f.Css);
			if (cell != null) sb.Append(Dx.Css(cell.ControlStyle));
			w.Write("<td" + (sb.Length > 0 ? " style=\"" + Dx.Attr(sb.ToString()) + "\"" : "") + ">");
			if (cont != null) cont.RenderControl(w);
			else if (cell != null && cell.Text.Length > 0) w.Write(cell.Text);
			else
			{
				bool enc; string text = DisplayText(dc, vi, r, out enc);
				var icon = FormatConditions.OfType<GridViewFormatConditionIconSet>().FirstOrDefault(f => f.Enabled && f.FieldName == dc.FieldName);
				// An icon-set condition here only draws a green up arrow for a positive value or a
				// red down arrow for a negative one, and nothing for zero or non-numeric text.
				// DevExpress picks the icon from the condition's chosen icon set and its ranges.
				if (icon != null) { decimal d; if (decimal.TryParse(Dx.Inv(value), NumberStyles.Float, Dx.IC, out d) && d != 0) w.Write(d > 0 ? "<span style=\"color:green\">&#9650;</span> " : "<span style=\"color:red\">&#9660;</span> "); }
				w.Write(enc ? Dx.H(text) : text);
			}
			w.Write("</td>");
		}
		w.Write("</tr>");
	}
	string CommandLinks(GridViewCommandColumn cmd, int vi)
	{
		var sb = new StringBuilder();
		if (IsBatch)
		{
			if (cmd.ShowDeleteButton && SettingsDataSecurity.AllowDelete) sb.Append(Cmd("DELETEROW|" + vi, SettingsText.CommandDelete ?? "Delete", "DeleteRow(" + vi + ")"));
			return sb.ToString();
		}
		if (cmd.ShowNewButton && SettingsDataSecurity.AllowInsert) sb.Append(Cmd("ADDNEW", SettingsText.CommandNew ?? "New", "AddNewRow()"));
		if (cmd.ShowEditButton && SettingsDataSecurity.AllowEdit) sb.Append(Cmd("STARTEDIT|" + vi, SettingsText.CommandEdit ?? "Edit", "StartEditRow(" + vi + ")"));
		if (cmd.ShowDeleteButton && SettingsDataSecurity.AllowDelete) sb.Append(Cmd("DELETEROW|" + vi, SettingsText.CommandDelete ?? "Delete", "DeleteRow(" + vi + ")"));
		return sb.ToString();
	}
	void RenderEditRow(HtmlTextWriter w, int vi, DataRow r, List<GridViewColumn> leaves, bool detail, int colCount)
	{
		string err = RowError;
		if (SettingsEditing.Mode == GridViewEditingMode.Inline)
		{
			w.Write("<tr class=\"dxgv-editrow\" data-vi=\"" + vi + "\">" + (detail ? "<td></td>" : ""));
			foreach (var c in leaves)
			{
				var dc = c as GridViewDataColumn;
				Control ed;
				if (c is GridViewCommandColumn) w.Write("<td class=\"dxgv-cmdcell\">" + Cmd("UPDATEEDIT", SettingsText.CommandUpdate ?? "Update", "UpdateEdit()") + Cmd("CANCELEDIT", SettingsText.CommandCancel ?? "Cancel", "CancelEdit()") + "</td>");
				else if (dc != null && Editors.TryGetValue(dc, out ed)) { w.Write("<td>"); ed.RenderControl(w); RenderError(w, dc); w.Write("</td>"); }
				else w.Write("<td>" + (r != null && dc != null ? Dx.H(DisplayText(dc, vi, r)) : "") + "</td>");
			}
			w.Write("</tr>");
			if (err != null) w.Write("<tr class=\"dxgv-error\"><td colspan=\"" + colCount + "\" style=\"color:red\">" + Dx.H(err) + "</td></tr>");
			return;
		}
		if (r != null && SettingsEditing.Mode != GridViewEditingMode.EditForm) RenderDataRow(w, vi, r, leaves, detail);
		bool popup = SettingsEditing.Mode == GridViewEditingMode.PopupEditForm;
		w.Write("<tr class=\"dxgv-editform\" data-vi=\"" + vi + "\"><td colspan=\"" + colCount + "\">");
		if (popup) w.Write("<div class=\"dxgv-popup\" style=\"position:fixed;inset:0;background:rgba(0,0,0,.3);z-index:1000\"><div style=\"position:absolute;top:10%;left:50%;transform:translateX(-50%);background:#fff;padding:10px;border:1px solid #888\">");
		w.Write("<table class=\"dxgv-form\">");
		int cols = Math.Max(1, SettingsEditing.EditFormColumnCount > 0 ? SettingsEditing.EditFormColumnCount : 2), n = 0;
		foreach (var kv in Editors)
		{
			if (n % cols == 0) w.Write("<tr>");
			w.Write("<td class=\"dxgv-formcap\">" + Dx.H(kv.Key.HeaderText) + ":</td><td>");
			kv.Value.RenderControl(w);
			RenderError(w, kv.Key);
			w.Write("</td>");
			if (++n % cols == 0) w.Write("</tr>");
		}
		if (n % cols != 0) w.Write("</tr>");
		w.Write("</table>");
		if (err != null) w.Write("<div class=\"dxgv-error\" style=\"color:red\">" + Dx.H(err) + "</div>");
		w.Write("<div class=\"dxgv-formbtns\">" + Cmd("UPDATEEDIT", SettingsText.CommandUpdate ?? "Update", "UpdateEdit()") + Cmd("CANCELEDIT", SettingsText.CommandCancel ?? "Cancel", "CancelEdit()") + "</div>");
		if (popup) w.Write("</div></div>");
		w.Write("</td></tr>");
	}
	void RenderError(HtmlTextWriter w, GridViewColumn c) { string e = EditError(c); if (e != null) w.Write("<span class=\"dxgv-celler\" style=\"color:red\">" + Dx.H(e) + "</span>"); }
	void RenderFooter(HtmlTextWriter w, List<GridViewColumn> leaves, bool detail)
	{
		w.Write("<tfoot><tr class=\"dxgv-footer\">" + (detail ? "<td></td>" : ""));
		for (int i = 0; i < leaves.Count; i++)
		{
			var c = leaves[i];
			var dc = c as GridViewDataColumn;
			w.Write("<td>");
			var f = ChildById("f" + i);
			if (f != null) f.RenderControl(w);
			else
			{
				var items = TotalSummary.Where(s => s.Visible && (s.ShowInColumn.Length > 0 ? s.ShowInColumn == c.Name || (dc != null && s.ShowInColumn == dc.FieldName) || s.ShowInColumn == c.Caption : dc != null && s.FieldName == dc.FieldName)).ToList();
				w.Write(string.Join("<br/>", items.Select(s => SummaryText(s, GetTotalSummaryValue(s), false, -1))));
			}
			w.Write("</td>");
		}
		w.Write("</tr></tfoot>");
	}
	void RenderPendingNewRows(HtmlTextWriter w, List<GridViewColumn> leaves, bool detail)
	{
		foreach (int k in PendingNewRows)
		{
			w.Write("<tr class=\"dxgv-row dxgv-newrow\" data-vi=\"" + (-(k + 1)) + "\">" + (detail ? "<td></td>" : ""));
			var editable = EditableColumns.ToList();
			foreach (var c in leaves)
			{
				var dc = c as GridViewDataColumn;
				if (dc != null && editable.Contains(dc)) RenderBatchCell(w, dc, "N" + k, -(k + 1), null, PendingNewValue(k, dc), "td");
				else if (c is GridViewCommandColumn) w.Write("<td class=\"dxgv-cmdcell\">" + Cmd("", SettingsText.CommandDelete ?? "Delete", "DeleteRow(" + (-(k + 1)) + ")") + "</td>");
				else w.Write("<td></td>");
			}
			w.Write("</tr>");
		}
	}
	/// <summary>Batch mode: the template of a new row (values from InitNewRow), the shared editors and the new-row counter.</summary>
	void RenderBatchTemplate(HtmlTextWriter w, List<GridViewColumn> leaves, bool detail)
	{
		var defaults = BatchNewDefaults();
		var editable = EditableColumns.ToList();
		w.Write("<table style=\"display:none\"><tbody><tr class=\"dxgv-row dxgv-newrow dxgv-newtpl\">" + (detail ? "<td></td>" : ""));
		foreach (var c in leaves)
		{
			var dc = c as GridViewDataColumn;
			if (dc != null && editable.Contains(dc)) RenderBatchCell(w, dc, "N#", 0, null, defaults[dc.FieldName], "td");
			else if (c is GridViewCommandColumn) w.Write("<td class=\"dxgv-cmdcell\">" + Cmd("", SettingsText.CommandDelete ?? "Delete", "DeleteRow(this)") + "</td>");
			else w.Write("<td></td>");
		}
		w.Write("</tr></tbody></table>");
		RenderBatchEditors(w);
		string err = CellError("");
		if (err != null) w.Write("<div class=\"dxgv-error\" style=\"color:red\">" + Dx.H(err) + "</div>");
	}
}

public class VerticalGridTextRow : GridViewDataTextColumn { }
public class VerticalGridSpinEditRow : GridViewDataSpinEditColumn { }
public class VerticalGridDateRow : GridViewDataDateColumn { }
public class VerticalGridCheckRow : GridViewDataCheckColumn { }
public class VerticalGridComboBoxRow : GridViewDataComboBoxColumn { }
public class VerticalGridRowCollection : GridViewColumnCollection { }

/// <summary>Vertical grid: records are columns, fields are rows. Same postbacks and batch fields as the grid
/// (a record's visible index is its index); RecordUpdating/RecordInserting/RecordDeleting/BatchUpdate are raised.</summary>
public class ASPxVerticalGrid : ASPxGridBase
{
	readonly VerticalGridRowCollection rows = new VerticalGridRowCollection();
	public ASPxVerticalGrid() { rows.OnAdd = c => c.SetGrid(this); }
	protected override string ClientType { get => "GridView"; }
	public new VerticalGridRowCollection Rows { get => rows; }
	internal override GridViewColumnCollection ColumnList { get => rows; }
	internal override GridViewColumn CreateAutoColumn(string field) { return new VerticalGridTextRow { FieldName = field }; }
	public event ASPxDataInsertingEventHandler RecordInserting { add => RowInserting += value; remove => RowInserting -= value; }
	public event ASPxDataUpdatingEventHandler RecordUpdating { add => RowUpdating += value; remove => RowUpdating -= value; }
	public event ASPxDataDeletingEventHandler RecordDeleting { add => RowDeleting += value; remove => RowDeleting -= value; }
	public event ASPxDataValidationEventHandler RecordValidating { add => RowValidating += value; remove => RowValidating -= value; }

	internal override void RenderGrid(HtmlTextWriter w)
	{
		RenderFocusField(w);
		RenderToolbars(w);
		var recs = Enumerable.Range(VisibleStartIndex, PageEnd - VisibleStartIndex).Where(i => !base.Rows[i].IsGroup).ToList();
		var editable = IsBatch ? EditableColumns.ToList() : new List<GridViewDataColumn>();
		w.Write("<table class=\"dxvg-table\" style=\"border-collapse:collapse\" border=\"1\">");
		if (IsBatch)
		{
			w.Write("<tr style=\"display:none\"><th></th>");
			foreach (int vi in recs) w.Write("<td><input type=\"hidden\" name=\"" + BatchPrefixName("K" + vi) + "\" value=\"" + Dx.Attr(KeyString(KeyOf(DataRowAt(vi)))) + "\" /></td>");
			w.Write("</tr>");
		}
		foreach (var row in Leaves.OfType<GridViewDataColumn>())
		{
			w.Write("<tr class=\"dxvg-row\"><th style=\"text-align:start\">" + Dx.H(row.HeaderText) + "</th>");
			foreach (int vi in recs)
			{
				var r = DataRowAt(vi);
				if (editable.Contains(row)) { w.Write("<td data-vi=\"" + vi + "\">"); RenderBatchCell(w, row, "B" + vi, vi, r, null, "span"); w.Write("</td>"); }
				else w.Write("<td data-vi=\"" + vi + "\">" + Dx.H(DisplayText(row, vi, r)) + "</td>");
			}
			w.Write("</tr>");
		}
		w.Write("</table>");
		if (IsBatch) RenderBatchEditors(w);
		RenderPager(w);
	}
}
}
