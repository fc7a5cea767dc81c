// Stand-in for the Crystal Reports renderer (CrystalDecisions.*), which does not exist here: a report
// is the name of its .rpt file (blank placeholders) and the parameter values it was given; the viewer
// shows them as a table and ExportToHttpResponse sends them as a PDF made by wkhtmltopdf.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CrystalDecisions.Shared
{
    public enum ExportFormatType { NoFormat, CrystalReport, RichText, WordForWindows, Excel, PortableDocFormat }
}

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : IDisposable
    {
        private readonly List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
        private readonly List<ReportDocument> subreports = new List<ReportDocument>();

        public string FileName { get; set; }

        public string Name { get; set; }

        public IList<ReportDocument> Subreports { get { return subreports; } }

        public IList<KeyValuePair<string, object>> ParameterValues { get { return parameters; } }

        public void Load(string filename)
        {
            // Load only records the file name and never reads the .rpt. Subreports always holds a
            // single entry named after the file plus "_sub", whereas Crystal Reports lists the
            // report's real subreports.
            FileName = filename;
            Name = Path.GetFileNameWithoutExtension(filename);
            subreports.Clear();
            subreports.Add(new ReportDocument { Name = Name + "_sub" });
        }

        public void SetParameterValue(string name, object value)
        {
            parameters.RemoveAll(p => p.Key == name);
            parameters.Add(new KeyValuePair<string, object>(name, value));
        }

        public void SetParameterValue(string name, object value, string subreport)
        {
            ReportDocument sub = subreports.Find(s => s.Name == subreport);
            if (sub == null) throw new ArgumentException("no subreport " + subreport);
            sub.SetParameterValue(name, value);
        }

        // The report as an HTML table of its name and parameter values.
        public string ToHtml()
        {
            StringBuilder html = new StringBuilder();
            html.Append("<div class=\"report\" dir=\"rtl\"><h2>").Append(HttpUtility.HtmlEncode(Name)).Append("</h2><table border=\"1\" cellpadding=\"4\">");
            foreach (KeyValuePair<string, object> p in parameters)
                html.Append("<tr><th>").Append(HttpUtility.HtmlEncode(p.Key)).Append("</th><td>")
                    .Append(HttpUtility.HtmlEncode(Convert.ToString(p.Value))).Append("</td></tr>");
            return html.Append("</table></div>").ToString();
        }

        public void ExportToHttpResponse(Shared.ExportFormatType format, HttpResponse response, bool asAttachment, string attachmentName)
        {
            // The format argument is ignored and the output is always PDF, unlike Crystal Reports,
            // which exports in the requested format.
            byte[] pdf = Pdf(ToHtml());
            response.Clear();
            response.ContentType = "application/pdf";
            string name = (string.IsNullOrEmpty(attachmentName) ? Name : attachmentName) + ".pdf";
            response.AddHeader("Content-Disposition", (asAttachment ? "attachment" : "inline") + "; filename=\"" + HttpUtility.UrlPathEncode(name) + "\"");
            response.BinaryWrite(pdf);
            response.End();
        }

        private static byte[] Pdf(string body)
        {
            string temp = Path.GetTempFileName(), html = temp + ".html", pdf = temp + ".pdf";
            try
            {
                File.WriteAllText(html, "<!DOCTYPE html><html dir=\"rtl\"><head><meta charset=\"utf-8\"></head><body style=\"font-family:'DejaVu Sans'\">" + body + "</body></html>", Encoding.UTF8);
                ProcessStartInfo start = new ProcessStartInfo("wkhtmltopdf", "-q \"" + html + "\" \"" + pdf + "\"");
                start.UseShellExecute = false;
                start.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
                using (Process process = Process.Start(start)) process.WaitForExit(60000);
                return File.ReadAllBytes(pdf);
            }
            finally
            {
                File.Delete(temp);
                File.Delete(html);
                File.Delete(pdf);
            }
        }

        /// <summary>
        /// Close and Dispose do nothing here, while Crystal Reports releases the loaded report.
        /// </summary>
        public void Close() { }

        public void Dispose() { }
    }
}

namespace CrystalDecisions.Web
{
    public class CrystalReportViewer : WebControl
    {
        public object ReportSource { get; set; }
        public bool DisplayGroupTree { get; set; }
        public bool ReuseParameterValuesOnRefresh { get; set; }
        public bool AutoDataBind { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            CrystalReports.Engine.ReportDocument report = ReportSource as CrystalReports.Engine.ReportDocument;
            if (report != null) writer.Write(report.ToHtml());
        }
    }
}
