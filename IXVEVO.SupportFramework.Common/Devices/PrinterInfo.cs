using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IXVEVO.SupportFramework.Common.Devices
{
    /// <summary>
    /// The known type registers List&lt;DeviceSpecification&gt; for Specification.
    /// </summary>
    [DataContract]
    [KnownType (typeof (System.Collections.Generic.List<DeviceSpecification>))] 
    public class PrinterInfo : DevicesInfoBase
    {
        [DataMember]
        public bool DeviceNotified { get; set; }

        [DataMember]
        public string DeviceType { get; set; }

        [DataMember]
        public string IpAddress { get; set; }

        [DataMember]
        public string VidPid { get; set; }

        [DataMember]
        public string FullSerialNumber { get; set; }

        /// <summary>
        /// Only this flag is nullable, so null means not reported. The other bools read false when
        /// absent.
        /// </summary>
        [DataMember]
        public bool? IsDefaultPrinter { get; set; }

        [DataMember]
        public bool IsRemoved { get; set; }

        [DataMember]
        public bool UseFullSerial { get; set; }

        [DataMember]
        public string SamsungSerial { get; set; }

        /// <summary>
        /// May be null when no specification was attached; check before iterating.
        /// </summary>
        [DataMember]
        public List<DeviceSpecification> Specification { get; set; }
        
        [DataMember]
        public string SpecFilePath { get; set; }
    }
}
