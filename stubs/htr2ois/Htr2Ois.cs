// Stand-in for htr2ois.exe, the converter that "Экспорт в OilInfoSystem.Xml" runs from the
// program's folder (FormMain.ExportToOIS):
//   htr2ois.exe -src <his> -out <xml> -rept <dir\report> -dt <begin> -enddt <end>
// with times as yyyy.MM.dd_HH-mm-ss. A small working replacement: it writes the params rows of
// the period (begin <= DTime <= end, as text, ordered by ID) to -out as plain XML,
// <history src begin end> with one <row> per row and the columns as attributes. -rept is
// ignored. Exit codes, as FormMain.HtrToOisShowResult reads them: -3 the -src file is missing,
// -9 the folder of -out is missing, -1 any other failure, 0 success.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

internal static class Htr2Ois
{
    private static int Main(string[] args)
    {
        // FormMain starts "<folder>\htr2ois.exe"; Mono runs it, but takes the folder above as the
        // application base, so System.Data.SQLite is loaded from beside this file.
        string home = Path.GetDirectoryName(typeof(Htr2Ois).Assembly.Location.Replace('\\', '/'));
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
        {
            string file = Path.Combine(home, new AssemblyName(e.Name).Name + ".dll");
            return File.Exists(file) ? Assembly.LoadFrom(file) : null;
        };
        Dictionary<string, string> options = new Dictionary<string, string>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            options[args[i]] = args[i + 1];
        }
        string src, output, begin, end;
        if (!options.TryGetValue("-src", out src) || !options.TryGetValue("-out", out output)
            || !options.TryGetValue("-dt", out begin) || !options.TryGetValue("-enddt", out end))
        {
            Console.Error.WriteLine("usage: htr2ois -src <his> -out <xml> -rept <report> -dt <begin> -enddt <end>");
            return -1;
        }
        if (!File.Exists(src))
        {
            return -3;
        }
        string folder = Path.GetDirectoryName(Path.GetFullPath(output));
        if (!Directory.Exists(folder))
        {
            return -9;
        }
        begin = ToDTime(begin);
        end = ToDTime(end);
        try
        {
            Write(src, output, begin, end);
            return 0;
        }
        catch (Exception exc)
        {
            Console.Error.WriteLine("htr2ois: " + exc.Message);
            return -1;
        }
    }

    /// <summary>"2014.03.05_12-30-00" becomes "2014.03.05 12:30:00", the form of params.DTime.</summary>
    private static string ToDTime(string argument)
    {
        return argument.Replace('_', ' ').Replace('-', ':');
    }

    private static void Write(string src, string output, string begin, string end)
    {
        XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
        using (SQLiteConnection connection = new SQLiteConnection($"Data Source = {src}; Version = 3"))
        using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM params WHERE DTime >= @begin AND DTime <= @end ORDER BY ID;", connection))
        {
            connection.Open();
            command.Parameters.AddWithValue("@begin", begin);
            command.Parameters.AddWithValue("@end", end);
            using (SQLiteDataReader reader = command.ExecuteReader())
            using (XmlWriter writer = XmlWriter.Create(output, settings))
            {
                writer.WriteStartElement("history");
                writer.WriteAttributeString("src", src);
                writer.WriteAttributeString("begin", begin);
                writer.WriteAttributeString("end", end);
                while (reader.Read())
                {
                    writer.WriteStartElement("row");
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        writer.WriteAttributeString(XmlConvert.EncodeLocalName(reader.GetName(i)), Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
