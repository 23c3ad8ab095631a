/*
 * Runs the main window of a viewer for station history databases (.his SQLite files), and imports
 * .htr archives or .xml logs by turning them into .his files. G_fileHistory holds the current
 * database path, with "" meaning none, and most handlers test it before acting. To open a file,
 * _InitForms builds the hosted user controls on the UI thread. backgroundWorker_Open then opens
 * the tree data and sends progress codes, and their handler wires the controls together. An import
 * runs extraction and Decrypt on backgroundWorker_Import, which reports 0 so the UI thread opens
 * the new file through _FileOpenFromImport; _FileClose disposes the controls and returns the menus
 * to the no-file stage.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SQLite;
using FastReport;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Obvavan
{
	public class FormMain : Form
	{
		/// <summary>
		/// Owns the tooltips created in InitializeComponent; DestroyComponents disposes it along
		/// with the form.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// Path of the file being imported, set by the Import dialog or by DefaultOpen from the
		/// start argument; the import worker reads it and derives the .his and temporary names from
		/// it.
		/// </summary>
		private string G_import_file;

		/// <summary>
		/// Extension of G_import_file. It is compared case-sensitively with ".htr" and ".xml" to
		/// pick the import worker's branch and the cleanup after a successful import.
		/// </summary>
		private string G_extension;

		/// <summary>
		/// Working copy of the path during _FileOpen and _FileOpenFromImport; both reset it to
		/// G_fileHistory once that has been set.
		/// </summary>
		private string G_fileName;

		private UcontrolTree G_fmTree;

		private UcontrolParams G_fmParams;

		private UcontrolNow G_fmNow;

		private UcontrolUstav G_fmUstav;

		private UcontrolChart G_fmChart;

		private UcontrolChart G_fmSevChart;

		private UcontrolStats G_fmStats;

		private UcontrolCurr G_fmCurr;

		private FormWait G_fmWait;

		/// <summary>
		/// Rows of id and id_events from params, filled by SetEventsAry with one row per record.
		/// </summary>
		private string[,] G_EventsAry;

		/// <summary>
		/// Path of the open .his database, read and written through SetFilePath and GetFilePath
		/// except in the open worker's handlers; "" means no file is open.
		/// </summary>
		private string G_fileHistory;

		private HistoryHD G_HistoryHD;

		private Tracelog G_tracelog;

		/// <summary>
		/// Keeps the hosted controls and their Window-menu items, registered again for each file in
		/// _InitLocationForms, and shows, hides and places them.
		/// </summary>
		private LocationForms G_location;

		/// <summary>
		/// Set to 1 by Init and by each _FileOpen, and to 0 by _FileClose.
		/// </summary>
		private int G_fileStatus;

		/// <summary>
		/// Holds 0 or 1. ReadMoment_chbx_Click flips it and hands it to the parameters control, and
		/// the summary tab refreshes from the database only while it is 1.
		/// </summary>
		private int G_readMomentFlag;

		/// <summary>
		/// Height step of the main splitter: at 1 the top area gets 200 pixels, at 2 half the form
		/// height, and at 3 all but 200. Init starts it at 2, and Up_btn_Click and Down_btn_Click
		/// move it one step at a time.
		/// </summary>
		private int WindowLevel;

		/// <summary>
		/// 1 while the side panel with the tree and the data control is expanded, 0 while it is
		/// collapsed; the value is passed on to G_fmNow.
		/// </summary>
		private int TreeFlag;

		/// <summary>
		/// Created for each file in _InitForms without being opened; only ReadMoment_chbx_Click
		/// opens it.
		/// </summary>
		private SQLiteConnection G_connection;

		/// <summary>
		/// Folder for extracted import files, set by CreateTempFolder; DeleteTempFiles and
		/// DeleteTempFilesHTR empty it.
		/// </summary>
		private string G_tempPath;

		private MenuStrip menuMain;

		private ToolStripMenuItem файлToolStripMenuItem;

		private ToolStripMenuItem mFileOpen;

		private ToolStripMenuItem mFileClose;

		private ToolStripMenuItem mPrint;

		private ToolStripMenuItem mExport;

		private ToolStripMenuItem mExit;

		private ToolStripMenuItem mActions;

		private ToolStripMenuItem справкаToolStripMenuItem1;

		private ToolStripMenuItem оПрограммеToolStripMenuItem;

		private ToolStripMenuItem mWindows;

		private ToolStripMenuItem menuShowFormParams;

		private ToolStripMenuItem menuShowFormUstav;

		private ToolStripMenuItem menuShowFormChart;

		private ToolStripMenuItem menuShowFormTree;

		private ToolStripMenuItem menuShowFormNow;

		private ToolStripMenuItem menuShowFormStats;

		private OpenFileDialog openFileDialog;

		private ToolStripMenuItem РасшифроватьКодыToolStripMenuItem;

		private ToolStripMenuItem ПоказатьСтатистикуToolStripMenuItem;

		private ToolStripSeparator toolStripSeparator1;

		private ToolStripMenuItem menuSetFormsPosition;

		private ToolStripMenuItem mImport;

		private ToolStripMenuItem mSelectHistoryParams;

		private ToolStripMenuItem mHistoryParhist;

		private ToolStripMenuItem mHistoryErhist;

		private SplitContainer splitContainerMain;

		private Panel panelX;

		private SplitContainer splitContainerTop;

		private SplitContainer splitContainerTree;

		private TabControl tabControl;

		private TabPage tabPageChart;

		private TabPage tabPageUstav;

		private TabPage tabPageStats;

		private TabPage tabPageCurr;

		private SplitContainer splitContainerForTree;

		private Button Convolution_btn;

		private ToolTip Convolution_tip;

		private ToolTip Up_tip;

		private ToolTip Down_tip;

		private SplitContainer splitContainerTopLeft;

		private Button Up_btn;

		private Button Down_btn;

		private Label label1;

		private Panel panel1;

		private Panel panelForCurr;

		/// <summary>
		/// Both workers report progress and are wired in InitializeComponent; their ProgressChanged
		/// handlers run on the UI thread and do the control work.
		/// </summary>
		private BackgroundWorker backgroundWorker_Import;

		private BackgroundWorker backgroundWorker_Open;

		private ToolStripMenuItem ShowManualMenuItem;

		private ToolStripMenuItem mExportToOis;

		private TabPage tabPageOneGraph;

		private SplitContainer SevGraph_splitCont;

		private Button ZoomIn_Btn;

		private Button ZoomOut_Btn;

		private Label ZoomLabel;

		private ToolStripMenuItem настройкиToolStripMenuItem;

		private ToolStripMenuItem DeleteTempFilesToolStripMenuItem;

		/// <summary>
		/// DefaultOpen may start an open or an import from the start argument before
		/// CreateTempFolder sets G_tempPath. If any step throws, the finally block disposes the
		/// half-built form through the base Dispose, and the exception still reaches the caller.
		/// </summary>
		public FormMain(string arg)
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				Init();
				DefaultOpen(arg);
				CreateTempFolder();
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

		/// <summary>
		/// The component container with the tooltips is disposed first, and the base Dispose runs
		/// even if that throws; on the finalizer path only the base runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DestroyComponents();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}

		private void DestroyComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		/// <summary>
		/// Lays out the window. The menu bar and panelX fill the form. panelX holds
		/// splitContainerMain: its top holds the parameters area and the collapsible tree side, and
		/// its bottom holds the tab control. _InitForms adds the hosted controls later, and panelX
		/// stays hidden until _SetInterface reaches the second stage.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FormMain));
			this.components = new System.ComponentModel.Container();
			this.menuMain = new System.Windows.Forms.MenuStrip();
			this.файлToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mFileOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.mImport = new System.Windows.Forms.ToolStripMenuItem();
			this.mFileClose = new System.Windows.Forms.ToolStripMenuItem();
			this.mPrint = new System.Windows.Forms.ToolStripMenuItem();
			this.mExportToOis = new System.Windows.Forms.ToolStripMenuItem();
			this.mExport = new System.Windows.Forms.ToolStripMenuItem();
			this.mExit = new System.Windows.Forms.ToolStripMenuItem();
			this.mActions = new System.Windows.Forms.ToolStripMenuItem();
			this.РасшифроватьКодыToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ПоказатьСтатистикуToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mWindows = new System.Windows.Forms.ToolStripMenuItem();
			this.menuShowFormChart = new System.Windows.Forms.ToolStripMenuItem();
			this.menuShowFormParams = new System.Windows.Forms.ToolStripMenuItem();
			this.menuShowFormUstav = new System.Windows.Forms.ToolStripMenuItem();
			this.menuShowFormTree = new System.Windows.Forms.ToolStripMenuItem();
			this.menuShowFormNow = new System.Windows.Forms.ToolStripMenuItem();
			this.menuShowFormStats = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuSetFormsPosition = new System.Windows.Forms.ToolStripMenuItem();
			this.mSelectHistoryParams = new System.Windows.Forms.ToolStripMenuItem();
			this.mHistoryParhist = new System.Windows.Forms.ToolStripMenuItem();
			this.mHistoryErhist = new System.Windows.Forms.ToolStripMenuItem();
			this.настройкиToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DeleteTempFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.справкаToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.оПрограммеToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ShowManualMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.splitContainerMain = new System.Windows.Forms.SplitContainer();
			this.splitContainerTop = new System.Windows.Forms.SplitContainer();
			this.splitContainerTopLeft = new System.Windows.Forms.SplitContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.Up_btn = new System.Windows.Forms.Button();
			this.Down_btn = new System.Windows.Forms.Button();
			this.splitContainerTree = new System.Windows.Forms.SplitContainer();
			this.splitContainerForTree = new System.Windows.Forms.SplitContainer();
			this.label1 = new System.Windows.Forms.Label();
			this.Convolution_btn = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageUstav = new System.Windows.Forms.TabPage();
			this.tabPageChart = new System.Windows.Forms.TabPage();
			this.tabPageOneGraph = new System.Windows.Forms.TabPage();
			this.SevGraph_splitCont = new System.Windows.Forms.SplitContainer();
			this.ZoomLabel = new System.Windows.Forms.Label();
			this.ZoomIn_Btn = new System.Windows.Forms.Button();
			this.ZoomOut_Btn = new System.Windows.Forms.Button();
			this.tabPageCurr = new System.Windows.Forms.TabPage();
			this.panelForCurr = new System.Windows.Forms.Panel();
			this.tabPageStats = new System.Windows.Forms.TabPage();
			this.panelX = new System.Windows.Forms.Panel();
			this.Convolution_tip = new System.Windows.Forms.ToolTip(this.components);
			this.Up_tip = new System.Windows.Forms.ToolTip(this.components);
			this.Down_tip = new System.Windows.Forms.ToolTip(this.components);
			this.backgroundWorker_Import = new System.ComponentModel.BackgroundWorker();
			this.backgroundWorker_Open = new System.ComponentModel.BackgroundWorker();
			this.menuMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
			this.splitContainerMain.Panel1.SuspendLayout();
			this.splitContainerMain.Panel2.SuspendLayout();
			this.splitContainerMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerTop)).BeginInit();
			this.splitContainerTop.Panel1.SuspendLayout();
			this.splitContainerTop.Panel2.SuspendLayout();
			this.splitContainerTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerTopLeft)).BeginInit();
			this.splitContainerTopLeft.Panel2.SuspendLayout();
			this.splitContainerTopLeft.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerTree)).BeginInit();
			this.splitContainerTree.Panel1.SuspendLayout();
			this.splitContainerTree.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerForTree)).BeginInit();
			this.splitContainerForTree.Panel1.SuspendLayout();
			this.splitContainerForTree.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabPageOneGraph.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.SevGraph_splitCont)).BeginInit();
			this.SevGraph_splitCont.Panel1.SuspendLayout();
			this.SevGraph_splitCont.SuspendLayout();
			this.tabPageCurr.SuspendLayout();
			this.panelX.SuspendLayout();
			base.SuspendLayout();
			this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[6]
				{
					this.файлToolStripMenuItem,
					this.mActions,
					this.mWindows,
					this.mSelectHistoryParams,
					this.настройкиToolStripMenuItem,
					this.справкаToolStripMenuItem1
				});
			this.menuMain.Location = new System.Drawing.Point(0, 0);
			this.menuMain.Name = "menuMain";
			this.menuMain.Size = new System.Drawing.Size(923, 24);
			this.menuMain.TabIndex = 0;
			this.menuMain.Text = "menuMain";
			this.файлToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[7]
				{
					this.mFileOpen,
					this.mImport,
					this.mFileClose,
					this.mPrint,
					this.mExportToOis,
					this.mExport,
					this.mExit
				});
			this.файлToolStripMenuItem.Name = "файлToolStripMenuItem";
			this.файлToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
			this.файлToolStripMenuItem.Text = "Файл";
			this.mFileOpen.Name = "mFileOpen";
			this.mFileOpen.Size = new System.Drawing.Size(229, 22);
			this.mFileOpen.Text = "Открыть";
			this.mFileOpen.Click += FileOpen;
			this.mImport.Name = "mImport";
			this.mImport.Size = new System.Drawing.Size(229, 22);
			this.mImport.Text = "Импорт";
			this.mImport.Click += Import;
			this.mFileClose.Name = "mFileClose";
			this.mFileClose.Size = new System.Drawing.Size(229, 22);
			this.mFileClose.Text = "Закрыть";
			this.mFileClose.Click += FileClose;
			this.mPrint.Name = "mPrint";
			this.mPrint.Size = new System.Drawing.Size(229, 22);
			this.mPrint.Text = "Печать (демо режим)";
			this.mPrint.Click += ShowReport;
			this.mExportToOis.Name = "mExportToOis";
			this.mExportToOis.Size = new System.Drawing.Size(229, 22);
			this.mExportToOis.Text = "Экспорт в OilInfoSystem.Xml";
			this.mExportToOis.Click += ExportToOIS;
			this.mExport.Name = "mExport";
			this.mExport.Size = new System.Drawing.Size(229, 22);
			this.mExport.Text = "Экспорт в Excel";
			this.mExport.Click += ExportToExcel;
			this.mExit.Name = "mExit";
			this.mExit.Size = new System.Drawing.Size(229, 22);
			this.mExit.Text = "Выход";
			this.mExit.Click += TheEnd;
			this.mActions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[2]
				{
					this.РасшифроватьКодыToolStripMenuItem,
					this.ПоказатьСтатистикуToolStripMenuItem
				});
			this.mActions.Name = "mActions";
			this.mActions.Size = new System.Drawing.Size(70, 20);
			this.mActions.Text = "Действия";
			this.mActions.Visible = false;
			this.РасшифроватьКодыToolStripMenuItem.Name = "РасшифроватьКодыToolStripMenuItem";
			this.РасшифроватьКодыToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.РасшифроватьКодыToolStripMenuItem.Text = "Расшифровать коды";
			this.РасшифроватьКодыToolStripMenuItem.Click += DecodeKodi;
			this.ПоказатьСтатистикуToolStripMenuItem.Name = "ПоказатьСтатистикуToolStripMenuItem";
			this.ПоказатьСтатистикуToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.ПоказатьСтатистикуToolStripMenuItem.Text = "Показать статистику";
			this.ПоказатьСтатистикуToolStripMenuItem.Click += ShowStats;
			this.mWindows.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[8]
				{
					this.menuShowFormChart,
					this.menuShowFormParams,
					this.menuShowFormUstav,
					this.menuShowFormTree,
					this.menuShowFormNow,
					this.menuShowFormStats,
					this.toolStripSeparator1,
					this.menuSetFormsPosition
				});
			this.mWindows.Name = "mWindows";
			this.mWindows.Size = new System.Drawing.Size(47, 20);
			this.mWindows.Text = "Окна";
			this.menuShowFormChart.Name = "menuShowFormChart";
			this.menuShowFormChart.Size = new System.Drawing.Size(175, 22);
			this.menuShowFormChart.Text = "UcontrolChart";
			this.menuShowFormChart.Click += _ShowForm;
			this.menuShowFormParams.Name = "menuShowFormParams";
			this.menuShowFormParams.Size = new System.Drawing.Size(175, 22);
			this.menuShowFormParams.Text = "UcontrolParams";
			this.menuShowFormParams.Click += _ShowForm;
			this.menuShowFormUstav.Name = "menuShowFormUstav";
			this.menuShowFormUstav.Size = new System.Drawing.Size(175, 22);
			this.menuShowFormUstav.Text = "UcontrolUstav";
			this.menuShowFormUstav.Click += _ShowForm;
			this.menuShowFormTree.Name = "menuShowFormTree";
			this.menuShowFormTree.Size = new System.Drawing.Size(175, 22);
			this.menuShowFormTree.Text = "UcontrolTree";
			this.menuShowFormTree.Click += _ShowForm;
			this.menuShowFormNow.Name = "menuShowFormNow";
			this.menuShowFormNow.Size = new System.Drawing.Size(175, 22);
			this.menuShowFormNow.Text = "UcontrolNow";
			this.menuShowFormNow.Click += _ShowForm;
			this.menuShowFormStats.Name = "menuShowFormStats";
			this.menuShowFormStats.Size = new System.Drawing.Size(175, 22);
			this.menuShowFormStats.Text = "UcontrolStats";
			this.menuShowFormStats.Click += _ShowForm;
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(172, 6);
			this.menuSetFormsPosition.Name = "menuSetFormsPosition";
			this.menuSetFormsPosition.Size = new System.Drawing.Size(175, 22);
			this.menuSetFormsPosition.Text = "Упорядочить окна";
			this.menuSetFormsPosition.Click += menuSetFormsPosition_Click;
			this.mSelectHistoryParams.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[2]
				{
					this.mHistoryParhist,
					this.mHistoryErhist
				});
			this.mSelectHistoryParams.Name = "mSelectHistoryParams";
			this.mSelectHistoryParams.Size = new System.Drawing.Size(135, 20);
			this.mSelectHistoryParams.Text = "История параметров";
			this.mHistoryParhist.Name = "mHistoryParhist";
			this.mHistoryParhist.Size = new System.Drawing.Size(144, 22);
			this.mHistoryParhist.Tag = "";
			this.mHistoryParhist.Text = "Полная";
			this.mHistoryParhist.Click += SelectTableParams;
			this.mHistoryErhist.Name = "mHistoryErhist";
			this.mHistoryErhist.Size = new System.Drawing.Size(144, 22);
			this.mHistoryErhist.Tag = "";
			this.mHistoryErhist.Text = "Критическая";
			this.mHistoryErhist.Click += SelectTableParams;
			this.настройкиToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[1]
				{
					this.DeleteTempFilesToolStripMenuItem
				});
			this.настройкиToolStripMenuItem.Name = "настройкиToolStripMenuItem";
			this.настройкиToolStripMenuItem.Size = new System.Drawing.Size(79, 20);
			this.настройкиToolStripMenuItem.Text = "Настройки";
			this.DeleteTempFilesToolStripMenuItem.Name = "DeleteTempFilesToolStripMenuItem";
			this.DeleteTempFilesToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
			this.DeleteTempFilesToolStripMenuItem.Text = "Удалить временные файлы";
			this.DeleteTempFilesToolStripMenuItem.Click += DeleteTempFiles;
			this.справкаToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[2]
				{
					this.оПрограммеToolStripMenuItem,
					this.ShowManualMenuItem
				});
			this.справкаToolStripMenuItem1.Name = "справкаToolStripMenuItem1";
			this.справкаToolStripMenuItem1.Size = new System.Drawing.Size(65, 20);
			this.справкаToolStripMenuItem1.Text = "Справка";
			this.оПрограммеToolStripMenuItem.Name = "оПрограммеToolStripMenuItem";
			this.оПрограммеToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
			this.оПрограммеToolStripMenuItem.Text = "О программе";
			this.оПрограммеToolStripMenuItem.Click += ShowAbout;
			this.ShowManualMenuItem.Name = "ShowManualMenuItem";
			this.ShowManualMenuItem.Size = new System.Drawing.Size(181, 22);
			this.ShowManualMenuItem.Text = "Просмотр Справки";
			this.ShowManualMenuItem.Click += ShowManual;
			this.splitContainerMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
			this.splitContainerMain.Name = "splitContainerMain";
			this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainerMain.Panel1.Controls.Add(this.splitContainerTop);
			this.splitContainerMain.Panel2.Controls.Add(this.tabControl);
			this.splitContainerMain.Size = new System.Drawing.Size(923, 563);
			this.splitContainerMain.SplitterDistance = 428;
			this.splitContainerMain.TabIndex = 2;
			this.splitContainerTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerTop.Location = new System.Drawing.Point(0, 0);
			this.splitContainerTop.Name = "splitContainerTop";
			this.splitContainerTop.Panel1.Controls.Add(this.splitContainerTopLeft);
			this.splitContainerTop.Panel2.Controls.Add(this.splitContainerTree);
			this.splitContainerTop.Panel2MinSize = 10;
			this.splitContainerTop.Size = new System.Drawing.Size(921, 426);
			this.splitContainerTop.SplitterDistance = 892;
			this.splitContainerTop.SplitterWidth = 2;
			this.splitContainerTop.TabIndex = 0;
			this.splitContainerTopLeft.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerTopLeft.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainerTopLeft.IsSplitterFixed = true;
			this.splitContainerTopLeft.Location = new System.Drawing.Point(0, 0);
			this.splitContainerTopLeft.Name = "splitContainerTopLeft";
			this.splitContainerTopLeft.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainerTopLeft.Panel2.BackColor = System.Drawing.Color.FromArgb(153, 180, 209);
			this.splitContainerTopLeft.Panel2.Controls.Add(this.panel1);
			this.splitContainerTopLeft.Panel2MinSize = 15;
			this.splitContainerTopLeft.Size = new System.Drawing.Size(892, 426);
			this.splitContainerTopLeft.SplitterDistance = 396;
			this.splitContainerTopLeft.TabIndex = 0;
			this.panel1.Controls.Add(this.Up_btn);
			this.panel1.Controls.Add(this.Down_btn);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(800, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(92, 26);
			this.panel1.TabIndex = 2;
			this.Up_btn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Up_btn.Location = new System.Drawing.Point(31, 2);
			this.Up_btn.Name = "Up_btn";
			this.Up_btn.Size = new System.Drawing.Size(29, 23);
			this.Up_btn.TabIndex = 0;
			this.Up_btn.Text = "↑";
			this.Up_tip.SetToolTip(this.Up_btn, "Раскрыть");
			this.Up_btn.UseVisualStyleBackColor = true;
			this.Up_btn.Click += Up_btn_Click;
			this.Down_btn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Down_btn.Location = new System.Drawing.Point(61, 2);
			this.Down_btn.Name = "Down_btn";
			this.Down_btn.Size = new System.Drawing.Size(29, 23);
			this.Down_btn.TabIndex = 1;
			this.Down_btn.Text = "↓";
			this.Down_tip.SetToolTip(this.Down_btn, "Скрыть");
			this.Down_btn.UseVisualStyleBackColor = true;
			this.Down_btn.Click += Down_btn_Click;
			this.splitContainerTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerTree.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainerTree.IsSplitterFixed = true;
			this.splitContainerTree.Location = new System.Drawing.Point(0, 0);
			this.splitContainerTree.Name = "splitContainerTree";
			this.splitContainerTree.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainerTree.Panel1.Controls.Add(this.splitContainerForTree);
			this.splitContainerTree.Panel1MinSize = 22;
			this.splitContainerTree.Size = new System.Drawing.Size(27, 426);
			this.splitContainerTree.SplitterDistance = 81;
			this.splitContainerTree.SplitterWidth = 2;
			this.splitContainerTree.TabIndex = 0;
			this.splitContainerForTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerForTree.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainerForTree.IsSplitterFixed = true;
			this.splitContainerForTree.Location = new System.Drawing.Point(0, 0);
			this.splitContainerForTree.Name = "splitContainerForTree";
			this.splitContainerForTree.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainerForTree.Panel1.BackColor = System.Drawing.Color.FromArgb(153, 180, 209);
			this.splitContainerForTree.Panel1.Controls.Add(this.label1);
			this.splitContainerForTree.Panel1.Controls.Add(this.Convolution_btn);
			this.splitContainerForTree.Panel1MinSize = 15;
			this.splitContainerForTree.Size = new System.Drawing.Size(27, 81);
			this.splitContainerForTree.SplitterDistance = 30;
			this.splitContainerForTree.TabIndex = 0;
			this.label1.AutoSize = true;
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(27, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(108, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Данные по группам";
			this.Convolution_btn.Dock = System.Windows.Forms.DockStyle.Left;
			this.Convolution_btn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Convolution_btn.Location = new System.Drawing.Point(0, 0);
			this.Convolution_btn.Name = "Convolution_btn";
			this.Convolution_btn.Size = new System.Drawing.Size(25, 30);
			this.Convolution_btn.TabIndex = 0;
			this.Convolution_btn.Text = "<";
			this.Convolution_tip.SetToolTip(this.Convolution_btn, "Раскрыть дополнительные параметры");
			this.Convolution_btn.UseVisualStyleBackColor = true;
			this.Convolution_btn.Click += Convolution_btn_Click;
			this.tabControl.Controls.Add(this.tabPageUstav);
			this.tabControl.Controls.Add(this.tabPageChart);
			this.tabControl.Controls.Add(this.tabPageOneGraph);
			this.tabControl.Controls.Add(this.tabPageCurr);
			this.tabControl.Controls.Add(this.tabPageStats);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(921, 129);
			this.tabControl.TabIndex = 0;
			this.tabControl.SelectedIndexChanged += tabControl_SelectedIndexChanged;
			this.tabPageUstav.Location = new System.Drawing.Point(4, 22);
			this.tabPageUstav.Name = "tabPageUstav";
			this.tabPageUstav.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageUstav.Size = new System.Drawing.Size(913, 103);
			this.tabPageUstav.TabIndex = 1;
			this.tabPageUstav.Text = "Уставки";
			this.tabPageUstav.UseVisualStyleBackColor = true;
			this.tabPageChart.AutoScroll = true;
			this.tabPageChart.Location = new System.Drawing.Point(4, 22);
			this.tabPageChart.Name = "tabPageChart";
			this.tabPageChart.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageChart.Size = new System.Drawing.Size(913, 103);
			this.tabPageChart.TabIndex = 0;
			this.tabPageChart.Text = "Графики";
			this.tabPageChart.UseVisualStyleBackColor = true;
			this.tabPageOneGraph.Controls.Add(this.SevGraph_splitCont);
			this.tabPageOneGraph.Location = new System.Drawing.Point(4, 22);
			this.tabPageOneGraph.Name = "tabPageOneGraph";
			this.tabPageOneGraph.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageOneGraph.Size = new System.Drawing.Size(913, 103);
			this.tabPageOneGraph.TabIndex = 4;
			this.tabPageOneGraph.Text = "Один график";
			this.tabPageOneGraph.UseVisualStyleBackColor = true;
			this.SevGraph_splitCont.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SevGraph_splitCont.IsSplitterFixed = true;
			this.SevGraph_splitCont.Location = new System.Drawing.Point(3, 3);
			this.SevGraph_splitCont.Name = "SevGraph_splitCont";
			this.SevGraph_splitCont.Panel1.Controls.Add(this.ZoomLabel);
			this.SevGraph_splitCont.Panel1.Controls.Add(this.ZoomIn_Btn);
			this.SevGraph_splitCont.Panel1.Controls.Add(this.ZoomOut_Btn);
			this.SevGraph_splitCont.Size = new System.Drawing.Size(907, 97);
			this.SevGraph_splitCont.SplitterDistance = 33;
			this.SevGraph_splitCont.TabIndex = 0;
			this.ZoomLabel.AutoSize = true;
			this.ZoomLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ZoomLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			this.ZoomLabel.Location = new System.Drawing.Point(0, 27);
			this.ZoomLabel.Name = "ZoomLabel";
			this.ZoomLabel.Size = new System.Drawing.Size(46, 12);
			this.ZoomLabel.TabIndex = 2;
			this.ZoomLabel.Text = "Масштаб";
			this.ZoomIn_Btn.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ZoomIn_Btn.Location = new System.Drawing.Point(0, 51);
			this.ZoomIn_Btn.Name = "ZoomIn_Btn";
			this.ZoomIn_Btn.Size = new System.Drawing.Size(33, 23);
			this.ZoomIn_Btn.TabIndex = 1;
			this.ZoomIn_Btn.Text = "+";
			this.ZoomIn_Btn.UseVisualStyleBackColor = true;
			this.ZoomIn_Btn.Click += ZoomIn_Btn_Click;
			this.ZoomOut_Btn.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ZoomOut_Btn.Location = new System.Drawing.Point(0, 74);
			this.ZoomOut_Btn.Name = "ZoomOut_Btn";
			this.ZoomOut_Btn.Size = new System.Drawing.Size(33, 23);
			this.ZoomOut_Btn.TabIndex = 0;
			this.ZoomOut_Btn.Text = "-";
			this.ZoomOut_Btn.UseVisualStyleBackColor = true;
			this.ZoomOut_Btn.Click += ZoomOut_Btn_Click;
			this.tabPageCurr.Controls.Add(this.panelForCurr);
			this.tabPageCurr.Location = new System.Drawing.Point(4, 22);
			this.tabPageCurr.Name = "tabPageCurr";
			this.tabPageCurr.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageCurr.Size = new System.Drawing.Size(913, 103);
			this.tabPageCurr.TabIndex = 3;
			this.tabPageCurr.Text = "Сводные данные";
			this.tabPageCurr.UseVisualStyleBackColor = true;
			this.panelForCurr.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelForCurr.Location = new System.Drawing.Point(3, 3);
			this.panelForCurr.Name = "panelForCurr";
			this.panelForCurr.Size = new System.Drawing.Size(907, 97);
			this.panelForCurr.TabIndex = 0;
			this.tabPageStats.Location = new System.Drawing.Point(4, 22);
			this.tabPageStats.Name = "tabPageStats";
			this.tabPageStats.Size = new System.Drawing.Size(913, 103);
			this.tabPageStats.TabIndex = 2;
			this.tabPageStats.Text = "Статистика";
			this.tabPageStats.UseVisualStyleBackColor = true;
			this.panelX.Controls.Add(this.splitContainerMain);
			this.panelX.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelX.Location = new System.Drawing.Point(0, 24);
			this.panelX.Name = "panelX";
			this.panelX.Size = new System.Drawing.Size(923, 563);
			this.panelX.TabIndex = 0;
			this.backgroundWorker_Import.WorkerReportsProgress = true;
			this.backgroundWorker_Import.WorkerSupportsCancellation = true;
			this.backgroundWorker_Import.DoWork += backgroundWorker_Import_DoWork;
			this.backgroundWorker_Import.ProgressChanged += backgroundWorker_Import_ProgressChanged;
			this.backgroundWorker_Import.RunWorkerCompleted += backgroundWorker_Import_RunWorkerCompleted;
			this.backgroundWorker_Open.WorkerReportsProgress = true;
			this.backgroundWorker_Open.WorkerSupportsCancellation = true;
			this.backgroundWorker_Open.DoWork += backgroundWorker_Open_DoWork;
			this.backgroundWorker_Open.ProgressChanged += backgroundWorker_Open_ProgressChanged;
			this.backgroundWorker_Open.RunWorkerCompleted += backgroundWorker_Open_RunWorkerCompleted;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.BackgroundImage = (System.Drawing.Image)componentResourceManager.GetObject("$this.BackgroundImage");
			base.ClientSize = new System.Drawing.Size(923, 587);
			base.Controls.Add(this.panelX);
			base.Controls.Add(this.menuMain);
			base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
			base.IsMdiContainer = true;
			base.Name = "FormMain";
			base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			base.Text = "Инфо 2014 :: \"СУ Misatec\" - КСУ-3";
			base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(FormMain_FormClosing);
			this.menuMain.ResumeLayout(false);
			this.menuMain.PerformLayout();
			this.splitContainerMain.Panel1.ResumeLayout(false);
			this.splitContainerMain.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
			this.splitContainerMain.ResumeLayout(false);
			this.splitContainerTop.Panel1.ResumeLayout(false);
			this.splitContainerTop.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerTop)).EndInit();
			this.splitContainerTop.ResumeLayout(false);
			this.splitContainerTopLeft.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerTopLeft)).EndInit();
			this.splitContainerTopLeft.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.splitContainerTree.Panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerTree)).EndInit();
			this.splitContainerTree.ResumeLayout(false);
			this.splitContainerForTree.Panel1.ResumeLayout(false);
			this.splitContainerForTree.Panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerForTree)).EndInit();
			this.splitContainerForTree.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.tabPageOneGraph.ResumeLayout(false);
			this.SevGraph_splitCont.Panel1.ResumeLayout(false);
			this.SevGraph_splitCont.Panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.SevGraph_splitCont)).EndInit();
			this.SevGraph_splitCont.ResumeLayout(false);
			this.tabPageCurr.ResumeLayout(false);
			this.panelX.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Every caller that needs the current database path goes through GetFilePath; setting ""
		/// marks that no file is open, which _ShowTitle, the export handlers and the open and
		/// import paths test.
		/// </summary>
		public void SetFilePath(string filename)
		{
			G_fileHistory = filename;
		}

		public string GetFilePath()
		{
			return G_fileHistory;
		}

		/// <summary>
		/// G_tracelog is created first because LocationForms takes it. SelectTableParams parses the
		/// history menu Tags "0" and "1" back into the index for _SetTableParams. The first
		/// interface stage disables the file-dependent menus and hides panelX until a file opens.
		/// </summary>
		private void Init()
		{
			G_tracelog = new Tracelog();
			TreeFlag = 0;
			G_readMomentFlag = 0;
			WindowLevel = 2;
			mHistoryParhist.Tag = Convert.ToString(0);
			mHistoryErhist.Tag = Convert.ToString(1);
			G_fmTree = null;
			G_fmParams = null;
			G_fmUstav = null;
			G_fmNow = null;
			G_fmChart = null;
			G_fmSevChart = null;
			G_fmStats = null;
			G_fmCurr = null;
			G_location = new LocationForms(G_tracelog, this);
			WindowState = FormWindowState.Maximized;
			SetFilePath("");
			_ShowTitle();
			_InitMenu();
			_SetInterface(InterfaceStage.eStage_T.eStage_First);
			G_fileStatus = 1;
		}

		private void FileOpen(object sender, EventArgs e)
		{
			_FileOpen("");
		}

		private void FileClose(object sender, EventArgs e)
		{
			_FileClose();
		}

		/// <summary>
		/// Ends the process at once with exit code 0.
		/// </summary>
		private void TheEnd(object sender, EventArgs e)
		{
			System.Environment.Exit(0);
		}

		/// <summary>
		/// Needs an open database; without one it only shows a message.
		/// </summary>
		private void ExportToExcel(object sender, EventArgs e)
		{
			ExcelFile excelFile = null;
			if (GetFilePath() == "")
			{
				MessageBox.Show("Не выбран файл");
				return;
			}
			excelFile = new ExcelFile(G_tracelog);
			excelFile.CreateFull(GetFilePath());
		}

		/// <summary>
		/// _InitOpenFileDialog clears FileName, so a cancelled dialog leaves G_import_file as ""
		/// and nothing starts. The menu stays disabled and the wait form open until the import
		/// worker's progress handler ends them. An extension other than .htr or .xml matches
		/// neither branch in the worker, which then reports 0 at once.
		/// </summary>
		private void Import(object sender, EventArgs e)
		{
			_InitOpenFileDialog("Журнал КСУ-3|*.xml;*.htr|Все файлы|*.*", "Импортировать файлы с историей работы станции Misatec");
			openFileDialog.ShowDialog();
			G_import_file = openFileDialog.FileName;
			G_extension = Path.GetExtension(G_import_file);
			if (G_import_file == "")
			{
				return;
			}
			G_fmWait = new FormWait();
			G_fmWait.Show();
			G_fmWait.TopMost = true;
			G_fmWait.ShowInTaskbar = false;
			menuMain.Enabled = false;
			G_fmWait.ChangeLabel("Подождите...Идет импорт данных журнала КСУ");
			backgroundWorker_Import.RunWorkerAsync();
		}

		/// <summary>
		/// Tag "0" selects the full history (params table) and "1" the critical one (erhist); Init
		/// sets these Tags.
		/// </summary>
		private void SelectTableParams(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItem = null;
			toolStripMenuItem = (ToolStripMenuItem)sender;
			int idxHistory = Convert.ToInt32(toolStripMenuItem.Tag.ToString());
			_SetTableParams(idxHistory);
		}

		/// <summary>
		/// When IfDecode returns 0, FillKodi writes the codes, the parameters control reloads its
		/// columns and the item is disabled. Any other value only shows a notice and disables the
		/// item as well. The numbered message boxes appear one after another as each step finishes.
		/// </summary>
		private void DecodeKodi(object sender, EventArgs e)
		{
			StatusMaker            statusMaker    = default(StatusMaker);
			statusMaker = new StatusMaker(G_tracelog, GetFilePath());
			MessageBox.Show("1 шаг ОК");
			if (statusMaker.IfDecode() == 0)
			{
				statusMaker.FillKodi();
				MessageBox.Show("2 шаг ОК");
				G_fmParams.UpdateColTable();
				MessageBox.Show("3 шаг ОК");
				РасшифроватьКодыToolStripMenuItem.Enabled = false;
				MessageBox.Show("4 шаг ОК");
			}
			else
			{
				MessageBox.Show("Коды состояний уже были расшифрованны. Продолжить работу?", "Расшифровать коды");
				РасшифроватьКодыToolStripMenuItem.Enabled = false;
			}
		}

		/// <summary>
		/// When IfStatusEmpty returns 0, FillStatus runs and the statistics control redraws before
		/// it is placed on its tab. Otherwise the control is placed as it is, its tab is selected
		/// and the item is disabled.
		/// </summary>
		private void ShowStats(object sender, EventArgs e)
		{
			StatusMaker statusMaker = null;
			statusMaker = new StatusMaker(G_tracelog, GetFilePath());
			if (statusMaker.IfStatusEmpty() == 0)
			{
				statusMaker.FillStatus();
				G_fmStats.ShowData();
				tabPageStats.Controls.Add(G_fmStats);
			}
			else
			{
				tabPageStats.Controls.Add(G_fmStats);
				tabControl.SelectedTab = tabPageStats;
				ПоказатьСтатистикуToolStripMenuItem.Enabled = false;
			}
		}

		/// <summary>
		/// Builds every hosted control from the current path, so SetFilePath must run first.
		/// G_fmNow is created before G_fmUstav, and G_fmCurr before SetFormCurr, because both are
		/// handed over. The two UcontrolChart instances differ by their third argument: 0 for the
		/// charts tab, 1 for the single-graph tab beside the zoom buttons. The tree panel starts
		/// hidden until Convolution_btn expands it.
		/// </summary>
		private void _InitForms()
		{
			G_fmNow = new UcontrolNow(G_tracelog, G_location, GetFilePath());
			G_fmTree = new UcontrolTree(G_tracelog, G_location);
			G_fmChart = new UcontrolChart(G_tracelog, G_location, 0);
			G_fmSevChart = new UcontrolChart(G_tracelog, G_location, 1);
			G_fmUstav = new UcontrolUstav(G_tracelog, G_location, G_fmNow);
			G_fmParams = new UcontrolParams(G_tracelog, G_location, Height, Width);
			G_fmStats = new UcontrolStats(G_tracelog, G_location, GetFilePath());
			G_fmCurr = new UcontrolCurr(G_tracelog, GetFilePath(), Height, Width);
			// Only constructed here; the connection is not opened.
			G_connection = new SQLiteConnection($"Data Source={GetFilePath()}; Version=3;");
			G_fmParams.SetReadMomentFlag(G_readMomentFlag);
			G_fmParams.SetTopSplit(splitContainerTop);
			splitContainerForTree.Panel2.Controls.Add(G_fmTree);
			splitContainerForTree.Panel2.Visible = false;
			G_fmTree.Dock = DockStyle.Fill;
			G_fmTree.TabIndex = 0;
			splitContainerTree.Panel2.Controls.Add(G_fmNow);
			G_fmNow.Dock = DockStyle.Fill;
			G_fmNow.Location = new System.Drawing.Point(0, 0);
			G_fmNow.TabIndex = 1;
			G_fmNow.SetFormCurr(G_fmCurr);
			splitContainerTopLeft.Panel1.Controls.Add(G_fmParams);
			G_fmParams.Dock = DockStyle.Fill;
			splitContainerMain.Panel2.Controls.Add(tabControl);
			tabPageChart.Controls.Add(G_fmChart);
			G_fmChart.BringToFront();
			G_fmChart.Dock = DockStyle.Fill;
			G_fmChart.TabIndex = 3;
			splitContainerMain.Panel2.Controls.Add(tabControl);
			SevGraph_splitCont.Panel2.Controls.Add(G_fmSevChart);
			G_fmSevChart.Dock = DockStyle.Fill;
			tabPageUstav.Controls.Add(G_fmUstav);
			G_fmUstav.Dock = DockStyle.Fill;
			G_fmUstav.TabIndex = 4;
			panelForCurr.Controls.Add(G_fmCurr);
			G_fmCurr.BringToFront();
			G_fmCurr.Dock = DockStyle.Fill;
			G_fmCurr.TabIndex = 5;
			G_fmStats.Dock = DockStyle.Fill;
			G_fmStats.TabIndex = 5;
			tabPageStats.Controls.Add(G_fmStats);
			G_fmStats.ShowData();
			G_fmTree.SetFormNow(G_fmNow);
			G_fmNow.Text = "Данные";
			G_fmParams.Text = "История работы";
			G_fmUstav.Text = "Уставки станции";
			G_fmChart.Text = "Графики";
			G_fmSevChart.Text = "Графики";
			G_fmTree.Text = "Информация";
			G_fmStats.Text = "Статистика";
			G_fmParams.SetFormNow(G_fmNow);
			G_fmParams.SetFormTree(G_fmTree);
		}

		/// <summary>
		/// Runs after _InitForms so the controls exist, and is repeated for every opened file
		/// because the controls are new each time. Both chart controls are registered under the
		/// same eform_chart key, and G_fmCurr is not registered.
		/// </summary>
		private void _InitLocationForms()
		{
			G_location.SetForm(LocationForms.eform_t.eform_params, G_fmParams);
			G_location.SetForm(LocationForms.eform_t.eform_tree, G_fmTree);
			G_location.SetForm(LocationForms.eform_t.eform_now, G_fmNow);
			G_location.SetForm(LocationForms.eform_t.eform_ustav, G_fmUstav);
			G_location.SetForm(LocationForms.eform_t.eform_chart, G_fmChart);
			G_location.SetForm(LocationForms.eform_t.eform_chart, G_fmSevChart);
			G_location.SetForm(LocationForms.eform_t.eform_stats, G_fmStats);
			G_location.SetMenuItem(LocationForms.eform_t.eform_params, menuShowFormParams);
			G_location.SetMenuItem(LocationForms.eform_t.eform_tree, menuShowFormTree);
			G_location.SetMenuItem(LocationForms.eform_t.eform_now, menuShowFormNow);
			G_location.SetMenuItem(LocationForms.eform_t.eform_ustav, menuShowFormUstav);
			G_location.SetMenuItem(LocationForms.eform_t.eform_chart, menuShowFormChart);
			G_location.SetMenuItem(LocationForms.eform_t.eform_stats, menuShowFormStats);
		}

		private void _InitMenu()
		{
			menuShowFormParams.Text = "История работы";
			menuShowFormUstav.Text = "Уставки станции";
			menuShowFormChart.Text = "Графики";
			menuShowFormTree.Text = "Информация";
			menuShowFormNow.Text = "Данные";
			menuShowFormStats.Text = "Статистика";
		}

		/// <summary>
		/// _FileClose disposes the same controls before calling here, so this pass mainly nulls the
		/// fields; the null checks then keep a later close from touching old controls.
		/// </summary>
		private void _DestroyForms()
		{
			if (G_fmTree != null)
			{
				G_fmTree.Dispose();
			}

			if (G_fmParams != null)
			{
				G_fmParams.Dispose();
			}

			if (G_fmUstav != null)
			{
				G_fmUstav.Dispose();
			}

			if (G_fmChart != null)
			{
				G_fmChart.Dispose();
			}

			if (G_fmSevChart != null)
			{
				G_fmSevChart.Dispose();
			}

			if (G_fmNow != null)
			{
				G_fmNow.Dispose();
			}

			if (G_fmStats != null)
			{
				G_fmStats.Dispose();
			}

			if (G_fmCurr != null)
			{
				G_fmCurr.Dispose();
			}

			G_fmTree = null;
			G_fmParams = null;
			G_fmUstav = null;
			G_fmChart = null;
			G_fmSevChart = null;
			G_fmNow = null;
			G_fmStats = null;
			G_fmCurr = null;
		}

		/// <summary>
		/// The menu item's Tag holds the LocationForms form index that LocationForms.SetMenuItem set
		/// in _InitLocationForms. An item whose Tag was never set would throw here.
		/// </summary>
		private void _ShowForm(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItem = null;
			toolStripMenuItem = (ToolStripMenuItem)sender;
			int eform = (int)Convert.ToUInt32(toolStripMenuItem.Tag.ToString());
			// A visible form is hidden and a hidden one is shown.
			G_location.FormVisible(eform, !G_location.IsFormVisible(eform));
		}

		private void _SetFormsPosition()
		{
			G_location.UpdateLocation();
		}

		private void _ShowFormsDefault()
		{
			G_location.FormsVisibleDefault();
		}

		private void ShowAbout(object sender, EventArgs e)
		{
			FormAbout formAbout = null;
			formAbout = new FormAbout();
			formAbout.ShowDialog();
		}

		/// <summary>
		/// The help file is given by name only, with no folder.
		/// </summary>
		private void ShowManual(object sender, EventArgs e)
		{
			Help.ShowHelp(this, "Obvavan.chm");
		}

		/// <summary>
		/// Exports the open database by running the external converter that sits beside the
		/// application. The date range comes from the parameters control, with spaces turned into
		/// underscores and colons into hyphens, so "12:30:05" is passed as "12-30-05". The
		/// arguments are -src (the .his), -out (the chosen file), -rept (a folder named by
		/// settings[0] beside the output), -dt and -enddt. On exit code 0 the output folder opens
		/// in the Windows shell.
		/// </summary>
		private void ExportToOIS(object sender, EventArgs e)
		{
			string       temporaryEndDateChanging    = null;
			string       temporaryBeginDateChanging    = null;
			string      resultFilePath    = null;
			Process          process        = null;
			SaveFileDialog   saveFileDialog = null;
			int              errorCode      = default(int);
			int?                 waitSpins = default(int?);
			string            outputFilePath = null;
			string                  htr2oisArguments             = null;
			string              exportArguments= null;
			int[]            settings       = null;
			saveFileDialog = null;
			resultFilePath = null;
			exportArguments = null;
			process = null;
			outputFilePath = null;
			htr2oisArguments = null;
			temporaryBeginDateChanging = G_fmParams.G_beginTime.Replace(' ', '_');
			temporaryBeginDateChanging = temporaryBeginDateChanging.Replace(':', '-');
			temporaryEndDateChanging = G_fmParams.G_endTime.Replace(' ', '_');
			temporaryEndDateChanging = temporaryEndDateChanging.Replace(':', '-');
			// A null result means the name could not be built, and error -7 has already been
			// shown.
			outputFilePath = GetOutputOISFileName(G_fmParams.G_endTime);
			if (outputFilePath == null)
			{
				return;
			}
			// GetOutputOISFileName has just read index 3 from the same query, so when it succeeded
			// this array has at least four entries.
			settings = GetSettings();
			saveFileDialog = new SaveFileDialog();
			saveFileDialog.FileName = outputFilePath;
			saveFileDialog.Filter = "XML|*.xml";
			saveFileDialog.Title = "Сохранить историю в формате OilInfoSystem.Xml";
			if (saveFileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			resultFilePath = saveFileDialog.FileName;
			exportArguments = " -dt " + temporaryBeginDateChanging + " -enddt " + temporaryEndDateChanging;
			process = new Process();
			int reportNumber = settings[0];
			htr2oisArguments = "-src \"" + GetFilePath() + "\" -out \"" + resultFilePath + "\" -rept \"" + System.IO.Path.GetDirectoryName(resultFilePath) + "\\" + reportNumber + "\"" + exportArguments;
			// outputFilePath is reused here to hold the converter's path.
			outputFilePath = System.Windows.Forms.Application.StartupPath + "\\htr2ois.exe";
			waitSpins = 0;
			errorCode = 0;
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.FileName = outputFilePath;
			process.StartInfo.Arguments = htr2oisArguments;
			process.Start();
			// Spins until the converter exits, and the UI thread waits with it.
			while (!process.HasExited)
			{
				waitSpins = waitSpins + 1;
			}
			// Under Mono on Linux an exit code arrives as its low byte (-9 reads 247); the cast
			// gives the negative codes back and leaves Windows' values as they are.
			errorCode = (sbyte)process.ExitCode;
			HtrToOisShowResult(errorCode);
			if (errorCode == 0)
			{
				Process.Start("explorer.exe", System.IO.Path.GetDirectoryName(resultFilePath));
			}
			process.Close();
		}

		private void ShowReport(object sender, EventArgs e)
		{
			_showReport();
		}

		/// <summary>
		/// Deletes each file directly inside G_tempPath and leaves subfolders. A failure stops the
		/// loop, leaving the remaining files, and shows one error message.
		/// </summary>
		private void DeleteTempFiles(object sender, EventArgs e)
		{
			int            index         = default(int);
			FileInfo[]     fileInfo      = null;
			FileInfo       fiTemp        = null;
			DirectoryInfo  diTemp        = null;
			fileInfo = null;
			fiTemp = null;
			diTemp = null;
			try
			{
				diTemp = new DirectoryInfo(G_tempPath);
				fileInfo = diTemp.GetFiles();
				for (index = 0; index < fileInfo.Length; index++)
				{
					fiTemp = fileInfo[index];
					fiTemp.Delete();
				}
				MessageBox.Show("Временные файлы удалены", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			catch (Exception)
			{
				MessageBox.Show("Не удалось удалить временные файлы", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// ReportSettingsCheckBoxList refreshes the parameters control's selection fields, which
		/// the constructor reads next. The build steps run in a fixed order, each using tables made
		/// by the steps before it, and CreateReport comes last.
		/// </summary>
		private void _showReport()
		{
            ReportMaster reportMaster = default(ReportMaster);
            IDisposable disposable = default(IDisposable);
			reportMaster = null;
			G_fmParams.ReportSettingsCheckBoxList();
			reportMaster = new ReportMaster(GetFilePath(), G_fmParams.G_sCheckedServiceColumns, G_fmParams.G_sCheckedParamsColumns, G_fmParams.G_ReportString, G_fmParams.G_beginTime, G_fmParams.G_endTime, G_fmParams.G_aryWithCheckedServices, G_fmParams.G_aryWithCheckedGridParams, G_fmParams.G_hasEvents, G_fmParams.G_hasDefenses, G_fmParams.G_hasDTime, G_fmParams.G_hasCodeKSU, G_fmParams.G_hasCodePUPCH, G_fmParams.G_eventColumnNumber, G_fmParams.G_defenseColumnNuber, G_fmParams.G_dtimeColumnNumber, G_fmParams.G_CodeKSUColumnNumber, G_fmParams.G_CodePUPCHColumnNumber);
			reportMaster.SetServiceHash();
			reportMaster.CreateTableMain();
			reportMaster.CreateTableWithColumnsName();
			reportMaster.SetAryWithColumnsName();
			reportMaster.CreateTableWithOptions();
			reportMaster.CreateDataSet();
			reportMaster.SetPageNumber();
			reportMaster.CreateReport();
			disposable = reportMaster as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}

		/// <summary>
		/// eStage_First means no file is open and eStage_Second means one is; any other stage
		/// counts as the first. The one flag enables or disables every file-dependent menu and
		/// shows or hides panelX.
		/// </summary>
		private void _SetInterface(InterfaceStage.eStage_T stage)
		{
			bool enabled = false;
			switch (stage)
			{
			case InterfaceStage.eStage_T.eStage_First:
				enabled = false;
				break;
			case InterfaceStage.eStage_T.eStage_Second:
				enabled = true;
				break;
			default:
				enabled = false;
				break;
			}
			mSelectHistoryParams.Enabled = enabled;
			mSelectHistoryParams.Enabled = enabled;
			mWindows.Enabled = enabled;
			mActions.Enabled = enabled;
			mExport.Enabled = enabled;
			mExportToOis.Enabled = enabled;
			mPrint.Enabled = enabled;
			mFileClose.Enabled = enabled;
			panelX.Visible = enabled;
			РасшифроватьКодыToolStripMenuItem.Enabled = enabled;
			ПоказатьСтатистикуToolStripMenuItem.Enabled = enabled;
		}

		/// <summary>
		/// Clearing FileName lets callers read a cancelled dialog back as "".
		/// </summary>
		private void _InitOpenFileDialog(string filter, string title)
		{
			openFileDialog.Filter = filter;
			openFileDialog.Title = title;
			openFileDialog.FileName = "";
		}

		/// <summary>
		/// With no file open the title is the fixed caption alone; otherwise it is the caption, " -
		/// " and the path.
		/// </summary>
		private void _ShowTitle()
		{
			string filePath = null;
			filePath = GetFilePath();
			if (filePath == "")
			{
				base.Text = "Инфо 2014";
				return;
			}
			base.Text = "Инфо 2014" + " - " + filePath;
		}

		/// <summary>
		/// An empty path shows the dialog, as FileOpen does. Returns -1 only when the dialog is
		/// cancelled, and 0 once the open worker has started. Whether the file really opened is
		/// decided later in backgroundWorker_Open_ProgressChanged, which also closes the wait form.
		/// </summary>
		private int _FileOpen(string path)
		{
			G_fileName = path;
			if (G_fileName == "")
			{
				_InitOpenFileDialog("История|*.his|Все файлы|*.*", "Открыть файлы с историей работы станции Misatec");
				openFileDialog.ShowDialog();
				if (openFileDialog.FileName == "")
				{
					return -1;
				}
				G_fileName = openFileDialog.FileName;
			}
			// A file opened before (or imported) is closed first, as the import does; after a
			// close the path is "" and no second close is run.
			if (GetFilePath() != "")
			{
				_FileClose();
			}
			G_fmWait = new FormWait();
			G_fmWait.Show();
			G_fmWait.TopMost = true;
			G_fmWait.ShowInTaskbar = false;
			G_fmWait.ChangeLabel("Подождите...Идет обработка данных журнала КСУ");
			menuMain.Enabled = false;
			// The new path is set before _InitForms because the controls are built from
			// GetFilePath.
			SetFilePath(G_fileName);
			path = GetFilePath();
			G_fileName = GetFilePath();
			try
			{
				_InitForms();
			}
			catch (SQLiteException)
			{
				// Not a history database: the worker's G_fmTree.FileOpen gives -1 and closes.
			}
			_InitLocationForms();
			backgroundWorker_Open.RunWorkerAsync();
			SetDataDimension();
			G_fileStatus = 1;
			return 0;
		}

		/// <summary>
		/// Disposes the hosted controls, runs a garbage collection and pauses. It then cancels the
		/// open worker, drops back to the first stage, clears the path, nulls the fields in
		/// _DestroyForms and resets the title. It runs on the UI thread; the import worker reaches
		/// it through Invoke.
		/// </summary>
		private void _FileClose()
        {
            int attempt = default(int);
			bool slept = false;

			if (G_fmNow != null)
			{
				G_fmNow.Dispose();
			}

			if (G_fmTree != null)
			{
				G_fmTree.Dispose();
			}

			if (G_fmChart != null)
			{
				G_fmChart.Dispose();
			}

			if (G_fmSevChart != null)
			{
				G_fmSevChart.Dispose();
			}

			if (G_fmUstav != null)
			{
				G_fmUstav.Dispose();
			}

			if (G_fmParams != null)
			{
				G_fmParams.Dispose();
			}

			if (G_fmStats != null)
			{
				G_fmStats.Dispose();
			}

			if (G_fmCurr != null)
			{
				G_fmCurr.Dispose();
			}
            GC.Collect();
            slept = false;
            attempt = 1;
            // The first pass sleeps 100 ms and sets slept, which ends the loop; passes of 200 and
            // 300 ms follow only if Sleep throws IOException.
            while (attempt < 4 && !slept)
			{
				try
				{
					Thread.Sleep(attempt * 100);
					slept = true;
				}
				catch (IOException)
				{
					attempt++;
				}
			}
			backgroundWorker_Open.CancelAsync();
			_SetInterface(InterfaceStage.eStage_T.eStage_First);
			// The path is cleared before _ShowTitle so the title falls back to the caption alone.
			SetFilePath("");
			_DestroyForms();
			_ShowTitle();
			G_fileStatus = 0;
		}

		/// <summary>
		/// Used after an import in place of _FileOpen, and runs in one go. It always closes first,
		/// then builds the controls, opens the tree data on the UI thread and does the same wiring
		/// as the open worker's code 0. Returns -1 after closing again when G_fmTree.FileOpen
		/// fails, else 0. It is called with the .his path that Decrypt set; an empty path brings up
		/// the open dialog.
		/// </summary>
		private int _FileOpenFromImport(string _filename)
		{
			G_fileName = _filename;
			int result = default(int);
			if (G_fileName == "")
			{
				_InitOpenFileDialog("История|*.his|Все файлы|*.*", "Открыть файлы с историей работы станции Misatec");
				openFileDialog.ShowDialog();
				if (openFileDialog.FileName == "")
				{
					return -1;
				}
				G_fileName = openFileDialog.FileName;
			}
			_FileClose();
			SetFilePath(G_fileName);
			_filename = GetFilePath();
			G_fileName = GetFilePath();
			_InitForms();
			_InitLocationForms();
			_ShowTitle();
			if (G_fmTree.FileOpen(_filename) == -1)
			{
				_FileClose();
				result = -1;
			}
			else
			{
				_SetInterface(InterfaceStage.eStage_T.eStage_Second);
				SetShowTables(_filename);
				G_fmUstav.Initialization();
				G_fmUstav.SetFilePath(_filename);
				G_fmChart.SetFilePath(_filename);
				G_fmChart.Setup();
				G_fmSevChart.SetFilePath(_filename);
				G_fmSevChart.Setup();
				G_fmParams.SetFilePath(_filename);
				G_fmParams.SetFormChart(G_fmChart);
				G_fmParams.SetFormSevChart(G_fmSevChart);
				G_fmParams.SetFormUstav(G_fmUstav);
				G_fmParams.SetFormNow(G_fmNow);
				G_fmParams.SetFormCurr(G_fmCurr);
				G_fmParams.Initialization();
				_SetTableParams(0);
				_ShowFormsDefault();
				_SetFormsPosition();
				SetDataDimension();
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Deletes the imported archive itself, then every file directly in G_tempPath, including
		/// the extracted XML and its side files. It is called only after the new database has
		/// opened.
		/// </summary>
		private void DeleteTempFilesHTR(string tar_file)
		{
            int index = default(int);
			FileInfo[] fileInfo = null;
			FileInfo fiTemp = null;
			DirectoryInfo dirTemp = null;
			fileInfo = null;
			fiTemp = null;
			if (File.Exists(tar_file))
			{
				File.Delete(tar_file);
			}
			dirTemp = new DirectoryInfo(G_tempPath);
			fileInfo = dirTemp.GetFiles();
			for (index = 0; index < fileInfo.Length; index++)
			{
				fiTemp = fileInfo[index];
				fiTemp.Delete();
			}
		}

		/// <summary>
		/// Removes the files made or used next to the XML log: for log.xml these are log.parhist,
		/// log.sethist, log.erhist, log.csv and log.xml itself. The .his database is not in the
		/// list, so it stays.
		/// </summary>
		private void DeleteTempFilesXML(string xml_file)
		{
			string[] fileName = null;
			int index = default(int);
			string pathParhist = null;
			string pathSethist = null;
			string pathErhist = null;
			string pathOutput = null;
			string pathXml = null;
			pathErhist = null;
			pathSethist = null;
			pathParhist = null;
			pathOutput = null;
			pathXml = null;
			fileName = new string[5];
			pathParhist = Path.ChangeExtension(xml_file, ".parhist");
			pathSethist = Path.ChangeExtension(xml_file, ".sethist");
			pathErhist = Path.ChangeExtension(xml_file, ".erhist");
			pathOutput = Path.ChangeExtension(xml_file, ".csv");
			pathXml = Path.ChangeExtension(xml_file, ".xml");
			fileName[0] = pathParhist;
			fileName[1] = pathSethist;
			fileName[2] = pathErhist;
			fileName[3] = pathOutput;
			fileName[4] = pathXml;
			for (index = 0; index < fileName.Length; index++)
			{
				if (File.Exists(fileName[index]))
				{
					File.Delete(fileName[index]);
				}
			}
		}

		/// <summary>
		/// Converts an extracted XML log into a .his SQLite database that sits next to the imported
		/// file. It returns -1 on a missing path, a failed conversion, a damaged parameter history
		/// (after deleting the .his it has just made) or any exception, and 0 otherwise.
		/// </summary>
		private int Decrypt(string xml_path)
		{
			SQLiteConnection connection = null;
			LogConvertor logConverter = null;
			IDisposable disposable = null;
			string path = null;
			string output = null;
			string parhist = null;
			string sethist = null;
			string erhist = null;
			path = xml_path;
			if (path == "")
			{
				return -1;
			}
			try
			{
				logConverter = new LogConvertor(G_tracelog);
				// The .his is named from G_import_file and not from xml_path, so after an .htr
				// import the database lands beside the archive, not in the temporary folder.
				output = System.IO.Path.ChangeExtension(G_import_file, ".his");
				// Checks once a second, five times at most, for the XML to appear; after that
				// LogToDb runs whether or not the file exists.
				for (int i = 0; i < 5; i++)
				{
					if (File.Exists(path))
					{
						break;
					}
					Thread.Sleep(1000);
				}
				if (logConverter.LogToDb(path, output) == -1)
				{
					disposable = logConverter as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
					return -1;
				}
				// From here the new database is current; the import progress handler later opens
				// it through GetFilePath.
				SetFilePath(output);
				disposable = logConverter as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				connection = new SQLiteConnection("Data Source=" + GetFilePath() + "; Version=3;");
				connection.Open();
				// The side files are looked up beside xml_path: log.xml gives log.parhist,
				// log.sethist and log.erhist.
				parhist = Path.ChangeExtension(path, ".parhist");
				sethist = Path.ChangeExtension(path, ".sethist");
				erhist = Path.ChangeExtension(path, ".erhist");
				int ParhistResult = 0;
				int ErhistResult = 0;
				int SethistResult = 0;

				ParhistResult = logConverter.ImportParhist(parhist, connection);

				if (ParhistResult == -1)
				{
					connection.Dispose();
					new SqlMaster(G_tracelog).FileDelete(output);
					// After this return the worker reports -1 as well, so the UI thread sees -2
					// and then -1; both codes re-enable the menu and drop the wait form.
					backgroundWorker_Import.ReportProgress(-2);
					return -1;
				}
				SethistResult = logConverter.ImportSethist(sethist, connection);
				ErhistResult = logConverter.ImportErhist(erhist, connection);
				if (ErhistResult == -1)
				{
					mHistoryErhist.Enabled = false;
				}
				else
				{
					mHistoryErhist.Enabled = true;
				}
				connection.Close();
				if (connection != null)
				{
					connection.Dispose();
				}
			}
			catch (Exception ex)
			{
				G_tracelog.trace_err("FormMain.cpp", 803, "Decrypt()", ex.ToString());
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Opens its own connection to count the rows in settings, params and erhist, and passes
		/// the counts on. The erhist count sits inside the try: if it throws, the error is
		/// swallowed and the menu item keeps its state. The finally block disposes the helper and
		/// the connection either way.
		/// </summary>
		private void SetShowTables(string path)
		{
			SQLiteConnection connection = null;
			SqlMaster sqlMaster = null;
			sqlMaster = new SqlMaster(G_tracelog);
			connection = new SQLiteConnection("Data Source=" + path + "; Version=3;");
			connection.Open();
			int sethist = sqlMaster.RowCount(connection, "settings");
			G_fmUstav.SetAmtRowsSethist((uint)sethist);
			int amount_rows_parhist = sqlMaster.RowCount(connection, "params");
			G_fmParams.SetAmtRowsParhist((uint)amount_rows_parhist);

			try
			{
				int erhist = sqlMaster.RowCount(connection, "erhist");
				if (erhist == 0)
				{
					mHistoryErhist.Enabled = false;
				}
				else
				{
					mHistoryErhist.Enabled = true;
				}
				G_fmParams.SetAmtRowsErhist((uint)erhist);
			}
			catch (Exception)
			{
			}
			finally
			{
				IDisposable disposable = sqlMaster as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				connection.Close();
				if (connection != null)
				{
					connection.Dispose();
				}
			}
		}

		/// <summary>
		/// Handles the start argument. The extension test is case-sensitive, so ".HIS" opens
		/// nothing, and .xml is not handled here. For .htr the worker is started before the wait
		/// form is created.
		/// </summary>
		private void DefaultOpen(string arg)
		{
			
			G_extension = Path.GetExtension(arg);

			G_import_file = arg;
			if (arg != "" && G_extension == ".his")
			{
				_FileOpen(arg);
			}
			if (arg != "" && G_extension == ".htr")
			{
				backgroundWorker_Import.RunWorkerAsync();
				G_fmWait = new FormWait();
				G_fmWait.Show();
				G_fmWait.TopMost = true;
				G_fmWait.ShowInTaskbar = false;
				menuMain.Enabled = false;
			}
		}

		/// <summary>
		/// Maps 0 to params and 1 to erhist, and treats any other value as 0. Only one of the two
		/// history menu items is checked at a time, and the table name goes to every control that
		/// reads it.
		/// </summary>
		private void _SetTableParams(int idxHistory)
		{
			string table = "";
			switch (idxHistory)
			{
			case 0:
				table = "params";
				mHistoryParhist.CheckState = CheckState.Checked;
				mHistoryErhist.CheckState = CheckState.Unchecked;
				break;
			case 1:
				table = "erhist";
				mHistoryParhist.CheckState = CheckState.Unchecked;
				mHistoryErhist.CheckState = CheckState.Checked;
				break;
			default:
				table = "params";
				mHistoryParhist.CheckState = CheckState.Checked;
				mHistoryErhist.CheckState = CheckState.Unchecked;
				break;
			}
			G_fmUstav.SetTableParams(table);
			G_fmParams.SetAmtRowsTable(idxHistory);
			G_fmParams.SetTableParams(table);
			G_fmStats.ShowData(table);
			G_fmTree.SetTableParams(table);
		}

		/// <summary>
		/// Toggles the flag between 0 and 1. On the change back to 0 it opens G_connection, and the
		/// summary control shows the newest params row and newest settings row, passed as
		/// subqueries.
		/// </summary>
		private void ReadMoment_chbx_Click(object sender, EventArgs e)
		{
			int readMomentFlag;
			if (G_readMomentFlag == 0)
			{
				readMomentFlag = 1;
			}
			else
			{
				readMomentFlag = 0;
			}
			G_readMomentFlag = readMomentFlag;
			G_fmParams.SetReadMomentFlag(G_readMomentFlag);
			if (G_readMomentFlag == 0)
			{
				G_connection.Open();
				G_fmCurr.ShowData(G_connection, "params", "(select max(id) from params)", "(select max(id) from settings)");
			}
		}

		/// <summary>
		/// Adds the text columns KODI_PUPCH and KODI_KSU to table. The name is quoted with inner
		/// quotes doubled, so my"tbl becomes "my""tbl". Both ALTER statements go in one command
		/// text, and ExecuteReader runs them. Returns 0, or -1 after tracing the error along with
		/// the SQL.
		/// </summary>
		private int AddColumnsForDecode(string table)
		{
			SQLiteConnection  connection   = null;
			SQLiteCommand       commanda = null;
			string              sqlCommand = null;
			string              quotedTable = null;
			SQLiteDataReader  prochitat   = null;
			sqlCommand = string.Empty;
			try
			{
				quotedTable = "\"" + table.Replace("\"", "\"\"") + "\"";
				sqlCommand = "ALTER table " + quotedTable + " ADD column KODI_PUPCH TEXT ; " +
				"ALTER table " + quotedTable + " ADD column KODI_KSU TEXT ; ";
				connection = new SQLiteConnection($"Data Source={GetFilePath()}; Version=3;");
				connection.Open();
				commanda = new SQLiteCommand(sqlCommand, connection);
				prochitat = commanda.ExecuteReader();
				connection.Close();
				return 0;
			}
			catch (Exception ex)
			{
				G_tracelog.trace_err("FormMain.cpp", 1021, "AddColumns() sql=" + sqlCommand, ex.ToString());
				return -1;
			}
		}

		/// <summary>
		/// Counts the params rows first and sizes G_EventsAry from that count, then copies each id
		/// and id_events pair as text. Returns 0, or -1 after tracing the error.
		/// </summary>
		private int SetEventsAry()
		{
			SQLiteDataReader  prochitat    = null;
			SQLiteCommand     command      = null;
			SQLiteConnection  connection       = null;
			int                 counter      = default(int);
			int                 amout_rows   = default(int);
			string              sqlCommand   = null;
			try
			{
				counter = 0;
				amout_rows = 0;
				sqlCommand = "Select count() from params";
				connection = new SQLiteConnection($"Data Source={GetFilePath()}; Version=3;");
				connection.Open();
				command = new SQLiteCommand(sqlCommand, connection);
				prochitat = command.ExecuteReader();
				if (prochitat.Read())
				{
					amout_rows = Convert.ToInt32(prochitat[0].ToString());
				}
				prochitat.Close();
				G_EventsAry = new string[amout_rows, 2];
				command.CommandText = "Select id, id_events from params;";
				prochitat = command.ExecuteReader();
				while (prochitat.Read())
				{
					G_EventsAry[counter, 0] = prochitat[0].ToString();
					G_EventsAry[counter, 1] = prochitat[1].ToString();
					counter++;
				}
				connection.Close();
				return 0;
			}
			catch (Exception ex)
			{
				G_tracelog.trace_err("FormMain.cpp", 1054, "SetEventsAry()", ex.ToString());
				return -1;
			}
		}

		/// <summary>
		/// Maps the converter's exit code to one message: 0 gives a success box, and each code from
		/// -1 to -10 gives its own error; any other code shows nothing.
		/// </summary>
		private void HtrToOisShowResult(int _errCode)
		{
			string baseName = null;
			baseName = "Операция не выполнена: ";
			switch (_errCode)
			{
			case -10:
				MessageBox.Show(baseName + "не поддерживается расширение ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				break;
			case -9:
				MessageBox.Show(baseName + "не удается найти указанный путь ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				break;
			case -8:
				MessageBox.Show(baseName + "несовместимая версия htr-файла ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				break;
			case -7:
				MessageBox.Show(baseName + "несовместимая версия his-файла ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				break;
			case -6:
				MessageBox.Show(baseName + "нет доступа к файлу .his ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				break;
			case -5:
				MessageBox.Show(baseName + "нет доступа к файлу .htr ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				break;
			case -4:
				MessageBox.Show(baseName + "ошибка распаковки файла .htr ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				break;
			case -3:
				MessageBox.Show(baseName + "не найден файл журнала .his ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				break;
			case -2:
				MessageBox.Show(baseName + "не найден файл журнала .htr ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				break;
			case -1:
				MessageBox.Show(baseName + "ошибка выполнения ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				break;
			case 0:
				MessageBox.Show("Экспорт прошел успешно!\nДля продолжения нажмите OK", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				break;
			}
		}
		/// <summary>
		/// Does two lookups: first the ID of the setting named NWell_ in settings_dictionary, then
		/// the column "p" plus that ID in the newest settings row, so ID 42 reads column p42. With
		/// no dictionary row the column name is just "p"; with no settings row the method returns
		/// null.
		/// </summary>
		private string GetWellNumer()
		{
			SQLiteDataReader  prochitat    = null;
			SQLiteCommand     command      = null;
			SQLiteConnection  connection       = null;
			string              sqlCommand;
			string               wellVar      ;
			string              outputString;
			sqlCommand = null;
			outputString = null;
			wellVar = "";
			sqlCommand = @"SELECT ID FROM settings_dictionary WHERE Name = 'NWell_';";
			connection = new SQLiteConnection($"Data Source = {GetFilePath()}; Version = 3");
			connection.Open();
			command = new SQLiteCommand(sqlCommand, connection);
			prochitat = command.ExecuteReader();
			if (prochitat.Read())
				wellVar = prochitat[0].ToString();
			prochitat.Close();
			command.CommandText = $@"SELECT {QuoteIdentifier("p" + wellVar)} FROM settings WHERE settings.ID = (SELECT MAX(ID) FROM settings);";
			prochitat = command.ExecuteReader();
			if(prochitat.Read())
				outputString = prochitat[0].ToString();
			return outputString;
		}
		/// <summary>
		/// Builds the column list from oilinfosystem rows with dic = 0: IDs 5 and 12 give "p5",
		/// "p12", with the final ", " cut off. It reads those columns from the newest settings row
		/// and returns them as ints in query order. Each value goes through Convert.ToInt16, so one
		/// outside -32768..32767 throws. With no matching rows idsString stays null and Remove
		/// throws, which GetOutputOISFileName turns into error -7.
		/// </summary>
		private int[] GetSettings()
		{
			int               counter    = 0;
			SQLiteDataReader  prochitat  = null;
			SQLiteCommand     command    = null;
			SQLiteConnection  connection     = null;
			string              idsString  = null;
			string[]            names      = null;
			int[]               output     = null;
			output = new int[0];
			names = new string[0];
			connection = new SQLiteConnection($"Data Source = {GetFilePath()}; Version = 3");
			connection.Open();
			command = new SQLiteCommand("SELECT id_dictionary, Name FROM oilinfosystem WHERE dic = 0;", connection);
			prochitat = command.ExecuteReader();
			while (prochitat.Read())
			{
				idsString = idsString + QuoteIdentifier("p" + prochitat[0].ToString()) + ", ";
				Array.Resize(ref names, names.Length + 1);
				names[counter] = prochitat[1].ToString();
				counter++;
			}
			counter = 0;
			idsString = idsString.Remove(idsString.Length - 2);
			prochitat.Close();
			command.CommandText = "SELECT " + idsString + " FROM settings WHERE id = (SELECT MAX(id) FROM settings);";
			prochitat = command.ExecuteReader();
			if (prochitat.Read())
			{
				while (counter < prochitat.FieldCount)
				{
					Array.Resize(ref output, output.Length + 1);
					output[counter] = Convert.ToInt16(prochitat[counter]);
					counter++;
				}
			}
			connection.Close();
			return output;
		}
		/// <summary>
		/// Wraps an SQL identifier in double quotes and doubles any inner quote, so p"1 becomes
		/// "p""1".
		/// </summary>
		private static string QuoteIdentifier(string name)
		{
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}
		/// <summary>
		/// The name has the form &lt;last
		/// DTime&gt;_ЭПУ-DALDARIO_&lt;s[3]&gt;-&lt;s[2]&gt;-&lt;s[0]&gt;.xml. For example, with
		/// settings {5,0,7,9} it is 2014-03-05_12-30-00_ЭПУ-DALDARIO_9-7-5.xml. Any failure shows
		/// error -7 and returns null.
		/// </summary>
		private string GetOutputOISFileName(string _endTime)
		{
			string outputFileName    = null;
			int[] settingsArray    = null;
			string lastDataLine    = null;
			try
			{
				settingsArray = GetSettings();
				lastDataLine = GetLastDate(_endTime);
				lastDataLine = lastDataLine.Replace(' ', '_');
				lastDataLine = lastDataLine.Replace(':', '-');
				// outputFileName starts as null, and joining null with a string gives just that
				// string.
				outputFileName = outputFileName + lastDataLine;
				outputFileName = outputFileName + "_ЭПУ-DALDARIO_";
				outputFileName = outputFileName + settingsArray[3];
				outputFileName = outputFileName + "-" + settingsArray[2];
				outputFileName = outputFileName + "-" + settingsArray[0];
				outputFileName = outputFileName + ".xml";
				return outputFileName;
			}
			catch (Exception)
			{
				HtrToOisShowResult(-7);
			}
			return null;
		}
		/// <summary>
		/// Returns the latest DTime in params that is not after _endTime, which is passed as a
		/// parameter; a null end time is sent as "". When no row matches, MAX gives NULL, which
		/// reads back as "", and the file name then begins with its fixed middle part.
		/// </summary>
		private string GetLastDate(string _endTime)
		{
			string  sqlCommand    = null;
			string  lastDate      = null;
			SQLiteConnection  connection       = null;
			SQLiteCommand     command      = null;
			SQLiteDataReader  prochitat    = null;
			sqlCommand = null;
			sqlCommand = @"SELECT MAX(DTime) FROM params WHERE DTime <= @endTime;";
			connection = new SQLiteConnection($"Data Source = {GetFilePath()}; Version = 3");
			connection.Open();
			command = new SQLiteCommand(sqlCommand, connection);
			command.Parameters.AddWithValue("@endTime", _endTime ?? "");
			prochitat = command.ExecuteReader();
			if(prochitat.Read())
				lastDate = prochitat[0].ToString();
			return lastDate;
		}
		/// <summary>
		/// Creates %TEMP%\Fabrikam\Obvavan if it is missing, and uses it for import extraction and
		/// cleanup.
		/// </summary>
		private void CreateTempFolder()
		{
			// GetTempPath ends with a separator, so plain joining gives a subfolder of the
			// temporary directory; CreateDirectory also makes the missing parent.
			var TempPath = System.IO.Path.GetTempPath();

			TempPath = TempPath + @"Fabrikam\Obvavan";

			if (!Directory.Exists(TempPath))
			{
				Directory.CreateDirectory(TempPath);
			}
			// Set G_TempPath
			SetTempPath(TempPath);
		}

		private void SetTempPath(string _tempPath)
		{
			G_tempPath = _tempPath;
		}

		private void menuSetFormsPosition_Click(object sender, EventArgs e)
		{
			_SetFormsPosition();
		}

		/// <summary>
		/// Closes the file first so the controls are disposed, then ends the process with exit code
		/// 0.
		/// </summary>
		private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			_FileClose();
			System.Environment.Exit(0);
		}

		private void splitContainer2_Panel1_Paint(object sender, PaintEventArgs e)
		{

		}

		private void splitContainerTree_SplitterMoved(object sender, SplitterEventArgs e)
		{

		}

		/// <summary>
		/// The button text holds the state: "&lt;" means collapsed and "&gt;" expanded. Expanding
		/// sets TreeFlag to 1 and fills G_fmNow for the tree's current node, using UparamsBox[1]
		/// and [2] from the parameters control; the side then keeps about 300 pixels. Collapsing
		/// leaves only the button: with Width 923 and a 25-pixel button the splitter moves to 878.
		/// </summary>
		private void Convolution_btn_Click(object sender, EventArgs e)
		{
			if (Convolution_btn.Text == ">")
			{
				TreeFlag = 0;
				G_fmNow.SetNowFlag(TreeFlag);
				splitContainerTop.SplitterDistance = Width - Convolution_btn.Width - 20;
				splitContainerTree.Panel2.Visible = false;
				Convolution_btn.Text = "<";
				Convolution_tip.SetToolTip(Convolution_btn, "Раскрыть дополнительные параметры");
				splitContainerForTree.Panel2.Visible = false;
			}
			else
			{
				TreeFlag = 1;
				G_fmNow.SetNowFlag(TreeFlag);
				G_fmNow.ShowData(G_fmTree.GetIDTree(), G_fmParams.UparamsBox[1], G_fmParams.UparamsBox[2]);
				splitContainerTop.SplitterDistance = Width - 300;
				Convolution_btn.Text = ">";
				Convolution_tip.SetToolTip(Convolution_btn, "Скрыть дополнительные параметры");
				splitContainerForTree.Panel2.Visible = true;
				splitContainerTree.Panel2.Visible = true;
			}
		}

		/// <summary>
		/// From level 2 it shrinks the top to 200 pixels and disables Up. From level 3 it returns
		/// to half the form height and re-enables Down. Level 1 does nothing, and Up is disabled
		/// there.
		/// </summary>
		private void Up_btn_Click(object sender, EventArgs e)
		{
			switch (WindowLevel)
			{
			case 2:
				splitContainerMain.SplitterDistance = 200;
				Up_btn.Enabled = false;
				WindowLevel = 1;
				break;
			case 3:
				splitContainerMain.SplitterDistance = Height / 2;
				Down_btn.Enabled = true;
				WindowLevel = 2;
				break;
			}
		}

		/// <summary>
		/// From level 1 it returns to half the height and enables both buttons; from level 2 the
		/// top takes all but 200 pixels and Down is disabled. With Height 600 the three levels put
		/// the splitter at 200, 300 and 400.
		/// </summary>
		private void Down_btn_Click(object sender, EventArgs e)
		{
			switch (WindowLevel)
			{
			case 1:
				Down_btn.Enabled = true;
				Up_btn.Enabled = true;
				splitContainerMain.SplitterDistance = Height / 2;
				WindowLevel = 2;
				break;
			case 2:
				splitContainerMain.SplitterDistance = Height - 200;
				Down_btn.Enabled = false;
				WindowLevel = 3;
				break;
			}
		}

		/// <summary>
		/// The summary panel is refreshed from the database only when its tab (index 3, "Сводные
		/// данные") is chosen and the flag is 1.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			SQLiteConnection connection = null;
			// The parameters control learns the tab index on every change, before the summary
			// refresh is checked.
			G_fmParams.SetSelectedTabIndex(tabControl.SelectedIndex);
             if (tabControl.SelectedIndex == 3 && G_readMomentFlag == 1)
			{
				connection = new SQLiteConnection("Data Source = " + GetFilePath() + "; Version = 3");
				connection.Open();
				// UparmsBox[1], [2] and [3] all come from the summary control itself.
				G_fmCurr.ShowData(connection, G_fmParams.GetTableParams(), G_fmCurr.UparmsBox[1], G_fmCurr.UparmsBox[2]);
				G_fmCurr.ReLabel(G_fmCurr.UparmsBox[3]);
				connection.Close();
				if (connection != null)
				{
					connection.Dispose();
				}
			}
		}

		/// <summary>
		/// Runs on a worker thread, yet it calls Decrypt directly; its message boxes and _FileClose
		/// go through Invoke to the UI thread. Decrypt also touches mHistoryErhist. All results go
		/// back through ReportProgress codes: 0 means success, -1 means failure with the wait form
		/// closed, and -2 means the parameter history is damaged.
		/// </summary>
		private void backgroundWorker_Import_DoWork(object sender, DoWorkEventArgs e)
		{
			Process process = null;
			string pathXmlTemp = null;
			int waitSpins = default(int);
			int errorCode = default(int);
			int firstExitCode = default(int);
			StatusMaker statusMaker = default(StatusMaker);
			string pathTo7z = null;
			string importFolder = null;
			string secondArguments = null;
			process = null;
			statusMaker = null;
			secondArguments = null;
			importFolder = null;
			pathTo7z = null;
			pathXmlTemp = null;
			// Runs two extractions with the archiver beside the application, both with e -y into
			// G_tempPath. The first extracts the .htr itself, the second the inner file named
			// after it without extension, so for log.htr the second step reads the extracted log
			// file.
			if (G_extension == ".htr")
			{
				// The pause comes before G_tempPath is read; when DefaultOpen starts this worker,
				// the constructor calls CreateTempFolder only after DefaultOpen returns. On an
				// empty G_tempPath the archive's own folder is used.
				System.Threading.Thread.Sleep(1500);
				if (G_tempPath == "")
				{
					G_tempPath = Path.GetDirectoryName(G_import_file);
				}
				process = new Process();
				importFolder = Path.GetDirectoryName(G_import_file);
				string firstArguments = "e -y \"" + G_import_file + "\"" + " -o\"" + G_tempPath + "\"";
				secondArguments = "e -y \"" + G_tempPath + "\\" + Path.GetFileNameWithoutExtension(G_import_file) + "\"" + " -o\"" + G_tempPath + "\"";
				pathTo7z = System.Windows.Forms.Application.StartupPath + "\\7z.exe";
				waitSpins = 0;
				firstExitCode = 0;
				errorCode = 0;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				process.StartInfo.FileName = pathTo7z;
				process.StartInfo.Arguments = firstArguments;
				process.Start();
				// Busy-waits on the child process. waitSpins only counts spins and is never
				// read.
				while (!process.HasExited)
				{
					waitSpins = waitSpins + 1;
				}
				waitSpins = 0;
				// Any non-zero exit stops the import: -1 goes to the UI thread, then a message
				// shows the code and the arguments.
				firstExitCode = process.ExitCode;
				if (firstExitCode != 0)
				{
					backgroundWorker_Import.ReportProgress(-1);
					Invoke(new MethodInvoker(delegate { MessageBox.Show($"Не удалось импортировать файл {firstExitCode} {firstArguments}"); }));
					return;
				}
				// Close frees the first run. The same Process object is then restarted with the
				// second arguments and keeps CreateNoWindow from the first setup.
				process.Close();
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				process.StartInfo.FileName = pathTo7z;
				process.StartInfo.Arguments = secondArguments;
				process.Start();
				while (!process.HasExited)
				{
					waitSpins = waitSpins + 1;
				}
				errorCode = process.ExitCode;
				if (errorCode != 0)
				{
					backgroundWorker_Import.ReportProgress(-1);
					Invoke(new MethodInvoker(delegate { MessageBox.Show($"Не удалось импортировать файл {errorCode} {secondArguments}"); }));
					return;
				}
				// The XML path is built from the archive's name, so for log.htr the code expects
				// log.xml in G_tempPath.
				pathXmlTemp = G_tempPath + "\\" + Path.ChangeExtension(Path.GetFileName(G_import_file), ".xml");
				if (pathXmlTemp == "" || pathXmlTemp == null)
				{
					backgroundWorker_Import.ReportProgress(-1);
					return;
				}
				if (GetFilePath() != "")
				{
					// The close disposes controls, so it runs on the UI thread; Invoke waits for it.
					Invoke(new MethodInvoker(_FileClose));
				}
				if (Decrypt(pathXmlTemp) == -1)
				{
					Invoke(new MethodInvoker(delegate { MessageBox.Show("Не удалось открыть файл " + pathXmlTemp); }));
					backgroundWorker_Import.ReportProgress(-1);
					return;
				}
			}
			if (G_extension == ".xml")
			{
				// For an .xml import this is the chosen file itself. Only this branch fills the
				// status data, and only when IfStatusEmpty returns 0.
				string xml = Path.ChangeExtension(G_import_file, ".xml");
				if (xml == "" || xml == null)
				{
					backgroundWorker_Import.ReportProgress(-1);
					return;
				}
				if (GetFilePath() != "")
				{
					// The close disposes controls, so it runs on the UI thread; Invoke waits for it.
					Invoke(new MethodInvoker(_FileClose));
				}
				if (Decrypt(xml) == -1)
				{
					backgroundWorker_Import.ReportProgress(-1);
					Invoke(new MethodInvoker(delegate { MessageBox.Show("Не удалось открыть файл " + xml, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
					return;
				}
				statusMaker = new StatusMaker(G_tracelog, GetFilePath());
				if (statusMaker.IfStatusEmpty() == 0)
				{
					statusMaker.FillStatus();
				}
			}
			// Reached when either branch succeeds, and also for any other extension, which skips
			// both branches.
			backgroundWorker_Import.ReportProgress(0);
			backgroundWorker_Import.CancelAsync();
		}

		/// <summary>
		/// Runs on the UI thread. Code 0 re-enables the menu and opens the new database in one go
		/// through _FileOpenFromImport, then disposes the wait form; the temporary files are
		/// deleted only if that open succeeds. Codes -1 and -2 re-enable the menu and drop the wait
		/// form, and -2 also shows a damaged-history message.
		/// </summary>
		private void backgroundWorker_Import_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.ProgressPercentage == 0)
			{
				menuMain.Enabled = true;
				int opened = _FileOpenFromImport(GetFilePath());
				if (G_fmWait != null)
				{
					G_fmWait.ChangeLabel("Открытие файла...");
					G_fmWait.Dispose();
				}
				G_fmWait = null;
				// -1: the new file was closed again, so there is no table to paint and the log
				// files are kept.
				if (opened == -1)
				{
					return;
				}
				G_fmParams.PaintTable();
				SetDataDimension();
				if (G_extension == ".htr")
				{
					DeleteTempFilesHTR(G_import_file);
				}
				if (G_extension == ".xml")
				{
					DeleteTempFilesXML(G_import_file);
				}
			}
			if (e.ProgressPercentage == -1)
			{
				menuMain.Enabled = true;
				backgroundWorker_Import.CancelAsync();
				if (G_fmWait != null)
				{
					G_fmWait.Dispose();
				}
				G_fmWait = null;
			}
			if (e.ProgressPercentage == -2)
			{
				menuMain.Enabled = true;
				backgroundWorker_Import.CancelAsync();
				if (G_fmWait != null)
				{
					G_fmWait.Dispose();
				}
				G_fmWait = null;

				MessageBox.Show("Поврежден файл с историей параметров", "Ошибка", MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
			}
		}

		private void backgroundWorker_Import_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Progress codes map to steps on the UI thread: 1 updates the title, 2 enables the menus,
		/// and 0 finishes wiring the controls. When FileOpen fails, only -1 is sent: it closes the
		/// file and ends the wait.
		/// </summary>
		private void backgroundWorker_Open_DoWork(object sender, DoWorkEventArgs e)
		{
			backgroundWorker_Open.ReportProgress(1);
			if (G_fmTree.FileOpen(G_fileHistory) == -1)
			{
				// The close disposes controls, so it runs on the UI thread (-1 below).
				backgroundWorker_Open.ReportProgress(-1);
				return;
			}

			backgroundWorker_Open.ReportProgress(2);
			backgroundWorker_Open.ReportProgress(0);
		}

		/// <summary>
		/// Runs on the UI thread in the order the codes were reported: 1, then 2 and 0 on success,
		/// or 1 and then -1. Code 0 repeats the wiring of _FileOpenFromImport. It counts table rows
		/// and gives each control the path and its partner controls. It then initializes the
		/// parameters control, selects the full history, closes the wait form, paints the table and
		/// places the forms.
		/// </summary>
		private void backgroundWorker_Open_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.ProgressPercentage == 1)
			{
				_ShowTitle();
			}
			if (e.ProgressPercentage == 2)
			{
				_SetInterface(InterfaceStage.eStage_T.eStage_Second);
			}
			if (e.ProgressPercentage == -1)
			{
				_FileClose();
				menuMain.Enabled = true;
				G_fmWait.Dispose();
				G_fmWait = null;
			}
			if (e.ProgressPercentage == 0)
			{ 
				SetShowTables(G_fileHistory);
				G_fmUstav.Initialization();
				G_fmUstav.SetFilePath(G_fileHistory);
				G_fmChart.SetFilePath(G_fileHistory);
				G_fmChart.Setup();
				G_fmSevChart.SetFilePath(G_fileHistory);
				G_fmSevChart.Setup();
				G_fmParams.SetFilePath(G_fileHistory);
				G_fmParams.SetFormChart(G_fmChart);
				G_fmParams.SetFormSevChart(G_fmSevChart);
				G_fmParams.SetFormUstav(G_fmUstav);
				G_fmParams.SetFormNow(G_fmNow);
				G_fmParams.SetFormCurr(G_fmCurr);
				G_fmParams.Initialization();
				_SetTableParams(0);
				menuMain.Enabled = true;
				if (G_fmWait != null)
				{
					G_fmWait.Dispose();
				}
				G_fmWait = null;
				G_fmParams.PaintTable();
				_ShowFormsDefault();
				_SetFormsPosition();
				SetDataDimension();
			}
		}

		private void backgroundWorker_Open_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Collapses the side panel to the button width plus 20 pixels, the same value
		/// Convolution_btn_Click uses when collapsing.
		/// </summary>
		private void SetDataDimension()
		{
			splitContainerTop.SplitterDistance = Width - Convolution_btn.Width - 20;
		}

        /// <summary>
        /// Both zoom buttons act only on G_fmSevChart, the chart in the single-graph tab.
        /// </summary>
        private void ZoomIn_Btn_Click(object sender, EventArgs e)
        {
			G_fmSevChart.ZoomIn(ZoomIn_Btn);
		}

        private void ZoomOut_Btn_Click(object sender, EventArgs e)
        {
			G_fmSevChart.ZoomOut(ZoomIn_Btn);
        }
    }
}
