using System;
using IXVEVO.SupportFramework.ServiceManager.Interfaces;
using System.Globalization;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.IO;
using System.Xml;
using System.Management;
using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.Common.Utilities;
using Microsoft.VisualBasic;

namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// Class to initialize parameters for CS
    /// </summary>
    class csSettings
    {
        /// <summary>
        /// Static cache of machine, OS and opt-in details. The 99 and "99" defaults stay until
        /// getOSInformation runs, so 99 means unknown or not yet read.
        /// </summary>
        static DateTimeFormatInfo normDate = new CultureInfo("en-US").DateTimeFormat;        
        static int osName = 99;//OS Name. Windows 7,Windows Vista,Windows XP etc..
        static string spVersion = "99";//OS Service Pack number
        static int osSKU = 99;//OS Type like Home,Pro etc..
        static int architecture = 99;//OS Architecture like 32, 64
        static string connectionType;//Type of internet connection like Wi-Fi,Broadband etc.
        static string serialNumber;//Serial number of the system.
        public static string SerialNumber 
        { 
            get
            {
                return serialNumber;
            }
        }

        /// <summary>
        /// Returns an empty string when IsHPMachine is false or throws. Returns "NA" when the
        /// serial number is unknown or has 6 characters or fewer. Example: a serial "ABC123XYZ"
        /// yields "123", the characters at indexes 3 to 5.
        /// </summary>
        public static string ManufacturingDate
        {
            get 
            {
                bool isHPPC = false;
                try
                {
                    isHPPC = SupportAssistantCommon.IsHPMachine;
                }
                catch { }

                if (isHPPC)
                {
                    //Manufacturing date is the 4th,5th and 6th digits of the SN, year and week in which the machine was built.
                    if (serialNumber != null && serialNumber.Length > 6)
                    {
                        return serialNumber.Substring(3, 3);
                    }
                    else
                    {
                        return "NA";
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            
        }
        static string productNumber;//Product Number of the system.
        public static string ProductNumber
        {
            get { return productNumber; }

        }
        static string productName;//Product Name of the system.
        public static string ProductName
        {
            get { return productName; }

        }
        public static int OSName
        {
            get
            {
                return osName;
            }
        }
        public static string SPVersion
        {
            get
            {
                return spVersion;
            }
        }
        public static int OS_SKU 
        {
            get
            {
                return osSKU;
            }
        }
        public static int Architecture
        {
            get
            {
                return architecture;
            }
        }
        public static string ConnectionType
        {
            get
            {
                return connectionType;
            }
        }
        /// <summary>
        /// Returns the given country code, or the configured country when none is given,
        /// with all chars to Upper
        /// </summary>
        /// <returns></returns>
        public static string getLocation(string countryCode)
        {
            string returnValue = string.Empty;

            // An explicit code always wins over the configured country. Both are upper-cased with
            // the current culture, so "us" becomes "US".
            if(string.IsNullOrEmpty(countryCode))
            {
                returnValue = SupportAssistantCommon.GARRIRACountry;
            }
            else
            {
                returnValue = countryCode;
            }
            return returnValue.ToUpper(); ;
        }

        /// <summary>
        /// Returns the configured country with all chars to Upper
        /// </summary>
        /// <returns></returns>
        public static string getLocation()
        {
            return getLocation(string.Empty);
        }

        /// <summary>
        /// Returns the version of the support framework on the system in the form Major.Minor
        /// </summary>
        /// <returns></returns>
        internal static string getGARRIRAVersion()
        {
            try
            {
                Version version = new Version(SupportAssistantCommon.FrameworkVersion);
                return version.Major + "." + version.Minor;
            }
            catch
            {
                return "0.0";
            }
        }

        /// <summary>
        /// is this 64BIT OS?
        /// </summary>
        internal static bool is64Bit()
        {
            // IntPtr.Size reflects the running process, so this is true only in a 64-bit process,
            // whatever the OS.
            return IntPtr.Size == 8;
        }

        /// <summary>
        /// Adds the Wow6432Node registry prefix if needed
        /// </summary>
        internal static string set64BitPath()
        {
            return SharedCommon.Set64BitPath();
        }

        /// <summary>
        /// Returns the folder of the GARRIRA programs (GARRIRAReport.exe, Feedback.exe)
        /// </summary>
        internal string getAppPath()
        {
            try
            {
                // A missing key makes regKey null and GetValue throws, which sends control to the
                // Program Files fallback. A key that exists without GARRIRAPath returns null
                // instead of falling back.
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA\\Diags"))
                {
                    return (string)regKey.GetValue("GARRIRAPath");
                }
            }
            catch
            {
                string progFilesPath = Environment.GetEnvironmentVariable("programfiles");
                // ProgramFiles(x86) is chosen only when is64Bit is true, that is, in a 64-bit
                // process.
                if (is64Bit())
                    progFilesPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                return progFilesPath + "\\MellaDor\\IXVEVO Support Framework\\Resources";
            }
        }

        /// <summary>
        /// Sets the CIP option from the CEEMENT integration option when the user has made no choice yet
        /// </summary>
        internal static void initializeOptin()
        {
            // A non-empty CIPOptin means a choice already exists, and it is kept. A missing key or
            // empty value falls through and seeds the option from the ini Track flag, which
            // defaults to "0".
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + (HPSA9Common.IsHPSA8 ? "MellaDor" : "IXVEVO") + "\\HPActiveSupport\\GARRIRA"))
            {
                if (regKey != null && !string.IsNullOrEmpty((string)regKey.GetValue("CIPOptin", "")))
                {
                    return;
                }
            }
            ServiceInterface.Instance.SaveCIPOption(getCeementOptin());
        }

        /// <summary>
        /// Logs the warranty state that the warranty check left in the registry to warLog.xml
        /// </summary>
        internal static void callWarranty()
        {
            string logPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\MellaDor\\IXVEVO Support Framework\\";
            XmlDocument xmlDoc = new XmlDocument();
            // Builds warLog/log with one attribute element per registry value. Missing values are
            // written as empty strings.
            XmlElement logNode = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("warLog")).AppendChild(xmlDoc.CreateElement("log"));
            foreach (string key in new string[] { "Status", "Check", "Start", "StartSource", "FirstBoot" })
            {
                XmlElement attribute = (XmlElement)logNode.AppendChild(xmlDoc.CreateElement("attribute"));
                attribute.SetAttribute("name", key);
                attribute.SetAttribute("value", getWarrantyRegistryDataFromKey(key));
            }
            // CreateDirectory does nothing when the folder exists. The file is overwritten on each
            // call, so only the latest snapshot is kept.
            Directory.CreateDirectory(logPath);
            xmlDoc.Save(logPath + "warLog.xml");
        }

        /// <summary>
        /// Will return the current date time of the machine in the 
        /// format yymmddHHmmss.
        /// </summary>
        /// <returns></returns>
        public static string getDateTimeStamp()
        {
            // Always twelve digits: two-digit year, month and day, then 24-hour hours, minutes and
            // seconds. Formatting uses the current culture's calendar.
            return getCurrentDate().ToString("yyMMddHHmmss");
        }

        /// <summary>
        /// Get product number and product name of the system and save.
        /// Serial Number is read and saved
        /// </summary>
        public static void getSysInformation()
        {
            try
            {
                // wmiCall returns null on failure; iterating null throws, and the catch resets all
                // three fields. When several result objects come back, the last one wins.
                foreach (System.Management.ManagementObject mo in wmiCall("wmi", "Select * from MS_SystemInformation"))
                {
                    // A null WMI property makes ToString throw, which also resets all three
                    // values, including any already read.
                    productNumber = mo["SystemSKU"].ToString();
                    productName = mo["SystemProductName"].ToString();
                }
                foreach (System.Management.ManagementObject mo in wmiCall("cimv2", "Select * from Win32_BIOS"))
                {
                    serialNumber = mo["SerialNumber"].ToString();
                }
            }
            catch
            {
                serialNumber = "";
                productNumber = "";
                productName = "";
            }

        }

        /// <summary>
        /// Get OS Information and set the values
        /// </summary>
        public static void getOSInformation()
        {
            string strSKU = string.Empty;
            string strArch = string.Empty;
            string strSPDesc = string.Empty;
            string strSPVersion = string.Empty;
            try
            {
                // Any failure leaves the strings empty. setOSProperties still runs and falls back
                // to Environment.OSVersion for the version.
                foreach (System.Management.ManagementObject mo in wmiCall("cimv2", "Select * from Win32_OperatingSystem"))
                {
                    strSKU = mo["OperatingSystemSKU"].ToString();
                    strArch = mo["OSArchitecture"].ToString();
                    strSPDesc = mo["ServicePackMajorVersion"].ToString();
                    strSPVersion = mo["Version"].ToString();
                }
            }
            catch
            {
            }
            setOSProperties(strArch, strSPDesc, strSKU, strSPVersion);
        }

        /// <summary>
        /// Get windows OS name based on major and minor version number
        /// Get SP Version
        /// Get machine CPU type( 32, 64 bit)
        /// </summary>
        /// <param name="arch">Arch of the machine ie, 32 or 64</param>
        /// <param name="sp">Major Service pack of the machine, 0,1 or 2</param>
        /// <param name="sku">OSkkue of the machine, home/business/server</param>
        /// <param name="osVersion">OS version number</param>
        private static void setOSProperties(string arch, string sp, string sku, string osVersion)
        {

            //if you use environment, version coming as 6.2. So using WMI
            int majorVersion = Environment.OSVersion.Version.Major;
            int minorVersion = Environment.OSVersion.Version.Minor;

            try
            {

                // The WMI Version string overrides Environment.OSVersion when it has at least two
                // parts. Example: "6.3.x" gives major 6 and minor 3, so osName 4. An empty string
                // keeps the Environment values, and a parse failure keeps whatever was already
                // assigned.
                string[] versionNumber = osVersion.Split('.');
                if (versionNumber != null && versionNumber.Length >= 2)
                {
                    majorVersion = Convert.ToInt32(versionNumber[0]);
                    minorVersion = Convert.ToInt32(versionNumber[1]);
                }
            }
            catch
            {

            }

            //Getting OS name
            if (majorVersion < 6) { osName = 0; }
            else
            {
                // osName codes: major below 6 gives 0, 6.0 gives 1, 6.1 gives 2, 6.2 gives 3, 6.3
                // gives 4. Any major above 6, or a 6.x minor above 3, gives 5.
                if (majorVersion == 6 && minorVersion == 0) { osName = 1; }
                else
                {
                    if (majorVersion == 6 && minorVersion == 1) { osName = 2; }
                    else
                    {
                        if (majorVersion == 6 && minorVersion == 2) { osName = 3; }
                        else
                        {
                            if (majorVersion == 6 && minorVersion == 3) { osName = 4; }
                            else
                            {
                                osName = 5;
                            }
                        }
                    }
                }
            }

            //Getting OS Architecture :32 or 64
            if (arch.Contains("32"))
            {
                // "32" is tested first, so a string holding both numbers counts as 32-bit. An
                // empty or unrecognised value gives 99.
                architecture = 32;
            }
            else
            {
                if (arch.Contains("64"))
                {
                    architecture = 64;
                }
                else
                {
                    architecture = 99;
                }
            }

            // Updated for Win10 - do not get the revision number via registry key if the major version doesn't equal 5
            try
            {
                //Get revision number if OS is windows 10
                if (osName == 5)
                {
                    // For osName 5, spVersion carries the registry ReleaseId instead of a service
                    // pack number; a missing key or value gives "0". Any exception leaves
                    // spVersion at its previous value.
                    string revisionNumber = "0";
                    using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + SharedCommon.Set64BitPath() + "Microsoft\\Windows NT\\CurrentVersion"))
                    {
                        if (regKey != null)
                        {
                            revisionNumber = regKey.GetValue("ReleaseId", "0").ToString();
                        }
                        spVersion = revisionNumber;
                    }
                }
                else
                {
                    //Get OS SP Number
                    //Service Pack version not relevant in win8.1 and later
                    //since Microsoft is sunsetting service packs
                    spVersion = sp;
                }
            }
            catch
            {
            }
            //Getting OS type : business or Ultimate or Home
            try
            {
                // An empty or non-numeric SKU throws and maps to 99, the same unknown marker as
                // the field default.
                osSKU = Convert.ToInt32(sku);
            }
            catch
            {
                osSKU = 99;
            }
        }

        /// <summary>
        /// Gets the bios version and returns 1 if F else return 0
        /// </summary>
        /// <returns>bios version</returns>
        internal static string getBiosInfo()
        {
            try
            {
                foreach (System.Management.ManagementObject mo in wmiCall("cimv2", "Select * from Win32_BIOS"))
                {
                    // Only the first BIOS object is inspected: "1" if its SMBIOSBIOSVersion
                    // contains "F.", otherwise "0". "2" means no object was returned or the query
                    // failed.
                    if (mo["SMBIOSBIOSVersion"].ToString().Contains("F."))
                    {
                        return "1";
                    }
                    else
                    {
                        return "0"; //If BIOS version is not F, then it's not IXVEVO system.
                    }
                }
                return "2";
            }
            catch
            {
                return "2";
            }
        }

        /// <summary>
        /// Get the Internet connection type(LAN,Wi-Fi,Broadband etc..)
        /// </summary>
        internal static void getInternetConnectionType()
        {
            // GetAllNetworkInterfaces runs outside the try, so its exceptions reach the caller.
            NetworkInterface[] allNetworks = NetworkInterface.GetAllNetworkInterfaces();
            try
            {
                // The first qualifying interface that is Up wins, in enumeration order, not by
                // type priority. Codes are "1" wired, "2" Wi-Fi, "3" mobile broadband, and "0"
                // when none is found or an error occurs.
                foreach (NetworkInterface network in allNetworks)
                {
                    if ((network.NetworkInterfaceType != NetworkInterfaceType.Loopback) && (network.NetworkInterfaceType != NetworkInterfaceType.Tunnel))
                    {
                        if ((network.NetworkInterfaceType == NetworkInterfaceType.Ethernet) && (network.OperationalStatus == OperationalStatus.Up))
                        {
                            // Ethernet-typed interfaces are told apart by description. Bluetooth
                            // is skipped rather than counted as wired.
                            if (network.Description.ToLower().Contains("mobile broadband"))
                            {
                                connectionType = "3"; //Broadband is found
                                return;
                            }
                            else if (network.Description.ToLower().Contains("bluetooth"))
                                continue;
                            else
                            {
                                connectionType = "1"; //Wired LAN Connection is found
                                return;
                            }
                        }
                        else if ((network.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) && (network.OperationalStatus == OperationalStatus.Up))
                        {
                            connectionType = "2"; // wi-fi is found
                            return;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            catch
            {
            }
            connectionType = "0";
        }

        /// <summary>
        /// Get the CIPData and add the Update level so that
        /// would give the amount the user has consented to share for sysCon/DCA scans.
        /// </summary>
        internal static int getOptinLevel()
        {
            bool isCip = false;
            bool isUpdate = false;
            if (getCIPData() == "1")
            {
                isCip = true;
            }
            // Any positive Install value counts as updates enabled. The value must be numeric for
            // Convert.ToInt32.
            if (Convert.ToInt32(getUpdateData()) > 0)
            {
                isUpdate = true;
            }
            // CIP counts 2 and update counts 1, so the result ranges from 0 to 3. Example: CIP "1"
            // with update "0" gives 2. Only a CIP value of exactly "1" counts.
            if (isCip && isUpdate)
            {
                return 3;
            }
            else
            {
                if (isCip)
                {
                    return 2;
                }
                else
                {
                    if (isUpdate)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Get the update option that got from HPHC.
        /// </summary>
        /// <returns></returns>
        internal static string getUpdateData()
        {
            try
            {
                string updateValue;
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + "MellaDor\\HPActiveSupport\\HPHC"))
                {
                    // An empty or missing Install value becomes "0", and a missing key throws on
                    // regKey and also returns "0". The value is not checked to be numeric.
                    updateValue = (string)regKey.GetValue("Install", "0");
                }
                if (updateValue == null || updateValue == "")
                {
                    updateValue = "0";
                }
                return updateValue;
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Save the CIPData through the service
        /// and enable CEEMENT in the application.ini in the appPaths
        /// </summary>
        /// <param name="value">true or false</param>
        internal static void setSendData(bool value)
        {
            string CIP = "";
            if (value)
            {
                //accepted from the form
                CIP = "1";
            }
            else
            {
                //not accepted from the form
                CIP = "0";
            }

            // Order: the choice is saved through the service first, then mirrored into the ini
            // Track flag, and only then is the opt-in date stamped.
            ServiceInterface.Instance.SaveCIPOption(CIP);

            //Enable CEEMENT integration
            setCeementOptin(CIP);
            // The date is set once, on the first opt-in, and later calls keep it. getSendData(CIP)
            // uses the value just chosen rather than re-reading CIPOptin. A positive update
            // setting alone also triggers the stamp.
            if (!isOptinDateSet() && getSendData(CIP) == "1")
            {
                setOptinDate();
            }
        }

        /// <summary>
        /// Combined CIP and Update. If both are 0, return "0" else return "1"
        /// </summary>
        /// <returns></returns>
        internal static string getSendData()
        {
            if (getCIPData() == "1")
            {
                return "1";
            }
            else
            {
                if (Convert.ToInt32(getUpdateData()) > 0)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
        }

        /// <summary>
        /// Same rule as getSendData(), but with the CIP value supplied by the caller.
        /// </summary>
        internal static string getSendData(string CIP)
        {
            if (CIP == "1")
            {
                return "1";
            }
            else
            {
                if (Convert.ToInt32(getUpdateData()) > 0)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
        }

        /// <summary>
        /// Get the CIPData from the registry in the path GARRIRA
        /// </summary>
        /// <returns></returns>
        internal static string getCIPData()
        {
            try
            {
                string key;
                // The path segment after the 64-bit prefix depends on IsHPSA8; the rest of the key
                // is identical.
                if (HPSA9Common.IsHPSA8)
                {
                    key = @"Software\" + HPSA9Common.Set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA";
                }
                else
                {
                    key = @"Software\" + HPSA9Common.Set64BitPath() + "IXVEVO\\HPActiveSupport\\GARRIRA";
                }
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key);
                if (regKey != null)
                {
                    string cipValue = (string)regKey.GetValue("CIPOptin", "");
                    regKey.Close();
                    // Emptiness is tested after Trim, but a non-empty value is returned as stored,
                    // untrimmed. Callers compare it with "1", so any other value reads as off.
                    if (!string.IsNullOrEmpty(cipValue.Trim()))
                    {
                        return cipValue;
                    }
                    else
                    {
                        return "0";
                    }
                }
                else
                {
                    return "0";
                }
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Set the Optin date on enabling the CIPData
        /// </summary>
        internal static void setOptinDate()
        {
            // Written in the en-US general format, M/d/yyyy h:mm:ss AM, so getOptinDate can parse
            // it back with the same culture.
            string setDate = System.DateTime.Now.ToString(new CultureInfo("en-US"));
            ServiceInterface.Instance.SetOptinDate(setDate);
        }

        /// <summary>
        /// Clear the Opt in date. This is used when the user disable the CIP option.
        /// </summary>
        private static void clearOptinDate()
        {
            // Writes the same 1/1/0001 sentinel that isOptinDateSet treats as unset.
            DateTime emptyDate = new DateTime(1, 1, 1, new CultureInfo("en-US").Calendar);
            ServiceInterface.Instance.SetOptinDate(emptyDate.ToString(new CultureInfo("en-US")));
        }

        /// <summary>
        /// Get the OptinDate. If not found, Save a default date 
        /// and return the date.
        /// </summary>
        /// <returns>date</returns>
        internal static DateTime getOptinDate()
        {
            DateTime date;

            // An empty OptinDate is replaced by the sentinel 1/1/0001 12:00:00 AM, which is saved
            // back and returned. A non-empty value must parse as an en-US date, or
            // Convert.ToDateTime throws to the caller.
            if (SupportAssistantCommon.OptinDate != string.Empty)
            {
                date = Convert.ToDateTime(SupportAssistantCommon.OptinDate, new CultureInfo("en-US"));
            }
            else
            {
                date = new DateTime(1, 1, 1, new CultureInfo("en-US").Calendar);
                ServiceInterface.Instance.SetOptinDate(date.ToString(new CultureInfo("en-US")));
            }

            // Convert.ToDateTime ignores the provider for a DateTime, so this returns date
            // unchanged.
            return Convert.ToDateTime(date, new CultureInfo("en-US"));
        }

        /// <summary>
        /// Return true if the optin date is set. otherwise false
        /// </summary>
        /// <returns></returns>
        internal static bool isOptinDateSet()
        {
            // new DateTime(1, 1, 1) equals DateTime.MinValue, the sentinel saved by getOptinDate
            // and clearOptinDate.
            if (getOptinDate() != new DateTime(1, 1, 1, new CultureInfo("en-US").Calendar))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Get the CEEMENT integration option from the CEE
        /// </summary>
        /// <returns></returns>
        private static string getCeementOptin()
        {
            try
            {
                string ceeINIFile;
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + "MellaDor\\SDPApp"))
                {
                    ceeINIFile = (string)regKey.GetValue("CeeIniFile");
                }

                // The whole path is lower-cased and the token expanded only when %programdata%
                // appears. Other environment variables stay unexpanded.
                if (ceeINIFile.ToLower().Contains("%programdata%"))
                {
                    ceeINIFile = ceeINIFile.ToLower().Replace("%programdata%", System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                }
                if (System.IO.File.Exists(ceeINIFile))
                {
                    string readText = System.IO.File.ReadAllText(ceeINIFile);
                    // Track=1 is tested first, so a file holding both settings reads as "1". A
                    // missing ini, a missing registry key, or a file without either flag gives
                    // "0".
                    if (readText.IndexOf("Track=1") != -1)
                    {
                        return "1";
                    }
                    else if (readText.IndexOf("Track=0") != -1)
                    {
                        return "0";
                    }

                }
                return "0";
            }
            catch { return "0"; }
        }

        /// <summary>
        /// Set the CEEMENT integration option in the CEE based on the CIPData
        /// </summary>
        public static void setCeementOptin(string optin)
        {
            try
            {
                string ceeINIFile;
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + "MellaDor\\SDPApp"))
                {
                    ceeINIFile = (string)regKey.GetValue("CeeIniFile");
                }

                 if (ceeINIFile.ToLower().Contains("%programdata%"))
                {
                    ceeINIFile = ceeINIFile.ToLower().Replace("%programdata%", System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                }
                if (System.IO.File.Exists(ceeINIFile))
                {
                    string readText = System.IO.File.ReadAllText(ceeINIFile);
                    // Replace rewrites every occurrence of the flag. An optin other than "1" or
                    // "0" writes the file back unchanged.
                    if (optin == "1")
                    {
                        //Operation Dynamo : field message.xml sits in common application data folder and
                        //uses the application.ini file to determine the CEEMENT flag and 
                        //therefore is allowing HPSAAPI to have the HPHC as current running exe
                        //when it should be HPSAGui
                        readText = readText.Replace("Track=0", "Track=1");                        
                    }
                    else if (optin == "0")
                    {
                        readText = readText.Replace("Track=1", "Track=0");                        
                    }
                    // Full control is granted before writing. The access change and the rewrite
                    // both happen even when the text is unchanged. Any failure, including a
                    // missing registry key, is swallowed.
                    Reporting.AddFileSecurity(ceeINIFile, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
                    System.IO.File.WriteAllText(ceeINIFile, readText);     
                }
            }
            catch { }
        }


        /// <summary>
        /// Get the product line two characters of the PL
        /// </summary>
        /// <returns></returns>
        internal static string ProductLine()
        {
            try
            {
                // Any exception from SharedCommon gives "NA".
                return SharedCommon.ProductLine2LetterCode;
            }
            catch { return "NA"; }
        }

        /// <summary>
        ///  Return the Entitlement level. if the level is in an unknown value,
        ///  it will return 0.
        /// </summary>
        /// <returns></returns>
        internal int getESAccessLevel()
        {
            string ESAccessLevel;
            string warrantyKeyPath = @"Software\" + SharedCommon.Set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA\\Warranty";
            try
            {
                // A missing Warranty key throws on the null regKey and returns 0.
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(warrantyKeyPath))
                {
                    ESAccessLevel = (string)regKey.GetValue("WSD_Check", "0");
                    // HPEWS_Status "1" takes precedence and yields 2 whatever WSD_Check holds.
                    // Otherwise WSD_Check 2 maps to 1, and every other value (0, 1, empty or an
                    // unknown number) maps to 0. A non-numeric value throws and also ends at 0.
                    if (((string)regKey.GetValue("HPEWS_Status", "0")) == "1")
                    {
                        return 2;
                    }
                    else if (ESAccessLevel == "")
                    {
                        return 0;
                    }
                    else
                    {
                        int level = Convert.ToInt32(ESAccessLevel);//should be 0,1 or 2 only
                        if (level == 0 || level == 1)
                        {
                            return 0;//no connectivity
                        }
                        else if (level == 2)
                        {
                            return 1;//remote connection.
                        }
                        else
                        {
                            return 0;//no connectivity,but unknown value
                        }
                    }
                    
                }
            }
            catch
            {
                return 0;//no connectivity or error while reading. 
            }
        }

        /// <summary>
        /// Return the warranty type from the file.
        /// </summary>
        /// <returns></returns>
        private string getESStrengthCode()
        {
            string fpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\MellaDor\\IXVEVO Support Framework\\Warranty\\Entitlement.xml");
            string wrntyDetCode;
            if (File.Exists(fpath))
            {
                try
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(fpath);
                    // Returns null when the file fails to load or lacks this node:
                    // SelectSingleNode returns null and reading InnerText then throws into the
                    // catch.
                    wrntyDetCode = xmldoc.SelectSingleNode("/EsReply/CombinedUnitEntitlement/Warranty/WarrantyDeterminationCode").InnerText;
                }
                catch
                {
                    wrntyDetCode = null;
                }

            }
            else
            {
                return null;
            }
            return wrntyDetCode;
        }

        /// <summary>
        /// Using the ES Access level, return warranty type, return entitlement level
        /// </summary>
        /// <returns></returns>
        internal int getEntitlementStrength()
        {
            try
            {
                int ESStrength = getESAccessLevel();
                if (ESStrength == 0)
                {
                    return 0;//no connectivity
                }
                else if (ESStrength == 1)
                {
                    return 1;//remote connection.
                }
                else if (ESStrength == 2)
                {
                    //get warranty status
                   string strHWEntType = getESStrengthCode();
                    // No code on file still reports 1, the same as a connected level without
                    // entitlement details.
                    if (strHWEntType == null) { return 1; }//Unavailable 
                    // The code must be numeric; otherwise Convert throws and the catch returns 0,
                    // not 1. Unlisted codes return 1. The mapping does not follow code order: 36
                    // gives 2, while 2 gives 4.
                    switch (Convert.ToInt32(strHWEntType))
                    {
                        case 36: return 2;//Standard
                        
                        case 3: return 3;//OnSite

                        case 2: return 4;//Essential

                        case 33: return 5;//Basic
                           
                        case 4: return 6;//Premium
                           
                        case 32: return 7;//Preferred

                        case 31: return 8;//UnCovered
                           
                        case 30: return 9;//ExtendedWarranty
                           
                        default: return 1;
                           //default:Remote without any Entitlement information,price etc..                            
                    }
                }
                return 0;//default no connectivity
            }
            catch
            {
                return 0;//no connectivity or error while reading.
            }
        }

        /// <summary>
        /// Returns true, if SendLog option is enabled. Otherwise false.
        /// </summary>
        /// <returns></returns>
        internal static bool getSendLogKey()
        {
            try
            {
                string SendLog;
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + "MellaDor\\HPSATest"))
                {
                    SendLog = (string)regKey.GetValue("SendLog", "0");
                }
                // Only the exact string "1" enables it. A missing key throws on the null regKey
                // and gives false.
                if (SendLog == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true, if CIP option is enabled. otherwise false.
        /// </summary>
        /// <returns></returns>
        internal static bool getSendDataKey()
        {
            try
            {
                string SendLog;
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA\\Reporting"))
                {
                    SendLog = (string)regKey.GetValue("SendData", "0");
                }
                // Same rule as getSendLogKey: only an exact "1" is true, and a missing Reporting
                // key or value gives false.
                if (SendLog == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Return the current version of the HPSA.
        /// </summary>
        /// <returns></returns>
        internal static string getHPSAVersion()
        {
            try
            {
                return SupportAssistantCommon.ApplicationVersion;
            }
            catch
            {
                return "0.0.0.0";
            }
        }

        /// <summary>
        /// Get the value from the registry inside the warranty path 
        /// which corresponds to the key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        internal static string getWarrantyRegistryDataFromKey(string key)
        {
            try
            {
                string value;
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA\\Warranty"))
                {
                    // Returns "" for a missing key or value. A non-string value makes the cast
                    // throw, which also yields "".
                    value = (string)regKey.GetValue(key, "");
                }
                return value;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Function to change HPSA current date to culture invariant
        /// </summary>
        /// <returns></returns>
        public static DateTime getCurrentDate()
        {
            // The provider has no effect on a DateTime argument, so this equals DateTime.Now in
            // local time. The culture matters only when the result is formatted.
            DateTime curDate = Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US"));
            return curDate;
        }

        /// <summary>
        /// function to get LCID code for the corresponding Culture passed.
        /// </summary>
        /// <param name="culture">Culture value that needs to be returned the LCID Code.</param>
        /// <returns>LCID Code for the corresponding culture</returns>
        public static int getLCID(string culture)
        {
            try
            {
                // Any name CultureInfo rejects, including null, falls back to 1033.
                return new CultureInfo(culture).LCID;
            }
            catch
            {
                return 1033;
            }
        }

        /// <summary>
        /// Returns 5 digit locale value from 2 digit locale eg: en returns en-US
        /// If the language is Portuguese(Normal ) returns pt remaps it to PT-PT
        /// </summary>
        /// <param name="strName"></param>
        /// <returns>locale name </returns>
        public static string getLocaleName(string strName)
        {
            //check to see if the locale is null
            if (strName != "")
            {
                // Lower-casing first lets "PT-BR" or "ZH-TW" match the lower-case comparisons
                // below. Only the first two characters pick the language, so "en-GB" also maps to
                // "en-US".
                strName = strName.ToLower();
                //usually the Localename will be sent as 5 digit locale like (en-US), but in some cases 
                //the portal might send the 6 digit local like (en-USS). Code looks at the first two 
                //variables to identify the country extension. If the language value is null then 
                //set the locale value as null
                switch (strName.Substring(0, 2))
                {
                    case "ar": return "ar-SA";
                    case "bg": return "bg-BG";
                    // ca, gl and eu all map to es-ES.
                    case "ca": return "es-ES";
                    case "gl": return "es-ES";
                    case "eu": return "es-ES";
                    // Only the exact "pt-br" maps to pt-BR. Any other pt value, such as "pt" or
                    // "pt-brx", gives pt-PT.
                    case "pt":
                        if (strName == "pt-br")
                        {
                            return "pt-BR";
                        }
                        else
                        {
                            return "pt-PT";
                        }
                    case "cs": return "cs-CZ";
                    case "da": return "da-DK";
                    case "et": return "et-EE";
                    case "nl": return "nl-NL";
                    case "en": return "en-US";
                    case "fi": return "fi-FI";
                    case "fr": return "fr-FR";
                    case "de": return "de-DE";
                    case "el": return "el-GR";
                    case "he": return "he-IL";
                    case "hu": return "hu-HU";
                    case "it": return "it-IT";
                    case "ja": return "ja-JP";
                    case "ko": return "ko-KR";
                    case "lt": return "lt-LT";
                    case "lv": return "lv-LV";
                    // nb, no and nn all map to nb-NO.
                    case "nb": return "nb-NO";
                    case "no": return "nb-NO";
                    case "nn": return "nb-NO";
                    case "pl": return "pl-PL";
                    case "ro": return "ro-RO";
                    case "ru": return "ru-RU";
                    case "sk": return "sk-SK";
                    case "sl": return "sl-SI";
                    case "sr": return "sr-BA";
                    // Unlisted zh variants, such as "zh-sg", fall back to zh-CN.
                    case "zh":
                        if (strName == "zh-cn")
                        {
                            return "zh-CN";
                        }
                        else if (strName == "zh-hk")
                        {
                            return "zh-HK";
                        }
                        else if (strName == "zh-tw")
                        {
                            return "zh-TW";
                        }
                        else
                        {
                            return "zh-CN";
                        }
                    case "es": return "es-ES";
                    case "sv": return "sv-SE";
                    case "th": return "th-TH";
                    case "tr": return "tr-TR";
                    case "uk": return "uk-UA";
                    case "hr": return "hr-HR";
                    // Unknown languages default to en-US, as does an empty name.
                    default: return "en-US";
                }
            }
            else
            {
                return "en-US";
            }
        }

        #region "WMI Call"
        /// <summary>
        /// Common WMI Call
        /// </summary>
        /// <param name="nSpace">Name space of the WMI</param>
        /// <param name="query">Query to get the result</param>
        /// <returns>Return Object of the query result</returns>
        private static ManagementObjectCollection wmiCall(string nSpace, string query)
        {
            // Returns null on failure instead of throwing. Every caller iterates the result inside
            // its own try, where a null makes the loop throw into that catch.
            try
            {
                ManagementScope strCI = new ManagementScope(@"\\localhost\root\" + nSpace);
                ObjectQuery qr = new ObjectQuery(query);
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(strCI, qr);
                return searcher.Get();
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
