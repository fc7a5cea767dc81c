// Stand-in for DevExpress.Web.ASPxFormLayout: groups and items laid out in a table (ColCount),
// nested controls in LayoutItemNestedControlContainer, data binding of items by FieldName
// (first row of DataSourceID/DataSource) and the LayoutItemDataBound event.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
public enum FormLayoutAdaptivityMode { Off, SingleColumnWindowLimit }
public class FormLayoutAdaptivitySettings : PropertiesBag
{
	public FormLayoutAdaptivityMode AdaptivityMode { get; set; }
}

public abstract class LayoutItemBase : CollectionItem, INamedItem
{
	public string Name { get => Get("Name", ""); set => Set("Name", value); }
	public string Caption { get => Get("Caption", ""); set => Set("Caption", value); }
	public bool Visible { get => Get("Visible", true); set => Set("Visible", value); }
	public bool ClientVisible { get => Get("ClientVisible", true); set => Set("ClientVisible", value); }
	public DefaultBoolean ShowCaption { get => Get("ShowCaption", DefaultBoolean.Default); set => Set("ShowCaption", value); }
	public int ColSpan { get; set; }
	/// <summary>
	/// ColSpan is used by RenderTable, but Width, Height and both alignments are only stored and
	/// never rendered in this stub, unlike DevExpress, where they shape the item's cell.
	/// </summary>
	public Unit Width { get; set; }
	public Unit Height { get; set; }
	public HorizontalAlign HorizontalAlign { get; set; }
	public VerticalAlign VerticalAlign { get; set; }
	/// <summary>
	/// These style and settings bags keep whatever markup sets, but no rendering code here reads
	/// them, unlike DevExpress, where they change how the item looks; captions and paddings keep
	/// the fixed look written in Render.
	/// </summary>
	public PropertiesBag CaptionSettings { get; } = new PropertiesBag();
	public PropertiesBag CaptionStyle { get; } = new PropertiesBag();
	public PropertiesBag ParentContainerStyle { get; } = new PropertiesBag();
	public PropertiesBag Paddings { get; } = new PropertiesBag();
	public PropertiesBag SpanRules { get; } = new PropertiesBag();
	internal Control Host;
	internal virtual void Attach(Control host) { Host = host; }
	internal virtual void SetContentVisible(bool parentVisible) { }
	internal abstract void Render(HtmlTextWriter w, ASPxFormLayout owner);
	protected string HiddenStyle { get => ClientVisible ? "" : " style=\"display:none\""; }
}

public class LayoutItemCollection : ItemList<LayoutItemBase>
{
	public LayoutItem AddItem(string caption) { var i = new LayoutItem { Caption = caption }; Add(i); return i; }
}

public class LayoutItem : LayoutItemBase
{
	readonly LayoutItemNestedControlCollection nested = new LayoutItemNestedControlCollection();
	public LayoutItem() { }
	public LayoutItem(string caption) { Caption = caption; }
	public string FieldName { get => Get("FieldName", ""); set => Set("FieldName", value); }
	public string HelpText { get; set; }
	/// <summary>
	/// Only stored in this stub; no required mark is ever drawn, unlike DevExpress, which can show
	/// one beside the caption.
	/// </summary>
	public string RequiredMarkDisplayMode { get; set; }
	public LayoutItemNestedControlCollection LayoutItemNestedControlCollection { get => nested; }
	public PropertiesBag NestedControlStyle { get; } = new PropertiesBag();
	public PropertiesBag HelpTextSettings { get; } = new PropertiesBag();
	/// <summary>The first control placed in the item (skipping literals).</summary>
	public Control GetNestedControl()
	{
		foreach (var container in nested)
			foreach (Control c in container.Controls)
				if (!(c is LiteralControl)) return c;
		return null;
	}
	internal override void Attach(Control host) { base.Attach(host); nested.Attach(host); }
	internal override void SetContentVisible(bool parentVisible) { foreach (var c in nested) c.Visible = parentVisible && Visible; }
	internal override void Render(HtmlTextWriter w, ASPxFormLayout owner)
	{
		bool showCaption = ShowCaption != DefaultBoolean.False && Caption.Length > 0;
		w.Write("<div class=\"dxfl-item\" data-name=\"" + Dx.Attr(Name) + "\"" + HiddenStyle + ">");
		// The caption is always drawn to the left of the control with a fixed minimum width,
		// unlike DevExpress, where caption settings can place it above the control or elsewhere.
		if (showCaption) w.Write("<label class=\"dxfl-cap\" style=\"display:inline-block;min-width:8em;vertical-align:top\">" + Dx.H(Caption) + (owner.ShowItemCaptionColon ? ":" : "") + "</label> ");
		w.Write("<span class=\"dxfl-ctrl\" style=\"display:inline-block\">");
		nested.RenderContent(w);
		w.Write("</span>");
		if (!string.IsNullOrEmpty(HelpText)) w.Write("<div class=\"dxfl-help\">" + Dx.H(HelpText) + "</div>");
		w.Write("</div>");
	}
}

public class EmptyLayoutItem : LayoutItemBase
{
	internal override void Render(HtmlTextWriter w, ASPxFormLayout owner) { w.Write("<div class=\"dxfl-empty\"" + HiddenStyle + "></div>"); }
}

public abstract class LayoutGroupBase : LayoutItemBase
{
	readonly LayoutItemCollection items = new LayoutItemCollection();
	protected LayoutGroupBase() { items.OnAdd = i => { if (Host != null) i.Attach(Host); }; }
	public LayoutItemCollection Items { get => items; }
	public int ColCount { get => Get("ColCount", 1); set => Set("ColCount", value); }
	public string GroupBoxDecoration { get; set; }
	public PropertiesBag SettingsItemCaptions { get; } = new PropertiesBag();
	public PropertiesBag SettingsItems { get; } = new PropertiesBag();
	public PropertiesBag GroupBoxStyle { get; } = new PropertiesBag();
	public PropertiesBag CellStyle { get; } = new PropertiesBag();
	internal override IEnumerable<CollectionItem> ChildItems { get => items; }
	internal override void Attach(Control host) { base.Attach(host); foreach (var i in items) i.Attach(host); }
	internal override void SetContentVisible(bool parentVisible) { foreach (var i in items) i.SetContentVisible(parentVisible && Visible); }
	internal static void RenderTable(HtmlTextWriter w, ASPxFormLayout owner, IList<LayoutItemBase> items, int colCount)
	{
		w.Write("<table class=\"dxfl-t\" style=\"width:100%\">");
		int col = 0;
		colCount = owner.SingleColumn ? 1 : Math.Max(1, colCount);
		foreach (var item in items)
		{
			if (!item.Visible) continue;
			int span = Math.Min(colCount, Math.Max(1, item.ColSpan));
			if (col == 0) w.Write("<tr>");
			else if (col + span > colCount) { w.Write("</tr><tr>"); col = 0; }
			w.Write("<td" + (span > 1 ? " colspan=\"" + span + "\"" : "") + " style=\"vertical-align:top;padding:3px\">");
			item.Render(w, owner);
			w.Write("</td>");
			col += span;
			if (col >= colCount) { w.Write("</tr>"); col = 0; }
		}
		if (col > 0) w.Write("</tr>");
		w.Write("</table>");
	}
}

public class LayoutGroup : LayoutGroupBase
{
	public LayoutGroup() { }
	public LayoutGroup(string caption) { Caption = caption; }
	internal override void Render(HtmlTextWriter w, ASPxFormLayout owner)
	{
		bool box = GroupBoxDecoration != "None";
		w.Write("<fieldset class=\"dxfl-group\" data-name=\"" + Dx.Attr(Name) + "\"" + HiddenStyle + (box ? "" : " style=\"border:0;padding:0;margin:0\"") + ">");
		if (ShowCaption != DefaultBoolean.False && Caption.Length > 0 && box) w.Write("<legend>" + Dx.H(Caption) + "</legend>");
		RenderTable(w, owner, Items, ColCount);
		w.Write("</fieldset>");
	}
}

/// <summary>Tabbed group: each child group is a tab (switching is client-side).</summary>
public class TabbedLayoutGroup : LayoutGroupBase
{
	public int ActiveTabIndex { get => Get("ActiveTabIndex", 0); set => Set("ActiveTabIndex", value); }
	internal override void Render(HtmlTextWriter w, ASPxFormLayout owner)
	{
		var visible = Items.Where(i => i.Visible).ToList();
		w.Write("<div class=\"dxfl-tabs\" data-name=\"" + Dx.Attr(Name) + "\"" + HiddenStyle + "><div class=\"dxtc-tabs\">");
		for (int i = 0; i < visible.Count; i++)
			w.Write("<a href=\"javascript:void(0)\" class=\"dxtc-tab" + (i == ActiveTabIndex ? " dxtc-active" : "") + "\" onclick=\"dx.tab(this," + i + ")\">" + Dx.H(visible[i].Caption) + "</a> ");
		w.Write("</div>");
		for (int i = 0; i < visible.Count; i++)
		{
			w.Write("<div class=\"dxtc-page\"" + (i == ActiveTabIndex ? "" : " style=\"display:none\"") + ">");
			var g = visible[i] as LayoutGroupBase;
			if (g != null) RenderTable(w, owner, g.Items, g.ColCount); else visible[i].Render(w, owner);
			w.Write("</div>");
		}
		w.Write("</div>");
	}
}

public class LayoutItemDataBoundEventArgs : EventArgs
{
	public LayoutItemDataBoundEventArgs(LayoutItem item, object value) { LayoutItem = item; NestedControlValue = value; }
	public LayoutItem LayoutItem { get; }
	public object NestedControlValue { get; }
}
public delegate void LayoutItemDataBoundEventHandler(object sender, LayoutItemDataBoundEventArgs e);

/// <summary>Form layout. DataBind() reads the first row of its data source and puts each field into the
/// nested control of the item with that FieldName, raising LayoutItemDataBound per bound item.</summary>
public class ASPxFormLayout : ASPxWebControl
{
	readonly LayoutItemCollection items = new LayoutItemCollection();
	public ASPxFormLayout() { items.OnAdd = i => i.Attach(this); ShowItemCaptionColon = true; }
	protected override string ClientType { get => "FormLayout"; }
	public LayoutItemCollection Items { get => items; }
	public int ColCount { get; set; }
	public string DataSourceID { get; set; }
	public object DataSource { get; set; }
	public bool ShowItemCaptionColon { get; set; }
	public string RequiredMarkDisplayMode { get; set; }
	public FormLayoutAdaptivitySettings SettingsAdaptivity { get; } = new FormLayoutAdaptivitySettings();
	/// <summary>
	/// Like SettingsAdaptivity, these layout-wide bags are stored but never read when rendering,
	/// unlike DevExpress, where they set defaults for all captions, items and help texts.
	/// </summary>
	public PropertiesBag SettingsItemCaptions { get; } = new PropertiesBag();
	public PropertiesBag SettingsItems { get; } = new PropertiesBag();
	public PropertiesBag SettingsItemHelpTexts { get; } = new PropertiesBag();
	public event LayoutItemDataBoundEventHandler LayoutItemDataBound;
	public event EventHandler DataBound;
	/// <summary>Adaptivity is left to CSS; the layout keeps its columns.</summary>
	internal bool SingleColumn { get => false; }
	bool itemsBound;

	public LayoutItemBase FindItemOrGroupByName(string name) { return Find(items, i => i.Name == name); }
	public LayoutItem FindItemByFieldName(string fieldName) { return Find(items, i => i is LayoutItem && ((LayoutItem)i).FieldName == fieldName) as LayoutItem; }
	static LayoutItemBase Find(IEnumerable<LayoutItemBase> list, Func<LayoutItemBase, bool> match)
	{
		foreach (var i in list)
		{
			if (match(i)) return i;
			var g = i as LayoutGroupBase;
			if (g != null) { var f = Find(g.Items, match); if (f != null) return f; }
		}
		return null;
	}
	static IEnumerable<LayoutItem> AllItems(IEnumerable<LayoutItemBase> list)
	{
		foreach (var i in list)
		{
			if (i is LayoutItem) yield return (LayoutItem)i;
			var g = i as LayoutGroupBase;
			if (g != null) foreach (var c in AllItems(g.Items)) yield return c;
		}
	}

	protected override void OnDataBinding(EventArgs e)
	{
		base.OnDataBinding(e);
		BindItems();
	}
	void BindItems()
	{
		itemsBound = true;
		if (DataSource == null && string.IsNullOrEmpty(DataSourceID)) return;
		var table = Dx.ToTable(Dx.Select(this, DataSource, DataSourceID));
		if (table == null || table.Rows.Count == 0) return;
		DataRow row = table.Rows[0];
		foreach (var item in AllItems(items).ToList())
		{
			if (string.IsNullOrEmpty(item.FieldName)) continue;
			object v = table.Columns.Contains(item.FieldName) ? row[item.FieldName] : null;
			SetNestedValue(item.GetNestedControl(), v);
			LayoutItemDataBound?.Invoke(this, new LayoutItemDataBoundEventArgs(item, v));
		}
		DataBound?.Invoke(this, EventArgs.Empty);
	}
	static void SetNestedValue(Control c, object v)
	{
		if (v is DBNull) v = null;
		if (c is ASPxEditBase) ((ASPxEditBase)c).Value = v;
		else if (c is ITextControl) ((ITextControl)c).Text = Dx.Inv(v);
		else if (c is ICheckBoxControl) ((ICheckBoxControl)c).Checked = Dx.To(v, typeof(bool)) as bool? ?? false;
	}
	protected override void TrackViewState() { base.TrackViewState(); ItemState.Track(items); }
	protected override object SaveViewState() { ViewState["items"] = ItemState.Save(items); return base.SaveViewState(); }
	protected override void LoadViewState(object savedState) { base.LoadViewState(savedState); ItemState.Load(items, ViewState["items"]); }
	protected override void OnPreRender(EventArgs e)
	{
		if (!itemsBound && Page != null && !Page.IsPostBack) BindItems();
		foreach (var i in items) i.SetContentVisible(true);
		base.OnPreRender(e);
	}
	protected override void RenderContents(HtmlTextWriter w) { LayoutGroupBase.RenderTable(w, this, items, ColCount < 1 ? 1 : ColCount); }
}
}
