using System;
using IXVEVO.ActiveSupportLibrary;
using IXVEVO.SupportFramework.Common.HPSAIssues;
using IXVEVO.SupportFramework.GARRIRAReporting;

namespace Example
{
    /// <summary>
    /// Reads the health check through the IXVEVO Active Support service and records it as one HPSA session.
    /// </summary>
    class Program
    {
        static void Main()
        {
            ActiveSupportLibrary library = new ActiveSupportLibrary();
            // False when the service is not running.
            Console.WriteLine("Active Support service running: " + library.isASLServiceStarted());
            Console.WriteLine("Health status: " + library.getHCStatus() + ", last scan " + library.getHCScanDate());
            HCResults[] results = library.getHealthCheckResults();
            foreach (HCResults result in results)
            {
                Console.WriteLine("  " + result.Severity + ": " + result.Symptom + " " + result.Guid);
            }

            HPSASession session = new HPSASession(HPSASession.LaunchPoint.StartMenu);
            session.AnalysisType = HPSASession.AnalysisTypeEnum.Manual;
            session.AddAnalysisInfo();
            // a health check without issues records the analysis alone
            if (results.Length > 0)
            {
                // Only the first result becomes an action. It is always saved as SuccessNoReboot,
                // whatever the health check found.
                new GARRIRAReporting().SaveSessionInfo(new ActionItemBase { Guid = results[0].Guid, Symptom = results[0].Symptom, Result = IssueResult.SuccessNoReboot }, false, session);
            }
            // The session is closed last, after the analysis and any action have been added.
            session.CloseSaveSession();
            Console.WriteLine("HPSA session recorded: 1 analysis, " + (results.Length > 0 ? "1 action (" + results[0].Guid + ")" : "no action") + ", handed to the uploader");
        }
    }
}
