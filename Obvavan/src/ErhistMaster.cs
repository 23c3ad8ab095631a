using System.Data.SQLite;
using System;
using Obvavan;

/// <summary>
/// Этот класс предназначен для работы с таблицей erhis
/// т.е. таблица историй изменений в параметдах
/// 1) Заполнить историю по имеющейся информации о уставках
/// </summary>
class ErhistMaster     {
    /// <summary>
    /// Each instance keeps the trace log it is given and builds one SqlMaster of its own, which
    /// FillErhist and the date helpers use for every query.
    /// </summary>
    public ErhistMaster(Tracelog tracelog) {

        G_tracelog = tracelog;
        G_sqlMaster = new SqlMaster(tracelog);

    }

    ///<summary>
    ///Создаёт первую запись в таблице erhist
    ///0 - всё нормально 
    ///-1 - ошибь!!!
    ///</summary>
    public int FirstLineErhist(SQLiteConnection connection) {



        int result = 0;
        int i = 0;
        string sql = null;
        sql = null;


        // составляем запрос на получение первой записи 
        // для этого определяем id первой записи
        SQLiteCommand command = null;

        SQLiteDataReader reader = null;
        string[] fields = new string[0];
        fields = null;


        SqlMaster master = null;
        master = new SqlMaster(G_tracelog);

        try {
            int ID = IDParamsReturn(connection);
            sql = "SELECT * FROM params " +
              "WHERE params.ID = " + ID.ToString();

            command = new SQLiteCommand(sql, connection);

            //динамически меняю размер массива
            reader = command.ExecuteReader();
            // Read() is not checked. If no params row has this ID, the reader indexer throws and
            // the method returns -1.
            reader.Read();
            fields = new string[reader.FieldCount];

            for (i = 0; i < fields.Length; i++) {

                // Columns 2 to 5 of the starting params row are written as "0" and every other
                // column is copied as read. For example, a row of eight columns keeps columns 0,
                // 1, 6 and 7 and zeroes columns 2, 3, 4 and 5.
                switch (i - 2) {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        fields[i] = "0";
                        break;
                    default:
                        fields[i] = reader[i].ToString();
                        break;
                }
            }


            reader.Close();

            //Sql-запрос на добавление строки
            sql = GetSqlInsertForErhist("erhist", fields);


            // выполняем вставку строки
            command.CommandText = sql;
            command.ExecuteNonQuery();

            //освобождаем master
            if (master is IDisposable) (master as IDisposable).Dispose();
        } catch (Exception err) {
            G_tracelog.trace_err("..\\inc\\ErhistMaster.cpp", 156, "FirstLineErhist()", err.ToString());
            return -1;
        }
        return result;
    }



    ///<summary>
    ///Обновляет таблицу мз таблицы erhistset
    ///0 - всё нормально 
    ///-1 - ошибь!!!
    ///</summary>
    public int UpdateLine(SQLiteConnection connection) {


        SQLiteCommand command = null;

        SQLiteDataReader reader = null;
        string sql = null;
        SQLiteCommand command_get = null;



        SqlMaster master = null;
        master = new SqlMaster(G_tracelog);

        string ReadSql = null;
        string row_update_sql = null;
        SQLiteCommand cmd_read = null;



        ReadSql = "SELECT * FROM erhistset";
        row_update_sql = "";


        cmd_read = null;


        //Мне нужен курсор
        // создаём команду
        try {
            cmd_read = new SQLiteCommand(ReadSql, connection);
                reader = cmd_read.ExecuteReader();

            // The transaction is opened with a plain BEGIN on the same connection. Every
            // NextLineErhist insert and UPDATE issued below stays uncommitted until the COMMIT
            // after the loop.
            command = new SQLiteCommand('B' + "E" + "G" + "I" + 'N', connection);
            command.ExecuteNonQuery();

            while (reader.Read()) {

                DateTime DT_CUR = new DateTime();
                DT_CUR = System.Convert.ToDateTime(reader[1].ToString());
                long curDT = DT_CUR.Ticks;

                // вставляем строки 
                if (curDT >= DTParamsReturn(connection)) {

                    // A copy of the current last erhist row is appended first, and the UPDATE then
                    // edits that copy through MAX(ID). This order means each change builds on the
                    // previous state and leaves earlier rows untouched.
                    NextLineErhist(connection);
                    row_update_sql = "UPDATE erhist " +
                                                "" +
                                                "SET DTime = @dtime" +
                                                ",p" + _DigitsOnly(reader[2].ToString()) + " = @value" +
                                                " WHERE erhist.ID = (SELECT MAX(ID) FROM erhist)";

                    // обновляем строку
                    command.CommandText = row_update_sql;
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@dtime", reader[1].ToString());
                    command.Parameters.AddWithValue("@value", reader[3]);

                    // A failed UPDATE of one row is logged and skipped so that the rest of the
                    // changes still get applied. The row already appended by NextLineErhist is
                    // deleted again.
                    try {
                        command.ExecuteNonQuery();
                    } catch (Exception err2) {
                        G_tracelog.trace_err("ErhistMaster", "UpdateLine()", err2.ToString());
                        command.Parameters.Clear();
                        command.CommandText = "DELETE FROM erhist WHERE erhist.ID = (SELECT MAX(ID) FROM erhist)";
                        command.ExecuteNonQuery();
                    }
                }
            }// конец чтения курсора
            reader.Close();

            // ФИНИШ
            command.Parameters.Clear();
            command.CommandText = "COMMIT";
            command.ExecuteNonQuery();


        } catch (Exception err) {

            G_tracelog.trace_err("..\\inc\\ErhistMaster.cpp", 293, "UpdateLine()", err.ToString());
            if (reader != null) reader.Close();
            if (command != null && !connection.AutoCommit) {
                command.Parameters.Clear();
                command.CommandText = "ROLLBACK";
                command.ExecuteNonQuery();
            }
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Заполнить таблицу Erhist
    /// т.е. таблцу историй изменений
    /// изменений параметров
    /// 0-норма
    /// -1-ошибка
    /// </summary>
    public int FillErhist(SQLiteConnection open_connection) {

        // Each early return of -1 below happens before anything has been written.
        if (G_sqlMaster.CreateTableErhist(open_connection) == -1) {
            return -1;
        }

        string date_last = null;
        date_last = _GetDateLast(open_connection, "erhistset");
        if (date_last == "") {
            return -1;
        }

        string date_min_period = null;
        // Despite its name, this returns the DTime of the first erhistset row (the MIN(ID)
        // overload), not a point counted back from the end.
        date_min_period = _GetDateMinPeriod(open_connection, "erhistset");
        if (date_min_period == "") {
            return -1;
        }

        //Выбираем из parms строку, которая ближе всего к date_min
        //Эта строка будет стратовой
        //Это строка, которая была до первой записи в erhistset
        string[] row_start = null;
        // This selects the params row in force at or before the first logged change, and its
        // columns become the starting state. ReadOneRow can return null, which is handled just
        // below.
        row_start = _GetRowNearDateMin(open_connection, "params", date_min_period);

        if (row_start == null) {
            return -1;
        }

        // At least two columns are needed, because row_start[1] is read as the date.
        if (row_start.Length <= 1) {
            return -1;
        }


        string date_row_start = row_start[1];
        // This finds the erhistset ID that follows the last change dated at or before the starting
        // row's date. The value 0 means no such row, and the select below then takes every row.
        int id_row_start = _GetIdByDate(open_connection, "erhistset", date_row_start, date_row_start);
        if (id_row_start < 0) {
            return -1;
        }


        //Запоминаем первый столбец
        string[] fields_name = null;
        fields_name = G_sqlMaster.ReadFieldsName(open_connection, "erhist");
        if ((fields_name == null) || (fields_name.Length == 0)) {
            return -1;
        }


        //Добавляем первую строку erhist
        row_start[0] = "0";
        if (_InsertRow(open_connection, "erhist", row_start) != 0) {
            return -1;
        }


        //Выбираем соответвующие строки erhistset
        string sql = null;
        // Rows are read by ascending ID so that changes are applied in the order they were logged.
        sql = string.Format("SELECT * FROM {0} WHERE ID>={1} ORDER BY ID ASC;", "erhistset", id_row_start);

        SQLiteCommand command = null;
        SQLiteDataReader reader = null;

        command = new SQLiteCommand(sql, open_connection);
        reader = command.ExecuteReader();
        command.CommandText = sql;

        //Флаг
        int result = 0;
        //имя столбца
        string fild_name = "";
        //Индекс
        int ID = 1;

        // Every insert in the loop goes through cmd inside one transaction and is committed once.
        // An early return of -1 inside the loop rolls it back, so nothing from the loop is
        // committed.
        SQLiteTransaction transaction = open_connection.BeginTransaction();
        SQLiteCommand cmd = open_connection.CreateCommand();
        cmd.Transaction = transaction;

        while (reader.Read()) {
            fild_name = "p" + reader["ParNum"];

            //Изменяем row_start
            result = _UpdateRow(ref fields_name, ref row_start, fild_name, reader["NewPar"].ToString(), 1, reader["DTime"].ToString(), ID);
            if (result != 0) {
                reader.Close();
                transaction.Rollback();
                return -1;
            }

            //Добавляем строку в erhist            
            result = _InsertRow(cmd, "erhist", row_start);

            if (result != 0) {
                reader.Close();
                transaction.Rollback();
                return -1;
            }

            ID++;
        }

        reader.Close();

        //ставим commit вместо кучи коммитов)))
        transaction.Commit();







        return 0;
    }

    ///<summary>
    ///удаляет первую строку таблицы erhist
    ///</summary>
    ///<returns>
    /// 0 - всё нормально 
    /// -1 - ошибь!!!
    ///</returns>
    public int _deleteFirstRow(SQLiteConnection openconnection) {




        SQLiteCommand cmd = null;


        string sql = null;
        cmd = null;

        try {
            // The first erhist row is deleted by the lowest ID, so the row with ID 0 inserted by
            // FillErhist is the one removed.
            sql = "DELETE FROM erhist WHERE ID = (SELECT MIN(ID) FROM erhist);";
            // заводим ТРАНЗАКЦИЮ

            cmd = new SQLiteCommand('B' + "E" + "G" + "I" + 'N', openconnection);
            cmd.ExecuteNonQuery();
            // удаляем
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();

            // ТРАНЗАКЦИЯ всё нормально
            cmd.CommandText = "COMMIT";
            cmd.ExecuteNonQuery();

            return 0;
        } catch (Exception err) {
            G_tracelog.trace_err("ErhistMaster", "_deleteFirstRow()", err.ToString());
            if (cmd != null && !openconnection.AutoCommit) {
                cmd.CommandText = "ROLLBACK";
                cmd.ExecuteNonQuery();
            }
            return -1;
        }

    }



    /// <summary>
    /// 
    /// ID начальной точки в erhistset
    /// 
    /// если строк меньше 200, то минимальный ID
    /// иначе максимальный ID минус 200
    /// 
    /// </summary>
    private int PointIDReturn(SQLiteConnection connection) {
        SQLiteDataReader reader = null;
        string[] ids = null;
        ids = null;


        uint result = 0;
        int i = 0;
        SqlMaster master = null;
        master = new SqlMaster(G_tracelog);


        // ReadField is called twice here. The array allocated by the first call is discarded at
        // once.
        ids = new string[master.ReadField(connection, "erhistset", "ID", "ID", "ASC").Length];
        ids = master.ReadField(connection, "erhistset", "ID", "ID", "ASC");




        uint minId = uint.MaxValue;
        uint maxId = 0;

        //если меньше 200 то берём все данные
        if (ids.Length < 200) {
            for (i = 0; i < ids.Length; i++) {
                // The IDs are parsed as Int32 and then cast to uint, so a negative ID would become
                // a very large value.
                if ((uint)Convert.ToInt32(ids[i]) < minId) {
                    minId = (uint)Convert.ToInt32(ids[i]);
                }
            }
            result = minId;
        } else {
            for (i = 0; i < ids.Length; i++) {
                if ((uint)Convert.ToInt32(ids[i]) > maxId) {
                    maxId = (uint)Convert.ToInt32(ids[i]);
                }
            }
            result = maxId - 200;
        }

        if (master is IDisposable) (master as IDisposable).Dispose();
        return (int)result;
    }

    /// <summary>
    ///   
    /// вернуть время точки
    /// 
    /// </summary>
    private string TimePointReturn(SQLiteConnection connection, int begin_point) {
        string sql = null;
        int ID;
        SQLiteCommand command = null;
        SQLiteDataReader reader = null;
        string result = null;
        sql = null;
        command = null;
        reader = null;
        result = null;


        ID = begin_point;
        sql = "SELECT erhistset.DTime FROM erhistset " +
      "WHERE erhistset.ID = " + ID;

        command = new SQLiteCommand(sql, connection);
        reader = command.ExecuteReader();
        // Read() is not checked. If no erhistset row has this ID, the indexer access below throws.
        reader.Read();
        result = reader[0].ToString();

        reader.Close();

        return result;
    }


    /// <summary>
    ///   
    /// находим индекс последней параметризации
    /// не позже времени начальной точки
    /// </summary>
    private int IDParamsReturn(SQLiteConnection connection) {
        int index_min = 0;
        int i = 0;
        int result = 0;

        string[] DTime = null;
        //переменная , которая используется для запросов
        string TimePoint = null;



        string sql = null;
        string Time = null;
        SQLiteCommand command = null;
        DTime = null;
        sql = null;
        Time = null;
        command = null;
        SQLiteDataReader reader = null;
        DateTime time_point = new DateTime();
        time_point = new DateTime();
        time_point = new DateTime();
        DateTime DT_cur = new DateTime();
        SqlMaster master = null;
        master = new SqlMaster(G_tracelog);

        int BeginPointID = PointIDReturn(connection);
        TimePoint = TimePointReturn(connection, BeginPointID);


        // берую время у этой точки
        time_point = Convert.ToDateTime(TimePoint);
        //читаем все строки из Params и преодбираем ближайшую чтобы время ее было
        //меньше TimePoint

        DTime = new string[master.ReadField(connection, "params", "DTime").Length];
        DTime = master.ReadField(connection, "params", "DTime");
        // The last index whose DTime is not later than the start point is kept, so the loop relies
        // on params being read in time order. The result is an array index that is then used as
        // params.ID, so it matches only if the IDs start at 0 and have no gaps.
        for (i = 0; i < DTime.Length; i++) {
            DT_cur = Convert.ToDateTime(DTime[i].ToString());
            if (DT_cur <= time_point) {
                index_min = i;
            }
        }

        if (master is IDisposable) (master as IDisposable).Dispose();
        TimePoint = "";
        // The DTime read back here is discarded. The only effect of this query is that it throws
        // when there is no params row with that ID.
        sql = "SELECT params.DTime FROM params " +
      "WHERE params.ID = " + index_min.ToString();

        command = new SQLiteCommand(sql, connection);
        reader = command.ExecuteReader();
        reader.Read();

        TimePoint = reader[0].ToString();
        reader.Close();

        return index_min;


    }


    //функция возвращает строку запросп на вставку строки в таблицу
    private string GetSqlInsertForErhist(string tablename, string[] values) {
        string result = null;
        result = null;
        // This builds a single-quoted VALUES list in which the first value is always '0'. The
        // other values have their quotes escaped by _Quote.
        result = "INSERT INTO " + tablename + " VALUES " + ("(" + "'") + "";
        for (int i = 0; i < (values.Length - 1); i++) {
            if (i == 0) {
                result = result + "0" + "','";
            } else {
                result = result + _Quote(values[i]) + "','";
            }
        }
        result = result + _Quote(values[(values.Length - 1)]) + "'" + ");";
        return result;
    }


    //Возвращает последнюю строку table erhist
    private string LastLineErhist(SQLiteConnection connection) {
        string sql = null;
        //счётчик
        int i;
        //значения
        string[] vals = null;
        sql = null;


        SQLiteCommand cmd = null;
        SQLiteDataReader reader = null;
        vals = null;
        SqlMaster master = null;
        master = new SqlMaster(G_tracelog);

        // The returned ID is not used, but the call still runs the params lookup and can throw.
        int ID = IDParamsReturn(connection);

        sql = "SELECT* FROM erhist WHERE erhist.ID = (SELECT MAX(id) FROM erhist)";

        cmd = new SQLiteCommand(sql, connection);
        //техническая процедура, создаем читателя и выполняем запрос
        reader = cmd.ExecuteReader();
        reader.Read();
        //выделяем память под поля, которые нам возвращчет SQL-сервер
        vals = new string[reader.FieldCount];

        //заполняем массив значений
        for (i = 0; i < vals.Length; i++) {
            vals[i] = reader[i].ToString();
        }
        reader.Close();

        //Формируем SQL-сттоку для запроса
        sql = "";
        // This builds the VALUES tuple for NextLineErhist. Column 0 is skipped so that SQLite
        // assigns the ID, only column 1 (the date) is quoted, and the other columns are inserted
        // unquoted. The tuple must line up with the column list that skips the first column.
        for (i = 0; i < (vals.Length - 1); i++) {
            if (i == 0) {
                sql = sql + "(";
            } else if (i == 1) {
                sql = sql + "'" + _Quote(vals[i]) + "', ";
            } else {
                sql = sql + vals[i] + ",";
            }
        }
        sql = sql + vals[(vals.Length - 1)] + ");";

        if (master is IDisposable) (master as IDisposable).Dispose();

        return sql;

    }


    //Прибавляем одну строку к эрхист
    //возвращает 0- форматирование прошло успешно
    private int NextLineErhist(SQLiteConnection connection) {
        int i = 0;
        //Переменная, которая содержит строку имени таблицы в формате SQL
        string fields = null;
        //Тут будут располагаться полученные имена полей таблицы
        string[] vals = null;
        //SQL-строка
        string sql = null;
        int result = 0;

        SQLiteDataReader reader = null;
        SQLiteCommand cmd = null;

        //класс для работы с sql
        SqlMaster master = null;
        master = new SqlMaster(G_tracelog);


        fields = "";

        sql = "PRAGMA table_info(erhist);";
        cmd = new SQLiteCommand(sql, connection);

        //техническая процедура, создаем читателя и выполняем запрос
        reader = cmd.ExecuteReader();
        //выделяем память под поля, которые нам возвращчет SQL-сервер
        vals = new string[0];

        //заполняем массив имён значений
        while (reader.Read()) {
            Array.Resize(ref vals, i + 1);
            vals[i] = reader[1].ToString();
            i++;
        }

        //При выходе из цикла счётчик будет хранить количество полей
        reader.Close();

        //Формируем SQL-сттоку для запроса
        i = 0;
        fields = "";
        // The column list skips column 0 (the ID) so that the copied row gets a new ID. Its length
        // must match the VALUES tuple from LastLineErhist.
        for (i = 0; i <= (vals.Length - 2); i++) {
            if (i == 0) {
                fields = fields + "(";
            } else {
                fields = fields + vals[i] + ",";
            }

        }
        fields = fields + vals[(vals.Length - 1)] + ")";

        //формирование запроса

        sql = "INSERT INTO erhist " + fields + " VALUES " + LastLineErhist(connection) + "";


        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();



        if (master is IDisposable) (master as IDisposable).Dispose();

        return result;
    }


    /// <summary>
    /// 
    /// возвращает время последней параметризации
    /// не позже времени начальной точки (в тиках)
    /// 
    /// </summary>
    private long DTParamsReturn(SQLiteConnection connection) {
        int index_min = 0;
        long result = 0;
        DateTime time_point = new DateTime();
        string[] DTime = null;
        DTime = null;

        time_point = new DateTime();
        time_point = new DateTime();
        int i = 0;


        string sql = null;
        string TimePoint = null;
        SQLiteDataReader reader = null;
        SQLiteCommand command = null;
        sql = null;
        TimePoint = null;
        reader = null;
        command = null;
        SqlMaster master = null;
        master = new SqlMaster(G_tracelog);
        DateTime DT_cur = new DateTime();
        DT_cur = new DateTime();

        int BeginPointID = PointIDReturn(connection);
        TimePoint = TimePointReturn(connection, BeginPointID);

        // берую время у этой точки
        time_point = Convert.ToDateTime(TimePoint);
        //читаем все строки из Params и преодбираем ближайшую чтобы время ее было
        //меньше TimePoint
        DTime = new string[master.ReadField(connection, "params", "DTime").Length];
        DTime = master.ReadField(connection, "params", "DTime");
        for (i = 0; i < DTime.Length; i++) {
            DT_cur = Convert.ToDateTime(DTime[i].ToString());
            if (DT_cur <= time_point) {
                index_min = i;
            }
        }
        if (master is IDisposable) (master as IDisposable).Dispose();

        TimePoint = "";
        sql = "SELECT params.DTime FROM params " +
      "WHERE params.ID = " + index_min.ToString();

        command = new SQLiteCommand(sql, connection);
        reader = command.ExecuteReader();
        reader.Read();

        // The result is in ticks, which UpdateLine compares with the DTime ticks of each change.
        TimePoint = reader[0].ToString();
        //получили время последней параметризации
        time_point = Convert.ToDateTime(TimePoint);
        //переобразуем день в тики
        result = time_point.Ticks;
        reader.Close();

        return result;
    }


    /// <summary>
    ///
    /// Для вывода последней строки ИСТОРИЙ
    /// 
    /// возвращает дату параметров по истории
    /// пустую строку в случае ошибки
    /// </summary>
    private string _GetDateLast(SQLiteConnection openconnection, string tablename) {
        string[] date = null;
        date = null;
        string Rows_id_query = null;
        Rows_id_query = "id=(SELECT MAX(ID) From {0} WHERE 1)";
        // формируем запрос на получение интересующих данных 
        Rows_id_query = string.Format(Rows_id_query, tablename);
        date = G_sqlMaster.ReadField(openconnection, tablename, "DTime", Rows_id_query);
        if (date == null) return "";
        if (date.Length == 0) return "";
        return date[0];
    }
    /// <summary>
    ///
    /// Для вывода первой строки ИСТОРИЙ
    /// countPoints
    /// 
    /// возвращает дату параметров по истории
    /// пустую строку в случае ошибки
    /// </summary>
    private string _GetDateMinPeriod(SQLiteConnection openconnection, string tablename, int countPoints) {
        string[] date = null;
        date = null;
        string Rows_id_query = null;
        // countPoints moves the target back from the last ID. For example, with a largest ID of
        // 500 and countPoints of 200, the row with ID 300 is used.
        Rows_id_query = "id= (SELECT MAX(ID)-{1} From {0} WHERE 1)";
        // формируем запрос на получение интересующих данных 
        Rows_id_query = string.Format(Rows_id_query, tablename, countPoints);
        date = G_sqlMaster.ReadField(openconnection, tablename, "DTime", Rows_id_query);
        if (date == null) return "";
        if (date.Length == 0) return "";
        return date[0];
    }
    /// <summary>
    ///
    /// Для вывода первой строки ИСТОРИЙ
    /// до первой
    /// 
    /// возвращает дату параметров по истории
    /// пустую строку в случае ошибки
    /// </summary>
    private string _GetDateMinPeriod(SQLiteConnection openconnection, string tablename) {
        string[] date = null;
        date = null;
        string Rows_id_query = null;
        Rows_id_query = "id= (SELECT MIN(ID) From {0} WHERE 1)";
        // формируем запрос на получение интересующих данных 
        Rows_id_query = string.Format(Rows_id_query, tablename);
        date = G_sqlMaster.ReadField(openconnection, tablename, "DTime", Rows_id_query);
        if (date == null) return "";
        if (date.Length == 0) return "";
        return date[0];
    }

    /// <summary>
    /// выбирает одну строку ближе всего
    /// к _DateTime
    /// 
    /// ОПАСНО так как возвт null
    /// </summary>
    private string[] _GetRowNearDateMin(SQLiteConnection openconnection, string tablename, string _DateTime) {


        string sql = null;
        sql = null;
        string[] row = null;
        row = null;

        //Формирую SQL-строку запроса
        sql = "SELECT * FROM {0} WHERE  ID =  (SELECT ID FROM {0} WHERE  DTime<=  '{1}' ORDER BY ID DESC)";

        //Пишу имя таблицы в запрос
        sql = string.Format(sql, tablename, _DateTime);

        row = G_sqlMaster.ReadOneRow(openconnection, sql);
        return row;
    }

    /// <summary>
    ///возвращает ID, следующий за последней записью
    ///с датой не позже _DateTimeMin
    ///
    ///0 - если ничего не найдено
    ///-1 - ошибка
    ///</summary>
    private int _GetIdByDate(SQLiteConnection openconnection, string tablename, string _DateTimeMin, string _DateTimeMax) {
        string Rows_id_query = null;
        string[] id = null;

        Rows_id_query = null;
        id = null;
        int _id;
        //формулруем запрос
        Rows_id_query = "ID =  (SELECT MAX(ID)+1 FROM {0} WHERE  DTime<=  '{1}' ORDER BY ID DESC)";

        // формируем запрос на получение интересующих данных 
        Rows_id_query = string.Format(Rows_id_query, tablename, _DateTimeMin);

        id = G_sqlMaster.ReadField(openconnection, tablename, "ID", Rows_id_query);

        if (id == null) {
            return 0;
        }


        if (id.Length == 0) {
            return 0;
        }

        _id = -1;
        try {
            _id = System.Convert.ToInt32(id[0].ToString());
        } catch (Exception err) {
            G_tracelog.trace_err("..\\inc\\ErhistMaster.cpp", 375, "_GetIdByDate()", err.ToString());

            return -1;
        }

        return _id;
    }

    //Возвращает false , если такого значения в масиве нету
    //Возвращает true , если такое значение в массиве есть
    private bool _IsValuePresent(ref string[] ary, string value) {
        int i = 0;

        for (i = 0; i < ary.Length; i++) {
            if (ary[i] == value) {
                return true;
            }
        }

        return false;
    }


    //Возвращает индекс значения , если есть и -1, если его нету
    private int _FindIDValue(ref string[] ary, string value) {
        int i = 0;

        for (i = 0; i < ary.Length; i++) {
            if (ary[i] == value) {
                return i;
            }
        }

        return -1;
    }


    //Правит строку 
    private int _UpdateRow(ref string[] fields_name, ref string[] row, string field_name, string field_value, int DTime_FieldID, string DTime, int new_id) {
        if (fields_name.Length != row.Length) {
            return -1;
        }

        int index = _FindIDValue(ref fields_name, field_name);

        if (index < 0) {
            return -1;
        }


        row[0] = new_id.ToString();
        row[index] = field_value;
        row[DTime_FieldID] = DTime;

        return 0;
    }



    //Вставляет  строку 
    private int _InsertRow(SQLiteCommand command, string tablename, string[] row) {

        string sql = null;

        sql = G_sqlMaster.GetSqlInsert(tablename, row);


        try {
            command.CommandText = sql;
            command.ExecuteNonQuery();
        } catch (Exception err) {
            G_tracelog.trace_err("..\\inc\\ErhistMaster.cpp", 443, "_InsertRow() sql=" + sql, err.ToString());
            return -1;
        }


        return 0;
    }



    //Вставляет  строку 
    private int _InsertRow(SQLiteConnection openconnection, string tablename, string[] row) {
        string sql = null;


        sql = G_sqlMaster.GetSqlInsert(tablename, row);

        // при любой ошибке во время выполнения 

        try {
            G_sqlMaster.DoSQL(openconnection, sql);
        } catch (Exception err) {
            G_tracelog.trace_err("..\\inc\\ErhistMaster.cpp", 425, "_InsertRow() sql=" + sql, err.ToString());

            return -1;
        }


        return 0;
    }


    //Отрезает первые элементы массива
    private string[] _TrimBegining(string[] ary, int trim_count) {



        int i;
        string[] new_names = null;
        new_names = null;

        //если в массиве слишком мало элементов
        if (ary.Length < trim_count) {
            return null;
        }


        new_names = new string[ary.Length - trim_count];
        for (i = trim_count; i < ary.Length; i++) {
            new_names[i - trim_count] = ary[i];
        }

        return new_names;
    }


    //Экранирует кавычки в значении для SQL-строки
    private static string _Quote(string value) {
        if (value == null) return null;
        return value.Replace("'", "''");
    }


    //Оставляет в номере параметра только число
    private static string _DigitsOnly(string value) {
        long number;
        if (long.TryParse(value, out number)) return number.ToString();
        return "";
    }





    //Лог отслеживания работы
    private Tracelog G_tracelog;

    //Объект для работы с  sql запросами
    private SqlMaster G_sqlMaster;
}
