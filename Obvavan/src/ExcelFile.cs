/*
 * Exports the contents of a SQLite database to an Excel workbook through Excel COM interop and
 * then offers to open the result. CreateFull drives the whole run. It opens a connection and calls
 * Create, which starts a hidden Excel instance with a single template sheet. The history,
 * settings, critical-history and bookmark builders each query the database, assemble a string[,]
 * grid and hand it to InsertSheet. SaveClose then writes an .xls file next to the database, and
 * MassageBox asks whether to open it. The Excel application and workbook live in fields shared by
 * every sheet-writing method, so Create must run first and SaveClose or Close must end the
 * session, and most failures are logged to the trace log and reported as -1 rather than thrown.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Obvavan;

/// <summary>
/// Holds one Excel session at a time: Create fills XL1 and Book, each sheet-writing call appends to
/// that Book, and SaveClose or Close ends it; calling Create again before closing simply overwrites
/// both references.
/// </summary>
internal class ExcelFile
{
    /// <summary>
    /// Excel application started by Create; VisibleApp and Close dereference it without any guard,
    /// so they need Create to have run first.
    /// </summary>
    _Application XL1;

    /// <summary>
    /// Workbook created by Create; InsertSheet appends sheets to it in call order and SaveClose
    /// writes it to disk.
    /// </summary>
    Microsoft.Office.Interop.Excel.Workbook Book;


    /// <summary>
    /// Most catch blocks in this class send their exception text here instead of rethrowing, and
    /// the caller only sees a -1 result.
    /// </summary>
    private Tracelog G_tracelog;///< переменная типа Tracelog


    /// <summary>
    /// Only stores the trace log; no Excel instance exists until Create is called.
    /// </summary>
    public ExcelFile(Tracelog tracelog)
    {
        G_tracelog = tracelog;
    }


    #region CreateExcelFile

    /// <summary>
    /// создает иксель файл
    /// </summary>
    /// <returns>0-успешное завершения записи в файл; -1 - неудачное завершение записи</returns>
    public int Create()
    {
        try
        {
            
            // Starts Excel, adds a new workbook and trims it to a single sheet renamed "1", which
            // InsertSheet later recognises and reuses as the first data sheet.
            XL1 = new ApplicationClass();
            object MissingValue = System.Reflection.Missing.Value;

            //workbook
            Book = XL1.Workbooks.Add(MissingValue);

            //sheet
            Sheets sheetcollection = Book.Worksheets;
            // Expects the new workbook to contain at least three sheets; with fewer, get_Item
            // throws and Create logs the error and returns -1.
            _Worksheet sheet1 = (_Worksheet)sheetcollection.get_Item(1);
            _Worksheet sheet2 = (_Worksheet)sheetcollection.get_Item(2);
            _Worksheet sheet3 = (_Worksheet)sheetcollection.get_Item(3);
            sheet2.Delete();
            sheet3.Delete();
            // The name "1" works as a marker: on its first call InsertSheet renames this sheet
            // instead of adding a new one, so the workbook has no leftover empty sheet.
            sheet1.Name = "1"; // создаем шаблонную страницу

        }
        catch (Exception e)
        {
            G_tracelog.trace_err("..\\inc\\ExcelFile.cpp", 28, "Create()", e.ToString());
            return -1;
        }

        return 0;

    }





    /// <summary>
    /// регулирует отображение рабочей области файла excel
    /// </summary>
    /// <param name="visible">управляет видимостью файла excel</param>
    public void VisibleApp(bool visible)
    {
        // Not wrapped in try; throws if Create has not set XL1.
        XL1.Visible = visible;
    }




    /// <summary>
    /// закрывает иксель файл и сохраняет его по указанному пути path
    /// </summary>
    /// <param name="path">путь сохраняения файла</param>
    /// <returns>0-успешное завершения записи в файл; -1 - неудачное завершение записи</returns>
    public int SaveClose(string path)
    {
        object MissingValue = null;

        try
        {

            // An existing file at the target path is removed first so SaveAs writes to a free
            // path; if the delete fails the error is swallowed and SaveAs is tried anyway, its own
            // failure then handled below.
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception) { }

            }
            MissingValue = System.Reflection.Missing.Value;
            try
            {
                // Only the path and the access mode are given; every other SaveAs argument is
                // Missing, so Excel uses its own default for each of them.
                Book.SaveAs(path, MissingValue, MissingValue, MissingValue, MissingValue, MissingValue, XlSaveAsAccessMode.xlNoChange, MissingValue, MissingValue, MissingValue, MissingValue, MissingValue);
            }
            catch (Exception e)
            {
                G_tracelog.trace_err("..\\inc\\ExcelFile.cpp", 82, "SaveClose()", e.ToString());
                // Even when SaveAs fails, the workbook is closed without saving and Excel is told
                // to quit, so the session ends on both the success and the failure path.
                Book.Close(false, MissingValue, MissingValue);
                XL1.Quit();
                return -1;
            }
            // After a successful SaveAs, passing false only discards changes made since the save;
            // the file just written stays as saved.
            Book.Close(false, MissingValue, MissingValue);
            XL1.Quit();
        }
        catch (Exception e)
        {
            // Reached when File.Exists, Close or Quit throw, or when Close or Quit inside the
            // inner catch throw.
            G_tracelog.trace_err("..\\inc\\ExcelFile.cpp", 82, "SaveClose()", e.ToString());
            return -1;
        }

        return 0;
    }




    /// <summary>
    /// закрывает иксель файл
    /// </summary>
    public void Close()
    {

        // Ends the session without saving anything; CreateFull uses it when an export fails after
        // the workbook already exists.
        object MissingValue = null;
        MissingValue = System.Reflection.Missing.Value;
        Book.Close(false, MissingValue, MissingValue);
        XL1.Quit();
    }



    /// <summary>
    /// создает книгу ексель с данными
    /// </summary>
    /// <param name="DBpath">путь к файлу базы данных</param>
    /// <returns>0-успешное завершения записи в файл; -1 - неудачное завершение записи</returns>
    public int CreateFull(string DBpath)
    {
        SQLiteConnection connection = null;
        SQLiteConnection connection_dictionary = null;

        string XLSname = null;

        try
        {
            // Both connections point at the same database file; only the first is opened here, and
            // connection_dictionary is handed to the builders, which pass it on to the dictionary
            // loader.
            connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", DBpath));///<параметры подключение к базе данных
            connection_dictionary = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", DBpath));

            connection.Open();

            // The results of Create and of the four builders are not checked, so a failed step
            // simply leaves its sheet out and the export continues; only a failed SaveClose makes
            // CreateFull return -1 early, apart from thrown exceptions.
            Create();///<создание Excel файла
            VisibleApp(false);//скрывает Excel

            // The order of these calls is the order of sheets in the workbook, because InsertSheet
            // always appends after the last sheet; the first sheet actually written takes over the
            // template sheet "1".
            CreateHistory(connection, connection_dictionary);///<Функция для записи в Excel истори состояний параметров
            CreateSettings(connection, connection_dictionary);///<Функция для записи в Excel уставок
            CreateErhist(connection, connection_dictionary);///<Функция для записи в Excel критической истории
            CreateBookmarks(connection, connection_dictionary);///<Функция для записи в Excel закладок

            connection.Close();
            connection_dictionary.Close();

            // Only the extension changes, e.g. data\log.db becomes data\log.xls in the same
            // folder.
            XLSname = Path.ChangeExtension(DBpath, ".xls");

            // SaveClose also closes the workbook and quits Excel, so after this line Book must not
            // be used for further sheets.
            if (SaveClose(XLSname) != 0) return -1;//сохраняет и закрывает Excel

            // The prompt appears only after a successful save; answering No leaves the file on
            // disk without opening it.
            MassageBox(XLSname);//информация о проделанной работе

        }
        catch (Exception e)
        {
            G_tracelog.trace_err("..\\inc\\ExcelFile.cpp", 125, "CreateFull()", e.ToString());
            // Book is non-null once Create has succeeded, so the hidden Excel session is closed
            // here; if the workbook was never created there is nothing to close.
            if (Book != null) Close();
            return -1;
        }
        finally
        {
            // Dispose runs on success and on failure alike, including the early return after a
            // failed save.
            if (connection != null) { connection.Dispose(); }
            if (connection_dictionary != null) { connection_dictionary.Dispose(); }
        }

        return 0;
    }



    /// <summary>
    /// создает значение ячейки в Excel
    /// </summary>
    /// <param name="nameSheet">название вкладки Excel</param>
    /// <param name="table">таблица данных</param>
    /// <returns>0-успешное завершения записи в файл; -1 - неудачное завершение записи</returns>
    public int InsertSheet(string nameSheet, string[,] table)///<Функция для создания нового листа и записи 2-мерной таблицы на этот лист 
    {
        _Worksheet sheet = null;
        object MissingValue = null;
        try
        {

            // Excel limits sheet names to 31 characters, so longer names are cut; e.g. a
            // 40-character title keeps only its first 31 characters.
            if (nameSheet.Length > 31)
            {
                nameSheet = nameSheet.Remove(31);
            }
            // Colons are not allowed in sheet names, so each one becomes a dot, e.g. "Time 12:30"
            // becomes "Time 12.30".
            nameSheet = nameSheet.Replace(':', '.');
            MissingValue = System.Reflection.Missing.Value;
            // Looks at the last sheet; right after Create this is the template named "1".
            sheet = (_Worksheet)Book.Sheets[Book.Sheets.Count];
    
            // The template is reused exactly once; every later call appends a new worksheet after
            // the current last one, which keeps sheets in call order. A name already used by
            // another sheet makes the assignment throw, so -1 is returned and the added sheet
            // keeps Excel's default name.
            if (sheet.Name == "1")
            {
                sheet.Name = nameSheet;
            }
            else
            {
                Book.Sheets.Add(MissingValue, Book.Sheets[Book.Sheets.Count], 1, XlSheetType.xlWorksheet);
                sheet = (_Worksheet)Book.Sheets[Book.Sheets.Count];
                sheet.Name = nameSheet;
            }


            // Writes the whole grid in one COM call: the range at A1 is resized to the rows and
            // columns of table, so e.g. a 12 × 5 array fills A1:E12.
            sheet.get_Range("A1", MissingValue).get_Resize(table.GetLength(0), table.GetLength(1)).Value2 = table;
            // Widens every column of the sheet to fit the text just written.
            sheet.Columns.AutoFit();
        }
        catch (Exception e)
        {
            G_tracelog.trace_err("..\\inc\\ExcelFile.cpp", 54, "InsertSheet()", e.ToString());
            return -1;
        }

        return 0;
    }


    /// <summary>
    /// заполняет лист истории параметров Excel
    /// </summary>
    /// <param name="connection">переменная типа SQLiteConnection</param>
    /// <param name="connectdic">переменная типа SQLiteConnection</param>
    /// <returns>0-успешное завершения записи в файл; -1 - неудачное завершение записи</returns>	
    public int CreateHistory(SQLiteConnection connection, SQLiteConnection connectdic)//<Функция для записи в Excel истори состояний параметров
    {

        
        int count = 0;

        string sqllite;//переменная для запроса  в базу даных

        SQLiteDataReader reader;

        string[] Fields = null;///< имена полей
        string[] UnitFields = null;
        string[] NameFields = null;///<Название полей 

        int i, j;
        string[,] sheet;
        string[] IDDic = null;
        BigDictionary paramsdic_date = null;
        int rowsCount;         

        try
        {
            paramsdic_date = new BigDictionary();

            // Loads the dictionaries through connectdic; the result code is not inspected, and
            // PrtRowByID below reads titles and units from this object by dictionary id.
            int creatOk = paramsdic_date.LoadData(connectdic, "settings_dictionary", "params_dictionary", "events_dictionary");
            rowsCount = (int)paramsdic_date.CountRows((uint)DictList.dictList_T.type_params);

            SqlMaster databaseCommands = new SqlMaster(G_tracelog);

            // Column list = the service columns from params_service.Nicname followed by one
            // "p<id>" column per grid_params entry. Example: Nicname [ID, DTime, ID_Events] and
            // id_dictionary ["5","7"] give [ID, DTime, ID_Events, p5, p7]. Fields[0] is used
            // later, so at least one name must come back here.
            Fields = databaseCommands.ReadField(connection, "params_service", "Nicname");//Находит имена полей в таблице params_service
            int serviceCount = Fields.Length;

            IDDic = databaseCommands.ReadField(connection, "grid_params", "id_dictionary");//Находит идентификаторы в таблице grid_params

            int alen = IDDic.Length;
            for (int n = 0; n < alen; n++)
            {
                Array.Resize(ref Fields, Fields.Length + 1);
                Fields[Fields.Length - 1] = "p" + IDDic[n];

            }


            // Headers are paired with Fields by position: service titles from params_service.Title
            // come first, then one dictionary title per IDDic entry, so header j is expected to
            // describe column j.
            NameFields = databaseCommands.ReadField(connection, "params_service", "Title");//Находит имена полей в таблице params_service
            for (int n = 0; n < alen; n++)
            {
                Array.Resize(ref NameFields, NameFields.Length + 1);
                // IDDic values are parsed with Convert.ToInt32, so a non-numeric id throws and the
                // method returns -1.
                NameFields[NameFields.Length - 1] = paramsdic_date.PrtRowByID((uint)DictList.dictList_T.type_params, (uint)System.Convert.ToInt32(IDDic[n])).Title;

            }



            Array.Resize(ref UnitFields, serviceCount);///< Массив единиц измерения полей в БД 
            for (int n = 0; n < alen; n++)
            {
                Array.Resize(ref UnitFields, UnitFields.Length + 1);
                UnitFields[UnitFields.Length - 1] = paramsdic_date.PrtRowByID((uint)DictList.dictList_T.type_params, (uint)System.Convert.ToInt32(IDDic[n])).Units;

            }



            // COUNT(*) sizes the grid before the data query runs; the loop keeps the last value
            // read, and count stays 0 if no row comes back.
            sqllite = "SELECT COUNT(*) FROM params";//главный запрос списка параметров



            SQLiteCommand command1 = new SQLiteCommand(sqllite, connection);
            reader = command1.ExecuteReader();

            while (reader.Read())
            {
                count = System.Convert.ToInt32((reader[0]).ToString());
            }
            reader.Close();


            int strLength = Fields.Length;
            // For the example above this builds "SELECT p.ID , p.DTime , p.ID_Events , p.p5 ,
            // p.p7".
            sqllite = "SELECT " + "p." + Fields[0];

            for (i = 1; i < strLength; i++)
            {
                String param = Fields[i];

                sqllite = sqllite + " , p." + param;
            }

            // Event and protection ids are replaced by their titles through text replacement, and
            // the FROM and WHERE clauses below supply aliases e and d; rows whose ids have no
            // match in either dictionary drop out of the inner join.
            sqllite = sqllite.Replace("p.ID_Events", "e.Title");
            sqllite = sqllite.Replace("p.ID_Defenses", "d.Title");
            sqllite = sqllite + " FROM params as p, events_dictionary as e, defenses_dictionary as d Where p.ID_Events = e.ID and p.ID_Defenses = d.id";


            SQLiteCommand command = new SQLiteCommand(sqllite, connection);
            reader = command.ExecuteReader();


            // Row 0 holds headers, row 1 stays empty and data starts at row 2, hence count + 2
            // rows; e.g. 100 history rows and 5 columns give a 102 × 5 grid. If the join returns
            // fewer rows than COUNT, the tail rows stay empty; if it returned more, writing past
            // the array would throw and the method would return -1.
            sheet = new string[count + 2, strLength];

            for (j = 0; j < strLength; j++)
            {
                sheet[0, j] = NameFields[j];
            }

            int linecount = 0;
            while (reader.Read())
            {
                int k = reader.FieldCount;

                for (i = 0; i < sheet.GetLength(1); i++)
                {

                    // Reads exactly as many columns as the grid has, which matches the selected
                    // column list one to one; DBNull values become empty strings through ToString.
                    sheet[linecount + 2, i] = (reader[i]).ToString();
                }
                linecount++;
            }
            reader.Close();

            // The InsertSheet result is not checked, so this method still returns 0 when the sheet
            // could not be written.
            InsertSheet("История параметров", sheet);
        }
        catch (Exception e)
        {
            G_tracelog.trace_err("..\\inc\\ExcelFile.cpp", 212, "CreateHistory()", e.ToString());
            return -1;
        }


        return 0;
    }

    /// <summary>
    /// заполняет лист критической истории параметров Excel
    /// </summary>
    /// <param name="connection">переменная типа SQLiteConnection</param>
    /// <param name="connectdic">переменная типа SQLiteConnection</param>
    /// <returns>0-успешное завершения записи в файл; -1 - неудачное завершение записи</returns>
    public int CreateErhist(SQLiteConnection connection, SQLiteConnection connectdic)//<Функция для записи в Excel критической истории
    {

        
        int count = 0;//общее количество записей в БД

        string sqllite;//переменная для запроса  в базу даных

        SQLiteDataReader reader;

        string[] Fields = null;//имена полей
        string[] UnitFields = null;//единицы измерения полей 
        string[] NameFields = null;//Название полей 

        int i, j;
        string[,] sheet;
        string[] IDDic = null;
        BigDictionary paramsdic_date = null;
        int rowsCount;          

        try
        {
            // Same procedure as CreateHistory, but the rows come from erhist; the column layout is
            // still taken from params_service and grid_params, so the query expects erhist to
            // contain every column named there.
            paramsdic_date = new BigDictionary();

            int creatOk = paramsdic_date.LoadData(connectdic, "settings_dictionary", "params_dictionary", "events_dictionary");
            rowsCount = (int)paramsdic_date.CountRows((uint)DictList.dictList_T.type_params);

            SqlMaster databaseCommands = new SqlMaster(G_tracelog);

            Fields = databaseCommands.ReadField(connection, "params_service", "Nicname");//Находит имена полей в таблице params_service
            int serviceCount = Fields.Length;

            IDDic = databaseCommands.ReadField(connection, "grid_params", "id_dictionary");//Находит идентификаторы в таблице grid_params

            int alen = IDDic.Length;
            for (int n = 0; n < alen; n++)
            {
                Array.Resize(ref Fields, Fields.Length + 1);
                Fields[Fields.Length - 1] = "p" + IDDic[n];

            }


            NameFields = databaseCommands.ReadField(connection, "params_service", "Title");//Находит имена полей в таблице params_service
            for (int n = 0; n < alen; n++)
            {
                Array.Resize(ref NameFields, NameFields.Length + 1);
                NameFields[NameFields.Length - 1] = paramsdic_date.PrtRowByID((uint)DictList.dictList_T.type_params, (uint)System.Convert.ToInt32(IDDic[n])).Title;

            }



            Array.Resize(ref UnitFields, serviceCount);///< Массив единиц измерения полей в БД 
            for (int n = 0; n < alen; n++)
            {
                Array.Resize(ref UnitFields, UnitFields.Length + 1);
                UnitFields[UnitFields.Length - 1] = paramsdic_date.PrtRowByID((uint)DictList.dictList_T.type_params, (uint)System.Convert.ToInt32(IDDic[n])).Units;

            }



            // Counts erhist rows, not params rows, to size this grid.
            sqllite = "SELECT COUNT(*) FROM erhist";//главный запрос списка параметров



            SQLiteCommand command1 = new SQLiteCommand(sqllite, connection);
            reader = command1.ExecuteReader();

            while (reader.Read())
            {
                count = System.Convert.ToInt32((reader[0]).ToString());
            }
            reader.Close();


            int strLength = Fields.Length;
            sqllite = "SELECT " + "p." + Fields[0];

            for (i = 1; i < strLength; i++)
            {
                String param = Fields[i];

                sqllite = sqllite + " , p." + param;
            }

            sqllite = sqllite.Replace("p.ID_Events", "e.Title");
            sqllite = sqllite.Replace("p.ID_Defenses", "d.Title");
            // Same joins as the history sheet: event and protection ids are shown as dictionary
            // titles, and rows without matching dictionary entries are left out.
            sqllite = sqllite + " FROM erhist as p, events_dictionary as e, defenses_dictionary as d Where p.ID_Events = e.ID and p.ID_Defenses = d.id";


            SQLiteCommand command = new SQLiteCommand(sqllite, connection);
            reader = command.ExecuteReader();


            // Same layout as the history sheet: headers in row 0, empty row 1, data from row 2.
            sheet = new string[count + 2, strLength];

            for (j = 0; j < strLength; j++)
            {
                sheet[0, j] = NameFields[j];
            }

            int linecount = 0;
            while (reader.Read())
            {
                int k = reader.FieldCount;

                for (i = 0; i < sheet.GetLength(1); i++)
                {

                    sheet[linecount + 2, i] = (reader[i]).ToString();
                }
                linecount++;
            }
            reader.Close();

            // This title has more than 31 characters, so InsertSheet truncates it to its first 31
            // characters before naming the sheet.
            InsertSheet("Критическая история параметров", sheet);
        }
        catch (Exception e)
        {
            G_tracelog.trace_err("..\\inc\\ExcelFile.cpp", 697, "CreateErhist()", e.ToString());
            return -1;
        }


        return 0;
    }

    /// <summary>
    /// заполняет лист истории уставок Excel
    /// </summary>
    /// <param name="connection">переменная типа SQLiteConnection</param>
    /// <param name="connectdic">переменная типа SQLiteConnection</param>
    /// <returns>0-успешное завершения записи в файл; -1 - неудачное завершение записи</returns>
    public int CreateSettings(SQLiteConnection connection, SQLiteConnection connectdic)//<Функция для записи в Excel уставок
    {

        
        int count = 0;

        string sqllite;//переменная для запроса  в базу даных

        SQLiteDataReader reader;

        string[] Fields = null;///< имена полей
        string[] UnitFields = null;
        string[] NameFields = null;///<Название полей 

        int i, j;
        string[,] sheet;
        string[] IDDic = null;
        BigDictionary setdic = null;
        int rowsCount;         

        try
        {
            setdic = new BigDictionary();

            int creatOk = setdic.LoadData(connectdic, "settings_dictionary", "params_dictionary", "events_dictionary");
            rowsCount = (int)setdic.CountRows((uint)DictList.dictList_T.type_params);

            SqlMaster databaseCommands = new SqlMaster(G_tracelog);

            // Columns come from settings_service and grid_settings, with the same service-first,
            // then "p<id>" layout as in CreateHistory.
            Fields = databaseCommands.ReadField(connection, "settings_service", "Nicname");//Находит имена полей в таблице settings_service
            int serviceCount = Fields.Length;

            IDDic = databaseCommands.ReadField(connection, "grid_settings", "id_dictionary");//Находит идентификаторы в таблице grid_settings

            int alen = IDDic.Length;
            for (int n = 0; n < alen; n++)
            {
                Array.Resize(ref Fields, Fields.Length + 1);
                Fields[Fields.Length - 1] = "p" + IDDic[n];

            }


            NameFields = databaseCommands.ReadField(connection, "settings_service", "Title");//Находит имена полей в таблице settings_service
            for (int n = 0; n < alen; n++)
            {
                Array.Resize(ref NameFields, NameFields.Length + 1);
                // Titles and units of the grid columns are looked up under type_settings in the
                // loaded dictionary.
                NameFields[NameFields.Length - 1] = setdic.PrtRowByID((uint)DictList.dictList_T.type_settings, (uint)System.Convert.ToInt32(IDDic[n])).Title;

            }

            // Fixed headers for columns 2 and 3 replace the titles read above; at least four
            // titles must exist, otherwise the index throws and the method returns -1.
            NameFields[2] = "Дата и время";
            NameFields[3] = "Наименование уставки";

            Array.Resize(ref UnitFields, serviceCount);///< Массив единиц измерения полей в БД 
            for (int n = 0; n < alen; n++)
            {
                Array.Resize(ref UnitFields, UnitFields.Length + 1);
                UnitFields[UnitFields.Length - 1] = setdic.PrtRowByID((uint)DictList.dictList_T.type_settings, (uint)System.Convert.ToInt32(IDDic[n])).Units;

            }



            sqllite = "SELECT COUNT(*) FROM settings";//главный запрос списка параметров



            SQLiteCommand command1 = new SQLiteCommand(sqllite, connection);
            reader = command1.ExecuteReader();

            while (reader.Read())
            {
                count = System.Convert.ToInt32((reader[0]).ToString());
            }
            reader.Close();


            int strLength = Fields.Length;
            // Alias s stands for the settings table, e.g. Fields [ID, Value, ...] give "SELECT
            // s.ID , s.Value , ...".
            sqllite = "SELECT " + "s." + Fields[0];

            for (i = 1; i < strLength; i++)
            {
                String param = Fields[i];

                sqllite = sqllite + " , s." + param;
            }

            // The settings-dictionary id column is shown as the setting's title, and the
            // User_right column is replaced by DTime from params, matched on s.id = p.id.
            sqllite = sqllite.Replace("s.Id_settings_dic", "d.Title");

            sqllite = sqllite.Replace("s.User_right", "p.DTime");

            // settings_dictionary is LEFT OUTER JOINed, so a setting with no dictionary entry
            // still appears with an empty title; the WHERE clause keeps only settings whose id
            // also exists in params.
            sqllite = sqllite + " FROM settings AS s, params as p LEFT " +
               " OUTER JOIN settings_dictionary AS d ON " +
               " (s.Id_settings_dic =d.id)" +
          " WHERE s.id = p.id ;";
            SQLiteCommand command = new SQLiteCommand(sqllite, connection);
            reader = command.ExecuteReader();


            // Same layout as the history sheet, sized by COUNT(*) of settings: headers in row 0,
            // empty row 1, data from row 2.
            sheet = new string[count + 2, strLength];

            for (j = 0; j < strLength; j++)
            {
                sheet[0, j] = NameFields[j];
            }

            int linecount = 0;
            while (reader.Read())
            {
                int k = reader.FieldCount;

                for (i = 0; i < sheet.GetLength(1); i++)
                {

                    sheet[linecount + 2, i] = (reader[i]).ToString();
                }
                linecount++;
            }
            reader.Close();

            InsertSheet("История уставок", sheet);
        }
        catch (Exception e)
        {
            G_tracelog.trace_err("..\\inc\\ExcelFile.cpp", 297, "CreateSettings()", e.ToString());
            return -1;
        }


        return 0;
    }


    /// <summary>
    /// заполняет данными листы закладки
    /// </summary>
    /// <param name="connection">переменная типа SQLiteConnection</param>
    /// <param name="connectdic">переменная типа SQLiteConnection</param>
    /// <returns>0-успешное завершения записи в файл; -1 - неудачное завершение записи</returns>
    public int CreateBookmarks(SQLiteConnection connection, SQLiteConnection connectdic)///<Функция для записи в Excel закладок
    {
        int arrayId;

        string[] nameListsBookmarks = null;

        FieldsCollector dataSource;

        int[] idListsBookmarks = null;

        // The reads before the loop sit outside any try, so their exceptions propagate to the
        // catch in CreateFull.
        SqlMaster databaseCommands = new SqlMaster(G_tracelog);

        dataSource = new FieldsCollector();
        // Distinct group ids found in bookmarks; each id produces one sheet.
        idListsBookmarks = dataSource.ListOfUniqueInt(connection, "bookmarks", "id_bm_group");

        // Titles of all bookmark lists in read order; the loop below indexes this array by group
        // id, so group n takes the n-th title read, counting from zero.
        nameListsBookmarks = databaseCommands.ReadField(connection, "bookmarks_list", "Title");



        // Replaces each character Excel forbids in sheet names (: \ / ? * [ ]) with a space, e.g.
        // "A/B:C" becomes "A B C".
        for (int i = 0; i < nameListsBookmarks.Length; i++)
        {
            nameListsBookmarks[i] = nameListsBookmarks[i].Replace(':', ' ');
            nameListsBookmarks[i] = nameListsBookmarks[i].Replace('\\', ' ');
            nameListsBookmarks[i] = nameListsBookmarks[i].Replace('/', ' ');
            nameListsBookmarks[i] = nameListsBookmarks[i].Replace('?', ' ');
            nameListsBookmarks[i] = nameListsBookmarks[i].Replace('*', ' ');
            nameListsBookmarks[i] = nameListsBookmarks[i].Replace('[', ' ');
            nameListsBookmarks[i] = nameListsBookmarks[i].Replace(']', ' ');
        }


        for (arrayId = 0; arrayId < idListsBookmarks.Length; arrayId++)
        {
            // The try sits inside the loop: the first failing group logs the error and returns -1,
            // later groups are not written, and sheets already added stay in the workbook.
            try
            {

            string[,] arrayParams = CreateParams(connection, idListsBookmarks[arrayId]);
            string[,] arrayUstav = CreateUstav(connection, idListsBookmarks[arrayId]);

            // Three columns; rows = settings block + parameter block + 5 fixed rows. Example: 2
            // parameters (3-row block) and 1 setting (2-row block) give 10 rows: 0 header, 1
            // blank, 2 list title, 3–5 parameters, 6–7 settings, 8 empty, 9 the date.
            string[,] excelSheet = new string[arrayUstav.GetLength(0) + 5 + arrayParams.GetLength(0), 3];
            excelSheet[0, 0] = "Наименование";
            excelSheet[0, 1] = "Значение";
            excelSheet[1, 0] = "";
            excelSheet[1, 1] = "";
            // The group id is used directly as the index into nameListsBookmarks; an id at or past
            // the number of titles throws and ends the bookmark export with -1.
            excelSheet[2, 0] = nameListsBookmarks[idListsBookmarks[arrayId]];

            for (int i = 0; i < arrayParams.GetLength(0); i++)
            {
                for (int j = 0; j < arrayParams.GetLength(1); j++)
                {
                    // The parameter block starts at row 3, right after the list title row.
                    excelSheet[i + 3, j] = arrayParams[i, j];
                }

            }
            for (int i = 0; i < arrayUstav.GetLength(0); i++)
            {
                for (int j = 0; j < arrayUstav.GetLength(1); j++)
                {
                    // The settings block follows immediately after the parameter block.
                    excelSheet[i + arrayParams.GetLength(0) + 3, j] = arrayUstav[i, j];
                }

            }
             
                // The last row always carries the timestamp of the newest params row; the row
                // before it stays empty.
                excelSheet[excelSheet.GetLength(0) - 1, 0] = "По состоянию на:";
                excelSheet[excelSheet.GetLength(0) - 1, 1] = GetLastDate(connection);

            // The sheet name is the cleaned title, still truncated to 31 characters by
            // InsertSheet, whose result is not checked here.
            InsertSheet(nameListsBookmarks[idListsBookmarks[arrayId]], excelSheet);/// Запись листа параметров закладок на Excel
        }
        catch (Exception e)
        {
            G_tracelog.trace_err("..\\inc\\ExcelFile.cpp", 427, "CreateBookmarks()", e.ToString());
            return -1;
        }

        }

        return 0;
    }


    /// <summary>
    /// Дополняет листы закладок параметрами
    /// </summary>
    /// <param name="connection">переменная типа SQLiteConnection</param>
    /// <param name="id">значение id закладки</param>
    /// <returns>Параметры закладки записанные в двумерный массив строк</returns>
    public string[,] CreateParams(SQLiteConnection connection, int id)
    {
        SQLiteDataReader reader;
        string[] param = null;
        int i, j;
        string paramLine;
        int k = 0;

        string[,] excelSheet;

        string[] paramNames = null;///<массив названий параметров
        string[] paramUnits = null;///<массив единиц измерения параметров

        string sqlliteBookmarksParams = null;

        SQLiteCommand CommandparamUnits,
            CommandparamNames;

        SQLiteCommand commandnotime = null;


        // bookmarks.dic = 1 selects the parameter entries of group id; their dictionary ids become
        // params column names of the form "p<id>".
        sqlliteBookmarksParams =   "select params_dictionary.ID from bookmarks,params_dictionary where bookmarks.id_bm_group = @id" +
                                   " AND bookmarks.dic = 1 AND bookmarks.id_dictionary =  params_dictionary.id;";
                commandnotime = new SQLiteCommand(sqlliteBookmarksParams, connection);
        commandnotime.Parameters.AddWithValue("@id", id);
        reader = commandnotime.ExecuteReader();

        k = 0;
        Array.Resize(ref param, 0);
        while (reader.Read())
        {
            Array.Resize(ref param, param.Length + 1);
            param[k] = "p" + (reader[0].ToString());
            k++;
        }
        reader.Close();

        // Titles use the same filter and join, and are paired with the ids purely by position.
        sqlliteBookmarksParams = "select params_dictionary.title from bookmarks,params_dictionary where bookmarks.id_bm_group = @id" +
                                 " AND bookmarks.dic = 1 AND bookmarks.id_dictionary =  params_dictionary.id;";

        CommandparamNames = new SQLiteCommand(sqlliteBookmarksParams, connection);
        CommandparamNames.Parameters.AddWithValue("@id", id);

        reader = CommandparamNames.ExecuteReader();

        k = 0;
        Array.Resize(ref paramNames, 0);
        while (reader.Read())
        {
            Array.Resize(ref paramNames, paramNames.Length + 1);
            paramNames[k] = (reader[0].ToString());
            k++;
        }
        reader.Close();

        ///запрос на получения параметров параметров
        paramLine = "";



        // Example: param [p5, p7] gives paramLine "p5,p7"; with no parameters it stays empty and
        // the query loop below does not run.
        for (i = 0; i < param.Length; i++)
        {
            if (i != (param.Length - 1)) paramLine += param[i] + ","; else paramLine += param[i];
        }
        ///<запрос в БД
        for (i = 0; i < param.Length; i++)
        {
            j = 0;

            // Each pass runs the same query against the newest params row (highest id) and copies
            // column i into param[i], replacing the column name with its value; e.g. [p5, p7]
            // becomes ["12.5", "0"]. If params has no rows, nothing is read and param[i] keeps its
            // column name.
            sqlliteBookmarksParams = "select params." + paramLine + " from params where params.id =(Select MAX(id) From params)";

            commandnotime = new SQLiteCommand(sqlliteBookmarksParams, connection);
            reader = commandnotime.ExecuteReader();

            while (reader.Read())
            {
                param[i] = (reader[i].ToString());              

            }
            reader.Close();

        }

        sqlliteBookmarksParams = "select params_dictionary.units from bookmarks,params_dictionary where bookmarks.id_bm_group = @id" +
                                 " AND bookmarks.dic = 1 AND bookmarks.id_dictionary =  params_dictionary.id;";
        CommandparamUnits = new SQLiteCommand(sqlliteBookmarksParams, connection);
        CommandparamUnits.Parameters.AddWithValue("@id", id);


        reader = CommandparamUnits.ExecuteReader();

        k = 0;
        Array.Resize(ref paramUnits, 0);
        while (reader.Read())
        {
            Array.Resize(ref paramUnits, paramUnits.Length + 1);
            paramUnits[k] = (reader[0].ToString());
            k++;
        }
        reader.Close();

        // One title row "Параметры:" plus one row per parameter; column 0 holds the name, column 1
        // the latest value, and column 2 stays null.
        excelSheet = new string[param.Length + 1, 3];
        excelSheet[0, 0] = "Параметры:";
        excelSheet[0, 1] = "";
        excelSheet[0, 2] = "";

        // Iterates over paramNames, so it expects as many titles as ids; more titles than ids
        // would throw.
        for (i = 0; i < paramNames.Length; i++)
        {
            excelSheet[i + 1, 0] = paramNames[i];
            excelSheet[i + 1, 1] = param[i];
        }

        return excelSheet;
    }

    /// <summary>
    /// Дополняет листы закладок уставками
    /// </summary>
    /// <param name="connection">переменная типа SQLiteConnection</param>
    /// <param name="id">значение id закладки</param>
    /// <returns>Уставки закладки записанные в двумерный массив строк</returns>
    public string[,] CreateUstav(SQLiteConnection connection, int id)
    {
        SQLiteDataReader reader;
        string[] ustav = null;
        int i, j;
        string ustavLine;
        int k = 0;

        string[,] excelSheet;

        string[] ustavNames = null;
        string[] ustavUnits = null;

        string sqlliteBookmarksUstav = null;

        SQLiteCommand CommandparamUnits,
            CommandparamNames;

        SQLiteCommand command = null;

        SQLiteCommand commandnotime = null;


        // Mirrors CreateParams for settings: bookmarks.dic = 0 selects settings_dictionary
        // entries, also named "p<id>", and their values come from the newest settings row.
        sqlliteBookmarksUstav = "select settings_dictionary.ID from bookmarks,settings_dictionary where bookmarks.id_bm_group = @id" +
                             " AND bookmarks.dic = 0 AND bookmarks.id_dictionary =  settings_dictionary.id;";
        commandnotime = new SQLiteCommand(sqlliteBookmarksUstav, connection);
        commandnotime.Parameters.AddWithValue("@id", id);
        reader = commandnotime.ExecuteReader();

        k = 0;
        Array.Resize(ref ustav, 0);
        while (reader.Read())
        {
            Array.Resize(ref ustav, ustav.Length + 1);
            ustav[k] = "p" + (reader[0].ToString());
            k++;
        }
        reader.Close();

        sqlliteBookmarksUstav = "select settings_dictionary.title from bookmarks,settings_dictionary where bookmarks.id_bm_group = @id" +
                                 " AND bookmarks.dic = 0 AND bookmarks.id_dictionary =  settings_dictionary.id;";

        CommandparamNames = new SQLiteCommand(sqlliteBookmarksUstav, connection);
        CommandparamNames.Parameters.AddWithValue("@id", id);

        reader = CommandparamNames.ExecuteReader();

        k = 0;
        Array.Resize(ref ustavNames, 0);
        while (reader.Read())
        {
            Array.Resize(ref ustavNames, ustavNames.Length + 1);
            ustavNames[k] = (reader[0].ToString());
            k++;
        }

        ///запрос на получения параметров уставок
        ustavLine = "";
        for (i = 0; i < ustav.Length; i++)
        {
            // Example: ids 3 and 4 give "p3,p4", which turns into "select settings.p3,p4 from
            // settings where settings.id = (Select MAX(id) From settings)".
            if (i != (ustav.Length - 1)) ustavLine += ustav[i] + ","; else ustavLine += ustav[i];
        }
        reader.Close();
        ///<запрос в БД
        for (i = 0; i < ustav.Length; i++)
        {
            j = 0;

            // As in CreateParams, each pass reads the same newest row and keeps only column i, so
            // ustav ends up holding values in place of names.
            sqlliteBookmarksUstav = "select settings." + ustavLine + " from settings where settings.id = (Select MAX(id) From settings) ";

            command = new SQLiteCommand(sqlliteBookmarksUstav, connection);
   
            reader = command.ExecuteReader();

            while (reader.Read())
            {
                ustav[i] = (reader[i].ToString());
            }
            reader.Close();
        }

        sqlliteBookmarksUstav = "select settings_dictionary.units from bookmarks,settings_dictionary where bookmarks.id_bm_group = @id" +
                                 " AND bookmarks.dic = 0 AND bookmarks.id_dictionary =  settings_dictionary.id;";
        CommandparamUnits = new SQLiteCommand(sqlliteBookmarksUstav, connection);
        CommandparamUnits.Parameters.AddWithValue("@id", id);


        reader = CommandparamUnits.ExecuteReader();

        k = 0;
        Array.Resize(ref ustavUnits, 0);
        while (reader.Read())
        {
            Array.Resize(ref ustavUnits, ustavUnits.Length + 1);
            ustavUnits[k] = (reader[0].ToString());
            k++;
        }
        reader.Close();

        // One title row "Уставки:" plus one row per setting; column 0 holds the name, column 1 the
        // latest value.
        excelSheet = new string[ustav.Length + 1, 3];
        excelSheet[0, 0] = "Уставки:";
        excelSheet[0, 1] = "";
        excelSheet[0, 2] = "";

        for (i = 0; i < ustavNames.Length; i++)
        {
            excelSheet[i + 1, 0] = ustavNames[i];
            excelSheet[i + 1, 1] = ustav[i];
        }


        return excelSheet;
    }

    /// <summary>
    /// Запускает приложение Excel из под этой программы
    /// </summary>
    /// <param name="XLSpath">путь к файлу Excel</param>
    /// <returns>0-успешное завершения записи в файл; -1 - неудачное завершение записи</returns>
    public int OpenFile(string XLSpath)///<Запуск Excel
    {

        object Missing;

        _Application excel1 = null;

        try
        {

            //Create COM Objects. Create a COM object for everything that is referenced
            excel1 = new ApplicationClass();
            Missing = System.Type.Missing;


            // Starts a separate, visible Excel instance rather than the one held in XL1, opens the
            // file in it and leaves it running for the user; no reference to it is kept.
            excel1.Visible = true;
            excel1.Workbooks.Open(XLSpath, Missing, Missing, Missing, Missing, Missing,
                  Missing, Missing, Missing, Missing, Missing, Missing,
                  Missing, Missing, Missing);

        }
        catch (Exception s)
        {
            // Failure here, for example when Excel cannot be started, is logged with a hint and
            // reported as -1.
            G_tracelog.trace_err("..\\inc\\ExcelFile.cpp", 594, "OpenFile()", "Небходимо установленное приложение Microsoft Excel > " + s.ToString());
            return -1;
        }

        return 0;







    }

    /// <summary>
    /// Окно запроса на открытие файла
    /// </summary>
    /// <param name="XLSpath">путь к файлу Excel</param>
    public void MassageBox(string XLSpath)
    {
        DialogResult result;

        MessageBoxButtons buttons;
        buttons = MessageBoxButtons.YesNo;

        // Answering Yes opens the saved file in a new visible Excel; answering No leaves the file
        // on disk only.
        result = MessageBox.Show("Данные истории записаны в файл " + XLSpath + ". Открыть файл?", "Экспорт в Excel", buttons);

        if (result == DialogResult.Yes)
        {
            try
            {
                // OpenFile already catches its own errors and returns -1, and that result is not
                // checked here.
                OpenFile(XLSpath);
            }
            catch (Exception) { }
        }

    }


    /// <summary>
    /// Функция ищет дату и время записи последних параметров
    /// </summary>
    /// <param name="connection">переменная типа SQLiteConnection</param>
    /// <returns>строку содержаще дату и время записи последних параметров</returns>
    public String GetLastDate(SQLiteConnection connection)
    {
        SQLiteDataReader reader = null;

        String lastdate = null;

        SQLiteCommand command = null;

        String sqllite = null;
        string lastDate = null;
        try
        {
            // Returns the Dtime of the params row with the highest id as text; with an empty table
            // the loop never runs and null is returned.
            sqllite = "select Dtime from params where id =(Select MAX(id) From params);";
     
            command = new SQLiteCommand(sqllite, connection);
            reader = command.ExecuteReader();



            while (reader.Read())
            {
                lastDate = (reader[0].ToString());
            }
            reader.Close();

            lastdate = lastDate;

        }
        catch (Exception exception)
        {
            // On a query error the failure is logged and null is returned, and CreateBookmarks
            // writes that null into its date row.
            G_tracelog.trace_err("..\\inc\\ExcelFile.cpp", 717, "SetLastDate()", exception.ToString());
        }

        return lastdate;
    }

    #endregion

}
