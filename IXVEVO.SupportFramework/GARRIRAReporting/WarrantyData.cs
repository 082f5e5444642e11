using System;
using System.ServiceModel;
using System.IO;
using System.Xml;
using System.Net.NetworkInformation;


namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// Warranty fields are loaded once, at construction, from the last entry of warLog.xml. All
    /// values are strings.
    /// </summary>
    class WarrantyData
    {

        private string status;

        private string check;

        private string start;

        private string startSource;

        private string firstBoot;

        public WarrantyData()
        {

            try
            {
                string appDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\MellaDor\\IXVEVO Support Framework\\";

                string logPath = appDataPath + "warLog.xml";

                // callWarranty gets a chance to create the log, so the file's existence is tested
                // again below rather than with an else.
                if (!File.Exists(logPath))
                {
                    csSettings.callWarranty();

                }
                
                if (File.Exists(logPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, DTDs and external entities in the log are not fetched
                    // during loading.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(logPath);

                    // Only the last child of the root is read, so later entries take precedence.
                    XmlNode logNode = xmlDoc.DocumentElement.ChildNodes[xmlDoc.DocumentElement.ChildNodes.Count - 1];
                    XmlNodeList nodes = logNode.ChildNodes;


                    // Fields are taken by position, from the second attribute of children 0 to 4.
                    // Reordering the log's elements or attributes changes which value lands where.
                    status = nodes[0].Attributes[1].InnerText;
                    check = nodes[1].Attributes[1].InnerText;
                    start = nodes[2].Attributes[1].InnerText;
                    startSource = nodes[3].Attributes[1].InnerText;
                    firstBoot = nodes[4].Attributes[1].InnerText;

                }

                else
                {
                    // These fallback values are the same as in the catch below, so keep both in
                    // step.
                    status = "2";
                    check = "4";
                    start = "20000101";
                    startSource = "0";
                    firstBoot = "20000101";
                }

            }

            catch
            {

                // Any failure, such as malformed XML or too few children or attributes, leaves
                // these fallback values in place.
                status = "2";
                check = "4";
                start = "20000101";
                startSource = "0";
                firstBoot = "20000101";
            }

        }


        public string Status
        {
            get
            {
                
                return status;
            }

            set
            {
                status = value;
            }
        }

        public string Check
        {
            get
            {
                return check;
            }

            set
            {
                check = value;
            }
        }

        public string Start
        {
            get
            {
                return start;
            }

            set
            {
                start = value;
            }
        }


        public string StartSource
        {
            get
            {
                return startSource;
            }

            set
            {
                startSource = value;
            }
        }

        public string FirstBoot
        {
            get
            {
                return firstBoot;
            }

            set
            {
                firstBoot = value;
            }
        }

    }
}
