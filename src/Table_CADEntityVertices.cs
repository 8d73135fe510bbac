/*
 * Holds the CADEntityVertices table schema and maps its rows to ContentValues. Each row is a
 * vertex tied to a CADEntities row by ParentEntID. An instance caches column ordinals.
 * LoadAllCADVerticesForEntity queries one parent's vertices, refreshes the ordinals from that
 * reader, and reads each row with GetValuesFromDB. The query has no ORDER BY, so rows are not
 * sorted by Ordering.
 */
using System.Collections.Generic;
using System.Data.SQLite;

namespace CubeADriver
{
    public class Table_CADEntityVertices
    {
        public const string tableName = "CADEntityVertices";
        /// <summary>
        /// ParentEntID and PointID default to -1 and dvLSWeight to 1; every column is NOT NULL,
        /// which the typed getters in GetValuesFromDB rely on.
        /// </summary>
        public static string TableCreateSQL = "CREATE TABLE CADEntityVertices ( " +
                                                              "ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE," +
                                                              "ParentEntID INTEGER NOT NULL DEFAULT(-1)," +
                                                              "PointID INTEGER NOT NULL DEFAULT(-1)," +
                                                              "VtxType INTEGER NOT NULL DEFAULT 0," +
                                                              "Northing DOUBLE NOT NULL DEFAULT 0, " +
                                                              "Easting DOUBLE NOT NULL DEFAULT 0, " +
                                                              "Elevation DOUBLE NOT NULL DEFAULT 0," +
                                                              "Ordering INTEGER NOT NULL DEFAULT 0, " +
                                                              "SymbolID INTEGER NOT NULL DEFAULT 0," +
                                                              "Deleted BOOL NOT NULL DEFAULT 0, " +
                                                              "dvNorthing DOUBLE NOT NULL DEFAULT 0," +
                                                              "dvEasting DOUBLE NOT NULL DEFAULT 0, " +
                                                              "dvElevation DOUBLE NOT NULL DEFAULT 0," +
                                                              "dvFlags INTEGER NOT NULL DEFAULT 0, " +
                                                              "dvLSWeight DOUBLE NOT NULL DEFAULT 1"+
                                                               " );";

        /// <summary>
        /// ParentEntID is an int, while the CADEntities ID it refers to is read as a long.
        /// </summary>
        public struct ContentValues
        {
            public long ID;
            public int ParentEntID;
            public int PointID;
            public int VtxType;
            public double Northing;
            public double Easting;
            public double Elevation;
            public int Ordering;
            public int SymbolID;
            public bool Deleted;
            public double dvNorthing;
            public double dvEasting;
            public double dvElevation;
            public int dvFlags;
            public double dvLSWeight;
        }

        public const string fieldsListNoID = "ParentEntID, PointID, VtxType, Northing, Easting, Elevation, Ordering, SymbolID, Deleted, dvNorthing, dvEasting, dvElevation, dvFlags, dvLSWeight";        
        public const string fieldsList = "ID, ParentEntID, PointID, VtxType, Northing, Easting, Elevation, Ordering, SymbolID, Deleted, dvNorthing, dvEasting, dvElevation, dvFlags, dvLSWeight";

        public int iID = -1;
        public int iParentEntID = -1;
        public int iPointID = -1;
        public int iVtxType = -1;
        public int iNorthing = -1;
        public int iEasting = -1;
        public int iElevation = -1;
        public int iOrdering = -1;
        public int iSymbolID = -1;
        public int iDeleted = -1;
        public int idvNorthing = -1;
        public int idvEasting = -1;
        public int idvElevation = -1;
        public int idvFlags = -1;
        public int idvLSWeight = -1;

        /// <summary>
        /// Leaves every ordinal at -1, so GetValuesFromDB fails until InitFieldIndicesFromQuery or
        /// LoadAllCADVerticesForEntity sets them.
        /// </summary>
        public Table_CADEntityVertices()
        {
        }

        public Table_CADEntityVertices(SQLiteDataReader c)
        {
            InitFieldIndicesFromQuery(c);
        }

        public void InitFieldIndicesFromQuery(SQLiteDataReader c)
        {
            iID = c.GetOrdinal("ID");
            iParentEntID = c.GetOrdinal("ParentEntID");
            iPointID = c.GetOrdinal("PointID");
            iVtxType = c.GetOrdinal("VtxType");
            iNorthing = c.GetOrdinal("Northing");
            iEasting = c.GetOrdinal("Easting");
            iElevation = c.GetOrdinal("Elevation");
            iOrdering = c.GetOrdinal("Ordering");
            iSymbolID = c.GetOrdinal("SymbolID");
            iDeleted = c.GetOrdinal("Deleted");
            idvNorthing = c.GetOrdinal("dvNorthing");
            idvEasting = c.GetOrdinal("dvEasting");
            idvElevation = c.GetOrdinal("dvElevation");
            idvFlags = c.GetOrdinal("dvFlags");
            idvLSWeight = c.GetOrdinal("dvLSWeight");
        }

        /// <summary>
        /// Uses typed getters with no null handling; Deleted becomes true for any nonzero value.
        /// </summary>
        public ContentValues GetValuesFromDB(SQLiteDataReader r)
        {
            ContentValues cv;
            cv.ID = r.GetInt64(iID);
            cv.ParentEntID = r.GetInt32(iParentEntID);
            cv.PointID = r.GetInt32(iPointID);
            cv.VtxType = r.GetInt32(iVtxType);
            cv.Northing = r.GetDouble(iNorthing);
            cv.Easting = r.GetDouble(iEasting);
            cv.Elevation = r.GetDouble(iElevation);
            cv.Ordering = r.GetInt32(iOrdering);
            cv.SymbolID = r.GetInt32(iSymbolID);
            cv.Deleted = (r.GetInt32(iDeleted) != 0);
            cv.dvNorthing = r.GetDouble(idvNorthing);
            cv.dvEasting = r.GetDouble(idvEasting);
            cv.dvElevation = r.GetDouble(idvElevation);
            cv.dvFlags = r.GetInt32(idvFlags);
            cv.dvLSWeight = r.GetDouble(idvLSWeight);
            return cv;
        }


        /// <summary>
        /// Builds the SQL by concatenating parentEntID, a number, into the text. Example:
        /// parentEntID 42 with excludeDeleted true gives WHERE (ParentEntID = 42 AND Deleted = 0).
        /// No rows gives an empty list; the capacity of 256 only preallocates.
        /// </summary>
        public List<ContentValues> LoadAllCADVerticesForEntity(bool excludeDeleted, long parentEntID, SQLiteConnection sqlDB)
        {
            string sqlQuery;
            List<ContentValues> vertices = new List<ContentValues>(256);
            if (!excludeDeleted) sqlQuery = "SELECT * FROM CADEntityVertices WHERE ParentEntID = " + parentEntID.ToString() + ";";
            else sqlQuery = "SELECT * FROM CADEntityVertices WHERE (ParentEntID = " + parentEntID.ToString() + " AND Deleted = 0);";
            SQLiteCommand cmd = sqlDB.CreateCommand();
            cmd.CommandText = sqlQuery;
            cmd.CommandType = System.Data.CommandType.Text;
            using (SQLiteDataReader r = cmd.ExecuteReader())
            {
                if (r != null)
                {
                    if (r.HasRows)
                    {
                        // Overwrites this instance's ordinals with those of the new reader, so a
                        // later GetValuesFromDB call uses this query's column layout.
                        InitFieldIndicesFromQuery(r);
                        while (r.Read())
                        {
                            vertices.Add(GetValuesFromDB(r));
                        }
                    }
                    r.Close();
                }
            }
            cmd.Dispose();
            return vertices;
        }


    }
}
