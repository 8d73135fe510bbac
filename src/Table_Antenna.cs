/*
 * Reads rows of the Antenna table into ContentValues. An instance stores column ordinals resolved
 * from a reader, GetValuesFromDB reads the current row through them, and LoadValuesFromDB combines
 * both in a lookup by ID. A missing row or any error yields defaults with an empty ID rather than
 * the requested one.
 */
using System;
using System.Data.SQLite;

namespace CubeADriver
{
    public class Table_Antenna
    {
        public static string TableCreateSQL = "CREATE TABLE Antenna (ID CHAR NOT NULL,Type CHAR,H DOUBLE,R DOUBLE,HL1 DOUBLE,HL2 DOUBLE);";
        /// <summary>
        /// These ordinals stay -1 until InitFieldIndicesFromQuery runs; GetOrdinal throws if the
        /// reader lacks a column.
        /// </summary>
        public int iID = -1;
        public int iType = -1;
        public int iH = -1;
        public int iR = -1;
        public int iHL1 = -1;
        public int iHL2 = -1;
        public Table_Antenna()
        {
        }

        public Table_Antenna(SQLiteDataReader c)
        {
            InitFieldIndicesFromQuery(c);
        }

        public void InitFieldIndicesFromQuery(SQLiteDataReader c)
        {
            iID = c.GetOrdinal("ID");
            iType = c.GetOrdinal("Type");
            iH = c.GetOrdinal("H");
            iR = c.GetOrdinal("R");
            iHL1 = c.GetOrdinal("HL1");
            iHL2 = c.GetOrdinal("HL2");
        }

        public struct ContentValues
        {
            public string ID;
            public string Type;
            public double H;
            public double R;
            public double HL1;
            public double HL2;
            public static void LoadDefaults(string id, out ContentValues cv)
            {
                cv.ID = id;
                cv.Type = "";
                cv.H = 0.0;
                cv.R = 0.0;
                cv.HL1 = 0.0;
                cv.HL2 = 0.0;
            }
            /// <summary>
            /// Example: H 1.5, HL1 0.1 and HL2 0.3 give L1 1.6, L2 1.8 and an average of 1.5 + 0.2
            /// = 1.7.
            /// </summary>
            public double CalcOfsL1() { return H + HL1; }
            public double CalcOfsL2() { return H + HL2; }
            public double CalcAvgOfs() { return (H + (0.5 * (HL1 + HL2))); }
        }

        /// <summary>
        /// Text columns go through GetValue().ToString(), so null becomes an empty string; doubles
        /// use SafeGetDouble, so a null or invalid value becomes 0.
        /// </summary>
        public ContentValues GetValuesFromDB(SQLiteDataReader r)
        {
            ContentValues cv;
            cv.ID = r.GetValue(iID).ToString();
            cv.Type = r.GetValue(iType).ToString();
            cv.H = SQLiteUtils.SafeGetDouble(r, iH);
            cv.R = SQLiteUtils.SafeGetDouble(r, iR);
            cv.HL1 = SQLiteUtils.SafeGetDouble(r, iHL1);
            cv.HL2 = SQLiteUtils.SafeGetDouble(r, iHL2);
            return cv;
        }



        public static ContentValues LoadValuesFromDB(SQLiteConnection db, string id)
        {
            ContentValues cv;
            ContentValues.LoadDefaults("", out cv);
            try
            {
                SQLiteCommand cmd = db.CreateCommand();
                cmd.CommandText = "Select * FROM Antenna WHERE ID = @id LIMIT 1;";
                // A null id is sent as an empty string.
                cmd.Parameters.AddWithValue("@id", id ?? "");
                SQLiteDataReader r = cmd.ExecuteReader();
                if (r.HasRows)
                {
                    r.Read();
                    // Ordinals are resolved from this reader just before its single row is read.
                    cv = new Table_Antenna(r).GetValuesFromDB(r);
                }                
                r.Close();
                cmd.Dispose();

            }
            catch (Exception)
            {
                ContentValues.LoadDefaults("", out cv);
            }
            return cv;
        }


    }
}
