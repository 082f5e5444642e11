using System.Runtime.Serialization;

namespace IXVEVO.SupportFramework.Common.Devices
{
    /// <summary>
    /// What every device (PC, printer) is known by.
    /// </summary>
    [DataContract]
    public class DevicesInfoBase
    {
        /// <summary>
        /// Both members are serialized. SendDeviceUpdateIISLog URL-encodes each value into the "pn"
        /// and "pl" fields.
        /// </summary>
        [DataMember]
        public string ProductNumber { get; set; }

        [DataMember]
        public string ProductLineCode { get; set; }
    }
}
