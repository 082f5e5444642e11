namespace IXVEVO.SupportFramework.Common.HPSAIssues
{
    /// <summary>
    /// Describes the outcome of an action (the installation of a SoftPaq, a fix, a tip).
    /// </summary>
    public enum IssueResult
    {
        /// <summary>
        /// Reports send these as integers in "hpsaRc", and callers pass them as names or numbers
        /// through Enum.Parse. Existing values must keep their numbers.
        /// </summary>
        SuccessNoReboot = 0x1,
        SuccessReboot = 0x2,
        FailDownload = 0x3,
        Cancel = 0x5,
        FailInstall = 0xD,
        FailUnknownReturnCode = 0xE,
        Ignored_OnReboot = 0x11,
        Ignored_SilentMode = 0x12,
        Ignored_UserChoice = 0x13,
        Ignored_Uninstall = 0x14,
        Skipped = 0x15
    }

    /// <summary>
    /// Definitions for the action type.
    /// </summary>
    public enum ActionTypeEnum
    {
        Update = 0,
        Patch = 1,
        Alert = 2,
        Tip = 3,
        Bundle = 4,
        Optional = 5
    }

    /// <summary>
    /// Definitions for the action importance.
    /// </summary>
    public enum ActionImportanceEnum
    {
        Critical = 0,
        Recommended = 1,
        TipUnknown = 2
    }

    /// <summary>
    /// Definitions for the source of an action.
    /// </summary>
    public enum ActionSourceEnum
    {
        ActiveCheck = 0,
        HPUpdate = 1
    }

    /// <summary>
    /// An action that the support application found for this machine, and what became of it.
    /// </summary>
    public class ActionItemBase
    {
        public string Guid { get; set; }

        public string Symptom { get; set; }

        public ActionTypeEnum ActionType { get; set; }

        public ActionImportanceEnum ActionImportance { get; set; }

        public ActionSourceEnum ActionSource { get; set; }

        public string SPName { get; set; }

        /// <summary>
        /// Parsed as a number with the current culture and divided by 1024 for "fsize". Text that
        /// does not parse stops the whole report.
        /// </summary>
        public string SPSize { get; set; }

        /// <summary>
        /// Sent as "returnCd" without URL encoding.
        /// </summary>
        public string SPExitCode { get; set; }

        public IssueResult Result { get; set; }

        /// <summary>
        /// Mode and Auto go only into install reports, not reboot reports, and are left out when
        /// empty.
        /// </summary>
        public string Mode { get; set; }

        public string Auto { get; set; }

        public string DownloadTime { get; set; }

        public string InstallTime { get; set; }

        /// <summary>
        /// Exit codes, separated by ";", that mean success without a reboot.
        /// </summary>
        public string NoRebootSuccessReturnCode { get; set; }

        /// <summary>
        /// Exit codes, separated by ";", that mean a failed installation.
        /// </summary>
        public string NoRebootFailureReturnCode { get; set; }

        /// <summary>
        /// Exit codes, separated by ";", that mean success once the machine reboots.
        /// </summary>
        public string RebootSuccessReturnCode { get; set; }

        /// <summary>
        /// Exit codes, separated by ";", that mean the user cancelled.
        /// </summary>
        public string NoRebootCancelReturnCode { get; set; }
    }
}
