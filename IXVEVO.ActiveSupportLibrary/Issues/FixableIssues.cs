using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace IXVEVO.ActiveSupportLibrary.Issues
{
    /// <summary>
    /// Predefined structure to hold fix objected used by other Active Support Managers
    /// </summary>
    public class FixableIssues
    {
        /// <summary>
        /// Describes the type of FixableIssue
        /// </summary>
        [FlagsAttribute]
        public enum IssueType
        {
            /// <summary>
            /// Use these as plain values: 3 equals 0x1 | 0x2, so combining members with | produces
            /// another member rather than a set.
            /// </summary>
            HealthCheckObject = 0x1,
            HealthCheckSoftPaq = 0x2,
            HPUSoftPaq = 0x3
        }

        /// <summary>
        /// Describes the outcome of the installation
        /// </summary>
        [FlagsAttribute]
        public enum IssueResult
        {
            /// <summary>
            /// These are plain codes as well. Most shared names have the same number as in
            /// FixSession.IssueResult, for example FailTimeout is 12 in both. FailInstall differs:
            /// 0xD here, 4 there.
            /// </summary>
            SuccessNoReboot = 0x1,
            SuccessReboot = 0x2,
            FailDownload = 0x3,
            Cancel = 0x5,
            Postpone1Week = 0x7,
            Postpone1Month = 0x8,
            Postpone3Months = 0x9,
            PostponeNever = 0xA,
            FailInvalidDetailFile = 0xB,
            FailTimeout = 0xC,
            FailInstall = 0xD,
            FailUnknownReturnCode = 0xE,
            FailInvalidSilentCommand = 0x10
        }

        private string location;
        private string description;
        private string title;
        private string executableName;
        private string silentInstall;
        private string _IssueID;
        private bool _RebootRequired;
        private string _ReturnGoodNoReboot;
        private string _ReturnGoodReboot;
        private string _ReturnFailNoReboot;
        private IssueType _IssueType;
        private IssueResult _Result;
        private string _Severity;
        private string _SoftPaq;
        private bool _IsBiosException;

        /// <summary>
        /// Fixable Issue constructor
        /// </summary>
        public FixableIssues()
        {
        }

        /// <summary>
        /// URL location of the issue.  URL will indicate the SoftPaq to be downloaded, however,
        /// capabilities are provided to change the name or URL.
        /// </summary>
        public string Location
        {
            get { return location; }
            set { location = value; }
        }

        /// <summary>
        /// Brief description of the issue to be resolved.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Issue Title Text
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Executable to be Install by Silent Install Utilities
        /// </summary>
        public string ExecutableName
        {
            get { return executableName; }
            set { executableName = value; }
        }

        /// <summary>
        /// The silent install command to be passed along to cmd.exe
        /// </summary>
        public string SilentInstall
        {
            get { return silentInstall; }
            set { silentInstall = value; }
        }

        /// <summary>
        /// An issue's unique identifier
        /// </summary>
        public string IssueID
        {
            get
            {
                return _IssueID;
            }
            set
            {
                _IssueID = value;
            }
        }

        /// <summary>
        /// Custom defined return code to indicate successful install with no reboot needed
        /// </summary>
        public string RetrunGoodNoReboot
        {
            get
            {
                return _ReturnGoodNoReboot;
            }
            set
            {
                _ReturnGoodNoReboot = value;
            }
        }

        /// <summary>
        /// Custom defined return code to indicate successful install with a reboot needed
        /// </summary>
        public string ReturnGoodReboot
        {
            get
            {
                return _ReturnGoodReboot;
            }
            set
            {
                _ReturnGoodReboot = value;
            }
        }

        /// <summary>
        /// Custom defined return code to indicate a failed install
        /// </summary>
        public string ReturnFailNoReboot
        {
            get
            {
                return _ReturnFailNoReboot;
            }
            set
            {
                _ReturnFailNoReboot = value;
            }
        }

        /// <summary>
        /// Boolean indicateing that the issue required a reboot
        /// </summary>
        public bool RebootRequired
        {
            get
            {
                return _RebootRequired;
            }
            set
            {
                _RebootRequired = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of issue passed.
        /// </summary>
        public IssueType Type
        {
            get { return _IssueType; }
            set { _IssueType = value; }
        }

        /// <summary>
        /// Soft Paq that filed the Issue
        /// </summary>
        public string SoftPaq
        {
            get { return _SoftPaq; }
            set { _SoftPaq = value; }
        }

        /// <summary>
        /// Describes the result of the installation
        /// </summary>
        public IssueResult Result
        {
            get { return _Result; }
            set { _Result = value; }
        }

        /// <summary>
        /// Contains the folder path to the issue; running the install.bat will install the issue in the event of a failure
        /// </summary>
        public string TempDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// Corrseponds to the priority of this issue as described by the detection criteria file.
        /// </summary>
        public string Severity
        {
            get
            {
                return _Severity;
            }
            set
            {
                _Severity = value;
            }
        }

        public bool IsBiosException
        {
            get { return _IsBiosException; }
            set { _IsBiosException = value; }
        }

        /// <summary>
        /// Creates and registers an IPC channel under chanName. Returns null when either step
        /// throws, for example when that name is already in use.
        /// </summary>
        private IpcChannel getASlChannel(String chanName)
        {
            try
            {
                IpcChannel oIpcChannel = new IpcChannel(chanName);
                ChannelServices.RegisterChannel(oIpcChannel, false);

                return oIpcChannel;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Activator.GetObject only builds a proxy, so an unreachable service shows up as an
        /// exception from the call that follows. The channel is unregistered on success and on
        /// failure, so the fixed name can be registered again on the next call. The exception is
        /// rethrown unchanged.
        /// </summary>
        public void writeSerializedFile(String strPathFile)
        {
            IpcChannel oCh = getASlChannel("HPSFwriteSerializedFile");
            try
            {
                iActiveSupportLibrary ossl = (iActiveSupportLibrary)Activator.GetObject(
                                                typeof(iActiveSupportLibrary),
                                                "ipc://HPASLService/ActiveSupportLibrary");
                ossl.writeSerializedFile(strPathFile);
                if (oCh != null)
                    ChannelServices.UnregisterChannel(oCh);
            }
            catch (Exception)
            {
                if (oCh != null)
                    ChannelServices.UnregisterChannel(oCh);
                throw;
            }
        }
    }
}
