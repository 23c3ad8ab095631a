using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using Obvavan;

/// <summary>
/// Reads the controller's history files (.parhist, .sethist, .erhist) into the tables that
/// LogConvertor has just created. A file is a flat array of records without a header; each record
/// holds fieldCount little-endian Int32 values in the order of the column array. Calls come in the
/// order *_ary, Setup, Make*. No member throws, since an exception would abort the whole import.
/// </summary>
class HistoryHD : IDisposable
{
    private Tracelog G_tracelog;
    private SqlMaster G_sqlMaster;
    private int G_fieldCount;
    private int G_fieldSize;
    private int G_idField;
    private int G_dateField;
    private int G_a5, G_a6, G_a7, G_maxFieldCount;

    public HistoryHD(Tracelog tracelog)
    {
        G_tracelog = tracelog;
        G_sqlMaster = new SqlMaster(tracelog);
    }

    /// <summary>
    /// Nothing is held between calls, so there is nothing to free; it may be called more than once.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// fieldCount is the number of fields per record, fieldSize the bytes per field (only 4), and
    /// dateField the index of the time field (0 = none). The last four values are kept as given;
    /// maxFieldCount is the largest field count accepted.
    /// </summary>
    public void Setup(int fieldCount, int fieldSize, int idField, int dateField, int a5, int a6, int a7, int maxFieldCount)
    {
        G_fieldCount = fieldCount;
        G_fieldSize = fieldSize;
        G_idField = idField;
        G_dateField = dateField;
        G_a5 = a5;
        G_a6 = a6;
        G_a7 = a7;
        G_maxFieldCount = maxFieldCount;
    }

    //колонки таблицы params в порядке полей записи .parhist
    public string[] Params_ary(SQLiteConnection conn, int paramCount, string file)
    {
        return DictionaryAry(conn, "params_dictionary", paramCount + 6,
            new string[] { "ID", "DTime", "ID_Events", "KOD_KSU", "KOD_PUPCH", "ID_Defenses" });
    }

    //колонки таблицы settings в порядке полей записи .sethist
    public string[] Settings_ary(SQLiteConnection conn, int fieldCount, string file)
    {
        return DictionaryAry(conn, "settings_dictionary", fieldCount,
            new string[] { "ID", "User_interface", "User_right", "Id_settings_dic", "Value_old", "Value_new" });
    }

    //колонки таблицы erhistset в порядке полей записи .erhist
    public string[] Erhistset_ary()
    {
        return new string[] { "ID", "DTime", "ParNum", "NewPar" };
    }

    /// <summary>
    /// Fields 6 and on are the raw values of params_dictionary, in ascending id order.
    /// </summary>
    public int MakeParams(string file, SQLiteConnection conn, string table, string[] ary)
    {
        Dictionary<int, int> degree = ReadDegree(conn, "params_dictionary");
        return Make(file, conn, table, ary, delegate(int[] rec, int i)
        {
            if (i < 6) return rec[i];
            return Scale(rec[i], Degree(degree, ary[i].Substring(1)));
        });
    }

    /// <summary>
    /// Fields 4 and 5 are the old and new raw value of the setting named by field 3; fields 6 and
    /// on are the snapshot of all settings after the change, in ascending id order.
    /// </summary>
    public int MakeSettings(string file, SQLiteConnection conn, string table, string[] ary)
    {
        Dictionary<int, int> degree = ReadDegree(conn, "settings_dictionary");
        return Make(file, conn, table, ary, delegate(int[] rec, int i)
        {
            if (i == 4 || i == 5) return Scale(rec[i], Degree(degree, rec[3]));
            if (i < 6) return rec[i];
            return Scale(rec[i], Degree(degree, ary[i].Substring(1)));
        });
    }

    /// <summary>
    /// Field 3 is the new raw value of the params_dictionary id in field 2.
    /// </summary>
    public int MakeErhistset(string file, SQLiteConnection conn, string table, string[] ary)
    {
        Dictionary<int, int> degree = ReadDegree(conn, "params_dictionary");
        return Make(file, conn, table, ary, delegate(int[] rec, int i)
        {
            if (i == 3) return Scale(rec[i], Degree(degree, rec[2]));
            return rec[i];
        });
    }

    private delegate object FieldValue(int[] record, int index);

    private string[] DictionaryAry(SQLiteConnection conn, string dictionary, int fieldCount, string[] head)
    {
        string[] ids;
        string[] ary;
        try
        {
            ids = G_sqlMaster.ReadField(conn, dictionary, "id");
        }
        catch (Exception e)
        {
            G_tracelog.trace_msg("HistoryHD", "DictionaryAry", e.Message);
            return null;
        }
        if (ids == null || head.Length + ids.Length != fieldCount)
        {
            return null;
        }
        ary = new string[fieldCount];
        head.CopyTo(ary, 0);
        for (int i = 0; i < ids.Length; i++)
        {
            ary[head.Length + i] = "p" + ids[i];
        }
        return ary;
    }

    //Degree каждой строки словаря, прочитанный на открытом соединении
    private Dictionary<int, int> ReadDegree(SQLiteConnection conn, string dictionary)
    {
        Dictionary<int, int> degree = new Dictionary<int, int>();
        try
        {
            using (SQLiteCommand command = new SQLiteCommand("SELECT ID, Degree FROM " + dictionary, conn))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    degree[Convert.ToInt32(reader[0])] = reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader[1]);
                }
            }
        }
        catch (Exception e)
        {
            G_tracelog.trace_msg("HistoryHD", "ReadDegree", e.Message);
        }
        return degree;
    }

    private static int Degree(Dictionary<int, int> degree, object id)
    {
        int value;
        return degree.TryGetValue(Convert.ToInt32(id), out value) ? value : 0;
    }

    //как DictCard.ToNormal: сырое значение / 10^Degree
    private static double Scale(int raw, int degree)
    {
        return raw / Math.Pow(10, degree);
    }

    private static string ToDTime(int seconds)
    {
        return new DateTime(1970, 1, 1).AddSeconds((uint)seconds).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    private int Make(string file, SQLiteConnection conn, string table, string[] ary, FieldValue value)
    {
        byte[] data;
        int recordSize;
        SQLiteTransaction trans = null;
        SQLiteCommand command = null;

        if (G_fieldCount < 1 || G_fieldSize != 4 || G_fieldCount > G_maxFieldCount || ary == null || ary.Length != G_fieldCount)
        {
            G_tracelog.trace_msg("HistoryHD", "Make", "Неверные параметры для " + table);
            return -1;
        }
        try
        {
            data = File.ReadAllBytes(file);
        }
        catch (Exception e)
        {
            G_tracelog.trace_msg("HistoryHD", "Make", e.Message);
            return -1;
        }
        recordSize = G_fieldCount * G_fieldSize;
        if (data.Length == 0 || data.Length % recordSize != 0)
        {
            G_tracelog.trace_msg("HistoryHD", "Make", "Поврежден файл " + file);
            return -1;
        }

        try
        {
            trans = conn.BeginTransaction();
            command = new SQLiteCommand(conn);
            command.Transaction = trans;
            string[] names = new string[ary.Length];
            for (int i = 0; i < ary.Length; i++)
            {
                names[i] = "@v" + i;
                command.Parameters.Add(new SQLiteParameter(names[i]));
            }
            command.CommandText = "INSERT INTO " + table + " (\"" + string.Join("\", \"", ary) + "\") VALUES (" + string.Join(", ", names) + ")";

            int[] record = new int[G_fieldCount];
            for (int offset = 0; offset < data.Length; offset += recordSize)
            {
                for (int i = 0; i < G_fieldCount; i++)
                {
                    record[i] = BitConverter.ToInt32(data, offset + i * G_fieldSize);
                }
                for (int i = 0; i < G_fieldCount; i++)
                {
                    command.Parameters[i].Value = (G_dateField != 0 && i == G_dateField) ? ToDTime(record[i]) : value(record, i);
                }
                command.ExecuteNonQuery();
            }
            trans.Commit();
            return 0;
        }
        catch (Exception e)
        {
            G_tracelog.trace_msg("HistoryHD", "Make", table + " >> " + e.Message);
            try
            {
                if (trans != null) trans.Rollback();
            }
            catch (Exception)
            {
            }
            return -1;
        }
        finally
        {
            if (command != null) command.Dispose();
            if (trans != null) trans.Dispose();
        }
    }
}
