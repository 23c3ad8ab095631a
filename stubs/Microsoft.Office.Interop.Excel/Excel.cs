// Stand-in for Microsoft Excel's interop assembly (the Excel program is not on these machines).
// A plain in-memory workbook with only the members ExcelFile uses; SaveAs writes the workbook
// as one SpreadsheetML 2003 XML file to exactly the path given.
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Xml;

    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public enum XlSheetType { xlWorksheet = -4167 }

    public class _Application
    {
        private readonly Workbooks workbooks = new Workbooks();

        public bool Visible { get; set; }

        public Workbooks Workbooks { get { return workbooks; } }

        /// <summary>
        /// Quit does nothing in this stub, while Excel's Quit closes the Excel application.
        /// </summary>
        public void Quit() { }
    }

    public class ApplicationClass : _Application
    {
    }

    public class Workbooks
    {
        public Workbook Add(object Template)
        {
            Workbook book = new Workbook();
            for (int i = 0; i < 3; i++) { book.Sheets.Add(null, null, 1, XlSheetType.xlWorksheet); }
            return book;
        }

        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            // Open ignores every argument and returns an empty workbook with no sheets, unlike
            // Excel, which reads the named file.
            return new Workbook();
        }
    }

    public class Workbook
    {
        private readonly Sheets sheets = new Sheets();

        public Sheets Worksheets { get { return sheets; } }

        public Sheets Sheets { get { return sheets; } }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru,
            object TextCodepage, object TextVisualLayout, object Local)
        {
            const string ss = "urn:schemas-microsoft-com:office:spreadsheet";
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
            using (XmlWriter w = XmlWriter.Create((string)Filename, settings))
            {
                w.WriteStartDocument();
                w.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                w.WriteStartElement("Workbook", ss);
                w.WriteAttributeString("xmlns", "ss", null, ss);
                for (int i = 1; i <= sheets.Count; i++)
                {
                    _Worksheet sheet = (_Worksheet)sheets[i];
                    w.WriteStartElement("Worksheet", ss);
                    w.WriteAttributeString("Name", ss, sheet.Name);
                    w.WriteStartElement("Table", ss);
                    for (int r = 0; r < sheet.RowCount; r++)
                    {
                        w.WriteStartElement("Row", ss);
                        for (int c = 0; c < sheet.ColumnCount; c++)
                        {
                            w.WriteStartElement("Cell", ss);
                            object value = sheet.GetCell(r, c);
                            if (value != null)
                            {
                                w.WriteStartElement("Data", ss);
                                // Every cell is written with the type String, so numbers are saved
                                // as text, unlike Excel, which saves numbers with the type Number.
                                // The FileFormat argument and the other arguments are ignored.
                                w.WriteAttributeString("Type", ss, "String");
                                w.WriteString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                                w.WriteEndElement();
                            }
                            w.WriteEndElement();
                        }
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndDocument();
            }
        }

        /// <summary>
        /// Close does nothing here, even when SaveChanges is true, unlike Excel, which saves the
        /// workbook in that case.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }
    }

    public class Sheets
    {
        private readonly List<_Worksheet> list = new List<_Worksheet>();
        private int made;

        public int Count { get { return list.Count; } }

        /// <summary>1-based, as in Excel.</summary>
        [IndexerName("_Default")]
        public object this[object Index] { get { return get_Item(Index); } }

        public object get_Item(object Index)
        {
            // Only a numeric index works here; a sheet name, which Excel accepts, makes
            // Convert.ToInt32 throw.
            return list[Convert.ToInt32(Index) - 1];
        }

        public object Add(object Before, object After, object Count, object Type)
        {
            _Worksheet sheet = new _Worksheet(this, "Sheet" + (++made));
            // Before and Count are ignored, so one sheet is added, after After or else at the end,
            // unlike Excel, which adds Count sheets and places them before Before or before the
            // active sheet.
            int at = After is _Worksheet ? list.IndexOf((_Worksheet)After) + 1 : list.Count;
            list.Insert(at, sheet);
            return sheet;
        }

        internal void Remove(_Worksheet sheet) { list.Remove(sheet); }
    }

    public class _Worksheet
    {
        private readonly Sheets owner;
        private readonly Dictionary<long, object> cells = new Dictionary<long, object>();

        internal _Worksheet(Sheets owner, string name)
        {
            this.owner = owner;
            Name = name;
        }

        public string Name { get; set; }

        internal int RowCount { get; private set; }

        internal int ColumnCount { get; private set; }

        public Range Columns { get { return new Range(this, 0, 0, 0, 0); } }

        public void Delete() { owner.Remove(this); }

        /// <summary>Anchors a range at one A1-style cell.</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            string a1 = ((string)Cell1).ToUpperInvariant();
            int col = 0, i = 0;
            while (i < a1.Length && char.IsLetter(a1[i])) { col = col * 26 + (a1[i] - 'A' + 1); i++; }
            // Cell2 is ignored, so the range is always one cell, unlike Excel, which spans from
            // Cell1 to Cell2.
            return new Range(this, int.Parse(a1.Substring(i)) - 1, col - 1, 1, 1);
        }

        internal object GetCell(int row, int col)
        {
            object value;
            return cells.TryGetValue(((long)row << 32) | (uint)col, out value) ? value : null;
        }

        internal void SetCell(int row, int col, object value)
        {
            long key = ((long)row << 32) | (uint)col;
            if (value == null) { cells.Remove(key); return; }
            cells[key] = value;
            RowCount = Math.Max(RowCount, row + 1);
            ColumnCount = Math.Max(ColumnCount, col + 1);
        }
    }

    public class Range
    {
        private readonly _Worksheet sheet;
        private readonly int row, col, rows, cols;

        internal Range(_Worksheet sheet, int row, int col, int rows, int cols)
        {
            this.sheet = sheet;
            this.row = row;
            this.col = col;
            this.rows = rows;
            this.cols = cols;
        }

        public Range get_Resize(object RowSize, object ColumnSize)
        {
            return new Range(sheet, row, col, Convert.ToInt32(RowSize), Convert.ToInt32(ColumnSize));
        }

        /// <summary>Setting a 2-D array copies it in, from the anchor; a null entry is an empty cell.</summary>
        public object Value2
        {
            get { return sheet.GetCell(row, col); }
            set
            {
                Array table = value as Array;
                if (table == null || table.Rank != 2) { sheet.SetCell(row, col, value); return; }
                int lr = table.GetLowerBound(0), lc = table.GetLowerBound(1);
                for (int r = 0; r < Math.Min(rows, table.GetLength(0)); r++)
                {
                    for (int c = 0; c < Math.Min(cols, table.GetLength(1)); c++)
                    {
                        sheet.SetCell(row + r, col + c, table.GetValue(lr + r, lc + c));
                    }
                }
            }
        }

        /// <summary>
        /// AutoFit changes nothing here, unlike Excel, which resizes the columns to fit their
        /// contents.
        /// </summary>
        public object AutoFit() { return null; }
    }
}
