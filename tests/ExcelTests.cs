/*
 * Checks the Excel export started from the main menu and the dictionary loading that reads the
 * .his tables. The workbook is read back as XML in the namespace held by Ss and turned into a map
 * from worksheet name to rows of cell texts, whose sheets, headers and cells are compared with the
 * sample log. A second test makes the save fail and expects its error in place of the offer to
 * open the file. The last test loads BigDictionary twice over one connection, the second time with
 * a broken settings row, and then loads OneDictionary over that same connection.
 */
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Obvavan;
using Xunit;

public class ExcelTests
{
    /// <summary>
    /// The XML Spreadsheet namespace; every element and attribute name read from the workbook
    /// carries it.
    /// </summary>
    private static readonly XNamespace Ss = "urn:schemas-microsoft-com:office:spreadsheet";

    [Fact]
    public void ExportWritesTheWorkbookBesideTheHis()
    {
        string his = SampleLog.MakeHis(SampleLog.NewDir());
        using (FormMain form = Ui.Open(his))
        using (Dialogs dialogs = new Dialogs())
        {
            Ui.Click(form, "mExport");
            // The offer to open the file shows that the export finished its save.
            Assert.Contains("Открыть файл?", dialogs.All);
        }

        // The workbook lies beside the .his under the same name with the extension .xls.
        XElement book = XElement.Load(Path.ChangeExtension(his, ".xls"));
        // Sheet name to rows, each row the text values of its Cell elements in document order.
        var sheets = book.Elements(Ss + "Worksheet").ToDictionary(
            s => (string)s.Attribute(Ss + "Name"),
            s => s.Descendants(Ss + "Row").Select(r => r.Elements(Ss + "Cell").Select(c => c.Value).ToArray()).ToArray());
        // Five sheets are expected, in this order.
        Assert.Equal(new[] { "История параметров", "История уставок", "Критическая история параметров", "Электрика", "Давление" }, sheets.Keys);

        string[][] history = sheets["История параметров"];
        Assert.Equal(new[] { "№", "Дата и время", "Событие", "Коды КСУ", "Коды ПУ-ПЧ", "Защита", "Ток фазы A", "Напряжение", "Давление на приеме" }, history[0]);
        // Row 5 holds record 4 at 10:30:00, the params row that LogConvertorFillsTheThreeTables
        // checks as 12.0, 384.0 and 2.54; the sheet shows 12 and 384 without decimals.
        Assert.Equal(new[] { "4", "2014.03.01 10:30:00", "Работа", "0", "0", "Перегруз", "12", "384", "2.54" }, history[5]);
        Assert.Equal("Задержка пуска", sheets["История уставок"][3][3]);
        Assert.Contains(sheets["Давление"], r => r.Length > 1 && r[0] == "Давление на приеме" && r[1] == "2.62");
    }

    [Fact]
    public void ExportThatCannotBeSavedSaysSoInsteadOfOfferingTheFile()
    {
        string his = SampleLog.MakeHis(SampleLog.NewDir());
        // A folder already has the workbook's name, so SaveAs fails.
        Directory.CreateDirectory(Path.ChangeExtension(his, ".xls"));
        using (FormMain form = Ui.Open(his))
        using (Dialogs dialogs = new Dialogs())
        {
            Ui.Click(form, "mExport");
            // The failure's message mentions SaveClose(), and the open prompt must not follow it.
            Assert.Contains("SaveClose()", dialogs.All);
            Assert.DoesNotContain("Открыть файл?", dialogs.All);
        }
    }

    [Fact]
    public void DictionaryLoadThatFailsCountsNoRowsAndLeavesTheConnectionClosed()
    {
        string his = SampleLog.MakeHis(SampleLog.NewDir());
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + his + "; Version=3;"))
        {
            BigDictionary dictionaries = new BigDictionary();
            // The connection is passed closed; a load returns 0 on success and here counts three
            // params entries.
            Assert.Equal(0, dictionaries.LoadData(connection, "settings_dictionary", "params_dictionary", "events_dictionary"));
            Assert.Equal(3u, dictionaries.CountRows((uint)DictList.dictList_T.type_params));

            // A setting without a default value: its row fails to convert, so the load fails.
            connection.Open();
            new SQLiteCommand("UPDATE settings_dictionary SET Def = NULL WHERE ID = 7", connection).ExecuteNonQuery();
            // Closed again so the second load starts from the same closed state as the first.
            connection.Close();
            // A failed load returns -1 and leaves both settings and params counts at 0, not only
            // the table whose row broke.
            Assert.Equal(-1, dictionaries.LoadData(connection, "settings_dictionary", "params_dictionary", "events_dictionary"));
            Assert.Equal(0u, dictionaries.CountRows((uint)DictList.dictList_T.type_settings));
            Assert.Equal(0u, dictionaries.CountRows((uint)DictList.dictList_T.type_params));

            // The same connection serves the next load.
            OneDictionary events = new OneDictionary(100);
            // Three events load over the connection the failed load used, so that load left it
            // usable.
            Assert.Equal(0, events.LoadData(connection, "events_dictionary", DictList.dictList_T.type_events));
            Assert.Equal(3u, events.Count());
        }
    }
}
