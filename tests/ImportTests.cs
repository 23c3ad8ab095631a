/*
 * Covers turning a sample log (an .xml with .parhist, .sethist and .erhist beside it) into a .his
 * SQLite database, both through the form's mImport menu with its background worker and directly
 * through LogConvertor. LogToDb builds the .his from the .xml and returns 0 or -1; ImportParhist,
 * ImportSethist and ImportErhist then fill tables over a connection the test holds open. The tests
 * check the rows written, that a failure writes nothing, that the form ends with the new file open
 * or none, on the UI thread, and that a failed step leaves no transaction or reader on the
 * connection. Query reads a .his through its own connection.
 */
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Obvavan;
using Xunit;

public class ImportTests
{
    private static DataTable Query(string his, string sql)
    {
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + his + "; Version=3;"))
        using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, connection))
        {
            DataTable table = new DataTable();
            // Fill opens the closed connection and closes it again, so Query leaves no connection
            // open on the file.
            adapter.Fill(table);
            return table;
        }
    }

    [Fact]
    public void MenuImportOpensTheNewHisAndRemovesTheLog()
    {
        string xml = SampleLog.Write(SampleLog.NewDir());
        using (FormMain form = Ui.NewMain())
        using (Dialogs dialogs = new Dialogs(f => Ui.AnswerFileDialog(f, xml)))
        {
            Ui.Click(form, "mImport");
            Assert.True(Ui.WaitFor(() => Ui.Get<object>(form, "G_fmWait") == null && Ui.Get<ToolStripMenuItem>(form, "mPrint").Enabled), dialogs.All);
            // The new .his takes the .xml's folder and name.
            Assert.Equal(Path.ChangeExtension(xml, ".his"), Ui.Call(form, "GetFilePath"));
            // The .parhist beside the .xml must be gone once the import finishes.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(xml), "sample.*parhist"));
            DataGridView grid = Ui.Get<DataGridView>(Ui.Get<UcontrolParams>(form, "G_fmParams"), "GridHistory");
            Assert.Equal(12, grid.RowCount);
            // Column 0 is not checked; column 1 must be headed with the date and time.
            Assert.Equal("Дата и время", grid.Columns[1].HeaderText);
        }
    }

    [Fact]
    public void ImportOverAnOpenFileClosesItAndOpensTheNewHis()
    {
        string xml = SampleLog.Write(SampleLog.NewDir());
        using (FormMain form = Ui.Open(SampleLog.MakeHis(SampleLog.NewDir(), "first", 20)))
        using (Dialogs dialogs = new Dialogs(f => Ui.AnswerFileDialog(f, xml)))
        {
            // The open file's panels are disposed on the UI thread, not on the import's worker.
            int closedOn = 0;
            // closedOn stays 0 until the old panel is disposed, and a managed thread ID is never
            // 0, so the later assertion also fails when no dispose happens.
            Ui.Get<UcontrolParams>(form, "G_fmParams").Disposed += delegate { closedOn = Thread.CurrentThread.ManagedThreadId; };
            Ui.Click(form, "mImport");
            Assert.True(Ui.WaitFor(() => Ui.Get<object>(form, "G_fmWait") == null && Ui.Get<ToolStripMenuItem>(form, "mPrint").Enabled), dialogs.All);
            // The test runs on the form's UI thread, so the IDs match only if the dispose happened
            // there.
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, closedOn);
            Assert.Equal(12, Ui.Get<DataGridView>(Ui.Get<UcontrolParams>(form, "G_fmParams"), "GridHistory").RowCount);
        }
    }

    [Fact]
    public void ImportWhoseOpenIsCancelledLeavesNoFileOpen()
    {
        // A file picked under "Все файлы" that is neither .xml nor .htr: the worker reports 0 at
        // once (called here directly, as Mono drops an exception in a posted handler), and the
        // import asks for a .his to open; that dialog is cancelled.
        using (FormMain form = Ui.NewMain())
        using (Dialogs dialogs = new Dialogs())
        {
            // Progress 0 stands for a file neither .xml nor .htr, as described above.
            Ui.Call(form, "backgroundWorker_Import_ProgressChanged", null, new ProgressChangedEventArgs(0, null));
            Assert.Contains("Открыть файлы с историей", dialogs.All);
            // After the cancelled open no params panel exists and the menu is enabled again.
            Assert.Null(Ui.Get<UcontrolParams>(form, "G_fmParams"));
            Assert.True(Ui.Get<MenuStrip>(form, "menuMain").Enabled);
        }
    }

    [Fact]
    public void LogConvertorFillsTheThreeTables()
    {
        string his = SampleLog.MakeHis(SampleLog.NewDir());

        DataTable p = Query(his, "SELECT ID, DTime, ID_Events, KOD_KSU, ID_Defenses, p1, p2, p3, KODI_KSU FROM params ORDER BY ID");
        Assert.Equal(12, p.Rows.Count);
        // SQLite integers come back as Int64 and reals as Double, hence 4L and 12.0; the row is
        // record 4 at 10:30:00 with KODI_KSU "Отсутствуют".
        Assert.Equal(new object[] { 4L, "2014.03.01 10:30:00", 3L, 0L, 2L, 12.0, 384.0, 2.54, "Отсутствуют" }, p.Rows[3].ItemArray);

        DataTable s = Query(his, "SELECT ID, Id_settings_dic, Value_old, Value_new, p1, p2 FROM settings ORDER BY rowid");
        // The first change, ID 3, moves setting 1 from 10 to 12; p1 and p2 then read 12 and 5.
        Assert.Equal(new object[] { 3L, 1L, 10.0, 12.0, 12.0, 5.0 }, s.Rows[0].ItemArray);
        // The second change, ID 7, moves setting 2 from 5 to 7; p1 stays 12 and p2 reads 7.
        Assert.Equal(new object[] { 7L, 2L, 5.0, 7.0, 12.0, 7.0 }, s.Rows[1].ItemArray);

        DataTable e = Query(his, "SELECT ID, DTime, ParNum, NewPar FROM erhistset ORDER BY ID");
        // The second critical change at 10:40:30 sets parameter 3 to 2.75, the value the critical
        // chart plots.
        Assert.Equal(new object[] { 2L, "2014.03.01 10:40:30", 3L, 2.75 }, e.Rows[1].ItemArray);
        Assert.NotEqual(0L, Query(his, "SELECT count(*) FROM erhist").Rows[0][0]);
    }

    [Fact]
    public void MissingOrTruncatedXmlGivesMinusOneAndCommitsNothing()
    {
        string xml = SampleLog.Write(SampleLog.NewDir());
        string his = Path.ChangeExtension(xml, ".his");
        LogConvertor convertor = new LogConvertor(new Tracelog());
        // A missing source .xml returns -1.
        Assert.Equal(-1, convertor.LogToDb(Path.ChangeExtension(xml, ".missing"), his));
        // The settings dictionary reads, the next block runs into the cut.
        string text = File.ReadAllText(xml);
        // The text is cut just before params_dictionary, so the settings dictionary still parses.
        File.WriteAllText(xml, text.Substring(0, text.IndexOf("<params_dictionary>")));
        Assert.Equal(-1, convertor.LogToDb(xml, his));
        // Zero rows although that dictionary read: a failed conversion commits nothing.
        Assert.Equal(0L, Query(his, "SELECT count(*) FROM settings_dictionary").Rows[0][0]);
    }

    [Fact]
    public void DamagedParhistLeavesParamsEmpty()
    {
        string dir = SampleLog.NewDir();
        string xml = SampleLog.Write(dir);
        string parhist = Path.ChangeExtension(xml, ".parhist");
        // A .parhist of 76 zero bytes.
        File.WriteAllBytes(parhist, new byte[4 * 9 * 2 + 4]);
        string his = Path.ChangeExtension(xml, ".his");
        LogConvertor convertor = new LogConvertor(new Tracelog());
        // The .xml is intact, so building the .his succeeds before the .parhist is read.
        Assert.Equal(0, convertor.LogToDb(xml, his));
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + his + "; Version=3;"))
        {
            connection.Open();
            // ImportParhist rejects the file with -1, and params stays empty afterwards.
            Assert.Equal(-1, convertor.ImportParhist(parhist, connection));
        }
        Assert.Equal(0L, Query(his, "SELECT count(*) FROM params").Rows[0][0]);
    }

    [Fact]
    public void MenuImportOfADamagedParhistShowsBothMessagesOnTheUiThreadAndLeavesNoHis()
    {
        string xml = SampleLog.Write(SampleLog.NewDir());
        File.WriteAllBytes(Path.ChangeExtension(xml, ".parhist"), new byte[4 * 9 * 2 + 4]);
        // A message box that the import's worker shows itself is a window of that thread.
        bool offUiThread = false;
        using (FormMain form = Ui.Open(SampleLog.MakeHis(SampleLog.NewDir(), "first", 20)))
        using (Dialogs dialogs = new Dialogs(f =>
        {
            if (Ui.AnswerFileDialog(f, xml)) return true;
            // For any dialog other than the file chooser, InvokeRequired is true when its window
            // belongs to another thread than the one running this callback.
            offUiThread |= f.InvokeRequired;
            return false;
        }))
        {
            Ui.Click(form, "mImport");
            // Both the damage message and the failure to open the file must appear and the worker
            // must have stopped.
            Assert.True(Ui.WaitFor(() => dialogs.All.Contains("Поврежден файл с историей параметров")
                && dialogs.All.Contains("Не удалось открыть файл " + xml)
                && !Ui.Get<BackgroundWorker>(form, "backgroundWorker_Import").IsBusy), dialogs.All);
            Assert.False(offUiThread);
            // No .his may remain after the failed import.
            Assert.False(File.Exists(Path.ChangeExtension(xml, ".his")));
            Assert.True(Ui.Get<MenuStrip>(form, "menuMain").Enabled);
        }
    }

    [Fact]
    public void MissingErhistKeepsParamsAndSettings()
    {
        string dir = SampleLog.NewDir();
        string xml = SampleLog.Write(dir);
        File.Delete(Path.ChangeExtension(xml, ".erhist"));
        string his = Path.ChangeExtension(xml, ".his");
        LogConvertor convertor = new LogConvertor(new Tracelog());
        convertor.LogToDb(xml, his);
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + his + "; Version=3;"))
        {
            connection.Open();
            Assert.Equal(0, convertor.ImportParhist(Path.ChangeExtension(xml, ".parhist"), connection));
            Assert.Equal(0, convertor.ImportSethist(Path.ChangeExtension(xml, ".sethist"), connection));
            // Only the erhist step fails; params keeps its 12 rows and settings its 2.
            Assert.Equal(-1, convertor.ImportErhist(Path.ChangeExtension(xml, ".erhist"), connection));
        }
        Assert.Equal(12L, Query(his, "SELECT count(*) FROM params").Rows[0][0]);
        Assert.Equal(2L, Query(his, "SELECT count(*) FROM settings").Rows[0][0]);
    }

    [Fact]
    public void FailedErhistLeavesNoTransactionOrReaderOpen()
    {
        string xml = SampleLog.Write(SampleLog.NewDir());
        string erhist = Path.ChangeExtension(xml, ".erhist");
        // The first change names parameter 9, which params_dictionary does not hold.
        byte[] changes = File.ReadAllBytes(erhist);
        // Byte 8 is the low byte of the first change's third Int32 in little-endian order.
        changes[8] = 9;
        File.WriteAllBytes(erhist, changes);
        string his = Path.ChangeExtension(xml, ".his");
        LogConvertor convertor = new LogConvertor(new Tracelog());
        convertor.LogToDb(xml, his);
        using (Dialogs dialogs = new Dialogs())
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + his + "; Version=3;"))
        {
            connection.Open();
            Assert.Equal(0, convertor.ImportParhist(Path.ChangeExtension(xml, ".parhist"), connection));
            Assert.Equal(-1, convertor.ImportErhist(erhist, connection));
            // AutoCommit is true only while no transaction is open, so the failed import rolled
            // back or committed its own.
            Assert.True(connection.AutoCommit);
            // UpdateLine, the other way to fill erhist, stops on this table too (at its first
            // row copy) and must leave the connection as free.
            new ErhistMaster(new Tracelog()).UpdateLine(connection);
            // The same holds after UpdateLine stops; dropping erhistset below would then report a
            // locked table if a reader were still open.
            Assert.True(connection.AutoCommit);
            // A reader left open on erhistset would make this "database table is locked".
            new SQLiteCommand("DROP TABLE erhistset", connection).ExecuteNonQuery();
        }
    }
}
