using System;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using IXVEVO.SupportFramework.Common.AppProperties;
using System.Web;
using System.Security.Principal;
using System.Management;
using System.Text.RegularExpressions;
using System.IO;
using Microsoft.VisualBasic;


namespace IXVEVO.SupportFramework.GARRIRAReporting.AppExceptionReporting
{
    /// <summary>
    /// Builds one event-log entry for an exception, or writes a security audit entry at once. Most
    /// of the collected details go into the static FaultingMachine and FaultingModule members, so
    /// every entry shares them and the latest one wins. GARRIRALogReporting reads them from there.
    /// </summary>
    internal class EventViewerEntry
    {
        internal EventLog GARRIRAEvent { get; set; }
        internal string LogName { get; set; }
        internal string Source { get; set; }
        internal Int32 EventID { get; set; }
        internal Int16 Category { get; set; }
        internal string Message { get; set; }
        internal byte[] ByteData { get; set; }

        internal Exception HPException { get; set; }
        internal GARRIRAException.SeverityLevel Severity { get; set; }
        internal GARRIRAException.ExceptionType ExceptionType { get; set; }
        internal LoggingConfig Configuration { get; set; }
        internal string ErrorID { get; set; }
        internal string ModuleClass { get; set; }
        internal string HRESULT { get; set; }

        /// <summary>
        /// Step order matters here. ParseExceptionData fills ModuleClass and HRESULT, and
        /// SetModuleValues then joins them into ErrorID. A non-empty customMessage replaces the
        /// exception's own message on the first line.
        /// </summary>
        internal EventViewerEntry(GARRIRAException.SeverityLevel sev, GARRIRAException.ExceptionType type, Exception ex, string customMessage, LoggingConfig configuration)
        {
            Severity = sev;
            HPException = ex;
            Message = customMessage;
            Configuration = configuration;
            ExceptionType = type;
            ParseExceptionData();
            SetMachineValues();
            SetModuleValues();
            SetEventID();
        }

        internal EventViewerEntry(GARRIRAException.SeverityLevel sev, GARRIRAException.ExceptionType type, Exception ex, LoggingConfig configuration)
        {
            Severity = sev;
            ExceptionType = type;
            HPException = ex;
            Configuration = configuration;
            ParseExceptionData();
            SetMachineValues();
            SetModuleValues();
            SetEventID();
        }


        /// <summary>
        /// Writes the audit entry immediately, so no AddLogEntry call is needed. Only
        /// SecuritySuccess maps to SuccessAudit; every other type becomes FailureAudit.
        /// </summary>
        internal EventViewerEntry(SecurityEvent.EventType type, string message)
        {
            Assembly CurrentAssembly = Assembly.GetEntryAssembly();
            LogName = "MellaDor";
            // Without an entry assembly the event source becomes NOTFOUND.
            Source = CurrentAssembly != null ? CurrentAssembly.ManifestModule.Name : "NOTFOUND";
            Message = message;
            GARRIRAEvent = new EventLog(LogName, ".", Source);
            GARRIRAEvent.WriteEntry(Message, type == SecurityEvent.EventType.SecuritySuccess ? EventLogEntryType.SuccessAudit : EventLogEntryType.FailureAudit);
        }

        private void SetEventID()
        {
            // Stays 0 for any severity value outside the four named cases.
            Int32 id = 0;
            switch (Severity)
            {
                case GARRIRAException.SeverityLevel.Catastrophic:
                    id = 4000;
                    break;
                case GARRIRAException.SeverityLevel.Severe:
                    id = 3000;
                    break;
                case GARRIRAException.SeverityLevel.Important:
                    id = 2000;
                    break;
                case GARRIRAException.SeverityLevel.LowImpact:
                    id = 1000;
                    break;

            }
            EventID = id;
        }

        /// <summary>
        /// Rebuilds Message as multi-line text holding the message, stack trace, source and inner
        /// message. Also derives ModuleClass and HRESULT. HPException must be non-null here.
        /// </summary>
        private void ParseExceptionData()
        {
            //Build a detailed message for the eventviewer log entry
            StringBuilder MessageBuilder = new StringBuilder();
            if (string.IsNullOrEmpty(Message))
                MessageBuilder.AppendLine("Message: " + HPException.Message);
            else
                MessageBuilder.AppendLine("Message: " + Message);

            if (!string.IsNullOrEmpty(HPException.StackTrace))
                MessageBuilder.AppendLine("StackTrace:" + HPException.StackTrace); 

            if (!string.IsNullOrEmpty(HPException.Source))
                MessageBuilder.AppendLine("Source: " + HPException.Source);

            if (HPException.InnerException != null)
                MessageBuilder.AppendLine("InnerException.Message: " + HPException.InnerException.Message);

            Message = MessageBuilder.ToString();


            // Stays CLASS when the stack trace is null or the slice below throws.
            string ExceptionClass = "CLASS";

            int StackTraceLastIndexofSlashBackward = 0;
            int StackTraceLastIndexofColonForward = 0;

            int Start = 0;

            int End = 0;
            int ClassLength = 0;

            
            try
            {

                StackTraceLastIndexofSlashBackward = HPException.StackTrace.LastIndexOf("\\");
                StackTraceLastIndexofColonForward = HPException.StackTrace.LastIndexOf(":");
                // With no colon, the slice runs to the end of the trace. If the last colon comes
                // before the last backslash, the length is negative, Substring throws, and the
                // catch keeps CLASS.
                if (StackTraceLastIndexofColonForward < 0)
                {
                    StackTraceLastIndexofColonForward = HPException.StackTrace.Length;
                }
                Start = StackTraceLastIndexofSlashBackward + 1;
                End = StackTraceLastIndexofColonForward - StackTraceLastIndexofSlashBackward;
                ClassLength = End - 1;
                ExceptionClass = HPException.StackTrace.Substring(Start, ClassLength);
                
            }
            catch
            {

            }

            // An empty slice, for example from an empty trace or a colon right after the
            // backslash, becomes NOTFOUND.
            if (string.IsNullOrEmpty(ExceptionClass))
                ExceptionClass = "NOTFOUND";
            int LastHRESULT = 0;
            
                // The HRESULT is stored as a signed decimal string, so failure codes appear as
                // negative numbers.
                LastHRESULT = Marshal.GetHRForException(HPException);
            
            ModuleClass = ExceptionClass;
            HRESULT = LastHRESULT.ToString();
        }

        /// <summary>
        /// Every handled verbosity level records the same three machine values. Any other level
        /// leaves the static FaultingMachine values as an earlier entry set them.
        /// </summary>
        private void SetMachineValues()
        {
            if (Configuration.StandardLoggingVerbosity == LoggingConfig.ErrorReportingVerbosity.Full)
            {
                MachineInformation MI = new MachineInformation();
                FaultingMachine.DateTimeFormat = SupportAssistantCommon.UILanguage;
                FaultingMachine.TotalRam = MI.GetTotalMachineRam();
                FaultingMachine.RamUtilization = MI.MachineRamUtilization();

            }
            else if (Configuration.StandardLoggingVerbosity == LoggingConfig.ErrorReportingVerbosity.Minimum)
            {
                MachineInformation MI = new MachineInformation();
                FaultingMachine.DateTimeFormat = SupportAssistantCommon.UILanguage;
                FaultingMachine.TotalRam = MI.GetTotalMachineRam();
                FaultingMachine.RamUtilization = MI.MachineRamUtilization();
            }
            else if (Configuration.StandardLoggingVerbosity == LoggingConfig.ErrorReportingVerbosity.Normal)
            {
                MachineInformation MI = new MachineInformation();
                FaultingMachine.DateTimeFormat = SupportAssistantCommon.UILanguage;
                FaultingMachine.TotalRam = MI.GetTotalMachineRam();
                FaultingMachine.RamUtilization = MI.MachineRamUtilization();
            }
        }

        /// <summary>
        /// Fills FaultingModule from the entry assembly and builds ErrorID. ParseExceptionData must
        /// have run first.
        /// </summary>
        private void SetModuleValues()
        {
            Assembly CurrentAssembly = Assembly.GetEntryAssembly();
            if (CurrentAssembly != null)
            {
                FaultingModule.ApplicationName = CurrentAssembly.ManifestModule.Name;
                FaultingModule.ApplicationPath = CurrentAssembly.Location;
                try
                {
                    string version = AssemblyVersion(CurrentAssembly.GetName().Version);
                    Regex reg = new Regex("[0-9][0-9]\\.[0-9][0-9]\\.[0-9][0-9]\\.[0-9][0-9]");
                    if (reg.IsMatch(version) && version.Length <= 11)
                        FaultingModule.ApplicationVersion = version;
                    else
                        FaultingModule.ApplicationVersion = "0.0.0.0";
                }
                catch
                {
                    FaultingModule.ApplicationVersion = "0.0.0.0";
                }
            }
            else
            {
                // This branch does not assign ApplicationVersion, so the previous static value
                // stays.
                FaultingModule.ApplicationName = "NOTFOUND";
                FaultingModule.ApplicationPath = "NOTFOUND";

            }
            // Plain concatenation with no separators. For example, "-2146233088" + "App.exe" +
            // "Foo.cs" gives "-2146233088App.exeFoo.cs".
            ErrorID = HRESULT + FaultingModule.ApplicationName + ModuleClass;

            // The three handled levels copy the same fields. For any other level these static
            // values keep what an earlier entry stored.
            if (Configuration.StandardLoggingVerbosity == LoggingConfig.ErrorReportingVerbosity.Full)
            {
                FaultingModule.ApplicationClass = ModuleClass;
                FaultingModule.ApplicationStackTrace = HPException.StackTrace;
                FaultingModule.HRESULT = HRESULT;
                FaultingModule.AppErrorMessage = Message;
                if (HPException.TargetSite != null && !string.IsNullOrEmpty(HPException.TargetSite.Name))
                    FaultingModule.ApplicationTargetSite = HPException.TargetSite.ToString();
                else
                    FaultingModule.ApplicationTargetSite = "NOTFOUND";
               
            }
            else if (Configuration.StandardLoggingVerbosity == LoggingConfig.ErrorReportingVerbosity.Minimum)
            {
                FaultingModule.ApplicationClass = ModuleClass;
                FaultingModule.ApplicationStackTrace = HPException.StackTrace;
                FaultingModule.HRESULT = HRESULT;
                FaultingModule.AppErrorMessage = Message;
                if (HPException.TargetSite != null && !string.IsNullOrEmpty(HPException.TargetSite.Name))
                    FaultingModule.ApplicationTargetSite = HPException.TargetSite.ToString();
                else
                    FaultingModule.ApplicationTargetSite = "NOTFOUND";
                               
            }
            else if (Configuration.StandardLoggingVerbosity == LoggingConfig.ErrorReportingVerbosity.Normal)
            {
                FaultingModule.ApplicationClass = ModuleClass;
                FaultingModule.ApplicationStackTrace = HPException.StackTrace;
                FaultingModule.HRESULT = HRESULT;
                FaultingModule.AppErrorMessage = Message;
                if (HPException.TargetSite != null && !string.IsNullOrEmpty(HPException.TargetSite.Name))
                    FaultingModule.ApplicationTargetSite = HPException.TargetSite.ToString();
                else
                    FaultingModule.ApplicationTargetSite = "NOTFOUND";
            }
        }

        /// <summary>
        /// Writes the entry to the MellaDor log, using the application name as the source. ErrorID
        /// is attached as ASCII raw data. Category stays 0 unless a caller sets it.
        /// </summary>
        internal void AddLogEntry()
        {
           
              LogName = "MellaDor";
              Source = FaultingModule.ApplicationName;
              GARRIRAEvent = new EventLog(LogName, ".", Source);
              ASCIIEncoding Encoder = new ASCIIEncoding();
              ByteData = Encoder.GetBytes(ErrorID);

              StringBuilder LogDetailedBuilder = new StringBuilder();
              LogDetailedBuilder.AppendLine("IXVEVO Error ID: " + ErrorID);
              LogDetailedBuilder.AppendLine(Message);
              LogDetailedBuilder.AppendLine("Name: " + FaultingModule.ApplicationName);
              LogDetailedBuilder.AppendLine("Version: " + FaultingModule.ApplicationVersion);
              LogDetailedBuilder.AppendLine("Path: " + FaultingModule.ApplicationPath);
              LogDetailedBuilder.AppendLine("Format: " + FaultingMachine.DateTimeFormat);
              LogDetailedBuilder.AppendLine("RAM: " + FaultingMachine.TotalRam);
              LogDetailedBuilder.AppendLine("Ram Utilization: " + FaultingMachine.RamUtilization);
              LogDetailedBuilder.AppendLine("TargetSite: " + FaultingModule.ApplicationTargetSite);
            // ExceptionType names are parsed case-insensitively onto the EventLogEntryType members
            // of the same name: Error, Warning and Information. If an ExceptionType member has no
            // matching name, Enum.Parse throws.
            EventLogEntryType type1 = (EventLogEntryType)Enum.Parse(typeof(EventLogEntryType), ExceptionType.ToString(),true); 
            GARRIRAEvent.WriteEntry(LogDetailedBuilder.ToString(), type1, EventID, Category, ByteData);
        }

        /// <summary>
        /// Create string value for app version to be sent on report
        /// </summary>
        /// <param name="p">Version</param>
        /// <returns>String</returns>
        private string AssemblyVersion(Version p)
        {
            try
            {
                if (!string.IsNullOrEmpty(p.ToString()))
                {
                    string[] versionParts = p.ToString().Split('.');
                    string version = string.Empty;
                    for (int i = 0; i < versionParts.Length; i++)
                    {
                        if (int.Parse(versionParts[i]) >= 10)
                            version += versionParts[i];
                        else
                            version = version + "0" + versionParts[i];
                        if ((i + 1) != versionParts.Length)
                            version += ".";
                    }
                    return version;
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

    }

    

    /// <summary>
    /// All members are static. The en-US and 4 defaults apply only when an instance is created, and
    /// they then overwrite whatever the last entry stored.
    /// </summary>
    internal class FaultingMachine
    {

        internal FaultingMachine()
        {
            DateTimeFormat = "en-US";
            TotalRam = "4";
        }

        internal static string DateTimeFormat { get; set; }
        internal static string TotalRam { get; set; }
        internal static string RamUtilization { get; set; }

        
    }

    /// <summary>
    /// Process-wide details of the most recent faulting module. Each new EventViewerEntry
    /// overwrites them, and the report path reads them from here.
    /// </summary>
    internal class FaultingModule
    {

        internal static string ApplicationName = null;
        internal static string ApplicationPath = null;
        internal static string ApplicationVersion = null;
        internal static string ApplicationClass = null;
        internal static string ApplicationTargetSite = null;
        internal static string ApplicationStackTrace = null;
        internal static string HRESULT = null;
        internal static string AppErrorMessage = null;

    }

    /// <summary>
    /// Constructing this type logs the exception to the event log straight away. Sending a report
    /// is a separate ReportExceptionData call. Every failure inside these members is swallowed.
    /// </summary>
    public class GARRIRAException
    {
        public enum EventSource
        {
            Resource

        }

        private SeverityLevel severityLevel;
        private EventViewerEntry eventEntry;
        private ExceptionType exceptionType;

        private LoggingConfig configuration = new LoggingConfig();

        public GARRIRAException(SeverityLevel severity, ExceptionType type, Exception ex, String customMessage)
        {
            try
            {

                // Set first, so the flag is true even when building or writing the log entry
                // fails. The flag is static and shared by all instances.
                ExceptionOccurred = true;
                severityLevel = severity;
                exceptionType = type;
                eventEntry = new EventViewerEntry(severity, type, ex, customMessage, configuration);
                eventEntry.AddLogEntry();
            }
            catch
            {
            }
        }

        public GARRIRAException(SeverityLevel sev, ExceptionType type, Exception ex)
        {
            try
            {
                ExceptionOccurred = true;
                severityLevel = sev;
                exceptionType = type;
                eventEntry = new EventViewerEntry(sev, type, ex, configuration);
                eventEntry.AddLogEntry();
             }
            catch
            {
            }
        }

        /// <summary>
        /// Does nothing when error reporting is disabled. If building eventEntry threw in the
        /// constructor, it is null, and the report's message then falls back to
        /// FaultingModule.AppErrorMessage.
        /// </summary>
        public void ReportExceptionData()
        {
            try
            {
                if (configuration.IsErrorReportingEnabled)
                {
                    GARRIRALogReporting objGARRIRAReport = new GARRIRALogReporting();
                    objGARRIRAReport.DoReporting(configuration, eventEntry);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A LaunchPoint below 1 is sent as 0. Zero entries in NavigationPath are left out of the
        /// report.
        /// </summary>
        public void ReportExceptionData(int LaunchPoint, int[] NavigationPath)
        {
            try
            {
                if (configuration.IsErrorReportingEnabled)
                {
                    GARRIRALogReporting objGARRIRAReport = new GARRIRALogReporting();
                    objGARRIRAReport.DoReporting(configuration, eventEntry, LaunchPoint, NavigationPath);
                    
                }
            }
            catch
            {
            }
        }

        public void ReportExceptionData(int LaunchPoint, int[] NavigationPath, DateTime AppStartTime)
        {
            try
            {
                if (configuration.IsErrorReportingEnabled)
                {
                    GARRIRALogReporting objGARRIRAReport = new GARRIRALogReporting();
                    objGARRIRAReport.DoReporting(configuration, eventEntry, LaunchPoint, NavigationPath, AppStartTime);

                }
            }
            catch
            {
            }
        }

       

        public bool IsUIWindowEnabled
        {
            get
            {
                return configuration.IsUIWindowEnabled;
            }
        }

        public bool IsAppRecoveryEnabled
        {
            get
            {
                return configuration.AllowAppRecovery;
            }
        }

        public static bool ExceptionOccurred { get; set; }



        #region Public Enumerations
        /// <summary>
        /// 0-Catastrophic,1-Severe,2-Important,3-LowImpact
        /// </summary>
        public enum SeverityLevel { Catastrophic, Severe, Important, LowImpact };

        /// <summary>
        /// 0-Error,1-Warning, 2-Information
        /// </summary>
        public enum ExceptionType { Error, Warning, Information };

        #endregion
    }
}
