using System.Resources;

namespace IXVEVO.ActiveSupportLibrary
{
    public class HCResults : HCResultsBase
    {
        #region Constructor
        public HCResults()
        {
               
        }
        #endregion Constructor    
    }
}
