using System;
using System.IO;
using System.Management;
using System.Text;
using System.Xml;

namespace IXVEVO.SupportFramework.Common
{
    /// <summary>
    /// Process-wide singleton. It finds the diagnostics result folder, mounting the EFI system
    /// partition when needed, and reads the result log.
    /// </summary>
    public class UEFIDiagnosticResult
    {
        static UEFIDiagnosticResult _instance = null;
        static object _lock = new object();
        // true while the system partition stays mounted by GetUEFIResultDir
        bool _mounted = false;

        private UEFIDiagnosticResult() { }
        public static UEFIDiagnosticResult Instance
        {
            get
            {
                // The lock makes concurrent first calls share a single instance.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new UEFIDiagnosticResult();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// get uefi diagnostic result xml string
        /// </summary>
        public string GetUEFIDiagnosticResult()
        {
            string xml = string.Empty;
            // GetUEFIResultDir may mount the system partition and set _mounted; the end of this
            // method undoes that mount.
            string dir = GetUEFIResultDir();

            // When no folder was found, dir is "" and the combined path is relative, so the result
            // is normally empty.
            if (File.Exists(Path.Combine(dir, "SystemDiagsCeeHistory.log")))
            {
                // load result xml string
                XmlDocument doc = new XmlDocument();
                try
                {
                    //fix for:SP42383-SD -4987 System Diagnostics Result not getting updated per../Source!SupportAssistant!DetailProcessPanel.cs:line 119
                    Encoding origEncode = Encoding.Default;

                    using (StreamReader sr = new StreamReader(Path.Combine(dir, "SystemDiagsCeeHistory.log"), true))
                    {
                        // StreamReader detects the encoding from a byte order mark only after the
                        // first read. Before that, CurrentEncoding reports the default.
                        sr.Read(); // Need this here
                        origEncode = sr.CurrentEncoding;
                    }

                    // The file is read a second time as raw bytes and converted from the detected
                    // encoding to UTF-8 before parsing.
                    byte[] encodedBytes = File.ReadAllBytes(Path.Combine(dir, "SystemDiagsCeeHistory.log"));
                    encodedBytes = Encoding.Convert(origEncode, Encoding.UTF8, encodedBytes);
                    string decodedStr = Encoding.UTF8.GetString(encodedBytes);

                    doc.LoadXml(decodedStr);
                    xml = doc.OuterXml;
                }
                catch (Exception)
                {
                    // An unreadable file or malformed XML gives an empty string instead of an
                    // exception.
                    xml = string.Empty;
                }
            }

            // Unmounts only a partition that this object mounted. A folder found on an already
            // assigned drive is left as it is.
            if (_mounted && Directory.Exists(dir) && IsGPT())
            {
                int matchPos = dir.IndexOf(':');
                if (matchPos > 0)
                {
                    //unmount the partition
                    string diskPartition = dir.Substring(0, matchPos);
                    System.Diagnostics.Process unMount = new System.Diagnostics.Process();
                    unMount.StartInfo.FileName = "cmd.exe";
                    unMount.StartInfo.Arguments = "/c \"mountvol " + diskPartition + ":/D\"";
                    unMount.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    unMount.Start();
                    unMount.WaitForExit();
                    unMount.Close();
                    _mounted = false;
                }
            }

            return xml;
        }
        /// <summary>
        /// get uefi diagnostic result directory
        /// </summary>
        public string GetUEFIResultDir()
        {
            string dir = string.Empty;
            string hpuDir = string.Empty;
            DriveInfo[] drives = DriveInfo.GetDrives();
            // Reset here so that a folder found on an existing drive is never unmounted because of
            // an earlier mount.
            _mounted = false;
            if (IsGPT())
            {
                hpuDir = "EFI\\IXVEVO\\SystemDiags\\";
                bool partitionExists = false;
                foreach (DriveInfo di in drives)
                {
                    if (di.IsReady && Directory.Exists(Path.Combine(di.RootDirectory.FullName, hpuDir)))
                    {
                        dir = Path.Combine(di.RootDirectory.FullName, hpuDir);
                        partitionExists = true;
                        break;
                    }
                }

                if (!partitionExists)
                {
                    // 90 is 'Z'. The loop searches downward for the highest unused drive letter
                    // and stops below 'C'.
                    short driveIndex = 90;
                    while (driveIndex >= (short)'C' && Directory.Exists((((char)driveIndex).ToString()) + @":\"))
                        driveIndex -= 1;
                    // If every letter from Z to C is in use, driveIndex ends at 'B' and the path
                    // points there without any mount.
                    dir = Path.Combine((((char)driveIndex).ToString()) + @":\", hpuDir);

                    if (driveIndex >= (short)'C')
                    {
                        System.Diagnostics.Process mount = new System.Diagnostics.Process();
                        mount.StartInfo.FileName = "cmd.exe";
                        // mountvol with /s assigns the EFI system partition to the chosen letter.
                        mount.StartInfo.Arguments = "/c \"mountvol " + ((char)driveIndex).ToString() + ":/s\"";
                        mount.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                        mount.Start();
                        mount.WaitForExit();
                        mount.Close();
                        _mounted = true;
                    }
                }
            }
            else
            {
                // Without GPT, the folder is searched for on every ready drive and nothing is
                // mounted.
                hpuDir = "MellaDor\\SystemDiags\\";
                foreach (DriveInfo di in drives)
                {
                    if (di.IsReady && Directory.Exists(Path.Combine(di.RootDirectory.FullName, hpuDir)))
                    {
                        dir = Path.Combine(di.RootDirectory.FullName, hpuDir);
                        break;
                    }
                }
            }
            return dir;
        }

        /// <summary>
        /// True when any partition with Index 0 that WMI reports has a Type starting with "GPT".
        /// </summary>
        private bool IsGPT()
        {
            bool result = false;
            using (ManagementObjectSearcher mos = new ManagementObjectSearcher("Select * from Win32_DiskPartition WHERE Index = 0"))
            using (ManagementObjectCollection partitions = mos.Get())
            {
                foreach (ManagementObject mo in partitions)
                {
                    using (mo)
                    {
                        if (mo["Type"].ToString().StartsWith("GPT"))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }
    }
}
