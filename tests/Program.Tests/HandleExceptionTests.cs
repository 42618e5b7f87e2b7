using System.IO;
using evranex.com.utils;
using Xunit;

namespace Program.Tests
{
    public class HandleExceptionTests
    {
        [Fact]
        public void WritesOnlyWhenLoggingIsOn()
        {
            string log = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Log.txt");
            HandleException.ExceptionLogging(log, "off", "trace", 0);
            Assert.False(File.Exists(log));
            HandleException.ExceptionLogging(log, "first", "trace1", 1);
            HandleException.ExceptionLogging(log, "second", "trace2", 1);
            string text = File.ReadAllText(log);
            Assert.Contains("first", text);
            Assert.Contains("trace2", text);
            Assert.DoesNotContain("off", text);
            Directory.Delete(Path.GetDirectoryName(log), true);
        }
    }
}
