namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// Holds one battery's readings as plain strings. Nothing is parsed, range-checked or converted
    /// here, so units and formats are whatever the caller stored. Every field stays null until it
    /// is set.
    /// </summary>
    public class BatteryData
    {

        private string instance;
        private string healthStatus;
        private string testResult;
        private string designCapacity;
        private string fullChargeCapicity;
        private string remainingCapacity;
        private string storageCapacity;
        private string maxError;
        private string cycleCount;
        private string temperature;
        private string terminalVoltage;
        private string current;
        private string designVoltage;
        private string batteryManufactureName;
        private string status;
        /// <summary>
        /// Each cell voltage is independent, so unset cells read as null rather than zero.
        /// </summary>
        private string cellVoltage1;
        private string cellVoltage2;
        private string cellVoltage3;
        private string cellVoltage4;
        private string batteryACPower;
        private string batterySupportedCount;
        private string serialNumber;
        private string satId;
        private string manufactureDate;
        private string source;
        private string table;
        private string subTable;
        private string inWarranty;
        private string warrantyID;
        private string ctNumber;



 
        public string Instance
        {
            get
            {

                return instance;
            }
            set
            {
                instance = value;
            }
        }
        public string HealthStatus
        {
            get
            {
                return healthStatus;
            }
            set
            {
                healthStatus = value;
            }
        }
        public string TestResult
        {
            get
            {
                return testResult;
            }
            set
            {
                testResult = value;
            }
        }
        public string DesignCapacity
        {
            get
            {
                return designCapacity;
            }
            set
            {
                designCapacity = value;
            }
        }
        public string FullChargeCapicity
        {
            get
            {
                return fullChargeCapicity;
            }
            set
            {
                fullChargeCapicity = value;
            }
        }
        public string RemainingCapacity
        {
            get
            {
                return remainingCapacity;
            }
            set
            {
                remainingCapacity = value;
            }
        }
        public string StorageCapacity
        {
            get
            {
                return storageCapacity;
            }
            set
            {
                storageCapacity = value;
            }
        }
        public string MaxError
        {
            get
            {
                return maxError;
            }
            set
            {
                maxError = value;
            }
        }
        public string CycleCount
        {
            get
            {
                return cycleCount;
            }
            set
            {
                cycleCount = value;
            }
        }
        public string Temperature
        {
            get
            {
                return temperature;
            }
            set
            {
                temperature = value;
            }
        }
        public string TerminalVoltage
        {
            get
            {
                return terminalVoltage;
            }
            set
            {
                terminalVoltage = value;
            }
        }
        public string Current
        {
            get
            {
                return current;
            }
            set
            {
                current = value;
            }
        }
        public string DesignVoltage
        {
            get
            {
                return designVoltage;
            }
            set
            {
                designVoltage = value;
            }
        }
        public string BatteryManufactureName
        {
            get
            {
                return batteryManufactureName;
            }
            set
            {
                batteryManufactureName = value;
            }
        }
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }
        public string CellVoltage1
        {
            get
            {
                return cellVoltage1;
            }
            set
            {
                cellVoltage1 = value;
            }
        }
        public string CellVoltage2
        {
            get
            {
                return cellVoltage2;
            }
            set
            {
                cellVoltage2 = value;
            }
        }
        public string CellVoltage3
        {
            get
            {
                return cellVoltage3;
            }
            set
            {
                cellVoltage3 = value;
            }
        }
        public string CellVoltage4
        {
            get
            {
                return cellVoltage4;
            }
            set
            {
                cellVoltage4 = value;
            }
        }
        public string BatteryACPower
        {
            get
            {
                return batteryACPower;
            }
            set
            {
                batteryACPower = value;
            }
        }
        public string BatterySupportedCount
        {
            get
            {
                return batterySupportedCount;
            }
            set
            {
                batterySupportedCount = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                serialNumber = value;
            }
        }

        public string SatId
        {
            get
            {
                return satId;
            }
            set
            {
                satId = value;
            }
        }

        public string ManufactureDate
        {
            get
            {
                return manufactureDate;
            }
            set
            {
                manufactureDate = value;
            }
        }

        public string Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
            }
        }

        public string Table
        {
            get
            {
                return table;
            }
            set
            {
                table = value;
            }
        }

        public string SubTable
        {
            get
            {
                return subTable;
            }
            set
            {
                subTable = value;
            }
        }

        /// <summary>
        /// InWarranty and WarrantyID are stored as given, with no link to WarrantyData.
        /// </summary>
        public string InWarranty
        {
            get
            {
                return inWarranty;
            }
            set
            {
                inWarranty = value;
            }
        }

        public string WarrantyID
        {
            get
            {
                return warrantyID;
            }
            set
            {
                warrantyID = value;
            }
        }

        public string CTNumber
        {
            get
            {
                return ctNumber;
            }
            set
            {
                ctNumber = value;
            }
        }

    }

}
