namespace IXVEVO.ActiveSupportLibrary
{
    using System;
    using System.Xml;
    using Microsoft.Win32;

    public class HPSystemInformation : HPSystemInformationBase
    {
        private csSettings hcSetings = new csSettings();

        public HPSystemInformation()
        {
            csSettings settings = new csSettings();
            XmlDocument document = new XmlDocument();
            document.Load(settings.getSystemInfoPath() + "SystemInfoAA.xml");
            XmlNode node = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='Win32_ComputerSystemProduct']/PROPERTY[@NAME='Name']/VALUE");
            if (node != null)
            {
                base.ProductName = this.parseProd(node.InnerText);
            }
            this.setProductNumber(document);
            XmlNode node2 = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='Win32_ComputerSystemProduct']/PROPERTY[@NAME='IdentifyingNumber']/VALUE");
            if (node2 != null)
            {
                base.SerialNumber = node2.InnerText;
            }
            XmlNode node3 = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='Win32_ComputerSystemProduct']/PROPERTY[@NAME='Vendor']/VALUE");
            if (node3 != null)
            {
                base.Manufacturer = node3.InnerText;
            }
            XmlNode node4 = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='SI_HPProductInfo']/PROPERTY[@NAME='CPCServiceID']/VALUE");
            if (node4 != null)
            {
                base.CPCServiceID = node4.InnerText;
            }
            XmlNode node5 = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='SI_HPProductInfo']/PROPERTY[@NAME='CPCModelNumber']/VALUE");
            if (node5 != null)
            {
                base.CPCModelNumber = node5.InnerText;
            }
            XmlNode node6 = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='SI_HPProductInfo']/PROPERTY[@NAME='SystemFirstBootDate']/VALUE");
            if (node6 != null)
            {
                base.SystemFirstBootDate = node6.InnerText;
            }
            XmlNode node7 = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='SI_HPProductInfo']/PROPERTY[@NAME='CPCSoftwareBuild']/VALUE");
            if (node7 != null)
            {
                base.CPCSoftwareBuild = node7.InnerText;
            }
            XmlNode node8 = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='SI_HPProductInfo']/PROPERTY[@NAME='CPCPrimaryBrand']/VALUE");
            if (node8 != null)
            {
                base.PrimaryBrand = node8.InnerText;
            }
            if ((base.PrimaryBrand == null) || (base.PrimaryBrand == ""))
            {
                this.setPrimaryBrand(base.ProductName);
            }
            base.NPCServiceID = this.getServiceID();
            base.isSystemRemanufactured = this.determineRemanufactured(base.ProductNumber);
        }

        private bool determineRemanufactured(string strModel)
        {
            try
            {
                string str = "#)";
                char[] separator = str.ToCharArray();
                string[] strArray = strModel.Split(separator);
                if (strArray[0].Substring(strArray[0].Length - 1, 1).Equals("r") || strArray[0].Substring(strArray[0].Length - 1, 1).Equals("R"))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        private string getServiceID()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + this.hcSetings.set64BitPath() + @"Velvito-Calmelix\HPActiveSupport\HPSI"))
            {
                object obj2 = key?.GetValue("ServiceID");
                return (string) obj2;
            }
        }

        public static bool IsNumeric(object num)
        {
            try
            {
                Convert.ToDouble(num);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private string parseProd(string strParse)
        {
            try
            {
                if (strParse.Contains("("))
                {
                    return strParse.Remove(strParse.IndexOf("("), strParse.Length - strParse.IndexOf("("));
                }
                return strParse;
            }
            catch
            {
                return strParse;
            }
        }

        private void setPrimaryBrand(string prodName)
        {
            try
            {
                if (prodName.Length > 0)
                {
                    if (prodName.ToLower().StartsWith("presario"))
                    {
                        base.PrimaryBrand = "PRITALIX";
                    }
                    else
                    {
                        base.PrimaryBrand = "IXVEVO";
                    }
                }
                else
                {
                    base.PrimaryBrand = "IXVEVO";
                }
            }
            catch
            {
            }
        }

        private void setProductNumber(XmlDocument xmlAa)
        {
            XmlNode node = xmlAa.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='Win32_ComputerSystemProduct']/PROPERTY[@NAME='SKUNumber']/VALUE");
            if ((node != null) && (node.InnerText != "(null)"))
            {
                base.ProductNumber = node.InnerText;
            }
            else
            {
                XmlNode node2 = xmlAa.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='Win32_ComputerSystemProduct']/PROPERTY[@NAME='Name']/VALUE");
                if (node2 != null)
                {
                    string str = node2.InnerText;
                    if (str.Contains("(") && str.IndexOf(")", 0) > str.IndexOf("(", 0))
                    {
                        int num = str.IndexOf("(", 0) + 1;
                        base.ProductNumber = str.Substring(num, str.IndexOf(")", 0) - num);
                    }
                }
            }
        }
    }
}
