using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using IXVEVO.ActiveSupportLibrary;
using System.Diagnostics;

namespace IXVEVO.ActiveSupportLibrary.Security
{
    internal sealed class ScriptValidation
    {
        static String strScriptsDir = Environment.GetEnvironmentVariable("windir") + @"\help\oem\scripts\";
        static String strOemDir = Environment.GetEnvironmentVariable("windir") + @"\help\oem\";

        csSettings HCSettings = new csSettings();

        private bool verifyScript2(String strFile)
        {
            try
            {
                String strHash = "";
                // Takes the text between the first "(" and the last five characters. For
                // "abc(XYZ).jse", intPos is 4 and the length is 12-5-4=3, giving "XYZ".
                if (strFile.Contains(".jse") || strFile.Contains(".vbe"))
                {
                    Int32 intPos = strFile.IndexOf("(") + 1;
                    Int32 intLength = strFile.Length - 5 - intPos;
                    strHash = strFile.Substring(intPos, intLength);
                }
                else
                {
                    return false;
                }

                // convertHash returns "" on failure, so rejecting an empty expected hash keeps a
                // failed hash from ever matching.
                if (strHash.Length == 0)
                    return false;

                byte[] bytes;
                // ReadAllText decodes the file and ASCII re-encoding turns non-ASCII characters
                // into '?', so the checksum covers that text, not the raw file bytes.
                if (File.Exists(strScriptsDir + strFile))
                    bytes = Encoding.ASCII.GetBytes(File.ReadAllText(strScriptsDir + strFile));
                else
                    return false;

                CheckSumUtil suCRC32 = new CheckSumUtil();
                // The checksum is multiplied by 87 and its decimal text is hashed. The hash in the
                // name must be produced by the same steps.
                Int64 CRC32 = suCRC32.getCRC32(bytes) * 87;
                bytes = null;

                // convertHash yields uppercase hex and the comparison below is case-sensitive.
                String strInputFileHash = convertHash(CRC32.ToString());
                if (strHash == strInputFileHash)
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }

        private static String convertHash(String sSourceData)
        {
            try
            {
                byte[] tmpSource;
                byte[] tmpHash;

                tmpSource = ASCIIEncoding.ASCII.GetBytes(sSourceData);

                tmpHash = new MD5CryptoServiceProvider().ComputeHash(tmpSource);

                int i;
                StringBuilder sOutput = new StringBuilder(tmpHash.Length);
                for (i = 0; i < tmpHash.Length - 1; i++)
                {
                    sOutput.Append(tmpHash[i].ToString("X2"));
                }
                return sOutput.ToString();
            }
            catch (Exception ex)
            {
                File.WriteAllText(strScriptsDir + "HPScriptManifest.Log", ex.Message);
                return "";
            }
        }

        /// <summary>
        /// The check is left to the external utility and this call blocks until it exits. Only exit
        /// code 0 counts as valid, and any failure to start or run it returns false.
        /// </summary>
        internal static bool verifyScript(String fileName)
        {
            try
            {
                csSettings HCSettings = new csSettings();
                String strUtilityPath = HCSettings.getMainAppPath() + "GARRIRA_Utils.exe";

                ProcessStartInfo aslScript = new ProcessStartInfo();
                aslScript.FileName = strUtilityPath;
                aslScript.Arguments = "/Verify \"" + fileName + "\"";
                aslScript.WindowStyle = ProcessWindowStyle.Hidden;

                Process process = new Process();
                process.StartInfo = aslScript;
                process.Start();
                process.WaitForExit();

                int intReturnCode = process.ExitCode;
                process.Close();

                if (intReturnCode == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves only assemblies this one references. It matches on the simple name before the
        /// first comma, so version and key are ignored, and it loads the DLL from the application
        /// path.
        /// </summary>
        private static Assembly currentDomain_AssemblyResolve(Object sender, ResolveEventArgs args)
        {
            Assembly myAssembly;
            String strPath = "";

            Assembly thisAssm = System.Reflection.Assembly.GetExecutingAssembly();
            AssemblyName[] assmNames = thisAssm.GetReferencedAssemblies();

            foreach (AssemblyName assmName in assmNames)
            {
                if (assmName.FullName.Substring(0, assmName.FullName.IndexOf(",")) == args.Name.Substring(0, args.Name.IndexOf(",")))
                {
                    csSettings HCSettings = new csSettings();
                    strPath = HCSettings.getAppPath() + args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll";

                    break;
                }
            }

            myAssembly = Assembly.LoadFrom(strPath);

            return myAssembly;
        }
    }
}
