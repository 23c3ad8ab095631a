/*
 * Turns bit-mask status codes stored in a SQLite file into one row per set bit and into readable
 * text. FillStatus reads the KOD_PUPCH and KOD_KSU columns of params, and of erhist when that
 * table can be queried, splits each value into bit positions with Decode, and writes one status
 * row per bit. FillKodi loads 32 titles per status type from status_dictionary, adds a marker row
 * to params_service, and writes comma-joined titles into KODI_PUPCH and KODI_KSU. Entry points
 * open their own connection from G_FilePath, while the row helpers reuse the command they are
 * given. Most methods return 0, or -1 after tracing the error.
 */
using System.Data.SQLite;
using System.Windows.Forms;
using System;
using Obvavan;

internal class StatusMaker
{
    private string G_FilePath;
    /// <summary>
    /// FillTitles sets up 32 slots in each of these arrays, indexed by bit position, for status
    /// types 0 and 1; GetKodi reads them.
    /// </summary>
    private string[] PupchTitles;
    private string[] KSUTitles;

    private DateTime t1;
    private DateTime t2;
    private DateTime t3;
    private DateTime t4;

    private Tracelog G_tracelog;

    public StatusMaker(Tracelog tracelog, string path)
    {
        this.G_tracelog = tracelog;
        this.SetFilePath(path);
    }

    public void SetFilePath(string path)
    {
        this.G_FilePath = path;
    }

    public string GetFilePath()
    {
        return this.G_FilePath;
    }

    /// <summary>
    /// Returns the positions of the set bits in ascending order, growing the array by one for each
    /// hit. For example, 10 (binary 1010) gives {1, 3} and 0 gives an empty array. Callers cast the
    /// stored int to uint, so a negative code sets bit 31.
    /// </summary>
    public int[] Decode(uint value)
    {
        int i;
        int k;
        int[] bit = null;
        Array.Resize<int>(ref bit, 0);
        k = 0;
        i = 0;

        while (i < 32)
        {
            if (((value >> i) & 1) == 1)
            {
                Array.Resize<int>(ref bit, bit.Length + 1);

                bit[k] = i;
                ++k;
            }

            ++i;
        }

        return bit;
    }

    /// <summary>
    /// The four ints are formatted straight into the SQL text, so no quoting is needed. The
    /// statement runs on the caller's command and therefore inside the caller's transaction.
    /// </summary>
    public int InsertToDb(int params_type, int status_type, int id_params, int id_bit, SQLiteCommand command)
    {
        object[] values = null;
        string sql = null;

        try
        {
            sql = "INSERT  INTO status (params_type,  status_type, id_params, id_bit)  VALUES ({0}, {1}, {2}, {3});";
            values = new object[4];
            values[0] = params_type;
            values[1] = status_type;
            values[2] = id_params;
            values[3] = id_bit;
            sql = string.Format(sql, values);
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err("..\\inc\\StatusMaker.cpp", 0x35, "InsertToDb()", e.ToString());
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Stops at the first failed insert and returns -1. Rows already inserted stay in the caller's
    /// open transaction. An empty array inserts nothing and returns 0.
    /// </summary>
    public int InsertToDb2(int params_type, int status_type, int id_params, ref int[] id_bits, SQLiteCommand command)
    {
        int i = 0;

        while (i < id_bits.Length)
        {
            if (this.InsertToDb(params_type, status_type, id_params, id_bits[i], command) == -1)
            {
                return -1;
            }

            ++i;
        }

        return 0;
    }

    public int FillStatus()
    {
        SQLiteCommand command;
        bool hasErhist;
        int result = 0;
        SQLiteConnection m_dbConnection = null;
        command = null;
        m_dbConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;", this.G_FilePath));
        command = new SQLiteCommand(m_dbConnection);
        m_dbConnection.Open();

        // This probe only checks whether erhist can be queried: any exception, such as a missing
        // table, limits the work to params. The connection is closed afterwards because each
        // PasteTable2 opens its own.
        command.CommandText = "select * from erhist";
        try
        {
            command.ExecuteNonQuery();
            hasErhist = true;
        }
        catch (Exception)
        {
            hasErhist = false;
        }
        m_dbConnection.Close();

        try
        {
            // Each table and status type is pasted even when an earlier one failed, and any
            // failure makes the result -1.
            result |= this.PasteTable2(0, 0, "params", "KOD_PUPCH", "KODI_PUPCH");
            result |= this.PasteTable2(0, 1, "params", "KOD_KSU", "KODI_KSU");

            if (hasErhist)
            {
                result |= this.PasteTable2(1, 0, "erhist", "KOD_PUPCH", "KODI_PUPCH");
                result |= this.PasteTable2(1, 1, "erhist", "KOD_KSU", "KODI_KSU");
            }

        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err("..\\inc\\StatusMaker.cpp", 0x5c, "FillStatus()", e.ToString());
            return -1;
        }

        return result;
    }
    
    /// <summary>
    /// Reads every ID and code pair into a jagged array that grows by one row per record, with
    /// stor[i][0] holding the ID and stor[i][1] the code. All rows are read and the reader is
    /// closed before any insert, because the inserts reuse the same command and connection. A NULL
    /// or non-numeric field makes Convert.ToInt32 throw, and the call returns -1.
    /// </summary>
    public int PasteTable(int params_type, int status_type, string table, string column)
    {
        SQLiteConnection connection = null;
        int[][] stor = null;
        int i;
        int j;
        SQLiteDataReader reader = null;
        int row;
        SQLiteCommand command = null;
        SQLiteTransaction transaction = null;
        int fieldCount;
        string sql = null;
        int[] bit = null;

        try
        {
            Array.Resize<int[]>(ref stor, 0);
            sql = ("select ID, " + column) + " FROM " + table + " ;";
            connection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", this.G_FilePath));
            connection.Open();
            command = new SQLiteCommand(sql, connection);
            transaction = connection.BeginTransaction();
            command.Transaction = transaction;
            reader = command.ExecuteReader();
            row = 0;
            fieldCount = reader.FieldCount;

            while (reader.Read())
            {
                Array.Resize<int[]>(ref stor, stor.Length + 1);
                Array.Resize<int>(ref stor[row], fieldCount);
                j = 0;

                while (j < fieldCount)
                {
                    stor[row][j] = Convert.ToInt32(reader[j].ToString());
                    ++j;
                }

                ++row;
            }
            
            reader.Close();
            i = 0;

            while (i < stor.Length)
            {
                bit = this.Decode((uint)stor[i][1]);
                if (this.InsertToDb2(params_type, status_type, stor[i][0], ref bit, command) == -1)
                {
                    return -1;
                }
                ++i;
            }
            // The commit is reached only after every row is inserted. An early return or an
            // exception leaves the transaction uncommitted when the connection is disposed.
            transaction.Commit();
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err("..\\inc\\StatusMaker.cpp", 0x8b, "PasteTable()", e.ToString());
            return -1;
        }
        finally
        {
            if (reader != null)
            {
                reader.Close();
            }

            if (command != null)
            {
                command.Dispose();
            }

            if (connection != null)
            {
                connection.Dispose();
            }
        }

        return 0;
    }
    
    /// <summary>
    /// Does the same as PasteTable, but sizes a fixed rows-by-2 array from a count taken inside the
    /// same transaction. The select returns exactly two columns, ID and the code, to match the
    /// array width.
    /// </summary>
    public int PasteTable2(int params_type, int status_type, string table, string column, string columnkodi)
    {
        int[,] stor;
        SQLiteCommand command;
        SQLiteConnection m_dbConnection = null;
        command = null;
        int i;
        int j;
        SQLiteDataReader reader;
        int row;
        SQLiteTransaction transaction = null;
        stor = null;
        int[] bit;
        string sql = null;
        reader = null;
        bit = null;

        try
        {
            m_dbConnection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", this.G_FilePath));
            m_dbConnection.Open();
            command = new SQLiteCommand(m_dbConnection);
            transaction = m_dbConnection.BeginTransaction();
            command.Transaction = transaction;
            // GetNumberRows runs on this same command and closes its reader before the select
            // below reuses the command.
            stor = new int[this.GetNumberRows(table, command), 2];
            sql = ("select ID, " + column) + " FROM " + table + " ;";
            command.CommandText = sql;
            reader = command.ExecuteReader();
            row = 0;

            while (reader.Read())
            {
                j = 0;

                while (j < stor.GetLength(1))
                {
                    stor[row, j] = Convert.ToInt32(reader[j].ToString());
                    ++j;
                }
                
                ++row;
            }

            // The reader must be closed before InsertToDb runs statements on the same command.
            reader.Close();
            i = 0;

            while (i < stor.GetLength(0))
            {
                bit = this.Decode((uint)stor[i, 1]);
                // A failed insert returns before the commit, so the disposal below drops the rows
                // already written for this table and status type.
                if (this.InsertToDb2(params_type, status_type, stor[i, 0], ref bit, command) == -1)
                {
                    return -1;
                }
                ++i;
            }

            transaction.Commit();
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err("..\\inc\\StatusMaker.cpp", 0xce, "PasteTable2()", e.ToString());
            return -1;
        }
        finally
        {
            if (reader != null)
            {
                reader.Close();
            }

            if (command != null)
            {
                command.Dispose();
            }

            if (m_dbConnection != null)
            {
                m_dbConnection.Dispose();
            }
        }

        return 0;
    }

    /// <summary>
    /// count() yields a single row, and its value is kept; if no row were read, 0 would be
    /// returned. The table name is pasted into the SQL unquoted, so it must be a plain identifier.
    /// </summary>
    public int GetNumberRows(string table, SQLiteCommand command)
    {
        SQLiteDataReader reader;
        string sql = null;
        reader = null;
        int result = 0;
        sql = "select count() FROM " + table + " ;";
        command.CommandText = sql;
        reader = command.ExecuteReader();

        while (reader.Read())
        {
            result = Convert.ToInt32(reader[0].ToString());
        }

        reader.Close();
        return result;
    }

    /// <summary>
    /// Adds KODI_PUPCH and KODI_KSU to the table as TEXT columns with a default, using two ALTER
    /// statements in one command text. If a column already exists, the statement throws and -1 is
    /// returned.
    /// </summary>
    public int AddColumns(string table)
    {
        SQLiteConnection connection;
        SQLiteCommand command;
        string sql;
        string sqlText;
        sql = null;
        connection = null;
        command = null;
        SQLiteDataReader reader = null;
        sqlText = "";

        try
        {
            sql = "ALTER table " + table + " ADD column KODI_PUPCH TEXT DEFAULT 'Отсутствуют'; ALTER table " + table + " ADD column KODI_KSU TEXT DEFAULT 'Отсутствуют'; ";
            connection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", this.G_FilePath));
            connection.Open();
            command = new SQLiteCommand(sql, connection);
            reader = command.ExecuteReader();
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err("..\\inc\\StatusMaker.cpp", 0xf4, "AddColumns() sql=" + sqlText, e.ToString());
            return -1;
        }

        return 0;
    }

    public int FillTitles()
    {
        SQLiteDataReader reader;
        int i;
        SQLiteCommand m_dbCommand;
        string sql;
        SQLiteConnection m_dbConnection;
        m_dbCommand = null;
        m_dbConnection = null;

        // Each array gets 32 slots, one per bit of a code.
        this.PupchTitles = new string[0x20];
        this.KSUTitles = new string[0x20];

        sql = "SELECT d.title from status_dictionary as d where d.status_type = 0;";
        m_dbConnection = new SQLiteConnection("Data Source=" + this.G_FilePath + "; Version=3;");
        m_dbConnection.Open();
        m_dbCommand = new SQLiteCommand(sql, m_dbConnection);
        reader = m_dbCommand.ExecuteReader();
        // Titles are stored in the order the unordered query returns them, so slot i gets the i-th
        // row. More than 32 rows throws IndexOutOfRangeException. There is no catch here, so the
        // exception reaches FillKodi's handler. Fewer rows leave null slots.
        i = 0;

        while (reader.Read())
        {
            this.PupchTitles[i] = reader[0].ToString();
            ++i;
        }

        reader.Close();
        sql = "SELECT d.title from status_dictionary as d where d.status_type = 1";
        // The second query reuses the command and connection after the first reader has been
        // closed.
        m_dbCommand.CommandText = sql;
        reader = m_dbCommand.ExecuteReader();
        i = 0;

        while (reader.Read())
        {
            this.KSUTitles[i] = reader[0].ToString();
            ++i;
        }

        reader.Close();
        return 0;
    }

    /// <summary>
    /// Any status_type other than 0 uses the KSU titles. For bits {1, 3} and type 0 the result is
    /// PupchTitles[1] + ", " + PupchTitles[3] + ", ", trailing separator included. Empty bits give
    /// "", and a null title adds nothing to the string.
    /// </summary>
    public string GetKodi(int[] bits, int status_type)
    {
        string str;
        int i;
        int j;
        str = null;
        str = "";

        if (status_type == 0)
        {
            j = 0;

            while (j < bits.Length)
            {
                str += this.PupchTitles[bits[j]];
                str += ", ";
                ++j;
            }
        }
        else
        {
            i = 0;

            while (i < bits.Length)
            {
                str += this.KSUTitles[bits[i]];
                str += ", ";
                ++i;
            }
        }
        
        return str;
    }

    public int UpdateKodi(string table, string column, string kodi, int id, SQLiteCommand command)
    {
        string sql;
        sql = null;

        try
        {
            sql = "UPDATE " + table + " SET " + column + " = @kodi WHERE " + table + ".id=" + id + " ;";
            command.CommandText = sql;
            command.Parameters.Clear();
            command.Parameters.AddWithValue("@kodi", kodi);
            command.ExecuteNonQuery();
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err("..\\inc\\StatusMaker.cpp", 0x12f, "UpdateKodi()", e.ToString());
            return -1;
        }

        return 0;
    }

    public int FillKodi()
    {
        SQLiteCommand command;
        SQLiteConnection m_dbConnection = null;
        command = null;
        bool hasErhist;
        int result = 0;

        m_dbConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;", this.G_FilePath));
        command = new SQLiteCommand(m_dbConnection);
        m_dbConnection.Open();

        // This is the same erhist probe as in FillStatus; the connection closes before the
        // per-table steps, which open their own.
        command.CommandText = "select * from erhist";
        try
        {
            command.ExecuteNonQuery();
            hasErhist = true;
        }
        catch (Exception)
        {
            hasErhist = false;
        }
        m_dbConnection.Close();

        try
        {
            // The titles must be loaded before PasteKodi, because GetKodi indexes the title
            // arrays. InsertParamsService adds the KODI_PUPCH row that IfDecode looks for. As in
            // FillStatus, a failed step does not stop the others but makes the result -1.
            this.FillTitles();
            result |= this.InsertParamsService();
            result |= this.PasteKodi(0, 0, "params", "KOD_PUPCH", "KODI_PUPCH");
            result |= this.PasteKodi(0, 1, "params", "KOD_KSU", "KODI_KSU");

            if (hasErhist)
            {
                result |= this.PasteKodi(1, 0, "erhist", "KOD_PUPCH", "KODI_PUPCH");
                result |= this.PasteKodi(1, 1, "erhist", "KOD_KSU", "KODI_KSU");
            }
            return result;
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err("..\\inc\\StatusMaker.cpp", 0x153, "FillKodi()", e.ToString());
            return -1;
        }
    }

    /// <summary>
    /// Reads the rows the same way as PasteTable2, then writes each row's decoded title text into
    /// columnkodi by ID. For example, a row with ID 7 and KOD_KSU 5 decodes to bits {0, 2}, so
    /// KODI_KSU becomes KSUTitles[0] + ", " + KSUTitles[2] + ", ". FillTitles must have run before
    /// this.
    /// </summary>
    public int PasteKodi(int params_type, int status_type, string table, string column, string columnkodi)
    {
        int[,] stor;
        SQLiteCommand command;
        SQLiteConnection m_dbConnection = null;
        command = null;
        int i;
        int j;
        SQLiteDataReader reader;
        int row;
        SQLiteTransaction transaction = null;
        stor = null;
        int[] kod;
        string sql = null;
        reader = null;
        kod = null;

        try
        {
            m_dbConnection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", this.G_FilePath));
            m_dbConnection.Open();
            command = new SQLiteCommand(m_dbConnection);
            transaction = m_dbConnection.BeginTransaction();
            command.Transaction = transaction;
            stor = new int[this.GetNumberRows(table, command), 2];
            sql = ("select ID, " + column) + " FROM " + table + " ;";
            command.CommandText = sql;
            reader = command.ExecuteReader();
            row = 0;

            while (reader.Read())
            {
                j = 0;

                while (j < stor.GetLength(1))
                {
                    stor[row, j] = Convert.ToInt32(reader[j].ToString());
                    ++j;
                }
                
                ++row;
            }

            reader.Close();
            i = 0;

            while (i < stor.GetLength(0))
            {
                kod = this.Decode((uint)stor[i, 1]);
                if (this.UpdateKodi(table, columnkodi, this.GetKodi(kod, status_type), stor[i, 0], command) == -1)
                {
                    return -1;
                }
                ++i;
            }
            // The commit comes only after every row has been updated. A failed update returns
            // early, and the uncommitted transaction ends with the disposed connection.
            transaction.Commit();
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err("..\\inc\\StatusMaker.cpp", 0x17f, "PasteKodi()", e.ToString());
            return -1;
        }
        finally
        {
            if (reader != null)
            {
                reader.Close();
            }

            if (command != null)
            {
                command.Dispose();
            }

            if (m_dbConnection != null)
            {
                m_dbConnection.Dispose();
            }
        }

        return 0;
    }
    
    /// <summary>
    /// Inserts the marker row that IfDecode looks for. Each call inserts again unless
    /// params_service rejects duplicates, and a rejected insert returns -1.
    /// </summary>
    public int InsertParamsService()
    {
        SQLiteConnection connection;
        SQLiteCommand command;
        string sql;
        sql = null;
        connection = null;
        command = null;
        SQLiteDataReader reader = null;

        try
        {
            sql = "INSERT INTO params_service (Nicname, Title) VALUES ('KODI_PUPCH', 'Состояния ПУ-ПЧ');";
            connection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", this.G_FilePath));
            connection.Open();
            command = new SQLiteCommand(sql, connection);
            reader = command.ExecuteReader();
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err("..\\inc\\StatusMaker.cpp", 0x18e, "InsertParamsService()", e.ToString());
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Returns 1 if the KODI_PUPCH marker row exists, 0 if it does not, and -1 if the query fails,
    /// for example because params_service is missing.
    /// </summary>
    public int IfDecode()
    {
        int result;
        SQLiteConnection connection;
        SQLiteDataReader reader;
        SQLiteCommand command;
        string sql = null;
        connection = null;
        command = null;
        reader = null;

        try
        {
            sql = "SELECT Nicname FROM params_service WHERE Nicname = 'KODI_PUPCH';";
            connection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", this.G_FilePath));
            connection.Open();
            command = new SQLiteCommand(sql, connection);
            reader = command.ExecuteReader();
            result = reader.HasRows ? 1 : 0;
            return result;
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err("..\\inc\\StatusMaker.cpp", 0x19f, "IfDecode()", e.ToString());
            result = -1;
        }

        return result;
    }

    /// <summary>
    /// Returns 1 when status has at least one row, 0 when it has none, and -1 if the query fails.
    /// WHERE 1 matches every row.
    /// </summary>
    public int IfStatusEmpty()
    {
        SQLiteConnection connection;
        int result;
        SQLiteDataReader reader;
        SQLiteCommand command;
        string sql = null;
        connection = null;
        command = null;
        reader = null;

        try
        {
            sql = "SELECT * FROM status WHERE 1 ;";
            connection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", this.G_FilePath));
            connection.Open();
            command = new SQLiteCommand(sql, connection);
            reader = command.ExecuteReader();
            result = reader.HasRows ? 1 : 0;
            connection.Close();
            return result;
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err("..\\inc\\StatusMaker.cpp", 0x1b4, "IfStatusEmpty()", e.ToString());
            result = -1;
        }

        return result;
    }
}
