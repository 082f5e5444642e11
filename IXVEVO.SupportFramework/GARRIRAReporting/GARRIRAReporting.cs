using System;
using IXVEVO.SupportFramework.Common.HPSAIssues;
using IXVEVO.SupportFramework.Common.AppProperties;
using Microsoft.Win32;
using IXVEVO.SupportFramework.ServiceManager.Interfaces;


namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    public class GARRIRAReporting
    {
        /// <summary>
        /// Static, so it is shared by every instance. AddResourceReporting resets it on each call.
        /// </summary>
        private static bool _isNotSendGARRIRAReport = false;
        public static bool NotSendGARRIRAReport
        {
            get
            {
                return _isNotSendGARRIRAReport;
            }
            set
            {
                _isNotSendGARRIRAReport = value;
            }
        }

        public string CurrentPageIndex { get; set; }

        /// <summary>
        /// Read from the machine-wide key, with a path prefix from SharedCommon.Set64BitPath(). A
        /// missing key or value gives an empty string.
        /// </summary>
        public static string CIPOptin
        {
            get
            {
                using (RegistryKey newKey = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA"))
                {
                    if (newKey != null)
                    {
                        return (string) newKey.GetValue("CIPOptin", "");
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            set
            {
                ServiceInterface.Instance.SaveCIPOption(value);
                csSettings.setCeementOptin(value);
                // set date if required
                if (!csSettings.isOptinDateSet() && csSettings.getSendData(value) == "1")
                {
                    // The opt-in date is written only once, and only when the new option maps to
                    // sending data "1". Later changes keep the first date.
                    csSettings.setOptinDate();
                }
            }
        }


        public void SaveSessionInfo(ActionItemBase activeCheckResult, bool bOnlyDetected, HPSASession SFSession)
        {
            try
            {
                SFSession.ActionGuid = activeCheckResult.Guid;
                // the session writes the name into its XML as it is
                SFSession.ActionName = System.Web.HttpUtility.HtmlEncode(activeCheckResult.Symptom);
                SFSession.ActionResult = activeCheckResult.Result;
                SFSession.ActionSoftPaq = activeCheckResult.SPName;
                SFSession.ActionType = activeCheckResult.ActionType;
                SFSession.SPExitCode = activeCheckResult.SPExitCode;
                if (activeCheckResult.ActionType == ActionTypeEnum.Bundle)
                {
                    SFSession.ActionName = System.Web.HttpUtility.HtmlEncode(activeCheckResult.Symptom);
                }
                else if (activeCheckResult.ActionType == ActionTypeEnum.Optional)
                {
                    SFSession.ActionName = System.Web.HttpUtility.HtmlEncode(activeCheckResult.Symptom);
                }
                // Device items report their SoftwareId in place of the SoftPaq name set above.
                if (activeCheckResult is Common.Devices.DeviceActionItem) SFSession.ActionSoftPaq = ((Common.Devices.DeviceActionItem)activeCheckResult).SoftwareId;
                SFSession.ActionImportance = activeCheckResult.ActionImportance;

                // The status from bOnlyDetected is only a default. The result checks below must
                // stay after it so that ignored, uninstalled or skipped results override it.
                if (bOnlyDetected) SFSession.ActionStatus = HPSASession.ActionStatusEnum.NoAction;
                else SFSession.ActionStatus = HPSASession.ActionStatusEnum.Applied;

                if (SFSession.ActionResult == IssueResult.Ignored_OnReboot || SFSession.ActionResult == IssueResult.Ignored_SilentMode || SFSession.ActionResult == IssueResult.Ignored_UserChoice)
                    SFSession.ActionStatus = HPSASession.ActionStatusEnum.Ignored;
                else if (SFSession.ActionResult == IssueResult.Ignored_Uninstall)
                    SFSession.ActionStatus = HPSASession.ActionStatusEnum.Deleted;
                else if (SFSession.ActionResult == IssueResult.Skipped)
                    SFSession.ActionStatus = HPSASession.ActionStatusEnum.Skipped;

                // Called only after every field is filled, so the recorded entry carries the final
                // status.
                SFSession.AddActionInfo();
            }
            catch (Exception ex)
            {
                // Failures are reported here and not rethrown, so the caller carries on without
                // knowing the action was not recorded.
                AppExceptionReporting.GARRIRAException appException = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, ex);
                appException.ReportExceptionData();
            }
        }


        public void ClearGASession(HPSASession SFSession)
        {

            // A null session is a no-op. AssistSurvey is not reset here.
            if (SFSession != null)
            {
                SFSession.AssistAnalysis = 0;
                SFSession.AssistContact = "";
                SFSession.AssistDuration = "";
                SFSession.AssistInformation = 0;
                SFSession.AssistLocation = "";
                SFSession.AssistProblemText = "";
                SFSession.AssistSessionCaseID = "";
                SFSession.AssistSurveyID = "";
            }
        }

        public void SaveGetAssistSession(HPSASession SFSession)
        {
            TimeSpan elapsedTime = DateTime.Now - SFSession.AssistDurationTime;
            SFSession.AssistDuration = elapsedTime.Days.ToString() + "." + elapsedTime.Hours.ToString() + "." + elapsedTime.Minutes.ToString() + "." + elapsedTime.Seconds.ToString();
            SFSession.AssistSurveyID = "n/a";
            SFSession.AssistSurvey = 0;
            SFSession.AddGetAssistInfo();
            // Cleared only after AddGetAssistInfo has recorded the values, so the next assist
            // starts from empty fields.
            ClearGASession(SFSession);
        }

        /// <summary>
        /// when serving a package, component or silent uninstall report, the App Launch Point will have already been set to 60 in 
        /// Agent and should not be overwritten
        /// </summary>
        public void AddResourceReporting(string isSelfReporting, int launchpoint, int result, string resourceName)
        {
            try
            {
                // Reset on every call so that a launch point of 60 from an earlier call does not
                // carry over.
                NotSendGARRIRAReport = false;
                if (launchpoint == 60)
                {
                    NotSendGARRIRAReport = true;
                }
                // A report is built and sent only when isSelfReporting is exactly "0". Any other
                // value sends nothing.
                if (isSelfReporting == "0")
                {
                    Reporting objReporting = new Reporting();
                    ApplicationData objAppData = new ApplicationData();
                    _Property prop;

                    // Index values 0 to 5 follow the order in which the properties are added
                    // below.
                    prop.Value = resourceName;
                    prop.Index = 0;
                    prop.Type = "a";


                    _Property prop1;
                    prop1.Value = SupportAssistantCommon.ApplicationVersion;
                    prop1.Index = 1;
                    prop1.Type = "a";

                    _Property prop2;
                    prop2.Value = "0";
                    prop2.Index = 2;
                    prop2.Type = "a";

                    _Property prop3;
                    prop3.Value = launchpoint.ToString();
                    prop3.Index = 3;
                    prop3.Type = "a";

                    _Property prop4;
                    prop4.Value = "00.00.00.00";
                    prop4.Index = 4;
                    prop4.Type = "a";


                    _Property prop5;
                    prop5.Value = result.ToString();
                    prop5.Index = 5;
                    prop5.Type = "a";

                    objAppData.addProperty(prop);
                    objAppData.addProperty(prop1);
                    objAppData.addProperty(prop2);
                    objAppData.addProperty(prop3);
                    objAppData.addProperty(prop4);
                    objAppData.addProperty(prop5);
                    if (objReporting.sendReport(objAppData, 0) != 0)
                    {
                        if (SupportAssistantCommon.IsTestMode) { }

                    }

                }
            }
            catch (Exception ex)
            {
                AppExceptionReporting.GARRIRAException appException = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, ex);
                appException.ReportExceptionData();
            }

        }


        public void ReportSearch(string query)
        {
            try
            {

                GetAssistData objGAData = new GetAssistData();

                objGAData.Contact = "GARRIRASearch";
                objGAData.NewRequest = 0;
                objGAData.Duration = "00.00.00.00";
                objGAData.Category = 100; // 100 for self help report
                objGAData.Timeframe = 2;
                objGAData.Analysis = 0;

                // Cut to the first 255 characters. A null query throws here, and the empty catch
                // drops the report silently.
                if (query.Length > 255)
                    objGAData.Problem = query.Substring(0,255);
                else
                    objGAData.Problem = query;

                Reporting objReporting = new Reporting();
                objReporting.sendReport(objGAData, true);
            }
            catch (Exception)
            {
            }

        }


        public void ReportSearchAsCustomerFeedback(string query)
        {
            //get current path index.
            try
            {
                Reporting objReporting = new Reporting();
                // The page index is copied before sending so the report carries the page the
                // search came from.
                objReporting.CurrentPageIndex = CurrentPageIndex;
                // Any failure is swallowed, so the caller never learns whether the feedback was
                // sent.
                objReporting.SendSearchIISReport(query);
            }
            catch(Exception)
            {

            }
        }

        

    }
}
