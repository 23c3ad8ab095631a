/*
 * Shows, in a two-column grid, the parameter and setting values of each bookmark group stored in
 * an SQLite file, either as of the latest record or for a record picked by a caller. The
 * constructor opens a connection that the control keeps, reads the latest params date, marks for
 * each group whether it has parameters and settings, writes the names into column 0, fills column
 * 1 with the latest values and keeps a copy of column 1. The first radio button puts that copy
 * back; the second refills column 1 through a new connection from the four strings a caller puts
 * in UparmsBox. Filling column 0 and filling column 1 share row positions, so both must follow the
 * same order of groups, labels and names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Data.SQLite;

namespace Obvavan
{
    public class UcontrolCurr : UserControl
    {
        private SplitContainer splitContainerMain;
        private Label label1;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        private DataGridView dataGrid;
        private System.ComponentModel.Container components;
        private Tracelog G_tracelog;
        private LocationForms G_location;
        /// <summary>
        /// Database file path, kept so radioButton2 can open its own connection.
        /// </summary>
        private string path;
        /// <summary>
        /// Opened in the constructor and held for the control's lifetime; released in
        /// DisposeResources.
        /// </summary>
        private SQLiteConnection G_connection;
        /// <summary>
        /// DTime of the params row with the largest id; shown in label1 for the latest-data view.
        /// </summary>
        private string G_sCurrDate;
        /// <summary>
        /// Column 1 text for each grid row, captured after the first fill with null cells stored as
        /// empty strings; radioButton1 copies it back row by row.
        /// </summary>
        private string[] G_secondColFinish;
        /// <summary>
        /// Index 0 holds the height and index 1 the width, as passed to the constructor.
        /// </summary>
        public int[] WindowDimensions;
        /// <summary>
        /// Read by radioButton2 as table name, record id, settings id and label text, in that
        /// order; the constructor only allocates four null entries, so a caller fills them before
        /// that button is clicked.
        /// </summary>
        public string[] UparmsBox;
        /// <summary>
        /// Set to 1 while the latest-data view is shown and to 0 after switching to the selected
        /// record.
        /// </summary>
        public int ReadMomentFlag;
        /// <summary>
        /// One entry per bookmark group index: 1 when the group has at least one parameter name,
        /// otherwise 0.
        /// </summary>
        public int[] G_hasParams;
        /// <summary>
        /// One entry per bookmark group index: 1 when the group has at least one setting name,
        /// otherwise 0.
        /// </summary>
        public int[] G_hasSettings;


        public UcontrolCurr(Tracelog tracelog, string _path,
                           int win_height, int win_width)
        {
            // Stays false if any step below throws, so the finally block disposes the control and
            // its connection, and the exception still propagates.
            bool initialized = false;
            try
            {
                InitializeComponent();

                SetFilePath(_path);

                G_connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", path));
                G_connection.Open();

                SetCurrDate(G_connection);

                // Both flag arrays must exist before FirstColumnFill and SecondColumnFill run,
                // because both index them by group.
                G_hasParams = ParamsEmptyChecking(G_connection);
                G_hasSettings = SettingsEmptyChecking(G_connection);

                
                // GridInit reads WindowDimensions and creates the two columns that FirstColumnFill
                // writes into, so it must come after SetWinDemensions and before the fill.
                SetWinDemensions(win_height, win_width);

                GridInit();
                FirstColumnFill(G_connection);

                _InitControl();
                // Fills column 1 with the latest params and settings records and keeps a copy of
                // the result.
                _InitGridSecondCol();
                ReadMomentFlag = 1;
                ReLabel(G_sCurrDate);
                UparmsBox = new String[4];
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    Dispose(true);
                }
            }
        }
        /// <summary>
        /// Either field may still be null if the constructor failed before assigning it, hence the
        /// checks.
        /// </summary>
        private void DisposeResources()
        {
            if (components != null) {
                components.Dispose();
            }
            if (G_connection != null) {
                G_connection.Dispose();
            }
            return;
        }
        /// <summary>
        /// Lays out a horizontal split with a fixed 30-pixel top panel that holds the two radio
        /// buttons and label1, with the grid filling the lower panel. The radio buttons are wired
        /// through Click, so a handler runs on every click, even on a button that is already
        /// checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGrid = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize) this.splitContainerMain).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) this.dataGrid).BeginInit();
            base.SuspendLayout();
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerMain.Location = new Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerMain.Panel1.Controls.Add(this.radioButton2);
            this.splitContainerMain.Panel1.Controls.Add(this.radioButton1);
            this.splitContainerMain.Panel1.Controls.Add(this.label1);
            this.splitContainerMain.Panel1MinSize = 30;
            this.splitContainerMain.Panel2.Controls.Add(this.dataGrid);
            this.splitContainerMain.Size = new Size(582, 306);
            this.splitContainerMain.SplitterDistance = 30;
            this.splitContainerMain.TabIndex = 0;
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new Point(238, 4);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new Size(227, 17);
            this.radioButton2.TabIndex = 3;
            this.radioButton2.Text = "Данные выбранной строки параметров";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.Click += new EventHandler(this.radioButton2_CheckedChanged);
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new Point(3, 4);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new Size(228, 17);
            this.radioButton1.TabIndex = 2;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Данные на момент снятия информации";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.Click += new EventHandler(this.radioButton1_CheckedChanged);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(532, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(35, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "label1";
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AllowUserToResizeColumns = false;
            this.dataGrid.AllowUserToResizeRows = false;
            this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.Location = new Point(0, 0);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.Size = new Size(582, 272);
            this.dataGrid.TabIndex = 0;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerMain);
            this.Name = "UcontrolCurr";
            this.Size = new Size(582, 306);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel1.PerformLayout();
            this.splitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) this.splitContainerMain).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) this.dataGrid).EndInit();
            base.ResumeLayout(false);
            return;
        }
        /// <summary>
        /// Returns one flag per bookmark group, matching group i by bookmarks.id_bm_group = i, so
        /// groups are taken as numbered 0 to count-1. A group gets 1 when the join through
        /// bookmarks with dic = 1 finds any params_dictionary title. Example: three groups where
        /// only group 2 has parameters give {0, 0, 1}.
        /// </summary>
        private int[] ParamsEmptyChecking(SQLiteConnection connection)
        {
            string query = null;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            int[] checker_res = null;

            query = "Select count() From bookmarks_list";
            command = new SQLiteCommand(query, connection);
            reader = command.ExecuteReader();
            checker_res = null;

            if (reader.Read())
            {
                // count() yields a single row, so the array is sized here; with zero groups it is
                // empty and the loop below does not run.
                checker_res = new int[Convert.ToInt32(reader[0])];
            }
            reader.Close();
            for (int i = 0; i < checker_res.Length; i = i + 1)
            {
                // The same command object is reused, and each pass counts the titles of one group.
                command.CommandText = "Select count() From " +
                                '(' +
                                    "Select params_dictionary.title From bookmarks,params_dictionary Where bookmarks.id_bm_group = " + i.ToString()
                                    + " AND bookmarks.dic = 1 AND bookmarks.id_dictionary =  params_dictionary.id" +
                                ')';
                reader = command.ExecuteReader();

                if (reader.Read())
                {
                    if (Convert.ToInt16(reader[0]) > 0)
                    {
                        checker_res[i] = 1;
                    }
                    else
                    {
                        checker_res[i] = 0;
                    }
                }
                reader.Close();
            }
            return checker_res;
        }
        /// <summary>
        /// Works like ParamsEmptyChecking, but counts settings_dictionary titles linked with dic =
        /// 0.
        /// </summary>
        private int[] SettingsEmptyChecking(SQLiteConnection connection)
        {
            string query = null;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            int[] checker_res = null;

            query = "Select count() From bookmarks_list";
            command = new SQLiteCommand(query, connection);
            reader = command.ExecuteReader();
            checker_res = null;

            if (reader.Read())
            {
                checker_res = new int[Convert.ToInt32(reader[0])];
            }
            reader.Close();
            for (int i = 0; i < checker_res.Length; i = i + 1)
            {
                command.CommandText = "Select count() From " +
                                '(' +
                                    "Select settings_dictionary.title From bookmarks,settings_dictionary Where bookmarks.id_bm_group = " + i.ToString()
                                    + " AND bookmarks.dic = 0 AND bookmarks.id_dictionary =  settings_dictionary.id" +
                                ')';
                reader = command.ExecuteReader();

                if (reader.Read())
                {
                    if (Convert.ToInt16(reader[0]) > 0)
                    {
                        checker_res[i] = 1;
                    }
                    else
                    {
                        checker_res[i] = 0;
                    }
                }
                reader.Close();
            }
            return checker_res;
        }
        /// <summary>
        /// Writes column 0. Each group gets a title row shaded in both cells. When it has
        /// parameters, a bold 'Параметры' label and one row per parameter title follow. When it has
        /// settings, a bold 'Уставки' label and the setting titles come next. Example: a group with
        /// two parameters and one setting takes rows 0 to 5 (title, label, p, p, label, s), and the
        /// next group starts at row 6.
        /// </summary>
        private void FirstColumnFill(SQLiteConnection connection)
        {
            string query = null;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            string[] bm_groups = null;

            query = "SELECT count() FROM bookmarks_list";
            command = new SQLiteCommand(query, connection);
            reader = command.ExecuteReader();
            int groups_size = 0;

            if (reader.Read())
            {
                groups_size = Convert.ToInt32(reader[0]);
            }

            // Titles are stored in read order, and the array index i_bm_gr is then used as the
            // id_bm_group value, the same numbering the flag arrays use.
            bm_groups = new string[groups_size];

            int i_bm_gr = 0;
            reader.Close();
            command.CommandText = "SELECT title FROM bookmarks_list";
            reader = command.ExecuteReader();

            while (reader.Read())
            {
                bm_groups[i_bm_gr] = reader[0].ToString();
                i_bm_gr = i_bm_gr + 1;
            }

            // i is the next grid row to write and runs across all groups, while i_bm_gr counts
            // groups.
            int i = 0;
            i_bm_gr = 0;
            reader.Close();
            for (; i_bm_gr < bm_groups.Length; i_bm_gr = i_bm_gr + 1)
            {

                command.CommandText = "select params_dictionary.title from bookmarks,params_dictionary where bookmarks.id_bm_group = "
                    + i_bm_gr.ToString() + " AND bookmarks.dic = 1 AND bookmarks.id_dictionary =  params_dictionary.id;";
                // Parameter titles are read only inside the hasParams branch; when the flag is 0,
                // the same join that produced the flag returns no rows.
                reader = command.ExecuteReader();

                dataGrid.Rows.Add();
                dataGrid.Rows[i].Cells[0].Value = bm_groups[i_bm_gr];
                dataGrid.Rows[i].Cells[0].Style.BackColor = Color.Bisque;
                dataGrid.Rows[i].Cells[1].Style.BackColor = Color.Bisque;
                i = i + 1;
                if (G_hasParams[i_bm_gr] == 1)
                {
                    dataGrid.Rows.Add();
                    dataGrid.Rows[i].Cells[0].Value = "Параметры";
                    dataGrid.Rows[i].Cells[0].Style.Font = new Font("Arial", 7.75f, FontStyle.Bold);
                    i = i + 1;
                    while (reader.Read())
                    {
                        dataGrid.Rows.Add();
                        dataGrid.Rows[i].Cells[0].Value = reader[0].ToString();
                        i = i + 1;
                    }
                }
                if (G_hasSettings[i_bm_gr] != 0)
                {
                    dataGrid.Rows.Add();
                    dataGrid.Rows[i].Cells[0].Value = "Уставки";
                    dataGrid.Rows[i].Cells[0].Style.Font = new Font("Arial", 7.75f, FontStyle.Bold);
                    i = i + 1;
                }

                reader.Close();

                // Setting titles are added without checking the flag; for a flag of 0 this join
                // returns no rows, so the label and the titles appear together or not at all.
                command.CommandText = "select settings_dictionary.title from bookmarks,settings_dictionary where bookmarks.id_bm_group = "
                    + i_bm_gr.ToString() + " AND bookmarks.dic = 0 AND bookmarks.id_dictionary = settings_dictionary.id;";
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    dataGrid.Rows.Add();
                    dataGrid.Rows[i].Cells[0].Value = reader[0].ToString();
                    i = i + 1;
                }
                reader.Close();
            }
        }
        /// <summary>
        /// Writes column 1 for every group from record id of table tbtype and settings record
        /// set_id. Both ids are placed into the SQL text as given, so the constructor can pass
        /// subqueries such as (select max(id) from params). i_full walks the rows laid out by
        /// FirstColumnFill and starts at 2 to skip group 0's title and 'Параметры' label.
        /// </summary>
        private void SecondColumnFill(SQLiteConnection connection, string tbtype, string id, string set_id)
        {
            string query = null;
            int i_full = 2;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            string[] params_parametres = null;
            string[] settings_parametres = null;

            query = "select count() from bookmarks_list";
            command = new SQLiteCommand(query, connection);
            reader = command.ExecuteReader();
            int groups_size = 0;

            if (reader.Read())
            {
                groups_size = Convert.ToInt32(reader[0]);
            }
            reader.Close();
            for (int i_bm_group = 0; i_bm_group < groups_size; i_bm_group = i_bm_group + 1)
            {
                command.CommandText = "select params_dictionary.ID from bookmarks,params_dictionary where bookmarks.id_bm_group ="
                    + i_bm_group.ToString() + " AND bookmarks.dic = 1 AND bookmarks.id_dictionary =  params_dictionary.id;";
                reader = command.ExecuteReader();

                // Both arrays are reset for each group and grow by one slot per ID read.
                params_parametres = new string[0];
                settings_parametres = new string[0];
                int i_par = 0;

                while (reader.Read())
                {
                    Array.Resize(ref params_parametres, params_parametres.Length + 1);
                    // Value-table columns are named 'p' followed by the dictionary ID; IDs 3 and 7
                    // give the list p3,p7.
                    params_parametres[i_par] = 'p' + reader[0].ToString();
                    i_par = i_par + 1;
                }
                i_par = 0;

                reader.Close();

                string param_list = "";
                for (int i = 0; i < params_parametres.Length; i = i + 1)
                {
                    if (i != (params_parametres.Length - 1))
                    {
                        param_list = param_list + params_parametres[i] + ",";
                    }
                    else
                    {
                        param_list = param_list + params_parametres[i];
                    }
                }
                // The same one-row query runs once per parameter, and each pass keeps only column
                // i, overwriting the array in place from names to values.
                for (int i = 0; i < params_parametres.Length; i = i + 1)
                {
                    // With the list p3,p7, tbtype params and id 5, the text is select params.p3,p7
                    // from params where params.id = 5.
                    query = "select " + tbtype + "." + param_list + " from " + tbtype + " where " + tbtype + ".id = " + id;
                    command.CommandText = query;
                    reader = command.ExecuteReader();

                    // If no row matches, the entry keeps its column name.
                    while (reader.Read())
                    {
                        params_parametres[i] = reader[i].ToString();
                    }
                    reader.Close();
                }

                if (G_hasParams[i_bm_group] == 1)
                {
                    for (int i = 0; i < params_parametres.Length; i = i + 1)
                    {
                        dataGrid.Rows[i_full].Cells[1].Value = params_parametres[i];
                        i_full = i_full + 1;
                    }
                    params_parametres = null;
                    // Skips one row: the 'Уставки' label when the group has settings, otherwise
                    // the next group's title.
                    i_full = i_full + 1;
                }
                // Settings
                command.CommandText = "select settings_dictionary.ID from bookmarks,settings_dictionary where bookmarks.id_bm_group ="
                    + i_bm_group.ToString() + " AND bookmarks.dic = 0 AND bookmarks.id_dictionary =  settings_dictionary.id;";
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Array.Resize(ref settings_parametres, settings_parametres.Length + 1);
                    settings_parametres[i_par] = 'p' + reader[0].ToString();
                    i_par = i_par + 1;
                }

                reader.Close();

                string settings_list = "";
                for (int i = 0; i < settings_parametres.Length; i = i + 1)
                {
                    if (i != (settings_parametres.Length - 1))
                    {
                        settings_list = settings_list + settings_parametres[i] + ",";
                    }
                    else
                    {
                        settings_list = settings_list + settings_parametres[i];
                    }
                }
                for (int i = 0; i < settings_parametres.Length; i = i + 1)
                {
                    // A row before the first settings record has none (set_id ""): its value stays
                    // empty, not the column name.
                    settings_parametres[i] = "";
                    if (set_id == "") continue;
                    query = "select settings." + settings_list + " from settings where settings.id = " + set_id;
                    command.CommandText = query;
                    reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        settings_parametres[i] = reader[i].ToString();
                    }
                    reader.Close();
                }

                // With settings, the +2 steps over the next group's title and 'Параметры' label;
                // without them, the +1 below and the +1 above do the same. Example from row 2: two
                // parameters and one setting write rows 2, 3 and 5 and leave i_full at 8.
                if (G_hasSettings[i_bm_group] == 1)
                {
                    for (int i = 0; i < settings_parametres.Length; i = i + 1)
                    {
                        dataGrid.Rows[i_full].Cells[1].Value = settings_parametres[i];
                        i_full = i_full + 1;
                    }
                    i_full = i_full + 2;
                    settings_parametres = null;
                }
                else
                {
                    i_full = i_full + 1;
                }
            }
        }
        /// <summary>
        /// Splits the width into two equal columns, each reduced by 30 pixels; a width of 600 gives
        /// two columns of 270.
        /// </summary>
        private void GridInit()
        {
            int col_width = (WindowDimensions[1] / 2) - 30;
            dataGrid.ColumnCount = 2;
            dataGrid.Columns[0].Width = col_width;
            dataGrid.Columns[1].Width = col_width;
            dataGrid.Columns[0].HeaderText = "Параметр / Уставка";
            dataGrid.Columns[1].HeaderText = "Значение";

            return;
        }
        private void SetFilePath(string _path)
        {
            path = _path;
        }
        /// <summary>
        /// If params is empty, G_sCurrDate keeps its previous value, which is null on the first
        /// call.
        /// </summary>
        private void SetCurrDate(SQLiteConnection connection)
        {
            string query = null;

            SQLiteCommand command = null;
            SQLiteDataReader reader = null;

            query = "Select DTime From params Where id = (Select max(id) From params)";
            command = new SQLiteCommand(query, connection);
            reader = command.ExecuteReader();

            if (reader.Read())
            {
                G_sCurrDate = reader.GetValue(0).ToString();
            }
            reader.Close();

            return;
        }
        /// <summary>
        /// Toggles ReadMomentFlag. On switching to 1 it queries the latest params and settings into
        /// column 1 and shows their date; on switching to 0 it only clears label1.
        /// </summary>
        private void ReadMoment_chbx_Click(object sender, EventArgs e)
        {
            int newFlag;
            if (ReadMomentFlag == 0)
            {
                newFlag = 1;
            }
            else
            {
                newFlag = 0;
            }
            ReadMomentFlag = newFlag;
            if (ReadMomentFlag == 1)
            {
                ShowData(G_connection, "params", "(select max(id) from params)", "(select max(id) from settings)");
                ReLabel(G_sCurrDate);
            }
            else
            {
                label1.Text = "";
            }
        }
        private void SetWinDemensions(int height, int width)
        {
            WindowDimensions = new int[2] { 0, 0 };
            WindowDimensions[0] = height;
            WindowDimensions[1] = width;

            return;
        }
        private void _InitControl()
        {
            return;
        }
        /// <summary>
        /// Must run after FirstColumnFill, since it writes into the rows laid out there and sizes
        /// the copy from RowCount.
        /// </summary>
        private void _InitGridSecondCol()
        {
            ShowData(G_connection, "params", "(select max(id) from params)", "(select max(id) from settings)");
            G_secondColFinish = new string[dataGrid.RowCount];

            object value = null;

            int i = 0;
            for (; i < dataGrid.RowCount; i = i + 1)
            {
                value = dataGrid[1, i].Value;
                if (value == null)
                {
                    G_secondColFinish[i] = "";
                }
                else
                {
                    G_secondColFinish[i] = value.ToString();
                }
            }
        }
        public void ReLabel(string labelText)
        {
            label1.Text = labelText;

            return;
        }
        /// <summary>
        /// Passes straight through to SecondColumnFill; tbtype, id and set_id go into the SQL text
        /// as given.
        /// </summary>
        public void ShowData(SQLiteConnection connection, string tbtype, string id, string set_id)
        {
            SecondColumnFill(connection, tbtype, id, set_id);

            return;
        }
        /// <summary>
        /// Restores column 1 from the copy without querying the database, so it shows the values
        /// read at construction even if the file has changed since.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {

            int i = 0;
            for (; i < dataGrid.RowCount; i = i + 1)
            {
                dataGrid[1, i].Value = G_secondColFinish[i];
            }


            ReLabel(G_sCurrDate);
            ReadMomentFlag = 1;
        }
        /// <summary>
        /// Uses a connection of its own, opened and closed on each click, instead of G_connection.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            SQLiteConnection connection = null;
            connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", path));
            connection.Open();

            dataGrid.Visible = false;
            ReadMomentFlag = 0;
            try
            {
                ShowData(connection, UparmsBox[0], UparmsBox[1], UparmsBox[2]);
                ReLabel(UparmsBox[3]);
            }
            finally
            {
                dataGrid.Visible = true; //Скрываем, потом отображаем
                connection.Close();
            }

            return;
        }

        private void splitContainer1_Panel2_Paint(object sender, PaintEventArgs e)
        {

        }
        /// <summary>
        /// With disposing true, components and the connection are released first, and base.Dispose
        /// still runs if that throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path the connection and components are left alone, and only the
                // base class cleans up.
                base.Dispose(false);
            }
            return;
        }
    }
}
