/*
 * Lists settings history records in a read-only, single-row-select grid filled from a SQLite file.
 * Initialization must run first: it creates the ReadSqlite reader tied to the grid and the
 * BindingSource that SettingsUstav binds the query result through. SettingsUstav rewrites the
 * configured column list, joins each settings record with its params record and dictionary title,
 * and binds the result. SetCursor then selects the row matching a given record id, and clicking
 * any data row calls the delegate supplied through SetDelegateCursor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.IO; //выполняем файловые операции
using System.Xml.Serialization; //для сериализации и десериализации XML
using System.Reflection; // - для получения метаданных
using System.Xml; // - для работы с XML
using System.Data.SQLite;
 

namespace Obvavan
{
    public class UcontrolUstav : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.DataGridView GridUstavki;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.BindingSource G_BindingSource = null;
        private ReadSqlite G_readSqliteUstav = null;
        private Tracelog G_tracelog = null;
        private LocationForms G_location = null;
        private UInt32 amtRowsSethist; //количество записей уставок
        private string G_fileHistory;
        /// <summary>
        /// SetCursor acts only when this is "params".
        /// </summary>
        private string G_tableParams;
        /// <summary>
        /// Column list for SettingsUstav, written with u. aliases, some of which are rewritten
        /// there.
        /// </summary>
        private string G_columsName;

        UcontrolNow G_fmNow = null;
        /// <summary>
        /// Called on every click on a data row, so it must be set through SetDelegateCursor before
        /// the grid is used.
        /// </summary>
        private DelegateDoParam delegateParams = null;
        PageNavigation G_pageNavParams = null;

        public UcontrolUstav(Tracelog tracelog, LocationForms location, UcontrolNow fmNow)
        {
            try
            {
                G_fmNow = fmNow;
                G_location = location;
                G_tracelog = tracelog;
                InitializeComponent();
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

        private void InitializeComponent() {
            this.GridUstavki = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.GridUstavki)).BeginInit();
            this.SuspendLayout();
            // 
            // GridUstavki
            // 
            this.GridUstavki.AllowUserToAddRows = false;
            this.GridUstavki.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GridUstavki.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GridUstavki.Location = new System.Drawing.Point(0, 0);
            this.GridUstavki.MultiSelect = false;
            this.GridUstavki.Name = "GridUstavki";
            this.GridUstavki.ReadOnly = true;
            this.GridUstavki.RowHeadersVisible = false;
            this.GridUstavki.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.GridUstavki.Size = new System.Drawing.Size(776, 395);
            this.GridUstavki.TabIndex = 0;
            this.GridUstavki.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.GridUstavki_CellMouseClick);
            // 
            // UcontrolUstav
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.GridUstavki);
            this.Name = "UcontrolUstav";
            this.Size = new System.Drawing.Size(776, 395);
            ((System.ComponentModel.ISupportInitialize)(this.GridUstavki)).EndInit();
            this.ResumeLayout(false);

        }

        
        //Инициализация необходимых классов и объектов
        public  void Initialization()
        {

            // Must run before SetDataGridHeaders or SettingsUstav, which use the reader and
            // binding source created here.
            G_BindingSource = new BindingSource();
            G_readSqliteUstav = new ReadSqlite();
            G_readSqliteUstav.SetDataGridView(GridUstavki);
            G_pageNavParams = new PageNavigation();

        }
        /// <summary>
        /// Задать заголовки DataGrid
        /// </summary>
        public void SetDataGridHeaders(string[] dataGridHeaders)
        {
            // The third header is replaced in the caller's own array, because arrays are passed by
            // reference; arrays with two or fewer entries are left unchanged.
            if (dataGridHeaders.Length > 2)
            {
                dataGridHeaders[2] = "Дата и время";
            }
            G_readSqliteUstav.SetFieldsName(dataGridHeaders);
            G_readSqliteUstav.SetFieldsDefault();

        }
        /// <summary>
        /// Задать имя файла с историей
        /// </summary>
        /// <param name="filename">имя файла</param>
        public void SetFilePath(string filename)
        {
            G_fileHistory = filename;
        }
        /// <summary>
        /// Получить имя файла истории
        /// </summary>
        /// <returns> имя файла истории</returns>
        public string GetFilePath()
        {
            return G_fileHistory;
        }

        /// <summary>
        /// Задать количество записей уставок
        /// </summary>
        /// <param name="amount">Количество записей</param>
        public void SetAmtRowsSethist(UInt32 amount)
        {
            amtRowsSethist = amount;
        }

        public void SetTableParams(string table)
        {
            G_tableParams = table;
        }
        public void SetColumsName(string columns)
        {
            G_columsName = columns;
        }

        public void SetCursor(string id)
        {
            // Nothing happens unless the table is "params" and at least one settings record has
            // been counted.
            if (G_tableParams != "params" || amtRowsSethist < 1)
            {
                return;
            }
            int lastRow = -1;
            int rowId = 0;
            int RowCount = 0;
            int i = 0;
            bool passed = false;
            // id must be numeric text, or Convert throws.
            int targetId = Convert.ToInt32(id);

            i = 0;
            RowCount = (int)amtRowsSethist;
            // The grid's own row count overrides the stored amount; with zero rows the loop does
            // not run and the selection is removed below.
            RowCount = GridUstavki.RowCount;
            passed = false;
            // Walks down until the first ID above the target and keeps the row before it: IDs 2,
            // 5, 9 with target 6 select the row with ID 5, while target 1 stops at once and leaves
            // lastRow at -1.
            while (i < RowCount && !passed)
            {

                rowId = -1;
                rowId = Convert.ToInt32(GridUstavki.Rows[i].Cells["ID"].Value);
                if (rowId <= targetId)
                {
                    lastRow = i;
                    i++;
                }
                else
                {
                    passed = true;
                }
            }
            

            if (lastRow == -1)
            {
                GridUstavki.CurrentCell = null;
                return;
            }

            GridUstavki.CurrentCell = GridUstavki.Rows[lastRow].Cells["ID"];
        }

        public string GetIdUstav()
        {
            // Needs a current row; when there is none, CurrentRow is null.
            int i = GridUstavki.CurrentRow.Index;
            return GridUstavki.Rows[i].Cells["ID"].Value.ToString();
        }

        public void SettingsUstav()
        {
            // With no settings records no query runs and the grid keeps its current data source.
            if (amtRowsSethist < 1)
            {
                return;
            }

            string query = null;
            string columns = null;
            string tables = null;

            // Swaps the dictionary id for its title and the user-right column for the time from
            // the matching params row, so "u.Id_settings_dic, u.User_right" becomes "d.title,
            // p.DTime".
            columns = G_columsName.Replace("u.Id_settings_dic", "d.title");
            columns = columns.Replace("u.User_right", "p.DTime");
            tables = string.Format("{0} AS u, {1} AS p ", "settings", "params");

            // SQL - запрос к историям пользователей
            query = "SELECT " + columns + " FROM " + tables + " LEFT  OUTER JOIN " + "settings_dictionary" + " AS d ON  (u.Id_settings_dic =d.id) WHERE u.id = p.id ;";

            // Settings records without a params record of the same id are dropped by the WHERE
            // clause, while the left join keeps records without a dictionary entry and gives them
            // a null title.
            G_BindingSource.DataSource = G_readSqliteUstav.GetData(GetFilePath(), query);
            // Clears any earlier filter so every fetched row is shown.
            G_BindingSource.RemoveFilter();
            GridUstavki.DataSource = G_BindingSource;

        }

        public void SetDelegateCursor(DelegateDoParam delegateCursor)
        {
            delegateParams = delegateCursor;
        }
        public void SetPageNavParams(PageNavigation pageNavigation)
        {

            G_pageNavParams = pageNavigation;
        }

        private  void InterceptFormClosing(object sender, FormClosingEventArgs e)
        {

            // Cancels the close and marks the eform_ustav entry invisible, so the form is hidden
            // instead of destroyed.
            G_location.FormVisible(LocationForms.eform_t.eform_ustav, false);
            e.Cancel = true;
        }

        private void GridUstavki_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {


            // Row index -1 is the column header row, so header clicks do not call the delegate.
            if (e.RowIndex == -1)
            {
                return;
            }

            delegateParams();
        }

    }
}
