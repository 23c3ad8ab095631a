/*
 * Drives the main form's chart panels and checks the plotted Y values, the X cursor and the zoom
 * limits read back from them. Charts walks a control tree recursively and collects every Chart it
 * finds, Ys reads the Y of each point of one series, and Cursor reads the X cursor of the first
 * chart area. Open passes a .his made by SampleLog.MakeHis to Ui.NewMain and asserts the result of
 * Ui.WaitFor on a condition: G_fmSevChart exists and one of its charts already holds points in
 * series 0. Each test then clicks buttons, menu items or the chart and compares what these helpers
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Obvavan;
using Xunit;

public class ChartTests
{
    /// <summary>The charts of a chart tab, top to bottom.</summary>
    private static List<Chart> Charts(Control c)
    {
        // The control itself is added before its descendants, so a Chart at the root comes ahead
        // of any chart inside it.
        List<Chart> found = c is Chart ? new List<Chart> { (Chart)c } : new List<Chart>();
        // Children are taken in reverse order of the Controls collection, and the tests' charts[0]
        // and charts[1] depend on this order.
        foreach (Control child in c.Controls.Cast<Control>().Reverse()) found.AddRange(Charts(child));
        return found;
    }

    private static double[] Ys(Chart chart, int series)
    {
        // An index past the last series throws, so tests read series 1 only on charts that have
        // it.
        return chart.Series.Items[series].Points.Items.Select(p => p.Y).ToArray();
    }

    private static double Cursor(Chart chart)
    {
        // The tests expect the row's index within the page: 1.0 after one btNext, 30.0 after a
        // click that selects grid row 30.
        return chart.ChartAreas.Items[0].CursorX.Position;
    }

    private static FormMain Open(int rows)
    {
        FormMain form = Ui.NewMain(SampleLog.MakeHis(SampleLog.NewDir(), "sample", rows));
        // The one-chart panel is created and filled after the form opens, so the condition covers
        // both its presence and at least one point in series 0.
        Assert.True(Ui.WaitFor(() => Ui.Get<UcontrolChart>(form, "G_fmSevChart") != null
            && Charts(Ui.Get<UcontrolChart>(form, "G_fmSevChart")).Any(c => Ys(c, 0).Length > 0)));
        return form;
    }

    [Fact]
    public void GroupChartsFollowTheGridsPageAndRow()
    {
        using (new Dialogs())
        using (FormMain form = Open(150))
        {
            UcontrolParams grid = Ui.Get<UcontrolParams>(form, "G_fmParams");
            List<Chart> charts = Charts(Ui.Get<UcontrolChart>(form, "G_fmChart"));
            // With 150 rows the group tab holds two charts, and the first page plots 100 points in
            // series 0.
            Assert.Equal(2, charts.Count);
            Assert.Equal(100, Ys(charts[0], 0).Length);

            // btForward and then btNext leave the grid on the second page (records 101..150) with
            // its second row current.
            Ui.Get<Button>(grid, "btForward").PerformClick();
            Ui.Get<Button>(grid, "btNext").PerformClick();
            // Records 101..150: I_A = (100 + 5i) / 10, U_in = 380 + i, the current setting 12.
            Assert.Equal(new[] { 60.5, 61.0 }, Ys(charts[0], 0).Take(2));
            // Tracing the formulas above: i = 101 gives (100 + 505) / 10 = 60.5, i = 102 gives
            // 61.0, and the last U_in, at i = 150, is 380 + 150 = 530.
            Assert.Equal(530.0, Ys(charts[0], 1).Last());
            Assert.True(Ys(charts[1], 1).All(y => y == 12.0) && Ys(charts[1], 1).Length == 50);
            // Both charts put their cursor on point 1, the second row of the page.
            Assert.Equal(1.0, Cursor(charts[0]));
            Assert.Equal(1.0, Cursor(charts[1]));

            // Критическая: erhist rows, no settings series.
            Ui.Click(form, "mHistoryErhist");
            // The second chart now plots the two critical records, 2.52 and 2.75, and its settings
            // series stays empty.
            Assert.Equal(new[] { 2.52, 2.75 }, Ys(charts[1], 0));
            Assert.Empty(Ys(charts[1], 1));
        }
    }

    [Fact]
    public void ClickOnTheOneChartMovesTheGridsRow()
    {
        using (new Dialogs())
        using (FormMain form = Open(150))
        {
            UcontrolParams grid = Ui.Get<UcontrolParams>(form, "G_fmParams");
            UcontrolChart one = Ui.Get<UcontrolChart>(form, "G_fmSevChart");
            Ui.Get<TabControl>(form, "tabControl").SelectedTab = Ui.Get<TabPage>(form, "tabPageOneGraph");
            CheckBox sync = one.Controls.Find("chBoxSync", true).Cast<CheckBox>().Single();
            // With synchronisation on, the group charts report being synchronized too, which the
            // first assertion below checks.
            sync.Checked = true;
            try
            {
                Assert.True(Ui.Get<UcontrolChart>(form, "G_fmChart").IsSynchronized());
                Chart chart = Charts(one).Single();
                // PixelPositionToValue works from the layout of a painted chart, so the chart is
                // drawn before pixels are converted.
                chart.Refresh();
                Axis axis = chart.ChartAreas.Items[0].AxisX;
                // The first pixel column whose X value reaches 29.6; the assertions below expect
                // the click there to select point 30 rather than 29.
                int x = Enumerable.Range(0, chart.Width).First(px => axis.PixelPositionToValue(px) >= 29.6);
                // A single left click at pixel (x, 50).
                Ui.Call(chart, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, x, 50, 0));

                // Row index 30 is zero-based; tbCurNumb shows the same row counted from 1, so
                // "31".
                Assert.Equal(30, Ui.Get<DataGridView>(grid, "GridHistory").CurrentCell.RowIndex);
                Assert.Equal("31", Ui.Get<TextBox>(grid, "tbCurNumb").Text);
                Assert.Equal(30.0, Cursor(chart));
                // The assertion expects the events list to be disabled after the click.
                Assert.False(Ui.Get<CheckedListBox>(grid, "checkedEvents").Enabled);
            }
            finally
            {
                // Unchecked in finally, so the checkbox is reset even when an assertion above
                // fails.
                sync.Checked = false;
            }
        }
    }

    [Fact]
    public void ZoomStopsAtFivePoints()
    {
        using (new Dialogs())
        using (FormMain form = Open(12))
        {
            Ui.Get<TabControl>(form, "tabControl").SelectedTab = Ui.Get<TabPage>(form, "tabPageOneGraph");
            // Lets the tab switch be processed before the zoom buttons and the axis are read.
            Application.DoEvents();
            Button plus = Ui.Get<Button>(form, "ZoomIn_Btn"), minus = Ui.Get<Button>(form, "ZoomOut_Btn");
            Axis axis = Charts(Ui.Get<UcontrolChart>(form, "G_fmSevChart")).Single().ChartAreas.Items[0].AxisX;

            // With 12 points the first zoom step still leaves room for another, so plus stays
            // enabled.
            plus.PerformClick();
            Assert.True(plus.Enabled);
            plus.PerformClick();
            Assert.False(plus.Enabled);
            // After the second step the axis spans 0..4, five points, and plus is disabled: zoom
            // in stops there.
            Assert.Equal(new[] { 0.0, 4.0 }, new[] { axis.Minimum, axis.Maximum });

            minus.PerformClick();
            Assert.True(plus.Enabled);
            // One step out widens the range to 0..9, ten points, and enables plus again.
            Assert.Equal(new[] { 0.0, 9.0 }, new[] { axis.Minimum, axis.Maximum });
            minus.PerformClick();
            // NaN limits are the Chart control's automatic scaling, so the last step out shows
            // every point again.
            Assert.True(double.IsNaN(axis.Minimum) && double.IsNaN(axis.Maximum));
        }
    }
}
