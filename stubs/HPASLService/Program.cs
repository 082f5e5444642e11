// Stand-in for the HPASLService Windows service (the host of the IXVEVO Active Support engine), which is not part of this
// project. It serves the library's own iActiveSupportLibrary over IpcChannel "HPASLService" as the well-known singleton
// "ActiveSupportLibrary". The set* calls write the HPHC registry values that the library reads back; saveIgnIssue and
// removeIgnIssue keep the ignore list in HC_Persistance.xml of the Logs folder; scheduled tasks are kept in memory; every
// call is recorded as a line in HPASLService.log beside the program. It runs no scan: scan results are the caller's data.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;

namespace HPASLService
{
    class Program
    {
        static void Main()
        {
            ChannelServices.RegisterChannel(new IpcChannel("HPASLService"), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ActiveSupportLibraryService), "ActiveSupportLibrary", WellKnownObjectMode.Singleton);
            Console.WriteLine("HPASLService stand-in: serving ipc://HPASLService/ActiveSupportLibrary");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
