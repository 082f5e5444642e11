using System;
using System.Text;
using System.IO;

namespace IXVEVO.ActiveSupportLibrary
{
    /// <summary>
    /// Builds the usage log for a health or battery check and saves it. For logs that are not
    /// view-only it launches the external sender.
    /// </summary>
    class Ceement
    {
        csSettings HCSettings = new csSettings();
        /// <summary>
        /// Write cee file for health check or battery check
        /// </summary>
        /// <param name="dtStart"></param>
        internal void writeCeementFile(DateTime dtStart, Boolean bViewOnly, string strSource, ActiveSupportLibrary.aslApplication app)
        {
            // Every exception from building, writing or sending is swallowed here. HDDCheck and
            // any unlisted value write nothing.
            try
            {
                if (app == ActiveSupportLibrary.aslApplication.HealthCheck)
                    HealthCheckCeementFile(dtStart, bViewOnly, strSource);
                else if (app == ActiveSupportLibrary.aslApplication.BatteryCheck)
                    BatCheckCeementFile(dtStart);
            }
            catch
            { }
        }

        /// <summary>
        /// Parse the Entire Ignored Issue Xml and create cee file elements out of it 
        /// </summary>
        /// <returns></returns>
        private string addIgnoredIssues()
        {
            try
            {
                // Each child of the HC_Persistance root becomes one attribute, named by its Value
                // attribute and valued by its Date attribute. A missing file, a missing attribute
                // on any child, or any other error yields an empty string, so all entries are
                // dropped.
                string ASLPath = HCSettings.getLogPath();
                string filePath = ASLPath + "hc_persistance.xml";
                if (File.Exists(filePath))
                {
                    StringBuilder sb = new StringBuilder();
                    System.Xml.XmlDocument IgnoredIssuesDocument = new System.Xml.XmlDocument();
                    IgnoredIssuesDocument.Load(filePath);
                    foreach (System.Xml.XmlNode attribute in IgnoredIssuesDocument.SelectSingleNode("HC_Persistance").ChildNodes)
                    {
                        sb.AppendLine("<attribute name='" + attribute.Attributes["Value"].Value + "' value='" + attribute.Attributes["Date"].Value + "'/>");
                    }
                    return sb.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }
 

        }
        
        /// <summary>
        /// Parse the hc_solutions file to write solutions attampted .
        /// </summary>
        /// <returns></returns>
        private string addSolutionLog()
        {
            try
            {
                String folderpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\MellaDor\\IXVEVO Active Support\\";
                StringBuilder sb = new StringBuilder();
                // Sequence ids 1 to 4 are taken by Product, Detected, Undetected and Ignored, so
                // solution elements count up from 5.
                int intSeqId = 5;
                if (File.Exists(folderpath + "hc_solutions.xml"))
                {
                    System.Xml.XmlDocument SolutionsDocument = new System.Xml.XmlDocument();
                    SolutionsDocument.Load(folderpath + "hc_solutions.xml");
                    foreach (System.Xml.XmlNode solution in SolutionsDocument.SelectSingleNode("ISSUES").ChildNodes)
                    {
                        sb.AppendLine("<element name='Solutions' type='Fixes' sequence-id='"+intSeqId.ToString() +"'>");
                        sb.AppendLine("<attribute name='GUID' value='" + solution.Attributes["GUID"].Value + "'/>");
                        sb.AppendLine("<attribute name='START' value='" + solution.SelectSingleNode("START").InnerText + "'/>");
                        sb.AppendLine("<attribute name='FIXDURATION' value='" + solution.SelectSingleNode("FIXDURATION").InnerText + "'/>");
                        sb.AppendLine("<attribute name='RETURNCODE' value='" + solution.SelectSingleNode("RETURNCODE").InnerText + "'/>");
                        sb.AppendLine("<attribute name='FIXTYPE' value='" + solution.SelectSingleNode("FIXTYPE").InnerText + "'/>");                        
                        sb.AppendLine("</element>");
                        intSeqId++;
                    }                    
                }
                return sb.ToString();
            }
            catch (Exception exp)
            {
                return exp.Message;
            }
        }

        #region Health Check
        /// <summary>
        /// Goes through all guid files to see if they have been detected or not.
        /// Writes the cee file.
        /// </summary>	
        private void HealthCheckCeementFile(DateTime dtStart, bool bViewOnly, string strSource)
        {
            // There is no catch here. An exception ends the whole log in writeCeementFile, and the
            // later steps, such as launching the sender and deleting files, are skipped.
            string sApplicationDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            string sCommonAppDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            string compfilePath = "\\MellaDor\\IXVEVO Active Support\\";
            sCommonAppDataFolder += compfilePath;
            // Logs go into a per-user cee folder. CreateDirectory also creates any missing parent
            // folders.
            sApplicationDataFolder += "\\MellaDor\\IXVEVO Active Support\\cee\\";
            if (!Directory.Exists(sApplicationDataFolder))
            {
                Directory.CreateDirectory(sApplicationDataFolder);
            }

            ActiveSupportLibrary asl = new ActiveSupportLibrary();
                // A limited system scan is requested when SystemInfoAA.xml is missing, before the
                // product data is read below.
                if (!File.Exists(HCSettings.getSystemInfoPath() + "SystemInfoAA.xml"))
                {
                    asl.loadSystemInformationLimited();
                }
            DateTime dtEnd = System.Convert.ToDateTime(DateTime.Now, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

            StringBuilder SBceeContent = new StringBuilder();
            SBceeContent.AppendLine("<!--You can help improve the user experience of IXVEVO Health Check by automatically sending anonymous usage data to IXVEVO the next time you connect to the Internet.The data is not personally identifiable and cannot be traced back to you. To read IXVEVO's privacy statement, visit http://welcome.vendor.example/country/sg/en/privacy.html-->");
            if (bViewOnly)
                SBceeContent.AppendLine("<CustomerView>");
            SBceeContent.AppendLine("<payload>");
            SBceeContent.AppendLine("<session-tracking-info appName='HealthCheck2'>");
            SBceeContent.AppendLine("<attribute name='LaunchPoint' value='"+strSource+"' />");
            // With : as the time separator, 14:05:09 is written as 2:05:09 followed by the literal
            // text UTC.
            SBceeContent.AppendLine("<attribute name='start' value='" + dtStart.ToString("M/d/yyyy h:mm:ss UTC") + "' />");
            SBceeContent.AppendLine("<attribute name='end' value='" + dtEnd.ToString("M/d/yyyy h:mm:ss UTC") + "' />");
            SBceeContent.AppendLine("<attribute name='offerlocale' value='" + HCSettings.getUserLocale() + "' />");
            SBceeContent.AppendLine("</session-tracking-info>");
            HPSystemInformation hpsInfo = asl.getSystemInformation();
            string serialNumber = hpsInfo.SerialNumber;
            // Only a slice of the serial is reported. A 10-character "ABCDEFGHIJ" gives "DEFGH"
            // (start 3, up to 5 characters), and a 6-character serial gives 3 characters. Serials
            // of 4 or fewer characters are kept whole.
            if (serialNumber.Length > 4)
            {
                serialNumber = serialNumber.Substring(3, Math.Min(5, serialNumber.Length - 3));
            }
            SBceeContent.AppendLine("<element name='Product' type='Description' sequence-id='1'>");
            SBceeContent.AppendLine("<attribute name='SerialNumber' value='" + serialNumber + "'/>");
            SBceeContent.AppendLine("<attribute name='ProductNumber' value='" + hpsInfo.ProductNumber + "'/>");
            SBceeContent.AppendLine("<attribute name='ProductName' value='" + hpsInfo.ProductName + "'/>");
            SBceeContent.AppendLine("<attribute name='FirstBoot' value='" + hpsInfo.SystemFirstBootDate + "'/>");
            SBceeContent.AppendLine("<attribute name='ASLVersion' value='" + HCSettings.getAppVersion() + "'/>");
            SBceeContent.AppendLine("</element>");

            System.Xml.XmlDocument xmlDoc = null;
            System.Xml.XmlDocument xmlGUID = null;

            // Without HealthCheckAC.xml every issue below is listed as undetected.
            if (File.Exists(HCSettings.getLogPath() + "HealthCheckAC.xml"))
            {
                    xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(HCSettings.getLogPath() + "HealthCheckAC.xml");
            }
            
            DirectoryInfo diDir = new DirectoryInfo(HCSettings.getAppPath() + "guid");
            FileSystemInfo[] fsiFiles = diDir.GetFileSystemInfos();

            string detectedElement = "";
            string undetectedElement = "";
            string sSymptom = "";
            string sIssueGuid = "";

            for (int i = 0; i < fsiFiles.Length; i++)
            {
                // Issue definitions are the .xml files in the guid folder under the app path. The
                // file name without ".xml" is the issue GUID.
                if (fsiFiles[i].Extension == ".xml")
                {
                    xmlGUID = new System.Xml.XmlDocument();
                    xmlGUID.Load(fsiFiles[i].FullName);
                    // An issue is reported only if it has a title in the current ASL language and
                    // a SOLUTION node. The reported symptom uses the en-US title when one exists.
                    if (xmlGUID.DocumentElement.SelectSingleNode("TITLE/" + HCSettings.getAslLanguage()) != null && xmlGUID.DocumentElement.SelectSingleNode("SOLUTION") != null)
                    {
                        if (xmlGUID.DocumentElement.SelectSingleNode("TITLE/en-US") != null)
                        {
                            sSymptom = xmlGUID.DocumentElement.SelectSingleNode("TITLE/en-US").InnerText;
                        }
                        else
                        {
                            sSymptom = xmlGUID.DocumentElement.SelectSingleNode("TITLE/" + HCSettings.getAslLanguage()).InnerText;
                        }
                        sIssueGuid = fsiFiles[i].Name.Replace(".xml", "");
                        // Escaped because the symptom is placed inside a quoted XML attribute.
                        sSymptom = System.Security.SecurityElement.Escape(sSymptom);
                        // Detected means HealthCheckAC.xml holds an ISSUE whose GUID attribute
                        // equals this file's GUID.
                        if (xmlDoc != null && xmlDoc.DocumentElement.SelectSingleNode("ISSUE[@GUID='" + sIssueGuid + "']") != null)
                        {
                            detectedElement += "<attribute name='" + sIssueGuid + "' value='" + sSymptom + "'/>\n";
                        }
                        else
                        {
                            undetectedElement += "<attribute name='" + sIssueGuid + "' value='" + sSymptom + "'/>\n";
                        }
                    }
                    xmlGUID = null;
                }
            }

            SBceeContent.AppendLine("<element name='Detected' type='Results' sequence-id='2'>");
            SBceeContent.Append(detectedElement);
            SBceeContent.AppendLine("</element>");
            SBceeContent.AppendLine("<element name='Undetected' type='Results' sequence-id='3'>");
            SBceeContent.Append(undetectedElement);
            SBceeContent.AppendLine("</element>");
            // The Ignored element is always written. It stays empty when no persistence file
            // exists in the common folder.
            SBceeContent.AppendLine("<element name='Ignored' type='Results' sequence-id='4'>");
            if (File.Exists(sCommonAppDataFolder + "hc_persistance.xml"))
            {
                SBceeContent.Append(addIgnoredIssues());
            }
            SBceeContent.AppendLine("</element>");
            SBceeContent.Append(addSolutionLog());
            SBceeContent.AppendLine("</payload>");

            TextWriter tw;
            // A view-only log is wrapped in CustomerView and overwrites hcData.xml in the app
            // folder. It is not sent, and no files are deleted afterward.
            if (bViewOnly)
            {
                SBceeContent.AppendLine("</CustomerView>");
                tw = new StreamWriter(HCSettings.getAppPath() + "hcData.xml");
            }
            else
            {
                // The file name is the CRC-32 of the UTF-8 content. StreamWriter writes UTF-8
                // without a byte order mark by default, so the name matches the file's bytes. An
                // identical payload overwrites the same file.
                byte[] dataASByteArray = System.Text.Encoding.UTF8.GetBytes(SBceeContent.ToString());
                CRC32Util crc = new CRC32Util();
                long checksum = crc.getCRC32(dataASByteArray);
                tw = new StreamWriter(sApplicationDataFolder + checksum.ToString() + ".cee", false);	
            }
            tw.Write(SBceeContent.ToString());
            tw.Close();
            // Solutions and ignored-issue files are deleted only after the sender is launched, so
            // the next log reports only what happened since then.
            if (!bViewOnly)
            {
                sendCeementData(ActiveSupportLibrary.aslApplication.HealthCheck);
                if (System.IO.File.Exists(sCommonAppDataFolder + "hc_solutions.xml"))
                                System.IO.File.Delete(sCommonAppDataFolder + "hc_solutions.xml");
                if (System.IO.File.Exists(sCommonAppDataFolder + "hc_persistance.xml"))
                    System.IO.File.Delete(sCommonAppDataFolder + "hc_persistance.xml");
            }
        }

        #endregion Health Check

        #region Battery Check
        /// <summary>
        /// Writes nothing unless HealthCheckBC.xml exists; all errors are swallowed.
        /// </summary>
        private void BatCheckCeementFile(DateTime dtStart)
        {
            try
            {
                string sApplicationDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                string sCommonAppDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                string compfilePath = "\\MellaDor\\IXVEVO Active Support\\";
                sCommonAppDataFolder += compfilePath;
                sApplicationDataFolder += "\\MellaDor\\IXVEVO Active Support\\cee\\";
                if (!Directory.Exists(sApplicationDataFolder))
                {
                    Directory.CreateDirectory(sApplicationDataFolder);
                }

                if (File.Exists(HCSettings.getLogPath() + "HealthCheckBC.xml"))
                {
                    ActiveSupportLibrary asl = new ActiveSupportLibrary();
                    // Unlike the health-check path, a full system scan is requested here when
                    // SystemInfoAA.xml is missing.
                    if (!File.Exists(HCSettings.getSystemInfoPath() + "SystemInfoAA.xml"))
                    {
                        asl.loadSystemInformation();
                    }
                    DateTime dtEnd = System.Convert.ToDateTime(DateTime.Now, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

                    StringBuilder SBceeContent = new StringBuilder();
                    SBceeContent.Append("<!--You can help improve the user experience of IXVEVO Battery Check by automatically sending anonymous usage data to IXVEVO the next time you connect to the Internet.The data is not personally identifiable and cannot be traced back to you. To read IXVEVO's privacy statement, visit http://welcome.vendor.example/country/sg/en/privacy.html-->");
                    SBceeContent.Append("<payload>");
                    SBceeContent.Append("<session-tracking-info appName='BatteryCheck2'>");
                    SBceeContent.Append("<attribute name='LaunchPoint' value='Battery Check' />");
                    SBceeContent.Append("<attribute name='start' value='" + dtStart.ToString("M/d/yyyy h:mm:ss UTC") + "' />");
                    SBceeContent.Append("<attribute name='end' value='" + dtEnd.ToString("M/d/yyyy h:mm:ss UTC") + "' />");
                    SBceeContent.Append("<attribute name='offerlocale' value='" + HCSettings.getUserLocale() + "' />");
                    SBceeContent.Append("</session-tracking-info>");
                    HPSystemInformation hpsInfo = asl.getSystemInformation();
                    string serialNumber = hpsInfo.SerialNumber;
                    if (serialNumber.Length > 4)
                    {
                        serialNumber = serialNumber.Substring(3, Math.Min(5, serialNumber.Length - 3));
                    }
                    SBceeContent.Append("<element name='Product' type='Description' sequence-id='1'>");
                    SBceeContent.Append("<attribute name='SerialNumber' value='" + serialNumber + "'/>");
                    SBceeContent.Append("<attribute name='ProductNumber' value='" + hpsInfo.ProductNumber + "'/>");
                    SBceeContent.Append("<attribute name='ProductName' value='" + hpsInfo.ProductName + "'/>");
                    SBceeContent.Append("<attribute name='FirstBoot' value='" + hpsInfo.SystemFirstBootDate + "'/>");
                    SBceeContent.Append("<attribute name='ASLVersion' value='" + HCSettings.getAppVersion() + "'/>");
                    SBceeContent.Append("</element>");

                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(HCSettings.getLogPath() + "HealthCheckBC.xml");
                    // Each Battery child of the root becomes element Battery{i} with sequence-id
                    // i, counted from 0. Each child node of a battery becomes one attribute, named
                    // after the node, with the node's inner text as its value.
                    System.Xml.XmlNodeList batteryNodes = xmlDoc.DocumentElement.SelectNodes("Battery");
                    for (int i = 0; i < batteryNodes.Count; i++)
                    {
                        SBceeContent.Append("<element name='Battery" + i + "' type='Result' sequence-id='" + i + "'>");
                        System.Xml.XmlNodeList batteryAttributes = batteryNodes[i].ChildNodes;
                        for (int j = 0; j < batteryAttributes.Count; j++)
                        {
                            String attributeName = batteryAttributes[j].Name;
                            String attributeValue = batteryAttributes[j].InnerText;
                            SBceeContent.Append("<attribute name='" + attributeName + "' value='" + attributeValue + "'/>");
                        }
                        SBceeContent.Append("</element>");
                    }
                    SBceeContent.Append("</payload>");

                    byte[] dataASByteArray = System.Text.Encoding.UTF8.GetBytes(SBceeContent.ToString());
                    CRC32Util crc = new CRC32Util();
                    long checksum = crc.getCRC32(dataASByteArray);
                    TextWriter tw = new StreamWriter(sApplicationDataFolder + checksum.ToString() + ".cee", false);
                    tw.Write(SBceeContent.ToString());
                    tw.Close();
                    sendCeementData(ActiveSupportLibrary.aslApplication.BatteryCheck);
                }
            }
            catch
            { }		
        }
        #endregion Battery Check

        #region Start Ceement
        /// Launches the ceement sender for the given application
        private void sendCeementData(ActiveSupportLibrary.aslApplication app)
        {

            try
            {
                // The sender is looked for under Program Files first, then under Program Files
                // (x86). If neither copy exists, nothing is sent.
                string ceementPath = "c:\\program files\\mellador\\sdp\\ceement\\hpcee.exe";
                bool ceement = false;
                if (File.Exists("c:\\program files\\mellador\\sdp\\ceement\\hpcee.exe"))
                {
                    ceement = true;
                }
                else if (File.Exists("c:\\program files (x86)\\mellador\\sdp\\ceement\\hpcee.exe"))
                {
                    ceement = true;
                    ceementPath = "c:\\program files (x86)\\mellador\\sdp\\ceement\\hpcee.exe";
                }

                if (ceement)
                {
                    // A probe run with "<app>2 isenabled" is awaited without a timeout. Exit code
                    // 1 selects the "2" argument, and any other code selects the plain name. The
                    // send process itself is not awaited.
                    if (app == ActiveSupportLibrary.aslApplication.HealthCheck)
                    {
                        System.Diagnostics.Process p = new System.Diagnostics.Process();
                        p.StartInfo = new System.Diagnostics.ProcessStartInfo(ceementPath, "HealthCheck2 isenabled");
                        p.Start();
                        p.WaitForExit();
                        int status = p.ExitCode;

                        if (status == 1)
                        {
                            System.Diagnostics.Process.Start(ceementPath, "HealthCheck2");
                        }
                        else
                        {
                            System.Diagnostics.Process.Start(ceementPath, "HealthCheck");
                        }
                    }
                    else if (app == ActiveSupportLibrary.aslApplication.BatteryCheck)
                    {
                        System.Diagnostics.Process cee = new System.Diagnostics.Process();
                        cee.StartInfo = new System.Diagnostics.ProcessStartInfo(ceementPath, "BatteryCheck2 isenabled");
                        cee.Start();
                        cee.WaitForExit();
                        int status = cee.ExitCode;

                        if (status == 1)
                        {
                            System.Diagnostics.Process.Start(ceementPath, "BatteryCheck2");
                        }
                        else
                        {
                            System.Diagnostics.Process.Start(ceementPath, "BatteryCheck");
                        }
                    }
                }
            }
            catch
            {}
        }
        #endregion Start Ceement

    }
}
