using Microsoft.Win32;


namespace IXVEVO.SupportFramework.GARRIRAReporting.AppExceptionReporting
{
    public class SecurityEvent
    {
        public enum EventType { SecuritySuccess = 0, SecurityFailure = 1 }

        /// <summary>
        /// Writes an entry only when security logging is enabled. The config file is reread for
        /// every event.
        /// </summary>
        public SecurityEvent(SecurityEvent.EventType type, string message)
        {
            LoggingConfig config = new LoggingConfig();

            if (config.IsSecurityLoggingEnabled)
            {
                EventViewerEntry entry = new EventViewerEntry(type, message);
            }
        }
    }
}
