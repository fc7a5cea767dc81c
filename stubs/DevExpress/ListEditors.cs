// Stand-in for the DevExpress.Web list editors: ASPxComboBox (a <select>, or a text input with a
// <datalist> when DropDownStyle="DropDown" allows free text), ASPxRadioButtonList, their items,
// the callback event arguments and the items-requested events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
/// <summary>
/// Imitates the DevExpress combo box and radio button list with plain HTML. Both editors delegate
/// to a shared ListCore, which holds the items, binds them from a data source and turns the posted
/// string into Value, so the two editors differ only in rendering and postback handling.
/// </summary>
public class CallbackEventArgsBase : EventArgs
{
	public CallbackEventArgsBase(string parameter) { Parameter = parameter ?? ""; }
	public string Parameter { get; }
}
public delegate void CallbackEventHandlerBase(object source, CallbackEventArgsBase e);

public class ListEditItemsRequestedByFilterConditionEventArgs : EventArgs
{
	public ListEditItemsRequestedByFilterConditionEventArgs(int beginIndex, int endIndex, string filter) { BeginIndex = beginIndex; EndIndex = endIndex; Filter = filter ?? ""; }
	public int BeginIndex { get; }
	public int EndIndex { get; }
	public string Filter { get; }
}
public delegate void ListEditItemsRequestedByFilterConditionEventHandler(object source, ListEditItemsRequestedByFilterConditionEventArgs e);
public class ListEditItemRequestedByValueEventArgs : EventArgs
{
	public ListEditItemRequestedByValueEventArgs(object value) { Value = value; }
	public object Value { get; }
}
public delegate void ListEditItemRequestedByValueEventHandler(object source, ListEditItemRequestedByValueEventArgs e);

public class ListEditItem : CollectionItem
{
	public ListEditItem() { }
	public ListEditItem(string text) { Text = text; Value = text; }
	public ListEditItem(string text, object value) { Text = text; Value = value; }
	public string Text { get => Get("Text", ""); set => Set("Text", value); }
	public object Value { get => Get<object>("Value", null); set => Set("Value", value); }
	internal string DisplayText;
}

public class ListEditItemCollection : ItemList<ListEditItem>
{
	public ListEditItem Add(string text) { var i = new ListEditItem(text); Add(i); return i; }
	public ListEditItem Add(string text, object value) { var i = new ListEditItem(text, value); Add(i); return i; }
	public ListEditItem FindByValue(object value)
	{
		string s = Dx.Inv(value);
		return this.FirstOrDefault(i => Dx.Inv(i.Value) == s);
	}
	public ListEditItem FindByText(string text) { return this.FirstOrDefault(i => i.Text == text || i.DisplayText == text); }
}

public class ListBoxColumn : CollectionItem
{
	public ListBoxColumn() { }
	public ListBoxColumn(string fieldName) { FieldName = fieldName; }
	public ListBoxColumn(string fieldName, string caption) { FieldName = fieldName; Caption = caption; }
	public string FieldName { get => Get("FieldName", ""); set => Set("FieldName", value); }
	public string Caption { get => Get("Caption", ""); set => Set("Caption", value); }
	public bool Visible { get => Get("Visible", true); set => Set("Visible", value); }
}
public class ListBoxColumnCollection : ItemList<ListBoxColumn> { }

public enum DropDownStyle { DropDownList, DropDown }
public enum RepeatDirection { Vertical, Horizontal }

/// <summary>Items, data binding and value resolution shared by the combo box and the radio button list.
/// A posted string is matched first by value, then by text; with no match the typed text is the Value.</summary>
internal sealed class ListCore
{
	readonly ASPxEdit owner;
	internal ListCore(ASPxEdit owner) { this.owner = owner; }
	internal readonly ListEditItemCollection Items = new ListEditItemCollection();
	internal readonly ListBoxColumnCollection Columns = new ListBoxColumnCollection();
	internal object DataSource;
	internal string DataSourceID, TextField, ValueField, TextFormatString;
	internal Type ValueType;
	internal string Posted;
	internal bool BoundThisRequest;
	internal object Value;      // resolved value
	internal string Text;       // text for free text; null = take it from the item
	internal int PendingIndex = -1;
	internal ListEditItemRequestedByValueEventHandler ItemRequestedByValue;

	bool CanBind { get => HttpContext.Current != null && owner.Page != null; }

	internal void Bind()
	{
		if (DataSource == null && string.IsNullOrEmpty(DataSourceID)) return; // fixed items stay
		var table = Dx.ToTable(Dx.Select(owner, DataSource, DataSourceID));
		Items.Clear();
		BoundThisRequest = true;
		if (table == null) return;
		string first = table.Columns.Count > 0 ? table.Columns[0].ColumnName : null;
		string vf = !string.IsNullOrEmpty(ValueField) && table.Columns.Contains(ValueField) ? ValueField : null;
		string tf = !string.IsNullOrEmpty(TextField) && table.Columns.Contains(TextField) ? TextField : null;
		vf = vf ?? tf ?? first; tf = tf ?? vf;
		var cols = Columns.Where(c => c.Visible && table.Columns.Contains(c.FieldName)).Select(c => c.FieldName).ToList();
		foreach (DataRow r in table.Rows)
		{
			var item = new ListEditItem();
			object v = vf == null ? null : r[vf];
			item.Value = ValueType != null ? Dx.To(v is DBNull ? null : v, ValueType) : (v is DBNull ? null : v);
			if (!string.IsNullOrEmpty(TextFormatString))
			{
				var args = (cols.Count > 0 ? cols : table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList()).Select(c => r[c] is DBNull ? "" : r[c]).ToArray();
				try { item.Text = string.Format(CultureInfo.CurrentCulture, TextFormatString, args); } catch (FormatException) { item.Text = Convert.ToString(r[tf], CultureInfo.CurrentCulture); }
			}
			else item.Text = tf == null ? "" : Dx.Inv(r[tf]);
			if (cols.Count > 0) item.DisplayText = string.Join(" | ", cols.Select(c => Dx.Inv(r[c])));
			Items.Add(item);
		}
		ApplyPendingIndex();
	}
	void ApplyPendingIndex()
	{
		if (PendingIndex >= 0 && PendingIndex < Items.Count && Value == null && Posted == null) { Value = Items[PendingIndex].Value; Text = null; PendingIndex = -1; }
	}
	internal void EnsureItems()
	{
		if (!BoundThisRequest && !string.IsNullOrEmpty(DataSourceID) && CanBind) Bind();
	}
	internal void Resolve()
	{
		if (Posted == null) return;
		if (CanBind) EnsureItems();
		string p = Posted;
		Posted = null;
		var item = Find(p);
		if (item == null && p.Length > 0 && ItemRequestedByValue != null && CanBind)
		{
			ItemRequestedByValue(owner, new ListEditItemRequestedByValueEventArgs(ValueType != null ? Dx.To(p, ValueType) : p));
			item = Find(p);
		}
		if (item != null) { Value = ValueType != null ? Dx.To(item.Value, ValueType) : item.Value; Text = null; }
		else if (p.Length == 0) { Value = null; Text = null; }
		else { object v = ValueType != null ? Dx.To(p, ValueType) : p; Value = v; Text = p; }
	}
	ListEditItem Find(string p) { return Items.FindByValue(p) ?? Items.FindByText(p); }
	internal ListEditItem SelectedItem
	{
		get { Resolve(); if (CanBind) EnsureItems(); return Value == null ? null : Items.FindByValue(Value); }
	}
	internal string GetText()
	{
		Resolve();
		if (Text != null) return Text;
		if (Value == null) return "";
		var it = Items.FindByValue(Value);
		return it != null ? it.Text : Dx.Inv(Value);
	}
	internal void SetText(string t)
	{
		Posted = null;
		var it = string.IsNullOrEmpty(t) ? null : Items.FindByText(t);
		if (it != null) { Value = it.Value; Text = null; }
		else if (string.IsNullOrEmpty(t)) { Value = null; Text = null; }
		else { Value = t; Text = t; }
	}
	internal void SetValue(object v)
	{
		Posted = null; PendingIndex = -1;
		Value = v is DBNull ? null : v;
		Text = null;
	}
	internal int SelectedIndex
	{
		get { var it = SelectedItem; return it == null ? -1 : Items.IndexOf(it); }
		set
		{
			if (value >= 0 && value < Items.Count) SetValue(ValueType != null ? Dx.To(Items[value].Value, ValueType) : Items[value].Value);
			else if (value < 0) SetValue(null);
			else { SetValue(null); PendingIndex = value; }
		}
	}
	internal object SaveState()
	{
		ArrayList items = null;
		if (string.IsNullOrEmpty(DataSourceID) && Items.Count > 0) { items = new ArrayList(); foreach (var i in Items) { items.Add(i.Text); items.Add(i.Value); } }
		return new object[] { items, Value, Text, PendingIndex };
	}
	internal void LoadState(object state)
	{
		var a = state as object[];
		if (a == null) return;
		var items = a[0] as ArrayList;
		if (items != null) { Items.Clear(); for (int i = 0; i + 1 < items.Count; i += 2) Items.Add(new ListEditItem((string)items[i], items[i + 1])); }
		Value = a[1]; Text = (string)a[2]; PendingIndex = (int)a[3];
	}
	internal bool LoadPosted(string posted)
	{
		if (posted == null) return false;
		string old = Dx.Inv(Value);
		Posted = posted;
		return old != posted;
	}
	internal void RenderOptions(HtmlTextWriter w, bool datalist)
	{
		Resolve();
		bool found = false;
		string cur = Dx.Inv(Value);
		foreach (var it in Items)
		{
			bool sel = Value != null && Dx.Inv(it.Value) == cur && Text == null;
			found |= sel;
			string text = it.DisplayText ?? it.Text;
			if (datalist) w.Write("<option value=\"" + Dx.Attr(it.Text) + "\" data-v=\"" + Dx.Attr(Dx.Inv(it.Value)) + "\">" + Dx.H(text == it.Text ? "" : text) + "</option>");
			else w.Write("<option value=\"" + Dx.Attr(Dx.Inv(it.Value)) + "\"" + (sel ? " selected=\"selected\"" : "") + ">" + Dx.H(text) + "</option>");
		}
		if (!datalist && Value != null && !found) w.Write("<option value=\"" + Dx.Attr(Text ?? cur) + "\" selected=\"selected\">" + Dx.H(GetText()) + "</option>");
	}
	internal bool NumericValues
	{
		get
		{
			if (ValueType != null) return ValueType != typeof(string) && (ValueType.IsPrimitive || ValueType == typeof(decimal));
			var v = Items.Select(i => i.Value).FirstOrDefault(x => x != null);
			return v != null && !(v is string) && (v.GetType().IsPrimitive || v is decimal) && !(v is bool);
		}
	}
}

/// <summary>Combo box. Posts the selected value (or the typed text) in the field named UniqueID.
/// Postback arguments: "BUTTON|i" raises ButtonClick, "CHANGE" only posts values, anything else raises Callback.</summary>
public class ASPxComboBox : ASPxDropDownEditBase
{
	readonly ListCore core;
	public ASPxComboBox() { core = new ListCore(this); }
	protected override string ClientType { get => "ComboBox"; }
	public ListEditItemCollection Items { get => core.Items; }
	public ListBoxColumnCollection Columns { get => core.Columns; }
	public object DataSource { get => core.DataSource; set => core.DataSource = value; }
	public string DataSourceID { get => core.DataSourceID; set => core.DataSourceID = value; }
	public string TextField { get => core.TextField; set => core.TextField = value; }
	public string ValueField { get => core.ValueField; set => core.ValueField = value; }
	public string TextFormatString { get => core.TextFormatString; set => core.TextFormatString = value; }
	[TypeConverter(typeof(TypeNameConverter))] public Type ValueType { get => core.ValueType; set => core.ValueType = value; }
	public DropDownStyle DropDownStyle { get; set; }
	/// <summary>
	/// FilterMinLength is stored but never read in this stub, whereas the DevExpress combo box
	/// waits for that many typed characters before it applies filtering.
	/// </summary>
	public int FilterMinLength { get; set; }
	public bool AllowNull { get; set; }

	public override object Value { get { core.Resolve(); return core.Value; } set => core.SetValue(value); }
	public override string Text { get => core.GetText(); set => core.SetText(value); }
	public int SelectedIndex { get => core.SelectedIndex; set => core.SelectedIndex = value; }
	public ListEditItem SelectedItem { get => core.SelectedItem; set => core.SetValue(value == null ? null : value.Value); }

	public event EventHandler SelectedIndexChanged;
	public event EventHandler DataBound;
	public event CallbackEventHandlerBase Callback;
	public event ListEditItemsRequestedByFilterConditionEventHandler ItemsRequestedByFilterCondition;
	public event ListEditItemRequestedByValueEventHandler ItemRequestedByValue
	{
		add { core.ItemRequestedByValue += value; }
		remove { core.ItemRequestedByValue -= value; }
	}
	bool itemsRequested;

	public void DataBindItems() { core.Bind(); DataBound?.Invoke(this, EventArgs.Empty); }
	protected override void OnDataBinding(EventArgs e)
	{
		base.OnDataBinding(e);
		if (core.DataSource != null || !string.IsNullOrEmpty(core.DataSourceID)) DataBindItems();
	}
	protected internal override bool LoadPosted(string posted) { return core.LoadPosted(posted); }
	protected override void OnValueChanged(EventArgs e) { base.OnValueChanged(e); SelectedIndexChanged?.Invoke(this, e); }
	protected override void OnPostBackEvent(string arg)
	{
		base.OnPostBackEvent(arg);
		if (arg.StartsWith("BUTTON|", StringComparison.Ordinal) || arg == "CHANGE") return;
		// Callback fires here during a full postback, unlike DevExpress, where it is raised by a
		// client-side PerformCallback request that does not post the page.
		Callback?.Invoke(this, new CallbackEventArgsBase(arg));
		RequestItems();
	}
	void RequestItems()
	{
		if (ItemsRequestedByFilterCondition == null) return;
		itemsRequested = true;
		// The event always gets the whole range and an empty filter in this stub, whereas
		// DevExpress passes the text the user typed and the bounds of the page of items to load.
		ItemsRequestedByFilterCondition(this, new ListEditItemsRequestedByFilterConditionEventArgs(0, int.MaxValue, ""));
	}
	protected override void OnPreRender(EventArgs e)
	{
		core.EnsureItems();
		if (!itemsRequested) RequestItems();
		base.OnPreRender(e);
	}
	protected override object SaveViewState() { ViewState["core"] = core.SaveState(); return base.SaveViewState(); }
	protected override void LoadViewState(object savedState)
	{
		base.LoadViewState(savedState);
		core.LoadState(ViewState["core"]);
	}
	protected override void AddClientOptions(Dictionary<string, object> o)
	{
		base.AddClientOptions(o);
		if (core.NumericValues) o["numeric"] = true;
		if (DropDownStyle == DropDownStyle.DropDown) o["freeText"] = true;
	}
	protected override void RenderEditor(HtmlTextWriter w)
	{
		AddInputAttributes(w);
		if (!Width.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
		if (DropDownStyle == DropDownStyle.DropDown)
		{
			w.AddAttribute(HtmlTextWriterAttribute.Type, "text");
			w.AddAttribute("list", ClientID + "_L");
			w.AddAttribute(HtmlTextWriterAttribute.Value, Text);
			if (!string.IsNullOrEmpty(NullText)) w.AddAttribute("placeholder", NullText);
			w.RenderBeginTag(HtmlTextWriterTag.Input);
			w.RenderEndTag();
			w.Write("<datalist id=\"" + ClientID + "_L\">");
			core.RenderOptions(w, true);
			w.Write("</datalist>");
		}
		else
		{
			w.RenderBeginTag(HtmlTextWriterTag.Select);
			core.Resolve();
			if (core.Value == null || AllowNull) w.Write("<option value=\"\"" + (core.Value == null ? " selected=\"selected\"" : "") + ">" + Dx.H(NullText) + "</option>");
			core.RenderOptions(w, false);
			w.RenderEndTag();
		}
		RenderButtons(w);
	}
}

/// <summary>Radio button list: radios named UniqueID whose values are the item values.</summary>
public class ASPxRadioButtonList : ASPxEdit
{
	readonly ListCore core;
	public ASPxRadioButtonList() { core = new ListCore(this); }
	protected override string ClientType { get => "RadioButtonList"; }
	public ListEditItemCollection Items { get => core.Items; }
	public object DataSource { get => core.DataSource; set => core.DataSource = value; }
	public string DataSourceID { get => core.DataSourceID; set => core.DataSourceID = value; }
	public string TextField { get => core.TextField; set => core.TextField = value; }
	public string ValueField { get => core.ValueField; set => core.ValueField = value; }
	[TypeConverter(typeof(TypeNameConverter))] public Type ValueType { get => core.ValueType; set => core.ValueType = value; }
	public RepeatDirection RepeatDirection { get; set; }
	public override object Value { get { core.Resolve(); return core.Value; } set => core.SetValue(value); }
	public int SelectedIndex { get => core.SelectedIndex; set => core.SelectedIndex = value; }
	public ListEditItem SelectedItem { get => core.SelectedItem; set => core.SetValue(value == null ? null : value.Value); }
	public event EventHandler SelectedIndexChanged;
	public event EventHandler DataBound;
	protected override void OnDataBinding(EventArgs e)
	{
		base.OnDataBinding(e);
		if (core.DataSource != null || !string.IsNullOrEmpty(core.DataSourceID)) { core.Bind(); DataBound?.Invoke(this, EventArgs.Empty); }
	}
	protected internal override bool LoadPosted(string posted) { return core.LoadPosted(posted); }
	protected override void OnValueChanged(EventArgs e) { base.OnValueChanged(e); SelectedIndexChanged?.Invoke(this, e); }
	protected override void OnPreRender(EventArgs e) { core.EnsureItems(); base.OnPreRender(e); }
	protected override object SaveViewState() { ViewState["core"] = core.SaveState(); return base.SaveViewState(); }
	protected override void LoadViewState(object savedState) { base.LoadViewState(savedState); core.LoadState(ViewState["core"]); }
	protected override void AddClientOptions(Dictionary<string, object> o) { base.AddClientOptions(o); if (core.NumericValues) o["numeric"] = true; }
	protected override void RenderEditor(HtmlTextWriter w)
	{
		core.Resolve();
		string cur = core.Value == null ? null : Dx.Inv(core.Value);
		bool disabled = !IsEnabled || !ClientEnabled || ReadOnly;
		for (int i = 0; i < core.Items.Count; i++)
		{
			var it = core.Items[i];
			string v = Dx.Inv(it.Value);
			if (i > 0 && RepeatDirection == RepeatDirection.Vertical) w.Write("<br/>");
			w.Write("<label class=\"dxe-radio\"><input type=\"radio\" id=\"" + ClientID + "_RB" + i + "\" name=\"" + UniqueID + "\" value=\"" + Dx.Attr(v) + "\"" +
				(cur == v ? " checked=\"checked\"" : "") + (disabled ? " disabled=\"disabled\"" : "") + " />" + Enc(it.Text) + "</label> ");
		}
	}
}
}
