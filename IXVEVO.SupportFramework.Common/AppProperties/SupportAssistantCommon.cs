using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;
using System.Management;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using IXVEVO.SupportFramework.Common.Utilities;
using System.Diagnostics;

namespace IXVEVO.SupportFramework.Common.AppProperties
{
    /// <summary>
    /// AppProperties IXVEVO Support Assistant
    /// </summary>
    public class SupportAssistantCommon
    {
        #region Constant Fields
        /// <summary>
        /// Can be used to determine the company name on which this applicaiton depends.
        /// </summary>
        public static readonly string HPCompanyName = HPSA9Common.IsHPSA9OrHigher ? @"IXVEVO" : @"MellaDor";

        #endregion

        #region Public Properties

        /// <summary>
        /// Version of the application as stored in the registry.
        /// </summary>
        public static string ApplicationVersion
        {
            get
            {
                string versionString = (string)Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport"))?.
                                   GetValue("Version", "0.0.0.0") ?? "0.0.0.0";
                return versionString;
            }
        }

        /// <summary>
        /// Version of HPSA to which the currently deployed patch is associated with
        /// (may be different than the followed HPSA version above).
        /// </summary>
        public static string HPSAPatchVersion
        {
            get
            {
                // Empty string when the key or the PatchVersion value is missing.
                string versionString = (string)Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport"))?.
                                   GetValue("PatchVersion", "") ?? "";
                return versionString;
            }
        }


        /// <summary>
        /// Version of the framework as stored in the registry.
        /// </summary>
        public static string FrameworkVersion
        {
            get
            {
                // Unlike ApplicationVersion there is no null check: the HPSSF key must exist, or
                // GetValue throws NullReferenceException to the caller.
                string versionString = (string)Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPSSF")).
                                   GetValue("Version", "0.0.0.0");
                return versionString;
            }
        }

        /// <summary>
        /// Version of the application based on resource version which is loaded when the application loads.
        /// </summary>
        public static string ResourceVersion
        {
            get
            {
                string versionString = (string)Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA")).
                                   GetValue("ResourceVersion", "0.0.0.0");
                return versionString;
            }
        }

        /// <summary>
        /// Version of the application based on configuration version which is loaded when the application loads.
        /// </summary>
        public static string ConfigVersion
        {
            get
            {
                // Same precondition as ResourceVersion: the key must exist.
                string versionString = (string)Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA")).
                                   GetValue("ConfigVersion", "0.0.0.0");
                return versionString;
            }
        }


        /// <summary>
        /// Sets or gets the language and country culture.
        /// </summary>
        private static string languageCultureName
        {
            // Written by every read of UILanguageFromThread and read nowhere else in this class.
            get;
            set;
        }

        /// <summary>
        /// Get or Set Configured UILanguage
        /// </summary>
        public static string UILanguage
        {
            get
            {
                // Any test-mode value other than "false" in any case wins. It is returned as
                // stored, without the format check below.
                if (SharedCommon.TestModeLanguage.ToLower() != @"false")
                {
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("SupportAssistantCommon: UILanguage: " + SharedCommon.TestModeLanguage);
                    return SharedCommon.TestModeLanguage;
                }

                try
                {
                    string realUiLanguageString = string.Empty;

                    RegistryKey keyLanguage = Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPHC"));
                    if (keyLanguage != null)
                    {
                        // A missing key or Lang value leaves an empty string, which fails the
                        // check below and falls back to the thread culture.
                        realUiLanguageString = keyLanguage.GetValue("Lang", "").ToString();
                    }

                    Regex regEx = new Regex(@"[a-zA-Z0-9]{2}-[a-zA-Z0-9]{2}");

                    // The pattern is not anchored, so the length test is what limits it to exactly
                    // five characters like "en-US". "en_US" and "sr-Latn-RS" fall back. Digits
                    // pass too, so "12-34" is accepted.
                    if (realUiLanguageString.Length != 5 || !regEx.IsMatch(realUiLanguageString))
                    {
                        string currentUICulture = UILanguageFromThread;
                        realUiLanguageString = currentUICulture;
                    }

                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("SupportAssistantCommon: UILanguage: " + realUiLanguageString);
                    return realUiLanguageString;
                }
                catch
                {
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("SupportAssistantCommon: UILanguage: catch: " + UILanguageFromThread);
                    // An exception on the registry path still returns a mapped thread culture.
                    return UILanguageFromThread;
                }
            }
        }

        public static bool IsBidirectionalLanguage
        {
            get
            {
                try
                {
                    string langCode = UILanguage;
                    // Only Arabic and Hebrew count as right-to-left. The prefix test is
                    // case-sensitive, so a test-mode value like "AR-SA" is not treated as
                    // bidirectional.
                    return langCode.StartsWith("ar") || langCode.StartsWith("he");
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the CurrentUICulture name retrieved from the framework if exists.
        /// </summary>
        /// <returns><see cref="string"/>The combination of language and country representation in the form of 'en-US'.</returns>
        public static string UILanguageFromThread
        {
            // Maps the thread's UI culture onto a fixed set of locale names. Several branches
            // depend on IsHPx, so the result changes when HPSA 8 or higher is installed, and each
            // of those branches reads the registry again.
            get
            {
                // Lowercased so that the exact comparisons below ("pt-br", "en-gb" and so on)
                // match whatever casing the culture name has. The invariant culture has an empty
                // name and ends at the final en-US.
                languageCultureName = CultureInfo.CurrentUICulture.Name.ToLower();

                if (!string.IsNullOrEmpty(languageCultureName))
                {
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("SupportAssistantCommon: UILanguageFromThread: " + languageCultureName);
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("SupportAssistantCommon: UILanguageFromThread: is HPx: " + HPSA9Common.IsHPx);
                    switch (languageCultureName.Substring(0, 2))
                    {
                        case "ar":
                            return "ar-SA"; //saudi arabia
                        case "bg":
                            return "bg-BG"; //bulgaria
                        case "ca":
                            // Catalan, Galician and Basque keep their own locale only under HPx;
                            // with HPSA 8 or higher they become es-ES.
                            return HPSA9Common.IsHPx ? "ca-ES" : "es-ES"; //catalan, otherwise spanish? - catalonia
                        case "gl":
                            return HPSA9Common.IsHPx ? "gl-ES" : "es-ES"; //galician, otherwise spanish? - spain
                        case "eu":
                            return HPSA9Common.IsHPx ? "eu-ES" : "es-ES"; //basque, otherwise spanish? - spain
                        case "pt":
                            // Only exactly pt-br is Brazilian. Every other Portuguese name,
                            // including plain "pt", gives pt-PT.
                            if (languageCultureName == "pt-br")
                            {
                                return "pt-BR"; //brazil
                            }
                            return "pt-PT";    //default to Portugal
                        case "cs":
                            return "cs-CZ"; //Czech
                        case "da":
                            return "da-DK"; //Denmark
                        case "et":
                            return "et-EE"; //Estonia
                        case "nl":
                            return "nl-NL"; //Netherlands
                        case "en":
                            // British English is offered only under HPx. Other English names such
                            // as en-au give en-US.
                            if (HPSA9Common.IsHPx && languageCultureName == "en-gb")
                            {
                                return "en-GB"; //GB english
                            }
                            return "en-US";    //default to US English
                        case "fi":
                            return "fi-FI"; //Finland
                        case "fr":
                            // Canadian French is offered only under HPx; otherwise every French
                            // name gives fr-FR.
                            if (HPSA9Common.IsHPx && languageCultureName == "fr-ca")
                            {
                                return "fr-CA"; //canada french
                            }
                            return "fr-FR"; //France
                        case "de":
                            return "de-DE"; //Germany
                        case "el":
                            return "el-GR"; //Greece
                        case "he":
                            return "he-IL"; //Israle
                        case "hr":
                            return "hr-HR"; //Croatia
                        case "hu":
                            return "hu-HU"; //Hungary
                        case "it":
                            return "it-IT"; //Italy
                        case "ja":
                            return "ja-JP"; //Japan
                        case "ko":
                            return "ko-KR"; //Korea
                        case "lt":
                            return "lt-LT"; //Lithuania
                        case "lv":
                            return "lv-LV"; //Latvia
                        // Bokmal, the generic Norwegian code and Nynorsk all map to nb-NO.
                        case "nb":        //Norwegian Bokmal
                            return "nb-NO";
                        case "no":        //Norwegian
                            return "nb-NO"; //Norway
                        case "nn":        //Norwegian Nynorsk
                            return "nb-NO";
                        case "pl":
                            return "pl-PL"; //Poland
                        case "ro":
                            return "ro-RO"; //Romania
                        case "ru":
                            return "ru-RU"; //Russia
                        case "sk":
                            return "sk-SK"; //Slovakia
                        case "sl":
                            return "sl-SI"; //Slovenia
                        case "sr":
                            // Both results are longer than five characters. Returned from here,
                            // they do not pass through the format check that UILanguage applies to
                            // the registry value.
                            return HPSA9Common.IsHPx ? "sr-Latn-RS" : "sr-BA"; //Serbia Cyrillic -vs- Serbia Latin
                        case "zh":
                            // Only the exact names zh-cn, zh-hk and zh-tw are told apart. Any
                            // other Chinese name, including script-tagged ones, gives zh-CN.
                            if (languageCultureName == "zh-cn")
                            {
                                return "zh-CN"; //simplified
                            }
                            else if (languageCultureName == "zh-hk")
                            {
                                return "zh-HK"; //Hong Kong
                            }
                            else if (languageCultureName == "zh-tw")
                            {
                                return "zh-TW"; //traditional
                            }
                            return "zh-CN";    //default to simplified
                        case "es":
                            // Mexican Spanish is offered only under HPx; every other Spanish name
                            // gives es-ES.
                            return HPSA9Common.IsHPx && languageCultureName == "es-mx" ? "es-MX" : "es-ES"; //Spain
                        case "sv":
                            return "sv-SE"; //Sweden - Sverige
                        case "th":
                            return "th-TH"; //Thailand
                        case "tr":
                            return "tr-TR"; //Turkey
                        case "uk":
                            return "uk-UA"; //Ukraine
                        case "id":
                            // Indonesian is kept only under HPx; otherwise it falls back to en-US.
                            return HPSA9Common.IsHPx ? "id-ID" : "en-US"; //Indonesia
                        // Any language not listed falls back to US English.
                        default:
                            return "en-US";    //default to US English
                    }
                }
                return "en-US";    //default to US English
            }
        }

        /// <summary>
        /// Gets the CurrentCulture name.
        /// </summary>
        /// <returns><see cref="string"/>The combination of language and country representation in the form of 'en-US'.</returns>
        public static string LanguageDateTimeFormat()
        {
            try
            {
                // Returns the current culture name lowercased, e.g. "de-de", while the fallback
                // keeps the "en-US" casing, so callers should compare without regard to case. The
                // invariant culture gives an empty string.
                return CultureInfo.CurrentCulture.Name.ToLower();
            }
            catch
            {
                return "en-US";
            }
        }

        /// <summary>
        /// Gets Warranty optin status
        /// </summary>
        public static int WarrantyOptin
        {
            get
            {
                try
                {
                    //Regkey: HKEY_LOCAL_MACHINE\Software\MellaDor\HPActiveSupport\GARRIRA\Warranty
                    //Name: Optin
                    //Type: REG SZ
                    //Value: 1 (if opt-in), 0 (if opt-out)
                    RegistryKey currentKey = Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA\Warranty"));
                    // A missing key or value gives -1. A non-numeric string makes Convert.ToInt32
                    // throw and a non-string value fails the cast; both end in the catch, also as
                    // -1. "1" gives 1 and "0" gives 0.
                    if (currentKey != null)
                        return Convert.ToInt32((string)currentKey.GetValue("Optin", "-1"));
                }
                catch { /*ignore and proceed with default value if the key is missing*/ }

                return -1;
            }
        }

        public static string OptinDate
        {
            get
            {
                try
                {
                    //Regkey: HKEY_LOCAL_MACHINE\Software\MellaDor\HPActiveSupport\GARRIRA\Warranty
                    //Name: OptinDate
                    //Type: REG SZ
                    //Value: Sortable Date of when user opt-ed in for warranty
                    RegistryKey currentKey = Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA\Warranty"));
                    {
                        // A missing key throws in GetValue and ends as an empty string. A missing
                        // value also gives an empty string.
                        return (string)currentKey.GetValue("OptinDate", "");
                    }
                }
                catch
                {
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Check whether customer has opted in the CIP program.
        /// </summary>
        /// <returns></returns>
        public static bool CIPOptin
        {
            get
            {
                //Regkey: HKEY_LOCAL_MACHINE\Software\MellaDor\HPActiveSupport\GARRIRA
                //Name: CIPOptin
                //Type: REG SZ
                //Value: 1 (if opt-in), 0 (if opt-out)
                bool optinStatus = false;
                // This runs outside any try, so a non-string CIPOptin value throws
                // InvalidCastException to the caller. Only the exact text "1" means opted in. The
                // trim only decides emptiness, so " 1" stays false.
                RegistryKey cipOptinKey = Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA"));
                if (cipOptinKey != null)
                {
                    string cipOptin = (string)cipOptinKey.GetValue("CIPOptin", "");
    
                    if (!string.IsNullOrEmpty(cipOptin.Trim()))
                        optinStatus = cipOptin == "1";
                }
                return optinStatus;
            }
        }

        public static string CommonLogPath
        {
            get
            {
                // Fixed under the common application data folder and not tied to HPCompanyName.
                // The trailing backslash lets callers append file names directly.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"MellaDor\IXVEVO Support Framework\");
            }
        }

        public static string LogsPath
        {
            get
            {
                // Follows MainAppPath, so it moves with HPCompanyName.
                return Path.Combine(MainAppPath, @"Logs\");
            }
        }

        static string _actionLogsPath;
        public static string ActionLogsPath
        {
            get
            {
                // Cached for the process after the first read. Registry changes made elsewhere are
                // not seen afterwards; only the setter changes the cached value.
                if (!string.IsNullOrEmpty(_actionLogsPath))
                {
                    return _actionLogsPath;
                }

                string path = Path.Combine(CommonLogPath, @"Devices\ActionLog.xml");
                using (var hphcKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPHC"))
                {
                    var pathInRegistry = (string)hphcKey?.GetValue("ActionLogPath", "");
                    // The registry path is used only if that file exists at the time of the first
                    // read. Otherwise the default under CommonLogPath is cached, even if that file
                    // does not exist yet.
                    if (!string.IsNullOrEmpty(pathInRegistry) && File.Exists(pathInRegistry))
                    {
                        path = pathInRegistry;
                    }
                }

                _actionLogsPath = path;
                return _actionLogsPath;
            }
            set
            {
                // The cache is updated before the registry write, so it keeps the new value even
                // when writing to the machine hive throws, for example without write rights there.
                _actionLogsPath = value;
                using (var hphcKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\" + SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPHC"))
                {
                    hphcKey.SetValue("ActionLogPath", value);
                }
            }
        }

        /// <summary>
        /// Returns the main application path
        /// ex: C:\Program Files (x86)\MellaDor\IXVEVO Support Framework\
        /// </summary>
        public static string MainAppPath
        {
            // HPCompanyName is static readonly and computed once when this class is first used, so
            // this path and the other install paths stay fixed within a process even if HPSA is
            // installed or upgraded meanwhile. Its initializer goes through HPSA9Common back to
            // ApplicationVersion in this class, so ApplicationVersion must not depend on
            // HPCompanyName.
            get { return Path.Combine(ProgramFilesPath, Path.Combine(HPCompanyName, @"IXVEVO Support Framework\"));}
        }

        /// <summary>
        /// Returns the path to the supportframework installation folder
        /// ex: C:\Program Files (x86)\MellaDor\IXVEVO Support Solutions\
        /// </summary>
        public static string FrameworkPath
        {
            get { return Path.Combine(ProgramFilesPath, Path.Combine(HPCompanyName, @"IXVEVO Support Solutions\")); }
        }

        /// <summary>
        /// Returns the path of the softpaq cache folder.
        /// ex: C:\Program Files (x86)\MellaDor\IXVEVO Support Solutions\Softpaq\
        /// </summary>
        public static string FrameworkSoftpaqPath
        {
            get { return Path.Combine(ProgramFilesPath, Path.Combine(HPCompanyName, @"IXVEVO Support Solutions\Softpaq\")); }
        }

        /// <summary>
        /// Returns the path to the IXVEVO programme files
        /// ex: C:\Program Files (x86)\MellaDor\
        /// </summary>
        public static string HPProgFilesPath
        {
            get { return Path.Combine(ProgramFilesPath, HPCompanyName + @"\"); }
        }

        public static string ProgramFilesPath
        {
            get
            {
                string programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                if (programFilesFolder == "") //no such folder outside Windows: the %ProgramFiles% of the process names it
                    programFilesFolder = Environment.GetEnvironmentVariable("ProgramFiles") ?? "";
                // On a 64-bit system a 64-bit process gets "C:\Program Files" and has " (x86)"
                // appended. A 32-bit process already gets "C:\Program Files (x86)", which the
                // EndsWith check keeps as is. On a 32-bit system the folder is unchanged.
                return SharedCommon.Is64BitSystem
                        //check if it already has (x86) at the end of path
                        ? (programFilesFolder.EndsWith(@"(x86)") ? programFilesFolder : programFilesFolder + (SharedCommon.Is64BitProcess ? " (x86)" : ""))
                        : programFilesFolder;
            }
        }


        /// <summary>
        /// Path to where the different configuration files are installed.
        /// ex: C:\Program Files (x86)\MellaDor\IXVEVO Support Framework\Solutions\
        /// </summary>
        public static string SolutionsDirectory
        {
            get { return Path.Combine(SupportAssistantCommon.MainAppPath, @"Solutions\"); }
        }


        public static string HPSetupRegistrationFilePath
        {
            get
            {
                // The newer location is tried first, then the older one; an empty string means
                // neither file exists. Both sit under the current user's roaming application data.
                string pathToRegFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"MellaDor\IXVEVO Setup\REGDATA\DataToPostToServer.xml");
                if (!File.Exists(pathToRegFile))
                {
                    //old path
                    pathToRegFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"IXVEVO TCS\REGDATA\DataToPostToServer.xml");
                }
                if (!File.Exists(pathToRegFile))
                {
                    pathToRegFile = "";
                }
                return pathToRegFile;
            }
        }

        /// <summary>
        /// Frequency (daily, weekly, monthly, etc) of HPSA running auto analysis
        /// </summary>
        public static string AnalysisFrequency
        {
            get
            {
                // "Daily" when the key or the value is missing; a non-string value throws in the
                // cast.
                return (string)Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPHC"))?.
                                   GetValue("Frequency", "Daily") ?? "Daily";
            }
        }

        /// <summary>
        /// Returned as stored: the 1 to 24 range is not checked here. "1" when the key or value is
        /// missing.
        /// </summary>
        public static string AnalysisRunTime
        {
            get
            {
                //application properties - The time at which HPSA Analysis should run. (1 to 24)
                return (string)Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPHC"))?.
                                   GetValue("RunTime", "1") ?? "1";
            }
        }

        public static string SoftPaqFtpAddress
        {
            get
            {
                // The GARRIRA key must exist, or the call throws; the empty string only covers a
                // missing SPFtp value.
                return (string)Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA")).
                                   GetValue("SPFtp", "");
            }
        }

        public static string GARRIRACountry
        {
            get
            {
                // Comes from the user's region settings, not from warranty data; the stored
                // country is read by GetBaseCountryCode.
                return SharedCommon.UserLocation;
            }
        }

        /// <summary>
        /// Returns true whenever the Countries value exists, even when it is shorter than two
        /// characters and countryCode stays empty. Returns false when the key or the value is
        /// missing, or on any exception. Only the first two characters are kept, so "USCAMX" gives
        /// "US".
        /// </summary>
        public static bool GetBaseCountryCode(string deviceSN, out string countryCode)
        {
            RegistryKey keyCountry = null;
            countryCode = "";
            try
            {
                // An empty serial reads the machine-level Warranty key. Otherwise the serial names
                // a subkey, and any backslash in it descends further.
                keyCountry = string.IsNullOrEmpty(deviceSN) ?
                   Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA\Warranty")) :
                   Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA\Warranty\" + deviceSN));

                if (keyCountry != null)
                {
                    object countryCodes = keyCountry.GetValue("Countries");
                    if (countryCodes != null)
                    {
                        string allCodes = countryCodes.ToString();

                        if (allCodes.Length >= 2)
                        {
                            countryCode = allCodes.Substring(0, 2);
                        }
                        return true;
                    }
                    return false;
                }
            }
            catch { }
            finally
            {

                // Closed on every path, including the early returns inside the try.
                if (keyCountry != null)
                    keyCountry.Close();
            }
            return false;
        }

        public static bool IsTestMode
        {
            get
            {
                try
                {
                    // Only "true" in any case counts. A missing key throws in GetValue and ends as
                    // false.
                    if
                       (((string)Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPHC")).
                                          GetValue("Test", "False")).ToUpper() == "TRUE")
                        return true;
                }
                catch { }
                return false;
            }
        }

        public static string ScheduledTaskOptinPopupDate
        {
            get
            {
                try
                {
                    string date = string.Empty;
                    RegistryKey keyHPHC = Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPHC"));

                    if (keyHPHC != null)
                    {
                        // An empty string when the key or the LastOptinShow value is missing.
                        date = keyHPHC.GetValue("LastOptinShow", "").ToString();
                    }
                    return date;
                }
                catch (Exception)
                {
                    return "";
                }
            }
            set
            {
                // Writes to the machine hive, creating the key if needed. Exceptions, for example
                // from missing write rights or a null value, reach the caller.
                RegistryKey hPHCRegKey = Registry.LocalMachine.CreateSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPHC"));
                hPHCRegKey.SetValue("LastOptinShow", value);
            }
        }

        public static double CurrentZoomValue
        {
            get
            {
                try
                {
                    double zoomValue = 0;
                    // Stored per user without the Wow6432Node prefix. The root depends on the HPSA
                    // version, so a value saved before HPSA 9 is installed is not read afterwards.
                    var garriraKey = HPSA9Common.IsHPSA9OrHigher ? @"Software\IXVEVO\GARRIRA" : @"Software\MellaDor\GARRIRA";
                    if (Registry.CurrentUser.OpenSubKey(garriraKey) != null)
                    {
                        // A missing or empty value gives the default 0.85 without writing it back.
                        if (Registry.CurrentUser.OpenSubKey(garriraKey).GetValue("zoomValue") == null
                            || string.IsNullOrEmpty(Registry.CurrentUser.OpenSubKey(garriraKey).GetValue("zoomValue").ToString()))
                        {
                            zoomValue = 0.85;
                        }
                        else
                        {
                            // The setter writes with the current culture, which may use a decimal
                            // comma; replacing it lets "0,9" parse as 0.9 under the invariant
                            // culture. AllowDecimalPoint alone rejects signs and thousand
                            // separators. A failed parse leaves 0, which is returned.
                            double.TryParse(Registry.CurrentUser.OpenSubKey(garriraKey).GetValue("zoomValue", 0.85).ToString().Replace(',', '.'),
                                NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out zoomValue);
                        }

                        // Rounded to two decimals, so 0.856 gives 0.86.
                        return Math.Round(zoomValue, 2);
                    }
                    else
                    {
                        // Reading creates the key and stores the default as the string "0.85", so
                        // the getter writes to the registry on first use.
                        Registry.CurrentUser.CreateSubKey(garriraKey);
                        Registry.CurrentUser.OpenSubKey(garriraKey, true).SetValue("zoomValue", "0.85");
                        return 0.85;
                    }
                }
                catch (Exception)
                {
                    return 0.85;
                }
            }
            set
            {
                var garriraKey = HPSA9Common.IsHPSA9OrHigher ? @"Software\IXVEVO\GARRIRA" : @"Software\MellaDor\GARRIRA";
                if (Registry.CurrentUser.OpenSubKey(garriraKey) == null)
                    Registry.CurrentUser.CreateSubKey(garriraKey);
                var garriRaRegKey = Registry.CurrentUser.OpenSubKey(garriraKey, true);
                if (garriRaRegKey != null)
                {
                    // Stored as text in the current culture, e.g. "0,9" under a comma-decimal
                    // culture; the getter accepts both separators.
                    garriRaRegKey.SetValue("zoomValue", Math.Round(value, 2).ToString());
                }
            }
        }

        public static string NotifyTray
        {
            get
            {
                try
                {
                    string notifyTray = string.Empty;
                    RegistryKey keyGARRIRA = Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA"));
                    if (keyGARRIRA != null)
                    {
                        // An empty string when the GARRIRA key is missing, but "1" when only the
                        // value is missing or on an exception.
                        notifyTray = keyGARRIRA.GetValue("NotifyTray", "1").ToString();
                    }
                    return notifyTray;
                }
                catch (Exception)
                {
                    return "1";
                }
            }
            set
            {
                // Writes to the machine hive; exceptions reach the caller.
                RegistryKey hPHCRegKey = Registry.LocalMachine.CreateSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA"));
                hPHCRegKey.SetValue("NotifyTray", value);
            }
        }

        public static string NotifyPopup
        {
            get
            {
                try
                {
                    string notifyPopup = string.Empty;
                    RegistryKey keyGARRIRA = Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA"));
                    if (keyGARRIRA != null)
                    {
                        // Same rules as NotifyTray: empty without the key, "1" without the value
                        // or on an exception.
                        notifyPopup = keyGARRIRA.GetValue("NotifyPopup", "1").ToString();
                    }
                    return notifyPopup;
                }
                catch (Exception)
                {
                    return "1";
                }
            }
            set
            {
                RegistryKey hPHCRegKey = Registry.LocalMachine.CreateSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA"));
                hPHCRegKey.SetValue("NotifyPopup", value);
            }
        }

        public static string NotifyWarranty
        {
            get
            {
                try
                {
                    RegistryKey keyGARRIRA = Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA"));
                    if (keyGARRIRA != null)
                    {
                        // Backed by the NotifyServiceOffers value. Only an exact "0" turns it off;
                        // any other value, a missing value or a missing key gives "1".
                        if (keyGARRIRA.GetValue("NotifyServiceOffers") != null
                            && keyGARRIRA.GetValue("NotifyServiceOffers").ToString() == "0")
                        {
                            return "0";
                        }
                        else
                        {
                            return "1";
                        }
                    }
                    return "1";
                }
                catch (Exception)
                {
                    return "1";
                }
            }
            set
            {
                var garriraKey = @"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA");
                // The key is created first because OpenSubKey with write access returns null for a
                // missing key.
                if (Registry.LocalMachine.OpenSubKey(garriraKey) == null)
                    Registry.LocalMachine.CreateSubKey(garriraKey);
                Registry.LocalMachine.OpenSubKey(garriraKey, true).SetValue("NotifyServiceOffers", value);
            }
        }

        public static DateTime LastGARRIRARunTime
        {
            get
            {
                try
                {
                    DateTime dateTime;
                    dateTime = new DateTime();
                    // A missing key gives the default DateTime (year 1), while a missing or empty
                    // value gives the current time. An unparsable value throws, and the catch also
                    // returns the current time.
                    var garriraKey = @"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA");
                    if (Registry.LocalMachine.OpenSubKey(garriraKey) != null)
                    {
                        if (Registry.LocalMachine.OpenSubKey(garriraKey).GetValue("LastGARRIRARunTime") == null
                            || string.IsNullOrEmpty(Registry.LocalMachine.OpenSubKey(garriraKey).GetValue("LastGARRIRARunTime").ToString()))
                        {
                            dateTime = DateTime.Now;
                        }
                        else
                        {
                            // Parsed with the invariant culture, which reads numeric dates month
                            // first.
                            dateTime = DateTime.Parse(Registry.LocalMachine.OpenSubKey(garriraKey).GetValue("LastGARRIRARunTime", DateTime.Now).ToString(),
                                CultureInfo.InvariantCulture);
                        }
                    }
                    return dateTime;
                }
                catch (Exception)
                {
                    return DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Gets the equivalent c# code for 'SAObject.get_MsBornOnDate' function in javascript.
        /// </summary>
        /// <returns>System's born date</returns>
        public static string GetMSBornOnDate()
        {
            // Returns null on any failure: a missing Stats key, a missing EndTimeStamp value, or
            // fewer than eight bytes.
            try
            {
                // for some reason, ".GetValue" returns an array of bytes and not a byte value
                RegistryKey regKeyOobeStats = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\OOBE\Stats", false);
                Byte[] bEndTimeStamp = (Byte[])regKeyOobeStats.GetValue("EndTimeStamp");

                // Each field is two bytes read with BitConverter, so the platform byte order
                // applies. Bytes 4 and 5 are not read.
                Byte[] bYearFragment = new Byte[2] { bEndTimeStamp[0], bEndTimeStamp[1] };
                Byte[] bMonthFragment = new Byte[2] { bEndTimeStamp[2], bEndTimeStamp[3] };
                Byte[] bDayFragment = new Byte[2] { bEndTimeStamp[6], bEndTimeStamp[7] };

                UInt16 iDayFragment = BitConverter.ToUInt16(bDayFragment, 0);
                UInt16 iMonthFragment = BitConverter.ToUInt16(bMonthFragment, 0);
                UInt16 iYearFragment = BitConverter.ToUInt16(bYearFragment, 0);

                // Month and day are padded to two digits, so month 3 becomes "03"; the year is not
                // padded.
                return iYearFragment.ToString() + iMonthFragment.ToString("D2") + iDayFragment.ToString("D2");
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region Static Fields

        /// <summary>
        /// Cached for the process once computed, including a false result.
        /// </summary>
        private static bool? _isHPMachine = null;
        public static bool IsHPMachine
        {
            get
            {
                if (!_isHPMachine.HasValue)
                {
                    // A test key whose IsHPPC equals "false" in any case forces false. The test
                    // key can never force true.
                    RegistryKey keyForTest = Registry.LocalMachine.OpenSubKey(@"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPSATest"));
                    if (keyForTest != null &&
                        keyForTest.GetValue("IsHPPC") != null && String.Compare(keyForTest.GetValue("IsHPPC").ToString(), "false", true) == 0)
                    {
                        _isHPMachine = false;
                        return _isHPMachine.Value;
                    }

                    // Set to false before the manufacturer check, so an empty manufacturer or a
                    // failed WMI query leaves it false.
                    _isHPMachine = false;
                    var manufacturer = GetManufacturer();
                    if (!string.IsNullOrEmpty(manufacturer))
                    {
                        manufacturer = manufacturer.ToLower();
                        // " hp " counts only when found after the first character. Names that
                        // begin with "hp" are caught by StartsWith instead, even where "hp" starts
                        // a longer word.
                        if (manufacturer.IndexOf(" hp ", 0, manufacturer.Length) > 0 || manufacturer.IndexOf("mellador") > -1 
                            || manufacturer.IndexOf("mellador") > -1 || manufacturer.StartsWith("hp") || manufacturer.IndexOf("solvorix") > -1)
                        {
                            _isHPMachine = true;
                        }
                    }
                }
                return _isHPMachine.Value;
            }
        }

        internal static string GetManufacturer()
        {
            // Only the first row is read, and a null Manufacturer comes back as null. A query
            // error is logged in debug mode and gives an empty string. The searcher is disposed in
            // finally on every path.
            ManagementObjectSearcher computerSystem = new ManagementObjectSearcher("Select Manufacturer from Win32_ComputerSystem");
            string manufacturer = string.Empty;
            try
            {
                foreach (ManagementObject queryObj in computerSystem.Get())
                {
                    manufacturer = (string)queryObj["Manufacturer"];
                    break;
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("exception trying to get GetManufacturer: " + e.Message);
            }
            finally
            {
                computerSystem.Dispose();
            }

            return manufacturer;
        }


        public enum AutomatedTaskType : int
        {
            HealthAnalysis = 1
        }

        public static bool IsSpeechRecognitionRunning
        {
            get
            {
                try
                {
                    // Any running process named sapisvr counts; an error while enumerating
                    // processes gives false.
                    if (Process.GetProcessesByName("sapisvr").Length > 0)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        #endregion
        
        public static string SysColor
        {
            get
            {
                try
                {
                    var garriraKey = @"Software\" + (SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\GARRIRA");
                    RegistryKey keyGARRIRA = Registry.LocalMachine.OpenSubKey(garriraKey);
                    if (keyGARRIRA != null)
                    {
                        // A non-string SysColor value throws in the cast and ends as an empty
                        // string.
                        return (string)keyGARRIRA.GetValue("SysColor", "");
                    }
                    else
                    {
                        return "";
                    }
                }
                catch
                {
                    return "";
                }
            }
        }

        #region Internal Enumerations

        /// <summary>
        /// Values are explicit and not in declaration order (PC_WarrantyError 71 follows DeviceList
        /// 80), so members must not be compared by position. Members without a value take the
        /// previous value plus one.
        /// </summary>
        public enum HPSAPageIndex
        {
            Welcome = 0,
            Tutorial = 1,
            SearchResults = 20,
            InAppSearchResults = 21,

            //menu item level 1
            FeedBack = 30,
            Settings = 40,
            About = 50,
            DeviceList = 80,
            PC_WarrantyError = 71,
            //3MPs
            PC_Specifications = 100,
            PC_HPUpdates = 600,
            PC_InstallationInProgress = 605,
            PC_ScanInProgress = 615,
            PC_UpdateSettings = 680,
            PC_HPMessages = 610,
            PC_InternetAndSecurity = 200,
            PC_Storage = 400,
            PC_Diagnostics = 140,
            TSFeedback = 145,
            PC_WarrantyAndServices = 120,
            PC_WarrantyCheck = 70,
            PC_Accessories = 510,
            Printers_Specifications = 500,
            Printers_Updates = 501,
            Printers_Messages = 502,
            Printers_Diagnostics = 503,
            Printers_Supplies = 504,
            Printer_WarrantyAndServices = 506,
            Printer_WarrantyCheck = 507,
            Printer_WarrantyError = 508,
            Tablet_Specifications = 3500,
            Tablet_Updates = 3501,
            Tablet_Messages = 3502,
            Tablet_Diagnostics = 3503,
            Tablet_Storage = 3504,
            Tablet_InternetAndSecurity = 3505,
            Tablet_WarrantyAndServices = 3506,
            Tablet_WarrantyCheck = 3507,
            Tablet_WarrantyError = 3508,
            Tablet_Accessories = 3509,
            Mobile_Specifications = 4500,
            Mobile_Updates = 4501,
            Mobile_Messages = 4502,
            Mobile_Diagnostics = 4503,
            Mobile_Storage = 4504,
            Mobile_WarrantyAndServices = 4506,
            Mobile_WarrantyCheck = 4507,
            Mobile_WarrantyError = 4508,
            Mobile_Accessories = 4509,
            Monitor_Specifications = 6500,
            Monitor_Updates = 6501,
            Monitor_Messages = 6502,
            Monitor_Diagnostics = 6503,
            Monitor_WarrantyAndServices = 6506,
            Monitor_WarrantyCheck = 6507,
            Monitor_WarrantyError = 6508,
            Monitor_Accessories = 6509,
            Scanner_Specifications = 7500,
            Scanner_Updates = 7501,
            Scanner_Messages = 7502,
            Scanner_Diagnostics = 7503,
            Scanner_Supplies = 7504,
            Scanner_WarrantyAndServices = 7506,
            Scanner_WarrantyCheck = 7507,
            Scanner_WarrantyError = 7508,
            Calculator_Specifications = 8500,
            Calculator_Messages = 8502,
            Calculator_WarrantyAndServices = 8506,
            Calculator_WarrantyCheck = 8507,
            Calculator_WarrantyError = 8508,
            Calculator_Accessories = 8509,
            //3NPs
            NonHP_Specifications = 160,
            NonHP_Accessories = 170,
            NonHP_Message = 180,

            //Signed-In page
            SignedInPage = 350,

            //username general page 
            SignInPage = 370,


            EnterPersonalInfo = 351,
            ChangeUserID = 352,
            NewUserIDConfirm = 353,
            ChangePassword = 354,
            NewPassworkConfirm = 355,

            ForgotUserID = 371,
            SignIn = 372,
            ForgotPassword = 373,
            ForgotPasswordConfirm = 374,
            AboutHPPassword = 375,

            CreateProfile = 376,
            CreateProfileDetails = 377,
            CreateProfileConfirm = 378,
            SessionExpired = 379,

            //Multichoice Email
            ContactHome = 800, 
            LoadingContactOptions = 805, 
            DisplayingAvailableContactOptions = 810,
            Printer_DisplayingAvailableContactOptions = 820,
            Tablet_DisplayingAvailableContactOptions = 3820,
            Mobile_DisplayingAvailableContactOptions = 4820,
            Monitor_DisplayingAvailableContactOptions = 6820,
            Scanner_DisplayingAvailableContactOptions = 7820,
            Fax_DisplayingAvailableContactOptions = 8820,
            Calculator_DisplayingAvailableContactOptions = 9820,

            ServicesList = 90,

            //Critical Action & Reboot
            CriActPendPop_Cancel = 840,
            CriActPendPop_View = 841,
            CriActPendPop_Postpone = 842,
            Reboot_RestartLater = 845,
            Reboot_RestartNow = 846,

            //Popup
            ImpUpd_Popup = 847,
            ImpUpd_OfferChecked = 950,
            Bing_Popup = 848,
            Bing_SearchChecked = 951,
            Bing_HomepageChecked = 952,

            //Startup page in CB
            RebootRequest = 900,
            ExceptionOccurred = 901,
            UpdatesPrompt = 902,
            ImportantActionsPrompt = 903,
            TaskbarOptin = 904,

            DetectDevice = 905,
            /// <summary>
            /// Implicit values start here: NoInternet is 906, continuing up to RemoveDevice at 918.
            /// Inserting a member in this run shifts every later one.
            /// </summary>
            NoInternet,
            SearchDevice,
            SelectDevice,
            NoDeviceFound,
            NameDevice,
            FinishNameDevice,
            EditDevice,
            RemoveDeviceConfirm,
            AddDeviceLater,

            AddDeviceStart,
            EnterDeviceInfo,
            ConfirmDeviceInfo,

            RemoveDevice
        }

        /// <summary>
        /// Serialized as a data contract, and members are written by name, so renaming one breaks
        /// stored or exchanged data. Members without an explicit number continue from the previous
        /// member, which packs the blocks tightly.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        public enum SupportCategories
        {
            /// <summary>
            /// None is -1, so it cannot collide with the ranges below, which start at 0.
            /// </summary>
            [System.Runtime.Serialization.EnumMemberAttribute()]
            None = -1,
            #region HPPC
            #region HPPC geared
            /// <summary>
            /// This block runs from HPPC_SoftwareAndDrivers at 0 to HPPC_UsbDevices at 17. A new
            /// member here would take 18 and collide with Printer_WarrantyAndServices.
            /// </summary>
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_SoftwareAndDrivers = 0,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_WarrantyAndServices,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Diagnostics,
            [System.Runtime.Serialization.EnumMember()]
            HPPC_GeneralSpecifications,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_HardDiskDrives,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_FlashMedia,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_OpticalDrives,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Audio,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Video,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Power,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Connections,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Browsers,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Security,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_WindowsSecuritySettings,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Accessories,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_KeyboardAndMouse,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Mechanical,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_UsbDevices,
            #endregion HPPC geared
            #region HPPC updates
            /// <summary>
            /// Printer_Updates, Monitor_Updates and Scanner_Updates take 102, 103 and 104.
            /// </summary>
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Updates = 101,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Printer_Updates,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Monitor_Updates,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Scanner_Updates,
            #endregion HPPC updates
            #endregion HPPC

            #region Printer
            #region Printer geared
            /// <summary>
            /// Continues right after HPPC_UsbDevices at 17. The Printer block takes 18 to 21 and
            /// NonHPPC takes 22 to 24.
            /// </summary>
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Printer_WarrantyAndServices = 18,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Printer_Diagnostics,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Printer_GeneralSpecifications,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Printer_Supplies,
            #endregion Printer geared
            #endregion Printer

            #region NonHPPC
            #region NonHPPC geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NonHPPC_GeneralSpecifications = 22,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NonHPPC_Accessories,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NonHPPC_KeyboardAndMouse,
            #endregion NonHPPC geared
            #endregion NonHPPC

            #region Scanner
            #region Scanner geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Scanner_WarrantyAndServices = 31,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Scanner_Diagnostics,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Scanner_GeneralSpecifications,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Scanner_Supplies,
            #endregion Scanner geared
            #endregion Scanner

            #region Monitor
            #region Monitor geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Monitor_WarrantyAndServices = 51,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Monitor_Diagnostics,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Monitor_GeneralSpecifications,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Monitor_Accessories,
            #endregion Monitor geared
            #endregion Monitor

            #region Calculator
            #region Calculator geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Calculator_WarrantyAndServices = 61,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Calculator_GeneralSpecifications,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Calculator_Accessories
            #endregion Calculator geared
            #endregion Calculator
            ,
            #region Mobile
            #region Mobile geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Mobile_WarrantyAndServices = 71,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Mobile_Diagnostics,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Mobile_GeneralSpecifications,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Mobile_Accessories,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Mobile_Storage,
            #endregion Mobile geared
            #endregion Mobile
            #region Application
            #region Common
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Common_MyDevices = 201,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Common_Profile,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Common_Settings,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Common_About,
            #endregion Common
            #endregion Application

            #region SysErrors
            /// <summary>
            /// Comes directly after NonHPPC_KeyboardAndMouse at 24, so the NonHPPC block cannot
            /// grow without a clash.
            /// </summary>
            [System.Runtime.Serialization.EnumMemberAttribute()]
            SysErrors = 25
            #endregion SysErrors
        }

        /// <summary>
        /// Same data-contract rules as SupportCategories. HPPC geared takes 0 to 5, Printer 6 to 9
        /// and NonHPPC 10 and 11, and Unknown is 12, so neither the HPPC nor the NonHPPC block can
        /// grow without changing a value.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        public enum SupportTopCategories
        {
            [System.Runtime.Serialization.EnumMemberAttribute()]
            None = -1,
            #region HPPC
            #region HPPC geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Specifications = 0,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_WarrantyAndServices,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_DiagnosticsAndTools,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Storage,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_InternetAndSecurity,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Accessories,
            #endregion HPPC geared
            #region HPPC updates
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HPPC_Updates = 101,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Printer_Updates,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Monitor_Updates,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Scanner_Updates,
            #endregion HPPC updates
            #endregion HPPC
            #region Printer
            #region Printer geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Printer_WarrantyAndServices = 6,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Printer_Diagnostics,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Printer_Specifications,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Printer_Supplies,
            #endregion Printer geared
            #endregion Printer
            #region NonHPPC
            #region NonHPPC geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NonHPPC_Specifications = 10,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NonHPPC_Accessories,
            #endregion NonHPPC geared
            #endregion NonHPPC
            #region Scanner
            #region Scanner geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Scanner_WarrantyAndServices = 21,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Scanner_Diagnostics,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Scanner_Specifications,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Scanner_Supplies,
            #endregion Scanner geared
            #endregion Scanner
            #region Monitor
            #region Monitor geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Monitor_WarrantyAndServices = 41,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Monitor_Diagnostics,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Monitor_Specifications,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Monitor_Accessories,
            #endregion Monitor geared
            #endregion Monitor
            #region Calculator
            #region Calculator geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Calculator_WarrantyAndServices = 51,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Calculator_Specifications,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Calculator_Accessories,
            #endregion Calculator geared
            #endregion Calculator
            #region Mobile
            #region Mobile geared
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Mobile_WarrantyAndServices = 61,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Mobile_Diagnostics,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Mobile_Specifications,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Mobile_Accessories,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Mobile_Storage,
            #endregion Mobile geared
            #endregion Mobile
            #region Application
            #region Common
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Common_MyDevices = 201,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Common_Profile,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Common_Settings,
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Common_About,

            #endregion Common
            #endregion Application
            /// <summary>
            /// Declared last but valued 12, directly after NonHPPC_Accessories at 11.
            /// </summary>
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Unknown = 12
        }

        #endregion
    }

}
