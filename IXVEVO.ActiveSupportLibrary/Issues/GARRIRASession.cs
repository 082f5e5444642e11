using System;
using System.Xml;
using System.Text;
using System.Globalization;
using System.IO;
using System.Diagnostics;
namespace IXVEVO.ActiveSupportLibrary.Issues
{
    /// <summary>
    /// Builds one session payload: session-tracking-info, then a Product element with sequence-id
    /// 1, then further elements numbered from 2 upward. The payload is saved under its CRC32 and
    /// can be handed to GARRIRAReport.exe.
    /// </summary>
    public class GARRIRASession
    {
        #region Declartions for both SessionTrackingInfo and SetData
        //Definitions for the LaunchPointEnum
        public enum LaunchPoint : int
        {
            /// <summary>
            /// Members of these enums are written as their integer values, so reordering or
            /// inserting members changes what the numbers mean in the payload.
            /// </summary>
            Assistant,      //0
            AutoAction,     //1
            AutoTuneup,     //2
            Help,           //3
            Advisor         //4
        }

        //Definitions for the AnalysisTypeEnum
        public enum AnalysisTypeEnum : int
        {
            Auto,       //0
            Manual,     //1
            Assist,     //2
            TuneUp      //3
        }

        //Definitions for the ActionTypeEnum
        public enum ActionTypeEnum : int
        {
            Update,         //0
            Patch,          //1
            Alert,          //2
            Tip             //3
        }

        //Definitions for the ActionImportanceEnum
        public enum ActionImportanceEnum : int
        {
            Critical,       //0
            Recommended,    //1
            TipUnknown      //2
        }

        //Definitions for the ActionSourceEnum
        public enum ActionSourceEnum : int
        {
            ActiveCheck,        //0
            HPUpdate            //1
        }

        //Definitions for the ActionStatusEnum
        public enum ActionStatusEnum : int
        {
            NoAction,       //0
            Applied,        //1
            Ignored         //2
        }

        //Definitions for the AssistTimeFrameEnum
        public enum AssistTimeFrameEnum : int
        {
            /// <summary>
            /// Numbering starts at 1, unlike the other enums here.
            /// </summary>
            LessOneWeek = 1,   //1
            MoreOneWeek = 2,   //2
            AlwaysExisted = 3  //3
        }
        
        //Definitions for the ResourceLaunchEnum
        public enum ResourceLaunchEnum : int
        {
            Troubleshoot,   //0
            Learn,          //1
            Tuneup,         //2
            GetAssist,      //3
            ActiveFix,      //4
            External        //5
        }

        //Definitions for the ResourceTypeEnum
        public enum ResourceTypeEnum : int
        {
            Standard,       //0
            Custom,         //1
            CustomUI        //2   
        }

        //Definitions for the ResourceResultEnum
        public enum ResourceResultEnum : int
        {
            Success,        //0
            Fail,           //1
            FailTimeout     //2           
        }

        //Definitions for the ReebotSourceEnum
        public enum ReebotSourceEnum : int
        {
            Analysis,       //0
            Tuneup,         //1
            Resource        //2
        }
        #endregion

        #region Declarations for SetData
        private string sFile;
        
        public AnalysisTypeEnum AnalysisType { get; set; }
        public string AnalysisServer { get; set; }
        public string AnalysisDownload { get; set; }
        public string AnalysisGather { get; set; }
        public string AnalysisAnalyze { get; set; }
        public string AnalysisReport { get; set; }

        public string ActionGuid { get; set; }
        public string ActionName { get; set; }
        public ActionTypeEnum ActionType { get; set; }
        public ActionImportanceEnum ActionImportance { get; set; }
        public ActionSourceEnum ActionSource { get; set; }
        public string ActionSoftPaq { get; set; }
        public ActionStatusEnum ActionStatus { get; set; }
        public FixableIssues.IssueResult ActionResult { get; set; }

        public int AssistNewRequest { get; set; }
        public int AssistInformation { get; set; }
        public string AssistLocation { get; set; }
        public SupportCategories AssistCategory { get; set; }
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

        public ResourceLaunchEnum ResourceLaunch { get; set; }
        public ResourceTypeEnum ResourceType { get; set; }
        public string ResourceName { get; set; }
        public ResourceResultEnum ResourceResult { get; set; }
        public string ResourceDuration { get; set; }
        public DateTime ResourceDurationTime { get; set; }
        public string ResourceTypeString { get; set; }
        public string ResourceIsCustomUI { get; set; }

        public FixableIssues.IssueResult RebootResult { get; set; }
        public ReebotSourceEnum ReebotSource { get; set; }
        #endregion

        #region Declarations for SessionInfo

        private csSettings SFSettings = new csSettings();
        string sPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\MellaDor\IXVEVO Active Support\";
        private XmlDocument xdocSess;
        private int iSequence;
        StringBuilder sb;

        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="lp"></param>
        public GARRIRASession(LaunchPoint lp)
        {
            // All errors are swallowed. A failure here can leave xdocSess null, and then every
            // later add method silently does nothing through its own catch.
            try
            {
                if (!Directory.Exists(sPath + "cee"))
                {
                    Directory.CreateDirectory(sPath + "cee");
                }
                // Sequence 1 is reserved for the Product element.
                iSequence = 2;
                // Order matters. xdocSess is still null here, so addSessionTrackingInfo only fills
                // sb; its fragment step throws and is caught. addProductInfo then creates the
                // document from the full sb.
                addSessionTrackingInfo(lp);
                addProductInfo();
            }
            catch
            {

            }
        }

        /// <summary>
        /// With false, or when the temp file is missing, xdocSess stays null and the add and save
        /// methods become silent no-ops. Errors while reopening are not caught.
        /// </summary>
        public GARRIRASession(bool ReopenTempSession)
        {
            if (ReopenTempSession)
            {
                reopenTempSession();
            }
        }

        public void addActionInfo()
        {
            try
            {
                // Actions are recorded only when the auto-install setting is set and is not "0".
                if (sendUpdateData())
                {
                    //set default values for empty fields
                    if (string.IsNullOrEmpty(ActionGuid)) { ActionGuid = "n/a"; }
                    if (string.IsNullOrEmpty(ActionName)) { ActionName = "n/a"; }                    
                    if (string.IsNullOrEmpty(ActionSoftPaq)) { ActionSoftPaq = "n/a"; }

                    //get the action element node from session snapshot by searching for the guid
                    XmlNode actionElementNode = xdocSess.DocumentElement.SelectSingleNode("element[@name='Action']/attribute[@name='GUID'][@value='" + ActionGuid + "']");                    
                    bool bAddingReboot = false;
                    int iActionSequence = iSequence;
                    //if to see if we're adding a new action, or adding reboot info
                    if (actionElementNode != null)
                    {
                        // sequence-id must parse as an integer. Otherwise the whole call is
                        // dropped by the catch.
                        iActionSequence = Convert.ToInt32(actionElementNode.ParentNode.Attributes["sequence-id"].Value);
                        bAddingReboot = true;
                    }           
                    StringBuilder sbActionInfo = new StringBuilder();
                    sbActionInfo.Append("<element name='Action' type='Description' sequence-id='" + iActionSequence.ToString() + "'>");
                    sbActionInfo.Append("<attribute name='GUID' value='" + ActionGuid + "' />");
                    sbActionInfo.Append("<attribute name='Name' value='" + ActionName + "' />");
                    // An int's GetHashCode is the int itself, so this writes the numeric member
                    // value, for example Critical as "0".
                    sbActionInfo.Append("<attribute name='Type' value='" + ((int)ActionType).GetHashCode().ToString() + "' />");
                    sbActionInfo.Append("<attribute name='Importance' value='" + ((int)ActionImportance).GetHashCode().ToString() + "' />");
                    sbActionInfo.Append("<attribute name='Source' value='" + ((int)ActionSource).GetHashCode().ToString() + "' />");
                    sbActionInfo.Append("<attribute name='SoftPAQ' value='" + ActionSoftPaq + "' />");
                    sbActionInfo.Append("<attribute name='Status' value='" + ((int)ActionStatus).GetHashCode().ToString() + "' />");
                    sbActionInfo.Append("<attribute name='Result' value='" + ((int)ActionResult).GetHashCode().ToString() + "' />");                    
                    sbActionInfo.Append("</element>");

                    XmlDocumentFragment docFrag = xdocSess.CreateDocumentFragment();
                    docFrag.InnerXml = sbActionInfo.ToString();
                    // The fragment is parsed before the old node is removed, so malformed content
                    // leaves the old Action in place.
                    if (bAddingReboot)
                    {
                        //if it's reboot info, remove the old node
                        xdocSess.DocumentElement.RemoveChild(actionElementNode.ParentNode);
                    }
                    xdocSess.DocumentElement.AppendChild(docFrag);
                    if (!bAddingReboot)
                    {
                        iSequence++;
                    }
                }                
            }
            catch (Exception)
            {                
            }
        }
        /// <summary>
        /// Update the resutle field only
        /// </summary>
        /// <param name="strIssueID"></param>
        /// <param name="issueResult"></param>
        public void updateActionStatus(string strIssueID, FixableIssues.IssueResult issueResult)
        {
            try
            {
                // Matches any attribute with this value, not only GUID. When nothing matches,
                // ParentNode on null throws and the call does nothing.
                XmlNode actionElementNode = xdocSess.DocumentElement.SelectSingleNode("element[@name='Action']/attribute[@value='" + strIssueID + "']");
                XmlNode actionResultNode = actionElementNode.ParentNode.SelectSingleNode("attribute[@name='Result']");
                actionResultNode.Attributes["value"].Value = ((int)issueResult).GetHashCode().ToString();
            }
            catch
            {
            }
        }

        public void addResourceInfo()
        {
            try
            {
                // Resources depend on hcSendData, while Action, Reboot and Analysis depend on the
                // auto-install setting.
                if (sendHCData())
                {
                    //set default values for empty fields
                    if (string.IsNullOrEmpty(ResourceDuration)) { ResourceDuration = "n/a"; }
                    if (string.IsNullOrEmpty(ResourceName)) { ResourceName = "n/a"; }
                    if (string.IsNullOrEmpty(ResourceTypeString)) { ResourceTypeString = "n/a"; }

                    TimeSpan ts = DateTime.Now - ResourceDurationTime;
                    ResourceDuration = ts.Days.ToString() + "." + ts.Hours.ToString() + "." + ts.Minutes.ToString() + "." + ts.Seconds.ToString();
                    // In any letter case, "standard" maps to 0. "custom" maps to 1 when
                    // ResourceIsCustomUI is "0", and to 2 otherwise. Anything else, including the
                    // "n/a" default, maps to -1. The ResourceType property itself is not written.
                    if (ResourceTypeString.ToLower() == "standard")
                    {
                        ResourceTypeString = "0";
                    }
                    else if (ResourceTypeString.ToLower() == "custom")
                    {
                        if (ResourceIsCustomUI == "0")
                        {
                            ResourceTypeString = "1";
                        }
                        else
                        {
                            ResourceTypeString = "2";
                        }
                    }
                    else
                    {
                        ResourceTypeString = "-1";
                    }
                    
                    StringBuilder sbResourceInfo = new StringBuilder();

                    sbResourceInfo.Append("<element name='Resource' type='Description' sequence-id='" + iSequence.ToString() + "'>");
                    sbResourceInfo.Append("<attribute name='Launch' value='" + ((int)ResourceLaunch).GetHashCode().ToString() + "' />");
                    sbResourceInfo.Append("<attribute name='Type' value='" + ResourceTypeString + "' />");
                    sbResourceInfo.Append("<attribute name='Name' value='" + ResourceName + "' />");
                    sbResourceInfo.Append("<attribute name='Result' value='" + ((int)ResourceResult).GetHashCode().ToString() + "' />");
                    sbResourceInfo.Append("<attribute name='Duration' value='" + ResourceDuration + "' /> ");
                    sbResourceInfo.Append("</element>");

                    XmlDocumentFragment docFrag = xdocSess.CreateDocumentFragment();
                    docFrag.InnerXml = sbResourceInfo.ToString();
                    xdocSess.DocumentElement.AppendChild(docFrag);
                    iSequence++;
                }            
            }
            catch (Exception)
            {                
            }
        }

        public void addRebootInfo()
        {
            try
            {
                if (sendUpdateData())
                {
                    StringBuilder rebootInfo = new StringBuilder();
                    rebootInfo.Append("<element name='Reboot' type='Description' sequence-id='" + iSequence.ToString() + "'>");
                    rebootInfo.Append("<attribute name='Source' value='" + ((int)ReebotSource).GetHashCode().ToString() + "' />");
                    rebootInfo.Append("<attribute name='Result' value='" + ((int)RebootResult).GetHashCode().ToString() + "' />");
                    rebootInfo.Append("</element>");

                    XmlDocumentFragment docFrag = xdocSess.CreateDocumentFragment();
                    docFrag.InnerXml = rebootInfo.ToString();
                    xdocSess.DocumentElement.AppendChild(docFrag);
                    iSequence++;
                }                
            }
            catch (Exception)
            {                
            }
        }

        #region Remember only to add if currently enabled
        public void addAnalysisInfo()
        {
            try
            {
                if (sendUpdateData())
                {
                    //set default values for empty fields
                    if (string.IsNullOrEmpty(AnalysisAnalyze)) { AnalysisAnalyze = "n/a"; }
                    if (string.IsNullOrEmpty(AnalysisDownload)) { AnalysisDownload = "n/a"; }
                    if (string.IsNullOrEmpty(AnalysisGather)) { AnalysisGather = "n/a"; }
                    if (string.IsNullOrEmpty(AnalysisReport)) { AnalysisReport = "n/a"; }
                    if (string.IsNullOrEmpty(AnalysisServer)) { AnalysisServer = "n/a"; }

                    StringBuilder analysisInfo = new StringBuilder();
                    analysisInfo.Append("<element name='Analysis' type='Description' sequence-id='" + iSequence.ToString() + "'>");
                    // Written as the enum name, for example "Manual", not as its number like the
                    // other enum attributes.
                    analysisInfo.Append("<attribute name='Type' value='" + AnalysisType + "' />");
                    analysisInfo.Append("<attribute name='Server' value='" + AnalysisServer + "' />");
                    analysisInfo.Append("<attribute name='Download' value='" + AnalysisDownload + "' />");
                    analysisInfo.Append("<attribute name='Gather' value='" + AnalysisGather + "' />");
                    analysisInfo.Append("<attribute name='Analyze' value='" + AnalysisAnalyze + "' />");
                    analysisInfo.Append("<attribute name='Report' value='" + AnalysisReport + "' />");
                    analysisInfo.Append("</element>");

                    XmlDocumentFragment docFrag = xdocSess.CreateDocumentFragment();
                    docFrag.InnerXml = analysisInfo.ToString();
                    xdocSess.DocumentElement.AppendChild(docFrag);
                    iSequence++;
                }                
            }
            catch (Exception)
            {                
            }
        }
        #endregion

        private void addSessionTrackingInfo(LaunchPoint lp)
        {
            try
            {
                sb = new StringBuilder();
                // Opens <payload> without closing it; addProductInfo appends the closing tags, so
                // this must run first.
                sb.Append("<payload><session-tracking-info appName='HPSupportFramework'>");                
                sb.Append("<attribute name='LaunchPoint' value='" + ((int)lp).GetHashCode().ToString() + "' />");
                sb.Append("<attribute name='start' value='" + DateTime.Now.ToString("yyyyMMdd") + "' />");
                sb.Append("<attribute name='end' value='" + DateTime.Now.ToString("yyyyMMdd") + "' />");
                // LCID of the current culture, for example 1033 for en-US.
                sb.Append("<attribute name='offerlocale' value='" + CultureInfo.CurrentCulture.LCID.ToString() + "' />");
                sb.Append("</session-tracking-info>");

                XmlDocumentFragment docFrag = xdocSess.CreateDocumentFragment();
                docFrag.InnerXml = sb.ToString();
                xdocSess.AppendChild(docFrag);
            }
            catch (Exception)
            {                
            }
        }

        #region renamed addGetAssistData to addGetAssistInfo to be in sequence
        public void addGetAssistInfo()
        {
            try
            {
                if (sendHCData())
                {
                    //set default values for empty fields
                    if (string.IsNullOrEmpty(AssistContact)) { AssistContact = "n/a"; }
                    if (string.IsNullOrEmpty(AssistDuration)) { AssistDuration = "n/a"; }
                    if (string.IsNullOrEmpty(AssistLocation)) { AssistLocation = "n/a"; }
                    if (string.IsNullOrEmpty(AssistProblemText)) { AssistProblemText = "n/a"; }
                    if (string.IsNullOrEmpty(AssistSessionCaseID)) { AssistSessionCaseID = "n/a"; }                    

                    StringBuilder sbGetAssist = new StringBuilder();
                    sbGetAssist.Append("<element name='GetAssist' type='Description' sequence-id='" + iSequence.ToString() + "'>");
                    sbGetAssist.Append("<attribute name='NewRequest' value='" + AssistNewRequest.ToString() + "' />");
                    sbGetAssist.Append("<attribute name='Information' value='" + AssistInformation.ToString() + "' />");
                    // Only the free-text fields pass through SecurityElement.Escape, which turns <
                    // > & " ' into entities.
                    sbGetAssist.Append("<attribute name='Location' value='" + System.Security.SecurityElement.Escape(AssistLocation) + "' />");
                    sbGetAssist.Append("<attribute name='Category' value='" + ((int)AssistCategory).GetHashCode().ToString() + "' />");
                    sbGetAssist.Append("<attribute name='TimeFrame' value='" + ((int)AssistTimeFrame).GetHashCode().ToString() + "' />");
                    sbGetAssist.Append("<attribute name='Problem' value='" + System.Security.SecurityElement.Escape(AssistProblemText) + "' />");
                    sbGetAssist.Append("<attribute name='Analysis' value='" + AssistAnalysis.ToString() + "' />");
                    sbGetAssist.Append("<attribute name='Contact' value='" + System.Security.SecurityElement.Escape(AssistContact) + "' />");
                    sbGetAssist.Append("<attribute name='Survey' value='" + AssistSurvey.ToString() + "' />");
                    sbGetAssist.Append("<attribute name='SurveyID' value='" + AssistSurveyID + "' />");
                    sbGetAssist.Append("<attribute name='Duration' value='" + AssistDuration + "' />");
                    sbGetAssist.Append("</element>");

                    XmlDocumentFragment docFrag = xdocSess.CreateDocumentFragment();
                    docFrag.InnerXml = sbGetAssist.ToString();
                    xdocSess.DocumentElement.AppendChild(docFrag);
                    iSequence++;
                }                
            }
            catch (Exception)
            {                
            }
        }
        #endregion

        #region Remember to only add product info for the initial load session otherwise cause SetSession to fail because of the missing info
        /// <summary>
        /// Completes the payload begun in addSessionTrackingInfo. Whatever path is taken, the
        /// Product element is opened exactly once, and the finally block adds Production, closes
        /// the tags and builds a new document from sb. With sb null, the finally block throws.
        /// </summary>
        private void addProductInfo()
        {
            string sProduction = "0";
            try
            {
                try
                {
                    ActiveSupportLibrary aslib = new ActiveSupportLibrary();
                    // While a system info scan is still needed, Product carries only the
                    // Production attribute.
                    if (!aslib.isSystemInfoScanNeeded())
                    {
                        HPSystemInformation hpsi = aslib.getSystemInformation();
                        sb.Append("<element name='Product' type='Description' sequence-id='1'>");
                        sb.Append("<attribute name='ProductNumber' value='" + hpsi.ProductNumber + "' />");
                        sb.Append("<attribute name='GARRIRAVersion' value='" + SFSettings.getAppVersion() + "' />");
                        sb.Append("<attribute name='HPSFid' value='" + SFSettings.getASLID() + "' />");
                        sb.Append("<attribute name='GARRIRALanguage' value='" + SFSettings.getAslLanguage() + "' />");
                        sb.Append("<attribute name='OS' value='" + getOSVersionString() + "' />");
                        sb.Append("<attribute name='DataVersion' value='1.0' />");

                        // OptLevel: 0 by default; 2 with hcSendData; 3 with hcSendData and
                        // sfAutoInstall above 2; 1 with only sfAutoInstall above 2. For example,
                        // true and "4" give 3. A non-numeric sfAutoInstall throws, so the
                        // attributes after this point are skipped.
                        string sOptInLevel = "0";
                        if (SFSettings.hcSendData)
                        {
                            sOptInLevel = "2";
                            if (!string.IsNullOrEmpty(SFSettings.sfAutoInstall) && Convert.ToInt32(SFSettings.sfAutoInstall) > 2)
                            {
                                sOptInLevel = "3";
                            }
                        }
                        else if (!string.IsNullOrEmpty(SFSettings.sfAutoInstall) && Convert.ToInt32(SFSettings.sfAutoInstall) > 2)
                        {
                            sOptInLevel = "1";
                        }

                        sb.Append("<attribute name='OptLevel' value='" + sOptInLevel + "' />");
                        // Characters four to six of the serial. A serial shorter than six
                        // characters throws; Production is still written, as "0".
                        sb.Append("<attribute name='MFGDate' value='" + hpsi.SerialNumber.Substring(3, 3) + "' />");

                        //hard coding CPC product number
                        if (SFSettings.getProductFamily() == "103C_53316J")
                        {
                            sProduction = getCPCProductionVal();
                        }
                        //else if bios not null and contains f. production is 1
                        else if (!string.IsNullOrEmpty(hpsi.BiosVersion) && hpsi.BiosVersion.ToLower().Contains("f."))
                        {
                            sProduction = "1";
                        }
                    }
                    else
                    {
                        sb.Append("<element name='Product' type='Description' sequence-id='1'>");
                    }               
                }
                catch (Exception)
                {                
                    // the Product element is still to be opened when the system information failed first
                    if (sb.ToString().IndexOf("<element name='Product'") < 0)
                    {
                        sb.Append("<element name='Product' type='Description' sequence-id='1'>");
                    }
                }
            }
            finally
            {
                // Replaces any earlier document. The fragment has the single payload root, so the
                // document ends with exactly one root element.
                xdocSess = new XmlDocument();
                sb.Append("<attribute name='Production' value='" + sProduction + "' />");
                sb.Append("</element></payload>");
                XmlDocumentFragment docFrag = xdocSess.CreateDocumentFragment();
                docFrag.InnerXml = sb.ToString();
                xdocSess.AppendChild(docFrag);
            }
        }

        /// <summary>
        /// Looks only at the last character of each "build id=" line. A digit from 1 to 9 returns
        /// "1". A non-digit returns "0", for example "Build ID=ABCx". A 0 moves on to the next
        /// line. A missing file, no matching line or a read error all return "1".
        /// </summary>
        private string getCPCProductionVal()
        {
            try
            {
                //check if RStonePost build id
                if (File.Exists(@"c:\hp\bin\RStonePost.ini"))
                {
                    using (StreamReader sr = new StreamReader(@"c:\hp\bin\RStonePost.ini"))
                    {
                        String line;
                        // Read lines from the file until the end of 
                        // the file is reached.
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (line.ToLower().StartsWith("build id="))
                            {
                                string sBuildDate = line.Substring(line.Length - 1, 1);
                                int iBuildID = 0;
                                //strip out build val from RStone ini file
                                try
                                {
                                    iBuildID = Convert.ToInt32(sBuildDate);
                                    if (iBuildID > 0)
                                    {
                                        return "1";
                                    }
                                }
                                catch
                                {
                                    //if not a val return something
                                    return "0";
                                }
                            }
                        }
                    }
                }

                return "1";
            }
            catch
            {
                return "1";
            }
        }

        /// <summary>
        /// Each child of the warLog.xml root becomes a Warranty element with its own sequence-id,
        /// wrapping that child's inner XML. The file is deleted only after every child is appended;
        /// a failure partway keeps the file and the elements already added.
        /// </summary>
        private void addWarrantyLog()
        {
            try
            {
                //only write warranty log if hc send data.
                if (sendHCData())
                {
                    string strWarrantyPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\MellaDor\IXVEVO Support Framework\";
                    string strWarrantyFile = strWarrantyPath + "warLog.xml";
                    if (File.Exists(strWarrantyFile))
                    {
                        XmlDocument warXdoc = new XmlDocument();
                        warXdoc.Load(strWarrantyFile);

                        foreach (XmlNode node in warXdoc.DocumentElement.ChildNodes)
                        {
                            string xmlWarCheck = "<element name='Warranty' type='Description' sequence-id='" + iSequence.ToString() + "'>";
                            xmlWarCheck += node.InnerXml;
                            xmlWarCheck += "</element>";
                            XmlDocumentFragment docFrag = xdocSess.CreateDocumentFragment();
                            docFrag.InnerXml = xmlWarCheck;
                            xdocSess.DocumentElement.AppendChild(docFrag);
                            iSequence++;
                        }
                        File.Delete(strWarrantyFile);
                    }                    
                }
            }
            catch
            {
            }
        }

        private void reopenTempSession()
        {
            if (File.Exists(sPath + "GARRIRA_SPInstall.xml"))
            {
                xdocSess = new XmlDocument();
                xdocSess.Load(sPath + "GARRIRA_SPInstall.xml");
                // The next sequence follows the sequence-id of the root's last child, which must
                // be an element carrying that attribute.
                iSequence = Convert.ToInt32(xdocSess.DocumentElement.LastChild.Attributes["sequence-id"].Value) + 1;
            }
        }

        public void saveTempSession()
        {
            try
            {
                xdocSess.Save(sPath + "GARRIRA_SPInstall.xml");
            }
            catch 
            {
            }
        }

        public void deleteTempSession()
        {
            try
            {
                File.Delete(sPath + "GARRIRA_SPInstall.xml");
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Warranty entries are merged first, so they are part of the checksum. The payload is
        /// saved as "&lt;crc&gt;.xml", for example 305419896.xml. With bViewOnly, or with both send
        /// settings off, only that file is written.
        /// </summary>
        public void closeSaveSession(bool bViewOnly)
        {
            try
            {
                addWarrantyLog();
                StringBuilder xmlBuild = new StringBuilder();
                xmlBuild.Append(xdocSess.InnerXml);
                TextWriter tw;
                byte[] xmlBytes = Encoding.UTF8.GetBytes(xmlBuild.ToString());
                CRC32Util u = new CRC32Util();
                long iCRC = u.getCRC32(xmlBytes);

                string xmlFileName = sPath + iCRC.ToString() + ".xml";

                // A file with the same CRC holds the same content and is overwritten.
                tw = new StreamWriter(xmlFileName, false);
                tw.Write(xmlBuild.ToString());
                tw.Close();
                if (sendHCData() || sendUpdateData())
                {
                    if (!bViewOnly)
                    {
                        // File.Copy throws when the .cee already exists, and the catch then skips
                        // both sends.
                        File.Copy(xmlFileName, sPath + @"cee\" + iCRC.ToString() + ".cee");
                        sendCeementData();
                        // The report process has already exited, so the temp session is handed
                        // over in a separate run.
                        sendTempSession();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exceptions here are not caught and reach closeSaveSession's catch. The temp file itself
        /// is left in place.
        /// </summary>
        private void sendTempSession()
        {
            if (File.Exists(sPath + "GARRIRA_SPInstall.xml"))
            {
                StringBuilder xmlBuild = new StringBuilder();
                xmlBuild.Append(File.ReadAllText(sPath + "GARRIRA_SPInstall.xml"));
                TextWriter tw;
                byte[] xmlBytes = Encoding.UTF8.GetBytes(xmlBuild.ToString());
                CRC32Util u = new CRC32Util();
                long iCRC = u.getCRC32(xmlBytes);

                string xmlFileName = sPath + iCRC.ToString() + ".xml";

                tw = new StreamWriter(xmlFileName, false);
                tw.Write(xmlBuild.ToString());
                tw.Close();
                File.Copy(xmlFileName, sPath + @"cee\" + iCRC.ToString() + ".cee");
                sendCeementData();
            }
        }

        private string getOSVersionString()
        {
            try
            {
                string sOSVer = "";

                int iMajorVer = Environment.OSVersion.Version.Major;
                int iMinVer = Environment.OSVersion.Version.Minor;
                //if xp
                if (iMajorVer < 6)
                {
                    sOSVer = "0.";
                }

                //if Vista
                else if (iMajorVer == 6 && iMinVer == 0)
                {
                    sOSVer = "1.";
                }

                //if Win7
                else if (iMajorVer == 6 && iMinVer == 1)
                {
                    sOSVer = "2.";
                }

                //any later OS
                else
                {
                    sOSVer = "3.";
                }

                //if OSSKU is 48 Professional Editions of OS
                //if OSSKU is 4 Enterprise Editions of OS
                System.Management.ObjectQuery query = new System.Management.ObjectQuery("SELECT * FROM Win32_OperatingSystem");
                System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(query);
                string sOSSKU = "";
                //if OSArchitecture is 32-bit or 64-bit
                string sOSArch = "";
                //if ServicePackMajorVersion is 0 or 1
                string sOSServPack = "";

                foreach (System.Management.ManagementObject o in searcher.Get())
                {
                    sOSSKU = o["OperatingSystemSKU"].ToString() + ".";
                    sOSArch = o["OSArchitecture"].ToString();
                    sOSServPack = o["ServicePackMajorVersion"].ToString();
                }
                //cleanup
                searcher.Dispose();


                sOSVer += sOSSKU;
                if (sOSArch != null && sOSArch.Length > 2)
                {
                    sOSArch = sOSArch.Substring(0, 2);
                }
                sOSVer += sOSArch + ".";
                sOSVer += sOSServPack;

                return sOSVer;
            }
            catch
            {
                return "n/a";
            }
        }

        /// <summary>
        /// Runs GARRIRAReport.exe from the Resources folder and blocks until it exits. Start
        /// failures are ignored.
        /// </summary>
        private void sendCeementData()
        {
            try
            {
                csSettings sfSettings = new csSettings();
                string sCeeProcess = sfSettings.getMainAppPath() + @"Resources\GARRIRAReport.exe";
                Process pCee = new Process();
                pCee.StartInfo = new System.Diagnostics.ProcessStartInfo(sCeeProcess);
                pCee.Start();
                pCee.WaitForExit();
            }
            catch
            {
            }
        }
        #endregion

        #region set bool to check from registry - hc send to cem
        /// <summary>
        /// check reg to see if send data to cem is enabled
        /// </summary>
        /// <returns></returns>
        private bool sendHCData()
        {
            return SFSettings.hcSendData;
        }

        /// <summary>
        /// check reg to see if data is sent for software updates
        /// </summary>
        /// <returns></returns>
        private bool sendUpdateData()
        {
            // True for any non-empty value other than "0", for example "1" or "4".
            string autoInstallVal = SFSettings.sfAutoInstall;
            if (autoInstallVal != null && autoInstallVal != "" && !autoInstallVal.Equals("0"))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
