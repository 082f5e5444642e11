using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System;

namespace IXVEVO.ActiveSupportLibrary.Scheduler
{
    /// <summary>
    /// Client-side wrapper for the scheduling service. Each public method registers its own IPC
    /// channel, makes one remote call and then unregisters the channel. Every error is swallowed,
    /// so void methods give the caller no sign of failure, and query methods fall back to a default
    /// value.
    /// </summary>
    public class Scheduler
    {
        /// <summary>
        /// Get a connection for communication with the service
        /// </summary>
        /// <param name="chanName"></param>
        /// <returns></returns>
        private IpcChannel getASlChannel(string chanName)
        {
            // Any failure returns null instead of throwing, including registering a name that is
            // already registered. Callers still attempt the remote call with a null channel and
            // only unregister when it is non-null.
            try
            {
                IpcChannel eeChan = new IpcChannel(chanName);
                // The second argument turns channel security off for this registration.
                ChannelServices.RegisterChannel(eeChan, false);
                return eeChan;
            }
            catch { return null; }
        } // EndgetASlChannel

        /// <summary>
        /// Setup future scanning timings 
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="strName"></param>
        /// <param name="strDescription"></param>
        public void setAnalysisScheduledTask(string userName, string strName, string strDescription)
        {
            // Each method uses a different channel name, so calls from different methods do not
            // clash on registration. Two overlapping calls to the same method would clash, and the
            // later one would get a null channel.
            IpcChannel eeChan = getASlChannel("GARRIRASchedulersetAnalysisScheduledTask");
            try
            {
                // GetObject only builds a proxy for the URL. An unreachable service shows up as an
                // exception on the next line, which the catch below absorbs.
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.setAnalysisScheduledTask(userName, strName, strDescription);
                // Unregistering here frees the channel name so the next call to this method can
                // register it again. Without this, every later registration under the same name
                // would fail.
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                // The null check covers the case where registration failed in getASlChannel and
                // nothing was registered.
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EndsetAnalysisScheduledTask

        /// <summary>
        /// Check if a scheduled task is running
        /// Returns True if running otherwise return False
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public Boolean isTaskRunning(string strName)
        {
            // This method's channel name does not follow the prefix pattern the other methods use.
            // It is still unique within this class.
            IpcChannel eeChan = getASlChannel("HPSFisTaskRunning");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                // The result is copied to a local so the channel can be released before returning.
                Boolean tmp = ASlManager.isTaskRunning(strName);
                ChannelServices.UnregisterChannel(eeChan);
                return tmp;
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
            // Reached only after a failure. The caller cannot tell "not running" apart from
            // "service unreachable".
            return false;
        } // EndisTaskRunning

        /// <summary>
        /// Start a task that is already created in the scheduler task list
        /// </summary>
        /// <param name="strName"></param>
        public void startTask(string strName)
        {
            IpcChannel eeChan = getASlChannel("GARRIRASchedulerstartTask");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.startTask(strName);
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EndstartTask

        /// <summary>
        /// Delete a task from the scheduler
        /// </summary>
        /// <param name="strName"></param>
        public void deleteTask(string strName)
        {
            IpcChannel eeChan = getASlChannel("GARRIRASchedulerdeleteTask");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.deleteTask(strName);
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EnddeleteTask

        /// <summary>
        /// Check to see if a scheduled task already exists
        /// Returns True if found otherwise return False
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public Boolean doesTaskExist(string strName)
        {
            IpcChannel eeChan = getASlChannel("GARRIRASchedulerdoesTaskExist");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                Boolean Tmp = ASlManager.doesTaskExist(strName);
                ChannelServices.UnregisterChannel(eeChan);
                return Tmp;
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
            // Reached only after a failure, so a false here can also mean the service could not be
            // asked.
            return false;
        } // EnddoesTaskExist

        /// <summary>
        /// Create a task in the Task Manager for the HPASL to perform a Tune-Up scan and fix
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="strName"></param>
        /// <param name="strDescription"></param>
        public void createTuneUpTask(string userName, string strName, string strDescription)
        {
            IpcChannel eeChan = getASlChannel("GARRIRASchedulercreateTuneUpTask");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.createTuneUpTask(userName, strName, strDescription);
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EndcreateTuneUpTask

        /// <summary>
        /// Create the initial scan task to be launched after the first boot 
        /// </summary>
        public void createFirstBootTask()
        {
            IpcChannel eeChan = getASlChannel("GARRIRASchedulercreateFirstBootTask");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.createFirstBootTask();
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EndcreateFirstBootTask

        /// <summary>
        /// Setup future Tune-Up scanning timings
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="strName"></param>
        /// <param name="strDescription"></param>
        public void setupTuneUpScheduledTask(string userName, string strName, string strDescription)
        {
            IpcChannel eeChan = getASlChannel("GARRIRASchedulersetupTuneUpScheduledTask");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.setupTuneUpScheduledTask(userName, strName, strDescription);
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EndsetupTuneUpScheduledTask

        /// <summary>
        /// Create a scheduler task that will be launched at user login 
        /// </summary>
        /// <param name="isAdmin"></param>
        /// <param name="strName"></param>
        /// <param name="strDescription"></param>
        /// <param name="sCount"></param>
        /// <param name="isHpu"></param>
        /// <param name="sTimeOut"></param>
        public void createSPInstallTask(Boolean isAdmin, string strName, string strDescription,string sCount,Boolean isHpu,string sTimeOut)
        {
            // sCount and sTimeOut are passed through as strings unchanged. Any parsing or range
            // check happens on the service side, if at all.
            IpcChannel eeChan = getASlChannel("GARRIRASchedulercreateSPInstallTask");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.createSPInstallTask(isAdmin, strName, strDescription, sCount, isHpu, sTimeOut);
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EndcreateSPInstallTask

        /// <summary>
        /// Used to let the scheduler know to launch the UI when the user logs in
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="strDescription"></param>
        /// <param name="IsTuneUP"></param>
        public void createStartUpTask(string strName,string strDescription,Boolean IsTuneUP)
        {
            IpcChannel eeChan = getASlChannel("GARRIRASchedulercreateStartUpTask");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.createStartUpTask(strName, strDescription, IsTuneUP);
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EndcreateStartUpTask

        /// <summary>
        /// Gets the date for the last analysis
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public DateTime getLastRunDate(string strName)
        {
            // Fallback value of ten years after local now. It is returned when the service call
            // fails, so it lies far beyond any plausible real run date, and callers can treat a
            // date that far ahead as "unknown".
            DateTime dtRunDate = DateTime.Now.AddYears(10);
            IpcChannel eeChan = getASlChannel("GARRIRASchedulergetLastRunDate");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                dtRunDate = ASlManager.getLastRunDate(strName);
                ChannelServices.UnregisterChannel(eeChan);
                return dtRunDate;
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
            // Reached only when the call failed. dtRunDate is still the ten-year fallback, because
            // the assignment inside the try never completed.
            return dtRunDate;
        } // EndgetLastRunDate

        /// <summary>
        /// Gets the date for the next analysis
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public DateTime getNextRunDate(string strName)
        {
            // Same ten-years-ahead fallback as getLastRunDate, so a failed lookup looks like a run
            // that is not due for a very long time.
            DateTime dtRunDate = DateTime.Now.AddYears(10);
            IpcChannel eeChan = getASlChannel("GARRIRASchedulergetNextRunDate");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                dtRunDate = ASlManager.getNextRunDate(strName);
                ChannelServices.UnregisterChannel(eeChan);
                return dtRunDate;
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
            // Reached only on failure, and returns the unchanged fallback.
            return dtRunDate;
        } // EndgetNextRunDate
    }
} // EndHP.ActiveSupportLibrary.Scheduler
