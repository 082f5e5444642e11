using System;
using System.Text;
using System.IO;
using Microsoft.Win32;
namespace IXVEVO.SupportFramework.Common
{
    /// <summary>
    /// Reports product traits. It prefers the SMBIOS feature byte string and uses file, environment
    /// and registry markers only when that string is null or empty.
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        /// The constructor reads the registry once, so every property of this ProductInfo sees the
        /// same feature byte snapshot.
        /// </summary>
        private FeatureByteInfo _featureByteInfo = new FeatureByteInfo();

        public bool IsMicrosoftSignature
        {
            get 
            {
                if (_featureByteInfo.FeatureByteIsAvailable())
                {
                    return _featureByteInfo.IsMicrosoftSignature;
                }
                else
                {
                    // The path is based on the root of the system drive. For example, a system
                    // directory of "C:\Windows\System32" gives "C:\".
                    string systemRoot = Path.GetPathRoot(Environment.SystemDirectory);
                    return File.Exists(Path.Combine(systemRoot, @"SYSTEM.SAV\FLAGS\mssign.flg"));
                }
            }
        }

        public bool IsPremiumProduct
        {
            get
            {
                if (_featureByteInfo.FeatureByteIsAvailable())
                {
                    return _featureByteInfo.IsPremiumProduct;
                }
                else //as per UIS team: text segments will be used but expand is not safe on older OSes
                {
                    // Only the exact text "1" counts. An unset variable gives null, which yields
                    // false.
                    if (Environment.GetEnvironmentVariable("SEG.PRM") == "1")
                        return true;
                    else
                        return false;
                }
            }
        }
        public bool IsTouchSmartProduct
        {
            get
            {
                if (_featureByteInfo.FeatureByteIsAvailable())
                {
                    return _featureByteInfo.IsTouchSmartProduct;
                }
                else //as per UIS team: text segments will be used but expand is not safe on older OSes
                {
                    // ExpandEnvironmentVariables returns the text unchanged when the variable is
                    // undefined, so an unset variable leaves "%PLT.TOU%", which never equals "1".
                    if (Environment.ExpandEnvironmentVariables("%PLT.TOU%") == "1")
                        return true;
                    // as per UIS team: If the new variables are not found, use the PC SPEC, previously used by Support Center; as long as ‘CROSSFIRE’ is identified as the PC SPEC.
                    else if (getPCSUBBRANDForCPC().ToLower() == "crossfire")
                        return true;
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// Returns "" when the key, the value or the file is missing, or when any error occurs.
        /// </summary>
        private string getPCSUBBRANDForCPC()
        {
            string result = "";
            try
            {
                RegistryKey userSettings = Registry.Users.OpenSubKey(@".DEFAULT\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders\IXVEVO\HPQware", false);
                
                if (userSettings != null)
                {
                    // A missing value defaults to "", which File.Exists rejects in getINIValue.
                    string RSFile = Convert.ToString(userSettings.GetValue(@"RStonePost", ""));
                    userSettings.Close();
                    result = getINIValue(RSFile, "PCSUBBRAND=");
                }
            }
            catch (Exception)
            {
                //some error are not important.
            }
            return result;
        }

        /// <summary>
        /// Returns the text between searchStr and the next carriage return, matching searchStr
        /// without regard to case. For example, "PCSUBBRAND=Crossfire\r\n" gives "Crossfire". A
        /// match on a last line without a trailing "\r" gives "".
        /// </summary>
        private string getINIValue(string RSFile, string searchStr)
        {
            string result = "";
            try
            {
                if (File.Exists(RSFile))
                {
                    StreamReader rd = new StreamReader(RSFile);
                    string rs = rd.ReadToEnd();
                    rd.Close();
                    int iPos = rs.ToLower().IndexOf(searchStr.ToLower());
                    if (iPos >= 0)
                    {
                        int iEnd = rs.IndexOf("\r", iPos);
                        if (iEnd > 0)
                        {
                            result = rs.Substring(iPos + searchStr.Length, iEnd - iPos - searchStr.Length);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //some error are not important.
            }
            return result;
        }

        /// <summary>
        /// Holds the feature byte string and tests it for two-character codes.
        /// </summary>
        private class FeatureByteInfo
        {
            string FByteString;

            public FeatureByteInfo()
            {
                FByteString = GetFeatureByteString();
            }

            #region public_properties

            public bool FeatureByteIsAvailable()
            {
                // GetFeatureByteString reports "not found" as either null or "", so both count as
                // unavailable.
                return !(string.IsNullOrEmpty(FByteString));
            }

            public bool IsMicrosoftSignature
            {
                get
                {
                    if (string.IsNullOrEmpty(FByteString))
                        return false;
                    return CharctersIsPresent('b', 'g');
                }
            }

            public bool IsPremiumProduct
            {
                get
                {
                    if (string.IsNullOrEmpty(FByteString))
                        return false;
                    return CharctersIsPresent('a', 'H');
                }
            }
            public bool IsTouchSmartProduct
            {
                get
                {
                    if (string.IsNullOrEmpty(FByteString))
                        return false;
                    return CharctersIsPresent('7', 'R') || CharctersIsPresent('5', 'G');
                }
            }


            #endregion public_properties

            /// <summary>
            /// Extracts the text between "FBYTE#" and the next '.' in the raw SMBIOS table, with
            /// NUL and space characters removed. Returns "" when the registry key is missing and
            /// null on any other failure.
            /// </summary>
            private string GetFeatureByteString()
            {
                try
                {
                    //HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\mssmbios\Data
                    RegistryKey rkey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\mssmbios\Data", false);

                    if (rkey == null)
                    {
                        return string.Empty;
                    }

                    byte[] smbios = (byte[])rkey.GetValue("SMBiosData");
                    rkey.Close();
                    // The bytes are decoded with the default ANSI code page so the ASCII markers
                    // can be found by text search.
                    string smbiosText = Encoding.Default.GetString(smbios);

                    // read feature byte
                    int FByteStart = smbiosText.IndexOf("FBYTE#");
                    if (FByteStart < 0)
                        return null;

                    //set index, move forward to beginning of number
                    FByteStart += 6;
                    int FByteEnd = smbiosText.IndexOf('.', FByteStart);
                    if (FByteEnd < 0)
                        return null;

                    //set index, move back to end of number
                    FByteEnd--;

                    // For example, "FBYTE#ABCD." ends at 'D' and gives a length of 4. Lengths
                    // outside 2..250 are rejected.
                    int length = FByteEnd - FByteStart + 1;
                    if ((length < 2) || (length > 250))
                        return null;
                    // The characters are removed after the length check, so a run of only NULs and
                    // spaces gives "", which counts as unavailable.
                    return smbiosText.Substring(FByteStart, length).Replace("\0", "").Replace(" ","");
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// Tests only pairs that start at even offsets, and ignores a trailing odd character.
            /// For example, length 5 gives start = 2 and tests offsets 0 and 2. Length 0 or 1 gives
            /// a negative start, so the loop is skipped. A null string throws, the exception is
            /// caught, and the result is false.
            /// </summary>
            private bool CharctersIsPresent(char one, char two)
            {
                try
                {
                    int start = 0;
                    if (FByteString.Length % 2 == 0)
                    {
                        start = FByteString.Length - 2;
                    }
                    else
                    {
                        start = FByteString.Length - 3;
                    }

                    for (int ix = 0; ix <= start; ix += 2)
                    {
                        if ((FByteString[ix] == one) && (FByteString[ix + 1] == two))
                        {
                            return true;
                        }
                    }

                }
                catch
                {

                }
                return false;
            }
        }



    }
}
