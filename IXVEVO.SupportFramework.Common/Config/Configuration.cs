using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Microsoft.Win32;
using System.Threading;
using System.Text.RegularExpressions;

using IXVEVO.SupportFramework.Common.Utilities;
using IXVEVO.SupportFramework.Common.Security;
using IXVEVO.SupportFramework.Common.AppProperties;

namespace IXVEVO.SupportFramework.Common.Config
{
	/// <summary>
	/// Process-wide singleton. It loads the localization XML and the configuration XML embedded in
	/// a signature-checked assembly, then builds each section lazily from the shared document.
	/// </summary>
	public class Configuration
	{
		static string _mainAppPath = SupportAssistantCommon.MainAppPath;
		private static XmlDocument _GARRIRAConfig;								// Stores the configuration contents
		private static XmlDocument         _localizations = new XmlDocument();	// Stores the localization file contents
		private bool _firstLoad = true;
		/// <summary>
		/// These flags are set after every successful config load and cleared once the matching
		/// section has been rebuilt.
		/// </summary>
		private bool _loadGeneralConfig = false;
		private bool _loadWarrantyConfig = false;
		private bool _loadTroubleshootConfig = false;
		private bool _loadMaintainConfig = false;

		private XmlDocument _GARRIRAContact = new XmlDocument();

		private static volatile Configuration _instance;
		private static readonly object _instanceLock = new object();

		private string _currentLoadedLang;

		#region  Class level variables
		private General       _generalConfig;
		private static Warranty      _warrantyConfig;
		private static Troubleshoot  _troubleshootConfig;
		private static Maintain      _maintainConfig;

		static int ERROR_SUCCESS = 0;
		#endregion

		#region  constructor
		private Configuration() { }
		#endregion

		#region Properties

		#region Singleton
		private bool FirstLoad
		{
			get
			{
				lock (_instanceLock)
				{
					return _firstLoad;
				}
			}
			set
			{
				lock (_instanceLock)
				{
					_firstLoad = value;
				}
			}
		}

		/// <summary>
		/// The lock is taken on every read, so the instance is created once even under concurrent
		/// first access.
		/// </summary>
		public static Configuration Instance
		{
			get
			{
				lock (_instanceLock)
				{
					if (_instance == null)
					{
						if (DebugLog.IsDebug)
						{
							DebugLog.LogDebugMessage("[Configuration] [Instance] Create Configuration Instance since it has not been created yet.", DebugLog.IndentType.None);
						}

						_instance = new Configuration();
					}
				}

				return _instance;
			}
		}
		#endregion Singleton

		public string CurrentLoadedLang
		{
			get
			{
				return _currentLoadedLang;
			}
		}

		public Configuration.General GeneralConfig
		{
			get
			{
				// The unlocked FirstLoad check is repeated inside Load under the lock, so
				// concurrent first reads load only once. The section is parsed once per Load and
				// stays null if loading failed.
				if (FirstLoad)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [GeneralConfig] Load config file since it hasn't been loaded yet.", DebugLog.IndentType.None);
					}

					Load();
				}

				lock (_instanceLock)
				{
					if (_loadGeneralConfig)
					{
						if (DebugLog.IsDebug)
						{
							DebugLog.LogDebugMessage("[Configuration] [GeneralConfig] Load General config since it hasn't been loaded yet.", DebugLog.IndentType.None);
						}

						_generalConfig = new General();
						_generalConfig.Load(_GARRIRAConfig);
						_loadGeneralConfig = false;
					}
				}

				return _generalConfig;
			}
		}

		public Configuration.Warranty WarrantyConfig
		{
			get
			{
				if (FirstLoad)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [WarrantyConfig] Load config file since it hasn't been loaded yet.", DebugLog.IndentType.None);
					}

					Load();
				}

				lock (_instanceLock)
				{
					if (_loadWarrantyConfig)
					{
						if (DebugLog.IsDebug)
						{
							DebugLog.LogDebugMessage("[Configuration] [WarrantyConfig] Load Warranty config since it hasn't been loaded yet.", DebugLog.IndentType.None);
						}

						// The field must be assigned before Load runs, because Warranty.Load
						// stores the backup list through this static field rather than through the
						// new object.
						_warrantyConfig = new Warranty();
						_warrantyConfig.Load();
						_loadWarrantyConfig = false;
					}
				}

				return _warrantyConfig;
			}
		}

		public Configuration.Troubleshoot TroubleshootConfig
		{
			get
			{
				if (FirstLoad)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [TroubleshootConfig] Load config file since it hasn't been loaded yet.", DebugLog.IndentType.None);
					}

					Load();
				}

				lock (_instanceLock)
				{
					if (_loadTroubleshootConfig)
					{
						if (DebugLog.IsDebug)
						{
							DebugLog.LogDebugMessage("[Configuration] [TroubleshootConfig] Load Troubleshoot config since it hasn't been loaded yet.", DebugLog.IndentType.None);
						}

						_troubleshootConfig = new Troubleshoot();
						_troubleshootConfig.Load(_GARRIRAConfig);
						_loadTroubleshootConfig = false;
					}
				}

				return _troubleshootConfig;
			}
		}

		public Configuration.Maintain MaintainConfig
		{
			get
			{
				if (FirstLoad)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [MaintainConfig] Load config file since it hasn't been loaded yet.", DebugLog.IndentType.None);
					}

					Load();
				}

				lock (_instanceLock)
				{
					if (_loadMaintainConfig)
					{
						if (DebugLog.IsDebug)
						{
							DebugLog.LogDebugMessage("[Configuration] [MaintainConfig] Load Maintain config since it hasn't been loaded yet.", DebugLog.IndentType.None);
						}

						_maintainConfig = new Maintain();
						_maintainConfig.Load(_GARRIRAConfig);
						_loadMaintainConfig = false;
					}
				}

				// This fallback applies only when no Maintain object exists, for example after a
				// failed load. A config without a MAINTAIN node still yields an object whose
				// sections are null.
				if (_maintainConfig == null)
				{
					_maintainConfig = new Maintain(true);
				}

				return _maintainConfig;
			}
		}

		public XmlDocument Localizations
		{
			get
			{
				return _localizations;
			}
		}
		#endregion

		/// <summary>
		/// Without reload, files are read only on the first call. The flag is cleared before
		/// loading, so a failed load is not retried by the property getters; only Load(true) tries
		/// again. Failures are logged and swallowed, leaving the previous document in place.
		/// </summary>
		public void Load(bool reload = false)
		{
			lock (_instanceLock)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [Load()]", DebugLog.IndentType.None);
				}

				try
				{
					if (reload)
					{
						if (DebugLog.IsDebug)
						{
							DebugLog.LogDebugMessage("[Configuration] [Load()]: Reload.", DebugLog.IndentType.None);
						}

						FirstLoad = false;

						// Load localize file:		
						LoadLocalizationFile();
						LoadGARRIRAConfigFile();
					}
					else if (FirstLoad)
					{
						if (DebugLog.IsDebug)
						{
							DebugLog.LogDebugMessage("[Configuration] [Load()]: First load.", DebugLog.IndentType.None);
						}

						FirstLoad = false;
						// Localizations load before the config document. The sections built from
						// it later drop entries whose titles have no translation.
						LoadLocalizationFile();
						LoadGARRIRAConfigFile();
					}
				}
				catch (Exception ex)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [Load()] Exception: " + ex.Message, DebugLog.IndentType.None);
					}
					return;
				}
			}
		}

        /// <summary>
        /// Returns "" when the node is missing or the name is not a valid XPath step; the name goes
        /// into the query unescaped.
        /// </summary>
        public string GetLocalization(string name)
		{
			try
			{
				return _localizations.SelectSingleNode("/LOCALIZATION/" + name).InnerText;
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// Static twin of GetLocalization for the nested section classes, with the same "" result
		/// on failure.
		/// </summary>
		internal static string GetLocalizationForSubType(string name)
		{
			try
			{
				return _localizations.SelectSingleNode("/LOCALIZATION/" + name).InnerText;
			}
			catch
			{
				return "";
			}
		}

        /// <summary>
        /// Expands %NAME% environment references, matching names ignoring case and replacing every
        /// occurrence. Example: with TEMP set to X, "%temp%\a.exe" becomes "X\a.exe". An empty path
        /// returns "", and a null path or any exception also yields "".
        /// </summary>
        public static string GetExecutablePath(string path)
		{
			try
			{
				if (path.Equals(""))
				{
					return "";
				}

				IDictionary environmentVariables = System.Environment.GetEnvironmentVariables();
				foreach (string key in environmentVariables.Keys)
				{
					while (path.ToLower().Contains("%" + key.ToLower() + "%"))
					{
						int startIndex = path.ToLower().IndexOf("%" + key.ToLower() + "%");
						// Adding 2 to the name length skips both percent signs.
						path = path.Substring(0, startIndex) + environmentVariables[key] + path.Substring(startIndex + key.Length + 2);
					}
				}

				return path;
			}
			catch (Exception ex)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [GetExecutablePath] Exception: " + ex.Message, DebugLog.IndentType.None);
				}
				return "";
			}
		}

		/// <summary>
		/// Returns the text between the first pair of double quotes. Example: "\"tool.exe\" /s"
		/// gives tool.exe. Null or empty input is returned as is; input with no quote throws inside
		/// and yields "".
		/// </summary>
		public static string GetExecutableName(string command)
		{
			try
			{
				if (command == "" || command == null)
				{
					return command;
				}

				string[] parts = command.Split('"');
				return parts[1];
			}
			catch (Exception ex)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [GetExecutableName()] Exception: " + ex.Message, DebugLog.IndentType.None);
				}
				return "";
			}
		}

		/// <summary>
		/// Returns what follows the closing quote, up to any further quote, with the leading space
		/// included. Example: "\"tool.exe\" /s" gives " /s". Input with fewer than two quotes gives
		/// "", and so does null, through the catch.
		/// </summary>
		public static string GetExecutableArguments(string command)
		{
			try
			{
				string[] parts = command.Split('"');
				string arguments = "";
				if (parts.Length > 2)
				{
					arguments = parts[2];
				}
				return arguments;
			}
			catch (Exception ex)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [GetExecutableArguments()] Exception: " + ex.Message, DebugLog.IndentType.None);
				}
				return "";
			}
		}

		/// <summary>
		/// Looks for Resources\Translations\&lt;UI language&gt;\localize_&lt;locale&gt;.xml and
		/// falls back to the en-US file. If neither exists, the previous contents stay. On first
		/// load that is an empty document, so every lookup returns "" and every title counts as
		/// untranslated.
		/// </summary>
		private void LoadLocalizationFile()
		{
			try
			{
				string filename = Path.Combine(_mainAppPath, Path.Combine("Resources\\Translations\\", Path.Combine(SupportAssistantCommon.UILanguage, "localize_" + SharedCommon.Locale + ".xml")));
				string loadedLang = SupportAssistantCommon.UILanguage;

				if (!File.Exists(filename))
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [LoadLocalizationFile()] File doesn't exist: " + filename, DebugLog.IndentType.None);
					}

					filename = Path.Combine(_mainAppPath, "Resources\\Translations\\en-US\\localize_en-US.xml");
					// The language is reported as en-US as soon as the fallback is chosen, even if
					// that file is also missing.
					_currentLoadedLang = "en-US";
					loadedLang = "en-US";
				}

				if (File.Exists(filename))
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [LoadLocalizationFile()] To load: " + filename, DebugLog.IndentType.None);
					}

					_localizations.Load(filename);
					_currentLoadedLang = loadedLang;
				}
			}
			catch (Exception ex)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [LoadLocalizationFile()] Exception: " + ex.Message, DebugLog.IndentType.None);
				}
			}
		}

		/// <summary>
		/// Also false for an empty name, since "/LOCALIZATION/" alone is not a valid query and
		/// throws.
		/// </summary>
		private static bool IsLocalized(string name)
		{
			try
			{
				return !(_localizations.SelectSingleNode("/LOCALIZATION/" + name) == null);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Picks the highest-numbered config assembly and loads it only after its signature check
		/// passes. Any failure, including a missing folder or a file name that does not parse,
		/// returns null so the caller can retry.
		/// </summary>
		private Assembly LoadGARRIRAConfigAssembly()
		{
			try
			{
				string configFileName = "GARRIRA_Config" + GetMaxVersion(GetLoadedAssemblies()) + ".dll";
				string fullConfigFileName = Path.Combine(_mainAppPath, "Resources\\GARRIRAConfig\\" + configFileName);
				if (Validation.VerifyHPSignature(fullConfigFileName))
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [LoadGARRIRAConfigAssembly()] To load: " + configFileName, DebugLog.IndentType.None);
					}

					return Assembly.Load(File.ReadAllBytes(fullConfigFileName));
				}
				else
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [LoadGARRIRAConfigAssembly()] Exception: " + ex.Message, DebugLog.IndentType.None);
				}
				return null;
			}
		}

		/// <summary>
		/// Makes up to three attempts in total, 1.5 seconds apart, before throwing; Load catches
		/// the exception.
		/// </summary>
		private void LoadGARRIRAConfigFile()
		{			
			Assembly resourcesAssembly = LoadGARRIRAConfigAssembly();

			int retryCounter = 0;

			while (retryCounter < 2 && resourcesAssembly == null)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [LoadGARRIRAConfigFile()] Failed to load GARRIRA_Config.dll. Try to reload it.", DebugLog.IndentType.None);
				}

				Thread.Sleep(1500);

				resourcesAssembly = LoadGARRIRAConfigAssembly();
				retryCounter++;
			}

			if (resourcesAssembly == null)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [LoadGARRIRAConfigFile()] Could not load the Configuration DLL.", DebugLog.IndentType.None);
				}

				throw new Exception("Could not load the Configuration DLL.");
			}

			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("[Configuration] [LoadGARRIRAConfigFile()] GARRIRA_Config.dll is loaded successfully.", DebugLog.IndentType.None);
			}

			// read into config file...
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("[Configuration] [LoadGARRIRAConfigFile()] To read config xml from provided assembly.", DebugLog.IndentType.None);
			}

			// The embedded resource name must match exactly. If it is missing, the stream is null,
			// the reader constructor throws, and the section flags below stay unset.
			Stream manifestResourceStream = resourcesAssembly.GetManifestResourceStream("GARRIRA_Config.GARRIRA_CONFIG.xml");
			StreamReader readStream = new StreamReader(manifestResourceStream);
			_GARRIRAConfig = new XmlDocument();
			_GARRIRAConfig.LoadXml(readStream.ReadToEnd());

			// close...
			readStream.Close();
			readStream.Dispose();
			manifestResourceStream.Close();
			manifestResourceStream.Dispose();
			resourcesAssembly = null;

			// Set last, so each section is re-parsed from the new document on its next property
			// read and never from a half-loaded one.
			_loadGeneralConfig = true;
			_loadWarrantyConfig = true;
			_loadTroubleshootConfig = true;
			_loadMaintainConfig = true;
		}

		/// <summary>
		/// Collects every file whose name contains GARRIRA_Config, except the unnumbered
		/// GARRIRA_Config.dll, which is compared case-sensitively. Each match must be named
		/// GARRIRA_Config&lt;number&gt;.dll, since GetMaxVersion parses the rest as an integer.
		/// </summary>
		private ArrayList GetLoadedAssemblies()
		{
			string folder = Path.Combine(_mainAppPath, "Resources\\GARRIRAConfig");
			DirectoryInfo directoryInfo = new DirectoryInfo(folder);
			FileInfo[] files = directoryInfo.GetFiles();

			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("[Configuration] [GetLoadedAssemblies()] files in folder: " + folder, DebugLog.IndentType.None);
			}

			ArrayList assemblyFileNames = new ArrayList();
			for (int i = 0; i < files.Length; i++)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [GetLoadedAssemblies()] " + files[i].Name, DebugLog.IndentType.None);
				}

				if (files[i].Name.IndexOf("GARRIRA_Config") != -1 && !files[i].Name.Equals("GARRIRA_Config.dll"))
				{
					assemblyFileNames.Add(files[i].Name);
				}
			}

			return assemblyFileNames;
		}

		/// <summary>
		/// Compares numerically, so GARRIRA_Config12.dll beats GARRIRA_Config3.dll. An empty list
		/// gives "0", and a name whose remainder is not an integer throws FormatException.
		/// </summary>
		public string GetMaxVersion(ArrayList fileNames)
		{
			int max = 0;
			for (int i = 0; i < fileNames.Count; i++)
			{
				int temp = Convert.ToInt32((fileNames[i].ToString().Replace("GARRIRA_Config", "")).Replace(".dll", ""));
				if (temp > max)
				{
					max = temp;
				}
			}
			return max.ToString();
		}

		private bool CheckExpired(DateTime dt)
		{
			if (dt.CompareTo(DateTime.Now) < 0)
			{
				return true;
			}
			return false;
		}

		private static bool IsResourceValid(string serviceName)
		{
			if (_troubleshootConfig.GetResource(serviceName) == null)
			{
				return false;
			}
			return true;
		}

		public class General
		{
			private string name;
			public string Name
			{
				get
				{
					return this.name;
				}
			}

			private string version;
			public string Version
			{
				get
				{
					return this.version;
				}
			}

			private string date;
			public string Date
			{
				get
				{
					return this.date;
				}
			}

			private ArrayList products;
			public ArrayList Products
			{
				get
				{
					return this.products;
				}
			}

			private string surveyPctContactOption;
			public string SurveyPctContactOption
			{
				get
				{
					return this.surveyPctContactOption;
				}
			}

			private string surveyPctDefault;
			public string SurveyPctDefault
			{
				get
				{
					return this.surveyPctDefault;
				}
			}

			private string surveyProgram;
			public string SurveyProgram
			{
				get
				{
					return this.surveyProgram;
				}
			}

			/// <summary>
			/// A missing GENERAL node leaves every field null rather than "", including Products.
			/// Missing child elements become "".
			/// </summary>
			public void Load(XmlDocument config)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [General] [Load()]", DebugLog.IndentType.None);
				}

				// The XmlNodeList indexer yields null for an empty list, which the check below
				// relies on.
				XmlNode generalNode = config.SelectNodes("/GARRIRA_CONFIG/GENERAL")[0];
				if (generalNode == null)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [General] [Load()] No /GARRIRA_CONFIG/GENERAL node!", DebugLog.IndentType.None);
					}

					return;
				}

				this.name = generalNode["GARRIRAName"] != null ? generalNode["GARRIRAName"].InnerText : "";
				this.version = generalNode["ConfigVersion"] != null ? generalNode["ConfigVersion"].InnerText : "";
				this.date = generalNode["Date"] != null ? generalNode["Date"].InnerText : "";
				this.surveyPctContactOption = generalNode["SurveyPctContactOption"] != null ? generalNode["SurveyPctContactOption"].InnerText : "";
				this.surveyPctDefault = generalNode["SurveyPctDefault"] != null ? generalNode["SurveyPctDefault"].InnerText : "";
				this.surveyProgram = generalNode["SurveyProgram"] != null ? generalNode["SurveyProgram"].InnerText : "";
				
				XmlNodeList productNodes = generalNode.SelectNodes("ProductLine");
				ArrayList prodLines = new ArrayList();

				foreach (XmlNode node in productNodes)
				{
					prodLines.Add(node.InnerText);
				}

				this.products = prodLines;
			}
		}

		public class Maintain
		{
			private Analysis analysis;
			public Analysis AnalysisSection
			{
				get {return analysis;}
			}

			private Categories cat;
			public Categories CategoriesSection 
			{
				get {return cat;}
			}

			public Maintain() { }

			/// <summary>
			/// With true, supplies built-in defaults for when no section is available; with false,
			/// both sections stay null.
			/// </summary>
			public Maintain(bool useHardCodeConfig)
			{
				if (!useHardCodeConfig)
				{
					return;
				}

				this.cat = new Maintain.Categories();
				this.cat.CategoriesList = new ArrayList();

				this.analysis = new Analysis();
				this.analysis.GARRIRARetry = "3";
				this.analysis.ACTimeout = "30";
				this.analysis.Md5ServiceURL = "https://support.example/core-services/checksum/%country%/%lang%/%itemid%";
				this.analysis.StateDataResultsMax = 3;
				this.analysis.UEFIResultsMaxDays = 100;
				this.analysis.CustomerProfile = "1";
				this.analysis.CPInclusionList = "US";
				this.analysis.CPExclusionList = "";
				this.analysis.MyServicesCountries = "US";
				this.analysis.MyServicesVersion = "2.0.0.0";
				this.analysis.VAButtonText = "txt_VAButtonText";
			}

			/// <summary>
			/// A missing MAINTAIN node leaves both sections null. Analysis is replaced only when
			/// its node exists.
			/// </summary>
			public void Load(XmlDocument config)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [Maintain] [Load()]", DebugLog.IndentType.None);
				}

				XmlNode maintainNode = config.SelectNodes("/GARRIRA_CONFIG/MAINTAIN")[0];
				if (maintainNode == null)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [Maintain] [Load()] No /GARRIRA_CONFIG/MAINTAIN node!", DebugLog.IndentType.None);
					}

					return;
				}

				XmlNode analysisNode = maintainNode["Analysis"];
				if (analysisNode != null)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [Maintain] [Load()] Load Analysis node.", DebugLog.IndentType.None);
					}

					this.analysis = new Analysis();
					this.analysis.GARRIRARetry = analysisNode["GARRIRARetry"] != null ? analysisNode["GARRIRARetry"].InnerText : "";
					this.analysis.ACTimeout = analysisNode["ACTimeout"] != null ? analysisNode["ACTimeout"].InnerText : "";
					this.analysis.Md5ServiceURL = analysisNode["Md5ServiceURL"] != null ? analysisNode["Md5ServiceURL"].InnerText : "";
					// The defaults 3 and 100 apply only when the element is absent. An empty or
					// non-numeric value makes int.Parse throw out of this method.
					this.analysis.StateDataResultsMax = analysisNode["StateDataResultsMax"] != null ? int.Parse(analysisNode["StateDataResultsMax"].InnerText) : 3;
					this.analysis.UEFIResultsMaxDays = analysisNode["UEFIResultsMaxDays"] != null ? int.Parse(analysisNode["UEFIResultsMaxDays"].InnerText) : 100;
					this.analysis.CustomerProfile = analysisNode["CustomerProfile"] != null ? analysisNode["CustomerProfile"].InnerText : "";
					this.analysis.CPInclusionList = analysisNode["CPInclusionList"] != null ? analysisNode["CPInclusionList"].InnerText : "";
					this.analysis.CPExclusionList = analysisNode["CPExclusionList"] != null ? analysisNode["CPExclusionList"].InnerText : "";
					this.analysis.MyServicesCountries = analysisNode["MyServicesCountries"] != null ? analysisNode["MyServicesCountries"].InnerText : "";
					this.analysis.MyServicesVersion = analysisNode["MyServicesVersion"] != null ? analysisNode["MyServicesVersion"].InnerText : "";
					this.analysis.VAButtonText = analysisNode["VAButtonText"] != null ? analysisNode["VAButtonText"].InnerText : "";

					// StopwordsRef holds the localized text found under the key, not the key
					// itself, and stays null when no key is given.
					string stopwordsRef = analysisNode["StopwordsRef"] != null ? analysisNode["StopwordsRef"].InnerText : "";
					if (!string.IsNullOrEmpty(stopwordsRef))
					{
						this.analysis.StopwordsRef = GetLocalizationForSubType(stopwordsRef);
					}
				}

				this.cat = new Maintain.Categories();
				this.cat.CategoriesList = new ArrayList();

				XmlNodeList xnl = maintainNode.SelectNodes("Categories/Category");
				if (xnl != null)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [Maintain] [Load()] Load Categories/Category node list.", DebugLog.IndentType.None);
					}

					foreach(XmlNode node in xnl)
					{
						Categories.Category category = new Categories.Category();
						category.Name = node["Name"] != null ? node["Name"].InnerText : "";
						category.Maps = new ArrayList();

						foreach(XmlNode map in node.SelectNodes("Map"))
						{
							category.Maps.Add(map.InnerText);
						}

						this.cat.CategoriesList.Add(category);

						// Search is set after the category was added; the list holds the same
						// object, so the value still shows there.
						string searchItems = node["Search"] != null ? node["Search"].InnerText : "";
						if (!string.IsNullOrEmpty(searchItems))
						{
							category.Search = GetLocalizationForSubType(searchItems);
						}
					}
				}

				this.cat.CriticalSection = new Categories.Critical();
				this.cat.CriticalSection.Maps = new ArrayList();

				XmlNodeList criticalMapNodes = maintainNode.SelectNodes("Categories/Critical/Map");
				if (criticalMapNodes != null)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [Maintain] [Load()] Load Categories/Critical/Map node list.", DebugLog.IndentType.None);
					}

					foreach (XmlNode node in criticalMapNodes)
					{
						this.cat.CriticalSection.Maps.Add(node.InnerText);
					}
				}

				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [Maintain] [Load()] END", DebugLog.IndentType.None);
				}
			}

			public class Analysis
			{
				private string garriraRetry;
				private string acTimeout;
				private string md5ServiceURL;
				private int stateDataResultsMax;
				private int uEFIResultsMaxDays;
				private string customerProfile;
				private string cpInclusionList;
				private string cpExclusionList;
				private string myServicesCountries;
				private string myServicesVersion;
				private string vAButtonText;
				private string stopwordsRef;

				public int StateDataResultsMax
				{
					get {return this.stateDataResultsMax;}
					set { this.stateDataResultsMax = value;}
				}

				public int UEFIResultsMaxDays
				{
					get { return this.uEFIResultsMaxDays; }
					set { this.uEFIResultsMaxDays = value; }
				}

				public string GARRIRARetry
				{
					get {return this.garriraRetry;}
					set { this.garriraRetry = value;}
				}

				public string ACTimeout
				{
					get {return this.acTimeout;}
					set { this.acTimeout = value;}
				}

				public string Md5ServiceURL
				{
					get {return this.md5ServiceURL;}
					set { this.md5ServiceURL = value;}
				}

				public string CustomerProfile
				{
					get { return this.customerProfile; }
					set { this.customerProfile = value; }
				}

				public string CPInclusionList
				{
					get { return this.cpInclusionList; }
					set { this.cpInclusionList = value; }
				}

				public string CPExclusionList
				{
					get { return this.cpExclusionList; }
					set { this.cpExclusionList = value; }
				}

				public string MyServicesCountries
				{
					get { return this.myServicesCountries; }
					set { this.myServicesCountries = value; }
				}

				public string MyServicesVersion
				{
					get { return this.myServicesVersion; }
					set { this.myServicesVersion = value; }
				}

				public string VAButtonText
				{
					get { return this.vAButtonText; }
					set { this.vAButtonText = value; }
				}

				public string StopwordsRef
				{
					get { return this.stopwordsRef; }
					set { this.stopwordsRef = value; }
				}
			}

			public class Categories
			{
				private ArrayList categories;
				public ArrayList CategoriesList
				{
					get
					{
						return this.categories;
					}
					set
					{
						this.categories = value;
					}
				}

				private Critical critical;
				public Critical CriticalSection
				{
					get
					{
						return this.critical;
					}
					set
					{
						this.critical = value;
					}
				}

				[DataContract]
				public class Category
				{
					private string name;
					[DataMember]
					public string Name
					{
						get
						{
							return this.name;
						}
						set
						{
							this.name = value;
						}
					}

					private ArrayList maps;
					[DataMember]
					public ArrayList Maps
					{
						get
						{
							return this.maps;
						}
						set
						{
							this.maps = value;
						}
					}

					private string search;
					[DataMember]
					public string Search
					{
						get
						{
							return this.search;
						}
						set
						{
							this.search = value;
						}
					}
				}

				public class Critical
				{
					private ArrayList maps;
					public ArrayList Maps
					{
						get
						{
							return this.maps;
						}
						set
						{
							this.maps = value;
						}
					}
				}
			}	
		}

		public class Troubleshoot
		{
			private List<Resource> resources = new List<Resource>();
		    private XmlDocument _config;

			internal static object _classLock = new object();

			/// <summary>
			/// Device serial lists are read first, because Resource.IsValid consults them while
			/// Load builds the resource list.
			/// </summary>
			public Troubleshoot()
			{
				GetDeviceSNFullList();
			}

			public List<Resource> Resources
			{
				get
				{
					return this.resources;
				}
			}

			/// <summary>
			/// A serial missing from the relevant list triggers a registry re-read and a full
			/// reparse before filtering, so devices registered after the last load are picked up.
			/// If the per-user devices key never existed, the remote list stays null and every
			/// remote call reparses.
			/// </summary>
			public List<Resource> GetResourcesForDevice(string deviceSN, bool isRemote)
			{
				if (resources == null)
				{
					return null;
				}

				// If local and remote checking servcie is created but has not been finished, system may still not capture result that we need.
				// So reload troubleshootConfig.
				bool foundInAllServiceList = false;
				lock (_classLock)
            	{
					if (isRemote)
					{
						if (HKCU_SN_List != null && HKCU_SN_List.Contains(deviceSN))
						{
							foundInAllServiceList = true;
						}
					}
					else
					{
						if (HKLM_SN_List != null && HKLM_SN_List.Contains(deviceSN))
						{
							foundInAllServiceList = true;
						}
					}
				}
				if (!foundInAllServiceList)
				{
					lock (_classLock)
					{
						GetDeviceSNFullList();
						Load(this._config);
					}
				}

				// add log
				StringBuilder sing = new StringBuilder();
				sing.Append(string.Format("[Configuration] [Troubleshoot] [GetResourcesForDevice] Resources for device {0}: ", deviceSN));
				int i = 1;

				List<Resource> res = new List<Resource>();			
				lock (_classLock)
				{
					foreach (Resource resource in resources)
					{
						if (resource.IsValidForDevice(deviceSN, isRemote))
						{
							res.Add(resource);
							sing.Append(string.Format("({0}) {1}; ", i++, resource.Name));
						}
					}
				}

				// add log
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage(sing.ToString(), DebugLog.IndentType.None);
				}

				// add log	
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("---------------------------------------------------------------------------------------", DebugLog.IndentType.None);
				}

				return res;
			}

			/// <summary>
			/// Returns the first case-insensitive name match, or null for an empty name or no
			/// match.
			/// </summary>
			public Resource GetResource(string name)
			{
				if (string.IsNullOrEmpty(name))
				{
					return null;
				}

				lock (_classLock)
				{
					for (int i = 0; i < resources.Count; i++)
					{
						if (string.Compare(resources[i].Name, name, true) == 0)
						{
							return resources[i];
						}
					}
				}

				return null;
			}

			public void Load(XmlDocument config)
			{
			    // The list is cleared and rebuilt, so a reparse replaces every resource object.
			    // Only resources with a translated Title that also pass IsValid are kept.
			    resources.Clear();
		        _config = config;

				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [Troubleshoot] [Load()]", DebugLog.IndentType.None);
				}

				XmlNode troubleshootNode = _GARRIRAConfig.SelectNodes("/GARRIRA_CONFIG/TROUBLESHOOT")[0];
				if (troubleshootNode == null)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [Troubleshoot] [Load()] No /GARRIRA_CONFIG/TROUBLESHOOT node. To return.", DebugLog.IndentType.None);
					}

					return;
				}

				XmlNodeList xnl = troubleshootNode.SelectNodes("Resource");
				if (xnl == null)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [Troubleshoot] [Load()] No Resource node. To return.", DebugLog.IndentType.None);
					}

					return;
				}

				foreach( XmlNode resNode in xnl)
				{
					//xnl contains nodes that do not fit into the Resource class define
					//Knowing this, we need to skips those nodes. For now, we can use title since none of these nodes contain Title
					if (resNode["Title"] == null)
					{
						if (DebugLog.IsDebug)
						{
							DebugLog.LogDebugMessage(string.Format("[Configuration] [Troubleshoot] [Load()] Resource ({0}) without a Title. Don't show it!", resNode["Name"]), DebugLog.IndentType.None);
						}

						continue;
					}

					if (!IsLocalized(resNode["Title"].InnerText))
					{
						if (DebugLog.IsDebug)
						{
							DebugLog.LogDebugMessage(string.Format("[Configuration] [Troubleshoot] [Load()] Resource ({0}) Title is not translated. Don't show it!", resNode["Name"]), DebugLog.IndentType.None);
						}

						continue;
					}

					Resource res = new Resource();
					res.Name = resNode["Name"] != null ? resNode["Name"].InnerText : "";
					res.Title = resNode["Title"].InnerText;
					res.Description = resNode["Description"] != null ? resNode["Description"].InnerText : "";
					res.Type = resNode["Type"] != null ? resNode["Type"].InnerText : "";
					res.Command = resNode["Command"] != null ? resNode["Command"].InnerText : "";
					res.Duration = resNode["Duration"] != null ? resNode["Duration"].InnerText : "";
					res.CustomUI = resNode["CustomUI"] != null ? resNode["CustomUI"].InnerText : "";
					res.Reboot = resNode["Reboot"] != null ? resNode["Reboot"].InnerText : "";
					res.IconType = resNode["IconType"] != null ? resNode["IconType"].InnerText : "";
					res.Confirmation = resNode["Confirmation"] != null ? resNode["Confirmation"].InnerText : "";
					res.InfoTopicID = resNode["InfoTopicID"] != null ? resNode["InfoTopicID"].InnerText : "";
					// SelfReporting, Internet, RemoteSupport and Target default to "0"; the other
					// text fields default to "".
					res.SelfReporting = resNode["SelfReporting"] != null ? resNode["SelfReporting"].InnerText : "0";
					res.Optional = resNode["Optional"] != null ? resNode["Optional"].InnerText : "";
					// Path is expanded now. An empty Path makes IsValid look for the command's
					// executable under Resources instead.
					res.Path = resNode["Path"] != null ? GetExecutablePath(resNode["Path"].InnerText) : "";
					res.Internet = resNode["Internet"] != null ? resNode["Internet"].InnerText : "0";
					res.RemoteSupport = resNode["RemoteSupport"] != null ? resNode["RemoteSupport"].InnerText : "0";
					res.Group = resNode["Group"] != null ? resNode["Group"].InnerText : "";
					res.Severity = resNode["Severity"] != null ? resNode["Severity"].InnerText : "";
					res.Target = resNode["Target"] != null ? resNode["Target"].InnerText : "0";

					string surveyStr = resNode["Survey"] != null ? resNode["Survey"].InnerText : "";
					// Survey, IsAdmin and Elevated are true only for "1" or "true" in any case;
					// anything else, including absence, is false.
					if (surveyStr == "1" || string.Compare(surveyStr, "true", true) == 0)
					{
						res.Survey = true;
					}
					else
					{
						res.Survey = false;
					}
					res.SurveySubTitle = resNode["SurveySubTitle"] != null ? resNode["SurveySubTitle"].InnerText : "";
					res.SurveyPrompt = resNode["SurveyPrompt"] != null ? resNode["SurveyPrompt"].InnerText : "";

					string isAdminStr = resNode["IsAdmin"] != null ? resNode["IsAdmin"].InnerText : "";
					if (isAdminStr == "1" || string.Compare(isAdminStr, "true", true) == 0)
					{
						res.IsAdmin = true;
					}
					else
					{
						res.IsAdmin = false;
					}

					string elevatedStr = resNode["Elevated"] != null ? resNode["Elevated"].InnerText : "";
					if (elevatedStr == "1" || string.Compare(elevatedStr, "true", true) == 0)
					{
						res.Elevated = true;
					}
					else
					{
						res.Elevated = false;
					}

					res.Children = new List<string>();
					foreach(XmlNode childNode in resNode.SelectNodes("Child"))
					{
						//REG: can't remove in GetExecutablePath(), since String.File.Path(REG:HKEY_LOCAL_MACHINE\******) return null, and System.ArgumentNullException: The value of 'Arg_ArgumentNullException' cannot be null.
						//So we remove in CheckChildDependency() function, or there'll be some exceptions.
						if (childNode.InnerText.Contains("REG:"))
						{
							res.Children.Add(childNode.InnerText);
						}
						else
						{
							res.Children.Add(GetExecutablePath(childNode.InnerText));
						}
					}

					// Categories and Search are filled only for kept resources, and Search holds
					// localized text.
					if (res.IsValid())
					{
						res.Categories = new List<string>();
						foreach (XmlNode categoryNode in resNode.SelectNodes("Category"))
						{
							string str = categoryNode.InnerText.Trim();							
							res.Categories.Add(str);
						}

						string searchString = resNode["Search"] != null ? resNode["Search"].InnerText : "";
						if (!string.IsNullOrEmpty(searchString))
						{
							res.Search = Configuration.GetLocalizationForSubType(searchString);
						}

						resources.Add(res);
					}
				}
			}	

			/// <summary>
			/// Static and shared by every Troubleshoot instance; each construction or reparse
			/// overwrites them.
			/// </summary>
			internal static List<string> HKCU_SN_List { get; set; }

			internal static List<string> HKLM_SN_List { get; set; }

			/// <summary>
			/// The machine list is replaced on every call and always starts with an empty serial,
			/// so the local machine without a serial is always a candidate. The per-user list is
			/// replaced only when its key exists; otherwise the previous list, or null, remains. On
			/// an exception, the lists keep whatever was added before it.
			/// </summary>
			private void GetDeviceSNFullList()
			{
				HKLM_SN_List = new List<string>();
				HKLM_SN_List.Add("");

				try
				{ 
					string _HKLM_PATH = "Software\\" + SharedCommon.Set64BitPath()  + "Velvito-Calmelix\\HPActiveSupport\\Devices";

					using (RegistryKey hklmDevicesKey = Registry.LocalMachine.OpenSubKey(_HKLM_PATH))
					{
						if (hklmDevicesKey != null)
						{
							string[] keys = hklmDevicesKey.GetSubKeyNames();
							if (keys != null)
							{
								foreach (string serialNumber in keys)
								{
									HKLM_SN_List.Add(serialNumber);
								}
							}
						}
					}

					const string HKCU_PATH = @"Software\Velvito-Calmelix\GARRIRA\Devices";

					using (RegistryKey hkcuDevicesKey = Registry.CurrentUser.OpenSubKey(HKCU_PATH))
					{
						if (hkcuDevicesKey != null)
						{
							HKCU_SN_List = new List<string>();

							string[] keys = hkcuDevicesKey.GetSubKeyNames();
							if (keys != null)
							{
								foreach (string serialNumber in keys)
								{
									HKCU_SN_List.Add(serialNumber);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [Troubleshoot] [GetDeviceSNFullList()] Exception: " + ex.Message, DebugLog.IndentType.None);
					}
				}
			}

			/// <summary>
			/// The per-device support lists are filled by IsValid and read by IsValidForDevice, so
			/// IsValid must run first.
			/// </summary>
			public class Resource
			{
				List<string> HKCU_SupportDeviceSN_List = new List<string>();
				List<string> HKLM_SupportDeviceSN_List = new List<string>();

				/// <summary>
				/// Signature results are cached per full path for the process lifetime, so a file
				/// is verified once even if it later changes.
				/// </summary>
				private static Dictionary<string, bool> _exeValidFiles = new Dictionary<string, bool>();
				private string name;
				private string title;
				private string description;
				private string type;
				private string path;
				private string command;
				private string duration;
				private string customUI;
				private string reboot;
				private string icontype;
				private string confirmation;
				private List<string> categories;
				private List<string> children;
				private string infoTopicID;
				private string selfReporting;
				private string optional;
				private string internetNeeded;
				private string remoteSupport;
				private string group;
				private string severity;
				private bool survey;
				private string surveySubTitle;
				private string surveyPrompt;
				private bool isAdmin;
				private bool elevated;
				private string target;
                private string search;
                private bool? _isConfigInTestMode = null;

				public string Name
				{
					get
					{
						return name;
					}
					set
					{
						this.name = value;
					}
				} 

				public string Title
				{
					get
					{
						return title;
					}
					set
					{
						this.title = value;
					}
				}

				public string Description
				{
					get
					{
						return description;
					}
					set
					{
						this.description = value;
					}
				}

				public string Type
				{
					get
					{
						return type;
					}
					set
					{
						this.type = value;
					}
				}

				public string Path
				{
					get
					{
						return path;
					}
					set
					{
						this.path = value;
					}
				}

				public string Command
				{
					get
					{
						return command;
					}
					set
					{
						this.command = value;
					}
				}

				public string Duration
				{
					get
					{
						return duration;
					}
					set
					{
						this.duration = value;
					}
				}

				public string CustomUI
				{
					get
					{
						return customUI;
					}
					set
					{
						this.customUI = value;
					}
				}
				public string Reboot
				{
					get
					{
						return reboot;
					}
					set
					{
						this.reboot = value;
					}
				}

				public string IconType
				{
					get
					{
						return icontype;
					}
					set
					{
						this.icontype = value;
					}
				}

				public string Confirmation
				{
					get
					{
						return confirmation;
					}
					set
					{
						this.confirmation = value;
					}
				}

				public List<string> Children
				{
					get
					{
						return children;
					}
					set
					{
						this.children = value;
					}
				}

				public List<string> Categories
				{
					get
					{
						return categories;
					}
					set
					{
						this.categories = value;
					}
				}

				public string InfoTopicID
				{
					get
					{
						return infoTopicID;
					}
					set
					{
						this.infoTopicID = value;
					}
				}

				public string SelfReporting
				{
					get
					{
						return selfReporting;
					}
					set
					{
						this.selfReporting = value;
					}
				}

				public string Optional
				{
					get
					{
						return optional;
					}
					set
					{
						this.optional = value;
					}
				}

				public string Internet
				{
					get
					{
						return internetNeeded;
					}
					set
					{
						this.internetNeeded = value;
					}
				}

				public string RemoteSupport
				{
					get
					{
						return remoteSupport;
					}
					set
					{
						this.remoteSupport = value;
					}
				}

				public string Group
				{
					get
					{
						return group;
					}
					set
					{
						this.group = value;
					}
				}

				public string Severity
				{
					get
					{
						return severity;
					}
					set
					{
						this.severity = value;
					}
				}

				public string Target
				{
					get
					{
						return target;
					}
					set
					{
						this.target = value;
					}
				}

				public bool Survey
				{
					get
					{
						return survey;
					}
					set
					{
						this.survey = value;
					}
				}

				public string SurveySubTitle
				{
					get
					{
						return surveySubTitle;
					}
					set
					{
						this.surveySubTitle = value;
					}
				}

				public string SurveyPrompt
				{
					get
					{
						return surveyPrompt;
					}
					set
					{
						this.surveyPrompt = value;
					}
				}

				public bool IsAdmin
				{
					get
					{
						return isAdmin;
					}
					set
					{
						this.isAdmin = value;
					}
				}

				public bool Elevated
				{
					get
					{
						return elevated;
					}
					set
					{
						this.elevated = value;
					}
				}

                public string Search
                {
                    get
                    {
                        return search;
                    }
                    set
                    {
                        this.search = value;
                    }
                }

				public bool IsValidForDevice(string deviceSN, bool isRemote)
				{
					if (IsConfigInTestMode)
					{
						return true;
					}

					// do not support remote --> remove
					// support remote and and in the supported HKCU list --> add
					if (isRemote)
					{
						if (remoteSupport == "1" && HKCU_SupportDeviceSN_List.Contains(deviceSN))
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else   // Local Mode
					{
						if (HKLM_SupportDeviceSN_List.Contains(deviceSN))
						{
							// In local mode, a manually added PC also needs remote support
							// enabled.
							if (IsManuallyAddedPC(deviceSN) && remoteSupport != "1")
							{
								return false;
							}
							else
							{
								return true;
							}
						}
						else
						{
							return false;
						}
					}
				}

				public bool IsValid()
				{
					if (IsConfigInTestMode)
					{
						return true;
					}

					bool isExecutable = true;
					if (command.ToLower().IndexOf("mshelp://") == 0)
					{
						isExecutable = false;
					}
					else if (command.ToLower().IndexOf("http://") == 0 || command.ToLower().IndexOf("https://") == 0)
					{
						isExecutable = false;
					}

					// With no Path, the quoted executable from Command must exist under Resources
					// and pass the signature check.
					if (isExecutable && path.Equals(""))
					{
						string file = System.IO.Path.Combine(_mainAppPath, System.IO.Path.Combine("Resources\\", Configuration.GetExecutableName(this.command)));

						if (!File.Exists(file))
						{
							if (DebugLog.IsDebug)
							{
								DebugLog.LogDebugMessage("File path not eixsts, so return false. File path: " + file, DebugLog.IndentType.None);
							}
							return false;
						}

						if (!_exeValidFiles.ContainsKey(file))
						{
							bool isVerified = Validation.VerifyHPSignature(file);
							_exeValidFiles.Add(file, isVerified);

							if (!isVerified)
							{
								if (DebugLog.IsDebug)
								{
									DebugLog.LogDebugMessage("[Configuration] [Troubleshoot] [Resource] [IsValid()] Fail to verity IXVEVO signature! resource name: " + name, DebugLog.IndentType.None);
								}

								return false; // return false if we can't verify
							}
						}
						else if (!_exeValidFiles[file])
						{
							return false;
						}
					}

					// Valid when at least one known device satisfies all child dependencies. Each
					// passing serial is recorded for IsValidForDevice, and calling this again
					// appends duplicates.
					bool isValidService = false;

					foreach(string deviceSN in Troubleshoot.HKLM_SN_List)
					{	
						if (Configuration.CheckChildrenDependency(this.children, deviceSN, false))
						{
							HKLM_SupportDeviceSN_List.Add(deviceSN);
							isValidService = true;
						}
					}

					if (Troubleshoot.HKCU_SN_List != null)
					{
						foreach (string deviceSN in Troubleshoot.HKCU_SN_List)
						{
							if (Configuration.CheckChildrenDependency(this.children, deviceSN, true))
							{
								HKCU_SupportDeviceSN_List.Add(deviceSN);
								isValidService = true;
							}
						}
					}

					return isValidService;
				}

				/// <summary>
				/// Read from the registry once per Resource and then cached. A missing key, a
				/// non-string value or any error means false.
				/// </summary>
				private bool IsConfigInTestMode
				{
					get
					{
						if (_isConfigInTestMode != null && _isConfigInTestMode.HasValue)
						{
							return _isConfigInTestMode.Value;
						}

						bool isTestMode = false;
						try
						{
							string testModeKeyPath = "Software\\" + SharedCommon.Set64BitPath() + @"Velvito-Calmelix\HPSATest";
							using (RegistryKey testModeKey = Registry.LocalMachine.OpenSubKey(testModeKeyPath))
							{
								if (testModeKey != null)
								{
									isTestMode = (string.Compare((string)testModeKey.GetValue("ConfigResourceOverride", "false"), "true", true) == 0);
								}
							}
						}
						catch
						{
						}

						this._isConfigInTestMode = isTestMode;

						return isTestMode;
					}
				}

				/// <summary>
				/// True only when the device's ProductType string is "2" to "5". A missing key, a
				/// missing value or an empty serial gives false.
				/// </summary>
				private bool IsManuallyAddedPC(string serialNumber)
				{
					if (string.IsNullOrEmpty(serialNumber))
					{
						return false;
					}

					string devicesKeyPath = "Software\\" + SharedCommon.Set64BitPath() + @"Velvito-Calmelix\HPActiveSupport\Devices\";
					using (RegistryKey devicesKey = Registry.LocalMachine.OpenSubKey(devicesKeyPath + serialNumber))
					{
						if (devicesKey != null)
						{
							string productType = (string)devicesKey.GetValue("ProductType", string.Empty);
							List<string> manuallyAddedTypes = new List<string>() { "2", "3", "4", "5" };
							if (manuallyAddedTypes.Contains(productType))
							{
								return true;
							}
						}
					}

					return false;
				}
			}
		}

		public class Warranty
		{
			private string button;
			public string Button
			{
				get
				{
					return this.button;
				}
			}

			private ArrayList backupLocations;
			public ArrayList WSDBackup
			{
				get
				{
					return this.backupLocations;
				}
			}

			private EWSCheckRule checkRule;
			public EWSCheckRule CheckRule
			{
				get
				{
					return this.checkRule;
				}
			}

			private string snMfgDate;
			public string SNMfgDate
			{
				get
				{
					return this.snMfgDate;
				}
			}

			private string wsdInitial;
			public string WSDInitial
			{
				get
				{
					return this.wsdInitial;
				}
			}

			private ArrayList warids;
			public ArrayList WarIds
			{
				get
				{
					return this.warids;
				}
			}

			private string grace;
			public string Grace
			{
				get
				{
					return this.grace;
				}
			}

			private string duration;
			public string Duration
			{
				get
				{
					return this.duration;
				}
			}

			/// <summary>
			/// A missing WARRANTY node leaves every field null. WarIDs with no TitleWar are dropped
			/// too, since an empty name is never localized. CheckRule stays null when its
			/// check-rule node is absent.
			/// </summary>
			public void Load()
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [Warranty] [Load()]", DebugLog.IndentType.None);
				}

				XmlNodeList xnl = _GARRIRAConfig.SelectNodes("/GARRIRA_CONFIG/WARRANTY");
				if (xnl == null || xnl.Count == 0)
				{
					if (DebugLog.IsDebug)
					{
						DebugLog.LogDebugMessage("[Configuration] [Warranty] [Load()] No /GARRIRA_CONFIG/WARRANTY node. To return.", DebugLog.IndentType.None);
					}

					return;
				}

				XmlNode warNode = xnl[0];

				this.button = warNode["Button"] != null ? warNode["Button"].InnerText : "";
				this.snMfgDate = warNode["SNMfgDate"] != null ? warNode["SNMfgDate"].InnerText : "";
				this.wsdInitial = warNode["WSDInitial"] != null ? warNode["WSDInitial"].InnerText : "";
				this.duration = warNode["Duration"] != null ? warNode["Duration"].InnerText : "";
				this.grace = warNode["Grace"] != null ? warNode["Grace"].InnerText : "";

				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [Warranty] [Load()] Load WarID list.", DebugLog.IndentType.None);
				}

				ArrayList wars = new ArrayList();
				foreach(XmlNode warNodeID in warNode.SelectNodes("WarID"))
				{
					WarID warID = new WarID();
					warID.TitleWar = warNodeID["TitleWar"] != null ? warNodeID["TitleWar"].InnerText : "";
					if (!IsLocalized(warID.TitleWar))
					{
						// Do not add the warranty, if we don't have a localized version of the Title.
						if (DebugLog.IsDebug)
						{
							DebugLog.LogDebugMessage("[Configuration] [Warranty] [Load()] WarID TitleWar is not translated. Don't add it.", DebugLog.IndentType.None);
						}
						continue;
					}

                    warID.ID = warNodeID["ID"] != null ? warNodeID["ID"].InnerText : "";
					warID.DispWarranty = warNodeID["DispWarranty"] != null ? warNodeID["DispWarranty"].InnerText : "";
                    
                    wars.Add(warID);
				}
				this.warids = wars;

				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [Warranty] [Load()] Load WSDBackup list.", DebugLog.IndentType.None);
				}

				ArrayList alist = new ArrayList();
				foreach(XmlNode xn in warNode.SelectNodes("WSDBackup"))
				{
					alist.Add(xn.InnerText);
				}
				Configuration._warrantyConfig.backupLocations = alist;
				
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [Warranty] [Load()] Load HPEWSCheckRule.", DebugLog.IndentType.None);
				}

				XmlNode hpewscrNode = warNode["HPEWSCheckRule"];
				if (hpewscrNode != null)
				{
					EWSCheckRule ewscr = new EWSCheckRule();
					ewscr.LastCheck = hpewscrNode["LastCheck"] != null ? hpewscrNode["LastCheck"].InnerText : "";
					ewscr.SystemAge = hpewscrNode["SystemAge"] != null ? hpewscrNode["SystemAge"].InnerText : "";
					ewscr.UserChecks = hpewscrNode["UserChecks"] != null ? hpewscrNode["UserChecks"].InnerText : "";
					ewscr.MinExpiration = hpewscrNode["MinExpiration"] != null ? hpewscrNode["MinExpiration"].InnerText : "";

					checkRule = ewscr;
				}
			}

			public class WarID
			{
				private string id;
				public string ID
				{
					get
					{
						return this.id;
					}
					set
					{
						this.id = value;
					}
				}

				private string titlewar;
				public string TitleWar
				{
					get
					{
						return this.titlewar;
					}
					set
					{
						this.titlewar = value;
					}
				}

				private string dispwarranty;
				public string DispWarranty
				{
					get
					{
						return this.dispwarranty;
					}
					set
					{
						this.dispwarranty = value;
					}
				}
			}

			public class EWSCheckRule
			{
				private string systemAge;
				public string SystemAge
				{
					get
					{
						return this.systemAge;
					}
					set
					{
						this.systemAge = value;
					}
				}

				private string lastCheck;
				public string LastCheck
				{
					get
					{
						return this.lastCheck;
					}
					set
					{
						this.lastCheck = value;
					}
				}

				private string userChecks;
				public string UserChecks
				{
					get
					{
						return this.userChecks;
					}
					set
					{
						this.userChecks = value;
					}
				}

				private string minExpiration;
				public string MinExpiration
				{
					get
					{
						return this.minExpiration;
					}
					set
					{
						this.minExpiration = value;
					}
				}
			}
		}


		#region Registry checking
		/// <summary>
		/// Callers ignore the returned status and treat a non-zero handle as success, so each
		/// handle variable starts at zero before the call.
		/// </summary>
		[DllImport("Advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern uint RegOpenKeyEx(UIntPtr hKey, string lpSubKey, uint ulOptions, int samDesired, out IntPtr phkResult);

		[DllImport("Advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, int lpReserved, out uint lpType, StringBuilder lpData, ref uint lpcbData);

		[DllImport("Advapi32.dll", EntryPoint = "RegCloseKey", SetLastError = true)]
		private static extern int RegCloseKey(IntPtr hKey);

		/// <summary>
		/// Every rule must hold, and evaluation stops at the first failing one. A null or empty
		/// list imposes no condition.
		/// </summary>
		public static bool CheckChildrenDependency(List<string> children, string deviceSerialNumber, bool isRemote)
		{
			if (children == null)
			{
				return true;
			}

			if (children.Count == 0)
			{
				return true;
			}
	
			foreach (string child in children)
			{
				if (!CheckChildDependency(child, deviceSerialNumber, isRemote))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Evaluates one dependency rule. A leading '-' negates a registry rule, a "REG:" rule
		/// tests the registry, and anything else is taken as a file path. Null or empty rules pass.
		/// Any exception, such as a REG: rule with no backslash, counts as not met.
		/// </summary>
		public static bool CheckChildDependency(string child, string deviceSerialNumber, bool isRemote)
		{
			if (string.IsNullOrEmpty(child))
			{
				return true;
			}

			bool isSolidCondition = false;
			try
			{
				isSolidCondition = false;
				if (child.IndexOf('-') == 0)
				{
					child = child.Substring(1);
					isSolidCondition = true;
				}

				if (child.Contains("REG:"))
				{
					child = child.Replace("REG:", "");
					// The bracketed placeholders expand to fixed registry paths. The device
					// placeholder points to the per-user devices key in remote mode and to the
					// machine-wide one otherwise, with the serial number appended.
					child = child.Replace("[HPSAMain]", @"HKEY_LOCAL_MACHINE\SOFTWARE\Velvito-Calmelix\HPActiveSupport");

					if (isRemote)
					{
						child = child.Replace("[HPSADevice]", @"HKEY_CURRENT_USER\SOFTWARE\Velvito-Calmelix\GARRIRA\Devices\" + deviceSerialNumber);
					}
					else
					{
						child = child.Replace("[HPSADevice]", @"HKEY_LOCAL_MACHINE\SOFTWARE\Velvito-Calmelix\HPActiveSupport\Devices\" + deviceSerialNumber);
					}
	
					// The text before the first backslash must be a full root name that
					// TransferKeyName accepts. Abbreviations such as HKLM resolve to no key.
					int index = child.IndexOf('\\');
					string rootKeyName = child.Substring(0, index);

					int indexOfEqual = child.IndexOf('=');
					// With '=', the last backslash separates the subkey from the value name, and
					// the expected value follows the '='. Example: HKEY_LOCAL_MACHINE\A\B\V=1
					// gives subkey A\B, value name V and expected value 1. An expected value that
					// contains a backslash moves that split point.
					if (indexOfEqual != -1)
					{
						// found equal
						int lastIndex = child.LastIndexOf('\\');
						string subKeyName = child.Substring(index + 1, lastIndex - index - 1);
						string valName = child.Substring(lastIndex + 1, indexOfEqual - lastIndex - 1);
						string val = child.Substring(indexOfEqual + 1);
						return CheckRegistryValue(isSolidCondition, rootKeyName, subKeyName, valName, val);
					}
					else
					{
						// Without '=', the whole path is first tried as a key, then its last
						// segment is tried as a value name under the parent key. Example: ROOT\A\B
						// checks key A\B, then value B under key A. When not negated, either one
						// existing passes.
						string subKeyName = child.Substring(index + 1);

						int lastIndex = child.LastIndexOf('\\');
						string subKeyNameWithoutValue = child.Substring(index + 1, lastIndex - index - 1);
						string valName = child.Substring(lastIndex + 1);

						if (CheckRegistryKey(isSolidCondition, rootKeyName, subKeyName))
						{
							// When negated, both branches end in the value check. The result is
							// then true exactly when no value named by the last segment can be
							// read under the parent key.
							if (isSolidCondition)
							{
								return CheckRegistryValue(isSolidCondition, rootKeyName, subKeyNameWithoutValue, valName);
							}
							else
							{
								return true;
							}
						}
						else
						{
							return CheckRegistryValue(isSolidCondition, rootKeyName, subKeyNameWithoutValue, valName);
						}
					}
				}
				else
				{
					// File rules ignore a leading '-'. The stripped path is still tested for plain
					// existence, with no negation.
					bool exists = false;

					if (File.Exists(child))
					{
						exists = true;
					}
					else if (child.Contains("Program Files (x86)"))
					{
						child = child.Replace("Program Files (x86)", "Program Files");
						exists = File.Exists(child);
					}
					else if (child.Contains("Program Files"))
					{
						child = child.Replace("Program Files", "Program Files (x86)");
						exists = File.Exists(child);
					}

					return exists;
				}
			}
			catch (Exception ex)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("[Configuration] [CheckChildDependency()] Exception: " + ex.Message, DebugLog.IndentType.None);
				}
				return false;
			}
		}

		public static bool CheckChildDependency(string child, string deviceSerialNumber = "")
		{
			return CheckChildDependency(child, deviceSerialNumber, false);
		}

		/// <summary>
		/// Checks whether a registry key exists.
		/// </summary>
		/// <param name="minus">indicates whether the result is negated</param>
		private static bool CheckRegistryKey(bool minus, string rootKeyName, string subKeyName)
		{
			Int32 KEY_QUERY_VALUE = 1;
			Int32 KEY_WOW64_32KEY = 512;
			Int32 KEY_WOW64_64KEY = 256;

			UIntPtr rootKey = TransferKeyName(rootKeyName);
			// An unrecognised root is treated as a missing key, so the negated form passes.
			if (rootKey == UIntPtr.Zero)
			{
				if (minus)
				{
					return true;
				}
				return false;
			}
			IntPtr hKey = new IntPtr( 0 );
		       			  
			// Paths that already name Wow6432Node are opened as written, without a view flag.
			if( subKeyName.Contains( "Wow6432Node" ) )
				RegOpenKeyEx( rootKey, subKeyName, 0, (KEY_QUERY_VALUE), out hKey );
			else
			{
				// first try 32-bit then try 64
				RegOpenKeyEx( rootKey, subKeyName, 0, (KEY_QUERY_VALUE | KEY_WOW64_32KEY ), out hKey );
	
				if( hKey == IntPtr.Zero )
					RegOpenKeyEx( rootKey, subKeyName, 0, (KEY_QUERY_VALUE | KEY_WOW64_64KEY), out hKey );
			}

			bool ret = hKey != IntPtr.Zero;
			if (ret)
			{
				RegCloseKey(hKey);
			}
			if (minus)
			{
				return !ret;
			}
			return ret;		
		}

		/// <summary>
		/// Checks whether a registry value matches one of the given values (separated by "||").
		/// </summary>
		/// <param name="minus">indicates whether the result is negated</param>
		private static bool CheckRegistryValue(bool minus, string rootKeyName, string subKeyName, string valName, string val)
		{
			Int32 KEY_QUERY_VALUE = 1;
			Int32 KEY_WOW64_32KEY = 512;
			Int32 KEY_WOW64_64KEY = 256;

			// The fallback result is "not matched", inverted when negated. It is returned for an
			// unknown root, a key that cannot be opened, or a value that cannot be read.
			bool ret = false;
			if (minus)
			{
				ret = true;
			}

			UIntPtr rootKey = TransferKeyName(rootKeyName);
			if (rootKey == UIntPtr.Zero)
			{
				// cannot finish, return to ret
				return ret;
			}
			IntPtr hKey = new IntPtr( 0 );
		       			  
			if( subKeyName.Contains( "Wow6432Node" ) )
				RegOpenKeyEx( rootKey, subKeyName, 0, (KEY_QUERY_VALUE), out hKey );
			else
			{
				// first try 32-bit then try 64
				RegOpenKeyEx( rootKey, subKeyName, 0, (KEY_QUERY_VALUE | KEY_WOW64_32KEY ), out hKey );
	
				if( hKey == IntPtr.Zero )
					RegOpenKeyEx( rootKey, subKeyName, 0, (KEY_QUERY_VALUE | KEY_WOW64_64KEY), out hKey );
			}

			if (hKey != IntPtr.Zero)
			{
				// The buffer is pre-filled with 1024 spaces and the same size is passed to the
				// query. Data larger than that makes the query fail, so the fallback result is
				// returned.
				StringBuilder registryValue = new StringBuilder("".PadLeft(1024));
				uint dataType = 0;
				uint size = 1024;
				int queried = RegQueryValueEx(hKey, valName, 0, out dataType, registryValue, ref size);
				RegCloseKey(hKey);
				if (queried == ERROR_SUCCESS)
				{
					bool finalret = false;
					// Alternatives separated by "||" are matched exactly, case included, while a
					// single expected value is compared ignoring case. Example: "1||2" passes for
					// data 1 or 2.
					if (val.Contains("||"))
					{
						string[] possibleVals = val.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
						if (possibleVals.Contains(registryValue.ToString()))
						{
							finalret = true;
						}
						
					}
					else
					{
						finalret = (string.Compare(registryValue.ToString(), val, true) == 0);
					}

					if (minus)
					{
						return !finalret;
					}
					return finalret;
				}
			}

			return ret;		
		}

		/// <summary>
		/// Checks whether a registry value exists.
		/// </summary>
		/// <param name="minus">indicates whether the result is negated</param>
		private static bool CheckRegistryValue(bool minus, string rootKeyName, string subKeyName, string valName)
		{
			Int32 KEY_QUERY_VALUE = 1;
			Int32 KEY_WOW64_32KEY = 512;
			Int32 KEY_WOW64_64KEY = 256;

			bool ret = false;
			if (minus)
			{
				ret = true;
			}

			UIntPtr rootKey = TransferKeyName(rootKeyName);
			if (rootKey == UIntPtr.Zero)
			{
				// cannot finish, return to ret
				return ret;
			}
			IntPtr hKey = new IntPtr( 0 );
		       			  
			if( subKeyName.Contains( "Wow6432Node" ) )
				RegOpenKeyEx( rootKey, subKeyName, 0, (KEY_QUERY_VALUE), out hKey );
			else
			{
				// first try 32-bit then try 64
				RegOpenKeyEx( rootKey, subKeyName, 0, (KEY_QUERY_VALUE | KEY_WOW64_32KEY ), out hKey );
	
				if( hKey == IntPtr.Zero )
					RegOpenKeyEx( rootKey, subKeyName, 0, (KEY_QUERY_VALUE | KEY_WOW64_64KEY), out hKey );
			}

			if (hKey != IntPtr.Zero)
			{
				StringBuilder registryValue = new StringBuilder("".PadLeft(1024));
				uint dataType = 0;
				uint size = 1024;

				int ret2 = RegQueryValueEx(hKey, valName, 0, out dataType, registryValue, ref size);
				RegCloseKey(hKey);

				bool finalret = false;
				// Only the query status matters here; the data read into the buffer is discarded.
				if (ret2 == ERROR_SUCCESS)
				{
					finalret = true;
				}

				if (minus)
				{
					return !finalret;
				}
				return finalret;	
			}

			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("[Configuration] [CheckRegistryValue()] Can't find REG value.", DebugLog.IndentType.None);
			}

			return ret;
		}

		private static UIntPtr TransferKeyName(string rootkeyName)
		{
			//Convert HKey name to long value
			UIntPtr HKEY_CLASSES_ROOT = (UIntPtr)0x80000000;
			UIntPtr HKEY_CURRENT_USER = (UIntPtr)0x80000001;
			UIntPtr HKEY_LOCAL_MACHINE = (UIntPtr)0x80000002;
			UIntPtr HKEY_USERS = (UIntPtr)0x80000003;
			UIntPtr HKEY_CURRENT_CONFIG = (UIntPtr)0x80000005;

			// Names must match exactly, including case. Any other text, abbreviations included,
			// yields zero, which callers treat as an unknown root.
			switch (rootkeyName)
			{
				case "HKEY_CLASSES_ROOT":
					return HKEY_CLASSES_ROOT;
				case "HKEY_CURRENT_CONFIG":
					return HKEY_CURRENT_CONFIG;
				case "HKEY_CURRENT_USER":
					return HKEY_CURRENT_USER;
				case "HKEY_LOCAL_MACHINE":
					return HKEY_LOCAL_MACHINE;
				case "HKEY_USERS":
					return HKEY_USERS;
				default:
					return UIntPtr.Zero;
			}
		}
		#endregion
	}
}
