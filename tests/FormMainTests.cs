/*
 * Checks the main form with no history open: its title and which file menu items start enabled,
 * the About item opening exactly one FormAbout dialog, and the temp-files command emptying the
 * folder in G_tempPath and confirming it with a message.
 */
using System.IO;
using System.Windows.Forms;
using Obvavan;
using Xunit;

public class FormMainTests
{
    [Fact]
    public void StartsWithFileMenusDisabled()
    {
        using (FormMain form = Ui.NewMain())
        {
            Assert.Equal("Инфо 2014", form.Text);
            // Close, export and print stay disabled until a history is open; only opening a file
            // is offered.
            Assert.False(Ui.Get<ToolStripMenuItem>(form, "mFileClose").Enabled);
            Assert.False(Ui.Get<ToolStripMenuItem>(form, "mExport").Enabled);
            Assert.False(Ui.Get<ToolStripMenuItem>(form, "mPrint").Enabled);
            Assert.True(Ui.Get<ToolStripMenuItem>(form, "mFileOpen").Enabled);
        }
    }

    [Fact]
    public void AboutOpens()
    {
        using (FormMain form = Ui.NewMain())
        using (Dialogs dialogs = new Dialogs())
        {
            Ui.Click(form, "оПрограммеToolStripMenuItem");
            // Assert.Single fails unless exactly one dialog was seen, and that one must be
            // FormAbout.
            Assert.StartsWith("FormAbout", Assert.Single(dialogs.Seen));
        }
    }

    [Fact]
    public void DeleteTempFilesEmptiesTheTempFolder()
    {
        using (FormMain form = Ui.NewMain())
        using (Dialogs dialogs = new Dialogs())
        {
            string temp = Ui.Get<string>(form, "G_tempPath");
            // A leftover file put in the temp folder must be gone after the command.
            File.WriteAllText(Path.Combine(temp, "left.tmp"), "x");
            Ui.Click(form, "DeleteTempFilesToolStripMenuItem");
            Assert.Empty(Directory.GetFiles(temp));
            Assert.Contains("Временные файлы удалены", dialogs.All);
        }
    }
}
