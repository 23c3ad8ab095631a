/*
 * Prints the sample log for a fixed period and checks the text report that Dialogs captures. The
 * report is split into pages of at most seven columns, and each page starts with Head. During the
 * first print, SQLite connection events are tracked to confirm that every connection opened is
 * closed again. Columns are then unchecked through the same handler a click calls, and the report
 * is printed again: first with one column fewer, then with only the service columns left.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;
using Obvavan;
using Xunit;

public class ReportTests
{
    /// <summary>
    /// The first line holds the station values from the settings history. The period line is
    /// Time(3) to Time(5), the period the test sets below.
    /// </summary>
    private const string Head = "Куст 12\tСкважина 345\t№ СУ 678\tМощность ПЭД 90\tНом. ток ПЭД 25.5\nПериод: 2014.03.01 10:20:00 – 2014.03.01 10:40:00\n";

    [Fact]
    public void PrintShowsThePeriodsRowsOfTheCheckedColumnsSevenToAPage()
    {
        using (FormMain form = Ui.Open(SampleLog.MakeHis(SampleLog.NewDir())))
        using (Dialogs dialogs = new Dialogs())
        {
            UcontrolParams prm = Ui.Get<UcontrolParams>(form, "G_fmParams");
            // The period as FormPeriod's OK leaves it: records 3 to 5.
            prm.G_beginTime = SampleLog.Time(3);
            prm.G_endTime = SampleLog.Time(5);
            // Clears Seen first so that Assert.Single sees only this print's dialog; turning CRLF
            // into LF lets the expected strings use \n alone.
            Func<string> print = () =>
            {
                dialogs.Seen.Clear();
                Ui.Click(form, "mPrint");
                return Assert.Single(dialogs.Seen).Replace("\r\n", "\n");
            };

            // All 8 columns: 7 on Page1, the last one on Page2. The print closes every connection
            // it opens.
            HashSet<object> open = new HashSet<object>();
            // Connection.Changed is static, so this handler sees every connection. It adds a
            // sender on Opened and removes it on Closed, so an empty set afterwards means each
            // connection opened during the print was closed.
            SQLiteConnectionEventHandler track = (sender, e) =>
            {
                if (e.EventType == SQLiteConnectionEventType.Opened) open.Add(sender);
                if (e.EventType == SQLiteConnectionEventType.Closed) open.Remove(sender);
            };
            SQLiteConnection.Changed += track;
            string report = print();
            // Unsubscribed right after the print, so later prints and other tests are not tracked.
            SQLiteConnection.Changed -= track;
            Assert.Empty(open);
            // Record 3 traced: Коды КСУ is 3 % 2 = 1, I_A is (100 + 15) / 10 = 11.5, U_in is 383
            // and P_in is 2.53. Record 4 carries Перегруз and code 0. The eighth column, P_in,
            // goes alone to Page2.
            Assert.Contains("=== Page1 ===\n" + Head
                + "Дата и время\tСобытие\tКоды КСУ\tКоды ПУ-ПЧ\tКомментарий\tТок фазы A\tНапряжение\n"
                + "2014.03.01 10:20:00\tРабота\t1\t0\tНет\t11.5\t383\n"
                + "2014.03.01 10:30:00\tРабота\t0\t0\tПерегруз\t12\t384\n"
                + "2014.03.01 10:40:00\tРабота\t1\t0\tНет\t12.5\t385\n"
                + "=== Page2 ===\n" + Head + "Давление на приеме\n2.53\n2.54\n2.55\n", report);

            // Unchecking "Коды ПУ-ПЧ" in "Отображать столбцы", as a click there does, leaves 7: one page.
            CheckedListBox fields = Ui.Get<CheckedListBox>(prm, "checkedFields");
            // The selection is set before the handler call, which gets the list as its sender; the
            // check state is then cleared directly.
            fields.SelectedIndex = 4;
            Ui.Call(prm, "checkedParams_Click", fields, EventArgs.Empty);
            fields.SetItemChecked(4, false);
            report = print();
            Assert.Contains("=== Page1 ===\n" + Head
                + "Дата и время\tСобытие\tКоды КСУ\tКомментарий\tТок фазы A\tНапряжение\tДавление на приеме\n"
                + "2014.03.01 10:20:00\tРабота\t1\tНет\t11.5\t383\t2.53\n", report);
            Assert.DoesNotContain("Page2", report);
            // Exactly three data rows, 10:20, 10:30 and 10:40, so the period still limits the
            // rows.
            Assert.Equal(3, report.Split('\n').Count(l => l.StartsWith("2014.")));

            // Unchecking the three parameters too leaves a report of the service columns alone.
            foreach (int i in new[] { 6, 7, 8 })
            {
                // Indices 6 to 8 are the three parameter columns, unchecked in the same select,
                // handler, uncheck order as above.
                fields.SelectedIndex = i;
                Ui.Call(prm, "checkedParams_Click", fields, EventArgs.Empty);
                fields.SetItemChecked(i, false);
            }
            report = print();
            // With only the service columns checked, the head and the service columns still fill
            // one page.
            Assert.Contains("=== Page1 ===\n" + Head + "Дата и время\tСобытие\tКоды КСУ\tКомментарий\n"
                + "2014.03.01 10:20:00\tРабота\t1\tНет\n", report);
        }
    }
}
