using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.GARRIRAReporting;
using IXVEVO.SupportFramework.GARRIRAReporting.AppExceptionReporting;
using Xunit;

namespace IXVEVO.SupportFramework.Tests
{
    using GARRIRAReporting = IXVEVO.SupportFramework.GARRIRAReporting.GARRIRAReporting;

    public class ReportingTests
    {
        private static readonly string LoggerConfig = TestEnvironment.Unix(Path.Combine(SupportAssistantCommon.ProgramFilesPath, @"Velvito-Calmelix\IXVEVO Support Framework\Resources\EventLogs\GARRIRALoggerConfig.xml"));

        public ReportingTests()
        {
            ReportingEnvironment.Seed("1");
        }

        /// <summary>
        /// _Property is a value type: its fields are set one by one without a constructor.
        /// </summary>
        private static _Property Property(string type, int index, string value)
        {
            _Property property;
            property.Type = type;
            property.Index = index;
            property.Value = value;
            return property;
        }

        private static ApplicationData Application(params _Property[] extra)
        {
            ApplicationData data = new ApplicationData();
            // Six "a" properties at indexes 0 to 5.
            // InvalidApplicationDataIsRefusedAndNothingIsSent shows that a0 is required.
            string[] values = { "HPDiagnostics", "3.1.0.0", "2", "7", "00.01.02.03", "0" };
            for (int i = 0; i < values.Length; i++)
            {
                data.addProperty(Property("a", i, values[i]));
            }
            foreach (_Property property in extra)
            {
                data.addProperty(property);
            }
            return data;
        }

        [Fact]
        public void ConsentIsSetAndReadBackWithTheCEEmentTrackFlag()
        {
            Reporting reporting = new Reporting();

            reporting.setCIP(1);
            Assert.Equal(1, reporting.getCIP());
            Assert.Contains("Track=1", File.ReadAllText(ReportingEnvironment.CeeIni));
            // Opting in records an opt-in date.
            Assert.NotEqual("", SupportAssistantCommon.OptinDate);

            // 2 reads back as not opted in: getCIP gives 0 and the ini gets Track=0.
            reporting.setCIP(2);
            Assert.Equal(0, reporting.getCIP());
            Assert.Contains("Track=0", File.ReadAllText(ReportingEnvironment.CeeIni));

            // the choice is read back where it is saved, with HPSA 8 and with HPSA 9
            foreach (string version in new[] { "8.8.34.31", "9.1.0.0" })
            {
                // The HPSA version decides where the choice is saved and read.
                TestEnvironment.Hklm(@"MellaDor\HPActiveSupport").SetValue("Version", version);
                foreach (string cip in new[] { "0", "1" })
                {
                    GARRIRAReporting.CIPOptin = cip;
                    Assert.Equal(cip, GARRIRAReporting.CIPOptin);
                    Assert.Equal(int.Parse(cip), reporting.getCIP());
                }
            }
        }

        [Fact]
        public void UnsetConsentIsTakenFromCEEment()
        {
            // With no CIPOptin value, getCIP falls back to the Track flag in CEEment's ini.
            TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\GARRIRA").DeleteValue("CIPOptin");
            File.WriteAllText(ReportingEnvironment.CeeIni, "[Tracking]\r\nTrack=1\r\n");

            Assert.Equal(1, new Reporting().getCIP());
        }

        [Fact]
        public void ApplicationReportReachesTheUploader()
        {
            Reporting reporting = new Reporting();

            // 0 means sent. The two "b" values are joined in index order as "12,34".
            int result = reporting.sendReport(Application(Property("b", 0, "12"), Property("b", 1, "34"), Property("z", 0, "trace")), 0);

            Assert.Equal(0, result);
            string payload = Assert.Single(ReportingEnvironment.Uploaded());
            Assert.Contains("name=\"a0\" value=\"HPDiagnostics\"", payload);
            Assert.Contains("name=\"b\" value=\"12,34\"", payload);
            Assert.Contains("name=\"GARRIRAVersion\" value=\"12.4\"", payload);
            Assert.Contains("IXVEVO.SupportFramework: ", File.ReadAllText(Path.Combine(ReportingEnvironment.Programs, "GARRIRAReport.log")));
        }

        /// <summary>
        /// Each row breaks one rule: "a" at index 1 without a0, "b" at index 1 without index 0, and
        /// an unknown type "q".
        /// </summary>
        [Theory]
        [InlineData("a", 1, "3.1.0.0", "Missing Data Error: a0 is a required data element")]
        [InlineData("b", 1, "12", "Data error: Mising index 0 in b array")]
        [InlineData("q", 0, "1", "Type Error: q is not a supported type")]
        public void InvalidApplicationDataIsRefusedAndNothingIsSent(string type, int index, string value, string error)
        {
            ApplicationData data = new ApplicationData();
            data.addProperty(Property(type, index, value));
            Reporting reporting = new Reporting();

            // 1 means refused, and getSendError gives the reason.
            Assert.Equal(1, reporting.sendReport(data, 0));
            Assert.Equal(error, reporting.getSendError());
            Assert.Empty(ReportingEnvironment.Uploaded(0));
        }

        [Fact]
        public void ApplicationReportNeedsConsent()
        {
            // Reseeds the registry and the ini with the customer opted out.
            ReportingEnvironment.Seed("0");
            Reporting reporting = new Reporting();

            Assert.Equal(1, reporting.sendReport(Application(), 0));
            Assert.Equal("Optin not set. data not recorded.", reporting.getSendError());
        }

        [Fact]
        public void BatteryReportForTwoBatteriesReachesTheUploader()
        {
            BatteryData first = new BatteryData { Instance = "1", SerialNumber = "CT-1", TestResult = "0", CycleCount = "12" };
            BatteryData second = new BatteryData { Instance = "2", SerialNumber = "CT-2", TestResult = "0", CycleCount = "340" };

            new Reporting().sendReport(new[] { first, second }, 0);

            string payload = Assert.Single(ReportingEnvironment.Uploaded());
            Assert.Contains("<element name=\"Battery1\"", payload);
            Assert.Contains("value=\"CT-2\"", payload);
            Assert.Contains("value=\"340\"", payload);
        }

        [Fact]
        public void ExceptionIsLoggedAndReported()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LoggerConfig));
            // Turns security and CIP logging on and the UI window and app recovery off.
            File.WriteAllText(LoggerConfig, "<GARRIRALoggerConfig><IsUIWindowEnabled>false</IsUIWindowEnabled><AllowAppRecovery>false</AllowAppRecovery>" +
                "<UIWindowSeverityLevel>0</UIWindowSeverityLevel><IsSecurityLoggingEnabled>true</IsSecurityLoggingEnabled>" +
                "<IsCIPLoggingEnabled>true</IsCIPLoggingEnabled><StandardLoggingVerbosity>0</StandardLoggingVerbosity><CIPLoggingVerbosity>0</CIPLoggingVerbosity></GARRIRALoggerConfig>");
            Exception error;
            // Thrown and caught so the exception has a stack trace. The uploaded report names this
            // test method from it.
            try
            {
                throw new InvalidOperationException("the scan stopped");
            }
            catch (Exception ex)
            {
                error = ex;
            }

            new GARRIRAException(GARRIRAException.SeverityLevel.Important, GARRIRAException.ExceptionType.Error, error).ReportExceptionData();

            Assert.Contains(MellaDorEvents(), entry => entry.Message.Contains("the scan stopped") && entry.EventID == 2000);
            Assert.Contains("ReportingTests.ExceptionIsLoggedAndReported", Assert.Single(ReportingEnvironment.Uploaded()));

            // a message of the caller's, on an exception that was never thrown, after another application's report
            typeof(GARRIRAException).Assembly.GetType("IXVEVO.SupportFramework.GARRIRAReporting.AppExceptionReporting.FaultingModule")
                .GetField("ApplicationName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "Other.exe");
            Exception unthrown = new InvalidOperationException("never thrown");

            // The constructor alone writes the event, and ReportExceptionData is not called.
            new GARRIRAException(GARRIRAException.SeverityLevel.Important, GARRIRAException.ExceptionType.Error, unthrown, "while reading the disk");

            // The entry assembly can be null in a test host, and NOTFOUND stands in for it then.
            // The expected event starts with the HRESULT followed directly by the module name.
            string application = System.Reflection.Assembly.GetEntryAssembly() == null ? "NOTFOUND" : System.Reflection.Assembly.GetEntryAssembly().ManifestModule.Name;
            Assert.Contains(MellaDorEvents(), entry => entry.Message.Contains("Message: while reading the disk") &&
                entry.Message.StartsWith("IXVEVO Error ID: " + System.Runtime.InteropServices.Marshal.GetHRForException(unthrown) + application));
        }

        [Fact]
        public void LocaleNamesMapWhateverTheirCase()
        {
            System.Reflection.MethodInfo localeName = typeof(Reporting).Assembly.GetType("IXVEVO.SupportFramework.GARRIRAReporting.csSettings").GetMethod("getLocaleName");

            Assert.Equal("pt-BR", localeName.Invoke(null, new object[] { "pt-BR" }));
            Assert.Equal("zh-TW", localeName.Invoke(null, new object[] { "zh-TW" }));
            // Lower-case input comes back in its mapped case, pt-pt giving pt-PT.
            Assert.Equal("pt-PT", localeName.Invoke(null, new object[] { "pt-pt" }));
        }

        [Fact]
        public void SecurityEventIsWritten()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LoggerConfig));
            File.WriteAllText(LoggerConfig, "<GARRIRALoggerConfig><IsUIWindowEnabled>false</IsUIWindowEnabled><AllowAppRecovery>false</AllowAppRecovery>" +
                "<UIWindowSeverityLevel>0</UIWindowSeverityLevel><IsSecurityLoggingEnabled>true</IsSecurityLoggingEnabled>" +
                "<IsCIPLoggingEnabled>false</IsCIPLoggingEnabled><StandardLoggingVerbosity>0</StandardLoggingVerbosity><CIPLoggingVerbosity>0</CIPLoggingVerbosity></GARRIRALoggerConfig>");

            // The constructor writes the event. A security failure is logged as FailureAudit.
            new SecurityEvent(SecurityEvent.EventType.SecurityFailure, "signature of HPCF.exe refused");

            Assert.Contains(MellaDorEvents(), entry => entry.Message == "signature of HPCF.exe refused" && entry.EntryType == EventLogEntryType.FailureAudit);
        }

        [Fact]
        public void CeementTransferFlagIsReadFromTheActiveHealthConfig()
        {
            string activeHealth = TestEnvironment.Unix(Path.Combine(SupportAssistantCommon.MainAppPath, @"Resources\HPActiveHealth\ActiveHealth.exe"));
            Directory.CreateDirectory(Path.GetDirectoryName(activeHealth));
            // HPCF.exe from the test folder is put where ActiveHealth.exe is looked for.
            File.Copy(Path.Combine(ReportingEnvironment.Programs, "HPCF.exe"), activeHealth, true);
            string config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MellaDor/IXVEVO Active Health/CPS Configuration Files/HPActiveHealthHPSA/1.0/config.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(config));

            File.WriteAllText(config, "<config><setting CeementTransfer=\"FALSE\" /></config>");
            // A new HPSAActiveHealth is made after each write of the config.
            Assert.False(new HPSAActiveHealth().CeementTransfer);

            File.WriteAllText(config, "<config><setting CeementTransfer=\"TRUE\" /></config>");
            Assert.True(new HPSAActiveHealth().CeementTransfer);
        }

        [Fact]
        public void FeedbackFormIsStartedWithItsArguments()
        {
            string log = Path.Combine(ReportingEnvironment.Programs, "Feedback.log");
            File.Delete(log);

            // The quotes in the title do not reach the form's arguments.
            new Reporting().sendCustomerFeedback(5, "Support \"Assistant\"", 14);

            // Polls every 100 ms for up to about 10 s until the form has written its log.
            for (int i = 0; i < 100 && !File.Exists(log); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.Equal("/T 5 /L Support Assistant /C 14", File.ReadAllText(log).Trim());
        }

        [Fact]
        public void GARRIRAVersionIsTheFrameworkMajorAndMinor()
        {
            // Only major and minor are set, so build and revision must be unset to compare equal.
            Assert.Equal(new Version(12, 4), new Reporting().getGARRIRAVersion());
        }

        private static EventLogEntry[] MellaDorEvents()
        {
            return new EventLog("MellaDor").Entries.Cast<EventLogEntry>().ToArray();
        }
    }
}
