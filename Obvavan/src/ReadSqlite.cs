/*
 * Loads rows from a SQLite database file into a DataGridView and manages that grid's headers,
 * widths and sort modes. SetDataGridView must be called before the two int-returning Reader
 * overloads and the width and field methods, because they act on the stored grid. The third Reader
 * overload fills a grid passed to it instead. Each Reader opens its own connection from the file
 * path and closes and disposes it in finally. GetData fills a DataTable from caller SQL, and Count
 * runs a row count over a query on a connection the caller supplies.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

internal class ReadSqlite
{
	private DataGridView G_grid;
	
	private string[] G_fieldsName;
	
	private uint[] G_VisibleFields;
	
	/// <summary>
	/// Set by SetWidthFields and refreshed in place by GetWidthFields. SetWidthFields must
	/// therefore run first, with at least as many entries as the grid has columns.
	/// </summary>
	private uint[] G_widthFields;
	
	private SQLiteConnection connection;
	
	public ReadSqlite()
	{
	}
	
	/// <summary>
	/// Doubles any embedded double quote and wraps the name in double quotes, so my"tab becomes
	/// "my""tab". Null is returned unchanged.
	/// </summary>
	private static string QuoteName(string name)
	{
		if (name == null)
		{
			return name;
		}
		return "\"" + name.Replace("\"", "\"\"") + "\"";
	}
	
	/// <summary>
	/// Field names are joined into the select list without quoting, so they may be expressions. For
	/// example, {"DT","Load"} and table log give SELECT DT,Load FROM "log";. An empty array throws
	/// on index -1.
	/// </summary>
	public int Reader(string database, string nameTable, string[] fieldsName)
	{
		string sql = null;
		SQLiteConnection sqliteConnection = null;
		SQLiteCommand sqliteCommand = null;
		SQLiteDataReader sqliteDataReader = null;
		sql = "SELECT ";
		for (int t = 0; t < fieldsName.Length - 1; t++)
		{
			sql = sql + fieldsName[t].ToString() + ",";
		}
		sql = sql + fieldsName[fieldsName.Length - 1].ToString() + " FROM " + QuoteName(nameTable) + ";";
		sqliteConnection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", database));
		sqliteCommand = new SQLiteCommand(sql, sqliteConnection);
		sqliteConnection.Open();
		try
		{
			sqliteDataReader = sqliteCommand.ExecuteReader();
			int row = 0;
			// Columns are sized to the result. A row is added only when the write index reaches
			// the current row count, so any row still present after the clear is filled first.
			this.G_grid.Rows.Clear();
			this.G_grid.ColumnCount = sqliteDataReader.FieldCount;
			while (sqliteDataReader.Read())
			{
				if (row >= this.G_grid.RowCount)
				{
					this.G_grid.RowCount++;
				}
				for (int i = 0; i < sqliteDataReader.FieldCount; i++)
				{
					// Every value is stored as its ToString text, so a database NULL (DBNull)
					// shows as an empty string.
					this.G_grid[i, row].Value = sqliteDataReader[i].ToString();
				}
				row++;
			}
		}
		finally
		{
			if (sqliteDataReader != null) sqliteDataReader.Close();
			sqliteConnection.Close();
			sqliteCommand.Dispose();
			sqliteConnection.Dispose();
		}
		return 0;
	}
	
	/// <summary>
	/// Loads every column of the table into the stored grid, using the same clear-and-grow steps as
	/// the overload above.
	/// </summary>
	public int Reader(string database, string nameTable)
	{
		SQLiteConnection sqliteConnection = null;
		string sql = null;
		SQLiteCommand sqliteCommand = null;
		SQLiteDataReader sqliteDataReader = null;
		sql = "SELECT * FROM " + QuoteName(nameTable) + ";";
		sqliteConnection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", database));
		sqliteCommand = new SQLiteCommand(sql, sqliteConnection);
		sqliteConnection.Open();
		try
		{
			sqliteDataReader = sqliteCommand.ExecuteReader();
			int row = 0;
			this.G_grid.Rows.Clear();
			this.G_grid.ColumnCount = sqliteDataReader.FieldCount;
			while (sqliteDataReader.Read())
			{
				if (row >= this.G_grid.RowCount)
				{
					this.G_grid.RowCount++;
				}
				for (int i = 0; i < sqliteDataReader.FieldCount; i++)
				{
					this.G_grid[i, row].Value = sqliteDataReader[i].ToString();
				}
				row++;
			}
		}
		finally
		{
			if (sqliteDataReader != null) sqliteDataReader.Close();
			sqliteConnection.Close();
			sqliteCommand.Dispose();
			sqliteConnection.Dispose();
		}
		return 0;
	}
	
	/// <summary>
	/// Fills the grid it is given rather than the stored one. The row count starts at 2 and grows
	/// by one per record, so n records leave 2 + n rows, and the rows after the n-th stay empty.
	/// The result must have at least 29 columns or the naming loop throws.
	/// </summary>
	public void Reader(string database, string nameTable, DataGridView grid)
	{
		string[] columnNames = null;
		string sql = null;
		SQLiteConnection sqliteConnection = null;
		SQLiteCommand sqliteCommand = null;
		SQLiteDataReader sqliteDataReader = null;
		columnNames = new string[]
		{
			"DT",
			"Status",
			"Event",
			"Mode",
			"RotatingspeedPED",
			"EngineCurrent",
			"WellTemp",
			"EngineTemp",
			"VibrateX",
			"VibrateY",
			"LiquidPressurePumpIn",
			"OilPressure",
			"CalibrationSense",
			"UinA",
			"UinB",
			"UinC",
			"UoutA",
			"UoutB",
			"UoutC",
			"Temp1Rad",
			"Temp2Rad",
			"IsolationResist",
			"SenseOfRotating",
			"Load",
			"TempLiquidPumpIn",
			"LiquidPressurePumpOut",
			"IoutA",
			"IoutB",
			"IoutC"
		};
		sql = "SELECT * FROM " + QuoteName(nameTable) + ";";
		sqliteConnection = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", database));
		sqliteCommand = new SQLiteCommand(sql, sqliteConnection);
		sqliteConnection.Open();
		try
		{
			sqliteDataReader = sqliteCommand.ExecuteReader();
			int row = 0;
			grid.ColumnCount = sqliteDataReader.FieldCount;
			grid.RowCount = 2;
			while (sqliteDataReader.Read())
			{
				int i = 0;
			
				while (i < sqliteDataReader.FieldCount)
				{
					grid[i, row].Value = sqliteDataReader[i].ToString();
					++i;
				}
				grid.RowCount++;
				row++;
			}
		}
		finally
		{
			if (sqliteDataReader != null) sqliteDataReader.Close();
			sqliteConnection.Close();
			sqliteCommand.Dispose();
			sqliteConnection.Dispose();
		}
		for (int column = 0; column < columnNames.Length; column++)
		{
			// Sets each column's Name from the fixed list, which is what GetFieldsName later
			// returns. Header text is left unchanged.
			grid.Columns[column].Name = columnNames[column];
		}
	}
	
	/// <summary>
	/// Keeps its own copy of the widths and applies them to the first width.Length columns of the
	/// stored grid.
	/// </summary>
	public void SetWidthFields(uint[] width)
	{
		this.G_widthFields = new uint[width.Length];
		Array.Copy(width, this.G_widthFields, width.Length);
		for (int i = default(int); i < this.G_widthFields.Length; i++)
		{
			this.G_grid.Columns[i].Width = (int)this.G_widthFields[i];
		}
	}
	
	/// <summary>
	/// Writes the grid's current widths into the stored array and returns that same array, not a
	/// copy.
	/// </summary>
	public uint[] GetWidthFields()
	{
		for (int i = 0; i < this.G_grid.ColumnCount; i++)
		{
			this.G_widthFields[i] = (uint)this.G_grid.Columns[i].Width;
		}
		return this.G_widthFields;
	}
	
	public void SetDataGridView(DataGridView grid)
	{
		this.G_grid = grid;
	}
	
	/// <summary>
	/// Returns -1 and changes nothing when there are more names than columns. Otherwise it sets the
	/// header text and turns off sorting for the named columns only.
	/// </summary>
	public int SetFieldsName(string[] fieldsName)
	{
		int result = 0;
		if (this.G_grid.ColumnCount < fieldsName.Length)
		{
			result = -1;
		}
		else
		{
			for (int i = 0; i < fieldsName.Length; i++)
			{
				this.G_grid.Columns[i].HeaderText = fieldsName[i];
				this.G_grid.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Turns off sorting on all columns and leaves headers untouched. It always returns 0.
	/// </summary>
	public int SetFieldsDefault()
	{
		for (int i = 0; i < this.G_grid.ColumnCount; i++)
		{
			this.G_grid.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
		}
		return 0;
	}
	
	/// <summary>
	/// Returns column Name values, not header text.
	/// </summary>
	public string[] GetFieldsName()
	{
		string[] names = null;
		names = new string[this.G_grid.ColumnCount];
		for (int i = 0; i < this.G_grid.ColumnCount; i++)
		{
			names[i] = this.G_grid.Columns[i].Name;
		}
		return names;
	}
	
	/// <summary>
	/// An exception from Fill is caught and the table is returned as it stands, possibly empty.
	/// Either way the adapter, the command and the connection are disposed.
	/// </summary>
	public DataTable GetData(string database, string sqlCommand)
	{
		SQLiteConnection sqliteConnection = null;
		SQLiteCommand sqliteCommand = null;
		SQLiteDataAdapter sqliteDataAdapter = null;
		DataTable table;
		sqliteDataAdapter = null;
		table = null;
		sqliteConnection = new SQLiteConnection("Data Source=" + database + ";Version=3;New=False;Compress=True;");
		sqliteConnection.Open();
		sqliteCommand = sqliteConnection.CreateCommand();
		sqliteDataAdapter = new SQLiteDataAdapter(sqlCommand, sqliteConnection);
		table = new DataTable();
		try
		{
			sqliteDataAdapter.Fill(table);
		}
		catch (Exception)
		{
			sqliteDataAdapter.Dispose();
			sqliteCommand.Dispose();
			sqliteConnection.Close();
			sqliteConnection.Dispose();
			return table;
		}
		sqliteDataAdapter.Dispose();
		sqliteCommand.Dispose();
		sqliteConnection.Close();
		sqliteConnection.Dispose();
		return table;
	}
	
	/// <summary>
	/// Wraps the query as a subquery, for example Select Count(*) From ( SELECT * FROM t WHERE
	/// x&gt;1 ), so sql must be a single select without a trailing semicolon. A closed connection
	/// is opened and left open for the caller.
	/// </summary>
	public int Count(SQLiteConnection open_connection, string sql)
	{
		SQLiteDataReader sqliteDataReader = null;
		string cmdText = null;
		SQLiteCommand sqliteCommand = null;
		sqliteDataReader = null;
		int result = 0;
		cmdText = "Select Count(*) From ( " + sql + " )";
		sqliteCommand = new SQLiteCommand(cmdText, open_connection);
		if (open_connection.State != ConnectionState.Open)
		{
			open_connection.Open();
		}
		sqliteDataReader = sqliteCommand.ExecuteReader();
		sqliteDataReader.Read();
		result = Convert.ToInt32(sqliteDataReader[0]);
		sqliteDataReader.Close();
		sqliteCommand.Dispose();
		return result;
	}
}
