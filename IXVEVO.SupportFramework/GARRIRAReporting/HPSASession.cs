using System;
using System.Linq;
using System.Text;
using System.Management;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;
using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.Common.HPSAIssues;
using IXVEVO.SupportFramework.Common.Utilities;


namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// Keeps action and reboot entries in an in-memory XML document and sends analysis, assist,
    /// action and application data through Reporting. A reporting session counts as open while
    /// template.xml exists under sPath.
    /// </summary>
    public class HPSASession:ActionItemBase
    {
        private Reporting GARRIRAReporting = new Reporting();
        private System.Xml.XmlDocument xdocSess;
        private int iSequence;
        string sPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Velvito-Calmelix\\IXVEVO Support Framework\\Logs\\Temp\\HPSA\\");
        string sPathPending = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MellaDor\\IXVEVO Support Framework\\");
        /// <summary>
        /// This is static, so every constructor that takes a launch point overwrites it for all
        /// instances. isLaunchedByUser and CloseSaveSession read this shared value.
        /// </summary>
        public static int HPSALaunchPoint;
        public DateTime HPSAStartTime;

        #region Enumerations

        /// <summary>
        /// This enum defines the analysis type.
        /// </summary>
        public enum AnalysisTypeEnum
        {
            Auto = 0,
            Manual = 1,
            Assist = 2,
            TuneUp = 3
        }

        /// <summary>
        /// This enum defines the assist time frame.
        /// </summary>
        public enum AssistTimeFrameEnum
        {
            LessOneWeek = 1,
            MoreOneWeek = 2,
            AlwaysExisted = 3
        }

        /// <summary>
        /// This enum defines the action status.
        /// </summary>
        public enum ActionStatusEnum
        {
            NoAction = 0,
            Applied = 1,
            Ignored = 2,
            Deleted = 3,
            Skipped = 4
        }

        /// <summary>
        /// This enum defines the launch point.
        /// </summary>
        public enum LaunchPoint
        {
            Unknown = 0,
            StartMenu = 1,
            Desktop = 2,
            TaskBarClick = 3,
            Protocol = 4,
            HPSSFUpdater = 9,
            TaskUnknown = 10,
            TaskAction = 11,
            TaskRestart = 13,
            CritActPendPopup = 14,
            RebootPopup = 15,
            ImpUpdPopup = 16,
        }

        /// <summary>
        /// This ENUM defines the reboot source.
        /// </summary>
        public enum ReebotSourceEnum
        {
            Analysis=0,
            Tuneup=1,
            Resource=2,            
        }
        #endregion

        #region Properties

        public AnalysisTypeEnum AnalysisType { get; set; }

        public string AnalysisServer { get; set; }

        public string AnalysisDownload { get; set; }

        public string AnalysisDownloadVolumn { get; set; }

        public string AnalysisGather { get; set; }

        public string AnalysisAnalyze { get; set; }

        public string AnalysisReport { get; set; }

        public string ActionGuid { get; set; }

        public string ActionName { get; set; }

        public string ActionSoftPaq { get; set; }

        public string FileSize { get; set; }

        public ActionStatusEnum ActionStatus { get; set; }

        public IssueResult ActionResult { get; set; }

        public int AssistNewRequest { get; set; }

        public int AssistInformation { get; set; }

        public string AssistLocation { get; set; }

        public SupportAssistantCommon.SupportCategories AssistCategory { get; set; }

        public AssistTimeFrameEnum AssistTimeFrame { get; set; }

        public string AssistProblemText { get; set; }

        public int AssistAnalysis { get; set; }

        public string AssistContact { get; set; }

        public int AssistSurvey { get; set; }

        public string AssistSurveyID { get; set; }

        public string AssistDuration { get; set; }

        public DateTime AssistDurationTime { get; set; }

        public bool AssistSessionInProgress { get; set; }

        public string AssistSessionCaseID { get; set; }

        public IssueResult RebootResult { get; set; }

        public ReebotSourceEnum ReebotSource { get; set; }

        public string NavigationIndexes { get; set; }

        public string Mode { get; set; }

        public string Auto { get; set; }

        private bool _containsActionElement = false;

        /// <summary>
        /// Only a true result is cached. A false result queries the document again on every read,
        /// so an Action element added later is still found. Once true, the value stays true until
        /// the setter clears it.
        /// </summary>
        public bool ContainsActionElement
        {
            get
            {
                if (!_containsActionElement)
                {
                    _containsActionElement = xdocSess.DocumentElement.SelectSingleNode("element[@name='Action']") != null;
                }
                return _containsActionElement;
            }
            set
            {
                _containsActionElement = value;
            }
        }

        private bool _containsAnalysisElement = false;

        public bool ContainsAnalysisElement
        {
            get
            {
                if (!_containsAnalysisElement)
                {
                    _containsAnalysisElement = xdocSess.DocumentElement.SelectSingleNode("element[@name='Analysis']") != null;
                }
                return _containsAnalysisElement;
            }
            set
            {
                _containsAnalysisElement = value;
            }
        }

        #endregion

        #region Constructors

        public HPSASession(LaunchPoint lp)
        {
            HPSALaunchPoint = (int)lp;
            Init();
        }

        public HPSASession(int launchPoint)
        {
            HPSALaunchPoint = launchPoint;
            Init();
        }

        /// <summary>
        /// Order matters. The log folder must exist before template.xml is checked, because that
        /// file decides whether a new reporting session starts.
        /// </summary>
        private void Init()
        {
            try
            {
                // Any exception here is swallowed, and the remaining steps of Init are skipped.
                SetSessionId();
                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                }
                // Sequence ids for appended elements start at 2. Each appended element takes the
                // current value and then increments it.
                iSequence = 2;
                if (xdocSess == null)
                {
                    xdocSess = new System.Xml.XmlDocument();
                    System.Xml.XmlDocumentFragment xdocTemp = xdocSess.CreateDocumentFragment();
                    xdocTemp.InnerXml = "<Root />";
                    xdocSess.AppendChild(xdocTemp);
                }
                if (!isReportingSessionOpen())
                {
                    HPSAStartTime = DateTime.Now;
                    GARRIRAReporting.startSession();
                }
                else
                {
                    // When a reporting session is already open, the start time is the creation
                    // time of template.xml. The reported duration then covers the earlier session
                    // as well, not just this instance.
                    HPSAStartTime = File.GetCreationTime(Path.Combine(sPath, "template.xml"));
                }
            }
            catch
            {

            }
        }



        /// <summary>
        /// This constructor is created for re-opening a session.
        /// </summary>
        /// <param name="ReopenTempSession">The flag to determine reopening the session .</param>
        public HPSASession(bool ReopenTempSession)
        {
            iSequence = 2;
            xdocSess = new System.Xml.XmlDocument();
            System.Xml.XmlDocumentFragment xdocTemp = xdocSess.CreateDocumentFragment();
            xdocTemp.InnerXml = "<Root />";
            xdocSess.AppendChild(xdocTemp);
            if (!isReportingSessionOpen())
            {
                HPSAStartTime = DateTime.Now;
            }
            else
            {
                HPSAStartTime = File.GetCreationTime(Path.Combine(sPath, "template.xml"));
            }
        }

        #endregion

        #region Methods added

        /// <summary>
        /// Starts a reporting session only when template.xml is absent, so repeated calls do not
        /// start a second one.
        /// </summary>
        public void RestartSession()
        {
            if (!isReportingSessionOpen())
            {
                GARRIRAReporting.startSession();
            }
        }

        private bool isReportingSessionOpen()
        {
            return File.Exists(Path.Combine(sPath, "template.xml"));
        }


        /// <summary>
        /// This method is added for adding action info in HPSA session.
        /// </summary>
        public void AddActionInfo()
        {
            try
            {           
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Start add action info into session", DebugLog.IndentType.Indent);           
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage(ActionGuid + " " + Symptom, DebugLog.IndentType.Indent);           
                // "n/a" stands in for empty values, so every attribute written below has some
                // value. The SoftPAQ match further down is skipped for "n/a".
                if (String.IsNullOrEmpty(ActionGuid))
                {
                    ActionGuid = "n/a";
                }
                if (String.IsNullOrEmpty(ActionName))
                {
                    ActionName = "n/a";
                }

                if (String.IsNullOrEmpty(ActionSoftPaq))
                {
                    ActionSoftPaq = "n/a";
                }
                // Matches any element whose attribute value equals the GUID, not only Action
                // elements. A match reuses that entry's sequence-id instead of the next free one.
                XmlNode oNode = xdocSess.DocumentElement.SelectSingleNode("element/attribute[@value='" + ActionGuid + "']");

                bool existed = false;
                // Example: with iSequence 2 and no match, the new entry gets sequence-id 2 and
                // iSequence becomes 3.
                int actionSequence = iSequence;
                if (oNode != null)
                {
                    try
                    {
                        if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exist in cached xml", DebugLog.IndentType.Indent);                       
                        actionSequence = Convert.ToInt32(oNode.ParentNode.Attributes["sequence-id"].Value);
                        existed = true;
                    }
                    catch
                    {
                        if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Get sequence id exception.", DebugLog.IndentType.Indent);
                    }

                }
                // An action also counts as existing if the action log has a row with this GUID in
                // column 0. When a SoftPaq is known, a row with that SoftPaq in column 2 also
                // counts.
                string[][] m_strLogs = GARRIRAReporting.getHPSAActionData();
                if (m_strLogs != null)
                {
                    for (int i = 0; i <= m_strLogs.GetUpperBound(0); i++)
                    {
                        bool isSuccess = false;
                        if (ActionSoftPaq != "n/a")
                        {
                            isSuccess = (m_strLogs[i][0] == ActionGuid || m_strLogs[i][2] == ActionSoftPaq);
                        }
                        else
                        {
                            isSuccess = m_strLogs[i][0] == ActionGuid;
                        }
                        if (isSuccess)
                        {
                            if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exist in actionlog xml", DebugLog.IndentType.Indent);                            
                            existed = true;
                            break;
                        }
                    }
                }

                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Start add action property in to xml file.", DebugLog.IndentType.Indent);               
                StringBuilder sb = new StringBuilder();
                sb.Append("<element name='Action' type='Description' sequence-id='" + actionSequence.ToString() + "'>");
                sb.Append("<attribute name='GUID' value='" + ActionGuid + "' />");
                sb.Append("<attribute name='Name' value='" + ActionName + "' />");
                sb.Append("<attribute name='Type' value='" + ((int)ActionType).ToString() + "' />");
                sb.Append("<attribute name='Importance' value='" + ((int)ActionImportance).ToString() + "' />");
                sb.Append("<attribute name='Source' value='" + ((int)ActionSource).ToString() + "' />");
                sb.Append("<attribute name='SoftPAQ' value='" + ActionSoftPaq + "' />");
                sb.Append("<attribute name='Status' value='" + ((int)ActionStatus).ToString() + "' />");
                sb.Append("<attribute name='Result' value='" + ((int)ActionResult).ToString() + "' />");
                sb.Append("<attribute name='SPExitCode' value='" + SPExitCode + "' />");            
                sb.Append("<attribute name='Auto' value='" + Auto + "' />");
                sb.Append("<attribute name='Mode' value='" + Mode + "' />");
                sb.Append("</element>");
                XmlDocumentFragment fragTempAction = xdocSess.CreateDocumentFragment();
                fragTempAction.InnerXml = sb.ToString();
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Add squence id.", DebugLog.IndentType.Indent);                
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage(existed.ToString() + ActionStatus.ToString(), DebugLog.IndentType.Indent);                  
                // Equivalent to (!existed || ActionStatus != NoAction). The only case skipped is
                // an already known action that has NoAction status.
                if ((existed && ActionStatus != ActionStatusEnum.NoAction) || !existed)
                {
                    xdocSess.DocumentElement.AppendChild(fragTempAction);
                    iSequence++;
                }
            }
            catch (Exception error)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception: "+error.Message, DebugLog.IndentType.Indent); 
                AppExceptionReporting.GARRIRAException m_Exception = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, error);
                m_Exception.ReportExceptionData();
            }
        }

        /// <summary>
        /// This method is used to update the result status of an action in the HPSA session log.
        /// </summary>
        /// <param name="strIssueID"></param>
        /// <param name="issueResult"></param>
        public void UpdateActionStatus(string strIssueID, IssueResult issueResult)
        {
            try
            {
                // Unlike AddActionInfo, this lookup is limited to Action elements.
                XmlNode oNode = xdocSess.DocumentElement.SelectSingleNode("element[@name='Action']/attribute[@value='" + strIssueID + "']");

                if (oNode != null)
                {
                    // Only the Result attribute of the existing entry changes. Status, name and
                    // the other attributes keep their old values.
                    XmlNode node = oNode.ParentNode.SelectSingleNode("attribute[@name='Result']");
                    node.Attributes["value"].Value = ((int)issueResult).ToString();
                }
                else
                {
                    // With no entry yet, a new one is added. It uses strIssueID and issueResult,
                    // and every other action field keeps whatever this instance last held.
                    ActionGuid = strIssueID;
                    ActionImportance = ActionImportance;
                    ActionName = ActionName;
                    ActionResult = issueResult;
                    ActionSoftPaq = ActionSoftPaq;
                    ActionSource = ActionSource;
                    ActionStatus = ActionStatus;
                    ActionType = ActionType;
                    AddActionInfo();
                }
            }
            catch (Exception error)
            {
                AppExceptionReporting.GARRIRAException m_Exception = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, error);
                m_Exception.ReportExceptionData();
            }
        }

        /// <summary>
        /// This method is used to add the result status of a reboot in the HPSA session log.
        /// </summary>
        public void AddRebootInfo()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Takes the next free sequence-id. Any failure is ignored without a report.
                sb.Append("<element name='Reboot' type='Description' sequence-id='" + iSequence.ToString() + "'>");
                sb.Append("<attribute name='Source' value='" + ((int)ReebotSource).ToString() + "' />");
                sb.Append("<attribute name='Result' value='" + ((int)RebootResult).ToString() + "' />");
                sb.Append("</element>");
                XmlDocumentFragment fragActionSet = xdocSess.CreateDocumentFragment();
                fragActionSet.InnerXml = sb.ToString();
                xdocSess.DocumentElement.AppendChild(fragActionSet);
                iSequence++;
            }
            catch
            {
            }
        }

        /// <summary>
        /// This method is used to add analysis data in HPSA session log.
        /// </summary>
        public void AddAnalysisInfo()
        {
            try
            {
                // Convert.ToInt32 throws FormatException on an empty string but returns 0 for
                // null. Defaulting to "0" keeps an unset timing from aborting the report.
                if (String.IsNullOrEmpty(AnalysisAnalyze))
                {
                    AnalysisAnalyze = "0";
                }

                if (String.IsNullOrEmpty(AnalysisDownload))
                {
                    AnalysisDownload = "0";
                }

                if (String.IsNullOrEmpty(AnalysisGather))
                {
                    AnalysisGather = "0";
                }

                if (String.IsNullOrEmpty(AnalysisReport))
                {
                    AnalysisReport = "0";
                }

                if (String.IsNullOrEmpty(AnalysisServer))
                {
                    AnalysisServer = "0";
                }
                AnalysisData mAnalysis = new AnalysisData();
                mAnalysis.Analyze = Convert.ToInt32(AnalysisAnalyze);
                mAnalysis.Download = Convert.ToInt32(AnalysisDownload);
                mAnalysis.Gather = Convert.ToInt32(AnalysisGather);
                mAnalysis.Server = Convert.ToInt32(AnalysisServer);
                mAnalysis.Report = Convert.ToInt32(AnalysisReport);
                // AnalysisDownloadVolumn gets no default. Null converts to 0, but an empty or
                // non-numeric value throws and the report is not sent.
                mAnalysis.Volumn = Convert.ToInt32(AnalysisDownloadVolumn);
                mAnalysis.Type = ((int)AnalysisType).ToString();

                GARRIRAReporting.sendReport(mAnalysis);
            }
            catch (Exception error)
            {
                AppExceptionReporting.GARRIRAException m_Exception = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, error);
                m_Exception.ReportExceptionData();
            }
        }



        /// <summary>
        /// This method is added for adding application data.
        /// </summary>
        private void addApplicationData(int lp)
        {
            try
            {    
                // Fixed properties use indexes 0 to 5 with type "a". Navigation properties follow
                // with type "b" and their own indexes starting at 0.
                ApplicationData appData = new ApplicationData();
                _Property propHPSA = new _Property();
                propHPSA.Value = "HPSupportAssistant";
                propHPSA.Index = 0;
                propHPSA.Type = "a";
                _Property propVersion = new _Property();
                propVersion.Value = SupportAssistantCommon.ApplicationVersion;
                propVersion.Index = 1;
                propVersion.Type = "a";
                _Property propNumOfHPSA = new _Property();
                propNumOfHPSA.Value = "1";
                propNumOfHPSA.Index = 2;
                propNumOfHPSA.Type = "a";
                _Property propLaunchPoint = new _Property();
                propLaunchPoint.Value = lp.ToString();
                propLaunchPoint.Index = 3;
                propLaunchPoint.Type = "a";


                _Property propDuration = new _Property();
                // MinValue means no constructor set a start time, for example when Init threw
                // before reaching that point. The template.xml creation time is used if present,
                // otherwise now, which gives a zero duration.
                if (HPSAStartTime == DateTime.MinValue)
                {

                    if (isReportingSessionOpen())
                    {
                        HPSAStartTime = File.GetCreationTime(Path.Combine(sPath, "template.xml"));
                    }
                    else
                    {
                        HPSAStartTime = DateTime.Now;
                    }
                }
                TimeSpan tDuration = DateTime.Now - HPSAStartTime;                
                string passTime = tDuration.Days.ToString("0#") + "." + tDuration.Hours.ToString("0#") + "."
                    + tDuration.Minutes.ToString("0#") + "." + tDuration.Seconds.ToString("0#");
                propDuration.Value = passTime;
                propDuration.Index = 4;
                propDuration.Type = "a";


                _Property propHPSAMode = new _Property();
                propHPSAMode.Value = "0";
                propHPSAMode.Index = 5;
                propHPSAMode.Type = "a";

                appData.addProperty(propHPSA);
                appData.addProperty(propVersion);
                appData.addProperty(propNumOfHPSA);
                appData.addProperty(propLaunchPoint);
                appData.addProperty(propDuration);
                appData.addProperty(propHPSAMode);
                _Property[] propNavigations = AddNavigationProperties();
                if (propNavigations != null && propNavigations.Length > 0)
                {
                    foreach (_Property property in propNavigations)
                    {
                        appData.addProperty(property);
                    }
                }
                // A non-zero return from sendReport means the send failed. The error text is then
                // wrapped in an exception and reported.
                if (GARRIRAReporting.sendReport(appData, 0) != 0)
                {
                    GARRIRAReporting.getSendError();
                    AppExceptionReporting.GARRIRAException m_Exception = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, new Exception(GARRIRAReporting.getSendError()));
                    m_Exception.ReportExceptionData();
                }
            }
            catch (Exception error)
            {
                AppExceptionReporting.GARRIRAException m_Exception = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, error);
                m_Exception.ReportExceptionData();
            }
        }

        private _Property[] AddNavigationProperties()
        {
            try
            {
                // This appends to NavigationIndexes itself, so each call while the flag is set
                // adds the index once more.
                if (AppExceptionReporting.GARRIRAException.ExceptionOccurred)
                {
                    NavigationIndexes += Convert.ToInt32(SupportAssistantCommon.HPSAPageIndex.ExceptionOccurred).ToString() + ",";
                }
                if (!string.IsNullOrEmpty(NavigationIndexes))
                {
                    string[] arrIndexes = NavigationIndexes.Split(',');
                    // Expects every index to be followed by a comma, so Split yields exactly one
                    // trailing empty entry. Example: "3,5," splits into "3", "5", "" and gives 2
                    // properties.
                    _Property[] prpNavigarions = new _Property[arrIndexes.Length - 1];
                    int index = 0;
                    foreach (string indexNumber in arrIndexes)
                    {
                        if (!string.IsNullOrEmpty(indexNumber))
                        {
                            prpNavigarions[index] = new _Property();
                            prpNavigarions[index].Value = indexNumber;
                            prpNavigarions[index].Index = index;
                            prpNavigarions[index].Type = "b";
                            index++;
                        }
                    }
                    return prpNavigarions;
                }
                return null;
            }
            catch (Exception error)
            {
                AppExceptionReporting.GARRIRAException m_Exception = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, error);
                m_Exception.ReportExceptionData();
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("The exception message is: " + error.Message, DebugLog.IndentType.Indent);
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("The exception message is: " + error.StackTrace, DebugLog.IndentType.Indent);
                // Null makes addApplicationData send no navigation properties at all.
                return null;
            }
        }

        public void AddGetAssistInfo()
        {
            try
            {
                // Empty assist strings are replaced with "n/a" before the send.
                if (String.IsNullOrEmpty(AssistContact))
                {
                    AssistContact = "n/a";
                }

                if (String.IsNullOrEmpty(AssistDuration))
                {
                    AssistDuration = "n/a";
                }

                if (String.IsNullOrEmpty(AssistLocation))
                {
                    AssistLocation = "n/a";
                }

                if (String.IsNullOrEmpty(AssistProblemText))
                {
                    AssistProblemText = "n/a";
                }

                if (String.IsNullOrEmpty(AssistSessionCaseID))
                {
                    AssistSessionCaseID = "n/a";
                }
                GetAssistData m_Assist = new GetAssistData();
                m_Assist.Analysis = AssistAnalysis;
                m_Assist.Category = (int)AssistCategory;
                m_Assist.Contact = AssistContact;
                m_Assist.Duration = AssistDuration;
                m_Assist.NewRequest = (int)AssistNewRequest;
                m_Assist.Problem = AssistProblemText;
                m_Assist.Timeframe = (int)AssistTimeFrame;

                if (GARRIRAReporting.sendReport(m_Assist) != 0)
                {
                    AppExceptionReporting.GARRIRAException m_Exception = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, new Exception(GARRIRAReporting.getSendError()));
                    m_Exception.ReportExceptionData();
                }
            }
            catch (Exception error)
            {
                AppExceptionReporting.GARRIRAException m_Exception = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, error);
                m_Exception.ReportExceptionData();
            }
        }


        /// <summary>
        /// This method is added for closing the hpsa session and sending its reports.
        /// </summary>
        public void CloseSaveSession()
        {
            // This return comes before the try, so the finally below does not run. Neither
            // application data nor endSession is sent on this path.
            if (global::IXVEVO.SupportFramework.GARRIRAReporting.GARRIRAReporting.NotSendGARRIRAReport)
            {
                CloseSession();
                return;
            }
            try
            {
                System.Globalization.CultureInfo culInvariant = new System.Globalization.CultureInfo("en-US");
                DateTime dt = Convert.ToDateTime(DateTime.Now, culInvariant);
                string sSessionFileName = dt.ToString("yyyyMMddHHmm");
                string realPath = Path.Combine(sPath, "HPSASession_" + sSessionFileName + ".xml");
                // Actions recorded in this session are sent first, then the entries from the
                // pending install log.
                addActionsFromSession();
                addTempSession();
                return;
            }
            catch (Exception error)
            {
                AppExceptionReporting.GARRIRAException m_Exception = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, error);
                m_Exception.ReportExceptionData();
                return;
            }
            finally
            {
                // The finally also runs after the returns above. Application data is sent only
                // when getCIPData returns "1". endSession comes last so every report is sent
                // inside the session.
                if (csSettings.getCIPData() == "1")
                {
                    addApplicationData(HPSALaunchPoint);
                }
                GARRIRAReporting.endSession();
                
            }
        }

        public void CloseSession() {
            GARRIRAReporting.clearTempLogs();
            // The IIS report is sent only for user launches. Temp logs are cleared either way.
            if (isLaunchedByUser())
            {
                Reporting.SendIISReport(true);
            }
        }

        internal static bool isLaunchedByUser()
        {
            bool isLu = false;
            // True for launch points 1 to 4, 9 and 13, and for any value of 50 or more except 60.
            // Unknown (0), the task values 10 and 11, and the popups 14 to 16 give false.
            if ((HPSALaunchPoint >= (Int32)LaunchPoint.StartMenu && HPSALaunchPoint <= (Int32)LaunchPoint.Protocol) 
                || HPSALaunchPoint == (Int32)LaunchPoint.HPSSFUpdater || HPSALaunchPoint == (Int32)LaunchPoint.TaskRestart 
                || (HPSALaunchPoint >= 50 && HPSALaunchPoint != 60))
            {
                isLu = true;
            }
            return isLu;

        }
        /// <summary>
        /// Add action info from current session xml document.
        /// </summary>
        private void addActionsFromSession()
        {
            try
            {
                XmlNodeList nodelist = xdocSess.DocumentElement.SelectNodes("element[@name='Action']");
                if (nodelist != null)
                {
                    for (int nCount = 0; nCount < nodelist.Count; nCount++)
                    {
                        XmlNode node = nodelist[nCount];
                        // Each Action element must carry all the attributes read here. A missing
                        // one throws NullReferenceException, which ends the loop, so later actions
                        // are not sent.
                        ActionGuid = node.SelectSingleNode("attribute[@name='GUID']").Attributes["value"].Value;
                        // Enum.Parse accepts the numeric strings that AddActionInfo writes.
                        ActionImportance = (ActionImportanceEnum)Enum.Parse(typeof(ActionImportanceEnum), node.SelectSingleNode("attribute[@name='Importance']").Attributes["value"].Value);
                        ActionName = node.SelectSingleNode("attribute[@name='Name']").Attributes["value"].Value;
                        ActionResult = (IssueResult)Enum.Parse(typeof(IssueResult), node.SelectSingleNode("attribute[@name='Result']").Attributes["value"].Value);
                        ActionSoftPaq = node.SelectSingleNode("attribute[@name='SoftPAQ']").Attributes["value"].Value;
                        ActionSource = (ActionSourceEnum)Enum.Parse(typeof(ActionSourceEnum), node.SelectSingleNode("attribute[@name='Source']").Attributes["value"].Value);
                        ActionStatus = (ActionStatusEnum)Enum.Parse(typeof(ActionStatusEnum), node.SelectSingleNode("attribute[@name='Status']").Attributes["value"].Value);
                        ActionType = (ActionTypeEnum)Enum.Parse(typeof(ActionTypeEnum), node.SelectSingleNode("attribute[@name='Type']").Attributes["value"].Value);
                        SPExitCode = node.SelectSingleNode("attribute[@name='SPExitCode']").Attributes["value"].Value;
                        Auto = node.SelectSingleNode("attribute[@name='Auto']").Attributes["value"].Value;
                        Mode = node.SelectSingleNode("attribute[@name='Mode']").Attributes["value"].Value;
                        ActionData actionData = new ActionData();
                        actionData.GUID = ActionGuid;
                        actionData.Name = ActionName;
                        actionData.Type = ((int)ActionType);
                        actionData.Importance = ((int)ActionImportance);
                        actionData.Source = ((int)ActionSource);
                        actionData.Softpaq = ActionSoftPaq;
                        actionData.Status = ((int)ActionStatus);
                        actionData.Result = ((int)ActionResult);
                        int nSPExitCode = 0;
                        // Non-numeric values such as "n/a" or an empty string are sent as -1. The
                        // same applies to Mode and Auto below.
                        if (!int.TryParse(SPExitCode, out nSPExitCode))
                            nSPExitCode = -1;
                        actionData.Result2 = nSPExitCode;
                        int autoMode = 0;
                        if (!int.TryParse(Mode, out autoMode))
                            autoMode = -1;
                        actionData.Mode = autoMode;
                        int autoLaunch = 0;
                        if (!int.TryParse(Auto, out autoLaunch))
                            autoLaunch = -1;
                        actionData.Auto = autoLaunch;
                        // These reads overwrite the instance's Action properties. After the loop
                        // they hold the values of the last element sent.
                        GARRIRAReporting.sendReport(actionData);
                    }
                }
            }
            catch (Exception error)
            {
                AppExceptionReporting.GARRIRAException m_Exception = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, error);
                m_Exception.ReportExceptionData();
            }
        }

        /// <summary>
        /// Add action info from the temp install log.
        /// </summary>
        private void addTempSession()
        {
            try
            {
                // The pending install log is read from sPathPending, not from the temp log folder
                // sPath.
                if (File.Exists(Path.Combine(sPathPending, "GARRIRA_SPInstall.xml")))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Path.Combine(sPathPending, "GARRIRA_SPInstall.xml"));
                    // Every child of the root must be an element with all attributes read below.
                    // Auto and Mode are not read here, and the first missing attribute stops the
                    // rest of the file from being sent.
                    foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                    {
                        ActionGuid = node.SelectSingleNode("attribute[@name='GUID']").Attributes["value"].Value;
                        ActionImportance = (ActionImportanceEnum)Enum.Parse(typeof(ActionImportanceEnum), node.SelectSingleNode("attribute[@name='Importance']").Attributes["value"].Value);
                        ActionName = node.SelectSingleNode("attribute[@name='Name']").Attributes["value"].Value;
                        ActionResult = (IssueResult)Enum.Parse(typeof(IssueResult), node.SelectSingleNode("attribute[@name='Result']").Attributes["value"].Value);
                        ActionSoftPaq = node.SelectSingleNode("attribute[@name='SoftPAQ']").Attributes["value"].Value;
                        ActionSource = (ActionSourceEnum)Enum.Parse(typeof(ActionSourceEnum), node.SelectSingleNode("attribute[@name='Source']").Attributes["value"].Value);
                        ActionStatus = (ActionStatusEnum)Enum.Parse(typeof(ActionStatusEnum), node.SelectSingleNode("attribute[@name='Status']").Attributes["value"].Value);
                        ActionType = (ActionTypeEnum)Enum.Parse(typeof(ActionTypeEnum), node.SelectSingleNode("attribute[@name='Type']").Attributes["value"].Value);
                        SPExitCode = node.SelectSingleNode("attribute[@name='SPExitCode']").Attributes["value"].Value;

                        ActionData actionData = new ActionData();
                        actionData.GUID = ActionGuid;
                        actionData.Name = ActionName;
                        actionData.Type = ((int)ActionType);
                        actionData.Importance = ((int)ActionImportance);
                        actionData.Source = ((int)ActionSource);
                        actionData.Softpaq = ActionSoftPaq;
                        actionData.Status = ((int)ActionStatus);
                        actionData.Result = ((int)ActionResult);
                        int nSPExitCode = 0;
                        if (!int.TryParse(SPExitCode, out nSPExitCode))
                            nSPExitCode = -1;
                        actionData.Result2 = nSPExitCode;
                        GARRIRAReporting.sendReport(actionData);

                    }
                }
            }
            catch (Exception error)
            {
                AppExceptionReporting.GARRIRAException m_Exception = new AppExceptionReporting.GARRIRAException(AppExceptionReporting.GARRIRAException.SeverityLevel.Important, AppExceptionReporting.GARRIRAException.ExceptionType.Error, error);
                m_Exception.ReportExceptionData();
            }
        }

        private void SetSessionId()
        {
            IXVEVO.SupportFramework.ServiceManager.Interfaces.ServiceInterface.Instance.SetSessionID();
        }

        #endregion


    }
}
