using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System;
using System.Xml;
using System.IO;
using System.Text;
using IXVEVO.ActiveSupportLibrary.Scheduler;

namespace IXVEVO.ActiveSupportLibrary.Issues
{
   /// <summary>
   /// Forwards each request to the ActiveSupportLibrary service over IPC remoting, registering a
   /// short-lived channel for every call.
   /// </summary>
   public class IssueTasks : Scheduler.Scheduler
    {
        csSettings HCSettings = new csSettings();

        /// <summary>
        /// Search for any IXVEVO Update packages
        /// </summary>
        /// <param name="isAdmin"></param>
        public void getHPUPackages(Boolean isAdmin)
        {
            IpcChannel eeChan = getASlChannel("HPAslgetHPU");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.getHPUPackages(isAdmin);
                // Unregistering after the call frees the channel name so the next call can
                // register it again.
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                // Failures are swallowed here, so the caller never learns whether the service got
                // the request.
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EndgetHPUPackages

        /// <summary>
        /// Save results from IXVEVO Update packages found
        /// </summary>
        /// <param name="hcRes"></param>
        public void addHPUGetPackagesToLog(HCResults[] hcRes)
        {
            IpcChannel eeChan = getASlChannel("HPAsladdHPUGetPackagesToLog");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.addHPUGetPackagesToLog(hcRes);
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EndaddHPUGetPackagesToLog

        /// <summary>
        /// Build issue entries for IXVEVO Update packages not yet logged and save them
        /// </summary>
        /// <param name="hpuRes"></param>
        public void addHPUPackageResults(HCResults[] hpuRes)
        {
            IpcChannel eeChan = getASlChannel("HPAslSaveHPU");
            try
            {
                int j = 0;
                bool addResult = false;
                XmlDocument htmReturn = null;
                StringBuilder strDisplay = new StringBuilder();

                // Without an existing log file nothing is compared against earlier results, and
                // every package becomes an issue.
                if (File.Exists(HCSettings.getLogPath() + "HealthCheckAC.xml"))
                {
                    htmReturn = new XmlDocument();
                    // With no resolver, loading the log never fetches external DTDs or entities.
                    htmReturn.XmlResolver = null;
                    htmReturn.Load(HCSettings.getLogPath() + "HealthCheckAC.xml");
                    addResult = true;
                }

                // Holds the Guids emitted in this call, filled from index 0 through j; the slots
                // past j stay null.
                String[] strHPUuid = new string[hpuRes.Length];
                for (int i = 0; i < hpuRes.Length; i++)
                {
                    Boolean ignorGUID = false;
                    if (addResult)
                    {
                        // A package already logged as "HPUPDATE" plus its Guid is skipped.
                        XmlNodeList xIssues = htmReturn.DocumentElement.SelectNodes("ISSUE[@GUID='HPUPDATE" + hpuRes[i].Guid + "']");
                        if (xIssues.Count > 0)
                            ignorGUID = true;
                    }

                    // Stops a Guid that appears twice in hpuRes from producing a second ISSUE
                    // entry.
                    foreach (String sGUIDCheck in strHPUuid)
                        if (sGUIDCheck == hpuRes[i].Guid)
                        {
                            ignorGUID = true;
                            break;
                        }

                    if (!ignorGUID)
                    {
                        strDisplay.AppendLine("<ISSUE GUID='HPUPDATE" + hpuRes[i].Guid + "'>");
                        strDisplay.AppendLine("<STATUS>Detected</STATUS>");
                        strDisplay.AppendLine("<QA>True</QA>");
                        strDisplay.AppendLine("<URLRESULT />");
                        strDisplay.AppendLine("<FREEINFO>");
                        // Free text is escaped so characters such as < and & cannot break the
                        // markup; Symptom fills both TITLE and SYMPTOM.
                        strDisplay.AppendLine("<TITLE>" + System.Security.SecurityElement.Escape(hpuRes[i].Symptom) + "</TITLE>");
                        strDisplay.AppendLine("<CATEGORY>" + System.Security.SecurityElement.Escape(hpuRes[i].HealthCheckCategory) + "</CATEGORY>");
                        strDisplay.AppendLine("<PERSISTANT value='' timestamp='' />");
                        strDisplay.AppendLine("<ADVICE>" + System.Security.SecurityElement.Escape(hpuRes[i].AdditionalInfo) + "</ADVICE>");
                        strDisplay.AppendLine("<SYMPTOM>" + System.Security.SecurityElement.Escape(hpuRes[i].Symptom) + "</SYMPTOM>");
                        strDisplay.AppendLine("<SEVERITY>" + System.Security.SecurityElement.Escape(hpuRes[i].Severity) + "</SEVERITY>");
                        strDisplay.AppendLine("</FREEINFO>");
                        strDisplay.AppendLine("</ISSUE>");
                        strHPUuid[j] = hpuRes[i].Guid;
                        j++;
                    }
                }
                htmReturn = null;

                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                // The builder holds ISSUE elements with no root element, and it is still sent when
                // every package was skipped and it is empty.
                ASlManager.saveHPUPackageResults(strDisplay);
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                // Unlike the other forwarding methods, this one rethrows after releasing the
                // channel.
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
                throw;
            }
        } // EndaddHPUPackageResults

        /// <summary>
        /// Save Health Check packages results
        /// </summary>
        /// <param name="strGuid"></param>
        /// <param name="strStart"></param>
        /// <param name="strDuration"></param>
        /// <param name="strReturn"></param>
        /// <param name="strMode"></param>
        /// <param name="strTitle"></param>
        public void addHCSolutionToLog(String strGuid, String strStart, String strDuration, String strReturn, String strMode,String strTitle)
        {
            IpcChannel eeChan = getASlChannel("HPSFaddHCSolutionToLog");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.addHCSolutionToLog(strGuid, strStart, strDuration, strReturn, strMode, strTitle);
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EndaddHCSolutionToLog

        /// <summary>
        /// Save progress of current action
        /// </summary>
        /// <param name="sAction"></param>
        /// <param name="sStep"></param>
        /// <param name="sPercentDownload"></param>
        public void setActionProgress(String sAction,String sStep, String sPercentDownload)
        {
            IpcChannel eeChan = getASlChannel("HPSFsetActionProgress");
            try
            {
                iActiveSupportLibrary   ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.setActionProgress(sAction,sStep,sPercentDownload);
                ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
        } // EndsetActionProgress

        /// <summary>
        /// Get a channel for service communication
        /// </summary>
        /// <param name="chanName"></param>
        /// <returns></returns>
        private IpcChannel getASlChannel(string chanName)
        {
            // Any failure, including a name that is still registered, gives null, and the caller
            // then goes ahead without its own channel.
            try
            {
                // The name is also the IPC port name, so each method passes its own to avoid
                // clashing with another call's channel.
                IpcChannel eeChan = new IpcChannel(chanName);
                ChannelServices.RegisterChannel(eeChan, false);
                return eeChan;
            }
            catch { return null; }
        } // EndgetASlChannel
   }
} //Enamespace IXVEVO.ActiveSupportLibrary.Issues
