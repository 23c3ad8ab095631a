/*
 * Imports an XML log into an SQLite database and rebuilds the history tables. LogToDb has
 * SqlMaster create the database file, then opens one connection and one transaction. AllDataToDb
 * copies a fixed list of named XML blocks through DataToDb, and the transaction is committed only
 * when every block succeeds. The Import methods refill the params, erhistset/erhist and settings
 * tables from history files through HistoryHD; their field counts come from the params and
 * settings dictionary tables, so those tables must be imported first. Results are 0 for success
 * and -1 for failure.
 */
using System;
using System.Xml;
using System.Data.SQLite;
using System.IO;
using Obvavan;

class LogConvertor
{
    private string[] xml_attribute;
    private string[] attribute_name;
    private string[] fields_history;
    private string database_path;

    private SqlMaster G_SqlMaster;
    private Tracelog G_tracelog;

    public LogConvertor(Tracelog tracelog)
    {
        G_tracelog = tracelog;
        G_SqlMaster = new SqlMaster(G_tracelog);
    }

    /// <summary>
    /// Returns -1 without opening a connection when CreateDbFull fails; otherwise it returns
    /// whatever AllDataToDb returns.
    /// </summary>
    public int LogToDb(string pathXML, string pathDb)
    {
        SQLiteConnection connection = null;
        SQLiteCommand command = null;
        SQLiteTransaction trans = null;
        int ret;

        if (G_SqlMaster.CreateDbFull(pathDb) == -1)
        {
            return -1;
        }

        //строка подключения
        //подключаемся к БД
        connection = new SQLiteConnection("Data Source=" + pathDb + "; Version=3;");
        //открываем соединение
        connection.Open();
        command = new SQLiteCommand(connection);
        trans = connection.BeginTransaction();
        command.Transaction = trans;

        // AllDataToDb stops at the first failing block, so -1 means the blocks after it were never
        // read. The rollback then discards the blocks that were already inserted.
        ret = AllDataToDb(pathXML, connection);

        //коммитим только полный импорт
        if (ret == 0) trans.Commit(); else trans.Rollback();
        //закрываем соединение
        connection.Close();

        if (connection != null) connection.Dispose();
        return ret;
    }


    /// <summary>
    /// Each call to DataToDb reopens the XML file and scans it from the start, so the blocks are
    /// processed strictly in this order, one pass per block. A block that is missing from the file
    /// is not an error (DataToDb returns 0), so only an exception inside a block ends the import
    /// early.
    /// </summary>
    public int AllDataToDb(string pathXML, SQLiteConnection connection)
    {
        if (DataToDb(connection, pathXML, "settings_dictionary") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "transcript_list") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "transcript") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "events_dictionary") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "defenses_dictionary") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "params_dictionary") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "status_dictionary") == -1)
        {
            return -1;
        }

        if (DataToDb(connection, pathXML, "constants") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "params_required") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "params_service") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "settings_required") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "settings_service") == -1)
        {
            return -1;
        }

        if (DataToDb(connection, pathXML, "bookmarks_list") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "bookmarks") == -1)
        {
            return -1;
        }

        if (DataToDb(connection, pathXML, "grid_settings") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "grid_params") == -1)
        {
            return -1;
        }

        if (DataToDb(connection, pathXML, "chart_list") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "chart") == -1)
        {
            return -1;
        }
        if (DataToDb(connection, pathXML, "oilinfosystem") == -1)
        {
            return -1;
        }
       
        return 0;
    }

 
    /// <summary>
    /// Finds the first element named blockName, turns every item element inside it into one insert
    /// statement built by SqlMaster from that item's attribute names and values, and then executes
    /// the statements. Returns 0 when the block is missing or fully imported, and -1 after logging
    /// any exception.
    /// </summary>
    public int DataToDb(SQLiteConnection connection, string pathLog, string blockName)
    {
        int i_cnt, i;
        string[] mas_sql;
        FileStream sr = null;
        // These locals hide the class fields with the same names, so every call starts with fresh
        // arrays.
        string[] xml_attribute = null;
        string[] attribute_name =  null;
        XmlTextReader reader = null;
        xml_attribute = new string[1] { "" };
        attribute_name = new string[1] { "" };

        mas_sql = new string[0];
        
        i_cnt = 0;

        //если считываются не пустые атрибуты
        try
        {
            sr = new FileStream(pathLog, FileMode.Open, FileAccess.Read, FileShare.Read);
            reader = new XmlTextReader(sr);
            // If no element named blockName exists, the loop is skipped and nothing is inserted
            // for this block.
            if (reader.ReadToDescendant(blockName))
            {

                // The loop ends at the next node named blockName, which is normally the block's
                // closing tag. Whitespace and other non-item nodes are skipped.
                while (reader.Read())
                {//пока не конец блока
                    if (reader.Name == blockName)
                    {
                        break;
                    }
                    if (reader.Name != "item")
                    {
                        continue;
                    }

                    // Both arrays are resized for each item, so items in the same block may carry
                    // different attributes. Names and values are read by the same index, so they
                    // stay paired: for example, <item id="1" name="x"/> gives names {id, name} and
                    // values {1, x}.
                    Array.Resize(ref xml_attribute, reader.AttributeCount);
                    Array.Resize(ref attribute_name, reader.AttributeCount);
                    for (i = 0;  i < xml_attribute.Length;  i++)
                    {
                        xml_attribute[i] = reader.GetAttribute(i);
                    }
                    for (i = 0; i < attribute_name.Length; i++)
                    {
                        reader.MoveToAttribute(i);
                        attribute_name[i] = reader.Name;
                    }


                    // The array grows by one per item, and no SQL runs until the whole block has
                    // been parsed. An XML error partway through therefore inserts nothing from
                    // this block.
                    Array.Resize(ref mas_sql, mas_sql.Length + 1);
                    mas_sql[mas_sql.Length - 1] = G_SqlMaster.GetSqlInsert(blockName, attribute_name, xml_attribute);
                    i_cnt++;
                }

                // Statements run in document order. An exception thrown here is caught below and
                // reported as -1.
                for (int j = 0; j < mas_sql.Length; j++)
				{
					G_SqlMaster.DoSQL(connection, mas_sql[j]);
				}
            }
        }
        catch (Exception ex)
        {
            G_tracelog.trace_msg("LogConvertor", "DataToDb", ex.ToString());
            if (reader != null) reader.Close();
            if (sr != null) sr.Close();
            return -1;
        }
       
        reader.Close();
        reader.Dispose();
        sr.Close();
        sr.Dispose();
        
        return 0;
    }

    public int SetDatabasePath(string path)
    {
        this.database_path = path;
        return 0;
    }

    public string GetDatabasePath()
    {
        return this.database_path;
    }

    /// <summary>
    /// A missing file still leaves an empty params table and returns -1. Otherwise the old table is
    /// dropped, ignoring any error, and rebuilt from the file.
    /// </summary>
    public int ImportParhist(string fileParhist, SQLiteConnection connection)
    {
        HistoryHD HistoryHD = null;
        int param_count;
        string[] paramhist_ary = null;

        if (!File.Exists(fileParhist))
        {
            G_SqlMaster.CreateTableParams(connection);
            return -1;
        }

        int result = 0;
        try
        {
            G_SqlMaster.DeleteTableIfExists(connection, "params");
        }
        catch (Exception)
        {
        }

        // The row count is read before the table is rebuilt and becomes the field count passed to
        // Setup. For example, 20 dictionary rows give 20 + 6 = 26 fields.
        param_count = G_SqlMaster.RowCount(connection, "params_dictionary");
        G_SqlMaster.CreateTableParams(connection);

        HistoryHD = new HistoryHD(G_tracelog);
        paramhist_ary = HistoryHD.Params_ary(connection, param_count, fileParhist);
        HistoryHD.Setup(param_count + 6, 4, 0, 1, 1, 477, 500, 501);
        // The method returns MakeParams' result unchanged.
        result = HistoryHD.MakeParams(fileParhist, connection, "params", paramhist_ary);
        if (HistoryHD != null) HistoryHD.Dispose();
        return result;
    }

    /// <summary>
    /// A missing file creates both tables empty and returns -1. Otherwise erhistset and erhist are
    /// dropped, but only erhistset is recreated here, before ErhistMaster fills erhist on the same
    /// connection.
    /// </summary>
    public int ImportErhist(string fileErhist, SQLiteConnection connection)
    {
        HistoryHD HistoryHD = null;
        ErhistMaster errorhist = null;
        string[] erhistset_ary = null;

        if (!File.Exists(fileErhist))
        {
            G_SqlMaster.CreateTableErhistSet(connection);
            G_SqlMaster.CreateTableErhist(connection);
            return -1;
        }

        try
        {
            G_SqlMaster.DeleteTableIfExists(connection, "erhistset");
        }
        catch (Exception)
        {
        }
        G_SqlMaster.CreateTableErhistSet(connection);

        HistoryHD = new HistoryHD(G_tracelog);
        erhistset_ary = HistoryHD.Erhistset_ary();
        HistoryHD.Setup(4, 4, 0, 1, 1, 477, 500, 501);
        try
        {
            G_SqlMaster.DeleteTableIfExists(connection, "erhist");
        }
        catch (Exception)
        {
        }
        // FillErhist runs only after erhistset has been written successfully. A failure here
        // disposes HistoryHD and returns -1 without filling erhist.
        if (HistoryHD.MakeErhistset(fileErhist, connection, "erhistset", erhistset_ary) != 0)
        {
            HistoryHD.Dispose();
            return -1;
        }
        if (HistoryHD != null) HistoryHD.Dispose();
        //------------------------------------------------------

        errorhist = new ErhistMaster(G_tracelog);
        if (errorhist.FillErhist(connection) == -1)
        {
            return -1;
        }
        // Runs only after FillErhist succeeds, and its result is not checked.
        errorhist._deleteFirstRow(connection);

        return 0;
    }

    /// <summary>
    /// Follows the same pattern as ImportParhist, with the field count taken from the settings
    /// dictionary (rows + 6).
    /// </summary>
    public int ImportSethist(string fileSethist, SQLiteConnection connection)
    {
        HistoryHD HistoryHD = null;
        int settings_count;
        int fieldCount;
        string[] settingshist_ary = null;


        if (!File.Exists(fileSethist))
        {
            G_SqlMaster.CreateTableSettings(connection);
            return -1;
        }


        try
        {
            G_SqlMaster.DeleteTableIfExists(connection, "settings");
        }
        catch (Exception)
        {
        }

        settings_count = G_SqlMaster.RowCount(connection, "settings_dictionary");
        fieldCount = settings_count + 6;
        G_SqlMaster.CreateTableSettings(connection);
        //------------------------------------------------------
        HistoryHD = new HistoryHD(G_tracelog);
        settingshist_ary = HistoryHD.Settings_ary(connection, fieldCount, fileSethist);
        HistoryHD.Setup(fieldCount, 4, 0, 0, 1, 477, 500, 501);
        // The result of MakeSettings is ignored, so this method returns 0 whenever the file
        // exists.
        HistoryHD.MakeSettings(fileSethist, connection, "settings", settingshist_ary);
        if (HistoryHD != null) HistoryHD.Dispose();

        return 0;
    }

}
