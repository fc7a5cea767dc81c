// Stand-in for the DevExpress.Web containers: ASPxPanel, ASPxCallbackPanel,
// ASPxPopupControl, ASPxPageControl (tab pages), ASPxSplitter (panes, ContentUrl iframes) and
// the content-control collections they use in markup (PanelCollection, ContentCollection).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
/// <summary>Holds the controls of a panel, popup, tab page, splitter pane or layout item.</summary>
public class ContentControl : Control { }
public class PanelContent : ContentControl { }
public class PopupControlContentControl : ContentControl { }
public class SplitterContentControl : ContentControl { }
public class LayoutItemNestedControlContainer : ContentControl { }

/// <summary>Collection of content controls; adding one adds it to the host control's Controls.</summary>
public class ContentCollection : ItemList<ContentControl>
{
	Control host;
	internal ContentCollection() { OnAdd = c => { if (host != null) host.Controls.Add(c); }; }
	internal void Attach(Control h) { if (host != null) return; host = h; foreach (var c in this) h.Controls.Add(c); }
	internal ContentControl First { get { if (Count == 0) Add(new ContentControl()); return this[0]; } }
	internal void RenderContent(HtmlTextWriter w) { foreach (var c in this) c.RenderControl(w); }
}
public class PanelCollection : ContentCollection { }
public class LayoutItemNestedControlCollection : ContentCollection { }

/// <summary>Panel: renders its PanelCollection content in a div.</summary>
public class ASPxPanel : ASPxWebControl
{
	public ASPxPanel() { PanelCollection.Attach(this); }
	protected override string ClientType { get => "Panel"; }
	public PanelCollection PanelCollection { get; } = new PanelCollection();
	protected override void RenderContents(HtmlTextWriter w) { PanelCollection.RenderContent(w); }
}

/// <summary>Callback panel: PerformCallback(arg) posts back with __EVENTTARGET = UniqueID and
/// __EVENTARGUMENT = arg; the server raises Callback.</summary>
public class ASPxCallbackPanel : ASPxPanel, IPostBackEventHandler
{
	protected override string ClientType { get => "CallbackPanel"; }
	public event CallbackEventHandlerBase Callback;
	/// <summary>
	/// Callback is raised from a full postback, so the whole page runs its life cycle and
	/// re-renders. In DevExpress, an AJAX callback re-renders only the panel's content.
	/// </summary>
	void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
	{
		MarkCallbackTarget();
		Callback?.Invoke(this, new CallbackEventArgsBase(eventArgument));
	}
}

/// <summary>Popup: an overlay shown when ShowOnPageLoad is true. Its shown state is posted in the
/// field named UniqueID ("1"/"0"), so a popup the client opened stays open after a postback.</summary>
public class ASPxPopupControl : ASPxWebControl, IPostBackDataHandler
{
	readonly ContentCollection contentCollection = new ContentCollection();
	public ASPxPopupControl() { contentCollection.Attach(this); ShowHeader = true; ShowCloseButton = true; }
	protected override string ClientType { get => "PopupControl"; }
	public ContentCollection ContentCollection { get => contentCollection; }
	public bool ShowOnPageLoad { get => VS("sop", false); set => SetVS("sop", value); }
	public string HeaderText { get => VS("ht", ""); set => SetVS("ht", value); }
	public string ContentUrl { get => VS("cu", ""); set => SetVS("cu", value); }
	public bool ShowHeader { get; set; }
	public bool ShowCloseButton { get; set; }
	public bool Modal { get; set; }
	/// <summary>
	/// SettingsAdaptivity is accepted from markup but never read, unlike DevExpress, where it
	/// changes the popup's layout on small screens.
	/// </summary>
	public PropertiesBag SettingsAdaptivity { get; } = new PropertiesBag();
	bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
	{
		string v = postCollection[postDataKey];
		if (v == "1" || v == "0") ShowOnPageLoad = v == "1";
		return false;
	}
	void IPostBackDataHandler.RaisePostDataChangedEvent() { }
	protected override void AddClientOptions(Dictionary<string, object> o) { if (Modal) o["modal"] = true; }
	protected override void AddAttributesToRender(HtmlTextWriter w)
	{
		w.AddStyleAttribute(HtmlTextWriterStyle.Display, ShowOnPageLoad ? "block" : "none");
		w.AddStyleAttribute("position", "fixed");
		w.AddStyleAttribute("inset", "0");
		w.AddStyleAttribute("z-index", "1000");
		if (Modal) w.AddStyleAttribute("background", "rgba(0,0,0,.3)");
		else w.AddStyleAttribute("pointer-events", "none");
		w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
		w.AddAttribute(HtmlTextWriterAttribute.Class, "dxpc" + (string.IsNullOrEmpty(CssClass) ? "" : " " + CssClass));
		if (RightToLeft == DefaultBoolean.True) w.AddAttribute(HtmlTextWriterAttribute.Dir, "rtl");
	}
	protected override void RenderContents(HtmlTextWriter w)
	{
		w.Write("<input type=\"hidden\" id=\"" + ClientID + "_S\" name=\"" + UniqueID + "\" value=\"" + (ShowOnPageLoad ? "1" : "0") + "\" />");
		string width = Width.IsEmpty ? "" : "width:" + Width + ";";
		string height = Height.IsEmpty ? "" : "height:" + Height + ";";
		w.Write("<div class=\"dxpc-w\" style=\"pointer-events:auto;position:absolute;top:10%;left:50%;transform:translateX(-50%);max-width:95%;background:#fff;border:1px solid #888;box-shadow:0 2px 8px rgba(0,0,0,.3);" + width + "\">");
		if (ShowHeader)
		{
			w.Write("<div class=\"dxpc-h\" style=\"padding:4px 8px;background:#eee;display:flex;justify-content:space-between\"><span class=\"dxpc-ht\">" + Enc(HeaderText) + "</span>");
			if (ShowCloseButton) w.Write("<a href=\"javascript:void(0)\" class=\"dxpc-close\" onclick=\"dx.o('" + ClientID + "').Hide()\">&#215;</a>");
			w.Write("</div>");
		}
		w.Write("<div class=\"dxpc-c\" style=\"padding:8px;overflow:auto;" + height + "\">");
		if (ContentUrl.Length > 0) w.Write("<iframe src=\"" + Dx.Attr(ResolveClientUrl(ContentUrl)) + "\" style=\"width:100%;height:100%;border:0\"></iframe>");
		else contentCollection.RenderContent(w);
		w.Write("</div>");
		w.Write("</div>");
	}
}

/// <summary>Item with content (tab page, splitter pane).</summary>
public abstract class ContentItem : CollectionItem
{
	readonly ContentCollection contentCollection = new ContentCollection();
	public ContentCollection ContentCollection { get => contentCollection; }
	internal virtual void Attach(Control host) { contentCollection.Attach(host); }
	public ControlCollection Controls { get => contentCollection.First.Controls; }
	public string Name { get => Get("Name", ""); set => Set("Name", value); }
	public string Text { get => Get("Text", ""); set => Set("Text", value); }
	public bool Visible { get => Get("Visible", true); set => Set("Visible", value); }
	public bool ClientVisible { get => Get("ClientVisible", true); set => Set("ClientVisible", value); }
	public bool Enabled { get => Get("Enabled", true); set => Set("Enabled", value); }
	internal void SetContentVisible(bool v) { foreach (var c in contentCollection) c.Visible = v; }
	internal void RenderContent(HtmlTextWriter w) { contentCollection.RenderContent(w); }
}

public class TabPage : ContentItem, INamedItem
{
	public TabPage() { }
	public TabPage(string text) { Text = text; }
	public int Index { get; internal set; }
	/// <summary>
	/// TabImage and TabStyle are only parsed. The tab renders as its text alone, while DevExpress
	/// draws the tab image and applies the tab style.
	/// </summary>
	public PropertiesBag TabImage { get; } = new PropertiesBag();
	public PropertiesBag TabStyle { get; } = new PropertiesBag();
}
public class TabPageCollection : ItemList<TabPage>
{
	public TabPage Add(string text) { var p = new TabPage(text); Add(p); return p; }
}

public class TabControlEventArgs : EventArgs
{
	public TabControlEventArgs(TabPage tab) { Tab = tab; }
	public TabPage Tab { get; }
}
public class TabControlCancelEventArgs : TabControlEventArgs
{
	public TabControlCancelEventArgs(TabPage tab) : base(tab) { }
	public bool Cancel { get; set; }
}
public delegate void TabControlEventHandler(object source, TabControlEventArgs e);
public delegate void TabControlCancelEventHandler(object source, TabControlCancelEventArgs e);

/// <summary>Page control: tabs switch on the client; the active index is posted in the field named UniqueID.
/// With AutoPostBack a tab click posts back "TAB|i".</summary>
public class ASPxPageControl : ASPxWebControl, IPostBackDataHandler, IPostBackEventHandler
{
	readonly TabPageCollection tabPages = new TabPageCollection();
	public ASPxPageControl() { tabPages.OnAdd = p => { p.Attach(this); p.Index = tabPages.IndexOf(p); }; }
	protected override string ClientType { get => "PageControl"; }
	public TabPageCollection TabPages { get => tabPages; }
	public int ActiveTabIndex { get => VS("ati", 0); set => SetVS("ati", value); }
	public bool AutoPostBack { get; set; }
	public event TabControlCancelEventHandler ActiveTabChanging;
	public event TabControlEventHandler ActiveTabChanged;
	int postedFrom = -1;
	protected override void TrackViewState() { base.TrackViewState(); ItemState.Track(tabPages); }
	protected override object SaveViewState() { ViewState["items"] = ItemState.Save(tabPages); return base.SaveViewState(); }
	protected override void LoadViewState(object savedState) { base.LoadViewState(savedState); ItemState.Load(tabPages, ViewState["items"]); }
	bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
	{
		int i;
		if (!int.TryParse(postCollection[postDataKey], NumberStyles.Integer, Dx.IC, out i) || i == ActiveTabIndex) return false;
		postedFrom = ActiveTabIndex;
		ActiveTabIndex = i;
		return true;
	}
	void IPostBackDataHandler.RaisePostDataChangedEvent() { if (AutoPostBack) ChangeTab(postedFrom, ActiveTabIndex); }
	void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
	{
		MarkCallbackTarget();
		if (eventArgument != null && eventArgument.StartsWith("TAB|", StringComparison.Ordinal))
			ChangeTab(ActiveTabIndex, int.Parse(eventArgument.Substring(4), Dx.IC));
	}
	void ChangeTab(int from, int to)
	{
		if (to < 0 || to >= tabPages.Count) return;
		var e = new TabControlCancelEventArgs(tabPages[to]);
		ActiveTabChanging?.Invoke(this, e);
		if (e.Cancel) { ActiveTabIndex = from; return; }
		ActiveTabIndex = to;
		ActiveTabChanged?.Invoke(this, new TabControlEventArgs(tabPages[to]));
	}
	protected override void OnPreRender(EventArgs e)
	{
		foreach (var p in tabPages) p.SetContentVisible(p.Visible);
		base.OnPreRender(e);
	}
	protected override void AddClientOptions(Dictionary<string, object> o) { if (AutoPostBack) o["autoPostBack"] = true; }
	protected override void RenderContents(HtmlTextWriter w)
	{
		int active = ActiveTabIndex;
		w.Write("<input type=\"hidden\" id=\"" + ClientID + "_A\" name=\"" + UniqueID + "\" value=\"" + active.ToString(Dx.IC) + "\" />");
		w.Write("<div class=\"dxtc-tabs\">");
		for (int i = 0; i < tabPages.Count; i++)
		{
			var p = tabPages[i];
			if (!p.Visible) continue;
			w.Write("<a href=\"javascript:void(0)\" class=\"dxtc-tab" + (i == active ? " dxtc-active" : "") + "\" data-i=\"" + i + "\"" + (p.ClientVisible ? "" : " style=\"display:none\"") +
				" onclick=\"dx.o('" + ClientID + "').SetActiveTabIndex(" + i + ",true)\">" + Enc(p.Text) + "</a> ");
		}
		w.Write("</div>");
		for (int i = 0; i < tabPages.Count; i++)
		{
			if (!tabPages[i].Visible) continue;
			w.Write("<div class=\"dxtc-page\" data-i=\"" + i + "\"" + (i == active ? "" : " style=\"display:none\"") + ">");
			tabPages[i].RenderContent(w);
			w.Write("</div>");
		}
	}
}

public enum Orientation { Horizontal, Vertical }

public class SplitterPane : ContentItem, INamedItem
{
	readonly SplitterPaneCollection panes = new SplitterPaneCollection();
	Control host;
	public SplitterPane() { panes.OnAdd = p => { if (host != null) p.Attach(host); }; }
	public SplitterPane(string name) : this() { Name = name; }
	public SplitterPaneCollection Panes { get => panes; }
	public string ContentUrl { get => Get("ContentUrl", ""); set => Set("ContentUrl", value); }
	public Unit Size { get => Get("Size", Unit.Empty); set => Set("Size", value); }
	public bool Collapsed { get => Get("Collapsed", false); set => Set("Collapsed", value); }
	/// <summary>
	/// PaneStyle and Separator settings are never applied here, unlike DevExpress.
	/// </summary>
	public PropertiesBag PaneStyle { get; } = new PropertiesBag();
	public PropertiesBag Separator { get; } = new PropertiesBag();
	internal override void Attach(Control h) { host = h; base.Attach(h); foreach (var p in panes) p.Attach(h); }
	internal override IEnumerable<CollectionItem> ChildItems { get => panes; }
}
public class SplitterPaneCollection : ItemList<SplitterPane>
{
	public SplitterPane GetByName(string name) { return FindByName(name); }
	public SplitterPane Add(string name) { var p = new SplitterPane(name); Add(p); return p; }
}

/// <summary>Splitter: panes side by side (nested panes alternate direction); a pane with ContentUrl shows an iframe.</summary>
public class ASPxSplitter : ASPxWebControl
{
	readonly SplitterPaneCollection panes = new SplitterPaneCollection();
	public ASPxSplitter() { panes.OnAdd = p => p.Attach(this); }
	protected override string ClientType { get => "Splitter"; }
	public SplitterPaneCollection Panes { get => panes; }
	public Orientation Orientation { get; set; }
	public bool FullscreenMode { get; set; }
	/// <summary>
	/// The collapse-button flags are stored but no buttons are rendered, whereas DevExpress shows
	/// collapse buttons on the separator when they are true.
	/// </summary>
	public bool ShowCollapseBackwardButton { get; set; }
	public bool ShowCollapseForwardButton { get; set; }
	public SplitterPane GetPaneByName(string name) { return Find(panes, name); }
	static SplitterPane Find(SplitterPaneCollection list, string name)
	{
		foreach (var p in list) { if (p.Name == name) return p; var f = Find(p.Panes, name); if (f != null) return f; }
		return null;
	}
	protected override void TrackViewState() { base.TrackViewState(); ItemState.Track(panes); }
	protected override object SaveViewState() { ViewState["items"] = ItemState.Save(panes); return base.SaveViewState(); }
	protected override void LoadViewState(object savedState) { base.LoadViewState(savedState); ItemState.Load(panes, ViewState["items"]); }
	protected override void AddAttributesToRender(HtmlTextWriter w)
	{
		w.AddStyleAttribute("display", "flex");
		w.AddStyleAttribute("flex-direction", Orientation == Orientation.Horizontal ? "row" : "column");
		if (FullscreenMode) w.AddStyleAttribute(HtmlTextWriterStyle.Height, "100vh");
		else if (Height.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Height, "600px");
		base.AddAttributesToRender(w);
	}
	protected override void RenderContents(HtmlTextWriter w) { RenderPanes(w, panes, Orientation == Orientation.Horizontal); }
	void RenderPanes(HtmlTextWriter w, SplitterPaneCollection list, bool horizontal)
	{
		foreach (var p in list)
		{
			if (!p.Visible) continue;
			string size = p.Size.IsEmpty ? "flex:1 1 0;" : "flex:0 0 " + p.Size + ";";
			w.Write("<div class=\"dxsplitter-pane\" data-name=\"" + Dx.Attr(p.Name) + "\" style=\"" + size + "overflow:auto;display:" + (p.Collapsed ? "none" : "flex") +
				";flex-direction:" + (horizontal ? "column" : "row") + ";min-width:0;min-height:0;border:1px solid #ddd\">");
			if (p.Panes.Count > 0) { w.Write("<div style=\"display:flex;flex:1;flex-direction:" + (horizontal ? "column" : "row") + "\">"); RenderPanes(w, p.Panes, !horizontal); w.Write("</div>"); }
			else if (p.ContentUrl.Length > 0)
				w.Write("<iframe src=\"" + Dx.Attr(ResolveClientUrl(p.ContentUrl)) + "\" style=\"flex:1;width:100%;height:100%;border:0\"></iframe>");
			else p.RenderContent(w);
			w.Write("</div>");
		}
	}
}
}
