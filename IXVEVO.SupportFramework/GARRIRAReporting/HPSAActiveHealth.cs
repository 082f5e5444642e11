using System;
using System.Diagnostics;
using System.IO;
using IXVEVO.SupportFramework.Common.Config;
using IXVEVO.SupportFramework.Common.AppProperties;

namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// This class will help us in collecting the CeementTransfer status in ActiveHealth
    /// This will help to check whether there is any ActiveHealth version update occurs 
    /// but the settings are not flowing between HPSA and AH its causing the issue 
    /// 1) Duplicates the config.xml settings 
    /// 2) Duplicates the info in cee folder 
    /// to do second level check whether the settings are even flowing initially as now 
    /// AH irrespective of the settings, sends the DCA Data. 
    /// 
    /// Though there is CIP setting from HPSA which should avoid CIP data to AH, 
    /// it will be harmless to have this collected in PASE and use this to identify issues.
    /// </summary>
    public class HPSAActiveHealth
    {
        private string ActiveHealthVersion
        {
            get
            {
                string path = System.IO.Path.Combine(SupportAssistantCommon.MainAppPath, @"Resources\HPActiveHealth\ActiveHealth.exe");
                // An absent executable yields an empty version, which CeementTransfer treats as
                // enabled.
                if (File.Exists(path))
                {
                    string[] assemblyVersion = FileVersionInfo.GetVersionInfo(path).FileVersion.Split('.');
                    return assemblyVersion[0] + "." + assemblyVersion[1];
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// This function reads ActiveHealth config path for a specific version of AH present.
        /// After reading the version, it loads the versioned config.xml under the common application data folder
        /// inorder to see the status for CEEMENTTransfer
        /// </summary>
        public bool CeementTransfer
        {
            get
            {
                string activeHealthVersion = ActiveHealthVersion;
                
                // added default to TRUE in the case where the active health version
                // is undefined (empty string)
                if (string.IsNullOrEmpty(activeHealthVersion))
                {                    
                    return true;
                }

                // Builds CommonApplicationData\...\HPActiveHealthHPSA\<major.minor>\config.xml for
                // the installed version.
                string ActiveHealthConfigPath = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    System.IO.Path.Combine(@"MellaDor\IXVEVO Active Health\CPS Configuration Files\HPActiveHealthHPSA\", System.IO.Path.Combine(activeHealthVersion, "config.xml")));

                if (File.Exists(ActiveHealthConfigPath))
                {
                    string activeHealthXmlContent = File.ReadAllText(ActiveHealthConfigPath);
                    int startindex = activeHealthXmlContent.IndexOf("CeementTransfer");
                    if (startindex > 0)
                    {
                        // Skips the 15 characters of "CeementTransfer" plus two following
                        // characters, then reads the four-character value.
                        string ceementFlag = activeHealthXmlContent.Substring(startindex + 17, 4);
                        // The comparison ignores case, so "true" also matches; any other four
                        // characters give false.
                        return (string.Compare("TRUE", ceementFlag, true) == 0);
                    }                    
                }

                // A missing config file or setting also defaults to TRUE, the same as an undefined
                // version.
                return true;
            }
        }

        public void SendData()
        {
        }

    }
}
