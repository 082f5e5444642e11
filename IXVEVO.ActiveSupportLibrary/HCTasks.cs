using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Globalization;
using IXVEVO.ActiveSupportLibrary.Security;

namespace IXVEVO.ActiveSupportLibrary
{
    internal class HCTasks
    {
        csSettings HCSettings = new csSettings();
        ScriptValidation sv = new ScriptValidation();
        /// <summary>
        /// Returns true only when the verified script exits with code 0. Every path, including
        /// exceptions, ends in one log entry. The entry's return text is the exit code or a fixed
        /// failure tag, and stays empty when the GUID file has no AUTOSOLUTION node.
        /// </summary>
        internal bool runSolutionWithUI(String strGuid, String strMode)
        {
            bool blnReturn = false;
            String strReturn = "";
            String strTitle = "";
            DateTime dateStart = Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US"));

            try
            {
                String strScriptDir = HCSettings.getScriptsDirectory();

                // Paths are built by plain concatenation, so the app path and scripts directory
                // must end with a separator.
                if (File.Exists(HCSettings.getAppPath() + @"guid\" + strGuid + ".xml"))
                {
                    XmlDocument oXML = new XmlDocument();
                    oXML.Load(HCSettings.getAppPath() + @"guid\" + strGuid + ".xml");

                    XmlNode oXMLNode = oXML.SelectSingleNode("LOCALIZATION/AUTOSOLUTION");

                    if (oXMLNode == null)
                    {
                        blnReturn = false;
                    }
                    else
                    {
                        String strScript = oXMLNode.InnerText;
                        // A missing SYMPTOM entry for the current language or a missing Cmd
                        // attribute throws here. It is then logged as "errorinlaunch:".
                        strTitle = oXML.SelectSingleNode("LOCALIZATION/SYMPTOM/" + HCSettings.getAslLanguage()).InnerText;
                        String strScriptArgs = oXMLNode.Attributes["Cmd"].Value;

                        if (File.Exists(strScriptDir + strScript))
                        {
                            // Only scripts that pass verification are started.
                            bool validate = ScriptValidation.verifyScript(strScriptDir + strScript);
                            if (validate == true)
                            {
                                ProcessStartInfo aslScript = new ProcessStartInfo();
                                aslScript.FileName = strScriptDir + strScript;
                                aslScript.CreateNoWindow = true;
                                aslScript.WorkingDirectory = strScriptDir;
                                aslScript.WindowStyle = ProcessWindowStyle.Hidden;
                                aslScript.Arguments = strScriptArgs;

                                Process process = new Process();
                                process.StartInfo = aslScript;
                                process.Start();
                                // Blocks with no timeout, so the logged duration covers the whole
                                // script run.
                                process.WaitForExit();

                                int intReturnCode = process.ExitCode;

                                if (intReturnCode == 0)
                                {
                                    blnReturn = true;
                                }
                                else
                                {
                                    blnReturn = false;
                                }

                                strReturn = intReturnCode.ToString();
                            }
                            else
                            {
                                strReturn = "scriptfailedverification";
                                blnReturn = false;
                            }
                        }
                        else
                        {
                            strReturn = "scriptnotfound";
                            blnReturn = false;
                        }
                    }
                }
                else
                {
                    strReturn = "guidfilenotfound";
                    blnReturn = false;
                }
            }
            catch (Exception ex)
            {
                strReturn = "errorinlaunch:" + ex.Message;
                blnReturn = false;
            }

            DateTime dateFinish = Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US"));
            TimeSpan timeDiff = dateFinish.Subtract(dateStart);
            // Formatted with the current culture, e.g. 2.5 seconds may become "2.5" or "2,5".
            String strDuration = timeDiff.TotalSeconds.ToString();
            addSolutionLog(strGuid, dateStart.ToString("M/d/yyyy h:mm:ss UTC"), strDuration, strReturn, strMode, strTitle);
            return blnReturn;
        }

        /// <summary>
        /// Swallows every failure, including a missing log directory, so logging never throws to
        /// the caller.
        /// </summary>
        internal void addSolutionLog(String strGuid, String strStart, String strDuration, String strReturn, String strMode, String strTitle)
        {
            try
            {
                String specialAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                String solutionsDirectory = specialAppData + @"\MellaDor\IXVEVO Support Framework\";

                // Close ends the open element, writing an empty ISSUES root so that Load and
                // DocumentElement below have a root to use.
                if (!File.Exists(solutionsDirectory + @"hc_solutions.xml"))
                {
                    XmlTextWriter oXMLWriter = new XmlTextWriter(solutionsDirectory + @"hc_solutions.xml", System.Text.Encoding.UTF8);
                    oXMLWriter.Formatting = Formatting.Indented;
                    oXMLWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                    oXMLWriter.WriteStartElement("ISSUES");
                    oXMLWriter.Close();
                }

                XmlDocument oXML = new XmlDocument();
                oXML.Load(solutionsDirectory + @"hc_solutions.xml");

                XmlDocumentFragment fragSolution = oXML.CreateDocumentFragment();
                // Each value is escaped because it is spliced into markup. Exception messages can
                // contain < or ', and the GUID sits inside single quotes.
                fragSolution.InnerXml = "<ISSUE GUID='" + System.Security.SecurityElement.Escape(strGuid) + "'><START>" + System.Security.SecurityElement.Escape(strStart) + "</START><FIXDURATION>" + System.Security.SecurityElement.Escape(strDuration) + "</FIXDURATION><RETURNCODE>" + System.Security.SecurityElement.Escape(strReturn) + "</RETURNCODE><FIXTYPE>" + System.Security.SecurityElement.Escape(strMode) + "</FIXTYPE><TITLE>" + System.Security.SecurityElement.Escape(strTitle) + "</TITLE></ISSUE>";

                oXML.DocumentElement.AppendChild(fragSolution);
                oXML.Save(solutionsDirectory + @"hc_solutions.xml");
            }
            catch
            {
            }
        }
    }
}
