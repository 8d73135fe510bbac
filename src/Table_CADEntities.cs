/*
 * Holds the CADEntities table schema and maps its rows to ContentValues. The constructor resolves
 * each column's ordinal from an open reader, and GetValuesFromDB uses those ordinals to read the
 * reader's current row. LoadAllValues runs a full-table query through both, optionally dropping
 * rows flagged Deleted. The enums give meaning to EntType and EntMode. EntMode numbers repeat
 * across entity types, so a mode means something only together with its type.
 */
using System.Collections.Generic;
using System.Data.SQLite;

namespace CubeADriver
{
    public class Table_CADEntities
    {
        /// <summary>
        /// Matches the table name in TableCreateSQL and one of the names
        /// SQLiteUtils.CheckIfCADTablesExist looks for.
        /// </summary>
        public const string tableName = "CADEntities";
        /// <summary>
        /// Every column except Name is NOT NULL with a default, which is what lets GetValuesFromDB
        /// read them with typed getters. The ColorID default 7 is one of the values
        /// CubeAColors.fromCubeAtoPCcolor maps specially, to 0.
        /// </summary>
        public static string TableCreateSQL = "CREATE TABLE CADEntities ( " +
                                                            "ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE, " +
                                                            "EntType INTEGER NOT NULL DEFAULT 0, " +
                                                            "EntMode INTEGER NOT NULL DEFAULT 0, " +
                                                            "Name CHAR DEFAULT '', " +
                                                            "LayerID INTEGER NOT NULL DEFAULT 0, " +
                                                            "ColorID INTEGER NOT NULL DEFAULT 7, " +
                                                            "LineTypeID INTEGER NOT NULL DEFAULT 0, " +
                                                            "PtSymbolID INTEGER NOT NULL DEFAULT 0, " +
                                                            "Closed BOOL NOT NULL DEFAULT 0, " +
                                                            "Deleted BOOL NOT NULL DEFAULT 0, " +
                                                            "ParamS1 CHAR NOT NULL DEFAULT '', " +
                                                            "ParamS2 CHAR NOT NULL DEFAULT '', " +
                                                            "ParamS3 CHAR NOT NULL DEFAULT '', " +
                                                            "ParamS4 CHAR NOT NULL DEFAULT '', " +
                                                            "ParamF1 DOUBLE NOT NULL DEFAULT 0, " +
                                                            "ParamF2 DOUBLE NOT NULL DEFAULT 0, " +
                                                            "ParamF3 DOUBLE NOT NULL DEFAULT 0, " +
                                                            "ParamF4 DOUBLE NOT NULL DEFAULT 0" +
                                                            "  );";

        /// <summary>
        /// ID is a long to hold the 64-bit row ID; Closed and Deleted are stored as integers and
        /// become true when nonzero.
        /// </summary>
        public struct ContentValues
        {
            public long ID;
            public int EntType;
            public int EntMode;
            public string Name;
            public int LayerID;
            public int ColorID;
            public int LineTypeID;
            public int PtSymbolID;
            public bool Closed;
            public bool Deleted;
            public string ParamS1;
            public string ParamS2;
            public string ParamS3;
            public string ParamS4;
            public double ParamF1;
            public double ParamF2;
            public double ParamF3;
            public double ParamF4;
        }

        /// <summary>
        /// Both lists follow the field order of ContentValues; the NoID form leaves out the
        /// autoincrement key.
        /// </summary>
        public const string fieldsListNoID = "EntType, EntMode, Name, LayerID, ColorID, LineTypeID, PtSymbolID, Closed, Deleted, ParamS1, ParamS2, ParamS3, ParamS4, ParamF1, ParamF2, ParamF3, ParamF4";
        public const string fieldsList = "ID, EntType, EntMode, Name, LayerID, ColorID, LineTypeID, PtSymbolID, Closed, Deleted, ParamS1, ParamS2, ParamS3, ParamS4, ParamF1, ParamF2, ParamF3, ParamF4";

        public int iID = -1;
        public int iEntType = -1;
        public int iEntMode = -1;
        public int iName = -1;
        public int iLayerID = -1;
        public int iColorID = -1;
        public int iLineTypeID = -1;
        public int iPtSymbolID = -1;
        public int iClosed = -1;
        public int iDeleted = -1;
        public int iParamS1 = -1;
        public int iParamS2 = -1;
        public int iParamS3 = -1;
        public int iParamS4 = -1;
        public int iParamF1 = -1;
        public int iParamF2 = -1;
        public int iParamF3 = -1;
        public int iParamF4 = -1;

        /// <summary>
        /// The only constructor, so an instance needs a reader; GetOrdinal throws if the query did
        /// not return one of these columns, for example when it selects a subset of them.
        /// </summary>
        public Table_CADEntities(SQLiteDataReader c)
        {
            iID = c.GetOrdinal("ID");
            iEntType = c.GetOrdinal("EntType");
            iEntMode = c.GetOrdinal("EntMode");
            iName = c.GetOrdinal("Name");
            iLayerID = c.GetOrdinal("LayerID");
            iColorID = c.GetOrdinal("ColorID");
            iLineTypeID = c.GetOrdinal("LineTypeID");
            iPtSymbolID = c.GetOrdinal("PtSymbolID");
            iClosed = c.GetOrdinal("Closed");
            iDeleted = c.GetOrdinal("Deleted");
            iParamS1 = c.GetOrdinal("ParamS1");
            iParamS2 = c.GetOrdinal("ParamS2");
            iParamS3 = c.GetOrdinal("ParamS3");
            iParamS4 = c.GetOrdinal("ParamS4");
            iParamF1 = c.GetOrdinal("ParamF1");
            iParamF2 = c.GetOrdinal("ParamF2");
            iParamF3 = c.GetOrdinal("ParamF3");
            iParamF4 = c.GetOrdinal("ParamF4");
        }

        /// <summary>
        /// Reads with typed getters and no null checks, relying on the schema's NOT NULL defaults.
        /// Name is nullable in the schema, but GetValue().ToString() turns a null into an empty
        /// string.
        /// </summary>
        public ContentValues GetValuesFromDB(SQLiteDataReader r)
        {
            ContentValues cv;
            cv.ID = r.GetInt64(iID);
            cv.EntType = r.GetInt32(iEntType);
            cv.EntMode = r.GetInt32(iEntMode);
            cv.Name = r.GetValue(iName).ToString();
            cv.LayerID = r.GetInt32(iLayerID);
            cv.ColorID = r.GetInt32(iColorID);
            cv.LineTypeID = r.GetInt32(iLineTypeID);
            cv.PtSymbolID = r.GetInt32(iPtSymbolID);
            cv.Closed = (r.GetInt32(iClosed) != 0);
            cv.Deleted = (r.GetInt32(iDeleted) != 0);
            cv.ParamS1 = r.GetValue(iParamS1).ToString();
            cv.ParamS2 = r.GetValue(iParamS2).ToString();
            cv.ParamS3 = r.GetValue(iParamS3).ToString();
            cv.ParamS4 = r.GetValue(iParamS4).ToString();
            cv.ParamF1 = r.GetDouble(iParamF1);
            cv.ParamF2 = r.GetDouble(iParamF2);
            cv.ParamF3 = r.GetDouble(iParamF3);
            cv.ParamF4 = r.GetDouble(iParamF4);
            return cv;
        }

        /// <summary>
        /// etFirstValid and etLastValid share values with etPoint and etImage, so a check from
        /// etFirstValid to etLastValid accepts 1 to 5.
        /// </summary>
        public enum EntityTypes
        {
            etInvalid = -1,
            etReserved = 0,
            etFirstValid = 1,
            etPoint = 1,
            etPolyline = 2,
            etCircle = 3,
            etArcOfCircle = 4,
            etImage = 5,
            etLastValid = 5,
        }

        /// <summary>
        /// Several members share the value 0, which C# allows. As a result, converting a mode to
        /// text or comparing it to a member cannot tell, for example, em_point_Normal from
        /// em_circle_2p; the entity type decides which is meant.
        /// </summary>
        public enum EntityModes
        {
            emInvalid = -1,
            em_point_Normal = 0,
            em_polyline_Normal = 0,
            em_polyline_Parcel = 1,
            em_polyline_Square_2p = 2,
            em_polyline_Rectangle_sideplus3rd = 3,
            em_polyline_Rectangle_centerplusmidpoints = 4,
            em_arc_3p = 0,
            em_circle_2p = 0,
            em_circle_3p = 1,
            em_image_normal = 0
        }


        /// <summary>
        /// Returns an empty list when the table has no rows. Deleted rows are filtered here in C#,
        /// not in the SQL. The using blocks dispose the reader and command even when an exception
        /// escapes; nothing is caught.
        /// </summary>
        public static List<ContentValues> LoadAllValues(SQLiteConnection sqlDB, bool skipDeleted = true )
        {
            List<ContentValues> lcv = new List<ContentValues>();
            using (SQLiteCommand cmd = sqlDB.CreateCommand())
            {
                cmd.CommandText = "Select * FROM CADEntities;";
                using (SQLiteDataReader r = cmd.ExecuteReader())
                {
                    if (r.HasRows)
                    {
                        // Ordinals are resolved once per query and reused for every row.
                        Table_CADEntities fieldIndices = new Table_CADEntities(r);
                        while (r.Read())
                        {
                            ContentValues cv = fieldIndices.GetValuesFromDB(r);
                            if (!skipDeleted || !cv.Deleted) lcv.Add(cv);                    
                        }
                    }
                }
            }
            return lcv;
        }

    }
}
