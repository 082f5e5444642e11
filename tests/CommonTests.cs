using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Remoting.Lifetime;
using System.Text;
using System.Threading;
using IXVEVO.SupportFramework.Common;
using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.Common.Config;
using IXVEVO.SupportFramework.Common.Devices;
using IXVEVO.SupportFramework.Common.Utilities;
using Xunit;

namespace IXVEVO.SupportFramework.Tests
{
    public class CommonTests
    {
        public CommonTests()
        {
            // xUnit creates a new instance for every test, so the registry and files are reseeded
            // before each test and no test depends on another's leftovers.
            TestEnvironment.Seed();
        }

        [Fact]
        public void SettingsAndPathsComeFromTheRegistry()
        {
            TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\HPHC").SetValue("Frequency", "Weekly");
            TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\HPHC").SetValue("Test", "true");

            // Written before it is read back, so the assertion shows that the setter stores the
            // value and the getter returns it.
            SupportAssistantCommon.NotifyTray = "0";

            Assert.Equal("8.8.34.31", SupportAssistantCommon.ApplicationVersion);
            Assert.Equal("Weekly", SupportAssistantCommon.AnalysisFrequency);
            Assert.True(SupportAssistantCommon.IsTestMode);
            Assert.Equal("0", SupportAssistantCommon.NotifyTray);
            // MainAppPath ends with a backslash, so paths built from it, such as LogsPath, can
            // append a folder name directly.
            Assert.EndsWith(Path.Combine("MellaDor", @"IXVEVO Support Framework\"), SupportAssistantCommon.MainAppPath);
            Assert.Equal(Path.Combine(SupportAssistantCommon.MainAppPath, @"Logs\"), SupportAssistantCommon.LogsPath);

            // without the HPHC key the action log keeps its default path
            typeof(SupportAssistantCommon).GetField("_actionLogsPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Removing the key is wrapped in try/finally so that Seed restores it even when the
            // assertion fails; later tests read values from this key.
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\MellaDor\HPActiveSupport\HPHC");
            try
            {
                Assert.Equal(Path.Combine(SupportAssistantCommon.CommonLogPath, @"Devices\ActionLog.xml"), SupportAssistantCommon.ActionLogsPath);
            }
            finally
            {
                TestEnvironment.Seed();
            }
        }

        [Fact]
        public void UILanguageComesFromTheRegistryThenTheThreadAndTheTestModeOverridesBoth()
        {
            Microsoft.Win32.RegistryKey hphc = TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\HPHC");
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // A valid Lang in the registry wins over the thread culture, and he-IL counts as
                // bidirectional.
                hphc.SetValue("Lang", "he-IL");
                Assert.Equal("he-IL", SupportAssistantCommon.UILanguage);
                Assert.True(SupportAssistantCommon.IsBidirectionalLanguage);

                // An unusable Lang falls back to the thread's UI culture, and fr-CA is reported as
                // fr-FR.
                hphc.SetValue("Lang", "bad");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-CA");
                Assert.Equal("fr-FR", SupportAssistantCommon.UILanguage);

                // test_lang overrides both the registry Lang and the thread culture.
                hphc.SetValue("test_lang", "ja-JP");
                Assert.Equal("ja-JP", SupportAssistantCommon.UILanguage);
            }
            finally
            {
                // Both values are written back rather than deleted, so later tests in this process
                // do not inherit the override.
                hphc.SetValue("test_lang", "False");
                hphc.SetValue("Lang", "");
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void DatesAreFormattedForTheCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                // The input is yyyyMMdd, so "20240315" gives the en-US long date "March 15, 2024".
                // A four-character input gives null instead of throwing.
                Assert.Equal("March 15, 2024", DateFormatting.GetLocalizedExpireDate("20240315"));
                Assert.Null(DateFormatting.GetLocalizedExpireDate("2024"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MachineIdentityComesFromTheRegistry()
        {
            // With IsHPPC set to "false", IsHPMachine is false.
            TestEnvironment.Hklm(@"MellaDor\HPSATest").SetValue("IsHPPC", "false");
            // These eight bytes are the value that makes GetMSBornOnDate return "20240315".
            TestEnvironment.Hklm(@"Microsoft\Windows\CurrentVersion\OOBE\Stats").SetValue("EndTimeStamp", new byte[] { 0xE8, 0x07, 3, 0, 5, 0, 15, 0 });
            // This is written before ProductInfo is created, and the two product assertions depend
            // on its content.
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\services\mssmbios\Data")
                .SetValue("SMBiosData", Encoding.UTF8.GetBytes("\0\u0001HP\0FBYTE#3X7R5G.\0\0"));

            ProductInfo product = new ProductInfo();

            Assert.False(SupportAssistantCommon.IsHPMachine);
            Assert.Equal("20240315", SupportAssistantCommon.GetMSBornOnDate());
            Assert.True(product.IsTouchSmartProduct);
            Assert.False(product.IsPremiumProduct);
        }

        [Fact]
        public void ConfigurationReadsTheNewestSignedConfigDllAndTheLocalization()
        {
            string appPath = TestEnvironment.Unix(SupportAssistantCommon.MainAppPath);
            if (Directory.Exists(appPath))
            {
                // Only the config files written below may exist, because Load picks among every
                // dll in the folder.
                Directory.Delete(appPath, true);
            }

            // as on a fresh start, where the singleton has loaded nothing yet
            typeof(Configuration).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Both statics are cleared. With nothing loaded, GeneralConfig is null while
            // MaintainConfig still yields the default ACTimeout of "30".
            typeof(Configuration).GetField("_maintainConfig", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.Null(Configuration.Instance.GeneralConfig);
            Assert.Equal("30", Configuration.Instance.MaintainConfig.AnalysisSection.ACTimeout);

            // Two dlls with versions 2 and 12. The assertions show that version 12 is the one
            // read.
            WriteConfig(appPath, "GARRIRA_Config2.dll", "<GARRIRA_CONFIG><GENERAL><ConfigVersion>2</ConfigVersion></GENERAL></GARRIRA_CONFIG>");
            WriteConfig(appPath, "GARRIRA_Config12.dll",
                "<GARRIRA_CONFIG><GENERAL><GARRIRAName>GARRIRA</GARRIRAName><ConfigVersion>12</ConfigVersion><ProductLine>KV</ProductLine></GENERAL>" +
                "<MAINTAIN><Analysis><ACTimeout>45</ACTimeout></Analysis></MAINTAIN>" +
                "<TROUBLESHOOT><Resource><Name>Audio</Name><Title>TITLE_AUDIO</Title><Command>\"audio.exe\" /check</Command></Resource>" +
                "<Resource><Name>Untranslated</Name><Title>TITLE_NONE</Title><Command>\"audio.exe\"</Command></Resource>" +
                "<Resource><Name>Missing</Name><Title>TITLE_AUDIO</Title><Command>\"missing.exe\"</Command></Resource></TROUBLESHOOT>" +
                "<WARRANTY><Button>1</Button><Duration>365</Duration></WARRANTY></GARRIRA_CONFIG>");
            // audio.exe has to exist under Resources for the Audio resource to be kept.
            File.WriteAllText(Path.Combine(appPath, "Resources/audio.exe"), "MZ");
            Directory.CreateDirectory(Path.Combine(appPath, "Resources/Translations/en-US"));
            File.WriteAllText(Path.Combine(appPath, "Resources/Translations/en-US/localize_en-US.xml"),
                "<LOCALIZATION><TITLE_AUDIO>Check the audio</TITLE_AUDIO></LOCALIZATION>");

            Configuration.Instance.Load(true);

            Assert.Equal("12", Configuration.Instance.GeneralConfig.Version);
            // The single ProductLine value becomes the first entry of Products.
            Assert.Equal("KV", Configuration.Instance.GeneralConfig.Products[0]);
            Assert.Equal("45", Configuration.Instance.MaintainConfig.AnalysisSection.ACTimeout);
            Assert.Equal("365", Configuration.Instance.WarrantyConfig.Duration);
            Assert.Equal("Check the audio", Configuration.Instance.GetLocalization("TITLE_AUDIO"));
            Assert.Equal("Audio", Assert.Single(Configuration.Instance.TroubleshootConfig.Resources).Name);

            // the language chosen in the registry names the file, whatever the thread's culture
            Directory.CreateDirectory(Path.Combine(appPath, "Resources/Translations/de-DE"));
            File.WriteAllText(Path.Combine(appPath, "Resources/Translations/de-DE/localize_de-DE.xml"),
                "<LOCALIZATION><TITLE_AUDIO>Audio testen</TITLE_AUDIO></LOCALIZATION>");
            Microsoft.Win32.RegistryKey hphc = TestEnvironment.Hklm(@"MellaDor\HPActiveSupport\HPHC");
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                hphc.SetValue("Lang", "de-DE");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                // Load has to run again to pick up the new Lang. The de-DE file is chosen from the
                // registry even though the thread is en-US.
                Configuration.Instance.Load(true);
                Assert.Equal("Audio testen", Configuration.Instance.GetLocalization("TITLE_AUDIO"));
            }
            finally
            {
                hphc.SetValue("Lang", "");
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void ExecutableCommandsAreSplitIntoNameAndArguments()
        {
            // The executable name is the text between the quotes. The arguments are the remainder,
            // including its leading space.
            Assert.Equal(@"C:\Tools\audio.exe", Configuration.GetExecutableName("\"C:\\Tools\\audio.exe\" /check"));
            Assert.Equal(" /check", Configuration.GetExecutableArguments("\"C:\\Tools\\audio.exe\" /check"));
            // Without a closing quote the arguments are empty.
            Assert.Equal("", Configuration.GetExecutableArguments("\"C:\\Tools\\audio.exe"));
        }

        [Fact]
        public void SearchConfigurationReadsSourcesAndProfiles()
        {
            string file = TestEnvironment.Unix(Path.Combine(SupportAssistantCommon.MainAppPath, @"Resources\Search_Config.xml"));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // The source without a Localize attribute is dropped, so only kb remains. XML comments
            // inside Language are skipped, and of the two GB entries the later one, "uk", wins.
            File.WriteAllText(file, "<SearchConfig><Sources><Source name='kb' type='web' Localize='SEARCH_KB'><Endpoint>https://search.example/kb</Endpoint></Source>" +
                "<Source name='hidden' type='web'><Endpoint>x</Endpoint></Source></Sources>" +
                "<Catalogs><Language name='en-US'><!-- UK --><Default>consumer</Default><GB>gb</GB><!-- and Ireland --><GB>uk</GB></Language></Catalogs></SearchConfig>");

            SearchConfig.Instance.Reload();

            Assert.Equal("https://search.example/kb", Assert.Single(SearchConfig.Instance.Sources).EndPoint);
            Assert.Equal("consumer", SearchConfig.Instance.SearchProfiles["en-US"].DefaultProfile);
            Assert.Equal("uk", SearchConfig.Instance.SearchProfiles["en-US"].LocationToProfile["GB"]);
        }

        [Fact]
        public void CategoriesMapToTheirTopCategory()
        {
            SupportCategoryMap map = new SupportCategoryMap();

            Assert.Equal(SupportAssistantCommon.SupportTopCategories.HPPC_Specifications, map.GetTopCategory(SupportAssistantCommon.SupportCategories.HPPC_Audio));
        }

        [Fact]
        public void DebugLogWritesMessagesWhenTheRegistryTurnsItOn()
        {
            string folder = TestEnvironment.NewFolder("debug");
            TestEnvironment.Hklm(@"Contoso\HPSATest").SetValue("debug", "True");
            // The key path and folder are set before Init so that Init reads the test key and
            // writes into the test folder.
            DebugLog.DebugFlagRegKeyPath = @"Software\Contoso\HPSATest";
            DebugLog.LogFolder = folder;
            try
            {
                DebugLog.Init("CommonTests");
                DebugLog.LogDebugMessage("a message to keep");
                // Flush is needed before reading the file, or the message may still be buffered.
                DebugLog.Flush();

                Assert.True(DebugLog.IsDebug);
                Assert.Contains("a message to keep", File.ReadAllText(Path.Combine(folder, "CommonTests.log")));
            }
            finally
            {
                // Setting IsDebug to false also writes "False" back to the registry, as the
                // assertion below checks.
                DebugLog.IsDebug = false;
            }
            Assert.Equal("False", TestEnvironment.Hklm(@"Contoso\HPSATest").GetValue("debug"));

            // turned on through the property where the key and the log folder do not exist yet
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\Contoso\HPSATest");
            DebugLog.LogFolder = Path.Combine(folder, "new");
            try
            {
                DebugLog.Init("CommonTests");
                // Turning debug on through the property recreates the deleted key with "True", and
                // the log is written into a folder that did not exist before.
                DebugLog.IsDebug = true;
                DebugLog.LogDebugMessage("a message after turning it on");
                DebugLog.Flush();

                Assert.Equal("True", TestEnvironment.Hklm(@"Contoso\HPSATest").GetValue("debug"));
                Assert.Contains("a message after turning it on", File.ReadAllText(Path.Combine(folder, "new", "CommonTests.log")));
            }
            finally
            {
                DebugLog.IsDebug = false;
            }
        }

        [Fact]
        public void DeviceContractsRoundTripThroughJson()
        {
            DeviceProperty device = new DeviceProperty { ProductNumber = "X1Y2Z3", SerialNumber = "CND1234", ProductType = 2 };

            string json = JsonHelper.JsonSerializer(device);
            DeviceProperty back = JsonHelper.JsonDeserialize<DeviceProperty>(json);

            Assert.Contains("\"ProductNumber\":\"X1Y2Z3\"", json);
            Assert.Equal("CND1234", back.SerialNumber);
            Assert.Equal(2, back.ProductType);
        }

        [Fact]
        public void SecurityProtocolAllowsTls12()
        {
            SslProtocolUtil.SetSecurityProtocol();

            // Checked by mask, since other protocols may be enabled alongside TLS 1.2.
            Assert.True((ServicePointManager.SecurityProtocol & SecurityProtocolType.Tls12) != 0);
        }

        [Fact]
        public void RemotedObjectsAreLeasedForAYear()
        {
            ILease lease = (ILease)new MarshalByRefObjectBase().InitializeLifetimeService();

            Assert.Equal(TimeSpan.FromDays(365), lease.InitialLeaseTime);
            Assert.Equal(TimeSpan.FromDays(365), lease.RenewOnCallTime);
        }

        /// <summary>
        /// Writes a configuration dll that embeds the XML as GARRIRA_Config.GARRIRA_CONFIG.xml.
        /// </summary>
        internal static void WriteConfig(string appPath, string fileName, string xml)
        {
            string folder = Path.Combine(appPath, "Resources/GARRIRAConfig");
            Directory.CreateDirectory(folder);
            // The dynamic assembly is named after the file without its extension and saved into
            // Resources/GARRIRAConfig. The XML is stored as a manifest resource under the name the
            // configuration reads.
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(Path.GetFileNameWithoutExtension(fileName)), AssemblyBuilderAccess.Save, folder);
            ModuleBuilder module = assembly.DefineDynamicModule(fileName, fileName);
            module.DefineManifestResource("GARRIRA_Config.GARRIRA_CONFIG.xml", new MemoryStream(Encoding.UTF8.GetBytes(xml)), ResourceAttributes.Public);
            assembly.Save(fileName);
        }
    }
}
