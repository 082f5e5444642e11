using System.IO;
using System.Xml;

namespace IXVEVO.ActiveSupportLibrary
{
    /// <summary>
    /// Reads battery check results from HealthCheckBC.xml in the log folder, reloading the file on
    /// every call.
    /// </summary>
    class BCResultsLoader
    {
        csSettings hcSetings = new csSettings();
        internal string getTestDate()
        {
            string dtReturn = "";
            try
            {
                // The file name is appended directly, so getLogPath must return a path ending in a
                // directory separator.
                if (File.Exists(hcSetings.getLogPath() + "HealthCheckBC.xml"))
                {
                    XmlDocument dTable = new XmlDocument();
                    // With no resolver, loading does not fetch external DTDs or entities the file
                    // refers to.
                    dTable.XmlResolver = null;
                    dTable.Load(hcSetings.getLogPath() + "HealthCheckBC.xml");
                    dtReturn =dTable.SelectSingleNode("HC_BCheck").Attributes["Generated"].Value;
                    return dtReturn;
                }
                else
                {
                    return "";
                }
                
                  
            }
            catch
            {
                // A missing HC_BCheck root or Generated attribute throws and yields "", the same
                // value as a missing file.
                return dtReturn;
            }
        }
        internal BCResults[] loadBCResults()
        {
            try
            {
                BCResults[] shTable;
                shTable = null;
                if (File.Exists(hcSetings.getLogPath() + "HealthCheckBC.xml"))
                {
                    XmlDocument dTable = new XmlDocument();
                    dTable.XmlResolver = null;
                    dTable.Load(hcSetings.getLogPath() + "HealthCheckBC.xml");
                    XmlNodeList xmlList = dTable.SelectNodes("HC_BCheck/Battery");
                    int count = xmlList.Count;
                    shTable = new BCResults[count];
                    for (int iIndex = 0; iIndex < count; iIndex++)
                    {
                        shTable[iIndex] = new BCResults();
                        // Each child is read through SelectSingleNode(...).InnerText, so every
                        // Battery element must contain all of these children or the whole load
                        // fails.
                        shTable[iIndex].BatteryACPower = xmlList[iIndex].SelectSingleNode("BatteryACPower").InnerText;
                        string strTestResult = xmlList[iIndex].SelectSingleNode("TestResult").InnerText;
                        string strHealthStatus = "Good";

                        // Codes not listed fall through and keep the "Good" default set above, so
                        // an unexpected TestResult value reads as good.
                        switch (strTestResult)
                        {
                            case "0":
                                strHealthStatus = "Good";
                                break;
                            case "1":
                                strHealthStatus = "Invalid";
                                break;
                            case "2":
                                strHealthStatus = "Invalid";
                                break;
                            case "3":
                                strHealthStatus = "Fair";
                                break;
                            case "4":
                                strHealthStatus = "Poor";
                                break;
                            case "5":
                                strHealthStatus = "Invalid";
                                break;
                            case "16":
                                strHealthStatus = "Invalid";
                                break;
                            case "101":
                                strHealthStatus = "Fair";
                                break;
                            case "102":
                                strHealthStatus = "Poor";
                                break;
                        }

                        shTable[iIndex].HealthStatus = strHealthStatus;
                        shTable[iIndex].BatteryManufactureName = xmlList[iIndex].SelectSingleNode("BatteryManufactureName").InnerText;
                        shTable[iIndex].BatterySupportedCount = xmlList[iIndex].SelectSingleNode("BatterySupportedCount").InnerText;
                        shTable[iIndex].CellVoltage1 = xmlList[iIndex].SelectSingleNode("CellVoltage1").InnerText;
                        shTable[iIndex].CellVoltage2 = xmlList[iIndex].SelectSingleNode("CellVoltage2").InnerText;
                        shTable[iIndex].CellVoltage3 = xmlList[iIndex].SelectSingleNode("CellVoltage3").InnerText;
                        shTable[iIndex].CellVoltage4 = xmlList[iIndex].SelectSingleNode("CellVoltage4").InnerText;
                        shTable[iIndex].Current = xmlList[iIndex].SelectSingleNode("Current").InnerText;
                        shTable[iIndex].CycleCount = xmlList[iIndex].SelectSingleNode("CycleCount").InnerText;
                        shTable[iIndex].DesignCapacity = xmlList[iIndex].SelectSingleNode("DesignCapacity").InnerText;
                        shTable[iIndex].DesignVoltage = xmlList[iIndex].SelectSingleNode("DesignVoltage").InnerText;
                        shTable[iIndex].FullChargeCapacity = xmlList[iIndex].SelectSingleNode("FullChargeCapacity").InnerText;
                        shTable[iIndex].ManufactureDate = xmlList[iIndex].SelectSingleNode("ManufactureDate").InnerText;
                        shTable[iIndex].MaxError = xmlList[iIndex].SelectSingleNode("MaxError").InnerText;
                        shTable[iIndex].RemainingCapacity = xmlList[iIndex].SelectSingleNode("RemainingCapacity").InnerText;
                        shTable[iIndex].satId = xmlList[iIndex].SelectSingleNode("satId").InnerText;
                        shTable[iIndex].SerialNumber = xmlList[iIndex].SelectSingleNode("SerialNumber").InnerText;
                        shTable[iIndex].Source = xmlList[iIndex].SelectSingleNode("Source").InnerText;
                        shTable[iIndex].Status = xmlList[iIndex].SelectSingleNode("Status").InnerText;
                        shTable[iIndex].StorageCapacity = xmlList[iIndex].SelectSingleNode("StorageCapacity").InnerText;
                        shTable[iIndex].SubTable = xmlList[iIndex].SelectSingleNode("SubTable").InnerText;
                        shTable[iIndex].Table = xmlList[iIndex].SelectSingleNode("Table").InnerText;
                        shTable[iIndex].Temperature = xmlList[iIndex].SelectSingleNode("Temperature").InnerText;
                        shTable[iIndex].TerminalVoltage = xmlList[iIndex].SelectSingleNode("TerminalVoltage").InnerText;
                        // The raw code is kept alongside the HealthStatus derived from it.
                        shTable[iIndex].TestResult = xmlList[iIndex].SelectSingleNode("TestResult").InnerText;
                        shTable[iIndex].InWarranty = xmlList[iIndex].SelectSingleNode("InWarranty").InnerText;
                        shTable[iIndex].WarrantyID = xmlList[iIndex].SelectSingleNode("WarrantyID").InnerText;  
                    }

                }
                // shTable is still null only when the file is absent; returning an empty array
                // lets callers iterate without a null check on that path.
                if (shTable == null)
                {
                    shTable = new BCResults[0];
                    return shTable;
                }
                else
                {
                    return shTable;
                }
            }
            catch
            {
                // Any failure lands here and returns null rather than a partial array. That
                // includes a Battery element missing one of the children read above. A missing
                // file returns an empty array instead, so callers must handle both.
                return null;
            }
        }
    }
}
