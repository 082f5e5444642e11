using System;
using System.Globalization;
using Microsoft.Win32;

namespace IXVEVO.SupportFramework.GARRIRABasicResource
{
    /// <summary>
    ///  Reads the installation and language settings of the framework.
    /// </summary>
    class csSettings
    {
        /// <summary>
        /// Returns "Wow6432Node\\" only when the 32-bit view key exists and holds a Version value,
        /// otherwise an empty string, also on any registry error. Callers splice the result between
        /// "Software\\" and the vendor key, so it must be empty or end in a backslash.
        /// </summary>
        private static String set64BitPath()
        {
            try
            {
                String wowPath = "";
                using (RegistryKey wowKey = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Velvito-Calmelix\\HPActiveSupport"))
                {
                    if (wowKey != null && wowKey.GetValue("Version", null) != null)
                    {
                        wowPath = "Wow6432Node\\";
                    }
                }
                return wowPath;
            }
            catch
            {
                return "";
            }
        }

        internal static String getCurrentLanguage()
        {
            // A test_lang value other than "false" (any case) overrides the UI culture and is
            // returned as stored, without going through getCultName.
            if (getTestModeLanguage().ToLower() != "false")
                return getTestModeLanguage();

            String cultureName = CultureInfo.CurrentUICulture.Name.ToLower();
            return getCultName(cultureName);
        }

        private static String getTestModeLanguage()
        {
            try
            {
                // A missing HPHC key leaves hphcKey null, so GetValue throws and the catch yields
                // "False". A non-string value fails the cast and yields "False" as well.
                using (RegistryKey hphcKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "Velvito-Calmelix\\HPActiveSupport\\HPHC"))
                {
                    return (String)hphcKey.GetValue("test_lang", "False");
                }
            }
            catch
            {
                return "False";
            }
        }

        private static String getCultName(String strName)
        {
            // The invariant culture has an empty Name, so it lands here as en-US.
            if (String.IsNullOrEmpty(strName))
                return "en-US";

            // Only the first two letters choose the language; the region is ignored except for pt
            // and zh. For example "fr-ca" gives "fr-FR", "pt-ao" gives "pt-PT". The input must
            // already be lowercase for the exact "pt-br" and "zh-xx" checks.
            switch (strName.Substring(0, 2))
            {
                case "ar":
                    return "ar-SA";
                case "bg":
                    return "bg-BG";
                // Catalan, Galician and Basque all fall back to Spanish resources.
                case "ca":
                    return "es-ES";
                case "gl":
                    return "es-ES";
                case "eu":
                    return "es-ES";
                case "pt":
                    if (strName == "pt-br")
                        return "pt-BR";
                    return "pt-PT";
                case "cs":
                    return "cs-CZ";
                case "da":
                    return "da-DK";
                case "et":
                    return "et-EE";
                case "nl":
                    return "nl-NL";
                case "en":
                    return "en-US";
                case "fi":
                    return "fi-FI";
                case "fr":
                    return "fr-FR";
                case "de":
                    return "de-DE";
                case "el":
                    return "el-GR";
                case "he":
                    return "he-IL";
                case "hr":
                    return "hr-HR";
                case "hu":
                    return "hu-HU";
                case "it":
                    return "it-IT";
                case "ja":
                    return "ja-JP";
                case "ko":
                    return "ko-KR";
                case "lt":
                    return "lt-LT";
                case "lv":
                    return "lv-LV";
                // All Norwegian variants share the nb-NO resources.
                case "nb":
                    return "nb-NO";
                case "no":
                    return "nb-NO";
                case "nn":
                    return "nb-NO";
                case "pl":
                    return "pl-PL";
                case "ro":
                    return "ro-RO";
                case "ru":
                    return "ru-RU";
                case "sk":
                    return "sk-SK";
                case "sl":
                    return "sl-SI";
                case "sr":
                    return "sr-BA";
                case "zh":
                    // Only zh-hk and zh-tw match exactly; any other Chinese name, such as "zh-sg"
                    // or "zh-hant", gives zh-CN.
                    if (strName == "zh-hk")
                        return "zh-HK";
                    if (strName == "zh-tw")
                        return "zh-TW";
                    return "zh-CN";
                case "es":
                    return "es-ES";
                case "sv":
                    return "sv-SE";
                case "th":
                    return "th-TH";
                case "tr":
                    return "tr-TR";
                case "uk":
                    return "uk-UA";
                default:
                    return "en-US";
            }
        }

        internal static String getAppPath()
        {
            try
            {
                using (RegistryKey diagsKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "Velvito-Calmelix\\HPActiveSupport\\GARRIRA\\Diags"))
                {
                    // a key without the value takes the default path of the catch too
                    return (String)diagsKey.GetValue("GARRIRAPath") ?? throw new InvalidOperationException("no GARRIRAPath");
                }
            }
            catch
            {
                String programFiles = Environment.GetEnvironmentVariable("programfiles");
                // A 64-bit process sees the native folder in %programfiles%, so it asks for the
                // x86 folder explicitly. A 32-bit process already gets the x86 folder there.
                if (is64Bit())
                    programFiles = Environment.GetEnvironmentVariable("ProgramFiles(x86)");

                return programFiles + "\\Velvito-Calmelix\\IXVEVO Support Framework\\Resources";
            }
        }

        internal static Boolean is64Bit()
        {
            // This is the bitness of the running process, not of Windows.
            return IntPtr.Size == 8;
        }
    }
}
