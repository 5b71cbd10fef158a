using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace garnolor.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void StartCopiesTheSettingsAsksTheServerAndEndsWhenUpToDate()
        {
            string work = Path.Combine(TestEnvironment.ConfigHome, "start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            byte[] upToDate = Encoding.UTF8.GetBytes("{\"code\":1,\"msg\":\"\",\"data\":{\"nums\":0,\"data\":null}}");
            using (TestServer server = new TestServer(() => upToDate))
            {
                // The program and its files lie in a folder of their own, not in the working directory.
                string program = Path.Combine(work, "program");
                Directory.CreateDirectory(program);
                foreach (string file in new[] { "garnolor.exe", "Newtonsoft.Json.dll", "language.dat" })
                {
                    File.Copy(file, Path.Combine(program, file));
                }
                File.WriteAllText(Path.Combine(program, "config.dat"), File.ReadAllText("config.dat").Replace("http://localhost:8080/", server.BaseUrl));
                ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(program, "garnolor.exe") + "\" Demo");
                start.WorkingDirectory = work;
                start.UseShellExecute = false;
                start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(work, "appdata");
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (Process process = Process.Start(start))
                {
                    Assert.True(process.WaitForExit(60000));
                    Assert.Equal(0, process.ExitCode);
                }
                Assert.Single(server.Requests);
                Assert.StartsWith("POST /api/GetPCVision ", server.Requests[0]);
            }
            string appData = Path.Combine(work, "appdata", "Demo");
            Assert.Contains("\"baseurl\":\"http://127.0.0.1:", File.ReadAllText(Path.Combine(appData, "config.dat")));
            Assert.True(File.Exists(Path.Combine(appData, "language.dat")));
        }
    }
}
