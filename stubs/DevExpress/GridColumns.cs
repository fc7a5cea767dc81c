// Stand-in for the DevExpress.Web grid building blocks: columns (data, band, command and the typed
// column kinds), editor properties, summaries, toolbars, format conditions, settings objects,
// templates and their containers (used by ASPxGridView and ASPxVerticalGrid).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
/// <summary>
/// Column, editor-settings, summary, toolbar, format-condition and grid-settings classes, plus the
/// template containers that expose the current row to templates. Editor property objects build an
/// editor control and turn a cell value into display text; the combo box version fills a
/// value-to-text lookup from its items and its bound data source once, and keeps it until
/// ResetLookup clears it. Columns nest through their Columns collection, and each child gets the
/// parent column and the owning grid when it is added. The string indexer of the column collection
/// matches by Name first, then FieldName, then Caption, and searches nested columns before moving
/// on to the next sibling. Template containers serve Eval only when the data item is a DataRowView.
/// </summary>
public enum ColumnSortOrder { None, Ascending, Descending }
public enum GridViewEditingMode { Inline, EditForm, EditFormAndDisplayRow, PopupEditForm, Batch }
public enum GridViewNewItemRowPosition { Top, Bottom }
public enum GridViewPagerMode { ShowPager, ShowAllRecords, EndlessPaging }
public enum GridViewDetailRowButtonState { Default, Visible, Hidden }
public enum GridViewRowType { Data, Group, Detail, InlineEdit, EditForm, EditingErrorRow, Footer, GroupFooter, EmptyDataRow, Header, Filter, PreviewRow, Title }
public enum GridViewToolbarCommand { Custom, New, Edit, Delete, Refresh, Update, Cancel, ExportToPdf, ExportToXls, ExportToXlsx, ExportToCsv, ExportToDocx, ExportToRtf, ShowFilterRow, ShowSearchPanel, ShowGroupPanel, ShowCustomizationWindow, ClearFilter, ClearSorting, ClearGrouping, ExpandAll, CollapseAll }
public enum GridConditionHighlightFormat { Custom, LightRedFillWithDarkRedText, LightRedFill, LightGreenFill, GreenFillWithDarkGreenText, YellowFillWithDarkYellowText, RedText, GreenText, BoldText, ItalicText, StrikethroughText, RedFill, GreenFill }
public enum GridConditionIconSetFormat { PositiveNegativeArrowsColored, PositiveNegativeArrows, PositiveNegativeTriangles, Arrows3Colored, Arrows3, Flags3, Stars3, TrafficLights3 }

// ---------- editor properties (PropertiesTextEdit, PropertiesComboBox, ...) ----------

public abstract class EditPropertiesBase : SettingsBase
{
	public string DisplayFormatString { get; set; }
	public bool DisplayFormatInEditMode { get; set; }
	public string NullText { get; set; }
	public string ClientInstanceName { get; set; }
	public bool EncodeHtml { get; set; }
	public EditClientSideEvents ClientSideEvents { get; } = new EditClientSideEvents();
	public ValidationSettings ValidationSettings { get; } = new ValidationSettings();
	public PropertiesBag Style { get; } = new PropertiesBag();
	internal abstract ASPxEditBase CreateEditor();
	internal virtual void Setup(ASPxEditBase e)
	{
		var edit = e as ASPxEdit;
		if (edit != null) edit.NullText = NullText;
		var te = e as ASPxTextEdit;
		if (te != null && DisplayFormatInEditMode) te.DisplayFormatString = DisplayFormatString;
		foreach (var kv in ClientSideEvents.Attributes) e.ClientSideEvents.SetAttribute(kv.Key, kv.Value);
		if (!string.IsNullOrEmpty(ClientInstanceName)) e.ClientInstanceName = ClientInstanceName;
	}
	internal virtual string DisplayText(object value) { return Dx.Format(value, DisplayFormatString); }
	internal virtual Type DefaultValueType { get => typeof(string); }
}
public class TextBoxProperties : EditPropertiesBase
{
	public int MaxLength { get; set; }
	public bool Password { get; set; }
	internal override ASPxEditBase CreateEditor() { return new ASPxTextBox { MaxLength = MaxLength, Password = Password }; }
}
public class MemoProperties : EditPropertiesBase
{
	public int Rows { get; set; }
	internal override ASPxEditBase CreateEditor() { return new ASPxMemo { Rows = Rows }; }
}
public class SpinEditProperties : EditPropertiesBase
{
	public SpinEditNumberType NumberType { get; set; }
	public int DecimalPlaces { get; set; }
	public decimal MinValue { get; set; }
	public decimal MaxValue { get; set; }
	public decimal Increment { get; set; }
	public bool AllowNull { get; set; }
	/// <summary>
	/// Increment and AllowNull are not passed to the editor, so they have no effect in this stub.
	/// In DevExpress, they set the spin step and whether the editor may hold an empty value.
	/// </summary>
	internal override ASPxEditBase CreateEditor() { return new ASPxSpinEdit { NumberType = NumberType, DecimalPlaces = DecimalPlaces, MinValue = MinValue, MaxValue = MaxValue }; }
	internal override Type DefaultValueType { get => typeof(decimal); }
}
public class DateEditProperties : EditPropertiesBase
{
	public EditFormat EditFormat { get; set; }
	public string EditFormatString { get; set; }
	/// <summary>
	/// EditFormatString is not passed to the editor, so it has no effect in this stub. In
	/// DevExpress, it sets the custom format used while editing when EditFormat is Custom.
	/// </summary>
	internal override ASPxEditBase CreateEditor() { return new ASPxDateEdit { EditFormat = EditFormat }; }
	internal override string DisplayText(object value) { return string.IsNullOrEmpty(DisplayFormatString) ? Dx.Inv(value) : Dx.Format(value, DisplayFormatString); }
	internal override Type DefaultValueType { get => typeof(DateTime); }
}
public class CheckBoxProperties : EditPropertiesBase
{
	public object ValueChecked { get; set; }
	public object ValueUnchecked { get; set; }
	[TypeConverter(typeof(TypeNameConverter))] public Type ValueType { get; set; }
	public string DisplayTextChecked { get; set; }
	public string DisplayTextUnchecked { get; set; }
	internal override ASPxEditBase CreateEditor() { return new ASPxCheckBox { ValueChecked = ValueChecked, ValueUnchecked = ValueUnchecked, ValueType = ValueType }; }
	internal bool IsChecked(object v)
	{
		if (v == null || v is DBNull) return false;
		if (ValueChecked != null) return Dx.Inv(v) == Dx.Inv(ValueChecked) || Dx.Inv(v) == Dx.Inv(Dx.To(ValueChecked, v.GetType()));
		object b = Dx.To(v, typeof(bool));
		if (b is bool) return (bool)b;
		decimal d; return decimal.TryParse(Dx.Inv(v), NumberStyles.Float, Dx.IC, out d) && d != 0;
	}
	internal object ValueOf(bool chk)
	{
		if (ValueChecked == null && ValueUnchecked == null) return Dx.To(chk, ValueType ?? typeof(bool));
		return Dx.To(chk ? ValueChecked : ValueUnchecked, ValueType);
	}
	internal override string DisplayText(object value)
	{
		bool c = IsChecked(value);
		return c ? (DisplayTextChecked ?? "\u2611") : (DisplayTextUnchecked ?? "\u2610");
	}
	internal override Type DefaultValueType { get => ValueType ?? typeof(bool); }
}
/// <summary>Combo box column settings; the items (DataSourceID/DataSource or Items) also give the display text.</summary>
public class ComboBoxProperties : EditPropertiesBase
{
	readonly ListEditItemCollection items = new ListEditItemCollection();
	readonly ListBoxColumnCollection columns = new ListBoxColumnCollection();
	public ListEditItemCollection Items { get => items; }
	public ListBoxColumnCollection Columns { get => columns; }
	public object DataSource { get; set; }
	public string DataSourceID { get; set; }
	public string TextField { get; set; }
	public string ValueField { get; set; }
	public string TextFormatString { get; set; }
	[TypeConverter(typeof(TypeNameConverter))] public Type ValueType { get; set; }
	public DropDownStyle DropDownStyle { get; set; }
	public bool EnableCallbackMode { get; set; }
	public int CallbackPageSize { get; set; }
	public event ListEditItemsRequestedByFilterConditionEventHandler ItemsRequestedByFilterCondition;
	public event ListEditItemRequestedByValueEventHandler ItemRequestedByValue;
	internal Control Owner;
	ListEditItemCollection lookup;
	internal override ASPxEditBase CreateEditor()
	{
		// EnableCallbackMode and CallbackPageSize are not passed on, so the editor always holds
		// its full item list in this stub. In DevExpress, they make the combo box load its items
		// from the server in pages of CallbackPageSize items.
		var c = new ASPxComboBox { DataSource = DataSource, DataSourceID = DataSourceID, TextField = TextField, ValueField = ValueField, ValueType = ValueType, DropDownStyle = DropDownStyle, TextFormatString = TextFormatString };
		foreach (var i in items) c.Items.Add(new ListEditItem(i.Text, Dx.To(i.Value, ValueType)));
		foreach (var col in columns) c.Columns.Add(new ListBoxColumn(col.FieldName, col.Caption));
		if (ItemsRequestedByFilterCondition != null) c.ItemsRequestedByFilterCondition += (s, e) => ItemsRequestedByFilterCondition(s, e);
		if (ItemRequestedByValue != null) c.ItemRequestedByValue += (s, e) => ItemRequestedByValue(s, e);
		return c;
	}
	/// <summary>Items used to show the text of a value (bound once per request).</summary>
	internal ListEditItemCollection Lookup
	{
		get
		{
			if (lookup != null) return lookup;
			lookup = new ListEditItemCollection();
			foreach (var i in items) lookup.Add(new ListEditItem(i.Text, i.Value));
			if ((DataSource != null || !string.IsNullOrEmpty(DataSourceID)) && Owner != null && Owner.Page != null)
			{
				var c = (ASPxComboBox)CreateEditor();
				c.ID = "lookup";
				Owner.Controls.Add(c);
				try { c.DataBindItems(); foreach (var i in c.Items) lookup.Add(i); }
				catch (Exception) { }
				finally { Owner.Controls.Remove(c); }
			}
			return lookup;
		}
	}
	internal void ResetLookup() { lookup = null; }
	internal override string DisplayText(object value)
	{
		if (value == null || value is DBNull) return "";
		var it = Lookup.FindByValue(value);
		return it != null ? it.Text : Dx.Format(value, DisplayFormatString);
	}
	internal override Type DefaultValueType { get => ValueType; }
}

// ---------- columns ----------

[ParseChildren(true)]
public class GridViewColumn : CollectionItem, INamedItem
{
	readonly GridViewColumnCollection columns;
	public GridViewColumn() { columns = new GridViewColumnCollection(); columns.OnAdd = c => { c.ParentColumn = this; c.Grid = Grid; }; }
	public string Name { get => Get("Name", ""); set => Set("Name", value); }
	public string Caption { get => Get("Caption", ""); set => Set("Caption", value); }
	public bool Visible { get => Get("Visible", true); set { if (value == Visible) return; Set("Visible", value); if (grid != null) grid.ColumnsChanged(); } }
	public int VisibleIndex { get => Get("VisibleIndex", -1); set => Set("VisibleIndex", value); }
	public Unit Width { get => Get("Width", Unit.Empty); set => Set("Width", value); }
	public string ToolTip { get; set; }
	/// <summary>Child columns (band columns; other kinds ignore them).</summary>
	public GridViewColumnCollection Columns { get => columns; }
	public PropertiesBag HeaderStyle { get; } = new PropertiesBag();
	public PropertiesBag CellStyle { get; } = new PropertiesBag();
	public PropertiesBag FooterCellStyle { get; } = new PropertiesBag();
	[TemplateContainer(typeof(GridViewFooterCellTemplateContainer))] public ITemplate FooterTemplate { get; set; }
	public GridViewColumn ParentColumn { get; internal set; }
	public ASPxGridView Grid { get => grid as ASPxGridView; internal set => SetGrid(value); }
	internal ASPxGridBase grid;
	internal void SetGrid(ASPxGridBase g) { grid = g; foreach (var c in columns) c.SetGrid(g); }
	public int Index { get; internal set; }
	internal override IEnumerable<CollectionItem> ChildItems { get => columns; }
	internal virtual string HeaderText { get => Caption.Length > 0 ? Caption : Name; }
	public override string ToString() { return HeaderText; }
}

public class GridViewBandColumn : GridViewColumn
{
	public GridViewBandColumn() { }
	public GridViewBandColumn(string caption) { Caption = caption; }
}

public class GridViewDataColumn : GridViewColumn
{
	public GridViewDataColumn() { }
	public GridViewDataColumn(string fieldName) { FieldName = fieldName; }
	public GridViewDataColumn(string fieldName, string caption) { FieldName = fieldName; Caption = caption; }
	public string FieldName { get => Get("FieldName", ""); set => Set("FieldName", value); }
	public bool ReadOnly { get => Get("ReadOnly", false); set => Set("ReadOnly", value); }
	public int GroupIndex { get => Get("GroupIndex", -1); set => Set("GroupIndex", value); }
	public int SortIndex { get => Get("SortIndex", -1); set => Set("SortIndex", value); }
	public ColumnSortOrder SortOrder { get => Get("SortOrder", ColumnSortOrder.None); set => Set("SortOrder", value); }
	[TemplateContainer(typeof(GridViewDataItemTemplateContainer))] public ITemplate DataItemTemplate { get; set; }
	[TemplateContainer(typeof(GridViewEditItemTemplateContainer))] public ITemplate EditItemTemplate { get; set; }
	public PropertiesBag Settings { get; } = new PropertiesBag();
	public PropertiesBag EditFormSettings { get; } = new PropertiesBag();
	public PropertiesBag EditCellStyle { get; } = new PropertiesBag();
	TextBoxProperties defaultProperties;
	public virtual EditPropertiesBase PropertiesEdit { get => defaultProperties ?? (defaultProperties = new TextBoxProperties()); }
	internal override string HeaderText { get => Caption.Length > 0 ? Caption : Name.Length > 0 ? Name : FieldName; }
	internal bool EditFormVisible { get => !string.Equals(EditFormSettings.GetAttribute("Visible"), "False", StringComparison.OrdinalIgnoreCase); }
}
public class GridViewDataTextColumn : GridViewDataColumn
{
	readonly TextBoxProperties p = new TextBoxProperties();
	public TextBoxProperties PropertiesTextEdit { get => p; }
	public override EditPropertiesBase PropertiesEdit { get => p; }
}
public class GridViewDataSpinEditColumn : GridViewDataColumn
{
	readonly SpinEditProperties p = new SpinEditProperties();
	public SpinEditProperties PropertiesSpinEdit { get => p; }
	public override EditPropertiesBase PropertiesEdit { get => p; }
}
public class GridViewDataDateColumn : GridViewDataColumn
{
	readonly DateEditProperties p = new DateEditProperties();
	public DateEditProperties PropertiesDateEdit { get => p; }
	public override EditPropertiesBase PropertiesEdit { get => p; }
}
public class GridViewDataCheckColumn : GridViewDataColumn
{
	readonly CheckBoxProperties p = new CheckBoxProperties();
	public CheckBoxProperties PropertiesCheckEdit { get => p; }
	public override EditPropertiesBase PropertiesEdit { get => p; }
}
public class GridViewDataComboBoxColumn : GridViewDataColumn
{
	readonly ComboBoxProperties p = new ComboBoxProperties();
	public ComboBoxProperties PropertiesComboBox { get => p; }
	public override EditPropertiesBase PropertiesEdit { get => p; }
}
/// <summary>Command column: New/Edit/Delete/Update/Cancel links post back grid commands.</summary>
public class GridViewCommandColumn : GridViewColumn
{
	public bool ShowNewButton { get; set; }
	public bool ShowNewButtonInHeader { get; set; }
	public bool ShowEditButton { get; set; }
	public bool ShowDeleteButton { get; set; }
}

/// <summary>Columns; the string indexer finds by Name, then FieldName, then Caption, searching band children too.</summary>
public class GridViewColumnCollection : ItemList<GridViewColumn>
{
	public GridViewColumn this[string name]
	{
		get
		{
			if (string.IsNullOrEmpty(name)) return null;
			return Find(this, c => c.Name == name) ?? Find(this, c => c is GridViewDataColumn && ((GridViewDataColumn)c).FieldName == name) ?? Find(this, c => c.Caption == name);
		}
	}
	static GridViewColumn Find(IEnumerable<GridViewColumn> list, Func<GridViewColumn, bool> m)
	{
		foreach (var c in list) { if (m(c)) return c; var f = Find(c.Columns, m); if (f != null) return f; }
		return null;
	}
	public void AddRange(params GridViewColumn[] columns) { foreach (var c in columns) Add(c); }
}

// ---------- summaries ----------

public class ASPxSummaryItem : CollectionItem
{
	public ASPxSummaryItem() { }
	public ASPxSummaryItem(string fieldName, DevExpress.Data.SummaryItemType summaryType) { FieldName = fieldName; SummaryType = summaryType; }
	public string FieldName { get => Get("FieldName", ""); set => Set("FieldName", value); }
	public DevExpress.Data.SummaryItemType SummaryType { get => Get("SummaryType", DevExpress.Data.SummaryItemType.None); set => Set("SummaryType", value); }
	public string DisplayFormat { get => Get("DisplayFormat", ""); set => Set("DisplayFormat", value); }
	public string ValueDisplayFormat { get => Get("ValueDisplayFormat", ""); set => Set("ValueDisplayFormat", value); }
	public string ShowInColumn { get => Get("ShowInColumn", ""); set => Set("ShowInColumn", value); }
	public string ShowInGroupFooterColumn { get => Get("ShowInGroupFooterColumn", ""); set => Set("ShowInGroupFooterColumn", value); }
	public string Tag { get => Get("Tag", ""); set => Set("Tag", value); }
	public bool Visible { get => Get("Visible", true); set => Set("Visible", value); }
	internal string Format(object value)
	{
		string fmt = DisplayFormat.Length > 0 ? DisplayFormat : ValueDisplayFormat.Length > 0 ? "{0:" + ValueDisplayFormat + "}" : null;
		if (fmt == null)
		{
			string label = SummaryType == DevExpress.Data.SummaryItemType.Custom ? "" : SummaryType == DevExpress.Data.SummaryItemType.Average ? "Avg=" : SummaryType + "=";
			return label + Dx.Format(value, null);
		}
		try { return string.Format(CultureInfo.CurrentCulture, fmt, value); } catch (FormatException) { return Dx.Format(value, null); }
	}
}
public class ASPxSummaryItemCollection : ItemList<ASPxSummaryItem>
{
	public ASPxSummaryItem Add(DevExpress.Data.SummaryItemType type, string fieldName) { var i = new ASPxSummaryItem(fieldName, type); Add(i); return i; }
}

// ---------- toolbars ----------

public class GridViewToolbarItem : MenuItem
{
	public GridViewToolbarItem() { }
	public GridViewToolbarItem(string text) : base(text) { }
	public GridViewToolbarItem(string text, string name) : base(text, name) { }
	public GridViewToolbarItem(GridViewToolbarCommand command) { Command = command; }
	public GridViewToolbarCommand Command { get => Get("Command", GridViewToolbarCommand.Custom); set => Set("Command", value); }
	internal string DisplayText { get => Text.Length > 0 ? Text : Command == GridViewToolbarCommand.Custom ? Name : Command.ToString(); }
}
public class GridViewToolbarItemCollection : ItemList<GridViewToolbarItem>
{
	/// <summary>Finds an item by Name, also among nested items.</summary>
	public new GridViewToolbarItem FindByName(string name)
	{
		foreach (var i in this)
		{
			if (i.Name == name) return i;
			var f = ASPxMenuBase.All(i.Items).FirstOrDefault(c => c.Name == name) as GridViewToolbarItem;
			if (f != null) return f;
		}
		return null;
	}
	public GridViewToolbarItem Add(GridViewToolbarCommand command) { var i = new GridViewToolbarItem(command); Add(i); return i; }
}
public class GridViewToolbar : CollectionItem, INamedItem
{
	readonly GridViewToolbarItemCollection items = new GridViewToolbarItemCollection();
	public string Name { get => Get("Name", ""); set => Set("Name", value); }
	public bool Visible { get => Get("Visible", true); set => Set("Visible", value); }
	public string Position { get; set; }
	public GridViewToolbarItemCollection Items { get => items; }
	public PropertiesBag SettingsAdaptivity { get; } = new PropertiesBag();
	internal override IEnumerable<CollectionItem> ChildItems { get => items; }
}
public class GridViewToolbarCollection : ItemList<GridViewToolbar> { }

// ---------- format conditions ----------

public abstract class GridFormatConditionBase : CollectionItem
{
	public string FieldName { get => Get("FieldName", ""); set => Set("FieldName", value); }
	public bool Enabled { get => Get("Enabled", true); set => Set("Enabled", value); }
}
public class GridViewFormatConditionHighlight : GridFormatConditionBase
{
	public string Expression { get => Get("Expression", ""); set => Set("Expression", value); }
	public bool ApplyToRow { get => Get("ApplyToRow", false); set => Set("ApplyToRow", value); }
	public GridConditionHighlightFormat Format { get => Get("Format", GridConditionHighlightFormat.Custom); set => Set("Format", value); }
	readonly Style rowStyle = new Style(), cellStyle = new Style();
	public Style RowStyle { get => rowStyle; }
	public Style CellStyle { get => cellStyle; }
	internal string Css { get => Dx.Css(ApplyToRow || CellStyle.IsEmpty ? RowStyle : CellStyle); }
}
public class GridViewFormatConditionIconSet : GridFormatConditionBase
{
	public GridConditionIconSetFormat Format { get => Get("Format", GridConditionIconSetFormat.PositiveNegativeArrowsColored); set => Set("Format", value); }
}
public class GridViewFormatConditionCollection : ItemList<GridFormatConditionBase> { }

// ---------- settings ----------

public class ASPxGridViewEditingSettings : PropertiesBag
{
	public GridViewEditingMode Mode { get; set; } = GridViewEditingMode.EditFormAndDisplayRow;
	public GridViewNewItemRowPosition NewItemRowPosition { get; set; }
	public int EditFormColumnCount { get; set; }
}
public class ASPxGridViewPagerSettings : PropertiesBag
{
	public ASPxGridViewPagerSettings() { PageSize = 10; Visible = true; }
	public int PageSize { get; set; }
	public GridViewPagerMode Mode { get; set; }
	public bool Visible { get; set; }
	public bool AlwaysShowPager { get; set; }
	public string Position { get; set; }
}
public class ASPxGridViewSettings : PropertiesBag
{
	public ASPxGridViewSettings() { ShowColumnHeaders = true; }
	public bool ShowFooter { get; set; }
	public bool ShowGroupPanel { get; set; }
	public bool ShowFilterRow { get; set; }
	public bool ShowTitlePanel { get; set; }
	public bool ShowColumnHeaders { get; set; }
	public bool ShowGroupedColumns { get; set; }
}
public class ASPxGridViewBehaviorSettings : PropertiesBag
{
	public ASPxGridViewBehaviorSettings() { AllowSort = true; ConfirmDelete = false; }
	public bool AllowFocusedRow { get; set; }
	public bool AllowSort { get; set; }
	public bool ConfirmDelete { get; set; }
	public bool ProcessFocusedRowChangedOnServer { get; set; }
	public bool AutoExpandAllGroups { get; set; }
}
public class ASPxGridViewDetailSettings : PropertiesBag
{
	public ASPxGridViewDetailSettings() { ShowDetailButtons = true; }
	public bool ShowDetailRow { get; set; }
	public bool ShowDetailButtons { get; set; }
	public bool AllowOnlyOneMasterRowExpanded { get; set; }
}
public class ASPxGridViewDataSecuritySettings : PropertiesBag
{
	public ASPxGridViewDataSecuritySettings() { AllowInsert = AllowEdit = AllowDelete = true; }
	public bool AllowInsert { get; set; }
	public bool AllowEdit { get; set; }
	public bool AllowDelete { get; set; }
}
public class ASPxGridViewTextSettings : PropertiesBag
{
	public string Title { get; set; }
	public string EmptyDataRow { get; set; }
	public string ConfirmDelete { get; set; }
	public string CommandNew { get; set; }
	public string CommandEdit { get; set; }
	public string CommandDelete { get; set; }
	public string CommandUpdate { get; set; }
	public string CommandCancel { get; set; }
}

/// <summary>Grid templates set in markup or code.</summary>
[ParseChildren(true)]
public class GridViewTemplates
{
	/// <summary>
	/// Only the detail row template is offered in this stub. DevExpress's GridViewTemplates also
	/// has templates for other parts of the grid, such as data rows and the edit form.
	/// </summary>
	[TemplateContainer(typeof(GridViewDetailRowTemplateContainer))] public ITemplate DetailRow { get; set; }
	public override string ToString() { return ""; }
}

// ---------- template containers ----------

/// <summary>Base of grid template containers: a naming container whose DataItem is the row (for Eval).</summary>
public class GridViewBaseTemplateContainer : Control, IDataItemContainer, INamingContainer
{
	public GridViewBaseTemplateContainer() { }
	internal GridViewBaseTemplateContainer(ASPxGridBase grid, int visibleIndex, object dataItem, object key) { GridBase = grid; VisibleIndex = visibleIndex; DataItem = dataItem; KeyValue = key; }
	internal ASPxGridBase GridBase;
	public ASPxGridView Grid { get => GridBase as ASPxGridView; }
	public int VisibleIndex { get; }
	public object DataItem { get; }
	public object KeyValue { get; }
	public int ItemIndex { get => VisibleIndex; }
	int IDataItemContainer.DataItemIndex { get => VisibleIndex; }
	int IDataItemContainer.DisplayIndex { get => VisibleIndex; }
	public object Eval(string fieldName) { var r = DataItem as DataRowView; return r == null || !r.Row.Table.Columns.Contains(fieldName) ? null : r[fieldName]; }
}
public class GridViewDataItemTemplateContainer : GridViewBaseTemplateContainer
{
	internal GridViewDataItemTemplateContainer(ASPxGridBase g, int vi, object item, object key, GridViewDataColumn column, string text) : base(g, vi, item, key) { Column = column; Text = text; }
	public GridViewDataColumn Column { get; }
	public string Text { get; }
}
public class GridViewEditItemTemplateContainer : GridViewDataItemTemplateContainer
{
	internal GridViewEditItemTemplateContainer(ASPxGridBase g, int vi, object item, object key, GridViewDataColumn column, string text) : base(g, vi, item, key, column, text) { }
}
public class GridViewDetailRowTemplateContainer : GridViewBaseTemplateContainer
{
	internal GridViewDetailRowTemplateContainer(ASPxGridBase g, int vi, object item, object key) : base(g, vi, item, key) { }
}
public class GridViewFooterCellTemplateContainer : GridViewBaseTemplateContainer
{
	internal GridViewFooterCellTemplateContainer(ASPxGridBase g, GridViewColumn column) : base(g, -1, null, null) { Column = column; }
	public GridViewColumn Column { get; }
}
}
