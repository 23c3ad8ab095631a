using System;
using System.Data.SQLite;
using Obvavan;

/// <summary>
/// Reads the controller's binary history files into the tables LogConvertor has created.
/// </summary>
class HistoryHD : IDisposable
{
    public HistoryHD(Tracelog tracelog) { }
    public void Dispose() { }
    public void Setup(int fieldCount, int fieldSize, int idField, int dateField, int a5, int a6, int a7, int a8) { }
    public string[] Params_ary(SQLiteConnection conn, int paramCount, string file) { return null; }
    public string[] Settings_ary(SQLiteConnection conn, int fieldCount, string file) { return null; }
    public string[] Erhistset_ary() { return null; }
    public int MakeParams(string file, SQLiteConnection conn, string table, string[] ary) { return -1; }
    public int MakeSettings(string file, SQLiteConnection conn, string table, string[] ary) { return -1; }
    public int MakeErhistset(string file, SQLiteConnection conn, string table, string[] ary) { return -1; }
}
