using System;
using System.Linq;
using System.Management;
using System.Xml;
using System.IO;
using System.Reflection;
using System.ServiceModel;

namespace IXVEVO.SupportFramework.GARRIRABasicResource
{
    /// <summary>
    /// Used as a structure for passing data between the ui communication and the resource.
    /// </summary>
    public class uiSettings
    {
        #region Declarations
        private String title;
        private Boolean refreshVisible;
        private Boolean feedbackVisible;
        private Boolean helpVisible;
        private String[] helpFileLocation;
        private String resourceName;

        /// <summary>
        /// Stays null until loadTranslations finds the named resource; until then
        /// getTranslatedString returns null.
        /// </summary>
        private XmlDocument transDoc;
        #endregion

        /// <summary>
        ///  This property sets and gets the title message that can be displayed on the title bar.
        /// </summary>
        public String Title
        {
            get { return title; }
            set { title = value; }
        }
        /// <summary>
        ///  This property sets and gets the name of the resource.
        /// </summary>
        public String ResourceName
        {
            get { return resourceName; }
            set { resourceName = value; }
        }
        /// <summary>
        ///  This property sets and gets whether to show the refresh button.
        /// </summary>
        public Boolean RefreshVisible
        {
            get { return refreshVisible; }
            set { refreshVisible = value; }
        }
        /// <summary>
        ///  This property sets and gets whether use feedback is enabled or disabled.
        /// </summary>
        public Boolean FeedbackVisible
        {
            get { return feedbackVisible; }
            set { feedbackVisible = value; }
        }
        /// <summary>
        ///  This property sets and gets whether you are allowing users to view help files or not.
        /// </summary>
        public Boolean HelpVisible
        {
            get { return helpVisible; }
            set { helpVisible = value; }
        }
        /// <summary>
        ///  This property sets and gets the location of the help file and topic for which the help file should be opened.
        /// </summary>
        public String[] HelpFileLocation
        {
            // The array is stored and returned by reference, so later changes made through either
            // side are visible to the other.
            get { return helpFileLocation; }
            set { helpFileLocation = value; }
        }


        /// <summary>
        ///  This function loads the translation xml file for the IXVEVO Support Framework UI.  This could be useful to get your translations for your own resource.
        ///  Don't forget to embed your translation xml as a resource.
        /// </summary>
        public void loadTranslations(String resName)
        {
            // The resource is looked up in the assembly that calls this method, not in this one,
            // so the caller must embed it.
            Stream s = Assembly.GetCallingAssembly().GetManifestResourceStream(resName);
            // If the resource is missing, any previously loaded document is kept rather than
            // cleared.
            if (s != null)
            {
                transDoc = new XmlDocument();
                transDoc.Load(s);
            }
        }
        /// <summary>
        ///  This function gets a translation string from the translation file that is already loaded.
        /// </summary>
        /// <param name="xmlIndex">Enter the index that stores the translation string.</param>
        public String getTranslatedString(String xmlIndex)
        {
            try
            {
                // Reads the root's child named by the current language, then that element's child
                // selected by xmlIndex, and returns its text.
                return transDoc.DocumentElement.SelectSingleNode(csSettings.getCurrentLanguage()).SelectSingleNode(xmlIndex).InnerText;
            }
            catch
            {
                // Any failure gives null instead of throwing: no document loaded, a missing
                // language or index node, or an index that is not a valid XPath expression.
                return null;
            }
        }

    }
}
