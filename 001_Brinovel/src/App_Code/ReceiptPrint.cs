/*
 * Fetches a bill's company header, line rows and summary row through DB.fun and prints them as one
 * receipt on a single long page. Print draws nothing while it reads the data. Center, Right, Pair,
 * Line and Picture each queue a drawing delegate and its height, because text can only be measured
 * with the printer's Graphics. The heights are then summed to size the paper. The PrintPage
 * handler replays the delegates from the top, moving y down by each stored height.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;

namespace Printer
{
    // Prints a bill as a receipt on the thermal printer named in the settings (80 mm paper), with the
    // company header, the lines, the totals, the QR code (when given) and the receipt remarks.
    public class ReceiptPrint
    {
        /// <summary>
        /// 80 mm is 80 / 25.4 × 72 ≈ 226.8 points, kept as 226; Margin is the gap used at the top,
        /// the bottom and the two edges of non-centred text.
        /// </summary>
        const float Width = 226, Margin = 6;   // points (80 mm)
        readonly Font font = new Font("DejaVu Sans", 7), bold = new Font("DejaVu Sans", 9, FontStyle.Bold);
        /// <summary>
        /// rows and heights are parallel lists: heights[i] is the vertical space given to rows[i],
        /// which receives the Graphics and the top y of its row; only Add writes to them, so they
        /// always stay the same length.
        /// </summary>
        readonly List<Action<Graphics, float>> rows = new List<Action<Graphics, float>>();
        readonly List<float> heights = new List<float>();

        public void Print(string printerName, string tr_id, int tr_type, string comp_id, string qr_code, string upload_dir)
        {
            DB.fun db = new DB.fun();
            DataTable header = db.header_info(comp_id), lines = db.get_bill_info(tr_id), info = db.get_bill_info2(tr_id);
            // With no bill lines or no summary row nothing is printed; a missing company header
            // only drops the header block.
            if (lines == null || lines.Rows.Count == 0 || info == null || info.Rows.Count == 0)
                return;
            DataRow h = header != null && header.Rows.Count > 0 ? header.Rows[0] : null, first = lines.Rows[0], bill = info.Rows[0];

            if (h != null)
            {
                string logo = Path.Combine(upload_dir, h["logo"].ToString());
                if (h["logo"].ToString().Length > 0 && File.Exists(logo))
                    Picture(logo, 60);
                Center(h["name"].ToString(), bold);
                Center(h["address"].ToString(), font);
                Center(h["gsm"].ToString(), font);
                if (h["tax_no"].ToString().Length > 0)
                    Center("الرقم الضريبي: " + h["tax_no"], font);
            }
            // The title joins the bill's f7, a return marker when f5 is "1", and the first line's
            // f11.
            Center(bill["f7"] + (bill["f5"].ToString() == "1" ? " - مرتجع" : "") + " - " + first["f11"], bold);
            Pair("رقم الفاتورة: " + first["f2"], first["f3"] + " " + bill["time_"]);
            Pair("العميل: " + first["f4"], "الفرع: " + first["f1"]);
            Line();
            decimal gross = 0;
            foreach (DataRow r in lines.Rows)
            {
                Right(r["f5"].ToString() + r["f15"]);
                Pair(Number(r["f6"]) + " " + r["f13"] + " × " + Number(r["f14"]), Number(r["f7"]));
                // gross is the sum of f7 over all lines; the discount, tax and net below come
                // straight from the bill row, not from this sum.
                gross += Convert.ToDecimal(r["f7"]);
            }
            Line();
            Pair("الإجمالي", Number(gross));
            Pair("الخصم", Number(bill["d_amount"]));
            Pair("الضريبة", Number(bill["tax_amount"]));
            Pair("الصافي (" + first["f8"] + ")", Number(bill["amount"]));
            // "0" means no QR image, and a path that does not exist is skipped as well.
            if (qr_code != "0" && File.Exists(qr_code))
                Picture(qr_code, 100);
            // A null remarks text prints nothing; each line is trimmed and blank lines are
            // dropped.
            foreach (string remark in (db.get_thermal_remarks() ?? "").Split('\n'))
                if (remark.Trim().Length > 0)
                    Center(remark.Trim(), font);

            // The height is both margins plus every row, e.g. four font rows and one bold row give
            // 12 + 4 × 11.2 + 14.4 = 71.2 points.
            float height = Margin * 2;
            foreach (float x in heights) height += x;
            PrintDocument doc = new PrintDocument();
            doc.DocumentName = "bill " + tr_id;
            doc.PrinterSettings.PrinterName = printerName;
            // PaperSize takes hundredths of an inch and a point is 1/72 inch, so 226 points give
            // 313, and 500 points give 694 + 1; the extra unit makes up for the truncation.
            doc.DefaultPageSettings.PaperSize = new PaperSize("Receipt", (int)(Width * 100 / 72), (int)(height * 100 / 72) + 1);
            doc.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
            doc.PrintPage += (s, e) =>
            {
                // positions in points: Mono's printer graphics place text and shapes alike only in this unit
                e.Graphics.PageUnit = GraphicsUnit.Point;
                float y = Margin;
                for (int i = 0; i < rows.Count; i++) { rows[i](e.Graphics, y); y += heights[i]; }
                // The paper is sized to hold every row, so one page is always enough.
                e.HasMorePages = false;
            };
            doc.Print();
        }

        static string Number(object value)
        {
            // DBNull prints as 0; "#,0.##" groups thousands and keeps at most two decimals, e.g.
            // 1234.5 gives "1,234.5" and 2.456 gives "2.46", with the current culture's
            // separators.
            return Convert.ToDecimal(value == DBNull.Value ? 0 : value).ToString("#,0.##");
        }

        float TextWidth(Graphics g, string text, Font f) { return g.MeasureString(text, f).Width; }

        void Add(float height, Action<Graphics, float> draw) { rows.Add(draw); heights.Add(height); }

        void Center(string text, Font f)
        {
            // Empty text adds no row, so blank header fields take no space; the row is 1.6 × font
            // size tall (11.2 or 14.4) and x is (226 − text width) / 2, rounded.
            if (text.Length > 0)
                Add(f.Size * 1.6f, (g, y) => g.DrawString(text, f, Brushes.Black, (float)Math.Round((Width - TextWidth(g, text, f)) / 2), y));
        }

        void Right(string text)
        {
            // The text ends Margin points from the right edge: x = 226 − 6 − width.
            Add(font.Size * 1.6f, (g, y) => g.DrawString(text, font, Brushes.Black, (float)Math.Round(Width - Margin - TextWidth(g, text, font)), y));
        }

        // a caption on the right (Arabic reads from the right) and a value on the left
        void Pair(string caption, string value)
        {
            Add(font.Size * 1.6f, (g, y) =>
            {
                g.DrawString(caption, font, Brushes.Black, (float)Math.Round(Width - Margin - TextWidth(g, caption, font)), y);
                // The caption is right-aligned and the value starts at the left margin, both on
                // the same 11.2-point row.
                g.DrawString(value, font, Brushes.Black, Margin, y);
            });
        }

        void Line()
        {
            // The rule sits 3 points down, in the middle of its 6-point row.
            Add(6, (g, y) => g.DrawLine(Pens.Black, Margin, y + 3, Width - Margin, y + 3));
        }

        void Picture(string path, float size)
        {
            // The image is scaled into a size × size square centred on the page, with 4 points
            // below it; the file is opened only when the page is drawn and is disposed after each
            // draw.
            Add(size + 4, (g, y) => { using (Image image = Image.FromFile(path)) g.DrawImage(image, (Width - size) / 2, y, size, size); });
        }
    }
}
