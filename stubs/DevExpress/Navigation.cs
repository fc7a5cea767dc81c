// Stand-in for the DevExpress.Web navigation controls: ASPxNavBar (groups/items), ASPxMenu and
// MenuItem, ASPxTreeView (incl. virtual mode), ASPxPager, and DevExpress.Web.Bootstrap.BootstrapMenu.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
/// <summary>Shared members of menu, navbar and tree items.</summary>
public abstract class NavItemBase : CollectionItem, INamedItem
{
	public string Name { get => Get("Name", ""); set => Set("Name", value); }
	public string Text { get => Get("Text", ""); set => Set("Text", value); }
	public string NavigateUrl { get => Get("NavigateUrl", ""); set => Set("NavigateUrl", value); }
	public bool Visible { get => Get("Visible", true); set => Set("Visible", value); }
	public bool ClientVisible { get => Get("ClientVisible", true); set => Set("ClientVisible", value); }
	public bool Enabled { get => Get("Enabled", true); set => Set("Enabled", value); }
	public bool ClientEnabled { get => Get("ClientEnabled", true); set => Set("ClientEnabled", value); }
	public bool Selected { get => Get("Selected", false); set => Set("Selected", value); }
	/// <summary>
	/// Image is only stored: no menu or nav bar rendering here ever shows it, unlike DevExpress,
	/// which draws the item image next to its text.
	/// </summary>
	public PropertiesBag Image { get; } = new PropertiesBag();
	/// <summary>Writes the item link: an href when NavigateUrl is set, else a client click (dx.js).</summary>
	internal void RenderLink(HtmlTextWriter w, Control owner, string clientId, string path, string css)
	{
		string url = NavigateUrl.Length > 0 ? owner.ResolveClientUrl(NavigateUrl) : null;
		w.Write("<a class=\"" + css + (Selected ? " dx-selected" : "") + "\" data-path=\"" + path + "\" data-name=\"" + Dx.Attr(Name) + "\"" +
			(url != null ? " href=\"" + Dx.Attr(url) + "\"" : " href=\"javascript:void(0)\"") +
			(Enabled && ClientEnabled ? " onclick=\"return dx.o('" + clientId + "').itemClick(this,event)\"" : " aria-disabled=\"true\"") + ">" + Dx.H(Text) + "</a>");
	}
}

public class MenuItem : NavItemBase
{
	readonly MenuItemCollection items;
	public MenuItem() { items = new MenuItemCollection(this); }
	public MenuItem(string text) : this() { Text = text; }
	public MenuItem(string text, string name) : this() { Text = text; Name = name; }
	public MenuItemCollection Items { get => items; }
	public MenuItem Parent { get; internal set; }
	public int Index { get => Collection == null ? -1 : Collection.IndexOf(this); }
	internal MenuItemCollection Collection;
	public Style ItemStyle { get; } = new Style();
	internal override IEnumerable<CollectionItem> ChildItems { get => items; }
	internal string StyleAttr { get => Dx.Css(ItemStyle); }
}
public class MenuItemCollection : ItemList<MenuItem>
{
	public MenuItemCollection() { OnAdd = i => i.Collection = this; }
	internal MenuItemCollection(MenuItem parent) { OnAdd = i => { i.Parent = parent; i.Collection = this; }; }
	public MenuItem Add(string text) { var i = new MenuItem(text); Add(i); return i; }
	public MenuItem Add(string text, string name) { var i = new MenuItem(text, name); Add(i); return i; }
}

public class MenuItemEventArgs : EventArgs
{
	public MenuItemEventArgs(MenuItem item) { Item = item; }
	public MenuItem Item { get; }
}
public delegate void MenuItemEventHandler(object source, MenuItemEventArgs e);

/// <summary>Base of ASPxMenu and BootstrapMenu: items rendered as nested lists; an item without
/// NavigateUrl posts back "ITEM|path" (path = indices joined by '.') when AutoPostBack or a server ItemClick is set.</summary>
public abstract class ASPxMenuBase : ASPxWebControl, IPostBackEventHandler
{
	readonly MenuItemCollection items = new MenuItemCollection();
	public MenuItemCollection Items { get => items; }
	public bool AutoPostBack { get; set; }
	public Orientation Orientation { get; set; }
	/// <summary>
	/// DataSourceID is only stored: data binding here creates no items from a data source and only
	/// raises ItemDataBound for the items already in Items, unlike DevExpress, which builds the
	/// item tree from the bound hierarchical data source.
	/// </summary>
	public string DataSourceID { get; set; }
	public MenuItem SelectedItem { get => All(items).FirstOrDefault(i => i.Selected); set { foreach (var i in All(items)) i.Selected = i == value; } }
	public MenuItem FindItemByName(string name) { return All(items).FirstOrDefault(i => i.Name == name); }
	public event EventHandler DataBound;
	internal static IEnumerable<MenuItem> All(IEnumerable<MenuItem> list)
	{
		foreach (var i in list) { yield return i; foreach (var c in All(i.Items)) yield return c; }
	}
	protected abstract void RaiseItemDataBound(MenuItem item);
	protected abstract void RaiseItemClick(MenuItem item);
	protected abstract bool HasItemClick { get; }
	protected override void OnDataBinding(EventArgs e)
	{
		base.OnDataBinding(e);
		foreach (var i in All(items).ToList()) RaiseItemDataBound(i);
		DataBound?.Invoke(this, EventArgs.Empty);
	}
	protected override void TrackViewState() { base.TrackViewState(); ItemState.Track(items); }
	protected override object SaveViewState() { ViewState["items"] = ItemState.Save(items); return base.SaveViewState(); }
	protected override void LoadViewState(object savedState) { base.LoadViewState(savedState); ItemState.Load(items, ViewState["items"]); }
	void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
	{
		MarkCallbackTarget();
		if (eventArgument == null || !eventArgument.StartsWith("ITEM|", StringComparison.Ordinal)) return;
		MenuItem item = null; IList<MenuItem> list = items;
		foreach (var part in eventArgument.Substring(5).Split('.')) { int i = int.Parse(part, Dx.IC); item = list[i]; list = item.Items; }
		if (item != null) RaiseItemClick(item);
	}
	protected override void AddClientOptions(Dictionary<string, object> o) { if (AutoPostBack || HasItemClick) o["autoPostBack"] = true; }
	protected override void RenderContents(HtmlTextWriter w) { RenderItems(w, items, ""); }
	void RenderItems(HtmlTextWriter w, MenuItemCollection list, string prefix)
	{
		bool horizontal = prefix.Length == 0 && Orientation == Orientation.Horizontal;
		w.Write("<ul class=\"dxm-items\" style=\"list-style:none;margin:0;padding:0" + (horizontal ? ";display:flex;flex-wrap:wrap;gap:8px" : "") + "\">");
		for (int i = 0; i < list.Count; i++)
		{
			var it = list[i];
			if (!it.Visible) continue;
			string path = prefix + i;
			w.Write("<li class=\"dxm-item\" style=\"" + (it.ClientVisible ? "" : "display:none;") + it.StyleAttr + "\">");
			it.RenderLink(w, this, ClientID, path, "dxm-link");
			if (it.Items.Count > 0) RenderItems(w, it.Items, path + ".");
			w.Write("</li>");
		}
		w.Write("</ul>");
	}
}

public class ASPxMenu : ASPxMenuBase
{
	protected override string ClientType { get => "Menu"; }
	public event MenuItemEventHandler ItemClick;
	public event MenuItemEventHandler ItemDataBound;
	protected override bool HasItemClick { get => ItemClick != null; }
	protected override void RaiseItemDataBound(MenuItem item) { ItemDataBound?.Invoke(this, new MenuItemEventArgs(item)); }
	protected override void RaiseItemClick(MenuItem item) { ItemClick?.Invoke(this, new MenuItemEventArgs(item)); }
}

public class NavBarItem : NavItemBase
{
	public NavBarItem() { }
	public NavBarItem(string text) { Text = text; }
	public NavBarItem(string text, string name) { Text = text; Name = name; }
	public NavBarGroup Group { get; internal set; }
	public int Index { get => Group == null ? -1 : Group.Items.IndexOf(this); }
}
public class NavBarItemCollection : ItemList<NavBarItem>
{
	public NavBarItemCollection() { }
	internal NavBarItemCollection(NavBarGroup g) { OnAdd = i => i.Group = g; }
	public NavBarItem Add(string text) { var i = new NavBarItem(text); Add(i); return i; }
	public NavBarItem Add(string text, string name) { var i = new NavBarItem(text, name); Add(i); return i; }
}
public class NavBarGroup : CollectionItem, INamedItem
{
	readonly NavBarItemCollection items;
	public NavBarGroup() { items = new NavBarItemCollection(this); }
	public NavBarGroup(string text) : this() { Text = text; }
	public NavBarGroup(string text, string name) : this(text) { Name = name; }
	public NavBarItemCollection Items { get => items; }
	public string Name { get => Get("Name", ""); set => Set("Name", value); }
	public string Text { get => Get("Text", ""); set => Set("Text", value); }
	public bool Visible { get => Get("Visible", true); set => Set("Visible", value); }
	public bool ClientVisible { get => Get("ClientVisible", true); set => Set("ClientVisible", value); }
	public bool Expanded { get => Get("Expanded", true); set => Set("Expanded", value); }
	public string NavigateUrl { get => Get("NavigateUrl", ""); set => Set("NavigateUrl", value); }
	public int Index { get; internal set; }
	/// <summary>
	/// HeaderImage and HeaderStyle are only stored: the group header is always written as plain
	/// bold text, unlike DevExpress, which applies the header image and style.
	/// </summary>
	public PropertiesBag HeaderImage { get; } = new PropertiesBag();
	public PropertiesBag HeaderStyle { get; } = new PropertiesBag();
	internal override IEnumerable<CollectionItem> ChildItems { get => items; }
}
public class NavBarGroupCollection : ItemList<NavBarGroup>
{
	public NavBarGroupCollection() { OnAdd = g => g.Index = IndexOf(g); }
	public NavBarGroup Add(string text) { var g = new NavBarGroup(text); Add(g); return g; }
}
/// <summary>All items of all groups, in order.</summary>
public class NavBarItems : IEnumerable<NavBarItem>
{
	readonly NavBarGroupCollection groups;
	internal NavBarItems(NavBarGroupCollection groups) { this.groups = groups; }
	List<NavBarItem> List { get => groups.SelectMany(g => g.Items).ToList(); }
	public int Count { get => List.Count; }
	public NavBarItem this[int index] { get => List[index]; }
	public NavBarItem FindByName(string name) { return List.FirstOrDefault(i => i.Name == name); }
	public IEnumerator<NavBarItem> GetEnumerator() { return List.GetEnumerator(); }
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

public class NavBarItemEventArgs : EventArgs
{
	public NavBarItemEventArgs(NavBarItem item) { Item = item; }
	public NavBarItem Item { get; }
}
public delegate void NavBarItemEventHandler(object source, NavBarItemEventArgs e);

/// <summary>Nav bar: groups with item links. DataBind() raises ItemDataBound for every item, then DataBound.
/// An item without NavigateUrl posts back "ITEM|g.i" when AutoPostBack or a server ItemClick is set.</summary>
public class ASPxNavBar : ASPxWebControl, IPostBackEventHandler
{
	readonly NavBarGroupCollection groups = new NavBarGroupCollection();
	public ASPxNavBar() { Items = new NavBarItems(groups); }
	protected override string ClientType { get => "NavBar"; }
	public NavBarGroupCollection Groups { get => groups; }
	public NavBarItems Items { get; }
	public bool AutoPostBack { get; set; }
	/// <summary>
	/// AllowSelectItem is ignored: an item click postback selects the item whether or not it is
	/// set, while in DevExpress items can be selected only when it is true.
	/// </summary>
	public bool AllowSelectItem { get; set; }
	/// <summary>
	/// DataSourceID is only stored: binding adds no groups or items from a data source, unlike
	/// DevExpress.
	/// </summary>
	public string DataSourceID { get; set; }
	public NavBarGroup ActiveGroup { get => groups.FirstOrDefault(g => g.Expanded); set { if (value != null) value.Expanded = true; } }
	public NavBarItem SelectedItem
	{
		get => Items.FirstOrDefault(i => i.Selected);
		set { foreach (var i in Items) i.Selected = i == value; }
	}
	public event NavBarItemEventHandler ItemClick;
	public event NavBarItemEventHandler ItemDataBound;
	public event EventHandler DataBound;
	protected override void OnDataBinding(EventArgs e)
	{
		base.OnDataBinding(e);
		foreach (var i in Items.ToList()) ItemDataBound?.Invoke(this, new NavBarItemEventArgs(i));
		DataBound?.Invoke(this, EventArgs.Empty);
	}
	protected override void TrackViewState() { base.TrackViewState(); ItemState.Track(groups); }
	protected override object SaveViewState() { ViewState["items"] = ItemState.Save(groups); return base.SaveViewState(); }
	protected override void LoadViewState(object savedState) { base.LoadViewState(savedState); ItemState.Load(groups, ViewState["items"]); }
	void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
	{
		MarkCallbackTarget();
		if (eventArgument == null || !eventArgument.StartsWith("ITEM|", StringComparison.Ordinal)) return;
		var p = eventArgument.Substring(5).Split('.');
		var item = groups[int.Parse(p[0], Dx.IC)].Items[int.Parse(p[1], Dx.IC)];
		SelectedItem = item;
		ItemClick?.Invoke(this, new NavBarItemEventArgs(item));
	}
	protected override void AddClientOptions(Dictionary<string, object> o) { if (AutoPostBack || ItemClick != null) o["autoPostBack"] = true; }
	protected override void RenderContents(HtmlTextWriter w)
	{
		for (int g = 0; g < groups.Count; g++)
		{
			var grp = groups[g];
			if (!grp.Visible) continue;
			w.Write("<div class=\"dxnb-group\" data-i=\"" + g + "\"" + (grp.ClientVisible ? "" : " style=\"display:none\"") + ">");
			w.Write("<div class=\"dxnb-header\" onclick=\"dx.toggleNext(this)\" style=\"cursor:pointer;font-weight:bold\">" + Dx.H(grp.Text) + "</div>");
			w.Write("<ul class=\"dxnb-items\" style=\"list-style:none;margin:0;padding:0 1em;" + (grp.Expanded ? "" : "display:none") + "\">");
			for (int i = 0; i < grp.Items.Count; i++)
			{
				var it = grp.Items[i];
				if (!it.Visible) continue;
				w.Write("<li class=\"dxnb-item\"" + (it.ClientVisible ? "" : " style=\"display:none\"") + ">");
				it.RenderLink(w, this, ClientID, g + "." + i, "dxnb-link");
				w.Write("</li>");
			}
			w.Write("</ul></div>");
		}
	}
}

public class TreeViewNode : CollectionItem, INamedItem
{
	readonly TreeViewNodeCollection nodes;
	public TreeViewNode() { nodes = new TreeViewNodeCollection(this); }
	public TreeViewNode(string text) : this() { Text = text; }
	public TreeViewNode(string text, string name) : this(text) { Name = name; }
	public string Name { get => Get("Name", ""); set => Set("Name", value); }
	public string Text { get => Get("Text", ""); set => Set("Text", value); }
	public string NavigateUrl { get => Get("NavigateUrl", ""); set => Set("NavigateUrl", value); }
	public bool Expanded { get => Get("Expanded", false); set => Set("Expanded", value); }
	public bool Visible { get => Get("Visible", true); set => Set("Visible", value); }
	public object DataItem { get; internal set; }
	public TreeViewNode Parent { get; internal set; }
	public TreeViewNodeCollection Nodes { get => nodes; }
	internal override IEnumerable<CollectionItem> ChildItems { get => nodes; }
}
public class TreeViewNodeCollection : ItemList<TreeViewNode>
{
	public TreeViewNodeCollection() { }
	internal TreeViewNodeCollection(TreeViewNode parent) { OnAdd = n => n.Parent = parent; }
	public TreeViewNode Add(string text) { var n = new TreeViewNode(text); Add(n); return n; }
}
public class TreeViewVirtualNode : TreeViewNode
{
	public TreeViewVirtualNode(string name, string text) { Name = name; Text = text; }
	public bool IsLeaf { get; set; }
}

public class TreeViewVirtualModeCreateChildrenEventArgs : EventArgs
{
	public TreeViewVirtualModeCreateChildrenEventArgs(string nodeName) { NodeName = nodeName; }
	public string NodeName { get; }
	public IEnumerable<TreeViewVirtualNode> Children { get; set; }
}
public delegate void TreeViewVirtualModeCreateChildrenEventHandler(object source, TreeViewVirtualModeCreateChildrenEventArgs e);
public class TreeViewNodeEventArgs : EventArgs
{
	public TreeViewNodeEventArgs(TreeViewNode node) { Node = node; }
	public TreeViewNode Node { get; }
}
public class TreeViewNodeCancelEventArgs : TreeViewNodeEventArgs
{
	public TreeViewNodeCancelEventArgs(TreeViewNode node) : base(node) { }
	public bool Cancel { get; set; }
}
public delegate void TreeViewNodeEventHandler(object source, TreeViewNodeEventArgs e);
public delegate void TreeViewNodeCancelEventHandler(object source, TreeViewNodeCancelEventArgs e);

/// <summary>Tree view. In virtual mode (VirtualModeCreateChildren handled) the tree is built when rendered:
/// the root's children come from NodeName = null, expanded nodes ask for theirs. Postbacks:
/// "EXPAND|name", "COLLAPSE|name", "NODE|name" (NodeClick).</summary>
public class ASPxTreeView : ASPxWebControl, IPostBackEventHandler
{
	readonly TreeViewNodeCollection nodes = new TreeViewNodeCollection();
	protected override string ClientType { get => "TreeView"; }
	public TreeViewNodeCollection Nodes { get => nodes; }
	/// <summary>
	/// ShowExpandButtons and EnableAnimation are ignored: an expand button is drawn for every node
	/// that has children, and nodes open without animation, unlike DevExpress, where setting
	/// ShowExpandButtons to false hides the buttons.
	/// </summary>
	public bool ShowExpandButtons { get; set; }
	public bool EnableAnimation { get; set; }
	public bool AutoPostBack { get; set; }
	/// <summary>
	/// DataSourceID is only stored: no nodes are created from a data source here, unlike
	/// DevExpress, which builds nodes from the bound data.
	/// </summary>
	public string DataSourceID { get; set; }
	public string SelectedNodeName { get => VS("sel", ""); set => SetVS("sel", value); }
	public TreeViewNode SelectedNode { get => FindNodeByName(SelectedNodeName); set => SelectedNodeName = value == null ? "" : value.Name; }
	public event TreeViewVirtualModeCreateChildrenEventHandler VirtualModeCreateChildren;
	public event TreeViewNodeCancelEventHandler ExpandedChanging;
	public event TreeViewNodeEventHandler ExpandedChanged;
	public event TreeViewNodeEventHandler NodeClick;
	public event EventHandler DataBound;
	bool Virtual { get => VirtualModeCreateChildren != null; }
	List<string> Expanded { get { var l = ViewState["exp"] as List<string>; if (l == null) ViewState["exp"] = l = new List<string>(); return l; } }
	bool AllExpanded { get => VS("all", false); set => SetVS("all", value); }
	bool built;

	public TreeViewNode FindNodeByName(string name) { EnsureTree(); return Find(nodes, n => n.Name == name); }
	static TreeViewNode Find(IEnumerable<TreeViewNode> list, Func<TreeViewNode, bool> m)
	{
		foreach (var n in list) { if (m(n)) return n; var f = Find(n.Nodes, m); if (f != null) return f; }
		return null;
	}
	public void ExpandAll() { AllExpanded = true; Expanded.Clear(); built = false; if (!Virtual) SetExpanded(nodes, true); }
	public void CollapseAll() { AllExpanded = false; Expanded.Clear(); built = false; if (!Virtual) SetExpanded(nodes, false); }
	static void SetExpanded(IEnumerable<TreeViewNode> list, bool v) { foreach (var n in list) { n.Expanded = v; SetExpanded(n.Nodes, v); } }
	public void RefreshVirtualTree() { built = false; }
	protected override void OnDataBinding(EventArgs e) { base.OnDataBinding(e); built = false; DataBound?.Invoke(this, EventArgs.Empty); }

	void EnsureTree()
	{
		if (!Virtual || built) return;
		built = true;
		nodes.Clear();
		Build(nodes, null, 0);
	}
	void Build(TreeViewNodeCollection into, string name, int depth)
	{
		if (depth > 64) return;
		var e = new TreeViewVirtualModeCreateChildrenEventArgs(name);
		VirtualModeCreateChildren(this, e);
		if (e.Children == null) return;
		foreach (var child in e.Children.ToList())
		{
			into.Add(child);
			if (!child.IsLeaf && (AllExpanded || Expanded.Contains(child.Name))) { child.Expanded = true; Build(child.Nodes, child.Name, depth + 1); }
		}
	}
	void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
	{
		MarkCallbackTarget();
		if (eventArgument == null) return;
		int bar = eventArgument.IndexOf('|');
		if (bar < 0) return;
		string cmd = eventArgument.Substring(0, bar), name = eventArgument.Substring(bar + 1);
		var node = FindNodeByName(name) ?? new TreeViewNode(name, name);
		if (cmd == "NODE")
		{
			SelectedNodeName = name;
			NodeClick?.Invoke(this, new TreeViewNodeEventArgs(node));
			return;
		}
		bool expand = cmd == "EXPAND";
		var ce = new TreeViewNodeCancelEventArgs(node);
		ExpandedChanging?.Invoke(this, ce);
		if (ce.Cancel) return;
		if (expand && !Expanded.Contains(name)) Expanded.Add(name);
		if (!expand) { Expanded.Remove(name); if (AllExpanded) { AllExpanded = false; } }
		node.Expanded = expand;
		built = false;
		ExpandedChanged?.Invoke(this, new TreeViewNodeEventArgs(node));
	}
	protected override void AddClientOptions(Dictionary<string, object> o) { if (AutoPostBack || NodeClick != null) o["autoPostBack"] = true; }
	protected override void RenderContents(HtmlTextWriter w) { EnsureTree(); RenderNodes(w, nodes); }
	void RenderNodes(HtmlTextWriter w, TreeViewNodeCollection list)
	{
		w.Write("<ul class=\"dxtv-nodes\" style=\"list-style:none;padding-inline-start:1.2em;margin:0\">");
		foreach (var n in list)
		{
			if (!n.Visible) continue;
			var vn = n as TreeViewVirtualNode;
			bool hasChildren = vn != null ? !vn.IsLeaf : n.Nodes.Count > 0;
			w.Write("<li class=\"dxtv-node\" data-name=\"" + Dx.Attr(n.Name) + "\">");
			if (hasChildren) w.Write("<a href=\"javascript:void(0)\" class=\"dxtv-btn\" onclick=\"dx.o('" + ClientID + "').toggle(this)\">" + (n.Expanded ? "&#8722;" : "+") + "</a> ");
			w.Write("<a class=\"dxtv-text" + (n.Name == SelectedNodeName && n.Name.Length > 0 ? " dx-selected" : "") + "\" href=\"" + (n.NavigateUrl.Length > 0 ? Dx.Attr(ResolveClientUrl(n.NavigateUrl)) : "javascript:void(0)") +
				"\" onclick=\"return dx.o('" + ClientID + "').nodeClick(this,event)\">" + Dx.H(n.Text) + "</a>");
			if (n.Expanded && n.Nodes.Count > 0) RenderNodes(w, n.Nodes);
			w.Write("</li>");
		}
		w.Write("</ul>");
	}
}

/// <summary>Pager: page links post back "PAGE|i" and raise PageIndexChanged.</summary>
public class ASPxPager : ASPxWebControl, IPostBackEventHandler
{
	protected override string ClientType { get => "Pager"; }
	public int ItemCount { get => VS("ic", 0); set => SetVS("ic", value); }
	public int ItemsPerPage { get => VS("ipp", 10); set => SetVS("ipp", value); }
	public int PageIndex { get => VS("pi", 0); set => SetVS("pi", value); }
	public int PageCount { get => ItemsPerPage <= 0 ? 1 : Math.Max(1, (ItemCount + ItemsPerPage - 1) / ItemsPerPage); }
	public event EventHandler PageIndexChanged;
	void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
	{
		MarkCallbackTarget();
		if (eventArgument == null || !eventArgument.StartsWith("PAGE|", StringComparison.Ordinal)) return;
		PageIndex = int.Parse(eventArgument.Substring(5), Dx.IC);
		PageIndexChanged?.Invoke(this, EventArgs.Empty);
	}
	protected override void RenderContents(HtmlTextWriter w) { GridPagerRenderer.Render(w, UniqueID, PageIndex, PageCount); }
}

internal static class GridPagerRenderer
{
	internal static void Render(HtmlTextWriter w, string uniqueId, int pageIndex, int pageCount)
	{
		if (pageCount <= 1) return;
		w.Write("<div class=\"dx-pager\">");
		for (int i = 0; i < pageCount; i++)
		{
			if (i == pageIndex) w.Write("<b class=\"dx-page dx-current\">" + (i + 1) + "</b> ");
			else w.Write("<a href=\"javascript:void(0)\" class=\"dx-page\" onclick=\"__doPostBack('" + uniqueId + "','PAGE|" + i + "')\">" + (i + 1) + "</a> ");
		}
		w.Write("</div>");
	}
}
}

namespace DevExpress.Web.Bootstrap
{
public class BootstrapMenuItem : MenuItem
{
	public BootstrapMenuItem() { }
	public BootstrapMenuItem(string text) : base(text) { }
	public BootstrapMenuItem(string text, string name) : base(text, name) { }
}
public class BootstrapMenuItemEventArgs : EventArgs
{
	public BootstrapMenuItemEventArgs(BootstrapMenuItem item) { Item = item; }
	public BootstrapMenuItem Item { get; }
}
public delegate void BootstrapMenuItemEventHandler(object source, BootstrapMenuItemEventArgs e);

/// <summary>Menu whose items are BootstrapMenuItem (plain MenuItem entries are wrapped for the events).</summary>
public class BootstrapMenu : ASPxMenuBase
{
	protected override string ClientType { get => "Menu"; }
	public event BootstrapMenuItemEventHandler ItemClick;
	public event BootstrapMenuItemEventHandler ItemDataBound;
	protected override bool HasItemClick { get => ItemClick != null; }
	static BootstrapMenuItem Wrap(MenuItem item) { return item as BootstrapMenuItem ?? new BootstrapMenuItem(item.Text, item.Name); }
	/// <summary>
	/// The handler gets the real item only when it already is a BootstrapMenuItem; otherwise it
	/// gets a copy holding just Text and Name, and of the changes made to that copy only a
	/// non-empty NavigateUrl is written back, whereas in DevExpress the handler works on the item
	/// itself.
	/// </summary>
	protected override void RaiseItemDataBound(MenuItem item)
	{
		if (ItemDataBound == null) return;
		var b = Wrap(item);
		ItemDataBound(this, new BootstrapMenuItemEventArgs(b));
		if (b != item) { item.NavigateUrl = b.NavigateUrl.Length > 0 ? b.NavigateUrl : item.NavigateUrl; }
	}
	protected override void RaiseItemClick(MenuItem item) { ItemClick?.Invoke(this, new BootstrapMenuItemEventArgs(Wrap(item))); }
}
}
