/*
 * Builds a paged, landscape FastReport table from a SQLite database for a chosen time range. The
 * caller first builds three DataTables: MainTable holds the queried rows, ColumnsName holds one
 * row of display titles, and Options holds values from the latest settings row plus the period.
 * CreateDataSet then groups them, and column names, page counts and service column widths are
 * prepared before CreateReport runs. Every method that reads the database opens and closes its own
 * connection to G_dataBase. In MainTable, event and defense ID columns are replaced by dictionary
 * titles matched by row position, and an empty defense title falls back to text describing a
 * setting change on that row.
 */
using System;
using System.Data;
using System.Data.SQLite;
using FastReport;
using FastReport.Data;
using FastReport.Utils;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Obvavan
{
    /// <summary>
    /// Keeps the query inputs and every intermediate table and array as fields, so the methods pass
    /// results to each other through this shared state rather than through return values.
    /// </summary>
    class ReportMaster
    {
        private string G_dataBase;                              //Путь к БД(SQLite)
        private string G_serviceCol, G_paramsCol;               //Путь к службебным полям и параметрам таблицы
        private string G_mainTableSQL;                          //sql запрос к основной(полученной в результате зпроса) таблице
        private string G_beginTime, G_endTime;                  //Начало и конец расчётов
        private string G_bushNumber, G_wellNumber, G_SUNumber, G_enginePower, G_engineCurrent;  //Данные о СУ  
        private string G_defenseTitle;
        /// <summary>
        /// CreateTableMain compares G_hasEvents and G_hasDefenses with 1; any other value leaves
        /// the raw query value in that column of MainTable.
        /// </summary>
        private int G_hasEvents, G_hasDefenses, G_hasDTime, G_hasKSUCode, G_hasPUPCHCode;                 //Наличие необходимых колонок
        /// <summary>
        /// Zero-based positions of these columns in the result of the main query, compared with the
        /// reader's field index n in CreateTableMain.
        /// </summary>
        private int G_eventColumnNumber, G_defenseColumnNumber,G_dtimeColumnNumber, G_codeKSUColumnNumber, G_codePUPCHColumnNumber;    //Номера служебных колонок
        /// <summary>
        /// Set by SetPageNumber: the page count at seven columns per page, and how many columns the
        /// last partial page holds (0 when every page is full).
        /// </summary>
        private int G_pageNumber, G_residue;
        private string[] G_aryWithChService;                    //Названия полей служ. параметров
        private string[] G_aryWithChParams;                     //Названия полей параметров
        private string[] G_aryWithColumnsTitle;                 //Массив заголовков полей
        /// <summary>
        /// Filled by SetAryWithColumnsName; CreateReport uses it to bind each data cell to a
        /// MainTable column.
        /// </summary>
        private string[] G_aryWithColumnsName;                  //Массив с именами полей для основной таблицы, сформированных по шаблону
        private string[,] G_aryWithOptions;                     //Массив с настройками
        private ReportPage[] G_aryWithPages;                    //Массив со страницами
        /// <summary>
        /// Width in FastReport units for each known service column name; the key "DTime " with a
        /// trailing space is an entry separate from "DTime".
        /// </summary>
        Dictionary<string, float> G_ServiceHash;
        /// <summary>
        /// One width per service column, in the order of G_aryWithChService, and 0 for a name
        /// missing from G_ServiceHash.
        /// </summary>
        private float[] G_aryWithServiceWidth;
        /// <summary>
        /// After CreateDataSet it holds MainTable, ColumnsName and Options, and CreateReport
        /// registers it as InfoDataSet.
        /// </summary>
        private DataSet G_infoDataSet;
        private DataTable G_tableWithColumnsName;
        private DataTable G_tableMain;
        private DataTable G_tableWithOptions;
        private DataTable G_tableWithImage;
        /// <summary>
        /// Created in CreateReport, then disposed and set back to null before that method returns.
        /// </summary>
        private Report G_report;


        /// <summary>
        /// Only stores its arguments; nothing reads the database until the Create and Set methods
        /// are called.
        /// </summary>
        public ReportMaster(string _db, string _serviceCol, string _paramsCol, string _sqlForMain, string _beginTime, string _endTime,
            string[] _aryWithChService, string[] _aryWithChParams, int _hasEvents, int _hasDefenses, int _hasDTime, int _hasKSUCode, int _hasPUPCHCode,
            int _eventsColumnNumber, int _defensesColumnNumber, int _dtimeColumnNumber, int _codeKSUColumnNumber, int _codePUPCHColumnNumber)
        {
            G_dataBase = _db;
            G_serviceCol = _serviceCol;
            G_paramsCol = _paramsCol;
            G_mainTableSQL = _sqlForMain;
            G_beginTime = _beginTime;
            G_endTime = _endTime;
            G_aryWithChService = _aryWithChService;
            G_aryWithChParams = _aryWithChParams;
            G_hasEvents = _hasEvents;
            G_hasDefenses = _hasDefenses;
            G_hasDTime = _hasDTime;
            G_hasKSUCode = _hasKSUCode;
            G_hasPUPCHCode = _hasPUPCHCode;
            G_eventColumnNumber = _eventsColumnNumber;
            G_defenseColumnNumber = _defensesColumnNumber;
            G_dtimeColumnNumber = _dtimeColumnNumber;
            G_codeKSUColumnNumber = _codeKSUColumnNumber;
            G_codePUPCHColumnNumber = _codePUPCHColumnNumber;

            
        }


        /// <summary>
        /// Needs CreateTableMain, CreateTableWithColumnsName and CreateTableWithOptions to have run
        /// first. A DataTable can belong to only one DataSet, so calling this twice on the same
        /// tables throws.
        /// </summary>
        public void CreateDataSet()
        {
            G_infoDataSet = new DataSet();
            G_infoDataSet.Tables.Add(G_tableMain);
            G_infoDataSet.Tables.Add(G_tableWithColumnsName);
            G_infoDataSet.Tables.Add(G_tableWithOptions);
        }

        public void CreateTableMain()
        {
            SQLiteDataReader sqlDataReader = null;
            int i = 0, j, countDef=0;
            string[] aryDefenses = null;
            string[] aryEvents = null;
            string getCountDef = null;
            string[] row = null;
            SQLiteConnection sqlConnection = null;
            SQLiteCommand sqlCommand = null;
            
            //Настойки для CALVIDEX(темплейт)
            string[] aryOfSetting = null;
            //Вызов функции для создания темплейта настроек CALVIDEX
            SetAryWithSettings();

            SetAryWithColumnsTitle();//Вызов функции для присвоения значений массиву служебных колонок

            //Создаём таблицу MainTable
            G_tableMain = new DataTable("MainTable");

            // The table name taken from the end of G_mainTableSQL is spliced into the queries
            // below, so they read the same table as the main query.
            string table = GetMainTableName();

            //Получаем заголовки защит (в виде строк)
            //Получаем количество
            getCountDef = "SELECT count() FROM (SELECT Title FROM (SELECT ID_Defenses FROM " + table + ") AS a INNER JOIN defenses_dictionary ON a.ID_Defenses = defenses_dictionary.ID);";
            i = 0;
            //Открываем соединение
            sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version =3;", G_dataBase));
            sqlConnection.Open();

            //Получаем количество защит из таблицы defense_dictionary (для формирования основной таблицы)
            sqlCommand = new SQLiteCommand(getCountDef, sqlConnection);
            sqlDataReader = sqlCommand.ExecuteReader();
            if (sqlDataReader.Read())
            {
                // This count sizes aryDefenses; the next query fills it with one title per joined
                // row.
                countDef = Convert.ToInt32(sqlDataReader[0].ToString());
            }
            aryDefenses = new string[countDef];
            sqlDataReader.Close();

            //Считываем Description соотв. ID защиты 
            sqlCommand.CommandText = "SELECT Title FROM (SELECT ID_Defenses FROM " + table + " WHERE DTime >=@beginTime AND DTime <=@endTime) AS a INNER JOIN defenses_dictionary ON a.ID_Defenses = defenses_dictionary.ID";
            SetTimeParameters(sqlCommand);
            sqlDataReader = sqlCommand.ExecuteReader();
            // The settings template has one entry per row of the same table in the time range, in
            // read order. Entry k is non-empty only when row k is a setting update.
            aryOfSetting = SetAryWithSettings();
            while (sqlDataReader.Read())
            {
                // Titles are kept in read order, and MainTable later takes them by position, not
                // by ID.
                aryDefenses[i] = sqlDataReader[0].ToString();
                i++;
            }
            sqlDataReader.Close();
            i = 0;

            //заполнени темплейта настроек
            while (i<aryDefenses.Length)
            {
                // A defense entry with an empty title takes the settings text at the same index.
                // For example, if aryDefenses[3] is empty and aryOfSetting[3] is "Title 50->55",
                // the fourth row that takes a defense title shows that setting change instead.
                if (aryDefenses[i]=="")
                {
                    aryDefenses[i]=aryOfSetting[i];
                }
                i++;
            }
            i = 0;

            //Получаем уст-ки ПА (в виде строк)
            //Получаем количество
            sqlCommand.CommandText = "SELECT count() FROM (SELECT Title FROM (SELECT ID_Events FROM " + table + " WHERE DTime >=@beginTime AND DTime <=@endTime) AS a INNER JOIN events_dictionary ON a.ID_Events = events_dictionary.ID);";
            SetTimeParameters(sqlCommand);
            sqlDataReader = sqlCommand.ExecuteReader();
            if (sqlDataReader.Read())
            {
                // countDef is reused here to size the events array.
                countDef = Convert.ToInt32(sqlDataReader[0].ToString());
            }
            aryEvents = new string[countDef];
            sqlDataReader.Close();

            //Считываем Title соотв. ID уст-ки 
            sqlCommand.CommandText = "SELECT Title FROM (SELECT ID_Events FROM " + table + " WHERE DTime >=@beginTime AND DTime <=@endTime) AS a INNER JOIN events_dictionary ON a.ID_Events = events_dictionary.ID;";
            SetTimeParameters(sqlCommand);
            sqlDataReader = sqlCommand.ExecuteReader();
            while (sqlDataReader.Read())
            {
                // As with defenses, event titles are stored in read order for matching by
                // position.
                aryEvents[i] = sqlDataReader[0].ToString();
                i++;
            }
            sqlDataReader.Close();
            i = 0;

            //Получаем выборку из базы данных по запрошенным параметрам
            sqlCommand.CommandText = G_mainTableSQL + " WHERE DTime >=@beginTime AND DTime <=@endTime";
            SetTimeParameters(sqlCommand);
            sqlDataReader = sqlCommand.ExecuteReader();
            int fieldCount = sqlDataReader.FieldCount;
            // One buffer is reused for every row, and each field is written again before the row
            // is added.
            row = new string[fieldCount];

            //Создаём колонки в таблице MainTable
            for (i = 0; i < G_aryWithChService.Length; i++)
            {
                // These names become the DataTable column names that CreateReport later binds
                // through G_aryWithColumnsName.
                G_tableMain.Columns.Add(G_aryWithChService[i]);
            }

            for (i = 0; i < G_aryWithChParams.Length; i++)
            {
                G_tableMain.Columns.Add(G_aryWithChParams[i]);
            }

            //Заполняем MainTable
            j = 0;
            i = 0;
            // j counts the rows that took an event title and i the rows that took a defense title,
            // so the k-th such row gets the k-th title read above.
            while (sqlDataReader.Read())
            {
                // For each field the event step runs first. The defense step then either writes a
                // defense title or, for any field other than the event column, writes the raw
                // value again, which keeps an event title from being overwritten.
                for (int n = 0; n < sqlDataReader.FieldCount; n++)
                {
                    //Событие
                    if ((n == G_eventColumnNumber) && (G_hasEvents == 1))
                    {
                        row[n] = aryEvents[j];
                        j++;
                    }
                    else
                    { row[n] = sqlDataReader[n].ToString(); }

                    //Защиты
                    if ((n == G_defenseColumnNumber) && (G_hasDefenses == 1))
                    {
                        // When the defense column is active, its cell becomes the next defense
                        // title or settings text.
                        row[n] = aryDefenses[i];
                        i++;
                    }
                    else if (n != G_eventColumnNumber)
                        { row[n] = sqlDataReader[n].ToString(); }
                }
                G_tableMain.Rows.Add(row);
            }

            // All readers are closed by this point, so only the connection remains open.
            sqlConnection.Close();
        }

        /// <summary>
        /// Makes a one-row table with columns Title_0, Title_1 and so on, so a header cell for
        /// column k can show [ColumnsName.Title_k].
        /// </summary>
        public void CreateTableWithColumnsName()
        {
            SetAryWithColumnsTitle();
            G_tableWithColumnsName = new DataTable("ColumnsName");
            // The column count is service names plus parameter names, the same count the report
            // pages are split by.
            for (int i = 0; i < GetColumnsCount(); i++)
            {
                G_tableWithColumnsName.Columns.Add("Title_" + i);
            }
            G_tableWithColumnsName.Rows.Add(G_aryWithColumnsTitle);
        }

        /// <summary>
        /// Builds the one-row Options table: five values from the most recent settings row,
        /// followed by the period start and end.
        /// </summary>
        public void CreateTableWithOptions()
        {
            string[] arySettingNames = null;
            SQLiteDataReader sqlDataReader=null;
            string[,] _aryWithOptions = null;            
            int i, j;
            SQLiteCommand sqlCommand= null;
            string[] row=null;
            SQLiteConnection sqlConnection = null;

            arySettingNames = new string[5];
            // Seven rows of pairs (settings dictionary ID, value); rows 5 and 6 get only a value,
            // the period bounds.
            _aryWithOptions = new string[7,2];
            row = new string[7];
            
            G_tableWithOptions = new DataTable("Options");
            G_tableWithOptions.Columns.Add("bushNumber");
            G_tableWithOptions.Columns.Add("wellNumber");
            G_tableWithOptions.Columns.Add("SUNumber");
            G_tableWithOptions.Columns.Add("enginePower");
            G_tableWithOptions.Columns.Add("engineCurrent");
            G_tableWithOptions.Columns.Add("startTime");
            G_tableWithOptions.Columns.Add("endTime");

            arySettingNames[0] = "NBush_";
            arySettingNames[1] = "NWell_";
            arySettingNames[2] = "SUNumber_";
            arySettingNames[3] = "NominalEDPower_";
            arySettingNames[4] = "ust_ED_INominal";

            sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;", G_dataBase));
            sqlConnection.Open();

            sqlCommand = new SQLiteCommand(sqlConnection);
            for (i = 0; i < arySettingNames.Length; i++)
            {
                // Each known setting name is mapped to its ID; a name with no match leaves its ID
                // null.
                sqlCommand.CommandText = "SELECT ID FROM settings_dictionary WHERE Name = '" + arySettingNames[i] + "';";
                sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.Read())
                {
                    _aryWithOptions[i, 0] = sqlDataReader[0].ToString();
                }
                sqlDataReader.Close();
            }                        

            for (i = 0; i < arySettingNames.Length; i++)
            {
                // Values sit in columns named p plus the ID, in the settings row with the highest
                // ID. For example, ID 12 reads column p12 of that row.
                sqlCommand.CommandText = "SELECT  p" + _aryWithOptions[i, 0] + " FROM settings WHERE ID = (SELECT MAX(ID) FROM settings);";
                sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.Read())
                {
                    _aryWithOptions[i, 1] = sqlDataReader[0].ToString();
                }
                sqlDataReader.Close();
            }
            sqlConnection.Close();

            // The period bounds are taken as given to the constructor and are not read from the
            // database.
            _aryWithOptions[5, 1] = G_beginTime;
            _aryWithOptions[6, 1] = G_endTime;

            for (j = 0; j < row.Length; j++)
            {
                // Only the value half of each pair goes into the row, in the order of the seven
                // columns added above.
                row[j] = _aryWithOptions[j,1];
            }
            G_tableWithOptions.Rows.Add(row);

            
        }
        public void SetAryWithColumnsName()
        {
            // Concatenates service names, then parameter names. For example, service {DTime,
            // ID_Events} and parameters {p3, p7, p9} give {DTime, ID_Events, p3, p7, p9}; index k
            // is report column k.
            G_aryWithColumnsName = new string[GetColumnsCount()];
            int i;
            for (int k = 0; k < G_aryWithChService.Length; k++)
            {
                G_aryWithColumnsName[k] = G_aryWithChService[k];
            }

            for (i = G_aryWithChService.Length; i < G_aryWithColumnsName.Length; i++)
            {
                G_aryWithColumnsName[i] = G_aryWithChParams[i-G_aryWithChService.Length];
            }
        }
        /// <summary>
        /// Количество страниц отчёта
        /// </summary>
        public void SetPageNumber()
        {
            int countOfCol,col,fullPages;
            // Seven columns per page. For example, 16 columns give 2 full pages and a residue of
            // 2, so 3 pages; 14 columns give 2 pages and a residue of 0.
            countOfCol = GetColumnsCount();
            col = 7;
            fullPages = countOfCol / col;
            //Остаток
            G_residue = countOfCol % col;
            if (G_residue !=0)
            {
                G_pageNumber = fullPages + 1;
            }
            else
            {
                G_pageNumber = fullPages;
            }
        }

        /// <summary>
        /// Хеш ширины служебных полей
        /// </summary>
        public void SetServiceHash()
        {
            int i;
            // Widths are multiples of Units.Centimeters, the FastReport size of one centimetre.
            float width = 0;

            G_aryWithServiceWidth = new float[G_aryWithChService.Length];
            G_ServiceHash = new Dictionary<string, float>();

            G_ServiceHash.Add("DTime", 2.2f * Units.Centimeters);
            G_ServiceHash.Add("DTime ", 2.2f * Units.Centimeters);
            G_ServiceHash.Add("ID_Events", 2.2f * Units.Centimeters);
            G_ServiceHash.Add("KOD_KSU", 3.2f * Units.Centimeters);
            G_ServiceHash.Add("KOD_PUPCH", 2.5f * Units.Centimeters);
            G_ServiceHash.Add("ID_Defenses", 3.5f * Units.Centimeters);

            for (i = 0; i < G_aryWithServiceWidth.Length; i++)
            {
                // TryGetValue sets width to 0 for an unknown name, and GetColumnWidth later turns
                // that 0 into 2.2 cm.
                G_ServiceHash.TryGetValue(G_aryWithChService[i], out width);
                G_aryWithServiceWidth[i] = width;
            }
        }
        
        /// <summary>
        /// Функция для определния заголовка защиты(из БД) для последующего его замаены в выводимых табличных данных(для вкладок с параметрами)
        /// </summary>
        private void SetDefenseTitle()
        {
            // If params_service has no ID_Defenses row, G_defenseTitle keeps its previous value
            // (null at first), and the rename in SetAryWithColumnsTitle then matches no title.
            SQLiteConnection sqlConnection = null;
            SQLiteDataReader sqlDataReader = null;
            SQLiteCommand sqlCommand = null;

            sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;", G_dataBase));
            sqlConnection.Open();

            sqlCommand=new SQLiteCommand(sqlConnection);
            sqlCommand.CommandText = "SELECT Title FROM params_service WHERE Nicname = 'ID_Defenses';";
            sqlDataReader = sqlCommand.ExecuteReader();

            if (sqlDataReader.Read())
            {
                G_defenseTitle = sqlDataReader[0].ToString();
            }
            sqlDataReader.Close();
            sqlConnection.Close();
        }

        /// <summary>
        /// Функция для настройки ширины страницы.
        /// </summary>
        /// <returns>Float - Ширина страницы отчёта</returns>
        private float SetPaperWidth()
        {
            // Uses the service widths of SetServiceHash scaled by ten (22 for 2.2 cm) and adds 10
            // for each parameter plus 2 more. For example, DTime and ID_Events with three
            // parameters give 22 + 22 + 50 = 94.
            Dictionary<string, float> hashWithSPInfo = null;

            float pWidth = 0;
            float[] aryWithServiceWidth;
            int i;
            float width = 0;

            aryWithServiceWidth = new float[G_aryWithChService.Length];
            hashWithSPInfo = new Dictionary<string, float>();

            hashWithSPInfo.Add("DTime", 22f);
            hashWithSPInfo.Add("DTime ", 22f);
            hashWithSPInfo.Add("ID_Events", 22f);
            hashWithSPInfo.Add("KOD_KSU", 32f);
            hashWithSPInfo.Add("KOD_PUPCH", 25f);
            hashWithSPInfo.Add("ID_Defenses", 35f);

            for (i = 0; i < aryWithServiceWidth.Length; i++)
            {
                hashWithSPInfo.TryGetValue(G_aryWithChService[i], out width);
                pWidth += width;
            }

            pWidth += ((G_aryWithChParams.Length +2) * 10);
            return pWidth;
        }
        /// <summary>
        /// Функция для получения количества колонок в основной таблице.
        /// </summary>
        /// <returns>Int - Количество колонок в таблице</returns>
        private int GetColumnsCount()
        {
            // Total columns in MainTable and in the report, with service columns first.
            return G_aryWithChService.Length + G_aryWithChParams.Length;
        }
        /// <summary>
        /// Функция для присвоения названий колонок.
        /// </summary>
        private void SetAryWithColumnsTitle()
        {
            SQLiteDataReader sqlDataReader = null;
            int i, j;
            string query = null;
            SQLiteCommand sqlCommand = null;
            SQLiteConnection sqlConnection = null;

            SetDefenseTitle();
            G_aryWithColumnsTitle = new string[0];
            // Builds "Nicname = @nicname0 OR Nicname = @nicname1 ..." with one parameter per
            // service name, so the names are bound rather than spliced into the text.
            query = "SELECT Title FROM params_service WHERE Nicname = ";

            for (i = 0; i < G_aryWithChService.Length; i++)
            {
                if (i == (G_aryWithChService.Length - 1))
                {
                    query += "@nicname" + i;
                }
                else { query += "@nicname" + i + " OR Nicname = "; }
            }

            sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version =3;", G_dataBase));
            sqlConnection.Open();

            sqlCommand = new SQLiteCommand(query, sqlConnection);
            for (i = 0; i < G_aryWithChService.Length; i++)
            {
                sqlCommand.Parameters.AddWithValue("@nicname" + i, G_aryWithChService[i]);
            }
            sqlDataReader = sqlCommand.ExecuteReader();

            //Получение имён полей с русскими заголовками
            j = 0;
            // Titles are appended in the order the database returns them, and a name with no
            // params_service row adds nothing.
            while (sqlDataReader.Read())
            {
                Array.Resize(ref G_aryWithColumnsTitle, G_aryWithColumnsTitle.Length + 1);
                G_aryWithColumnsTitle[j] = sqlDataReader[0].ToString();
                j++;
            }
            sqlDataReader.Close();

            //Получение имён полей параметров 
            for (i = 0; i < G_aryWithChParams.Length; i++)
            {                
                sqlCommand.CommandText = "SELECT Title FROM params_dictionary WHERE id = @id";
                sqlCommand.Parameters.Clear();
                // Parameter names are IDs with a leading p; TrimStart drops leading p characters,
                // so p15 looks up id 15. A missing id adds no title, which shortens the array.
                sqlCommand.Parameters.AddWithValue("@id", G_aryWithChParams[i].TrimStart('p'));
                sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.Read())
                {
                    Array.Resize(ref G_aryWithColumnsTitle, G_aryWithColumnsTitle.Length + 1);
                    G_aryWithColumnsTitle[j] = sqlDataReader[0].ToString();
                    j++;
                }
                sqlDataReader.Close();
            }
            // The first title equal to the defense title becomes "Комментарий" (comment), the
            // column that shows defense titles and setting changes.
            for (i = 0; i < G_aryWithColumnsTitle.Length; i++)
            {
                if (G_aryWithColumnsTitle[i] == G_defenseTitle)
                {
                    G_aryWithColumnsTitle[i] = "Комментарий";
                    break;
                }
            }
            sqlConnection.Close();
        }

        /// <summary>
        /// Функция которая формирует шаблон настройки СУ для отображения в столбце комментарий.(Поведение аналогично защитам)
        /// </summary>
        /// <returns>Возвращает массив с настройками CALVIDEX для последующего избирательного вывода в столбце комментарий!</returns>
        private string[] SetAryWithSettings()
        {
            // Returns one entry per row of the main table in the time range, in read order: "title
            // old->new" for a setting-update row, empty for any other row.
            string[] _retArr=null;
            SQLiteConnection sqlConnection = null;
            SQLiteDataReader sqlDataReader = null;
            SQLiteCommand sqlCommand = null;
            string[,] aryWithEventAndId=null;
            int idEvent=0,settingDicId, i=0,countOfRows=0;
            string outputValueDefenses="";

            sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;", G_dataBase));
            sqlConnection.Open();
            sqlCommand = new SQLiteCommand(sqlConnection);

            //Получим ID события "Обновления настройки"
            sqlCommand.CommandText= "SELECT id FROM events_dictionary WHERE Name = 'SettingUpd';";
            sqlDataReader=sqlCommand.ExecuteReader();
            if(sqlDataReader.Read())
            {
                // If no SettingUpd event exists, idEvent stays 0, and only rows whose event ID is
                // 0 count as updates.
                idEvent=Convert.ToInt32(sqlDataReader[0]);
            }
            sqlDataReader.Close();

            //Получим количество записей дефов.из таблицы отчёта (params или erhist) по заданному диапазону
            sqlCommand.CommandText="SELECT count() FROM (SELECT ID ,ID_Events FROM " + GetMainTableName() + " WHERE DTime >=@beginTime AND DTime <=@endTime);";
            SetTimeParameters(sqlCommand);
            sqlDataReader=sqlCommand.ExecuteReader();
            if(sqlDataReader.Read())
            {
                countOfRows=Convert.ToInt32(sqlDataReader[0]);
            }
            // Sized by the count, so the rows read next must not outnumber it.
            aryWithEventAndId=new string[countOfRows,2];
            sqlDataReader.Close();


            //Запись ID в результурующий массив параметров
            sqlCommand.CommandText="SELECT ID, ID_Events FROM " + GetMainTableName() + " WHERE DTime >= @beginTime AND DTime <= @endTime;";
            SetTimeParameters(sqlCommand);
            sqlDataReader=sqlCommand.ExecuteReader();
            while(sqlDataReader.Read())
            {
                // Column 0 keeps each row's event ID; column 1 keeps the row ID only for setting
                // updates and is used below as the key into settings.
                if (sqlDataReader[1].ToString()==idEvent.ToString())
                {
                    aryWithEventAndId[i, 0] = sqlDataReader[1].ToString();
                    aryWithEventAndId[i, 1] = sqlDataReader[0].ToString();
                    i++;
                }
                else
                {
                    aryWithEventAndId[i, 0] = sqlDataReader[1].ToString();
                    aryWithEventAndId[i, 1] = "";
                    i++;
                }
            }
            sqlDataReader.Close();


            //Получим наименование настройки и её новое и старое значение и запишем в результурующий массив
            settingDicId=0;
            // aryWithEventAndId is an [n,2] array, so aryWithEventAndId.Length / 2 gives n rows. For
            // example, 10 params rows give Length 20, which leads to 10 result entries.
            _retArr=new string[aryWithEventAndId.Length/2];

            for (int j = 0; j < aryWithEventAndId.Length/2;j++ )
            {
                outputValueDefenses = "";
                if (aryWithEventAndId[j, 0] == idEvent.ToString())
                {
                    //ID_Settings_Dic
                    sqlCommand.CommandText = "SELECT id_settings_dic FROM settings WHERE id = @id";
                    sqlCommand.Parameters.Clear();
                    // The row ID from the main table is used directly as the id of the settings
                    // row.
                    sqlCommand.Parameters.AddWithValue("@id", aryWithEventAndId[j, 1]);
                    sqlDataReader = sqlCommand.ExecuteReader();
                    if (sqlDataReader.Read())
                    {
                        // If no settings row matches, settingDicId keeps the value from the
                        // previous update entry.
                        settingDicId = Convert.ToInt32(sqlDataReader[0]);
                    }
                    sqlDataReader.Close();

                    //Наименование настройки
                    sqlCommand.CommandText = "SELECT Title FROM settings_dictionary WHERE id = " + settingDicId;
                    // Cleared because this query has no parameters; @id is bound again for the
                    // next query.
                    sqlCommand.Parameters.Clear();
                    sqlDataReader = sqlCommand.ExecuteReader();
                    if (sqlDataReader.Read())
                    {
                        outputValueDefenses = sqlDataReader[0].ToString() + " ";
                    }
                    sqlDataReader.Close();

                    //Старое и новое значение
                    sqlCommand.CommandText = "SELECT Value_old, Value_new FROM settings WHERE id = @id";
                    sqlCommand.Parameters.AddWithValue("@id", aryWithEventAndId[j, 1]);
                    sqlDataReader = sqlCommand.ExecuteReader();
                    if (sqlDataReader.Read())
                    {
                        // Gives "<title> <old>-><new>", for example a title followed by "50->55".
                        outputValueDefenses +=  sqlDataReader[0].ToString() +"->"+ sqlDataReader[1].ToString();
                    }
                    sqlDataReader.Close();                    

                    _retArr[j] = outputValueDefenses;
                }
                else
                {
                    _retArr[j] = "";
                }
            }
            sqlConnection.Close();
            
            return _retArr;
        }

        /// <summary>
        /// Builds the report from the prepared data set and column arrays, and shows it.
        /// </summary>
        public void CreateReport()
        {
            // Reads G_infoDataSet, G_pageNumber, G_residue, G_aryWithColumnsName and
            // G_aryWithServiceWidth, so CreateDataSet, SetPageNumber, SetAryWithColumnsName and
            // SetServiceHash must have run first.
            ReportPage page = null;
            DataBand dataBand = null;
            string[] aryWithOptionsText = null;
            int i, k, column, columnsOnPage;
            float left, width, rowHeight;

            // Шапка отчёта: данные о СУ в одну строку, под ними период
            aryWithOptionsText = new string[5];
            // Bracketed names are report expressions filled from the single Options row when the
            // report runs.
            aryWithOptionsText[0] = "Куст [Options.bushNumber]";
            aryWithOptionsText[1] = "Скважина [Options.wellNumber]";
            aryWithOptionsText[2] = "№ СУ [Options.SUNumber]";
            aryWithOptionsText[3] = "Мощность ПЭД [Options.enginePower]";
            aryWithOptionsText[4] = "Ном. ток ПЭД [Options.engineCurrent]";
            rowHeight = 0.6f * Units.Centimeters;

            try
            {
                G_report = new Report();
                G_report.RegisterData(G_infoDataSet, "InfoDataSet");
                // Each table is looked up by its DataTable name and switched on, so expressions
                // such as [MainTable.x] can use it.
                G_report.GetDataSource("MainTable").Enabled = true;
                G_report.GetDataSource("ColumnsName").Enabled = true;
                G_report.GetDataSource("Options").Enabled = true;

                // Страница p содержит колонки 7p...7p+6, последняя - остаток G_residue (если он не 0)
                G_aryWithPages = new ReportPage[G_pageNumber];
                for (i = 0; i < G_pageNumber; i++)
                {
                    // Every page holds seven columns except the last one, which holds G_residue
                    // when that is not 0.
                    columnsOnPage = 7;
                    if ((i == (G_pageNumber - 1)) && (G_residue != 0))
                    {
                        columnsOnPage = G_residue;
                    }

                    page = new ReportPage();
                    page.Name = "Page" + (i + 1);
                    page.Landscape = true;
                    G_report.Pages.Add(page);
                    G_aryWithPages[i] = page;

                    //Заголовок отчёта
                    page.ReportTitle = new ReportTitleBand();
                    // Each page gets its own title band, so the SU data and the period repeat on
                    // every page. Five 5 cm cells span 25 cm in the first row, and the period sits
                    // in the second row.
                    page.ReportTitle.Height = 2 * rowHeight;
                    for (k = 0; k < aryWithOptionsText.Length; k++)
                    {
                        AddText(page.ReportTitle, aryWithOptionsText[k], k * 5f * Units.Centimeters, 0, 5f * Units.Centimeters, rowHeight);
                    }
                    AddText(page.ReportTitle, "Период: [Options.startTime] – [Options.endTime]", 0, rowHeight, 10f * Units.Centimeters, rowHeight);

                    //Заголовки колонок и строки основной таблицы
                    page.PageHeader = new PageHeaderBand();
                    page.PageHeader.Height = rowHeight;
                    dataBand = new DataBand();
                    dataBand.Height = rowHeight;
                    dataBand.DataSource = G_report.GetDataSource("MainTable");
                    left = 0;
                    for (k = 0; k < columnsOnPage; k++)
                    {
                        // Global column index for page i. For example, with 16 columns page 2 has
                        // a residue of 2, so k = 0 and 1 give columns 14 and 15.
                        column = 7 * i + k;
                        width = GetColumnWidth(column);
                        // The header cell and the data cell share left and width, so each title
                        // lines up with its values.
                        AddText(page.PageHeader, "[ColumnsName.Title_" + column + "]", left, 0, width, rowHeight);
                        AddText(dataBand, "[MainTable." + G_aryWithColumnsName[column] + "]", left, 0, width, rowHeight);
                        left += width;
                    }
                    // The data band prints one row per MainTable record below the page header.
                    page.Bands.Add(dataBand);
                }

                G_report.Show();
            }
            catch (Exception ex)
            {
                // The full exception goes to trace output, while the user sees only a short
                // message.
                Trace.WriteLine("ReportMaster.CreateReport: " + ex);
                MessageBox.Show("Не удалось сформировать отчёт", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                // Runs whether showing succeeded or failed, so the report object is always
                // released and the field cleared.
                if (G_report != null)
                {
                    G_report.Dispose();
                }
                G_report = null;
            }
        }

        /// <summary>
        /// Ширина колонки отчёта: служебная - из G_aryWithServiceWidth (2.2 см, если там 0), параметр - 1 см.
        /// </summary>
        private float GetColumnWidth(int column)
        {
            float width;
            // For example, a service column named DTime gets 2.2 cm, an unknown service name also
            // gets 2.2 cm, and any parameter column gets 1 cm.
            if (column < G_aryWithChService.Length)
            {
                width = G_aryWithServiceWidth[column];
                if (width == 0)
                {
                    width = 2.2f * Units.Centimeters;
                }
            }
            else
            {
                width = 1f * Units.Centimeters;
            }
            return width;
        }

        /// <summary>
        /// Добавляет в полосу текст в рамке.
        /// </summary>
        private void AddText(BandBase band, string text, float left, float top, float width, float height)
        {
            // Setting Parent attaches the text object to the band, and the border draws all four
            // sides so cells form a grid.
            TextObject textObject = new TextObject();
            textObject.Text = text;
            textObject.Bounds = new RectangleF(left, top, width, height);
            textObject.Border.Lines = BorderLines.All;
            textObject.Parent = band;
        }

        /// <summary>
        /// The table the main query reads (params or erhist), the last word of G_mainTableSQL. The
        /// titles and the settings template are read from it, so that they line up with its rows.
        /// </summary>
        private string GetMainTableName()
        {
            // For example, "SELECT DTime, p15 FROM params" gives "params".
            return G_mainTableSQL.Substring(G_mainTableSQL.LastIndexOf(' ') + 1);
        }

        /// <summary>
        /// Параметры начала и конца расчётов для запроса
        /// </summary>
        private void SetTimeParameters(SQLiteCommand sqlCommand)
        {
            // Clearing first removes parameters bound earlier on the same command, such as @id,
            // before the two time bounds are bound as strings.
            sqlCommand.Parameters.Clear();
            sqlCommand.Parameters.AddWithValue("@beginTime", G_beginTime);
            sqlCommand.Parameters.AddWithValue("@endTime", G_endTime);
        }
    }
}
