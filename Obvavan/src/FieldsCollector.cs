using System.Data.SQLite;
using System;

/// <summary>
/// Этот класс для сбора уникальных значений
/// определённых полей таблиц базы данных
/// </summary>
class FieldsCollector     {
    /// <summary>
    /// The class has no state to set up. Each ListOfUnique call opens or uses its own connection.
    /// </summary>
    public FieldsCollector() {
    }

    /// <summary>
    /// возвращает массив уникальных значений столбца
    /// </summary>
    public string[] ListOfUnique(SQLiteConnection connection, string tablename, string column) {
        // The result starts as one empty string and only grows after the first row, so an empty
        // column still returns an array holding one "" rather than an empty array.
        string[] result = null;
        result = new string[1];
        result[0] = "";
        uint i;
        SQLiteDataReader reader = null;
        SQLiteCommand command = null;

        string sql = null;
        command = null;
        reader = null;
        //формулируем запрос
        sql = "SELECT DISTINCT " + column + " FROM " + tablename;
        //создаём команду
        command = new SQLiteCommand(sql, connection);
        //выполняем команду
        reader = command.ExecuteReader();
        i = 0;
        // заполнение списка
        while (reader.Read()) {
            if (i > 0) {
                //Это чтобы не было пустого значения впереди
                Array.Resize(ref result, result.Length + 1);
            }
            result[i] = reader[0].ToString();
            i++;
        }

        reader.Close();

        return result;
    }



    /// <summary>
    /// Этот метод работает с БД, просто открывает её
    /// и читает из неё данные по запросу
    /// возвращает список
    /// </summary>
    public string[] ListOfUnique(string tablename, string column) {

        SQLiteConnection connection = null;
        // This overload always reads Test.his from the current working directory.
        connection = new SQLiteConnection("Data Source=" + ".\\Test.his" + "; Version=3;");

        connection.Open();


        string[] result = null;
        result = null;
        result = new string[1];
        result[0] = "";
        uint i;
        SQLiteDataReader reader = null;
        SQLiteCommand command = null;

        string sql = null;
        command = null;
        reader = null;
        //формулируем запрос
        sql = "SELECT DISTINCT " + column + " FROM " + tablename;
        //создаём команду
        command = new SQLiteCommand(sql, connection);
        try {
            //выполняем команду
            reader = command.ExecuteReader();
            i = 0;
            // заполнение списка
            while (reader.Read()) {
                if (i > 0) {
                    //Это чтобы не было пустого значения впереди
                    Array.Resize(ref result, result.Length + 1);
                }
                result[i] = reader[0].ToString();
                i++;
            }
        } finally {
            if (reader != null) reader.Close();
            connection.Close();
            connection.Dispose();
        }
        return result;
    }

    /// <summary>
    /// This is the same as the overload above, except that the caller names the database file.
    /// </summary>
    public string[] ListOfUnique(string database, string tablename, string column) {
        SQLiteConnection connection = null;
        connection = new SQLiteConnection("Data Source=" + database + "; Version=3;");

        connection.Open();
        string[] result = null;
        result = null;
        result = new string[1];
        result[0] = "";
        uint i;
        SQLiteDataReader reader = null;
        SQLiteCommand command = null;

        string sql = null;
        command = null;
        reader = null;
        //формулируем запрос
        sql = "SELECT DISTINCT " + column + " FROM " + tablename;
        //создаём команду
        command = new SQLiteCommand(sql, connection);
        try {
            //выполняем команду
            reader = command.ExecuteReader();
            i = 0;
            // заполнение списка
            while (reader.Read()) {
                if (i > 0) {
                    //Это чтобы не было пустого значения впереди
                    Array.Resize(ref result, result.Length + 1);
                }
                result[i] = reader[0].ToString();
                i++;
            }
        } finally {
            if (reader != null) reader.Close();
            connection.Close();
            connection.Dispose();
        }
        return result;
    }



    /// <summary>
    /// Уникальные данные
    /// целого типа
    /// при ошибке null
    /// Например: он применяется для сбора ID-триггеров, которых можно сбрасывать в параметры
    /// </summary>
    public int[] ListOfUniqueInt(SQLiteConnection connection, string tablename, string column) {
        SQLiteDataReader reader = null;

        uint i;
        int[] result = null;
        SQLiteCommand command = null;

        string sql = null;
        command = null;
        reader = null;
        try {
            Array.Resize(ref result, 0);
            //формулируем запрос
            sql = "SELECT DISTINCT " + column + " FROM " + tablename;
            //создаём команду
            command = new SQLiteCommand(sql, connection);
            //выполняем команду
            reader = command.ExecuteReader();
            i = 0;
            // заполнение списка
            while (reader.Read()) {

                // The array grows by one element per row, so its final length equals the number of
                // distinct values.
                Array.Resize(ref result, result.Length + 1);

                result[i] = Convert.ToInt32(reader[0].ToString());
                i++;
            }

            reader.Close();
            return result;
        } catch (Exception) {
            if (reader != null) reader.Close();
        }


        return null;

    }





    /// <summary>
    /// This field is not read by any method. Each method uses its own local result.
    /// </summary>
    private string[] result;
}
