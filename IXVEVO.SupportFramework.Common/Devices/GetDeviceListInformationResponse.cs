using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace IXVEVO.SupportFramework.Common.Devices
{
    /// <summary>
    /// Error faults for SoapFaultExceptions.
    /// When the service returns fault messages, these values are included  in the response body.
    /// </summary>		
    [DataContract]
    public class Fault
    {
        /// <summary>
        /// Create a new instance of the Fault object with default values.
        /// </summary>
        public Fault() { }

        /// <summary>
        /// Create a new instance of a Fault object using the provided parameters.
        /// </summary>
        public Fault(
            string origin = null,
            string returnCode = null,
            string statusText = null,
            string debugMessage = null,
            string debugStackTrace = null
        )
        {
            (this).Origin = origin;
            (this).ReturnCode = returnCode;
            (this).StatusText = statusText;
            (this).DebugMessage = debugMessage;
            (this).DebugStackTrace = debugStackTrace;
        }

        /// <summary>
        /// Name pins each wire name, so renaming a property keeps the contract, while editing a
        /// Name string breaks it for the other side.
        /// </summary>
        [DataMember(Name = "Origin")]
        public string Origin { get; set; }

        [DataMember(Name = "ReturnCode")]
        public string ReturnCode { get; set; }

        [DataMember(Name = "StatusText")]
        public string StatusText { get; set; }

        [DataMember(Name = "DebugMessage")]
        public string DebugMessage { get; set; }

        [DataMember(Name = "DebugStackTrace")]
        public string DebugStackTrace { get; set; }
    }


    /// <summary>
    /// The constructor accepts null for every argument; the [required] note on deviceList is not
    /// checked here.
    /// </summary>
    [DataContract]
	public class GetDeviceListInformationRequest
	{
		/// <summary>
		///  Create a new instance of the GetDeviceListInformationRequest object with default values.
		///  </summary>
		public GetDeviceListInformationRequest() { }
			
		/// <summary>
		/// Create a new instance of GetDeviceListInformationRequest using the provided parameters.
        /// </summary>
        /// <param name="languageCode">
        /// [optional] ISO based language code, a two letter combination of ISO 639 language code and ISO 3166 country code.
        /// </param>
        /// <param name="countryCode">
        /// [optional]
        /// </param>
        /// <param name="deviceList">
        /// [required] 
        /// </param>
		public GetDeviceListInformationRequest (
            string languageCode = null,
            string countryCode = null,
			IList<DeviceInformation> deviceList = null
		){
			(this).LanguageCode = languageCode;
			(this).CountryCode = countryCode;
			(this).DeviceList =  deviceList;
		}
				
		[DataMember(Name = "LanguageCode")]
		public string LanguageCode { get; set;}
			
		[DataMember(Name = "CountryCode")]
		public string CountryCode { get; set;}
			
		/// <summary>
		/// The list is stored as passed, not copied, so later changes to the caller's list show
		/// through.
		/// </summary>
		[DataMember(Name = "DeviceList")]
		public IList<DeviceInformation> DeviceList { get; set;}
	}

	/// <summary>
	/// There is no parameterless constructor; new GetDeviceListInformationResponse() binds to the
	/// optional-parameter one with every value null.
	/// </summary>
	[DataContract]
	public class GetDeviceListInformationResponse
	{
		/// <summary>
        /// Create a new instance of GetDeviceListInformationResponse using the provided parameters.
        /// </summary>
        /// <param name="deviceList">
        /// [optional] 
        /// </param>
        /// <param name="fallbackResponse">
        /// [optional] 
        /// </param>
        /// <param name="faultItemList">
        /// [optional] </param>
        public GetDeviceListInformationResponse (
			IList<DeviceInfoProperties> deviceList = null,
			bool? fallbackResponse = null,
			IList<Fault> faultItemList = null
		){
			(this).DeviceList =  deviceList;
			(this).FallbackResponse =  fallbackResponse;
			(this).FaultItemList =  faultItemList;
		}
				
		[DataMember(Name = "DeviceList")]
		public IList<DeviceInfoProperties> DeviceList { get; set;}
			
		/// <summary>
		/// Nullable so an absent value stays distinct from an explicit false.
		/// </summary>
		[DataMember(Name = "FallbackResponse")]
		public Boolean? FallbackResponse { get; set;}
			
		/// <summary>
		/// A response can carry both DeviceList and FaultItemList; neither is required to be
		/// non-null.
		/// </summary>
		[DataMember(Name = "FaultItemList")]
		public IList<Fault> FaultItemList { get; set;}
	}




    /// <summary>
    /// Container for device information parameters.
    /// </summary>		
    [DataContract]
    public class DeviceInformation
    {

        /// <summary>
        /// Create a new instance of the DeviceInformation object with default values.
        /// </summary>
        public DeviceInformation() { }

        /// <summary>
        /// Create a new instance of a DeviceInformation object using the provided parameters.
        /// </summary>
        /// <param name="serialNumber">
        /// [required] </param>
        /// <param name="productNumber">
        /// [optional] </param>
        /// <param name="productName">
        /// [optional] </param>
        /// <param name="isSamsung">
        /// [optional] </param>
        public DeviceInformation(
            string serialNumber = null,
            string productNumber = null,
            string productName = null,
            bool? isSamsung = null)
        {
            (this).SerialNumber = serialNumber;
            (this).ProductNumber = productNumber;
            (this).ProductName = productName;
            (this).IsSamsung = isSamsung;
        }

        [DataMember(Name = "SerialNumber")]
        public string SerialNumber { get; set; }
        
        [DataMember(Name = "ProductNumber")]
        public string ProductNumber { get; set; }

        [DataMember(Name = "ProductName")]
        public string ProductName { get; set; }
        
        /// <summary>
        /// Null means not stated, which is distinct from false.
        /// </summary>
        [DataMember(Name = "IsSamsung")]
        public bool? IsSamsung { get; set; }
    }


    /// <summary>
    /// Container for device information parameters.
    /// </summary>		
    [DataContract]
    public class DeviceInfoProperties
    {
        /// <summary>
        /// Create a new instance of the DeviceInfoProperties object with default values.
        /// </summary>
        public DeviceInfoProperties() { }


        /// <summary>
        /// Parameter order differs from DeviceInformation: productName comes before productNumber
        /// here. Named arguments avoid swapping the two strings.
        /// </summary>
        public DeviceInfoProperties(
			string productName = null,
			string productNumber = null,
			string productLineCode = null,
			int? productType = null,
			string productNameOID = null,
			string productSeriesOID = null,
			string supportLink = null,
			string faqLink = null,
			string manualLink = null,
			string imageLink = null,
			string detectMethod = null,
			string productBigSeriesOID = null,
			string productAudience = null,
			bool? identified = null
		){
			(this).ProductName = productName;
			(this).ProductNumber = productNumber;
			(this).ProductLineCode = productLineCode;
			(this).ProductType = productType;
			(this).ProductNameOID = productNameOID;
			(this).ProductSeriesOID = productSeriesOID;
			(this).SupportLink = supportLink;
			(this).FaqLink = faqLink;
			(this).ManualLink = manualLink;
			(this).ImageLink = imageLink;		
			(this).DetectMethod = detectMethod;
			(this).ProductBigSeriesOID = productBigSeriesOID;
			(this).ProductAudience = productAudience;
			(this).Identified = identified;
		}
		
		[DataMember(Name = "ProductName")]
		public string ProductName { get; set;}

        [DataMember(Name = "ProductNumber")]
		public string ProductNumber { get; set;}
			
		[DataMember(Name = "ProductLineCode")]
		public string ProductLineCode { get; set;}
			
		/// <summary>
		/// Nullable here, unlike DeviceProperty.ProductType, so an unknown type can stay null
		/// instead of becoming 0.
		/// </summary>
		[DataMember(Name = "ProductType")]
		public int? ProductType { get; set;}
			
		[DataMember(Name = "ProductNameOID")]
		public string ProductNameOID { get; set;}
			
		[DataMember(Name = "ProductSeriesOID")]
		public string ProductSeriesOID { get; set;}
			
		[DataMember(Name = "SupportLink")]
		public string SupportLink { get; set;}
			
		[DataMember(Name = "FaqLink")]
		public string FaqLink { get; set;}
			
		[DataMember(Name = "ManualLink")]
		public string ManualLink { get; set;}
			
		[DataMember(Name = "ImageLink")]
		public string ImageLink { get; set;}
			
		[DataMember(Name = "DetectMethod")]
		public string DetectMethod { get; set;}
			
		[DataMember(Name = "ProductBigSeriesOID")]
		public string ProductBigSeriesOID { get; set;}
			
		[DataMember(Name = "ProductAudience")]
		public string ProductAudience { get; set;}
			
		[DataMember(Name = "Identified")]
		public bool? Identified { get; set;}
			
	}


}
