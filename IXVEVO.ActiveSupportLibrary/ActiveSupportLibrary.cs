using System;
using System.IO;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Diagnostics;
using System.Management;

namespace IXVEVO.ActiveSupportLibrary
{
/// <summary>
/// 
/// </summary>
    public class ActiveSupportLibrary
    { 
        /// <summary>
        /// Identifies which result set changed in ASLChangeEvent and which log writeCeementFile
        /// builds. Values start at 1, so default(aslApplication) matches no member. In
        /// writeCeementFile that default, like HDDCheck, writes nothing.
        /// </summary>
        public enum aslApplication
        { 
            HealthCheck = 1,
            BatteryCheck = 2,
            HDDCheck = 3
        }

        /// <summary>
        /// HealthStatus of the first battery as last reported through an event. It stays null until
        /// the first battery-results change is seen, so the first non-null status always raises an
        /// event.
        /// </summary>
        private string BatteryCheckStatus;

        /// <summary>
        /// Shared by the status queries and the file-watcher setup.
        /// </summary>
        private csSettings HCSettings = new csSettings();

        /// <summary>
        /// Registers a named IPC channel for one service call and returns it. Returns null when
        /// registration throws, for example when a channel of that name is already registered in
        /// this application domain. Callers unregister it afterward so the same name can be
        /// registered again on the next call.
        /// </summary>
        private IpcChannel getASlChannel(string chanName)
        {
            try
            {
                IpcChannel clientChannel = new IpcChannel(chanName);
                ChannelServices.RegisterChannel(clientChannel, false);
                return clientChannel;
            }
            catch
            {
                return null;
            }
            
        }

        /// <summary>
        /// Checks to se if the HPASLService is running.
        /// </summary>
        /// <returns></returns>
        public bool isASLServiceStarted()
        {
            // Shares its channel name with runHealthCheckScan. While one of them holds the
            // channel, registration here fails and returns null.
            IpcChannel clientChannel=getASlChannel("HPAslClientHCStart");
            try
            {

                bool blASL = false;
                // Activator.GetObject only builds a proxy. The service is first contacted by the
                // call below, so an absent service surfaces there as an exception and this method
                // returns false.
                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");

                blASL = hcObject.isASLServiceRunning();
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                }

                return blASL;
            }
            catch
            {
                // Unregistering is wrapped again so that a failure while cleaning up still yields
                // false rather than an exception.
                try
                {
                    if (clientChannel != null)
                    {
                        ChannelServices.UnregisterChannel(clientChannel);
                    }
                }
                catch { }
                return false;
            }
        }

        /// <summary>
        /// Returns the results of the latest battery check
        /// </summary>
        /// <returns></returns>
        public BCResults[] getBatteryCheckResults()
        {
            // Any failure gives null, not an empty array; fsW_Changed tests for both.
            try
            {
                BCResultsLoader bcResult = new BCResultsLoader();
                BCResults[] BCR = bcResult.loadBCResults();

                return BCR;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Unlike the other getters this has no catch, so loader exceptions reach the caller.
        /// </summary>
        public string getBCTestDate()
        {
            BCResultsLoader bcResult = new BCResultsLoader();
            return bcResult.getTestDate();
        }

        /// <summary>
        /// Runs a new battery check test. The results and status can be obtained after the test finishes.
        /// </summary>
        public void runBatteryCheckTest()
        {
            IpcChannel clientChannel = getASlChannel("HPAslClientBC");
            try
            {

                // Every remote call in this class targets the same service URL; only the local
                // channel name differs per method.
                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                // A limited system scan is requested first when no SystemInfoAA.xml exists and no
                // scan is running. The battery test is requested after it.
                if (isSystemInfoScanNeeded() && !isSystemInfoRunning())
                {
                    hcObject.runSysInformationLimited();
                }
                hcObject.runBCTest();
                // When the channel is null this unregister throws ArgumentNullException. The catch
                // below then skips the unregister because of its null test. The setters below
                // follow the same pattern.
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch
            {
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                }
            }
        }

        /// <summary>
        /// Collects system information about the client computer. To obtain the data use <see cref="IXVEVO.ActiveSupportLibrary.getSystemInformation"/>
        /// </summary>
        public void loadSystemInformation()
        {
            
            IpcChannel clientChannel = getASlChannel("HPAslClientSI");  
            try
            {

                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                hcObject.runSysInformation();
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch (Exception)
            {
                try
                {
                    if (clientChannel != null)
                    {
                        ChannelServices.UnregisterChannel(clientChannel);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Collects system information about the client computer. To obtain the data use <see cref="IXVEVO.ActiveSupportLibrary.getSystemInformation"/>
        /// The following sections are skipped to the speed up the scan: AntiViruses, FireWalls, Restore Points, IEVersion
        /// </summary>
        public void loadSystemInformationLimited()
        {
            // Uses the same channel name as loadSystemInformation. While one of them holds the
            // channel, registration in the other fails and returns null.
            IpcChannel clientChannel = getASlChannel("HPAslClientSI");
            try
            {

                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                hcObject.runSysInformationLimited();
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch (Exception)
            {
                try
                {
                    if (clientChannel != null)
                    {
                        ChannelServices.UnregisterChannel(clientChannel);
                    }
                }
                catch { }
            }

        }

        /// <summary>
        /// Obtains the system information obtained via the <see cref="IXVEVO.ActiveSupportLibrary.loadSystemInformation"/> or <see cref="IXVEVO.ActiveSupportLibrary.loadSystemInformationLimited"/>
        /// </summary>
        /// <returns>The latest scan results</returns>
        public HPSystemInformation getSystemInformation()
        { 
            // Only constructs the object; no scan is started here. Run loadSystemInformation or
            // loadSystemInformationLimited first.
            HPSystemInformation HPSI = new HPSystemInformation();
            return HPSI;
        }

        /// <summary>
        /// Checks if a new system scan is needed, that is when no scan results exist yet.
        /// </summary>
        /// <returns></returns>
        public bool isSystemInfoScanNeeded()
        {
            try
            {
                csSettings HCSettings = new csSettings();
                // Plain concatenation, so getSystemInfoPath must end with a path separator. Any
                // exception counts as a scan being needed.
                if (File.Exists(HCSettings.getSystemInfoPath() + "SystemInfoAA.xml"))
                {
                    return false;
                }
                return true;


            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Checks if a new system scan is currently running
        /// </summary>
        /// <returns></returns>
        public bool isSystemInfoRunning()
        {
            return HCSettings.isSysInfoRunning();
        }
        /// <summary>
        /// Returns last health check results.
        /// </summary>
        /// <returns>The latest results of the health check</returns>
        public HCResults[] getHealthCheckResults()
        {
            
            try
            {
                // Any failure gives null, not an empty array.
                HCResultsLoader HCResult = new HCResultsLoader();
                HCResults[] FinalResults = HCResult.loadHCResults();
                return FinalResults;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs a new health check scan. To get the final results the <see
        /// cref="IXVEVO.ActiveSupportLibrary.getHealthCheckResults"/> should be called after the scan is finished.
        /// The status bar can be checked using <see cref="IXVEVO.ActiveSupportLibrary.getStatus"/>
        /// </summary>
        public void runHealthCheckScan(string Language)
        {
            
            // Same channel name as isASLServiceStarted. All failures below are swallowed, so the
            // caller gets no signal. isHCRunning and getHCStatus are the way to observe the
            // outcome.
            IpcChannel clientChannel = getASlChannel("HPAslClientHCStart");  
            try
            {
                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                csSettings hcSettings = new csSettings();
                // Loading the first-boot settings is best effort; a failure here does not stop the
                // scan.
                try
                {
                    hcSettings.loadFirstBootSettings();
                }
                catch{}

                // Same pre-step as runBatteryCheckTest: a limited system scan is requested when no
                // SystemInfoAA.xml exists and none is running.
                if (isSystemInfoScanNeeded() && !isSystemInfoRunning())
                {
                    hcObject.runSysInformationLimited();
                }
                
                bool blprecheck = hcSettings.isHCAutoDownload();
                // The local pre-scan runs only when automatic download is off and neither HPHC nor
                // HPHC_Scheduler is running, so no second instance starts alongside them.
                // GetProcessesByName takes the name without ".exe".
                if (blprecheck == false)
                {
                    Process[] ps = Process.GetProcessesByName("HPHC");
                    Process[] psscheduler = Process.GetProcessesByName("HPHC_Scheduler");

                    if (ps.Length < 1 && psscheduler.Length < 1)
                    {

                        Process hc = new Process();
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.WorkingDirectory = hcSettings.getAppPath();
                        startInfo.FileName = Path.Combine(hcSettings.getAppPath(), "HPHC.exe");
                        startInfo.Arguments = "/PreScan";
                        hc.StartInfo = startInfo;
                        

                        hc.Start();
                        // Waits at most 30 500 ms (30.5 s). On timeout the pre-scan process keeps
                        // running and the scan request below is sent anyway.
                        hc.WaitForExit(30500);
                    }
                }

                // Language is passed to the service unchanged.
                hcObject.runHCScan(Language);
                
               

                ChannelServices.UnregisterChannel(clientChannel);

            }
            catch
            {
                try
                {
                    if (clientChannel != null)
                    {
                        ChannelServices.UnregisterChannel(clientChannel);
                    }
                }
                catch { }
            }

        }
        /// <summary>
        /// Stops the health check scan
        /// </summary>
        public void stopHCScan()
        {
            IpcChannel clientChannel = getASlChannel("HPAslClientHCStop");
            try
            {
                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                hcObject.stopHCScan();
            }
            catch { }
            // The unregister sits outside the try, so it runs whether or not the stop call failed.
            // An exception it throws is not caught here.
            if (clientChannel != null)
            {
                ChannelServices.UnregisterChannel(clientChannel);
            }
        }

        /// <summary>
        /// Sets the frequency for the automatic reminders
        /// </summary>
        /// <param name="strFrequency"></param>
        public void setHCFrequency(string strFrequency)
        {
            IpcChannel clientChannel = getASlChannel("HPAslClientHCFreq");  
            try
            {

                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                // The string is forwarded without any check here.
                hcObject.setHCFrequency(strFrequency);
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch
            {
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                }
            }
        }

        /// <summary>
        /// Sets the time for the automatic reminders
        /// </summary>
        /// <param name="strTime"></param>
        public void setHCTime(string strTime)
        {
            IpcChannel clientChannel = getASlChannel("HPAslClientHCTime");
            try
            {

                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                hcObject.setHCTime(strTime);
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch
            {
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                }
            }
        }
        /// <summary>
        /// Sets the schedule for the automatic reminders.
        /// </summary>
        /// <param name="strUserName">The user account name</param>
        /// <param name="isFirstBoot">True if the schedule is set from the IXVEVO Welcome application</param>
        public void setHCSchedule(string strUserName, bool isFirstBoot)
        {
            IpcChannel clientChannel = getASlChannel("HPAslClientHCSched");
            try
            {

                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                hcObject.setHCSchedule(strUserName, isFirstBoot);
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch
            {
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                }
            }
        }

        /// <summary>
        /// Forwards isAuto to the service; like the other setters, failures are swallowed.
        /// </summary>
        public void setHCAuto(bool isAuto)
        {
            IpcChannel clientChannel = getASlChannel("HPAslClientHCAuto");
            try
            {

                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");

                hcObject.setHCAuto(isAuto);        
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch
            {
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                }
            }
        }
        /// <summary>
        /// Forwards bSend to the service; failures are swallowed.
        /// </summary>
        public void setHCSendData(bool bSend)
        {
            IpcChannel clientChannel = getASlChannel("HPAslClientHCSend");
            try
            {

                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                hcObject.setHCSendData(bSend);
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch
            {
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                }
            }
        }
        /// <summary>
        /// Enable/Disables the autodownload feature
        /// </summary>
        /// <param name="isAuto"></param>
        public void setHCAutoDownlaod(bool isAuto)
        {
            IpcChannel clientChannel = getASlChannel("HPAslClientHCDownload");
            try
            {

                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                hcObject.setHCAutoDownload(isAuto);
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch
            {
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                }
            }
        }
        /// <summary>
        /// Enables/Disables the onetime autodownload feature
        /// </summary>
        /// <param name="isOnce"></param>
        public void setHCOneTimeDownlaod(bool isOnce)
        {
            

            IpcChannel clientChannel = getASlChannel("HPAslClientHCOnceDownload");
            try
            {

                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                hcObject.setHCOneTimeDownload(isOnce);
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch
            {
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                }
            }
        }
        /// <summary>
        /// Returns the scan date of the latest health check scan.
        /// </summary>
        /// <returns>Date time string</returns>
        public string getHCScanDate()
        {
            try
            {
                return HCSettings.getScanDate();
            }
            catch
            {
                // Empty string, not null, means no date could be read.
                return "";
            }
        }

        /// <summary>
        /// Returns the status of the last health check scan.
        /// The float value represents the highest severity level from all issues
        ///>=9 Critical
        ///>=6 Error
        ///>=4 Warning
        /// else Good 
        ///</summary>
        /// <returns>The latest status</returns>
        public string getHCStatus()
        {
            try
            {
                HCResultsLoader HCResult = new HCResultsLoader();
                return HCResult.getHealthStatus();
            }
            catch
            {
                // Any failure gives "Invalid", which lies outside the severity names listed above.
                return "Invalid";
            }
        }

        public bool isHCRunning()
        {
            return HCSettings.isHealthCheckRunning();
        }

        public void saveIgnoredIssue(string strGuid, string strDate)
        {

            IpcChannel clientChannel = getASlChannel("HPAslClientHCIgnoreS");
            try
            {

                // The request is sent only when strDate passes IsDate. Otherwise nothing is saved
                // and no error is reported. strGuid is not checked.
                if (HCSettings.IsDate(strDate))
                {
                    iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                        typeof(iActiveSupportLibrary),
                                                        "ipc://HPASLService/ActiveSupportLibrary");
                    hcObject.saveIgnIssue(strGuid, strDate);
                }
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch
            {
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                }
            }
        }

        public void removeIgnoredIssue(string strGuid)
        {
            IpcChannel clientChannel = getASlChannel("HPAslClientHCIgnoreR");
            try
            {
                iActiveSupportLibrary hcObject = (iActiveSupportLibrary)Activator.GetObject(
                                                    typeof(iActiveSupportLibrary),
                                                    "ipc://HPASLService/ActiveSupportLibrary");
                hcObject.removeIgnIssue(strGuid);
                ChannelServices.UnregisterChannel(clientChannel);
            }
            catch
            {
                if (clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(clientChannel);
                }
            }
        }

        /// <summary>
        /// Creata a source launch log, for the Ceement web reporting tool.
        /// This method should be used when "runHealthCheckScan" is called, and creates a
        /// log file with similar content, but with source information set from the IXVEVO Diagnostics UI
        /// </summary>
        /// <param name="dtStart"></param>
        /// <param name="bViewOnly"></param>
        /// <param name="strSource"></param>
        /// <param name="app"></param>
        public void createSendCeementLog(DateTime dtStart, bool bViewOnly, string strSource, aslApplication app)
        {
            // Runs on the caller's thread, including the unbounded wait for the sender's probe
            // process. All exceptions are swallowed inside writeCeementFile.
            Ceement csCeement = new Ceement();
            csCeement.writeCeementFile(dtStart, bViewOnly, strSource, app);
        }

        #region events

        public event ASLApplication_StatusChange ASLChangeEvent;

        /// <summary>
        /// For file-watcher changes, handlers run on a thread-pool thread, not on the thread that
        /// created this instance.
        /// </summary>
        protected virtual void OnASLChangeEvent(AslEventArgs e)
        {
            if (ASLChangeEvent != null)
            {
                ASLChangeEvent(this, e);
            }
        }

        /// <summary>
        /// Creates no watcher, so this instance never raises ASLChangeEvent.
        /// </summary>
        public ActiveSupportLibrary()
        {
        }

        /// <summary>
        /// Contructs a new ASL instance. Set Support Events to true to receive events.
        /// The ASLChangeEvent will be raised when new data is available.
        /// </summary>
        /// <param name="SupportEvents">True to enable events</param>
        public ActiveSupportLibrary(bool SupportEvents)
        {
            // Watches only *.xml files directly in the log folder, for writes and creation-time
            // changes. Only Changed is handled. fsW_Changed maps the file names to applications.
            if (SupportEvents)
            { 
                fsW = new FileSystemWatcher();
                fsW.Filter = "*.xml";
                fsW.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.CreationTime;
                fsW.Path = HCSettings.getLogPath();
                fsW.EnableRaisingEvents = true;
                fsW.Changed += new FileSystemEventHandler(fsW_Changed);
            }
        }

        // kept for the life of the library, so the events go on
        FileSystemWatcher fsW;
        /// <summary>
        /// Time the last health-check event was raised. It starts at DateTime.MinValue, so the
        /// first change always fires.
        /// </summary>
        DateTime dtHCLastChange;
        DateTime dtBCLastChange;

        /// <summary>
        /// File names are compared case-sensitively. Names not listed below are ignored.
        /// </summary>
        private void fsW_Changed(object sender, FileSystemEventArgs e)
        {
            if ((e.Name == "HealthCheckAC.xml") || (e.Name == "HC_Persistance.xml"))
            {
                bool bInvokeChange = true;
                // Health-check changes within 1 s of the last raised event are dropped. Example:
                // changes at 10:00:00.2 and 10:00:00.9 raise once, and one at 10:00:01.3 raises
                // again. The timestamp moves only when an event is raised.
                if (dtHCLastChange.AddSeconds(1) > DateTime.Now)
                {
                    bInvokeChange = false;
                }
                if (bInvokeChange)
                {
                    OnASLChangeEvent(new AslEventArgs(aslApplication.HealthCheck));
                    dtHCLastChange = DateTime.Now;
                }
                   
            }
            else if (e.Name == "HealthCheckBC.xml")
            {
                string strHealthStatus = "";
                // A battery event is raised only when the first battery's HealthStatus differs
                // from the last one reported. Null or empty results raise nothing and keep the old
                // status.
                BCResults[] batteries = getBatteryCheckResults();
                if ((batteries != null)&&( batteries.Length>0))
                {
                    strHealthStatus = batteries[0].HealthStatus;
                    if (BatteryCheckStatus != strHealthStatus)
                    {
                        OnASLChangeEvent(new AslEventArgs(aslApplication.BatteryCheck));
                        BatteryCheckStatus = strHealthStatus;
                    } 
                }
            }
            else if (e.Name == "HealthCheckHD.xml")
            {
                // Hard-drive changes are neither filtered nor debounced.
                OnASLChangeEvent(new AslEventArgs(aslApplication.HDDCheck));
            }
        }
        #endregion events
    }
}
