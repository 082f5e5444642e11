using System;
using System.Text;

namespace IXVEVO.SupportFramework.Common.HPSAIssues
{
    /// <summary>
    /// Sends update outcomes as a URL query string. The signed GARRIRAReport.exe module is used
    /// when its signature verifies; otherwise a direct HTTP GET is made. Nothing is sent unless the
    /// network is available and the user has opted in.
    /// </summary>
    public class ActionItemIISReportUtil
    {
        /// <summary>
        /// isReboot picks the reboot page and drops "mode" and "auto". Failures while building or
        /// sending are caught and only logged in debug mode.
        /// </summary>
        public static void SendUpdateIISLog(ActionItemBase action, bool isReboot)
        {
            if (IXVEVO.SupportFramework.Common.AppProperties.SharedCommon.IsNetworkAvailable &&
                IsOptin())
            {
                if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                {
                    IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Start send IIS log",
                                                                                  IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.
                                                                                      None);
                }



                // The module gets only the page name, while the direct request needs the full URL.
                string IISLogUrl = null;
                string shortLogUrl = null;
                if (isReboot)
                {
                    IISLogUrl = "https://reports.example/helpandsupport/UpdateReboot.html";
                    shortLogUrl = "UpdateReboot.html";
                }
                else
                {
                    IISLogUrl = "https://reports.example/helpandsupport/UpdateInstall.html";
                    shortLogUrl = "UpdateInstall.html";
                }
                if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                {
                    IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("shortLogUrl is： " + shortLogUrl,
                                                                                  IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.
                                                                                      None);
                }

                try
                {
                    IXVEVO.SupportFramework.Common.SystemInformation.HPSystemInformation hpsa_SI = new IXVEVO.SupportFramework.Common.SystemInformation.HPSystemInformation();
                    string prodNum = hpsa_SI.ProductNumber;
                    // Everything from the first '#' is dropped, e.g. "AB123#XYZ" becomes "AB123".
                    // A null product number throws here, and the outer catch then skips the
                    // report.
                    if (prodNum.Contains("#"))
                    {
                        prodNum = prodNum.Substring(0, prodNum.IndexOf('#'));
                    }



                    // Only "pn", "name", "mode" and "auto" are URL-encoded. Every other value is
                    // appended as it stands.
                    StringBuilder paramString = new StringBuilder();
                    paramString.Append("?uuid=" + IXVEVO.SupportFramework.Common.AppProperties.SharedCommon.UUID);
                    paramString.Append("&sessionId=" + GetSesstionId());
                    paramString.Append(
                        "&lg=" + IXVEVO.SupportFramework.Common.AppProperties.SupportAssistantCommon.UILanguage);
                    paramString.Append("&sysId=" + IXVEVO.SupportFramework.Common.AppProperties.SharedCommon.SysId);
                    paramString.Append("&pn=" + System.Web.HttpUtility.UrlEncode(prodNum));
                    paramString.Append("&pl=" + IXVEVO.SupportFramework.Common.AppProperties.SharedCommon.ProductLine2LetterCode);
                    paramString.Append("&hpsa=" +
                                       IXVEVO.SupportFramework.Common.AppProperties.SupportAssistantCommon.
                                           ApplicationVersion);
                    paramString.Append("&os=" + IXVEVO.SupportFramework.Common.SystemInformation.OSInformation.IISOSVersion);
                    paramString.Append("&name=" + System.Web.HttpUtility.UrlEncode(action.SPName));
                    paramString.Append("&returnCd=" + action.SPExitCode);
                    paramString.Append("&hpsaRc=" + (int)action.Result);
                    paramString.Append("&dt=" + action.DownloadTime);
                    paramString.Append("&it=" + action.InstallTime);


                    // Converts SPSize to 1024ths, rounding half to even: "1536000" gives 1500, and
                    // "2560" gives 2.5, which becomes 2. An empty SPSize sends an empty "fsize".
                    string size = string.Empty;
                    if (!string.IsNullOrEmpty(action.SPSize))
                    {
                        size =
                            Convert.ToInt32(Math.Round(Convert.ToDouble(action.SPSize) / 1024)).ToString(
                                System.Globalization.CultureInfo.InvariantCulture);
                    }
                    paramString.Append("&fsize=" + size);

                    string sCountryCode = IXVEVO.SupportFramework.Common.AppProperties.SupportAssistantCommon.GARRIRACountry;
                    paramString.Append("&cc=" + sCountryCode);

                    // Install reports only. Empty values leave the key out entirely.
                    if (!isReboot)
                    {
                        if (!string.IsNullOrEmpty(action.Mode))
                        {
                            paramString.Append("&mode=" + System.Web.HttpUtility.UrlEncode(action.Mode));
                        }

                        if (!string.IsNullOrEmpty(action.Auto))
                        {
                            paramString.Append("&auto=" + System.Web.HttpUtility.UrlEncode(action.Auto));
                        }
                    }

                    if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    {
                        IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("SendIISLog for session: " + IISLogUrl + paramString,
                            IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.None);
                    }

                    // Any failure in checking, loading or invoking the module falls back to the
                    // direct request.
                    try
                    {

                        string strModuleFile = System.IO.Path.Combine(IXVEVO.SupportFramework.Common.AppProperties.SupportAssistantCommon.FrameworkPath, "Modules\\GARRIRAReport.exe");

                        // The module is run only when its signature verifies.
                        if (!IXVEVO.SupportFramework.Common.Security.Validation.VerifyHPSignature(strModuleFile))
                        {
                            if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                            {
                                IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("VerifyHPSignature failed!!!",
                                IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.None);
                            }
                            OnlineReport(IISLogUrl + paramString);
                        }
                        else
                        {
                            if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                            {
                                IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("DynamicInvoke!!!",
                                IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.None);
                            }

                            // The query string passed here still starts with "?".
                            object[] prams = { shortLogUrl, paramString.ToString() };
                            IXVEVO.SupportFramework.Common.Utilities.DynamicInvoke.Invoke(strModuleFile, "GARRIRAReport.ReportEngine", "SendReportAsync", prams, null, false, false);
                        }
                    }
                   
                    catch (Exception ex)
                    {
                        if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        {
                            IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in SendIISLog for session: " + ex.Message,
                                                                                  IXVEVO.SupportFramework.Common.Utilities.
                                                                                      DebugLog.IndentType.None);
                        }
                        OnlineReport(IISLogUrl + paramString);
                    }
                    if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    {
                        IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Finish send log",
                                                                                      IXVEVO.SupportFramework.Common.Utilities.
                                                                                          DebugLog.IndentType.None);
                    }

                }
                catch (Exception ex)
                {

                    if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    {
                        IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in SendIISLog for session: " + ex.Message,
                                                                              IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.None);
                    }
                }


            }
            else
            {
                if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                {
                    IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("SendIISLog for session: no Internet connectivity",
                                                                                  IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.
                                                                                      None);
                }
            }

        }
        /// <summary>
        /// Use for device driver IIS report
        /// </summary>
        /// <param name="device"></param>
        /// <param name="action"></param>
        public static void SendDeviceUpdateIISLog(Devices.DevicesInfoBase device,
                                            Devices.DeviceActionItem action)
        {
            if (IXVEVO.SupportFramework.Common.AppProperties.SharedCommon.IsNetworkAvailable &&
                IsOptin())
            {
                if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                {
                    IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Start send IIS log",
                                                                                  IXVEVO.SupportFramework.Common.Utilities.
                                                                                      DebugLog.IndentType.None);
                }


                string IISLogUrl = "https://reports.example/helpandsupport/UpdateInstall.html";
                try
                {



                    StringBuilder paramString = new StringBuilder();
                    paramString.Append("?uuid=" + IXVEVO.SupportFramework.Common.AppProperties.SharedCommon.UUID);
                    paramString.Append("&sessionId=" + GetSesstionId());
                    paramString.Append(
                        "&lg=" + IXVEVO.SupportFramework.Common.AppProperties.SupportAssistantCommon.UILanguage);
                    paramString.Append("&sysId=");
                    paramString.Append("&pn=" + System.Web.HttpUtility.UrlEncode(device.ProductNumber));
                    paramString.Append("&pl=" + System.Web.HttpUtility.UrlEncode(device.ProductLineCode));
                    paramString.Append("&hpsa=" +
                                       IXVEVO.SupportFramework.Common.AppProperties.SupportAssistantCommon.
                                           ApplicationVersion);
                    paramString.Append("&os=" + IXVEVO.SupportFramework.Common.SystemInformation.OSInformation.IISOSVersion);
                    paramString.Append("&name=" + System.Web.HttpUtility.UrlEncode(action.SoftwareId));
                    paramString.Append("&returnCd=" + action.SPExitCode);
                    paramString.Append("&hpsaRc=" + (int)action.Result);
                    paramString.Append("&dt=" + action.DownloadTime);
                    paramString.Append("&it=" + action.InstallTime);


                    string size = string.Empty;
                    if (!string.IsNullOrEmpty(action.SPSize))
                    {
                        size =
                            Convert.ToInt32(Math.Round(Convert.ToDouble(action.SPSize) / 1024)).ToString(
                                System.Globalization.CultureInfo.InvariantCulture);
                    }
                    paramString.Append("&fsize=" + size);

                    string sCountryCode = IXVEVO.SupportFramework.Common.AppProperties.SupportAssistantCommon.GARRIRACountry;
                    paramString.Append("&cc=" + sCountryCode);

                    // "mode=1" is sent for every outcome except a failed download. "auto" is
                    // always 0.
                    if (action.Result != IssueResult.FailDownload)
                    {
                        paramString.Append("&mode=1");
                    }

                    paramString.Append("&auto=0");


                    if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    {
                        IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage(IISLogUrl + paramString,
                                                                                      IXVEVO.SupportFramework.Common.Utilities.
                                                                                          DebugLog.IndentType.None);
                    }

                    try
                    {
                        // Same module check and fallback as in SendUpdateIISLog.
                        string  strModuleFile= System.IO.Path.Combine(IXVEVO.SupportFramework.Common.AppProperties.SupportAssistantCommon.FrameworkPath, "Modules\\GARRIRAReport.exe");
                        if (!IXVEVO.SupportFramework.Common.Security.Validation.VerifyHPSignature(strModuleFile))
                        {
                            if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                            {
                                IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("VerifyHPSignature failed!!!",
                                IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.None);
                            }
                            OnlineReport(IISLogUrl + paramString);
                        }
                        else
                        {
                            if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                            {
                                IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("DynamicInvoke!!!",
                                IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.None);
                            }

                            object[] prams = { "UpdateInstall.html", paramString.ToString() }; 
                            IXVEVO.SupportFramework.Common.Utilities.DynamicInvoke.Invoke(strModuleFile, "GARRIRAReport.ReportEngine", "SendReportAsync", prams, null, false, false);
                        }
                    }


                    catch (Exception ex)
                    {
                        if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        {
                            IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in SendIISLog for session: " + ex.Message,
                                                                                  IXVEVO.SupportFramework.Common.Utilities.
                                                                                      DebugLog.IndentType.None);
                        }
                        OnlineReport(IISLogUrl + paramString);
                    }
                    if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    {
                        IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Finish send log",
                                                                                      IXVEVO.SupportFramework.Common.Utilities.
                                                                                          DebugLog.IndentType.None);
                    }

                }
                catch (Exception ex)
                {
                    if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    {
                        IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in SendIISLog for session: " + ex.Message,
                                                                                      IXVEVO.SupportFramework.Common.Utilities.
                                                                                          DebugLog.IndentType.None);
                    }
                }
            }
        }
        /// <summary>
        /// Used for software report
        /// </summary>
        /// <param name="softpaqName"></param>
        /// <param name="exitCode"></param>
        /// <param name="returnCode"></param>
        /// <param name="returnCode2"></param>
        /// <param name="isReboot"></param>
        /// <param name="isPrinter"></param>
        /// <param name="auto"></param>
        /// <param name="mode"></param>
        public static void SendIISLog(string softpaqName, string exitCode, string returnCode,
         string returnCode2, bool isReboot, bool isPrinter, string auto = "",string mode = "")
        {
            // Enum.Parse takes a member name or a number: "FailInstall" and "13" both give 0xD. A
            // number with no member, such as "4", is accepted and sent as 4. A null or
            // unrecognized string throws here, before SendUpdateIISLog's try, so the exception
            // reaches the caller.
            ActionItemBase action = new ActionItemBase()
            {
                SPName = softpaqName,
                Result = (IssueResult)Enum.Parse(typeof(IssueResult), returnCode),
                SPExitCode = returnCode2,
                Auto = auto,
                Mode = mode
            };
            // DownloadTime, InstallTime and SPSize are unset, so "dt", "it" and "fsize" go out
            // empty.
            SendUpdateIISLog(action, isReboot);
        }
        /// <summary>
        /// Used for device driver IIS report
        /// </summary>
        /// <param name="productNumber"></param>
        /// <param name="productLine"></param>
        /// <param name="softwareId"></param>
        /// <param name="returnCode"></param>
        /// <param name="exitCode"></param>
        public static void SendIISLog(string productNumber, string productLine,
            string softwareId, string returnCode, string exitCode)
        {
            // DownloadTime, InstallTime and SPSize stay unset, so "dt", "it" and "fsize" go out
            // empty.
            Devices.DevicesInfoBase device = new Devices.DevicesInfoBase();
            device.ProductLineCode = productLine;
            device.ProductNumber = productNumber;
            Devices.DeviceActionItem action = new Devices.DeviceActionItem();
            action.SoftwareId = softwareId;
            action.SPExitCode = exitCode;
            // Parsed as in the software overload. A bad value throws to the caller.
            action.Result = (IssueResult)Enum.Parse(typeof(IssueResult), returnCode);
            SendDeviceUpdateIISLog(device, action);
        }

        /// <summary>
        /// Fire-and-forget GET with a 10 second timeout. No exception leaves this method. The
        /// response is closed in every case, including the error response carried by a
        /// WebException.
        /// </summary>
        private static void OnlineReport(string url)
        {
            if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
            {
                IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("[IISReport] [SendCTSReport] IIS online report: " + url,
                                              IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.None);
            }
            System.Net.WebResponse objReponse = null;
            try
            {
                // A malformed URL throws here and is caught below like any failed request.
                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(url);
                // Uses the system's default proxy settings.
                webRequest.Proxy = System.Net.WebRequest.DefaultWebProxy;
                webRequest.Timeout = 10000;
                // A 404 makes GetResponse throw WebException, so a delivered report usually ends
                // up in the catch block.
                objReponse = webRequest.GetResponse();
            }
            catch (Exception ex)
            {
                // the response of the error is closed in finally too
                objReponse = (ex as System.Net.WebException)?.Response;
                // The CTS would return 404 not found which is expected.
                // If the exception message no 404 found, it means the connection to the server have problem
                if (ex.Message.Contains("404") || ex.Message.Contains("Not Found"))
                {
                    IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("CTS Send IIS online report successfully: " + url,
                       IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.None);

                }
                else
                {
                    IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("CTS Send IIS online report returns following value: " + ex.ToString(),
                        IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.None);
                }
            }
            finally
            {
                // Close the response.
                if (objReponse != null)
                {
                    objReponse.Close();
                    if (IXVEVO.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    {
                        IXVEVO.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("[INFO] The resonse was closed",
                            IXVEVO.SupportFramework.Common.Utilities.DebugLog.IndentType.None);
                    }
                   
                }
            }
        }

        /// <summary>
        /// Returns "" when the key or the value is missing, so "sessionId" can be sent empty.
        /// </summary>
        private static string GetSesstionId()
        {
            using (Microsoft.Win32.RegistryKey rkBase_SF = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + IXVEVO.SupportFramework.Common.AppProperties.SharedCommon.Set64BitPath() +
                                  "MellaDor\\HPActiveSupport\\GARRIRA\\Progress"))
            {
                if (rkBase_SF != null)
                {
                    object oTime = rkBase_SF.GetValue("sessionId");
                    if (oTime != null)
                    {
                        return oTime.ToString();
                    }
                    return "";
                }
            }
            return "";
        }

        /// <summary>
        /// Only "1", "2" and "3" count as opted in. Any other value, null, or an exception while
        /// reading it means no report is sent.
        /// </summary>
        private static bool IsOptin()
        {
            try
            {
                if (IXVEVO.SupportFramework.Common.AppProperties.SupportAssistantCommon.AnalysisAutoInstall == "1" ||
                     IXVEVO.SupportFramework.Common.AppProperties.SupportAssistantCommon.AnalysisAutoInstall == "2" ||
                     IXVEVO.SupportFramework.Common.AppProperties.SupportAssistantCommon.AnalysisAutoInstall == "3")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

        }
        
        /// <summary>
        /// Used for software report
        /// </summary>
        /// <param name="softpaqName"></param>
        /// <param name="exitCode"></param>
        /// <param name="returnCode"></param>
        /// <param name="returnCode2"></param>
        /// <param name="isReboot"></param>
        /// <param name="isPrinter"></param>
        public static void SendIISLog(string softpaqName, string exitCode, string returnCode,
            string returnCode2, bool isReboot, bool isPrinter)
        {
            // Calls with six arguments bind to this overload rather than the one with optional
            // parameters. Empty auto and mode leave those keys out of the report.
            SendIISLog(softpaqName, exitCode, returnCode, returnCode2, isReboot, isPrinter, "", "");
        }

        public static void SendIISLog(string productNumber, string productLine,
            string softwareId, string returnCode)
        {
            // The exit code is sent empty as "returnCd".
            SendIISLog(productNumber, productLine, softwareId, returnCode, "");
        }
    }
}
