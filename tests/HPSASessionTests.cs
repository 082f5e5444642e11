using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using IXVEVO.SupportFramework.Common.Devices;
using IXVEVO.SupportFramework.Common.HPSAIssues;
using IXVEVO.SupportFramework.GARRIRAReporting;
using Xunit;

namespace IXVEVO.SupportFramework.Tests
{
    using GARRIRAReporting = IXVEVO.SupportFramework.GARRIRAReporting.GARRIRAReporting;

    /// <summary>
    /// The web-log server is a local HttpListener, and its address is seeded as IISServer in the
    /// registry.
    /// </summary>
    public class HPSASessionTests : IDisposable
    {
        private static readonly string Framework = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Velvito-Calmelix/IXVEVO Support Framework");
        private static readonly string Template = Path.Combine(Framework, "Logs/Temp/HPSA/template.xml");
        private readonly HttpListener webLog = new HttpListener();
        private readonly GARRIRAReporting facade = new GARRIRAReporting();

        public HPSASessionTests()
        {
            // The customer is opted in, so sessions are reported.
            ReportingEnvironment.Seed("1");
            // Clears the session template and the actions of earlier tests, because the tests
            // check whether template.xml exists.
            foreach (string folder in new[] { "Logs/Temp/HPSA", "Actions" })
            {
                if (Directory.Exists(Path.Combine(Framework, folder)))
                {
                    Directory.Delete(Path.Combine(Framework, folder), true);
                }
            }
            // Port 0 lets the system choose a free port. The port is released so that the
            // HttpListener can take it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string server = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            webLog.Prefixes.Add(server);
            webLog.Start();
            TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\GARRIRA\Reporting").SetValue("IISServer", server);
        }

        public void Dispose()
        {
            webLog.Close();
            // The flag is static, so it is reset here or later tests would send no report.
            GARRIRAReporting.NotSendGARRIRAReport = false;
        }

        /// <summary>
        /// The next request the web-log server receives, answered 404 as the real one does.
        /// </summary>
        private Task<string> NextWebLogRequest()
        {
            return Task.Run(() =>
            {
                // GetContext blocks until a request arrives, so the task is started before the
                // code that sends it.
                HttpListenerContext context = webLog.GetContext();
                context.Response.StatusCode = 404;
                context.Response.Close();
                return context.Request.RawUrl;
            });
        }

        [Fact]
        public void SessionWithActionsAnalysisAndAssistIsSentOnceWhenClosed()
        {
            HPSASession session = new HPSASession(HPSASession.LaunchPoint.StartMenu);
            facade.SaveSessionInfo(new ActionItemBase { Guid = "{A1}", Symptom = "BIOS & ME's update", ActionType = ActionTypeEnum.Update, SPName = "sp1001", SPExitCode = "0", Result = IssueResult.SuccessNoReboot }, false, session);
            facade.SaveSessionInfo(new DeviceActionItem { Guid = "{A2}", Symptom = "Printer <driver>", ActionType = ActionTypeEnum.Bundle, SoftwareId = "SW-22", Result = IssueResult.Ignored_UserChoice }, false, session);
            session.UpdateActionStatus("{A1}", IssueResult.SuccessReboot);
            session.AnalysisType = HPSASession.AnalysisTypeEnum.Manual;
            session.AnalysisDownload = "3";
            session.AddAnalysisInfo();
            session.AssistContact = "chat";
            session.AssistDurationTime = DateTime.Now;
            facade.SaveGetAssistSession(session);

            new HPSASession(HPSASession.LaunchPoint.Desktop);
            // With 0, Uploaded reads at once without waiting. Opening a second session sends
            // nothing of the first.
            Assert.Empty(ReportingEnvironment.Uploaded(0));
            session.CloseSaveSession();

            string payload = Assert.Single(ReportingEnvironment.Uploaded());
            Assert.Contains("<session-tracking-info", payload);
            Assert.Contains("name=\"GUID\" value=\"{A1}\"", payload);
            // The symptom is XML-escaped: & becomes &amp; and the apostrophe is kept.
            Assert.Contains("name=\"Name\" value=\"BIOS &amp; ME's update\"", payload);
            Assert.Contains("name=\"Result\" value=\"2\"", payload);
            Assert.Contains("name=\"SoftPAQ\" value=\"SW-22\"", payload);
            Assert.Contains("name=\"Name\" value=\"Printer &lt;driver&gt;\"", payload);
            Assert.Contains("name=\"Status\" value=\"2\"", payload);
            Assert.Contains("<element name=\"Analysis\"", payload);
            Assert.Contains("value=\"chat\"", payload);
            // Closing the session removes its template.
            Assert.False(File.Exists(Template));
        }

        [Fact]
        public void ActionAlreadyInTheActionLogIsNotAddedAgainWhenOnlyDetected()
        {
            // Records "Audio driver" with softpaq sp77 in the action log beforehand.
            new Reporting().sendReport(new ActionData { GUID = "{L1}", Name = "Audio driver", Type = 0, Source = 0, Softpaq = "sp77", Status = 1 });
            HPSASession session = new HPSASession(HPSASession.LaunchPoint.StartMenu);

            // True means only detected: the same name and softpaq are already logged, so no action
            // element is added.
            facade.SaveSessionInfo(new ActionItemBase { Guid = "{L2}", Symptom = "Audio driver", SPName = "sp77" }, true, session);
            Assert.False(session.ContainsActionElement);

            // The same action, now not only detected, is added.
            facade.SaveSessionInfo(new ActionItemBase { Guid = "{L2}", Symptom = "Audio driver", SPName = "sp77" }, false, session);
            Assert.True(session.ContainsActionElement);

            // the open session reopened takes actions too
            HPSASession reopened = new HPSASession(true);
            facade.SaveSessionInfo(new ActionItemBase { Guid = "{L3}", Symptom = "Video driver", SPName = "sp78" }, false, reopened);
            Assert.True(reopened.ContainsActionElement);
        }

        [Fact]
        public void SessionThatSendsNoReportIsClearedAndLoggedOnTheWeb()
        {
            HPSASession session = new HPSASession(HPSASession.LaunchPoint.StartMenu);
            Assert.True(File.Exists(Template));
            Task<string> request = NextWebLogRequest();
            // Set after the session opened, so it is created normally and only its close skips the
            // report.
            GARRIRAReporting.NotSendGARRIRAReport = true;

            session.CloseSaveSession();

            Assert.False(File.Exists(Template));
            // A missing request fails after 10 s instead of hanging the run.
            Assert.True(request.Wait(10000));
            Assert.StartsWith("/HPSASession.html?sessionId=", request.Result);
            Assert.EndsWith("&lu=1", request.Result);
        }

        [Fact]
        public void SearchIsReportedWithTheQueryCutTo255Characters()
        {
            facade.ReportSearch(new string('q', 300));

            string payload = Assert.Single(ReportingEnvironment.Uploaded());
            // A 300-character query is cut to its first 255 characters.
            Assert.Contains("value=\"" + new string('q', 255) + "\"", payload);
            Assert.DoesNotContain(new string('q', 256), payload);
        }

        [Fact]
        public void SearchFeedbackIsLoggedOnTheWebWithThePage()
        {
            Task<string> request = NextWebLogRequest();
            facade.CurrentPageIndex = "402";

            facade.ReportSearchAsCustomerFeedback("battery drains fast");

            Assert.True(request.Wait(10000));
            // Here spaces are %20, while the feedback query encodes them as +.
            Assert.StartsWith("/SearchFeedback.html?q=battery%20drains%20fast&pi=402&", request.Result);
        }

        [Fact]
        public void ResourceUsageIsReported()
        {
            facade.AddResourceReporting("0", 7, 1, "Audio check");

            string payload = Assert.Single(ReportingEnvironment.Uploaded());
            Assert.Contains("name=\"a0\" value=\"Audio check\"", payload);
            Assert.Contains("name=\"a5\" value=\"1\"", payload);
        }
    }
}
