using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.Common.Config;
using IXVEVO.SupportFramework.GARRIRABasicResource;
using IXVEVO.SupportFramework.GARRIRAReporting;
using Xunit;

namespace IXVEVO.SupportFramework.Tests
{
    public class CustomerFeedbackTests
    {
        private readonly string appPath;
        private readonly string hpcf;

        public CustomerFeedbackTests()
        {
            ReportingEnvironment.Seed("1");
            appPath = TestEnvironment.Unix(SupportAssistantCommon.MainAppPath);
            // Test is "false" so that test mode does not force the prompt. The HPCF log is deleted
            // so that WaitForLines sees only lines from the current test.
            TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\HPHC").SetValue("Test", "false");
            hpcf = Path.Combine(appPath, "Resources/HPCF.exe");
            File.Delete(Path.ChangeExtension(hpcf, ".log"));
        }

        [Fact]
        public void PromptIsShownInTestModeAndNeverWithoutConsent()
        {
            ReportingEnvironment.Seed("0");
            // After Seed("0") no prompt is shown. Turning on test mode then shows it even though
            // that seed is still in effect.
            Assert.False(new CustomerFeedback().ShowFeedbackPrompt("contact"));

            TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\HPHC").SetValue("Test", "true");
            Assert.True(new CustomerFeedback().ShowFeedbackPrompt("contact"));
        }

        [Fact]
        public void PromptFollowsTheSurveyPercentageOfTheConfiguration()
        {
            // A context with its own percentage of 100 ("contact") is always prompted. A context
            // falling back to the default of -1 ("home") is not.
            CommonTests.WriteConfig(appPath, "GARRIRA_Config40.dll",
                "<GARRIRA_CONFIG><GENERAL><SurveyPctContactOption>100</SurveyPctContactOption><SurveyPctDefault>-1</SurveyPctDefault></GENERAL></GARRIRA_CONFIG>");
            Configuration.Instance.Load(true);

            Assert.True(new CustomerFeedback().ShowFeedbackPrompt("contact"));
            Assert.False(new CustomerFeedback().ShowFeedbackPrompt("home"));
        }

        [Fact]
        public void FeedbackProgramIsStartedWithTheApplicationAndContext()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(hpcf));
            File.Copy(Path.Combine(TestEnvironment.Programs, "HPCF.exe"), hpcf, true);
            // Every launch passes this prefix, ending in the entry assembly's name and an
            // underscore.
            string app = "HPTCE 2 GARRIRA SysConfig " + Assembly.GetEntryAssembly().GetName().Name + "_";

            new CustomerFeedback().LaunchCustomerFeedback(1);
            // The first launch's line must appear before the second launch starts. The int
            // overload appends " /Lp=" and the launch point, while the string overload ends with
            // the context.
            WaitForLines(Path.ChangeExtension(hpcf, ".log"), 1);
            new CustomerFeedback().LaunchCustomerFeedback("help");

            string[] lines = WaitForLines(Path.ChangeExtension(hpcf, ".log"), 2);
            Assert.Contains(lines, line => line.StartsWith(app) && line.EndsWith(" 1 /Lp=" + HPSASession.HPSALaunchPoint));
            Assert.Contains(lines, line => line.StartsWith(app) && line.EndsWith(" help"));
        }

        [Fact]
        public void NothingStartsWithoutTheFeedbackProgram()
        {
            File.Delete(hpcf);

            new CustomerFeedback().LaunchCustomerFeedback("help");

            // Allows time for a process to write its log, so an absent log means nothing was
            // started.
            Thread.Sleep(500);
            Assert.False(File.Exists(Path.ChangeExtension(hpcf, ".log")));
        }

        [Fact]
        public void ResourceTranslationsFollowTheLanguageAndTheTestLanguage()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            uiSettings settings = new uiSettings();
            settings.loadTranslations("ResourceTranslations.xml");
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("Audiotest", settings.getTranslatedString("TITLE"));

                // uiSettings reads test_lang from this key, and it overrides the de-DE thread
                // culture.
                TestEnvironment.Hklm(@"Velvito-Calmelix\HPActiveSupport\HPHC").SetValue("test_lang", "en-US");
                Assert.Equal("Audio check", settings.getTranslatedString("TITLE"));
            }
            finally
            {
                TestEnvironment.Hklm(@"Velvito-Calmelix\HPActiveSupport\HPHC").SetValue("test_lang", "False");
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void WindowTextsComeFromTheShippedTranslations()
        {
            Type settingsType = typeof(CustomerFeedback).Assembly.GetType("IXVEVO.SupportFramework.GARRIRACustomResource.csSettings");
            // csSettings is reached by reflection. CreateInstance with true allows a non-public
            // constructor.
            object settings = Activator.CreateInstance(settingsType, true);
            MethodInfo translate = settingsType.GetMethod("getResourceTranslation", BindingFlags.Instance | BindingFlags.NonPublic);

            Assert.Equal("Help improve IXVEVO products", translate.Invoke(settings, new object[] { "IMPROVE_Title" }));
            Assert.Equal("Manufacturing date of the PC", translate.Invoke(settings, new object[] { "COLLECTED_DATA18" }));
        }

        private static string[] WaitForLines(string file, int count)
        {
            // Polls for up to 100 × 100 ms, about 10 s, then reads anyway. If the file never
            // appears, ReadAllLines throws.
            for (int i = 0; i < 100 && (!File.Exists(file) || File.ReadAllLines(file).Length < count); i++)
            {
                Thread.Sleep(100);
            }
            return File.ReadAllLines(file);
        }
    }
}
