namespace IXVEVO.SupportFramework.Common.Security
{
    /// <summary>
    /// Validation of the files that the support applications load or start.
    /// </summary>
    public static class Validation
    {
        /// <summary>
        /// True when the file carries a trusted signature.
        /// </summary>
        /// <param name="fileName">Full path of the file</param>
        public static bool VerifyHPSignature(string fileName)
        {
            // Any nonzero WinVerifyTrust result, including one for an unsigned or unverifiable
            // file, gives false.
            return IXVEVO.SupportFramework.GARRIRASecurity.verifyHPSignature(fileName) == 0;
        }
    }
}
