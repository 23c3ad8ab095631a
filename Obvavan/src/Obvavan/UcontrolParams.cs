/*
 * Shows one page of a history table read from an SQLite file, filtered by period and event, and
 * keeps sibling views on its selected row. The host sets the file path, row totals and sibling
 * controls, then calls Initialization, which loads dictionary, column and event lists and creates
 * one PageNavigation for this table and a general one shared with two charts. SetTableParams then
 * picks the table and resets paging. After that each control changes navigation state or a filter
 * string, SetTable loads the page, and GetNav sets buttons and calls SetCursor, which pushes the
 * current row to the other views.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;  
namespace Obvavan
{
	
	/// <summary>
	/// The controls are built by InitializeComponent inside the constructor, while all database
	/// state is loaded later by Initialization and SettingsTable.
	/// </summary>
	public class UcontrolParams : System.Windows.Forms.UserControl{
		System.Windows.Forms.Panel pnHead;
		System.Windows.Forms.Panel pnRight;
		/// <summary>
		/// Shows the ID of the row under the cursor; SetCursor writes it, and the box is disabled,
		/// so the user cannot edit it.
		/// </summary>
		System.Windows.Forms.TextBox tbCurNumb;
		System.Windows.Forms.Label lbCountRows;
		System.Windows.Forms.Button btPrev;
		System.Windows.Forms.Button btBack;
		System.Windows.Forms.Label allPages;
		System.Windows.Forms.Button btNext;
		System.Windows.Forms.Button btForward;
		/// <summary>
		/// Page size typed by the user; SetNav reads it when Execute is pressed and GetNav writes
		/// back the size in use.
		/// </summary>
		System.Windows.Forms.TextBox tbRows;
		/// <summary>
		/// Zero-based row offset the page should start at; SetNav reads it on Execute and GetNav
		/// rewrites it with the current page start.
		/// </summary>
		System.Windows.Forms.TextBox tbLine;
		System.Windows.Forms.Label linesOnPage;
		System.Windows.Forms.Panel pnFoot;
		System.Windows.Forms.Button btUpdate;
		System.Windows.Forms.SplitContainer splitContainer1;
		System.Windows.Forms.GroupBox gbChekedFields;
		/// <summary>
		/// Item 0 is "all", and item i (i ≥ 1) drives grid column i, so grid column 0 has no item
		/// and stays shown.
		/// </summary>
		System.Windows.Forms.CheckedListBox checkedFields;
		System.Windows.Forms.GroupBox gbChekedEvents;
		/// <summary>
		/// Item 0 is "all", and item i (i ≥ 1) stands for event G_eventList[i - 1];
		/// checkedEvents_Click turns the checked set into G_filterEvents.
		/// </summary>
		System.Windows.Forms.CheckedListBox checkedEvents;
		System.Windows.Forms.ComboBox cbListPage;
		System.Windows.Forms.Label goOnLine;
		System.Windows.Forms.LinkLabel labelSetPeriod;
		/// <summary>
		/// Together with tbStartTime it shows the user period; both boxes are read-only and are
		/// written by GetNav, DataFilter and SettingsTable.
		/// </summary>
		System.Windows.Forms.TextBox tbEndTime;
		System.Windows.Forms.TextBox tbStartTime;
        /// <summary>
        /// Starts checked; while it is checked, each navigation step and each event filter change
        /// also redraws both charts through SyncWithCharts.
        /// </summary>
        private System.Windows.Forms.CheckBox chBoxChart;
        private System.Windows.Forms.Label lbSearchRows;
        private System.Windows.Forms.Button btToStart;
        private System.Windows.Forms.Button btToEnd;
        private System.Windows.Forms.SplitContainer splitContainerMain;
        /// <summary>
        /// Read-only, with no user-added rows and full-row selection; its DataSource is
        /// G_SourceParams, which every SetTable call rebinds to a new DataTable.
        /// </summary>
        private System.Windows.Forms.DataGridView GridHistory;
        private System.Windows.Forms.SplitContainer splitContainerLeft;
        /// <summary>
        /// Collapses or expands the left settings column; its own text, "&lt;" or "&gt;", is the
        /// state that hiden_btn_Click tests.
        /// </summary>
        private System.Windows.Forms.Button hiden_btn;
        private System.Windows.Forms.ToolTip Option_tip;
        private System.Windows.Forms.Label label1;
        #region Переменные
		/// <summary>
		/// Three entries written by SetCursor: the current row ID, the file path and the table
		/// name, in that order.
		/// </summary>
		public string[] UparamsBox;
        private System.Windows.Forms.Label lbFromTo;
		public string[] G_checkedParams;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Service column nicknames, each followed by a comma, the last one included; ServiceList
        /// starts it and ReportSettingsCheckBoxList rebuilds it from the visible columns.
        /// </summary>
        public string G_sCheckedServiceColumns;
        /// <summary>
        /// Grid parameter columns written as "p" plus a dictionary ID; GridParamsList joins all of
        /// them, ReportSettingsCheckBoxList keeps only the visible ones.
        /// </summary>
        public string G_sCheckedParamsColumns;
        /// <summary>
        /// SELECT statement for a report; InitReportString builds it over all columns of params,
        /// SetReportColumns over the visible columns of the current table.
        /// </summary>
        public string G_ReportString;

        
        /// <summary>
        /// Text bounds of the shown period, set by SettingsTable from the table's first and last
        /// rows and by labelSetPeriod_Click from the chosen period.
        /// </summary>
        public string G_beginTime;
        public string G_endTime;
        /// <summary>
        /// Each G_has flag is 1 when its service column is among the visible services and 0
        /// otherwise; Initialization starts the events and defenses flags at 1.
        /// </summary>
        public int G_hasEvents;
        public int G_hasDefenses;
        public int G_hasDTime;
        public int G_hasCodeKSU;
        public int G_hasCodePUPCH;
        /// <summary>
        /// Zero-based positions of these columns among the report's selected columns, set by
        /// SetCheckedEventsAndDefensesColumnsNumber; the first two get start values in
        /// SetDefaultEventsAndDefensesColumnsNumber.
        /// </summary>
        public int G_eventColumnNumber;
        public int G_defenseColumnNuber;
        public int G_dtimeColumnNumber;
        public int G_CodeKSUColumnNumber;
        public int G_CodePUPCHColumnNumber;
        /// <summary>
        /// Visible subsets; InitCheckedAry first points them at the full arrays, and
        /// ReportSettingsCheckBoxList then replaces them with new arrays.
        /// </summary>
        public string[] G_aryWithCheckedServices;
        public string[] G_aryWithCheckedGridParams;
        /// <summary>
        /// Service nicknames without the first params_service row, whose column is grid column 0
        /// and has no checklist item.
        /// </summary>
        private string[] G_aryWithServices;
        private string[] G_aryWithGridParams;
        /// <summary>
        /// Row count of params_service including that first row, so it equals the number of leading
        /// service columns in the grid.
        /// </summary>
        private int G_serviceCount;
        /// <summary>
        /// Number of distinct dictionary IDs in grid_params; the grid parameter columns start at
        /// index G_serviceCount.
        /// </summary>
        private int G_gridParamsCount;

		/// <summary>
		/// Tab index from the host; SetCursor redraws the current-values view only when it is 3.
		/// </summary>
		int SelectedTabIndex;
        /// <summary>
        /// Window height at index 0 and width at index 1, as passed to the constructor.
        /// </summary>
        int[] WindowDemension;
        Tracelog G_tracelog;
        /// <summary>
        /// Grid column index of the rotation-speed parameter, computed by SetRotSpeedNumber and
        /// read by PaintTable for every row.
        /// </summary>
        int G_RotSpeedColNum;
        /// <summary>
        /// Select list for SetTable: "p." plus every service nickname, then "p.p" plus every
        /// grid_params dictionary ID, in grid column order.
        /// </summary>
        string G_columsName;
        ReadSqlite G_readSqlite;
        SqlMaster G_sqlMaster;
        FieldsCollector G_fieldsCollector;
        /// <summary>
        /// One row per event that occurs in params: the ID at index 0 and the title at index 1,
        /// ordered by ID.
        /// </summary>
        string[,] G_eventList;
        string[,] G_EventsAry;
        System.Windows.Forms.BindingSource G_SourceParams;
        BigDictionary G_BigDictionary;
        /// <summary>
        /// Paging state of this table, read and written through its Get and Set pairs; it is built
        /// with DoParams as its delegate.
        /// </summary>
        PageNavigation G_pageNavigation;
        /// <summary>
        /// General navigation shared with both charts; SyncWithCharts, SettingsTable and
        /// labelSetPeriod_Click copy this table's state into it, and DoParams copies it back.
        /// </summary>
        PageNavigation G_GeNavigation;
        UcontrolTree G_fmTree;
        UcontrolChart G_fmChart;
        UcontrolChart G_fmSevChart;
        UcontrolNow G_fmNow;
        UcontrolUstav G_fmUstav;
        UcontrolStats G_fmStats;
        UcontrolCurr G_fmCurr;
        System.Windows.Forms.SplitContainer G_topSplit;
        /// <summary>
        /// Name of the table being shown; it is pasted into the SQL text as it stands.
        /// </summary>
        string G_tableParams;
        /// <summary>
        /// Column titles: service titles, then dictionary titles for the grid_params IDs, so index
        /// k names grid column k.
        /// </summary>
        string[] G_HeadersParams;

        /// <summary>
        /// Row total of the chosen table, picked by SetAmtRowsTable from amtRowsParhist or
        /// amtRowsErhist and used by SettingsTable as the absolute row count.
        /// </summary>
        uint amtRows_table;
        uint amtRowsErhist;
        uint amtRowsParhist;
        string G_fileHistory;
        /// <summary>
        /// SQL condition on events such as "e.ID IN (3,7)", or "" for none; SetTable and
        /// SetCursor(string) append it after " and ".
        /// </summary>
        String G_filterEvents;
        /// <summary>
        /// SQL condition on DTime from the period dialog, or "" for none.
        /// </summary>
        String G_filterDateTime;
        String G_filterNumUstav;
        LocationForms G_location;
        int G_readMomentFlag;
        #endregion

        /// <summary>
        /// Only records the sizes and dependencies and builds the controls; no database work
        /// happens until Initialization.
        /// </summary>
        public UcontrolParams(Tracelog tracelog, LocationForms location, int win_height, int win_width)
        {
            // Stays false if InitializeComponent or an earlier step throws, so the finally block
            // releases the half-built control before the exception leaves the constructor.
            bool initialized = false;
            try
            {
                SetWinDemension(win_height, win_width);

                this.UparamsBox = new string[3];


                this.G_tracelog = tracelog;
                this.G_location = location;
                InitializeComponent();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
		}

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // On explicit disposal the component container is freed first, and the finally block
            // still runs the base disposal if that throws.
            if (disposing)
            {
                try
                {
                   
                    DisposeComponents(); 
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path only the base release runs and the component container is
                // not touched.
                base.Dispose(false);
            }
        }

        void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }

        }


        /// <summary>
        /// Builds the layout: a header panel with the period link, time boxes and sync check box; a
        /// footer with navigation buttons, row inputs and counters; and a main split holding a
        /// collapsible settings column with the field and event checklists on the left and the
        /// history grid on the right. Layout is suspended for all containers while properties are
        /// set and resumed at the end. The two checklist Click handlers are not hooked here but in
        /// Initialization.
        /// </summary>
        void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.pnHead = new System.Windows.Forms.Panel();
            this.chBoxChart = new System.Windows.Forms.CheckBox();
            this.tbEndTime = new System.Windows.Forms.TextBox();
            this.tbStartTime = new System.Windows.Forms.TextBox();
            this.labelSetPeriod = new System.Windows.Forms.LinkLabel();
            this.pnRight = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.gbChekedFields = new System.Windows.Forms.GroupBox();
            this.checkedFields = new System.Windows.Forms.CheckedListBox();
            this.gbChekedEvents = new System.Windows.Forms.GroupBox();
            this.checkedEvents = new System.Windows.Forms.CheckedListBox();
            this.goOnLine = new System.Windows.Forms.Label();
            this.btUpdate = new System.Windows.Forms.Button();
            this.pnFoot = new System.Windows.Forms.Panel();
            this.lbFromTo = new System.Windows.Forms.Label();
            this.btToEnd = new System.Windows.Forms.Button();
            this.btToStart = new System.Windows.Forms.Button();
            this.lbSearchRows = new System.Windows.Forms.Label();
            this.cbListPage = new System.Windows.Forms.ComboBox();
            this.tbCurNumb = new System.Windows.Forms.TextBox();
            this.lbCountRows = new System.Windows.Forms.Label();
            this.btPrev = new System.Windows.Forms.Button();
            this.btBack = new System.Windows.Forms.Button();
            this.allPages = new System.Windows.Forms.Label();
            this.btNext = new System.Windows.Forms.Button();
            this.btForward = new System.Windows.Forms.Button();
            this.tbRows = new System.Windows.Forms.TextBox();
            this.tbLine = new System.Windows.Forms.TextBox();
            this.linesOnPage = new System.Windows.Forms.Label();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.splitContainerLeft = new System.Windows.Forms.SplitContainer();
            this.label1 = new System.Windows.Forms.Label();
            this.hiden_btn = new System.Windows.Forms.Button();
            this.GridHistory = new System.Windows.Forms.DataGridView();
            this.Option_tip = new System.Windows.Forms.ToolTip(this.components);
            this.pnHead.SuspendLayout();
            this.pnRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.gbChekedFields.SuspendLayout();
            this.gbChekedEvents.SuspendLayout();
            this.pnFoot.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerLeft)).BeginInit();
            this.splitContainerLeft.Panel1.SuspendLayout();
            this.splitContainerLeft.Panel2.SuspendLayout();
            this.splitContainerLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridHistory)).BeginInit();
            this.SuspendLayout();
            // 
            // pnHead
            // 
            this.pnHead.Controls.Add(this.chBoxChart);
            this.pnHead.Controls.Add(this.tbEndTime);
            this.pnHead.Controls.Add(this.tbStartTime);
            this.pnHead.Controls.Add(this.labelSetPeriod);
            this.pnHead.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnHead.Location = new System.Drawing.Point(0, 0);
            this.pnHead.Name = "pnHead";
            this.pnHead.Size = new System.Drawing.Size(951, 30);
            this.pnHead.TabIndex = 0;
            // 
            // chBoxChart
            // 
            this.chBoxChart.Checked = true;
            this.chBoxChart.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chBoxChart.ForeColor = System.Drawing.Color.Black;
            this.chBoxChart.Location = new System.Drawing.Point(464, 5);
            this.chBoxChart.Name = "chBoxChart";
            this.chBoxChart.Size = new System.Drawing.Size(259, 24);
            this.chBoxChart.TabIndex = 9;
            this.chBoxChart.Text = "Синхронизировать таблицу с графиками";
            this.chBoxChart.UseVisualStyleBackColor = true;
            this.chBoxChart.Click += new System.EventHandler(this.chBoxChart_Click);
            // 
            // tbEndTime
            // 
            this.tbEndTime.Enabled = false;
            this.tbEndTime.Location = new System.Drawing.Point(334, 6);
            this.tbEndTime.Name = "tbEndTime";
            this.tbEndTime.ReadOnly = true;
            this.tbEndTime.Size = new System.Drawing.Size(124, 20);
            this.tbEndTime.TabIndex = 6;
            // 
            // tbStartTime
            // 
            this.tbStartTime.Enabled = false;
            this.tbStartTime.Location = new System.Drawing.Point(204, 6);
            this.tbStartTime.Name = "tbStartTime";
            this.tbStartTime.ReadOnly = true;
            this.tbStartTime.Size = new System.Drawing.Size(124, 20);
            this.tbStartTime.TabIndex = 5;
            // 
            // labelSetPeriod
            // 
            this.labelSetPeriod.AutoSize = true;
            this.labelSetPeriod.Location = new System.Drawing.Point(27, 9);
            this.labelSetPeriod.Name = "labelSetPeriod";
            this.labelSetPeriod.Size = new System.Drawing.Size(146, 13);
            this.labelSetPeriod.TabIndex = 3;
            this.labelSetPeriod.TabStop = true;
            this.labelSetPeriod.Text = "Время начала и окончания:";
            this.labelSetPeriod.Click += new System.EventHandler(this.labelSetPeriod_Click);
            // 
            // pnRight
            // 
            this.pnRight.Controls.Add(this.splitContainer1);
            this.pnRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnRight.Location = new System.Drawing.Point(0, 0);
            this.pnRight.Name = "pnRight";
            this.pnRight.Size = new System.Drawing.Size(200, 413);
            this.pnRight.TabIndex = 1;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.gbChekedFields);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.gbChekedEvents);
            this.splitContainer1.Size = new System.Drawing.Size(200, 413);
            this.splitContainer1.SplitterDistance = 184;
            this.splitContainer1.TabIndex = 0;
            // 
            // gbChekedFields
            // 
            this.gbChekedFields.Controls.Add(this.checkedFields);
            this.gbChekedFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbChekedFields.Location = new System.Drawing.Point(0, 0);
            this.gbChekedFields.Name = "gbChekedFields";
            this.gbChekedFields.Size = new System.Drawing.Size(200, 184);
            this.gbChekedFields.TabIndex = 7;
            this.gbChekedFields.TabStop = false;
            this.gbChekedFields.Text = "Отображать столбцы";
            // 
            // checkedFields
            // 
            this.checkedFields.CheckOnClick = true;
            this.checkedFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkedFields.FormattingEnabled = true;
            this.checkedFields.Location = new System.Drawing.Point(3, 16);
            this.checkedFields.Name = "checkedFields";
            this.checkedFields.Size = new System.Drawing.Size(194, 165);
            this.checkedFields.TabIndex = 5;
            // 
            // gbChekedEvents
            // 
            this.gbChekedEvents.Controls.Add(this.checkedEvents);
            this.gbChekedEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbChekedEvents.Location = new System.Drawing.Point(0, 0);
            this.gbChekedEvents.Name = "gbChekedEvents";
            this.gbChekedEvents.Size = new System.Drawing.Size(200, 225);
            this.gbChekedEvents.TabIndex = 6;
            this.gbChekedEvents.TabStop = false;
            this.gbChekedEvents.Text = "Отображать события";
            this.gbChekedEvents.Enter += new System.EventHandler(this.gbChekedEvents_Enter);
            // 
            // checkedEvents
            // 
            this.checkedEvents.CheckOnClick = true;
            this.checkedEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkedEvents.FormattingEnabled = true;
            this.checkedEvents.Location = new System.Drawing.Point(3, 16);
            this.checkedEvents.Name = "checkedEvents";
            this.checkedEvents.Size = new System.Drawing.Size(194, 206);
            this.checkedEvents.TabIndex = 6;
            // 
            // goOnLine
            // 
            this.goOnLine.AutoSize = true;
            this.goOnLine.ForeColor = System.Drawing.Color.DimGray;
            this.goOnLine.Location = new System.Drawing.Point(317, 15);
            this.goOnLine.Name = "goOnLine";
            this.goOnLine.Size = new System.Drawing.Size(105, 13);
            this.goOnLine.TabIndex = 8;
            this.goOnLine.Text = "Перейти на строку:";
            // 
            // btUpdate
            // 
            this.btUpdate.ForeColor = System.Drawing.Color.Black;
            this.btUpdate.Location = new System.Drawing.Point(643, 8);
            this.btUpdate.Name = "btUpdate";
            this.btUpdate.Size = new System.Drawing.Size(83, 27);
            this.btUpdate.TabIndex = 2;
            this.btUpdate.Text = "Выполнить";
            this.btUpdate.UseVisualStyleBackColor = true;
            this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
            // 
            // pnFoot
            // 
            this.pnFoot.Controls.Add(this.lbFromTo);
            this.pnFoot.Controls.Add(this.btToEnd);
            this.pnFoot.Controls.Add(this.btToStart);
            this.pnFoot.Controls.Add(this.lbSearchRows);
            this.pnFoot.Controls.Add(this.cbListPage);
            this.pnFoot.Controls.Add(this.btUpdate);
            this.pnFoot.Controls.Add(this.tbCurNumb);
            this.pnFoot.Controls.Add(this.lbCountRows);
            this.pnFoot.Controls.Add(this.btPrev);
            this.pnFoot.Controls.Add(this.btBack);
            this.pnFoot.Controls.Add(this.goOnLine);
            this.pnFoot.Controls.Add(this.allPages);
            this.pnFoot.Controls.Add(this.btNext);
            this.pnFoot.Controls.Add(this.btForward);
            this.pnFoot.Controls.Add(this.tbRows);
            this.pnFoot.Controls.Add(this.tbLine);
            this.pnFoot.Controls.Add(this.linesOnPage);
            this.pnFoot.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnFoot.Location = new System.Drawing.Point(0, 472);
            this.pnFoot.Name = "pnFoot";
            this.pnFoot.Size = new System.Drawing.Size(951, 75);
            this.pnFoot.TabIndex = 2;
            // 
            // lbFromTo
            // 
            this.lbFromTo.AutoSize = true;
            this.lbFromTo.ForeColor = System.Drawing.Color.DimGray;
            this.lbFromTo.Location = new System.Drawing.Point(186, 51);
            this.lbFromTo.Name = "lbFromTo";
            this.lbFromTo.Size = new System.Drawing.Size(28, 13);
            this.lbFromTo.TabIndex = 19;
            this.lbFromTo.Text = "с по";
            // 
            // btToEnd
            // 
            this.btToEnd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btToEnd.Location = new System.Drawing.Point(282, 8);
            this.btToEnd.Name = "btToEnd";
            this.btToEnd.Size = new System.Drawing.Size(23, 27);
            this.btToEnd.TabIndex = 18;
            this.btToEnd.Text = ">|";
            this.btToEnd.UseVisualStyleBackColor = true;
            this.btToEnd.Click += new System.EventHandler(this.btToEnd_Click);
            // 
            // btToStart
            // 
            this.btToStart.Enabled = false;
            this.btToStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btToStart.Location = new System.Drawing.Point(15, 8);
            this.btToStart.Name = "btToStart";
            this.btToStart.Size = new System.Drawing.Size(23, 27);
            this.btToStart.TabIndex = 17;
            this.btToStart.Text = "|<";
            this.btToStart.UseVisualStyleBackColor = true;
            this.btToStart.Click += new System.EventHandler(this.btToStart_Click);
            // 
            // lbSearchRows
            // 
            this.lbSearchRows.AutoSize = true;
            this.lbSearchRows.ForeColor = System.Drawing.Color.DimGray;
            this.lbSearchRows.Location = new System.Drawing.Point(12, 51);
            this.lbSearchRows.Name = "lbSearchRows";
            this.lbSearchRows.Size = new System.Drawing.Size(96, 13);
            this.lbSearchRows.TabIndex = 16;
            this.lbSearchRows.Text = "Найдено записей";
            // 
            // cbListPage
            // 
            this.cbListPage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbListPage.FormattingEnabled = true;
            this.cbListPage.Location = new System.Drawing.Point(817, 22);
            this.cbListPage.Name = "cbListPage";
            this.cbListPage.Size = new System.Drawing.Size(49, 21);
            this.cbListPage.TabIndex = 15;
            this.cbListPage.Visible = false;
            // 
            // tbCurNumb
            // 
            this.tbCurNumb.Enabled = false;
            this.tbCurNumb.Location = new System.Drawing.Point(137, 12);
            this.tbCurNumb.Name = "tbCurNumb";
            this.tbCurNumb.Size = new System.Drawing.Size(46, 20);
            this.tbCurNumb.TabIndex = 13;
            this.tbCurNumb.TextChanged += new System.EventHandler(this.tbCurNumb_TextChanged);
            // 
            // lbCountRows
            // 
            this.lbCountRows.AutoSize = true;
            this.lbCountRows.ForeColor = System.Drawing.Color.DimGray;
            this.lbCountRows.Location = new System.Drawing.Point(186, 38);
            this.lbCountRows.Name = "lbCountRows";
            this.lbCountRows.Size = new System.Drawing.Size(115, 13);
            this.lbCountRows.TabIndex = 12;
            this.lbCountRows.Text = "Отображено записей";
            // 
            // btPrev
            // 
            this.btPrev.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btPrev.Location = new System.Drawing.Point(95, 8);
            this.btPrev.Name = "btPrev";
            this.btPrev.Size = new System.Drawing.Size(36, 27);
            this.btPrev.TabIndex = 11;
            this.btPrev.Text = "<";
            this.btPrev.UseVisualStyleBackColor = true;
            this.btPrev.Click += new System.EventHandler(this.btPrev_Click);
            // 
            // btBack
            // 
            this.btBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btBack.Location = new System.Drawing.Point(44, 8);
            this.btBack.Name = "btBack";
            this.btBack.Size = new System.Drawing.Size(45, 27);
            this.btBack.TabIndex = 10;
            this.btBack.Text = "<<";
            this.btBack.UseVisualStyleBackColor = true;
            this.btBack.Click += new System.EventHandler(this.btBack_Click);
            // 
            // allPages
            // 
            this.allPages.AutoSize = true;
            this.allPages.ForeColor = System.Drawing.Color.DimGray;
            this.allPages.Location = new System.Drawing.Point(12, 38);
            this.allPages.Name = "allPages";
            this.allPages.Size = new System.Drawing.Size(82, 13);
            this.allPages.TabIndex = 7;
            this.allPages.Text = "Всего записей";
            // 
            // btNext
            // 
            this.btNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btNext.Location = new System.Drawing.Point(189, 8);
            this.btNext.Name = "btNext";
            this.btNext.Size = new System.Drawing.Size(36, 27);
            this.btNext.TabIndex = 9;
            this.btNext.Text = ">";
            this.btNext.UseVisualStyleBackColor = true;
            this.btNext.Click += new System.EventHandler(this.btNext_Click);
            // 
            // btForward
            // 
            this.btForward.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btForward.Location = new System.Drawing.Point(231, 8);
            this.btForward.Name = "btForward";
            this.btForward.Size = new System.Drawing.Size(45, 27);
            this.btForward.TabIndex = 8;
            this.btForward.Text = ">>";
            this.btForward.UseVisualStyleBackColor = true;
            this.btForward.Click += new System.EventHandler(this.btForward_Click);
            // 
            // tbRows
            // 
            this.tbRows.Location = new System.Drawing.Point(591, 12);
            this.tbRows.Name = "tbRows";
            this.tbRows.Size = new System.Drawing.Size(46, 20);
            this.tbRows.TabIndex = 6;
            // 
            // tbLine
            // 
            this.tbLine.Location = new System.Drawing.Point(428, 12);
            this.tbLine.Name = "tbLine";
            this.tbLine.Size = new System.Drawing.Size(46, 20);
            this.tbLine.TabIndex = 4;
            // 
            // linesOnPage
            // 
            this.linesOnPage.AutoSize = true;
            this.linesOnPage.ForeColor = System.Drawing.Color.DimGray;
            this.linesOnPage.Location = new System.Drawing.Point(480, 15);
            this.linesOnPage.Name = "linesOnPage";
            this.linesOnPage.Size = new System.Drawing.Size(105, 13);
            this.linesOnPage.TabIndex = 3;
            this.linesOnPage.Text = "Строк на странице:";
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 30);
            this.splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.splitContainerLeft);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.GridHistory);
            this.splitContainerMain.Size = new System.Drawing.Size(951, 442);
            this.splitContainerMain.SplitterDistance = 200;
            this.splitContainerMain.TabIndex = 3;
            // 
            // splitContainerLeft
            // 
            this.splitContainerLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerLeft.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerLeft.Location = new System.Drawing.Point(0, 0);
            this.splitContainerLeft.Name = "splitContainerLeft";
            this.splitContainerLeft.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerLeft.Panel1
            // 
            this.splitContainerLeft.Panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(180)))), ((int)(((byte)(209)))));
            this.splitContainerLeft.Panel1.Controls.Add(this.label1);
            this.splitContainerLeft.Panel1.Controls.Add(this.hiden_btn);
            this.splitContainerLeft.Panel1MinSize = 20;
            // 
            // splitContainerLeft.Panel2
            // 
            this.splitContainerLeft.Panel2.Controls.Add(this.pnRight);
            this.splitContainerLeft.Panel2MinSize = 20;
            this.splitContainerLeft.Size = new System.Drawing.Size(200, 442);
            this.splitContainerLeft.SplitterDistance = 25;
            this.splitContainerLeft.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(27, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Настройки";
            // 
            // hiden_btn
            // 
            this.hiden_btn.Dock = System.Windows.Forms.DockStyle.Left;
            this.hiden_btn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.hiden_btn.Location = new System.Drawing.Point(0, 0);
            this.hiden_btn.Name = "hiden_btn";
            this.hiden_btn.Size = new System.Drawing.Size(25, 25);
            this.hiden_btn.TabIndex = 0;
            this.hiden_btn.Text = "<";
            this.Option_tip.SetToolTip(this.hiden_btn, "Скрыть дополнительные настройки");
            this.hiden_btn.UseVisualStyleBackColor = true;
            this.hiden_btn.Click += new System.EventHandler(this.hiden_btn_Click);
            // 
            // GridHistory
            // 
            this.GridHistory.AllowUserToAddRows = false;
            this.GridHistory.AllowUserToResizeRows = false;
            this.GridHistory.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GridHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GridHistory.Location = new System.Drawing.Point(0, 0);
            this.GridHistory.Name = "GridHistory";
            this.GridHistory.ReadOnly = true;
            this.GridHistory.RowHeadersVisible = false;
            this.GridHistory.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.GridHistory.Size = new System.Drawing.Size(747, 442);
            this.GridHistory.TabIndex = 0;
            this.GridHistory.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.GridHistory_CellMouseClick);
            // 
            // UcontrolParams
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.pnFoot);
            this.Controls.Add(this.pnHead);
            this.Name = "UcontrolParams";
            this.Size = new System.Drawing.Size(951, 547);
            this.pnHead.ResumeLayout(false);
            this.pnHead.PerformLayout();
            this.pnRight.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.gbChekedFields.ResumeLayout(false);
            this.gbChekedEvents.ResumeLayout(false);
            this.pnFoot.ResumeLayout(false);
            this.pnFoot.PerformLayout();
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.splitContainerLeft.Panel1.ResumeLayout(false);
            this.splitContainerLeft.Panel1.PerformLayout();
            this.splitContainerLeft.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerLeft)).EndInit();
            this.splitContainerLeft.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GridHistory)).EndInit();
            this.ResumeLayout(false);

		}

            /// <summary>
            /// Must run after SetFilePath and the SetForm calls and before SetTableParams; inside
            /// it, later steps read what earlier ones loaded.
            /// </summary>
            public void Initialization()
            {
                   DelegateDoParam delPage = null,delUstav = null;
                 
                // The dictionary comes first because SetHeadersParams and SetTableUstav look
                // column titles up in it.
                this.G_BigDictionary = new BigDictionary();

                this.G_readSqlite = new ReadSqlite();
                this.G_sqlMaster = new SqlMaster(G_tracelog);
                this.G_readSqlite.SetDataGridView(this.GridHistory);

                // SetAllListBox fills the event checklist and G_eventList, which SetFilterEvents
                // reads; SetTableUstav sends the settings columns to G_fmUstav.
                this.SetDictionary();
                this.SetAllListBox();
                this.SetFilterEvents();
                this.SetTableUstav();

                // The period filter starts empty, while the event filter was just built by
                // SetFilterEvents.
                this.G_filterDateTime = "";
                this.G_filterNumUstav = "";


                // This table's navigation takes DoParams as its delegate; the general one is built
                // without any.
                delPage = new DelegateDoParam(this.DoParams);
                this.G_pageNavigation = new PageNavigation(delPage);

                this.G_GeNavigation = new PageNavigation();

                // Both charts receive the same two navigation objects as this control.
                this.G_fmChart.SetPageNavParams(this.G_pageNavigation);
                this.G_fmChart.SetPageNavGeneral(this.G_GeNavigation);

                this.G_fmSevChart.SetPageNavParams(this.G_pageNavigation);
                this.G_fmSevChart.SetPageNavGeneral(this.G_GeNavigation);

                this.G_fmUstav.SetPageNavParams(this.G_pageNavigation);
                // G_fmUstav gets DelegateUstav, which moves this table to the settings record that
                // control reports through GetIdUstav.
                delUstav = new DelegateDoParam(this.DelegateUstav);
                this.G_fmUstav.SetDelegateCursor(delUstav);

                this.G_SourceParams = new System.Windows.Forms.BindingSource();
                
                // The checklist handlers are attached only here, so clicks before Initialization
                // change nothing.
                this.checkedFields.Click += new EventHandler(this.checkedParams_Click);
                this.checkedEvents.Click += new EventHandler(this.checkedEvents_Click);
                // These read the file to fix the rotation-speed column, the service and grid
                // parameter lists, the report string and the default column positions;
                // InitCheckedAry must follow ServiceList and GridParamsList because it shares
                // their arrays.
                SetRotSpeedNumber();
                ServiceList();
                GridParamsList();
                InitCheckedAry();
                InitReportString();
                SetDefaultEventsAndDefensesColumnsNumber();
                // Both flags start at 1, as every column is visible at first.
                G_hasEvents = 1;
                G_hasDefenses = 1;
            }

            /// <summary>
            /// Every query opens its own connection on this path, so it must be set before
            /// Initialization.
            /// </summary>
            public void SetFilePath(string filename)
            {
                this.G_fileHistory = filename;
            }

            public string GetFilePath()
            {
                return this.G_fileHistory;
            }

            public void SetFormTree(UcontrolTree fmTree)
            {
                this.G_fmTree = fmTree;
            }

            public void SetFormNow(UcontrolNow fmNow)
            {
                this.G_fmNow = fmNow;
            }

            public void SetFormChart(UcontrolChart fmChart)
            {
                this.G_fmChart = fmChart;
            }

            public void SetFormSevChart(UcontrolChart fmSevChart)
            {
                this.G_fmSevChart = fmSevChart;
            }

            public void SetFormUstav(UcontrolUstav fmUstav)
            {
                this.G_fmUstav = fmUstav;
            }

            public void SetFormCurr(UcontrolCurr fmCurr)
            {
                this.G_fmCurr = fmCurr;
            }

            public void SetTopSplit(System.Windows.Forms.SplitContainer topSplit)
            {
                this.G_topSplit = topSplit;
            }

            public void SetAmtRowsErhist(uint amount)
            {
                this.amtRowsErhist = amount;
            }

            public void SetAmtRowsParhist(uint amount)
            {
                this.amtRowsParhist = amount;
            }

            /// <summary>
            /// Picks the row total for a history index and stores it for SettingsTable, which reads
            /// amtRows_table, so call it before SetTableParams. Index 1 gives the erhist total, 0
            /// and any other value the params total; for example index 1 with amtRowsErhist at 5000
            /// returns 5000.
            /// </summary>
            public uint SetAmtRowsTable(int idxHistory)
            {
                this.amtRows_table = 0;
                switch (idxHistory)
                {
                    case 0:
                        this.amtRows_table = this.amtRowsParhist;
                        break;

                    case 1:
                        this.amtRows_table = this.amtRowsErhist;
                        break;

                    default:
                        this.amtRows_table = this.amtRowsParhist;
                        break;
                }
                return this.amtRows_table;
            }

            /// <summary>
            /// Setting the table resets paging and both charts through SettingsTable.
            /// </summary>
            public void SetTableParams(string s)
            {
                this.G_tableParams = s;
                this.SettingsTable();
            }

            public string GetTableParams()
            {
                return this.G_tableParams;
            }

            public void SetReadMomentFlag(int _flag)
            {
                this.G_readMomentFlag = _flag;
            }

            public int GetReadMomentFlag()
            {
                return this.G_readMomentFlag;
            }

            /// <summary>
            /// Re-reads the headers and checklist items from the file, then reloads the current
            /// page.
            /// </summary>
            public void UpdateColTable()
            {
                this.SetHeadersParams();
                this.SetTable();
            }

            /// <summary>
            /// Stored for SetCursor, which redraws the current-values view only when this is 3.
            /// </summary>
            public void SetSelectedTabIndex(int _tabIndex)
            {
                this.SelectedTabIndex = _tabIndex;
            }






            /// <summary>
            /// Colors the ID cell of each loaded row: light yellow when the rotation-speed value is
            /// 0, light green otherwise, and red when the text in column 2 is one of three stop or
            /// protection messages, which overrides the speed color. Returns 0, or -1 after logging
            /// when any cell read fails; the loop stops at that row, so later rows keep their old
            /// colors.
            /// </summary>
            public int PaintTable()
            {
                int num;
                string msgErr = "";
                try
                {
                    System.Drawing.Color cLemonChiffonColor = System.Drawing.Color.LemonChiffon;
                    System.Drawing.Color cGreenColor = System.Drawing.Color.LightGreen;
                    System.Drawing.Color cRedColor = System.Drawing.Color.Red;

                    int k = this.GridHistory.RowCount;
                    for (int i = 0; i < k; i++)
                    {
                        msgErr = this.GridHistory.Rows[i].Cells[2].Value.ToString();

                        if (System.Convert.ToInt32(this.GridHistory.Rows[i].Cells[this.G_RotSpeedColNum].Value) == 0)
                        {
                            this.GridHistory.Rows[i].Cells["ID"].Style.BackColor = cLemonChiffonColor;
                        }
                        if (System.Convert.ToInt32(this.GridHistory.Rows[i].Cells[this.G_RotSpeedColNum].Value) != 0)
                        {
                            this.GridHistory.Rows[i].Cells["ID"].Style.BackColor = cGreenColor;
                        }
                        // Exact string match, so any other text keeps the speed color.
                        if (((msgErr == "Срабатывание защиты") || (msgErr == "Стоп по неисправности")) || (msgErr == "Стоп по защите"))
                        {
                            this.GridHistory.Rows[i].Cells["ID"].Style.BackColor = cRedColor;
                        }
                    }
                    // Fixed widths of 45 and 125 pixels for the first two columns, set again on
                    // every repaint.
                    this.GridHistory.Columns[0].Width = 0x2d;
                    this.GridHistory.Columns[1].Width = 0x7d;
                    num = 0;
                }
				catch (System.Exception ex)
				{
					msgErr = ex.ToString();
					G_tracelog.trace_err("UcontrolParams.cpp",1564, "PaintTable()", msgErr);
					num = -1;
				}
                return num;
            }


            /// <summary>
            /// Counts the params_service rows, then finds the grid_params ID whose dictionary entry
            /// is the required parameter named rotating_speed, and sets the column as ID + count -
            /// 1. Grid columns list the services first and then the grid parameters, so with 5
            /// service columns and ID 3 the column is 3 + 5 - 1 = 7. If no row matches, the ID
            /// stays 0 and the result is count - 1. On failure it logs, returns -1 and keeps the
            /// old column number.
            /// </summary>
            public int SetRotSpeedNumber()
            {
                SQLiteDataReader rd;
                SQLiteConnection co;
                SQLiteCommand cn;
                int num;
                System.Exception ex;
                string msgErr = "";
                co = null;
                cn = null;
                rd = null;
                ex = null;
                msgErr = "";
                int idGridParam = 0;
                int count = 0;
                msgErr = "SELECT count() FROM params_service;";
                try
                {
                    co = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3",
                        GetFilePath()));
                    co.Open();
                    cn = new SQLiteCommand(msgErr, co);
                    rd = cn.ExecuteReader();
                    if (rd.Read())
                    {
                        count = Convert.ToInt32(rd[0]);
                    }
                    rd.Close();
                    cn.CommandText = "SELECT ID FROM grid_params WHERE id_dictionary = ";
                    cn.CommandText += "(SELECT id_dictionary FROM params_required WHERE Nicname = 'rotating_speed');";
                    rd = cn.ExecuteReader();
                    if (rd.Read())
                    {
                        idGridParam = Convert.ToInt32(rd[0]);
                    }
                    this.G_RotSpeedColNum = idGridParam + count - 1;

                    num = 0;
                }
                catch (Exception ex1)
                {
                    ex = ex1;
                    msgErr = ex1.ToString();
                    G_tracelog.trace_err("UcontrolParams.cpp", 1592, "SetRotSpeedNumber()", msgErr);
					num = -1;
                }
                return num;
            }


            /// <summary>
            /// Stores the caller's array reference itself, so later changes by the caller show here
            /// and through GetEventsAry.
            /// </summary>
            public int SetEventsAry(string[,] ary)
            {
                System.Exception ex;
                string msgErr = "";
                int num = 0;
                try
                {
                    this.G_EventsAry = ary;
                    num = 0;
                }
                catch (System.Exception exception1)
                {
                    ex = exception1;
                    msgErr = ex.ToString();
                    this.G_tracelog.trace_err("UcontrolParams", "SetEventsAry(array<String^, 2>^ ary)", msgErr);
                }

                return num;
            }

            public string[,] GetEventsAry()
            {
                return this.G_EventsAry;
            }

            private void SetWinDemension(int win_height, int wi_width)
            {
                this.WindowDemension = new int[2];
                this.WindowDemension[0] = win_height;
                this.WindowDemension[1] = wi_width;
            }

            /// <summary>
            /// Rebuilds a checklist with "all" at index 0 and the names after it, every item
            /// checked; item i then maps to itemsName[i - 1], which the click handlers and
            /// CheckedList rely on.
            /// </summary>
            private void SetFields(System.Windows.Forms.CheckedListBox checkedItems, string[] itemsName)
            {
                checkedItems.Items.Clear();
                checkedItems.Items.Add("Все", true);
                for (int i = 0; i < itemsName.Length; i++)
                {
                    string itemName = itemsName[i];
                    checkedItems.Items.Add(itemName, true);
                }
            }

            /// <summary>
            /// Fills column 0 of _ary with column names in grid order, skipping the first
            /// params_service row, then "p" plus each distinct grid_params dictionary ID; column 1
            /// keeps the caller's "1" or "0" visibility flags. It then builds G_ReportString from
            /// the names flagged "1". For example, names DTime, ID_Events, p4, p9 with flags 1, 0,
            /// 0, 1 give "SELECT DTime,p9 FROM params" when params is the current table.
            /// </summary>
            private void SetReportColumns(string[,] _ary)
            {
                int irow;
                SQLiteDataReader reader;
                SQLiteCommand command;
                string query = "";
                SQLiteConnection connection = null;
                command = null;
                reader = null;
                int countService = 0;
                connection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;",
                    this.GetFilePath()));
                connection.Open();
                command = new SQLiteCommand("SELECT count() FROM (SELECT Nicname FROM params_service);", connection);
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    countService = Convert.ToInt32(reader[0].ToString());
                }
                countService--;
                reader.Close();

                command.CommandText = "SELECT Nicname FROM params_service;";
                reader = command.ExecuteReader();
                irow = 0;
                while (reader.Read())
                {
                    if (irow == 0)
                    {
                        irow++;

                    }
                    else
                    {
                        _ary[irow - 1, 0] = reader[0].ToString();
                        irow++;
                    }
                }
                reader.Close();

                command.CommandText = "SELECT DISTINCT id_dictionary FROM grid_params;";
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    _ary[irow - 1, 0] = "p" + reader[0].ToString();
                    irow++;
                }
                // Two columns per row, so half the element count is the row count.
                int countRow = _ary.Length / 2;
                query = "SELECT ";
                for (int i = 0; i < countRow; i++)
                {
                    if (_ary[i, 1] == "1")
                    {
                        query = query + _ary[i, 0] + ",";
                    }
                }
                // Drops the comma after the last chosen name.
                query = query.Remove(query.Length - 1);

                query = query + " FROM " + G_tableParams;
                this.G_ReportString = query;
                connection.Close();
            }

            /// <summary>
            /// Returns one flag per item after "all": 1 when checked, 0 when not. The selected
            /// item's flag is then inverted, matching the click handlers here, which read that
            /// item's state as it was before the click. For items all, A, B, C with A and C checked
            /// and B selected, the first pass gives 1,0,1 and the inversion gives 1,1,1.
            /// SelectedIndex 0 or -1 skips the inversion.
            /// </summary>
            private uint[] CheckedList(System.Windows.Forms.CheckedListBox checkedList)
            {
                uint[] checkedIndex = null;
                int countChecked = checkedList.Items.Count;
                Array.Resize<uint>(ref checkedIndex, countChecked - 1);

                for (int indx = 1; indx < countChecked; indx++)
                {
                    checkedIndex[indx - 1] = checkedList.CheckedIndices.Contains(indx) ? 1u : 0u;
                }

                int idx = checkedList.SelectedIndex;
                if (idx > 0)
                {
                    checkedIndex[idx - 1] = (checkedList.CheckedIndices.Contains(idx) == false) ? 1u : 0u;
                }
                return checkedIndex;
            }

            /// <summary>
            /// Collects the names of items whose flag from CheckedList is set, reading item i + 1
            /// to step over "all"; returns an empty array when none is set.
            /// </summary>
            private string[] GetCheckedItems(System.Windows.Forms.CheckedListBox checkedItems)
            {

                string[] checkedName = new string[0];
                uint[] checkedIndex = CheckedList(checkedItems);

                for (int i = 0; i < checkedIndex.Length; i++)
                {
                    if (checkedIndex[i] != 0)
                    {
				Array.Resize<string>(ref checkedName, checkedName.Length + 1);
				checkedName[checkedName.Length - 1] = checkedItems.Items[i + 1].ToString();
                    }

                }

                return checkedName;
            }

            /// <summary>
            /// Returns what LoadData returns for the settings, params and events dictionary tables;
            /// the connection is closed and disposed here afterwards.
            /// </summary>
            private int SetDictionary()
            {
                SQLiteConnection connection = null;
                connection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;",
                    this.GetFilePath()));
                int num = this.G_BigDictionary.LoadData(connection, "settings_dictionary", "params_dictionary", "events_dictionary");
                connection.Close();
                if (connection != null)
                {
                    connection.Dispose();
                }
                return num;
            }

            /// <summary>
            /// Returns the split given by SetTopSplit; it is null before that call.
            /// </summary>
            private System.Windows.Forms.SplitContainer GetSplitTop()
            {
                return this.G_topSplit;
            }


            #region работа с элементами формы

            #region синхронизация таблицы с графиками
            // синхронизация таблицы с графиками

            private void SyncWithCharts(bool sync)
            {
                // When sync is on, the general navigation first takes this table's state, so both
                // charts redraw the same page with the same event filter; when off, both charts
                // redraw with an empty event filter and the general navigation is left as it was.
                if (sync)
                {
                    this.G_GeNavigation.Copy(this.G_pageNavigation);

                    this.G_fmChart.SetEventFilter(this.G_filterEvents);
                    this.G_fmChart.DoChart();

                    this.G_fmSevChart.SetEventFilter(this.G_filterEvents);
                    this.G_fmSevChart.DoChart();
                }
                else
                {
                    G_fmChart.SetEventFilter("");
                    G_fmChart.DoChart();

                    G_fmSevChart.SetEventFilter("");
                    G_fmSevChart.DoChart();
                }
            }


            #endregion

            #region CheckedListBox для панели параметров - пункты "столбцы" и "параметры" из меню "Вид"
            // Список всех инормационных полей
            void checkedParams_Click(object sender, EventArgs e)
            {
                // Shows or hides grid columns as items are clicked. Item i controls grid column i,
                // and the clicked item's checked state is read as it was before the click, so the
                // handler applies its inverse.
                System.Windows.Forms.CheckedListBox cb = null;
                int i, idxChecked, uncheked_count;
                bool bCheked, bItem;
                int count;

                cb = (System.Windows.Forms.CheckedListBox)sender;
                count = cb.Items.Count;
                // Only "all" exists, so there is no column to toggle.
                if (count == 1)
                {
                    return;
                }
                // индекс выбранного элемента
                idxChecked = cb.SelectedIndex;
                // состояние элемента CheckBox
                bCheked = cb.GetItemChecked(idxChecked);

                // взаимодействие с элементом 'Все'
                if (idxChecked == 0)
                {
                    // Clicking "all" sets every item and its column to the opposite of the old
                    // "all" state: if it was unchecked, every column becomes visible.
                    for (i = 1; i < count; i++)
                    {
                        cb.SetItemChecked(i, (bCheked == false) ? true : false);
                        // поиск столбца в таблице, для отображения\удаления
                        this.GridHistory.Columns[i].Visible = (bCheked == false) ? true : false;
                    }
                    return;
                }

                // Если элемент снимается
                if (bCheked == true)
                {
                    // то снимается и пункт 'Все'
                    cb.SetItemChecked(0, (bCheked == false) ? true : false);
                }

                // количество пунктов, которые находятся в невыбранном состоянии
                uncheked_count = 0;
                // Every other column follows its own item; the clicked column follows the inverse
                // of its old state. For example, with items all, A, B, where B was unchecked and
                // is now clicked, A stays visible, B becomes visible and uncheked_count is 0, so
                // "all" is checked again.
                for (i = 1; i < count; i++)
                {
                    if (i != idxChecked)
                    {
                        // состояние элемента (cb.Items[i])
                        bItem = cb.GetItemChecked(i);
                        uncheked_count += (bItem == false) ? 1 : 0;
                        // поиск столбца в таблице, для отображения\удаления
                        this.GridHistory.Columns[i].Visible = bItem;
                    }
                    else
                    {
                        // поиск столбца в таблице, для отображения\удаления
                        this.GridHistory.Columns[idxChecked].Visible = (bCheked == false) ? true : false;
                    }
                }

                // если все пункты выбраны
                if ((uncheked_count == 0) && (bCheked == false))
                {
                    // то разрешается выбор пункта 'Все'
                    cb.SetItemChecked(0, true);
                }
            }
            #endregion



            #region CheckedListBox для панели событий - пункты "cобытия", "Страница" из меню "Вид"
            /// <summary>
            /// Rebuilds the event filter from the checklist, then reloads from the first row.
            /// Clicking "all" while it is checked gives an IN list holding only '-1', and clicking
            /// it while unchecked gives "" with no event condition. Any other click lists the IDs
            /// of the checked items, the clicked item's state inverted because the state read is
            /// from before the click.
            /// </summary>
            void checkedEvents_Click(object sender, EventArgs e)
            {
                System.Windows.Forms.CheckedListBox cb = null;
                int i, idxChecked, amtAfterFilter;
                bool bCheked;
                int count;

                cb = (System.Windows.Forms.CheckedListBox)sender;
                count = cb.Items.Count;
                if (count == 1)
                {
                    return;
                }

                // индекс выбранного элемента
                idxChecked = cb.SelectedIndex;
                // The filter changes the row count, so the page start and cursor return to zero
                // first.
                this.G_pageNavigation.SetPosition(0);
                this.G_pageNavigation.SetUserStart(0);

                bool b_checked = cb.GetItemChecked(idxChecked);
                // взаимодействие с элементом 'все'
                if (idxChecked == 0)
                {
                    if (b_checked == true)
                    {
                        this.G_filterEvents = "e.ID IN ('-1')";
                    }
                    else
                    {
                        this.G_filterEvents = "";
                    }
                    this.G_SourceParams.RemoveFilter();
                    this.SetTable();

                    // The other items take the opposite of the old "all" state.
                    for (i = 1; i < count; i++)
                    {
                        cb.SetItemChecked(i, (b_checked == false) ? true : false);
                    }
                }
                else
                {
                    // bStep stays true until the first ID is written, so commas go only between
                    // IDs. With items all, 3, 7, 9 as event IDs, 3 checked and 9 clicked while
                    // unchecked, the filter becomes "e.ID IN (3,9)".
                    bool bStep = true;
                    int k = 0;
                    this.G_filterEvents = "e.ID IN (";
                    for (i = 1; i < count; i++)
                    {
                        bCheked = (cb.GetItemChecked(i));
                        if (i == idxChecked)
                        {
                            bCheked = (bCheked == false) ? true : false;
                        }
                        if (bCheked == true)
                        {
                            if (bStep == false)
                            {
                                G_filterEvents = G_filterEvents + ",";
                            }
                            else
                            {
                                bStep = false;
                            }
                            G_filterEvents = G_filterEvents + this.G_eventList[i - 1, 0];
                        }
                        // k counts items left unchecked after the click; zero means every item is
                        // checked, so "all" is checked too.
                        k += (bCheked == false) ? 1 : 0;
                    }
                    // все пункты отмеченны
                    if (k == 0)
                    {
                        cb.SetItemChecked(0, true);
                    }
                    else
                    {
                        cb.SetItemChecked(0, false);
                    }
                    // With nothing checked, '-1' keeps the IN list from being empty.
                    if (bStep == true)
                    {
                        this.G_filterEvents = this.G_filterEvents + "'-1'";
                    }
                    this.G_filterEvents = this.G_filterEvents + ")";
                    this.G_SourceParams.RemoveFilter();
                    this.SetTable();
                }

                // A position at or past the rows of the new page is pulled back to its last row;
                // with zero rows it is left alone and GetNav stops navigation.
                amtAfterFilter = this.G_pageNavigation.GetAmtAfterFilter();
                int pos = this.G_pageNavigation.GetPosition();
                if ((pos >= amtAfterFilter) && (amtAfterFilter != 0))
                {
                    pos = amtAfterFilter - 1;
                    G_pageNavigation.SetPosition(pos);
                }
                this.GetNav();

                if (this.chBoxChart.Checked == true)
                    SyncWithCharts(chBoxChart.Checked);
            }
            #endregion


            #region CheckBox синхронизации с графиками
            /// <summary>
            /// Turning sync on or off first drops any event filter: if "all" is not checked, the
            /// filter is emptied, the page reloaded and every item checked. Both charts are then
            /// redrawn, synced or unfiltered according to the new check state.
            /// </summary>
            void chBoxChart_Click(object sender, EventArgs e)
            {
                bool bOk = true;
                int i, count;
                bool bSync = this.chBoxChart.Checked;

                if (this.checkedEvents.GetItemChecked(0) != bOk)
                {
                    this.G_filterEvents = "";
                    this.SetTable();
                    this.GetNav();
                    count = this.checkedEvents.Items.Count;
                    for (i = 0; i < count; i++)
                    {
                        this.checkedEvents.SetItemChecked(i, true);
                    }
                }
                SyncWithCharts(bSync);
            }
            #endregion


            #region CheckBox для панели параметров из меню "Вид"
            /// <summary>
            /// Hides the second panel of the top split and lets the first fill the space, or shows
            /// the second again and undocks the first; that panel's visibility is the toggle.
            /// SetTopSplit must have been called.
            /// </summary>
            void TreeView_chbx_Click(object sender, EventArgs e)
            {
                bool b = true;

                if (GetSplitTop().Panel2.Visible == b)
                {
                    GetSplitTop().Panel2.Visible = false;
                    GetSplitTop().Panel1.Dock = System.Windows.Forms.DockStyle.Fill;
                }
                else
                {
                    GetSplitTop().Panel2.Visible = true;
                    GetSplitTop().Panel1.Dock = System.Windows.Forms.DockStyle.None;
                }
            }
            #endregion


            #region Кнопка "выполнить"
            // перезагрузка таблицы в случае, если присходит вывод и построение графиков по
            // заранее заданному периоду времени
            void btUpdate_Click(object sender, EventArgs e)
            {
                // Applies the typed page size and start row, reloads that page with the current
                // filters, then updates buttons and cursor; the charts follow only when sync is
                // checked.
                this.SetNav();
                this.SetTable();
                this.GetNav();

                if (this.chBoxChart.Checked == true)
                {
                    SyncWithCharts(chBoxChart.Checked);
                }
            }
            #endregion

            #endregion // работа с элементами формы

            #region Work With Base Data
            /// <summary>
            /// Fills both checklists: first the field titles with the column select list, then the
            /// event list together with G_eventList.
            /// </summary>
            private void SetAllListBox()
            {
                this.SetHeadersParams();
                this.SetEvents();
            }

            /// <summary>
            /// Builds G_HeadersParams as the params_service titles followed by the dictionary
            /// titles for each grid_params dictionary ID, so index k names grid column k. The
            /// checklist gets every title but the first, matching item i to column i. G_columsName
            /// follows the same order; for example nicknames ID, DTime, ID_Events and IDs 4, 9 give
            /// "p.ID,p.DTime,p.ID_Events,p.p4,p.p9".
            /// </summary>
            private void SetHeadersParams()
            {
                SQLiteConnection connect = null;
                int i;
                string[] headerParams = null, headerService;
                string[] id_dictonaryParams = null;

                headerParams = null;
                connect = new SQLiteConnection(string.Format("Data Source={0}; Version=3;",
                    this.GetFilePath()));
                connect.Open();
                id_dictonaryParams = G_sqlMaster.ReadField(connect,
                    "grid_params",
                    "id_dictionary");
                G_HeadersParams = G_sqlMaster.ReadField(connect,
                    "params_service",
                    "Title");
                int countService = G_HeadersParams.Length;
                int countGridParams = id_dictonaryParams.Length;
                Array.Resize<string>(ref G_HeadersParams, countService + countGridParams);
                for (i = 0; i < countGridParams; i++)
                {
                    G_HeadersParams[countService + i] = G_BigDictionary.PrtRowByID((uint)DictList.dictList_T.type_params,
                        (uint)(Convert.ToInt32(((id_dictonaryParams[i]))))).Title;
                }
                int tmp = G_HeadersParams.Length - 1;
                Array.Resize<string>(ref headerParams, tmp);
                Array.Copy(G_HeadersParams, 1, headerParams, 0, tmp);
                this.SetFields(this.checkedFields, headerParams);

                headerService = G_sqlMaster.ReadField(connect,
                    "params_service",
                    "Nicname");
                G_columsName = "p." + string.Join(",p.", headerService);
                G_columsName = G_columsName + ",p.p" + string.Join(",p.p", id_dictonaryParams);

                connect.Close();
                if (connect != null)
                {
                    connect.Dispose();
                }
            }

            /// <summary>
            /// The count query runs first to size G_eventList and the name array; the second query
            /// fills them with every event ID found in params that has a dictionary entry, ordered
            /// by ID, and the names go to the event checklist.
            /// </summary>
            private void SetEvents()
            {
                SQLiteDataReader rd;
                int i;
                SQLiteCommand cn;
                int coutRows;
                string[] eventsName;
                SQLiteConnection co;
                string query = "";
                co = null;
                cn = null;
                rd = null;
                eventsName = null;
                i = 0;
                coutRows = 0;
                query = "SELECT count() from(SELECT ID, Title FROM (SELECT DISTINCT ID_Events FROM params) as a ";
                query += "INNER JOIN events_dictionary ON  a.ID_Events = events_dictionary.ID ORDER BY ID)";
                co = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;",
                    this.GetFilePath()));
                cn = new SQLiteCommand(query, co);
                co.Open();
                rd = cn.ExecuteReader();
                if (rd.Read())
                {
                    coutRows = Convert.ToInt32(rd[0].ToString());
                    this.G_eventList = new string[coutRows, 2];
                    eventsName = new string[coutRows];
                    rd.Close();
                }
                cn.CommandText = "SELECT ID, Title FROM (SELECT DISTINCT ID_Events FROM params) as a INNER JOIN events_dictionary ON  a.ID_Events = events_dictionary.ID ORDER BY ID";
                rd = cn.ExecuteReader();
                while (rd.Read())
                {
                    eventsName[i] = rd[1].ToString();
                    this.G_eventList[i, 0] = rd[0].ToString();
                    this.G_eventList[i, 1] = rd[1].ToString();
                    i++;
                }
                this.SetFields(this.checkedEvents, eventsName);
            }





            /// <summary>
            /// Builds the starting event filter while every item is still checked by SetFields. For
            /// events 3, 7, 9 the list has four items, the loop covers indexes 0 to 2 and the
            /// result is "e.ID IN (3,7,9)"; the closing parenthesis is added only on the last
            /// covered index.
            /// </summary>
            private void SetFilterEvents()
            {
                bool bOk = true;
                int i;
                string nameEvent = null;
                int countEvents = checkedEvents.Items.Count;
                G_filterEvents = "e.ID IN (";
                // The loop stops one short of the item count, and G_eventList[i] is used for list
                // item i. This shifts by one against "Все" at index 0, which checkedEvents_Click
                // treats differently.
                for (i = 0; i < countEvents - 1; i++)
                {
                    bool bCheked = checkedEvents.GetItemChecked(i);
                    if (bCheked == bOk)
                    {
                        nameEvent = G_eventList[i, 0];
                        G_filterEvents = G_filterEvents + nameEvent;
                        if (i != (countEvents - 2))
                        {
                            G_filterEvents = G_filterEvents + ",";
                        }
                        else
                        {
                            G_filterEvents = G_filterEvents + ")";
                        }
                    }
                }

            }

            /// <summary>
            /// Rebuilds the binding filter from scratch: clears it, then adds the period and the
            /// event conditions.
            /// </summary>
            private void UpdateFilterParams()
            {
                G_SourceParams.RemoveFilter();
                DataFilter();
                EventFilter();
            }

            /// <summary>
            /// Writes the user period to the time boxes and appends a DTime range condition built
            /// from it to the binding filter, joined by " and " when a filter is already present.
            /// </summary>
            private void DataFilter()
            {
                string dataFiler, andAppendix, dateEnd, dateStart;
                string dtStart = null;
                dateEnd = null;
                dataFiler = null;
                andAppendix = null;

                dtStart = this.G_pageNavigation.GetUserStartDate();
                dateEnd = this.G_pageNavigation.GetUserStopDate();
                this.tbStartTime.Text = dtStart;
                this.tbEndTime.Text = dateEnd;

                dataFiler = "DTime >= '$StartStr' and DTime <='$StopStr'";
                dataFiler = dataFiler.Replace("$StartStr", dtStart);
                dataFiler = dataFiler.Replace("$StopStr", dateEnd);
                if (String.IsNullOrEmpty(this.G_SourceParams.Filter) == false)
                {
                    andAppendix = " and ";
                }
                andAppendix = andAppendix + dataFiler;
                G_SourceParams.Filter = G_SourceParams.Filter + andAppendix;
            }

            /// <summary>
            /// Appends the event filter; " and " goes in only when both an existing filter and an
            /// event condition are present.
            /// </summary>
            private void EventFilter()
            {
                string filter = null;
                if ((String.IsNullOrEmpty(G_SourceParams.Filter) == false) && (G_filterEvents != ""))
                {
                    filter = filter + " and ";
                }
                filter = filter + G_filterEvents;
                G_SourceParams.Filter = G_SourceParams.Filter + filter;
            }

            /// <summary>
            /// Records which grid columns are visible and turns that into report settings. Columns
            /// 1 to G_serviceCount - 1 are services, mapped to G_aryWithServices[i - 1]; from
            /// G_serviceCount on come grid parameters, mapped to "p" plus G_aryWithGridParams[j].
            /// Column 0 is left out. The visible names form the checked arrays and strings, set the
            /// G_has flags, and go to SetReportColumns and
            /// SetCheckedEventsAndDefensesColumnsNumber.
            /// </summary>
            public void ReportSettingsCheckBoxList()
            {
                bool bCheked = true;
                int i, j, k;

                string[,] reportCheckedColumn = null;
                // One row per grid column except column 0; with 4 service columns and 2 parameters
                // that is 5 rows, for columns 1 to 5.
                reportCheckedColumn = new string[((G_gridParamsCount + G_serviceCount) - 1), 2];
                for (i = 1; i < (G_gridParamsCount + G_serviceCount); i++)
                {
                    if (GridHistory.Columns[i].Visible == true)
                    {
                        reportCheckedColumn[i - 1, 1] = Convert.ToString(1);
                    }
                    else
                    {
                        reportCheckedColumn[i - 1, 1] = Convert.ToString(0);
                    }
                }
                G_sCheckedServiceColumns = "";
                G_aryWithCheckedServices = new string[0];
                k = 0;
                // Services start at 1 because column 0 belongs to the first params_service row,
                // which has no entry in G_aryWithServices.
                for (i = 1; i < G_serviceCount; i++)
                {
                    if (GridHistory.Columns[i].Visible == bCheked)
                    {
                        G_sCheckedServiceColumns = G_sCheckedServiceColumns + G_aryWithServices[i - 1] + ",";
                        Array.Resize<string>(ref G_aryWithCheckedServices, G_aryWithCheckedServices.Length + 1);
                        G_aryWithCheckedServices[k] = G_aryWithServices[i - 1];
                        k++;
                    }
                }
                // Each flag answers whether its column is among the visible services.
                SetHasEventValue(G_aryWithCheckedServices);
                SetHasDefenseValue(G_aryWithCheckedServices);
                SetHasDTimeValue(G_aryWithCheckedServices);
                SetHasKSUCodeValue(G_aryWithCheckedServices);
                SetHasPUPCHCodeValue(G_aryWithCheckedServices);
                k = 0;
                G_sCheckedParamsColumns = "";
                G_aryWithCheckedGridParams = new string[0];
                for (j = 0; j < G_gridParamsCount; j++)
                {
                    if (this.GridHistory.Columns[j + G_serviceCount].Visible == bCheked)
                    {
                        G_sCheckedParamsColumns = G_sCheckedParamsColumns + "p" + G_aryWithGridParams[j] + ",";
                        Array.Resize<string>(ref G_aryWithCheckedGridParams, G_aryWithCheckedGridParams.Length + 1);
                        G_aryWithCheckedGridParams[k] = "p" + G_aryWithGridParams[j];
                        k++;
                    }
                }
                // The trailing comma is dropped; the string stays empty when no grid-param column
                // is visible.
                G_sCheckedParamsColumns = G_sCheckedParamsColumns.TrimEnd(',');
                // SetReportColumns writes the names into the same rows, which the position count
                // that follows then reads.
                SetReportColumns(reportCheckedColumn);
                SetCheckedEventsAndDefensesColumnsNumber(reportCheckedColumn);
            }
            /// <summary>
            /// Sets G_serviceCount to the full row count of params_service and fills
            /// G_aryWithServices with every nickname but the first, so it has one entry less. Each
            /// stored nickname is also appended to G_sCheckedServiceColumns with a comma, without
            /// clearing it first. For example nicknames ID, DTime, ID_Events give a count of 3, the
            /// array DTime, ID_Events and, from an empty start, "DTime,ID_Events,".
            /// </summary>
            private void ServiceList()
            {
                int i;
                SQLiteDataReader reader;
                SQLiteCommand command;
                SQLiteConnection connection = null;

                command = null;
                reader = null;

                connection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;",
                    this.GetFilePath()));
                connection.Open();

                command = new SQLiteCommand("SELECT count() FROM (SELECT Nicname FROM params_service);", connection);
                reader = command.ExecuteReader();

                if (reader.Read())
                {
                    G_serviceCount = Convert.ToInt32(reader[0].ToString());
                }
                reader.Close();
                G_aryWithServices = new string[G_serviceCount - 1];
                i = 0;

                command.CommandText = "SELECT Nicname FROM params_service;";
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    if (i == 0)
                    {
                        i++;
                    }
                    else
                    {
                        G_aryWithServices[i - 1] = reader[0].ToString();
                        G_sCheckedServiceColumns = G_sCheckedServiceColumns + G_aryWithServices[i - 1] + ",";
                        i++;
                    }
                }
                reader.Close();
                connection.Close();
            }

            /// <summary>
            /// Sets G_gridParamsCount to the number of distinct dictionary IDs in grid_params and
            /// stores them in row order. G_sCheckedParamsColumns gets "p" plus each ID, with a
            /// comma after each but the last, which gets a space: IDs 4 and 9 give "p4,p9 ".
            /// </summary>
            private void GridParamsList()
            {
                int i;
                SQLiteDataReader reader;
                SQLiteCommand command;
                SQLiteConnection connection = null;

                command = null;
                reader = null;

                connection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;",
                    this.GetFilePath()));
                connection.Open();
                command = new SQLiteCommand("SELECT count() FROM (SELECT DISTINCT id_dictionary FROM grid_params);", connection);
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    G_gridParamsCount = Convert.ToInt32(reader[0].ToString());
                }
                reader.Close();
                G_aryWithGridParams = new string[G_gridParamsCount];
                i = 0;

                command.CommandText = "SELECT DISTINCT id_dictionary FROM grid_params";
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    G_aryWithGridParams[i] = reader[0].ToString();
                    if (i == (G_gridParamsCount - 1))
                    {
                        G_sCheckedParamsColumns = G_sCheckedParamsColumns + "p" + G_aryWithGridParams[i] + " ";
                        i++;
                    }
                    else
                    {
                        G_sCheckedParamsColumns = G_sCheckedParamsColumns + "p" + G_aryWithGridParams[i] + ",";
                        i++;
                    }
                }
                reader.Close();
                connection.Close();
            }

            /// <summary>
            /// The checked arrays point at the same arrays, so everything counts as checked until
            /// ReportSettingsCheckBoxList assigns new ones.
            /// </summary>
            private void InitCheckedAry()
            {
                this.G_aryWithCheckedServices = G_aryWithServices;
                this.G_aryWithCheckedGridParams = G_aryWithGridParams;
            }

            /// <summary>
            /// Reads DTime of the rows with the smallest and largest ID in params; the first row
            /// returned becomes G_beginTime and the second G_endTime. A table with one row returns
            /// one row, so G_endTime keeps its old value.
            /// </summary>
            private void InitTimeFilter()
            {
                SQLiteDataReader reader;
                int i;
                SQLiteCommand command;
                SQLiteConnection connection = null;
                string query = "";

                command = null;
                reader = null;
                query = "SELECT  DTime FROM params WHERE ID = (SELECT MIN(ID) FROM params) OR ID = (SELECT MAX(ID) FROM params);";

                connection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;",
                    this.GetFilePath()));
                connection.Open();

                command = new SQLiteCommand(query, connection);
                reader = command.ExecuteReader();
                i = 0;
                while (reader.Read())
                {
                    if (i == 0)
                    {
                        this.G_beginTime = reader[0].ToString();
                        i++;
                    }
                    else
                    {
                        this.G_endTime = reader[0].ToString();
                    }
                }
                reader.Close();
                connection.Close();
            }

            /// <summary>
            /// Builds the default report query over every column except the first service one: the
            /// same names and order as SetReportColumns, all chosen, always from params. The array
            /// is sized as service count - 1 plus the grid parameter count; for nicknames ID,
            /// DTime, ID_Events and IDs 4, 9 the result is "SELECT DTime,ID_Events,p4,p9 FROM
            /// params".
            /// </summary>
            private void InitReportString()
            {
                int i;
                SQLiteDataReader reader;
                SQLiteCommand command;
                string[] aryColumsReport = null;
                int columnsCount;
                SQLiteConnection connection = null;

                command = null;
                reader = null;
                aryColumsReport = null;
                columnsCount = 0;

                connection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;",
                    this.GetFilePath()));
                connection.Open();

                command = new SQLiteCommand("SELECT count() FROM (SELECT Nicname FROM params_service);", connection);
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    columnsCount = Convert.ToInt32(reader[0].ToString());
                }
                columnsCount--;
                reader.Close();

                command.CommandText = "SELECT count() FROM (SELECT DISTINCT id_dictionary FROM grid_params);";
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    columnsCount = columnsCount + Convert.ToInt32(reader[0].ToString());
                }
                reader.Close();

                aryColumsReport = new string[columnsCount];

                command.CommandText = "SELECT Nicname FROM params_service;";
                reader = command.ExecuteReader();
                i = 0;
                while (reader.Read())
                {
                    if (i == 0)
                    {
                        i++;

                    }
                    else
                    {
                        aryColumsReport[i - 1] = reader[0].ToString();
                        i++;
                    }
                }
                reader.Close();

                command.CommandText = "SELECT DISTINCT id_dictionary FROM grid_params;";
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    aryColumsReport[i - 1] = "p" + reader[0].ToString();
                    i++;
                }
                reader.Close();
                connection.Close();

                G_ReportString = "SELECT ";
                for (i = 0; i < aryColumsReport.Length; i++)
                {
                    if (i != (aryColumsReport.Length - 1))
                    {
                        G_ReportString = G_ReportString + aryColumsReport[i] + ",";
                    }
                    else
                    {
                        G_ReportString = G_ReportString + aryColumsReport[i];
                    }
                }
                G_ReportString = G_ReportString + " FROM params";
            }

            /// <summary>
            /// Sets G_hasEvents to 1 when "ID_Events" is in the array and to 0 otherwise, including
            /// for an empty array; each miss writes 0, and the first match writes 1 and stops the
            /// loop.
            /// </summary>
            private void SetHasEventValue(string[] _checkedService)
            {
                if (!(_checkedService.Length == 0))
                {
                    for (int i = 0; i < _checkedService.Length; i++)
                    {
                        if (_checkedService[i] == "ID_Events")
                        {
                            this.G_hasEvents = 1;
                            break;
                        }
                        else
                        {
                            this.G_hasEvents = 0;
                        }
                    }
                }
                else
                {
                    this.G_hasEvents = 0;
                }
            }

            /// <summary>
            /// Same rule for "ID_Defenses" and G_hasDefenses.
            /// </summary>
            private void SetHasDefenseValue(string[] _checkedService)
            {
                if (!(_checkedService.Length == 0))
                {
                    for (int i = 0; i < _checkedService.Length; i++)
                    {
                        if (_checkedService[i] == "ID_Defenses")
                        {
                            this.G_hasDefenses = 1;
                            break;
                        }
                        else
                        {
                            this.G_hasDefenses = 0;
                        }
                    }
                }
                else
                {
                    this.G_hasDefenses = 0;
                }
            }

            /// <summary>
            /// Same rule for "DTime" and G_hasDTime.
            /// </summary>
            private void SetHasDTimeValue(string[] _checkedService)
            {
                if (!(_checkedService.Length == 0))
                {
                    for (int i = 0; i < _checkedService.Length; i++)
                    {
                        if (_checkedService[i] == "DTime")
                        {
                            this.G_hasDTime = 1;
                            break;
                        }
                        else
                        {
                            this.G_hasDTime = 0;
                        }
                    }
                }
                else
                {
                    this.G_hasDTime = 0;
                }
            }

            /// <summary>
            /// Same rule for "KOD_KSU" and G_hasCodeKSU.
            /// </summary>
            private void SetHasKSUCodeValue(string[] _checkedService)
            {
                if (!(_checkedService.Length == 0))
                {
                    for (int i = 0; i < _checkedService.Length; i++)
                    {
                        if (_checkedService[i] == "KOD_KSU")
                        {
                            this.G_hasCodeKSU = 1;
                            break;
                        }
                        else
                        {
                            this.G_hasCodeKSU = 0;
                        }
                    }
                }
                else
                {
                    this.G_hasCodeKSU = 0;
                }
            }

            /// <summary>
            /// Same rule for "KOD_PUPCH" and G_hasCodePUPCH.
            /// </summary>
            private void SetHasPUPCHCodeValue(string[] _checkedService)
            {
                if (!(_checkedService.Length == 0))
                {
                    for (int i = 0; i < _checkedService.Length; i++)
                    {
                        if (_checkedService[i] == "KOD_PUPCH")
                        {
                            this.G_hasCodePUPCH = 1;
                            break;
                        }
                        else
                        {
                            this.G_hasCodePUPCH = 0;
                        }
                    }
                }
                else
                {
                    this.G_hasCodePUPCH = 0;
                }
            }

            /// <summary>
            /// Walks the rows in report order, counting those not flagged "0"; each named column
            /// found checked gets its zero-based place among them. For rows DTime "1", ID_Events
            /// "0", ID_Defenses "1", p4 "1", DTime gets 0 and ID_Defenses 1, while
            /// G_eventColumnNumber keeps its old value because events are unchecked.
            /// </summary>
            private void SetCheckedEventsAndDefensesColumnsNumber(string[,] _ary)
            {
                int i;
                int curentCheckedRow = 0;
                for (i = 0; i < _ary.Length / 2; i++)
                {
                    if (_ary[i, 1] != "0")
                    {
                        ++curentCheckedRow;
                    }
                    if ((_ary[i, 0] == "ID_Events") && (_ary[i, 1] != "0"))
                    {
                        G_eventColumnNumber = curentCheckedRow - 1;
                    }
                    if ((_ary[i, 0] == "ID_Defenses") && (_ary[i, 1] != "0"))
                    {
                        G_defenseColumnNuber = curentCheckedRow - 1;
                    }
                    if ((_ary[i, 0] == "DTime") && (_ary[i, 1] != "0"))
                    {
                        G_dtimeColumnNumber = curentCheckedRow - 1;
                    }
                    if ((_ary[i, 0] == "KOD_KSU") && (_ary[i, 1] != "0"))
                    {
                        G_CodeKSUColumnNumber = curentCheckedRow - 1;
                    }
                    if ((_ary[i, 0] == "KOD_PUPCH") && (_ary[i, 1] != "0"))
                    {
                        G_CodePUPCHColumnNumber = curentCheckedRow - 1;
                    }
                }
            }

            /// <summary>
            /// Start values for the event and defense positions: the params_service ID of each of
            /// those rows minus 1. Only these two are set here; the other three positions keep
            /// their default of 0 until the first report update.
            /// </summary>
            private void SetDefaultEventsAndDefensesColumnsNumber()
            {
                SQLiteDataReader reader;
                SQLiteCommand command;
                SQLiteConnection connection = null;

                command = null;
                reader = null;

                connection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;",
                    this.GetFilePath()));
                connection.Open();

                command = new SQLiteCommand("SELECT ID FROM params_service WHERE Nicname = 'ID_Events';", connection);

                reader = command.ExecuteReader();

                if (reader.Read())
                {
                    G_eventColumnNumber = Convert.ToInt32(reader[0].ToString()) - 1;
                }
                reader.Close();

                command.CommandText = "SELECT ID FROM params_service WHERE Nicname = 'ID_Defenses';";
                reader = command.ExecuteReader();

                if (reader.Read())
                {
                    G_defenseColumnNuber = Convert.ToInt32(reader[0].ToString()) - 1;
                }
                connection.Close();
            }

            /// <summary>
            /// Resets this table's paging: start and position 0, page size 100 and the absolute
            /// total from amtRows_table. The event filter is not reset. It then reads DTime of the
            /// rows with the largest and smallest id; with fewer than two rows, navigation stops
            /// and 0 rows are shown. Otherwise the first returned DTime becomes the period start,
            /// the page is loaded, the general navigation takes this state, and both charts are
            /// reset to no filters on the same table.
            /// </summary>
            private void SettingsTable()
            {
                string timeEnd, timeStart;
                System.Data.DataTable dataTable;
                int startTableParams;
                string cmdMsg = null;
                dataTable = null;
                startTableParams = 0;
                timeStart = null;
                timeEnd = null;
                int amountRecords = 100;
                this.G_pageNavigation.SetAbsStart(startTableParams);
                this.G_pageNavigation.SetAbsAmtRows(this.amtRows_table);
                this.G_pageNavigation.SetUserAmtRows(amountRecords);
                this.G_pageNavigation.SetUserStart(startTableParams);
                this.G_pageNavigation.SetPosition(startTableParams);
                // A period chosen in the other table is dropped too: the table is shown whole.
                this.G_filterDateTime = "";

                cmdMsg = "Select DTime From " + G_tableParams +
                    " Where id = (Select MAX(id) From " + G_tableParams +
                    ") or id = (Select MIN(id) From " + G_tableParams + ")";
                dataTable = this.G_readSqlite.GetData(GetFilePath(), cmdMsg);
                // A table with one row also lands here, because the OR condition then matches a
                // single row.
                if (dataTable.Rows.Count < 2)
                {
                    this.StopNav();
                    this.G_pageNavigation.SetAmtAfterFilter(0);
                    this.lbCountRows.Text = "Отображено 0 записей";
                }
                else
                {
                    timeStart = dataTable.Rows[0][0].ToString();
                    timeEnd = dataTable.Rows[1][0].ToString();
                    this.G_pageNavigation.SetAbsStartDate(timeStart);
                    this.G_pageNavigation.SetAbsStopDate(timeEnd);
                    this.tbStartTime.Text = timeStart;
                    this.tbEndTime.Text = timeEnd;

                    G_beginTime = timeStart;
                    G_endTime = timeEnd;

                    this.SetTable();
                    this.GetNav();
                    this.G_GeNavigation.Copy(G_pageNavigation);
                    this.G_fmChart.SetPageNavigation(this.G_pageNavigation);
                    this.G_fmChart.SetEventFilter("");
                    this.G_fmChart.SetDateTimeFilter("");
                    this.G_fmChart.SettingsChart(this.G_tableParams);

                    this.G_fmSevChart.SetPageNavigation(this.G_pageNavigation);
                    this.G_fmSevChart.SetEventFilter("");
                    this.G_fmSevChart.SetDateTimeFilter("");
                    this.G_fmSevChart.SettingsChart(this.G_tableParams);

                    // This is the total before filters; the filtered total goes to lbSearchRows
                    // through GetNav.
                    this.allPages.Text = "Всего " + Convert.ToString(this.amtRows_table) + " записей";
                }
            }

            /// <summary>
            /// Loads one page. The inner select takes G_columsName with the event and defense IDs
            /// replaced by their dictionary titles, joins the table with both dictionaries and adds
            /// the period and event conditions; the outer select orders by id and applies "limit
            /// start,size". With page start 200 and size 100, rows 201 to 300 in id order are
            /// loaded. Rows without a matching event or defense entry are dropped by the join.
            /// </summary>
            private void SetTable()
            {
                string cmdMsg = null;
                string From;
                string countFiltered = null;
                From = null;
                string cmdCount;
                System.Data.DataTable dataTable = null;
                int userAmtRows, userStart;
                dataTable = null;
                countFiltered = null;
                userStart = this.G_pageNavigation.GetUserStart();
                userAmtRows = this.G_pageNavigation.GetUserAmtRows();
                cmdMsg = "SELECT * From(";
                cmdCount = "Select count(*) From ";
                cmdMsg = cmdMsg + " SELECT " + G_columsName;
                cmdMsg = cmdMsg.Replace("p.ID_Events", "e.Title");
                cmdMsg = cmdMsg.Replace("p.ID_Defenses", "d.Title");
                cmdMsg = cmdMsg + " FROM ";
                From = this.G_tableParams + " as p, events_dictionary as e, defenses_dictionary as d Where p.ID_Events = e.ID and p.ID_Defenses = d.id";
                if (this.G_filterDateTime != "")
                {
                    From = From + " and " + this.G_filterDateTime;
                }
                if (this.G_filterEvents != "")
                {
                    From = From + " and " + this.G_filterEvents;
                }
                // The count uses the same FROM and conditions, so it yields the total after
                // filtering, which then becomes the absolute row total the buttons use.
                cmdCount = cmdCount + From;
                cmdMsg = cmdMsg + From;
                cmdMsg = cmdMsg + ") order by id asc";
                cmdMsg = cmdMsg + " limit " + Convert.ToString(userStart) + "," + Convert.ToString(userAmtRows);
                dataTable = this.G_readSqlite.GetData(this.GetFilePath(), cmdMsg);
                this.G_SourceParams.RemoveFilter();
                this.G_SourceParams.DataSource = dataTable;
                this.GridHistory.DataSource = this.G_SourceParams;
                // The result must contain ID and DTime columns; freezing keeps them in place while
                // scrolling sideways.
                this.GridHistory.Columns["ID"].Frozen = true;
                this.GridHistory.Columns["DTime"].Frozen = true;
                this.G_readSqlite.SetFieldsName(this.G_HeadersParams);
                this.G_readSqlite.SetFieldsDefault();
                dataTable = this.G_readSqlite.GetData(this.GetFilePath(), cmdCount);
                // A count query always returns one row, so row 0 is always there.
                countFiltered = dataTable.Rows[0][0].ToString();
                this.G_pageNavigation.SetAbsAmtRows((uint)Convert.ToInt32(countFiltered));
                // Rows on this page, which bound the cursor position.
                this.G_pageNavigation.SetAmtAfterFilter(this.GridHistory.RowCount);
                this.PaintTable();
            }

            /// <summary>
            /// Builds the settings select list, "u." plus each settings_service nickname and "u.p"
            /// plus each grid_settings dictionary ID, and titles for the same columns, service
            /// titles followed by dictionary titles, then hands both to G_fmUstav. Unlike the
            /// params checklist, no column is left out.
            /// </summary>
            private void SetTableUstav()
            {
                SQLiteConnection connect = null;
                int i;
                string columnsName;
                string[] Hearders;
                string[] HearderUstav = null;
                int HederUstrLen, count;
                string[] id_dictonaryUstav;
                HearderUstav = null;
                columnsName = null;
                connect = new SQLiteConnection(string.Format("Data Source={0}; Version=3;",
                    this.GetFilePath()));
                connect.Open();

                HearderUstav = G_sqlMaster.ReadField(connect,
                    "settings_service",
                    "Title");
                Hearders = G_sqlMaster.ReadField(connect,
                    "settings_service",
                    "Nicname");
                id_dictonaryUstav = G_sqlMaster.ReadField(connect,
                    "grid_settings",
                    "id_dictionary");
                connect.Close();
                if (connect != null)
                {
                    connect.Dispose();
                }
                count = HearderUstav.Length;
                HederUstrLen = id_dictonaryUstav.Length;

                columnsName = "u." + string.Join(",u.", Hearders);
                columnsName = columnsName + ",u.p" + string.Join(",u.p", id_dictonaryUstav);

                Array.Resize<string>(ref HearderUstav, count + HederUstrLen);
                for (i = 0; i < HederUstrLen; i++)
                {
                    HearderUstav[count + i] = G_BigDictionary.PrtRowByID((uint)DictList.dictList_T.type_settings,
                        (uint)(Convert.ToInt32(((id_dictonaryUstav[i]))))).Title;
                }
                this.G_fmUstav.SetColumsName(columnsName);
                this.G_fmUstav.SettingsUstav();
                this.G_fmUstav.SetDataGridHeaders(HearderUstav);
            }

            /// <summary>
            /// Syncs the other views with the row at the cursor. The row comes from the binding
            /// list, so SetTable must have bound a DataTable and the position must lie on the page.
            /// It finds the settings record for the row, the one with the largest id not above the
            /// row's params ID: with settings ids 10, 40, 90 and row ID 55 that is 40. Then it
            /// sends the ID, time and settings id to the tree, now, current and settings views.
            /// </summary>
            private void SetCursor()
            {
                string id;
                SQLiteDataReader reader;
                SQLiteConnection connection = null;
                string nowDTime;
                System.Data.DataRowView currentRow;
                string strset = null;
                SQLiteCommand command;
                string query_max;
                System.Data.DataView dataView = null;

                currentRow = null;
                id = null;
                query_max = null;
                command = null;
                reader = null;
                connection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;",
                    this.GetFilePath()));
                connection.Open();


                int indxTable = G_pageNavigation.GetPosition();

                strset = "";
                dataView = (System.Data.DataView)G_SourceParams.List;

                currentRow = dataView[indxTable];
                id = currentRow["ID"].ToString();
                nowDTime = currentRow["DTime"].ToString();
                // Settings IDs are params IDs. A row of another table (erhist) stands for the last
                // params row at or before its time.
                string idParams = id;
                if (G_tableParams != "params")
                {
                    command = new SQLiteCommand("select MAX(id) from params where DTime <= @dtime", connection);
                    command.Parameters.AddWithValue("@dtime", nowDTime);
                    idParams = command.ExecuteScalar().ToString();
                }
                query_max = "select * from settings where id  = (select MAX(id) from settings where id<= @id)";
                command = new SQLiteCommand(query_max, connection);
                command.Parameters.AddWithValue("@id", Convert.ToInt64(idParams));
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    strset = reader[0].ToString();
                }
                // "" when no settings record precedes the row, so none is shown for it.
                this.G_fmNow.SetStrSetNum(strset);


                tbCurNumb.Text = id;
                this.G_fmTree.ReLabel(nowDTime);
                this.G_fmNow.SetStringNum(id);
                this.G_fmNow.ShowData(G_fmTree.GetIDTree(), GetFilePath(), GetTableParams());
                this.G_fmNow.Text = this.G_fmTree.GetTextForm();
                this.UparamsBox[0] = id.ToString();
                this.UparamsBox[1] = GetFilePath();
                this.UparamsBox[2] = GetTableParams();
                G_fmCurr.UparmsBox[0] = GetTableParams();
                G_fmCurr.UparmsBox[1] = id;
                G_fmCurr.UparmsBox[2] = strset;
                G_fmCurr.UparmsBox[3] = nowDTime;
                // The current-values view is redrawn only on tab 3, when its read-moment flag is
                // not 1 and a settings record exists.
                if (((G_fmCurr.ReadMomentFlag != 1) &&
                    (strset != "")) && (this.SelectedTabIndex == 3))
                {
                    this.G_fmCurr.ShowData(connection, GetTableParams(), id, strset);
                    this.G_fmCurr.ReLabel(nowDTime);
                }
                this.G_fmUstav.SetCursor(id);
                connection.Close();
                if (connection != null)
                {
                    connection.Dispose();
                }
            }

            /// <summary>
            /// Moves the page to the first filtered row covered by a settings record: rows from its
            /// ID up to the next settings ID, or only its exact ID when there is no next. That
            /// row's rank among the filtered rows, counted from 0, becomes the page start, with the
            /// cursor at the top. With filtered IDs 5, 8, 12, 20 and a settings range starting at
            /// 10, row 12 has rank 2, so the page starts at offset 2; such a start need not be a
            /// multiple of the page size.
            /// </summary>
            private void SetCursor(string idUstav)
            {
                SQLiteDataReader rd;
                SQLiteConnection co = null;
                string queryFiltered;
                int n;
                SQLiteCommand cn;
                string nextIdUst;
                string msgMaxID, msgFilterID;
                string msg_CurRow = null;
                cn = null;
                rd = null;
                nextIdUst = null;
                msgMaxID = null;
                queryFiltered = null;
                msgFilterID = null;
                int curIdUst = Convert.ToInt32(idUstav);
                co = new SQLiteConnection(string.Format("Data Source={0}; Version=3;",
                    this.GetFilePath()));
                co.Open();
                // The next settings id is the first row this query returns with a larger id; it
                // stays "" when there is none, which selects the exact-match branch below.
                msgMaxID = "Select id From settings Where id > " + Convert.ToString(curIdUst) + " limit 0,1;";
                cn = new SQLiteCommand(msgMaxID, co);
                rd = cn.ExecuteReader();
                nextIdUst = "";
                if (rd.Read())
                {
                    nextIdUst = rd[0].ToString();
                }
                rd.Close();

                // Same joins and filters as SetTable, so the rank counted below matches the
                // offsets SetTable pages by.
                queryFiltered = "Select p.ID From " + G_tableParams + " as p, events_dictionary as e, defenses_dictionary as d Where p.ID_Events = e.ID and p.ID_Defenses = d.id";
                if (this.G_filterDateTime != "")
                {
                    queryFiltered = queryFiltered + " and " + this.G_filterDateTime;
                }
                if (this.G_filterEvents != "")
                {
                    queryFiltered = queryFiltered + " and " + this.G_filterEvents;
                }
                // Settings IDs are params IDs. The rows of another table (erhist) are matched by the
                // time of the params rows with those IDs.
                string column = "p.ID", from = "@idUstav", to = "@nextUstav";
                if (G_tableParams != "params")
                {
                    column = "p.DTime";
                    from = "(Select DTime From params Where id = @idUstav)";
                    to = "(Select DTime From params Where id = @nextUstav)";
                }
                cn.Parameters.AddWithValue("@idUstav", curIdUst);
                cn.Parameters.AddWithValue("@nextUstav", nextIdUst);
                msgFilterID = " and " + column + " ";
                if (nextIdUst != "")
                {
                    msgFilterID = msgFilterID + ">= " + from + " and " + column + " < " + to;
                }
                else
                {
                    // For the last settings record there is no next ID, so only the exact ID (or
                    // its time) is matched.
                    msgFilterID = msgFilterID + "= " + from;
                }
                msgMaxID = queryFiltered + msgFilterID;
                cn.CommandText = "Select * From (" + msgMaxID + ") order by id asc;";
                rd = cn.ExecuteReader();
                // When no row falls in the range, the grid is left without a current cell and the
                // page is unchanged.
                if (rd.Read())
                {
                    msgFilterID = " and p.ID <= " + rd[0].ToString();
                    rd.Close();
                    msg_CurRow = "Select Count(*) From ( " + queryFiltered + msgFilterID + ") order by id asc;";
                    cn.CommandText = msg_CurRow;
                    rd = cn.ExecuteReader();
                    if (rd.Read())
                    {
                        // Filtered rows with an ID up to the found row, minus 1, give that row's
                        // zero-based offset.
                        n = Convert.ToInt32(rd[0]) - 1;
                        co.Close();

                        if (co != null)
                        {
                            co.Dispose();
                        }
                        this.G_pageNavigation.SetUserStart(n); /// вывод курсора на нужную строку
                        this.G_pageNavigation.SetPosition(0);

                        this.SetTable();
                        this.GetNav();
                    }
                    else
                    {
                        co.Close();
                        if (co != null)
                        {
                            co.Dispose();
                        }
                        this.GridHistory.CurrentCell = null;
                    }
                }
                else
                {
                    co.Close();
                    if (co != null)
                    {
                        co.Dispose();
                    }
                    this.GridHistory.CurrentCell = null;
                }
            }

            /// <summary>
            /// Handed to G_fmUstav as its cursor delegate; moves this table to the settings record
            /// that control reports.
            /// </summary>
            private void DelegateUstav()
            {
                this.SetCursor(this.G_fmUstav.GetIdUstav());
            }

            #endregion

            #region  Navigation with forms
            /// <summary>
            /// Reads the page size and start offset typed by the user. A size below 5 or not a
            /// number keeps the current size. A start outside AbsStart to AbsStart + total - 1
            /// keeps the current start. For example, with 300 rows from 0, "350" is refused and
            /// "120" makes the page begin at offset 120. The cursor then goes to the top of the
            /// page.
            /// </summary>
            private void SetNav()
            {
                int n;
                int a = 0;
                int pos, Start, AmtRows;
                int amtUser = this.G_pageNavigation.GetUserAmtRows();
                int num;
                try
                {
                    a = Convert.ToInt32(this.tbRows.Text);
                    if (a < 5)
                    {
                        a = amtUser;
                    }
                }
                catch (System.Exception)
                {
                    a = amtUser;
                }
                this.G_pageNavigation.SetUserAmtRows(a);
                n = 0;
                AmtRows = (int)this.G_pageNavigation.GetAbsAmtRows();

                Start = this.G_pageNavigation.GetAbsStart();
                pos = this.G_pageNavigation.GetUserStart();
                try
                {
                    n = Convert.ToInt32(this.tbLine.Text);
                    num = n;
                    if ((num < Start) || (num > ((Start + AmtRows) - 1)))
                    {
                        n = pos;
                    }
                }
                catch (System.Exception)
                {
                    n = pos;
                }
                this.G_pageNavigation.SetUserStart(n);

                this.G_pageNavigation.SetPosition(0);
            }

            /// <summary>
            /// Sets buttons, selection, labels and text boxes from the navigation state: m is the
            /// page start, pos the cursor on the page, AmAfter the rows on the page. With rows
            /// present it enables each move that has somewhere to go, selects row pos and calls
            /// SetCursor; with none it calls StopNav. pos must be below the grid's row count. For
            /// example, with 250 rows, 100 per page, start 200, 50 rows and cursor 49, the forward,
            /// next and last-page buttons are off and the range label reads 200 to 249.
            /// </summary>
            private void GetNav()
            {
                int m = G_pageNavigation.GetUserStart();
                int AmtRows;
                int amUser = G_pageNavigation.GetUserAmtRows();
                int pos, AmAfter;
                int abStart = G_pageNavigation.GetAbsStart();
                AmtRows = (int)G_pageNavigation.GetAbsAmtRows();
                int m_end = abStart + AmtRows - 1;
                pos = G_pageNavigation.GetPosition();
                AmAfter = G_pageNavigation.GetAmtAfterFilter();

                if (AmAfter > 0)
                {
                    if ((m > 0) || (pos > 0))
                    {
                        btToStart.Enabled = true;
                    }
                    else
                    {
                        btToStart.Enabled = false;
                    }
                    // The end button is disabled when the page start already equals the start of
                    // the last page. For example, 250 rows at 100 per page gives 200, and 200 rows
                    // gives 100.
                    if (((AmtRows - 1) / amUser) * amUser != m)
                    {
                        btToEnd.Enabled = true;
                    }
                    else
                    {
                        btToEnd.Enabled = false;
                    }
                    // Back needs a page start past the absolute start; Prev needs the cursor
                    // anywhere past the first overall row.
                    if (m > abStart)
                    {
                        btBack.Enabled = true;
                    }
                    else
                    {
                        btBack.Enabled = false;
                    }
                    if ((m + pos) > abStart)
                    {
                        btPrev.Enabled = true;
                    }
                    else
                    {
                        btPrev.Enabled = false;
                    }
                    // Forward needs another page after this one; Next is also allowed while rows
                    // remain on this page.
                    if ((m + amUser) < AmtRows)
                    {
                        btForward.Enabled = true;
                    }
                    else
                    {
                        btForward.Enabled = false;
                    }
                    if ((pos < (AmAfter - 1)) || ((m + amUser) < AmtRows))
                    {
                        btNext.Enabled = true;
                    }
                    else
                    {
                        btNext.Enabled = false;
                    }
                    if (G_fmChart.IsSynchronized() == true)
                    {
                        checkedEvents.Enabled = false;
                    }
                    else
                    {
                        checkedEvents.Enabled = true;
                    }
                    if (G_fmSevChart.IsSynchronized() == true)
                    {
                        checkedEvents.Enabled = false;
                    }
                    else
                    {
                        checkedEvents.Enabled = true;
                    }
                    btUpdate.Enabled = true;
                    // Selecting the ID cell moves the grid's current row to the cursor before the
                    // other views are synced.
                    this.GridHistory.CurrentCell = this.GridHistory.Rows[pos].Cells["ID"];
                    this.SetCursor();
                }
                else
                {
                    this.StopNav();
                }
                lbCountRows.Text = "Отображено " + Convert.ToString(AmAfter) + " записей";
                lbSearchRows.Text = "Найдено " + AmtRows + " записей";
                lbFromTo.Text = "c " + Convert.ToString(m) + " по " + Convert.ToString(m + AmAfter - 1);
                tbLine.Text = Convert.ToString(m);
                tbRows.Text = Convert.ToString(amUser);
                this.tbStartTime.Text = G_pageNavigation.GetUserStartDate();
                this.tbEndTime.Text = G_pageNavigation.GetUserStopDate();
            }

            /// <summary>
            /// Disables the row, page and Execute buttons; the first-page and last-page buttons
            /// keep their state.
            /// </summary>
            private void StopNav()
            {
                btBack.Enabled = false;
                btPrev.Enabled = false;
                btForward.Enabled = false;
                btNext.Enabled = false;
                btUpdate.Enabled = false;
            }

            /// <summary>
            /// Moves the cursor one row down; past the last row of the page it loads the next page
            /// and puts the cursor at its top. For example, start 0, 100 rows and cursor 99 give
            /// start 100 and cursor 0.
            /// </summary>
            private void NextRow(int pos)
            {
                int AmAfter, amUser;
                int m = G_pageNavigation.GetUserStart();
                amUser = G_pageNavigation.GetUserAmtRows();
                AmAfter = G_pageNavigation.GetAmtAfterFilter();
                pos = pos + 1;
                if (pos == AmAfter)
                {
                    G_pageNavigation.SetUserStart(m + amUser);
                    SetTable();
                    pos = 0;
                    G_pageNavigation.SetPosition(pos);

                }
                else
                {
                    G_pageNavigation.SetPosition(pos);
                }
                GetNav();
            }

            /// <summary>
            /// Moves the cursor one row up; above the top of the page it loads the previous page
            /// and puts the cursor in its last slot, page size - 1. For example, start 100 with
            /// cursor 0 gives start 0 with cursor 99.
            /// </summary>
            private void PrevRow(int pos)
            {
                int amUser;
                int m = G_pageNavigation.GetUserStart();
                amUser = G_pageNavigation.GetUserAmtRows();
                pos = pos - 1;
                if (pos == -1)
                {
                    G_pageNavigation.SetUserStart(m - amUser);
                    SetTable();
                    pos = G_pageNavigation.GetUserAmtRows() - 1;
                    G_pageNavigation.SetPosition(pos);
                }
                else
                {
                    G_pageNavigation.SetPosition(pos);
                }

                GetNav();
            }

            /// <summary>
            /// The argument is ignored; the next page always opens with the cursor at its top.
            /// </summary>
            private void NextPage(int pos)
            {
                pos = 0;
                G_pageNavigation.SetPosition(pos);
                int amUser;
                int m = G_pageNavigation.GetUserStart();
                amUser = G_pageNavigation.GetUserAmtRows();
                G_pageNavigation.SetUserStart(m + amUser);
                SetTable();
                GetNav();
            }

            /// <summary>
            /// Same as NextPage but one page size back, with the cursor at the top.
            /// </summary>
            private void PrevPage(int pos)
            {
                pos = 0;
                G_pageNavigation.SetPosition(pos);
                int amUser;
                int m = G_pageNavigation.GetUserStart();
                amUser = G_pageNavigation.GetUserAmtRows();
                G_pageNavigation.SetUserStart(m - amUser);
                SetTable();
                GetNav();
            }

            /// <summary>
            /// i records what changed: 2 means nothing, 1 only the cursor moved to the top, 0 the
            /// page start moved to 0, which needs a reload. For example, start 0 with cursor 30
            /// only moves the cursor, while start 300 reloads from offset 0.
            /// </summary>
            private void StartPage()
            {
                uint i;
                int m = this.G_pageNavigation.GetUserStart();

                int pos = this.G_pageNavigation.GetPosition();
                i = 2;
                if (pos > 0)
                {
                    this.G_pageNavigation.SetPosition(0);
                    i = 1;
                }
                if (m > 0)
                {
                    this.G_pageNavigation.SetUserStart(0);
                    i = 0;
                }
                switch (i)
                {
                    case 0:
                        this.SetTable();
                        this.GetNav();
                        break;

                    case 1:
                        this.GetNav();
                        break;
                }
            }

            /// <summary>
            /// Jumps to the start of the last page with the cursor at its top, reloading only when
            /// not already there. With no rows, -1 divided by the page size truncates to 0, so the
            /// target is 0.
            /// </summary>
            private void EndPage()
            {
                int i, userAmtRows;
                int m = this.G_pageNavigation.GetUserStart();
                userAmtRows = this.G_pageNavigation.GetUserAmtRows();
                int absAmtRow = (int)this.G_pageNavigation.GetAbsAmtRows();
                // i is the row offset of the last page. For example, 250 rows at 100 per page
                // gives a start of 200, and 200 rows gives 100.
                i = ((absAmtRow - 1) / userAmtRows) * userAmtRows;

                if (m == i)
                {
                    return;
                }
                this.G_pageNavigation.SetUserStart(i);
                this.G_pageNavigation.SetPosition(0);
                this.SetTable();
                this.GetNav();
            }
            #endregion
            #region description of events of buttons
            // кнопка "Вперёд"
            void btNext_Click(object sender, EventArgs e)
            {
                // Each button handler moves first and then, when sync is checked, redraws both
                // charts from the new state.
                NextRow(this.G_pageNavigation.GetPosition());

                if (chBoxChart.Checked == true)
                {
                    SyncWithCharts(chBoxChart.Checked);
                }
            }

            // кнопка "Назад"
            void btPrev_Click(object sender, EventArgs e)
            {
                PrevRow(this.G_pageNavigation.GetPosition());
                if (chBoxChart.Checked == true)
                {
                    SyncWithCharts(chBoxChart.Checked);
                }
            }

            // кнопка "Следующая страница"
            void btForward_Click(object sender, EventArgs e)
            {
                NextPage(this.G_pageNavigation.GetPosition());
                if (chBoxChart.Checked == true)
                {
                    SyncWithCharts(chBoxChart.Checked);
                }
            }

            // кнопка "Предыдущая страница"
            void btBack_Click(object sender, EventArgs e)
            {
                PrevPage(this.G_pageNavigation.GetPosition());
                if (chBoxChart.Checked == true)
                {
                    SyncWithCharts(chBoxChart.Checked);
                }
            }

            // кнопка "На первую страницу"
            void btToStart_Click(object sender, EventArgs e)
            {
                StartPage();
                if (chBoxChart.Checked == true)
                {
                    SyncWithCharts(chBoxChart.Checked);
                }
            }

            // кнопка "Последняя страница"
            void btToEnd_Click(object sender, EventArgs e)
            {
                EndPage();
                if (chBoxChart.Checked == true)
                {
                    SyncWithCharts(chBoxChart.Checked);
                }
            }
            #endregion

            #region Делегат страницы
            /// <summary>
            /// Delegate of this table's navigation. Only when both charts are synchronized does it
            /// adopt the general navigation: an event filter is dropped first with every item
            /// checked, the old page start, size and row count are saved, the general state is
            /// copied in, and the page is reloaded only if one of them differs or the filter was
            /// dropped. GetNav then refreshes buttons and cursor.
            /// </summary>
            private void DoParams()
            {
                int i;
                bool bSyncChart = this.G_fmChart.IsSynchronized();
                bool bSyncSevChart = this.G_fmSevChart.IsSynchronized();
                if (bSyncChart == true)
                {
                    if (bSyncSevChart == true)
                    {
                        int startPage, amtPage, amtAfterFilterPage;
                        int startGe, amtGe, amtAfterFilterGe;
                        bool flChOk = false;
                        if(checkedEvents.GetItemChecked(0) != true)
                        {
                            this.G_filterEvents = "";
                            flChOk = true;
                            for (i = 0; i < this.checkedEvents.Items.Count; i++)
                            {
                                checkedEvents.SetItemChecked(i, true);
                            }
                        }
                        startPage = this.G_pageNavigation.GetUserStart();
                        amtPage = this.G_pageNavigation.GetUserAmtRows();
                        amtAfterFilterPage = this.G_pageNavigation.GetAmtAfterFilter();

                        this.G_pageNavigation.Copy(this.G_GeNavigation);
                        startGe = G_pageNavigation.GetUserStart();
                        amtGe = G_pageNavigation.GetUserAmtRows();
                        amtAfterFilterGe = G_pageNavigation.GetAmtAfterFilter();

                        if ((startPage != startGe) ||
                            (amtPage != amtGe) ||
                            (amtAfterFilterPage != amtAfterFilterGe) ||
                            (flChOk == true))
                        {
                            this.SetTable();
                        }
                        this.GetNav();
                    }
                }

                checkedEvents.Enabled = ((bSyncChart == false) ? true : false);
                checkedEvents.Enabled = ((bSyncSevChart == false) ? true : false);

            }
            #endregion

            #region редактирование контрола на основе класса Wnd

            /// <summary>
            /// Hides the params form through G_location and cancels the close, so the form is
            /// hidden rather than closed.
            /// </summary>
            void InterceptFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
            {
                this.G_location.FormVisible(LocationForms.eform_t.eform_params, false);
                e.Cancel = true;
            }

            /// <summary>
            /// Opens the period dialog on the absolute and user dates of this table; those strings
            /// must parse with Convert.ToDateTime under the current culture. After OK it stores the
            /// chosen bounds as text, applies them as G_filterDateTime, reloads from the first row,
            /// passes the state to the general navigation and redraws both charts with the same
            /// filter. Any other dialog result changes nothing.
            /// </summary>
            void labelSetPeriod_Click(object sender, EventArgs e)
            {
                Period Pe;
                string startStr, stopStr;
                FormPeriod fmPeriod = null;
                Pe = null;
                fmPeriod = new FormPeriod();
                Pe = new Period();

                string absStart, absStop, userStart, userStop;
                absStart = this.G_pageNavigation.GetAbsStartDate();
                absStop = this.G_pageNavigation.GetAbsStopDate();
                userStart = this.G_pageNavigation.GetUserStartDate();
                userStop = this.G_pageNavigation.GetUserStopDate();

                DateTime tmpStart = Convert.ToDateTime(absStart);
                DateTime tmpEnd = Convert.ToDateTime(absStop);
                DateTime realStart = Convert.ToDateTime(userStart);
                DateTime realEnd = Convert.ToDateTime(userStop);

                Pe.SetAbsStart(tmpStart);
                Pe.SetAbsStop(tmpEnd);
                Pe.SetUserAbsStart(realStart);
                Pe.SetUserAbsStop(realEnd);
                fmPeriod.Init(Pe);
                fmPeriod.ShowDialog();
                if (fmPeriod.DialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    return;

                }
                G_filterDateTime = "";
                realStart = Pe.UserAbsStart();
                realEnd = Pe.UserAbsStop();
                // Bounds are written as yyyy.MM.dd HH:mm:ss text and are compared with DTime as
                // quoted strings in the filter.
                startStr = Pe.UserAbsStart().ToString("yyyy.MM.dd HH:mm:ss");
                stopStr = Pe.UserAbsStop().ToString("yyyy.MM.dd HH:mm:ss");

                this.G_beginTime = startStr;
                this.G_endTime = stopStr;

                Pe.Dispose();
                fmPeriod.Dispose();
                // When the end precedes the start the method stops here; G_filterDateTime is
                // already empty and G_beginTime and G_endTime already hold the chosen text.
                if (realEnd < realStart)
                {
                    return;

                }
                G_filterDateTime = " DTime >= '" + startStr + "' and DTime <= '" + stopStr + "'";
                this.G_pageNavigation.SetPosition(0);
                this.G_pageNavigation.SetUserStart(0);
                this.G_pageNavigation.SetUserStartDate(startStr);
                this.G_pageNavigation.SetUserStopDate(stopStr);
                this.SetTable();
                this.GetNav();
                this.G_GeNavigation.Copy(G_pageNavigation);
                this.G_fmChart.SetDateTimeFilter(G_filterDateTime);
                this.G_fmChart.DoChart();

                this.G_fmSevChart.SetDateTimeFilter(G_filterDateTime);
                this.G_fmSevChart.DoChart();
            }


            /// <summary>
            /// Row index -1 is the header row; any other click puts the cursor on the clicked row
            /// of the page, syncs the other views and, when checked, the charts.
            /// </summary>
            private void GridHistory_CellMouseClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
            {
                int pos = e.RowIndex;
                if (pos == -1)
                {
                    return;
                }
                this.G_pageNavigation.SetPosition(pos);
                this.GetNav();
                if (this.chBoxChart.Checked == true)
                {
                    this.SyncWithCharts(this.chBoxChart.Checked);
                }
            }

            #endregion

        /// <summary>
        /// Empty handler; the box only changes through SetCursor.
        /// </summary>
        private void tbCurNumb_TextChanged(object sender, EventArgs e)
        {
        
        }

        private void gbChekedEvents_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The button's text is the state: "&lt;" collapses the settings column to 20 pixels and
        /// hides the checklists, "&gt;" restores 200 pixels and shows them, and the arrow and
        /// tooltip swap each time.
        /// </summary>
        private void hiden_btn_Click(object sender, EventArgs e)
        {
            if (hiden_btn.Text == "<")
            {
                splitContainerMain.SplitterDistance = 20;
                hiden_btn.Text = ">";
                splitContainerLeft.Panel2.Visible = false;
                Option_tip.SetToolTip(hiden_btn, "Показать дополнительные настройки");
            }
            else 
            {
                splitContainerMain.SplitterDistance = 200;
                hiden_btn.Text = "<";
                splitContainerLeft.Panel2.Visible = true;
                Option_tip.SetToolTip(hiden_btn, "Скрыть дополнительные настройки");
            }
        }

        /// <summary>
        /// Sets the background of cell 2 to black in the first 20 rows; the grid must hold at least
        /// 20 rows.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 20; i++)
            {
                System.Drawing.Color clr = System.Drawing.Color.Black;
                GridHistory.Rows[i].Cells[2].Style.BackColor = clr;
            }
        }

        }
	
}
