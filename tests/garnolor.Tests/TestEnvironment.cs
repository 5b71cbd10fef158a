using System;
using System.IO;
using garnolor.Src;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace garnolor.Tests
{
    // The settings and the texts are process-wide singletons: every test names the same
    // application, and its application-data folder is a new temporary one for each run.
    static class TestEnvironment
    {
        public const string AppName = "garnolor.Tests";
        public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "garnolor-tests-" + Guid.NewGuid().ToString("N"));

        public static void Init()
        {
            if (Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") != ConfigHome)
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
                BaseStorage.GetInstance().UpdateApplicationName(AppName);
            }
        }
    }
}
