using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IXVEVO.ActiveSupportLibrary;

namespace IXVEVO.SupportFramework.Tests
{
    /// <summary>
    /// The HPASLService stand-in, running for a test class, with the registry and folders it and the library read:
    /// HPHC (with its guid folder), Logs, HPSI and Active Check folders under the run's folder.
    /// </summary>
    public sealed class HPASLServiceFixture : IDisposable
    {
        /// <summary>
        /// The trailing slash is part of the seeded path, and it lets HPHC + "guid" name a
        /// subfolder.
        /// </summary>
        public readonly string HPHC = TestEnvironment.NewFolder("hphc") + "/";
        public readonly string Logs = TestEnvironment.NewFolder("logs") + "/";
        public readonly string HPSI = TestEnvironment.NewFolder("hpsi") + "/";
        public readonly string ServiceLog = Path.Combine(TestEnvironment.Programs, "HPASLService.log");
        private readonly Process service;

        public HPASLServiceFixture()
        {
            Directory.CreateDirectory(HPHC + "guid");
            Seed(@"MellaDor\HPActiveSupport\HPHC", "Path", HPHC);
            Seed(@"MellaDor\HPActiveSupport\HPHC", "Download", "Yes");
            Seed(@"MellaDor\HPActiveSupport\Logs", "Path", Logs);
            Seed(@"MellaDor\HPActiveSupport\HPSI", "Path", HPSI);
            Seed(@"Velvito-Calmelix\HPActiveSupport\HPSI", "ServiceID", "SVC-1");
            Seed(@"MellaDor\CPSS\ActiveCheck", "timestamp", "");
            Seed(@"MellaDor\CPSS\HPAsset", "timestamp", "");
            // Cleared so that Calls shows only what this fixture's service recorded.
            File.Delete(ServiceLog);

            service = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(TestEnvironment.Programs, "HPASLService.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the service writes its first line, so no test runs before the process
            // is up.
            service.StandardOutput.ReadLine();
        }

        /// <summary>
        /// Writes a registry value where the stand-in, another process, reads it too.
        /// </summary>
        public static void Seed(string key, string name, string value)
        {
            using (Microsoft.Win32.RegistryKey rk = TestEnvironment.Hklm(key))
            {
                rk.SetValue(name, value);
                // Flush writes the value out now, so the other process can read it without waiting
                // for this one.
                rk.Flush();
            }
        }

        /// <summary>
        /// The calls that the stand-in recorded.
        /// </summary>
        public string Calls
        {
            // Empty when nothing has been recorded yet.
            get { return File.Exists(ServiceLog) ? File.ReadAllText(ServiceLog) : ""; }
        }

        public void Dispose()
        {
            // Waiting for the exit frees the process before the next test class starts its own.
            service.Kill();
            service.WaitForExit();
        }
    }
}
