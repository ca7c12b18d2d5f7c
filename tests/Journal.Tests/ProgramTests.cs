/*
 * Runs Main end to end with the console redirected, feeding commands and checking the printed
 * text. The finally block restores the real console even when an assertion inside fails.
 */
using System;
using System.IO;
using Xunit;

namespace Journal.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void StartLogsOnAndRunsCommands()
        {
            DataServiceTests.Open();
            var input = Console.In;
            var output = Console.Out;
            var writer = new StringWriter();
            try
            {
                // The third command dates a voucher before any set and must print the refusal;
                // "money 2 80" changes the 50 voucher.
                Console.SetIn(new StringReader("journal 现金 2026-01-01 100\nteller 2026-01-02T10:00:00 收款 50\nteller 2025-01-02 早 5\nmoney 2 80\nlist\n"));
                Console.SetOut(writer);
                // No exit line is given, so Main returns 0 at end of input.
                Assert.Equal(0, Program.Main(new[] { "admin", "admin" }));
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            var text = writer.ToString();
            Assert.Contains("正在加载...用户", text);
            Assert.Contains("凭证 2 凭证号 1 余额 150", text);
            Assert.Contains("该日期没有帐套", text);
            // After the change, the voucher lists 80 received and a balance of 100 + 80 = 180.
            Assert.Contains("2026-01-02 10:00:00\t收\t1\t收款\t80\t0\t180\tadmin", text);
        }
    }
}
