using System.Runtime.Serialization;

namespace IXVEVO.SupportFramework.Common.Devices
{
    /// <summary>
    /// Wire names follow the field names as written, so the mixed casing of plcStatus,
    /// productsSubCategory and LastCheckDate is part of the contract.
    /// </summary>
    [KnownType(typeof(DeviceImage[]))]
    [KnownType(typeof(Chunk[]))]
    [DataContract]
    public class DeviceSpecification
    {
        [DataMember]
        public string oid;

        [DataMember]
        public string layout;

        [DataMember]
        public string plcStatus;

        [DataMember]
        public string status;

        [DataMember]
        public string status_message;

        [DataMember]
        public Chunk[] chunks;

        [DataMember]
        public DeviceImage[] images;

        [DataMember]
        public string productsSubCategory;

        /// <summary>
        /// Kept as a string; no date parsing or format check happens in this type.
        /// </summary>
        [DataMember]
        public string LastCheckDate;
    }
}
