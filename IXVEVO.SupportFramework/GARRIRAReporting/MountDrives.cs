using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Management;
using System.IO;

namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// Finds the volume whose label matches the constructor's folder name and reads, writes or
    /// deletes GARRIRA_Rep.txt at its root. A volume without a drive letter is mounted under the
    /// system drive only for the length of one call.
    /// </summary>
    class MountDrives
    {
        #region Structures, function declarations, etc. from C++
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool SetVolumeMountPoint(string lpszVolumeMountPoint, string lpszVolumeName);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool DeleteVolumeMountPoint(string lpszVolumeMountPoint);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern string GetLastError();

        #endregion

        private ManagementObject RecVol;
        private String RECVOLPATH = "";
        private String preMountedFilePath = "";

        public MountDrives(String mountFolder)
        {
            // Any WMI failure is swallowed, leaving RecVol null and preMountedFilePath empty.
            // Every later file operation then does nothing.
            try
            {
                // For mountFolder "RECOVERY" this is "\RECOVERY_mountGARRIRA\". The file methods
                // prefix SystemDrive, giving "C:\RECOVERY_mountGARRIRA\" when SystemDrive is "C:".
                RECVOLPATH = "\\" + mountFolder + "_mountGARRIRA\\";

                ManagementObjectSearcher srch = new ManagementObjectSearcher("Select * from Win32_Volume");
                ManagementObjectCollection driveList = srch.Get();
                PropertyDataCollection volumes;
                String volLabel = null;
                String volDrive = null;

                foreach (ManagementObject drv in driveList)
                {
                    volumes = drv.Properties;
                    volLabel = volumes["Label"].Value == null ? null : volumes["Label"].Value.ToString();
                    volDrive = volumes["DriveLetter"].Value == null ? null : volumes["DriveLetter"].Value.ToString();

                    // The label comparison ignores case. A match without a drive letter is kept
                    // for mounting, and a match with one is used in place. When several volumes
                    // match, the last one enumerated wins.
                    if (volDrive == null && volLabel != null && volLabel.Equals(mountFolder, StringComparison.CurrentCultureIgnoreCase))
                    {
                        RecVol = drv;
                    }
                    else if (volLabel != null && volLabel.Equals(mountFolder, StringComparison.CurrentCultureIgnoreCase) && volDrive != null)
                    {
                        // DriveLetter holds a value such as "E:", so this yields "E:\".
                        preMountedFilePath = volDrive + "\\";
                    }
                }
            }
            catch { }
        }
        public void WriteFile(String optinDate)
        {
            String MOUNTPOINT = string.Format("{0}{1}", Environment.GetEnvironmentVariable("SystemDrive"), RECVOLPATH);
            StreamWriter fileout = null;
            Boolean filesOpenedByMounting = false;
            try
            {
                // Mounting is tried first. The lettered volume is used only when mounting returns
                // false. With neither, nothing is written, and a failed write still throws to the
                // caller after the finally block has unmounted.
                filesOpenedByMounting = MountRecoveryVolume(MOUNTPOINT);

                if (filesOpenedByMounting)
                {
                    fileout = new StreamWriter(MOUNTPOINT + "GARRIRA_Rep.txt");
                    fileout.Write(optinDate);
                    fileout.Close();
                }
                else if (preMountedFilePath != "")
                {
                    fileout = new StreamWriter(preMountedFilePath + "GARRIRA_Rep.txt");
                    fileout.Write(optinDate);
                    fileout.Close();
                }
            }
            finally
            {
                // closed before the unmount, also when the write failed
                if (fileout != null)
                {
                    fileout.Close();
                }
                // Only a volume this call mounted is detached, so a volume that already has a
                // letter stays as it is.
                if (filesOpenedByMounting == true)
                {
                    UnmountRecoveryVolume(MOUNTPOINT);
                }
            }
        }

        /// <summary>
        /// Returns the file text, or "" when the file is absent, no matching volume exists or any
        /// step throws.
        /// </summary>
        public String ReadFile()
        {
            StreamReader sr = null;
            String Mountpoint = string.Format("{0}{1}", Environment.GetEnvironmentVariable("SystemDrive"), RECVOLPATH);
            Boolean filesOpenedByMounting = false;

            try
            {
                filesOpenedByMounting = MountRecoveryVolume(Mountpoint);

                if (filesOpenedByMounting)
                {
                    if (File.Exists(Mountpoint + "GARRIRA_Rep.txt"))
                    {
                        sr = new StreamReader(Mountpoint + "GARRIRA_Rep.txt", Encoding.Default);
                        String retString = sr.ReadToEnd();
                        sr.Close();
                        return retString;
                    }
                }
                else if (preMountedFilePath != "") 
                {
                    if (File.Exists(preMountedFilePath + "GARRIRA_Rep.txt"))
                    {
                        sr = new StreamReader(preMountedFilePath + "GARRIRA_Rep.txt", Encoding.Default);
                        String retString = sr.ReadToEnd();
                        sr.Close();
                        return retString;
                    }
                }
            }
            catch
            { }
            finally
            {
                if (filesOpenedByMounting == true)
                {
                    UnmountRecoveryVolume(Mountpoint);
                }
            }

            return "";
        }
        /// <summary>
        /// File.Delete does not throw when the file is absent. The return value is always "".
        /// </summary>
        public String DeleteFile()
        {
            String Mountpoint = string.Format("{0}{1}", Environment.GetEnvironmentVariable("SystemDrive"), RECVOLPATH);
            Boolean filesOpenedByMounting = false;

            try
            {
                filesOpenedByMounting = MountRecoveryVolume(Mountpoint);

                if (filesOpenedByMounting)
                {
                    File.Delete(Mountpoint + "GARRIRA_Rep.txt");
                }
                else if (preMountedFilePath != "")
                {
                    File.Delete(preMountedFilePath + "GARRIRA_Rep.txt");
                }

            }
            finally
            {
                if (filesOpenedByMounting == true)
                {
                    UnmountRecoveryVolume(Mountpoint);
                }
            }
            return "";
        }
        private Boolean MountRecoveryVolume(String mountPoint)
        {
            if (RecVol == null)
                return false;

            Boolean success;
            // SetVolumeMountPoint needs an existing empty directory, and the mount point must end
            // in a backslash.
            System.IO.Directory.CreateDirectory(mountPoint);
            String tmpmountpt = mountPoint.EndsWith("\\") ? mountPoint : mountPoint + "\\";
            // DeviceID is the volume GUID path that SetVolumeMountPoint takes as the volume name.
            String volpath = RecVol.Properties["DeviceID"].Value.ToString();
            success = SetVolumeMountPoint(tmpmountpt, volpath);
            return success;

        }
        private Boolean UnmountRecoveryVolume(String mountPoint)
        {
            String tmpmountpt = mountPoint.EndsWith("\\") ? mountPoint : mountPoint + "\\";
            Boolean success = DeleteVolumeMountPoint(tmpmountpt);
            // Removes the folder created for the mount. A non-recursive Directory.Delete throws if
            // anything is still in it.
            System.IO.Directory.Delete(tmpmountpt);
            return success;
        }
    }
}
