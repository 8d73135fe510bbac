/*
 * Maps the SQLite Journal table to C# values. It holds the schema text, caches column ordinals
 * from a reader, and turns each result row into a ContentValues struct. LoadJournal runs one
 * SELECT, resolves the ordinals once from that reader, then calls GetValuesFromDB for every row.
 * The ordinal fields start at -1 and are only usable after InitFieldIndicesFromQuery has run
 * against a reader that has all these columns. The column lists in TableCreateSQL,
 * InitFieldIndicesFromQuery, ContentValues and GetValuesFromDB must be kept in step with each
 * other.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace CubeADriver
{
	/// <summary>
	/// An instance only carries cached column ordinals for one result shape, and the static methods
	/// do the reading, so one instance can be shared across all rows of the same query.
	/// </summary>
	public class Table_Journal
	{
		#region fields indices of the corresponding sql tabel columns
		// remember to update the "InitFieldIndicesFromQuery" method when changes here
		public int iID = -1;
		/// <summary>
		/// A value of -1 means the ordinal has not been resolved yet, and a reader call made with
		/// it would fail rather than return a value.
		/// </summary>
		public int iActionClass = -1;
		public int iActionType = -1;
		public int iDeleted = -1;
		public int iActionDescr = -1;
		public int iUTCDate = -1;
		public int iUTCTime = -1;
		public int iLinkedActionRecID = -1;
		public int iMainPointID = -1;
		public int iParamS1 = -1;
		public int iParamS2 = -1;
		public int iParamS3 = -1;
		public int iParamS4 = -1;
		public int iParamF1 = -1;
		public int iParamF2 = -1;
		public int iParamF3 = -1;
		public int iParamF4 = -1;
		public int iParamF5 = -1;
		public int iParamF6 = -1;
		public int iParamF7 = -1;
		public int iParamF8 = -1;
		public int iParamF9 = -1;
		public int iParamF10 = -1;
		public int iParamF11 = -1;
		public int iParamF12 = -1;
		public int iParamF13 = -1;
		public int iParamF14 = -1;
		public int iParamF15 = -1;
		public int iParamF16 = -1;
		public int iInfoFlags = -1;
		public int iParamL1 = -1;
		public int iParamL2 = -1;
		public int iParamL3 = -1;
		public int iParamL4 = -1;

		#endregion fields indices of the corresponding sql tabel columns

		// for InfoFlags
		public const int ifNone = 0;
		/// <summary>
		/// These are bit flags OR-ed into the InfoFlags column, so both set gives 0x3; test each
		/// one with a bitwise AND rather than with equality.
		/// </summary>
		public const int ifFreeStnMsUseForH = 0x1;
		public const int ifFreeStnMsUseForV = 0x2;

		/// <summary>
		/// sql query to create a table from scratch. Use this to create a new database
		/// </summary>
		//////////////////////////////////////////////////////////////////////////
		public static string TableCreateSQL =
			"CREATE TABLE Journal (" +
			"ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE," + // index unique, enforce uniqueness
			"ActionClass INTEGER NOT NULL DEFAULT 0,"+
			"ActionType INTEGER NOT NULL DEFAULT 0,"+
			"Deleted BOOL NOT NULL DEFAULT 0,"+
			"ActionDescr CHAR NOT NULL DEFAULT ''," +
			"UTCDate DATETIME," +
			"UTCTime DATETIME," +
			"LinkedActionRecID INTEGER NOT NULL DEFAULT 0," +
			"MainPointID INTEGER NOT NULL DEFAULT 0," +
			"ParamS1 CHAR NOT NULL DEFAULT ''," +
			"ParamS2 CHAR NOT NULL DEFAULT ''," +
			"ParamS3 CHAR NOT NULL DEFAULT ''," +
			"ParamS4 CHAR NOT NULL DEFAULT ''," +
			"ParamF1 DOUBLE DEFAULT 0," +
			"ParamF2 DOUBLE DEFAULT 0," +
			"ParamF3 DOUBLE DEFAULT 0," +
			"ParamF4 DOUBLE DEFAULT 0," +
			"ParamF5 DOUBLE DEFAULT 0," +
			"ParamF6 DOUBLE DEFAULT 0," +
			"ParamF7 DOUBLE DEFAULT 0," +
			"ParamF8 DOUBLE DEFAULT 0," +
			"ParamF9 DOUBLE DEFAULT 0," +
			"ParamF10 DOUBLE DEFAULT 0," +
			"ParamF11 DOUBLE DEFAULT 0," +
			"ParamF12 DOUBLE DEFAULT 0," +
			"ParamF13 DOUBLE DEFAULT 0," +
			"ParamF14 DOUBLE DEFAULT 0," +
			"ParamF15 DOUBLE DEFAULT 0," +
			"ParamF16 DOUBLE DEFAULT 0," +
			"InfoFlags INTEGER NOT NULL DEFAULT 0," +
			"ParamL1 INT DEFAULT -1," +
			"ParamL2 INT DEFAULT -1," +
			"ParamL3 INT DEFAULT -1," +
			"ParamL4 INT DEFAULT -1);";

		// for ActionClass
		/// <summary>
		/// These numbers are stored in the ActionClass column, so changing them would misread
		/// journals already saved.
		/// </summary>
		public enum Sql_Journal_ActionClass
		{
			Invalid = 0,
			ManualInputOrImport = 100,
			GPS = 200,
			TPS = 300
		}

		// for ActionType
		/// <summary>
		/// These numbers are stored in the ActionType column and must stay stable for existing
		/// databases.
		/// </summary>
		public enum Sql_Journal_ActionType
		{
			Invalid = 0,
			Point = 1,
			/// <summary>
			/// The station setups sit in the 100s range and Point sits at 1, and readers cast the
			/// stored integer straight back into this enum.
			/// </summary>
			StationOnPoint_OriToPoint = 100,
			StationOnPoint_OriToAzimuth = 101,
			StationOnPoint_NoOri = 102,
			FreeStation = 110,
			StationSetupMeasure = 120,
		}

		public Table_Journal()
		{
		}

		/// <summary>
		/// initialized the internal indices to make reading from the given data reader
		/// </summary>
		public Table_Journal(SQLiteDataReader c)
		{
			// The reader must already be executed, because ordinals are looked up from its result
			// columns straight away.
			InitFieldIndicesFromQuery(c);
		}

		public void InitFieldIndicesFromQuery(SQLiteDataReader c)
		{
			// GetOrdinal reports positions in the SELECT's result set, not in the table
			// definition, so these values are only valid for readers of the same query shape, and
			// a missing column makes this lookup throw.
			iID = c.GetOrdinal("ID");
			iActionClass = c.GetOrdinal("ActionClass");
			iActionType = c.GetOrdinal("ActionType");
			iDeleted = c.GetOrdinal("Deleted");
			iActionDescr = c.GetOrdinal("ActionDescr");
			iUTCDate = c.GetOrdinal("UTCDate");
			iUTCTime = c.GetOrdinal("UTCTime");
			iLinkedActionRecID = c.GetOrdinal("LinkedActionRecID");
			iMainPointID = c.GetOrdinal("MainPointID");
			iParamS1 = c.GetOrdinal("ParamS1");
			iParamS2 = c.GetOrdinal("ParamS2");
			iParamS3 = c.GetOrdinal("ParamS3");
			iParamS4 = c.GetOrdinal("ParamS4");
			iParamF1 = c.GetOrdinal("ParamF1");
			iParamF2 = c.GetOrdinal("ParamF2");
			iParamF3 = c.GetOrdinal("ParamF3");
			iParamF4 = c.GetOrdinal("ParamF4");
			iParamF5 = c.GetOrdinal("ParamF5");
			iParamF6 = c.GetOrdinal("ParamF6");
			iParamF7 = c.GetOrdinal("ParamF7");
			iParamF8 = c.GetOrdinal("ParamF8");
			iParamF9 = c.GetOrdinal("ParamF9");
			iParamF10 = c.GetOrdinal("ParamF10");
			iParamF11 = c.GetOrdinal("ParamF11");
			iParamF12 = c.GetOrdinal("ParamF12");
			iParamF13 = c.GetOrdinal("ParamF13");
			iParamF14 = c.GetOrdinal("ParamF14");
			iParamF15 = c.GetOrdinal("ParamF15");
			iParamF16 = c.GetOrdinal("ParamF16");
			iInfoFlags = c.GetOrdinal("InfoFlags");
			iParamL1 = c.GetOrdinal("ParamL1");
			iParamL2 = c.GetOrdinal("ParamL2");
			iParamL3 = c.GetOrdinal("ParamL3");
			iParamL4 = c.GetOrdinal("ParamL4");
		}

		//////////////////////////////////////////////////////////////////////////

		public struct ContentValues
		{
			/// <summary>
			/// This is a value type, so reading an item out of a List gives a copy, and changing
			/// that copy does not update the list entry.
			/// </summary>
			public int ID;
			public Sql_Journal_ActionClass ActionClass;
			public Sql_Journal_ActionType ActionType;
			public bool Deleted;
			public string ActionDescr;
			public string UTCDate;
			public string UTCTime;
			public int LinkedActionRecID;
			public int MainPointID;
			public string ParamS1;
			public string ParamS2;
			public string ParamS3;
			public string ParamS4;
			public double ParamF1;
			public double ParamF2;
			public double ParamF3;
			public double ParamF4;
			public double ParamF5;
			public double ParamF6;
			public double ParamF7;
			public double ParamF8;
			public double ParamF9;
			public double ParamF10;
			public double ParamF11;
			public double ParamF12;
			public double ParamF13;
			public double ParamF14;
			public double ParamF15;
			public double ParamF16;
			public int InfoFlags;
			public long ParamL1;
			public long ParamL2;
			public long ParamL3;
			public long ParamL4;

			/// <summary>
			/// These in-memory sentinels are not the schema defaults: the table gives
			/// LinkedActionRecID and MainPointID a default of 0 and the ParamF columns a default of
			/// 0, while this method sets -1 and NaN.
			/// </summary>
			public void LoadDefaults(int id)
			{
				ID = id;
				ActionClass = Sql_Journal_ActionClass.Invalid;
				ActionType = Sql_Journal_ActionType.Invalid;
				Deleted = false;
				ActionDescr = "";
				// A "*" marks a date or time that has not been set; these values are kept as text
				// and are never parsed here.
				UTCDate = "*"; // invalid
				UTCTime = "*"; // invalid
				LinkedActionRecID = -1;
				MainPointID = -1;
				ParamS1 = "";
				ParamS2 = "";
				ParamS3 = "";
				ParamS4 = "";
				// NaN marks an unset float, which is the same fallback value GetValuesFromDB
				// passes when it reads these columns.
				ParamF1 = Double.NaN;
				ParamF2 = Double.NaN;
				ParamF3 = Double.NaN;
				ParamF4 = Double.NaN;
				ParamF5 = Double.NaN;
				ParamF6 = Double.NaN;
				ParamF7 = Double.NaN;
				ParamF8 = Double.NaN;
				ParamF9 = Double.NaN;
				ParamF10 = Double.NaN;
				ParamF11 = Double.NaN;
				ParamF12 = Double.NaN;
				ParamF13 = Double.NaN;
				ParamF14 = Double.NaN;
				ParamF15 = Double.NaN;
				ParamF16 = Double.NaN;
				InfoFlags = ifNone;
				ParamL1 = -1;
				ParamL2 = -1;
				ParamL3 = -1;
				ParamL4 = -1;
			}
		}

		//////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// when changing this, you must change 'GetValuesFromDB' and 'InitFieldIndicesFromQuery'
		/// Reads the values of the current row in r.
		/// Used when reading a table.
		/// To use it, simplye use while(r.Read()) { GetValuesFromDB(r, fi_j); DoSomething();} 
		/// If fi_j is null, the column indices are looked up from r for this call.
		/// </summary>
		public static ContentValues GetValuesFromDB(SQLiteDataReader r, Table_Journal fi_j)
		{
			// Passing null spares single-row callers any setup, but inside a read loop it redoes
			// every GetOrdinal lookup on each row, so loops should pass a cached instance.
			if (fi_j == null)
			{
				fi_j = new Table_Journal(r);
			}

			// The struct is declared without new, so C# requires every field to be assigned before
			// the return; a field added to ContentValues but not read here stops the build.
			ContentValues ret;
			ret.ID = r.GetInt32(fi_j.iID);
			// The cast accepts any integer, so a stored 150 yields an ActionClass value that
			// matches no named member instead of an error.
			ret.ActionClass = (Sql_Journal_ActionClass)r.GetInt32(fi_j.iActionClass);
			ret.ActionType = (Sql_Journal_ActionType)r.GetInt32(fi_j.iActionType);
			// SQLite stores BOOL as an integer, so any nonzero value, for example 1, reads as
			// true.
			ret.Deleted = r.GetInt32(fi_j.iDeleted) != 0;
			ret.ActionDescr = r.GetString(fi_j.iActionDescr);
			ret.UTCDate = r.GetString(fi_j.iUTCDate);
			ret.UTCTime = r.GetString(fi_j.iUTCTime);
			ret.LinkedActionRecID = r.GetInt32(fi_j.iLinkedActionRecID);
			ret.MainPointID = r.GetInt32(fi_j.iMainPointID);
			// GetValue followed by ToString turns a NULL into DBNull's empty string, so these text
			// columns tolerate NULL where GetString would not be used.
			ret.ParamS1 = r.GetValue(fi_j.iParamS1).ToString();
			ret.ParamS2 = r.GetValue(fi_j.iParamS2).ToString();
			ret.ParamS3 = r.GetValue(fi_j.iParamS3).ToString();
			ret.ParamS4 = r.GetValue(fi_j.iParamS4).ToString();
			// NaN is passed as the fallback so that float columns line up with the unset marker
			// used by LoadDefaults.
			ret.ParamF1 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF1, Double.NaN);
			ret.ParamF2 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF2, Double.NaN);
			ret.ParamF3 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF3, Double.NaN);
			ret.ParamF4 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF4, Double.NaN);
			ret.ParamF5 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF5, Double.NaN);
			ret.ParamF6 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF6, Double.NaN);
			ret.ParamF7 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF7, Double.NaN);
			ret.ParamF8 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF8, Double.NaN);
			ret.ParamF9 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF9, Double.NaN);
			ret.ParamF10 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF10, Double.NaN);
			ret.ParamF11 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF11, Double.NaN);
			ret.ParamF12 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF12, Double.NaN);
			ret.ParamF13 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF13, Double.NaN);
			ret.ParamF14 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF14, Double.NaN);
			ret.ParamF15 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF15, Double.NaN);
			ret.ParamF16 = SQLiteUtils.SafeGetDouble(r, fi_j.iParamF16, Double.NaN);
			// The flags come back as a raw int; test them against ifFreeStnMsUseForH and
			// ifFreeStnMsUseForV.
			ret.InfoFlags = r.GetInt32(fi_j.iInfoFlags);
			// The long columns are read as 64-bit values to match the ContentValues fields, and
			// their schema default is -1, the same as LoadDefaults.
			ret.ParamL1 = r.GetInt64(fi_j.iParamL1);
			ret.ParamL2 = r.GetInt64(fi_j.iParamL2);
			ret.ParamL3 = r.GetInt64(fi_j.iParamL3);
			ret.ParamL4 = r.GetInt64(fi_j.iParamL4);
			return ret;
		}

		//////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Load the journal from the given database.
		/// </summary>
		public static List<ContentValues> LoadJournal(bool excludeDeleted, SQLiteConnection sqlDB)
		{
			// The 512 only preallocates capacity, and the list grows past it as needed.
			List<ContentValues> ret = new List<ContentValues>(512);

			//
			// load journal records
			//
			string sql;
			// Deletion is a flag on the row, so with excludeDeleted set, rows whose Deleted is
			// nonzero are filtered out in SQL rather than removed from the table.
			if (excludeDeleted == false)
				sql = "SELECT * FROM Journal;";
			else
				sql = "SELECT * FROM Journal WHERE Deleted = 0;";

			// The command runs on the caller's connection, which has to be open already for
			// ExecuteReader to succeed.
			SQLiteCommand sqlCmd = sqlDB.CreateCommand();
			sqlCmd.CommandText = sql;
			sqlCmd.CommandType = System.Data.CommandType.Text;
			using (SQLiteDataReader r = sqlCmd.ExecuteReader())
			{
				if (r != null)
				{
					// An empty result skips the ordinal setup entirely, and the method then
					// returns an empty list, not null.
					if (r.HasRows == true)
					{
						// The ordinals are resolved once here and reused for every row in the loop
						// below.
						Table_Journal fi_j = new Table_Journal(r);

						while (r.Read() == true)
						{
							ret.Add(GetValuesFromDB(r, fi_j));
						}
					}
					// The reader is closed before the command is disposed further down; the using
					// block would also dispose the reader on the way out.
					r.Close();
				}
			}

			sqlCmd.Dispose();

			// The query has no ORDER BY, so the list follows whatever order SQLite returns the
			// rows in.
			return ret;
		}

	}
}
