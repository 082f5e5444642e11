using System.Collections.Generic;
using System.Runtime.Serialization;


namespace IXVEVO.SupportFramework.Common.Devices
{
	/// <summary>
	/// Carries one DeviceProperty rather than a list, with faults reported through the shared Fault
	/// type.
	/// </summary>
	[DataContract]
	public class GetSSDeviceInfoResponse
	{
		[DataMember(Name="DeviceProperty")]
		public DeviceProperty DeviceProperty { get; set;}
		
		[DataMember(Name="FaultItemList")]
		public  IList<Fault> FaultItemList { get; set;}
	}

    [DataContract]
    public class GetSSDeviceInfoRequest
    {
        [DataMember(Name = "DeviceProperty")]
        public DeviceProperty DeviceProperty { get; set; }
    }

    [DataContract]
    public class DeviceProperty
    {
		[DataMember(Name = "ProductLineCode")]
		public string ProductLineCode { get; set; }

		[DataMember(Name = "ProductName")]
		public string ProductName { get; set; }

		[DataMember(Name = "ProductNumber")]
		public string ProductNumber { get; set; }

        /// <summary>
        /// Non-nullable, so an absent value reads as 0 and cannot be told apart from a real 0.
        /// </summary>
        [DataMember(Name = "ProductType")]
		public int ProductType { get; set; }

        [DataMember(Name = "SecondarySerialNumber")]
        public string SecondarySerialNumber { get; set; }

        [DataMember(Name = "SerialNumber")]
		public string SerialNumber { get; set; }
    }
}
