using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using garnolor.Controllers;
using garnolor.Src;
using Xunit;

namespace garnolor.Tests
{
    public class DownloadControllerTests
    {
        // A package with a file at the top and one in a subfolder.
        public static byte[] Package()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    foreach (string name in new[] { "app.txt", "sub/readme.txt" })
                    {
                        using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        {
                            writer.Write("new " + name);
                        }
                    }
                }
                return stream.ToArray();
            }
        }

        // The same package as a rar archive with stored files.
        private const string RarPackage = "UmFyIRoHAM+QcwAADQAAAAAAAACKVXQAgCcACwAAAAsAAAACqfv1TwAAIVoUMAcAIAAAAGFwcC50eHRuZXcgYXBwLnR4dLe0dACALgASAAAAEgAAAAIV6OeVAAAhWhQwDgAgAAAAc3ViXHJlYWRtZS50eHRuZXcgc3ViL3JlYWRtZS50eHTEPXsAQAcA";

        // Points the install folder at a new temporary one holding a read-only app.txt.
        public static string NewInstallFolder()
        {
            string install = Path.Combine(TestEnvironment.ConfigHome, "install-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(install);
            File.WriteAllText(Path.Combine(install, "app.txt"), "old");
            File.SetAttributes(Path.Combine(install, "app.txt"), FileAttributes.ReadOnly);
            AppData.GetInstance().Storage("install", install);
            return install;
        }

        [Theory]
        [InlineData("zip")]
        [InlineData("rar")]
        public void DownloadedPackageIsInstalledAtItsRelativePaths(string type)
        {
            TestEnvironment.Init();
            string install = NewInstallFolder();
            byte[] package = type == "zip" ? Package() : Convert.FromBase64String(RarPackage);
            using (TestServer server = new TestServer(() => package))
            using (ManualResetEvent finished = new ManualResetEvent(false))
            {
                DownloadController controller = new DownloadController(server.BaseUrl + "packages/App-1.2.0." + type);
                long total = 0;
                controller.Fn_DownloadPrecentCallback += (sender, e) => total = e.TotalBytesToReceive;
                controller.Fn_FinishUpdate += () => finished.Set();

                controller.DownLoadHandle();

                Assert.True(finished.WaitOne(TimeSpan.FromSeconds(30)));
                Assert.Equal(package.Length, total);
            }
            Assert.Equal("new app.txt", File.ReadAllText(Path.Combine(install, "app.txt")));
            Assert.Equal("new sub/readme.txt", File.ReadAllText(Path.Combine(install, "sub", "readme.txt")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(install, "download")));
        }

        // Bytes that are no archive download well but fail the unpacking.
        [Fact]
        public void FailedUnpackingIsNotReportedAsFinished()
        {
            TestEnvironment.Init();
            string install = NewInstallFolder();
            using (TestServer server = new TestServer(() => Encoding.UTF8.GetBytes("no archive")))
            using (ManualResetEvent completed = new ManualResetEvent(false))
            using (ManualResetEvent finished = new ManualResetEvent(false))
            {
                DownloadController controller = new DownloadController(server.BaseUrl + "packages/App-1.2.0.zip");
                controller.Fn_DownlaodCompleteEvent += (sender, e) => completed.Set();
                controller.Fn_FinishUpdate += () => finished.Set();

                controller.DownLoadHandle();

                Assert.True(completed.WaitOne(TimeSpan.FromSeconds(30)));
                Assert.False(finished.WaitOne(TimeSpan.FromSeconds(2)));
            }
            Assert.Equal("old", File.ReadAllText(Path.Combine(install, "app.txt")));
        }
    }
}
