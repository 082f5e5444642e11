using System;
using System.IO;
using Microsoft.Win32;
using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.Common.HPSAIssues;
using Xunit;

namespace IXVEVO.SupportFramework.Tests
{
    public class ActionItemRuntimeTests
    {
        public ActionItemRuntimeTests()
        {
            // xUnit builds a new instance for each test, so the seed is laid down again before
            // every test.
            TestEnvironment.Seed();
        }

        [Fact]
        public void ProgressValuesAreWrittenUnderGARRIRAProgress()
        {
            TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\GARRIRA\Progress").Close();

            ActionItemRuntime.SetActiveCheckProgress("40");
            ActionItemRuntime.SetProgressResult(true);
            // The step number goes in front of the value name, so step 2 writes "2StepStatus".
            ActionItemRuntime.SetProgressResult(true, 2);
            ActionItemRuntime.SetCancelResult(true);
            RegistryKey progress = TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\GARRIRA\Progress");
            Assert.Equal("40", progress.GetValue("AnalysisStep"));
            Assert.Equal("True", progress.GetValue("StepStatus"));
            Assert.Equal("True", progress.GetValue("2StepStatus"));
            Assert.Equal("True", progress.GetValue("Cancel"));

            ActionItemRuntime.ResetProgressResult();
            Assert.Equal("False", TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\GARRIRA\Progress").GetValue("2StepStatus"));
        }

        [Fact]
        public void LastRunIsStampedInUniversalTime()
        {
            new ActionItemRuntime().SetHealthCheckLastRun();

            // LastRun reads month+day+year+hour+minute+second, so "12+1+2026+10+5+0" is 1 December
            // 2026, 10:05:00.
            string[] parts = ((string)TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\HPHC").GetValue("LastRun")).Split('+');
            DateTime stamp = new DateTime(int.Parse(parts[2]), int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[3]), int.Parse(parts[4]), int.Parse(parts[5]));
            // The stamp must be within a minute of UtcNow, so a stamp in local time fails wherever
            // local time is more than a minute off UTC.
            Assert.InRange((DateTime.UtcNow - stamp).TotalMinutes, -1, 1);
        }

        /// <summary>
        /// The item's own lists win: "0" is in "0;5" and fails, though on its own it means success
        /// (next test). A code in no list falls back: 1602 cancels, 3010 needs a reboot and 259
        /// fails. An empty or unknown code gives FailUnknownReturnCode.
        /// </summary>
        [Theory]
        [InlineData("7", IssueResult.SuccessNoReboot)]
        [InlineData("0", IssueResult.FailInstall)]
        [InlineData("8", IssueResult.Cancel)]
        [InlineData("9", IssueResult.SuccessReboot)]
        [InlineData("1602", IssueResult.Cancel)]
        [InlineData("3010", IssueResult.SuccessReboot)]
        [InlineData("259", IssueResult.FailInstall)]
        [InlineData("", IssueResult.FailUnknownReturnCode)]
        [InlineData("42", IssueResult.FailUnknownReturnCode)]
        public void ExitCodesMapToResultsItemCodesFirst(string exitCode, IssueResult expected)
        {
            ActionItemBase item = new ActionItemBase
            {
                SPExitCode = exitCode,
                NoRebootSuccessReturnCode = "7",
                NoRebootFailureReturnCode = "0;5",
                NoRebootCancelReturnCode = "8",
                RebootSuccessReturnCode = "9"
            };

            new ActionItemRuntime().SetMappingInstallationResult(item);

            Assert.Equal(expected, item.Result);
        }

        [Fact]
        public void DefaultExitCodesApplyWhenTheItemHasNoLists()
        {
            ActionItemBase item = new ActionItemBase { SPExitCode = "0" };

            new ActionItemRuntime().SetMappingInstallationResult(item);

            Assert.Equal(IssueResult.SuccessNoReboot, item.Result);
        }

        [Fact]
        public void IssueIsDetectedWhenTheHealthCheckListsIt()
        {
            string logs = TestEnvironment.Unix(SupportAssistantCommon.LogsPath);
            Directory.CreateDirectory(logs);
            File.WriteAllText(Path.Combine(logs, "HealthCheckAC.xml"), "<HC_ACheck><ISSUE GUID='{A1}' /></HC_ACheck>");

            ActionItemRuntime runtime = new ActionItemRuntime();

            Assert.True(runtime.IsIssueDetected("{A1}"));
            Assert.False(runtime.IsIssueDetected("{B2}"));
        }
    }
}
