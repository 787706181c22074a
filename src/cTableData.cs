/*
 * Loads attendance settings and shift definitions from database tables, and builds a shift
 * schedule for one account with one entry per day. OverTimeParameter and SystemParameter each read
 * the first row of their own parameter table. When that table is empty, they insert a default row
 * and set the same defaults in memory. kClass looks up one shift code in a caller-supplied class
 * table and turns its times into full date-time strings for a given day, moving later points past
 * midnight, then derives end time, total minutes and check points. LineAttend fills one shift code
 * per day over a date range from stored schedules, falling back to a weekly pattern, weekend rules
 * and a holiday table; '×' marks no shift throughout.
 */
using System;
using System.Data;
namespace csTable
{
    //加班參數
    class OverTimeParameter
    {
        private bool _AutoExtend;
        public bool AutoExtend { get { return _AutoExtend; } }
        //1.自動計算加班時間 0.取消
        private int _ExtendStart;
        public int ExtendStart { get { return _ExtendStart; } }
        //1.延長加班 30.超過30分鐘才開始計算加班時間
        private int _SpanMinutes1;
        public int SpanMinutes1 { get { return _SpanMinutes1; } }
        //1.連續加班 0.表示全部加班時間
        private int _MinMinutes;
        public int MinMinutes { get { return _MinMinutes; } }
        //1.加班享時數 20.表示要加班20分鐘以上才算加班
        private decimal _ToDays1;
        public decimal ToDays1 { get { return _ToDays1; } }
        //1.連續加班 0.享時數
        private bool _AutoHoliday;
        public bool AutoHoliday { get { return _AutoHoliday; } }
        //1.連續加班自動休假
        private int _SpanMinutes2;
        public int SpanMinutes2 { get { return _SpanMinutes2; } }
        //2.延長假日 240.表示工作日加班Xhr以上要加班一天
        private decimal _ToDays2;
        public decimal ToDays2 { get { return _ToDays2; } }
        //2.延長假日 0.5.享受半天加班時數
        private decimal _MaxDays;
        public decimal MaxDays { get { return _MaxDays; } }
        //最多達一天加班
        private int _LaterHours1;
        public int LaterHours1 { get { return _LaterHours1; } }
        //未滿X時遲到算做加班
        private int _LaterHours2;
        public int LaterHours2 { get { return _LaterHours2; } }
        //超過X時遲到算做加班


        public void LoadData()
        {
            ADODAL.ADOFactory ado = new ADODAL.ADOFactory();
            // Only the first row is read; any extra rows in the table are ignored.
            DataTable dt = ado.GetDataSet("Select * from kOvertimeParameter").Tables[0];
            // An empty table gets a default row, and the fields below receive the same values, so
            // the first call and later reads agree; Convert.ToBoolean reads the inserted -1 back
            // as true, matching _AutoExtend = true here.
            if (dt.Rows.Count == 0)
            {
                string strSql = "Insert into kOvertimeParameter(AutoExtend,ExtendStart,SpanMinutes1,ToDays1,MinMinutes,AutoHoliday,SpanMinutes2,ToDays2,MaxDays,LaterHours1,LaterHours2) ";
                strSql += " Values(-1,30,0,0,30,0,240,0.5,1,60,60)";
                ado.UpdateRecordset(strSql);

                _AutoExtend = true;
                _ExtendStart = 30;
                _SpanMinutes1 = 0;
                _ToDays1 = 0.0M;
                _MinMinutes = 30;
                _AutoHoliday = false;
                _SpanMinutes2 = 240;
                _ToDays2 = 0.5M;
                _MaxDays = 1.0M;
                _LaterHours1 = 60;
                _LaterHours2 = 60;
                dt.Dispose();
                // Returning early skips the column reads below, because Rows[0] does not exist on
                // the empty table.
                return;
            }
            // Convert.ToInt32, ToDecimal and ToBoolean throw on a DBNull column value, so every
            // column of the stored row must be filled.
            _AutoExtend = Convert.ToBoolean(dt.Rows[0]["AutoExtend"]);
            _ExtendStart = Convert.ToInt32(dt.Rows[0]["ExtendStart"]);
            _SpanMinutes1 = Convert.ToInt32(dt.Rows[0]["SpanMinutes1"]);
            _MinMinutes = Convert.ToInt32(dt.Rows[0]["MinMinutes"]);
            _ToDays1 = Convert.ToDecimal(dt.Rows[0]["ToDays1"]);
            _AutoHoliday = Convert.ToBoolean(dt.Rows[0]["AutoHoliday"]);
            _SpanMinutes2 = Convert.ToInt32(dt.Rows[0]["SpanMinutes2"]);
            _ToDays2 = Convert.ToDecimal(dt.Rows[0]["ToDays2"]);
            _MaxDays = Convert.ToDecimal(dt.Rows[0]["MaxDays"]);
            _LaterHours1 = Convert.ToInt32(dt.Rows[0]["LaterHours1"]);
            _LaterHours2 = Convert.ToInt32(dt.Rows[0]["LaterHours2"]);

            dt.Dispose();
        }
    }

    //考勤參數
    class SystemParameter
    {
        private int _OnDutyEarly;
        public int OnDutyEarly { get { return _OnDutyEarly; } }
        //可提前上班
        private int _OffDutyLater;
        public int OffDutyLater { get { return _OffDutyLater; } }
        //可延後下班;超過此值為加班
        private int _SignOffset;
        public int SignOffset { get { return _SignOffset; } }
        //刷卡誤差範圍;小於此時間為正常上下班
        private int _LaterAllow;
        public int LaterAllow { get { return _LaterAllow; } }
        //可遲到時間
        private int _LaterAbsent;
        public int LaterAbsent { get { return _LaterAbsent; } }
        //超遲誤差時間
        private int _EarlyAllow;
        public int EarlyAllow { get { return _EarlyAllow; } }
        //可早退時間
        private int _EarlyAbsent;
        public int EarlyAbsent { get { return _EarlyAbsent; } }
        //超早誤差時間
        private string _WeekClass;
        public string WeekClass { get { return _WeekClass; } }
        //系統預設週班別
        private int _CheckOutDay;
        public int CheckOutDay { get { return _CheckOutDay; } }


        public void LoadData()
        {
            ADODAL.ADOFactory ado = new ADODAL.ADOFactory();
            DataTable dt = ado.GetDataSet("Select * from kSystemParameter").Tables[0];
            // As in OverTimeParameter, an empty table is seeded with one default row whose values
            // are copied into the fields.
            if (dt.Rows.Count == 0)
            {
                string strSql = "Insert into kSystemParameter(OnDutyEarly,OffDutyLater,SignOffset,LaterAllow,LaterAbsent,EarlyAllow,EarlyAbsent,WeekClass,CheckOutDay) ";
                strSql += " Values(60,120,5,5,120,5,120,'',25)";
                ado.UpdateRecordset(strSql);

                _OnDutyEarly = 60;
                _OffDutyLater = 120;
                _SignOffset = 5;
                _LaterAllow = 5;
                _LaterAbsent = 120;
                _EarlyAllow = 5;
                _EarlyAbsent = 120;
                // An empty WeekClass has length 0, so when it is passed to LineAttend.LoadData the
                // seven-character weekly pattern is skipped and the weekend and holiday rules
                // apply.
                _WeekClass = "";
                _CheckOutDay = 25;
                dt.Dispose();
                return;
            }
            _OnDutyEarly = Convert.ToInt32(dt.Rows[0]["OnDutyEarly"]);
            _OffDutyLater = Convert.ToInt32(dt.Rows[0]["OffDutyLater"]);
            _SignOffset = Convert.ToInt32(dt.Rows[0]["SignOffset"]);
            _LaterAllow = Convert.ToInt32(dt.Rows[0]["LaterAllow"]);
            _LaterAbsent = Convert.ToInt32(dt.Rows[0]["LaterAbsent"]);
            _EarlyAllow = Convert.ToInt32(dt.Rows[0]["EarlyAllow"]);
            _EarlyAbsent = Convert.ToInt32(dt.Rows[0]["EarlyAbsent"]);
            // Convert.ToString turns a DBNull WeekClass into an empty string instead of throwing,
            // unlike the integer reads.
            _WeekClass = Convert.ToString(dt.Rows[0]["WeekClass"]);
            _CheckOutDay = Convert.ToInt32(dt.Rows[0]["CheckOutDay"]);
            dt.Dispose();
        }
    }

    //班別檔
    class kClass
    {
        private string _Symbolic;
        public string Symbolic { get { return _Symbolic; } }
        //班別代號
        private string _cName;
        public string cName { get { return _cName; } }
        //班別名稱
        private string _T1Start;
        public string T1Start { get { return _T1Start; } }
        //上班
        private string _T1End;
        public string T1End { get { return _T1End; } }
        //下班
        private int _T1Rest;
        public int T1Rest { get { return _T1Rest; } }
        //休息分鐘數
        private decimal _T1Day;
        public decimal T1Day { get { return _T1Day; } }
        //第一時段時數
        private string _T2Start;
        public string T2Start { get { return _T2Start; } }
        //上班
        private string _T2End;
        public string T2End { get { return _T2End; } }
        //下班
        private int _T2Rest;
        public int T2Rest { get { return _T2Rest; } }
        //休息分鐘數
        private decimal _T2Day;
        public decimal T2Day { get { return _T2Day; } }
        //第二時段時數
        private bool _IsDefaultClass;
        public bool IsDefaultClass { get { return _IsDefaultClass; } }
        /// <summary>
        /// Holds up to four check points in order: first start, first end, second start, second
        /// end; slots for '×' boundaries keep DateTime's default value.
        /// </summary>
        private System.DateTime[] _PointTime = new DateTime[4];
        private string _EndTime;
        public string EndTime { get { return _EndTime; } }
        //一天結束時間
        private decimal _TotalDay;
        public decimal TotalDay { get { return _TotalDay; } }
        //當日總計時數
        private int _TotalTime;
        public int TotalTime { get { return _TotalTime; } }
        //當日總計分鐘數
        private string _CenterTime1 = "";
        public string CenterTime1 { get { return _CenterTime1; } }
        private string _CenterTime2 = "";
        public string CenterTime2 { get { return _CenterTime2; } }
        /// <summary>
        /// Ends as 1 to 4, according to the last boundary that is present.
        /// </summary>
        private int _SignTimes;
        public int SignTimes { get { return _SignTimes; } }
        public System.DateTime[] PointTime { get { return _PointTime; } }
        private bool _Exist;
        public bool Exist { get { return _Exist; } }


        /// <summary>
        /// Looks up xClass in dtClass and turns each stored time into a 'yyyy-MM-dd HH:mm' string
        /// anchored on xDate. Each later boundary takes the date of the one before it and moves a
        /// day forward when it would sort earlier, so overnight shifts stay in order. A missing
        /// code only sets Symbolic to '×' and Exist to false; other fields keep values from any
        /// earlier call.
        /// </summary>
        public void LoadData(string xClass,System.DateTime xDate,int LaterAbsent,DataTable dtClass)
        {
            // A new array is made on every call, so an array returned by PointTime earlier keeps
            // its old values.
            _PointTime = new DateTime[4];
            // Single quotes are doubled so that a quote in the code cannot break the filter
            // expression; only the first matching row is used.
            DataRow[] rows = dtClass.Select("Symbolic = '" + xClass.Replace("'", "''") + "'");
            if (rows.Length > 0)
            {
                _Symbolic = rows[0]["Symbolic"].ToString();
                _cName = rows[0]["cName"].ToString();
                _T1Start = rows[0]["T1Start"].ToString();
                _T1End = rows[0]["T1End"].ToString();
                // These direct casts need T1Rest and T2Rest to be int, T1Day and T2Day decimal and
                // IsDefaultClass bool columns; DBNull or another type throws InvalidCastException.
                _T1Rest = (int)rows[0]["T1Rest"];
                _T1Day = (decimal)rows[0]["T1Day"];
                _T2Start = rows[0]["T2Start"].ToString();
                _T2End = rows[0]["T2End"].ToString();
                _T2Rest = (int)rows[0]["T2Rest"];
                _T2Day = (decimal)rows[0]["T2Day"];
                _IsDefaultClass = (bool)rows[0]["IsDefaultClass"];
                _CenterTime1 = "";
                _CenterTime2 = "";

                #region 結束時間計算
                // Each boundary that is present overwrites _EndTime, so it ends up holding the
                // last present point of the shift.
                if (!_T1Start.Equals("×"))
                {
                    _SignTimes = 1;
                    _T1Start = xDate.ToString("yyyy-MM-dd ") + _T1Start;
                    _EndTime = _T1Start;
                    _PointTime[0] = Convert.ToDateTime(_EndTime);
                }
                if (!_T1End.Equals("×"))
                {
                    _SignTimes = 2;
                    _T1End = xDate.ToString("yyyy-MM-dd ") + _T1End;
                    // Both strings share the date prefix, so with zero-padded times the comparison
                    // decides on the time; for example, T1Start 22:00 and T1End 06:00 makes the
                    // end sort earlier, and it moves to the next day.
                    if (_T1Start.CompareTo(_T1End) > 0)
                        _T1End = Convert.ToDateTime(_T1End).AddDays(1).ToString("yyyy-MM-dd HH:mm");
                    _EndTime = _T1End;
                    // Example: T1Start 08:00 with LaterAbsent 120 gives CenterTime1 10:00 on the
                    // same date.
                    _CenterTime1 = Convert.ToDateTime(_T1Start).AddMinutes(LaterAbsent).ToString("yyyy-MM-dd HH:mm");
                    _PointTime[1] = Convert.ToDateTime(_EndTime);
                }
                if (!_T2Start.Equals("×"))
                {
                    _SignTimes = 3;
                    // The second segment is dated from the first segment's end, so when the first
                    // part crosses midnight the second part stays on that later day.
                    _T2Start = Convert.ToDateTime(_T1End).ToString("yyyy-MM-dd ") + _T2Start;
                    if (_T1End.CompareTo(_T2Start) > 0)
                        _T2Start = Convert.ToDateTime(_T2Start).AddDays(1).ToString("yyyy-MM-dd HH:mm");
                    _EndTime = _T2Start;
                    _PointTime[2] = Convert.ToDateTime(_EndTime);
                }
                if (!_T2End.Equals("×"))
                {
                    _SignTimes = 4;
                    _T2End = Convert.ToDateTime(_T2Start).ToString("yyyy-MM-dd ") + _T2End;
                    if (_T2Start.CompareTo(_T2End) > 0)
                        _T2End = Convert.ToDateTime(_T2End).AddDays(1).ToString("yyyy-MM-dd HH:mm");
                    _EndTime = _T2End;
                    _CenterTime2 = Convert.ToDateTime(_T2Start).AddMinutes(LaterAbsent).ToString("yyyy-MM-dd HH:mm");
                    _PointTime[3] = Convert.ToDateTime(_EndTime);
                }
                _TotalDay = _T1Day + _T2Day;
                // Minutes from the first start to the last present point; for example, 08:00 to
                // 17:00 gives 540.
                _TotalTime = Convert.ToInt32(Convert.ToDateTime(_EndTime).Subtract(Convert.ToDateTime(_T1Start)).TotalMinutes);
                // A negative span adds a full day of 1440 minutes. Both rests are then subtracted,
                // so the 540 example with T1Rest 60 and T2Rest 0 gives 480.
                if (TotalTime < 0)
                    _TotalTime = 1440 + TotalTime;
                _TotalTime = TotalTime - _T1Rest - _T2Rest;
                #endregion

                _Exist = true;
            }
            else
            {
                _Symbolic = "×";
                _Exist = false;
            }
        }
        /// <summary>
        /// Returns the HH:mm midpoint between two times. When EndTime is earlier, the span wraps
        /// past midnight: 22:00 to 06:00 gives -960, (1440 - 960) / 2 = 240 minutes, so 02:00.
        /// Integer division drops the half minute of an odd span.
        /// </summary>
        private string GetCenterTime(string StartTime, string EndTime)
        {
            int TotalMinutes;
            System.DateTime ed = Convert.ToDateTime(EndTime);
            TotalMinutes = Convert.ToInt32(
            ed.Subtract(Convert.ToDateTime(StartTime)).TotalMinutes);
            //檢查是否跨日;跨日則需加上1440(24*60)
            if (TotalMinutes < 0)
            {
                System.DateTime s = Convert.ToDateTime(StartTime);
                System.DateTime e = s.AddMinutes((1440 + TotalMinutes) / 2);
                return e.ToString("HH:mm");
            }
            else
            {
                System.DateTime s = Convert.ToDateTime(StartTime);
                return s.AddMinutes(TotalMinutes / 2).ToString("HH:mm");
            }
        }
    }

    //個人排班
    class LineAttend
    {
        /// <summary>
        /// One shift code per day; index 0 is StartDate.
        /// </summary>
        private string[] _ArrayClass;
        public string[] ArrayClass { get { return _ArrayClass; } }


        /// <summary>
        /// Fills ArrayClass for StartDate to EndDate inclusive. A stored kLineAttend row for the
        /// day takes priority. Otherwise DefaultClass applies, replaced by the WeekClass pattern
        /// when present, or by the weekend and holiday rules.
        /// </summary>
        public void LoadData(string Account,System.DateTime StartDate,System.DateTime EndDate,DataTable dtHoliday,DataTable dtClass,string DefaultClass,string WeekClass)
        {
            // An EndDate one day before StartDate gives an empty array; any earlier EndDate makes
            // the size negative and the allocation throws.
            _ArrayClass = new string[(EndDate.Subtract(StartDate).Days + 1)];
            ADODAL.ADOFactory ado = new ADODAL.ADOFactory();
            long accountNo;
            // A non-numeric Account becomes the literal Null, and Account = Null matches no rows
            // under SQL null comparison, so every day falls back to the default rules.
            string accountValue = long.TryParse(Account, out accountNo) ? accountNo.ToString() : "Null";
            string strSql = "Select * from kLineAttend Where Account = " + accountValue;
            strSql += " and MyDate Between cDate('" + StartDate.ToString("yyyy-MM-dd") + "') And cDate('" + EndDate.ToString("yyyy-MM-dd") + "')";
            //檢查是否為遠端主機，若是，則自動替換CDATE轉為DBO.CDATE，否則會無法執行!!!
            if (gFunction.Reg.isNet_DataBase())
            {
                // The whole statement is lowercased first, so the table and column names in it
                // change case too.
                strSql = strSql.ToLower().Replace("cdate", "dbo.cdate");
                strSql = strSql.ToLower().Replace("cstr", "dbo.cstr");
            }
            System.Data.DataTable dt = ado.GetDataSet(strSql).Tables[0];
            for (System.DateTime TmpDate = StartDate; TmpDate <= EndDate; TmpDate = TmpDate.AddDays(1))
            {
                int index = TmpDate.Subtract(StartDate).Days;
                // The # delimiters are the DataTable filter syntax for a date literal; only the
                // first row for a day is used.
                System.Data.DataRow[] rows = dt.Select("MyDate = #" + TmpDate.ToString("yyyy-MM-dd") + "#");
                if (rows.Length > 0)
                {
                    // A scheduled class that does not appear in dtClass is stored as '×' rather
                    // than as an unknown code.
                    if (dtClass.Select("Symbolic = '" + rows[0]["Class"].ToString().Replace("'", "''") + "'").Length > 0)
                        _ArrayClass[index] = rows[0]["Class"].ToString();
                    else
                        _ArrayClass[index] = "×";
                }
                else
                {
                    _ArrayClass[index] = DefaultClass;
                    // DayOfWeek runs from Sunday 0 to Saturday 6, so each character is one day's
                    // code; for example, '×AAAAA×' gives '×' on Sunday and Saturday. This branch
                    // never consults the holiday table. On weekdays without a pattern, a date
                    // listed with nonzero IsHoliday becomes '×'.
                    if (WeekClass.Length == 7)
                    {
                        _ArrayClass[index] = WeekClass.Substring((int)TmpDate.DayOfWeek, 1);
                    }
                    else if (TmpDate.DayOfWeek == DayOfWeek.Saturday || TmpDate.DayOfWeek == DayOfWeek.Sunday)
                    {
                        // Weekends get no shift unless the holiday table lists that date with
                        // IsHoliday = 0; in that case DefaultClass is kept as a working day.
                        if (dtHoliday.Select("HolidayDate = '" + TmpDate.ToString("yyyy-MM-dd") + "' and IsHoliday = 0").Length <= 0)
                            _ArrayClass[index] = "×";
                    }
                    else if (dtHoliday.Select("HolidayDate = '" + TmpDate.ToString("yyyy-MM-dd") + "' and IsHoliday <> 0").Length > 0)
                        _ArrayClass[index] = "×";
                }
            }
            dt.Dispose();
        }
    }

}
