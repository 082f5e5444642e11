using System.Windows;

namespace IXVEVO.SupportFramework.GARRIRACustomResource {
    public partial class HPSACustomStyles : ResourceDictionary {
        /// <summary>
        /// Adds nothing in code; the dictionary's entries come from the paired XAML file.
        /// </summary>
        public HPSACustomStyles() {
        }
    }
}
