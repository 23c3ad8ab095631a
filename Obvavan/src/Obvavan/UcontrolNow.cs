/*
 * Shows two name/value grids, parameters and settings, for one bookmark group read from a SQLite
 * file. ShowData clears both grids. Then, only while NowFlag is 1, it checks the G_hasParams and
 * G_hasSettings flags of the UcontrolCurr set through SetFormCurr, picks which panes are visible
 * and runs ShowParams, ShowSettings or both. Each loader first lists the bookmarked dictionary
 * entries with their ids and titles, and turns each id into a column name. It then reads those
 * columns from one record chosen by the number stored through SetStringNum or SetStrSetNum.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics; 
using System.IO; //выполняем файловые операции
using System.Xml.Serialization; //для сериализации и десериализации XML
using System.Reflection; // - для получения метаданных
using System.Xml; // - для работы с XML
using System.Windows.Forms.DataVisualization.Charting;
using System.Data.SQLite;
using FastReport;


namespace Obvavan
{
    public class UcontrolNow : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// ShowData loads data only while this is 1; any other value just clears both grids and the
        /// title.
        /// </summary>
        public int NowFlag;
        private string G_sFilePath = "";
        private string G_sStringNum = "";
        private string G_sStrSetNum = "";
        private Tracelog G_tracelog = null;
        private LocationForms G_location = null;
        /// <summary>
        /// Supplies the G_hasParams and G_hasSettings arrays that ShowData indexes by group id; it
        /// must be set through SetFormCurr before ShowData runs with NowFlag equal to 1.
        /// </summary>
        private UcontrolCurr G_fmCurr = null;
        public UcontrolNow(Tracelog tracelog, LocationForms location, string path)
        {
            // If construction fails part-way, the control is disposed before the exception is
            // rethrown.
            try
            {
                G_tracelog = tracelog;
                G_location = location;
                InitializeComponent();
                SetFilePath(path);
                ComboFill();

            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a horizontal main split whose upper half holds the parameters grid and lower
        /// half the settings grid; each half is split again, with a fixed, non-movable 15-pixel top
        /// panel for its caption label.
        /// </summary>
        private void InitializeComponent() {
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.splitContainerHead = new System.Windows.Forms.SplitContainer();
            this.label1 = new System.Windows.Forms.Label();
            this.DataGridParams = new System.Windows.Forms.DataGridView();
            this.splitContainerFoot = new System.Windows.Forms.SplitContainer();
            this.label2 = new System.Windows.Forms.Label();
            this.DataGridSettings = new System.Windows.Forms.DataGridView();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.splitContainerHead.Panel1.SuspendLayout();
            this.splitContainerHead.Panel2.SuspendLayout();
            this.splitContainerHead.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridParams)).BeginInit();
            this.splitContainerFoot.Panel1.SuspendLayout();
            this.splitContainerFoot.Panel2.SuspendLayout();
            this.splitContainerFoot.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.splitContainerHead);
            this.splitContainerMain.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel1_Paint);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.splitContainerFoot);
            this.splitContainerMain.Size = new System.Drawing.Size(734, 343);
            this.splitContainerMain.SplitterDistance = 168;
            this.splitContainerMain.TabIndex = 7;
            // 
            // splitContainerHead
            // 
            this.splitContainerHead.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerHead.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerHead.IsSplitterFixed = true;
            this.splitContainerHead.Location = new System.Drawing.Point(0, 0);
            this.splitContainerHead.Name = "splitContainerHead";
            this.splitContainerHead.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerHead.Panel1
            // 
            this.splitContainerHead.Panel1.Controls.Add(this.label1);
            this.splitContainerHead.Panel1MinSize = 15;
            // 
            // splitContainerHead.Panel2
            // 
            this.splitContainerHead.Panel2.Controls.Add(this.DataGridParams);
            this.splitContainerHead.Size = new System.Drawing.Size(732, 166);
            this.splitContainerHead.SplitterDistance = 15;
            this.splitContainerHead.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(2, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Парамеры";
            // 
            // DataGridParams
            // 
            this.DataGridParams.AllowUserToAddRows = false;
            this.DataGridParams.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DataGridParams.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DataGridParams.Location = new System.Drawing.Point(0, 0);
            this.DataGridParams.Name = "DataGridParams";
            this.DataGridParams.RowHeadersVisible = false;
            this.DataGridParams.Size = new System.Drawing.Size(732, 147);
            this.DataGridParams.TabIndex = 0;
            // 
            // splitContainerFoot
            // 
            this.splitContainerFoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerFoot.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerFoot.IsSplitterFixed = true;
            this.splitContainerFoot.Location = new System.Drawing.Point(0, 0);
            this.splitContainerFoot.Name = "splitContainerFoot";
            this.splitContainerFoot.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerFoot.Panel1
            // 
            this.splitContainerFoot.Panel1.Controls.Add(this.label2);
            this.splitContainerFoot.Panel1MinSize = 15;
            // 
            // splitContainerFoot.Panel2
            // 
            this.splitContainerFoot.Panel2.Controls.Add(this.DataGridSettings);
            this.splitContainerFoot.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel2_Paint);
            this.splitContainerFoot.Size = new System.Drawing.Size(732, 169);
            this.splitContainerFoot.SplitterDistance = 15;
            this.splitContainerFoot.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(1, 2);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Уставки";
            // 
            // DataGridSettings
            // 
            this.DataGridSettings.AllowUserToAddRows = false;
            this.DataGridSettings.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DataGridSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DataGridSettings.Location = new System.Drawing.Point(0, 0);
            this.DataGridSettings.Name = "DataGridSettings";
            this.DataGridSettings.RowHeadersVisible = false;
            this.DataGridSettings.Size = new System.Drawing.Size(732, 150);
            this.DataGridSettings.TabIndex = 0;
            // 
            // UcontrolNow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerMain);
            this.Name = "UcontrolNow";
            this.Size = new System.Drawing.Size(734, 343);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.splitContainerHead.Panel1.ResumeLayout(false);
            this.splitContainerHead.Panel1.PerformLayout();
            this.splitContainerHead.Panel2.ResumeLayout(false);
            this.splitContainerHead.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridParams)).EndInit();
            this.splitContainerFoot.Panel1.ResumeLayout(false);
            this.splitContainerFoot.Panel1.PerformLayout();
            this.splitContainerFoot.Panel2.ResumeLayout(false);
            this.splitContainerFoot.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridSettings)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.SplitContainer splitContainerMain;
        private System.Windows.Forms.SplitContainer splitContainerHead;
        private System.Windows.Forms.SplitContainer splitContainerFoot;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView DataGridParams;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DataGridView DataGridSettings;
        private System.ComponentModel.Container components = null;
        

        //Set Title
        public void SetTitle(string s)
        {
            this.Text = s;
        }

        //Parameter //Settings
        public int ShowData(int id, string database, string tbtype)
        {
            // Clearing first means that when the flags select none of the cases below (for example
            // both 0), the grids end up empty while panel visibility stays as the previous call
            // left it.
            Reset();
            DataGridParams.Visible = true;
            DataGridSettings.Visible = true;
            if (NowFlag == 1)
            {
                // Flags are compared with exactly 1 and 0 and the three tests exclude each other,
                // so at most one branch runs per call.
                if (G_fmCurr.G_hasParams[id] == 1 && G_fmCurr.G_hasSettings[id] == 1)
                {
                    
                    splitContainerMain.Panel1.Visible = true;
                    splitContainerMain.Panel2.Visible = true;
                    // Both panels are undocked here to undo the Fill docking that an earlier
                    // single-pane call may have set.
                    splitContainerMain.Panel2.Dock = DockStyle.None;
                    splitContainerMain.Panel1.Dock = DockStyle.None;
                    ShowParams(DataGridParams, id, database, tbtype);
                    ShowSettings(DataGridSettings, id, database);
                }

                if (G_fmCurr.G_hasParams[id] == 1 && G_fmCurr.G_hasSettings[id] == 0)
                {
                    splitContainerMain.Panel2.Visible = false;
                    splitContainerMain.Panel1.Visible = true;
                    splitContainerMain.Panel1.Dock = DockStyle.Fill;
                    ShowParams(DataGridParams, id, database, tbtype);
                }

                if (G_fmCurr.G_hasParams[id] == 0 && G_fmCurr.G_hasSettings[id] == 1)
                {
                    ShowSettings(DataGridSettings, id, database);
                    splitContainerMain.Panel1.Visible = false;
                    splitContainerMain.Panel2.Visible = true;
                    splitContainerMain.Panel2.Dock = DockStyle.Fill;
                }
                // The result is 0 on every path, whatever the loaders return.
                return 0;
            }
            else
            {
                return 0;
            }
        }

        //Set File Path
        public void SetFilePath(string path)
        {

            G_sFilePath = path;


        }
        //Get File Path
        public string GetFilePath()
        {
            return G_sFilePath;
        }

       //Set String Numbor
        public void SetStringNum(string _s) {

            G_sStringNum = _s;


        }
        //Get String Numbor
        public string GetStringNum() {

            return G_sStringNum;
        
        }


         //Set String Set = Id params

        public void SetStrSetNum(string _s) {

            G_sStrSetNum = _s;
        
        }

        public string GetStrSetNum(){
        
            return G_sStrSetNum;
        
        }

        public void SetFormCurr(UcontrolCurr _fmCurr) {
            G_fmCurr = _fmCurr;
        
        }

        public void SetNowFlag(int _flag) {
        
            NowFlag = _flag;
        
        }

        /// <summary>
        /// Removes rows only; the column definitions built by ShowParams and ShowSettings stay in
        /// place.
        /// </summary>
        private void Reset() {
            DataGridParams.Rows.Clear();
            DataGridSettings.Rows.Clear();
            this.SetTitle("");
        }

        /// <summary>
        /// Returns 0 on success and -1 on any exception, which G_tracelog reports, leaving the grid
        /// as it was before the failure; the caller ignores the result.
        /// </summary>
        private int ShowParams(DataGridView data_grid, int id, string database, string tbtype) {

            // Reads the parameter dictionary entries bookmarked with dic = 1 for group id, fetches
            // their values as columns of one tbtype row, and lists titles beside values.
            SQLiteDataReader query_reader = null;
            string[] p_str = null;
            string[] title_str = null;
            string p_list = null;
            string query = null;
            SQLiteConnection sqlCon = null;
            SQLiteCommand sqlCmd = null;

            try
            {

                int i = 0;

                //выбрать все  id_dictionary из таблицы паарметры


                query = "select params_dictionary.ID from bookmarks,params_dictionary where bookmarks.id_bm_group ="
                     + id + " AND bookmarks.dic = 1 AND bookmarks.id_dictionary =  params_dictionary.id;";


                // A fresh connection per call, closed in the finally block on every path.
                sqlCon = new SQLiteConnection((string.Format("Data Source={0}; Version=3;", database)));
                sqlCon.Open();
                sqlCmd = new SQLiteCommand(query, sqlCon);
                query_reader = sqlCmd.ExecuteReader();

                int k = 0;
                // Resizing the null array to length zero gives an empty array, which the loop then
                // grows by one element per row read.
                Array.Resize(ref p_str, 0);
                while (query_reader.Read())
                {
                    Array.Resize(ref p_str, p_str.Length + 1);
                    // Each dictionary ID becomes a column name by adding the prefix "p", so ID 12
                    // names column p12.
                    p_str[k] = "p" + query_reader[0];
                    k++;
                }
                query_reader.Close();


                //выбрать все title_str из таблицы паарметры параметры
                query = "select params_dictionary.title from bookmarks,params_dictionary where bookmarks.id_bm_group ="
                    + id + " AND bookmarks.dic = 1 AND bookmarks.id_dictionary =  params_dictionary.id;";

                // The title query reuses the same command and connection; titles are later paired
                // with values purely by position.
                sqlCmd.CommandText = query;
                query_reader = sqlCmd.ExecuteReader();
                int j = 0;
                Array.Resize(ref title_str, 0);
                while (query_reader.Read())
                {
                    Array.Resize(ref title_str, title_str.Length + 1);
                    title_str[j] = query_reader[0].ToString();
                    j++;
                }
                query_reader.Close();


                // Joins the column names with commas and no trailing comma: {"p3", "p7"} gives
                // "p3,p7".
                p_list = "";   //соединить p_str с ,

                for (int h = 0; h < p_str.Length; ++h)
                {
                    if (h != p_str.Length - 1)
                    {
                        p_list = p_list + p_str[h] + ",";
                    }
                    else
                    {
                        p_list = p_list + p_str[h];
                    }
                }

                // Each pass runs the same query, which selects every listed column, and keeps only
                // column h, overwriting the column name in p_str[h]; if several rows match, the
                // last one read wins. With no dictionary entries the loop never runs and no select
                // is sent.
                for (int h = 0; h < p_str.Length; ++h)
                {
                    // Only the first column gets the table prefix: with p_list "p3,p7" and tbtype
                    // T this reads select T.p3,p7 from T where T.id = @id.
                    query = "select " + tbtype + "." + p_list + " from " + tbtype + " where " + tbtype + ".id = @id";

                    sqlCmd.CommandText = query;
                    // Clearing before each add keeps exactly one @id parameter on the reused
                    // command.
                    sqlCmd.Parameters.Clear();
                    sqlCmd.Parameters.AddWithValue("@id", GetStringNum());

                    query_reader = sqlCmd.ExecuteReader();

                    while (query_reader.Read())
                    {
                        p_str[h] = query_reader[h].ToString();
                    }
                    query_reader.Close();


                }

                data_grid.Rows.Clear();

                // Two columns, name 190 px and value 63 px wide, and one row per title.
                data_grid.ColumnCount = 2;
                data_grid.Columns[0].Width = 190;
                data_grid.Columns[1].Width = 63;
                data_grid.Columns[0].Name = "Имя";
                data_grid.Columns[1].Name = "Знач.";
                data_grid.RowCount = title_str.Length;

                for (i = 0; i < title_str.Length; i++)
                {

                    data_grid[0, i].Value = title_str[i];
                    data_grid[1, i].Value = p_str[i];
                }

                return 0;
            }
            catch (Exception e)
            {
                // Logs the message tagged with the class and method names.
                G_tracelog.trace_err("UcontrolNow", "ShowParams", e.Message);
                return -1;
            }
            finally
            {
                if (query_reader != null)
                    query_reader.Close();
                if (sqlCon != null)
                    sqlCon.Dispose();
            }

        }

        /// <summary>
        /// Works like ShowParams but for settings: entries with dic = 0 come from
        /// settings_dictionary, values come from the fixed settings table, and the row is chosen by
        /// GetStrSetNum.
        /// </summary>
        private int ShowSettings(DataGridView data_grid, int id, string database)
        {

            SQLiteDataReader query_reader = null;
            string[] p_str = null;
            string[] title_str = null;
            string p_list = null;
            string query = null;
            SQLiteConnection sqlCon = null;
            SQLiteCommand sqlCmd = null;

            try
            {

                int i = 0;

                //выбрать все  id_dictionary из таблицы паарметры

                query = "select settings_dictionary.ID from bookmarks,settings_dictionary where bookmarks.id_bm_group ="
                     + id + " AND bookmarks.dic = 0 AND bookmarks.id_dictionary =  settings_dictionary.id;";


                sqlCon = new SQLiteConnection((string.Format("Data Source={0}; Version=3;", database)));
                sqlCon.Open();
                sqlCmd = new SQLiteCommand(query, sqlCon);
                query_reader = sqlCmd.ExecuteReader();

                int k = 0;
                Array.Resize(ref p_str, 0);
                while (query_reader.Read())
                {
                    Array.Resize(ref p_str, p_str.Length + 1);
                    p_str[k] = "p" + query_reader[0];
                    k++;
                }
                query_reader.Close();


                //выбрать все title_str из таблицы паарметры параметры
                query = "select settings_dictionary.title from bookmarks,settings_dictionary where bookmarks.id_bm_group ="
                    + id + " AND bookmarks.dic = 0 AND bookmarks.id_dictionary =  settings_dictionary.id;";

                sqlCmd.CommandText = query;
                query_reader = sqlCmd.ExecuteReader();
                int j = 0;
                Array.Resize(ref title_str, 0);
                while (query_reader.Read())
                {
                    Array.Resize(ref title_str, title_str.Length + 1);
                    title_str[j] = query_reader[0].ToString();
                    j++;
                }
                query_reader.Close();


                p_list = "";   //соединить p_str с ,

                for (int h = 0; h < p_str.Length; ++h)
                {
                    if (h != p_str.Length - 1)
                    {
                        p_list = p_list + p_str[h] + ",";
                    }
                    else
                    {
                        p_list = p_list + p_str[h];
                    }
                }

                for (int h = 0; h < p_str.Length; ++h)
                {
                    // A row before the first settings record has none: its value stays empty, not
                    // the column name.
                    p_str[h] = "";
                    // Same shape as in ShowParams, e.g. select settings.p3,p7 from settings where
                    // settings.id = @id.
                    query = "select settings." + p_list + " from settings where settings.id = @id";

                    sqlCmd.CommandText = query;
                    sqlCmd.Parameters.Clear();
                    sqlCmd.Parameters.AddWithValue("@id", GetStrSetNum());

                    query_reader = sqlCmd.ExecuteReader();

                    while (query_reader.Read())
                    {
                        p_str[h] = query_reader[h].ToString();
                    }
                    query_reader.Close();


                }

                data_grid.Rows.Clear();

                data_grid.ColumnCount = 2;
                data_grid.Columns[0].Width = 190;
                data_grid.Columns[1].Width = 63;
                data_grid.Columns[0].Name = "Имя";
                data_grid.Columns[1].Name = "Знач.";
                data_grid.RowCount = title_str.Length;

                for (i = 0; i < title_str.Length; i++)
                {

                    data_grid[0, i].Value = title_str[i];
                    data_grid[1, i].Value = p_str[i];
                }

                return 0;
            }
            catch (Exception e)
            {
                G_tracelog.trace_err("UcontrolNow", "ShowSettings", e.Message);
                return -1;
            }
            finally
            {
                if (query_reader != null)
                    query_reader.Close();
                if (sqlCon != null)
                    sqlCon.Dispose();
            }

        }


        // Combobox init
        private void ComboFill()
        {

        }

        // Trace
        private void Trace( string message) {
        }
        // ComboBox SelectedIndexChanged
        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e) {

        }
        /// <summary>
        /// Cancels the close and has G_location mark the eform_now entry invisible, so closing
        /// hides the form instead of destroying it.
        /// </summary>
        private void FormNow_FormClosing(object sender, FormClosingEventArgs e)
        {
            G_location.FormVisible(LocationForms.eform_t.eform_now, false);
            e.Cancel = true;
        }
        private void splitContainer1_Panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void splitContainer1_Panel2_Paint(object sender, PaintEventArgs e)
        {

        }

    }
}
