using System;
using System.Collections.Generic;
using IXVEVO.SupportFramework.Common.AppProperties;


namespace IXVEVO.SupportFramework.GARRIRAReporting.AppExceptionReporting
{
    /// <summary>
    /// Each instance rereads the config file, so settings reflect the file at construction time.
    /// </summary>
    internal class LoggingConfig
    {
        internal LoggingConfig()
        {
            try
            {
                XmlFileReader xrm = new XmlFileReader();
                Dictionary<string, string> settings = xrm.ReadConfigFile();
                // Needs more than six entries. With six or fewer, the defaults below are used even
                // for keys that are present.
                if(settings.Count > 6)
                {
                    string config = string.Empty;
                    // TryGetValue leaves config null when the key is absent, so ToLower throws and
                    // the catch below resets every setting to the defaults, including any already
                    // read.
                    settings.TryGetValue("IsUIWindowEnabled", out config);
                    if (config.ToLower() == "true")
                        IsUIWindowEnabled = true;
                    else
                        IsUIWindowEnabled = false;

                    settings.TryGetValue("AllowAppRecovery", out config);
                    if (config.ToLower() == "true")
                        AllowAppRecovery = true;
                    else
                        AllowAppRecovery = false;

                    settings.TryGetValue("IsSecurityLoggingEnabled", out config);
                    if (config.ToLower() == "true")
                        IsSecurityLoggingEnabled = true;
                    else
                        IsSecurityLoggingEnabled = false;

                    // The file key is IsCIPLoggingEnabled, but it sets IsErrorReportingEnabled.
                    settings.TryGetValue("IsCIPLoggingEnabled", out config);
                    if (config.ToLower() == "true")
                        IsErrorReportingEnabled = true;
                    else
                        IsErrorReportingEnabled = false;

                    settings.TryGetValue("CIPLoggingVerbosity", out config);
                    if (!string.IsNullOrEmpty(config))
                    {
                        // A non-numeric value makes Int32.Parse throw, which also falls to the
                        // catch and resets all settings to defaults.
                        int iLev = Int32.Parse(config);

                        // Case numbers equal the ErrorReportingVerbosity values. Any other number
                        // leaves the property at default(ErrorReportingVerbosity), which is Full
                        // (0).
                        switch (iLev)
                        {
                            case 0:
                                ErrorReportingVerbosityLevel = ErrorReportingVerbosity.Full;
                                break;
                            case 2:
                                ErrorReportingVerbosityLevel = ErrorReportingVerbosity.Minimum;
                                break;
                            case 1:
                                ErrorReportingVerbosityLevel = ErrorReportingVerbosity.Normal;
                                break;
                            case 3:
                                ErrorReportingVerbosityLevel = ErrorReportingVerbosity.None;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                        ErrorReportingVerbosityLevel = ErrorReportingVerbosity.Full;
                    
                    settings.TryGetValue("StandardLoggingVerbosity", out config);
                    if (!string.IsNullOrEmpty(config))
                    {
                        int iLev2 = Int32.Parse(config);

                        switch (iLev2)
                        {
                            case 0:
                                StandardLoggingVerbosity = ErrorReportingVerbosity.Full;
                                break;
                            case 2:
                                StandardLoggingVerbosity = ErrorReportingVerbosity.Minimum;
                                break;
                            case 1:
                                StandardLoggingVerbosity  = ErrorReportingVerbosity.Normal;
                                break;
                            case 3:
                                StandardLoggingVerbosity = ErrorReportingVerbosity.None;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                        StandardLoggingVerbosity = ErrorReportingVerbosity.Full;

                    settings.TryGetValue("UIWindowSeverityLevel", out config);
                    if (!string.IsNullOrEmpty(config))
                    {
                        int iSev = Int32.Parse(config);

                        // Mapping is 0 Catastrophic, 1 Severe, 2 Important, 3 LowImpact. Any other
                        // number leaves UIWindowSeverityLevel unassigned.
                        switch (iSev)
                        {
                            case 0:
                                UIWindowSeverityLevel = GARRIRAException.SeverityLevel.Catastrophic;
                                break;
                            case 2:
                                UIWindowSeverityLevel = GARRIRAException.SeverityLevel.Important;
                                break;
                            case 3:
                                UIWindowSeverityLevel = GARRIRAException.SeverityLevel.LowImpact;
                                break;
                            case 1:
                                UIWindowSeverityLevel = GARRIRAException.SeverityLevel.Severe;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                       UIWindowSeverityLevel = GARRIRAException.SeverityLevel.Catastrophic;
                }
                else
                {
                    // Defaults turn everything on at Full verbosity, with the UI window at
                    // Catastrophic.
                    AllowAppRecovery = true;
                    ErrorReportingVerbosityLevel = ErrorReportingVerbosity.Full;
                    IsErrorReportingEnabled = true;
                    IsSecurityLoggingEnabled = true;
                    IsUIWindowEnabled = true;
                    StandardLoggingVerbosity = ErrorReportingVerbosity.Full;
                    UIWindowSeverityLevel = GARRIRAException.SeverityLevel.Catastrophic;
                }
             
              }
            catch
            {
                // These must match the short-config defaults above so both failure paths behave
                // the same.
                AllowAppRecovery = true;
                ErrorReportingVerbosityLevel = ErrorReportingVerbosity.Full;
                IsErrorReportingEnabled = true;
                IsSecurityLoggingEnabled = true;
                IsUIWindowEnabled = true;
                StandardLoggingVerbosity = ErrorReportingVerbosity.Full;
                UIWindowSeverityLevel = GARRIRAException.SeverityLevel.Catastrophic;
            }
        }

        /// <summary>
        /// The numeric values are the numbers read from the config file.
        /// </summary>
        internal enum ErrorReportingVerbosity {  Full = 0, Normal = 1,  Minimum = 2,  None = 3 }

        internal Boolean IsUIWindowEnabled   { get; set; }
        internal Boolean AllowAppRecovery    { get; set; }
        GARRIRAException.SeverityLevel UIWindowSeverityLevel { get; set; }
        internal Boolean IsSecurityLoggingEnabled     { get; set; } 
        internal Boolean IsErrorReportingEnabled      { get; set; }
        internal ErrorReportingVerbosity StandardLoggingVerbosity    { get; set; }
        internal ErrorReportingVerbosity ErrorReportingVerbosityLevel    { get; set; }
        internal int  ErrorReportingThrottle          { get; set; }
        internal GARRIRAException.SeverityLevel ErrorReportingLevel   { get; set; }
    }


}
