using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using IXVEVO.ActiveSupportLibrary;
using IXVEVO.ActiveSupportLibrary.Issues;
using IXVEVO.ActiveSupportLibrary.Warranty;
using Xunit;

namespace IXVEVO.SupportFramework.Tests
{
    using ActiveSupportLibrary = IXVEVO.ActiveSupportLibrary.ActiveSupportLibrary;

    /// <summary>
    /// These tests run without the service fixture, so the service is not reachable.
    /// </summary>
    public class ActiveSupportLibraryWithoutServiceTests
    {
        [Fact]
        public void ServiceIsNotAliveWhenItDoesNotRun()
        {
            Assert.False(new ActiveSupportLibrary().isASLServiceStarted());
        }

        [Fact]
        public void Crc32OfTheCheckString()
        {
            // 0xCBF43926 is the standard CRC-32 check value for "123456789".
            Assert.Equal(0xCBF43926L, new CRC32Util().getCRC32("123456789"));
        }

        [Fact]
        public void SerializedFileWithoutTheServiceIsAnError()
        {
            Assert.ThrowsAny<Exception>(() => new FixableIssues().writeSerializedFile("/tmp/fixable.bin"));
        }
    }

    /// <summary>
    /// xUnit shares one fixture across the class but runs the constructor before each test, so the
    /// files below are reset every time.
    /// </summary>
    public class ActiveSupportLibraryTests : IClassFixture<HPASLServiceFixture>
    {
        private const string IssuesXml = "<HC_ACheck AC_Server='ac.example'>" +
            "<ISSUE GUID='{G1}'><QA>1</QA><STATUS>Detected</STATUS><FREEINFO><SEVERITY>Alert</SEVERITY><CATEGORY>Security</CATEGORY></FREEINFO></ISSUE>" +
            "<ISSUE GUID='{G2}'><QA>2</QA><STATUS>Detected</STATUS><FREEINFO><SEVERITY>Recommended</SEVERITY></FREEINFO></ISSUE></HC_ACheck>";
        private readonly HPASLServiceFixture service;
        private readonly ActiveSupportLibrary library = new ActiveSupportLibrary();

        public ActiveSupportLibraryTests(HPASLServiceFixture service)
        {
            this.service = service;
            // Each test starts from the two-issue scan, with no ignore list and no system
            // information file.
            File.WriteAllText(service.Logs + "HealthCheckAC.xml", IssuesXml);
            File.Delete(service.Logs + "HC_Persistance.xml");
            File.Delete(service.HPSI + "SystemInfoAA.xml");
            foreach (string guid in new[] { "{G1}", "{G2}" })
            {
                // Each issue's localization file supplies its solution link, symptom, advice and
                // title in en-US.
                File.WriteAllText(service.HPHC + "guid/" + guid + ".xml", "<LOCALIZATION><SOLUTION>https://fix.example/" + guid + "</SOLUTION>" +
                    "<SYMPTOM><en-US>Symptom " + guid + "</en-US></SYMPTOM><ADVICE><en-US>Advice " + guid + "</en-US></ADVICE><TITLE><en-US>Title " + guid + "</en-US></TITLE></LOCALIZATION>");
            }
        }

        [Fact]
        public void ServiceIsAliveWhenItRuns()
        {
            Assert.True(library.isASLServiceStarted());
        }

        [Fact]
        public void ScanRequestReachesTheServiceAndStops()
        {
            // With Download set to Yes, the scan asks the service for the limited system
            // information run and for the scan itself.
            HPASLServiceFixture.Seed(@"MellaDor\HPActiveSupport\HPHC", "Download", "Yes");
            library.runHealthCheckScan("de-DE");
            library.stopHCScan();

            Assert.Contains("runSysInformationLimited()", service.Calls);
            Assert.Contains("runHCScan(de-DE)", service.Calls);
            Assert.Contains("stopHCScan()", service.Calls);

            // with auto download off, HPHC.exe of the HPHC folder runs the prescan first
            HPASLServiceFixture.Seed(@"MellaDor\HPActiveSupport\HPHC", "Download", "No");
            // The copied HPHC.exe writes its arguments to HPHC.log beside itself, which shows the
            // prescan ran.
            File.Copy(Path.Combine(TestEnvironment.Programs, "HPHC.exe"), service.HPHC + "HPHC.exe", true);
            library.runHealthCheckScan("fr-FR");

            Assert.Equal("/PreScan", File.ReadAllText(service.HPHC + "HPHC.log").Trim());
            Assert.Contains("runHCScan(fr-FR)", service.Calls);
        }

        [Fact]
        public void ResultsStatusScanDateAndRunningStateComeFromTheScanFiles()
        {
            File.WriteAllText(service.Logs + "HealthCheckAC.xml", IssuesXml.Replace("</CATEGORY>", "</CATEGORY><TYPE id='7' name='BIOS update' " +
                "SSMPackFtpLocation='' spname='sp1.exe' type='BIOS' version='F.22' FloppyPackFtpLocation='' spssm='' WinPackFtpLocation='' />"));
            HPASLServiceFixture.Seed(@"MellaDor\HPActiveSupport\HPHC", "LastRun", "12+1+2026+10+5+0");
            // A timestamp no older than expirationtime counts as a running scan. At two hours old
            // it no longer does.
            HPASLServiceFixture.Seed(@"MellaDor\CPSS\ActiveCheck", "expirationtime", "30");
            HPASLServiceFixture.Seed(@"MellaDor\CPSS\ActiveCheck", "timestamp", DateTime.Now.ToString("yyyyMMddHHmm"));

            HCResults[] results = library.getHealthCheckResults();

            Assert.Equal(new[] { "{G1}", "{G2}" }, results.Select(r => r.Guid));
            // An Alert severity is reported as "Critical".
            Assert.Equal("Critical", results[0].Severity);
            Assert.Equal("Symptom {G2}", results[1].Symptom);
            // AdditionalInfo is the TYPE element's type and version joined by "\n". An issue
            // without TYPE gives an empty string.
            Assert.Equal("BIOS\nF.22", results[0].AdditionalInfo);
            Assert.Equal("", results[1].AdditionalInfo);
            Assert.Equal("Security", results[0].HealthCheckCategory);
            // One Alert issue makes the status Poor.
            Assert.Equal("Poor", library.getHCStatus());
            Assert.Equal("12+1+2026+10+5+0", library.getHCScanDate());
            Assert.True(library.isHCRunning());

            HPASLServiceFixture.Seed(@"MellaDor\CPSS\ActiveCheck", "timestamp", DateTime.Now.AddHours(-2).ToString("yyyyMMddHHmm"));
            Assert.False(library.isHCRunning());

            // keys without a timestamp: nothing runs
            TestEnvironment.Hklm(@"MellaDor\CPSS\ActiveCheck").DeleteValue("timestamp");
            TestEnvironment.Hklm(@"MellaDor\CPSS\HPAsset").DeleteValue("timestamp");
            // The finally puts the deleted timestamps back so that later tests of the class find
            // the values again.
            try
            {
                Assert.False(library.isHCRunning());
                Assert.False(library.isSystemInfoRunning());
            }
            finally
            {
                HPASLServiceFixture.Seed(@"MellaDor\CPSS\ActiveCheck", "timestamp", "");
                HPASLServiceFixture.Seed(@"MellaDor\CPSS\HPAsset", "timestamp", "");
            }
        }

        [Fact]
        public void StatusIsFairWithRecommendationsOnlyAndGoodWithNone()
        {
            // Recommended issues alone give Fair, and no issue at all gives Good.
            File.WriteAllText(service.Logs + "HealthCheckAC.xml", IssuesXml.Replace("Alert", "Recommended"));
            Assert.Equal("Fair", library.getHCStatus());

            File.WriteAllText(service.Logs + "HealthCheckAC.xml", "<HC_ACheck AC_Server='ac.example' />");
            Assert.Equal("Good", library.getHCStatus());
        }

        [Fact]
        public void IgnoredIssueLeavesTheResultsUntilItIsUnignored()
        {
            // The date goes as MM/dd/yyyy in the invariant culture, 30 days ahead, so the issue is
            // still ignored now.
            string until = DateTime.Today.AddDays(30).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

            library.saveIgnoredIssue("{G1}", until);
            Assert.Equal(new[] { "{G2}" }, library.getHealthCheckResults().Select(r => r.Guid));
            // With {G1} ignored, only a Recommended issue is left, so the status moves from Poor
            // to Fair.
            Assert.Equal("Fair", library.getHCStatus());

            library.removeIgnoredIssue("{G1}");
            Assert.Equal(2, library.getHealthCheckResults().Length);

            // A date that cannot be read never reaches the service, and the library stays usable.
            library.saveIgnoredIssue("{G2}", "not a date");
            Assert.DoesNotContain("saveIgnIssue({G2}", service.Calls);
            Assert.True(library.isASLServiceStarted());
        }

        [Fact]
        public void ScheduleAndOptionsAreWrittenToTheRegistry()
        {
            library.setHCFrequency("Monday");
            library.setHCTime("9:00 AM");
            // false is stored as "No".
            library.setHCAutoDownlaod(false);

            Assert.Equal("Monday", TestEnvironment.Stored(@"MellaDor\HPActiveSupport\HPHC", "Frequency"));
            Assert.Equal("9:00 AM", TestEnvironment.Stored(@"MellaDor\HPActiveSupport\HPHC", "RunTime"));
            Assert.Equal("No", TestEnvironment.Stored(@"MellaDor\HPActiveSupport\HPHC", "Download"));
        }

        [Fact]
        public void BatteryResultsAndTestDateComeFromTheBatteryCheck()
        {
            // TestResult 0 gives Good and 4 gives Poor. Results keep the order of the file.
            File.WriteAllText(service.Logs + "HealthCheckBC.xml", "<HC_BCheck Generated='2026-12-01 10:00'>" + Battery("CT-1", "0") + Battery("CT-2", "4") + "</HC_BCheck>");

            library.runBatteryCheckTest();
            BCResults[] batteries = library.getBatteryCheckResults();

            Assert.Contains("runBCTest()", service.Calls);
            // The test date is the Generated attribute as written.
            Assert.Equal("2026-12-01 10:00", library.getBCTestDate());
            Assert.Equal(new[] { "Good", "Poor" }, batteries.Select(b => b.HealthStatus));
            Assert.Equal("CT-2", batteries[1].SerialNumber);
        }

        [Fact]
        public void SystemInformationComesFromTheScan()
        {
            WriteSystemInfo();

            library.loadSystemInformation();
            HPSystemInformation information = library.getSystemInformation();

            Assert.Contains("runSysInformation()", service.Calls);
            // ProductName is Name with the bracketed product number cut off. The space before it
            // stays.
            Assert.Equal("Pavilion 15 ", information.ProductName);
            Assert.Equal("X1Y2Z3R#ABA", information.ProductNumber);
            Assert.True(information.isSystemRemanufactured);
            Assert.Equal("SVC-1", information.NPCServiceID);

            // a machine without the service ID key
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\Velvito-Calmelix\HPActiveSupport\HPSI");
            try
            {
                Assert.Null(library.getSystemInformation().NPCServiceID);
            }
            finally
            {
                HPASLServiceFixture.Seed(@"Velvito-Calmelix\HPActiveSupport\HPSI", "ServiceID", "SVC-1");
            }
        }

        [Fact]
        public void ChangeOfTheHealthCheckRaisesTheEvent()
        {
            ActiveSupportLibrary watching = new ActiveSupportLibrary(true);
            ManualResetEvent raised = new ManualResetEvent(false);
            watching.ASLChangeEvent += (sender, e) => raised.Set();

            // Gives the watching library time to start before the file changes.
            Thread.Sleep(200);
            File.WriteAllText(service.Logs + "HealthCheckAC.xml", IssuesXml);

            // Waits at most ten seconds for the event.
            Assert.True(raised.WaitOne(10000));
        }

        [Fact]
        public void HealthCheckUsageReportIsWritten()
        {
            WriteSystemInfo();
            // The cee folder is emptied so that Assert.Single finds only this report.
            string cee = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MellaDor/IXVEVO Active Support/cee");
            if (Directory.Exists(cee))
            {
                Directory.Delete(cee, true);
            }

            library.createSendCeementLog(DateTime.Now, false, "HPSA", ActiveSupportLibrary.aslApplication.HealthCheck);

            string report = File.ReadAllText(Assert.Single(Directory.GetFiles(cee, "*.cee")));
            Assert.Contains("<attribute name='LaunchPoint' value='HPSA' />", report);
            Assert.Contains("<attribute name='{G1}' value='Title {G1}'/>", report);

            // a short serial number, a title with markup characters, and no health check log: the issue counts as undetected
            WriteSystemInfo("CND123");
            File.WriteAllText(service.HPHC + "guid/{G1}.xml", "<LOCALIZATION><SOLUTION>s</SOLUTION><TITLE><en-US>Drivers &amp; BIOS's</en-US></TITLE></LOCALIZATION>");
            File.Delete(service.Logs + "HealthCheckAC.xml");
            Directory.Delete(cee, true);

            library.createSendCeementLog(DateTime.Now, false, "HPSA", ActiveSupportLibrary.aslApplication.HealthCheck);

            report = File.ReadAllText(Assert.Single(Directory.GetFiles(cee, "*.cee")));
            // The serial "CND123" comes out as "123".
            Assert.Contains("<attribute name='SerialNumber' value='123'/>", report);
            // Carriage returns are removed before the match, so CRLF and LF output both pass.
            Assert.Contains("<element name='Detected' type='Results' sequence-id='2'>\n</element>", report.Replace("\r", ""));
            // Markup in the title is escaped: "&" as &amp; and "'" as &apos;.
            Assert.Contains("<attribute name='{G1}' value='Drivers &amp; BIOS&apos;s'/>", report);
        }

        [Fact]
        public void IssueTasksAndFixableIssuesReachTheService()
        {
            IssueTasks tasks = new IssueTasks();

            // The test checks only that the path reached the service.
            new FixableIssues().writeSerializedFile("/tmp/fixable.bin");
            tasks.getHPUPackages(true);
            tasks.addHPUGetPackagesToLog(new[] { new HCResults { Guid = "{U1}" } });
            tasks.addHCSolutionToLog("{G1}", "start", "5", "0", "auto", "Title");
            tasks.setActionProgress("install", "2", "50");
            tasks.addHPUPackageResults(new[] { new HCResults { Guid = "{U2}", Symptom = "Audio & video <driver>" } });

            Assert.Contains("writeSerializedFile(/tmp/fixable.bin)", service.Calls);
            Assert.Contains("getHPUPackages(True)", service.Calls);
            Assert.Contains("addHPUGetPackagesToLog({U1})", service.Calls);
            Assert.Contains("addHCSolutionToLog({G1}, start, 5, 0, auto, Title)", service.Calls);
            Assert.Contains("setActionProgress(install, 2, 50)", service.Calls);
            // The symptom goes to the service as TITLE, with "&", "<" and ">" escaped.
            Assert.Contains("<TITLE>Audio &amp; video &lt;driver&gt;</TITLE>", service.Calls);
        }

        [Fact]
        public void ScheduledTasksAreCreatedStartedAndDeleted()
        {
            IXVEVO.ActiveSupportLibrary.Scheduler.Scheduler scheduler = new IXVEVO.ActiveSupportLibrary.Scheduler.Scheduler();

            scheduler.createTuneUpTask("user", "TuneUp", "Tune up the PC");
            scheduler.startTask("TuneUp");

            Assert.True(scheduler.doesTaskExist("TuneUp"));
            // startTask must stamp the last run with the present time, within a minute.
            Assert.InRange((DateTime.Now - scheduler.getLastRunDate("TuneUp")).TotalMinutes, 0, 1);
            scheduler.deleteTask("TuneUp");
            Assert.False(scheduler.doesTaskExist("TuneUp"));
        }

        [Fact]
        public void WarrantyIsSavedAndReadThroughTheService()
        {
            string mount = TestEnvironment.NewFolder("mount");
            HPWarranty warranty = new HPWarranty();

            warranty.saveWarrantyDate("20271231", new[] { mount + "/warranty.dat" });
            warranty.saveWarrantyKey("Status", "InWarranty");

            // readMount joins the text of every file in the folder, so with one file it equals the
            // saved value.
            Assert.Equal("20271231", warranty.readMount(mount));
            Assert.Equal("InWarranty", TestEnvironment.Stored(@"MellaDor\HPActiveSupport\GARRIRA\Warranty", "Status"));
        }

        private static string Battery(string serialNumber, string testResult)
        {
            string xml = "<Battery>";
            foreach (string name in new[] { "BatteryACPower", "BatteryManufactureName", "BatterySupportedCount", "CellVoltage1", "CellVoltage2", "CellVoltage3",
                "CellVoltage4", "Current", "CycleCount", "DesignCapacity", "DesignVoltage", "FullChargeCapacity", "ManufactureDate", "MaxError",
                "RemainingCapacity", "satId", "Source", "Status", "StorageCapacity", "SubTable", "Table", "Temperature", "TerminalVoltage",
                "InWarranty", "WarrantyID" })
            {
                xml += "<" + name + ">1</" + name + ">";
            }
            return xml + "<SerialNumber>" + serialNumber + "</SerialNumber><TestResult>" + testResult + "</TestResult></Battery>";
        }

        private void WriteSystemInfo(string serialNumber = "CND12345678")
        {
            File.WriteAllText(service.HPSI + "SystemInfoAA.xml", "<CIM><MESSAGE><MULTIREQ><SIMPLEREQ><IMETHODCALL><IPARAMVALUE>" +
                "<INSTANCE CLASSNAME='Win32_ComputerSystemProduct'><PROPERTY NAME='Name'><VALUE>Pavilion 15 (X1Y2Z3R#ABA)</VALUE></PROPERTY>" +
                "<PROPERTY NAME='SKUNumber'><VALUE>X1Y2Z3R#ABA</VALUE></PROPERTY><PROPERTY NAME='IdentifyingNumber'><VALUE>" + serialNumber + "</VALUE></PROPERTY></INSTANCE>" +
                "</IPARAMVALUE></IMETHODCALL></SIMPLEREQ></MULTIREQ></MESSAGE></CIM>");
        }
    }
}
