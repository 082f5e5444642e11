using System;
 using System.Collections.Generic;
 using System.Linq;
 using System.Xml.Linq;
 using System.Diagnostics;
 using System.IO;
 using System.Security.AccessControl;
 using System.Windows;
 using System.Globalization;
 using IXVEVO.SupportFramework.Common.AppProperties;
 using IXVEVO.SupportFramework.ServiceManager;


namespace IXVEVO.SupportFramework.GARRIRAReporting.AppExceptionReporting
{
    /// <summary>
    /// Reads the logger configuration and appends error records to the event log file. The readers
    /// swallow exceptions and return empty results, so a missing or malformed config looks the same
    /// as an empty one.
    /// </summary>
    internal class XmlFileReader
    {
        /// <summary>
        /// Returns the seven settings keyed by element name. If the config file is absent or
        /// unreadable, the dictionary is empty. If the file loads, all seven keys are present and a
        /// missing element gives an empty string, so callers can index any key without checking.
        /// </summary>
        internal Dictionary<string, string> ReadConfigFile()
        {
            Dictionary<string, string> configSetup = new Dictionary<string, string>();
            try
            {
                //Load config File
                XDocument config = LoadConfigFileXDocument();

                if (config != null)
                {
                    configSetup.Add("IsUIWindowEnabled", ConfigAttribute(config, "IsUIWindowEnabled"));
                    configSetup.Add("AllowAppRecovery", ConfigAttribute(config, "AllowAppRecovery"));
                    configSetup.Add("UIWindowSeverityLevel", ConfigAttribute(config, "UIWindowSeverityLevel"));
                    configSetup.Add("IsSecurityLoggingEnabled", ConfigAttribute(config, "IsSecurityLoggingEnabled"));
                    configSetup.Add("IsCIPLoggingEnabled", ConfigAttribute(config, "IsCIPLoggingEnabled"));
                    configSetup.Add("StandardLoggingVerbosity", ConfigAttribute(config, "StandardLoggingVerbosity"));
                    configSetup.Add("CIPLoggingVerbosity", ConfigAttribute(config, "CIPLoggingVerbosity"));
                }

                return configSetup;

            }
            catch
            {
                return configSetup;
            }

       
        }



        //By the time it gets here it have something to report
        internal void LogAppError()
        {
            string output = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Velvito-Calmelix\\IXVEVO Support Framework\\EventLogs");
            string path = Path.Combine(output, "GARRIRAEventLogger.xml");

            CultureInfo enUS = new CultureInfo("en-US"); //en-US
            DateTimeFormatInfo dateTimeFormat = enUS.DateTimeFormat;

            // Convert.ToDateTime ignores the format provider for a DateTime argument, so dt equals
            // DateTime.Now. en-US matters only when LogDate is formatted below, as M/d/yyyy
            // h:mm:ss AM.
            DateTime dt = Convert.ToDateTime(DateTime.Now, dateTimeFormat);

            XDocument log;

            //Just Load The File
            try
            {
                // The directory is created only on this branch, where the file does not yet exist.
                if (!File.Exists(path))
                {
                    //Directory Check
                    if (!System.IO.Directory.Exists(output))
                    {
                        System.IO.Directory.CreateDirectory(output);
                    }

                    log = new XDocument(
                        new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("GARRIRAEvents"));
                }
                else
                {
                    log = XDocument.Load(path);
                }

            }
            catch
            {
                // A file that cannot be read or parsed is replaced by a fresh root, so the save
                // below overwrites any entries it held.
                log = new XDocument(
                        new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("GARRIRAEvents"));
            }

           
            // Each call appends one Error element. Nothing here trims old entries, so the file
            // grows with every logged fault.
            XElement strack = new XElement("Error",
                           new XElement("AppName", FaultingModule.ApplicationName + "." + FaultingModule.ApplicationClass),
                           new XElement("AppVersion", FaultingModule.ApplicationVersion),
                           new XElement("Hresult", FaultingModule.HRESULT),
                           new XElement("LogDate", dt.ToString(enUS)),
                           new XElement("TotalRam", FaultingMachine.TotalRam),
                           new XElement("RamUtilization", FaultingMachine.RamUtilization),
                            new XElement("StackTrace", FaultingModule.ApplicationStackTrace),
                            new XElement("AppPath", FaultingModule.ApplicationPath),
                            new XElement("Message", FaultingModule.AppErrorMessage)
                         );


            //Add and save the XML
            log.Root.Add(strack);
            // Saving and the access rule sit outside the try, so their exceptions reach the
            // caller. The save comes first so that a newly created file exists when its access
            // rule is added.
            log.Save(path);

           

            //Security
            Reporting.AddFileSecurity(path, FileSystemRights.FullControl, AccessControlType.Allow);
        }

        /// <summary>
        /// Builds one AppErrorID per ErrorMetaData element under the root, in document order. Any
        /// of the six child elements that is missing becomes an empty string, never null. An empty
        /// list means there is no config or no entries.
        /// </summary>
        internal List<AppErrorID> GetAppErrorIDs()
        {
            List<AppErrorID> apps = new List<AppErrorID>();
            try
            {
                XDocument appconfig = LoadConfigFileXDocument();

                if (appconfig != null)
                {
                    var errorIds = from el in appconfig.Root.Elements("ErrorMetaData")
                                   select el;

                    List<XElement> aErrorIds = null;
                    try
                    {
                        aErrorIds = new List<XElement>(errorIds);
                    }
                    catch
                    {
                        aErrorIds = new List<XElement>();
                    }

                    foreach (XElement errorIDNode in aErrorIds)
                    {
                        //HRESULT
                        AppErrorID ErrorIDForApp = new AppErrorID();

                        XElement hresult = errorIDNode.Element("HRESULT");
                        if (hresult != null)
                            ErrorIDForApp.HRESULT = (string)hresult;
                        else ErrorIDForApp.HRESULT = string.Empty;

                        //AppName
                        XElement appname = errorIDNode.Element("AppName");
                        if (appname != null)
                            ErrorIDForApp.AppName = (string)appname;
                        else ErrorIDForApp.AppName = string.Empty;

                        //StartDate
                        XElement startdate = errorIDNode.Element("StartDate");
                        if (startdate != null)
                            ErrorIDForApp.StartDate = (string)startdate;
                        else ErrorIDForApp.StartDate = string.Empty;

                        //EndDate
                        XElement enddate = errorIDNode.Element("EndDate");
                        if (enddate != null)
                            ErrorIDForApp.EndDate = (string)enddate;
                        else ErrorIDForApp.EndDate = string.Empty;

                        //StartTime
                        XElement starttime = errorIDNode.Element("StartTime");
                        if (starttime != null)
                            ErrorIDForApp.StartTime = (string)starttime;
                        else ErrorIDForApp.StartTime = string.Empty;

                        //EndTime
                        XElement endtime = errorIDNode.Element("EndTime");
                        if (endtime != null)
                            ErrorIDForApp.EndTime = (string)endtime;
                        else ErrorIDForApp.EndTime = string.Empty;

                        apps.Add(ErrorIDForApp);
                    }
                }

                return apps;

            }
            catch
            {
                // An exception part-way through returns the entries read so far.
                return apps;
            }
        }

        /// <summary>
        /// Same shape as GetAppErrorIDs, but over ErrorControlMetaData elements. Only HRESULT and
        /// AppName are filled; the date and time fields are left as AppErrorID constructs them.
        /// </summary>
        internal List<AppErrorID> GetAppDontReportErrorIDs()
        {
            List<AppErrorID> apps = new List<AppErrorID>();
            try
            {
                XDocument appconfig = LoadConfigFileXDocument();

                if (appconfig != null)
                {
                    var errorIds = from el in appconfig.Root.Elements("ErrorControlMetaData")
                                   select el;

                    List<XElement> aErrorIds = null;
                    try
                    {
                        aErrorIds = new List<XElement>(errorIds);
                    }
                    catch
                    {
                        aErrorIds = new List<XElement>();
                    }

                    foreach (XElement errorIDNode in aErrorIds)
                    {
                        //HRESULT
                        AppErrorID ErrorIDForApp = new AppErrorID();

                        XElement hresult = errorIDNode.Element("HRESULT");
                        if (hresult != null)
                            ErrorIDForApp.HRESULT = (string)hresult;
                        else ErrorIDForApp.HRESULT = string.Empty;

                        //AppName
                        XElement appname = errorIDNode.Element("AppName");
                        if (appname != null)
                            ErrorIDForApp.AppName = (string)appname;
                        else ErrorIDForApp.AppName = string.Empty;

                        apps.Add(ErrorIDForApp);
                    }
                }
                return apps;
            }
            catch
            {
                return apps;
            }
        }

        /// <summary>
        /// The file is re-read on every call. Returns null when the file is missing or fails to
        /// parse, and each caller treats that as no configuration.
        /// </summary>
        private XDocument LoadConfigFileXDocument()
        {
            try
            {
                //Setup/Validate the config location
              
                string path = Path.Combine(SupportAssistantCommon.ProgramFilesPath, "Velvito-Calmelix\\IXVEVO Support Framework\\Resources\\EventLogs\\GARRIRALoggerConfig.xml");
                

             if (File.Exists(path))
                    return XDocument.Load(path);
                else
                    return null;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Despite the name, this reads the text of a child element of the root, not an XML
        /// attribute. An element that is present but empty yields an empty string, the same as a
        /// missing one.
        /// </summary>
        private string ConfigAttribute(XDocument appconfig, string attribute)
        {
            try
            {
                XElement element = appconfig.Root.Element(attribute);
                
                if(element != null)
                return (string)element;
                  
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        private string EventLoggerPath()
        {
            string s = string.Empty;
            try
            {
                return s;
            }

            catch
            {
            }

            return string.Empty;
            
        }

    }

}
