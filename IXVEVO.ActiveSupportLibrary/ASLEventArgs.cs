using System;

namespace IXVEVO.ActiveSupportLibrary
{
    public class AslEventArgs : EventArgs
    {
        /// <summary>
        /// Public writable field set by the constructor; any handler can overwrite it.
        /// </summary>
        public ActiveSupportLibrary.aslApplication ASLAppName;


        public AslEventArgs(ActiveSupportLibrary.aslApplication aslApp)
        {
            ASLAppName = aslApp;
        }
    }
}
