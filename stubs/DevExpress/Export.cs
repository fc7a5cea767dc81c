// Stand-in for DevExpress.Web.ASPxGridViewExporter and the DevExpress.XtraPrinting /
// DevExpress.XtraPrintingLinks types used to export a grid: XLS is an HTML table served with
// Excel's content type, XLSX a minimal OpenXML package, PDF an HTML table printed by wkhtmltopdf
// (Debian package wkhtmltopdf; without it PDF export throws).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace DevExpress.XtraPrinting
{
/// <summary>Something a printing link can export (the grid exporter).</summary>
public interface IBasePrintable { }

public class PrintingDocument
{
	public bool RightToLeftLayout { get; set; }
	/// <summary>
	/// AutoFitToPagesWidth is only stored in this stub and never changes the output, unlike
	/// DevExpress, where it scales the content to fit that many pages wide.
	/// </summary>
	public int AutoFitToPagesWidth { get; set; }
	public string Name { get; set; }
}
public class PrintingSystemBase : IDisposable
{
	public PrintingSystemBase() { Document = new PrintingDocument(); }
	public PrintingDocument Document { get; }
	internal IBasePrintable Source;
	public void ExportToPdf(Stream stream)
	{
		// Output comes only when the source is a grid exporter; any other printable leaves the
		// stream empty. Page orientation comes from the exporter's own Landscape, not from the
		// link.
		var ex = Source as DevExpress.Web.ASPxGridViewExporter;
		if (ex != null) ex.WritePdf(stream, Document.RightToLeftLayout);
	}
	public void Dispose() { }
}
}

namespace DevExpress.XtraPrintingLinks
{
using DevExpress.XtraPrinting;
public class PrintableComponentLinkBase : IDisposable
{
	public PrintableComponentLinkBase() : this(new PrintingSystemBase()) { }
	public PrintableComponentLinkBase(PrintingSystemBase ps) { PrintingSystemBase = ps; }
	public PrintingSystemBase PrintingSystemBase { get; }
	public IBasePrintable Component { get => PrintingSystemBase.Source; set => PrintingSystemBase.Source = value; }
	/// <summary>
	/// Landscape on the link is stored but never reaches the PDF, unlike DevExpress, where the
	/// link's setting orients the pages; only ASPxGridViewExporter.Landscape is passed to
	/// wkhtmltopdf.
	/// </summary>
	public bool Landscape { get; set; }
	/// <summary>
	/// CreateDocument does nothing in this stub, unlike DevExpress, which builds the document pages
	/// here; the rows are read from the grid only when ExportToPdf runs.
	/// </summary>
	public void CreateDocument() { }
	public void CreateDocument(bool buildPagesInBackground) { }
	public void ExportToPdf(Stream stream) { PrintingSystemBase.ExportToPdf(stream); }
	public void Dispose() { }
}
}

namespace DevExpress.Web
{
/// <summary>Exports the grid named by GridViewID as displayed (after CustomColumnDisplayText), all rows.</summary>
public class ASPxGridViewExporter : ASPxWebControl, DevExpress.XtraPrinting.IBasePrintable
{
	protected override bool HasClientObject { get => false; }
	public string GridViewID { get; set; }
	public string FileName { get; set; }
	public bool Landscape { get; set; }
	public string ReportHeader { get; set; }
	public string ReportFooter { get; set; }
	protected override void Render(HtmlTextWriter writer) { }

	ASPxGridBase Grid
	{
		get
		{
			for (Control c = NamingContainer; c != null; c = c.NamingContainer) { var g = c.FindControl(GridViewID ?? "") as ASPxGridBase; if (g != null) return g; }
			return null;
		}
	}
	string Name(string fileName) { return !string.IsNullOrEmpty(fileName) ? fileName : !string.IsNullOrEmpty(FileName) ? FileName : (GridViewID ?? "export"); }

	public void WriteXlsToResponse() { WriteXlsToResponse(null, true); }
	public void WriteXlsToResponse(bool saveAsFile) { WriteXlsToResponse(null, saveAsFile); }
	public void WriteXlsToResponse(string fileName) { WriteXlsToResponse(fileName, true); }
	public void WriteXlsToResponse(string fileName, bool saveAsFile) { Send(Name(fileName) + ".xls", "application/vnd.ms-excel", WriteXls, saveAsFile); }
	public void WriteXlsxToResponse() { WriteXlsxToResponse(null, true); }
	public void WriteXlsxToResponse(bool saveAsFile) { WriteXlsxToResponse(null, saveAsFile); }
	public void WriteXlsxToResponse(string fileName) { WriteXlsxToResponse(fileName, true); }
	public void WriteXlsxToResponse(string fileName, bool saveAsFile) { Send(Name(fileName) + ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", WriteXlsx, saveAsFile); }
	public void WritePdfToResponse() { WritePdfToResponse(null, true); }
	public void WritePdfToResponse(bool saveAsFile) { WritePdfToResponse(null, saveAsFile); }
	public void WritePdfToResponse(string fileName) { WritePdfToResponse(fileName, true); }
	public void WritePdfToResponse(string fileName, bool saveAsFile) { Send(Name(fileName) + ".pdf", "application/pdf", s => WritePdf(s, false), saveAsFile); }


	void Send(string fileName, string contentType, Action<Stream> write, bool attachment)
	{
		byte[] bytes;
		using (var m = new MemoryStream()) { write(m); bytes = m.ToArray(); }
		var r = HttpContext.Current.Response;
		r.Clear();
		r.ContentType = contentType;
		string ascii = Regex.Replace(fileName, @"[^\x20-\x7e]|[""\\]", "_");
		r.AddHeader("Content-Disposition", (attachment ? "attachment" : "inline") + "; filename=\"" + ascii + "\"; filename*=UTF-8''" + Uri.EscapeDataString(fileName));
		r.BinaryWrite(bytes);
		r.Flush();
		r.End();
	}

	void Data(out List<string> headers, out List<string[]> lines, out string[] footer)
	{
		var g = Grid;
		if (g == null) { headers = new List<string>(); lines = new List<string[]>(); footer = null; return; }
		g.GetExportData(out headers, out lines, out footer);
	}
	static bool IsRtl(IEnumerable<string> texts) { return texts.Any(t => t != null && Regex.IsMatch(t, @"[\u0590-\u08FF]")); }

	string Html(bool forPdf, bool rtl)
	{
		List<string> headers; List<string[]> lines; string[] footer;
		Data(out headers, out lines, out footer);
		rtl |= IsRtl(headers.Concat(lines.SelectMany(l => l)));
		var sb = new StringBuilder();
		sb.Append("<html" + (rtl ? " dir=\"rtl\"" : "") + "><head><meta charset=\"utf-8\"/><style>table{border-collapse:collapse;font-family:'DejaVu Sans',Arial,sans-serif;font-size:" + (forPdf ? "10" : "11") + "pt;width:100%}th,td{border:1px solid #999;padding:2px 4px}th{background:#eee}</style></head><body>");
		if (!string.IsNullOrEmpty(ReportHeader)) sb.Append("<h3>" + HttpUtility.HtmlEncode(ReportHeader) + "</h3>");
		sb.Append("<table><thead><tr>");
		foreach (var h in headers) sb.Append("<th>" + HttpUtility.HtmlEncode(h) + "</th>");
		sb.Append("</tr></thead><tbody>");
		foreach (var l in lines)
		{
			if (l.Length > 0 && l.Skip(1).All(x => x == null)) { sb.Append("<tr><td colspan=\"" + Math.Max(1, headers.Count) + "\"><b>" + HttpUtility.HtmlEncode(l[0]) + "</b></td></tr>"); continue; }
			sb.Append("<tr>");
			foreach (var c in l) sb.Append("<td>" + HttpUtility.HtmlEncode(c) + "</td>");
			sb.Append("</tr>");
		}
		sb.Append("</tbody>");
		if (footer != null) { sb.Append("<tfoot><tr>"); foreach (var f in footer) sb.Append("<td><b>" + HttpUtility.HtmlEncode(f) + "</b></td>"); sb.Append("</tr></tfoot>"); }
		sb.Append("</table>");
		if (!string.IsNullOrEmpty(ReportFooter)) sb.Append("<p>" + HttpUtility.HtmlEncode(ReportFooter) + "</p>");
		sb.Append("</body></html>");
		return sb.ToString();
	}

	public void WriteXls(Stream stream)
	{
		var b = Encoding.UTF8.GetBytes(Html(false, false));
		var bom = Encoding.UTF8.GetPreamble();
		stream.Write(bom, 0, bom.Length);
		stream.Write(b, 0, b.Length);
	}
	/// <summary>A minimal XLSX: one sheet, text cells as inline strings, plain numbers as numbers.</summary>
	public void WriteXlsx(Stream stream)
	{
		List<string> headers; List<string[]> lines; string[] footer;
		Data(out headers, out lines, out footer);
		bool rtl = IsRtl(headers.Concat(lines.SelectMany(l => l)));
		var all = new List<string[]> { headers.ToArray() };
		all.AddRange(lines);
		if (footer != null) all.Add(footer);
		var sheet = new StringBuilder();
		sheet.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetViews><sheetView workbookViewId=\"0\"" + (rtl ? " rightToLeft=\"1\"" : "") + "/></sheetViews><sheetData>");
		for (int r = 0; r < all.Count; r++)
		{
			sheet.Append("<row r=\"" + (r + 1) + "\">");
			for (int c = 0; c < all[r].Length; c++)
			{
				string v = all[r][c];
				if (v == null) continue;
				string cell = ColName(c) + (r + 1);
				decimal d;
				if (r > 0 && Regex.IsMatch(v, @"^-?\d+(\.\d+)?$") && decimal.TryParse(v, NumberStyles.Float, Dx.IC, out d))
					sheet.Append("<c r=\"" + cell + "\"><v>" + v + "</v></c>");
				else sheet.Append("<c r=\"" + cell + "\" t=\"inlineStr\"><is><t xml:space=\"preserve\">" + SecurityElementEscape(v) + "</t></is></c>");
			}
			sheet.Append("</row>");
		}
		sheet.Append("</sheetData></worksheet>");
		using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
		{
			Entry(zip, "[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
			Entry(zip, "_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
			Entry(zip, "xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
			Entry(zip, "xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
			Entry(zip, "xl/worksheets/sheet1.xml", sheet.ToString());
		}
	}
	static string SecurityElementEscape(string s) { return System.Security.SecurityElement.Escape(Regex.Replace(s, @"[\x00-\x08\x0B\x0C\x0E-\x1F]", "")); }
	static string ColName(int i) { string s = ""; i++; while (i > 0) { int m = (i - 1) % 26; s = (char)('A' + m) + s; i = (i - 1) / 26; } return s; }
	static void Entry(ZipArchive zip, string name, string text)
	{
		using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(text);
	}

	/// <summary>PDF of the rows: the HTML table printed by wkhtmltopdf (QT_QPA_PLATFORM=offscreen).</summary>
	public void WritePdf(Stream stream) { WritePdf(stream, false); }
	internal void WritePdf(Stream stream, bool rtl)
	{
		string html = Html(true, rtl);
		string dir = Path.Combine(Path.GetTempPath(), "dxpdf_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		try
		{
			string input = Path.Combine(dir, "grid.html"), output = Path.Combine(dir, "grid.pdf");
			File.WriteAllText(input, html, new UTF8Encoding(false));
			if (RunWkhtmltopdf(input, output)) { var b = File.ReadAllBytes(output); stream.Write(b, 0, b.Length); return; }
		}
		finally { try { Directory.Delete(dir, true); } catch (IOException) { } }
		throw new InvalidOperationException("PDF export needs wkhtmltopdf (Debian package wkhtmltopdf).");
	}
	bool RunWkhtmltopdf(string input, string output)
	{
		string exe = new[] { "/usr/bin/wkhtmltopdf", "/usr/local/bin/wkhtmltopdf" }.FirstOrDefault(File.Exists);
		if (exe == null) return false;
		var psi = new ProcessStartInfo(exe, "-q --encoding utf-8 " + (Landscape ? "-O Landscape " : "") + "\"" + input + "\" \"" + output + "\"")
		{ UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true, CreateNoWindow = true };
		psi.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
		psi.EnvironmentVariables["XDG_RUNTIME_DIR"] = Path.GetTempPath();
		try
		{
			using (var p = Process.Start(psi))
			{
				p.StandardOutput.ReadToEndAsync(); p.StandardError.ReadToEndAsync();
				if (!p.WaitForExit(60000)) { try { p.Kill(); } catch (InvalidOperationException) { } return false; }
			}
			return File.Exists(output) && new FileInfo(output).Length > 0;
		}
		catch (System.ComponentModel.Win32Exception) { return false; }
	}
}


}
