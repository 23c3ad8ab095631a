/*
 * Builds a small station log on disk: the dictionary XML plus three binary history files. MakeHis
 * calls Write and then runs LogConvertor to turn them into the .his SQLite database that the tests
 * open. Time and Seconds share Start and the ten-minute step, so the strings the tests expect
 * always match the times written into the records. Each call works in the folder it is given, and
 * NewDir supplies a fresh one.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Obvavan;

/// <summary>
/// A small station log of our own making: the dictionaries as XML, and the three history files
/// as little-endian Int32 records. Records are ten minutes apart from Start.
/// </summary>
internal static class SampleLog
{
    /// <summary>
    /// Time of params record 1; record i falls at Start plus 10·(i − 1) minutes.
    /// </summary>
    public static readonly DateTime Start = new DateTime(2014, 3, 1, 10, 0, 0);

    /// <summary>
    /// Written verbatim as name.xml. The binary records refer to its items by ID. Degree is the
    /// number of decimals by which a stored integer is divided, as I_A = (100 + 5i) / 10 with
    /// Degree 1 and P_in = (250 + i) / 100 with Degree 2 show.
    /// </summary>
    private const string Xml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<log>
  <settings_dictionary>
    <item ID=""1"" Name=""I_max"" Title=""Уставка тока"" Units=""А"" Range_min=""0"" Range_max=""999"" Def=""10"" Degree=""1"" Transcript=""0"" />
    <item ID=""2"" Name=""T_delay"" Title=""Задержка пуска"" Units=""с"" Range_min=""0"" Range_max=""999"" Def=""5"" Degree=""0"" Transcript=""0"" />
    <item ID=""3"" Name=""NBush_"" Title=""Номер куста"" Units="""" Range_min=""0"" Range_max=""9999"" Def=""0"" Degree=""0"" Transcript=""0"" />
    <item ID=""4"" Name=""NWell_"" Title=""Номер скважины"" Units="""" Range_min=""0"" Range_max=""9999"" Def=""0"" Degree=""0"" Transcript=""0"" />
    <item ID=""5"" Name=""SUNumber_"" Title=""Номер СУ"" Units="""" Range_min=""0"" Range_max=""9999"" Def=""0"" Degree=""0"" Transcript=""0"" />
    <item ID=""6"" Name=""NominalEDPower_"" Title=""Мощность ПЭД"" Units=""кВт"" Range_min=""0"" Range_max=""9999"" Def=""0"" Degree=""0"" Transcript=""0"" />
    <item ID=""7"" Name=""ust_ED_INominal"" Title=""Номинальный ток ПЭД"" Units=""А"" Range_min=""0"" Range_max=""9999"" Def=""0"" Degree=""1"" Transcript=""0"" />
  </settings_dictionary>
  <events_dictionary>
    <item ID=""1"" Name=""start"" Title=""Пуск"" />
    <item ID=""2"" Name=""stop"" Title=""Останов"" />
    <item ID=""3"" Name=""work"" Title=""Работа"" />
  </events_dictionary>
  <defenses_dictionary>
    <item ID=""1"" Name=""none"" Title=""Нет"" />
    <item ID=""2"" Name=""overload"" Title=""Перегруз"" />
  </defenses_dictionary>
  <params_dictionary>
    <item ID=""1"" Name=""I_A"" Title=""Ток фазы A"" Units=""А"" Degree=""1"" />
    <item ID=""2"" Name=""U_in"" Title=""Напряжение"" Units=""В"" Degree=""0"" />
    <item ID=""3"" Name=""P_in"" Title=""Давление на приеме"" Units=""МПа"" Degree=""2"" />
  </params_dictionary>
  <status_dictionary>
    <item ID=""1"" status_type=""0"" Id_bit=""0"" Title=""КСУ: работа"" />
    <item ID=""2"" status_type=""1"" Id_bit=""0"" Title=""ПЧ: готов"" />
  </status_dictionary>
  <params_required>
    <item ID=""1"" Title=""Частота вращения"" Nicname=""rotating_speed"" id_dictionary=""2"" />
  </params_required>
  <params_service>
    <item ID=""1"" Nicname=""ID"" Title=""№"" />
    <item ID=""2"" Nicname=""DTime"" Title=""Дата и время"" />
    <item ID=""3"" Nicname=""ID_Events"" Title=""Событие"" />
    <item ID=""4"" Nicname=""KOD_KSU"" Title=""Коды КСУ"" />
    <item ID=""5"" Nicname=""KOD_PUPCH"" Title=""Коды ПУ-ПЧ"" />
    <item ID=""6"" Nicname=""ID_Defenses"" Title=""Защита"" />
  </params_service>
  <settings_service>
    <item ID=""1"" Nicname=""ID"" Title=""№"" />
    <item ID=""2"" Nicname=""User_interface"" Title=""Интерфейс"" />
    <item ID=""3"" Nicname=""User_right"" Title=""Дата и время"" />
    <item ID=""4"" Nicname=""Id_settings_dic"" Title=""Наименование уставки"" />
    <item ID=""5"" Nicname=""Value_old"" Title=""Старое значение"" />
    <item ID=""6"" Nicname=""Value_new"" Title=""Новое значение"" />
  </settings_service>
  <bookmarks_list>
    <item ID=""1"" Name=""electric"" Title=""Электрика"" />
    <item ID=""2"" Name=""pressure"" Title=""Давление"" />
  </bookmarks_list>
  <bookmarks>
    <item ID=""1"" id_bm_group=""0"" dic=""1"" id_dictionary=""1"" />
    <item ID=""2"" id_bm_group=""0"" dic=""1"" id_dictionary=""2"" />
    <item ID=""3"" id_bm_group=""0"" dic=""0"" id_dictionary=""1"" />
    <item ID=""4"" id_bm_group=""1"" dic=""1"" id_dictionary=""3"" />
    <item ID=""5"" id_bm_group=""1"" dic=""0"" id_dictionary=""2"" />
  </bookmarks>
  <grid_settings>
    <item ID=""1"" id_dictionary=""1"" />
    <item ID=""2"" id_dictionary=""2"" />
  </grid_settings>
  <grid_params>
    <item ID=""1"" id_dictionary=""1"" />
    <item ID=""2"" id_dictionary=""2"" />
    <item ID=""3"" id_dictionary=""3"" />
  </grid_params>
  <chart_list>
    <item ID=""1"" Name=""electric"" Title=""Ток и напряжение"" />
    <item ID=""2"" Name=""pressure"" Title=""Давление"" />
  </chart_list>
  <chart>
    <item ID=""1"" id_chart_list=""1"" dic=""1"" id_dictionary=""1"" />
    <item ID=""2"" id_chart_list=""1"" dic=""1"" id_dictionary=""2"" />
    <item ID=""3"" id_chart_list=""2"" dic=""1"" id_dictionary=""3"" />
    <item ID=""4"" id_chart_list=""2"" dic=""0"" id_dictionary=""1"" />
  </chart>
  <oilinfosystem>
    <item ID=""1"" Name=""I_A"" dic=""1"" id_dictionary=""1"" />
    <item ID=""2"" Name=""NBush"" dic=""0"" id_dictionary=""3"" />
    <item ID=""3"" Name=""NWell"" dic=""0"" id_dictionary=""4"" />
    <item ID=""4"" Name=""SUNumber"" dic=""0"" id_dictionary=""5"" />
    <item ID=""5"" Name=""NominalEDPower"" dic=""0"" id_dictionary=""6"" />
  </oilinfosystem>
</log>
";

    /// <summary>Time of params record i (1-based), as the program shows it.</summary>
    public static string Time(int i)
    {
        // E.g. Time(1) = "2014.03.01 10:00:00" and Time(4) = "2014.03.01 10:30:00", in the
        // program's display format.
        return Start.AddMinutes(10 * (i - 1)).ToString("yyyy.MM.dd HH:mm:ss");
    }

    public static string NewDir()
    {
        // Format "N" gives 32 hex digits without hyphens; each call makes a separate folder.
        string dir = Path.Combine(Path.GetTempPath(), "obvavan-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// Writes name.xml, .parhist, .sethist and .erhist into dir and returns the .xml path.
    /// params record i: event Пуск first, Останов last, Работа between; defence Перегруз on
    /// record 4; I_A = (100 + 5i) / 10, U_in = 380 + i, P_in = (250 + i) / 100. Settings change
    /// I_max 10.0 → 12.0 at record 3 and T_delay 5 → 7 at record 7 (куст 12, скважина 345,
    /// СУ 678, 90 кВт, 25.5 А); erhist has I_A = 15.0 after
    /// record 2 and P_in = 2.75 after record 5.
    /// </summary>
    public static string Write(string dir, string name = "sample", int rows = 12)
    {
        // The three history files share this base name through ChangeExtension, which is how
        // MakeHis finds them again.
        string xml = Path.Combine(dir, name + ".xml");
        File.WriteAllText(xml, Xml);
        using (BinaryWriter w = new BinaryWriter(File.Create(Path.ChangeExtension(xml, ".parhist"))))
        {
            for (int i = 1; i <= rows; i++)
            {
                // Record 1 is Пуск (1), the last is Останов (2) and the rest are Работа (3); with
                // rows = 1 the first test wins, so the only record is Пуск.
                int ev = i == 1 ? 1 : i == rows ? 2 : 3;
                // Nine fields per record. Record 3, for example, is 3, Seconds(3), 3, 1, 0, 1,
                // 115, 383, 253: the КСУ code is i % 2, ПУ-ПЧ is 0, defence is 2 only on record 4,
                // then come the raw I_A, U_in and P_in.
                Put(w, i, Seconds(i), ev, i % 2, 0, i == 4 ? 2 : 1, 100 + 5 * i, 380 + i, 250 + i);
            }
        }
        using (BinaryWriter w = new BinaryWriter(File.Create(Path.ChangeExtension(xml, ".sethist"))))
        {
            // Thirteen fields per record. Besides the changed values (100 → 120 for I_max with one
            // decimal, 5 → 7 for T_delay), each record ends with 12, 345, 678, 90 and 255, which
            // the report head shows as куст 12, скважина 345, СУ 678, 90 and 25.5.
            Put(w, 3, 1, 2, 1, 100, 120, 120, 5, 12, 345, 678, 90, 255);
            Put(w, 7, 1, 2, 2, 5, 7, 120, 7, 12, 345, 678, 90, 255);
        }
        using (BinaryWriter w = new BinaryWriter(File.Create(Path.ChangeExtension(xml, ".erhist"))))
        {
            // Four fields per record: number, time, parameter ID and raw value. Seconds(2) + 30 is
            // 10:10:30 and Seconds(5) + 30 is 10:40:30; 150 with one decimal is I_A 15.0, and 275
            // with two is P_in 2.75.
            Put(w, 1, Seconds(2) + 30, 1, 150);
            Put(w, 2, Seconds(5) + 30, 3, 275);
        }
        return xml;
    }

    /// <summary>
    /// Writes the log and imports it as FormMain.Decrypt does; returns the .his path.
    /// </summary>
    public static string MakeHis(string dir, string name = "sample", int rows = 12)
    {
        // LogToDb builds the .his from the XML; any non-zero result throws, so a broken sample log
        // fails the test at once.
        string xml = Write(dir, name, rows);
        string his = Path.ChangeExtension(xml, ".his");
        LogConvertor convertor = new LogConvertor(new Tracelog());
        if (convertor.LogToDb(xml, his) != 0) throw new InvalidOperationException("LogToDb");
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + his + "; Version=3;"))
        {
            connection.Open();
            // All three imports use one open connection; || stops at the first non-zero result, so
            // later imports are skipped and "Import" is thrown.
            if (convertor.ImportParhist(Path.ChangeExtension(xml, ".parhist"), connection) != 0
                || convertor.ImportSethist(Path.ChangeExtension(xml, ".sethist"), connection) != 0
                || convertor.ImportErhist(Path.ChangeExtension(xml, ".erhist"), connection) != 0)
            {
                throw new InvalidOperationException("Import");
            }
        }
        return his;
    }

    private static int Seconds(int i)
    {
        // Seconds since 1970-01-01, ignoring DateTimeKind, e.g. Seconds(1) = 1393668000 and
        // Seconds(2) = 1393668600; these fit in an int.
        return (int)(Start.AddMinutes(10 * (i - 1)) - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    private static void Put(BinaryWriter w, params int[] fields)
    {
        // BinaryWriter writes each int as four little-endian bytes, with no header or separator,
        // so the reader must know the field count of each file: 9, 13 and 4.
        foreach (int f in fields) w.Write(f);
    }
}
