using System;

namespace IXVEVO.SupportFramework.GARRIRABasicResource
{
    /// <summary>
    ///  Event data passed when the diagnostics are cancelled from the UI.
    /// </summary>
    public class DiagCancelEventArgs : EventArgs
    {
    }
}
