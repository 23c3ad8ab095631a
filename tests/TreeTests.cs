/*
 * Each test opens a generated or hand-written .his file through Ui.Open, which returns only once
 * the form's G_fmWait field is null, and then reads private panels and grids of FormMain by
 * reflection. The tree, current-values and setpoint grids are compared as whole strings built by
 * Rows. Handlers such as the history grid's cell click and _FileOpen are invoked directly rather
 * than through the mouse or a file dialog. Each form is disposed by its using block.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obvavan;
using Xunit;

public class TreeTests
{
    /// <summary>
    /// Builds "name=value" from cells 0 and 1 of each row, joined by ";". A null value concatenates
    /// as empty, so "Уставка тока=" means the row exists but has no value.
    /// </summary>
    private static string Rows(UcontrolNow now, string grid)
    {
        return string.Join(";", Ui.Get<DataGridView>(now, grid).Rows.Cast<DataGridViewRow>()
            .Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value));
    }

    [Fact]
    public void GroupPanelShowsTheChosenGroupAtTheCurrentRow()
    {
        using (FormMain form = Ui.Open(SampleLog.MakeHis(SampleLog.NewDir())))
        {
            UcontrolTree tree = Ui.Get<UcontrolTree>(form, "G_fmTree");
            UcontrolNow now = Ui.Get<UcontrolNow>(form, "G_fmNow");
            TreeView view = tree.Controls.OfType<TreeView>().Single();
            Button fold = Ui.Get<Button>(form, "Convolution_btn");
            // The fold button is clicked again at the end of this test, after which its text is
            // "<" and Panel2 of splitContainerForTree is hidden.
            fold.PerformClick();
            Assert.Equal(new[] { "Электрика", "Давление" }, view.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("Ток фазы A=10.5;Напряжение=381", Rows(now, "DataGridParams"));
            // Record 1 comes before the first setpoint change.
            Assert.Equal("Уставка тока=", Rows(now, "DataGridSettings"));

            // Node 1 is the "Давление" group. Row index 6 of the history grid counts from zero, so
            // the click selects record 7, whose time the tree's only label must show.
            view.SelectedNode = view.Nodes[1];
            UcontrolParams pars = Ui.Get<UcontrolParams>(form, "G_fmParams");
            Ui.Call(pars, "GridHistory_CellMouseClick", null, new DataGridViewCellMouseEventArgs(1, 6, 0, 0,
                new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            Assert.Equal("Давление", now.Text);
            Assert.Equal(SampleLog.Time(7), tree.Controls.OfType<Label>().Single().Text);
            Assert.Equal("Давление на приеме=2.57", Rows(now, "DataGridParams"));
            Assert.Equal("Задержка пуска=7", Rows(now, "DataGridSettings"));
            // Back on record 1, the setpoints of record 7 are not kept.
            Ui.Call(pars, "GridHistory_CellMouseClick", null, new DataGridViewCellMouseEventArgs(1, 0, 0, 0,
                new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            Assert.Equal("Задержка пуска=", Rows(now, "DataGridSettings"));

            fold.PerformClick();
            Assert.Equal("<", fold.Text);
            Assert.False(Ui.Get<SplitContainer>(form, "splitContainerForTree").Panel2.Visible);
        }
    }

    [Fact]
    public void CriticalRecordShowsTheSetpointsInEffectAtItsTime()
    {
        using (FormMain form = Ui.Open(SampleLog.MakeHis(SampleLog.NewDir())))
        {
            Ui.Get<Button>(form, "Convolution_btn").PerformClick();
            // The history menu is clicked with Ui.Click so pending messages are pumped before
            // btNext is pressed.
            Ui.Click(form, "mHistoryErhist");
            // Critical record 2 (10:40:30) comes after params record 5, so after I_max became 12 at record 3.
            Ui.Get<Button>(Ui.Get<UcontrolParams>(form, "G_fmParams"), "btNext").PerformClick();
            Assert.Equal("Уставка тока=12", Rows(Ui.Get<UcontrolNow>(form, "G_fmNow"), "DataGridSettings"));
        }
    }

    [Fact]
    public void TextFileNamedHisEndsInTheClosePath()
    {
        string bad = Path.Combine(SampleLog.NewDir(), "bad.his");
        File.WriteAllText(bad, "not a history database");
        // Even a failed open must clear G_fmWait, or Ui.Open fails its wait assertion.
        using (FormMain form = Ui.Open(bad))
        {
            Assert.Equal("Инфо 2014", form.Text);
            Assert.Null(Ui.Get<UcontrolTree>(form, "G_fmTree"));
            Assert.True(Ui.Get<MenuStrip>(form, "menuMain").Enabled);
            Assert.False(Ui.Get<ToolStripMenuItem>(form, "mFileClose").Enabled);
        }
    }

    [Fact]
    public void LogWhoseSetpointChangesComeAfterItsLastRecordOpens()
    {
        // Settings change at records 3 and 7 of a log of two records: the Уставки grid is empty.
        using (FormMain form = Ui.Open(SampleLog.MakeHis(SampleLog.NewDir(), "sample", 2)))
        {
            DataGridView setpoints = Ui.Get<DataGridView>(Ui.Get<UcontrolUstav>(form, "G_fmUstav"), "GridUstavki");
            Assert.Equal(0, setpoints.RowCount);
            // An empty grid must also leave no current cell selected.
            Assert.Null(setpoints.CurrentCell);
        }
    }

    [Fact]
    public void SecondFileOpenedOverTheFirstIsInFront()
    {
        string second = SampleLog.MakeHis(SampleLog.NewDir(), "second", 20);
        string[] names = { "G_fmParams", "G_fmTree", "G_fmNow", "G_fmUstav", "G_fmChart", "G_fmSevChart", "G_fmStats", "G_fmCurr" };
        using (FormMain form = Ui.Open(SampleLog.MakeHis(SampleLog.NewDir(), "first", 12)))
        {
            // The first file's panels are kept here so that their disposal can be checked after
            // the second open.
            Control[] first = names.Select(name => Ui.Get<Control>(form, name)).ToArray();
            // The path is passed straight to _FileOpen, so no file dialog needs answering, and the
            // open sequence is awaited the same way as in Ui.Open.
            Ui.Call(form, "_FileOpen", second);
            Assert.True(Ui.WaitFor(() => Ui.Get<object>(form, "G_fmWait") == null));
            foreach (string name in names)
            {
                Control panel = Ui.Get<Control>(form, name);
                // In a WinForms control collection, index 0 is the front of the z-order.
                Assert.Same(panel, panel.Parent.Controls[0]);
            }
            // The first file was closed: its panels are disposed, not left under the new ones.
            Assert.All(first, panel => Assert.True(panel.IsDisposed));
            Assert.Contains("second.his", form.Text);
        }
    }
}
