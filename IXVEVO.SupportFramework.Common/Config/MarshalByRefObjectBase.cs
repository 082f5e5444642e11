using System;
using System.Runtime.Remoting.Lifetime;

namespace IXVEVO.SupportFramework.Common.Config
{
    public class MarshalByRefObjectBase : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            ILease ilease = (ILease)base.InitializeLifetimeService();
            // Lease times may only be changed while the lease is still Initial.
            if (ilease.CurrentState == LeaseState.Initial)
            {
                // A one-year lease keeps idle remote objects from expiring.
                ilease.InitialLeaseTime = TimeSpan.FromDays(365);
                ilease.SponsorshipTimeout = TimeSpan.FromDays(365);
                ilease.RenewOnCallTime = TimeSpan.FromDays(365);
            }
            return ilease;
        }
    }
}
