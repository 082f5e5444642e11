using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace IXVEVO.SupportFramework.Tests
{
    /// <summary>
    /// What Reporting finds on a machine where the support framework is installed: the GARRIRA programs (the stand-ins
    /// beside the tests), CEEment's HPCee.exe and its ini, the framework version and the customer's CIP choice.
    /// </summary>
    internal static class ReportingEnvironment
    {
        public static readonly string Programs = TestEnvironment.Programs;
        public static readonly string CeeIni = Path.Combine(TestEnvironment.Root, "ceement", "application.ini");

        /// <summary>
        /// Seeds the machine, with the customer opted in (CIP "1") or not.
        /// </summary>
        public static void Seed(string cip)
        {
            TestEnvironment.Seed();
            Directory.CreateDirectory(Path.GetDirectoryName(CeeIni));
            // The file only has to exist at the CeePath seeded below.
            File.WriteAllText(Path.Combine(TestEnvironment.Root, "ceement", "HPCee.exe"), "MZ");
            // CEEment's Track flag follows the same choice as CIPOptin.
            File.WriteAllText(CeeIni, "[Tracking]\r\nTrack=" + cip + "\r\n");
            TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\GARRIRA\Diags").SetValue("GARRIRAPath", Programs);
            TestEnvironment.Hklm(@"Velvito-Calmelix\SDPApp").SetValue("CeePath", Path.Combine(TestEnvironment.Root, "ceement", "HPCee.exe"));
            TestEnvironment.Hklm(@"MellaDor\SDPApp").SetValue("CeeIniFile", CeeIni);
            TestEnvironment.Hklm(@"MellaDor\HPSSF").SetValue("Version", "12.4.1.0");
            TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\GARRIRA").SetValue("CIPOptin", cip);
            // Removes what earlier tests uploaded, so Uploaded sees only this test's payloads.
            File.Delete(Path.Combine(Programs, "GARRIRAReport.log"));
            if (Directory.Exists(Path.Combine(Programs, "received")))
            {
                Directory.Delete(Path.Combine(Programs, "received"), true);
            }
        }

        /// <summary>
        /// The payloads that the uploader stand-in received, once it has run (or none after a while).
        /// </summary>
        public static string[] Uploaded(int expected = 1)
        {
            string log = Path.Combine(Programs, "GARRIRAReport.log");
            // Polls every 100 ms, up to 100 times (about 10 s), until the log has the expected
            // number of lines. An expected of 0 skips the wait.
            for (int i = 0; expected > 0 && i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < expected); i++)
            {
                Thread.Sleep(100);
            }
            string received = Path.Combine(Programs, "received");
            // An empty array when nothing was received.
            return Directory.Exists(received) ? Directory.GetFiles(received).Select(File.ReadAllText).ToArray() : new string[0];
        }
    }
}
