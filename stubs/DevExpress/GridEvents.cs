// Stand-in for the event arguments and delegates of the DevExpress grids (DevExpress.Web and
// DevExpress.Web.Data) and for DevExpress.Data's summary types (SummaryItemType, CustomSummaryEventArgs).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Web.UI.WebControls;

namespace DevExpress.Data
{
/// <summary>
/// Event-argument classes and their delegates carry summary, editing, validation, display-text,
/// row, cell, toolbar and callback data to handlers. Most of them only hold the values given to
/// their constructors. The accessors that read a field of the current row return null when the
/// class has no row or the row's table has no column of that name.
/// </summary>
public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
public enum CustomSummaryProcess { Start, Calculate, Finalize }
public class CustomSummaryEventArgs : EventArgs
{
	readonly DataRow row;
	internal CustomSummaryEventArgs(CustomSummaryProcess process, object item, DataRow row, object fieldValue, int rowHandle, bool isGroup, int groupLevel, int groupRowHandle)
	{
		SummaryProcess = process; Item = item; this.row = row; FieldValue = fieldValue; RowHandle = rowHandle;
		IsGroupSummary = isGroup; GroupLevel = groupLevel; GroupRowHandle = groupRowHandle;
	}
	public CustomSummaryProcess SummaryProcess { get; }
	public object Item { get; }
	public object FieldValue { get; }
	public int RowHandle { get; }
	public bool IsGroupSummary { get; }
	public bool IsTotalSummary { get => !IsGroupSummary; }
	public int GroupLevel { get; }
	public int GroupRowHandle { get; }
	public object TotalValue { get; set; }
	public object Row { get => row; }
	/// <summary>A field of the current row (DBNull for empty values).</summary>
	public object GetValue(string fieldName) { return row == null || !row.Table.Columns.Contains(fieldName) ? null : row[fieldName]; }
	public object GetGroupRowValue(int level) { return null; }
}
public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);
}

namespace DevExpress.Web.Data
{
public class ASPxDataInitNewRowEventArgs : EventArgs
{
	public ASPxDataInitNewRowEventArgs(OrderedDictionary newValues) { NewValues = newValues; }
	public OrderedDictionary NewValues { get; }
}
public delegate void ASPxDataInitNewRowEventHandler(object sender, ASPxDataInitNewRowEventArgs e);

public class ASPxDataInsertingEventArgs : System.ComponentModel.CancelEventArgs
{
	public ASPxDataInsertingEventArgs(OrderedDictionary newValues) { NewValues = newValues; }
	public OrderedDictionary NewValues { get; }
}
public delegate void ASPxDataInsertingEventHandler(object sender, ASPxDataInsertingEventArgs e);

public class ASPxDataUpdatingEventArgs : System.ComponentModel.CancelEventArgs
{
	public ASPxDataUpdatingEventArgs(OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues) { Keys = keys; OldValues = oldValues; NewValues = newValues; }
	public OrderedDictionary Keys { get; }
	public OrderedDictionary OldValues { get; }
	public OrderedDictionary NewValues { get; }
}
public delegate void ASPxDataUpdatingEventHandler(object sender, ASPxDataUpdatingEventArgs e);

public class ASPxDataDeletingEventArgs : System.ComponentModel.CancelEventArgs
{
	public ASPxDataDeletingEventArgs(OrderedDictionary keys, OrderedDictionary values) { Keys = keys; Values = values; }
	public OrderedDictionary Keys { get; }
	public OrderedDictionary Values { get; }
}
public delegate void ASPxDataDeletingEventHandler(object sender, ASPxDataDeletingEventArgs e);

public class ASPxDataBaseUpdatedEventArgs : EventArgs
{
	public ASPxDataBaseUpdatedEventArgs(int affected, Exception exception) { AffectedRecords = affected; Exception = exception; }
	public int AffectedRecords { get; }
	public Exception Exception { get; }
	public bool ExceptionHandled { get; set; }
}
public class ASPxDataInsertedEventArgs : ASPxDataBaseUpdatedEventArgs
{
	public ASPxDataInsertedEventArgs(int affected, Exception exception, OrderedDictionary newValues) : base(affected, exception) { NewValues = newValues; }
	public OrderedDictionary NewValues { get; }
}
public class ASPxDataUpdatedEventArgs : ASPxDataBaseUpdatedEventArgs
{
	public ASPxDataUpdatedEventArgs(int affected, Exception exception, OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues) : base(affected, exception) { Keys = keys; OldValues = oldValues; NewValues = newValues; }
	public OrderedDictionary Keys { get; }
	public OrderedDictionary OldValues { get; }
	public OrderedDictionary NewValues { get; }
}
public class ASPxDataDeletedEventArgs : ASPxDataBaseUpdatedEventArgs
{
	public ASPxDataDeletedEventArgs(int affected, Exception exception, OrderedDictionary keys, OrderedDictionary values) : base(affected, exception) { Keys = keys; Values = values; }
	public OrderedDictionary Keys { get; }
	public OrderedDictionary Values { get; }
}
public delegate void ASPxDataInsertedEventHandler(object sender, ASPxDataInsertedEventArgs e);
public delegate void ASPxDataUpdatedEventHandler(object sender, ASPxDataUpdatedEventArgs e);
public delegate void ASPxDataDeletedEventHandler(object sender, ASPxDataDeletedEventArgs e);

public class ASPxDataValidationEventArgs : EventArgs
{
	public ASPxDataValidationEventArgs(bool isNewRow, int visibleIndex, OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
	{
		IsNewRow = isNewRow; VisibleIndex = visibleIndex; Keys = keys; OldValues = oldValues; NewValues = newValues;
		Errors = new Dictionary<GridViewColumn, string>();
	}
	public bool IsNewRow { get; }
	public int VisibleIndex { get; }
	public OrderedDictionary Keys { get; }
	public OrderedDictionary OldValues { get; }
	public OrderedDictionary NewValues { get; }
	public Dictionary<GridViewColumn, string> Errors { get; }
	public string RowError { get; set; }
	public bool HasErrors { get => Errors.Count > 0 || !string.IsNullOrEmpty(RowError); }
}
public delegate void ASPxDataValidationEventHandler(object sender, ASPxDataValidationEventArgs e);

public class ASPxDataInsertValues
{
	public ASPxDataInsertValues(OrderedDictionary newValues, int index) { NewValues = newValues; Index = index; }
	public OrderedDictionary NewValues { get; }
	public int Index { get; }
}
public class ASPxDataUpdateValues
{
	public ASPxDataUpdateValues(OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues) { Keys = keys; OldValues = oldValues; NewValues = newValues; }
	public OrderedDictionary Keys { get; }
	public OrderedDictionary OldValues { get; }
	public OrderedDictionary NewValues { get; }
}
public class ASPxDataDeleteValues
{
	public ASPxDataDeleteValues(OrderedDictionary keys, OrderedDictionary values) { Keys = keys; Values = values; }
	public OrderedDictionary Keys { get; }
	public OrderedDictionary Values { get; }
}
public class ASPxDataBatchUpdateEventArgs : EventArgs
{
	public ASPxDataBatchUpdateEventArgs() { InsertValues = new List<ASPxDataInsertValues>(); UpdateValues = new List<ASPxDataUpdateValues>(); DeleteValues = new List<ASPxDataDeleteValues>(); }
	public List<ASPxDataInsertValues> InsertValues { get; }
	public List<ASPxDataUpdateValues> UpdateValues { get; }
	public List<ASPxDataDeleteValues> DeleteValues { get; }
	public bool Handled { get; set; }
}
public delegate void ASPxDataBatchUpdateEventHandler(object sender, ASPxDataBatchUpdateEventArgs e);

public class ASPxParseValueEventArgs : EventArgs
{
	public ASPxParseValueEventArgs(string fieldName, object value, OrderedDictionary keys) { FieldName = fieldName; Value = value; Keys = keys; }
	public string FieldName { get; }
	public object Value { get; set; }
	public OrderedDictionary Keys { get; }
}
public delegate void ASPxParseValueEventHandler(object sender, ASPxParseValueEventArgs e);

public class ASPxStartRowEditingEventArgs : System.ComponentModel.CancelEventArgs
{
	public ASPxStartRowEditingEventArgs(object key) { EditingKeyValue = key; }
	public object EditingKeyValue { get; }
}
public delegate void ASPxStartRowEditingEventHandler(object sender, ASPxStartRowEditingEventArgs e);

public class ASPxGridViewToolbarItemClickEventArgs : ASPxGridToolbarItemClickEventArgs
{
	public ASPxGridViewToolbarItemClickEventArgs(GridViewToolbarItem item) : base(item) { }
}
public delegate void ASPxGridViewToolbarItemClickEventHandler(object source, ASPxGridViewToolbarItemClickEventArgs e);
}

namespace DevExpress.Web
{
public class ASPxGridToolbarItemClickEventArgs : EventArgs
{
	public ASPxGridToolbarItemClickEventArgs(GridViewToolbarItem item) { Item = item; }
	public GridViewToolbarItem Item { get; }
}

public class ASPxGridViewCustomCallbackEventArgs : EventArgs
{
	public ASPxGridViewCustomCallbackEventArgs(string parameters) { Parameters = parameters ?? ""; }
	public string Parameters { get; }
}
public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);

public class ASPxGridViewColumnDisplayTextEventArgs : EventArgs
{
	readonly DataRow row;
	internal ASPxGridViewColumnDisplayTextEventArgs(GridViewDataColumn column, int visibleIndex, object value, DataRow row, string text) { Column = column; VisibleIndex = visibleIndex; Value = value; this.row = row; DisplayText = text; EncodeHtml = true; }
	public GridViewDataColumn Column { get; }
	public int VisibleIndex { get; }
	public object Value { get; }
	public string DisplayText { get; set; }
	public bool EncodeHtml { get; set; }
	public object GetFieldValue(string fieldName) { return row == null || !row.Table.Columns.Contains(fieldName) ? null : row[fieldName]; }
	/// <summary>
	/// The visibleIndex argument is ignored here, so this stub always reads the field from the
	/// current row. In DevExpress, this overload reads the field from the row at the given visible
	/// index.
	/// </summary>
	public object GetFieldValue(int visibleIndex, string fieldName) { return GetFieldValue(fieldName); }
}
public delegate void ASPxGridViewColumnDisplayTextEventHandler(object sender, ASPxGridViewColumnDisplayTextEventArgs e);

public class ASPxGridViewEditorEventArgs : EventArgs
{
	internal ASPxGridViewEditorEventArgs(GridViewDataColumn column, int visibleIndex, ASPxEditBase editor, object key, object value) { Column = column; VisibleIndex = visibleIndex; Editor = editor; KeyValue = key; Value = value; }
	public GridViewDataColumn Column { get; }
	public int VisibleIndex { get; }
	public ASPxEditBase Editor { get; }
	public object KeyValue { get; }
	public object Value { get; }
}
public delegate void ASPxGridViewEditorEventHandler(object sender, ASPxGridViewEditorEventArgs e);

public class ASPxGridViewSummaryDisplayTextEventArgs : EventArgs
{
	internal ASPxGridViewSummaryDisplayTextEventArgs(ASPxSummaryItem item, object value, string text, int visibleIndex, bool isGroup) { Item = item; Value = value; Text = text; VisibleIndex = visibleIndex; IsGroupSummary = isGroup; EncodeHtml = true; }
	public ASPxSummaryItem Item { get; }
	public object Value { get; }
	public string Text { get; set; }
	public int VisibleIndex { get; }
	public bool IsGroupSummary { get; }
	public bool IsTotalSummary { get => !IsGroupSummary; }
	public bool EncodeHtml { get; set; }
}
public delegate void ASPxGridViewSummaryDisplayTextEventHandler(object sender, ASPxGridViewSummaryDisplayTextEventArgs e);

public class ASPxGridViewTableRowEventArgs : EventArgs
{
	readonly DataRow row;
	internal ASPxGridViewTableRowEventArgs(GridViewRowType type, int visibleIndex, object key, DataRow row, TableRow tr) { RowType = type; VisibleIndex = visibleIndex; KeyValue = key; this.row = row; Row = tr; }
	public GridViewRowType RowType { get; }
	public int VisibleIndex { get; }
	public object KeyValue { get; }
	public TableRow Row { get; }
	public object GetValue(string fieldName) { return row == null || !row.Table.Columns.Contains(fieldName) ? null : row[fieldName]; }
}
public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);

public class ASPxGridViewTableDataCellEventArgs : EventArgs
{
	readonly DataRow row;
	internal ASPxGridViewTableDataCellEventArgs(GridViewDataColumn column, int visibleIndex, object key, DataRow row, object value, TableCell cell) { DataColumn = column; VisibleIndex = visibleIndex; KeyValue = key; this.row = row; CellValue = value; Cell = cell; }
	public GridViewDataColumn DataColumn { get; }
	public int VisibleIndex { get; }
	public object KeyValue { get; }
	public object CellValue { get; }
	public TableCell Cell { get; }
	public object GetValue(string fieldName) { return row == null || !row.Table.Columns.Contains(fieldName) ? null : row[fieldName]; }
}
public delegate void ASPxGridViewTableDataCellEventHandler(object sender, ASPxGridViewTableDataCellEventArgs e);

public class ASPxGridViewDetailRowButtonEventArgs : EventArgs
{
	internal ASPxGridViewDetailRowButtonEventArgs(int visibleIndex, object key, bool expanded) { VisibleIndex = visibleIndex; KeyValue = key; IsExpanded = expanded; }
	public int VisibleIndex { get; }
	public object KeyValue { get; }
	public bool IsExpanded { get; }
	public GridViewDetailRowButtonState ButtonState { get; set; }
}
public delegate void ASPxGridViewDetailRowButtonEventHandler(object sender, ASPxGridViewDetailRowButtonEventArgs e);

public class ASPxGridViewDetailRowEventArgs : EventArgs
{
	internal ASPxGridViewDetailRowEventArgs(int visibleIndex, bool expanded) { VisibleIndex = visibleIndex; Expanded = expanded; }
	public int VisibleIndex { get; }
	public bool Expanded { get; }
}
public delegate void ASPxGridViewDetailRowEventHandler(object sender, ASPxGridViewDetailRowEventArgs e);
}
