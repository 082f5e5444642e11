// Stand-in for the HPASLService Windows service: the remote object behind iActiveSupportLibrary (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using IXVEVO.ActiveSupportLibrary;
using Microsoft.Win32;

namespace HPASLService
{
    public class ActiveSupportLibraryService : MarshalByRefObject, iActiveSupportLibrary
    {
        private static readonly string LogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HPASLService.log");
        private readonly Dictionary<string, DateTime> lastRuns = new Dictionary<string, DateTime>();

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Records a call as one line of the log.
        /// </summary>
        private static void record(string call, params object[] args)
        {
            string line = call + "(" + string.Join(", ", args.Select(a => a is string[] ? string.Join(";", (string[])a) : Convert.ToString(a))) + ")";
            lock (LogFile)
            {
                File.AppendAllText(LogFile, line + Environment.NewLine);
            }
        }

        /// <summary>
        /// "Wow6432Node\" by the library's rule (csSettings.set64BitPath): the HKLM and the HKU .Default keys both exist.
        /// </summary>
        private static string set64BitPath()
        {
            return Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node") != null && Registry.Users.OpenSubKey(@".Default\Software\Wow6432Node") != null ? @"Wow6432Node\" : "";
        }

        private static RegistryKey key(string name)
        {
            return Registry.LocalMachine.CreateSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\" + name);
        }

        /// <summary>
        /// Writes a value of the health check settings, as the library reads them.
        /// </summary>
        private static void setHPHC(string name, string value)
        {
            using (RegistryKey hphc = key("HPHC"))
            {
                hphc.SetValue(name, value);
                hphc.Flush();
            }
        }

        private static string persistanceFile()
        {
            using (RegistryKey logs = key("Logs"))
            {
                return (string)logs.GetValue("Path") + "HC_Persistance.xml";
            }
        }

        public bool isASLServiceRunning() { record("isASLServiceRunning"); return true; }
        public void runHCScan(string Language) { record("runHCScan", Language); }
        public void runBCTest() { record("runBCTest"); }
        public void runSysInformation() { record("runSysInformation"); }
        public void runSysInformationLimited() { record("runSysInformationLimited"); }
        public void stopHCScan() { record("stopHCScan"); }
        public void runHDDTest(string DriveID, string testType) { record("runHDDTest", DriveID, testType); }
        public int getFileFragmentation(string DriveLetter) { record("getFileFragmentation", DriveLetter); throw new NotSupportedException("The stand-in analyses no disk."); }

        public void setHCFrequency(string strFreq) { record("setHCFrequency", strFreq); setHPHC("Frequency", strFreq); }
        public void setHCTime(string strTime) { record("setHCTime", strTime); setHPHC("RunTime", strTime); }
        public void setHCAuto(bool isAuto) { record("setHCAuto", isAuto); setHPHC("Auto", isAuto ? "Yes" : "No"); }
        public void setHCAutoDownload(bool isAuto) { record("setHCAutoDownload", isAuto); setHPHC("Download", isAuto ? "Yes" : "No"); }
        public void setHCOneTimeDownload(bool isOnce) { record("setHCOneTimeDownload", isOnce); setHPHC("OneTime", isOnce ? "Yes" : "No"); }
        public void setHCSendData(bool isSend) { record("setHCSendData", isSend); setHPHC("Send", isSend ? "1" : "0"); }
        public void setHCSchedule(string strUsername, bool isFirstBoot) { record("setHCSchedule", strUsername, isFirstBoot); }

        /// <summary>
        /// Adds the issue to the ignore list, until the date given.
        /// </summary>
        public void saveIgnIssue(string strGuid, string strDate)
        {
            record("saveIgnIssue", strGuid, strDate);
            XmlDocument doc = new XmlDocument();
            string file = persistanceFile();
            if (File.Exists(file))
                doc.Load(file);
            else
                doc.AppendChild(doc.CreateElement("HC_Persistance"));
            XmlElement issue = (XmlElement)doc.DocumentElement.SelectSingleNode("GUID[@Value='" + strGuid + "']") ?? (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("GUID"));
            issue.SetAttribute("Value", strGuid);
            issue.SetAttribute("Date", strDate);
            doc.Save(file);
        }

        /// <summary>
        /// Takes the issue off the ignore list.
        /// </summary>
        public void removeIgnIssue(string strGuid)
        {
            record("removeIgnIssue", strGuid);
            string file = persistanceFile();
            if (!File.Exists(file))
                return;
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            foreach (XmlNode issue in doc.DocumentElement.SelectNodes("GUID[@Value='" + strGuid + "']"))
                doc.DocumentElement.RemoveChild(issue);
            doc.Save(file);
        }

        public void writeSerializedFile(string strPathFile) { record("writeSerializedFile", strPathFile); }
        public void getHPUPackages(bool isAdmin) { record("getHPUPackages", isAdmin); }
        public void addHPUGetPackagesToLog(HCResults[] hcRes) { record("addHPUGetPackagesToLog", hcRes.Select(r => r.Guid).ToArray()); }
        public void saveHPUPackageResults(StringBuilder strDisplay) { record("saveHPUPackageResults", strDisplay.ToString().Replace(Environment.NewLine, "")); }
        public void addHCSolutionToLog(string strGuid, string strStart, string strDuration, string strReturn, string strMode, string strTitle) { record("addHCSolutionToLog", strGuid, strStart, strDuration, strReturn, strMode, strTitle); }
        public void setActionProgress(string sAction, string sStep, string sPercentDownload) { record("setActionProgress", sAction, sStep, sPercentDownload); }

        /// <summary>
        /// Scheduled tasks are kept in memory: a created task exists, a started one has run now; none runs on a schedule here.
        /// </summary>
        private void createTask(string call, string strName, params object[] args)
        {
            record(call, new object[] { strName }.Concat(args).ToArray());
            lock (lastRuns)
            {
                if (!lastRuns.ContainsKey(strName))
                    lastRuns[strName] = DateTime.MinValue;
            }
        }

        public void setAnalysisScheduledTask(string userName, string strName, string strDescription) { createTask("setAnalysisScheduledTask", strName, userName, strDescription); }
        public void createTuneUpTask(string userName, string strName, string strDescription) { createTask("createTuneUpTask", strName, userName, strDescription); }
        public void setupTuneUpScheduledTask(string userName, string strName, string strDescription) { createTask("setupTuneUpScheduledTask", strName, userName, strDescription); }
        public void createSPInstallTask(bool isAdmin, string strName, string strDescription, string sCount, bool isHpu, string sTimeOut) { createTask("createSPInstallTask", strName, isAdmin, strDescription, sCount, isHpu, sTimeOut); }
        public void createStartUpTask(string strName, string strDescription, bool IsTuneUP) { createTask("createStartUpTask", strName, strDescription, IsTuneUP); }
        public void createFirstBootTask() { createTask("createFirstBootTask", "FirstBoot"); }
        public bool doesTaskExist(string strName) { record("doesTaskExist", strName); lock (lastRuns) return lastRuns.ContainsKey(strName); }
        public bool isTaskRunning(string strName) { record("isTaskRunning", strName); return false; }
        public void deleteTask(string strName) { record("deleteTask", strName); lock (lastRuns) lastRuns.Remove(strName); }

        public void startTask(string strName)
        {
            record("startTask", strName);
            lock (lastRuns)
            {
                if (lastRuns.ContainsKey(strName))
                    lastRuns[strName] = DateTime.Now;
            }
        }

        public DateTime getLastRunDate(string strName)
        {
            record("getLastRunDate", strName);
            lock (lastRuns)
                return lastRuns.ContainsKey(strName) ? lastRuns[strName] : DateTime.MinValue;
        }

        public DateTime getNextRunDate(string strName) { record("getNextRunDate", strName); return DateTime.MinValue; }

        /// <summary>
        /// Writes the warranty data into each of the files.
        /// </summary>
        public void saveWarrantyDate(string strVal, string[] strFiles)
        {
            record("saveWarrantyDate", strVal, strFiles);
            foreach (string file in strFiles)
                File.WriteAllText(file, strVal);
        }

        /// <summary>
        /// Writes a warranty value under the GARRIRA\Warranty key.
        /// </summary>
        public void saveWarrantyKey(string strKey, string strValue)
        {
            record("saveWarrantyKey", strKey, strValue);
            using (RegistryKey warranty = key(@"GARRIRA\Warranty"))
            {
                warranty.SetValue(strKey, strValue);
                warranty.Flush();
            }
        }

        /// <summary>
        /// Reads the warranty data in the mount folder: the text of its files, in name order.
        /// </summary>
        public string readMount(string mountFolder)
        {
            record("readMount", mountFolder);
            if (!Directory.Exists(mountFolder))
                return "";
            return string.Concat(Directory.GetFiles(mountFolder).OrderBy(f => f).Select(File.ReadAllText));
        }
    }
}
