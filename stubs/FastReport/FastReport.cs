// Stand-in for the FastReport report engine (served by no registry), written from ReportMaster's
// calls: only the members it uses, with the real namespaces. A report holds the registered tables
// and its pages; Show() does not lay out paper pages but opens a plain modal preview window, a
// read-only text box listing each page as "=== <Name> ===", then its ReportTitle texts, its
// PageHeader texts, and one line per row of each DataBand's source. Texts of a band that share a
// Bounds.Top make one line, joined by TAB in Bounds.Left order. A "[Source.Column]" token takes the
// current row of a data band's own source, else the source's first row; the column name runs
// verbatim up to ']'. An unknown or disabled source, an unknown column or an empty table gives "".
// Escape closes the window.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FastReport.Data;

namespace FastReport
{
    public class Report : IDisposable
    {
        private readonly List<DataSourceBase> sources = new List<DataSourceBase>();
        private readonly PageCollection pages = new PageCollection();

        public Report()
        {
        }

        public PageCollection Pages
        {
            get { return pages; }
        }

        /// <summary>Each table of the set becomes a data source named by its TableName, disabled.</summary>
        public void RegisterData(DataSet data, string name)
        {
            foreach (DataTable table in data.Tables)
            {
                sources.RemoveAll(s => s.Name == table.TableName);
                sources.Add(new DataSourceBase(table));
            }
        }

        /// <summary>The source of that name, or null.</summary>
        public DataSourceBase GetDataSource(string alias)
        {
            return sources.FirstOrDefault(s => s.Name == alias);
        }

        /// <summary>Opens the preview of the report as a modal window.</summary>
        public void Show()
        {
            using (Form form = new Form())
            using (TextBox box = new TextBox())
            {
                form.Text = "Предварительный просмотр";
                form.StartPosition = FormStartPosition.CenterScreen;
                form.Size = new Size(1000, 640);
                box.Multiline = true;
                box.ReadOnly = true;
                box.WordWrap = false;
                box.ScrollBars = ScrollBars.Both;
                box.Font = new Font(FontFamily.GenericMonospace, 9f);
                box.Dock = DockStyle.Fill;
                box.Text = Render();
                form.Controls.Add(box);
                // Escape closes the preview; the text is shown unselected.
                form.KeyPreview = true;
                form.KeyDown += delegate(object sender, KeyEventArgs e)
                {
                    if (e.KeyCode == Keys.Escape)
                    {
                        form.Close();
                    }
                };
                form.Shown += delegate
                {
                    box.Select(0, 0);
                };
                form.ShowDialog();
            }
        }

        public void Dispose()
        {
            pages.Items.Clear();
            sources.Clear();
        }

        private string Render()
        {
            StringBuilder text = new StringBuilder();
            foreach (ReportPage page in pages.Items)
            {
                text.Append("=== " + page.Name + " ===\r\n");
                RenderBand(text, page.ReportTitle, null, 0);
                RenderBand(text, page.PageHeader, null, 0);
                foreach (BandBase band in page.Bands.Items)
                {
                    DataBand dataBand = band as DataBand;
                    if (dataBand == null || dataBand.DataSource == null)
                    {
                        RenderBand(text, band, null, 0);
                        continue;
                    }
                    if (!dataBand.DataSource.Enabled)
                    {
                        continue;
                    }
                    for (int row = 0; row < dataBand.DataSource.Table.Rows.Count; row++)
                    {
                        RenderBand(text, band, dataBand.DataSource, row);
                    }
                }
            }
            return text.ToString();
        }

        private void RenderBand(StringBuilder text, BandBase band, DataSourceBase current, int row)
        {
            if (band == null)
            {
                return;
            }
            foreach (IGrouping<float, TextObject> line in band.Objects.GroupBy(o => o.Bounds.Top).OrderBy(g => g.Key))
            {
                IEnumerable<string> cells = line.OrderBy(o => o.Bounds.Left).Select(o => Fill(o.Text, current, row));
                text.Append(string.Join("\t", cells) + "\r\n");
            }
        }

        private string Fill(string text, DataSourceBase current, int row)
        {
            if (text == null)
            {
                return "";
            }
            return Regex.Replace(text, @"\[([^\.\]]*)\.([^\]]*)\]", m =>
            {
                DataSourceBase source = GetDataSource(m.Groups[1].Value);
                string column = m.Groups[2].Value;
                if (source == null || !source.Enabled || !source.Table.Columns.Contains(column))
                {
                    return "";
                }
                int r = (source == current) ? row : 0;
                if (r >= source.Table.Rows.Count)
                {
                    return "";
                }
                return Convert.ToString(source.Table.Rows[r][column]);
            });
        }
    }

    public class PageCollection
    {
        internal readonly List<ReportPage> Items = new List<ReportPage>();

        public void Add(ReportPage page)
        {
            Items.Add(page);
        }
    }

    public class ReportPage
    {
        private readonly BandCollection bands = new BandCollection();

        public string Name { get; set; }
        public bool Landscape { get; set; }
        public ReportTitleBand ReportTitle { get; set; }
        public PageHeaderBand PageHeader { get; set; }

        public BandCollection Bands
        {
            get { return bands; }
        }
    }

    public class BandCollection
    {
        internal readonly List<BandBase> Items = new List<BandBase>();

        public void Add(BandBase band)
        {
            Items.Add(band);
        }
    }

    public class BandBase
    {
        internal readonly List<TextObject> Objects = new List<TextObject>();

        public float Height { get; set; }
    }

    public class ReportTitleBand : BandBase
    {
    }

    public class PageHeaderBand : BandBase
    {
    }

    public class DataBand : BandBase
    {
        public DataSourceBase DataSource { get; set; }
    }

    [Flags]
    public enum BorderLines
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8,
        All = Left | Right | Top | Bottom
    }

    public class Border
    {
        public BorderLines Lines { get; set; }
    }

    public class TextObject
    {
        private readonly Border border = new Border();
        private BandBase parent;

        public string Text { get; set; }
        public RectangleF Bounds { get; set; }

        public Border Border
        {
            get { return border; }
        }

        /// <summary>Setting the band moves the object into it.</summary>
        public BandBase Parent
        {
            get { return parent; }
            set
            {
                if (parent != null)
                {
                    parent.Objects.Remove(this);
                }
                parent = value;
                if (parent != null)
                {
                    parent.Objects.Add(this);
                }
            }
        }
    }
}

namespace FastReport.Data
{
    public class DataSourceBase
    {
        internal DataSourceBase(DataTable table)
        {
            Table = table;
            Name = table.TableName;
        }

        internal string Name { get; private set; }
        internal DataTable Table { get; private set; }

        public bool Enabled { get; set; }
    }
}

namespace FastReport.Utils
{
    public static class Units
    {
        public const float Millimeters = 3.78f;
        public const float Centimeters = 37.8f;
    }
}
