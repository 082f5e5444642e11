using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System;
using IXVEVO.ActiveSupportLibrary.Issues;

namespace IXVEVO.ActiveSupportLibrary.Warranty
{
   /// <summary>
   /// Each call registers its own named IPC channel, calls the service proxy and unregisters the
   /// channel on both success and failure, so the name is free for the next call.
   /// </summary>
   public class HPWarranty : IssueTasks
    {
        /// <summary>
        /// This function saves the warranty data through the support service
        /// </summary>
        /// <param name="strVal"></param>
        /// <param name="strFiles"></param>
        public void saveWarrantyDate(String strVal,String[] strFiles)
        {
            IpcChannel eeChan = getASlChannel("HPAslsaveWarrantyDate");
            try
            {
                // Activator.GetObject only builds a proxy. A missing or stopped service shows up
                // as an exception from the call on the next line.
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.saveWarrantyDate(strVal, strFiles);
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                // Failures are rethrown to the caller here, whereas readMount swallows them and
                // returns "".
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
                throw;
            }
        }//EndsaveWarrantyDate

        /// <summary>
        /// This function saves a warranty status key and value through the support service
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="strValue"></param>
        public void saveWarrantyKey(String strKey, String strValue)
        {
            IpcChannel eeChan = getASlChannel("HPAslSaveWarranty");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                ASlManager.saveWarrantyKey(strKey, strValue);
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
                throw;
            }
        } //EndsaveWarrantyKey

        /// <summary>
        /// This function reads the warranty data from the given mount folder through the support service
        /// Returns an empty string on failure
        /// </summary>
        /// <param name="mountFolder"></param>
        /// <returns></returns>
        public String readMount(String mountFolder)
        {
            IpcChannel eeChan = getASlChannel("HPAslreadMount");
            try
            {
                iActiveSupportLibrary ASlManager = (iActiveSupportLibrary)Activator.GetObject(typeof(iActiveSupportLibrary), "ipc://HPASLService/ActiveSupportLibrary");
                string tmp = ASlManager.readMount(mountFolder);
                ChannelServices.UnregisterChannel(eeChan);
                return tmp;
            }
            catch
            {
                if (eeChan != null)
                    ChannelServices.UnregisterChannel(eeChan);
                return "";
            }
        } //EndreadMount

        /// <summary>
        /// Get a connection for communication with the service
        /// </summary>
        /// <param name="chanName"></param>
        /// <returns></returns>
        private IpcChannel getASlChannel(string chanName)
        {
            try
            {
                // Returns null when registration fails, for example when the name is already
                // registered. Callers still go on to call the service.
                IpcChannel eeChan = new IpcChannel(chanName);
                ChannelServices.RegisterChannel(eeChan, false);
                return eeChan;
            }
            catch { return null; }
        } // igetASlChannel

    }
} 
