/*
 * Creates, empties and reads SQLite database files, and composes INSERT text. CreateDbFull calls
 * CreateDb, which removes the old file through FileDelete and makes a new one, then passes one
 * open connection to the CREATE TABLE methods. The settings, params and erhist tables get one REAL
 * column per id that ReadField reads from settings_dictionary or params_dictionary, so that
 * dictionary must be filled first. Methods that take a path open and close their own connection;
 * methods that take a connection need it open and leave it open. Some failures return -1 or null
 * after logging through the shared Tracelog, and others reach the caller as exceptions.
 */
#define TRACE
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SQLite;
using Obvavan;
// ***********************************************************
// Член класса SqlMaster
// Cоздание базы или очистка базы
// ***********************************************************

class SqlMaster
{
    /// <summary>
    /// Shared logger set by the constructor. Each trace_err call in the class goes through it, so
    /// it is first dereferenced only when a failure is being logged.
    /// </summary>
    private Tracelog G_tracelog;


    /// <summary>
    /// Stores the logger only; no file or connection is touched until a method is called.
    /// </summary>
    public SqlMaster(Tracelog tracelog)
    {
        G_tracelog = tracelog;
    }

    //создание базы
    public int CreateDb(string database)
    {
        // A failed delete gives -1 and the old file stays in place. Otherwise CreateFile writes a
        // new zero-length file, which SQLite fills with its header on the first write through a
        // connection. An exception from CreateFile is not caught, so it reaches the caller instead
        // of becoming -1.
        if (FileDelete(database) == -1)
        {
            return -1;
        }
        else
        {
            // Создаем 
            SQLiteConnection.CreateFile(database);
            return 0;
        }
    }

    //таблица членов структуры
    public int CreateTableHistory(SQLiteConnection connection)
    {
        // Builds the fixed-column history table on the caller's open connection. A failure arrives
        // as an exception from ExecuteNonQuery, so whenever the method returns, it returns 0.
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // ID is INTEGER PRIMARY KEY without AUTOINCREMENT, so SQLite makes it an alias of the
        // rowid and assigns one more than the current largest ID when an insert leaves it out.
        sql = "CREATE TABLE history (\"ID\" INTEGER PRIMARY KEY,\"DT\" TEXT, \"EventEXT\" TEXT, \"ID_Mode\" TEXT, \"ID_Algorith\" TEXT, \"RotatingSpeedPED\" INTEGER, \"ID_SenseOfRotating\" TEXT, \"EngineCurrent\" REAL, \"Load\" REAL, \"IsolationResist\" REAL, \"WellTemp\" REAL, \"EngineTemp\" REAL, \"VibrateX\" REAL, \"VibrateY\" REAL, \"VibrateZ\" REAL, \"LiquidPressurePumpIn\" REAL, \"LiquidPressurePumpOut\" REAL, \"OilPressure\" REAL, \"CalibrationSense\" INTEGER, \"UinA\" REAL, \"UinB\" REAL, \"UinC\" REAL, \"UoutA\" REAL, \"UoutB\" REAL, \"UoutC\" REAL, \"IoutA\" REAL, \"IoutB\" REAL, \"IoutC\" REAL, \"Temp1Rad\" REAL, \"Temp2Rad\" REAL, \"Status\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //выполнение запроса к открытой базе
    public void DoSQL(SQLiteConnection connection, string sql)
    {
        // Runs a statement that returns no rows on a connection the caller has opened and keeps
        // open; errors are thrown to the caller, not logged.
        SQLiteCommand command = null;
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();
    }

    //выполнение запроса
    public void DoSQL(string database, string sql)
    {
        // Open is called outside the try, so if it fails nothing is executed and the exception
        // goes straight to the caller.
        SQLiteConnection connection = null;
        SQLiteCommand command = null;
        connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", database));
        command = new SQLiteCommand(sql, connection);
        // Opens its own connection for this single statement and closes it afterwards, also when
        // the statement fails.
        connection.Open();
        try
        {
            command.ExecuteNonQuery();
        }
        finally
        {
            connection.Close();
        }

        if (connection != null)
        {
            connection.Dispose();
        }

    }

    // таблица словаря
    public int CreateTableDictionary(SQLiteConnection connection)
    {
        // Creates a two-column ID/Name table. As with the other single-statement CREATE methods, a
        // failure throws, and otherwise the result is 0.
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        sql = "CREATE TABLE dictionary (\"ID\" INTEGER PRIMARY KEY, \"Name\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //таблица настроек
    public int CreateTableSettings(SQLiteConnection connection)
    {
        // The column set depends on data: the six fixed columns are followed by one REAL column
        // per row of settings_dictionary. That table must therefore exist before this call and
        // should already hold its rows.
        string sql = null;
        string[] fields = null;
        SQLiteCommand command = null;

        sql = "CREATE TABLE settings (\"ID\" INTEGER, \"User_interface\" INTEGER, \"User_right\" INTEGER, \"Id_settings_dic\" INTEGER, \"Value_old\" REAL, \"Value_new\" REAL ";
        // This is ReadField with no filter or order. If settings_dictionary is missing, the
        // exception comes from here and leaves this method, since nothing here catches it. An
        // empty dictionary gives an empty array and a table with only the fixed columns.
        fields = ReadField(connection, "settings_dictionary", "id");
        for (int i = 0; i < fields.Length; ++i)
        {
            // Each id becomes a quoted column name with a p prefix. Example: ids 3 and 10 append ,
            // "p3" REAL, "p10" REAL, and the closing ); is added after the loop.
            sql += ", \"p" + fields[i].ToString() + "\"" + " REAL";
        }
        sql += ");";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;

    }

    //создание таблицы закладок, метка
    public int CreateTableBookmarks_list(SQLiteConnection connection)
    {
        // AUTOINCREMENT keeps IDs from being reused after deletes and makes SQLite keep the
        // sqlite_sequence table, which ClearDB skips by its sqlite_ prefix.
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        sql = "CREATE TABLE bookmarks_list (\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Name\" TEXT , \"Title\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //закладки
    public int CreateTableBookmarks(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // id_bm_group, dic and id_dictionary are plain INTEGER columns with no foreign key, so the
        // schema does not check their values against any other table.
        sql = "CREATE TABLE bookmarks (\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"id_bm_group\" INTEGER ,\"dic\" INTEGER, \"id_dictionary\" INTEGER);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //таблица истории накопления
    public int CreateTableHistoryHD(SQLiteConnection connection)
    {
        string sql = null;
        SQLiteCommand command = null;

        sql = "CREATE TABLE historyHD (";
        // Builds 501 INTEGER columns named f0 to f500 and no key column; the last column is
        // written without the trailing comma so the list closes cleanly. Example: i = 499 adds
        // "f499" INTEGER, and i = 500 adds "f500" INTEGER just before );.
        for (int i = 0; i < 501; ++i)
        {
            if (i == 500)
            {
                sql += "\"f" + i + "\"" + " INTEGER ";
            }
            else
            {
                sql += "\"f" + i + "\"" + " INTEGER, ";
            }
        }

        sql += ");";

        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //таблица данных
    public int CreateTableData(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // id_dateaction and id_dictionary are unchecked integers; the schema adds no foreign key
        // between data, dateaction and dictionary.
        sql = "CREATE TABLE data (\"ID\" INTEGER PRIMARY KEY , \"id_dateaction\" INTEGER, \"id_dictionary\" INTEGER , \"value\" REAL);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //таблица периодов
    public int CreateTableDateaction(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // DT is TEXT, so any date format a writer chooses is accepted and is compared as text.
        sql = "CREATE TABLE dateaction (\"ID\" INTEGER PRIMARY KEY, \"DT\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //таблица событий и защит
    public int CreateTableParams(SQLiteConnection open_connection)
    {
        // Unlike the other generated tables, a failure here is caught, written with
        // Trace.WriteLine and turned into -1.
        string sql = null;
        string[] fields = null;
        int i;
        SQLiteCommand command = null;

        try
        {
            sql = "CREATE TABLE params (\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT,\"DTime\" TEXT, \"ID_Events\" INTEGER, \"KOD_KSU\" INTEGER, \"KOD_PUPCH\" INTEGER,  \"ID_Defenses\" INTEGER, KODI_PUPCH TEXT DEFAULT 'Отсутствуют', KODI_KSU TEXT DEFAULT 'Отсутствуют'";
            // The extra columns come from params_dictionary ids, so that table must exist and be
            // filled. A missing table throws inside ReadField and lands in the catch below.
            fields = ReadField(open_connection, "params_dictionary", "id");
            for (i = 0; i < fields.Length; ++i)
            {
                sql += ", \"p" + fields[i].ToString() + "\"" + " REAL";
            }
            sql += ");";
            command = new SQLiteCommand(sql, open_connection);
            command.ExecuteNonQuery();

        }
        catch (Exception ex)
        {
            // Trace.WriteLine is compiled in because TRACE is defined at the top of the file; the
            // output goes to the trace listeners the application has configured.
            Trace.WriteLine(
                    String.Format("{0}::{1}::{2} > {3} ",
                            "..\\inc\\SqlMaster.cpp",
                            "MakeParams",
                            "Не удалось создать таблицу params",
                            ex.ToString()
                            )
                    );
            // The CREATE may not have run, so the params table can be missing when -1 is returned.
            return -1;
        }

        return 0;

    }

    //создание таблицы нефтяной информационной системы
    public int CreateTableOilInfoSystem(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // ID here is a plain INTEGER with no key, so duplicate and NULL IDs are accepted.
        sql = "CREATE TABLE oilinfosystem(\"ID\" INTEGER, \"Name\" TEXT, \"dic\" INTEGER, \"id_dictionary\" INTEGER);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //таблица журнала событий СК9
    public int CreateTableErhist(SQLiteConnection connection)
    {
        string sql = null;
        int i;
        string[] fields = null;
        SQLiteCommand command = null;

        sql = "CREATE TABLE erhist (\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT ,\"DTime\" TEXT, \"ID_Events\" INTEGER, \"KOD_KSU\" INTEGER, \"KOD_PUPCH\" INTEGER, \"ID_Defenses\" INTEGER, KODI_PUPCH TEXT DEFAULT 'Отсутствуют', KODI_KSU TEXT DEFAULT 'Отсутствуют'";
        // Uses the same fixed columns and the same params_dictionary-driven p<id> columns as
        // params, so both tables line up column for column when built from the same dictionary.
        // Unlike CreateTableParams, errors are not caught and reach the caller.
        fields = ReadField(connection, "params_dictionary", "id");
        for (i = 0; i < fields.Length; ++i)
        {
            sql += ", \"p" + fields[i].ToString() + "\"" + " REAL";
        }
        sql += ");";

        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //создание базы и со всеми таблицами, пустыми без данных
    public int CreateDbFull(string database)
    {
        // Returns 0 only when the file was recreated and opened, and every listed table call
        // finished without throwing or returning -1; it returns -1 in every other case.
        SQLiteConnection connection = null;
        bool result;
        SQLiteCommand command;

        command = null;

        // An old file that cannot be deleted stops the build before any connection is opened.
        if (CreateDb(database) == -1)
        {
            return -1;
        }

        try
        {
            // A failed open is logged and gives -1, leaving the new empty file on disk.
            connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", database));
            connection.Open();
        }
        catch (Exception ex)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 170, "CreateDbFull()", ex.ToString());
            return -1;
        }



        // result turns false only when a table method returns -1 instead of throwing; the
        // remaining tables are still created in that case.
        result = true;

        try
        {
            //отключаем синхронный сброс на диск и журнал
            command = new SQLiteCommand("PRAGMA synchronous=off ", connection);
            // With synchronous writes and the journal off, the CREATE statements need fewer disk
            // writes, but a crash mid-build can leave a damaged file; the next CreateDb deletes
            // and recreates that file anyway.
            command.ExecuteNonQuery();
            command = new SQLiteCommand("PRAGMA journal_mode =off", connection);
            command.ExecuteNonQuery();

            // None of the methods called here reads another table, so their order has no data
            // dependency. The dictionary-driven settings, params and erhist tables are not built
            // in this method.
            if (CreateTableSettings_dictionary(connection) == -1)
            {
                result = false;
            }
            if (CreateTableTranscript_list(connection) == -1)
            {
                result = false;
            }
            if (CreateTableTranscript(connection) == -1)
            {
                result = false;
            }
            if (CreateTableEvents_dictionary(connection) == -1)
            {
                result = false;
            }
            // defenses_dictionary is the one call in this list that catches its own error and
            // returns -1. A throw from any other call skips the remaining tables and goes to the
            // catch below.
            if (CreateTableDefenses_dictionary(connection) == -1)
            {
                result = false;
            }
            if (CreateTableParams_dictionary(connection) == -1)
            {
                result = false;
            }
            if (CreateTableStatus_dictionary(connection) == -1)
            {
                result = false;
            }
            if (CreateTableStatus(connection) == -1)
            {
                result = false;
            }
            if (CreateTableConstants(connection) == -1)
            {
                result = false;
            }
            if (CreateTableParams_required(connection) == -1)
            {
                result = false;
            }
            if (CreateTableParams_service(connection) == -1)
            {
                result = false;
            }
            if (CreateTableSettings_required(connection) == -1)
            {
                result = false;
            }
            if (CreateTableSettings_service(connection) == -1)
            {
                result = false;
            }
            if (CreateTableGrid_settings(connection) == -1)
            {
                result = false;
            }
            if (CreateTableGrid_params(connection) == -1)
            {
                result = false;
            }
            if (CreateTableChart_list(connection) == -1)
            {
                result = false;
            }
            if (CreateTableChart(connection) == -1)
            {
                result = false;
            }
            if (CreateTableBookmarks_list(connection) == -1)
            {
                result = false;
            }
            if (CreateTableBookmarks(connection) == -1)
            {
                result = false;
            }
            if (CreateTableOilInfoSystem(connection) == -1)
            {
                result = false;
            }
            connection.Close();
        }
        catch (Exception ex)
        {
            // Logs the exception, releases the connection and reports -1; tables already created
            // stay in the file.
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 233, "CreateDbFull()", ex.ToString());
            connection.Close();
            if (command != null)
            {
                command.Dispose();
            }
            if (connection != null)
            {
                connection.Dispose();
            }
            return -1;
        }
        if (command != null)
        {
            command.Dispose();
        }
        if (connection != null)
        {
            connection.Dispose();
        }


        // A -1 from a table call surfaces only here, after the connection has been released.
        if (result == false)
            return -1;

        return 0;
    }

    //удаление всех таблиц открытой базы
    public int ClearDB(SQLiteConnection open_connection)
    {
        // Drops every user table on the caller's open connection. Returns 0 on success, or -1
        // after logging on the first failure; tables dropped before that failure stay dropped.
        string[] table_list;
        int i;
        SQLiteDataReader readerTable;
        SQLiteCommand commandTable;
        String queryTable = null;
        commandTable = null;
        readerTable = null;
        table_list = null;
        // The sqlite_ prefix filter leaves out tables SQLite manages itself, such as
        // sqlite_sequence, which appears once an AUTOINCREMENT table exists.
        queryTable = "SELECT name FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite_%'";
        try
        {
            commandTable = new SQLiteCommand(queryTable, open_connection);
            readerTable = commandTable.ExecuteReader();

            table_list = new string[0];

            i = 0;
            while (readerTable.Read())
            {

                // The array grows by one per row, so after the loop its length equals the number
                // of tables read.
                Array.Resize(ref table_list, table_list.Length + 1);
                table_list[i] = readerTable["name"].ToString();
                ++i;
            }
            // Names are collected first and the reader is closed before any DROP, so the drops do
            // not run while the select on sqlite_master is still being stepped.
            readerTable.Close();

            String query = "DROP TABLE $table";

            for (i = 0; i < table_list.Length; ++i)
            {
                // Each name replaces $table unquoted. Example: history gives DROP TABLE history.
                // The same command object is reused with new text for each drop.
                queryTable = query.Replace("$table", table_list[i]);
                commandTable.CommandText = queryTable;
                commandTable.ExecuteNonQuery();
            }

        }
        catch (Exception ex)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 312, "ClearDB()", ex.ToString());
            return -1;
        }
        finally
        {
            // Runs after both the 0 path and the -1 path, so the reader and command are released
            // either way; the connection stays open for the caller.
            if (readerTable != null)
            {
                readerTable.Close();
            }
            if (commandTable != null)
            {
                commandTable.Dispose();
            }
        }

        return 0;
    }

    //очистка базы
    public int ClearDB(string database)
    {
        // Path version of ClearDB: it opens its own connection, hands it to the connection version
        // for the drops, then closes and disposes it.
        SQLiteConnection connection = null;
        int lastError;
        lastError = -1;

        try
        {
            connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", database));
            connection.Open();
        }
        catch (Exception ex)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 262, "ClearDB()", ex.ToString());
            return -1;
        }

        try
        {
            // The inner ClearDB logs and returns -1 by itself, so its result is passed through
            // unchanged. The catch below covers exceptions that still escape, including one from
            // Close.
            lastError = ClearDB(connection);
            connection.Close();
            if (connection != null)
            {
                connection.Dispose();
            }
        }
        catch (Exception ex)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 273, "ClearDB()", ex.ToString());
            connection.Close();
            return -1;
        }

        return lastError;
    }

    //таблица настроек
    public int CreateTableSettings_dictionary(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // These IDs are taken from the inserted rows or assigned by SQLite, and they later become
        // the p<id> column names of the settings table.
        sql = "CREATE TABLE settings_dictionary(\"ID\" INTEGER PRIMARY KEY, \"Name\" TEXT, \"Title\" TEXT, \"Units\" TEXT, \"Range_min\" INTEGER, \"Range_max\" INTEGER, \"Def\" INTEGER, \"Degree\" INTEGER, \"Transcript\" INTEGER);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //таблица список дешифраторов
    public int CreateTableTranscript_list(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        sql = "CREATE TABLE transcript_list(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Title\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //создание таблицы  дешифратор
    public int CreateTableTranscript(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // transcript rows hold id_transcript_list as a plain integer; nothing in the schema checks
        // it against transcript_list.
        sql = "CREATE TABLE transcript(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"id_transcript_list\" INTEGER, \"Value\" INTEGER, \"Title\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //создание таблицы события
    public int CreateTableEvents_dictionary(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        sql = "CREATE TABLE events_dictionary(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Name\" TEXT, \"Title\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //создание таблицы защиты
    public int CreateTableDefenses_dictionary(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        sql = "CREATE TABLE defenses_dictionary(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Name\" TEXT, \"Title\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        // This is the only dictionary here that turns a failed CREATE into -1 instead of throwing;
        // the exception is discarded without being logged.
        try
        {
            command.ExecuteNonQuery();
        }
        catch (Exception)
        {
            return -1;
        }

        return 0;
    }

    //таблица параметры словарь
    public int CreateTableParams_dictionary(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // ID has no AUTOINCREMENT, so the inserted rows choose it. These IDs become the p<id>
        // columns of params and erhist; for example, a row with ID 17 leads to a column named
        // "p17".
        sql = "CREATE TABLE params_dictionary(\"ID\" INTEGER PRIMARY KEY, \"Name\" TEXT, \"Title\" TEXT, \"Units\" TEXT, \"Degree\" INTEGER);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //таблица статуса станции словарь
    public int CreateTableStatus_dictionary(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        sql = "CREATE TABLE status_dictionary(\"ID\" INTEGER PRIMARY KEY, \"status_type\" INTEGER, \"Id_bit\"INTEGER, \"Title\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //таблица статуса станции
    public int CreateTableStatus(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // Every column besides id is NOT NULL with a default of -1. An insert that names none of
        // them stores -1 in each, and an explicit NULL is rejected.
        sql = "CREATE TABLE status (id INTEGER PRIMARY KEY AUTOINCREMENT, params_type INTEGER NOT NULL DEFAULT (-1), status_type INTEGER NOT NULL DEFAULT (-1), id_params INTEGER NOT NULL DEFAULT (-1),id_bit INTEGER NOT NULL DEFAULT (-1));";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //создание таблицы константы
    public int CreateTableConstants(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        sql = "CREATE TABLE constants(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"constants\" TEXT, \"Val\" INTEGER);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //параметры, необходимые для просмотра в программе
    public int CreateTableParams_required(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // params_required and settings_required share this four-column layout; id_dictionary is an
        // unchecked integer.
        sql = "CREATE TABLE params_required(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Title\" TEXT, \"Nicname\" TEXT, \"id_dictionary\" INTEGER);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //создание таблицы настроек какие нужно считывать
    public int CreateTableSettings_required(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        sql = "CREATE TABLE settings_required(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Title\" TEXT, \"Nicname\" TEXT, \"id_dictionary\" INTEGER);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;

    }

    //параметры, необходимые для расчетов в программе
    public int CreateTableParams_service(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // ID is INTEGER PRIMARY KEY without AUTOINCREMENT, so callers can choose IDs; a duplicate
        // ID makes the insert fail.
        sql = "CREATE TABLE params_service(\"ID\" INTEGER PRIMARY KEY, \"Nicname\" TEXT, \"Title\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //настройки необходимые для расчетов в программе
    public int CreateTableSettings_service(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        sql = "CREATE TABLE settings_service(\"ID\" INTEGER PRIMARY KEY, \"Nicname\" TEXT, \"Title\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //таблица грид настройки
    public int CreateTableGrid_settings(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;
        command = null;
        // grid_settings and grid_params have the same two columns, and AUTOINCREMENT numbers their
        // rows.
        sql = "CREATE TABLE grid_settings(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"id_dictionary\" INTEGER);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //таблица грид параметры
    public int CreateTableGrid_params(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        sql = "CREATE TABLE grid_params(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"id_dictionary\" INTEGER);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();
        return 0;
    }

    //таблица список для создания графиков
    public int CreateTableChart_list(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;
        command = null;
        sql = "CREATE TABLE chart_list(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Name\" TEXT, \"Title\" TEXT);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();
        return 0;
    }

    //таблица для группы графиков
    public int CreateTableChart(SQLiteConnection connection)
    {
        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // chart rows hold id_chart_list, dic and id_dictionary as plain integers with no key
        // checks.
        sql = "CREATE TABLE chart(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT,\"id_chart_list\" INTEGER, \"dic\" INTEGER, \"id_dictionary\" INTEGER);";
        command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();

        return 0;
    }


    //таблица журнала уставок
    public int CreateTableErhistSet(SQLiteConnection open_connection)
    {

        SQLiteCommand command = null;
        string sql = null;

        command = null;
        // erhistset has fixed columns only, unlike erhist, and does not read any dictionary.
        sql = "CREATE TABLE erhistset (\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT,\"DTime\" TEXT, \"ParNum\" INTEGER, \"NewPar\" REAL);";  
        command = new SQLiteCommand(sql, open_connection);
        command.ExecuteNonQuery();

        return 0;
    }

    //удаление файла с проверкой за несколько попыток
    public int FileDelete(string path)
    {
        // Returns 0 when the file is missing or was deleted, and -1 when every try failed with an
        // IOException. Other exceptions from File.Delete, such as UnauthorizedAccessException, are
        // not caught and reach the caller.
        int i;
        bool deleted;

        if (File.Exists(path) == false)
        {
            return 0;
        }
        else
        {
            // Asks for a garbage collection first, so that unreferenced objects still holding the
            // file, such as connections that were not disposed, can be cleaned up before the
            // delete.
            GC.Collect();
            deleted = false;
            // At most six tries, waiting 100, 200 and so on up to 600 ms before each one, about
            // 2.1 s in total; the loop stops as soon as a delete succeeds.
            for (i = 1; i < 7 && deleted == false; ++i)
            {
                try
                {
                    // The wait comes before each try, so even an unlocked file costs 100 ms.
                    Thread.Sleep(i * 100);
                    File.Delete(path);
                    deleted = true;
                }
                catch (IOException)
                {

                }
            }
            // Six failed tries give -1, so CreateDb does not go on with the old file.
            return deleted ? 0 : -1;
        }

    }

    //формирует строку для insert в соответствии с полями таблиц
    public string GetSqlInsert(string tablename, string[] fields_list, string values)
    {
        string str = null;

        // Produces INSERT INTO <table> VALUES <values>, where values must already carry the
        // brackets. Example: ("constants", ..., "(1,'a',2)") gives INSERT INTO constants VALUES
        // (1,'a',2).
        str = "INSERT INTO " + tablename;

        //цепляем строки						
        str += " VALUES " + values;

        return str;
    }

    //формирует строку для insert
    public string GetSqlInsert(string tablename, string values)
    {
        string str = null;

        // values is used exactly as given, so it supplies the brackets, the quoting and one value
        // per column in table order.
        str = "INSERT INTO " + tablename;

        //цепляем строки						
        str += " VALUES " + values;

        return str;
    }

    //вставка из двух массивов
    public string GetSqlInsert(string tablename, string[] filelds_list, string[] values)
    {
        int i, j;
        string str = null;


        // Names the columns and quotes every value as a text literal. Example: fields {"a","b"}
        // with values {"1","x"} give INSERT INTO t (a,b) VALUES ( '1','x' ); Both arrays need at
        // least one element, or the last-element access throws IndexOutOfRangeException.
        str = "INSERT INTO " + tablename + " (";

        // The loop stops one element short, so the last name is added without a comma.
        for (j = 0; j < filelds_list.Length - 1; ++j)
        {
            str += filelds_list[j] + ",";
        }
        str += filelds_list[filelds_list.Length - 1] + ") VALUES ( '";

        for (i = 0; i < values.Length - 1; ++i)
        {
            str += values[i] + "','";
        }
        str += values[values.Length - 1] + "' );";

        return str;
    }

    //формирует строку для insert
    public string GetSqlInsert(string tablename, string[] values)
    {
        int i;
        string str = null;

        // Values only, in table column order, each one quoted. Example: {"5","on"} gives INSERT
        // INTO t VALUES ('5','on'); An empty array throws at the last-element access.
        str = "INSERT INTO " + tablename + " VALUES ('";
        for (i = 0; i < values.Length - 1; ++i)
        {
            str += values[i] + "','";
        }
        str += values[values.Length - 1] + "');";

        return str;

    }

    //чтение таблицы
    public string[][] ReadTable(string database, string nameTable, string[] fieldsName)
    {
        // Returns all rows of the chosen columns as strings, one inner array per row, in the order
        // SQLite returns them. Errors propagate to the caller after cleanup.
        string sql;
        int j, i;
        SQLiteDataReader reader;
        SQLiteConnection connection = null;
        int n;
        string[][] outputMatrix = null;
        SQLiteCommand command = null;

        sql = "SELECT ";
        for (n = 0; n < fieldsName.Length - 1; ++n)
        {
            sql += fieldsName[n].ToString() + ",";
        }
        // Example: fields {"ID","Name"} and table dictionary give SELECT ID,Name FROM dictionary;
        // fieldsName must not be empty.
        sql += fieldsName[fieldsName.Length - 1].ToString() + " FROM " + nameTable + ";";

        connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", database));
        command = new SQLiteCommand(sql, connection);
        connection.Open();
        reader = null;
        try
        {
            reader = command.ExecuteReader();
            j = 0;
            // Array.Resize on a null reference creates a new zero-length array, so an empty table
            // gives an empty result rather than null.
            Array.Resize(ref outputMatrix, 0);
            while (reader.Read())
            {
                n = reader.FieldCount;

                Array.Resize(ref outputMatrix, j + 1);

                // The outer array has just grown by one, and resizing its new null element creates
                // a string array with FieldCount entries.
                Array.Resize(ref outputMatrix[j], n);

                for (i = 0; i < n; ++i)
                {
                    // ToString turns a NULL (DBNull) into an empty string, so NULL and '' look the
                    // same to callers.
                    outputMatrix[j][i] = reader[i].ToString();
                }
                ++j;
            }
        }
        finally
        {
            // Cleanup runs both on success and when ExecuteReader or Read fails. A failed Open
            // throws before this try, so this block is not reached in that case.
            if (reader != null)
            {
                reader.Close();
            }

            connection.Close();
            if (command != null)
            {
                command.Dispose();
            }
            if (connection != null)
            {
                connection.Dispose();
            }
        }

        return outputMatrix;
    }

    //считывание полей без строк
    public string[] ReadFields(string database, string nameTable)
    {
        SQLiteConnection connection = null;
        SQLiteDataReader reader;
        int j;
        string[] output = null;
        String query = null;
        SQLiteCommand command = null;

        query = "PRAGMA table_info( " + nameTable + ");";
        connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", database));
        command = new SQLiteCommand(query, connection);
        connection.Open();
        reader = command.ExecuteReader();
        j = 0;

        Array.Resize(ref output, 0);

        while (reader.Read())
        {
            Array.Resize(ref output, output.Length + 1);
            // Index 1 of each table_info row is the column name; index 0 is the column position.
            output[j] = reader[1].ToString();
            ++j;
        }
        reader.Close();

        connection.Close();
        if (command != null)
        {
            command.Dispose();
        }
        if (connection != null)
        {
            connection.Dispose();
        }
        return output;
    }


    //считывание полей без строк
    public string[] ReadFieldsName(SQLiteConnection open_connection, string nameTable)
    {
        // Same as ReadFields but on an open connection, which is left open. An error is logged and
        // gives null, while an unknown table still gives an empty array.
        string[] output = null;
        int j;
        String query = null;
        SQLiteCommand command = null;
        command = null;
        SQLiteDataReader reader;
        output = new string[0];

        query = "PRAGMA table_info(" + nameTable + ");";
        try
        {
            command = new SQLiteCommand(query, open_connection);
            reader = command.ExecuteReader();
            j = 0;
            Array.Resize(ref output, 0);

            while (reader.Read())
            {
                Array.Resize(ref output, output.Length + 1);
                output[j] = reader[1].ToString();
                ++j;
            }
            reader.Close();
        }
        catch (Exception ex)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 691, "ReadFieldsName() sql=" + query, ex.ToString());
            return null;
        }
        if (command != null)
        {
            command.Dispose();
        }

        return output;
    }

    //чтение поля таблицы. Возвращает одномерный массив.
    public string[] ReadField(SQLiteConnection open_connection, string nameTable, string nameField, string _where)
    {
        // Reads the first selected column of every matching row as strings. Returns an empty array
        // when nothing matches, and null after logging when the query fails.
        SQLiteDataReader reader;
        string query;
        string sql;
        string[] output = null;
        sql = null;
        query = null;
        int j;
        SQLiteCommand command = null;

        reader = null;



        output = new string[0];

        // An empty _where means no filter; any other text is placed after WHERE as written.
        // Example: ("params_dictionary", "id", "id > 5") gives SELECT id FROM params_dictionary
        // WHERE id > 5;
        if (_where != "")
        {
            sql = "SELECT {0} FROM {1} WHERE {2};";
            query = String.Format(sql, nameField, nameTable, _where);
        }
        else
        {
            sql = "SELECT {0} FROM {1};";
            query = String.Format(sql, nameField, nameTable);
        }

        command = new SQLiteCommand(query, open_connection);
        try
        {
            reader = command.ExecuteReader();
            j = 0;
            Array.Resize(ref output, 0);
            while (reader.Read())
            {
                Array.Resize(ref output, output.Length + 1);
                output[j] = reader[0].ToString();
                ++j;
            }
            reader.Close();

        }
        catch (Exception ex)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 774, "ReadField() sql=" + query, ex.ToString());
            if (command != null)
            {
                command.Dispose();
            }
            return null;
        }

        if (command != null)
        {
            command.Dispose();
        }

        return output;
    }


    //чтение поля таблицы с сортировкой и направлением. Возвращает одномерный массив.
    public string[] ReadField(SQLiteConnection open_connection, string nameTable, string nameField, string orderField, string orderDirect)
    {
        // Example: ("params_dictionary", "id", "id", "DESC") builds SELECT id FROM
        // params_dictionary ORDER BY id DESC; which returns the ids from highest to lowest.
        SQLiteDataReader reader;
        string sql;
        int j;
        string[] output;
        String query = null;
        SQLiteCommand command = null;
        reader = null;
        output = null;

        sql = null;

        // An empty orderField gives the rows in whatever order SQLite returns them, and
        // orderDirect is then ignored. Exceptions are not caught here; they reach the caller after
        // the reader and command are released.
        if (orderField != "")
        {
            sql = "SELECT {0} FROM {1} ORDER BY {2} {3};";
            query = String.Format(sql, nameField, nameTable, orderField, orderDirect);
        }
        else
        {
            sql = "SELECT {0} FROM {1};";
            query = String.Format(sql, nameField, nameTable);
        }

        command = new SQLiteCommand(query, open_connection);
        try
        {
            reader = command.ExecuteReader();
            j = 0;
            // Resizing the null array to zero gives an empty one, so a query with no rows returns
            // an empty array, not null.
            Array.Resize(ref output, 0);
            while (reader.Read())
            {
                Array.Resize(ref output, output.Length + 1);
                output[j] = reader[0].ToString();
                ++j;
            }
        }
        finally
        {
            if (reader != null)
            {
                reader.Close();
            }
            command.Dispose();
        }

        return output;
    }

    //чтение поля таблицы. Возвращает одномерный массив.
    public string[] ReadField(SQLiteConnection open_connection, string nameTable, string nameField)
    {
        // The empty order field makes this a plain one-column SELECT with no WHERE. It is the call
        // the dictionary-driven table builders use, so its exceptions reach them unhandled.
        return ReadField(open_connection, nameTable, nameField, "", "");
    }

    //чтение одной строки
    public string[] ReadOneRow(SQLiteConnection open_connection, string query)
    {
        // Runs any query and returns only its first row as strings. It returns null for an empty
        // query, for a query with no rows and after a logged failure, so callers cannot tell these
        // cases apart by the result.
        SQLiteDataReader reader;
        int i;
        string[] output = null;
        SQLiteCommand command = null;

        reader = null;

        output = null;

        if (query == null || query == "")
        {
            return null;
        }

        command = new SQLiteCommand(query, open_connection);
        try
        {
            reader = command.ExecuteReader();

            // Only one Read is done; any further rows are left unread and discarded when the
            // reader closes.
            if (reader.Read())
            {
                output = new string[reader.FieldCount];
                for (i = 0; i < reader.FieldCount; ++i)
                {
                    output[i] = reader[i].ToString();
                }
            }
        }
        catch (Exception ex)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 808, "ReadOneRow() sql=" + query, ex.ToString());
            // The finally below still runs on this return and releases the reader and command.
            return null;
        }
        finally
        {
            if (reader != null)
            {
                reader.Close();
            }
            command.Dispose();
        }

        return output;
    }


    //количество удовлетворяющих строк в столбце БД
    public int RowCount(string database, string nameTable, string nameField, string[] values)
    {
        // Counts the rows whose nameField equals any of the values, using a connection of its own.
        // Table and column names go into the text directly, while each value is bound as parameter
        // @v<i>.
        string sql;
        SQLiteConnection connection = null;
        int i;
        SQLiteDataReader reader;
        SQLiteCommand command = null;
        reader = null;

        int result = 0;

        sql = "SELECT count(*) FROM " + nameTable + " Where " + nameField + " in ( ";
        for (i = 0; i < values.Length - 1; ++i)
        {
            sql += "@v" + i + " , ";
        }
        // Example: values {"3","7"} build ... in ( @v0 , @v1); An empty array produces the name
        // @v-1 and no valid list, so values needs at least one entry.
        sql += "@v" + (values.Length - 1) + ");";

        connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", database));
        command = new SQLiteCommand(sql, connection);
        for (i = 0; i < values.Length; ++i)
        {
            command.Parameters.AddWithValue("@v" + i, values[i]);
        }
        connection.Open();
        try
        {
            reader = command.ExecuteReader();
            // count(*) always yields exactly one row, so a single Read is enough before GetInt32
            // reads the count.
            reader.Read();
            result = reader.GetInt32(0);
        }
        finally
        {
            if (reader != null)
            {
                reader.Close();
            }
            connection.Close();
            if (command != null)
            {
                command.Dispose();
            }
            if (connection != null)
            {
                connection.Dispose();
            }
        }

        return result;
    }

    //количество строк
    public int RowCount(SQLiteConnection open_connection, string nameTable)
    {
        // Counts all rows of a table on the caller's open connection; errors are thrown to the
        // caller.
        SQLiteDataReader reader;
        SQLiteCommand command;
        int result;
        string sql = null;
        command = null;
        reader = null;

        result = 0;

        sql = "SELECT count(*) FROM " + nameTable + ";";
        command = new SQLiteCommand(sql, open_connection);
        reader = command.ExecuteReader();
        reader.Read();
        result = reader.GetInt32(0);
        reader.Close();
        if (command != null)
        {
            command.Dispose();
        }
        return result;
    }

    //удаление таблиц
    public int DeleteTable(SQLiteConnection open_connection, string table_name)
    {
        // Drops a table on an open connection. A missing table counts as an error here: it is
        // logged and returned as -1.
        string sql;
        SQLiteCommand command = null;

        command = null;

        sql = "";
        try
        {
            sql = "DROP TABLE " + table_name;
            command = new SQLiteCommand(sql, open_connection);
            command.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 885, "DeleteTable()", ex.ToString());
            return -1;
        }

        return 0;
    }

    //удаление таблицы из базы по пути к файлу
    public int DeleteTable(string database, string table_name)
    {
        // Opens its own connection for DeleteTable. A failed Open throws to the caller, while a
        // failed drop comes back as -1 from the inner call.
        SQLiteConnection connection = null;
        int lastError;

        connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", database));
        connection.Open();
        lastError = DeleteTable(connection, table_name);
        connection.Close();
        if (connection != null)
        {
            connection.Dispose();
        }
        return lastError;
    }

    //удаление таблиц при наличии
    public int DeleteTableIfExists(SQLiteConnection open_connection, string table_name)
    {
        string sql;
        SQLiteCommand command = null;
        command = null;

        sql = "";
        try
        {
            // IF EXISTS turns a missing table into a no-op with result 0, so -1 here means the
            // drop itself failed.
            sql = "DROP TABLE IF EXISTS " + table_name;
            command = new SQLiteCommand(sql, open_connection);
            command.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 905, "DeleteTableIfExists()", ex.ToString());
            return -1;
        }

        return 0;
    }



}
