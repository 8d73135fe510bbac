/*
 * Runs the library's loaders against a fresh in-memory job that the library's own TableCreateSQL
 * builds. Each test opens its own connection through OpenNewJob, inserts rows with raw SQL through
 * Execute, then checks what the loaders return. The checks cover deleted-row filtering, defaults
 * for NULL or unset columns, insert return values, and the cleanup of readers after a failure. An
 * in-memory database lives only as long as its connection, so the using block in each test keeps
 * its data apart from every other test.
 */
using System;
using System.Data.SQLite;
using CubeADriver;
using Xunit;

namespace CubeADriver.Tests
{
    public class JobDatabaseTests
    {
        /// <summary>
        /// Opens a new in-memory database and creates the four tables of a job with the library's
        /// own TableCreateSQL strings.
        /// </summary>
        internal static SQLiteConnection OpenNewJob()
        {
            // The in-memory database exists only while this connection stays open, so the
            // connection is returned open and the caller owns and disposes it.
            SQLiteConnection db = new SQLiteConnection("Data Source=:memory:");
            db.Open();
            Execute(db, Table_Journal.TableCreateSQL);
            Execute(db, Table_Antenna.TableCreateSQL);
            Execute(db, Table_CADEntities.TableCreateSQL);
            Execute(db, Table_CADEntityVertices.TableCreateSQL);
            return db;
        }

        /// <summary>
        /// Runs one statement and disposes its command. Errors propagate to the test.
        /// </summary>
        internal static void Execute(SQLiteConnection db, string sql)
        {
            using (SQLiteCommand cmd = db.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void NewDatabase_TablesAreFound()
        {
            using (SQLiteConnection db = OpenNewJob())
            {
                Assert.True(SQLiteUtils.CheckIfJournalTablesExist(db));
                // After the four job tables are created this is false, and creating CADLayers
                // alone turns it true.
                Assert.False(SQLiteUtils.CheckIfCADTablesExist(db));
                Execute(db, "CREATE TABLE CADLayers (ID INTEGER PRIMARY KEY);");
                Assert.True(SQLiteUtils.CheckIfCADTablesExist(db));
                // A name padded with spaces still matches. A null name gives false rather than
                // throwing.
                Assert.True(SQLiteUtils.CheckIfTableExists(db, " Journal "));
                Assert.False(SQLiteUtils.CheckIfTableExists(db, "Missing"));
                Assert.False(SQLiteUtils.CheckIfTableExists(db, null));
            }
        }

        [Fact]
        public void ExecuteInsert_ReturnsRowIdOrMinusOne()
        {
            using (SQLiteConnection db = OpenNewJob())
            {
                // The result is the rowid of the new row, so the first insert gives 1 and the
                // second gives 2.
                Assert.Equal(1, SQLiteUtils.ExecuteInsert("INSERT INTO Antenna (ID) VALUES ('A');", db));
                Assert.Equal(2, SQLiteUtils.ExecuteInsert("INSERT INTO Antenna (ID) VALUES ('B');", db));
                // A failing statement gives -1 instead of throwing.
                Assert.Equal(-1, SQLiteUtils.ExecuteInsert("INSERT INTO Unknown (ID) VALUES ('C');", db));
                // After the failure the connection is back in autocommit, so no transaction is
                // left open.
                Assert.True(db.AutoCommit);
                // An UPDATE that touches no rows also gives -1.
                Assert.Equal(-1, SQLiteUtils.ExecuteInsert("UPDATE Antenna SET Type = 'x' WHERE ID = 'none';", db));
            }
        }

        [Fact]
        public void LoadJournal_ReadsRecordsAndSkipsDeleted()
        {
            using (SQLiteConnection db = OpenNewJob())
            {
                // The asserts below tie ActionClass 200 and ActionType 110 to the enum members GPS
                // and FreeStation.
                Execute(db, "INSERT INTO Journal (ActionClass, ActionType, ActionDescr, UTCDate, UTCTime, ParamF1) " +
                            "VALUES (200, 110, 'free station', '2020-03-05', '14:07:09', NULL);");
                Execute(db, "INSERT INTO Journal (ActionClass, Deleted, UTCDate, UTCTime) VALUES (100, 1, '', '');");

                // Passing false keeps the deleted row, so both records come back.
                Assert.Equal(2, Table_Journal.LoadJournal(false, db).Count);
                Table_Journal.ContentValues record = Assert.Single(Table_Journal.LoadJournal(true, db));
                Assert.Equal(Table_Journal.Sql_Journal_ActionClass.GPS, record.ActionClass);
                Assert.Equal(Table_Journal.Sql_Journal_ActionType.FreeStation, record.ActionType);
                Assert.Equal("free station", record.ActionDescr);
                // The NULL ParamF1 reads as NaN, while columns the insert leaves out come back as
                // 0.0 and -1.
                Assert.True(double.IsNaN(record.ParamF1));
                Assert.Equal(0.0, record.ParamF2);
                Assert.Equal(-1, record.ParamL1);
            }
        }

        [Fact]
        public void LoadAllValues_ReadsEntitiesAndSkipsDeletedByDefault()
        {
            using (SQLiteConnection db = OpenNewJob())
            {
                // The stored 1 for Closed reads back as true.
                Execute(db, "INSERT INTO CADEntities (EntType, Name, ColorID, Closed) VALUES (2, 'parcel', 42, 1);");
                Execute(db, "INSERT INTO CADEntities (EntType, Name, Deleted) VALUES (1, 'gone', 1);");

                Table_CADEntities.ContentValues entity = Assert.Single(Table_CADEntities.LoadAllValues(db));
                Assert.Equal("parcel", entity.Name);
                Assert.Equal(42, entity.ColorID);
                Assert.True(entity.Closed);
                // Passing false includes the deleted entity.
                Assert.Equal(2, Table_CADEntities.LoadAllValues(db, false).Count);

                // A value that fails to read must not leave the table locked.
                Execute(db, "INSERT INTO CADEntities (EntType) VALUES ('bad');");
                Assert.Throws<InvalidCastException>(() => Table_CADEntities.LoadAllValues(db));
                // SQLite refuses to drop a table while a reader on it is still open, so this
                // statement succeeding shows the failed load closed its reader.
                Execute(db, "DROP TABLE CADEntities;");
            }
        }

        [Fact]
        public void LoadAllCADVerticesForEntity_ReadsOnlyThatEntity()
        {
            using (SQLiteConnection db = OpenNewJob())
            {
                Execute(db, "INSERT INTO CADEntityVertices (ParentEntID, Northing, Easting, Elevation) VALUES (1, 100.5, 200.25, 3.75);");
                Execute(db, "INSERT INTO CADEntityVertices (ParentEntID, Deleted) VALUES (1, 1);");
                Execute(db, "INSERT INTO CADEntityVertices (ParentEntID) VALUES (2);");
                Table_CADEntityVertices vertices = new Table_CADEntityVertices();

                // Only rows with ParentEntID 1 are read. With false, the deleted row is counted
                // and the row of entity 2 is not.
                Assert.Equal(2, vertices.LoadAllCADVerticesForEntity(false, 1, db).Count);
                Table_CADEntityVertices.ContentValues vertex = Assert.Single(vertices.LoadAllCADVerticesForEntity(true, 1, db));
                Assert.Equal(100.5, vertex.Northing);
                Assert.Equal(200.25, vertex.Easting);
                Assert.Equal(3.75, vertex.Elevation);
                // A weight the insert left unset reads as 1.0.
                Assert.Equal(1.0, vertex.dvLSWeight);
            }
        }

        [Fact]
        public void LoadValuesFromDB_GivesOffsetsOrZeroDefaults()
        {
            using (SQLiteConnection db = OpenNewJob())
            {
                // For these values the offsets are H plus HL1 (1.5 + 0.1 = 1.6), H plus HL2 (1.5 +
                // 0.3 = 1.8), and the average of those two (1.7). They are compared to 9 decimals
                // because the float sums are not exact.
                Execute(db, "INSERT INTO Antenna (ID, Type, H, R, HL1, HL2) VALUES ('ANT1', 'rover', 1.5, 0.08, 0.1, 0.3);");

                Table_Antenna.ContentValues antenna = Table_Antenna.LoadValuesFromDB(db, "ANT1");
                Assert.Equal("rover", antenna.Type);
                Assert.Equal(1.6, antenna.CalcOfsL1(), 9);
                Assert.Equal(1.8, antenna.CalcOfsL2(), 9);
                Assert.Equal(1.7, antenna.CalcAvgOfs(), 9);

                // An ID with no row gives empty and zero values rather than null or an exception.
                Table_Antenna.ContentValues unknown = Table_Antenna.LoadValuesFromDB(db, "NONE");
                Assert.Equal("", unknown.ID);
                Assert.Equal(0.0, unknown.H);
                Assert.Equal(0.0, unknown.CalcAvgOfs());
            }
        }
    }
}
