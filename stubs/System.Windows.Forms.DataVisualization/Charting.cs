// Stand-in for System.Windows.Forms.DataVisualization (Mono's throws NotImplementedException as soon
// as a chart area or series is added): only the members UcontrolChart uses. It draws a plain line
// chart with GDI+: the legends along the top, then the chart areas stacked vertically, each with a
// frame, its series as polylines in palette colours and the cursor as a vertical line.
namespace System.Windows.Forms.DataVisualization.Charting
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;

    public enum SeriesChartType
    {
        /// <summary>
        /// Only the line type exists here; the library's enum has many more chart types.
        /// </summary>
        Line
    }

    public class Chart : Control
    {
        private static readonly Color[] Palette =
        {
            Color.RoyalBlue, Color.DarkOrange, Color.ForestGreen, Color.DarkViolet, Color.SaddleBrown,
            Color.DarkCyan, Color.DeepPink, Color.Olive, Color.Navy, Color.Gray
        };

        private readonly ChartAreaCollection chartAreas;
        private readonly SeriesCollection series;
        private readonly LegendCollection legends;

        public Chart()
        {
            chartAreas = new ChartAreaCollection(this);
            series = new SeriesCollection(this);
            legends = new LegendCollection(this);
            BackColor = Color.White;
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public ChartAreaCollection ChartAreas
        {
            get { return chartAreas; }
        }

        public SeriesCollection Series
        {
            get { return series; }
        }

        public LegendCollection Legends
        {
            get { return legends; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle client = ClientRectangle;
            int top = DrawLegends(g, client);
            int count = chartAreas.Items.Count;
            if (count == 0 || client.Height - top < 1)
            {
                return;
            }
            int height = (client.Height - top) / count;
            for (int i = 0; i < count; i++)
            {
                DrawArea(g, chartAreas.Items[i], new Rectangle(client.Left, top + i * height, client.Width, height));
            }
        }

        private Color ColorOf(Series s)
        {
            return Palette[series.Items.IndexOf(s) % Palette.Length];
        }

        /// <summary>Entries of every series whose Legend names an added legend, wrapped in rows; returns the bottom.</summary>
        private int DrawLegends(Graphics g, Rectangle client)
        {
            int x = client.Left + 8;
            int y = client.Top + 4;
            int line = Font.Height + 2;
            bool any = false;
            foreach (Series s in series.Items)
            {
                if (string.IsNullOrEmpty(s.Legend) || !legends.Items.Exists(l => l.Name == s.Legend))
                {
                    continue;
                }
                string text = string.IsNullOrEmpty(s.LegendText) ? s.Name : s.LegendText;
                int width = 24 + (int)g.MeasureString(text, Font).Width + 12;
                if (any && x + width > client.Right)
                {
                    x = client.Left + 8;
                    y += line;
                }
                using (Pen pen = new Pen(ColorOf(s), 2))
                {
                    g.DrawLine(pen, x, y + line / 2, x + 18, y + line / 2);
                }
                g.DrawString(text, Font, Brushes.Black, x + 22, y);
                x += width;
                any = true;
            }
            return any ? y + line + 4 : client.Top;
        }

        private void DrawArea(Graphics g, ChartArea area, Rectangle bounds)
        {
            Rectangle plot = Rectangle.FromLTRB(bounds.Left + 60, bounds.Top + 6, bounds.Right - 12, bounds.Bottom - Font.Height - 8);
            if (plot.Width < 2 || plot.Height < 2)
            {
                return;
            }
            List<Series> own = series.Items.FindAll(s => s.ChartArea == area.Name ||
                (chartAreas.Items.IndexOf(area) == 0 && !chartAreas.Items.Exists(a => a.Name == s.ChartArea)));

            // X: the axis bounds, or the points' extent where a bound is NaN.
            double xMin = area.AxisX.Minimum, xMax = area.AxisX.Maximum;
            double dataMin = double.MaxValue, dataMax = double.MinValue;
            foreach (Series s in own)
            {
                foreach (XY p in s.Points.Items)
                {
                    dataMin = Math.Min(dataMin, p.X);
                    dataMax = Math.Max(dataMax, p.X);
                }
            }
            if (double.IsNaN(xMin))
            {
                xMin = dataMin == double.MaxValue ? 0 : dataMin;
            }
            if (double.IsNaN(xMax))
            {
                xMax = dataMax == double.MinValue ? xMin + 1 : dataMax;
            }
            if (xMax <= xMin)
            {
                xMin -= 0.5;
                xMax = xMin + 1;
            }

            // Y: the extent of the points inside the X range.
            double yMin = double.MaxValue, yMax = double.MinValue;
            foreach (Series s in own)
            {
                foreach (XY p in s.Points.Items)
                {
                    if (p.X >= xMin && p.X <= xMax)
                    {
                        yMin = Math.Min(yMin, p.Y);
                        yMax = Math.Max(yMax, p.Y);
                    }
                }
            }
            if (yMin == double.MaxValue)
            {
                yMin = 0;
                yMax = 1;
            }
            if (yMax - yMin < 1e-9)
            {
                yMin -= 1;
                yMax += 1;
            }

            // The lines keep a margin inside the frame, so the first and last points and the
            // cursor on them stay visible.
            double yPad = (yMax - yMin) * 0.05;
            yMin -= yPad;
            yMax += yPad;
            Rectangle inner = Rectangle.Inflate(plot, -6, 0);
            area.AxisX.SetMapping(inner.Left, inner.Width, xMin, xMax);
            Func<double, float> px = v => (float)(inner.Left + (v - xMin) / (xMax - xMin) * inner.Width);
            Func<double, float> py = v => (float)(plot.Bottom - (v - yMin) / (yMax - yMin) * plot.Height);

            using (Pen grid = new Pen(Color.Gainsboro))
            {
                double step = Step(yMax - yMin);
                for (double yv = Math.Ceiling(yMin / step) * step; yv <= yMax; yv += step)
                {
                    float y = py(yv);
                    g.DrawLine(grid, plot.Left, y, plot.Right, y);
                    string label = Math.Round(yv, 10).ToString("G6", CultureInfo.CurrentCulture);
                    SizeF size = g.MeasureString(label, Font);
                    g.DrawString(label, Font, Brushes.Black, plot.Left - size.Width - 2, y - size.Height / 2);
                }
                step = Step(xMax - xMin);
                for (double xv = Math.Ceiling(xMin / step) * step; xv <= xMax; xv += step)
                {
                    float x = px(xv);
                    g.DrawLine(grid, x, plot.Top, x, plot.Bottom);
                    string label = Math.Round(xv, 10).ToString("G6", CultureInfo.CurrentCulture);
                    SizeF size = g.MeasureString(label, Font);
                    g.DrawString(label, Font, Brushes.Black, x - size.Width / 2, plot.Bottom + 2);
                }
            }

            Region clip = g.Clip;
            g.SetClip(plot);
            foreach (Series s in own)
            {
                List<PointF> line = new List<PointF>();
                foreach (XY p in s.Points.Items)
                {
                    line.Add(new PointF(px(p.X), py(p.Y)));
                }
                using (Pen pen = new Pen(ColorOf(s), 2))
                {
                    if (line.Count > 1)
                    {
                        g.DrawLines(pen, line.ToArray());
                    }
                    else if (line.Count == 1)
                    {
                        g.DrawEllipse(pen, line[0].X - 2, line[0].Y - 2, 4, 4);
                    }
                }
            }
            double position = area.CursorX.Position;
            if (!double.IsNaN(position) && position >= xMin && position <= xMax)
            {
                g.DrawLine(Pens.Red, px(position), plot.Top, px(position), plot.Bottom);
            }
            g.Clip = clip;
            g.DrawRectangle(Pens.Black, plot);
        }

        /// <summary>A round grid step (1, 2 or 5 times a power of ten) giving about five lines.</summary>
        private static double Step(double range)
        {
            double raw = range / 5;
            double power = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double step = power;
            if (raw / power > 5)
            {
                step = 10 * power;
            }
            else if (raw / power > 2)
            {
                step = 5 * power;
            }
            else if (raw / power > 1)
            {
                step = 2 * power;
            }
            return step;
        }

        internal void Changed()
        {
            Invalidate();
        }
    }

    public class ChartArea
    {
        private readonly Axis axisX = new Axis();
        private readonly Cursor cursorX = new Cursor();

        public ChartArea(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public Axis AxisX
        {
            get { return axisX; }
        }

        public Cursor CursorX
        {
            get { return cursorX; }
        }
    }

    public class Axis
    {
        private float mapLeft;
        private float mapWidth;
        private double mapMin = double.NaN;
        private double mapMax = double.NaN;

        public Axis()
        {
            Minimum = double.NaN;
            Maximum = double.NaN;
        }

        /// <summary>NaN: the smallest X of the points.</summary>
        public double Minimum { get; set; }

        /// <summary>NaN: the largest X of the points.</summary>
        public double Maximum { get; set; }

        /// <summary>The axis value at a pixel X of the chart, by the mapping of the last paint; NaN before the first.</summary>
        public double PixelPositionToValue(double position)
        {
            if (double.IsNaN(mapMin) || mapWidth <= 0)
            {
                return double.NaN;
            }
            return mapMin + (position - mapLeft) / mapWidth * (mapMax - mapMin);
        }

        internal void SetMapping(float left, float width, double min, double max)
        {
            mapLeft = left;
            mapWidth = width;
            mapMin = min;
            mapMax = max;
        }
    }

    public class Cursor
    {
        public Cursor()
        {
            Position = double.NaN;
        }

        /// <summary>NaN: no cursor line.</summary>
        public double Position { get; set; }
    }

    public class Series
    {
        private readonly DataPointCollection points = new DataPointCollection();

        public Series(string name)
        {
            Name = name;
            ChartArea = "";
            Legend = "";
            LegendText = "";
        }

        public string Name { get; set; }

        /// <summary>Name of the area it is drawn in; the first area when no area has that name.</summary>
        public string ChartArea { get; set; }

        /// <summary>
        /// ChartType is stored but never read, so every series is drawn as a line whatever its
        /// type.
        /// </summary>
        public SeriesChartType ChartType { get; set; }

        /// <summary>Name of the legend it is listed in; not listed when no legend has that name.</summary>
        public string Legend { get; set; }

        public string LegendText { get; set; }

        public DataPointCollection Points
        {
            get { return points; }
        }
    }

    /// <summary>
    /// Points are kept as bare X and Y pairs, unlike the library, whose collection holds DataPoint
    /// objects with their own properties.
    /// </summary>
    internal struct XY
    {
        public double X;
        public double Y;
    }

    public class DataPointCollection
    {
        internal readonly List<XY> Items = new List<XY>();

        /// <summary>
        /// Adding a point does not invalidate the chart here, unlike the library, which repaints
        /// it. A new point shows only after something else makes the chart repaint.
        /// </summary>
        public int AddXY(double x, double y)
        {
            Items.Add(new XY { X = x, Y = y });
            return Items.Count - 1;
        }

        /// <summary>
        /// Clear also does not invalidate the chart, unlike the library.
        /// </summary>
        public void Clear()
        {
            Items.Clear();
        }
    }

    public class Legend
    {
        public Legend(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public class ChartNamedElementCollection<T>
    {
        internal readonly List<T> Items = new List<T>();
        private readonly Chart owner;

        internal ChartNamedElementCollection(Chart chart)
        {
            owner = chart;
        }

        /// <summary>
        /// A duplicate name is added here without complaint, unlike the library, whose named
        /// collections throw ArgumentException for a name that is already in use. Items also cannot
        /// be looked up by name here.
        /// </summary>
        public void Add(T item)
        {
            Items.Add(item);
            owner.Changed();
        }
    }

    public class ChartAreaCollection : ChartNamedElementCollection<ChartArea>
    {
        internal ChartAreaCollection(Chart chart) : base(chart) { }
    }

    public class SeriesCollection : ChartNamedElementCollection<Series>
    {
        internal SeriesCollection(Chart chart) : base(chart) { }
    }

    public class LegendCollection : ChartNamedElementCollection<Legend>
    {
        internal LegendCollection(Chart chart) : base(chart) { }
    }
}
