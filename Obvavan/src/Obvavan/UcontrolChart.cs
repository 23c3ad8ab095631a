/*
 * Draws line charts of the page of rows the grid shows, reading straight from an SQLite file.
 * SetFilePath must come before Setup, which rebuilds the charts, their areas and one ChartLine per
 * configured column. SettingsChart then picks the table, and DoChart queries the page given by the
 * general PageNavigation, fills each series and moves the cursor. A static flag and event shared
 * by all instances decide whether a click on a chart moves the grid: it sets the general
 * navigation's position and then runs Execute on the params navigation. In mode 1, ZoomIn and
 * ZoomOut narrow the X axis to a window around the cursor.
 */
namespace Obvavan
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.DataVisualization.Charting;

    /// <summary>
    /// Charts of the grid's current page: mode 0 one chart per chart_list group, mode 1 one chart
    /// with every configured series and zoom. X is the row index in the page, as in the grid.
    /// </summary>
    public class UcontrolChart : UserControl
    {
        /// <summary>
        /// One configured series: dic 1 is a params column p&lt;id&gt;, dic 0 a settings column.
        /// </summary>
        private class ChartLine
        {
            public int Dic;
            public int Id;
            /// <summary>
            /// Together with Dic and Id, this is the key AddLine uses to skip duplicates.
            /// </summary>
            public Chart Chart;
            public Series Series;

            /// <summary>
            /// Serves both as the series name and as the column alias in DoChart's query, e.g. Dic
            /// 1 with Id 12 gives p12, and Dic 0 with Id 12 gives s12.
            /// </summary>
            public string Column
            {
                get { return ((Dic == 1) ? "p" : "s") + Convert.ToString(Id); }
            }
        }

        /// <summary>
        /// Pixel height of each stacked chart in mode 0, where pnCharts scrolls once the stack is
        /// taller than the control.
        /// </summary>
        private const int ChartHeight = 220;
        /// <summary>
        /// The narrowest window, in points, that ZoomIn goes down to.
        /// </summary>
        private const int ZoomMinPoints = 5;

        // "Управлять таблицей с графика" is one flag for every instance; the event keeps the
        // check boxes of both instances in step.
        private static bool G_synchronized = false;
        /// <summary>
        /// Each constructor subscribes to this static event and Dispose unsubscribes, so the event
        /// holds a reference to every instance until it is disposed.
        /// </summary>
        private static event EventHandler G_syncChanged;

        private Panel pnHead;
        private CheckBox chBoxSync;
        private Panel pnCharts;

        private Tracelog G_tracelog;
        private LocationForms G_location;
        private int G_mode;
        private string G_filePath;
        private string G_table;
        private string G_filterEvents = "";
        private string G_filterDateTime = "";
        /// <summary>
        /// Used only after a chart click, to run Execute; the general navigation supplies the page
        /// start, row count and position.
        /// </summary>
        private PageNavigation G_pageNavParams;
        private PageNavigation G_pageNavGeneral;
        private PageNavigation G_pageNavigation;
        /// <summary>
        /// Set true only at the end of a successful Setup; DoChart does nothing while it is false.
        /// </summary>
        private bool G_configured;
        /// <summary>
        /// G_charts and G_areas are filled together only in NewChart and cleared together only in
        /// ClearCharts, so index k in one list matches index k in the other; Chart_MouseClick
        /// relies on this.
        /// </summary>
        private List<Chart> G_charts = new List<Chart>();
        private List<ChartArea> G_areas = new List<ChartArea>();
        private List<ChartLine> G_lines = new List<ChartLine>();
        /// <summary>
        /// Row count of the last DoChart result; it bounds the cursor, clicks and the zoom window.
        /// </summary>
        private int G_rowCount;
        /// <summary>
        /// Width of the zoom window in points; 0 means the whole page is shown.
        /// </summary>
        private int G_zoomPoints;
        /// <summary>
        /// The last button passed to ZoomIn or ZoomOut; ResetZoom enables it again.
        /// </summary>
        private Button G_zoomButton;

        public UcontrolChart(Tracelog tracelog, LocationForms location, int mode)
        {
            G_tracelog = tracelog;
            G_location = location;
            G_mode = mode;

            InitializeComponent();

            G_syncChanged += this.SyncChanged;
        }

        /// <summary>
        /// Checked is set from the shared flag before the handler is attached, so building a
        /// control raises no sync event. AutoScroll is on only in mode 0, where the charts are
        /// stacked at a fixed height, while mode 1 has one chart that fills the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnHead = new Panel();
            this.chBoxSync = new CheckBox();
            this.pnCharts = new Panel();
            this.SuspendLayout();
            this.chBoxSync.AutoSize = true;
            this.chBoxSync.Location = new Point(6, 5);
            this.chBoxSync.Name = "chBoxSync";
            this.chBoxSync.Text = "Управлять таблицей с графика";
            this.chBoxSync.Checked = G_synchronized;
            this.chBoxSync.CheckedChanged += new EventHandler(this.chBoxSync_CheckedChanged);
            this.pnHead.Controls.Add(this.chBoxSync);
            this.pnHead.Dock = DockStyle.Top;
            this.pnHead.Height = 28;
            this.pnHead.Name = "pnHead";
            this.pnCharts.Dock = DockStyle.Fill;
            this.pnCharts.AutoScroll = (G_mode == 0);
            this.pnCharts.Name = "pnCharts";
            // The filling panel goes first, so the header is docked above it.
            this.Controls.Add(this.pnCharts);
            this.Controls.Add(this.pnHead);
            this.Name = "UcontrolChart";
            this.ResumeLayout(false);
        }

        public void SetFilePath(string path)
        {
            this.G_filePath = path;
        }

        /// <summary>
        /// Builds the empty charts from chart_list and chart; a file without them leaves the
        /// control empty.
        /// </summary>
        public void Setup()
        {
            DataTable groups, rows;

            this.ClearCharts();
            this.G_table = null;
            this.G_filterEvents = "";
            this.G_filterDateTime = "";
            this.G_rowCount = 0;
            // ClearCharts has just emptied G_areas, so ApplyZoom returns at once here; this call
            // only resets the count and the button.
            this.ResetZoom();
            try
            {
                groups = this.ReadTable("SELECT ID, Title FROM chart_list ORDER BY ID");
                // Each LEFT JOIN carries the dic condition, so a row joins only the dictionary its
                // dic names, and COALESCE takes the title and units from whichever join matched.
                // The WHERE drops rows whose id is missing from that dictionary, e.g. dic 1 with
                // id 7 is skipped when params_dictionary has no row 7.
                rows = this.ReadTable("SELECT c.id_chart_list, c.dic, c.id_dictionary," +
                    " COALESCE(pd.Title, sd.Title), COALESCE(pd.Units, sd.Units)" +
                    " FROM chart AS c" +
                    " LEFT JOIN params_dictionary AS pd ON c.dic = 1 AND pd.ID = c.id_dictionary" +
                    " LEFT JOIN settings_dictionary AS sd ON c.dic = 0 AND sd.ID = c.id_dictionary" +
                    " WHERE pd.ID IS NOT NULL OR sd.ID IS NOT NULL" +
                    " ORDER BY c.id_chart_list, c.ID");
            }
            catch (Exception ex)
            {
                G_tracelog.trace_msg("UcontrolChart", "Setup", ex.Message);
                // On failure the control stays empty with G_configured false, so later DoChart
                // calls do nothing.
                return;
            }

            if (G_mode == 0)
            {
                List<Control> controls = new List<Control>();
                foreach (DataRow group in groups.Rows)
                {
                    Label label = new Label();
                    label.Text = group[1].ToString();
                    label.Dock = DockStyle.Top;
                    label.Height = 20;
                    label.TextAlign = ContentAlignment.MiddleLeft;
                    label.Font = new Font(this.Font, FontStyle.Bold);
                    Chart chart = this.NewChart();
                    chart.Dock = DockStyle.Top;
                    chart.Height = ChartHeight;
                    foreach (DataRow row in rows.Rows)
                    {
                        // Groups and rows are matched by the text of their ids. A group with no
                        // rows still gets an empty chart, and rows whose id_chart_list has no
                        // group are not shown in mode 0.
                        if (row[0].ToString() == group[0].ToString())
                        {
                            this.AddLine(chart, row);
                        }
                    }
                    controls.Add(label);
                    controls.Add(chart);
                }
                // Controls docked to the top stack from the last added, so they go in reversed.
                for (int i = controls.Count - 1; i >= 0; i--)
                {
                    this.pnCharts.Controls.Add(controls[i]);
                }
            }
            else
            {
                Chart chart = this.NewChart();
                chart.Dock = DockStyle.Fill;
                foreach (DataRow row in rows.Rows)
                {
                    // Mode 1 ignores the groups, so a column listed in several groups is added
                    // once, since AddLine skips repeats in the same chart.
                    this.AddLine(chart, row);
                }
                this.pnCharts.Controls.Add(chart);
            }
            this.G_configured = true;
        }

        private Chart NewChart()
        {
            Chart chart = new Chart();
            ChartArea area = new ChartArea("Area");
            chart.ChartAreas.Add(area);
            chart.Legends.Add(new Legend("Legend"));
            // ClearCharts detaches this handler before the chart is disposed.
            chart.MouseClick += new MouseEventHandler(this.Chart_MouseClick);
            this.G_charts.Add(chart);
            this.G_areas.Add(area);
            return chart;
        }

        /// <summary>
        /// Adds the series of one chart row unless the chart already has it.
        /// </summary>
        private void AddLine(Chart chart, DataRow row)
        {
            ChartLine line = new ChartLine();
            line.Dic = Convert.ToInt32(row[1]);
            line.Id = Convert.ToInt32(row[2]);
            // The same column may still appear in different charts, each with its own Series; e.g.
            // Dic 1, Id 5 in groups 1 and 2 gives two series in mode 0 but one in mode 1.
            foreach (ChartLine other in this.G_lines)
            {
                if ((other.Dic == line.Dic) && (other.Id == line.Id) && (other.Chart == chart))
                {
                    return;
                }
            }
            string title = row[3].ToString();
            string units = row[4].ToString();
            line.Chart = chart;
            line.Series = new Series(line.Column);
            line.Series.ChartArea = "Area";
            line.Series.ChartType = SeriesChartType.Line;
            line.Series.Legend = "Legend";
            // A DBNull units value turns into an empty string through ToString, so the legend
            // shows the title alone; otherwise it shows "title, units".
            line.Series.LegendText = (units != "") ? (title + ", " + units) : title;
            chart.Series.Add(line.Series);
            this.G_lines.Add(line);
        }

        private void ClearCharts()
        {
            foreach (Chart chart in this.G_charts)
            {
                chart.MouseClick -= new MouseEventHandler(this.Chart_MouseClick);
            }
            // Removes and disposes every child control, the group labels in mode 0 included.
            while (this.pnCharts.Controls.Count > 0)
            {
                Control control = this.pnCharts.Controls[0];
                this.pnCharts.Controls.RemoveAt(0);
                control.Dispose();
            }
            this.G_charts.Clear();
            this.G_areas.Clear();
            this.G_lines.Clear();
            this.G_configured = false;
        }

        public void SetPageNavParams(PageNavigation nav)
        {
            this.G_pageNavParams = nav;
        }

        public void SetPageNavGeneral(PageNavigation nav)
        {
            this.G_pageNavGeneral = nav;
        }

        public void SetPageNavigation(PageNavigation nav)
        {
            this.G_pageNavigation = nav;
            this.ResetZoom();
        }

        public void SetEventFilter(string filter)
        {
            // A null is stored as an empty string, so DoChart's empty test treats it as no filter.
            // Any other value is an SQL fragment that DoChart appends after "and" as it stands.
            this.G_filterEvents = (filter == null) ? "" : filter;
        }

        public void SetDateTimeFilter(string filter)
        {
            this.G_filterDateTime = (filter == null) ? "" : filter;
        }

        /// <summary>
        /// table is "params" or "erhist".
        /// </summary>
        public void SettingsChart(string table)
        {
            this.G_table = table;
            this.ResetZoom();
            this.DoChart();
        }

        /// <summary>
        /// Fills the series with the rows the grid shows for the general navigation's page and
        /// the filters, and puts the cursor on its position.
        /// </summary>
        public void DoChart()
        {
            // Returns quietly until the path, table and general navigation are set and Setup has
            // succeeded.
            if ((this.G_filePath == null) || (this.G_table == null) ||
                (this.G_pageNavGeneral == null) || (this.G_configured == false))
            {
                return;
            }
            try
            {
                DataTable data;
                List<string> columns = new List<string>();
                // The filtered rows are selected in an inner query, so the outer order and limit
                // page through the filtered set only.
                string cmdMsg = "SELECT * FROM (SELECT p.ID, p.DTime";
                foreach (ChartLine line in this.G_lines)
                {
                    string column = line.Column;
                    // Settings are shown only beside params; erhist has no settings rows.
                    if (columns.Contains(column) || ((line.Dic == 0) && (this.G_table != "params")))
                    {
                        continue;
                    }
                    columns.Add(column);
                    // Example for a settings column: a row with ID 50, where settings rows have
                    // IDs 10 and 40, takes its value from row 40, and a row before ID 10 gets NULL
                    // and so adds no point.
                    if (line.Dic == 1)
                    {
                        cmdMsg = cmdMsg + ", p." + column;
                    }
                    else
                    {
                        // The setting in force at a row is the latest settings record at or
                        // before its ID.
                        cmdMsg = cmdMsg + ", (SELECT s.p" + Convert.ToString(line.Id) +
                            " FROM settings AS s WHERE s.ID = (SELECT MAX(ID) FROM settings WHERE ID <= p.ID)) AS " + column;
                    }
                }
                // The inner joins drop any row whose ID_Events or ID_Defenses has no entry in its
                // dictionary.
                cmdMsg = cmdMsg + " FROM " + this.G_table +
                    " as p, events_dictionary as e, defenses_dictionary as d Where p.ID_Events = e.ID and p.ID_Defenses = d.id";
                if (this.G_filterDateTime != "")
                {
                    cmdMsg = cmdMsg + " and " + this.G_filterDateTime;
                }
                if (this.G_filterEvents != "")
                {
                    cmdMsg = cmdMsg + " and " + this.G_filterEvents;
                }
                // The limit skips @start rows and returns at most @amount, e.g. start 200 and
                // amount 100 give the 201st to 300th rows in ID order, plotted at X 0 to 99.
                cmdMsg = cmdMsg + ") order by id asc limit @start, @amount";
                try
                {
                    data = this.ReadTable(cmdMsg, this.G_pageNavGeneral.GetUserStart(),
                        this.G_pageNavGeneral.GetUserAmtRows());
                }
                catch (SQLiteException)
                {
                    // As in ReadSqlite.GetData, a query that fails gives no rows.
                    data = new DataTable();
                }

                foreach (ChartLine line in this.G_lines)
                {
                    // Every series is cleared first, so a column missing from the result, such as
                    // a settings column on erhist, is left empty.
                    line.Series.Points.Clear();
                    if (data.Columns.Contains(line.Column) == false)
                    {
                        continue;
                    }
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        object value = data.Rows[i][line.Column];
                        // A NULL adds no point, but X stays the row index, so later points still
                        // line up with their grid rows.
                        if (value != DBNull.Value)
                        {
                            line.Series.Points.AddXY(i, Convert.ToDouble(value));
                        }
                    }
                }
                this.G_rowCount = data.Rows.Count;
                this.MoveCursor(this.G_pageNavGeneral.GetPosition());
            }
            catch (Exception ex)
            {
                // Any other failure is only written to Trace, and the series may be left partly
                // filled.
                Trace.WriteLine("UcontrolChart::DoChart >> " + ex.ToString());
            }
        }

        /// <summary>
        /// Puts every cursor on the row, clamped to the page; no cursor when the page is empty.
        /// Keeps a zoomed window around it.
        /// </summary>
        private void MoveCursor(int position)
        {
            double x = double.NaN;
            if (this.G_rowCount > 0)
            {
                // Example: position 120 on a 100-row page puts the cursor at 99; with no rows the
                // cursor is NaN and is not drawn.
                x = Math.Max(0, Math.Min(position, this.G_rowCount - 1));
            }
            foreach (ChartArea area in this.G_areas)
            {
                area.CursorX.Position = x;
            }
            // ApplyZoom runs after the cursor moves because it centres the window on the first
            // area's CursorX.
            this.ApplyZoom();
            foreach (Chart chart in this.G_charts)
            {
                chart.Invalidate();
            }
        }

        public bool IsSynchronized()
        {
            return G_synchronized;
        }

        private void chBoxSync_CheckedChanged(object sender, EventArgs e)
        {
            // The comparison stops the echo: when SyncChanged sets another instance's box, that
            // box's CheckedChanged finds the flag already equal and raises nothing.
            if (G_synchronized != this.chBoxSync.Checked)
            {
                G_synchronized = this.chBoxSync.Checked;
                // The delegate is copied to a local before the null test, so the test and the call
                // see the same handler list.
                EventHandler handler = G_syncChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        private void SyncChanged(object sender, EventArgs e)
        {
            if (this.chBoxSync.Checked != G_synchronized)
            {
                this.chBoxSync.Checked = G_synchronized;
            }
        }

        /// <summary>
        /// While the chart drives the table, a click on a row of the page makes it the table's
        /// current row.
        /// </summary>
        private void Chart_MouseClick(object sender, MouseEventArgs e)
        {
            if ((G_synchronized == false) || (this.G_pageNavGeneral == null) || (this.G_pageNavParams == null))
            {
                return;
            }
            // An unknown sender gives -1 and the click is ignored.
            int k = this.G_charts.IndexOf(sender as Chart);
            if (k < 0)
            {
                return;
            }
            double value = this.G_areas[k].AxisX.PixelPositionToValue(e.X);
            if (double.IsNaN(value))
            {
                return;
            }
            // The axis value is rounded to the nearest row, e.g. 3.6 picks row 4; values outside
            // the page are ignored.
            int row = (int)Math.Round(value);
            if ((row < 0) || (row >= this.G_rowCount))
            {
                return;
            }
            // The general navigation takes the new position before the params navigation runs
            // Execute, and the cursor then moves here without waiting for a new DoChart.
            this.G_pageNavGeneral.SetPosition(row);
            this.G_pageNavParams.Execute();
            this.MoveCursor(row);
        }

        /// <summary>
        /// Halves the shown width around the cursor; b is disabled at the 5-point minimum.
        /// </summary>
        public void ZoomIn(Button b)
        {
            if ((this.G_mode != 1) || (this.G_rowCount == 0))
            {
                return;
            }
            this.G_zoomButton = b;
            // A zoom of 0 means the whole page, so narrowing starts from the row count. Example:
            // 100 rows go to 50, 25, 12, 6, then 5, since 6/2 = 3 is raised to the minimum, and
            // the button is then disabled.
            int points = (this.G_zoomPoints == 0) ? this.G_rowCount : this.G_zoomPoints;
            if (points > ZoomMinPoints)
            {
                points = Math.Max(ZoomMinPoints, points / 2);
                this.G_zoomPoints = points;
                this.ApplyZoom();
                this.G_charts[0].Invalidate();
            }
            // This also disables the button at once when the page has 5 rows or fewer and nothing
            // was narrowed.
            if (points <= ZoomMinPoints)
            {
                b.Enabled = false;
            }
        }

        /// <summary>
        /// Doubles the shown width, back to the whole page, and enables b again.
        /// </summary>
        public void ZoomOut(Button b)
        {
            if (this.G_mode != 1)
            {
                return;
            }
            this.G_zoomButton = b;
            if (this.G_zoomPoints != 0)
            {
                // Doubling can pass the page size, e.g. 80 to 160 on 100 rows; ApplyZoom then sets
                // the count back to 0 and shows the whole page.
                this.G_zoomPoints = this.G_zoomPoints * 2;
                this.ApplyZoom();
                this.G_charts[0].Invalidate();
            }
            // Enabled even when no zoom was active, so ZoomIn can be used again.
            b.Enabled = true;
        }

        /// <summary>
        /// Sets the X bounds to the zoomed window around the cursor, or NaN for the whole page.
        /// </summary>
        private void ApplyZoom()
        {
            if ((this.G_mode != 1) || (this.G_areas.Count == 0))
            {
                return;
            }
            Axis axis = this.G_areas[0].AxisX;
            // A window at least as wide as the page is treated as no zoom, and NaN bounds let the
            // chart size the axis itself.
            if ((this.G_zoomPoints == 0) || (this.G_zoomPoints >= this.G_rowCount))
            {
                this.G_zoomPoints = 0;
                axis.Minimum = double.NaN;
                axis.Maximum = double.NaN;
                return;
            }
            double cursor = this.G_areas[0].CursorX.Position;
            // Example with 100 rows and a 12-point window: a cursor at 3 gives start -3, raised to
            // 0, so the axis spans 0 to 11; a cursor at 97 gives 91, lowered to 88, so it spans 88
            // to 99.
            int start = (double.IsNaN(cursor) ? 0 : (int)cursor) - this.G_zoomPoints / 2;
            start = Math.Max(0, Math.Min(start, this.G_rowCount - this.G_zoomPoints));
            axis.Minimum = start;
            axis.Maximum = start + this.G_zoomPoints - 1;
        }

        private void ResetZoom()
        {
            this.G_zoomPoints = 0;
            this.ApplyZoom();
            if (this.G_zoomButton != null)
            {
                this.G_zoomButton.Enabled = true;
            }
        }

        /// <summary>
        /// Runs a query on the file; the two values, when given, are @start and @amount.
        /// </summary>
        private DataTable ReadTable(string sql, params int[] limit)
        {
            DataTable table = new DataTable();
            // Each query opens and closes its own connection, so no connection is held between
            // calls.
            using (SQLiteConnection connection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;",
                this.G_filePath)))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    // The two parameters are bound only when exactly two values are given; Setup's
                    // queries pass none.
                    if (limit.Length == 2)
                    {
                        command.Parameters.AddWithValue("@start", limit[0]);
                        command.Parameters.AddWithValue("@amount", limit[1]);
                    }
                    using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
                    {
                        adapter.Fill(table);
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// May run twice and off the UI thread; removing the handler a second time does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Detaching from the static event lets the shared handler list drop this instance.
            G_syncChanged -= this.SyncChanged;
            base.Dispose(disposing);
        }
    }
}
