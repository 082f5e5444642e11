using System.Runtime.Serialization;

namespace IXVEVO.SupportFramework.Common.Devices
{
    [KnownType(typeof(ImageDetail[]))]
    [DataContract]
    public class DeviceImage
    {
        [DataMember]
        public string group;

        [DataMember]
        public ImageDetail[] details;
    }

    [DataContract]
    public class ImageDetail
    {
        /// <summary>
        /// Width and height travel as text, so callers must parse them, and a missing or
        /// non-numeric value stays a string here.
        /// </summary>
        [DataMember]
        public string pixel_width;

        [DataMember]
        public string pixel_height;

        [DataMember]
        public string orientation;

        [DataMember]
        public string color;

        [DataMember]
        public string document_type_detail;

        [DataMember]
        public string image_url_http;

        [DataMember]
        public string image_url_https;
    }
}
