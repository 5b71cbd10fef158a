using System.IO;
using garnolor.Src;
using Xunit;

namespace garnolor.Tests
{
    public class AppDataTests
    {
        [Fact]
        public void StoredValueIsReadBackAfterTheFileIsParsedAgain()
        {
            TestEnvironment.Init();
            AppData appData = AppData.GetInstance();

            appData.Storage("stored", "value 1");
            // UpdateConfig parses the file again before it writes the next value.
            appData.UpdateConfig("other", "key", "value 2");

            Assert.Equal("value 1", appData.Load("stored"));
            Assert.Equal("value 2", appData.GetConfig("other", "key"));
            Assert.Equal("zh", appData.Load("language"));
        }

        [Fact]
        public void MalformedLinesAreSkipped()
        {
            TestEnvironment.Init();
            AppData appData = AppData.GetInstance();
            string file = Path.Combine(TestEnvironment.ConfigHome, TestEnvironment.AppName, "config.dat");
            File.AppendAllText(file, "\"broken\":{\n\"unquoted\":value\n\"trailing\":\"x\" y\n\"kept\":\"1\"\n}\n");

            appData.Storage("touch", "1");

            Assert.Equal("1", appData.GetConfig("broken", "kept"));
            Assert.Null(appData.GetConfig("broken", "unquoted"));
            Assert.Null(appData.GetConfig("broken", "trailing"));
        }
    }
}
