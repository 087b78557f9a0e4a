using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Calendar.Tests
{
    /// <summary>
    /// 在空闲端口上启动节假日接口的替身 stubs/holiday-api.js，并让程序通过 HOLIDAY_API 访问它
    /// </summary>
    public class HolidayApiFixture : IDisposable
    {
        private readonly Process stub;

        public HolidayApiFixture()
        {
            // Walks up parent directories from the test output folder until one holds a stubs
            // folder.
            var root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            // Binding to port 0 lets the OS choose a free port. The listener is then stopped so
            // the stub can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var info = new ProcessStartInfo("node", Path.Combine(root, "stubs", "holiday-api.js")) { RedirectStandardOutput = true };
            info.Environment["PORT"] = port.ToString();
            stub = Process.Start(info);
            stub.StandardOutput.ReadLine(); // 替身开始监听时输出一行
            Environment.SetEnvironmentVariable("HOLIDAY_API", $"http://127.0.0.1:{port}/api.php");
        }

        public void Dispose() => stub.Kill();
    }

    public class ProgramTests : IClassFixture<HolidayApiFixture>
    {
        /// <summary>
        /// 通过程序入口 Main 运行，input 为用户依次输入的内容，返回程序输出
        /// </summary>
        private static string Run(string input)
        {
            var output = new StringWriter();
            // Each input line answers the program's next prompt in order, and Main gets empty
            // arguments.
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            typeof(Calendar).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            return output.ToString();
        }

        [Fact]
        public void GetHolidayListsDaysOffAndWorkingDaysOfEachMonth()
        {
            // Only lines starting with the date label are compared. April and May list days off
            // plus working days, and August contributes none.
            var output = Run("2024-04\ny\n2024-05\ny\n2024-08\nn\n2024-08-01\nn\n");
            Assert.Equal(new[]
            {
                "日期：2024-04-04，休假", "日期：2024-04-05，休假", "日期：2024-04-06，休假", "日期：2024-04-07，上班", "日期：2024-04-28，上班",
                "日期：2024-05-01，休假", "日期：2024-05-02，休假", "日期：2024-05-03，休假", "日期：2024-05-04，休假", "日期：2024-05-05，休假", "日期：2024-05-11，上班",
            }, output.Split('\n').Where(line => line.StartsWith("日期：")));
        }

        [Fact]
        public void CheckIsHolidayCountsOnlyDaysOffAsStatutoryHolidays()
        {
            // 2024-04-07 is listed as a working day, so it is not counted as a holiday. The input
            // abc must give an error followed directly by a fresh date prompt.
            var output = Run("2024-08\nn\n2024-04-05\ny\n2024-04-07\ny\n2024-10-12\ny\n2024-08-01\ny\nabc\n2024-08-01\nn\n");
            Assert.Contains("2024-04-05 是法定节假日！", output);
            Assert.Contains("2024-04-07 不是法定节假日！", output);
            Assert.Contains("2024-10-12 不是法定节假日！", output);
            Assert.Contains("2024-08-01 不是法定节假日！", output);
            Assert.Contains("日期转换错误！\n请输入日期(格式：yyyy-MM-dd)：", output);
        }
    }
}
