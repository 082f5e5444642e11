using System;
using System.Xml;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows;
using System.Net;
using IXVEVO.SupportFramework.Common;
using IXVEVO.SupportFramework.Common.AppProperties;

namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// A handle into the reporting capability of GARRIRA.  Once setup, calls can be made to sendReport
    /// which will add collected data to GARRIRA data packett.
    /// </summary>
    /// <remarks>
    /// Warning: Handle not meant to be shared between applications
    /// </remarks>
    public class Reporting
    {
        private String version;
        /// <summary>
        /// Static, so one cached action log is shared by every Reporting in the process. Once
        /// loaded, it is not read from disk again.
        /// </summary>
        private static XmlDocument actionDoc;
        private static String logLocation = 
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
            "\\Velvito-Calmelix\\IXVEVO Support Framework\\Logs\\";
        private static String actionLocation =
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
            "\\Velvito-Calmelix\\IXVEVO Support Framework\\Actions\\";
        private static String dataLocation =
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
            "\\Velvito-Calmelix\\IXVEVO Support Framework\\Data\\";
        /// <summary>
        /// Application and Temp\HPSA both sit under logLocation, so clearLogs removes them along
        /// with everything else under Logs.
        /// </summary>
        private static String applicationLog = logLocation + "Application\\";
        /// <summary>
        /// This folder holds the current session. template.xml marks an open session, and every
        /// other file here is merged into it by endSession.
        /// </summary>
        private static String HPSAlog = logLocation + "Temp\\HPSA\\";
        private static String actionLog = actionLocation + "actionLog.xml";
        /// <summary>
        /// Holds the setup type written by setOptinPoint. getOptinPoint reports it as a8.
        /// </summary>
        private static String updateFlag = dataLocation + "updateFlag.txt";
        /// <summary>
        /// Refreshed from sessionAlreadyStarted before it is used. The template file on disk, not
        /// this flag, is what marks a session.
        /// </summary>
        private bool inHPSASession;
        private String bcNameOverride = "NA";
        private String errorMessage = "";
        private ArrayList serverStatus = new ArrayList();
        private String hpsaOption = "";
        private csSettings HCSettings = new csSettings();
        /// <summary>
        /// Static, so each new instance overwrites the result left by the previous one.
        /// </summary>
        private static int verified = -1;

        /// <summary>
        /// The constructor of Reporting sets up the required directories for the Reporting functionality
        /// to function properly.  Directory creation is an unchecked exception.  
        /// </summary>
        /// <remarks>
        /// Because we can't ensure every client is on a system that has Windows Process Identification, we
        /// leave the errors unchecked to avoid causing int issues on the client application.
        /// </remarks>
        public Reporting()
        {
            // The signature check of this process's main executable runs before anything else. Any
            // nonzero result throws, so no instance exists and no folders are created.
            verified = GARRIRASecurity.verifyHPSignature(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            if (verified != 0)
            {
                throw new Exception();
            }
            // Attempt to create directories for GARRIRA data collection and logging
            try
            {
                // Failures here are swallowed. sendReport(BatteryData[]) recreates these folders
                // itself, because clearLogs can delete them.
                Directory.CreateDirectory(HPSAlog);
                Directory.CreateDirectory(applicationLog);
                Directory.CreateDirectory(actionLocation);
                csSettings.initializeOptin();
            }
            catch { }
        }

        public String ProductVersion
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// The page index the user is on, sent with the search web-log report.
        /// </summary>
        public String CurrentPageIndex { get; set; }

        public String BCNameOverride
        {
            get { return bcNameOverride; }
            set { bcNameOverride = value; }
        }

        /// <summary>
        /// This method returns an erro message if the last method used failed.  Otherwise it returns and 
        /// empty string.
        /// </summary>
        /// <returns>A string containg the error text from the failure, or an empty string if no failures</returns>
        public String getSendError()
        {
            return errorMessage;
        }

        /// <summary>
        /// This method gets the major and minor version of GARRIRA on the system.  
        /// </summary>
        /// <returns>
        /// The version number in the form Major.Minor as a Version object.
        /// </returns>
        /// <example>
        /// <code>
        /// Version GARRIRAVersion = assisted.getGARRIRAVersion();
        /// int majorVersion = GARRIRAVersion.Major;
        /// int minorVersion = GARRIRAVersion.Minor;
        /// </code>
        /// </example>
        public Version getGARRIRAVersion()
        {
            // getGARRIRAVersion must return text that Version can parse, such as "2.1", or this
            // throws.
            return new Version(csSettings.getGARRIRAVersion());
        }

        /// <summary>
        /// This method gets the data from all actions added to the actionLog and returns it in a 
        /// multidimentional string array.  The first level of the multidimentional array is an array of
        /// action objects and the second level has 3 items, the first being "GUID", the second being
        /// "Status" and the third being "Softpaq".
        /// </summary>
        /// <returns>Returns a multidimensional string array in the form string[# of actions][3]</returns>
        /// <example>
        /// <code>
        /// string[][] actionData = getHPSAActionData();
        /// foreach(string[] action in actionData)
        /// {
        ///     String GUID = action[0];
        ///     String status = action[1];
        /// }
        /// </code>
        /// </example>
        public String[][] getHPSAActionData()
        {
            // A missing log yields an empty array, never null.
            if (!File.Exists(actionLog))
            {
                return new String[0][];
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, the load does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(actionLog);
            XmlNode root = doc.DocumentElement;
            int actionCount = root.ChildNodes.Count;
            XmlNodeList actions = root.ChildNodes;
            if (actionCount != 0)
            {
                String[][] actionList = new String[actionCount][];
                int i = 0;
                foreach (XmlNode action in root.ChildNodes)
                {
                    // Each action must contain GUID, Status and Softpaq elements, or
                    // SelectSingleNode returns null and this throws. Lookup is by name, so the
                    // order of the children does not matter.
                    actionList[i] = new String[3];
                    String GUID = action.SelectSingleNode("GUID").InnerText;
                    String status = action.SelectSingleNode("Status").InnerText;
                    actionList[i][0] = GUID;
                    actionList[i][1] = status;
                    actionList[i][2] = action.SelectSingleNode("Softpaq").InnerText;
                    i++;
                }
                return actionList;
            }
            return new String[0][];
        }

        /// <summary>
        /// This method is used to pop the CIP dialog.  It checks if CIP dialog has never been shown and so 
        /// determines if data will be sent.  If no send data option has been set or if data will be sent
        /// then the dialog will be shown
        /// </summary>
        /// <param name="request">Request responce to the CIP dialog, if set to 1 then the dialog shows only
        ///                       if the CIP option is unset and CEEment is installed, if set to 0 then the
        ///                       dialog always shows.</param>
        public void popCIP(int request)
        {
            // Request 0 always shows the dialog. Request 1 shows it only when the CIP value is "0"
            // and isCeementInstalled is true. Any other value shows nothing.
            String CIPBit = csSettings.getCIPData();
            bool submitValue = (CIPBit == "0" && isCeementInstalled());
            if (request == 0 || (request == 1 && submitValue == true))
            {
                GARRIRACustomResource.DialogWindows.template2_CustomerExperience dialog = new GARRIRACustomResource.DialogWindows.template2_CustomerExperience();
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// This method is used to pop the CIP dialog.  It checks if CIP dialog has never been shown and so 
        /// determines if data will be sent.  If no send data option has been set or if data will be sent
        /// then the dialog will be shown
        /// </summary>
        /// <param name="request">Request responce to the CIP dialog, if set to 1 then the dialog shows only
        ///                       if the CIP option is unset and CEEment is installed, if set to 0 then the
        ///                       dialog always shows.</param>
        /// <param name="template">Optional parameter which sets the template to be used for GetAsssit window.
        ///                        If paramater not passed, then HPSUA's defualt window is used.
        ///                        1|HPSUA default
        ///                        2|HPSA window</param>
        public void popCIP(int request, int template)
        {
            String CIPBit = csSettings.getCIPData();
            bool submitValue = (CIPBit == "0" && isCeementInstalled());
            if (request == 0 || (request == 1 && submitValue == true))
            {
                if (template == 2)
                {
                    GARRIRACustomResource.DialogWindows.template2_CustomerExperience dialog = new GARRIRACustomResource.DialogWindows.template2_CustomerExperience();
                    dialog.ShowDialog();
                    return;
                }
                GARRIRACustomResource.DialogWindows.template2_CustomerExperience dialog1 = new GARRIRACustomResource.DialogWindows.template2_CustomerExperience();
                dialog1.ShowDialog();
            }
        }

        /// <summary>
        /// This method is used to pop the CIP dialog.  It checks if CIP dialog has never been shown and so 
        /// determines if data will be sent.  If no send data option has been set or if data will be sent
        /// then the dialog will be shown
        /// </summary>
        /// <param name="request">Request responce to the CIP dialog, if set to 1 then the dialog shows only
        ///                       if the CIP option is unset and CEEment is installed, if set to 0 then the
        ///                       dialog always shows.</param>
        /// <param name="parent">Parent window of the CIP dialog.  Dialog will be centered within the parent
        ///                      window</param>
        public void popCIP(int request, Window parent)
        {
            String CIPBit = csSettings.getCIPData();
            bool submitValue = (CIPBit == "0" && isCeementInstalled());
            if (request == 0 || (request == 1 && submitValue == true))
            {
                GARRIRACustomResource.DialogWindows.template2_CustomerExperience dialog = new GARRIRACustomResource.DialogWindows.template2_CustomerExperience();
                dialog.Owner = parent;
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// This method is used to pop the CIP dialog.  It checks if CIP dialog has never been shown and so 
        /// determines if data will be sent.  If no send data option has been set or if data will be sent
        /// then the dialog will be shown
        /// </summary>
        /// <param name="request">Request responce to the CIP dialog, if set to 1 then the dialog shows only
        ///                       if the CIP option is unset and CEEment is installed, if set to 0 then the
        ///                       dialog always shows.</param>
        /// <param name="template">Optional parameter which sets the template to be used for GetAsssit window.
        ///                        If paramater not passed, then HPSUA's defualt window is used.
        ///                        1|HPSUA default
        ///                        2|HPSA window</param>
        /// <param name="parent">Parent window of the CIP dialog.  Dialog will be centered within the parent
        ///                      window</param>
        public void popCIP(int request, int template, Window parent)
        {
            String CIPBit = csSettings.getCIPData();
            bool submitValue = (CIPBit == "0" && isCeementInstalled());
            if (request == 0 || (request == 1 && submitValue == true))
            {
                if (template == 2)
                {
                    GARRIRACustomResource.DialogWindows.template2_CustomerExperience dialog = new GARRIRACustomResource.DialogWindows.template2_CustomerExperience();
                    dialog.Owner = parent;
                    dialog.ShowDialog();
                    return;
                }
                GARRIRACustomResource.DialogWindows.template2_CustomerExperience dialog1 = new GARRIRACustomResource.DialogWindows.template2_CustomerExperience();
                dialog1.Owner = parent;
                dialog1.ShowDialog();
            }
        }

        /// <summary>
        /// This method sets the CIP dialog data.
        /// </summary>
        /// <param name="state">The value to set the state of the CIP option to.
        /// 1 set the option to 1, represents yes
        /// 2 set the option to 2, represents no</param>
        public void setCIP(int state)
        {
            try
            {
                // 1 turns sending on and 2 turns it off. Any other state leaves the option
                // unchanged but still reaches the opt-in date check.
                if (state == 1)
                {
                    csSettings.setSendData(true);
                }
                else if (state == 2)
                {
                    csSettings.setSendData(false);
                }
                // The opt-in date is written only once, the first time sending is on. Later calls
                // keep that date, and getOptinStatus counts months from it.
                if (!csSettings.isOptinDateSet() && Convert.ToInt32(csSettings.getSendData())==1)
                {
                    csSettings.setOptinDate();
                }
            }
            catch { }
        }

        /// <summary>
        /// This method gets the value of the CIP bit stored in the registry.
        /// </summary>
        /// <returns>An integer value of the CIP bit:
        /// 0 = unset
        /// 1 = Yes
        /// 2 = No</returns>
        public int getCIP()
        {
            // Convert.ToInt32 turns a null string into 0. Non-numeric text throws, and the
            // exception reaches the caller.
            return Convert.ToInt32(csSettings.getCIPData());
        }

        /// <summary>
        /// The method will write the garrira OptinPoint flag to the files system.  The method is used in case
        /// 3rd party applications have no GARRIRA functionality, but can run the hpsu.exe file.
        /// </summary>
        /// <param name="setupType">SOUPType of HPSU setup.  2 is GUM-Agent, 3 is ASCL, 4 is BA</param>
        public void setOptinPoint(int setupType)
        {
            // Replaces any earlier value. Users then get full control so that processes under
            // other accounts can rewrite this shared file.
            File.WriteAllText(updateFlag, setupType.ToString());
            AddFileSecurity(updateFlag, FileSystemRights.FullControl, AccessControlType.Allow);
        }
        
        /// <summary>
        /// Checks for the presence of CEEment, the GARRIRA data collection and reporting framework.
        /// </summary>
        /// <returns>True if CEEment is installed at the default location, otherwise false</returns>
        public bool isCeementInstalled()
        {
            try
            {
                String ProgramFiles = Environment.GetEnvironmentVariable("programfiles");

                // On 64-bit systems the default location is the 32-bit Program Files folder.
                if (csSettings.is64Bit())
                {
                    ProgramFiles = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                }
                String HCPath = ProgramFiles + "\\velvito-calmelix\\sdp\\ceement\\hpcee.exe";

                // Use updated path
                if (Registry.LocalMachine.OpenSubKey("Software\\" + csSettings.set64BitPath() + "Velvito-Calmelix\\SDPApp") != null
                        && !String.IsNullOrEmpty((String)Registry.LocalMachine.OpenSubKey("Software\\" + csSettings.set64BitPath() + "Velvito-Calmelix\\SDPApp").GetValue("CeePath", "")))
                {
                    // The registry CeePath is used only if that file exists. Otherwise a 64-bit
                    // system tries the alternate folder, and a 32-bit one keeps the default path.
                    if (File.Exists((String)Registry.LocalMachine.OpenSubKey("Software\\" + csSettings.set64BitPath() + "Velvito-Calmelix\\SDPApp").GetValue("CeePath", "")))
                    {
                        HCPath = (String)Registry.LocalMachine.OpenSubKey("Software\\" + csSettings.set64BitPath() + "Velvito-Calmelix\\SDPApp").GetValue("CeePath", "");
                    }
                    else if (csSettings.is64Bit())
                    {
                        HCPath = ProgramFiles + "\\velvito-calmelix\\IXVEVO Ceement\\HPCee.exe";
                    }
                }
                // True only when the finally chosen file exists. Any exception, such as a denied
                // registry read, returns false.
                if (File.Exists(HCPath))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// This method is used to bring up the HPSU customer feedback form
        /// </summary>
        /// <param name="template">the template to use
        ///                        0|default
        ///                        1|Test Drive
        ///                        2|Battery Check
        ///                        3|Docking/Hub
        ///                        4|Remote Assist
        ///                        5|HPSA</param>
        /// <param name="name">the name to be displayed on the feedback window</param>
        /// <param name="context">Launch context of the application sending the feedback.  Same as LaunchPoint
        ///                       for Get Assist events.</param>
        public void sendCustomerFeedback(int template, String name, int context)
        {
            try
            {
                ProcessStartInfo StartInfo = new ProcessStartInfo();
                // The name goes inside double quotes on the command line. Quotes are removed, and
                // trailing backslashes are trimmed because a backslash before the closing quote
                // would escape it. For example, C:\dir\ becomes C:\dir, and null becomes an empty
                // name.
                String safeName = (name ?? "").Replace("\"", "").TrimEnd('\\');
                // For template 5, name "Tool" and context 2 the arguments are: /T 5 /L "Tool" /C
                // 2.
                StartInfo.Arguments = "/T " + template + " /L \"" + safeName + "\" /C " + context;
                StartInfo.FileName = HCSettings.getAppPath() + "\\Feedback.exe";
                // Start the external app
                Process process = new Process();
                process.StartInfo = StartInfo;
                // The process is not waited on. Start failures, such as a missing Feedback.exe,
                // are swallowed.
                process.Start();
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Sends the web-log report of the HPSA session.
        /// </summary>
        /// <param name="launchedByUser">True when the user launched HPSA</param>
        /// <returns>True when the report was sent</returns>
        public static bool SendIISReport(bool launchedByUser)
        {
            String sessionId = "";
            // A missing key or value leaves the session id empty, and the report is still sent.
            using (RegistryKey progress = Registry.LocalMachine.OpenSubKey("Software\\" + csSettings.set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA\\Progress"))
            {
                if (progress != null)
                {
                    sessionId = (String)progress.GetValue("sessionId", "");
                }
            }
            return sendIISReport("HPSASession.html?sessionId=" + sessionId + "&lg=" + SupportAssistantCommon.UILanguage
                + "&hpsa=" + csSettings.getHPSAVersion() + "&cc=" + csSettings.getLocation() + "&lu=" + (launchedByUser ? "1" : "0"));
        }

        /// <summary>
        /// Sends the web-log report of a search, with the page the user searched from.
        /// </summary>
        /// <param name="query">The search text</param>
        /// <returns>True when the report was sent</returns>
        public bool SendSearchIISReport(String query)
        {
            // Only the search text is escaped. CurrentPageIndex and the other values are appended
            // as they are.
            return sendIISReport("SearchFeedback.html?q=" + Uri.EscapeDataString(query ?? "") + "&pi=" + CurrentPageIndex
                + "&lg=" + SupportAssistantCommon.UILanguage + "&hpsa=" + csSettings.getHPSAVersion());
        }

        /// <summary>
        /// Requests the page of the web-log server (GARRIRA\Reporting "IISServer"), whose log records the query string.
        /// The server answers 404 Not Found, which counts as sent.
        /// </summary>
        private static bool sendIISReport(String page)
        {
            String server = "https://reports.example/helpandsupport/";
            // The IISServer registry value replaces the built-in server. The page is appended
            // directly, so the value must end with a slash.
            using (RegistryKey reportingKey = Registry.LocalMachine.OpenSubKey("Software\\" + csSettings.set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA\\Reporting"))
            {
                if (reportingKey != null)
                {
                    server = (String)reportingKey.GetValue("IISServer", server);
                }
            }
            try
            {
                SslProtocolUtil.SetSecurityProtocol();
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(server + page);
                webRequest.Proxy = WebRequest.DefaultWebProxy;
                // 10000 ms, so GetResponse blocks the caller for at most about ten seconds.
                webRequest.Timeout = 10000;
                // The body is never read. Closing the response releases the connection.
                webRequest.GetResponse().Close();
                return true;
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                // Only a 404 counts as sent. Any other status, a timeout or a missing response
                // returns false.
                return response != null && response.StatusCode == HttpStatusCode.NotFound;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Used to log start of an HPSA session.  If HPSA session has already started then all data from
        /// previous session is deleted.
        /// </summary>
        public void startSession()
        {
            // Without send-data permission the whole Logs tree is cleared and no session is
            // opened.
            try
            {
                // If we can't send data, clear logs and return
                if (csSettings.getSendData() != "1")
                {
                    clearLogs();
                    inHPSASession = false;
                    return;
                }
                // With CIP off, only the application logs are cleared, and the session still
                // starts.
                if (csSettings.getCIPData() != "1")
                {
                    clearCIPLogs();
                }
                // An open session is closed through endSession first. Its queued files are merged
                // and sent, or dropped on failure, before a fresh template replaces it.
                if (sessionAlreadyStarted())
                {
                    endSession();
                }
                inHPSASession = true;
                // Writing template.xml opens the session for this instance and for any other
                // process using the same folder.
                createTemplate();
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Used to log the end of an HPSA session.  If the HPSA session has been started then all data
        /// collected during the session will be send.  If no session was containing a template then all
        /// temp files are deleted.
        /// </summary>
        public void endSession()
        {
            // The order is merge, send, then clearTempLogs. clearTempLogs deletes template.xml and
            // so ends the session.
            try
            {
                // If no session in progress just delete data and return
                if (sessionAlreadyStarted())
                {
                    // If we can't send data, clear logs and return
                    if (csSettings.getSendData() != "1")
                    {
                        clearLogs();
                        inHPSASession = false;
                        return;
                    }
                    if (csSettings.getCIPData() != "1")
                    {
                        clearCIPLogs();
                    }
                    // Must run before clearTempLogs removes the queued files.
                    XmlDocument xDoc = mergeFiles();
                    sendFiles(xDoc);
                    clearTempLogs();
                    inHPSASession = false;
                    // Same one-time opt-in date rule as setCIP.
                    if (!csSettings.isOptinDateSet() && Convert.ToInt32(csSettings.getSendData()) == 1)
                    {
                        csSettings.setOptinDate();
                    }
                }
                else
                {
                    clearTempLogs();
                }
            }
            catch (Exception)
            {
                // Any failure drops the queued session data rather than leaving a session open.
                clearTempLogs();
            }
        }

        /// <summary>
        /// Sends an AnalysisData object to GARRIRA, which logs the data for reporting and clears it from
        /// memory.
        /// </summary>
        /// <param name="analysisData">The AnalysisData object containing analyzed data about the system</param>
        public int sendReport(AnalysisData analysisData)
        {
            // Returns 0 only when the file is written. Otherwise it returns 1, with the reason
            // readable through getSendError.
            if (csSettings.getSendData() != "1")
            {
                clearLogs();
                errorMessage = "Optin not set. data not recorded.";
                return 1;
            }
            if (csSettings.getCIPData() != "1")
            {
                clearCIPLogs();
            }
            if (!sessionAlreadyStarted())
            {
                errorMessage = "Not in HPSA session. Cannot send Analysis Data.";
                return 1;
            }
            XmlDocument xDoc = new XmlDocument();
            XmlNode declarationNode = xDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xDoc.AppendChild(declarationNode);
            // Every report shares the shape payload > element(name, type, sequence-id) >
            // attribute(name, value). The sequence-id is 4 here; Action uses 5, GetAssist 6,
            // Application 3, Product 1 and Warranty 2.
            XmlNode payloadNode = xDoc.CreateElement("payload");
            xDoc.AppendChild(payloadNode);
            XmlElement elementNode = xDoc.CreateElement("element");
            elementNode.SetAttribute("name", "Analysis");
            elementNode.SetAttribute("type", "Description");
            elementNode.SetAttribute("sequence-id", "4");
            // The element is attached before the attribute checks. A failed check returns before
            // Save, so nothing reaches disk.
            if (csSettings.getSendData() == "1")
            {
                payloadNode.AppendChild(elementNode);
            }
            if (analysisData.Type == null)
            {
                errorMessage = "AnalysisData - Missing Data Error: Type is a required attribute.";
                return 1;
            }
            XmlElement typeNode = xDoc.CreateElement("attribute");
            typeNode.SetAttribute("name", "Type");
            typeNode.SetAttribute("value", analysisData.Type);
            elementNode.AppendChild(typeNode);
            if (analysisData.Server == -1)
            {
                errorMessage = "AnalysisData - Missing Data Error: Server is a required attribute.";
                return 1;
            }
            XmlElement serverNode = xDoc.CreateElement("attribute");
            serverNode.SetAttribute("name", "Server");
            serverNode.SetAttribute("value", analysisData.Server.ToString());
            elementNode.AppendChild(serverNode);
            if (analysisData.Download == -1)
            {
                errorMessage = "AnalysisData - Missing Data Error: Download is a required attribute.";
                return 1;
            }
            XmlElement downloadNode = xDoc.CreateElement("attribute");
            downloadNode.SetAttribute("name", "Download");
            downloadNode.SetAttribute("value", analysisData.Download.ToString());
            elementNode.AppendChild(downloadNode);
            if (analysisData.Gather == -1)
            {
                errorMessage = "AnalysisData - Missing Data Error: Gather is a required attribute.";
                return 1;
            }
            XmlElement gatherNode = xDoc.CreateElement("attribute");
            gatherNode.SetAttribute("name", "Gather");
            gatherNode.SetAttribute("value", analysisData.Gather.ToString());
            elementNode.AppendChild(gatherNode);
            if (analysisData.Report == -1)
            {
                errorMessage = "AnalysisData - Missing Data Error: Report is a required attribute.";
                return 1;
            }
            XmlElement reportNode = xDoc.CreateElement("attribute");
            reportNode.SetAttribute("name", "Report");
            reportNode.SetAttribute("value", analysisData.Report.ToString());
            elementNode.AppendChild(reportNode);
            if (analysisData.Analyze == -1)
            {
                errorMessage = "AnalysisData - Missing Data Error: Analyze is a required attribute.";
                return 1;
            }
            XmlElement analyzeNode = xDoc.CreateElement("attribute");
            analyzeNode.SetAttribute("name", "Analyze");
            analyzeNode.SetAttribute("value", analysisData.Analyze.ToString());
            elementNode.AppendChild(analyzeNode);
            // Volumn is optional. -1 means unset, and the attribute is then left out.
            if (analysisData.Volumn != -1)
            {
                XmlElement volumnNode = xDoc.CreateElement("attribute");
                volumnNode.SetAttribute("name", "Volumn");
                volumnNode.SetAttribute("value", analysisData.Volumn.ToString());
                elementNode.AppendChild(volumnNode);
            }

            // generate time and save
            String dateSave = csSettings.getDateTimeStamp();
            // The file is queued in HPSAlog and merged into the template at endSession.
            xDoc.Save(HPSAlog + "HPSAAnalysis_" + dateSave + ".xml");
            return 0;
        }

        /// <summary>
        /// Sends an ActionData object to GARRIRA, which logs the data for reporting and clears it from
        /// memory
        /// </summary>
        /// <param name="actionData">The ActionData object containing data about an attempted action and
        ///                          it's status.</param>
        public int sendReport(ActionData actionData)
        {
            // GUID, Name, Type and Source are checked first because the action log is written
            // before the opt-in and session checks. The log is therefore kept even when nothing is
            // reported.
            if (actionData.GUID == null)
            {
                errorMessage = "ActionData - Missing Data Error: GUID is a required attribute.";
                return 1;
            }
            if (actionData.Name == null)
            {
                errorMessage = "ActionData - Missing Data Error: Name is a required attribute.";
                return 1;
            }
            if (actionData.Type == -1)
            {
                errorMessage = "ActionData - Missing Data Error: Type is a required attribute.";
                return 1;
            }
            if (actionData.Source == -1)
            {
                errorMessage = "ActionData - Missing Data Error: Source is a required attribute.";
                return 1;
            }
            // Update actions list
            addActionLogItem(actionData.GUID, actionData.Status.ToString(), actionData.Softpaq, actionData.Name);
            // The log is rewritten after every action report, and Users are granted full control
            // on it each time.
            actionDoc.Save(actionLog);
            AddFileSecurity(actionLog, FileSystemRights.FullControl, AccessControlType.Allow);

            // If we can't send data, just update actions list and return
            if (csSettings.getSendData() != "1")
            {
                clearLogs();
                errorMessage = "Optin not set. data not recorded.";
                return 1;
            }
            if (csSettings.getCIPData() != "1")
            {
                clearCIPLogs();
            }
            if (!sessionAlreadyStarted())
            {
                errorMessage = "Not in HPSA session. Cannot send Action Data.";
                return 1;
            }
            // Importance, Softpaq and Status are checked only for a reported action, after the
            // action log has already been written.
            if (actionData.Importance == -1)
            {
                errorMessage = "ActionData - Missing Data Error: Importance is a required attribute.";
                return 1;
            }
            if (actionData.Softpaq == null)
            {
                errorMessage = "ActionData - Missing Data Error: Softpaq is a required attribute.";
                return 1;
            }
            if (actionData.Status == -1)
            {
                errorMessage = "ActionData - Missing Data Error: Status is a required attribute.";
                return 1;
            }
            XmlDocument xDoc = new XmlDocument();
            XmlNode declarationNode = xDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xDoc.AppendChild(declarationNode);
            XmlNode payloadNode = xDoc.CreateElement("payload");
            xDoc.AppendChild(payloadNode);
            XmlElement elementNode = xDoc.CreateElement("element");
            elementNode.SetAttribute("name", "Action");
            elementNode.SetAttribute("type", "Description");
            elementNode.SetAttribute("sequence-id", "5");
            if (csSettings.getSendData() == "1")
            {
                payloadNode.AppendChild(elementNode);
            }
            XmlElement GUIDNode = xDoc.CreateElement("attribute");
            GUIDNode.SetAttribute("name", "GUID");
            GUIDNode.SetAttribute("value", actionData.GUID);
            elementNode.AppendChild(GUIDNode);
            XmlElement nameNode = xDoc.CreateElement("attribute");
            nameNode.SetAttribute("name", "Name");
            nameNode.SetAttribute("value", actionData.Name);
            elementNode.AppendChild(nameNode);
            XmlElement typeNode = xDoc.CreateElement("attribute");
            typeNode.SetAttribute("name", "Type");
            typeNode.SetAttribute("value", actionData.Type.ToString());
            elementNode.AppendChild(typeNode);
            XmlElement importanceNode = xDoc.CreateElement("attribute");
            importanceNode.SetAttribute("name", "Importance");
            importanceNode.SetAttribute("value", actionData.Importance.ToString());
            elementNode.AppendChild(importanceNode);
            XmlElement sourceNode = xDoc.CreateElement("attribute");
            sourceNode.SetAttribute("name", "Source");
            sourceNode.SetAttribute("value", actionData.Source.ToString());
            elementNode.AppendChild(sourceNode);
            XmlElement softpaqNode = xDoc.CreateElement("attribute");
            softpaqNode.SetAttribute("name", "SoftPAQ");
            softpaqNode.SetAttribute("value", actionData.Softpaq);
            elementNode.AppendChild(softpaqNode);
            XmlElement statusNode = xDoc.CreateElement("attribute");
            statusNode.SetAttribute("name", "Status");
            statusNode.SetAttribute("value", actionData.Status.ToString());
            elementNode.AppendChild(statusNode);
            XmlElement result = xDoc.CreateElement("attribute");
            result.SetAttribute("name", "Result");
            result.SetAttribute("value", actionData.Result.ToString());
            elementNode.AppendChild(result);
            if (actionData.Result2 != -1)
            {
                XmlElement result2 = xDoc.CreateElement("attribute");
                result2.SetAttribute("name", "Result2");
                result2.SetAttribute("value", actionData.Result2.ToString());
                elementNode.AppendChild(result2);
            }
            if (actionData.Mode != -1)
            {
                XmlElement mode = xDoc.CreateElement("attribute");
                mode.SetAttribute("name", "Mode");
                mode.SetAttribute("value", actionData.Mode.ToString());
                elementNode.AppendChild(mode);
            }
            if (actionData.Auto != -1)
            {
                XmlElement auto = xDoc.CreateElement("attribute");
                auto.SetAttribute("name", "Auto");
                auto.SetAttribute("value", actionData.Auto.ToString());
                elementNode.AppendChild(auto);
            }
            // generate time and save
            String dateSave = csSettings.getDateTimeStamp();
            // A GUID file name keeps several action reports from replacing one another.
            xDoc.Save(HPSAlog + "HPSAAction_" + Guid.NewGuid().ToString() + ".xml");
            return 0;
        }

        /// <summary>
        /// This method sends the data from the GetAssist externally launched window.  The data from this
        /// function will be merged in with the template file regardless of whether or not a session has started.
        /// This method will only collect data if Optin is set.
        /// </summary>
        /// <param name="getAssistData">A GetAssist data object filled out from the external GetAssist report</param>
        /// <returns>0 data report logged successfully
        ///          1 data report not logged.</returns>
        public int sendReport(GetAssistData getAssistData)
        {
            // No session is required. The file is saved to HPSAlog either way and is merged by the
            // next endSession that finds template.xml.
            if (csSettings.getSendData() != "1")
            {
                clearLogs();
                errorMessage = "Optin not set. data not recorded.";
                return 1;
            }
            if (csSettings.getCIPData() != "1")
            {
                clearCIPLogs();
            }

            XmlDocument xDoc = new XmlDocument();
            XmlNode declarationNode = xDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xDoc.AppendChild(declarationNode);
            XmlNode payloadNode = xDoc.CreateElement("payload");
            xDoc.AppendChild(payloadNode);
            XmlElement elementNode = xDoc.CreateElement("element");
            elementNode.SetAttribute("name", "GetAssist");
            elementNode.SetAttribute("type", "Description");
            elementNode.SetAttribute("sequence-id", "6");
            // With CIP off, the element is built but never attached. The saved file then holds an
            // empty payload, which adds nothing when merged.
            if (csSettings.getCIPData() == "1")
            {
                payloadNode.AppendChild(elementNode);
            }
            XmlElement newRequestNode = xDoc.CreateElement("attribute");
            newRequestNode.SetAttribute("name", "NewRequest");
            newRequestNode.SetAttribute("value", getAssistData.NewRequest.ToString());
            elementNode.AppendChild(newRequestNode);
            XmlElement contactNode = xDoc.CreateElement("attribute");
            contactNode.SetAttribute("name", "Contact");
            contactNode.SetAttribute("value", getAssistData.Contact);
            elementNode.AppendChild(contactNode);
            XmlElement durationNode = xDoc.CreateElement("attribute");
            durationNode.SetAttribute("name", "Duration");
            durationNode.SetAttribute("value", getAssistData.Duration);
            elementNode.AppendChild(durationNode);
            XmlElement categoryNode = xDoc.CreateElement("attribute");
            categoryNode.SetAttribute("name", "Category");
            categoryNode.SetAttribute("value", getAssistData.Category.ToString());
            elementNode.AppendChild(categoryNode);
            XmlElement timeFrameNode = xDoc.CreateElement("attribute");
            timeFrameNode.SetAttribute("name", "TimeFrame");
            timeFrameNode.SetAttribute("value", getAssistData.Timeframe.ToString());
            elementNode.AppendChild(timeFrameNode);
            XmlElement problemNode = xDoc.CreateElement("attribute");
            problemNode.SetAttribute("name", "Problem");
            problemNode.SetAttribute("value", getAssistData.Problem);
            elementNode.AppendChild(problemNode);
            XmlElement analysisNode = xDoc.CreateElement("attribute");
            analysisNode.SetAttribute("name", "Analysis");
            analysisNode.SetAttribute("value", getAssistData.Analysis.ToString());
            elementNode.AppendChild(analysisNode);
            // generate time and save
            String dateSave = csSettings.getDateTimeStamp();
            xDoc.Save(HPSAlog + "GetAssist_" + Guid.NewGuid().ToString() + ".xml");
            return 0;
        }

        /// <summary>
        /// This method sends the data collected by the GetAssist externally launched window.  The results
        /// are sent immediately rather than added to a new file or the template.
        /// </summary>
        /// <param name="getAssistData">The data collected by the GetAssist data object.</param>
        /// <param name="forceSend">Used by applications not in session, must be true to send any data.</param>
        /// <returns>0 if data sent successfully.
        ///          1 if data not sent.</returns>
        public int sendReport(GetAssistData getAssistData, bool forceSend)
        {
            try
            {
                // If forceSend is false, the method returns 1 without doing anything and without
                // setting errorMessage.
                if (forceSend)
                {
                    if (csSettings.getSendData() != "1")
                    {
                        clearLogs();
                        errorMessage = "Optin not set. data not recorded.";
                        return 1;
                    }
                    if (csSettings.getCIPData() != "1")
                    {
                        clearCIPLogs();
                    }

                    XmlDocument xDoc = new XmlDocument();
                    XmlNode declarationNode = xDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                    xDoc.AppendChild(declarationNode);
                    XmlNode payloadNode = xDoc.CreateElement("payload");
                    xDoc.AppendChild(payloadNode);
                    XmlElement elementNode = xDoc.CreateElement("element");
                    elementNode.SetAttribute("name", "GetAssist");
                    elementNode.SetAttribute("type", "Description");
                    elementNode.SetAttribute("sequence-id", "6");
                    if (csSettings.getCIPData() == "1")
                    {
                        payloadNode.AppendChild(elementNode);
                    }
                    XmlElement newRequestNode = xDoc.CreateElement("attribute");
                    newRequestNode.SetAttribute("name", "NewRequest");
                    newRequestNode.SetAttribute("value", getAssistData.NewRequest.ToString());
                    elementNode.AppendChild(newRequestNode);
                    XmlElement contactNode = xDoc.CreateElement("attribute");
                    contactNode.SetAttribute("name", "Contact");
                    contactNode.SetAttribute("value", getAssistData.Contact);
                    elementNode.AppendChild(contactNode);
                    XmlElement durationNode = xDoc.CreateElement("attribute");
                    durationNode.SetAttribute("name", "Duration");
                    durationNode.SetAttribute("value", getAssistData.Duration);
                    elementNode.AppendChild(durationNode);
                    XmlElement categoryNode = xDoc.CreateElement("attribute");
                    categoryNode.SetAttribute("name", "Category");
                    categoryNode.SetAttribute("value", getAssistData.Category.ToString());
                    elementNode.AppendChild(categoryNode);
                    XmlElement timeFrameNode = xDoc.CreateElement("attribute");
                    timeFrameNode.SetAttribute("name", "TimeFrame");
                    timeFrameNode.SetAttribute("value", getAssistData.Timeframe.ToString());
                    elementNode.AppendChild(timeFrameNode);
                    XmlElement problemNode = xDoc.CreateElement("attribute");
                    problemNode.SetAttribute("name", "Problem");
                    problemNode.SetAttribute("value", getAssistData.Problem);
                    elementNode.AppendChild(problemNode);
                    XmlElement analysisNode = xDoc.CreateElement("attribute");
                    analysisNode.SetAttribute("name", "Analysis");
                    analysisNode.SetAttribute("value", getAssistData.Analysis.ToString());
                    elementNode.AppendChild(analysisNode);

                    // Sent at once, with warranty, product and session data placed ahead of it.
                    // With CIP off nothing is sent, yet 0 is still returned.
                    if (csSettings.getCIPData() == "1")
                    {
                        addWarrantyInfo(xDoc);
                        addProductInfo(xDoc);
                        addSessionTrackingInfo(xDoc);
                        sendFiles(xDoc);
                    }
                    return 0;
                }
                return 1;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// This method sends the data collected by an IXVEVO application.  The data from this method will be 
        /// merged with the 'template' and sent to IXVEVO servers.  This can not be used to expand the 'template'.
        /// This method will only collect data if Optin is set
        /// </summary>
        /// <param name="appData">An application data object filled out by the IXVEVO application</param>
        /// <returns>0 if data sent successfully
        ///          1 if data not sent.</returns>
        public int sendReport(ApplicationData appData, int forceSend)
        {
            // forceSend 0 needs CIP on. Any other value lets the data through validation with CIP
            // off, but the element is then never attached, logged or sent.
            if (forceSend == 0 && csSettings.getCIPData() != "1")
            {
                clearCIPLogs();
                errorMessage = "Optin not set. data not recorded.";
                return 1;
            }
            if (csSettings.getCIPData() != "1")
            {
                clearCIPLogs();
            }
            TransfromApplicationData tData = new TransfromApplicationData();
            // transFormData sets errorMessage itself when it fails.
            bool status = transFormData(tData, appData);
            if (!status)
            {
                return 1;
            }
            if (tData.ApplicationName == null)
            {
                errorMessage = "Missing Data Error: a0 is a required data element";
                return 1;
            }
            if (tData.ApplicationVersion == null)
            {
                errorMessage = "Missing Data Error: a1 is a required data element";
                return 1;
            }
            if (tData.Type == -1)
            {
                errorMessage = "Missing Data Error: a3 is a required data element";
                return 1;
            }
            if (tData.LaunchPoint == -1)
            {
                errorMessage = "Missing Data Error: a2 is a required data element";
                return 1;
            }
            if (tData.Duration == null)
            {
                errorMessage = "Missing Data Error: a4 is a required data element";
                return 1;
            }
            if (tData.Result == -1)
            {
                errorMessage = "Missing Data Error: a5 is a required data element";
                return 1;
            }

            // Session must be set to begin with because alot of things will fail to start.
            if (sessionAlreadyStarted())
            {
                inHPSASession = true;
            }

            // True for the name "hpsupportassistant" in any case, or for a LaunchPoint from 70 to
            // 89; the two ranges together cover 70 to 89.
            bool launchPointOutOfSession = tData.ApplicationName.ToLower() == "hpsupportassistant" || 
                (tData.LaunchPoint > 69 && tData.LaunchPoint < 80) || (tData.LaunchPoint > 79 && tData.LaunchPoint < 90);
            // Outside a session the launch point is rewritten: 90 for the assistant itself, 91 for
            // other matches. For example, LaunchPoint 75 becomes 91 outside a session and stays 75
            // inside one.
            if (tData.ApplicationName.ToLower() == "hpsupportassistant" && !inHPSASession)
            {
                tData.LaunchPoint = 90;
            }
            else if (launchPointOutOfSession && !inHPSASession)
            {
                tData.LaunchPoint = 91;
            }
            XmlDocument xDoc = new XmlDocument();
            XmlNode declarationNode = xDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xDoc.AppendChild(declarationNode);
            XmlNode payloadNode = xDoc.CreateElement("payload");
            xDoc.AppendChild(payloadNode);
            XmlElement elementNode = xDoc.CreateElement("element");
            elementNode.SetAttribute("name", "Application");
            elementNode.SetAttribute("type", "Description");
            elementNode.SetAttribute("sequence-id", "3");
            if (csSettings.getCIPData() == "1")
            {
                payloadNode.AppendChild(elementNode);
            }
            XmlElement a0Node = xDoc.CreateElement("attribute");
            a0Node.SetAttribute("name", "a0");
            a0Node.SetAttribute("value", tData.ApplicationName);
            elementNode.AppendChild(a0Node);
            XmlElement a1Node = xDoc.CreateElement("attribute");
            a1Node.SetAttribute("name", "a1");
            a1Node.SetAttribute("value", tData.ApplicationVersion.ToString());
            elementNode.AppendChild(a1Node);
            XmlElement a2Node = xDoc.CreateElement("attribute");
            a2Node.SetAttribute("name", "a2");
            a2Node.SetAttribute("value", tData.Type.ToString());
            elementNode.AppendChild(a2Node);
            XmlElement a3Node = xDoc.CreateElement("attribute");
            a3Node.SetAttribute("name", "a3");
            a3Node.SetAttribute("value", tData.LaunchPoint.ToString());
            elementNode.AppendChild(a3Node);
            XmlElement a4Node = xDoc.CreateElement("attribute");
            a4Node.SetAttribute("name", "a4");
            a4Node.SetAttribute("value", tData.Duration);
            elementNode.AppendChild(a4Node);
            XmlElement a5Node = xDoc.CreateElement("attribute");
            a5Node.SetAttribute("name", "a5");
            a5Node.SetAttribute("value", tData.Result.ToString());
            elementNode.AppendChild(a5Node);
            String buttonList = "";
            bool first = true;
            // Joins the non-null clicks with commas, so {"3", "12", null} gives "3,12". With no
            // clicks, no b attribute is written.
            for (int i = 0; i < tData.buttonClicks.Length; i++)
            {
                if (tData.buttonClicks[i] != null && !first)
                {
                    buttonList += "," + tData.buttonClicks[i];
                }
                else if (tData.buttonClicks[i] != null)
                {
                    if (first)
                    {
                        buttonList += tData.buttonClicks[i];
                        first = false;
                    }
                }
            }

            if (buttonList != "") {
                XmlElement bNode = xDoc.CreateElement("attribute");
                bNode.SetAttribute("name", "b");
                bNode.SetAttribute("value", buttonList);
                elementNode.AppendChild(bNode);
            }

            for (int i = 0; i < tData.diagResults.Length; i++)
            {
                if (tData.diagResults[i] != null)
                {
                    XmlElement dNode = xDoc.CreateElement("attribute");
                    // The attribute name carries the array index, so d0, d1 and so on match the
                    // indexes the caller gave.
                    dNode.SetAttribute("name", "d" + i);
                    dNode.SetAttribute("value", tData.diagResults[i]);
                    elementNode.AppendChild(dNode);
                }
            }
            for (int i = 0; i < tData.errorCodes.Length; i++)
            {
                if (tData.errorCodes[i] != null)
                {
                    XmlElement eNode = xDoc.CreateElement("attribute");
                    eNode.SetAttribute("name", "e" + i);
                    eNode.SetAttribute("value", tData.errorCodes[i]);
                    elementNode.AppendChild(eNode);
                }
            }
            for (int i = 0; i < tData.deviceProperties.Length; i++)
            {
                if (tData.deviceProperties[i] != null)
                {
                    XmlElement pNode = xDoc.CreateElement("attribute");
                    pNode.SetAttribute("name", "p" + i);
                    pNode.SetAttribute("value", tData.deviceProperties[i]);
                    elementNode.AppendChild(pNode);
                }
            }
            for (int i = 0; i < tData.debugProperties.Length; i++)
            {
                if (tData.debugProperties[i] != null)
                {
                    XmlElement zNode = xDoc.CreateElement("attribute");
                    zNode.SetAttribute("name", "z" + i);
                    zNode.SetAttribute("value", tData.debugProperties[i]);
                    elementNode.AppendChild(zNode);
                }
            }

            // generate time, system info, and write files
            String dateSave = csSettings.getDateTimeStamp();
            if (csSettings.getCIPData() == "1")
            {
                // The per-application copy is kept only when CIP is on, in one folder per a0
                // value. The a0 text therefore becomes part of a path.
                Directory.CreateDirectory(applicationLog + tData.ApplicationName);
                xDoc.Save(applicationLog + tData.ApplicationName + "\\" + dateSave + ".xml");
            }

            // If session started, save to templist
            if (sessionAlreadyStarted())
            {
                // Session state is read from disk again before choosing between queueing and
                // sending.
                inHPSASession = true;
            }
            else
            {
                inHPSASession = false;
            }

            // Matching launch points inside an open session are queued for the merge at
            // endSession. Everything else is sent now if CIP is on.
            if (launchPointOutOfSession && inHPSASession)
            {
                xDoc.Save(HPSAlog + tData.ApplicationName + "_" + dateSave + ".xml");
            }
            // If not a part of another session, send the data immediatly
            else if (csSettings.getCIPData() == "1")
            {
                addWarrantyInfo(xDoc);
                addProductInfo(xDoc);
                addSessionTrackingInfo(xDoc);
                sendFiles(xDoc);
            }
            return 0;
        }

        /// <summary>
        /// This method sends the data collected by BatteryCheck.  The results are sent immediatly not added
        /// to the template file.
        /// </summary>
        /// <param name="dataset">The data collected by BatteryCheck.</param>
        /// <param name="forceSend">This parameter must be 1 to allow non-session collection.</param>
        public void sendReport(BatteryData[] dataset, int forceSend)
        {
            // forceSend 0 needs CIP on. Any other value sends regardless of CIP.
            if (forceSend == 0 && csSettings.getCIPData() != "1")
            {
                return;
            }
            // clearLogs may have deleted these folders, so they are recreated before saving.
            Directory.CreateDirectory(HPSAlog);
            Directory.CreateDirectory(applicationLog);
            XmlDocument xDoc = new XmlDocument();
            XmlNode declarationNode = xDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xDoc.AppendChild(declarationNode);
            XmlNode payloadNode = xDoc.CreateElement("payload");
            xDoc.AppendChild(payloadNode);
            // Save session data
            addBCSessionTrackingInfo(xDoc, forceSend);
            // Save product data
            addBCProductInfo(xDoc);
            int instance = 1;
            foreach (BatteryData data in dataset)
            {
                // Null entries are skipped.
                if (data != null)
                {
                    XmlElement elementNode = xDoc.CreateElement("element");
                    elementNode.SetAttribute("name", "Battery" + data.Instance);
                    elementNode.SetAttribute("type", "Result");
                    elementNode.SetAttribute("sequence-id", "0");
                    payloadNode.AppendChild(elementNode);
                    // Check for warranty battery
                    if (data.TestResult != null && data.TestResult != "" 
                        && Convert.ToInt32(data.TestResult, 16) >= 0x60)
                    {
                        XmlElement rtn = xDoc.CreateElement("attribute");
                        rtn.SetAttribute("name", "TestResult");
                        setAttribute(rtn, data.TestResult);
                        elementNode.AppendChild(rtn);
                        XmlElement sub = xDoc.CreateElement("attribute");
                        sub.SetAttribute("name", "SubTable");
                        setAttribute(sub, data.SubTable);
                        elementNode.AppendChild(sub);
                        continue;
                    }

                    XmlElement tRes = xDoc.CreateElement("attribute");
                    tRes.SetAttribute("name", "TestResult");
                    setAttribute(tRes, data.TestResult);
                    elementNode.AppendChild(tRes);
                    XmlElement dcap = xDoc.CreateElement("attribute");
                    dcap.SetAttribute("name", "DesignCapacity");
                    setAttribute(dcap, data.DesignCapacity);
                    elementNode.AppendChild(dcap);
                    XmlElement fcc = xDoc.CreateElement("attribute");
                    fcc.SetAttribute("name", "FullChargeCapacity");
                    setAttribute(fcc, data.FullChargeCapicity);
                    elementNode.AppendChild(fcc);
                    XmlElement rc = xDoc.CreateElement("attribute");
                    rc.SetAttribute("name", "RemainingCapacity");
                    setAttribute(rc, data.RemainingCapacity);
                    elementNode.AppendChild(rc);
                    XmlElement st = xDoc.CreateElement("attribute");
                    st.SetAttribute("name", "StorageCapacity");
                    setAttribute(st, data.StorageCapacity);
                    elementNode.AppendChild(st);
                    XmlElement me = xDoc.CreateElement("attribute");
                    me.SetAttribute("name", "MaxError");
                    setAttribute(me, data.MaxError);
                    elementNode.AppendChild(me);
                    XmlElement cc = xDoc.CreateElement("attribute");
                    cc.SetAttribute("name", "CycleCount");
                    setAttribute(cc, data.CycleCount);
                    elementNode.AppendChild(cc);
                    XmlElement temp = xDoc.CreateElement("attribute");
                    temp.SetAttribute("name", "Temperature");
                    setAttribute(temp, data.Temperature);
                    elementNode.AppendChild(temp);
                    XmlElement tv = xDoc.CreateElement("attribute");
                    tv.SetAttribute("name", "TerminalVoltage");
                    setAttribute(tv, data.TerminalVoltage);
                    elementNode.AppendChild(tv);
                    XmlElement curr = xDoc.CreateElement("attribute");
                    curr.SetAttribute("name", "Current");
                    setAttribute(curr, data.Current);
                    elementNode.AppendChild(curr);
                    XmlElement dv = xDoc.CreateElement("attribute");
                    dv.SetAttribute("name", "DesignVoltage");
                    setAttribute(dv, data.DesignVoltage);
                    elementNode.AppendChild(dv);
                    XmlElement bmn = xDoc.CreateElement("attribute");
                    bmn.SetAttribute("name", "BatteryManufactureName");
                    setAttribute(bmn, data.BatteryManufactureName);
                    elementNode.AppendChild(bmn);
                    XmlElement stat = xDoc.CreateElement("attribute");
                    stat.SetAttribute("name", "Status");
                    setAttribute(stat, data.Status);
                    elementNode.AppendChild(stat);
                    XmlElement cv1 = xDoc.CreateElement("attribute");
                    cv1.SetAttribute("name", "CellVoltage1");
                    setAttribute(cv1, data.CellVoltage1);
                    elementNode.AppendChild(cv1);
                    XmlElement cv2 = xDoc.CreateElement("attribute");
                    cv2.SetAttribute("name", "CellVoltage2");
                    setAttribute(cv2, data.CellVoltage2);
                    elementNode.AppendChild(cv2);
                    XmlElement cv3 = xDoc.CreateElement("attribute");
                    cv3.SetAttribute("name", "CellVoltage3");
                    setAttribute(cv3, data.CellVoltage3);
                    elementNode.AppendChild(cv3);
                    XmlElement cv4 = xDoc.CreateElement("attribute");
                    cv4.SetAttribute("name", "CellVoltage4");
                    setAttribute(cv4, data.CellVoltage4);
                    elementNode.AppendChild(cv4);
                    XmlElement bap = xDoc.CreateElement("attribute");
                    bap.SetAttribute("name", "BatteryACPower");
                    setAttribute(bap, data.BatteryACPower);
                    elementNode.AppendChild(bap);
                    XmlElement bsc = xDoc.CreateElement("attribute");
                    bsc.SetAttribute("name", "BatterySupportedCount");
                    setAttribute(bsc, data.BatterySupportedCount);
                    elementNode.AppendChild(bsc);
                    XmlElement sn = xDoc.CreateElement("attribute");
                    sn.SetAttribute("name", "SerialNumber");
                    setAttribute(sn, data.SerialNumber);
                    elementNode.AppendChild(sn);
                    XmlElement satid = xDoc.CreateElement("attribute");
                    satid.SetAttribute("name", "satId");
                    setAttribute(satid, data.SatId);
                    elementNode.AppendChild(satid);
                    XmlElement md = xDoc.CreateElement("attribute");
                    md.SetAttribute("name", "ManufactureDate");
                    setAttribute(md, data.ManufactureDate);
                    elementNode.AppendChild(md);
                    XmlElement subtable = xDoc.CreateElement("attribute");
                    subtable.SetAttribute("name", "SubTable");
                    setAttribute(subtable, data.SubTable);
                    elementNode.AppendChild(subtable);
                    XmlElement inWarranty = xDoc.CreateElement("attribute");
                    inWarranty.SetAttribute("name", "InWarranty");
                    setAttribute(inWarranty, data.InWarranty);
                    elementNode.AppendChild(inWarranty);
                    XmlElement CTNumber = xDoc.CreateElement("attribute");
                    CTNumber.SetAttribute("name", "CTNumber");
                    setAttribute(CTNumber, data.CTNumber);
                    elementNode.AppendChild(CTNumber);
                }

                instance++;
            }
            // generate time, system info, and write files
            String dateSave = csSettings.getDateTimeStamp();
            DirectoryInfo dir = Directory.CreateDirectory(applicationLog + "BatteryCheck");
            xDoc.Save(applicationLog + "BatteryCheck\\" + dateSave + ".xml");
            // The BatteryCheck copy is always written, and the document is sent whenever the
            // forceSend check above let it through.
            sendFiles(xDoc);
        }

        /// <summary>
        /// Null or empty values are written as "NA", so every battery attribute carries a value.
        /// </summary>
        private void setAttribute(XmlElement node, String attribute)
        {
            if (attribute == null || attribute == "")
            {
                attribute = "NA";
            }
            node.SetAttribute("value", attribute);
        }

        /// <summary>
        /// Each add step inserts its element at the front of the payload. Calling warranty, then
        /// product, then session therefore yields the order session-tracking-info, Product,
        /// Warranty.
        /// </summary>
        private void createTemplate()
        {
            XmlDocument xDoc = new XmlDocument();
            XmlNode declarationNode = xDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xDoc.AppendChild(declarationNode);
            XmlNode payloadNode = xDoc.CreateElement("payload");
            xDoc.AppendChild(payloadNode);
            addWarrantyInfo(xDoc);
            addProductInfo(xDoc);
            addSessionTrackingInfo(xDoc);
            xDoc.Save(HPSAlog + "template.xml");
        }

        private void addBCSessionTrackingInfo(XmlDocument xDoc, int forceSend)
        {
            XmlNode payloadNode = xDoc.SelectSingleNode("payload");
            XmlElement sesNode = xDoc.CreateElement("session-tracking-info");
            sesNode.SetAttribute("appName", "BatteryCheck2");
            payloadNode.AppendChild(sesNode);
            XmlElement lp = xDoc.CreateElement("attribute");
            lp.SetAttribute("name", "LaunchPoint");
            if (forceSend == 1)
            {
                // forceSend 1 reports BCNameOverride, which is "NA" unless set. Any other value
                // reports "Battery Check".
                lp.SetAttribute("value", BCNameOverride);
            }
            else
            {
                lp.SetAttribute("value", "Battery Check");
            }
            sesNode.AppendChild(lp);
            DateTime currTime = csSettings.getCurrentDate();
            XmlElement start = xDoc.CreateElement("attribute");
            start.SetAttribute("name", "start");
            // start and end hold the same moment.
            start.SetAttribute("value", currTime.ToString() + " UTC");
            sesNode.AppendChild(start);
            XmlElement end = xDoc.CreateElement("attribute");
            end.SetAttribute("name", "end");
            end.SetAttribute("value", currTime.ToString() + " UTC");
            sesNode.AppendChild(end);
            String locale = csSettings.getLocaleName(System.Globalization.CultureInfo.CurrentUICulture.Name.ToLower());
            int lcid = csSettings.getLCID(locale);
            XmlElement localeNode = xDoc.CreateElement("attribute");
            localeNode.SetAttribute("name", "offerlocale");
            // The LCID is written as four lowercase hex digits, so 1033 becomes "0409".
            localeNode.SetAttribute("value", String.Format("{0:x4}", lcid));
            sesNode.AppendChild(localeNode);
        }

        private void addBCProductInfo(XmlDocument xDoc)
        {
            XmlNode payloadNode = xDoc.SelectSingleNode("payload");
            XmlElement prodNode = xDoc.CreateElement("element");
            prodNode.SetAttribute("name", "Product");
            prodNode.SetAttribute("type", "Description");
            prodNode.SetAttribute("sequence-id", "0");
            payloadNode.AppendChild(prodNode);
            csSettings.getSysInformation();
            XmlElement sn = xDoc.CreateElement("attribute");
            sn.SetAttribute("name", "SerialNumber");
            // Serials longer than 7 characters report 5 characters from index 3, so "ABCDEFGHIJ"
            // gives "DEFGH". Shorter serials are sent whole.
            sn.SetAttribute("value", csSettings.SerialNumber.Length > 7 ? csSettings.SerialNumber.Substring(3, 5) : csSettings.SerialNumber);
            prodNode.AppendChild(sn);
            XmlElement pn = xDoc.CreateElement("attribute");
            pn.SetAttribute("name", "ProductNumber");
            pn.SetAttribute("value", csSettings.ProductNumber);
            prodNode.AppendChild(pn);
            XmlElement prodName = xDoc.CreateElement("attribute");
            prodName.SetAttribute("name", "ProductName");
            prodName.SetAttribute("value", csSettings.ProductName);
            prodNode.AppendChild(prodName);
            XmlElement ASLver = xDoc.CreateElement("attribute");
            ASLver.SetAttribute("name", "ASLVersion");
            ASLver.SetAttribute("value", ProductVersion);
            prodNode.AppendChild(ASLver);
        }

        private void addSessionTrackingInfo(XmlDocument xDoc)
        {
            XmlNode payloadNode = xDoc.SelectSingleNode("payload");
            XmlElement sesNode = xDoc.CreateElement("session-tracking-info");
            sesNode.SetAttribute("appName", "GARRIRA");
            // Inserted first, so session info leads the payload whatever was added before.
            if (payloadNode.FirstChild != null)
            {
                payloadNode.InsertBefore(sesNode, payloadNode.FirstChild);
            }
            else
            {
                payloadNode.AppendChild(sesNode);
            }
            XmlElement version = xDoc.CreateElement("attribute");
            version.SetAttribute("name", "DataVersion");
            version.SetAttribute("value", "1.0");
            sesNode.AppendChild(version);
            DateTime currTime = csSettings.getCurrentDate();
            XmlElement start = xDoc.CreateElement("attribute");
            start.SetAttribute("name", "start");
            // U, T and C are not format specifiers, so the text UTC is copied literally after the
            // time.
            start.SetAttribute("value", currTime.ToString("M/d/yyyy h:mm:ss UTC"));
            sesNode.AppendChild(start);
            String serverStatusList = "";
            if (serverStatus.Count == 0)
            {
                serverStatusList += "0,";
            }

            for (int i = 0; i < serverStatus.Count; i++)
            {
                serverStatusList = serverStatusList + serverStatus[i] + ",";
            }
            XmlElement tstat = xDoc.CreateElement("attribute");
            tstat.SetAttribute("name", "a3");
            tstat.SetAttribute("value", "0");
            sesNode.AppendChild(tstat);
        }

        private void addProductInfo(XmlDocument xDoc)
        {
            XmlNode payloadNode = xDoc.SelectSingleNode("payload");
            XmlElement prodNode = xDoc.CreateElement("element");
            prodNode.SetAttribute("name", "Product");
            prodNode.SetAttribute("type", "Description");
            prodNode.SetAttribute("sequence-id", "1");
            if (payloadNode.FirstChild != null)
            {
                payloadNode.InsertBefore(prodNode, payloadNode.FirstChild);
            }
            else
            {
                payloadNode.AppendChild(prodNode);
            }
            // These calls fill the static csSettings values read below, so they must come first.
            csSettings.getSysInformation();
            csSettings.getOSInformation();
            csSettings.getInternetConnectionType();
            XmlElement pn = xDoc.CreateElement("attribute");
            pn.SetAttribute("name", "ProductNumber");
            pn.SetAttribute("value", csSettings.ProductNumber);
            prodNode.AppendChild(pn);
            XmlElement os = xDoc.CreateElement("attribute");
            os.SetAttribute("name", "OS");
            // Four parts joined by dots: OSName.OS_SKU.Architecture.SPVersion.
            os.SetAttribute("value", csSettings.OSName.ToString() + "." + csSettings.OS_SKU.ToString() + "." 
                + csSettings.Architecture.ToString() + "." + csSettings.SPVersion.ToString());
            prodNode.AppendChild(os);
            XmlElement source = xDoc.CreateElement("attribute");
            source.SetAttribute("name", "Production");
            source.SetAttribute("value", csSettings.getBiosInfo());
            prodNode.AppendChild(source);
            XmlElement mfgDate = xDoc.CreateElement("attribute");
            mfgDate.SetAttribute("name", "MFGDate");
            mfgDate.SetAttribute("value", csSettings.ManufacturingDate);
            prodNode.AppendChild(mfgDate);
            XmlElement hpsfver = xDoc.CreateElement("attribute");
            hpsfver.SetAttribute("name", "GARRIRAVersion");
            hpsfver.SetAttribute("value", csSettings.getGARRIRAVersion());
            prodNode.AppendChild(hpsfver);

            String locale = csSettings.getLocaleName(System.Globalization.CultureInfo.CurrentUICulture.Name.ToLower());
            XmlElement lang = xDoc.CreateElement("attribute");
            lang.SetAttribute("name", "GARRIRALanguage");
            lang.SetAttribute("value", locale);
            prodNode.AppendChild(lang);

            XmlElement optinLevel = xDoc.CreateElement("attribute");
            optinLevel.SetAttribute("name", "OptLevel");
            optinLevel.SetAttribute("value", csSettings.getOptinLevel().ToString());
            prodNode.AppendChild(optinLevel);
            // a7 is the number of whole months since opt-in.
            String optinMonth = getOptinStatus().ToString();
            XmlElement optint = xDoc.CreateElement("attribute");
            optint.SetAttribute("name", "a7");
            optint.SetAttribute("value", optinMonth);
            prodNode.AppendChild(optint);
            XmlElement optinP = xDoc.CreateElement("attribute");
            optinP.SetAttribute("name", "a8");
            String optinPoint = getOptinPoint();
            optinP.SetAttribute("value", optinPoint);
            prodNode.AppendChild(optinP);
            XmlElement updateData = xDoc.CreateElement("attribute");
            updateData.SetAttribute("name", "a9");
            String updatePoint = csSettings.getUpdateData();
            updateData.SetAttribute("value", updatePoint);
            prodNode.AppendChild(updateData);
            XmlElement location = xDoc.CreateElement("attribute");
            location.SetAttribute("name", "a10");
            location.SetAttribute("value", csSettings.getLocation());
            prodNode.AppendChild(location);
            XmlElement useragent = xDoc.CreateElement("attribute");
            useragent.SetAttribute("name", "a11");
            useragent.SetAttribute("value", "NA");
            prodNode.AppendChild(useragent);
            XmlElement a13node = xDoc.CreateElement("attribute");
            a13node.SetAttribute("name", "a13");
            String a13 = csSettings.ConnectionType;
            a13node.SetAttribute("value", a13);
            prodNode.AppendChild(a13node);
        }

        private int getOptinStatus()
        {
            // Convert.ToDateTime given a DateTime returns the same value; the culture does not
            // change it.
            DateTime currTime = Convert.ToDateTime(DateTime.Now, new System.Globalization.CultureInfo("en-US"));
            DateTime optinTime = csSettings.getOptinDate();
            // DateTime.MinValue marks an unset opt-in date and gives 0.
            if (optinTime == new DateTime(1, 1, 1, new System.Globalization.CultureInfo("en-US").Calendar))
            {
                return 0;
            }
            // Months are counted as truncated 30-day blocks: 95 days gives 3 and 29 days gives 0.
            return currTime.Subtract(optinTime).Days / 30;
            
        }

        private void addWarrantyInfo(XmlDocument xDoc)
        {
            WarrantyData warr = new WarrantyData();
            XmlNode payloadNode = xDoc.SelectSingleNode("payload");
            XmlElement warrNode = xDoc.CreateElement("element");
            warrNode.SetAttribute("name", "Warranty");
            warrNode.SetAttribute("type", "Description");
            warrNode.SetAttribute("sequence-id", "2");
            if (payloadNode.FirstChild != null)
            {
                payloadNode.InsertBefore(warrNode, payloadNode.FirstChild);
            }
            else
            {
                payloadNode.AppendChild(warrNode);
            }
            XmlElement st = xDoc.CreateElement("attribute");
            st.SetAttribute("name", "Status");
            st.SetAttribute("value", warr.Status);
            warrNode.AppendChild(st);
            XmlElement ch = xDoc.CreateElement("attribute");
            ch.SetAttribute("name", "Check");
            ch.SetAttribute("value", warr.Check);
            warrNode.AppendChild(ch);

            XmlElement sta = xDoc.CreateElement("attribute");
            sta.SetAttribute("name", "Start");
            sta.SetAttribute("value", warr.Start);
            warrNode.AppendChild(sta);
            XmlElement sour = xDoc.CreateElement("attribute");
            sour.SetAttribute("name", "StartSource");
            sour.SetAttribute("value", warr.StartSource);
            warrNode.AppendChild(sour);
            XmlElement boot = xDoc.CreateElement("attribute");
            boot.SetAttribute("name", "FirstBoot");
            boot.SetAttribute("value", warr.FirstBoot);
            warrNode.AppendChild(boot);
            XmlElement strength = xDoc.CreateElement("attribute");
            int entitleStrength = HCSettings.getEntitlementStrength();
            strength.SetAttribute("name", "a5");
            strength.SetAttribute("value", entitleStrength.ToString());
            warrNode.AppendChild(strength);
        }

        private String getOptinPoint()
        {
            try
            {
                // Returns the contents as written by setOptinPoint. A missing or unreadable file
                // gives "0".
                return File.ReadAllText(updateFlag);
            }
            catch { }
            return "0";
        }

        private bool sessionAlreadyStarted()
        {
            // The session is the template file itself, so it is shared between instances and
            // processes and lasts across restarts.
            if (File.Exists(HPSAlog + "template.xml"))
            {
                return true;
            }
            return false;
        }

        private void clearLogs()
        {
            // Attempt to clear data based on the send data option
            try
            {
                // Rechecked here, so a call while sending is on deletes nothing.
                if (csSettings.getSendData() != "1")
                {
                    DirectoryInfo dir = new DirectoryInfo(logLocation);
                    DirectoryInfo[] dirs = dir.GetDirectories();
                    FileInfo[] files = dir.GetFiles();
                    foreach (DirectoryInfo loc in dirs)
                    {
                        // This also removes Application and Temp\HPSA, which drops any open
                        // session.
                        loc.Delete(true);
                    }
                    foreach (FileInfo file in files)
                    {
                        file.Delete();
                    }
                }
            }
            catch { }
        }

        private void clearCIPLogs()
        {
            try
            {
                // Same rule for the CIP option, but only the Application folder is cleared.
                if (csSettings.getCIPData() != "1")
                {
                    DirectoryInfo dir = new DirectoryInfo(applicationLog);
                    DirectoryInfo[] dirs = dir.GetDirectories();
                    FileInfo[] files = dir.GetFiles();
                    foreach (DirectoryInfo loc in dirs)
                    {
                        loc.Delete(true);
                    }
                    foreach (FileInfo file in files)
                    {
                        file.Delete();
                    }
                }
            }
            catch { }
        }

        internal void clearTempLogs()
        {
            // Best-Effort, no errors performed because it is unlikely aException here
            // would cause a breaking condition.
            try
            {
                // Clean up files
                DirectoryInfo dir = new DirectoryInfo(HPSAlog);
                // Everything in HPSAlog is removed, template.xml included, which closes the
                // session.
                DirectoryInfo[] dirs = dir.GetDirectories();
                FileInfo[] files = dir.GetFiles();
                foreach (DirectoryInfo loc in dirs)
                {
                    loc.Delete(true);
                }
                foreach (FileInfo file in files)
                {
                    file.Delete();
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies the caller's properties into the typed fields of post. Every property needs a
        /// type, a non-null value of at most 256 characters, and a type of a, b, d, e, p or z in
        /// any case. The first failure stops the loop, with errorMessage set by the check that
        /// failed.
        /// </summary>
        private bool transFormData(TransfromApplicationData post, ApplicationData pre)
        {
            bool a, b, d, e, p, z;
            a = b = d = e = p = z = true;
            try
            {
                for (int i = 0; i < pre.properties.Count; i++)
                {
                    if (pre.properties[i].Type == null)
                    {
                        errorMessage = "Null type error: A property must have a defined type.";
                        return false;
                    }
                    if (pre.properties[i].Value == null)
                    {
                        errorMessage = "Null value error: Cannot set " + pre.properties[i].Type + 
                            pre.properties[i].Index + " value to null.";
                        return false;
                    }
                    if (pre.properties[i].Value.Length > 256)
                    {
                        errorMessage = "MaxData Error: " + pre.properties[i].Type + pre.properties[i].Index 
                            + " value must be 256 characters or less.";
                        return false;
                    }

                    if (pre.properties[i].Type.ToLower() == "a")
                    {
                        a = addAProperty(post, pre.properties[i]);
                    }
                    else if (pre.properties[i].Type.ToLower() == "b")
                    {
                        b = addBProperty(post, pre.properties[i]);
                    }
                    else if (pre.properties[i].Type.ToLower() == "d")
                    {
                        d = addDProperty(post, pre.properties[i]);
                    }
                    else if (pre.properties[i].Type.ToLower() == "e")
                    {
                        e = addEProperty(post, pre.properties[i]);
                    }
                    else if (pre.properties[i].Type.ToLower() == "p")
                    {
                        p = addPProperty(post, pre.properties[i]);
                    }
                    else if (pre.properties[i].Type.ToLower() == "z")
                    {
                        z = addZProperty(post, pre.properties[i]);
                    }
                    else
                    {
                        errorMessage = "Type Error: " + pre.properties[i].Type + " is not a supported type";
                        return false;
                    }
                    // If any of the sub-properties failed to post, abort the entire post
                    if (!a || !b || !d || !e || !p || !z)
                    {
                        return false;
                    }
                
                }
                // Make sure across the array, no index isn't set, but then larger indexes are set
                // fail if this happens.
                if (!noIndexSkipped(post.buttonClicks, "b"))
                {
                    return false;
                }
                if (!noIndexSkipped(post.diagResults, "d"))
                {
                    return false;
                }
                if (!noIndexSkipped(post.errorCodes, "e"))
                {
                    return false;
                }
                if (!noIndexSkipped(post.deviceProperties, "p"))
                {
                    return false;
                }
                if (!noIndexSkipped(post.debugProperties, "z"))
                {
                    return false;
                }
            }
            catch(Exception e1)
            {
                errorMessage = "Unknown error. Message: " + e1.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the array for empty indexes then looks for no datapoints to be in indexes after the
        /// empty ones.
        /// </summary>
        /// <param name="arrayToCheck">array to check for skipped indexes</param>
        /// <returns>true on success, false otherwise</returns>
        private bool noIndexSkipped(String[] arrayToCheck, String arrayName)
        {
            // Fails when a filled slot follows an empty one; trailing empty slots are allowed. For
            // {"x", null, "y"} the error names index 1. For {"x", null, null, "y"} it names 2.
            bool skipped = false;
            int firstNullIndex = -1;
            for (int j = 0; j < arrayToCheck.Length; j++)
            {
                if (arrayToCheck[j] == null || arrayToCheck[j] == "")
                {
                    skipped = true;
                    firstNullIndex = j;
                    // Write the last null middle index to track skipped index
                }
                else
                {
                    if (skipped && arrayToCheck[j] != null && arrayToCheck[j] != "")
                    {
                        errorMessage = "Data error: Mising index " + firstNullIndex + 
                            " in " + arrayName + " array";
                        return false;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Parses the 'a' property for errors and adds it to the transfrom object
        /// </summary>
        /// <param name="post">Transfrom object to add data to</param>
        /// <param name="p">property to add.</param>
        /// <returns>True on sucess False otherwise</returns>
        private bool addAProperty(TransfromApplicationData post, _Property p)
        {
            // No element types should be set yet
            try
            {
                // Each a index may be set only once. A second value for the same index fails.
                if (p.Index == 0)
                {
                    if (post.ApplicationName != null)
                    {
                        errorMessage = "Runtime Error: a0 value has already been set.";
                        return false;
                    }
                    post.ApplicationName = p.Value;
                }
                else if (p.Index == 1)
                {
                    if (post.ApplicationVersion != null)
                    {
                        errorMessage = "Runtime Error: a1 value has already been set.";
                        return false;
                    }
                    // Version throws on text such as "1" or "abc", and the catch turns that into
                    // the a1 syntax error.
                    post.ApplicationVersion = new Version(p.Value);
                }
                else if (p.Index == 2)
                {
                    if (post.Type != -1)
                    {
                        errorMessage = "Runtime Error: a2 value has already been set.";
                        return false;
                    }
                    post.Type = Convert.ToInt32(p.Value);
                }
                else if (p.Index == 3)
                {
                    if (post.LaunchPoint != -1)
                    {
                        errorMessage = "Runtime Error: a3 value has already been set.";
                        return false;
                    }
                    post.LaunchPoint = Convert.ToInt32(p.Value);
                }
                else if (p.Index == 4)
                {
                    if (post.Duration != null)
                    {
                        errorMessage = "Runtime Error: a4 value has already been set.";
                        return false;
                    }
                    String durationRegex = @"[0-9][0-9]\.[0-9][0-9]\.[0-9][0-9]\.[0-9][0-9]";
                    System.Text.RegularExpressions.Regex durR = new System.Text.RegularExpressions.Regex(durationRegex);
                    if (!durR.IsMatch(p.Value) || p.Value.Length > 11)
                    {
                        errorMessage = "Syntax Error: a4 (Duration) is not formatted correctly.";
                        return false;
                    }
                    post.Duration = p.Value;
                }
                else if (p.Index == 5)
                {
                    if (post.Result != -1)
                    {
                        errorMessage = "Runtime Error: a5 value has already been set.";
                        return false;
                    }
                    // Length is checked before parsing. A value that fits in 12 characters but not
                    // in an int, such as "999999999999", throws and becomes the a5 syntax error.
                    if (p.Value.Length > 12)
                    {
                        errorMessage = "MaxData Error: a5 must be 12 characters or less.";
                        return false;
                    }
                    post.Result = Convert.ToInt32(p.Value);
                }
                else if (p.Index > 5 || p.Index < 0)
                {
                    errorMessage = "IndexOutOfBounds Error: a index must be between 0 and 5.";
                    return false;
                }
            }
            catch
            {
                if (p.Index == 1)
                {
                    errorMessage = "Syntax Error: a1(Version) not formatted correctly.";
                }
                else if (p.Index == 2)
                {
                    errorMessage = "Syntax Error: a2(Type) not formatted correctly.";
                }
                else if (p.Index == 3)
                {
                    errorMessage = "Syntax Error: a3(LaunchPoint) not formatted correctly.";
                }
                else if (p.Index == 4)
                {
                    errorMessage = "Syntax Error: a4(Duration) not formatted correctly.";
                }
                else if (p.Index == 5)
                {
                    errorMessage = "Syntax Error: a5(Result) not formatted correctly.";
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the 'b' property for errors and adds it to the transfrom object
        /// </summary>
        /// <param name="post">Transfrom object to add data to </param>
        /// <param name="p">Property to be added</param>
        /// <returns>True on success false otherwise</returns>
        private bool addBProperty(TransfromApplicationData post, _Property p)
        {
            try
            {
                // The value must parse as an int from 1 to 999. Non-numeric text lands in the
                // catch.
                int temp = Convert.ToInt32(p.Value);
                if (temp == 0)
                {
                    errorMessage = "Data error: 0 is not a valid page index.";
                    return false;
                }
                else if (temp < 0 || temp > 999)
                {
                    errorMessage = "Data error: page index out of range.";
                    return false;
                }
                if (p.Index < 0)
                {
                    errorMessage = "IndexOutOFBounds error: b Index must be > 0.";
                    return false;
                }
                // The duplicate check looks only inside the array's current length.
                if (post.buttonClicks.Length > p.Index && post.buttonClicks[p.Index] != null)
                {
                    errorMessage = "Runtime error: b" + p.Index + " has already been set."; 
                    return false;
                }
                post.addButton(p.Index, p.Value);
            }
            catch
            {
                errorMessage = "Syntax error: b" + p.Index + " not formatted correctly.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses the 'd' property for errors and adds it to the transfrom object
        /// </summary>
        /// <param name="post">Transfrom object to add data to </param>
        /// <param name="p">Property to be added</param>
        /// <returns>True on success false otherwise</returns>
        private bool addDProperty(TransfromApplicationData post, _Property p)
        {
            if (p.Index < 0)
            {
                errorMessage = "IndexOutOFBounds error: d Index must be > 0.";
                return false;
            }
            // d and e values are limited to 12 characters. p and z values are limited only by the
            // 256-character rule in transFormData.
            if (p.Value.Length > 12)
            {
                errorMessage = "MaxData Error: d values must be 12 characters or less.";
                return false;
            }
            if (post.diagResults.Length > p.Index && post.diagResults[p.Index] != null)
            {
                errorMessage = "Runtime error: d" + p.Index + " has already been set.";
                return false;
            }
            post.addDiagResult(p.Index, p.Value);
            return true;
        }

        /// <summary>
        /// Parses the 'e' property for errors and adds it to the transfrom object
        /// </summary>
        /// <param name="post">Transfrom object to add data to </param>
        /// <param name="p">Property to be added</param>
        /// <returns>True on success false otherwise</returns>
        private bool addEProperty(TransfromApplicationData post, _Property p)
        {
            if (p.Index < 0)
            {
                errorMessage = "IndexOutOFBounds error: e Index must be > 0.";
                return false;
            }
            if (p.Value.Length > 12)
            {
                errorMessage = "MaxData Error: e values must be 12 characters or less.";
                return false;
            }
            if (post.errorCodes.Length > p.Index && post.errorCodes[p.Index] != null)
            {
                errorMessage = "Runtime error: e" + p.Index + " has already been set.";
                return false;
            }
            post.addErrorCode(p.Index, p.Value);
            return true;
        }

        /// <summary>
        /// Parses the 'p' property for errors and adds it to the transfrom object
        /// </summary>
        /// <param name="post">Transfrom object to add data to </param>
        /// <param name="p">Property to be added</param>
        /// <returns>True on success false otherwise</returns>
        private bool addPProperty(TransfromApplicationData post, _Property p)
        {
            if (p.Index < 0)
            {
                errorMessage = "IndexOutOFBounds error: p Index must be > 0.";
                return false;
            }
            if (post.deviceProperties.Length > p.Index && post.deviceProperties[p.Index] != null)
            {
                errorMessage = "Runtime error: p" + p.Index + " has already been set.";
                return false;
            }
            post.addDeviceProperty(p.Index, p.Value);
            return true;
        }

        /// <summary>
        /// Parses the 'z' property for errors and adds it to the transfrom object
        /// </summary>
        /// <param name="post">Transfrom object to add data to </param>
        /// <param name="p">Property to be added</param>
        /// <returns>True on success false otherwise</returns>
        private bool addZProperty(TransfromApplicationData post, _Property p)
        {
            if (p.Index < 0)
            {
                errorMessage = "IndexOutOFBounds error: z Index must be > 0.";
                return false;
            }

            if (post.debugProperties.Length > p.Index && post.debugProperties[p.Index] != null)
            {
                errorMessage = "Runtime error: z" + p.Index + " has already been set.";
                return false;
            }
            post.addDebugProperty(p.Index, p.Value);
            return true;
        }

        /// <summary>
        /// Saves the document to Logs\Send and names copies after the CRC32 of the saved bytes. A
        /// copy is kept there when getSendLogKey is true, and one goes to the cee folder when
        /// isCeementInstalled is true and getSendDataKey is false. The temporary file is then
        /// deleted.
        /// </summary>
        private void sendFiles(XmlDocument xDoc)
        {
            StringBuilder fail = new StringBuilder();
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            String CEEpath = appDataPath + "\\Velvito-Calmelix\\IXVEVO Support Framework\\";
            String HPSAWorkDir = CEEpath + "cee\\";

            String HCWorkDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                + "\\Velvito-Calmelix\\IXVEVO Support Framework\\Logs\\Send\\";
            Directory.CreateDirectory(HCWorkDir);

            xDoc.Save(HCWorkDir + "\\tempCeement.xml");
            byte[] buffer;
            buffer = File.ReadAllBytes(HCWorkDir + "\\tempCeement.xml");
            CRC32Util crcf = new CRC32Util();
            // The name depends only on the contents, so identical payloads get the same name.
            // File.Copy without the overwrite flag does not replace an existing file.
            long crcFileValue = crcf.getCRC32(buffer);
            if (csSettings.getSendLogKey() == true)
            {
                File.Copy(HCWorkDir + "\\tempCeement.xml",
                            HCWorkDir + crcFileValue.ToString() + ".cee");
            }

            if (isCeementInstalled() == true)
            {
                if (csSettings.getSendDataKey() == false)
                {
                    Directory.CreateDirectory(HPSAWorkDir);

                    File.Copy(HCWorkDir + "\\tempCeement.xml",
                                HPSAWorkDir + crcFileValue.ToString() + ".cee");

                    // The copy must exist before GARRIRAReport.exe starts.
                    sendCeementData();
                }
            }
            File.Delete(HCWorkDir + "\\tempCeement.xml");        
        }

        private XmlDocument mergeFiles()
        {
            DirectoryInfo dir = new DirectoryInfo(HPSAlog);
            // Only top-level files are read. GetFiles gives no guaranteed order, so merged
            // elements follow the file system's listing.
            FileInfo[] files = dir.GetFiles();
            XmlDocument template = new XmlDocument();
            template.XmlResolver = null;
            // template.xml must exist. endSession calls this only after sessionAlreadyStarted is
            // true.
            template.Load(HPSAlog + "template.xml");
            foreach (FileInfo file in files)
            {
                XmlDocument tempDoc = new XmlDocument();
                tempDoc.XmlResolver = null;
                if (file.Name != "template.xml")
                {
                    tempDoc.Load(file.FullName);
                    XmlNodeList tempNodes = tempDoc.DocumentElement.ChildNodes;
                    foreach (XmlNode tempNode in tempNodes)
                    {
                        // The root children of each queued file are appended after the template's
                        // own elements. An empty payload adds nothing.
                        template.DocumentElement.AppendChild(template.ImportNode(tempNode, true));
                    }
                }
            }
            return template;
        }

        private void sendCeementData()
        {
            try
            {
                new csSettings();
                String appFLoc = HCSettings.getAppPath() + "\\GARRIRAReport.exe";
                Process externalProcess = new Process();
                externalProcess.StartInfo = new ProcessStartInfo(appFLoc, "IXVEVO.SupportFramework");
                externalProcess.Start();
            }
            catch (Exception)
            {
            }
        }

        private void addActionLogItem(String GUID, String status, String softpaq, String name)
        {
            // Loaded from disk once per process, or created with an empty actions root when the
            // file does not exist.
            if (actionDoc == null)
            {
                actionDoc = new XmlDocument();
                actionDoc.XmlResolver = null;
                if (!File.Exists(actionLog))
                {
                    XmlNode docNode = actionDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                    actionDoc.AppendChild(docNode);
                    XmlNode entityNode = actionDoc.CreateElement("actions");
                    actionDoc.AppendChild(entityNode);
                }
                else
                {
                    actionDoc.Load(actionLog);
                }
            }
            bool exists = false;
            foreach (XmlNode action in actionDoc.DocumentElement.ChildNodes)
            {
                String ID = action.SelectSingleNode("GUID").InnerText;
                // A known GUID has only its Status replaced; Softpaq and Name keep their first
                // values.
                if (ID == GUID)
                {
                    action.SelectSingleNode("Status").InnerText = status;
                    exists = true;
                    break;
                }
            }
            if (!exists)
            {
                XmlElement entity = actionDoc.CreateElement("action");
                actionDoc.DocumentElement.AppendChild(entity);
                XmlElement id = actionDoc.CreateElement("GUID");
                id.AppendChild(actionDoc.CreateTextNode(GUID));
                XmlElement updateStatus = actionDoc.CreateElement("Status");
                updateStatus.AppendChild(actionDoc.CreateTextNode(status));
                XmlElement newSoft = actionDoc.CreateElement("Softpaq");
                newSoft.AppendChild(actionDoc.CreateTextNode(softpaq));
                XmlElement newName = actionDoc.CreateElement("Name");
                newName.AppendChild(actionDoc.CreateTextNode(name));
                // The children are stored as Name, GUID, Softpaq, Status. Readers select them by
                // name, so this order is not relied on.
                entity.AppendChild(newName);
                entity.AppendChild(id);
                entity.AppendChild(newSoft);
                entity.AppendChild(updateStatus);
            }
        }

        /// <summary>
        /// Adds an allow rule for the built-in Users group to an existing file. A missing file or
        /// any failure is ignored.
        /// </summary>
        internal static void AddFileSecurity(string FileName, FileSystemRights Rights, AccessControlType ControlType)
        {
            try
            {
                if (File.Exists(FileName))
                {
                    FileInfo fInfo = new FileInfo(FileName);
                    System.Security.Principal.SecurityIdentifier sid = new System.Security.Principal.SecurityIdentifier(
                        System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null);
                    FileSecurity fSecurity = fInfo.GetAccessControl();
                    fSecurity.AddAccessRule(new FileSystemAccessRule(sid, Rights, ControlType));
                    fInfo.SetAccessControl(fSecurity);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
