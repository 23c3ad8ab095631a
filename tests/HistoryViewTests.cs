/*
 * Drives the history grid (UcontrolParams) together with the current-values, setpoints and
 * statistics panels on sample histories, and checks labels, grid rows, summary cells and printed
 * text. Press clicks a grid button and then runs DoEvents, so work posted by the click is done
 * before the next assertion. mHistoryErhist switches the panels to the critical history. Two tests
 * write their own .erhist beside a sample log with BinaryWriter, each record as four Int32 values,
 * import it through mImport and read the statistics grids. The last test writes a status code into
 * erhist directly and decodes it with StatusMaker.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;
using Obvavan;
using Xunit;

public class HistoryViewTests
{
    private static void Press(UcontrolParams prm, string button)
    {
        Ui.Get<Button>(prm, button).PerformClick();
        // Without DoEvents, messages posted by the click could still be pending when the label or
        // grid is read.
        Application.DoEvents();
    }

    [Fact]
    public void LastPageButtonShowsTheLastRowsOfAnExactMultiple()
    {
        using (FormMain form = Ui.Open(SampleLog.MakeHis(SampleLog.NewDir(), "sample", 200)))
        {
            UcontrolParams prm = Ui.Get<UcontrolParams>(form, "G_fmParams");
            Press(prm, "btToEnd");
            // Of 200 rows the last page shows the zero-based rows 100..199, the last hundred, and
            // btToEnd is disabled there.
            Assert.Equal("c 100 по 199", Ui.Get<Label>(prm, "lbFromTo").Text);
            Assert.False(Ui.Get<Button>(prm, "btToEnd").Enabled);
            // From a start that is not a page boundary too.
            Ui.Get<TextBox>(prm, "tbLine").Text = "1";
            // Row 1 as the page start lies off a page boundary; btToEnd must still end on row 199
            // rather than run past the end.
            Press(prm, "btUpdate");
            Press(prm, "btToEnd");
            Assert.Equal("c 100 по 199", Ui.Get<Label>(prm, "lbFromTo").Text);
        }
    }

    [Fact]
    public void SelectedRowModeAcceptsARowBeforeTheFirstSettingsChange()
    {
        using (FormMain form = Ui.Open(SampleLog.MakeHis(SampleLog.NewDir())))
        {
            UcontrolParams prm = Ui.Get<UcontrolParams>(form, "G_fmParams");
            Ui.Get<TabControl>(form, "tabControl").SelectedIndex = 3;
            // Three btNext clicks move off the first row before the selected-row mode is chosen.
            for (int i = 0; i < 3; i++) Press(prm, "btNext");
            Ui.Get<RadioButton>(Ui.Get<UcontrolCurr>(form, "G_fmCurr"), "radioButton2").PerformClick();
            // btToStart returns to record 1, which lies before the first settings change at record
            // 3.
            Press(prm, "btToStart");
            Assert.Equal("1", Ui.Get<TextBox>(prm, "tbCurNumb").Text);
            // Chosen again on that row, the summary shows its parameters and no setpoints.
            Ui.Get<RadioButton>(Ui.Get<UcontrolCurr>(form, "G_fmCurr"), "radioButton2").PerformClick();
            DataGridView summary = Ui.Get<DataGridView>(Ui.Get<UcontrolCurr>(form, "G_fmCurr"), "dataGrid");
            // 10.5 is I_A of record 1 by the sample's formula (100 + 5 × 1) / 10.
            Assert.Equal("10.5", summary[1, 2].Value);
        }
    }

    [Fact]
    public void CriticalHistoryFollowsSetpointClicksAndPrintsItsOwnTitles()
    {
        string his = SampleLog.MakeHis(SampleLog.NewDir());
        // As on a station, no defence has an empty title, which the report fills from the settings changes.
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + his + "; Version=3;"))
        {
            connection.Open();
            // The title of defence 1 is emptied so the printed report must fill it from the
            // settings changes.
            new SQLiteCommand("UPDATE defenses_dictionary SET Title = '' WHERE ID = 1", connection).ExecuteNonQuery();
        }
        using (FormMain form = Ui.Open(his))
        using (Dialogs dialogs = new Dialogs())
        {
            Ui.Click(form, "mHistoryErhist");
            UcontrolUstav ustav = Ui.Get<UcontrolUstav>(form, "G_fmUstav");
            DataGridView setpoints = Ui.Get<DataGridView>(ustav, "GridUstavki");
            // I_max changed at record 3 (10:20); the first critical record after it is at 10:40:30.
            setpoints.CurrentCell = setpoints.Rows[0].Cells[0];
            // The current cell and the event arguments both point at row 0, column 0 of the
            // setpoints grid.
            Ui.Call(ustav, "GridUstavki_CellMouseClick", setpoints, new DataGridViewCellMouseEventArgs(0, 0, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            UcontrolParams prm = Ui.Get<UcontrolParams>(form, "G_fmParams");
            DataGridView grid = Ui.Get<DataGridView>(prm, "GridHistory");
            // RowCount is checked first, so an empty grid fails the comparison instead of
            // throwing.
            Assert.Equal("2014.03.01 10:40:30", grid.RowCount > 0 ? grid.Rows[0].Cells["DTime"].Value : null);

            // Both critical records copy record 2, which has no defence. Critical records lie
            // seconds apart: this period holds one of them and no params record.
            prm.G_beginTime = prm.G_endTime = "2014.03.01 10:40:30";
            Ui.Click(form, "mPrint");
            // CRLF is turned into LF so the text matches whichever line ending the report uses.
            Assert.Contains("Мощность ПЭД 90\tНом. ток ПЭД 25.5\nПериод: 2014.03.01 10:40:30 – 2014.03.01 10:40:30\n", dialogs.All.Replace("\r\n", "\n"));
            // The empty field between the codes and 15 is the defence column: record 2 has none.
            Assert.Contains("\n2014.03.01 10:40:30\tРабота\t0\t0\t\t15\t", dialogs.All.Replace("\r\n", "\n"));
        }
    }

    [Fact]
    public void CriticalStatisticsCountCriticalRecordsBeyondTheParamsCount()
    {
        // Three params records and four critical records after the last one (Останов).
        string xml = SampleLog.Write(SampleLog.NewDir(), "sample", 3);
        using (BinaryWriter w = new BinaryWriter(File.Create(Path.ChangeExtension(xml, ".erhist"))))
        {
            // Each record is four little-endian Int32s: i, the seconds since 1970-01-01 of Start
            // plus 20 minutes plus i, then 1 and 150. Start plus 20 minutes is record 3 at 10:20,
            // so all four records follow the last params record.
            for (int i = 1; i <= 4; i++)
                foreach (int f in new[] { i, (int)(SampleLog.Start.AddMinutes(20) - new DateTime(1970, 1, 1)).TotalSeconds + i, 1, 150 }) w.Write(f);
        }
        using (FormMain form = Ui.NewMain())
        using (Dialogs dialogs = new Dialogs(f => Ui.AnswerFileDialog(f, xml)))
        {
            Ui.Click(form, "mImport");
            // The import is finished when the .xml has been removed and the wait form is gone;
            // dialogs.All becomes the failure message.
            Assert.True(Ui.WaitFor(() => !File.Exists(xml) && Ui.Get<object>(form, "G_fmWait") == null), dialogs.All);
            Ui.Click(form, "mHistoryErhist");
            DataGridView events = Ui.Get<DataGridView>(Ui.Get<UcontrolStats>(form, "G_fmStats"), "DataGridEvents");
            // Row 0 must read Останов with count 4, one per critical record written above.
            Assert.Equal("Останов=4", events.RowCount > 0 ? events.Rows[0].Cells[1].Value + "=" + events.Rows[0].Cells[2].Value : "");
        }
    }

    [Fact]
    public void XmlImportCountsTheCriticalHistorysStatusCodes()
    {
        string xml = SampleLog.Write(SampleLog.NewDir());
        // One critical record after record 3, so it carries that record's КСУ code 1.
        using (BinaryWriter w = new BinaryWriter(File.Create(Path.ChangeExtension(xml, ".erhist"))))
        {
            // One record at Start plus 20 minutes and 30 seconds, 30 seconds after record 3.
            foreach (int f in new[] { 1, (int)(SampleLog.Start.AddMinutes(20) - new DateTime(1970, 1, 1)).TotalSeconds + 30, 1, 150 }) w.Write(f);
        }
        using (FormMain form = Ui.NewMain())
        using (Dialogs dialogs = new Dialogs(f => Ui.AnswerFileDialog(f, xml)))
        {
            Ui.Click(form, "mImport");
            Assert.True(Ui.WaitFor(() => !File.Exists(xml) && Ui.Get<object>(form, "G_fmWait") == null), dialogs.All);
            Ui.Click(form, "mHistoryErhist");
            DataGridView ksu = Ui.Get<DataGridView>(Ui.Get<UcontrolStats>(form, "G_fmStats"), "DataGridKSU");
            // The first row's count column must read 1 for the one critical record.
            Assert.Equal("1", ksu.RowCount > 0 ? ksu.Rows[0].Cells[2].Value.ToString() : "");
        }
    }

    [Fact]
    public void DecodingTheCodesFillsTheCriticalHistoryToo()
    {
        string his = SampleLog.MakeHis(SampleLog.NewDir());
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + his + "; Version=3;"))
        {
            connection.Open();
            // A critical record with КСУ code 1: bit 0, whose title is "ПЧ: готов".
            new SQLiteCommand("UPDATE erhist SET KOD_KSU = 1 WHERE ID = 2", connection).ExecuteNonQuery();
            // FillKodi returns 0 on success, writing to the .his while this connection stays open.
            Assert.Equal(0, new StatusMaker(new Tracelog(), his).FillKodi());
            // The decoded text is each bit's title followed by ", ", so one set bit still ends
            // with a comma and a space.
            Assert.Equal("ПЧ: готов, ", new SQLiteCommand("SELECT KODI_KSU FROM erhist WHERE ID = 2", connection).ExecuteScalar());
        }
    }

}
