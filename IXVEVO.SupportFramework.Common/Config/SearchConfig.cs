using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.Common.Utilities;

namespace IXVEVO.SupportFramework.Common.Config
{
    /// <summary>
    /// Holds the search sources and per-language catalog profiles read from
    /// Resources\Search_Config.xml under the main app path, shared through Instance.
    /// </summary>
    public class SearchConfig
    {
        public class Source
        {
            public String Name { get; set; }
            public String Type { get; set; }
            public String EndPoint { get; set; }
            public String Localize { get; set; }
        }

        public class Profiles
        {
            public bool IsEmpty { get { return languageToProfiles.Count == 0; } }

            /// <summary>
            /// An unknown language gives null rather than throwing. Setting a language replaces any
            /// profile already stored for it.
            /// </summary>
            public Profile this[string lang]
            {
                get
                {
                    if (languageToProfiles.ContainsKey(lang))
                    {
                        return languageToProfiles[lang];
                    }
                    return null;
                }
                set { languageToProfiles[lang] = value; }
            }

            public Dictionary<string, Profile> LanguageToProfiles { get { return languageToProfiles; } }

            private Dictionary<string, Profile> languageToProfiles = new Dictionary<string, Profile>();
        }

        public class Profile
        {
            public String DefaultProfile { get; set; }

            /// <summary>
            /// Created on first read, so this never returns null, even after being set to null.
            /// </summary>
            public Dictionary<string, string> LocationToProfile
            {
                get
                {
                    if (locationToProfile == null)
                    {
                        locationToProfile = new Dictionary<string, string>();
                    }
                    return locationToProfile;
                }
                set { locationToProfile = value; }
            }
            private Dictionary<string, string> locationToProfile;

            public Profile() { }
            public Profile(string defaultProfile, Dictionary<string, string> locationToProfile)
            {
                DefaultProfile = defaultProfile;
                LocationToProfile = locationToProfile;
            }
        }

        private Source[] sources;
        public Source[] Sources { get { return sources; } }

        Profiles profiles = new Profiles();

        public Profiles SearchProfiles { get { return profiles; } }

        private bool hasLoaded = false;

        static SearchConfig instance;
        public static SearchConfig Instance
        {
            get
            {
                // The first access reads the file. If Load throws, instance stays null and the
                // next access tries again.
                if (instance == null)
                {
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("[SearchConfig] [Instance] Create SearchConfig Instance since it has not been created yet.");
                    }
                    instance = new SearchConfig();
                }
                return instance;
            }
        }

        private SearchConfig()
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("[SearchConfig] [SearchConfig()]");
            }
            Load();
        }

        private void Load()
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("[SearchConfig] [Load()]");
            }

            string ConfigFile = Path.Combine(SupportAssistantCommon.MainAppPath, @"Resources\Search_Config.xml");
            XmlDocument config = new XmlDocument();
            // Both are cleared first so that Reload never keeps stale entries. Sources stays null
            // when the file or the Sources node is missing, and is an empty array when the node
            // holds no usable Source.
            sources = null;
            profiles.LanguageToProfiles.Clear();

            if (!File.Exists(ConfigFile))
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("[SearchConfig] [Load()] File doesn't exist: " + ConfigFile);
                }
                return;
            }
            
            // A malformed file throws here, out of the constructor or Reload.
            config.Load(ConfigFile);
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("[SearchConfig] [Load()] Load SearchConfig/Sources node.");
            }
            XmlNode root = config.SelectSingleNode(@"SearchConfig/Sources");
            if (root == null)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("[SearchConfig] [Load()] No SearchConfig/Sources node. To return.");
                }
                return;
            }

            List<Source> list = new List<Source>();
            foreach (XmlNode node in root.SelectNodes("Source"))
            {
                Source srcConfig = new Source();
                srcConfig.Name = (node.Attributes["name"] == null) ? string.Empty : node.Attributes["name"].Value;
                srcConfig.Type = (node.Attributes["type"] == null) ? string.Empty : node.Attributes["type"].Value;
                srcConfig.Localize = (node.Attributes["Localize"] == null) ? string.Empty : node.Attributes["Localize"].Value;

                srcConfig.EndPoint = (node["Endpoint"] == null) ? string.Empty : node["Endpoint"].InnerText;

                // A source with no Localize attribute, or an empty one, is dropped.
                if (!string.IsNullOrEmpty(srcConfig.Localize))
                {
                    list.Add(srcConfig);
                }
            }

            sources = list.ToArray();

            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("[SearchConfig] [Load()] Load SearchConfig/Catalogs node.");
            }
            XmlNode languages = config.SelectSingleNode("SearchConfig/Catalogs");
            if (languages == null)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("[SearchConfig] [Load()] No SearchConfig/Catalogs node. To return.");
                }
                // When Catalogs is missing, the sources loaded above are kept and SearchProfiles
                // stays empty.
                return;
            }
            foreach (XmlNode language in languages.SelectNodes("Language"))
            {
                Profile profile = new Profile();
                profile.DefaultProfile = (language["Default"] == null) ? string.Empty : language["Default"].InnerText;
                foreach (XmlNode childNode in language.ChildNodes)
                {
                    // Each element child except Default, in any casing, becomes a location key. A
                    // repeated element name keeps its last value.
                    if (childNode.NodeType == XmlNodeType.Element && string.Compare(childNode.Name, "Default", true) != 0)
                    {
                        profile.LocationToProfile[childNode.Name] = childNode.InnerText;
                    }
                }
                // A Language element without a name is stored under the empty string. A repeated
                // name keeps the last profile read.
                string lang = (language.Attributes["name"] == null) ? string.Empty : language.Attributes["name"].Value;

                profiles[lang] = profile;
            }
        }

        public void Reload()
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("[SearchConfig] [Reload()]");
            }

            Load();
        }
    }
}
