using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Resources;
using System.Management;

namespace IXVEVO.ActiveSupportLibrary
{
    /// <summary>
    /// Reads HealthCheckAC.xml from the log path. An issue listed in HC_Persistance.xml with a date
    /// later than today is suppressed and skipped.
    /// </summary>
    class HCResultsLoader
    {   
        private csSettings hcSetings = new csSettings();
        #region Get Health
        /// <summary>
        /// Looks at the log file to determine if the scan found any issues.
        /// Returns "Poor" if critical issues or more than five recommendations are detected.
        /// Returns "Fair" if only a few recommendations are detected.
        /// Returns "Good" if no health issues are detected.
        /// Returns "Invalid" if the status cannot be determined.
        /// </summary>
        internal String getHealthStatus()
        {
            try
            {
                // The file name is appended with no separator, so the log path must already end
                // with one.
                if (System.IO.File.Exists(hcSetings.getLogPath() + "HealthCheckAC.xml"))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(hcSetings.getLogPath() + "HealthCheckAC.xml");
                    System.Xml.XmlNodeList detectedIssues = xmlDoc.SelectNodes("HC_ACheck/ISSUE");
                    int intCriticalIssues = detectedIssues.Count;
                    int intCriticalDetected = 0;
                    int intReco = 0;

                    // The suppression file is optional. When it is absent, every ISSUE is counted.
                    System.Xml.XmlDocument xmlSurpressed = null;
                    if (System.IO.File.Exists(hcSetings.getLogPath() + "HC_Persistance.xml"))
                    {
                        xmlSurpressed = new System.Xml.XmlDocument();
                        xmlSurpressed.Load(hcSetings.getLogPath() + "HC_Persistance.xml");
                    }

                    bool isAvailable = false;
                    String issueGUID = "";
                    
                    for (int i = 0; i < intCriticalIssues; i++)
                    {
                        isAvailable = false;
                        // A missing GUID attribute throws here, and the catch below turns that
                        // into "Invalid".
                        issueGUID = detectedIssues[i].Attributes["GUID"].Value;
                        if (xmlSurpressed != null && 
                            xmlSurpressed.DocumentElement.SelectSingleNode("GUID[@Value='" + issueGUID +"']")!=null)
                        {
                            System.Xml.XmlNode solution = xmlSurpressed.DocumentElement.SelectSingleNode("GUID[@Value='" + issueGUID + "']");
                            // The date is parsed as en-US, so "03/04/2030" means March 4 whatever
                            // the machine culture is. An unparsable date throws and the result is
                            // "Invalid".
                            DateTime date = System.Convert.ToDateTime(solution.Attributes["Date"].Value, CultureInfo.CreateSpecificCulture("en-US"));
                            // Suppression holds only while the date is after today. On or after
                            // that date the entry is removed and the issue is counted again in
                            // this same pass.
                            if (date > DateTime.Today)
                            {
                                isAvailable = true;
                            }
                            else
                            {
                                // This edits the stored settings. xmlSurpressed is a separate
                                // in-memory copy, so later lookups in this loop still see the
                                // entry.
                                hcSetings.removeIgnoredIssue(issueGUID);
                            }
                        }
                        if (!isAvailable)
                        {
                            // Any severity other than "Alert" counts as a recommendation. A
                            // missing SEVERITY node counts as critical.
                            if (detectedIssues[i].SelectSingleNode("FREEINFO/SEVERITY") != null && 
                                detectedIssues[i].SelectSingleNode("FREEINFO/SEVERITY").InnerText != "Alert")
                            {
                                intReco++;
                            }
                            else
                            {
                                intCriticalDetected++;
                            }
                        }
                    }
                    // Examples: 1 alert gives "Poor", 6 recommendations give "Poor", 3
                    // recommendations give "Fair", and nothing counted gives "Good".
                    if (intCriticalDetected > 0 || intReco > 5)
                        return "Poor";
                    if (intReco == 0 && intCriticalDetected == 0)
                        return "Good";
                    else
                        return "Fair";
                }
                else
                {
                    // With no log file, a stopped service means no scan has run, so the result is
                    // "Good". A running service with no log gives "Invalid".
                    ActiveSupportLibrary asl = new ActiveSupportLibrary();
                    if (!asl.isASLServiceStarted())
                    {
                        return "Good";
                    }
                    else
                    {
                        return "Invalid";
                    }
                }
            }
            catch
            { 
                // Any failure, such as malformed XML, a missing attribute or a bad date, is
                // reported as "Invalid" rather than thrown.
                return "Invalid";
            }          
        }
        #endregion Get Health

        /// <summary>
        /// Loads results from HealthCheckAC.xml 
        /// </summary>
        /// <returns>HCResults Objects Containing HealthCheckAC details</returns>
        internal HCResults[] loadHCResults() 
        {
            try
            {
                int intIssuesAdded = 0;
                // This stays null when the log file is absent. intIssuesAdded is then 0, so an
                // empty array is returned, not null.
                HCResults[] HCresults = null;
                if (System.IO.File.Exists(hcSetings.getLogPath() + "HealthCheckAC.xml"))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(hcSetings.getLogPath() + "HealthCheckAC.xml");
                    // A missing HC_ACheck root or AC_Server attribute throws, and the method then
                    // returns null.
                    string acServer = xmlDoc.SelectSingleNode("HC_ACheck").Attributes["AC_Server"].Value;
                   

                    string strID = "";
                    string strSymptom = "";
                    string strAddInfo = "";
                    string strAdditionalAttributes = "";
                    string strSolutionDownload = "";
                    string strLanguage = "";

                    System.Xml.XmlDocument xmlSurpressed = null;
                    if (System.IO.File.Exists(hcSetings.getLogPath() + "HC_Persistance.xml"))
                    {
                        xmlSurpressed = new System.Xml.XmlDocument();
                        xmlSurpressed.Load(hcSetings.getLogPath() + "HC_Persistance.xml");
                    }

                    System.Xml.XmlNodeList acNodes_CriticalCheck = xmlDoc.SelectNodes("HC_ACheck/ISSUE");
                    int intCriticalIssues = acNodes_CriticalCheck.Count;
                    bool isAvailable = false;
                    // The array is sized for every ISSUE node. Kept issues fill it from index 0
                    // upward, and the array is trimmed after the loop.
                    HCresults = new HCResults[intCriticalIssues];
                    
                    for (int i = 0; i < intCriticalIssues; i++)
                    {
                        isAvailable = false;
                        strID = acNodes_CriticalCheck[i].Attributes["GUID"].Value;
                        if (xmlSurpressed != null && xmlSurpressed.DocumentElement.SelectSingleNode("GUID[@Value='" + strID + "']") != null)
                        {
                            System.Xml.XmlNode solution = xmlSurpressed.DocumentElement.SelectSingleNode("GUID[@Value='" + strID + "']");
                            DateTime date = System.Convert.ToDateTime(solution.Attributes["Date"].Value, CultureInfo.CreateSpecificCulture("en-US"));
                            if (date > DateTime.Today)
                            {
                                isAvailable = true;
                            }
                            else
                            {
                                // The same expiry rule as in getHealthStatus, so both methods skip
                                // the same issues.
                                hcSetings.removeIgnoredIssue(strID);
                            }
                        }
                        if (!isAvailable)
                        {
                            strAddInfo = acNodes_CriticalCheck[i].SelectSingleNode("STATUS").InnerText;
                            // Only issues with status "Detected" that also have a guid\<GUID>.xml
                            // file under the app path produce a result.
                            if (System.IO.File.Exists(hcSetings.getAppPath() + "guid\\" + strID + ".xml") && strAddInfo == "Detected")
                            {
                                System.Xml.XmlDocument guidDoc = new System.Xml.XmlDocument();
                                guidDoc.Load(hcSetings.getAppPath() + "guid\\" + strID + ".xml");
                                // The guid file must have a SOLUTION and a SYMPTOM for the current
                                // language. If either is missing, the issue is silently left out.
                                if (guidDoc.SelectSingleNode("LOCALIZATION/SOLUTION") != null && 
                                    guidDoc.SelectSingleNode("LOCALIZATION/SYMPTOM/" + hcSetings.getAslLanguage()) != null)
                                {
                                    strSymptom = guidDoc.SelectSingleNode("LOCALIZATION/SYMPTOM/" + hcSetings.getAslLanguage()).InnerText;
                                    // ALERT text takes precedence over ADVICE text.
                                    if (guidDoc.SelectSingleNode("LOCALIZATION/ALERT/" + hcSetings.getAslLanguage()) != null)
                                    {
                                        strAddInfo = guidDoc.SelectSingleNode("LOCALIZATION/ALERT/" + hcSetings.getAslLanguage()).InnerText;
                                    }
                                    else if (guidDoc.SelectSingleNode("LOCALIZATION/ADVICE/" + hcSetings.getAslLanguage()) != null)
                                    {
                                        strAddInfo = guidDoc.SelectSingleNode("LOCALIZATION/ADVICE/" + hcSetings.getAslLanguage()).InnerText;
                                    }
                                    strSolutionDownload = guidDoc.SelectSingleNode("LOCALIZATION/SOLUTION").InnerText;

                                    HCresults[intIssuesAdded] = new HCResults();
                                    HCresults[intIssuesAdded].Guid = strID;
                                    // QA, STATUS and FREEINFO children are required. If any is
                                    // missing, the whole load fails and returns null.
                                    HCresults[intIssuesAdded].QA = acNodes_CriticalCheck[i].SelectSingleNode("QA").InnerText;
                                    HCresults[intIssuesAdded].Status = acNodes_CriticalCheck[i].SelectSingleNode("STATUS").InnerText;
                                    XmlNodeList freeInfoNode = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO").ChildNodes;

                                    if (acNodes_CriticalCheck[i].Name == "URLRESULT" && acNodes_CriticalCheck[i].InnerText != null)
                                    {
                                        if (freeInfoNode[i].SelectSingleNode("SYMPTOM") == null)
                                        {
                                            HCresults[intIssuesAdded].UrlResult = "http://" + acServer + acNodes_CriticalCheck[i].InnerText;
                                        }
                                        else
                                        {
                                            HCresults[intIssuesAdded].UrlResult = acNodes_CriticalCheck[i].InnerText;
                                        }
                                        
                                    }
                                    else
                                    {
                                        HCresults[intIssuesAdded].UrlResult = "";
                                    }
                                    
                                    // This is the category used when FREEINFO/CATEGORY is absent.
                                    string sCategory = "Updates";


                                    // This uses the same classification as getHealthStatus, so the
                                    // Critical and Recommended counts agree with the health
                                    // status.
                                    if (acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/SEVERITY") != null && 
                                        acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/SEVERITY").InnerText != "Alert")
                                    {
                                        HCresults[intIssuesAdded].Severity = "Recommended";
                                    }
                                    else
                                    {
                                        HCresults[intIssuesAdded].Severity = "Critical";
                                    }

                                    if (acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/PERSISTANT") != null)
                                    {
                                        HCresults[intIssuesAdded].Persistant = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/PERSISTANT").Attributes["timestamp"].Value;
                                    }

                                    if (acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/CATEGORY") != null)
                                    {
                                        sCategory = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/CATEGORY").InnerText;
                                    }

                                    // All nine attributes must be present once TYPE exists, or the
                                    // whole load returns null. TYPE also replaces the localized
                                    // symptom with its name attribute.
                                    if (acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE") != null)
                                    {
                                        HCresults[intIssuesAdded].spId = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["id"].Value;
                                        HCresults[intIssuesAdded].spName = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["name"].Value;
                                        HCresults[intIssuesAdded].spSSMFtp = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["SSMPackFtpLocation"].Value;
                                        HCresults[intIssuesAdded].spSPName = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["spname"].Value;
                                        HCresults[intIssuesAdded].spType = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["type"].Value;
                                        HCresults[intIssuesAdded].spVersion = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["version"].Value;
                                        HCresults[intIssuesAdded].spFloppyFtp = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["FloppyPackFtpLocation"].Value;
                                        HCresults[intIssuesAdded].spSSM = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["spssm"].Value;
                                        HCresults[intIssuesAdded].spWinFtp = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["WinPackFtpLocation"].Value;

                                        strSymptom = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["name"].Value;
                                        strAdditionalAttributes = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["type"].Value;
                                        // Example: type "SP" and version "2" give AdditionalInfo
                                        // "SP\n2".
                                        strAdditionalAttributes = strAdditionalAttributes + "\n" + acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/TYPE").Attributes["version"].Value;
                                    }
                                    else
                                    {
                                        HCresults[intIssuesAdded].spId = "";
                                        HCresults[intIssuesAdded].spName = "";
                                        HCresults[intIssuesAdded].spSSMFtp = "";
                                        HCresults[intIssuesAdded].spSPName = "";
                                        HCresults[intIssuesAdded].spType = "";
                                        HCresults[intIssuesAdded].spVersion = "";
                                        HCresults[intIssuesAdded].spFloppyFtp = "";
                                        HCresults[intIssuesAdded].spSSM = "";
                                        HCresults[intIssuesAdded].spWinFtp = "";
                                        // The symptom keeps the localized text read from the guid
                                        // file.
                                        strAdditionalAttributes = "";
                                    }

                                    HCresults[intIssuesAdded].Symptom = strSymptom;
                                    HCresults[intIssuesAdded].AdditionalInfo = strAdditionalAttributes;
                                    HCresults[intIssuesAdded].HealthCheckCategory = sCategory;
                                    HCresults[intIssuesAdded].apInfoUrl = strSolutionDownload;
                                    if (acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/URLRESULT") != null 
                                        && acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/URLRESULT").InnerText != null)
                                    {
                                        if (acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/SYMPTOM") == null)
                                        {
                                            HCresults[intIssuesAdded].UrlResult = "http://" + acServer + acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/URLRESULT").InnerText;
                                        }
                                        else
                                        {
                                            HCresults[intIssuesAdded].UrlResult = acNodes_CriticalCheck[i].SelectSingleNode("FREEINFO/URLRESULT").InnerText;
                                        }
                                    }
                                    else
                                    {
                                        HCresults[intIssuesAdded].UrlResult = "";
                                    }  
                                    // The counter advances only after a complete record, so the
                                    // filled slots stay contiguous.
                                    intIssuesAdded++;
                                }
                            }
                        }
                    }
                }                    
                // Copying drops the unused slots, so no null elements are returned. For example, 5
                // ISSUE nodes with 2 kept give a length of 2.
                HCResults[] HCIssues = new HCResults[intIssuesAdded];
                for (int l = 0; l < intIssuesAdded; l++)
                {
                    HCIssues[l] = HCresults[l];
                }

                return HCIssues;
            }
            catch (Exception)
            {
                // Null means loading failed. An empty array means there is no log or no reportable
                // issue.
                return null;
            }
            
        }

    }
}
