namespace IXVEVO.ActiveSupportLibrary
{
    /// <summary>
    /// Plain holder for result values. Every value is kept as text exactly as assigned, including
    /// readings named as capacities, voltages, current, temperature and counts.
    /// </summary>
    public class BCResultsBase
    {
        /// <summary>
        /// These backing fields are reached only through the matching properties below. Nothing in
        /// the class sets them, so a fresh instance reports null for every property.
        /// </summary>
        private string _TestResult;
        private string _HealthStatus;
        private string _DesignCapacity;
        private string _FullChargeCapacity;
        private string _RemainingCapacity;
        private string _StorageCapacity;
        private string _MaxError;
        private string _CycleCount;
        private string _Temperature;
        private string _TerminalVoltage;
        private string _Current;
        private string _DesignVoltage;
        private string _BatteryManufactureName;
        private string _Status;
        private string _CellVoltage1;
        private string _CellVoltage2;
        private string _CellVoltage3;
        private string _CellVoltage4;
        private string _BatteryACPower;
        private string _BatterySupportedCount;
        private string _SerialNumber;
        private string _satId;
        private string _ManufactureDate;
        private string _Source;
        private string _Table;
        private string _SubTable;
        private string _inWarranty;
        private string _WarrantyID;

        public string TestResult
        {
            get
            {
                return this._TestResult;
            }
            set
            {
                this._TestResult = value;
            }
        }

        public string HealthStatus
        {
            get
            {
                return this._HealthStatus;
            }
            set
            {
                this._HealthStatus = value;
            }
        }

        public string DesignCapacity
        {
            get
            {
                return this._DesignCapacity;
            }
            set
            {
                this._DesignCapacity = value;
            }
        }

        public string FullChargeCapacity
        {
            get
            {
                return this._FullChargeCapacity;
            }
            set
            {
                this._FullChargeCapacity = value;
            }
        }

        public string RemainingCapacity
        {
            get
            {
                return this._RemainingCapacity;
            }
            set
            {
                this._RemainingCapacity = value;
            }
        }

        public string StorageCapacity
        {
            get
            {
                return this._StorageCapacity;
            }
            set
            {
                this._StorageCapacity = value;
            }
        }

        public string MaxError
        {
            get
            {
                return this._MaxError;
            }
            set
            {
                this._MaxError = value;
            }
        }

        public string CycleCount
        {
            get
            {
                return this._CycleCount;
            }
            set
            {
                this._CycleCount = value;
            }
        }

        public string Temperature
        {
            get
            {
                return this._Temperature;
            }
            set
            {
                this._Temperature = value;
            }
        }

        public string TerminalVoltage
        {
            get
            {
                return this._TerminalVoltage;
            }
            set
            {
                this._TerminalVoltage = value;
            }
        }

        public string Current
        {
            get
            {
                return this._Current;
            }
            set
            {
                this._Current = value;
            }
        }

        public string DesignVoltage
        {
            get
            {
                return this._DesignVoltage;
            }
            set
            {
                this._DesignVoltage = value;
            }
        }

        public string BatteryManufactureName
        {
            get
            {
                return this._BatteryManufactureName;
            }
            set
            {
                this._BatteryManufactureName = value;
            }
        }

        public string Status
        {
            get
            {
                return this._Status;
            }
            set
            {
                this._Status = value;
            }
        }

        /// <summary>
        /// Cell voltages occupy exactly four fixed slots, one property each. There is no collection
        /// for any other number of cells.
        /// </summary>
        public string CellVoltage1
        {
            get
            {
                return this._CellVoltage1;
            }
            set
            {
                this._CellVoltage1 = value;
            }
        }

        public string CellVoltage2
        {
            get
            {
                return this._CellVoltage2;
            }
            set
            {
                this._CellVoltage2 = value;
            }
        }

        public string CellVoltage3
        {
            get
            {
                return this._CellVoltage3;
            }
            set
            {
                this._CellVoltage3 = value;
            }
        }

        public string CellVoltage4
        {
            get
            {
                return this._CellVoltage4;
            }
            set
            {
                this._CellVoltage4 = value;
            }
        }

        public string BatteryACPower
        {
            get
            {
                return this._BatteryACPower;
            }
            set
            {
                this._BatteryACPower = value;
            }
        }

        /// <summary>
        /// This count is held as text like everything else, so comparing it with a number requires
        /// parsing it first.
        /// </summary>
        public string BatterySupportedCount
        {
            get
            {
                return this._BatterySupportedCount;
            }
            set
            {
                this._BatterySupportedCount = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                return this._SerialNumber;
            }
            set
            {
                this._SerialNumber = value;
            }
        }

        /// <summary>
        /// The lower-case name is part of the public surface. Renaming it changes the member name
        /// that reflection-based code or serializers see.
        /// </summary>
        public string satId
        {
            get
            {
                return this._satId;
            }
            set
            {
                this._satId = value;
            }
        }

        public string ManufactureDate
        {
            get
            {
                return this._ManufactureDate;
            }
            set
            {
                this._ManufactureDate = value;
            }
        }

        public string Source
        {
            get
            {
                return this._Source;
            }
            set
            {
                this._Source = value;
            }
        }

        public string Table
        {
            get
            {
                return this._Table;
            }
            set
            {
                this._Table = value;
            }
        }

        public string SubTable
        {
            get
            {
                return this._SubTable;
            }
            set
            {
                this._SubTable = value;
            }
        }

        /// <summary>
        /// Exposed as InWarranty over the field _inWarranty. It is a string rather than a bool, so
        /// any truth test has to compare text.
        /// </summary>
        public string InWarranty
        {
            get
            {
                return this._inWarranty;
            }
            set
            {
                this._inWarranty = value;
            }
        }

        public string WarrantyID
        {
            get
            {
                return this._WarrantyID;
            }
            set
            {
                this._WarrantyID = value;
            }
        }
    }
}
