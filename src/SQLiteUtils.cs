/*
 * Static helpers for System.Data.SQLite: checking that named tables exist, formatting and parsing
 * date and time text, reading reader fields with fallbacks, and running one insert inside a
 * transaction. Every parser uses the shared culture CU, which the static constructor builds once.
 * The SafeGet readers pull a field as raw text and hand it to those parsers. Parse and read
 * failures do not throw; they fall back to DateTime.Now or a caller-supplied default, so a bad
 * value cannot be told apart from a real one equal to that fallback.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SQLite;

namespace CubeADriver
{
    public class SQLiteUtils
    {
        /// <summary>
        /// In the parse formats below, '/' stands for this culture's DateSeparator and ':' for its
        /// TimeSeparator, so the pattern yyyy/MM/dd matches text such as 2021-03-04, not
        /// 2021/03/04.
        /// </summary>
        public static System.Globalization.CultureInfo CU;
        static SQLiteUtils()
        {
            // InvariantCulture is read-only, so it is cloned to get an instance whose separators
            // can be changed.
            CU = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            CU.DateTimeFormat.DateSeparator = "-";
            CU.DateTimeFormat.TimeSeparator = ":"; 
        }
        #region DB Init stuff
        /// <summary>
        /// Counts sqlite_master rows of type table with the trimmed name; count(*) always yields
        /// one row, so the result is count &gt; 0. Any exception, such as a closed connection, is
        /// swallowed and reported as false, the same as a missing table.
        /// </summary>
        public static bool CheckIfTableExists(SQLiteConnection db, string name)
        {
            try
            { 
                SQLiteCommand cmd = db.CreateCommand();
                cmd.CommandText = "select count(*) as c from sqlite_master where type ='table' and name = @name;";
                cmd.Parameters.AddWithValue("@name", name.Trim());
                SQLiteDataReader r = cmd.ExecuteReader();
                if (r.HasRows)
                {
                    r.Read();
                    int ct = r.GetInt32(0);
                    r.Close();
                    return ct > 0;
                }
                r.Close();
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// True only when all three CAD tables exist; the &amp;&amp; chain stops querying at the
        /// first missing one.
        /// </summary>
        public static bool CheckIfCADTablesExist(SQLiteConnection db)
        {
            if (CheckIfTableExists(db, "CADLayers") &&
                CheckIfTableExists(db, "CADEntities") &&
                CheckIfTableExists(db, "CADEntityVertices")) return true;
            return false;
        }

        public static bool CheckIfCovarianceTablesExist(SQLiteConnection db)
        {
            if (CheckIfTableExists(db, "Covariance")) return true;
            return false;
        }

        public static bool CheckIfCalcPtIfoExist(SQLiteConnection db)
        {
            if (CheckIfTableExists(db, "CalcPtInfo")) return true;
            return false;
        }
        public static bool CheckIfJournalTablesExist(SQLiteConnection db)
        {
            if (CheckIfTableExists(db, "Journal")) return true;
            return false;
        }
        #endregion
        #region date-time conversions
        /// <summary>
        /// The '-' in this format is literal, the same character CU puts in place of '/' when
        /// SQLiteStringToDateTime parses.
        /// </summary>
        public static string DateTimeToSQLiteString(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static string TimeToSQLiteString(DateTime dt)
        {
            return dt.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Tries a full date-time first, then a date alone with a one- or two-digit month; the
        /// second attempt runs only if the first fails. Example: 2021-3-04 fails the first pattern
        /// and parses by the second to 2021-03-04 00:00 local. Text matching neither returns
        /// DateTime.Now.
        /// </summary>
        public static DateTime SQLiteStringToDateTime(string s)
        {
            DateTime rv;
            try
            {
                if (
                    !(DateTime.TryParseExact(s, "yyyy/MM/dd HH:mm:ss", CU.DateTimeFormat, System.Globalization.DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.AllowInnerWhite | System.Globalization.DateTimeStyles.AssumeLocal, out rv) ||
                     DateTime.TryParseExact(s, "yyyy/M/dd"         , CU.DateTimeFormat, System.Globalization.DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.AllowInnerWhite | System.Globalization.DateTimeStyles.AssumeLocal, out rv)
                       )
                    )
                    rv = DateTime.Now;
            }
            catch (Exception)
            {
                rv = DateTime.Now;
            }         
            return rv;
        }

        /// <summary>
        /// Spaces become '0' before parsing, so ' 9:05:03' reads as 09:05:03. The pattern with two
        /// fractional digits is tried before the plain one. Because neither pattern holds a date,
        /// the result carries today's date; unparseable or null text returns DateTime.Now.
        /// </summary>
        public static DateTime SQLiteStringToTime(string s)
        {
            DateTime rv;
            try
            {
                s = s.Replace(' ', '0');
                if (
                    !(DateTime.TryParseExact(s, "HH:mm:ss.ff", CU.DateTimeFormat, System.Globalization.DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.AllowInnerWhite | System.Globalization.DateTimeStyles.AssumeLocal, out rv) ||
                      DateTime.TryParseExact(s, "HH:mm:ss", CU.DateTimeFormat, System.Globalization.DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.AllowInnerWhite | System.Globalization.DateTimeStyles.AssumeLocal, out rv)
                     )
                   )
                    rv = DateTime.Now;
            }
            catch (Exception)
            {
                rv = DateTime.Now;
            }
            return rv;
        }

        /// <summary>
        /// The date-only attempt uses the padded copy, but the date-time attempt uses the original
        /// s, since padding would turn the space between date and time into '0'. Example:
        /// 2021-03-04 10:20:30 fails the first pattern and matches the second. Returning rv.Date
        /// drops the time, so the fallback also comes back as today at midnight.
        /// </summary>
        public static DateTime SQLiteStringToDate(string s)
        {
            DateTime rv;
            try
            {
                string padded = s.Replace(' ', '0');
                if (
                      !(DateTime.TryParseExact(padded, "yyyy/MM/dd", CU.DateTimeFormat, System.Globalization.DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.AllowInnerWhite | System.Globalization.DateTimeStyles.AssumeLocal, out rv) ||
                        DateTime.TryParseExact(s, "yyyy/MM/dd HH:mm:ss", CU.DateTimeFormat, System.Globalization.DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.AllowInnerWhite | System.Globalization.DateTimeStyles.AssumeLocal, out rv)
                       )
                    )
                    rv = DateTime.Now;
            }
            catch (Exception)
            {
                rv = DateTime.Now;
            }
            return rv.Date;
        }
        #endregion
        #region safe-get-field
        /// <summary>
        /// Null fields and empty text yield DateTime.Now; other text goes to SQLiteStringToTime,
        /// which has its own DateTime.Now fallback.
        /// </summary>
        public static DateTime SafeGetTime(SQLiteDataReader r, int field)
        {
            if (r.IsDBNull(field)) return DateTime.Now;
            // GetChars copies at most 256 characters, so longer text is cut before parsing.
            char[] chBuffer = new char[256];
            chBuffer[0] = '\0';
            long numCharsRead = r.GetChars(field, 0, chBuffer, 0, 256);
            if (numCharsRead > 0)
            {
                try
                {
                    return SQLiteStringToTime(new string(chBuffer, 0, (int)numCharsRead));
                }
                catch (Exception) { }
            }
            return DateTime.Now;
        }

        public static DateTime SafeGetDate(SQLiteDataReader r, int field)
        {
            if (r.IsDBNull(field)) return DateTime.Now;
            char[] chBuffer = new char[256];
            chBuffer[0] = '\0';
            long numCharsRead = r.GetChars(field, 0, chBuffer, 0, 256);
            if (numCharsRead > 0)
            {
                try
                {
                    return SQLiteStringToDate(new string(chBuffer, 0, (int)numCharsRead));
                }
                catch (Exception) { }
            }
            return DateTime.Now;
        }

        public static DateTime SafeGetDateTime(SQLiteDataReader r, int field)
        {
            if (r.IsDBNull(field)) return DateTime.Now;
            char[] chBuffer = new char[256];
            chBuffer[0] = '\0';
            long numCharsRead = r.GetChars(field, 0, chBuffer, 0, 256);
            if (numCharsRead > 0)
            {
                try
                {
                    return SQLiteStringToDateTime(new string(chBuffer, 0, (int)numCharsRead));
                }
                catch (Exception) { }
            }
            return DateTime.Now;
        }

        /// <summary>
        /// Returns defValue for a null field, a NaN or infinite value, or any read error such as a
        /// failed type conversion; otherwise returns the stored double.
        /// </summary>
        public static double SafeGetDouble(SQLiteDataReader r, int iField, double defValue = 0.0)
        {
            double rv = double.NaN;
            try
            {
                if (r.IsDBNull(iField)) rv = defValue;
                else
                {
                    rv = r.GetDouble(iField);
                    if (double.IsNaN(rv) || double.IsInfinity(rv)) rv = defValue;
                }
            }
            catch
            {
                rv = defValue;
            }
            return rv;
        }
        #endregion
        #region execute-utils

        /// <summary>
        /// Runs sql as raw text with no parameters and returns the new row ID only when exactly one
        /// row changed. Any other count rolls back and returns -1, as does any exception.
        /// </summary>
        public static long ExecuteInsert(string sql, SQLiteConnection sqlDB)
        {
            long inserted_id = -1;//invalid
            SQLiteTransaction transaction = null;
            try
            {
                // If the connection already has an open transaction, this one nests inside it, and
                // the row is only stored when that outer transaction commits.
                transaction = sqlDB.BeginTransaction();
                SQLiteCommand cmd = sqlDB.CreateCommand();
                cmd.CommandText = sql;
                cmd.CommandType = System.Data.CommandType.Text;
                if (cmd.ExecuteNonQuery() != 1)
                { 
                    inserted_id = -1;
                    transaction.Rollback();
                }
                else
                {
                    // Read before Commit and from the same connection that ran the insert.
                    inserted_id = sqlDB.LastInsertRowId;
                    transaction.Commit();
                }
                cmd.Dispose();
                transaction.Dispose();
            }
            catch (Exception)
            {
                inserted_id = -1;
                // Disposing a transaction that was not committed rolls it back.
                if (transaction != null) transaction.Dispose();
            }
            return inserted_id;
        }

        #endregion
    }
}
