/*
 * Pins down the conversion helpers: the colour mapping, reading and writing date and time text,
 * and the reader getters that fall back to defaults. Unparseable or NULL dates and times come back
 * as the current local time rather than throwing, and AssertNearNow checks them within a
 * tolerance.
 */
using System;
using System.Data.SQLite;
using CubeADriver;
using Xunit;

namespace CubeADriver.Tests
{
    public class ConversionTests
    {
        private static void AssertNearNow(DateTime value)
        {
            // The fallback time is taken inside the call under test, so the check allows 5 seconds
            // of drift. On failure it shows the value in round-trip form.
            Assert.True(Math.Abs((value - DateTime.Now).TotalSeconds) < 5, value.ToString("o"));
        }

        [Fact]
        public void FromCubeAtoPCcolor_MapsSpecialAndOutOfRangeColors()
        {
            // The mapping has three special results: 256 gives -1, 7 gives 0, and values outside
            // the range give 1. Any other value, such as 42, passes through unchanged.
            Assert.Equal(-1, CubeAColors.fromCubeAtoPCcolor(256));
            Assert.Equal(0, CubeAColors.fromCubeAtoPCcolor(7));
            Assert.Equal(1, CubeAColors.fromCubeAtoPCcolor(300));
            Assert.Equal(1, CubeAColors.fromCubeAtoPCcolor(-5));
            Assert.Equal(42, CubeAColors.fromCubeAtoPCcolor(42));
        }

        [Fact]
        public void DateAndTimeText_ReadAndWritten()
        {
            Assert.Equal(new DateTime(2020, 3, 5, 14, 7, 9), SQLiteUtils.SQLiteStringToDateTime("2020-03-05 14:07:09"));
            // Parsing is lenient, so a one-digit month such as "2021-1-02" is accepted.
            Assert.Equal(new DateTime(2021, 1, 2), SQLiteUtils.SQLiteStringToDateTime("2021-1-02"));
            // SQLiteStringToDate drops the time part and accepts fields padded with spaces.
            Assert.Equal(new DateTime(2020, 3, 5), SQLiteUtils.SQLiteStringToDate("2020-03-05 14:07:09"));
            Assert.Equal(new DateTime(2020, 3, 5), SQLiteUtils.SQLiteStringToDate("2020- 3- 5"));
            // The fraction ".25" becomes 250 milliseconds. Only TimeOfDay is compared, because the
            // test does not fix the date part of the result.
            Assert.Equal(new TimeSpan(0, 9, 5, 3, 250), SQLiteUtils.SQLiteStringToTime("09:05:03.25").TimeOfDay);
            Assert.Equal(new TimeSpan(9, 5, 3), SQLiteUtils.SQLiteStringToTime("09:05:03").TimeOfDay);
            Assert.Equal("2020-03-05 14:07:09", SQLiteUtils.DateTimeToSQLiteString(new DateTime(2020, 3, 5, 14, 7, 9)));
            Assert.Equal("14:07:09", SQLiteUtils.TimeToSQLiteString(new DateTime(2020, 3, 5, 14, 7, 9)));
            // Invalid text yields the current time instead of an exception.
            AssertNearNow(SQLiteUtils.SQLiteStringToDateTime("not a date"));
            AssertNearNow(SQLiteUtils.SQLiteStringToTime("not a time"));
        }

        [Fact]
        public void SafeGetters_ReadFieldsOfAnOpenReader()
        {
            using (SQLiteConnection db = new SQLiteConnection("Data Source=:memory:"))
            {
                db.Open();
                SQLiteCommand cmd = db.CreateCommand();
                // The five columns are: NULL, plain text, date-time text, time text and date text.
                cmd.CommandText = "SELECT NULL, 'text', '2020-03-05 14:07:09', '09:05:03', '2020-03-05';";
                using (SQLiteDataReader r = cmd.ExecuteReader())
                {
                    Assert.True(r.Read());
                    // The given default is returned both for NULL and for text that is not a
                    // number.
                    Assert.Equal(-2.5, SQLiteUtils.SafeGetDouble(r, 0, -2.5));
                    Assert.Equal(-2.5, SQLiteUtils.SafeGetDouble(r, 1, -2.5));
                    Assert.Equal(new DateTime(2020, 3, 5, 14, 7, 9), SQLiteUtils.SafeGetDateTime(r, 2));
                    Assert.Equal(new DateTime(2020, 3, 5), SQLiteUtils.SafeGetDate(r, 4));
                    Assert.Equal(new TimeSpan(9, 5, 3), SQLiteUtils.SafeGetTime(r, 3).TimeOfDay);
                    // Every date and time getter maps NULL to the current time.
                    AssertNearNow(SQLiteUtils.SafeGetDateTime(r, 0));
                    AssertNearNow(SQLiteUtils.SafeGetDate(r, 0));
                    AssertNearNow(SQLiteUtils.SafeGetTime(r, 0));
                }
            }
        }
    }
}
