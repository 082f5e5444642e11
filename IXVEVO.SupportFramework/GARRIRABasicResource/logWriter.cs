using System;
using System.IO;
using System.Globalization;
using Microsoft.Win32;

namespace IXVEVO.SupportFramework.GARRIRABasicResource
{
    class logWriter
    {
        private StreamWriter sw;

        /// <summary>
        /// Each run starts a fresh log, but only when logging is on. A missing file is not an error
        /// for File.Delete.
        /// </summary>
        public logWriter()
        {
            if (isLoggingEnabled())
            {
                String path = Environment.GetEnvironmentVariable("temp");
                File.Delete(path + "\\hpbuicomm_log.txt");
            }
        }


        public void addEntry(String text)
        {
            if (isLoggingEnabled())
            {
                String path = Environment.GetEnvironmentVariable("temp");
                // The file is opened in append mode and closed for every entry, so nothing is
                // buffered between calls and commit has nothing to flush. The registry is read
                // again for each entry.
                using (sw = new StreamWriter(path + "\\hpbuicomm_log.txt", true))
                {
                    // The timestamp text uses the current culture's date format.
                    DateTime currTime = Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US"));
                    sw.WriteLine("[" + currTime.ToString() + "] - " + text);
                }
            }
        }

        public void commit()
        {
        }

        private Boolean isLoggingEnabled()
        {
            RegistryKey loggingReg = null;
            try
            {
                // 64-bit system?
                if ((loggingReg = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Velvito-Calmelix\\HPSADiags")) != null)
                {
                    // accessing value
                    if (loggingReg.GetValue("EnableLogging") != null)
                    {
                        // checking value
                        if ((String)loggingReg.GetValue("EnableLogging") == "1")
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // The native key is read only when the Wow6432Node key is absent. If that key
                    // exists without "1", this branch is not tried.
                    loggingReg = Registry.LocalMachine.OpenSubKey("Software\\Velvito-Calmelix\\HPSADiags");
                    if (loggingReg != null)
                    {
                        // accessing value
                        if (loggingReg.GetValue("EnableLogging") != null)
                        {
                            // checking value
                            if ((String)loggingReg.GetValue("EnableLogging") == "1")
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            finally
            {
                // Only the last opened key is held here. The first one is replaced only when it
                // was null.
                if (loggingReg != null)
                {
                    loggingReg.Close();
                }
            }
        }
    }
}
