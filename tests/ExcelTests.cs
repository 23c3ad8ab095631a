using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Obvavan;
using Xunit;

public class ExcelTests
{
    private static readonly XNamespace Ss = "urn:schemas-microsoft-com:office:spreadsheet";

    [Fact]
    public void ExportWritesTheWorkbookBesideTheHis()
    {
        string his = SampleLog.MakeHis(SampleLog.NewDir());
        using (FormMain form = Ui.Open(his))
        using (Dialogs dialogs = new Dialogs())
        {
            Ui.Click(form, "mExport");
            Assert.Contains("Открыть файл?", dialogs.All);
        }

        XElement book = XElement.Load(Path.ChangeExtension(his, ".xls"));
        var sheets = book.Elements(Ss + "Worksheet").ToDictionary(
            s => (string)s.Attribute(Ss + "Name"),
            s => s.Descendants(Ss + "Row").Select(r => r.Elements(Ss + "Cell").Select(c => c.Value).ToArray()).ToArray());
        Assert.Equal(new[] { "История параметров", "История уставок", "Критическая история параметров", "Электрика", "Давление" }, sheets.Keys);

        string[][] history = sheets["История параметров"];
        Assert.Equal(new[] { "№", "Дата и время", "Событие", "Коды КСУ", "Коды ПУ-ПЧ", "Защита", "Ток фазы A", "Напряжение", "Давление на приеме" }, history[0]);
        Assert.Equal(new[] { "4", "2014.03.01 10:30:00", "Работа", "0", "0", "Перегруз", "12", "384", "2.54" }, history[5]);
        Assert.Equal("Задержка пуска", sheets["История уставок"][3][3]);
        Assert.Contains(sheets["Давление"], r => r.Length > 1 && r[0] == "Давление на приеме" && r[1] == "2.62");
    }
}
