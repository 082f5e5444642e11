using Microsoft.Win32;
using System;
using System.Globalization;

namespace IXVEVO.SupportFramework.Common.AppProperties
{
    /// <summary>
    /// Machine and user properties shared by the support applications.
    /// </summary>
    public static class SharedCommon
    {
        /// <summary>
        /// Returns "Wow6432Node\" when the registry of this machine has the 32 bit view, otherwise an empty string.
        /// </summary>
        public static string Set64BitPath()
        {
            // Both the machine hive and the default user hive must have Wow6432Node. Callers
            // splice the result between "Software\" and the vendor key, e.g.
            // "Software\Wow6432Node\MellaDor\...", so the trailing backslash is needed. Any
            // failure gives the plain path.
            try
            {
                //check for Wow6432Node Key
                using (RegistryKey machineKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node"))
                {
                    if (machineKey != null)
                    {
                        using (RegistryKey userKey = Registry.Users.OpenSubKey(@".Default\Software\Wow6432Node"))
                        {
                            if (userKey != null)
                                return @"Wow6432Node\";
                        }
                    }
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// The language forced by the test mode (HPHC "test_lang"), or "False" when the test mode is off.
        /// </summary>
        public static string TestModeLanguage
        {
            get
            {
                try
                {
                    using (RegistryKey hphcKey = Registry.LocalMachine.OpenSubKey(@"Software\" + Set64BitPath() + @"MellaDor\HPActiveSupport\HPHC"))
                    {
                        // A missing key throws in GetValue and a non-string value throws in the
                        // cast; both end in the catch as "False".
                        return (string)hphcKey.GetValue("test_lang", "False");
                    }
                }
                catch
                {
                    return "False";
                }
            }
        }

        /// <summary>
        /// True when the operating system is 64 bit.
        /// </summary>
        public static bool Is64BitSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        /// <summary>
        /// True when the current process is 64 bit.
        /// </summary>
        public static bool Is64BitProcess
        {
            get { return Environment.Is64BitProcess; }
        }

        /// <summary>
        /// The two letter country code of the user's location.
        /// </summary>
        public static string UserLocation
        {
            get
            {
                try
                {
                    return RegionInfo.CurrentRegion.TwoLetterISORegionName;
                }
                catch
                {
                    // Used when the current region cannot be determined.
                    return "US";
                }
            }
        }

        /// <summary>
        /// The 5 letter locale of the UI language the application chose, for example en-US.
        /// </summary>
        public static string Locale
        {
            // UILanguage can also return longer names such as sr-Latn-RS, or a test-mode value
            // exactly as stored.
            get { return SupportAssistantCommon.UILanguage; }
        }

        /// <summary>
        /// The two letter code of the product line of this machine (HPSI "ProductLine"), or an empty string.
        /// </summary>
        public static string ProductLine2LetterCode
        {
            get
            {
                try
                {
                    using (RegistryKey hpsiKey = Registry.LocalMachine.OpenSubKey(@"Software\" + Set64BitPath() + @"MellaDor\HPActiveSupport\HPSI"))
                    {
                        string productLine = (string)hpsiKey.GetValue("ProductLine", "");
                        // Longer values are cut to two characters, so "ABC" gives "AB"; shorter
                        // ones come back unchanged.
                        return productLine.Length > 2 ? productLine.Substring(0, 2) : productLine;
                    }
                }
                catch
                {
                    return "";
                }
            }
        }
    }
}
