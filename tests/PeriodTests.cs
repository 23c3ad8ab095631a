using System;
using System.Linq;
using System.Windows.Forms;
using Obvavan;
using Xunit;

public class PeriodTests
{
    /// <summary>
    /// Opens the sample log, clicks the period link and answers FormPeriod once: the pickers are
    /// set to rows from and to and OK is pressed; if the dialog is still open after that (and
    /// after any message), check looks at it before it is closed. Then the menu item, if any, is
    /// clicked, then after, if any, is run. Returns the DTime column of the grid afterwards.
    /// </summary>
    private static string[] Pick(int from, int to, Action<Form> check, string menu = null, Action<UcontrolParams> after = null)
    {
        using (FormMain main = Ui.NewMain(SampleLog.MakeHis(SampleLog.NewDir())))
        {
            UcontrolParams p = Ui.Get<UcontrolParams>(main, "G_fmParams");
            DataGridView grid = null;
            Assert.True(Ui.WaitFor(() => (grid = Ui.Get<DataGridView>(p, "GridHistory")).Rows.Count >= 12));
            bool answered = false;
            using (new Dialogs(f =>
            {
                if (!(f is FormPeriod)) return false;
                if (!answered)
                {
                    answered = true;
                    Ui.Get<DateTimePicker>(f, "dtpStart").Value = DateTime.Parse(SampleLog.Time(from));
                    Ui.Get<DateTimePicker>(f, "dtpStop").Value = DateTime.Parse(SampleLog.Time(to));
                    f.BeginInvoke((MethodInvoker)Ui.Get<Button>(f, "btnOk").PerformClick);
                    return true;
                }
                // Kept open while its message is up, then checked and closed.
                if (Application.OpenForms.Cast<Form>().Count(o => o.Modal) > 1) return true;
                check(f);
                return false;
            }))
            {
                Ui.Call(Ui.Get<LinkLabel>(p, "labelSetPeriod"), "OnClick", EventArgs.Empty);
            }
            Assert.True(answered);
            if (menu != null) Ui.Click(main, menu);
            if (after != null) after(p);
            return grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => r.Cells["DTime"].Value.ToString()).ToArray();
        }
    }

    [Fact]
    public void OkShowsOnlyTheRowsOfThePeriod()
    {
        string[] rows = Pick(4, 7, f => Assert.Equal(DialogResult.OK, f.DialogResult));
        Assert.Equal(Enumerable.Range(4, 4).Select(SampleLog.Time), rows);
    }

    [Fact]
    public void CancelKeepsThePeriodAndItsRows()
    {
        string begin = null;
        string[] rows = Pick(4, 7, f => { }, null, p =>
        {
            using (new Dialogs()) Ui.Call(Ui.Get<LinkLabel>(p, "labelSetPeriod"), "OnClick", EventArgs.Empty);
            Ui.Get<Button>(p, "btUpdate").PerformClick();
            begin = p.G_beginTime;
        });
        Assert.Equal(SampleLog.Time(4), begin);
        Assert.Equal(Enumerable.Range(4, 4).Select(SampleLog.Time), rows);
    }

    [Fact]
    public void AStopBeforeTheStartPrintsItsNegativeLength()
    {
        using (Period period = new Period())
        {
            period.SetAbsStart(DateTime.Parse(SampleLog.Time(7)));
            period.SetAbsStop(DateTime.Parse(SampleLog.Time(1)));
            Assert.Equal(-3600, period.IntervalSec());
            string hour = new DateTime(1, 1, 1, 1, 0, 0).ToLongTimeString();
            Assert.Equal("-" + hour, period.StopStr());
            Assert.Equal("-" + hour, period.UserStopStr());
        }
    }

    [Fact]
    public void StopBeforeStartIsRefusedAndKeepsThePeriod()
    {
        bool stayed = false;
        string[] rows = Pick(8, 3, f =>
        {
            Period period = Ui.Get<Period>(f, "G_period");
            Assert.Equal(DialogResult.None, f.DialogResult);
            Assert.True(f.Visible);
            Assert.Equal(SampleLog.Time(1), period.UserAbsStart().ToString("yyyy.MM.dd HH:mm:ss"));
            Assert.Equal(SampleLog.Time(12), period.UserAbsStop().ToString("yyyy.MM.dd HH:mm:ss"));
            stayed = true;
        });
        Assert.True(stayed);
        Assert.Equal(12, rows.Length);
    }

    [Fact]
    public void SwitchingToTheCriticalHistoryDropsThePeriodOfTheFullOne()
    {
        // 10:30 to 11:00 holds the critical record at 10:40:30, not the one at 10:10:30.
        string[] rows = Pick(4, 7, f => { }, "mHistoryErhist");
        Assert.Equal(new[] { "2014.03.01 10:10:30", "2014.03.01 10:40:30" }, rows);
    }
}
