// Stand-in for the DevExpress.Web editors (ASPxTextBox, ASPxMemo, ASPxButtonEdit, ASPxSpinEdit,
// ASPxDateEdit, ASPxCheckBox, ASPxCalendar) and simple controls (ASPxButton, ASPxLabel,
// ASPxHyperLink, ASPxHint, ASPxHiddenField, ASPxUploadControl). Each renders plain HTML inputs
// whose form field name is the control's UniqueID.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
public class ValidationEventArgs : EventArgs
{
	public ValidationEventArgs() { IsValid = true; }
	public ValidationEventArgs(object value, string errorText, bool isValid) { Value = value; ErrorText = errorText; IsValid = isValid; }
	public object Value { get; set; }
	public bool IsValid { get; set; }
	public string ErrorText { get; set; }
}
public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);

public class ButtonEditClickEventArgs : EventArgs
{
	public ButtonEditClickEventArgs(int buttonIndex) { ButtonIndex = buttonIndex; }
	public int ButtonIndex { get; }
}
public delegate void ButtonEditClickEventHandler(object source, ButtonEditClickEventArgs e);

public class RequiredFieldValidationPattern : PropertiesBag
{
	public bool IsRequired { get; set; }
	public string ErrorText { get; set; }
}

public class ValidationSettings : SettingsBase
{
	[PersistenceMode(PersistenceMode.InnerProperty)]
	public RequiredFieldValidationPattern RequiredField { get; } = new RequiredFieldValidationPattern();
	public string ValidationGroup { get; set; }
	public string ErrorText { get; set; }
	public bool CausesValidation { get; set; }
}

public class EditButton : CollectionItem
{
	public EditButton() { }
	public EditButton(string text) { Text = text; }
	public string Text { get => Get("Text", ""); set => Set("Text", value); }
	public bool Visible { get => Get("Visible", true); set => Set("Visible", value); }
	public string ToolTip { get => Get("ToolTip", ""); set => Set("ToolTip", value); }
}
public class EditButtonCollection : ItemList<EditButton> { }

/// <summary>Base of every editor.</summary>
public abstract class ASPxEditBase : ASPxWebControl
{
	protected ASPxEditBase() : base(HtmlTextWriterTag.Span) { }
	public virtual object Value { get => ViewState["v"]; set => ViewState["v"] = value is DBNull ? null : value; }
	public bool ReadOnly { get => VS("ro", false); set => SetVS("ro", value); }
	bool focus;
	public override void Focus() { focus = true; }
	protected override string CssClassName { get => "dxe dx" + ClientType.ToLowerInvariant(); }
	protected override void AddClientOptions(Dictionary<string, object> o) { if (focus) o["focus"] = true; }
	protected string InputID { get => ClientID + "_I"; }
	protected void AddInputAttributes(HtmlTextWriter w)
	{
		w.AddAttribute(HtmlTextWriterAttribute.Id, InputID);
		w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
		if (!IsEnabled || !ClientEnabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
		if (ReadOnly) w.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
		if (TabIndex != 0) w.AddAttribute(HtmlTextWriterAttribute.Tabindex, TabIndex.ToString(Dx.IC));
	}
	protected override void RenderContents(HtmlTextWriter w)
	{
		RenderEditor(w);
	}
	protected virtual void RenderEditor(HtmlTextWriter w) { }
}

/// <summary>An editor that posts a value (IPostBackDataHandler) and can be validated.</summary>
public abstract class ASPxEdit : ASPxEditBase, IPostBackDataHandler, IPostBackEventHandler
{
	public ValidationSettings ValidationSettings { get; } = new ValidationSettings();
	public bool IsValid { get => VS("iv", true); set => SetVS("iv", value); }
	public string ErrorText { get => VS("et", ""); set => SetVS("et", value); }
	public bool AutoPostBack { get; set; }
	public string NullText { get; set; }
	public event EventHandler<ValidationEventArgs> Validation;
	public event EventHandler ValueChanged;

	public bool Validate()
	{
		var e = new ValidationEventArgs(Value, ErrorText.Length > 0 ? ErrorText : ValidationSettings.ErrorText, true);
		Validation?.Invoke(this, e);
		IsValid = e.IsValid;
		ErrorText = e.IsValid ? "" : (e.ErrorText ?? "");
		return IsValid;
	}
	internal bool HasValidation { get => Validation != null; }

	public static bool ValidateEditorsInContainer(Control container) { return ValidateEditorsInContainer(container, null); }
	public static bool ValidateEditorsInContainer(Control container, string validationGroup)
	{
		bool ok = true;
		if (container == null) return true;
		foreach (Control c in container.Controls)
		{
			var ed = c as ASPxEdit;
			// IsRequired and ValidationSettings.ErrorText never make an editor fail here, because
			// only editors with a Validation handler are checked and IsValid stays true unless
			// that handler sets it false. DevExpress editors also fail server validation when
			// RequiredField.IsRequired is set and the value is empty.
			if (ed != null && ed.Visible && ed.HasValidation && (validationGroup == null || (ed.ValidationSettings.ValidationGroup ?? "") == validationGroup))
				ok &= ed.Validate();
			ok &= ValidateEditorsInContainer(c, validationGroup);
		}
		return ok;
	}

	/// <summary>Stores a posted string; returns true when the value changed.</summary>
	protected internal abstract bool LoadPosted(string posted);
	protected virtual bool Editable { get => IsEnabled && ClientEnabled && !ReadOnly; }

	bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
	{
		if (!Editable) return false;
		return LoadPosted(postCollection[postDataKey]);
	}
	void IPostBackDataHandler.RaisePostDataChangedEvent() { OnValueChanged(EventArgs.Empty); }
	protected virtual void OnValueChanged(EventArgs e) { ValueChanged?.Invoke(this, e); }

	void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
	{
		MarkCallbackTarget();
		OnPostBackEvent(eventArgument ?? "");
	}
	/// <summary>Arguments: "BUTTON|i" (button of a button editor), "CB|arg" (PerformCallback), "" (AutoPostBack).</summary>
	protected virtual void OnPostBackEvent(string arg) { }

	protected override void AddClientOptions(Dictionary<string, object> o)
	{
		base.AddClientOptions(o);
		if (AutoPostBack) o["autoPostBack"] = true;
		if (!IsValid) o["errorText"] = ErrorText;
	}
	protected override void RenderContents(HtmlTextWriter w)
	{
		base.RenderContents(w);
		if (!IsValid) w.Write("<span class=\"dxe-error\" style=\"color:red\">" + Dx.H(ErrorText) + "</span>");
	}
}

public abstract class ASPxTextEdit : ASPxEdit
{
	public string DisplayFormatString { get; set; }
	public int MaxLength { get; set; }
	public virtual string Text { get => Dx.Inv(Value); set => Value = string.IsNullOrEmpty(value) ? null : value; }
	public event EventHandler TextChanged;
	protected override void OnValueChanged(EventArgs e) { base.OnValueChanged(e); TextChanged?.Invoke(this, e); }
	protected internal override bool LoadPosted(string posted)
	{
		string old = Text;
		Text = posted ?? "";
		return old != Text;
	}
	protected virtual string InputType { get => "text"; }
	protected override void RenderEditor(HtmlTextWriter w)
	{
		AddInputAttributes(w);
		w.AddAttribute(HtmlTextWriterAttribute.Type, InputType);
		w.AddAttribute(HtmlTextWriterAttribute.Value, InputText);
		if (MaxLength > 0) w.AddAttribute(HtmlTextWriterAttribute.Maxlength, MaxLength.ToString(Dx.IC));
		if (!string.IsNullOrEmpty(NullText)) w.AddAttribute("placeholder", NullText);
		if (!Width.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
		w.RenderBeginTag(HtmlTextWriterTag.Input);
		w.RenderEndTag();
		RenderButtons(w);
	}
	protected virtual string InputText { get => Text; }
	protected virtual void RenderButtons(HtmlTextWriter w) { }
}

public abstract class ASPxTextBoxBase : ASPxTextEdit { }

public class ASPxTextBox : ASPxTextBoxBase
{
	public bool Password { get; set; }
	/// <summary>
	/// MaskSettings is an empty bag that nothing reads, so no input mask is applied or enforced,
	/// unlike DevExpress, where a mask limits what the text box accepts.
	/// </summary>
	public PropertiesBag MaskSettings { get; } = new PropertiesBag();
	protected override string ClientType { get => "TextBox"; }
	protected override string InputType { get => Password ? "password" : "text"; }
	protected override string InputText { get => Password ? "" : Text; }
}

public class ASPxMemo : ASPxTextEdit
{
	public int Rows { get; set; }
	protected override string ClientType { get => "Memo"; }
	protected override void RenderEditor(HtmlTextWriter w)
	{
		AddInputAttributes(w);
		if (Rows > 0) w.AddAttribute(HtmlTextWriterAttribute.Rows, Rows.ToString(Dx.IC));
		if (!Width.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
		w.RenderBeginTag(HtmlTextWriterTag.Textarea);
		w.WriteEncodedText(Text);
		w.RenderEndTag();
	}
}

/// <summary>Text editor with buttons; a button posts back "BUTTON|index" and raises ButtonClick.</summary>
public abstract class ASPxButtonEditBase : ASPxTextBoxBase
{
	readonly EditButtonCollection buttons = new EditButtonCollection();
	public EditButtonCollection Buttons { get => buttons; }
	public event ButtonEditClickEventHandler ButtonClick;
	protected override void OnPostBackEvent(string arg)
	{
		base.OnPostBackEvent(arg);
		if (arg.StartsWith("BUTTON|", StringComparison.Ordinal) && ButtonClick != null)
			ButtonClick(this, new ButtonEditClickEventArgs(int.Parse(arg.Substring(7), Dx.IC)));
	}
	internal bool HasServerButtonClick { get => ButtonClick != null; }
	protected override void AddClientOptions(Dictionary<string, object> o)
	{
		base.AddClientOptions(o);
		if (ButtonClick != null) o["serverButtonClick"] = true;
	}
	protected override void RenderButtons(HtmlTextWriter w)
	{
		for (int i = 0; i < buttons.Count; i++)
		{
			if (!buttons[i].Visible) continue;
			w.Write("<button type=\"button\" class=\"dxe-btn\" onclick=\"dx.o('" + ClientID + "').btn(" + i + ")\"" + (buttons[i].ToolTip.Length > 0 ? " title=\"" + Dx.Attr(buttons[i].ToolTip) + "\"" : "") + ">" + Dx.H(buttons[i].Text.Length > 0 ? buttons[i].Text : "…") + "</button>");
		}
	}
}
public class ASPxButtonEdit : ASPxButtonEditBase { protected override string ClientType { get => "ButtonEdit"; } }
public abstract class ASPxDropDownEditBase : ASPxButtonEditBase { }

public enum SpinEditNumberType { Float, Integer }

/// <summary>Number editor. Text and Number use the invariant culture.</summary>
public abstract class ASPxSpinEditBase : ASPxButtonEditBase { }
public class ASPxSpinEdit : ASPxSpinEditBase
{
	protected override string ClientType { get => "SpinEdit"; }
	public SpinEditNumberType NumberType { get; set; }
	public int DecimalPlaces { get; set; }
	/// <summary>
	/// MinValue, MaxValue, Increment and DecimalPlaces are stored but never read, and no spin
	/// buttons render. DevExpress draws spin buttons that step the number by Increment within the
	/// MinValue and MaxValue range.
	/// </summary>
	public decimal MinValue { get; set; }
	public decimal MaxValue { get; set; }
	public decimal Increment { get; set; }
	public bool AllowNull { get; set; }
	public event EventHandler NumberChanged;
	public override object Value
	{
		get => base.Value;
		set
		{
			if (value == null || value is DBNull || (value is string && ((string)value).Trim().Length == 0)) { base.Value = null; return; }
			decimal d;
			if (value is string) { if (decimal.TryParse(((string)value).Trim(), NumberStyles.Float, Dx.IC, out d)) base.Value = d; else base.Value = null; }
			else { try { base.Value = Convert.ToDecimal(value, Dx.IC); } catch (Exception) { base.Value = null; } }
		}
	}
	public decimal Number { get => Value == null ? 0m : (decimal)Value; set => Value = value; }
	public override string Text { get => Value == null ? "" : ((decimal)Value).ToString(Dx.IC); set => Value = value; }
	protected override void OnValueChanged(EventArgs e) { base.OnValueChanged(e); NumberChanged?.Invoke(this, e); }
	protected override void RenderEditor(HtmlTextWriter w)
	{
		w.AddAttribute("inputmode", "decimal");
		base.RenderEditor(w);
	}
}

public enum EditFormat { Date, DateTime, Time, Custom }

/// <summary>Date editor: Value is a DateTime or null; Text is yyyy-MM-dd unless DisplayFormatString is set.</summary>
public class ASPxDateEdit : ASPxDropDownEditBase
{
	protected override string ClientType { get => "DateEdit"; }
	public EditFormat EditFormat { get; set; }
	public PropertiesBag CalendarProperties { get; } = new PropertiesBag();
	public PropertiesBag TimeSectionProperties { get; } = new PropertiesBag();
	public event EventHandler DateChanged;
	public override object Value
	{
		get => base.Value;
		set
		{
			if (value == null || value is DBNull) { base.Value = null; return; }
			if (value is DateTime) { base.Value = value; return; }
			DateTime d;
			base.Value = Dx.TryDate(Convert.ToString(value, Dx.IC), out d) ? (object)d : null;
		}
	}
	[TypeConverter(typeof(DateMarkupConverter))] public DateTime Date { get => Value == null ? DateTime.MinValue : (DateTime)Value; set => Value = value == DateTime.MinValue ? null : (object)value; }
	public override string Text
	{
		get => Value == null ? "" : (string.IsNullOrEmpty(DisplayFormatString) ? Dx.Inv(Value) : Dx.Format(Value, DisplayFormatString));
		set => Value = value;
	}
	protected override void OnValueChanged(EventArgs e) { base.OnValueChanged(e); DateChanged?.Invoke(this, e); }
	/// <summary>
	/// Renders a native browser date, datetime-local or time input with no drop-down, and
	/// CalendarProperties and TimeSectionProperties are never read. DevExpress instead opens a
	/// calendar drop-down from the editor's button.
	/// </summary>
	protected override string InputType { get => EditFormat == EditFormat.DateTime ? "datetime-local" : EditFormat == EditFormat.Time ? "time" : "date"; }
	protected override string InputText
	{
		get
		{
			if (Value == null) return "";
			var d = (DateTime)Value;
			return EditFormat == EditFormat.DateTime ? d.ToString("yyyy-MM-ddTHH:mm", Dx.IC) : EditFormat == EditFormat.Time ? d.ToString("HH:mm", Dx.IC) : d.ToString("yyyy-MM-dd", Dx.IC);
		}
	}
	protected internal override bool LoadPosted(string posted)
	{
		object old = Value;
		Value = posted;
		return !Equals(old, Value);
	}
}


/// <summary>Check box: posts "on" when checked (absent when not).</summary>
public class ASPxCheckBox : ASPxEdit
{
	protected override string ClientType { get => "CheckBox"; }
	public string Text { get; set; }
	public object ValueChecked { get; set; }
	public object ValueUnchecked { get; set; }
	[TypeConverter(typeof(TypeNameConverter))] public Type ValueType { get; set; }
	public bool Checked { get => VS("c", false); set => SetVS("c", value); }
	public event EventHandler CheckedChanged;
	public override object Value
	{
		get
		{
			if (ValueChecked == null && ValueUnchecked == null) return Dx.To(Checked, ValueType ?? typeof(bool));
			return Dx.To(Checked ? ValueChecked : ValueUnchecked, ValueType);
		}
		set
		{
			if (value == null || value is DBNull) { Checked = false; return; }
			if (ValueChecked != null && Dx.Inv(value) == Dx.Inv(ValueChecked)) { Checked = true; return; }
			if (ValueUnchecked != null && Dx.Inv(value) == Dx.Inv(ValueUnchecked)) { Checked = false; return; }
			object b = Dx.To(value, typeof(bool));
			Checked = b is bool ? (bool)b : Convert.ToDecimal(value, Dx.IC) != 0;
		}
	}
	protected internal override bool LoadPosted(string posted)
	{
		bool old = Checked;
		Checked = posted != null && posted != "false" && posted != "0";
		return old != Checked;
	}
	protected override void OnValueChanged(EventArgs e) { base.OnValueChanged(e); CheckedChanged?.Invoke(this, e); }
	protected override void OnPreRender(EventArgs e)
	{
		base.OnPreRender(e);
		if (Page != null && Editable) Page.RegisterRequiresPostBack(this);
	}
	protected override void RenderEditor(HtmlTextWriter w)
	{
		AddInputAttributes(w);
		w.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
		w.AddAttribute(HtmlTextWriterAttribute.Value, "on");
		if (Checked) w.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
		w.RenderBeginTag(HtmlTextWriterTag.Input);
		w.RenderEndTag();
		if (!string.IsNullOrEmpty(Text)) w.Write("<label for=\"" + InputID + "\">" + Enc(Text) + "</label>");
	}
}

/// <summary>Calendar: a date input; SelectedDate is DateTime.MinValue when empty.</summary>
public class ASPxCalendar : ASPxEdit
{
	protected override string ClientType { get => "Calendar"; }
	[TypeConverter(typeof(DateMarkupConverter))] public DateTime SelectedDate { get => VS("d", DateTime.MinValue); set => SetVS("d", value); }
	public event EventHandler SelectionChanged;
	public override object Value { get => SelectedDate == DateTime.MinValue ? null : (object)SelectedDate; set { DateTime d; SelectedDate = value is DateTime ? (DateTime)value : Dx.TryDate(Convert.ToString(value, Dx.IC), out d) ? d : DateTime.MinValue; } }
	protected internal override bool LoadPosted(string posted) { var old = SelectedDate; Value = posted; return old != SelectedDate; }
	protected override void OnValueChanged(EventArgs e) { base.OnValueChanged(e); SelectionChanged?.Invoke(this, e); }
	/// <summary>
	/// Renders one native date input, unlike DevExpress, whose calendar draws a month grid of
	/// selectable days.
	/// </summary>
	protected override void RenderEditor(HtmlTextWriter w)
	{
		AddInputAttributes(w);
		w.AddAttribute(HtmlTextWriterAttribute.Type, "date");
		w.AddAttribute(HtmlTextWriterAttribute.Value, Value == null ? "" : SelectedDate.ToString("yyyy-MM-dd", Dx.IC));
		w.RenderBeginTag(HtmlTextWriterTag.Input);
		w.RenderEndTag();
	}
}

/// <summary>Button: the client posts back with __EVENTTARGET = UniqueID; the server raises Click and Command.</summary>
public class ASPxButton : ASPxWebControl, IPostBackEventHandler, IButtonControl
{
	public ASPxButton() : base(HtmlTextWriterTag.Button) { AutoPostBack = true; UseSubmitBehavior = true; CausesValidation = true; }
	protected override string ClientType { get => "Button"; }
	public string Text { get => VS("t", ""); set => SetVS("t", value); }
	public bool AutoPostBack { get; set; }
	public bool UseSubmitBehavior { get; set; }
	public bool CausesValidation { get; set; }
	public string ValidationGroup { get; set; }
	public string CommandName { get; set; }
	public string CommandArgument { get; set; }
	public string PostBackUrl { get; set; }
	public PropertiesBag Image { get; } = new PropertiesBag();
	public event EventHandler Click;
	public event CommandEventHandler Command;
	void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
	{
		MarkCallbackTarget();
		if (CausesValidation && Page != null)
		{
			Page.Validate(ValidationGroup);
			ASPxEdit.ValidateEditorsInContainer(Page, string.IsNullOrEmpty(ValidationGroup) ? null : ValidationGroup);
		}
		Click?.Invoke(this, EventArgs.Empty);
		Command?.Invoke(this, new CommandEventArgs(CommandName, CommandArgument));
	}
	protected override void AddClientOptions(Dictionary<string, object> o) { if (AutoPostBack) o["autoPostBack"] = true; }
	protected override void AddAttributesToRender(HtmlTextWriter writer)
	{
		writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
		writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "return dx.o('" + ClientID + "').click(event)");
		if (IsEnabled && !ClientEnabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
		base.AddAttributesToRender(writer);
	}
	protected override void RenderContents(HtmlTextWriter writer) { writer.Write(Enc(Text)); }
}

public class ASPxLabel : ASPxEditBase
{
	protected override string ClientType { get => "Label"; }
	public string Text { get => VS("t", ""); set => SetVS("t", value); }
	/// <summary>
	/// Wrap is stored but never read, so it has no effect here, unlike DevExpress, where turning it
	/// off keeps the label text on one line.
	/// </summary>
	public bool Wrap { get; set; }
	public override object Value { get => Text; set => Text = Convert.ToString(value, Dx.IC); }
	protected override void RenderEditor(HtmlTextWriter w) { w.Write(Enc(Text)); }
}

public class ASPxHyperLink : ASPxEditBase
{
	public ASPxHyperLink() { }
	protected override string ClientType { get => "HyperLink"; }
	protected override HtmlTextWriterTag TagKey { get => HtmlTextWriterTag.A; }
	public string Text { get => VS("t", ""); set => SetVS("t", value); }
	public string NavigateUrl { get => VS("u", ""); set => SetVS("u", value); }
	public string Target { get; set; }
	public override object Value { get => Text; set => Text = Convert.ToString(value, Dx.IC); }
	protected override void AddAttributesToRender(HtmlTextWriter w)
	{
		if (NavigateUrl.Length > 0 && IsEnabled) w.AddAttribute(HtmlTextWriterAttribute.Href, ResolveClientUrl(NavigateUrl));
		if (!string.IsNullOrEmpty(Target)) w.AddAttribute(HtmlTextWriterAttribute.Target, Target);
		base.AddAttributesToRender(w);
	}
	protected override void RenderEditor(HtmlTextWriter w)
	{
		w.Write(Enc(Text));
	}
}

/// <summary>Hint: its Content becomes the tooltip of the elements matched by TargetSelector.</summary>
public class ASPxHint : ASPxWebControl
{
	protected override string ClientType { get => "Hint"; }
	public string Content { get => VS("c", ""); set => SetVS("c", value); }
	public string TargetSelector { get => VS("ts", ""); set => SetVS("ts", value); }
	protected override void AddClientOptions(Dictionary<string, object> o) { o["content"] = Content; o["target"] = TargetSelector; }
	protected override void AddAttributesToRender(HtmlTextWriter w) { w.AddStyleAttribute(HtmlTextWriterStyle.Display, "none"); base.AddAttributesToRender(w); }
	protected override void RenderContents(HtmlTextWriter w) { w.Write(Enc(Content)); }
}

/// <summary>Key/value store shared with the client. Posted as JSON in the field named UniqueID.</summary>
public class ASPxHiddenField : ASPxWebControl, IPostBackDataHandler
{
	public ASPxHiddenField() : base(HtmlTextWriterTag.Input) { }
	protected override string ClientType { get => "HiddenField"; }
	Dictionary<string, object> Data
	{
		get
		{
			var d = ViewState["d"] as string;
			var parsed = Dx.ParseJson(d) as Dictionary<string, object>;
			return parsed ?? new Dictionary<string, object>();
		}
		set => ViewState["d"] = Dx.Json(value);
	}
	public void Set(string propertyName, object propertyValue) { var d = Data; d[propertyName] = propertyValue; Data = d; }
	public void Add(string propertyName, object propertyValue) { Set(propertyName, propertyValue); }
	public object Get(string propertyName) { object v; return Data.TryGetValue(propertyName, out v) ? v : null; }
	public bool TryGet(string propertyName, out object propertyValue) { return Data.TryGetValue(propertyName, out propertyValue); }
	public bool Contains(string propertyName) { return Data.ContainsKey(propertyName); }
	public void Remove(string propertyName) { var d = Data; d.Remove(propertyName); Data = d; }
	public void Clear() { Data = new Dictionary<string, object>(); }
	public int Count { get => Data.Count; }
	public object this[string propertyName] { get => Get(propertyName); set => Set(propertyName, value); }
	bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
	{
		string v = postCollection[postDataKey];
		if (v != null && Dx.ParseJson(v) is Dictionary<string, object>) ViewState["d"] = v;
		return false;
	}
	void IPostBackDataHandler.RaisePostDataChangedEvent() { }
	protected override void Render(HtmlTextWriter writer)
	{
		writer.Write("<input type=\"hidden\" id=\"" + ClientID + "\" name=\"" + UniqueID + "\" value=\"" + Dx.Attr(ViewState["d"] as string ?? "{}") + "\" />");
		RenderClientProperties(writer);
	}
}

/// <summary>A file posted through ASPxUploadControl.</summary>
public class UploadedFile
{
	readonly HttpPostedFile file;
	byte[] bytes;
	internal UploadedFile(HttpPostedFile file) { this.file = file; }
	public string FileName { get => file == null ? "" : Path.GetFileName(file.FileName.Replace('\\', '/')); }
	public string ContentType { get => file == null ? "" : file.ContentType; }
	public long ContentLength { get => file == null ? 0 : file.ContentLength; }
	public bool IsValid { get => file != null && file.FileName.Length > 0; }
	public Stream FileContent { get => file == null ? Stream.Null : file.InputStream; }
	public byte[] FileBytes
	{
		get
		{
			if (bytes != null || file == null) return bytes ?? new byte[0];
			var s = file.InputStream; s.Position = 0;
			using (var m = new MemoryStream()) { s.CopyTo(m); bytes = m.ToArray(); }
			s.Position = 0;
			return bytes;
		}
	}
	public void SaveAs(string fileName) { SaveAs(fileName, true); }
	public void SaveAs(string fileName, bool allowOverwrite)
	{
		if (!allowOverwrite && File.Exists(fileName)) throw new IOException("The file exists: " + fileName);
		File.WriteAllBytes(fileName, FileBytes);
	}
}

public class FileUploadCompleteEventArgs : EventArgs
{
	public FileUploadCompleteEventArgs(UploadedFile file) { UploadedFile = file; IsValid = file.IsValid; }
	public UploadedFile UploadedFile { get; }
	public string CallbackData { get; set; }
	public bool IsValid { get; set; }
	public string ErrorText { get; set; }
}
public delegate void FileUploadCompleteEventHandler(object sender, FileUploadCompleteEventArgs e);

/// <summary>Upload control: a file input (the form is made multipart). Any postback that carries a file
/// in the field named UniqueID raises FileUploadComplete; the client object's Upload() posts the form.</summary>
public class ASPxUploadControl : ASPxWebControl, IPostBackDataHandler, IPostBackEventHandler
{
	/// <summary>
	/// Upload() posts the whole form, and no file size or extension limit is applied before
	/// FileUploadComplete is raised. DevExpress uploads through its own request and can reject
	/// files by its upload validation settings.
	/// </summary>
	protected override string ClientType { get => "UploadControl"; }
	public bool ShowUploadButton { get; set; }
	public ValidationSettings ValidationSettings { get; } = new ValidationSettings();
	public PropertiesBag UploadButton { get; } = new PropertiesBag();
	public PropertiesBag BrowseButton { get; } = new PropertiesBag();
	public event FileUploadCompleteEventHandler FileUploadComplete;
	public event EventHandler FilesUploadComplete;
	public UploadedFile[] UploadedFiles { get; private set; }
	public bool HasFile { get => UploadedFiles != null && UploadedFiles.Any(f => f.IsValid); }
	Dictionary<string, object> result;

	protected override void OnPreRender(EventArgs e)
	{
		base.OnPreRender(e);
		if (Page == null) return;
		if (Page.Form != null) Page.Form.Enctype = "multipart/form-data";
		Page.RegisterRequiresPostBack(this);
	}
	bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
	{
		var files = Page.Request.Files;
		var list = new List<UploadedFile>();
		for (int i = 0; i < files.Count; i++)
			if (files.AllKeys[i] == UniqueID && files[i] != null && files[i].FileName.Length > 0) list.Add(new UploadedFile(files[i]));
		UploadedFiles = list.ToArray();
		return list.Count > 0;
	}
	void IPostBackDataHandler.RaisePostDataChangedEvent()
	{
		WasCallbackTarget = true;
		foreach (var f in UploadedFiles)
		{
			var e = new FileUploadCompleteEventArgs(f);
			FileUploadComplete?.Invoke(this, e);
			result = new Dictionary<string, object> { { "callbackData", e.CallbackData ?? "" }, { "isValid", e.IsValid }, { "errorText", e.ErrorText ?? "" } };
		}
		FilesUploadComplete?.Invoke(this, EventArgs.Empty);
	}
	void IPostBackEventHandler.RaisePostBackEvent(string eventArgument) { MarkCallbackTarget(); }
	protected override void AddClientOptions(Dictionary<string, object> o) { if (result != null) o["upload"] = result; }
	protected override void RenderContents(HtmlTextWriter w)
	{
		w.Write("<input type=\"file\" id=\"" + ClientID + "_I\" name=\"" + UniqueID + "\"" + (IsEnabled && ClientEnabled ? "" : " disabled=\"disabled\"") + " />");
		if (ShowUploadButton) w.Write("<button type=\"button\" onclick=\"dx.o('" + ClientID + "').Upload()\">" + Dx.H(UploadButton.GetAttribute("Text") ?? "Upload") + "</button>");
	}
}
}
