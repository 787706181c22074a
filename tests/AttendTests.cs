/*
 * Integration tests against the live database named by ADODAL_CONNECTION. The constructor runs
 * before every test: it empties kClass, kLineAttend and kHoliday and seeds three classes, which
 * are the two-period A (last column true only for it), the night class N and Q'1. Each test then
 * loads parameter, class or schedule objects and asserts on their properties.
 */
using System;
using System.Data;
using System.Reflection;
using Npgsql;
using Xunit;
namespace csTable.Tests
{
    //考勤資料類別測試: 共用資料表, 同一類別內依序執行
    public class AttendTests
    {
        public AttendTests()
        {
            Exec("delete from kClass; delete from kLineAttend; delete from kHoliday");
            Exec("insert into kClass values ($1, 'Day', '08:00', '12:00', 30, 0.5, '13:00', '17:00', 30, 0.5, true)", "A");
            Exec("insert into kClass values ($1, 'Night', '22:00', '06:00', 60, 1, '×', '×', 0, 0, false)", "N");
            Exec("insert into kClass values ($1, 'Quote', '09:00', '18:00', 60, 1, '×', '×', 0, 0, false)", "Q'1");
        }

        /// <summary>
        /// Values bind in order to the positional placeholders $1, $2 and so on, and each call
        /// opens its own connection.
        /// </summary>
        private static void Exec(string strSql, params object[] values)
        {
            using (NpgsqlConnection cn = new NpgsqlConnection(ADODAL.ADOFactory.ConnectionString))
            {
                cn.Open();
                using (NpgsqlCommand cmd = new NpgsqlCommand(strSql, cn))
                {
                    foreach (object value in values)
                    {
                        cmd.Parameters.Add(new NpgsqlParameter { Value = value });
                    }
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Reads a whole table through the program's own GetDataSet, so tests see the data as the
        /// program does.
        /// </summary>
        private static DataTable Table(string name)
        {
            return new ADODAL.ADOFactory().GetDataSet("Select * from " + name).Tables[0];
        }

        //兩次載入的每個屬性相同
        private static void AssertSameProperties(object first, object second)
        {
            // Any public property whose value differs between the two loads fails the test.
            foreach (PropertyInfo p in first.GetType().GetProperties())
            {
                Assert.Equal(p.GetValue(first), p.GetValue(second));
            }
        }

        [Fact]
        public void OverTimeParameter_FirstLoadStoresTheDefaultRowThatASecondLoadReadsTheSame()
        {
            // Emptying the table makes the first load start with no row; the single-row assert
            // checks that the second load added none.
            Exec("delete from kOvertimeParameter");
            OverTimeParameter first = new OverTimeParameter();
            first.LoadData();
            OverTimeParameter second = new OverTimeParameter();
            second.LoadData();

            Assert.Equal(1, Table("kOvertimeParameter").Rows.Count);
            Assert.True(first.AutoExtend);
            Assert.False(first.AutoHoliday);
            Assert.Equal(240, first.SpanMinutes2);
            AssertSameProperties(first, second);
        }

        [Fact]
        public void SystemParameter_FirstLoadStoresTheDefaultRowAndALaterLoadReadsTheStoredRow()
        {
            Exec("delete from kSystemParameter");
            SystemParameter first = new SystemParameter();
            first.LoadData();
            // Changing the stored row between loads checks that the second object reads 90 and
            // AAAAAAA, not the defaults 120 and empty.
            Exec("update kSystemParameter set WeekClass = $1, LaterAbsent = $2", "AAAAAAA", 90);
            SystemParameter second = new SystemParameter();
            second.LoadData();

            Assert.Equal(1, Table("kSystemParameter").Rows.Count);
            Assert.Equal(120, first.LaterAbsent);
            Assert.Equal("", first.WeekClass);
            Assert.Equal(90, second.LaterAbsent);
            Assert.Equal("AAAAAAA", second.WeekClass);
            Assert.Equal(first.CheckOutDay, second.CheckOutDay);
        }

        [Fact]
        public void kClass_WorksOutTwoPeriodsThenAClassOverMidnightFromEmptyTimePoints()
        {
            DataTable dtClass = Table("kClass");
            kClass kc = new kClass();
            // Expected TotalTime is 540 − 60: 08:00 to 17:00 spans 540 minutes, and the
            // 12:00–13:00 break is 60.
            kc.LoadData("A", new DateTime(2024, 1, 4), 120, dtClass);

            Assert.True(kc.Exist);
            Assert.Equal(new DateTime(2024, 1, 4, 13, 0, 0), kc.PointTime[2]);
            Assert.Equal(new DateTime(2024, 1, 4, 17, 0, 0), kc.PointTime[3]);
            Assert.Equal("2024-01-04 17:00", kc.EndTime);
            Assert.Equal("2024-01-04 10:00", kc.CenterTime1);
            Assert.Equal("2024-01-04 15:00", kc.CenterTime2);
            Assert.Equal(1.0M, kc.TotalDay);
            Assert.Equal(540 - 60, kc.TotalTime);
            Assert.Equal(4, kc.SignTimes);

            // Reusing the instance checks that the second-period points reset to default DateTime
            // and CenterTime2 to empty. The 06:00 end lands on 3 January, and 22:00 to 06:00 is
            // 480 minutes.
            kc.LoadData("N", new DateTime(2024, 1, 2), 120, dtClass);
            Assert.Equal(new DateTime(2024, 1, 2, 22, 0, 0), kc.PointTime[0]);
            Assert.Equal(new DateTime(2024, 1, 3, 6, 0, 0), kc.PointTime[1]);
            Assert.Equal(default(DateTime), kc.PointTime[2]);
            Assert.Equal(default(DateTime), kc.PointTime[3]);
            Assert.Equal("2024-01-03 06:00", kc.EndTime);
            Assert.Equal("", kc.CenterTime2);
            Assert.Equal(480 - 60, kc.TotalTime);
            Assert.Equal(2, kc.SignTimes);
        }

        [Fact]
        public void kClass_FindsASymbolWithAQuoteAndMarksAnUnknownOne()
        {
            DataTable dtClass = Table("kClass");
            kClass kc = new kClass();
            // The apostrophe in Q'1 checks that the lookup still finds it; the unknown Z gives
            // Exist false and Symbolic ×.
            kc.LoadData("Q'1", new DateTime(2024, 1, 4), 120, dtClass);
            Assert.True(kc.Exist);
            Assert.Equal("Quote", kc.cName);

            kc.LoadData("Z", new DateTime(2024, 1, 4), 120, dtClass);
            Assert.False(kc.Exist);
            Assert.Equal("×", kc.Symbolic);
        }

        [Theory]
        [InlineData("0")]
        [InlineData("1")]
        public void LineAttend_PlansScheduledDaysWeekendsAndHolidays(string netDataBase)
        {
            // January 2024 starts on Monday. Account 1001's N, Q'1 and Saturday A show as
            // scheduled, while its unknown Z on the 3rd becomes ×. The row for 1002 on the 5th
            // leaves default A. The flag-1 holiday on the 1st and both Sundays give ×, and
            // Saturday the 13th, with a flag-0 holiday row, gets A.
            Exec("insert into kLineAttend values (1001, $1, 'N'), (1001, $2, 'Z'), (1001, $3, 'Q''1'), (1001, $4, 'A'), (1002, $5, 'N')",
                new DateTime(2024, 1, 2), new DateTime(2024, 1, 3), new DateTime(2024, 1, 4), new DateTime(2024, 1, 6), new DateTime(2024, 1, 5));
            Exec("insert into kHoliday values ($1, 1), ($2, 0)", new DateTime(2024, 1, 1), new DateTime(2024, 1, 13));
            // Both NET_DATABASE values must give the same array; finally clears it so later tests
            // run without it.
            Environment.SetEnvironmentVariable("NET_DATABASE", netDataBase);
            try
            {
                LineAttend la = new LineAttend();
                la.LoadData("1001", new DateTime(2024, 1, 1), new DateTime(2024, 1, 14), Table("kHoliday"), Table("kClass"), "A", "");
                Assert.Equal(new string[] { "×", "N", "×", "Q'1", "A", "A", "×", "A", "A", "A", "A", "A", "A", "×" }, la.ArrayClass);
            }
            finally
            {
                Environment.SetEnvironmentVariable("NET_DATABASE", null);
            }
        }

        [Fact]
        public void LineAttend_WeekClassSkipsHolidaysAndANonNumericAccountHasNoSchedule()
        {
            Exec("insert into kLineAttend values (1001, $1, 'N')", new DateTime(2024, 1, 2));
            Exec("insert into kHoliday values ($1, 1)", new DateTime(2024, 1, 1));
            LineAttend la = new LineAttend();
            // Read Sunday first, NAAAAA× gives N on Sunday the 7th and × on Saturday the 6th. The
            // scheduled N still wins on the 2nd, and holiday Monday the 1st keeps A.
            la.LoadData("1001", new DateTime(2024, 1, 1), new DateTime(2024, 1, 7), Table("kHoliday"), Table("kClass"), "A", "NAAAAA×");
            Assert.Equal(new string[] { "A", "N", "A", "A", "A", "×", "N" }, la.ArrayClass);

            // Account x1001 is not numeric, so no scheduled row applies: holiday 1st shows × and
            // the rest take default A.
            la.LoadData("x1001", new DateTime(2024, 1, 1), new DateTime(2024, 1, 3), Table("kHoliday"), Table("kClass"), "A", "");
            Assert.Equal(new string[] { "×", "A", "A" }, la.ArrayClass);
        }
    }
}
