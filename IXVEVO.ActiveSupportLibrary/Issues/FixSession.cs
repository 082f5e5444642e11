using System;
using System.Xml;
using System.Text;
using System.IO;
using System.Management;
using System.Security;

namespace IXVEVO.ActiveSupportLibrary.Issues
{
    /// <summary>
    /// Session record kept in GARRIRA_Action.xml in the log folder. Header fields are overwritten
    /// on each save, while issues are merged by IssueID across saves.
    /// </summary>
    public class FixSession
    {
        private string _SessionID;
        private string _SystemID;
        private string _SessionType;
        private string _DateandTime;
        private string _ElapsedTime;
        private string _ProductID;
        private string _Region;
        private string _Language;
        private FixableIssues[] _IssuesDetected;

        private csSettings cSettings = new csSettings();

        /// <summary>
        /// This numbering is separate from FixableIssues.IssueResult. Members named with an
        /// installer error carry that error number as their value, for example 1603.
        /// </summary>
        public enum IssueResult
        {
            SuccessNoReboot = 1,
            SuccessReboot = 2,
            FailDownload = 3,
            FailInstall = 4,
            Cancel = 5,
            Pending = 6,
            Postpone1Week = 7,
            Postpone1Month = 8,
            Postpone3Months = 9,
            PostponeNever = 10,
            FailNoReboot = 11,
            FailTimeout = 12,
            SuccessDownload = 13,
            InstallPropietaryError = 14,
            InstallMSIError1303 = 1303,
            InstallMSIError1602 = 1602,
            InstallMSIError1603 = 1603,
            InstallMSIError1605 = 1605,
            InstallMSIError1618 = 1618,
            InstallMSIError1706 = 1706,
            InstallVendorTargetError = 98880,
            InstallGBUTargetError = 98881,
            InstallOSTargetError = 98882,
        }

        private FixSession.IssueResult _Result;

        

        public void startNewSession(string sessiontype,string region,string langauge,FixableIssues[] issues)
        {
            // start new session and save log.
            HPSystemInformation hpAREsysInf = new HPSystemInformation();

            // First five characters of the serial plus a month, two-digit year, day, 12-hour hour,
            // minute and second stamp with no AM/PM marker. A morning and an evening run can
            // therefore give the same stamp. A serial shorter than five characters throws.
            _SessionID = hpAREsysInf.SerialNumber.Substring(0, 5) + DateTime.Now.ToString("MMyyddhhmmss");
            // SystemID and ProductID both take ProductNumber.
            _SystemID = hpAREsysInf.ProductNumber;
            _SessionType = sessiontype;
            // DateTime.Now is read again here, so this value can differ by a second from the stamp
            // inside SessionID.
            _DateandTime = DateTime.Now.ToString("MMyyddhhmmss");
            _ProductID = hpAREsysInf.ProductNumber;
            _Region = region;
            _Language = langauge;
            _IssuesDetected = issues;

            // The log is written at once, so the file reflects the new session before any later
            // save.
            saveSessionLog();
         } //startNewSession

        /// <summary>
        /// Loads the existing log, or builds an empty skeleton. It then overwrites the header
        /// fields with the current values and merges the detected issues into Issues.
        /// </summary>
        public void saveSessionLog()
        {
            string strPath = cSettings.getLogPath() + "GARRIRA_Action.xml";
            XmlDocument xReturnDoc = new XmlDocument();
            // No external resources are resolved while loading the existing log file.
            xReturnDoc.XmlResolver = null;

            if (File.Exists(strPath))
            {
                // An existing file must already contain every header element. If one is missing,
                // SelectSingleNode returns null and the assignment below throws.
                xReturnDoc.Load(strPath);
            }
            else
            {
                StringBuilder strResult = new StringBuilder();
                strResult.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strResult.AppendLine("<GARRIRA_Session>");
                strResult.AppendLine("<SessionID/>");
                strResult.AppendLine("<SystemID/>");
                strResult.AppendLine("<SessionType/>");
                strResult.AppendLine("<DateandTime/>");
                strResult.AppendLine("<ElapsedTime/>");
                strResult.AppendLine("<ProductID/>");
                strResult.AppendLine("<Region/>");
                strResult.AppendLine("<Language/>");
                strResult.AppendLine("<Issues/>");
                strResult.AppendLine("</GARRIRA_Session>");
                xReturnDoc.LoadXml(strResult.ToString());
                strResult = null;
            }

            xReturnDoc.DocumentElement.SelectSingleNode("SessionID").InnerText = SessionID;
            xReturnDoc.DocumentElement.SelectSingleNode("SystemID").InnerText = SystemID;
            xReturnDoc.DocumentElement.SelectSingleNode("SessionType").InnerText = SessionType;
            xReturnDoc.DocumentElement.SelectSingleNode("DateandTime").InnerText = DateandTime;
            xReturnDoc.DocumentElement.SelectSingleNode("ElapsedTime").InnerText = ElapsedTime;
            xReturnDoc.DocumentElement.SelectSingleNode("ProductID").InnerText = ProductID;
            xReturnDoc.DocumentElement.SelectSingleNode("Region").InnerText = Region;
            xReturnDoc.DocumentElement.SelectSingleNode("Language").InnerText = Language;

            if (_IssuesDetected != null && _IssuesDetected.Length > 0)
            {
                for (int pos = 0; pos < _IssuesDetected.Length; pos++)
                {
                    // An empty Issues element takes the first issue directly. Issues appended
                    // during this loop are visible to later iterations, so a repeated IssueID in
                    // the array updates that node instead of adding another.
                    if (!xReturnDoc.DocumentElement.SelectSingleNode("Issues").HasChildNodes)
                    {
                        // add
                        XmlDocumentFragment packFragment = xReturnDoc.CreateDocumentFragment();
                        // Type and Result are written as enum names, which resumeSession reads
                        // back with Enum.Parse.
                        packFragment.InnerXml = "<Issue><IssueID>" + _IssuesDetected[pos].IssueID + "</IssueID><Type>"
                            + _IssuesDetected[pos].Type + "</Type><Result>" + _IssuesDetected[pos].Result
                            + "</Result><RebootStatus>" + _IssuesDetected[pos].RebootRequired.ToString()
                            + "</RebootStatus></Issue>";
                        xReturnDoc.DocumentElement.SelectSingleNode("Issues").AppendChild(packFragment);
                    }
                    else if (xReturnDoc.DocumentElement.SelectSingleNode("Issues").HasChildNodes)
                    {
                        //parse
                        bool issueFound = false;
                        foreach (XmlNode wNode in xReturnDoc.DocumentElement.SelectNodes("Issues/Issue"))
                        {
                            // Every node with a matching IssueID is updated, not just the first.
                            if (wNode.SelectSingleNode("IssueID").InnerText == _IssuesDetected[pos].IssueID)
                            {
                                // update
                                wNode.SelectSingleNode("Type").InnerText = _IssuesDetected[pos].Type.ToString();
                                wNode.SelectSingleNode("Result").InnerText = _IssuesDetected[pos].Result.ToString();
                                wNode.SelectSingleNode("RebootStatus").InnerText = _IssuesDetected[pos].RebootRequired.ToString();
                                issueFound = true;
                            }
                        }
                        if (!issueFound)
                        {
                            // add
                            XmlDocumentFragment packFragment = xReturnDoc.CreateDocumentFragment();
                            packFragment.InnerXml = "<Issue><IssueID>" + _IssuesDetected[pos].IssueID + "</IssueID><Type>"
                                + _IssuesDetected[pos].Type + "</Type><Result>" + _IssuesDetected[pos].Result
                                + "</Result><RebootStatus>" + _IssuesDetected[pos].RebootRequired.ToString() 
                                + "</RebootStatus></Issue>";
                            xReturnDoc.DocumentElement.SelectSingleNode("Issues").AppendChild(packFragment);
                        }
                    }
                }
            }

            // Writing to disk is left to saveFixSessionLog; this method never saves the file
            // itself.
            ActiveSupportLibrary ASL = new ActiveSupportLibrary(1);
            ASL.saveFixSessionLog(xReturnDoc);
            ASL = null;
            xReturnDoc = null;
        }

        /// <summary>
        /// Restores header fields and issues from the log. When the file is absent, nothing
        /// changes. Parse errors are not caught here and reach the caller.
        /// </summary>
        internal void resumeSession()
        {
            string strPath = cSettings.getLogPath() + "GARRIRA_Action.xml";
            XmlDocument xReturnDoc = new XmlDocument();
            xReturnDoc.XmlResolver = null;

            if (File.Exists(strPath))
            {
                xReturnDoc.Load(strPath);
                SessionID = xReturnDoc.DocumentElement.SelectSingleNode("SessionID").InnerText;
                SystemID = xReturnDoc.DocumentElement.SelectSingleNode("SystemID").InnerText;
                SessionType = xReturnDoc.DocumentElement.SelectSingleNode("SessionType").InnerText;
                DateandTime = xReturnDoc.DocumentElement.SelectSingleNode("DateandTime").InnerText;
                ElapsedTime = xReturnDoc.DocumentElement.SelectSingleNode("ElapsedTime").InnerText;
                ProductID = xReturnDoc.DocumentElement.SelectSingleNode("ProductID").InnerText;
                Region = xReturnDoc.DocumentElement.SelectSingleNode("Region").InnerText;
                Language = xReturnDoc.DocumentElement.SelectSingleNode("Language").InnerText;

                if (xReturnDoc.DocumentElement.SelectSingleNode("Issues").HasChildNodes)
                {
                    // Every child of Issues is assumed to be an Issue element with all four
                    // children. Any other child node makes the lookups below throw.
                    int iChildNodesCount = xReturnDoc.DocumentElement.SelectSingleNode("Issues").ChildNodes.Count;
                    int i = 0;
                    FixableIssues[] issuesResumed = new FixableIssues[iChildNodesCount];

                    foreach (XmlNode wNode in xReturnDoc.DocumentElement.SelectSingleNode("Issues").ChildNodes) 
                    {
                        issuesResumed[i] = new FixableIssues();
                        issuesResumed[i].IssueID = wNode.SelectSingleNode("IssueID").InnerText;
                        // Enum.Parse accepts the name written by saveSessionLog, or a numeric
                        // string. An unknown name throws.
                        FixableIssues.IssueType itype = (FixableIssues.IssueType)Enum.Parse(typeof(FixableIssues.IssueType), wNode.SelectSingleNode("Type").InnerText);
                        issuesResumed[i].Type = itype;
                        FixableIssues.IssueResult iresult = (FixableIssues.IssueResult)Enum.Parse(typeof(FixableIssues.IssueResult), wNode.SelectSingleNode("Result").InnerText);
                        issuesResumed[i].Result = iresult;
                        // bool.Parse accepts the "True" or "False" text written by bool.ToString,
                        // in any letter case.
                        issuesResumed[i].RebootRequired = bool.Parse(wNode.SelectSingleNode("RebootStatus").InnerText);
                        i++;
                    }
                    _IssuesDetected = issuesResumed;
                }
            }
        }


        public string SessionID
        {
            get { return _SessionID; }
            set { _SessionID = value; }
        }
        public string SystemID
        {
            get { return _SystemID; }
            set { _SystemID = value; }
        }
        public string SessionType
        {
            get { return _SessionType; }
            set { _SessionType = value; }
        }
        public string DateandTime
        {
            get { return _DateandTime; }
            set { _DateandTime = value; }
        }
        public string ElapsedTime
        {
            get { return _ElapsedTime; }
            set { _ElapsedTime = value; }
        }
        public string ProductID
        {
            get { return _ProductID; }
            set { _ProductID = value; }
        }
        public string Region
        {
            get { return _Region; }
            set { _Region = value; }
        }
        public string Language
        {
            get { return _Language; }
            set { _Language = value; }
        }
        public FixableIssues[] Fixableissues
        {
            get { return _IssuesDetected; }
            set { _IssuesDetected = value; }
        }
        public FixSession.IssueResult Result
        {
            get { return _Result; }
            set { _Result = value; }
        }
    }

} //Issues
