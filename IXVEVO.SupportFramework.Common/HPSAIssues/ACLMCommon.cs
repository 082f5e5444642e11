using Microsoft.Win32;
using IXVEVO.SupportFramework.Common.AppProperties;

namespace IXVEVO.SupportFramework.Common.HPSAIssues
{
    /// <summary>
    /// Folders of the Active Check (health check) engine, as the registry names them.
    /// </summary>
    public static class ACLMCommon
    {
        /// <summary>
        /// The Active Check folder (CPSS\ActiveCheck "Path").
        /// </summary>
        public static string ActiveCheckPath
        {
            get
            {
                // The key must exist. OpenSubKey returns null when it is missing, and the GetValue
                // call below then throws.
                using (RegistryKey activeCheckKey = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + @"MellaDor\CPSS\ActiveCheck"))
                {
                    // Throws InvalidCastException if "Path" holds a value that is not a string.
                    return (string)activeCheckKey.GetValue("Path");
                }
            }
        }

        /// <summary>
        /// The folder of the health check's result file for each issue, guid\ under the HPHC folder.
        /// </summary>
        public static string HealthCheckGuidPath
        {
            get
            {
                using (RegistryKey hphcKey = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPHC"))
                {
                    // The stored path must end in a backslash, since "guid\" is appended with no
                    // separator. A missing "Path" value yields just "guid\".
                    return (string)hphcKey.GetValue("Path") + @"guid\";
                }
            }
        }
    }
}
