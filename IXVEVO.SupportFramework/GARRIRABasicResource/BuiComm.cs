using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Management;
using System.Xml;
using System.IO;
using System.Reflection;
using IXVEVO.SupportFramework.Communicator.ResourceComm;
using IXVEVO.SupportFramework.Communicator.HPSAComm;
using System.ServiceModel;

namespace IXVEVO.SupportFramework.GARRIRABasicResource
{
    /// <summary>
    ///  Use this class to communicate with the UI for IXVEVO-Diags.
    /// </summary>
    /// <remarks>
    ///  This class should be used along the HPSA 2.0 Resource communication settings. This not only allows you
    ///  to launch the HPSA 2.0 Diagnostics Title, but it also provides the ability to communicate with the HPSA 2.0
    ///  Framework. Use this class within the executable file that you are using to call the resource initialization.
    /// </remarks>
    public class buiComm
    {
        #region External Dll Interop
        [DllImport("HPWarrantyIDDll.dll")]
        private static extern void SysDiagsCalculateWarrantyID(out String pWarrantyID, ushort BufferSize, String serialNumber,
                        ushort fc, ushort wsdYear, ushort wsdMonth, ushort wsdDay, ushort tdYear, ushort tdMonth, ushort tdDay, ushort ver);

        #endregion

        #region Communication Definitions

        IResourceCommunicator contract;
        ResourcePublisher publisher;

        uiSettings set;
        #endregion

        #region Information Members
        /// <summary>
        /// Built once when the type initializes. The trailing backslash lets file names be appended
        /// directly.
        /// </summary>
        private static String path = csSettings.getAppPath() + "\\";
        private logWriter lw = new logWriter();
        public ResourceCommunication resCallback = new ResourceCommunication();
        private String warrantyID = "";
        private XmlDocument configDoc = new XmlDocument();

        private static Boolean cancelLockStatus = false;
        #endregion




        /// <summary>
        ///  Use this constructor for the default UI settings.
        /// </summary>
        public buiComm()
        {
            // An instance exists only if the current process's main module passes the signature
            // check, which must return 0. Any other result throws.
            int verifyResult = GARRIRASecurity.verifyHPSignature(Process.GetCurrentProcess().MainModule.FileName);
            if (verifyResult != 0)
                throw new System.Exception();

            // Only the title is set here; every other setting keeps its uiSettings default.
            set = new uiSettings();
            set.Title = "IXVEVO Support Assitant";
            lw.addEntry("Initializing with default values.");
          
       }
        /// <summary>
        ///  Use this constructor to pass UI Settings.
        /// </summary>
        public buiComm(uiSettings settings)
        {
            int verifyResult = GARRIRASecurity.verifyHPSignature(Process.GetCurrentProcess().MainModule.FileName);
            if (verifyResult != 0)
                throw new System.Exception();

            set = settings;
            lw.addEntry("Initializing UI with given settings.");
        }


        /// <summary>
        /// The UI process may not be listening yet, so Subscribe is retried up to 20 times, 1 s
        /// apart (about 20 s), before a TimeoutException. After a failure the channel is closed and
        /// a fresh client registered, because a WCF channel can be faulted after a failed call.
        /// </summary>
        private void initializeCommunication(String resourceName)
        {
            //doing WCF initialization
            publisher = new ResourcePublisher();
            // passing in the callback so the client may receive data through WCF
            InstanceContext instContext = new InstanceContext(resCallback);
            contract = publisher.RegisterGARRIRAClient(resourceName, instContext);
            
            
            int attemptCount = 0;
            Boolean success = false;

            // We sleep here because the UI process takes time to open.  We retry the connection for max seconds - 1 attempt per second.
            // if time becomes an issue, have this called asynchronously and go ahead and launch the app.
            while (attemptCount < 20 && success==false)
            {
                try
                {
                    contract.Subscribe();
                    success = true;
                }
                catch
                {
                    publisher.closeConnection();
                    contract = publisher.RegisterGARRIRAClient(resourceName, instContext);
                    attemptCount++;
                    System.Threading.Thread.Sleep(1000);
                }
            }
            if (!success)
            {
                throw new TimeoutException("The UI did not accept the subscription.");
            }
        }


        /// <summary>
        ///  Cleans up the hpsaComm object.
        /// </summary>
        ~buiComm()
        {
            lw.commit();
        }


        /// <summary>
        ///  This function initializes the IXVEVO-Diags UI [Returns True/Fail on success/fail].
        /// </summary>
        public UIResult startUI()
        {
            // Returns SUCCESS_INITIAL only when the process started and the subscription
            // succeeded. Any exception, including the subscription timeout, is logged and returns
            // UNKNOWN_EXCEPTION.
            try
            {
                lw.addEntry("Enter startUI.");

                // The config file is written before the UI process is launched. Its name embeds
                // the same resource name that is passed to the UI.
                setupXml();

                // set path for the UI

                String exeFile = Assembly.GetCallingAssembly().Location;

                // uiresource info
                ProcessStartInfo pi = new ProcessStartInfo();
                pi.FileName = path + "hpsfbui.exe";
                // Each value is quoted so a path with spaces stays one argument. Example: /run
                // "C:\a b\r.dll" "Res". GetCallingAssembly gives the assembly that called startUI.
                pi.Arguments = ("/run " + addQuotes(exeFile) + " " + addQuotes(set.ResourceName));  // the first set is the calling assembly location, the second is the resource name

                Process UI = new Process();
                UI.StartInfo = pi;

                // Start returns false when no new process was started, and the method then falls
                // through to UNKNOWN_EXCEPTION.
                Boolean success = UI.Start();
                if (success == true)
                {
                    initializeCommunication(set.ResourceName);
                    lw.addEntry("UI successfully initialized.");
                    lw.addEntry("Exit startUI.");
                    return UIResult.SUCCESS_INITIAL;
                }
            }
            catch (Exception e)
            {
                lw.addEntry(e.Message);
            }

            lw.addEntry("Unknown error occurred while attempted to launch the UI.");
            lw.addEntry("Exit startUI.");

            return UIResult.UNKNOWN_EXCEPTION;
        }

        /// <summary>
        ///  IXVEVO RESERVED: This function initializes the IXVEVO-Diags UI to refresh the information.
        /// </summary>
        public UIResult refereshUI()
        {
            try
            {
                // Subscribes again, then resends the current configDoc. The document holds content
                // only after setupXml has run.
                initializeCommunication(set.ResourceName);
                contract.SendFreeInfo(configDoc);
                lw.addEntry("UI successfully initialized.");
                lw.addEntry("Exit startUI.");
                return UIResult.SUCCESS_REFRESH;
            }
            catch (Exception e)
            {
                lw.addEntry(e.Message);
            }

            lw.addEntry("Unknown error occurred while attempted to launch the UI.");
            lw.addEntry("Exit startUI.");

            return UIResult.UNKNOWN_EXCEPTION;
        }

        /// <summary>
        ///  This function communicates with the UI to send the information that diagnostics passed.
        /// </summary>
        public void markTestPass(String message, String message2)
        {
            try
            {
                ResourceCommunicator.ResourceResult result = new ResourceCommunicator.ResourceResult();
                // A pass is ReturnCode 0 with PASS, and a fail is 1 with FAIL. Both messages are
                // joined with the literal marker "LINE2".
                result.ReturnCode = 0;
                result.WarrantyID = "";
                result.ReturnType = ResourceCommunicator.ResourceResult.MessageType.PASS;
                result.ReturnMessage = message + "LINE2" + message2;

                int attemptCount = 0;
                Boolean success = false;

                // We retry the connection for max 5 times if connection is not successful.
                while (attemptCount < 5 && success == false)
                {
                    try
                    {
                        contract.SendResult(result);
                        success = true;
                    }
                    catch
                    {
                        contract = publisher.retryConnection();
                        contract.Subscribe();
                        attemptCount++;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        ///  This function communicates with the UI to send the information that the cancellation has completed.
        /// </summary>
        public void markCancelComplete()
        {
            try
            {

                int attemptCount = 0;
                Boolean success = false;

                while (attemptCount < 5 && success == false)
                {
                    try
                    {
                        contract.StopComplete();
                        success = true;
                    }
                    catch
                    {
                        contract = publisher.retryConnection();
                        contract.Subscribe();
                        attemptCount++;
                    }
                }
            }
            catch { }
        }


        /// <summary>
        ///  This function communicates with the UI to send the information that diagnostics failed.
        /// </summary>
        public void markTestFail(String message, String message2)
        {
            try
            {
                ResourceCommunicator.ResourceResult result = new ResourceCommunicator.ResourceResult();
                result.ReturnCode = 1;
                result.WarrantyID = "";
                result.ReturnType = ResourceCommunicator.ResourceResult.MessageType.FAIL;
                result.ReturnMessage = message + "LINE2" + message2;

                int attemptCount = 0;
                Boolean success = false;

                while (attemptCount < 5 && success == false)
                {
                    try
                    {
                        contract.SendResult(result);
                        success = true;
                    }
                    catch
                    {
                        contract = publisher.retryConnection();
                        contract.Subscribe();
                        attemptCount++;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        ///  This function allows the resource to send the Warranty ID to the UI.
        /// </summary>
        public void sendWarrantyID(String wid)
        {
            // Up to 10 attempts. There is no outer catch, so an exception from reconnecting or
            // subscribing reaches the caller.
            XmlDocument wDoc = setupWarrantyID(wid);
            int attemptCount = 0;
            Boolean success = false;

            while (attemptCount < 10 && success==false)
            {
                try
                {
                    contract.SendFreeInfo(wDoc);
                    success=true;
                }
                catch
                {
                    contract = publisher.retryConnection();
                    contract.Subscribe();
                    attemptCount++;
                }
            }
        }

        private XmlDocument setupWarrantyID(String wid)
        {
            XmlDocument xmlDoc = new XmlDocument();

            // Shape: <warrantyIDDoc><warrantyID>wid</warrantyID></warrantyIDDoc>. The text node
            // escapes markup characters in wid.
            XmlNode declarationNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmlDoc.AppendChild(declarationNode);
            XmlNode warrantyIDDocNode = xmlDoc.CreateElement("warrantyIDDoc");
            xmlDoc.AppendChild(warrantyIDDocNode);
            XmlNode warrantyIDNode = xmlDoc.CreateElement("warrantyID");
            warrantyIDNode.AppendChild(xmlDoc.CreateTextNode(wid));
            warrantyIDDocNode.AppendChild(warrantyIDNode);

            return xmlDoc;
        }

        /// <summary>
        ///  This function allows the resource to change the link information.
        /// </summary>
        public void setLink(int index, String text, String redirect)
        {
            // Updates every link whose index matches. setupXml creates only indices 0 and 1, so
            // other indices change nothing, but the document is still resent.
            XmlNodeList links = configDoc.SelectNodes("/hpbuiTest/link");
            foreach (XmlNode n in links)
            {
                if (Convert.ToInt32(n.SelectSingleNode("index").InnerText) == index)
                {
                    n.SelectSingleNode("linkText").InnerText = text;
                    n.SelectSingleNode("linkRedirect").InnerText = redirect;
                }
            }
            int attemptCount = 0;
            Boolean success = false;

            while (attemptCount < 10 && success == false)
            {
                try
                {
                    contract.SendFreeInfo(configDoc);
                    success = true;
                }
                catch
                {
                    contract = publisher.retryConnection();
                    contract.Subscribe();
                    attemptCount++;
                }
            }

        }
        /// <summary>
        /// The same as the string overload, except that the redirect is the enum member's name.
        /// </summary>
        public void setLink(int index, String text, HPSACommunicator.NavigatePage navPage)
        {
            XmlNodeList links = configDoc.SelectNodes("/hpbuiTest/link");
            foreach (XmlNode n in links)
            {
                if (Convert.ToInt32(n.SelectSingleNode("index").InnerText) == index)
                {
                    n.SelectSingleNode("linkText").InnerText = text;
                    n.SelectSingleNode("linkRedirect").InnerText = navPage.ToString();
                }
            }

            int attemptCount = 0;
            Boolean success = false;

            while (attemptCount < 10 && success == false)
            {
                try
                {
                    contract.SendFreeInfo(configDoc);
                    success = true;
                }
                catch
                {
                    contract = publisher.retryConnection();
                    contract.Subscribe();
                    attemptCount++;
                }
            }

        }
        /// <summary>
        ///  This function allows the resource to send a progress update to the UI.
        /// </summary>
        public void updateProgress(int percentage)
        {
            try
            {
                int attemptCount = 0;
                Boolean success = false;

                while (attemptCount < 5 && success == false)
                {
                    try
                    {
                        // The percentage is passed on unchecked.
                        contract.SendProgress(percentage);
                        success = true;
                    }
                    catch
                    {
                        contract = publisher.retryConnection();
                        contract.Subscribe();
                        attemptCount++;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        ///  This function allows the resource to send an expected completion time update to the UI.
        /// </summary>
        public void updateTimeRemaining(int secondsRemaining)
        {
            try
            {
                int attemptCount = 0;
                Boolean success = false;

                while (attemptCount < 5 && success == false)
                {
                    try
                    {
                        contract.SendTimeRemaining(secondsRemaining);
                        success = true;
                    }
                    catch
                    {
                        contract = publisher.retryConnection();
                        contract.Subscribe();
                        attemptCount++;
                    }
                }
            }
            catch { }
        }

        #region HELPER FUNCTIONS
        /// <summary>
        /// This function sets up the configuration XML file for IXVEVO-Diags.
        /// </summary>
        private void setupXml()
        {
            try
            {
                lw.addEntry("Enter setupXml.");
                // Saving the xml with the modified information.
                lw.addEntry("Saving XML.");

                // Files go under %temp%\HPSADiags\. CreateDirectory does nothing when the folder
                // already exists.
                String tempPath = Environment.GetEnvironmentVariable("temp");
                String resourceFolder = tempPath + "\\HPSADiags\\";
                System.IO.Directory.CreateDirectory(resourceFolder);

                // built anew on every start
                configDoc.RemoveAll();
                // The RemoveAll above keeps a repeated start from adding a second root element,
                // which XmlDocument rejects.
                XmlNode declarationNode = configDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                configDoc.AppendChild(declarationNode);
                XmlNode hpbuiTestNode = configDoc.CreateElement("hpbuiTest");
                configDoc.AppendChild(hpbuiTestNode);

                XmlNode refreshVisibleNode = configDoc.CreateElement("refreshVisible");
                // Boolean ToString gives "True" or "False".
                refreshVisibleNode.AppendChild(configDoc.CreateTextNode(set.RefreshVisible.ToString()));
                hpbuiTestNode.AppendChild(refreshVisibleNode);

                XmlNode helpVisibleNode = configDoc.CreateElement("helpVisible");
                helpVisibleNode.AppendChild(configDoc.CreateTextNode(set.HelpVisible.ToString()));
                hpbuiTestNode.AppendChild(helpVisibleNode);

                XmlNode feedbackVisibleNode = configDoc.CreateElement("feedbackVisible");
                feedbackVisibleNode.AppendChild(configDoc.CreateTextNode(set.FeedbackVisible.ToString()));
                hpbuiTestNode.AppendChild(feedbackVisibleNode);

                XmlNode titleNode = configDoc.CreateElement("title");
                titleNode.AppendChild(configDoc.CreateTextNode(set.Title));
                hpbuiTestNode.AppendChild(titleNode);

                // Exactly two link slots, indices 0 and 1, each with empty text and redirect;
                // setLink can only fill these.
                for (int i = 0; i < 2; i++)
                {
                    XmlNode linkNode = configDoc.CreateElement("link");
                    XmlNode indexNode = configDoc.CreateElement("index");
                    indexNode.AppendChild(configDoc.CreateTextNode(i.ToString()));
                    linkNode.AppendChild(indexNode);
                    XmlNode linkTextNode = configDoc.CreateElement("linkText");
                    linkTextNode.AppendChild(configDoc.CreateTextNode(""));
                    linkNode.AppendChild(linkTextNode);
                    XmlNode linkRedirectNode = configDoc.CreateElement("linkRedirect");
                    linkRedirectNode.AppendChild(configDoc.CreateTextNode(""));
                    linkNode.AppendChild(linkRedirectNode);
                    hpbuiTestNode.AppendChild(linkNode);
                }

                XmlNode helpFilePathNode = configDoc.CreateElement("helpFilePath");
                // Index 1 is the help file path and index 0 is the topic ID. Fewer than two
                // entries throws, and the exception is logged and rethrown.
                helpFilePathNode.AppendChild(configDoc.CreateTextNode(set.HelpFileLocation[1]));
                hpbuiTestNode.AppendChild(helpFilePathNode);

                XmlNode helpTopicIDNode = configDoc.CreateElement("helpTopicID");
                helpTopicIDNode.AppendChild(configDoc.CreateTextNode(set.HelpFileLocation[0]));
                hpbuiTestNode.AppendChild(helpTopicIDNode);

                // Example: resource "Mem" gives %temp%\HPSADiags\hpbuiTestMem.xml. An existing
                // file is overwritten.
                configDoc.Save(resourceFolder + "hpbuiTest" + set.ResourceName + ".xml");
                lw.addEntry("XML Saved Successfully");
            }
            catch (Exception e)
            {
                lw.addEntry(e.Message);
                lw.addEntry("Error encountered while initializing XML.");
                // Rethrown so startUI reports failure. "Exit setupXml" is logged only on success.
                throw;
            }
            lw.addEntry("Exit setupXml.");
        }

        /// <summary>
        ///  This function determines if our code is being run on a 32bit or 64bit system.
        /// </summary>
        private static Boolean is64bit()
        {
            // Reflects the process, not the OS: a 32-bit process on a 64-bit system returns false.
            if (IntPtr.Size == 8)
                return true;
            return false;
        }

        /// <summary>
        ///  This function literally adds quotes to a string.
        /// </summary>
        private static String addQuotes(String str)
        {
            // Wraps the value in double quotes so one containing spaces stays one command-line
            // argument.
            return "\"" + str + "\"";
        }

        #endregion
    }
}
