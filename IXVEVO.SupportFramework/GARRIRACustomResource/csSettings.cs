using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Xml;


using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Globalization;


namespace IXVEVO.SupportFramework.GARRIRACustomResource
{
    #region class csSettings
    /// <summary>
    /// The translations are cached per instance in transXml, so each new csSettings loads them
    /// again.
    /// </summary>
    internal class csSettings
    {
        private XmlDocument transXml;

        /// <summary>
        /// Checks to see if this is a Bidirectional language
        /// </summary>
        internal bool isBidirectionalLanguage()
        {
            try
            {
                string _currentLang = (string)getAslLanguage();
                // The language from test_lang counts too, but StartsWith is case-sensitive, so
                // "AR-SA" is not treated as bidirectional.
                if (_currentLang.StartsWith("ar") || _currentLang.StartsWith("he"))
                    return true;
                return false;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Called to get the resource translation for a particular string
        /// </summary>
        internal string getResourceTranslation(string strKey)
        {
            try
            {
                // If the resource is missing, transXml stays null. Every call then retries the
                // load and returns "" through the catch.
                if (transXml == null)
                    setTranslationFiles();
                
				if(strKey == "COMMON_Copyright")
					return  "©" + System.DateTime.Now.Year.ToString() + " MellaDor Development Company, L.P."; ;

                // The lookup path is the language element, such as "de-DE", then the key element.
                // A missing node gives null, and the resulting exception returns "".
                XmlNode xmlNode = transXml.DocumentElement.SelectSingleNode(getAslLanguage() + "/" + strKey);
                return xmlNode.InnerText;
            }
            catch
            {
                return "";
            }
        }

        /// <summary> 
        /// Sets the Translation XML
        /// </summary>
        internal void setTranslationFiles()
        {
            // The resource is looked up in the calling assembly's manifest under this exact name,
            // so the embedded file name and namespace must match it.
            Stream translation = Assembly.GetCallingAssembly().GetManifestResourceStream("IXVEVO.SupportFramework.GARRIRACustomResource.Translations.xml");
            
            if (translation != null)
            {
                transXml = new XmlDocument();
                transXml.Load(translation);
            }
        }

        internal string getAppPath()
        {
            try
            {
                RegistryKey _regXPath = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA\\Diags");
                // A key without GARRIRAPath returns null here. Only a missing key or other
                // exception reaches the default path.
                string _appPath = (string)_regXPath.GetValue("GARRIRAPath");
                _regXPath.Close();
                return _appPath;
            }
            catch
            {
                string _progFilesPath = Environment.GetEnvironmentVariable("programfiles");
                
                if(is64Bit())
                    _progFilesPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                return _progFilesPath + "\\MellaDor\\IXVEVO Support Framework\\Resources";
            }
        }

        /// <summary>
        /// Adds the Wow6432Node registry prefix if needed
        /// </summary>
        internal string set64BitPath()
        {
            try
            {
                string _64bitPath = "";
                // Unlike the basic resource version, this prefix depends only on process bitness
                // and not on a registry check.
                if (is64Bit())
                    _64bitPath = "Wow6432Node\\";
                return _64bitPath;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// is this 64BIT OS?
        /// </summary>
        internal bool is64Bit()
        {
            return IntPtr.Size == 8;
        }

        internal string getAslLanguage()
        {
            // Same as getCurrentLanguage, except that a failure reading the culture gives en-US
            // instead of throwing.
            string _testModerStr = getTestModeLanguage();

            if (_testModerStr.ToLower() != "false")
                return _testModerStr;

            try
            {
                Thread oThread = System.Threading.Thread.CurrentThread;
                
                string _currentLanguage = System.Globalization.CultureInfo.CurrentUICulture.Name.ToLower();
                return getCultName(_currentLanguage);
            }
            catch
            {
                return "en-US";
            }
        }

        private string getCultName(string strName)
        {
            if (strName == "")
                return "en-US";

            switch (strName.Substring(0, 2))
            {
                case "ar":
                    return "ar-SA";
                case "bg":
                    return "bg-BG";
                case "ca":
                    return "es-ES";
                case "gl":
                    return "es-ES";
                case "eu":
                    return "es-ES";
                case "pt":
                    {
                        if (strName == "pt-br")
                            return "pt-BR";
                        else
                            return "pt-PT";
                    }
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
                    {
                        if (strName == "zh-cn")
                            return "zh-CN";
                        else if (strName == "zh-hk")
                            return "zh-HK";
                        else if (strName == "zh-tw")
                            return "zh-TW";
                        else
                            return "zh-CN";
                    }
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
                case "hr":
                    return "hr-HR";
                default:
                    return "en-US";
            }
        }

        internal string getCurrentLanguage()
        {
            string _testModerStr = getTestModeLanguage();

            if (_testModerStr.ToLower() != "false")
                return _testModerStr;

            string _currentLanguage = System.Globalization.CultureInfo.CurrentUICulture.Name.ToLower();

            return getCultName(_currentLanguage);
        }

        internal string getTestModeLanguage()
        {
            try
            {
                using (RegistryKey hphcKey = Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPHC"))
                {
                    return (string)hphcKey.GetValue("test_lang", "False");
                }
            }
            catch
            {
                return "False";
            }
        }

        #region HC Settings File
        /// <summary>
        /// Get/Sets the hcSendData value in the Registry
        /// </summary>
        internal string hcSendData
        {
            get
            {
                try
                {
                    // The lookup runs in order: HKCU Send, then HKLM HPHC Send, then the Track
                    // flag in the Cee ini file. A value found in the later sources is copied to
                    // HKCU, so later reads stop at the first step. "undefined" is never stored.
                    // CreateSubKey creates the HKCU key even on a read.
                    string _sendInfo = (string)Registry.CurrentUser.CreateSubKey("Software\\" + set64BitPath() + "MellaDor\\HPSADiags").GetValue("Send", "");
                    if (_sendInfo == "")
                    {
                        // A missing HPHC key throws, and the catch goes straight to the ini file.
                        _sendInfo = (string)Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPHC").GetValue("Send", "");

                        if (_sendInfo == "")
                        {
                            _sendInfo = getCeementOptin();

                            if (_sendInfo != "undefined")
                                Registry.CurrentUser.CreateSubKey("Software\\" + set64BitPath() + "MellaDor\\HPSADiags").SetValue("Send", _sendInfo);
                        }
                        else
                        {
                            Registry.CurrentUser.CreateSubKey("Software\\" + set64BitPath() + "MellaDor\\HPSADiags").SetValue("Send", _sendInfo);
                        }
                    }

                    return _sendInfo;
                }
                catch
                {
                    string _sendInfo = getCeementOptin();

                    if (_sendInfo != "undefined")
                        Registry.CurrentUser.CreateSubKey("Software\\" + set64BitPath() + "MellaDor\\HPSADiags").SetValue("Send", _sendInfo);

                    return _sendInfo;
                }
            }

            set
            {
                // Exceptions from the registry write leave the ini file unchanged and propagate.
                // Any value other than "Yes" sets Track=0.
                Registry.CurrentUser.CreateSubKey("Software\\" + set64BitPath() + "MellaDor\\HPSADiags").SetValue("Send", value);

                if (value == "Yes")
                    setCeementOptin(true);
                else
                    setCeementOptin(false);
            }
        }

        internal bool firstLaunch
        {
            get
            {
                try
                {
                    // A missing key, a missing value or anything other than the string "1" counts
                    // as a first launch.
                    string _firstLaunch = (string)Registry.CurrentUser.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA\\Diags\\Battery").GetValue("FirstLaunch");

                    if (_firstLaunch != "1")
                        return true;

                    return false;
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                try
                {
                    // The assigned value is ignored: any assignment records "1". Failures are
                    // swallowed.
                    RegistryKey _firstLaunchKey = Registry.CurrentUser.CreateSubKey("Software\\" + set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA\\Diags\\Battery");
                    _firstLaunchKey.SetValue("FirstLaunch", "1");
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// getScriptsDir
        /// </summary>
        internal string getScriptsDir()
        {
            // The result ends in a backslash, so callers append only a file name.
            return Environment.GetEnvironmentVariable("windir") + "\\help\\oem\\scripts\\";
        }

        /// <summary>
        /// Set the Ceement OptIn
        /// </summary>
        private void setCeementOptin(bool bSend)
        {
            try
            {
                string _ceeFile = (string)Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\SDPApp").GetValue("CeeIniFile");

                // The whole path is lowercased so the variable matches in any case. Windows paths
                // are case-insensitive, so the file is still found.
                if (_ceeFile.ToLower().Contains("%programdata%"))
                    _ceeFile = _ceeFile.ToLower().Replace("%programdata%", Environment.GetEnvironmentVariable("programdata"));

                if (File.Exists(_ceeFile))
                {
                    string _ceeData = File.ReadAllText(_ceeFile);

                    // Every occurrence is replaced. If neither text is present, the file is
                    // rewritten unchanged, as ASCII.
                    if (bSend)
                        _ceeData = _ceeData.Replace("Track=0", "Track=1");
                    else
                        _ceeData = _ceeData.Replace("Track=1", "Track=0");

                    File.WriteAllText(_ceeFile, _ceeData, System.Text.Encoding.ASCII);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get the Ceement OptIn
        /// </summary>
        private string getCeementOptin()
        {
            try
            {
                string _ceeFile = (string)Registry.LocalMachine.OpenSubKey("Software\\" + set64BitPath() + "MellaDor\\SDPApp").GetValue("CeeIniFile");
				
                if (_ceeFile.ToLower().Contains("%programdata%"))
                    _ceeFile = _ceeFile.ToLower().Replace("%programdata%", Environment.GetEnvironmentVariable("programdata"));

                if (File.Exists(_ceeFile))
                {
                    string _ceeData = File.ReadAllText(_ceeFile);

                    // When both flags appear, Track=1 wins. With neither, or with no file, the
                    // result is "undefined".
                    if (_ceeData.IndexOf("Track=1") != -1)
                        return "Yes";
                    else if (_ceeData.IndexOf("Track=0") != -1)
                        return "No";
                }

                return "undefined";
            }
            catch
            {
                return "undefined";
            }
        }
        #endregion

        /// <summary>
        /// launchSolutionViewer
        /// </summary>
        internal void launchSolutionViewer(string topicID, string path)
        {
            try
            {
                Process _pr = new Process();

                // The path is quoted but topicID is not, so a topicID containing spaces splits
                // into several arguments.
                ProcessStartInfo _psInfo = new ProcessStartInfo()
                {
                    FileName = getAppPath() + "\\XMLViewerGARRIRA.exe",
                    Arguments = topicID + " \"" + path + "\"",
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                _pr.StartInfo = _psInfo;

                _pr.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Customer Feedback
        /// </summary>
        //Checks to see if CF is available
        internal static bool isCFAvailable()
        {
            try
            {
                string _cfValidator = @"\MellaDor\IXVEVO Customer Feedback\HPCF.exe";
                string _progFiles = Environment.GetEnvironmentVariable("ProgramFiles");
                string _progFiles64 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");

                // The x86 location is checked before ProgramFiles. Either one is enough.
                if (File.Exists(_progFiles64 + _cfValidator))
                    return true;

                if (File.Exists(_progFiles + _cfValidator))
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }

        public csSettings()
        {
        }
    }
    #endregion
}
