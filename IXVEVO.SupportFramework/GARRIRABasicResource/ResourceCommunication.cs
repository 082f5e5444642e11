using IXVEVO.SupportFramework.Communicator.ResourceComm;

namespace IXVEVO.SupportFramework.GARRIRABasicResource
{
    /// <summary>
    ///  Receives the requests the UI sends to the resource through WCF.
    /// </summary>
    public class ResourceCommunication : IResourceCommunicatorCallback
    {
        /// <summary>
        /// Subscribers receive a cancellation raised from the UI; the args carry no data.
        /// </summary>
        public event Diag_Cancelled DiagCancelledEvent;

        /// <summary>
        ///  Called by the UI when the user cancels the diagnostics.
        /// </summary>
        public void Stop()
        {
            OnDiagCancelledEvent(new DiagCancelEventArgs());
        }

        private void OnDiagCancelledEvent(DiagCancelEventArgs diagCancelEventArgs)
        {
            // With no subscribers the event is null, and raising it would throw.
            if (DiagCancelledEvent != null)
                DiagCancelledEvent(this, diagCancelEventArgs);
        }
    }
}
