using System;
using System.Linq;
using System.Windows;
using System.Net;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Linq.Expressions;
using IXVEVO.SupportFramework.Common.Utilities;
using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.Common;
using IXVEVO.SupportFramework;

namespace IXVEVO.SupportFramework.UI.ViewModel
{
    /// <summary>
    /// View model for the feedback form: the Yes/No answer, the free-text comments, the Submit
    /// state, and the query string sent with them.
    /// </summary>
    public class FeedbackVM : ViewModelBase
    {        
        /// <summary>
        /// variable for binding with question Did you find this helpful Yes
        /// </summary>
        private bool _SelectYes;
        public bool SelectYes
        {
            get { return _SelectYes; }
            set
            {
                // Any assignment to either answer enables Submit, even one that repeats the
                // current value. Nothing in this class sets it back to false.
                IsSubmitEnabled = true;
                SetProperty(ref _SelectYes, value);
            }
        }
        /// <summary>
        /// variable for binding with question Did you find this helpful No
        /// </summary>
        private bool _SelectNo;
        public bool SelectNo
        {
            get { return _SelectNo; }
            set
            {
                IsSubmitEnabled = true;
                SetProperty(ref _SelectNo, value);
            }
        }
        /// <summary>
        /// variable for binding with IsSubmitEnabled Submit Button
        /// </summary>
        private bool _IsSubmitEnabled;
        public bool IsSubmitEnabled
        {
            get { return _IsSubmitEnabled; }
            set
            {
                SetProperty(ref _IsSubmitEnabled, value);
            }
        }


        /// <summary>
        /// variable for binding with refinement text
        /// </summary>
        private string _UserComments;
        public string UserComments
        {
            get { return _UserComments; }
            set
            {
                SetProperty(ref _UserComments, value);
            }
        }


        /// <summary>
        /// Method to get the name and version of the Application for which this feedback is Shown.
        /// </summary>
        /// <returns></returns>
        private static string GetAppNameAndVersion()
        {
            // Any failure, for example when there is no entry assembly, yields an empty string.
            // The Context value then holds only its optional prefix.
            try
            {

                return GetAppName() + "_" + GetAppVersion();

            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Method to get the name of the Application for which this feedback is Shown.
        /// </summary>
        /// <returns></returns>
        private static string GetAppName()
        {
            return Assembly.GetEntryAssembly().GetName().Name;
        }

        /// <summary>
        /// Method to get the version of the Application for which this feedback is Shown.
        /// </summary>
        /// <returns></returns>
        private static string GetAppVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// This method builds the feedback query string
        /// </summary>
        /// <returns>string of querystring</returns>
        public string BuildQueryString()
        {
            // "1" when Yes is selected and "2" otherwise, which includes the case where neither
            // answer is selected.
            string QSYesNo = SelectYes ? "1" : "2";

            string queryString = "&LP=&Hpsa=" + (HPSA9Common.IsHPx ? GetMyHPVersion() : HPSA9Common.HPSAVersion) + "&Pn=" +
            HPSA9Common.ProductNumber + "&Pl=" + HPSA9Common.ProductLineCode + "&MainR=" + QSYesNo + "&SubR=" +
            "&Context=" + (HPSA9Common.IsHPx ? "HPX_" : "") + WebUtility.UrlEncode(GetAppNameAndVersion()) + "&Comments=" +
            WebUtility.UrlEncode(UserComments);

            return queryString;
        }

        private string GetMyHPVersion()
        {
            // A WMI query where LIKE '%myHP%' matches any ProgramId containing myHP. The method
            // returns the first "version" property found, compared case-insensitively. No match, a
            // null value or any error returns an empty string.
            string query = "Select * from Win32_InstalledStoreProgram where ProgramId like '%myHP%'";
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    using (ManagementObjectCollection programs = searcher.Get())
                    {
                        if (programs != null && programs.Count > 0)
                        {
                            foreach (ManagementObject info in programs)
                            {
                                using (info)
                                {
                                    foreach (PropertyData p in info.Properties)
                                    {
                                        if (String.Compare(p.Name, "version", true) == 0)
                                        {
                                            return p.Value.ToString();
                                        }

                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception) { }
            return string.Empty;
        }
    }
}
