// Stand-in for Microsoft.Office.Interop.Excel (Excel itself, a host program): opening a workbook reads
// its sheets' cells with ExcelDataReader (.xlsx and .xls); only reading is offered.
using System;
using System.Collections.Generic;
using System.IO;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlMacintosh = 1, xlWindows = 2, xlMSDOS = 3 }

    public class Application
    {
        public Application() { Workbooks = new Workbooks(); }

        public Workbooks Workbooks { get; private set; }

        /// <summary>
        /// Does nothing here; in Excel, Quit closes the application.
        /// </summary>
        public void Quit() { }
    }

    public class Workbooks
    {
        /// <summary>
        /// Every argument but Filename is ignored, so Password or ReadOnly has none of the effect
        /// it has in Excel.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            List<Worksheet> sheets = new List<Worksheet>();
            using (FileStream stream = File.OpenRead(Filename))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++) row[i] = reader.GetValue(i);
                        rows.Add(row);
                    }
                    sheets.Add(new Worksheet(rows));
                } while (reader.NextResult());
            }
            return new Workbook(sheets);
        }
    }

    public class Workbook
    {
        private readonly List<Worksheet> sheets;

        internal Workbook(List<Worksheet> sheets) { this.sheets = sheets; }

        public Sheets Sheets { get { return new Sheets(sheets); } }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }
    }

    public class Sheets
    {
        private readonly List<Worksheet> sheets;

        internal Sheets(List<Worksheet> sheets) { this.sheets = sheets; }

        /// <summary>
        /// Only numeric indexes work: a sheet name, which Excel accepts, throws a FormatException
        /// here.
        /// </summary>
        public object this[object index] { get { return sheets[Convert.ToInt32(index) - 1]; } }

        public int Count { get { return sheets.Count; } }
    }

    public class Worksheet
    {
        private readonly List<object[]> rows;

        internal Worksheet(List<object[]> rows) { this.rows = rows; }

        internal object Cell(int row, int column)
        {
            if (row < 1 || row > rows.Count || column < 1 || column > rows[row - 1].Length) return null;
            object value = rows[row - 1][column - 1];
            return value == DBNull.Value ? null : value;
        }

        // From A1 to the last row and the widest column that hold a value.
        public Range UsedRange
        {
            get
            {
                int lastRow = 0, lastColumn = 0;
                for (int r = 1; r <= rows.Count; r++)
                    for (int c = 1; c <= rows[r - 1].Length; c++)
                        if (Cell(r, c) != null && Convert.ToString(Cell(r, c)).Trim().Length > 0)
                        {
                            lastRow = Math.Max(lastRow, r);
                            lastColumn = Math.Max(lastColumn, c);
                        }
                return new Range(this, 1, 1, lastRow, lastColumn);
            }
        }

        public Range Cells { get { return new Range(this, 1, 1, rows.Count, int.MaxValue); } }
    }

    public class Range
    {
        private readonly Worksheet sheet;
        private readonly int row, column, rowCount, columnCount;

        internal Range(Worksheet sheet, int row, int column, int rowCount, int columnCount)
        {
            this.sheet = sheet; this.row = row; this.column = column; this.rowCount = rowCount; this.columnCount = columnCount;
        }

        public Range Rows { get { return this; } }

        public Range Columns { get { return new Range(sheet, row, column, columnCount, rowCount); } }

        /// <summary>
        /// Counts rows even for a multi-column range, where Excel counts cells.
        /// </summary>
        public int Count { get { return rowCount; } }

        public object this[object rowIndex, object columnIndex]
        {
            get { return new Range(sheet, row + Convert.ToInt32(rowIndex) - 1, column + Convert.ToInt32(columnIndex) - 1, 1, 1); }
        }

        /// <summary>
        /// Always the top-left cell, where Excel returns a two-dimensional array for a multi-cell
        /// range.
        /// </summary>
        public object Value { get { return sheet.Cell(row, column); } }

        public object get_Value(object RangeValueDataType) { return Value; }
    }
}
