using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.SupportFramework {
    internal enum WinTrustDataRevocationChecks : uint {
        // No additional revocation checking.
        None = 0x00000000,

        // Check revocation for the whole cert chain.
        WholeChain = 0x00000001
    }

    internal enum WinTrustDataUIChoice : uint {
        // Displays all dialog boxes.
        All = 0x00000001,

        // Does not display dialog boxes.
        None = 0x00000002,

        // Does not display negative dialog boxes.
        NoBad = 0x00000003,

        // Does not display positive dialog boxes.
        NoGood = 0x00000004
    }

    internal enum WinTrustDataUIContext : uint {
        // Display dialog for execution
        Execute = 0x00000000,

        // Display dialog for installation
        Install = 0x00000001
    }

    internal enum WinTrustDataStateAction : uint {
        // Ignore
        Ignore = 0x00000000,

        // Verify/Cache
        Verify = 0x00000001,

        // Close 
        Close = 0x00000002,

        // For driver signing only.
        // Get from cache
        AutoCache = 0x00000003,

        // For driver signing only.
        // Get from cache and flush
        AutoCacheFlush = 0x00000004
    }

    internal enum WinTrustDataChoice : uint {
        // WINTRUST_FILE_INFO
        File = 0x00000001,

        // WINTRUST_CATALOG_INFO
        Catalog = 0x00000002,

        // WINTRUST_BLOB_INFO
        Blob = 0x00000003,

        // WINTRUST_SGNR_INFO
        Signer = 0x00000004,

        // WINTRUST_CERT_INFO
        Certificate = 0x00000005
    }

    internal enum WinVerifyTrustResult : uint {
        /// <summary>
        /// The function was able to complete its operation for trusted file.
        /// </summary>
        Success = 0,

        /// <summary>
        /// The non - Authenticode policy provider does not exist.
        /// </summary>
        ProviderUnknown = 0x800B0001,

        /// <summary>
        /// The non - Authenticode policy provider does not support the specified action.
        /// </summary>
        ActionUnknown = 0x800B0002,

        /// <summary>
        /// The non - Authenticode policy provider does not support the form specified for the subject.
        /// </summary>
        SubjectFormUnknown = 0x800B0003,

        /// <summary>
        /// The subject failed the specified verification action.Returned by the Microsoft Software publishing policy when the subject's trust cannot be verified.
        /// </summary>
        SubjectNotTrusted = 0x800B0004,

        /// <summary>
        /// No signature was present in the subject.
        /// </summary>
        ErrorWithWinTrust = 0x800B0100
    }

    /// <summary>
    /// Managed mirror of WINTRUST_FILE_INFO. The field order and sizes must match the native
    /// layout, and StructSize tells the API which layout is passed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class WinTrustFileInfo
    {
        public uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
        public IntPtr FilePath;
        public IntPtr File = IntPtr.Zero;
        public IntPtr KnownSubject = IntPtr.Zero;
    }

    /// <summary>
    /// Managed mirror of WINTRUST_DATA. The uint-based enums marshal as 32-bit fields in the native
    /// order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class WinTrustData
    {
        public uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData));
        public IntPtr PolicyCallbackData = IntPtr.Zero;
        public IntPtr SIPClientData = IntPtr.Zero;
        /// <summary>
        /// Defaults are no UI, no revocation check, a file subject and the Verify action.
        /// </summary>
        public WinTrustDataUIChoice UIChoice = WinTrustDataUIChoice.None;
        public WinTrustDataRevocationChecks RevocationChecks = WinTrustDataRevocationChecks.None;
        public WinTrustDataChoice UnionChoice = WinTrustDataChoice.File;
        public IntPtr FileInfo;
        public WinTrustDataStateAction StateAction = WinTrustDataStateAction.Verify;
        public IntPtr StateData = IntPtr.Zero;
        public IntPtr URLReference = IntPtr.Zero;
        public uint ProvFlags = 0;
        public WinTrustDataUIContext UIContext = WinTrustDataUIContext.Execute;
    }

    /// <summary>
    /// Checks the Authenticode signature of a file with WinVerifyTrust.
    /// </summary>
    public static class GARRIRASecurity
    {
        // WINTRUST_ACTION_GENERIC_VERIFY_V2
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
        private static extern WinVerifyTrustResult WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid actionID, [In] WinTrustData trustData);

        /// <summary>
        /// Verifies the signature of the file.
        /// </summary>
        /// <param name="fileName">Full path of the file</param>
        /// <returns>0 when the file is signed and trusted, otherwise the WinVerifyTrust result code</returns>
        public static int verifyHPSignature(string fileName)
        {
            // fileInfo is copied into unmanaged memory. Both unmanaged allocations are freed in
            // the finally block, also when a call throws.
            WinTrustFileInfo fileInfo = new WinTrustFileInfo();
            WinTrustData trustData = new WinTrustData();
            fileInfo.FilePath = Marshal.StringToHGlobalUni(fileName);
            trustData.FileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(fileInfo));
            try
            {
                // false because the target block is newly allocated and has no earlier content to
                // release.
                Marshal.StructureToPtr(fileInfo, trustData.FileInfo, false);
                WinVerifyTrustResult result = WinVerifyTrust(IntPtr.Zero, GenericVerifyV2, trustData);
                // The second call with Close releases the state that the Verify call left in
                // trustData. The first call's result is the one returned.
                trustData.StateAction = WinTrustDataStateAction.Close;
                WinVerifyTrust(IntPtr.Zero, GenericVerifyV2, trustData);
                // Success gives 0. Failure codes such as 0x800B0100 exceed the int range and
                // become negative numbers.
                return (int)result;
            }
            finally
            {
                Marshal.FreeHGlobal(trustData.FileInfo);
                Marshal.FreeHGlobal(fileInfo.FilePath);
            }
        }
    }
}
