/*
 * Takes a job database path and an optional antenna ID, then prints what the library reads from
 * that database. If the file is missing, it is created and given the four job tables before
 * anything is read. Main opens one connection and passes it to each print method, and the
 * connection is disposed when they finish. Each print method first checks that its tables exist
 * and prints a notice instead of reading when they do not.
 */
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;

namespace CubeADriver.Example
{
    /// <summary>
    /// Opens a job database, making it with the library's TableCreateSQL strings when it does not
    /// exist yet, and prints what the library reads from it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: dotnet run --project example -- JOB.db [ANTENNA_ID]");
                return 1;
            }
            // Doubles and dates are joined into output strings with the current culture, so fixing
            // it to invariant gives a '.' decimal separator on every machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Open creates a missing database file, so whether the file existed must be checked
            // before the connection opens.
            bool isNew = !File.Exists(args[0]);
            SQLiteConnectionStringBuilder connectionString = new SQLiteConnectionStringBuilder();
            connectionString.DataSource = args[0];
            using (SQLiteConnection db = new SQLiteConnection(connectionString.ConnectionString))
            {
                db.Open();
                if (isNew)
                {
                    // Each create statement runs as its own command. A failure throws out of Main
                    // and leaves the later tables uncreated.
                    foreach (string sql in new[] { Table_Journal.TableCreateSQL, Table_Antenna.TableCreateSQL, Table_CADEntities.TableCreateSQL, Table_CADEntityVertices.TableCreateSQL })
                    {
                        using (SQLiteCommand cmd = db.CreateCommand())
                        {
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    Console.WriteLine("Made a new database " + args[0] + " with the tables Journal, Antenna, CADEntities and CADEntityVertices.");
                }
                PrintJournal(db);
                PrintCADEntities(db);
                // The antenna is printed only when a second argument is given.
                if (args.Length > 1) PrintAntenna(db, args[1]);
            }
            return 0;
        }

        private static void PrintJournal(SQLiteConnection db)
        {
            if (!SQLiteUtils.CheckIfJournalTablesExist(db))
            {
                Console.WriteLine("No Journal table.");
                return;
            }
            Console.WriteLine("Journal:");
            // Passing true leaves out rows marked Deleted, as the tests check.
            foreach (Table_Journal.ContentValues record in Table_Journal.LoadJournal(true, db))
            {
                // Text that cannot be parsed does not throw. It comes back as the current time, so
                // a broken record prints the time of the run.
                DateTime date = SQLiteUtils.SQLiteStringToDateTime(record.UTCDate);
                DateTime time = SQLiteUtils.SQLiteStringToTime(record.UTCTime);
                // TimeToSQLiteString writes HH:mm:ss, for example 14:07:09.
                Console.WriteLine("  " + record.ID + " " + record.ActionClass + " " + record.ActionType + " \"" + record.ActionDescr + "\" " +
                                  date.ToString("yyyy-MM-dd") + " " + SQLiteUtils.TimeToSQLiteString(time));
            }
        }

        private static void PrintCADEntities(SQLiteConnection db)
        {
            // The method returns at the first missing table, so if either table is missing,
            // nothing is printed from both.
            foreach (string table in new[] { Table_CADEntities.tableName, Table_CADEntityVertices.tableName })
            {
                if (!SQLiteUtils.CheckIfTableExists(db, table))
                {
                    Console.WriteLine("No " + table + " table.");
                    return;
                }
            }
            Console.WriteLine("CAD entities:");
            // LoadAllCADVerticesForEntity is an instance method, so one instance serves every
            // entity.
            Table_CADEntityVertices vertices = new Table_CADEntityVertices();
            foreach (Table_CADEntities.ContentValues entity in Table_CADEntities.LoadAllValues(db))
            {
                // Casting to the enum prints its member name, or the bare number when no member
                // has that value. Per the tests, colour 256 maps to -1, 7 maps to 0, values such
                // as 300 or -5 map to 1, and 42 stays 42.
                Console.WriteLine("  " + entity.ID + " " + (Table_CADEntities.EntityTypes)entity.EntType + " \"" + entity.Name + "\" color " +
                                  entity.ColorID + " -> " + CubeAColors.fromCubeAtoPCcolor(entity.ColorID));
                foreach (Table_CADEntityVertices.ContentValues vertex in vertices.LoadAllCADVerticesForEntity(true, entity.ID, db))
                {
                    Console.WriteLine("    N " + vertex.Northing + " E " + vertex.Easting + " H " + vertex.Elevation);
                }
            }
        }

        private static void PrintAntenna(SQLiteConnection db, string id)
        {
            if (!SQLiteUtils.CheckIfTableExists(db, "Antenna"))
            {
                Console.WriteLine("No Antenna table.");
                return;
            }
            Table_Antenna.ContentValues antenna = Table_Antenna.LoadValuesFromDB(db, id);
            // An unknown ID does not give null. It gives a value with an empty ID and zero fields.
            if (antenna.ID == "")
            {
                Console.WriteLine("No antenna with ID " + id + ".");
                return;
            }
            // With H 1.5, HL1 0.1 and HL2 0.3, this prints an L1 offset of 1.6, an L2 offset of
            // 1.8 and an average offset of 1.7.
            Console.WriteLine("Antenna " + antenna.ID + " (" + antenna.Type + "): H " + antenna.H + " L1 offset " + antenna.CalcOfsL1() +
                              " L2 offset " + antenna.CalcOfsL2() + " average offset " + antenna.CalcAvgOfs());
        }
    }
}
