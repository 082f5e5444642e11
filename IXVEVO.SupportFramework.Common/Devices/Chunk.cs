using System.Runtime.Serialization;

namespace IXVEVO.SupportFramework.Common.Devices
{
    /// <summary>
    /// No DataMember here sets Name, so each field name is also its wire name; renaming a field,
    /// including its casing, changes the contract.
    /// </summary>
    [KnownType(typeof(ChunkDetail[]))]
    [DataContract]
    public class Chunk
    {
        [DataMember]
        public string group_type;

        [DataMember]
        public string group;

        [DataMember]
        public string label;

        [DataMember]
        public string label_format_code;

        [DataMember]
        public string content_display_order;

        [DataMember]
        public ChunkDetail[] details;
    }

    [DataContract]
    public class ChunkDetail
    {
        [DataMember]
        public string container_format_code;

        [DataMember]
        public string name;

        [DataMember]
        public string tag;

        [DataMember]
        public string value;
    }
}
