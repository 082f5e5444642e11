using System;
using System.Management;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Net.NetworkInformation;
using IXVEVO.SupportFramework.Common.AppProperties;

namespace IXVEVO.SupportFramework.GARRIRAReporting.AppExceptionReporting
{
    /// <summary>
    /// Sends one exception report. Each report uses a new instance, so the launch point, navigation
    /// path and start time start from their defaults every time.
    /// </summary>
    internal class GARRIRALogReporting
    {
        private bool IsStackTrace { get; set; }
        private LoggingConfig Configuration;
        private EventViewerEntry EventEntry;
        string DataSending;
        private Reporting reporting = new Reporting();
        private string AppLaunchPoint = "0";
        private List<String> NavigationPathList = new List<string>();
        private bool IsNavitationPathAvailable;
        private DateTime AppStartTime = DateTime.MinValue;

        internal void DoReporting(LoggingConfig configuration, EventViewerEntry ev)
        {
            Configuration = configuration;
            EventEntry = ev;
            SendReport();
        }

        /// <summary>
        /// Bad input is absorbed. A null NavigationPath throws inside the try and is ignored, and
        /// the report is still sent because the fields are assigned after the try.
        /// </summary>
        internal void DoReporting(LoggingConfig configuration, EventViewerEntry ev, int LaunchPoint, int[] NavigationPath)
        {
            try
            {
                if (LaunchPoint >= 1)
                {
                    AppLaunchPoint = LaunchPoint.ToString(); 
                }

                if (NavigationPath.Length != 0)
                {
                    IsNavitationPathAvailable = true;
                    foreach (Int32 nPath in NavigationPath)
                    {
                        NavigationPathList.Add(nPath.ToString());
                    }
                }
            }
            catch
            { 
            }
            Configuration = configuration;
            EventEntry = ev;
            SendReport();
        }

        internal void DoReporting(LoggingConfig configuration, EventViewerEntry ev, int LaunchPoint, int[] NavigationPath, DateTime appstarttime)
        {
            try
            {
                if (LaunchPoint >= 1)
                {
                    AppLaunchPoint = LaunchPoint.ToString();
                }

                if (NavigationPath.Length != 0)
                {
                    IsNavitationPathAvailable = true;
                    foreach (Int32 nPath in NavigationPath)
                    {
                        NavigationPathList.Add(nPath.ToString());
                    }
                }

                // MinValue means no start time is known, and the elapsed-time field is then sent
                // as 00.00.00.00.
                if (appstarttime != DateTime.MinValue)
                {
                    AppStartTime = System.Convert.ToDateTime(appstarttime, new System.Globalization.CultureInfo("en-US"));
                }
            }
            catch
            {
            }
            Configuration = configuration;
            EventEntry = ev;
            SendReport();
        }


        /// <summary>
        /// A report goes out only when three things hold: the log searcher asks for it for this
        /// HRESULT and application, getCIP() returns 1, and reporting is enabled. Stack chunks are
        /// added only when ReportMetaErrorStack agrees.
        /// </summary>
        private void SendReport()
        {
            try
            {
                LogSearcher hplog = new LogSearcher();
                if (hplog != null)
                {
                    //reporting errors.....
                    if (hplog.IsErrorReportNeeded(FaultingModule.HRESULT, FaultingModule.ApplicationName))
                    {
                        // Reset before the check, so an earlier decision does not carry over.
                        IsStackTrace = false;
                        if (reporting.getCIP() == 1 && Configuration.IsErrorReportingEnabled)
                        {
                            if (hplog.ReportMetaErrorStack(FaultingModule.HRESULT, FaultingModule.ApplicationName + "." + FaultingModule.ApplicationClass))
                            {
                                IsStackTrace = true;
                            }
                            ParseDataSending();
                            AddApplicationData();
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Uses the entry's message first, then the stored module message, otherwise an empty
        /// string. The three handled levels send the same text; any other level leaves DataSending
        /// unchanged.
        /// </summary>
        private void ParseDataSending()
        {
            string message = String.Empty;
            //Check the message first
            if (EventEntry != null && !String.IsNullOrEmpty(EventEntry.Message))
            {
                message = EventEntry.Message;
            }
            else if (!String.IsNullOrEmpty(FaultingModule.AppErrorMessage))
            {
                message = FaultingModule.AppErrorMessage;
            }
            switch (Configuration.ErrorReportingVerbosityLevel)
            {
                
                case (LoggingConfig.ErrorReportingVerbosity.Full):
                    DataSending = message;
                    break;
                case (LoggingConfig.ErrorReportingVerbosity.Normal):
                    DataSending = message;
                    break;
                case (LoggingConfig.ErrorReportingVerbosity.Minimum):
                    DataSending = message;
                    break;
            }
        }

        /// <summary>
        /// Builds and sends the payload. Returns 0 when sendReport reports success and 1 otherwise.
        /// Type "a" indices 0 to 5 are fixed slots: name.class, version, the constant 3, launch
        /// point, elapsed time and HRESULT.
        /// </summary>
        private int AddApplicationData()
        {

            try
            {
                ApplicationData objAppData = new ApplicationData();
                _Property prop;
                prop.Value = (FaultingModule.ApplicationName + "." + FaultingModule.ApplicationClass);
                prop.Index = 0;
                prop.Type = "a";
                objAppData.addProperty(prop);

                _Property prop1;
                if (!(String.IsNullOrEmpty(FaultingModule.ApplicationVersion)))
                {
                    prop1.Value = (FaultingModule.ApplicationVersion);
                }
                else
                {
                    prop1.Value = "0.0.0.0";
                }
                prop1.Index = 1;
                prop1.Type = "a";
                objAppData.addProperty(prop1);

                _Property prop2;
                prop2.Value = "3";
                prop2.Index = 2;
                prop2.Type = "a";
                objAppData.addProperty(prop2);

                _Property prop3;
                prop3.Value = AppLaunchPoint;
                prop3.Index = 3;
                prop3.Type = "a";
                objAppData.addProperty(prop3);


                _Property prop4;
                if (AppStartTime == DateTime.MinValue)
                {
                    prop4.Value = "00.00.00.00";
                    prop4.Index = 4;
                    prop4.Type = "a";
                }
                else
                {
                    System.Globalization.CultureInfo customCulture = new System.Globalization.CultureInfo("en-US");

                    // Elapsed time since start, formatted as DD.HH.MM.SS with two-digit fields.
                    // For example, 1 day 2 h 3 min 4 s gives 01.02.03.04. Days above 99 take more
                    // digits.
                    TimeSpan len = System.Convert.ToDateTime(DateTime.Now, customCulture) - AppStartTime;
                    prop4.Value = (String.Format("{0}", len.Days <= 9 ? "0" + len.Days : len.Days.ToString())) + "." +
                                  (String.Format("{0}", len.Hours <= 9 ? "0" + len.Hours : len.Hours.ToString())) + "." +
                                  (String.Format("{0}", len.Minutes <= 9 ? "0" + len.Minutes : len.Minutes.ToString())) + "." +
                                  (String.Format("{0}", len.Seconds <= 9 ? "0" + len.Seconds : len.Seconds.ToString()));
                    prop4.Index = 4;
                    prop4.Type = "a";
                }
                objAppData.addProperty(prop4);

                _Property prop5;
                prop5.Value = FaultingModule.HRESULT;
                prop5.Index = 5;
                prop5.Type = "a";
                objAppData.addProperty(prop5);

                if (IsNavitationPathAvailable)
                {

                    // Indices count only the entries that are kept, so the path [5, 0, 7] becomes
                    // b0 = 5 and b1 = 7.
                    int cnt = 0;
                    foreach (string np in NavigationPathList)
                    {
                        if (np != "0")
                        {
                            _Property navPathprop;
                            navPathprop.Value = np;
                            navPathprop.Index = cnt;
                            navPathprop.Type = "b";
                            objAppData.addProperty(navPathprop);
                            cnt++;
                        }
                    }
                }
                _Property prop6;
                prop6.Value = FaultingMachine.TotalRam;
                prop6.Index = 0;
                prop6.Type = "d";
                objAppData.addProperty(prop6);

                _Property prop7;
                prop7.Value = FaultingMachine.RamUtilization;
                prop7.Index = 1;
                prop7.Type = "d";
                objAppData.addProperty(prop7);

                _Property prop8;
                prop8.Value = "UNKNOWN";

                try
                {
                    if (!string.IsNullOrEmpty(FaultingModule.ApplicationTargetSite))
                    {
                        // Only the last 12 characters are sent, with commas changed to %. For
                        // example, "Void Run(Int32, String)" becomes "t32% String)". This shortens
                        // the shared static value itself.
                        if (FaultingModule.ApplicationTargetSite.Length > 12)
                        {
                            FaultingModule.ApplicationTargetSite = FaultingModule.ApplicationTargetSite.Substring(FaultingModule.ApplicationTargetSite.Length - 12);
                        }

                        prop8.Value = parseTargetSite((FaultingModule.ApplicationTargetSite).Replace(',', '%'));
                    }
                    else
                    {
                        prop8.Value = "UNKNOWN";
                    }
                }
                catch
                {
                    prop8.Value = "UNKNOWN";
                }
                prop8.Index = 0;
                prop8.Type = "e";
                objAppData.addProperty(prop8);

                if (IsStackTrace)
                {

                    List<string> stacktraceList = ParseStackTraceForReport();
                    if (stacktraceList.Count > 0)
                    {
                        // At most 10 chunks of 256 characters are sent, which is the first 2560
                        // characters of the trace. Commas become %.
                        for (int i = 0; i < stacktraceList.Count; i++)
                        {
                            if (i < 10)
                            {
                                _Property prop13;
                                prop13.Value = (stacktraceList[i]).Replace(",", "%");
                                prop13.Index = i;
                                prop13.Type = "z";
                                objAppData.addProperty(prop13);
                            }
                        }
                    }
                }
                if (reporting.sendReport(objAppData, 0) == 0)
                {
                    // The local event log is written only after a successful send.
                    WriteToEventLog();
                    return 0;
                }
                else
                {
                    string sendError = reporting.getSendError();
                    return 1;
                }

            }
            catch (Exception)
            {
                return 1;
            }

        }

        private void WriteToEventLog()
        {
            XmlFileReader fileReader = new XmlFileReader();
            fileReader.LogAppError();
        }


        private List<string> ParseStackTraceForReport()
        {
            try
            {
                // A trace of exactly 256 characters stays one chunk. A null trace throws and
                // yields an empty list, so no stack properties are added.
                if (FaultingModule.ApplicationStackTrace.Length > 256)
                {
                    return new List<string>(Split(FaultingModule.ApplicationStackTrace, 256));
                }
                else
                {
                    return new List<string> { FaultingModule.ApplicationStackTrace };
                }
            }
            catch
            {
                return new List<string>();
            }

        }

        private IEnumerable<String> Split(string str, int chunkSize)
        {
            // The chunk count is the ceiling of length / chunkSize. For example, 600 characters
            // give chunks of 256, 256 and 88.
            return Enumerable.Range(0, (str.Length + chunkSize - 1) / chunkSize)
                .Select(i => str.Substring(i * chunkSize, Math.Min(chunkSize, str.Length - i * chunkSize)));
        }

        /// <summary>
        /// Returns at most the first 12 characters.
        /// </summary>
        private string parseTargetSite(string targetsite)
        {
            if (targetsite.Length < 13)
            {
                return (targetsite);
            }
            else
            {
                return (targetsite.Substring(0, 12));
            }
        }
    }
}
