/*
 * Loads three SQLite lookup tables (settings, parameters and events) into in-memory arrays of
 * cards. Callers can then fetch rows by id or by position, and scale raw integer values by a
 * per-row power of ten. BigDictionary owns three OneDictionary instances, indexed by the numeric
 * values of dictList_T. Its LoadData clears all three, loads them in a fixed order, and clears
 * everything again if any load fails. OneDictionary.LoadData opens and closes the connection
 * itself; if the connection is already open, Open throws, the load returns -1 and the connection
 * is closed. Failed row lookups show a message box and return null, while failed scaling returns
 * -1e9.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Obvavan
{
    /// <summary>
    /// One dictionary row. The parameterless constructor goes through Reset, so a new card has zero
    /// numbers and empty, non-null strings.
    /// </summary>
    public class DictCard : IDisposable
    {
        private uint      G_Id;
        private string       G_Name;
        private string       G_Title;
        private string       G_Units;
        private int        G_Range_min;
		private int        G_Range_max;
		private int        G_Def;
		private uint      G_Degree;
		private uint      G_Transcript;
		private uint      G_Value;
        /// <summary>
        /// Copies every field through the source's properties; the string fields end up referring
        /// to the same immutable string instances.
        /// </summary>
        public DictCard(DictCard src)
        {

            G_Id = src.Id;
            G_Name = src.Name;
            G_Title = src.Title;
            G_Units = src.Units;
            G_Range_min = src.RangeMin;
            G_Range_max = src.RangeMax;
            G_Def = src.Def;
            G_Degree = src.Degree;
            G_Transcript = src.Transcript;
            G_Value = src.Value;
        }
        public DictCard()
        {
            Reset();
        }
        private void Destroy()
        {
        }
        public uint Id
        {
            get { return G_Id; }
            set { G_Id = value; }
        }
        public string Name
        {
            get { return G_Name; }
            set { G_Name = value; }
        }
        public string Title
        {
            get { return G_Title; }
            set { G_Title = value; }
        }
        public string Units
        {
            get { return G_Units; }
            set { G_Units = value; }
        }
        public int RangeMin
        {
            get { return G_Range_min; }
            set { G_Range_min = value; }
        }
        public int RangeMax
        {
            get { return G_Range_max; }
            set { G_Range_max = value; }
        }
        public int Def
        {
            get { return G_Def; }
            set { G_Def = value; }
        }
        public uint Degree
        {
            get { return G_Degree; }
            set { G_Degree = value; }
        }
        public uint Transcript
        {
            get { return G_Transcript; }
            set { G_Transcript = value; }
        }
        public uint Value
        {
            get { return G_Value; }
            set { G_Value = value; }
        }

        /// <summary>
        /// Stored Value divided by ten to the power Degree, e.g. Value 1234 with Degree 2 gives
        /// 12.34, and Degree 0 returns Value unchanged.
        /// </summary>
        public float FValue
        {
            get { return (float)((double)(float)G_Value / (double)(float)Math.Pow(10, Degree)); }
        }

        /// <summary>
        /// Same scaling as FValue but applied to a caller-supplied raw value, e.g. 500 with Degree
        /// 1 gives 50.
        /// </summary>
        public float ToNormal(uint value)
        {
            return (float)((float)value / Math.Pow(10, Degree));
        }
        public void Reset()
        {
            G_Id = 0;
            G_Name = "";
            G_Title = "";
            G_Units = "";
            G_Range_min = 0;
            G_Range_max = 0;
            G_Def = 0;
            G_Degree = 0;
            G_Transcript = 0;
            G_Value = 0;
            
        }
        /// <summary>
        /// Gives the caller a separate card, so edits to it do not reach the card held inside a
        /// dictionary.
        /// </summary>
        public DictCard GetCopy()
        {
            return new Obvavan.DictCard(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
    /// <summary>
    /// Holds one table's rows in an array whose length can exceed the number of loaded rows;
    /// G_count says how many leading slots were filled by the last load.
    /// </summary>
    public class OneDictionary: IDisposable
    {
        //Данные
        private uint G_count; //Кол-во строк
        /// <summary>
        /// Slots at or beyond G_count keep whatever they held before, such as the empty cards
        /// created by the constructor.
        /// </summary>
        private DictCard[] G_data;

        /// <summary>
        /// Preallocates size empty cards so a first load of up to size rows reuses them without
        /// resizing.
        /// </summary>
        public OneDictionary(uint size)
        {
            G_count = 0;
            G_data = new DictCard[size];
            for (uint i = 0; i < size; i++)
            {
                G_data[i] = new DictCard();
            }

        }
        private void Destroy()
        {
        }
       /// <summary>
       /// Linear scan over the whole array, not only the first G_count slots, returning the first
       /// matching index or -1. Unused preallocated cards have Id 0, so looking up id 0 can match
       /// one of them.
       /// </summary>
       private int _Id2Sequence(int _id)
        {
            int i;

            for (i = 0; i < G_data.Length; i++)
            {
                if (_id == (int)G_data[i].Id)
                {
                    return i;
                }
            }
            return (-1);
        }

        /// <summary>
        /// Disposes each card and shrinks the array to length zero, so the next load must grow the
        /// array for every row it reads.
        /// </summary>
        public void ClearData()
        {
            int i;
            for (i = 0; i < G_data.Length; i++)
            {
                if (G_data[i] != null)
                    G_data[i].Dispose();
            }
            Array.Resize(ref G_data, 0);
            G_count = 0;
        }
        
        /// <summary>
        /// Returns 0 on success, and -1 for an unrecognised type or any exception. All three
        /// queries yield nine columns in the same order, so one reader loop fills every card.
        /// </summary>
        public int  LoadData(System.Data.SQLite.SQLiteConnection connection, string tablename, Obvavan.DictList.dictList_T dic_type)
        {
            //Загрузить данные из таблицы БД
            System.Data.SQLite.SQLiteDataReader oDataReader;
            System.Data.SQLite.SQLiteCommand oSQLCmnd = null;
            DictCard oRow;
            string sqlReq = null;
            oDataReader = null;
            oRow = null;
            sqlReq = "";
            switch (dic_type)
            {
                case Obvavan.DictList.dictList_T.type_settings: sqlReq = "SELECT ID, Name, Title, Units, Range_min, Range_max, Def, Degree, Transcript FROM $table ORDER by id ASC"; break;
                // Parameter tables supply constant range 0..99999, default 0 and transcript 0 in
                // place of missing columns.
                case Obvavan.DictList.dictList_T.type_params: sqlReq = "SELECT ID, Name, Title, Units, 0, 99999, 0, Degree, 0 FROM $table ORDER by id ASC"; break;
                // Event tables also get empty units and degree 0, so their values scale by one.
                case Obvavan.DictList.dictList_T.type_events: sqlReq = "SELECT ID, Name, Title, '',    0, 99999, 0,    0   , 0 FROM $table ORDER by id ASC"; break;
                default: return (-1);
            }
     
            try
            {
                // Quotes the table name as an SQL identifier and doubles any embedded double
                // quote, so a"b becomes "a""b".
                sqlReq = sqlReq.Replace("$table", "\"" + tablename.Replace("\"", "\"\"") + "\"");
                // Only a dictionary that already holds rows is cleared; on the first load the
                // preallocated cards are overwritten in place.
                if (G_count > 0)
                    ClearData();

                oSQLCmnd = new System.Data.SQLite.SQLiteCommand(sqlReq, connection);
                
                connection.Open();
                oDataReader = oSQLCmnd.ExecuteReader();
                G_count = 0;
                while (oDataReader.Read())
                {
                    // Grows the array by exactly one slot per extra row. After ClearData, a 3-row
                    // table goes through lengths 1, 2 and 3.
                    if (G_count >= G_data.Length)
                    {
                        Array.Resize(ref G_data, G_data.Length + 1);
                        G_data[G_count] = new DictCard();
                    }
                    oRow = G_data[G_count];
                    // Each column is converted from its string form, so a NULL numeric column
                    // (empty string) makes Convert throw and the load fail with -1.
                    oRow.Def = Convert.ToInt32(oDataReader[6].ToString());
                    oRow.Degree = Convert.ToUInt32(oDataReader[7].ToString());
                    oRow.Id = Convert.ToUInt32(oDataReader[0].ToString());
                    oRow.Name = oDataReader[1].ToString();
                    oRow.RangeMax = Convert.ToInt32(oDataReader[5].ToString());
                    oRow.RangeMin = Convert.ToInt32(oDataReader[4].ToString());
                    oRow.Title = oDataReader[2].ToString();
                    oRow.Transcript = Convert.ToUInt32(oDataReader[8].ToString());
                    oRow.Units = oDataReader[3].ToString();
                    G_count += 1;
                }

                oDataReader.Close();
                connection.Close();

            }
            catch (Exception e)
            {
                Trace(e.ToString());
                // Cards filled before the failure stay in the array and G_count keeps their
                // number; BigDictionary clears them afterwards.
                if (oDataReader != null) oDataReader.Close();
                connection.Close();
                return (-1);
            }
            return 0;
        }

        public uint Count()
        {
            return G_count;
        }

        /// <summary>
        /// Returns the stored card itself rather than a copy, so changes made through it alter the
        /// dictionary contents.
        /// </summary>
        public DictCard  PtrDataByID(int id_data)
        {
            DictCard ret;
            int seq;

            seq = _Id2Sequence(id_data);
            if (seq == -1)
            {
                MessageBox.Show(string.Format("OneDictionary::PtrDataByID id_data={0} ", id_data));
                ret = null;
            }
            else
            {
                ret = G_data[seq];
            }
            return (ret);
        }
        /// <summary>
        /// Only the upper bound is checked against the array length, so an index between Count and
        /// that length returns an unused card.
        /// </summary>
        public DictCard  PtrDataBySequence(int id_sequence)
        {
            DictCard ret;
            if (id_sequence >= G_data.Length)
            {
                MessageBox.Show(string.Format("OneDictionary::PtrDataBySequence id_sequence={0} ", id_sequence));
                ret = null;
            }
            else
            {
                ret = G_data[id_sequence];
            }
            return (ret);
        }

        /// <summary>
        /// Covers every array slot. After a first load of 5 rows into the 100 preallocated cards,
        /// it returns 100 ids, 95 of them 0.
        /// </summary>
        public uint[] GetArrayIDs()
        {
            int i;
            uint[] ret = null;

            ret = new uint[G_data.Length];
            
            for (i = 0; i < G_data.Length; i++)
            {
                ret[i] = G_data[i].Id;
            }

            return ret;
        }

        /// <summary>
        /// Returns -1e9 when the id is not found, or when it is found only in a slot at or beyond
        /// G_count.
        /// </summary>
        public float ToNormal(uint id, uint value)
        {
            float ret;
            int seq;

            seq = _Id2Sequence((int)id);
            if (seq < 0)
            {
                ret = (-1e+9F);
            }
            else if (((uint)seq) >= G_count)
            {
                ret = (-1e+9F);
            }
            else
            {
                ret = G_data[seq].ToNormal(value);
            }
            return (ret);
        }
        public void Trace(string msg)
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Holds the three dictionaries, each preallocated with 100 cards, at the indices given by
    /// dictList_T.
    /// </summary>
    public class BigDictionary: IDisposable
    {
        private OneDictionary[] G_list;
        
        public BigDictionary()
        {
            G_list = new OneDictionary[3];
            for (uint i=0; i < 3; i++)
            {
                G_list[i] = new OneDictionary(100);
            } 
        }         

        private void Destroy()
        {
        }
        /// <summary>
        /// Loads settings, then params, then events. The first failure skips the remaining loads,
        /// clears all three dictionaries and returns -1; 0 means all three loaded.
        /// </summary>
        public int LoadData(System.Data.SQLite.SQLiteConnection connection,
            string table_dic_settings, string table_dic_params, string table_dic_events)
        {
            // Clearing first leaves every dictionary with an empty array, so each load grows its
            // array row by row.
            ClearData();// сброс результатов предыдущей загрузки данных
            int ret;
            if (G_list[(int)DictList.dictList_T.type_settings].LoadData(connection, table_dic_settings, DictList.dictList_T.type_settings) < 0)
            {
                ClearData();
                ret = (-1);
            }
            else if (G_list[(int)DictList.dictList_T.type_params].LoadData(connection, table_dic_params, DictList.dictList_T.type_params) < 0)
            {
                ClearData();
                ret = (-1);
            }
            else if (G_list[(int)DictList.dictList_T.type_events].LoadData(connection, table_dic_events, DictList.dictList_T.type_events) < 0)
            {
                ClearData();
                ret = (-1);
            }
            else ret = 0;
            return ret;
        }
        public void ClearData() //очистить библиотеки
        {
            int i;
            for (i = 0; i < G_list.Length; i++)
            {
                G_list[i].ClearData();
            }
        }
        /// <summary>
        /// Checks the dictionary index here; PtrDataByID may then show its own message box for an
        /// unknown row id.
        /// </summary>
        public DictCard  PrtRowByID(uint id_dic, uint id_data)
        {
            DictCard ret = null;
            if (id_dic >= G_list.Length)
            {
                MessageBox.Show(string.Format("BigDictionary::PrtRowByID {0} {1}", id_dic, id_data));
                ret = null;
            }
            else
            {
                ret = G_list[id_dic].PtrDataByID((int)id_data);
            }
            return (ret);
        }
        public DictCard PrtRowBySequence(uint id_dic, uint id_sequence)
        {
            DictCard ret;
            
            if (id_dic >= G_list.Length)
            {
                MessageBox.Show(string.Format("BigDictionary::PrtRowByID {0} {1}", id_dic, id_sequence));
                ret = null;
            }
            else
            {
                ret = G_list[id_dic].PtrDataBySequence((int)id_sequence);
            }
            return (ret);
        }   



        public uint CountDict()
        {
            return (uint)G_list.Length;
        }

        /// <summary>
        /// An out-of-range dictionary index gives 0 silently, unlike the row lookups, which show a
        /// message box.
        /// </summary>
        public uint CountRows(uint id_dic)
        {
            uint ret;
            if (id_dic >= G_list.Length)
            {
                ret = 0;
            }
            else
            {
                ret = G_list[id_dic].Count();
            }

            return (ret);
        }

        /// <summary>
        /// Returns the same -1e9 for a bad dictionary index as OneDictionary.ToNormal returns for a
        /// bad row, so the caller cannot tell the two cases apart.
        /// </summary>
        public float ToNormal(uint id_dic, uint id_row, uint value)
        {
            float ret;
            if (id_dic >= G_list.Length)
            {
                ret = (-1e+9F);
            }
            else
            {
                ret = G_list[id_dic].ToNormal(id_row, value);
            }
            return (ret);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public static class DictList
    {
        /// <summary>
        /// The numeric values double as indices into BigDictionary's array and must stay 0 to 2.
        /// </summary>
        public enum dictList_T { type_settings = 0, type_params = 1, type_events = 2 }
    }

    public class InterfaceStage
    {
        public enum eStage_T { eStage_First, eStage_Second }
    }

    /// <summary>
    /// Message helpers: trace_msg only writes to the trace listeners, while trace_err also shows
    /// the message to the user.
    /// </summary>
    public class Tracelog
    {
        //Вывод сообщений в консоль VS
        //1) Ошибки иников, заметки разработчика ...
        public Tracelog()
        {
        }
        public void trace_msg(string classname, string methodname, string message)
        {
            trace_msg(string.Format("{0}::{1} >> {2}", classname, methodname, message));
        }
        public void trace_msg(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }


        /// <summary>
        /// Prefixes the message with file name and line number labels before passing it to the
        /// plain overload.
        /// </summary>
        public void trace_err(string filename, int str_num, string methodname, string message)
        {
            trace_err(string.Format("файл{0}::Строка {1}::{2} >> {3}", filename,str_num, methodname, message));
        }

        public void trace_err(string classname, string methodname, string message)
        {
            trace_err(string.Format("{0}::{1} >> {2}", classname, methodname, message));
        }

        /// <summary>
        /// Writes an error-level trace entry, then shows a modal message box that blocks the
        /// calling thread until it is dismissed.
        /// </summary>
        public void trace_err(string message)
        {
            System.Diagnostics.Trace.TraceError(message);
            MessageBox.Show(message);
        }
    }
}
