/*
 * Tests two tools: importing an .htr archive passed at start, and exporting to OIS XML. Pack runs
 * the external 7z tool to build a nested archive: the .htr holds a file named "station", which is
 * itself a 7z of the four log files. ExportToOis opens the sample log, can change its database
 * with SQL first, sets the period to records 3 to 8 and clicks the export menu. Dialogs answers
 * the save dialog with the output path and collects every message for the tests to check.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Obvavan;
using Xunit;

public class ToolsTests
{
    /// <summary>
    /// Runs "7z a" in dir, so the names stored in the archive are relative to it; WaitForExit makes
    /// the archive complete before the next step.
    /// </summary>
    private static void Pack(string dir, string archive, params string[] files)
    {
        ProcessStartInfo info = new ProcessStartInfo("7z", "a " + archive + " " + string.Join(" ", files));
        info.WorkingDirectory = dir;
        info.UseShellExecute = false;
        Process.Start(info).WaitForExit();
    }

    [Fact]
    public void HtrFromTheStartCommandIsImportedAndOpened()
    {
        // The start command's setting: FormMain names its temp folder and the extracted log with '\'.
        Assert.Equal("all", Environment.GetEnvironmentVariable("MONO_IOMAP"));
        string dir = SampleLog.NewDir();
        SampleLog.Write(dir, "station");
        Pack(dir, "inner.7z", "station.xml", "station.parhist", "station.sethist", "station.erhist");
        // The loose files are deleted and the inner archive is renamed to "station" with no
        // extension, so the log can reach the program only through the .htr.
        foreach (string f in Directory.GetFiles(dir, "station.*")) File.Delete(f);
        File.Move(Path.Combine(dir, "inner.7z"), Path.Combine(dir, "station"));
        Pack(dir, "station.htr", "station");
        File.Delete(Path.Combine(dir, "station"));
        string htr = Path.Combine(dir, "station.htr");
        using (Dialogs dialogs = new Dialogs())
        using (FormMain form = Ui.NewMain(htr))
        {
            // The .htr file's disappearance marks the import as done; if the wait fails, the
            // collected messages are given as the failure text.
            Assert.True(Ui.WaitFor(() => !File.Exists(htr)), dialogs.All);
            // The database is written beside the archive, with the archive's name and the .his
            // extension.
            Assert.Equal(Path.Combine(dir, "station.his"), Ui.Call(form, "GetFilePath"));
            // The end of the period is the last record's time, Time(12) = 11:50:00.
            Assert.Equal(SampleLog.Time(12), Ui.Get<UcontrolParams>(form, "G_fmParams").G_endTime);
            Assert.Empty(dialogs.Seen);
        }
    }

    /// <summary>Opens the sample log (changed by sql if given), sets the period, exports to output; returns the messages.</summary>
    private static string ExportToOis(string output, string sql = null)
    {
        string his = SampleLog.MakeHis(SampleLog.NewDir());
        // The SQL runs on the finished .his before the form opens it, so the export sees the
        // changed database.
        if (sql != null)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + his + "; Version=3;"))
            {
                connection.Open();
                new SQLiteCommand(sql, connection).ExecuteNonQuery();
            }
        }
        using (FormMain form = Ui.Open(his))
        using (Dialogs dialogs = new Dialogs(f => Ui.AnswerFileDialog(f, output)))
        {
            UcontrolParams table = Ui.Get<UcontrolParams>(form, "G_fmParams");
            // Records 3 to 8 give six rows, IDs 3 to 8; the first row's p1 is record 3's I_A, (100
            // + 15) / 10 = 11.5.
            table.G_beginTime = SampleLog.Time(3);
            table.G_endTime = SampleLog.Time(8);
            Ui.Click(form, "mExportToOis");
            return dialogs.All;
        }
    }

    [Fact]
    public void OisExportWritesThePeriodsRows()
    {
        string output = Path.Combine(SampleLog.NewDir(), "ois.xml");
        Assert.Contains("Экспорт прошел успешно!", ExportToOis(output));
        XElement history = XElement.Load(output);
        Assert.Equal(new[] { "3", "4", "5", "6", "7", "8" }, history.Elements("row").Select(r => (string)r.Attribute("ID")));
        Assert.Equal("11.5", (string)history.Element("row").Attribute("p1"));
    }

    [Fact]
    public void OisExportIntoAMissingFolderSaysSo()
    {
        string output = Path.Combine(SampleLog.NewDir(), "gone", "ois.xml");
        // Exporting into a folder that does not exist gives a message with this text and writes no
        // file.
        Assert.Contains("не удается найти указанный путь", ExportToOis(output));
        Assert.False(File.Exists(output));
    }

    [Fact]
    public void OisExportWithoutTheStationSettingsSaysSo()
    {
        string output = Path.Combine(SampleLog.NewDir(), "ois.xml");
        // Setting dic to 1 on every oilinfosystem row makes the export stop with the
        // incompatible-version message, and no file is written.
        Assert.Contains("несовместимая версия his-файла", ExportToOis(output, "UPDATE oilinfosystem SET dic = 1"));
        Assert.False(File.Exists(output));
    }
}
