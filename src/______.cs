/*
 * Runs a console tool that looks up public holidays through a holiday web API. Main first runs a
 * loop that lists rest and work days for a month, then a loop that checks single dates. Each
 * network method downloads the JSON as a string and first parses it as Calendar, where each data
 * entry holds a list of holidays. If that throws, it parses the same string as Calendar2, where
 * each entry holds one holiday object. Each loop repeats until the answer to the continue prompt
 * is anything other than y or Y.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using Newtonsoft.Json;

namespace Calendar
{
    /// <summary>
    /// Root model for the response shape where each data entry carries a list of holidays; status
    /// holds the response's own status value.
    /// </summary>
    public class Calendar
    {
        public int status { get; set; }
        public List<CalendarData> data { get; set; }
    }
    public class CalendarData
    {
        public List<Holiday> holiday { get; set; }
    }
    public class Holiday
    {
        public string desc { get; set; }
        public string festival { get; set; }
        /// <summary>
        /// Dates covered by this holiday, each marked as a rest day or a working day.
        /// </summary>
        public List<HolidayList> list { get; set; }
        public string name { get; set; }
        public string rest { get; set; }
    }
    public class HolidayList
    {
        public string date { get; set; }
        public int status { get; set; }
        /// <summary>
        /// Status 1 maps to the rest-day label; any other value, including 0, maps to the
        /// working-day label.
        /// </summary>
        public string remark { get { return status == 1 ? "休假" : "上班"; } }
    }
    /// <summary>
    /// Fallback model for responses whose data entries carry a single holiday object instead of a
    /// list.
    /// </summary>
    public class Calendar2
    {
        public int status { get; set; }
        public List<CalendarData2> data { get; set; }
    }
    public class CalendarData2
    {
        public Holiday holiday { get; set; }
    }
    class Program
    {
        // 节假日接口地址，可由环境变量 HOLIDAY_API 指定
        private static readonly string api = Environment.GetEnvironmentVariable("HOLIDAY_API") ?? "https://sp0.baidu.com/8aQDcjqpAAV3otqbppnN2DJv/api.php";
        /// <summary>
        /// Listing runs to completion before date checking starts, since each loop blocks until the
        /// user declines to continue.
        /// </summary>
        static void Main(string[] args)
        {
            GetHoliday();
            CheckIsHoliday();
        }
        /// <summary>
        /// 获取节假日
        /// </summary>
        private static void GetHoliday()
        {
            bool isContinue = true;
            while (isContinue)
            {
                Console.WriteLine("请输入日期(格式：yyyy-MM)：");
                string dateTime = Console.ReadLine();
                // TryParse accepts any format the current culture understands, not only the
                // prompted pattern.
                if (!DateTime.TryParse(dateTime, out var time))
                {
                    Console.WriteLine("日期转换错误！");
                    Console.ReadKey();
                    continue;
                }
                // The month is not zero-padded, so input 2024-03 produces the query 2024-3.
                var date = time.Year + "-" + time.Month;
                GetHoliday(date);
                Console.Write("是否继续？(y/Y)：");
                string input = Console.ReadLine();
                if (input.ToLower() != "y") isContinue = false;
            }
        }
        /// <summary>
        /// 判断是否是节假日
        /// </summary>
        private static void CheckIsHoliday()
        {
            bool isContinue = true;
            while (isContinue)
            {
                Console.WriteLine("请输入日期(格式：yyyy-MM-dd)：");
                string dateTime = Console.ReadLine();
                if (!DateTime.TryParse(dateTime, out var time))
                {
                    Console.WriteLine("日期转换错误！");
                    // The flag is already true; the loop simply prompts again without pausing.
                    isContinue = true;
                    continue;
                }
                bool isHoliday = CheckIsHoliday(time);
                if (isHoliday)
                    Console.WriteLine($"{dateTime} 是法定节假日！");
                else
                    Console.WriteLine($"{dateTime} 不是法定节假日！");
                Console.Write("是否继续？(y/Y)：");
                string input = Console.ReadLine();
                if (input.ToLower() != "y") isContinue = false;
            }
        }
        /// <summary>
        /// 判断指定日期是否为假期
        /// </summary>
        /// <param name="time">指定日期</param>
        /// <returns>是否为假期</returns>
        private static bool CheckIsHoliday(DateTime time)
        {
            // Only the year and month go to the API; the day is matched later against the returned
            // list.
            var date = time.Year + "-" + time.Month;
            // 创建Web访问对象
            using WebClient client = new WebClient();
            // Decodes the body with the platform default encoding, paired with oe=gbk in the query
            // below.
            client.Encoding = System.Text.Encoding.Default;
            var url = api + "?query=" + date + "&resource_id=6018&ie=utf8&oe=gbk";
            var holidayStr = client.DownloadString(url);
            try
            {
                var holidayObj = JsonConvert.DeserializeObject<Calendar>(holidayStr);
                foreach (var data in holidayObj.data)
                {
                    foreach (var holiday in data.holiday)
                    {
                        foreach (var item in holiday.list)
                        {
                            // An unparseable date leaves _date at DateTime.MinValue, so it can
                            // never match.
                            DateTime.TryParse(item.date.ToString(), out var _date);
                            // Compare is exact to the tick, so 2024-10-01 matches only when both
                            // parse to the same midnight; status 1 marks a rest day.
                            if (DateTime.Compare(_date, time) == 0 && item.status == 1)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception in the list-shaped pass, including one from deserialization, lands
                // here and re-parses the same string. An exception thrown by this second parse is
                // not caught.
                var holidayObj = JsonConvert.DeserializeObject<Calendar2>(holidayStr);
                foreach (var data in holidayObj.data)
                {
                    // Entries without a holiday, or without dates, are skipped rather than
                    // throwing.
                    if (data.holiday != null && data.holiday.list != null)
                    {
                        foreach (var item in data.holiday.list)
                        {
                            DateTime.TryParse(item.date.ToString(), out var _date);
                            if (DateTime.Compare(_date, time) == 0 && item.status == 1)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            // Reached when no returned date equals the input with rest status, including a month
            // with no holidays.
            return false;
        }

        /// <summary>
        /// Prints every date in the month's holiday lists with its rest or work label, using the
        /// same two-shape parsing as the check method.
        /// </summary>
        private static void GetHoliday(string date)
        {
            // 创建Web访问对象
            using WebClient client = new WebClient();
            // Uses UTF-8 and omits the encoding parameters sent by the date check.
            client.Encoding = System.Text.Encoding.UTF8;
            var url = api + "?query=" + date + "&resource_id=6018";
            var holidayStr = client.DownloadString(url);
            try
            {
                var holidayObj = JsonConvert.DeserializeObject<Calendar>(holidayStr);
                foreach (var data in holidayObj.data)
                {
                    foreach (var holiday in data.holiday)
                    {
                        foreach (var item in holiday.list)
                        {
                            Console.WriteLine("日期：" + item.date + "，" + item.remark);
                        }
                    }
                }
            }
            catch (Exception)
            {
                var holidayObj = JsonConvert.DeserializeObject<Calendar2>(holidayStr);
                foreach (var data in holidayObj.data)
                {
                    if (data.holiday != null && data.holiday.list != null)
                    {
                        foreach (var item in data.holiday.list)
                        {
                            Console.WriteLine("日期：" + item.date + "，" + item.remark);
                        }
                    }
                }
            }

        }
    }
}
