using IXVEVO.SupportFramework.Common.HPSAIssues;

namespace IXVEVO.SupportFramework.Common.Devices
{
    /// <summary>
    /// An action for a device, naming the software that it installs.
    /// </summary>
    public class DeviceActionItem : ActionItemBase
    {
        /// <summary>
        /// Sent as the "name" field of the device report in place of SPName.
        /// </summary>
        public string SoftwareId { get; set; }
    }
}
