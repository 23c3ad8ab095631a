/*
 * Shows three read-only grids of counts drawn from a SQLite file: events per event title, and
 * status entries of type 0 and type 1, each counted over a window of rows from either the params
 * or the erhist table. The table name, its numeric code and the window offset and count live in
 * shared fields. SetInfo, SetTable and SetInfoDefault write those fields, and the three query
 * methods read them. The constructor stores the file path, sets the default window and fills the
 * grids once. Each query method opens its own connection, buffers every result row as strings,
 * then rebuilds its grid's columns and rows, logging failures to Trace and returning -1.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Data.SQLite;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Drawing.Design;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;


namespace Obvavan
{
public class UcontrolStats : UserControl
{

  #region Windows Form Designer generated code

  private System.Windows.Forms.TableLayoutPanel TablePanels;

  private System.Windows.Forms.Panel PanelEvents;

  private System.Windows.Forms.Panel PanelPupch;

  private System.Windows.Forms.Panel PanelKSU;

  private System.Windows.Forms.DataGridView DataGridEvents;

  private System.Windows.Forms.DataGridView DataGridKSU;

  private System.Windows.Forms.DataGridView DataGridPupch;

  private System.Windows.Forms.Panel panel1;

  private System.Windows.Forms.Panel panel2;

  private System.Windows.Forms.Panel panel3;

  private System.Windows.Forms.Label label1;

  private System.Windows.Forms.Label label2;

  private System.Windows.Forms.Label label3;

  /// <summary>
  /// Required designer variable.
  /// </summary>
private System.ComponentModel.Container components;

  private string G_sFilePath = null;
  /// <summary>
  /// Numeric code of the source table: 0 for params, 1 for erhist. The status queries compare it
  /// with s.params_type, so only status rows tied to the chosen table are counted.
  /// </summary>
  private int G_SourseTable;
  /// <summary>
  /// Spliced as text into every query's subselect. The setters in this class only ever store
  /// "params" or "erhist".
  /// </summary>
  private string G_SourseTableName;
  /// <summary>
  /// Offset used as the first value of "LIMIT a, b". It is kept as a string because it is
  /// concatenated straight into the query.
  /// </summary>
  private string G_BeginRow;
  /// <summary>
  /// Used as the second value of "LIMIT a, b", which caps the number of rows taken. A negative
  /// value, as SetInfoDefault sets, takes every row.
  /// </summary>
  private string G_RowCount;
  /// <summary>
  /// Passed on to StatusMaker by MakeStatus.
  /// </summary>
  private Tracelog G_tracelog;
  /// <summary>
  /// Told by the closing handler that the stats form is no longer visible.
  /// </summary>
  private LocationForms G_location;

  public UcontrolStats(Tracelog tracelog, LocationForms location, string path)
  {
      G_tracelog = tracelog;
      G_location = location;

      // The grids must exist before ShowData fills them, so this runs before any query.
      InitializeComponent();

      SetFilePath(path);

      // Without this step the window fields would still be null and the first queries would have
      // no LIMIT values.
      SetInfoDefault();

      ShowData();

  }
   
  private void DisposeComponents()
  {
      if (components != null)
      {
          components.Dispose();
      }
  }

  /// <summary>
  /// Lays out a 2-row, 3-column table: a fixed 20-pixel label row over a grid row. From left to
  /// right the columns hold events, status type 0 and status type 1. Each grid is read-only, with
  /// no new-row line and no row headers.
  /// </summary>
  private void InitializeComponent()
  {
      this.TablePanels = new System.Windows.Forms.TableLayoutPanel();
      this.PanelEvents = new System.Windows.Forms.Panel();
      this.DataGridEvents = new System.Windows.Forms.DataGridView();
      this.PanelPupch = new System.Windows.Forms.Panel();
      this.DataGridPupch = new System.Windows.Forms.DataGridView();
      this.PanelKSU = new System.Windows.Forms.Panel();
      this.DataGridKSU = new System.Windows.Forms.DataGridView();
      this.panel1 = new System.Windows.Forms.Panel();
      this.label1 = new System.Windows.Forms.Label();
      this.panel2 = new System.Windows.Forms.Panel();
      this.label2 = new System.Windows.Forms.Label();
      this.panel3 = new System.Windows.Forms.Panel();
      this.label3 = new System.Windows.Forms.Label();
      this.TablePanels.SuspendLayout();
      this.PanelEvents.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.DataGridEvents)).BeginInit();
      this.PanelPupch.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.DataGridPupch)).BeginInit();
      this.PanelKSU.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.DataGridKSU)).BeginInit();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.panel3.SuspendLayout();
      this.SuspendLayout();
      // 
      // TablePanels
      // 
      this.TablePanels.ColumnCount = 3;
      this.TablePanels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33F));
      this.TablePanels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33F));
      this.TablePanels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33F));
      this.TablePanels.Controls.Add(this.PanelEvents, 0, 1);
      this.TablePanels.Controls.Add(this.PanelPupch, 1, 1);
      this.TablePanels.Controls.Add(this.PanelKSU, 2, 1);
      this.TablePanels.Controls.Add(this.panel1, 0, 0);
      this.TablePanels.Controls.Add(this.panel2, 1, 0);
      this.TablePanels.Controls.Add(this.panel3, 2, 0);
      this.TablePanels.Dock = System.Windows.Forms.DockStyle.Top;
      this.TablePanels.Location = new System.Drawing.Point(0, 0);
      this.TablePanels.Name = "TablePanels";
      this.TablePanels.RowCount = 2;
      this.TablePanels.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.TablePanels.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 90F));
      this.TablePanels.Size = new System.Drawing.Size(704, 344);
      this.TablePanels.TabIndex = 0;
      // 
      // PanelEvents
      // 
      this.PanelEvents.Controls.Add(this.DataGridEvents);
      this.PanelEvents.Dock = System.Windows.Forms.DockStyle.Fill;
      this.PanelEvents.Location = new System.Drawing.Point(3, 23);
      this.PanelEvents.Name = "PanelEvents";
      this.PanelEvents.Size = new System.Drawing.Size(228, 318);
      this.PanelEvents.TabIndex = 0;
      // 
      // DataGridEvents
      // 
      this.DataGridEvents.AllowUserToAddRows = false;
      this.DataGridEvents.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.DataGridEvents.Dock = System.Windows.Forms.DockStyle.Fill;
      this.DataGridEvents.Location = new System.Drawing.Point(0, 0);
      this.DataGridEvents.Name = "DataGridEvents";
      this.DataGridEvents.ReadOnly = true;
      this.DataGridEvents.RowHeadersVisible = false;
      this.DataGridEvents.Size = new System.Drawing.Size(228, 318);
      this.DataGridEvents.TabIndex = 1;
      // 
      // PanelPupch
      // 
      this.PanelPupch.Controls.Add(this.DataGridPupch);
      this.PanelPupch.Dock = System.Windows.Forms.DockStyle.Fill;
      this.PanelPupch.Location = new System.Drawing.Point(237, 23);
      this.PanelPupch.Name = "PanelPupch";
      this.PanelPupch.Size = new System.Drawing.Size(228, 318);
      this.PanelPupch.TabIndex = 1;
      // 
      // DataGridPupch
      // 
      this.DataGridPupch.AllowUserToAddRows = false;
      this.DataGridPupch.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.DataGridPupch.Dock = System.Windows.Forms.DockStyle.Fill;
      this.DataGridPupch.Location = new System.Drawing.Point(0, 0);
      this.DataGridPupch.Name = "DataGridPupch";
      this.DataGridPupch.ReadOnly = true;
      this.DataGridPupch.RowHeadersVisible = false;
      this.DataGridPupch.Size = new System.Drawing.Size(228, 318);
      this.DataGridPupch.TabIndex = 1;
      // 
      // PanelKSU
      // 
      this.PanelKSU.Controls.Add(this.DataGridKSU);
      this.PanelKSU.Dock = System.Windows.Forms.DockStyle.Fill;
      this.PanelKSU.Location = new System.Drawing.Point(471, 23);
      this.PanelKSU.Name = "PanelKSU";
      this.PanelKSU.Size = new System.Drawing.Size(230, 318);
      this.PanelKSU.TabIndex = 2;
      // 
      // DataGridKSU
      // 
      this.DataGridKSU.AllowUserToAddRows = false;
      this.DataGridKSU.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.DataGridKSU.Dock = System.Windows.Forms.DockStyle.Fill;
      this.DataGridKSU.Location = new System.Drawing.Point(0, 0);
      this.DataGridKSU.Name = "DataGridKSU";
      this.DataGridKSU.ReadOnly = true;
      this.DataGridKSU.RowHeadersVisible = false;
      this.DataGridKSU.Size = new System.Drawing.Size(230, 318);
      this.DataGridKSU.TabIndex = 1;
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.label1);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(3, 3);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(228, 14);
      this.panel1.TabIndex = 3;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Dock = System.Windows.Forms.DockStyle.Top;
      this.label1.Location = new System.Drawing.Point(0, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(51, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "События";
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this.label2);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel2.Location = new System.Drawing.Point(237, 3);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(228, 14);
      this.panel2.TabIndex = 4;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Dock = System.Windows.Forms.DockStyle.Top;
      this.label2.Location = new System.Drawing.Point(0, 0);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(99, 13);
      this.label2.TabIndex = 0;
      this.label2.Text = "Состояния ПУ-ПЧ";
      // 
      // panel3
      // 
      this.panel3.Controls.Add(this.label3);
      this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel3.Location = new System.Drawing.Point(471, 3);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(230, 14);
      this.panel3.TabIndex = 5;
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Dock = System.Windows.Forms.DockStyle.Top;
      this.label3.Location = new System.Drawing.Point(0, 0);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(86, 13);
      this.label3.TabIndex = 0;
      this.label3.Text = "Состояния КСУ";
      // 
      // UcontrolStats
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoScroll = true;
      this.Controls.Add(this.TablePanels);
      this.Name = "UcontrolStats";
      this.Size = new System.Drawing.Size(704, 355);
      this.TablePanels.ResumeLayout(false);
      this.PanelEvents.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.DataGridEvents)).EndInit();
      this.PanelPupch.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.DataGridPupch)).EndInit();
      this.PanelKSU.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.DataGridKSU)).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.panel3.ResumeLayout(false);
      this.panel3.PerformLayout();
      this.ResumeLayout(false);

  }
  #endregion

  /// <summary>
  /// Switches the source table but keeps the current offset and count.
  /// </summary>
  public int ShowData(string table)
  {
      try
      {
          Reset();

          DataGridEvents.Visible = true;
          DataGridPupch.Visible = true;
          DataGridKSU.Visible = true;

          SetTable(table);

          // Because + evaluates every operand, all three grids are refilled even when an earlier
          // one fails. The sum is nonzero, for example -1 + 0 + 0, whenever any of them fails.
          if (ShowEvents(DataGridEvents) + ShowPupch(DataGridPupch) + ShowKsu(DataGridKSU) != 0)
              return -1;


      }
      catch (Exception e)
      {
          Trace.WriteLine("UcontrolStats::ShowData()>" + e.ToString());
          return -1;
      }

      return 0;
  }
  /// <summary>
  /// Sets both the table and the window. For example, begin_row 100 and row_count 50 become "limit
  /// 100 ,50", which skips 100 rows and takes up to 50 in SQLite's own order, since there is no
  /// ORDER BY.
  /// </summary>
  public int ShowData(string table, int begin_row, int row_count)
    {
      try
      {
          Reset();

          DataGridEvents.Visible = true;
          DataGridPupch.Visible = true;
          DataGridKSU.Visible = true;

          SetInfo(table, begin_row, row_count);

          if (ShowEvents(DataGridEvents) + ShowPupch(DataGridPupch) + ShowKsu(DataGridKSU) != 0)
              return -1;


      }
      catch (Exception e)
      {
          Trace.WriteLine("UcontrolStats::ShowData()>" + e.ToString());
          return -1;
      }

      return 0;
  }
  /// <summary>
  /// Reuses whatever table and window are already stored. It ignores the three results and has no
  /// try block, so it returns 0 unless something throws.
  /// </summary>
  public int ShowData()
  {
      Reset();

      DataGridEvents.Visible = true;
      DataGridPupch.Visible = true;
      DataGridKSU.Visible = true;

      ShowEvents(DataGridEvents);
      ShowPupch(DataGridPupch);
      ShowKsu(DataGridKSU);

      return 0;
  }
  /// <summary>
  /// Joins the window with events_dictionary on id_events and groups by dictionary id, yielding one
  /// row of id, title and count per event type. Window rows whose id_events has no dictionary match
  /// drop out of the inner join.
  /// </summary>
  public int ShowEvents(DataGridView data_grid)
  {
      
      string query = null;
      SQLiteConnection sqlite_conn_ = null;
      SQLiteCommand sqlite_cmd_ = null;
      SQLiteDataReader reader_ = null;
      string[][] res = null;

      try
      {
          // Starts from an empty array, so a query with no rows leaves the grid with zero rows.
          Array.Resize(ref res, 0);

          query = "SELECT p.id_events, e.title, count() FROM (select * FROM "+G_SourseTableName+" limit "+G_BeginRow+" ,"+G_RowCount+" ) as p, events_dictionary as e WHERE p.id_events=e.id group by e.id;";



          sqlite_conn_ = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", G_sFilePath));

          sqlite_conn_.Open();
          sqlite_cmd_ = new SQLiteCommand(query, sqlite_conn_);

          reader_ = sqlite_cmd_.ExecuteReader();

          int line = 0;
          int field_amt = reader_.FieldCount;

          while (reader_.Read())
          {
              // The outer array grows by one slot per result row, and the new slot starts as null.
              Array.Resize(ref res, res.Length + 1);
              // Resizing the null slot creates a fresh array of field_amt strings.
              Array.Resize(ref res[line], field_amt);

              for (int i = 0; i < field_amt; ++i)
              {
                  res[line][i] = reader_[i].ToString();
              }

              line++;
          }
          reader_.Close();

          data_grid.Rows.Clear();
          data_grid.ColumnCount = field_amt;
          // Columns 0 to 2 are addressed directly, which relies on the query returning exactly
          // three columns.
          data_grid.Columns[0].Width = 50;
          data_grid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
          data_grid.Columns[2].Width = 50;

          data_grid.Columns[0].Name = "№";
          data_grid.Columns[1].Name = "Имя";
          data_grid.Columns[2].Name = "Кол-во";
          data_grid.RowCount = res.Length;

          for (int i = 0; i < res.Length; ++i)
          {
              for (int j= 0; j < res[i].Length; ++j)
                  data_grid[j, i].Value = res[i][j];
          }

      }
      catch (Exception e)
      {
          Trace.WriteLine("UcontrolStats::ShowEvents>" + e.ToString());
          return -1;
      }
      finally
      {
          // Runs on both the success path and the failure path, releasing the reader and the
          // connection even when the query or a grid step throws.
          if (reader_ != null)
              reader_.Close();
          if (sqlite_conn_ != null)
              sqlite_conn_.Dispose();
      }

      return 0;
  }
  /// <summary>
  /// Counts status rows of type 0 per status_dictionary entry, matched on id_bit and type. Only
  /// status rows whose id_params is the id of a row in the window, and whose params_type equals the
  /// current table code, are counted.
  /// </summary>
  public int ShowPupch(DataGridView data_grid)
  {
      string query = null;
      SQLiteConnection sqlite_conn_ = null;
      SQLiteCommand sqlite_cmd_ = null;
      SQLiteDataReader reader_ = null;
      string[][] res = null;

      try
      {
          Array.Resize(ref res, 0);

          // For example, with erhist selected, G_SourseTable is 1, so the condition becomes
          // s.params_type = 1 and the subselect reads from erhist.
          query = "SELECT sd.id, sd.title, count() FROM status as s, status_dictionary as sd, (select * FROM " + G_SourseTableName + " limit " + G_BeginRow + " ," + G_RowCount + " ) as p WHERE s.status_type = 0 AND sd.status_type= 0 AND  s.id_bit = sd.Id_bit AND s.params_type = " + G_SourseTable + " AND s.id_params = p.id group by sd.id;";

          sqlite_conn_ = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", G_sFilePath));

          sqlite_conn_.Open();
          sqlite_cmd_ = new SQLiteCommand(query, sqlite_conn_);

          reader_ = sqlite_cmd_.ExecuteReader();

          int line = 0;
          int field_amt = reader_.FieldCount;

          while (reader_.Read())
          {
              Array.Resize(ref res, res.Length + 1);
              Array.Resize(ref res[line], field_amt);

              for (int i = 0; i < field_amt; ++i)
              {
                  res[line][i] = reader_[i].ToString();
              }

              line++;
          }

          reader_.Close();

          data_grid.Rows.Clear();
          data_grid.ColumnCount = field_amt;
          data_grid.Columns[0].Width = 50;
          data_grid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
          data_grid.Columns[2].Width = 50;

          data_grid.Columns[0].Name = "№";
          data_grid.Columns[1].Name = "Имя";
          data_grid.Columns[2].Name = "Кол-во";
          data_grid.RowCount = res.Length;

          for (int i = 0; i < res.Length; ++i)
          {
              for (int j = 0; j < res[i].Length; ++j)
                  data_grid[j, i].Value = res[i][j];
          }

      }
      catch (Exception e)
      {
          Trace.WriteLine("UcontrolStats::ShowPupch>" + e.ToString());
          return -1;
      }
      finally
      {
          if (reader_ != null)
              reader_.Close();
          if (sqlite_conn_ != null)
              sqlite_conn_.Dispose();
      }

      return 0;
  }
  /// <summary>
  /// Same query and grid layout as ShowPupch, but filtered on status_type 1 in both the status and
  /// dictionary tables.
  /// </summary>
  public int ShowKsu(DataGridView data_grid)
  {
      string query = null;
      SQLiteConnection sqlite_conn_ = null;
      SQLiteCommand sqlite_cmd_ = null;
      SQLiteDataReader reader_ = null;
      string[][] res = null;

      try
      {
          Array.Resize(ref res, 0);

          query = "SELECT sd.id, sd.title, count() FROM status as s, status_dictionary as sd, (select * FROM " + G_SourseTableName + " limit " + G_BeginRow + " ," + G_RowCount + " ) as p WHERE s.status_type = 1 AND sd.status_type = 1 AND s.id_bit = sd.Id_bit AND s.params_type = " + G_SourseTable + " AND s.id_params = p.id group by sd.id;";

          sqlite_conn_ = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", G_sFilePath));

          sqlite_conn_.Open();
          sqlite_cmd_ = new SQLiteCommand(query, sqlite_conn_);

          reader_ = sqlite_cmd_.ExecuteReader();

          int line = 0;
          int field_amt = reader_.FieldCount;

          while (reader_.Read())
          {
              Array.Resize(ref res, res.Length + 1);
              Array.Resize(ref res[line], field_amt);

              for (int i = 0; i < field_amt; ++i)
              {
                  res[line][i] = reader_[i].ToString();
              }

              line++;
          }

          reader_.Close();

          data_grid.Rows.Clear();
          data_grid.ColumnCount = field_amt;
          data_grid.Columns[0].Width = 50;
          data_grid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
          data_grid.Columns[2].Width = 50;

          data_grid.Columns[0].Name = "№";
          data_grid.Columns[1].Name = "Имя";
          data_grid.Columns[2].Name = "Кол-во";
          data_grid.RowCount = res.Length;

          for (int i = 0; i < res.Length; ++i)
          {
              for (int j = 0; j < res[i].Length; ++j)
                  data_grid[j, i].Value = res[i][j];
          }

      }
      catch (Exception e)
      {
          Trace.WriteLine("UcontrolStats::ShowKsu>" + e.ToString());
          return -1;
      }
      finally
      {
          if (reader_ != null)
              reader_.Close();
          if (sqlite_conn_ != null)
              sqlite_conn_.Dispose();
      }

      return 0;
  }
  /// <summary>
  /// Clears rows only. Columns remain until the next query method resets ColumnCount.
  /// </summary>
  public void Reset()
  {
      DataGridEvents.Rows.Clear();
      DataGridPupch.Rows.Clear();
      DataGridKSU.Rows.Clear();
  }
  public void SetFilePath(string path)
  {
      G_sFilePath = path;
  }
  public string GetFilePath()
  {
      return G_sFilePath;
  }
  /// <summary>
  /// Any table name other than "params", null included, selects erhist with code 1. For example,
  /// SetInfo("x", 0, 10) stores erhist, "0" and "10".
  /// </summary>
  public int SetInfo(string table, int begin_row, int row_count)
  {
      try
      {
          if (table == "params")
          {
              G_SourseTableName = "params";
              G_SourseTable = 0;
          }
          else
          {
              G_SourseTableName = "erhist";
              G_SourseTable = 1;
          }
        
          G_BeginRow = Convert.ToString(begin_row);
          G_RowCount = Convert.ToString(row_count);
      }
      catch (Exception e)
      {
          Trace.WriteLine("UcontrolStats::SetInfo()>" + e.ToString());
          return -1;
      }

      return 0;
  }
  /// <summary>
  /// Builds a StatusMaker on the same tracelog and file path and calls FillStatus. This method does
  /// not refill the grids, so a ShowData call is needed to display fresh counts.
  /// </summary>
  public int MakeStatus()
    {
      StatusMaker sm = null;

      try
      {
          sm = new StatusMaker(G_tracelog, G_sFilePath);
          sm.FillStatus();
      }
      catch (Exception e)
      {
          Trace.WriteLine("UcontrolStats::MakeStatus()>" + e.ToString());
          return -1;
      }

      return 0;
  }
  /// <summary>
  /// Same table mapping as SetInfo, leaving the offset and count unchanged.
  /// </summary>
  public int SetTable(string table)
  {
      try
      {
          if (table == "params")
          {
              G_SourseTableName = "params";
              G_SourseTable = 0;
          }
          else
          {
              G_SourseTableName = "erhist";
              G_SourseTable = 1;
          }
      }
      catch (Exception e)
      {
          Trace.WriteLine("UcontrolStats::SetTable()>" + e.ToString());
          return -1;
      }
      return 0;
  }
  /// <summary>
  /// Default range is the whole table: an offset of 0 and no upper bound (-1), so it stays whole
  /// when ShowData(table) switches between params and erhist. G_SourseTable is not set here and
  /// keeps its field default of 0, which matches params.
  /// </summary>
  public int SetInfoDefault()
  {
      try
      {

          G_SourseTableName = "params";

          G_BeginRow = "0";
          G_RowCount = "-1";


      }
      catch (Exception e)
      {
          Trace.WriteLine("UcontrolStats::SetInfoDefault()>" + e.ToString());
          return -1;
      }
      return 0;
  }
  /// <summary>
  /// Cancelling the close keeps the form alive. LocationForms is only told that the stats form is
  /// now hidden.
  /// </summary>
  private void FormStats_FormClosing(object sender, FormClosingEventArgs e)
  {
      G_location.FormVisible(LocationForms.eform_t.eform_stats, false);
      e.Cancel = true;
  }
  /// <summary>
  /// When disposing is true, the base class is disposed in a finally block, so it still runs if
  /// releasing the components throws.
  /// </summary>
  [HandleProcessCorruptedStateExceptions]
  protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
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
          base.Dispose(false);
      }
  }
}
}
