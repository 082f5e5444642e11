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
}
