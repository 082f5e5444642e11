using System;
using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.Common.Utilities;
using Microsoft.Win32;
using System.Xml;
using System.IO;
using System.Collections.Generic;
namespace IXVEVO.SupportFramework.Common.HPSAIssues
{
    /// <summary>
    /// Static members write progress and cancel flags under GARRIRA\Progress. Instance members
    /// write HPHC run timestamps, map installer exit codes to an IssueResult, and look up issues in
    /// the XML lists.
    /// </summary>
    public class ActionItemRuntime
    {
        /// <summary>
        /// Stores the value as given, so callers decide its format.
        /// </summary>
        public static void SetActiveCheckProgress(string sPercentDownload)
        {
            try
            {
                // OpenSubKey returns null if the key is missing, and the resulting exception is
                // caught here. In that case nothing is written and the caller gets no error. The
                // exception is logged only when debug logging is on.
                using (Microsoft.Win32.RegistryKey rkBase = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + SharedCommon.Set64BitPath() +
                "MellaDor\\HPActiveSupport\\GARRIRA\\Progress", true))
                {
                    rkBase.SetValue("AnalysisStep", sPercentDownload);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetActiveCheckProgress" + ex.Message, DebugLog.IndentType.None);
                }
            }
        }

        public static void SetProgressResult(bool result)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey rkBase = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + SharedCommon.Set64BitPath() +
                "MellaDor\\HPActiveSupport\\GARRIRA\\Progress", true))
                {
                    rkBase.SetValue("StepStatus", result);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetActiveCheckProgress" + ex.Message, DebugLog.IndentType.None);
                }
            }
        }

        public static void SetProgressResult(bool result, int step)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey rkBase = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + SharedCommon.Set64BitPath() +
                "MellaDor\\HPActiveSupport\\GARRIRA\\Progress", true))
                {
                    // The value name is the step number followed by "StepStatus", so step 3 writes
                    // "3StepStatus".
                    rkBase.SetValue(step + "StepStatus", result);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetActiveCheckProgress" + ex.Message, DebugLog.IndentType.None);
                }
            }
        }

        public static void ResetProgressResult()
        {
            try
            {
                using (Microsoft.Win32.RegistryKey rkBase = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + SharedCommon.Set64BitPath() +
                "MellaDor\\HPActiveSupport\\GARRIRA\\Progress", true))
                {
                    // SetValue stores a bool as the string "True" or "False", so these strings
                    // match what SetProgressResult(false, step) writes. Only steps 1 to 5 are
                    // reset. A higher step written by the overload keeps its old value.
                    rkBase.SetValue("1StepStatus", "False");
                    rkBase.SetValue("2StepStatus", "False");
                    rkBase.SetValue("3StepStatus", "False");
                    rkBase.SetValue("4StepStatus", "False");
                    rkBase.SetValue("5StepStatus", "False");
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in ClearProgressResult" + ex.Message, DebugLog.IndentType.None);
                }
            }
        }

        public void SetHealthCheckLastRun()
        {
            // These instance setters have no try/catch, so a failing SetValue reaches the caller.
            // A missing key is skipped without writing anything.
            Microsoft.Win32.RegistryKey reghc = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + SharedCommon.Set64BitPath() + "MellaDor\\HPActiveSupport\\HPHC", true);

            if (reghc != null)
            {
                // This method stores UTC time, while the LastRunScanUpdate and LastRunScanMessage
                // methods store local time.
                DateTime dateTime = DateTime.Now.ToUniversalTime();
                string tMonth = dateTime.Month.ToString();
                string tDay = dateTime.Day.ToString();
                string tYear = dateTime.Year.ToString();
                string tHour = dateTime.Hour.ToString();
                string tMinute = dateTime.Minute.ToString();
                string tSecond = dateTime.Second.ToString();

                // The order is month, day, year, hour, minute, second, joined by "+" with no zero
                // padding. So 9:05:00 on day 7 of month 3 gives "3+7+<year>+9+5+0", and the string
                // length varies.
                String tvalue = tMonth + "+" + tDay + "+" + tYear + "+" + tHour + "+" + tMinute + "+" + tSecond;
                reghc.SetValue("LastRun", tvalue);
                reghc.Close();
            }
        }
        public void SetHealthCheckLastUpdateRun()
        {
            Microsoft.Win32.RegistryKey reghc = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + SharedCommon.Set64BitPath() + "MellaDor\\HPActiveSupport\\HPHC", true);

            if (reghc != null)
            {
                DateTime dateTime = DateTime.Now;
                string tMonth = dateTime.Month.ToString();
                string tDay = dateTime.Day.ToString();
                string tYear = dateTime.Year.ToString();
                string tHour = dateTime.Hour.ToString();
                string tMinute = dateTime.Minute.ToString();
                string tSecond = dateTime.Second.ToString();

                String tvalue = tMonth + "+" + tDay + "+" + tYear + "+" + tHour + "+" + tMinute + "+" + tSecond;
                reghc.SetValue("LastRunScanUpdate", tvalue);
                reghc.Close();
            }
        }
        public void SetHealthCheckLastMessageRun()
        {
            Microsoft.Win32.RegistryKey reghc = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + SharedCommon.Set64BitPath() + "MellaDor\\HPActiveSupport\\HPHC", true);

            if (reghc != null)
            {
                DateTime dateTime = DateTime.Now;
                string tMonth = dateTime.Month.ToString();
                string tDay = dateTime.Day.ToString();
                string tYear = dateTime.Year.ToString();
                string tHour = dateTime.Hour.ToString();
                string tMinute = dateTime.Minute.ToString();
                string tSecond = dateTime.Second.ToString();

                String tvalue = tMonth + "+" + tDay + "+" + tYear + "+" + tHour + "+" + tMinute + "+" + tSecond;
                reghc.SetValue("LastRunScanMessage", tvalue);
                reghc.Close();
            }
        }
        /// <summary>
        /// Writes the flag as the string "True" or "False" under the same Progress key as the step
        /// statuses.
        /// </summary>
        public static void SetCancelResult(bool result)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey rkBase = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + SharedCommon.Set64BitPath() +
               "MellaDor\\HPActiveSupport\\GARRIRA\\Progress", true))
                {
                    rkBase.SetValue("Cancel", result);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetActiveCheckProgress" + ex.Message, DebugLog.IndentType.None);
                }
            }
        }

        /// <summary>
        /// Sets diSoftPaq.Result from diSoftPaq.SPExitCode. Each return-code property holds a list
        /// of codes separated by semicolons. An empty property leaves its list empty.
        /// </summary>
        public void SetMappingInstallationResult(ActionItemBase diSoftPaq)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("SetMappingInstallationResult", DebugLog.IndentType.None);
            }
            string exitCode = diSoftPaq.SPExitCode;
            List<string> noRebootSuccessCodeList = new List<string>();
            List<string> noRebootFailureCodeList = new List<string>();
            List<string> rebootSuccessCodeList = new List<string>();
            List<string> noRebootCancelCodeList = new List<string>();
            if (!string.IsNullOrEmpty(diSoftPaq.NoRebootSuccessReturnCode))
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("NoRebootSuccessReturnCode=" + diSoftPaq.NoRebootSuccessReturnCode, DebugLog.IndentType.None);
                }
                noRebootSuccessCodeList = new List<string>(diSoftPaq.NoRebootSuccessReturnCode.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            }

            if (!string.IsNullOrEmpty(diSoftPaq.NoRebootFailureReturnCode))
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("NoRebootFailureReturnCode=" + diSoftPaq.NoRebootFailureReturnCode, DebugLog.IndentType.None);
                }
                noRebootFailureCodeList = new List<string>(diSoftPaq.NoRebootFailureReturnCode.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            }

            if (!string.IsNullOrEmpty(diSoftPaq.RebootSuccessReturnCode))
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("RebootSuccessReturnCode=" + diSoftPaq.RebootSuccessReturnCode, DebugLog.IndentType.None);
                }
                rebootSuccessCodeList = new List<string>(diSoftPaq.RebootSuccessReturnCode.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries));

            }

            if (!string.IsNullOrEmpty(diSoftPaq.NoRebootCancelReturnCode))
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("NoRebootCancelReturnCode=" + diSoftPaq.NoRebootCancelReturnCode, DebugLog.IndentType.None);
                }
                noRebootCancelCodeList = new List<string>(diSoftPaq.NoRebootCancelReturnCode.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries));

            }


            // Checks run in a fixed order, so an exit code listed in more than one of the
            // package's lists takes the first match: no-reboot success, then failure, then cancel,
            // then reboot success. For example, "0;;5" in NoRebootSuccessReturnCode splits to "0"
            // and "5", and exit code "5" maps to SuccessNoReboot. Matching is exact string
            // comparison with no trimming, so " 5" would not match.
            if (noRebootSuccessCodeList.Contains(exitCode))
            {
                diSoftPaq.Result = IssueResult.SuccessNoReboot;
            }
            else if (noRebootFailureCodeList.Contains(exitCode))
            {
                diSoftPaq.Result = IssueResult.FailInstall;
            }
            else if (noRebootCancelCodeList.Contains(exitCode))
            {
                diSoftPaq.Result = IssueResult.Cancel;
            }
            else if (rebootSuccessCodeList.Contains(exitCode))
            {
                diSoftPaq.Result = IssueResult.SuccessReboot;
            }
            else if (string.IsNullOrEmpty(exitCode))
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("ExitCode is empty.", DebugLog.IndentType.None);
                }
                diSoftPaq.Result = IssueResult.FailUnknownReturnCode;
            }
            else if (exitCode == "0")
            {
                diSoftPaq.Result = IssueResult.SuccessNoReboot;

            }
            else if (exitCode == "1602")
            {
                diSoftPaq.Result = IssueResult.Cancel;
            }
            else if (exitCode == "3010")
            {
                diSoftPaq.Result = IssueResult.SuccessReboot;
            }
            else if (exitCode == "259")
            {
                diSoftPaq.Result = IssueResult.FailInstall;
            }
            else
            {
                diSoftPaq.Result = IssueResult.FailUnknownReturnCode;
            }
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("Mapped result= " + diSoftPaq.Result, DebugLog.IndentType.None);
            }
        }



        public bool IsIssueDetected(string strGuid)
        {
            try
            {
                XmlDocument xmldocIssueList = new XmlDocument();
                xmldocIssueList.Load(Path.Combine(SupportAssistantCommon.LogsPath, "HealthCheckAC.xml"));
                // strGuid is placed inside the quoted XPath literal as is. A GUID containing an
                // apostrophe makes the query invalid and ends in the catch below.
                XmlNode node = xmldocIssueList.SelectSingleNode("HC_ACheck/ISSUE[@GUID='" + strGuid + "']");
                if (node == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }


            }
            catch
            {
                return false;
            }
        }

        public bool IsPendingIssue(string strGuid)
        {
            return false;
        }

        public bool IsIgnoredIssue(string strGuid)
        {
            return false;
        }

        public int GetFailedIssueRetryCount(string strGuid)
        {
            return 0;
        }
        public bool IsFailedIssue(string strGuid)
        {
            return false;
        }

        public bool CheckIssueAddressAvailable(string strGuid, bool isMessage)
        {
            try
            {
                string strIssueFile = Path.Combine(ACLMCommon.ActiveCheckPath, "objects\\issuelist.xml");
                string strPLFile = Path.Combine(ACLMCommon.ActiveCheckPath, "product_line\\issuelist.xml");
                XmlNode nodeIssue = null;
                if (File.Exists(strIssueFile))
                {
                    string strPayload = File.ReadAllText(strIssueFile);
                    XmlDocument xmld = new XmlDocument();
                    xmld.LoadXml(strPayload);
                    nodeIssue = xmld.SelectSingleNode("ISSUELIST/ISSUE[@GUID='" + strGuid + "']");

                }
                // The product_line list is consulted only when the objects list is absent or has
                // no ISSUE with this GUID. The objects list takes precedence.
                if (File.Exists(strPLFile) && (nodeIssue == null))
                {
                    string strPayload = File.ReadAllText(strPLFile);
                    XmlDocument xmld = new XmlDocument();
                    xmld.LoadXml(strPayload);
                    nodeIssue = xmld.SelectSingleNode("ISSUELIST/ISSUE[@GUID='" + strGuid + "']");

                }

                if (isMessage)
                {
                    // For a message, the issue must also have a result file named <guid>.xml in
                    // HealthCheckGuidPath. The issue entry alone is not enough.
                    bool resultFile = File.Exists(Path.Combine(ACLMCommon.HealthCheckGuidPath, strGuid + ".xml"));
                    if (isMessage && resultFile)
                    {
                        if (nodeIssue == null)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {

                    if (nodeIssue == null)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }

            }
            catch
            {
                return false;
            }
           


        }
    }
}
