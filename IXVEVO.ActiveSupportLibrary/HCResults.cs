using System.Resources;

namespace IXVEVO.ActiveSupportLibrary
{
    /// <summary>
    /// Marked serializable; every field it carries is declared in HCResultsBase, which is also
    /// serializable.
    /// </summary>
    [System.Serializable]
    public class HCResults : HCResultsBase
    {
        #region Constructor
        public HCResults()
        {
               
        }
        #endregion Constructor    
    }
}
