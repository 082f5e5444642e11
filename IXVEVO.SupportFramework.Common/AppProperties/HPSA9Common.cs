using System;
using System.Management;

namespace IXVEVO.SupportFramework.Common.AppProperties
{
    /// <summary>
    /// Tells which support application is installed (HPSA 8, HPSA 9 or higher, or HPx) and what it reports of the machine.
    /// </summary>
    public static class HPSA9Common
    {
        /// <summary>
        /// Version of the installed HPSA as stored in the registry, "0.0.0.0" when it is not installed.
        /// </summary>
        public static string HPSAVersion
        {
            get
            {
                // Any exception while reading the registry counts as not installed, so the version
                // flags below fall back to HPx instead of throwing.
                try
                {
                    return SupportAssistantCommon.ApplicationVersion;
                }
                catch
                {
                    return "0.0.0.0";
                }
            }
        }

        /// <summary>
        /// True when HPSA 9 or higher is installed.
        /// </summary>
        public static bool IsHPSA9OrHigher
        {
            get { return HPSAMajorVersion >= 9; }
        }

        /// <summary>
        /// True when HPSA 8 is installed.
        /// </summary>
        public static bool IsHPSA8
        {
            get { return HPSAMajorVersion == 8; }
        }

        /// <summary>
        /// True when no HPSA 8 or higher is installed: the framework then serves HPx.
        /// </summary>
        public static bool IsHPx
        {
            get { return HPSAMajorVersion < 8; }
        }

        /// <summary>
        /// Product number of this machine (SystemSKU), or an empty string.
        /// </summary>
        public static string ProductNumber
        {
            get
            {
                try
                {
                    // Only the first row is read. A missing SystemSKU makes ToString throw, which
                    // ends in the catch and yields an empty string.
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\wmi", "Select SystemSKU from MS_SystemInformation"))
                    {
                        foreach (ManagementObject mo in searcher.Get())
                        {
                            return mo["SystemSKU"].ToString();
                        }
                    }
                }
                catch
                {
                }
                return "";
            }
        }

        /// <summary>
        /// Product line code of this machine.
        /// </summary>
        public static string ProductLineCode
        {
            get { return SharedCommon.ProductLine2LetterCode; }
        }

        public static string Set64BitPath()
        {
            return SharedCommon.Set64BitPath();
        }

        private static int HPSAMajorVersion
        {
            // Not cached: every version flag reads the registry again.
            get
            {
                Version version;
                return Version.TryParse(HPSAVersion, out version) ? version.Major : 0;
            }
        }
    }
}
