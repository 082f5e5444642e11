namespace IXVEVO.ActiveSupportLibrary
{
    /// <summary>
    /// Plain holder for system identity values. All are strings except the remanufactured flag, and
    /// nothing is checked when a value is assigned.
    /// </summary>
    public class HPSystemInformationBase
    {
        private string _serialNumber;
        private string _productNumber;
        private string _productName;
        private string _primaryBrand;
        private string _CpCmodelNumber;
        private string _CpcServiceID;
        private string _CpcSoftwareBuild;
        private string _NpcServiceID;
        private string _manufacturer;
        /// <summary>
        /// The first boot date is stored as text with no format enforced. Ordering or comparing
        /// dates needs parsing by the caller.
        /// </summary>
        private string _systemfirstbootdate;
        /// <summary>
        /// A bool defaults to false. An instance whose flag was never set therefore reads as not
        /// remanufactured, indistinguishable from one set to false explicitly.
        /// </summary>
        private bool _isSystemRemanufactured;

        public string SerialNumber
        {
            get
            {
                return this._serialNumber;
            }
            set
            {
                this._serialNumber = value;
            }
        }

        public string ProductNumber
        {
            get
            {
                return this._productNumber;
            }
            set
            {
                this._productNumber = value;
            }
        }

        public string ProductName
        {
            get
            {
                return this._productName;
            }
            set
            {
                this._productName = value;
            }
        }

        public string PrimaryBrand
        {
            get
            {
                return this._primaryBrand;
            }
            set
            {
                this._primaryBrand = value;
            }
        }

        public string CPCModelNumber
        {
            get
            {
                return this._CpCmodelNumber;
            }
            set
            {
                this._CpCmodelNumber = value;
            }
        }

        public string CPCServiceID
        {
            get
            {
                return this._CpcServiceID;
            }
            set
            {
                this._CpcServiceID = value;
            }
        }

        public string CPCSoftwareBuild
        {
            get
            {
                return this._CpcSoftwareBuild;
            }
            set
            {
                this._CpcSoftwareBuild = value;
            }
        }

        public string NPCServiceID
        {
            get
            {
                return this._NpcServiceID;
            }
            set
            {
                this._NpcServiceID = value;
            }
        }

        public string Manufacturer
        {
            get
            {
                return this._manufacturer;
            }
            set
            {
                this._manufacturer = value;
            }
        }

        public string SystemFirstBootDate
        {
            get
            {
                return this._systemfirstbootdate;
            }
            set
            {
                this._systemfirstbootdate = value;
            }
        }

        /// <summary>
        /// The lower-case property name is public surface. Renaming it changes the member name that
        /// reflection-based code or serializers see.
        /// </summary>
        public bool isSystemRemanufactured
        {
            get
            {
                return this._isSystemRemanufactured;
            }
            set
            {
                this._isSystemRemanufactured = value;
            }
        }
    }
}
