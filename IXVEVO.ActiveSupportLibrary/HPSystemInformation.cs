namespace IXVEVO.ActiveSupportLibrary
{
    using System;
    using System.Xml;
    using Microsoft.Win32;

    /// <summary>
    /// Reads product identity from the SystemInfoAA.xml snapshot. A field is set only when its CIM
    /// node exists, so a missing property leaves the base value as it was.
    /// </summary>
    public class HPSystemInformation : HPSystemInformationBase
    {
        private csSettings hcSetings = new csSettings();

        public HPSystemInformation()
        {
            csSettings settings = new csSettings();
            XmlDocument document = new XmlDocument();
            // Load throws when the file is missing or malformed, so construction fails instead of
            // producing a partly filled object.
            document.Load(settings.getSystemInfoPath() + "SystemInfoAA.xml");
            XmlNode productNameNode = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='Win32_ComputerSystemProduct']/PROPERTY[@NAME='Name']/VALUE");
            if (productNameNode != null)
            {
                // Keeps only the text before the first "(", including any trailing space. For
                // example, "Model 15 (AB12C)" becomes "Model 15 ".
                base.ProductName = this.parseProd(productNameNode.InnerText);
            }
            // ProductNumber must be set before the remanufactured check at the end of the
            // constructor, which reads it.
            this.setProductNumber(document);
            XmlNode serialNumberNode = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='Win32_ComputerSystemProduct']/PROPERTY[@NAME='IdentifyingNumber']/VALUE");
            if (serialNumberNode != null)
            {
                base.SerialNumber = serialNumberNode.InnerText;
            }
            XmlNode vendorNode = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='Win32_ComputerSystemProduct']/PROPERTY[@NAME='Vendor']/VALUE");
            if (vendorNode != null)
            {
                base.Manufacturer = vendorNode.InnerText;
            }
            XmlNode serviceIdNode = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='SI_HPProductInfo']/PROPERTY[@NAME='CPCServiceID']/VALUE");
            if (serviceIdNode != null)
            {
                base.CPCServiceID = serviceIdNode.InnerText;
            }
            XmlNode modelNumberNode = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='SI_HPProductInfo']/PROPERTY[@NAME='CPCModelNumber']/VALUE");
            if (modelNumberNode != null)
            {
                base.CPCModelNumber = modelNumberNode.InnerText;
            }
            XmlNode firstBootDateNode = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='SI_HPProductInfo']/PROPERTY[@NAME='SystemFirstBootDate']/VALUE");
            if (firstBootDateNode != null)
            {
                base.SystemFirstBootDate = firstBootDateNode.InnerText;
            }
            XmlNode softwareBuildNode = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='SI_HPProductInfo']/PROPERTY[@NAME='CPCSoftwareBuild']/VALUE");
            if (softwareBuildNode != null)
            {
                base.CPCSoftwareBuild = softwareBuildNode.InnerText;
            }
            XmlNode primaryBrandNode = document.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='SI_HPProductInfo']/PROPERTY[@NAME='CPCPrimaryBrand']/VALUE");
            if (primaryBrandNode != null)
            {
                base.PrimaryBrand = primaryBrandNode.InnerText;
            }
            // Only when the snapshot gave no brand is one derived from ProductName. If ProductName
            // is null, that step throws inside setPrimaryBrand and PrimaryBrand stays empty.
            if ((base.PrimaryBrand == null) || (base.PrimaryBrand == ""))
            {
                this.setPrimaryBrand(base.ProductName);
            }
            base.NPCServiceID = this.getServiceID();
            base.isSystemRemanufactured = this.determineRemanufactured(base.ProductNumber);
        }

        /// <summary>
        /// Returns true when the text before the first "#" or ")" ends in r or R. For example,
        /// "AB123AR#ABA" gives "AB123AR", which is true. A null or empty first part throws and
        /// returns false.
        /// </summary>
        private bool determineRemanufactured(string strModel)
        {
            try
            {
                char[] separator = "#)".ToCharArray();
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
            // set64BitPath supplies the segment placed after "Software\". A missing key gives
            // null, because ?. skips GetValue. A value that is not a string makes the cast throw.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + this.hcSetings.set64BitPath() + @"Velvito-Calmelix\HPActiveSupport\HPSI"))
            {
                return (string)key?.GetValue("ServiceID");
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

        /// <summary>
        /// A null input throws inside the try and is returned unchanged.
        /// </summary>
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

        /// <summary>
        /// An empty name and any name without the checked prefix both get the second brand. A null
        /// name throws and is swallowed, leaving PrimaryBrand unset.
        /// </summary>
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
            XmlNode skuNode = xmlAa.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='Win32_ComputerSystemProduct']/PROPERTY[@NAME='SKUNumber']/VALUE");
            // The SKU is used unless it is missing or is the literal text "(null)".
            if ((skuNode != null) && (skuNode.InnerText != "(null)"))
            {
                base.ProductNumber = skuNode.InnerText;
            }
            else
            {
                XmlNode nameNode = xmlAa.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='Win32_ComputerSystemProduct']/PROPERTY[@NAME='Name']/VALUE");
                if (nameNode != null)
                {
                    string productName = nameNode.InnerText;
                    // Falls back to the text between the first "(" and the first ")" in Name. For
                    // example, "Model 15 (AB12C)" gives "AB12C". If ")" does not come after "(",
                    // ProductNumber is left unchanged.
                    if (productName.Contains("(") && productName.IndexOf(")", 0) > productName.IndexOf("(", 0))
                    {
                        int start = productName.IndexOf("(", 0) + 1;
                        base.ProductNumber = productName.Substring(start, productName.IndexOf(")", 0) - start);
                    }
                }
            }
        }
    }
}
