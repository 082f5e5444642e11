using System;
using System.IO;
using Microsoft.Win32;

using System.Management;
using System.Globalization;
using System.Threading;

namespace IXVEVO.ActiveSupportLibrary
{
    /// <summary>
    /// Reads paths and settings from HKLM under "Software\" plus the prefix from set64BitPath().
    /// Most getters catch nothing: a missing key throws NullReferenceException, a missing value
    /// returns null, and a non-string value throws InvalidCastException.
    /// </summary>
    internal class csSettings
    {
        /// <summary>
        /// This function returns the ASL (IXVEVO Active Support) application path
        /// </summary>
        /// <returns></returns>
        internal string getAppPath()
        {
            // Obtain reference to registry key containing the application path
            RegistryKey rkHPHC = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\HPHC");
            object objHpacPath = rkHPHC.GetValue("Path");
            rkHPHC.Close();
            return (string)objHpacPath;
        }

        /// <summary>
        /// This function checks for the existence of Active Check log
        /// </summary>
        /// <returns></returns>
        internal bool acLogExists()
        {
            //Check existence of Active Check log
            if (File.Exists(getLogPath() + "HealthCheckAC.xml"))
                return true;

            return false;
        }

        /// <summary>
        /// This function gets the log path
        /// </summary>
        /// <returns></returns>
        internal string getLogPath()
        {
            RegistryKey rkLogs = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\Logs");
            object objHpacPath = rkLogs.GetValue("Path");
            rkLogs.Close();
            return (string)objHpacPath;
        }

        /// <summary>
        /// This function returns the Active Check path
        /// </summary>
        /// <returns></returns>
        internal string getActiveCheckPath()
        {
            // Obtain reference to registry key containing Active Check path
            RegistryKey rkActiveCheck = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\CPSS\ActiveCheck");
            object objHpacPath = rkActiveCheck.GetValue("Path");
            rkActiveCheck.Close();
            return (string)objHpacPath;
        }

        /// <summary>
        /// This function returns the folder of the health check scripts
        /// </summary>
        /// <returns></returns>
        internal string getScriptsDirectory()
        {
            // Built from windir and the same folder ScriptValidation uses for scripts, so both
            // must change together.
            return Environment.GetEnvironmentVariable("windir") + @"\help\oem\scripts\";
        }

        /// <summary>
        /// This function returns the IXVEVO Support Framework installation path
        /// </summary>
        /// <returns></returns>
        internal string getMainAppPath()
        {
            string strProgramFiles = Environment.GetEnvironmentVariable("programfiles");
            // A non-empty Wow6432Node prefix is taken to mean a 64-bit system, where the framework
            // is looked for under Program Files (x86).
            if (set64BitPath() != "")
                strProgramFiles = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            return strProgramFiles + @"\MellaDor\IXVEVO Support Framework\";
        }

        /// <summary>
        /// This function gets the IXVEVO Active Support application version
        /// </summary>
        /// <returns></returns>
        internal string getAppVersion()
        {
            // Obtain reference to registry key containing the application version
            RegistryKey rkActiveSupport = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport");
            object objHpacVersion = rkActiveSupport.GetValue("Version");
            rkActiveSupport.Close();
            return (string)objHpacVersion;
        }

        /// <summary>
        /// Gets the user's locale setting
        /// </summary>
        /// <returns></returns>
        internal string getUserLocale()
        {
            try
            {
                string retVal;

                // This default is returned when WMI fails or reports no Locale.
                retVal = "0409";

                //fetch the info from WMI
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_OperatingSystem");
                ManagementObjectCollection os = searcher.Get();
                // If several objects are returned, the last one with a non-null Locale wins.
                foreach (ManagementObject obj in os)
                {
                    if (obj["Locale"] != null)
                    {
                        retVal = obj["Locale"].ToString();
                    }
                }

                os.Dispose();
                searcher.Dispose();

                return retVal;
            }
            catch
            {
                return "0409";
            }
        }

        /// <summary>
        /// Gets the absolute path for HPAssetAgent
        /// </summary>
        /// <returns></returns>
        internal string getAssetAgentPath()
        {
            // Obtain reference to registry key containing Asset Agent path
            RegistryKey rkAssetAgent = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\CPSS\HPAsset");
            object objAgentPath = rkAssetAgent.GetValue("Path");
            rkAssetAgent.Close();
            return (string)objAgentPath;
        }

        /// <summary>
        /// This function gets the System Information absolute path
        /// </summary>
        /// <returns></returns>
        internal string getSystemInfoPath()
        {
            RegistryKey rkSysInfo = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\HPSI");
            object objAgentPath = rkSysInfo.GetValue("Path");
            rkSysInfo.Close();
            return (string)objAgentPath;
        }


        /// <summary>
        /// This function checks if Health Check is running
        /// </summary>
        /// <returns></returns>
        internal bool isHealthCheckRunning()
        {
            RegistryKey rkActiveCheck;
            String strTimestamp;

            rkActiveCheck = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\CPSS\ActiveCheck");

            if (rkActiveCheck != null)
            {
                // Obtain reference to registry key used to determine scan status.
                strTimestamp = (String)rkActiveCheck.GetValue("timestamp", "");
                rkActiveCheck.Close();
                // Running means a non-empty timestamp that has not yet expired. && skips the
                // expiry check when the timestamp is empty, and a missing key returns false.
                if ((strTimestamp.Length > 0) && ActiveCheckSemaphor()) 
                    return true;
            }

            return false;
        }

        /// <summary>
        /// This function checks if Asset Agent data is still valid using a semaphor mechanism
        /// </summary>
        /// <returns></returns>
        private bool AssetAgentSemaphor()
        {
            // Valid while the current time is at or before timestamp plus expirationtime minutes.
            // A missing key or value, a timestamp shorter than 12 characters, or an unparsable
            // value all return false.
            try
            {
                CultureInfo cultInfo;
                DateTime dtCurrentTime;
                Object objExpirationInterval;
                Object objVersionTimestamp;
                String strHolder;
                DateTime dtExpiryTime;

                // Use the AsurancePak culture for consistency regardless of system locale
                cultInfo = new CultureInfo("en-US");
                // Collect time with proper formatting
                dtCurrentTime = Convert.ToDateTime(DateTime.Now, cultInfo);

                // Obtain references to registry keys used to determine scan status.
                objExpirationInterval = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\CPSS\HPAsset").GetValue("expirationtime");
                objVersionTimestamp = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\CPSS\HPAsset").GetValue("timestamp");

                // Convert version Timestamp into a string so the DateTime class can convert it to DATETIME format
                strHolder = objVersionTimestamp.ToString();
                // The first 12 characters are read in yyyyMMddHHmm order and rebuilt as yyyy/MM/dd
                // HH:mm for en-US parsing. Anything after the twelfth character is ignored.
                strHolder = strHolder.Substring(0, 4) + "/" + strHolder.Substring(4, 2) + "/" + strHolder.Substring(6, 2)
                            + " " + strHolder.Substring(8, 2) + ":" + strHolder.Substring(10, 2);

                // Create the expiration DateTime
                dtExpiryTime = Convert.ToDateTime(strHolder, cultInfo); // Create time object from timestamp
                // expirationtime is in minutes. With 60 the data stays valid for one hour after
                // the timestamp, and the final minute itself still counts as valid.
                dtExpiryTime = dtExpiryTime.AddMinutes(Convert.ToDouble(objExpirationInterval)); // Add expiration interval to the timestamp

                // Compare expiration DateTime to current DateTime
                if (DateTime.Compare(dtCurrentTime, dtExpiryTime) <= 0)
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// This function checks if Active Check data is still valid using a semaphor mechanism
        /// </summary>
        /// <returns></returns>
        private bool ActiveCheckSemaphor()
        {
            // Same rules and timestamp format as AssetAgentSemaphor, read from the ActiveCheck key
            // instead. The two must stay in step.
            try
            {
                CultureInfo cultInfo;
                DateTime dtCurrentTime;
                Object objExpirationInterval;
                Object objVersionTimestamp;
                String strHolder;
                DateTime dtExpiryTime;

                // Use the AsurancePak culture for consistency regardless of system locale
                cultInfo = new CultureInfo("en-US");
                // Collect time with proper formatting
                dtCurrentTime = Convert.ToDateTime(DateTime.Now, cultInfo);

                // Obtain references to registry keys used to determine scan status.
                objExpirationInterval = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\CPSS\ActiveCheck").GetValue("expirationtime");
                objVersionTimestamp = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\CPSS\ActiveCheck").GetValue("timestamp");

                // Convert version Timestamp into a string so the DateTime class can convert it to DATETIME format
                strHolder = objVersionTimestamp.ToString();
                strHolder = strHolder.Substring(0, 4) + "/" + strHolder.Substring(4, 2) + "/" + strHolder.Substring(6, 2)
                            + " " + strHolder.Substring(8, 2) + ":" + strHolder.Substring(10, 2);

                // Create the expiration DateTime
                dtExpiryTime = Convert.ToDateTime(strHolder, cultInfo); // Create time object from timestamp
                dtExpiryTime = dtExpiryTime.AddMinutes(Convert.ToDouble(objExpirationInterval)); // Add expiration interval to the timestamp

                // Compare expiration DateTime to current DateTime
                if (DateTime.Compare(dtCurrentTime, dtExpiryTime) <= 0)
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// This function checks if System Information is running
        /// </summary>
        /// <returns></returns>
        internal bool isSysInfoRunning()
        {
            RegistryKey rkAssetAgent;
            String strTimestamp;

            rkAssetAgent = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\CPSS\HPAsset");

            if (rkAssetAgent != null)
            {
                // Obtain reference to registry key used to determine scan status.
                strTimestamp = (String)rkAssetAgent.GetValue("timestamp", "");
                rkAssetAgent.Close();
                // Same rule as isHealthCheckRunning, applied to the HPAsset key.
                if ((strTimestamp.Length > 0) && AssetAgentSemaphor())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// This function retrieves the Health Check scan date
        /// </summary>
        /// <returns></returns>
        internal string getScanDate()
        {
            try
            {
                // Returns "" when the key is missing or on error, but null when the key exists
                // without a LastRun value.
                if (Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\HPHC") != null)
                    return (String)Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\HPHC").GetValue("LastRun");
                else
                    return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// This function removes an ignored issue
        /// </summary>
        /// <param name="strGuid"></param>
        internal void removeIgnoredIssue(string strGuid)
        {
            try
            {
                 // Errors from the library are swallowed, so callers get no signal that removal
                 // failed.
                 ActiveSupportLibrary api = new ActiveSupportLibrary();
                 api.removeIgnoredIssue(strGuid);
                api = null;
            }
            catch
            {  }
        }


        /// <summary>
        /// This function checks if auto download is enabled
        /// </summary>
        /// <returns></returns>
        internal bool isHCAutoDownload()
        {
            try
            {
                if (Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\HPHC") != null)
                {
                    // Only the exact, case-sensitive string "Yes" enables this. A missing or
                    // non-string value gives false.
                    if ((string)Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\HPHC").GetValue("Download") == "Yes")
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// This function checks if one time download is enabled
        /// </summary>
        /// <returns></returns>
        internal bool isHCOneTimeDownload()
        {
            try
            {
                if (Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\HPHC") != null)
                {
                    // Same rule as isHCAutoDownload, applied to the OneTime value.
                    if ((string)Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\HPHC").GetValue("OneTime") == "Yes")
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// This function loads all needed settings at first boot
        /// </summary>
        internal void loadFirstBootSettings()
        {
            try
            {
                string strFrequency = (string)Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\HPHC").GetValue("Frequency");
                string strRunTime = (string)Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport\HPHC").GetValue("RunTime");

                //load schedule on first run
                if (strFrequency == "Sunday" && strRunTime == "2:00 AM")
                {
                    // Randomizes the schedule only while the registry still holds the Sunday /
                    // 2:00 AM pair and no scan date has been recorded. Any error is swallowed.
                    ActiveSupportLibrary api = new ActiveSupportLibrary();
                    if (api.getHCScanDate() == "")
                    {
                        // Frequency is set before time. The random times chosen never include
                        // "2:00 AM".
                        ScheduleApiSetter.setHealthCheckScheduleFreq(api);
                        ScheduleApiSetter.setHealthCheckScheduleTime(api);
                    }

                    api = null;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// This function sets the 64 bit path based on machine architecture
        /// </summary>
        internal string  set64BitPath()
        {
            // Returns "Wow6432Node\" only when both HKLM\Software\Wow6432Node and
            // HKU\.Default\Software\Wow6432Node exist, otherwise "". Callers insert it right after
            // "Software\", so it must keep its trailing backslash.
            try
            {
                string strTemp = "";

                //check for Wow6432Node Key
                if (Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node") != null)
                {
                    if (Registry.Users.OpenSubKey(@".Default\Software\Wow6432Node") != null)
                        strTemp = @"Wow6432Node\";
                }


                return strTemp;

            }
            catch
            {
                return "";
            }

        }

        /// <summary>
        /// This function is used to get the Active Support language
        /// </summary>
        internal string getAslLanguage()
        {
            try
            {
                Thread t = Thread.CurrentThread;
                CultureInfo ci;
                ci = t.CurrentCulture;
                // Lowercased so the checks below compare against lowercase names. The invariant
                // culture has an empty name and falls through to en-US.
                String _cultureName = ci.Name.ToLower();

                if (_cultureName != "")
                {
                    // Only the first two letters pick the language. Portuguese and Chinese also
                    // look at the region, and unknown prefixes get en-US.
                    switch (_cultureName.Substring(0, 2))
                    {
                        //Arabic (ar-SA)
                        case "ar":
                            return "ar-SA";
                        //Portuguese (pt-BR / pt-PT)
                        case "pt":
                            if (_cultureName == "pt-br")
                                return "pt-BR";
                            return "pt-PT";
                        //Czech (cs-CZ)
                        case "cs":
                            return "cs-CZ";
                        //Danish (da-DK)
                        case "da":
                            return "da-DK";
                        //Dutch (nl-NL)
                        case "nl":
                            return "nl-NL";
                        //English (US) (en-US)
                        case "en":
                            return "en-US";
                        //Finnish (fi-FI)
                        case "fi":
                            return "fi-FI";
                        //French (fr-FR)
                        case "fr":
                            return "fr-FR";
                        //German (de-DE)
                        case "de":
                            return "de-DE";
                        //Greek (el-GR)
                        case "el":
                            return "el-GR";
                        //Hebrew (he-IL)
                        case "he":
                            return "he-IL";
                        //Hungarian (hu-HU)
                        case "hu":
                            return "hu-HU";
                        //Italian (it-IT)
                        case "it":
                            return "it-IT";
                        //Japanese (ja-JP)
                        case "ja":
                            return "ja-JP";
                        //Korean (ko-KR)
                        case "ko":
                            return "ko-KR";
                        //Norwegian (nb-NO)
                        case "nb":
                            return "nb-NO";
                        // "no", "nn" and "nb" all map to nb-NO.
                        case "no":
                            return "nb-NO";
                        case "nn":
                            return "nb-NO";
                        //Polish (pl-PL)
                        case "pl":
                            return "pl-PL";
                        //Russian (ru-RU)
                        case "ru":
                            return "ru-RU";
                        //Chinese (zh-CN / zh-TW)
                        case "zh":
                            if (_cultureName == "zh-cn")
                                return "zh-CN";
                            // zh-hk and zh-tw get zh-TW. Every other Chinese name gets zh-CN.
                            if (_cultureName == "zh-hk" || _cultureName == "zh-tw")
                                return "zh-TW";
                            return "zh-CN";
                        //Spanish (es-ES)
                        case "es":
                            return "es-ES";
                        //Swedish (sv-SE)
                        case "sv":
                            return "sv-SE";
                        //Turkish (tr-TR)
                        case "tr":
                            return "tr-TR";
                        //return english if no match
                        default:
                            return "en-US";
                    }
                }

                return "en-US";
            }
            catch
            {
                return "en-US";
            }
        }

        /// <summary>
        /// Parses with the current culture. Only FormatException is caught, so a null argument
        /// throws ArgumentNullException to the caller.
        /// </summary>
        internal bool IsDate(String inValue)
        {
            try
            {
                DateTime dt = DateTime.Parse(inValue);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    
    }

    public delegate void ASLApplication_StatusChange(object sender, AslEventArgs e);

    public interface iActiveSupportLibrary
    {
        void runHCScan(string Language);
        void runBCTest();
        void runSysInformation();
        void runSysInformationLimited();
        void stopHCScan();
        void runHDDTest(string DriveID, string testType);
        int getFileFragmentation(string DriveLetter);
        void setHCFrequency(string strFreq);
        void setHCAuto(bool isAuto);
        void setHCAutoDownload(bool isAuto);
        void setHCOneTimeDownload(bool isOnce);
        void setHCSendData(bool isSend);
        void setHCTime(string strTime);
        void setHCSchedule(string strUsername, bool isFirstBoot);
        bool isASLServiceRunning();
        void saveIgnIssue(string strGuid, string strDate);
        void removeIgnIssue(string strGuid);
        void writeSerializedFile(string strPathFile);
        void getHPUPackages(bool isAdmin);
        void addHPUGetPackagesToLog(HCResults[] hcRes);
        void saveHPUPackageResults(System.Text.StringBuilder strDisplay);
        void addHCSolutionToLog(string strGuid, string strStart, string strDuration, string strReturn, string strMode, string strTitle);
        void setActionProgress(string sAction, string sStep, string sPercentDownload);
        void setAnalysisScheduledTask(string userName, string strName, string strDescription);
        bool isTaskRunning(string strName);
        void startTask(string strName);
        void deleteTask(string strName);
        bool doesTaskExist(string strName);
        void createTuneUpTask(string userName, string strName, string strDescription);
        void createFirstBootTask();
        void setupTuneUpScheduledTask(string userName, string strName, string strDescription);
        void createSPInstallTask(bool isAdmin, string strName, string strDescription, string sCount, bool isHpu, string sTimeOut);
        void createStartUpTask(string strName, string strDescription, bool IsTuneUP);
        DateTime getLastRunDate(string strName);
        DateTime getNextRunDate(string strName);
        void saveWarrantyDate(string strVal, string[] strFiles);
        void saveWarrantyKey(string strKey, string strValue);
        string readMount(string mountFolder);
    }

    /// <summary>
    /// Sets the schedule parameters for Health Check
    /// </summary>
    public static class ScheduleApiSetter
    {
        /// <summary>
        /// This functions establishes a pseudo random schedule day for health check
        /// </summary>
        /// <param name="api"></param>
        public static void setHealthCheckScheduleFreq(ActiveSupportLibrary api)
        {
            try
            {
                // Random.Next(1, 8) returns 1..7 and every value has a case below, so this default
                // is always overwritten.
                string strFreq = DayOfWeek.Sunday.ToString(); //define a default day of the week
                //random day of the week
                System.Random random = new System.Random();
                int RandomFreq = random.Next(1, 8);

                switch (RandomFreq)
                {
                    case 1:
                        strFreq = DayOfWeek.Sunday.ToString();
                        break;
                    case 2:
                        strFreq = DayOfWeek.Monday.ToString();
                        break;
                    case 3:
                        strFreq = DayOfWeek.Tuesday.ToString();
                        break;
                    case 4:
                        strFreq = DayOfWeek.Wednesday.ToString();
                        break;
                    case 5:
                        strFreq = DayOfWeek.Thursday.ToString();
                        break;
                    case 6:
                        strFreq = DayOfWeek.Friday.ToString();
                        break;
                    case 7:
                        strFreq = DayOfWeek.Saturday.ToString();
                        break;
                }
                //call active support library to set schedule
                api.setHCFrequency(strFreq);
            }
            catch
            {
                // Fallback when the random selection or the first call fails. If this call also
                // throws, the exception reaches the caller.
                api.setHCFrequency("Saturday");
            }
        }

        /// <summary>
        /// This function establishes a pseudo random schedule time for health check
        /// </summary>
        /// <param name="api"></param>
        public static void setHealthCheckScheduleTime(ActiveSupportLibrary api)
        {
            try
            {
                string strTime = "11:00 AM"; //define a default time

                System.Random random = new System.Random();
                // Random.Next(9, 22) returns 9..21 and each value maps to the hour before it, so 9
                // gives 8:00 AM and 21 gives 8:00 PM, for 13 hourly slots.
                int RandomTime = random.Next(9, 22);

                switch (RandomTime)
                {
                    case 9:
                        strTime = "8:00 AM";
                        break;
                    case 10:
                        strTime = "9:00 AM";
                        break;
                    case 11:
                        strTime = "10:00 AM";
                        break;
                    case 12:
                        strTime = "11:00 AM";
                        break;
                    case 13:
                        strTime = "12:00 PM";
                        break;
                    case 14:
                        strTime = "1:00 PM";
                        break;
                    case 15:
                        strTime = "2:00 PM";
                        break;
                    case 16:
                        strTime = "3:00 PM";
                        break;
                    case 17:
                        strTime = "4:00 PM";
                        break;
                    case 18:
                        strTime = "5:00 PM";
                        break;
                    case 19:
                        strTime = "6:00 PM";
                        break;
                    case 20:
                        strTime = "7:00 PM";
                        break;
                    case 21:
                        strTime = "8:00 PM";
                        break;
                }
                //set scheduled time
                api.setHCTime(strTime);
            }
            catch
            {
                // This fallback lies outside the random 8:00 AM to 8:00 PM range. If this call
                // also throws, the exception reaches the caller.
                api.setHCTime("4:00 AM");
            }
        }
    }
}
