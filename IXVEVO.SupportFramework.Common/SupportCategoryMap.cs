using System.Collections.Generic;

namespace IXVEVO.SupportFramework.Common
{
    /// <summary>
    /// Maps each top-level support category to the categories listed under it. GetTopCategory uses
    /// the map for reverse lookups.
    /// </summary>
    public class SupportCategoryMap
    {
        /// <summary>
        /// Each top category is a key exactly once. Dictionary.Add throws on a duplicate key, so
        /// adding a second entry for an existing top category makes the constructor fail.
        /// </summary>
        Dictionary<AppProperties.SupportAssistantCommon.SupportTopCategories, List<AppProperties.SupportAssistantCommon.SupportCategories>> _topCategoryCategories;

        public SupportCategoryMap()
        {
            _topCategoryCategories = new Dictionary<AppProperties.SupportAssistantCommon.SupportTopCategories, List<AppProperties.SupportAssistantCommon.SupportCategories>>();

            // A category should appear under only one top category. GetTopCategory returns the
            // first key whose list holds it, and Dictionary enumeration order is not specified, so
            // a duplicate would give an unpredictable result.
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.HPPC_Specifications, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_GeneralSpecifications,
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_Video, 
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_Audio, 
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_Power,
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_SoftwareAndDrivers
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.HPPC_DiagnosticsAndTools, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_Diagnostics
            });

            // The top category and the first category here share a member name but belong to
            // different enums; both are needed.
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.HPPC_Accessories, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_Accessories, 
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_KeyboardAndMouse, 
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_Mechanical,
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_UsbDevices
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.NonHPPC_Specifications, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.NonHPPC_GeneralSpecifications
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.NonHPPC_Accessories, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.NonHPPC_Accessories, 
                AppProperties.SupportAssistantCommon.SupportCategories.NonHPPC_KeyboardAndMouse
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.HPPC_InternetAndSecurity, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_Security,
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_WindowsSecuritySettings,
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_Connections,
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_Browsers
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.HPPC_WarrantyAndServices, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_WarrantyAndServices
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.HPPC_Storage, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_HardDiskDrives,
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_OpticalDrives,
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_FlashMedia
            });

            //Update Categories
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.HPPC_Updates, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.HPPC_Updates
            });

            // Each update top category maps to exactly one category of the same name. This keeps
            // the reverse lookup one-to-one for updates.
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Printer_Updates, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.Printer_Updates
            });
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Monitor_Updates, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.Monitor_Updates
            });
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Scanner_Updates, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.Scanner_Updates
            });

            //Printer Categories
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Printer_Diagnostics, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.Printer_Diagnostics
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Printer_Specifications, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.Printer_GeneralSpecifications
            });

            // Supplies exist only under printers and scanners. Any other device family asking for
            // supplies resolves to Unknown.
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Printer_Supplies, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.Printer_Supplies
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Printer_WarrantyAndServices, new List<AppProperties.SupportAssistantCommon.SupportCategories>()
            { 
                AppProperties.SupportAssistantCommon.SupportCategories.Printer_WarrantyAndServices
            });


            //Calculator Categories
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Calculator_Specifications, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Calculator_GeneralSpecifications
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Calculator_WarrantyAndServices, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Calculator_WarrantyAndServices
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Calculator_Accessories, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Calculator_Accessories
            });


            //Monitor Categories
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Monitor_Specifications, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Monitor_GeneralSpecifications
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Monitor_Diagnostics, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Monitor_Diagnostics
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Monitor_WarrantyAndServices, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Monitor_WarrantyAndServices
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Monitor_Accessories, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Monitor_Accessories
            });

            //Scanner Categories
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Scanner_Specifications, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Scanner_GeneralSpecifications
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Scanner_Diagnostics, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Scanner_Diagnostics
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Scanner_WarrantyAndServices, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Scanner_WarrantyAndServices
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Scanner_Supplies, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Scanner_Supplies
            });

            //Mobile Workstations Categories
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Mobile_Specifications, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Mobile_GeneralSpecifications
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Mobile_Diagnostics, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Mobile_Diagnostics
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Mobile_WarrantyAndServices, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Mobile_WarrantyAndServices
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Mobile_Accessories, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Mobile_Accessories
            });

            // Mobile is the only family besides HPPC with a storage category. Its single entry
            // keeps the lookup for Mobile_Storage unambiguous.
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Mobile_Storage, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Mobile_Storage
            });

            //Common Categories
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Common_About, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Common_About
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Common_MyDevices, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Common_MyDevices
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Common_Profile, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Common_Profile
            });

            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Common_Settings, new List<AppProperties.SupportAssistantCommon.SupportCategories>() 
            {
                AppProperties.SupportAssistantCommon.SupportCategories.Common_Settings
            });

            //Unknown
            _topCategoryCategories.Add(AppProperties.SupportAssistantCommon.SupportTopCategories.Unknown, new List<AppProperties.SupportAssistantCommon.SupportCategories>());
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy. Callers that add, remove or edit lists
        /// change what GetTopCategory returns for every user of this instance.
        /// </summary>
        public Dictionary<AppProperties.SupportAssistantCommon.SupportTopCategories, List<AppProperties.SupportAssistantCommon.SupportCategories>> CategoryMap 
        {
            get {return _topCategoryCategories;}
        }

        /// <summary>
        /// Linear search over every list. The cost grows with the total number of mapped
        /// categories, which is fine for this fixed, small table.
        /// </summary>
        public AppProperties.SupportAssistantCommon.SupportTopCategories GetTopCategory(AppProperties.SupportAssistantCommon.SupportCategories category)
        {
            foreach (var key in _topCategoryCategories.Keys)
            {
                foreach (var v in _topCategoryCategories[key])
                {
                    if (v == category)
                        return key;
                }
            }

            // Reached for any category not listed in the map.
            return AppProperties.SupportAssistantCommon.SupportTopCategories.Unknown;
        }      
      
    }
}
