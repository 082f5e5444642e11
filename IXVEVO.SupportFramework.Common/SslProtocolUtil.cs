using System.Net;

namespace IXVEVO.SupportFramework.Common
{
    //call before creating any http client for ssl websites
    static public class SslProtocolUtil
    {
        /// <summary>
        /// Stays false after a failed assignment, so the next call tries again instead of returning
        /// early.
        /// </summary>
        static bool _alreadySet = false;
        static public void SetSecurityProtocol()
        {
            if (_alreadySet)
                return;

            try
            {
                // Replaces the process-wide protocol set, so it affects every connection opened
                // afterwards.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                _alreadySet = true;
            }
            catch //our windows version might no longer support one particular protocol - ignore protocol not available errors.
            {
                _alreadySet = false;
            }
        }
    }
}
