/*
 * Prints one account's planned classes between two dates. It loads and prints the system and
 * overtime parameters, then reads the class and holiday tables once, and has LineAttend build one
 * class symbol per day. For each day it reloads a single kClass and, when the symbol exists,
 * appends the time points, end time, centre times, totals and sign count. Returns 1 on a wrong
 * argument count and 0 otherwise.
 */
using System;
using System.Data;
using System.Reflection;
namespace csTable
{
    //啟動: 載入參數, 個人排班, 列出每日班別時間
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: csTable <account> <start yyyy-MM-dd> <end yyyy-MM-dd>");
                return 1;
            }
            SystemParameter sp = new SystemParameter();
            sp.LoadData();
            PrintParameters(sp);
            OverTimeParameter op = new OverTimeParameter();
            op.LoadData();
            PrintParameters(op);

            ADODAL.ADOFactory ado = new ADODAL.ADOFactory();
            DataTable dtClass = ado.GetDataSet("Select * from kClass").Tables[0];
            DataTable dtHoliday = ado.GetDataSet("Select * from kHoliday").Tables[0];
            // The default class is the first row flagged IsDefaultClass; with none, the fallback
            // symbol × is passed on.
            DataRow[] rows = dtClass.Select("IsDefaultClass = true");
            string DefaultClass = rows.Length > 0 ? rows[0]["Symbolic"].ToString() : "×";
            System.DateTime StartDate = Convert.ToDateTime(args[1]);
            System.DateTime EndDate = Convert.ToDateTime(args[2]);

            LineAttend la = new LineAttend();
            la.LoadData(args[0], StartDate, EndDate, dtHoliday, dtClass, DefaultClass, sp.WeekClass);
            kClass kc = new kClass();
            // Entry i is printed as StartDate plus i days, so ArrayClass is read as starting at
            // StartDate; the tests expect 14 entries for 1 to 14 January.
            for (int i = 0; i < la.ArrayClass.Length; i++)
            {
                System.DateTime day = StartDate.AddDays(i);
                kc.LoadData(la.ArrayClass[i], day, sp.LaterAbsent, dtClass);
                string line = day.ToString("yyyy-MM-dd ddd") + " " + la.ArrayClass[i];
                if (kc.Exist)
                {
                    foreach (System.DateTime t in kc.PointTime)
                    {
                        line += " | " + t.ToString("yyyy-MM-dd HH:mm");
                    }
                    line += " | End " + kc.EndTime + " | Center " + kc.CenterTime1 + " / " + kc.CenterTime2;
                    line += " | TotalDay " + kc.TotalDay + " | TotalTime " + kc.TotalTime + " | SignTimes " + kc.SignTimes;
                }
                Console.WriteLine(line);
            }
            return 0;
        }

        //列出參數: 名稱=值
        static void PrintParameters(object parameters)
        {
            // Reflection picks up every public property, so a new parameter shows in the output
            // with no change here.
            string line = parameters.GetType().Name + ":";
            foreach (PropertyInfo p in parameters.GetType().GetProperties())
            {
                line += " " + p.Name + "=" + p.GetValue(parameters);
            }
            Console.WriteLine(line);
        }
    }
}
