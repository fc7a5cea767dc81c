// Stand-in for DevExpress.Web (core): the ASPxWebControl base class, client-side events, the
// client-object bridge (callbacks become postbacks), JSProperties, RedirectOnCallback, helpers,
// and the marker types of DevExpress namespaces the code imports without using.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

[assembly: TagPrefix("DevExpress.Web", "dx")]

namespace DevExpress.Data.Filtering { public sealed class __DxStandInMarker { } }
namespace DevExpress.Xpo { public sealed class __DxStandInMarker { } }
namespace DevExpress.Data.Linq.Helpers { public sealed class __DxStandInMarker { } }
namespace DevExpress.XtraPrinting.Drawing { public sealed class __DxStandInMarker { } }
namespace DevExpress.Utils.Zip { public sealed class __DxStandInMarker { } }
namespace DevExpress.Export.Xl { public sealed class __DxStandInMarker { } }
namespace DevExpress.Web.Rendering { public sealed class __DxStandInMarker { } }
namespace DevExpress.Web.Internal { public sealed class __DxStandInMarker { } }
namespace DevExpress.Web.Localization { public sealed class __DxStandInMarker { } }
namespace DevExpress.Web.ASPxTreeList { public sealed class __DxStandInMarker { } }
namespace DevExpress.Spreadsheet { public sealed class __DxStandInMarker { } }

namespace DevExpress.Web
{
public enum DefaultBoolean { Default, True, False }

/// <summary>Builder that ignores every child tag and literal (cosmetic sub-tags such as Styles).</summary>
public class IgnoreChildrenBuilder : ControlBuilder
{
	public override bool AllowWhitespaceLiterals() { return false; }
	public override void AppendLiteralString(string s) { }
	public override void AppendSubBuilder(ControlBuilder subBuilder) { }
	public override Type GetChildControlType(string tagName, IDictionary attribs) { return null; }
	public override bool HasBody() { return true; }
}

/// <summary>A settings object that accepts any markup attribute (unknown ones are kept as strings).</summary>
[ParseChildren(true), TypeConverter(typeof(ExpandableObjectConverter))]
public class SettingsBase : IAttributeAccessor
{
	readonly Dictionary<string, string> attrs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	public string GetAttribute(string key) { string v; return attrs.TryGetValue(key, out v) ? v : null; }
	public void SetAttribute(string key, string value) { attrs[key] = value; }
	internal IEnumerable<KeyValuePair<string, string>> Attributes { get => attrs; }
	public override string ToString() { return string.Empty; }
}

/// <summary>A settings object that accepts any attribute and ignores nested tags (Styles, Settings*, ...).</summary>
[ParseChildren(false), ControlBuilder(typeof(IgnoreChildrenBuilder))]
public class PropertiesBag : SettingsBase { }

/// <summary>Client-side event handlers (JavaScript function text or a function name) by event name.</summary>
public class ClientSideEvents : PropertiesBag
{
	public string KeyDown { get => GetAttribute("KeyDown"); set => SetAttribute("KeyDown", value); }
	internal Dictionary<string, string> ToDictionary()
	{
		var d = new Dictionary<string, string>();
		foreach (var kv in Attributes) if (!string.IsNullOrEmpty(kv.Value)) d[kv.Key] = kv.Value;
		return d;
	}
}
public class EditClientSideEvents : ClientSideEvents { }

/// <summary>Base of all stand-in controls. Renders plain HTML plus a client object (see dx.js).</summary>
[ParseChildren(true), PersistChildren(false)]
public class ASPxWebControl : WebControl
{
	public ASPxWebControl() : base(HtmlTextWriterTag.Div) { }
	protected ASPxWebControl(HtmlTextWriterTag tag) : base(tag) { }

	protected T VS<T>(string key, T def) { object o = ViewState[key]; return o == null ? def : (T)o; }
	protected void SetVS(string key, object value) { ViewState[key] = value; }

	public string ClientInstanceName { get => VS("cin", ""); set => SetVS("cin", value); }
	public bool ClientVisible { get => VS("cv", true); set => SetVS("cv", value); }
	public bool ClientEnabled { get => VS("ce", true); set => SetVS("ce", value); }
	public bool EncodeHtml { get => VS("eh", true); set => SetVS("eh", value); }
	public DefaultBoolean RightToLeft { get => VS("rtl", DefaultBoolean.Default); set => SetVS("rtl", value); }
	/// <summary>
	/// This is always false because callbacks arrive as ordinary postbacks. In DevExpress it is
	/// true while the control handles a callback request, so code that branches on it here always
	/// takes the non-callback path.
	/// </summary>
	public bool IsCallback { get => false; }

	/// <summary>
	/// Styles, Paddings, Border, Images and SettingsLoadingPanel accept markup, but nothing reads
	/// them. They change nothing on the page, unlike DevExpress, which applies them.
	/// </summary>
	public PropertiesBag Styles { get; } = new PropertiesBag();
	public PropertiesBag Paddings { get; } = new PropertiesBag();
	public PropertiesBag Border { get; } = new PropertiesBag();
	public PropertiesBag Images { get; } = new PropertiesBag();
	public PropertiesBag SettingsLoadingPanel { get; } = new PropertiesBag();

	/// <summary>
	/// Any key is accepted here, while DevExpress expects JSProperties names that begin with "cp".
	/// </summary>
	readonly Dictionary<string, object> jsProperties = new Dictionary<string, object>();
	/// <summary>Values written to the client object after this request (e.g. cp_redirect).</summary>
	public Dictionary<string, object> JSProperties { get => jsProperties; }

	ClientSideEvents clientSideEvents;
	public ClientSideEvents ClientSideEvents { get => clientSideEvents ?? (clientSideEvents = CreateClientSideEvents()); }
	protected virtual ClientSideEvents CreateClientSideEvents() { return new ClientSideEvents(); }

	/// <summary>Redirects the browser; relative URLs resolve against the current page.</summary>
	public static void RedirectOnCallback(string url)
	{
		var ctx = HttpContext.Current;
		if (ctx == null || url == null) return;
		ctx.Response.Redirect(Dx.ResolveUrl(url), true);
	}

	/// <summary>True when this request is a postback whose __EVENTTARGET is this control.</summary>
	protected internal bool WasCallbackTarget { get; set; }

	/// <summary>Client class name used by dx.js.</summary>
	protected virtual string ClientType { get => "Control"; }
	protected virtual bool HasClientObject { get => true; }
	protected virtual void AddClientOptions(Dictionary<string, object> o) { }
	protected virtual string CssClassName { get => "dx" + ClientType.ToLowerInvariant(); }

	protected override void OnPreRender(EventArgs e)
	{
		base.OnPreRender(e);
		if (Page == null) return;
		Dx.RegisterScript(Page);
		if (!HasClientObject) return;
		var o = new Dictionary<string, object>();
		o["uid"] = UniqueID;
		var ev = ClientSideEvents.ToDictionary();
		if (ev.Count > 0) o["ev"] = ev;
		AddClientOptions(o);
		if (!ClientEnabled || !Enabled) o["disabled"] = true;
		string name = string.IsNullOrEmpty(ClientInstanceName) ? ClientID : ClientInstanceName;
		Page.ClientScript.RegisterStartupScript(typeof(ASPxWebControl), "dx_" + ClientID,
			"dx.c(" + Dx.Json(ClientType) + "," + Dx.Json(ClientID) + "," + Dx.Json(name) + "," + Dx.Json(o) + ");\n", true);
	}

	/// <summary>Client properties are collected at render time so that JSProperties set late still reach the client.</summary>
	protected override void Render(HtmlTextWriter writer)
	{
		base.Render(writer);
		RenderClientProperties(writer);
	}
	protected void RenderClientProperties(HtmlTextWriter writer)
	{
		if (Page != null && HasClientObject && (JSProperties.Count > 0 || WasCallbackTarget))
		{
			var o = new Dictionary<string, object>();
			foreach (var kv in JSProperties) o[kv.Key] = kv.Value;
			writer.Write("<script type=\"text/javascript\">dx.cp(" + Dx.Json(ClientID) + "," + Dx.Json(o) + "," + (WasCallbackTarget ? "true" : "false") + ");</script>");
		}
	}

	protected override void AddAttributesToRender(HtmlTextWriter writer)
	{
		if (!ClientVisible) writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
		if (RightToLeft == DefaultBoolean.True) writer.AddAttribute(HtmlTextWriterAttribute.Dir, "rtl");
		string css = CssClassName + (string.IsNullOrEmpty(CssClass) ? "" : " " + CssClass);
		string saved = CssClass;
		CssClass = css;
		base.AddAttributesToRender(writer);
		CssClass = saved;
	}

	/// <summary>Marks this control as the target of the current postback (its EndCallback will run).</summary>
	protected void MarkCallbackTarget() { WasCallbackTarget = true; }
	protected string Enc(string s) { return EncodeHtml ? HttpUtility.HtmlEncode(s ?? "") : (s ?? ""); }
}

/// <summary>Helpers shared by the stand-in.</summary>
internal static class Dx
{
	internal static readonly CultureInfo IC = CultureInfo.InvariantCulture;
	static string script;
	internal static void RegisterScript(Page page)
	{
		if (page.ClientScript.IsClientScriptBlockRegistered(typeof(ASPxWebControl), "dxjs")) return;
		if (script == null)
			using (var s = typeof(Dx).Assembly.GetManifestResourceStream("DevExpress.Web.dx.js"))
			using (var r = new StreamReader(s)) script = r.ReadToEnd();
		page.ClientScript.RegisterClientScriptBlock(typeof(ASPxWebControl), "dxjs", "<script type=\"text/javascript\">\n" + script + "\n</script>", false);
		page.ClientScript.GetPostBackEventReference(page, "");
	}

	static readonly JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
	internal static string Json(object o)
	{
		string s = serializer.Serialize(Jsonable(o));
		return s.Replace("</", "<\\/");
	}
	static object Jsonable(object o)
	{
		if (o == null || o is DBNull) return null;
		if (o is DateTime) return Inv(o);
		if (o is string || o is bool || o.GetType().IsPrimitive || o is decimal) return o;
		var dict = o as IDictionary;
		if (dict != null)
		{
			var d = new Dictionary<string, object>();
			foreach (DictionaryEntry de in dict) d[Convert.ToString(de.Key, IC)] = Jsonable(de.Value);
			return d;
		}
		if (o is IEnumerable) return ((IEnumerable)o).Cast<object>().Select(Jsonable).ToList();
		if (o is Enum) return o.ToString();
		return Convert.ToString(o, IC);
	}
	internal static object ParseJson(string s)
	{
		try { return string.IsNullOrEmpty(s) ? null : serializer.DeserializeObject(s); } catch { return null; }
	}

	/// <summary>Invariant text of a value, as posted and as used in SQL: dates yyyy-MM-dd.</summary>
	internal static string Inv(object v)
	{
		if (v == null || v is DBNull) return "";
		if (v is DateTime)
		{
			var d = (DateTime)v;
			return d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd", IC) : d.ToString("yyyy-MM-dd HH:mm:ss", IC);
		}
		if (v is bool) return (bool)v ? "true" : "false";
		var f = v as IFormattable;
		return f != null ? f.ToString(null, IC) : v.ToString();
	}

	/// <summary>Formats with a DevExpress DisplayFormatString ("{0:n2}" or "n2").</summary>
	internal static string Format(object v, string fmt)
	{
		if (v == null || v is DBNull) return "";
		if (string.IsNullOrEmpty(fmt)) return v is DateTime || v is bool ? Inv(v) : Convert.ToString(v, CultureInfo.CurrentCulture);
		try { return fmt.Contains("{0") ? string.Format(CultureInfo.CurrentCulture, fmt, v) : (v is IFormattable ? ((IFormattable)v).ToString(fmt, CultureInfo.CurrentCulture) : v.ToString()); }
		catch (FormatException) { return Convert.ToString(v, CultureInfo.CurrentCulture); }
	}

	static readonly string[] dateFormats = { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-ddTHH:mm", "yyyy-MM-ddTHH:mm:ss", "dd/MM/yyyy", "d/M/yyyy", "MM/dd/yyyy", "yyyy/MM/dd" };
	internal static bool TryDate(string s, out DateTime d)
	{
		return DateTime.TryParseExact((s ?? "").Trim(), dateFormats, IC, DateTimeStyles.None, out d)
			|| DateTime.TryParse(s, IC, DateTimeStyles.None, out d);
	}

	/// <summary>Converts a posted or raw value to a target type; returns the value unchanged when it can't.</summary>
	internal static object To(object v, Type t)
	{
		if (t == null || v == null || v is DBNull) return v;
		t = Nullable.GetUnderlyingType(t) ?? t;
		if (t == typeof(object) || t.IsInstanceOfType(v)) return v;
		string s = v as string;
		if (s != null && s.Length == 0) return null;
		try
		{
			if (t == typeof(DateTime)) { DateTime d; if (s != null) return TryDate(s, out d) ? (object)d : v; return Convert.ToDateTime(v, IC); }
			if (t == typeof(bool))
			{
				if (s != null) { string l = s.ToLowerInvariant(); return l == "true" || l == "1" || l == "on" || l == "checked"; }
				return Convert.ToBoolean(v, IC);
			}
			if (t == typeof(string)) return Inv(v);
			if (t == typeof(Guid)) return new Guid(Inv(v));
			if (t.IsEnum) return Enum.Parse(t, Inv(v), true);
			if (s != null && (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte)))
			{
				decimal m; if (decimal.TryParse(s, NumberStyles.Float, IC, out m) && m == decimal.Truncate(m)) return Convert.ChangeType(m, t, IC);
				return v;
			}
			return Convert.ChangeType(v, t, IC);
		}
		catch (Exception) { return v; }
	}

	/// <summary>Anything a DataSource may hold, as a DataTable.</summary>
	internal static DataTable ToTable(object data)
	{
		if (data == null) return null;
		if (data is DataTable) return (DataTable)data;
		if (data is DataView) return ((DataView)data).ToTable();
		if (data is DataSet) return ((DataSet)data).Tables.Count > 0 ? ((DataSet)data).Tables[0] : null;
		if (data is IListSource) return ToTable(((IListSource)data).GetList());
		if (data is IDataReader) { var t = new DataTable(); using (var r = (IDataReader)data) t.Load(r); return t; }
		var table = new DataTable();
		foreach (var drv in ((IEnumerable)data).OfType<DataRowView>()) { if (table.Columns.Count == 0) table = drv.Row.Table.Clone(); table.ImportRow(drv.Row); }
		return table;
	}

	/// <summary>Finds a data source control by ID, looking up the naming containers as DataBoundControl does.</summary>
	internal static IDataSource FindDataSource(Control from, string id)
	{
		if (string.IsNullOrEmpty(id)) return null;
		for (Control c = from.NamingContainer; c != null; c = c.NamingContainer)
		{
			var found = c.FindControl(id) as IDataSource;
			if (found != null) return found;
			if (c == from.Page) break;
		}
		return from.Page == null ? null : from.Page.FindControl(id) as IDataSource;
	}

	internal static object Select(Control from, object dataSource, string dataSourceID)
	{
		object ds = dataSource;
		if (ds == null && !string.IsNullOrEmpty(dataSourceID))
		{
			ds = FindDataSource(from, dataSourceID);
			if (ds == null) throw new HttpException("The DataSourceID of '" + from.ID + "' must be the ID of a control of type IDataSource: '" + dataSourceID + "' was not found.");
		}
		var ids = ds as IDataSource;
		if (ids == null) return ds;
		IEnumerable result = null;
		ids.GetView("").Select(DataSourceSelectArguments.Empty, d => result = d);
		return result;
	}

	internal static string ResolveUrl(string url)
	{
		var ctx = HttpContext.Current;
		if (string.IsNullOrEmpty(url) || ctx == null) return url;
		if (url.StartsWith("~")) return VirtualPathUtility.ToAbsolute(url.Split('?')[0]) + (url.Contains("?") ? url.Substring(url.IndexOf('?')) : "");
		if (url.StartsWith("/") || url.Contains("://") || url.StartsWith("#")) return url;
		string path = ctx.Request.FilePath;
		string dir = path.Substring(0, path.LastIndexOf('/') + 1);
		string q = url.Contains("?") ? url.Substring(url.IndexOf('?')) : "";
		string p = url.Contains("?") ? url.Substring(0, url.IndexOf('?')) : url;
		return VirtualPathUtility.Combine(dir, p.Length == 0 ? "." : p) + q;
	}

	/// <summary>Value of a posted form field during a postback (null otherwise).</summary>
	internal static string Posted(Control c, string name)
	{
		var page = c.Page;
		if (page == null || !page.IsPostBack) return null;
		return page.Request.Form[name];
	}

	internal static string Css(Style s)
	{
		var sb = new StringBuilder();
		var css = s.GetStyleAttributes(null);
		foreach (string k in css.Keys) sb.Append(k).Append(':').Append(css[k]).Append(';');
		return sb.ToString();
	}
	internal static string Attr(string s) { return HttpUtility.HtmlAttributeEncode(s ?? ""); }
	internal static string H(string s) { return HttpUtility.HtmlEncode(s ?? ""); }
}

/// <summary>Base of collection items (columns, menu items, layout items...): a property bag whose
/// values changed after the owner started tracking view state are kept across postbacks.</summary>
[ParseChildren(true), PersistChildren(false), TypeConverter(typeof(ExpandableObjectConverter))]
public abstract class CollectionItem : IAttributeAccessor
{
	readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.Ordinal);
	internal HashSet<string> Dirty;
	protected T Get<T>(string key, T def) { object o; return values.TryGetValue(key, out o) && o != null ? (T)o : def; }
	protected void Set(string key, object value) { values[key] = value; if (Dirty != null) Dirty.Add(key); }
	internal virtual IEnumerable<CollectionItem> ChildItems { get { yield break; } }
	internal void Track() { if (Dirty == null) Dirty = new HashSet<string>(); foreach (var c in ChildItems) c.Track(); }
	internal object Save()
	{
		if (Dirty == null || Dirty.Count == 0) return null;
		var list = new ArrayList();
		foreach (var k in Dirty) { list.Add(k); list.Add(values[k]); }
		return list;
	}
	internal void Load(object state)
	{
		var list = state as ArrayList;
		if (list == null) return;
		for (int i = 0; i + 1 < list.Count; i += 2) Set((string)list[i], list[i + 1]);
	}
	readonly Dictionary<string, string> attrs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	public string GetAttribute(string key) { string v; return attrs.TryGetValue(key, out v) ? v : null; }
	public void SetAttribute(string key, string value) { attrs[key] = value; }
	public override string ToString() { return GetType().Name; }
}

/// <summary>Saves and restores the changed properties of a tree of collection items (by index path).</summary>
internal static class ItemState
{
	internal static void Track(IEnumerable items) { foreach (CollectionItem i in items) i.Track(); }
	internal static Hashtable Save(IEnumerable items)
	{
		var h = new Hashtable();
		SaveInto(h, "", items);
		return h.Count == 0 ? null : h;
	}
	static void SaveInto(Hashtable h, string prefix, IEnumerable items)
	{
		int i = 0;
		foreach (CollectionItem item in items)
		{
			string p = prefix + i++;
			var s = item.Save();
			if (s != null) h[p] = s;
			SaveInto(h, p + ".", item.ChildItems);
		}
	}
	internal static void Load(IEnumerable items, object state)
	{
		var h = state as Hashtable;
		if (h == null) return;
		LoadFrom(h, "", items);
	}
	static void LoadFrom(Hashtable h, string prefix, IEnumerable items)
	{
		int i = 0;
		foreach (CollectionItem item in items)
		{
			string p = prefix + i++;
			if (h.ContainsKey(p)) item.Load(h[p]);
			LoadFrom(h, p + ".", item.ChildItems);
		}
	}
}

/// <summary>A typed list usable from markup (the parser calls Add) with a FindByName helper.</summary>
public class ItemList<T> : System.Collections.ObjectModel.Collection<T> where T : class
{
	internal Action<T> OnAdd;
	protected override void InsertItem(int index, T item) { base.InsertItem(index, item); if (OnAdd != null) OnAdd(item); }
	public T FindByName(string name)
	{
		foreach (T item in this) { var n = item as INamedItem; if (n != null && n.Name == name) return item; }
		return null;
	}
}
internal interface INamedItem { string Name { get; } }

/// <summary>Lets markup set DateTime properties (Date="2024-01-31") on Mono's page compiler.</summary>
public class DateMarkupConverter : DateTimeConverter
{
	public override bool CanConvertTo(ITypeDescriptorContext c, Type t) { return t == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) || base.CanConvertTo(c, t); }
	public override object ConvertTo(ITypeDescriptorContext c, CultureInfo ci, object v, Type t)
	{
		if (t != typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) || !(v is DateTime)) return base.ConvertTo(c, ci, v, t);
		return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(DateTime).GetConstructor(new[] { typeof(long) }), new object[] { ((DateTime)v).Ticks });
	}
}

/// <summary>Lets markup write ValueType="System.Int32".</summary>
public class TypeNameConverter : TypeConverter
{
	public override bool CanConvertFrom(ITypeDescriptorContext c, Type t) { return t == typeof(string); }
	public override object ConvertFrom(ITypeDescriptorContext c, CultureInfo ci, object v)
	{
		string n = (string)v;
		return Type.GetType(n, false, true) ?? Type.GetType("System." + n, false, true) ?? typeof(string);
	}
	public override bool CanConvertTo(ITypeDescriptorContext c, Type t) { return t == typeof(string) || t == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor); }
	public override object ConvertTo(ITypeDescriptorContext c, CultureInfo ci, object v, Type t)
	{
		var type = v as Type;
		if (t == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(Type).GetMethod("GetType", new[] { typeof(string) }), new object[] { type == null ? "System.String" : type.AssemblyQualifiedName });
		return type == null ? "" : type.FullName;
	}
}
}
