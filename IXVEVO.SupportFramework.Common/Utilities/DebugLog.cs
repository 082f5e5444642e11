using System;
using System.IO;
using System.Windows.Forms;
using System.Management;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Collections.ObjectModel;


namespace IXVEVO.SupportFramework.Common.Utilities
{
    /// <summary>
    /// This class is used to keep track of the code execution path once we go to production.
    /// To enable debug mode, please set the "debug" value to "True".  To disable debug mode, please set it to "False".
    /// The "debug" value is read from the registry key given by DebugFlagRegKeyPath under HKEY_LOCAL_MACHINE.
    /// </summary>
    public class DebugLog
    {
        /// <summary>
        /// Indent adds two spaces starting with the next message. Outdent removes two spaces
        /// starting with the current message, and never goes below zero.
        /// </summary>
        public enum IndentType
        {
            None,
            Indent,
            Outdent
        };

        private static readonly string version = "2.8";
        /// <summary>
        /// All state is static, so there is one log per process. The message queue exists only
        /// after InitializeLog runs with debug on.
        /// </summary>
        private static bool m_IsDebug = false;
        private static bool m_IsNewLogFileCreated = false;
        private static string m_LogFolder = string.Empty;
        private static int m_IndentCount = 0;
        private static string m_IndentStr = string.Empty;
        /// <summary>
        /// Volatile, together with the lock in FlushEntered, keeps the flag current across the
        /// flush threads.
        /// </summary>
        private static volatile bool m_FlushEntered = false;

        private static object MessageLock = new object();
        private static object FlushEnterLock = new object();

        private static Microsoft.Win32.RegistryKey m_DebugFlagRegkey;
        private static string m_DebugFlagRegKeyPath = string.Empty;

        private static string m_logFileFullName;
        private static ObservableCollection<string> m_Messages;

        private static string PIDPrefix = String.Empty;


        public static string DebugFlagRegKeyPath
        {
            get { return m_DebugFlagRegKeyPath; }
            set { m_DebugFlagRegKeyPath = value; }
        }

        public static string LogFolder
        {
            get
            {
                return m_LogFolder;
            }
            set
            {
                m_LogFolder = value;
            }
        }

        public static string LogFile
        {
            get { return m_logFileFullName; }
        }

        public static bool IsNewLogFileCreated
        {
            get { return m_IsNewLogFileCreated; }
            set { m_IsNewLogFileCreated = value; }
        }


        public static bool IsDebug
        {
            get
            {
                return m_IsDebug;
            }
            set
            {
                m_IsDebug = value;
                // once Init has named the log file, also where the debug key did not exist yet
                if (m_logFileFullName != null)
                {
                    try
                    {
                        // Writing under HKEY_LOCAL_MACHINE needs write access. A failure is
                        // ignored, but m_IsDebug keeps the new value.
                        m_DebugFlagRegkey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(m_DebugFlagRegKeyPath);
                        m_DebugFlagRegkey.SetValue("debug", m_IsDebug.ToString());
                        m_DebugFlagRegkey.Flush();
                        m_DebugFlagRegkey.Close();

                        if (m_IsDebug)
                        {
                            Directory.CreateDirectory(m_LogFolder);
                        }
                        // With debug on, this replaces the message queue, dropping any lines still
                        // queued, and writes a fresh header.
                        InitializeLog(false);
                    }
                    catch (Exception)
                    {
                        // Just ignore any errors that happen when setting the debug regkey.
                    }
                }
            }
        }

        private static bool FlushEntered
        {
            get { lock (FlushEnterLock) { return m_FlushEntered; } }
            set { lock (FlushEnterLock) { m_FlushEntered = value; } }
        }


        /// <summary>
        /// Adds the line as given, with no timestamp, PID prefix or indent. If no queue exists, the
        /// exception is written to DebugLogException.txt.
        /// </summary>
        public static void AppendSpeicalLineInLog(string str)
        {
            try
            {
                lock (MessageLock)
                {
                    m_Messages.Add(str);
                }
            }
            catch (Exception exp)
            {
                try
                {
                    recordDebuglogExceptions("AppendSpeicalLineInLog", exp);
                }
                catch (Exception) { }

            }
        }

        private static void recordDebuglogExceptions(string context, Exception exp)
        {
            // Each entry is appended without a line break, in a separate file in the log folder.
            string logFile = Path.Combine(m_LogFolder, "DebugLogException.txt");
            string msg = DateTime.Now.ToString("yyyyMMdd-HHmmss", System.Globalization.CultureInfo.InvariantCulture) + " in " + context + ": " + exp.ToString() + "; m_LogFolder=" + m_LogFolder;
            File.AppendAllText(logFile, msg);
        }

        /// <summary>
        /// Inserts str before the most recently queued line. A flush may already have emptied the
        /// queue, in which case str is added with a marker instead.
        /// </summary>
        public static void AppendSpeicalPreLineInLog(string str)
        {
            try
            {
                lock (MessageLock)
                {
                    if (m_Messages.Count >= 1)
                    {
                        m_Messages.Insert(m_Messages.Count - 1, str);
                    }
                    else
                    {
                        m_Messages.Add(str + " (Failed to Append to the previous line)");
                    }
                }
            }
            catch (Exception  exp)
            {
                try
                {
                    recordDebuglogExceptions("AppendSpeicalPreLineInLog", exp);
                }
                catch (Exception ) { }
            }
        }

        /// <summary>
        /// Reads the debug flag and prepares the log file.
        /// </summary>
        /// <param name="logFileName">Log file name without extension</param>
        public static void Init(string logFileName)
        {
            // The presence of SysWOW64\notepad.exe selects the Wow6432Node branch of the key path.
            if (m_DebugFlagRegKeyPath == string.Empty)
                m_DebugFlagRegKeyPath = @"Software\" + (File.Exists(Path.GetPathRoot(Environment.SystemDirectory) + "windows\\syswow64\\notepad.exe") ? @"Wow6432Node\" : string.Empty) + @"Contoso\HPSATest";

            string regPath = m_DebugFlagRegKeyPath;

            if (m_LogFolder == string.Empty)
                m_LogFolder = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Contoso\IXVEVO Support Framework\Debug");

            string logFolder = m_LogFolder;

            try
            {
                // A missing key leaves m_IsDebug unchanged. A value other than "True" or "False"
                // makes Convert.ToBoolean throw, and that exception is ignored.
                m_DebugFlagRegkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath, false);
                if (m_DebugFlagRegkey != null)
                {
                    m_IsDebug = Convert.ToBoolean(m_DebugFlagRegkey.GetValue("debug", "False"));
                    m_DebugFlagRegkey.Close();
                }
            }
            catch (Exception)
            {
                // Just ignore any errors that happen when getting the debug regkey.
            }

            // The log file name is set even when debug is off, so a later IsDebug assignment can
            // still write the registry and start the log.
            m_logFileFullName = Path.Combine(logFolder, logFileName + ".log");

            if (m_IsDebug)
            {
                // if the directory does not exist, create one.
                try
                {
                    if (!Directory.Exists(logFolder))
                    {
                        Directory.CreateDirectory(logFolder);
                    }
                }
                catch (Exception)
                {
                    // ignore any debug log exceptions.
                    return;
                }
            }

            InitializeLog(false);
        }

        public static void LogWithProductInfo(string entryAssemblyName, string executingAssemblyName, string productVersion, bool isBegin = true)
        {
            string logHeaderMsg = isBegin ? "Begin" : "End";
            // An end banner is followed by a blank line.
            string executableMessage = (isBegin) ? "" : Environment.NewLine;

            DebugLog.LogDebugMessage("===== " + logHeaderMsg + ": [Entry assembly: " + entryAssemblyName + "]; [Executing assembly: " + executingAssemblyName + ", Ver " + productVersion + "] =====" + executableMessage, DebugLog.IndentType.None);
        }

        private static void InitializeLog(bool usePIDPrefix = false)
        {
            if (m_IsDebug)
            {
                if (usePIDPrefix)
                {
                    PIDPrefix = " pid(" + System.Diagnostics.Process.GetCurrentProcess().Id + ")";
                }

                // Every Add or RemoveAt raises CollectionChanged, and each event starts a new
                // flush thread. Those threads return at once while another flush is running.
                m_Messages = new ObservableCollection<string>();
                m_Messages.CollectionChanged += _messages_CollectionChanged;

                // A null message queues nothing. The flush that follows creates the log file if it
                // is absent and sets IsNewLogFileCreated.
                LogDebugMessage(null, DebugLog.IndentType.None);
                FlushNoWait();

                LogDebugMessage("============ DebugLog version: " + version + " ============", DebugLog.IndentType.None);
            }
        }

        private static void _messages_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            new System.Threading.Thread(FlushNoWait).Start();
        }

        private static void FlushNoWait()
        {
            Flush(false);
        }

        public static void Flush(bool waitForFlush = true)
        {
            if (m_IsDebug)
            {
                // A waiting Flush polls for up to 5 seconds and pumps Windows messages so a
                // UI-thread caller keeps the UI responsive. Background flushes give up at once.
                if (FlushEntered)
                {
                    int totalWaited = 0;
                    if (waitForFlush)
                    {
                        while (FlushEntered)
                        {
                            System.Threading.Thread.Sleep(5); totalWaited += 5;
                            Application.DoEvents();

                            // we have waited for 5 seconds but we can't wait more.  somethings is wrong.
                            if (totalWaited >= 5 * 1000)
                                break;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                if (FlushEntered) return;
                FlushEntered = true;

                // Up to 15 attempts are made, 5 ms apart, for a log file held open elsewhere. Only
                // the failure on the last attempt is recorded.
                bool exception = false;
                // try 15 times.  exit loop when no exception happens.
                for (int i = 0; i < 15; i++)
                {
                    try
                    {
                        lock (MessageLock)
                        {
                            // Set on every write, so IsNewLogFileCreated tells whether this write
                            // created the file.
                            m_IsNewLogFileCreated = !File.Exists(m_logFileFullName);

                            using (StreamWriter sw = new StreamWriter(m_logFileFullName, true))
                            {
                                // Lines are removed as they are written, under MessageLock, so
                                // lines added concurrently wait for the lock and are written in
                                // order.
                                while (m_Messages.Count > 0)
                                {
                                    string msg = m_Messages[0];
                                    m_Messages.RemoveAt(0);

                                    sw.WriteLine(msg);
                                }

                                sw.Flush();
                                sw.Close();
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        try
                        {
                            exception = true;
                            System.Threading.Thread.Sleep(5);
                            if (i == 14)
                            {
                                // in the last time, only record error information.
                                recordDebuglogExceptions("Flush", exp);
                            }
                        }
                        catch (Exception ) { }
                    }

                    if (!exception)
                    {
                        break;
                    }
                }

                FlushEntered = false;

                // a message added before the flag was cleared found the flush busy: write it now
                if (!exception && m_Messages.Count > 0)
                {
                    new System.Threading.Thread(FlushNoWait).Start();
                }
            }
        }

        /// <summary>
        /// Any failure, including a path that is neither a file nor a folder, is ignored.
        /// </summary>
        public static void AddFileSecurity(string FileOrFolderName)
        {
            // Grant the built-in Users group full control over the file or folder.
            try
            {
                FileSystemAccessRule fsar = new FileSystemAccessRule(
                  new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                    FileSystemRights.FullControl, AccessControlType.Allow);

                if (File.Exists(FileOrFolderName))
                {
                    FileSecurity autoKeySecurity = File.GetAccessControl(FileOrFolderName);
                    autoKeySecurity.AddAccessRule(fsar);
                    File.SetAccessControl(FileOrFolderName, autoKeySecurity);
                }
                else if (Directory.Exists(FileOrFolderName))
                {
                    DirectorySecurity autoKeySecurity = Directory.GetAccessControl(FileOrFolderName);
                    autoKeySecurity.AddAccessRule(fsar);
                    Directory.SetAccessControl(FileOrFolderName, autoKeySecurity);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Log a specific message.
        /// </summary>
        /// <param name="logMessage">Message string to log</param>
        /// <param name="indent">Indentation change for this and following messages</param>
        public static void LogDebugMessage(string logMessage, IndentType indent = IndentType.None)
        {
            // Messages are discarded while debug is off, including before Init has read the flag.
            if (!m_IsDebug) return;

            if (indent == IndentType.Indent)
                m_IndentCount += 2;
            else if (indent == IndentType.Outdent)
            {
                m_IndentCount -= 2;
                if (m_IndentCount < 0)
                    m_IndentCount = 0;

                if (m_IndentCount > 0)
                    m_IndentStr = string.Empty.PadRight(m_IndentCount);
                else
                    m_IndentStr = string.Empty;
            }

            try
            {
                lock (MessageLock)
                {
                    if (logMessage != null)
                    {
                        // DateTime.Now.ToString() formats the timestamp in the current culture.
                        m_Messages.Add(DateTime.Now.ToString() + PIDPrefix + ": " + m_IndentStr + logMessage);
                    }
                }
            }
            catch { }

            if (indent == IndentType.Indent)
                m_IndentStr = string.Empty.PadRight(m_IndentCount);
        }
    }
}
