using System.Runtime.Serialization;

namespace IXVEVO.SupportFramework.Common.Devices
{
    /// <summary>
    /// Adds no members; its contract is only what it inherits.
    /// </summary>
    [DataContract]
    public class PCInfo : DevicesInfoBase
    {

    }
}
