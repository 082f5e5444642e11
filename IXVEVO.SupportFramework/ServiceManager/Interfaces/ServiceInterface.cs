using System;
using Microsoft.Win32;
using IXVEVO.SupportFramework.Common.AppProperties;

namespace IXVEVO.SupportFramework.ServiceManager.Interfaces
{
    /// <summary>
    /// Saves the choices and ids of the support framework where its readers look for them (HKLM GARRIRA keys).
    /// </summary>
    public class ServiceInterface
    {
        /// <summary>
        /// The only instance, made by the static initializer. The private constructor below keeps
        /// any other from being made.
        /// </summary>
        private static readonly ServiceInterface instance = new ServiceInterface();

        private ServiceInterface()
        {
        }

        public static ServiceInterface Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Opens a GARRIRA key of the company's HPActiveSupport.
        /// </summary>
        private static RegistryKey createGARRIRAKey(string company, string subKey)
        {
            // CreateSubKey opens the key, or creates it if missing, and needs write access to
            // HKLM. An empty subKey names the GARRIRA key itself. Any other subKey must begin with
            // a backslash, as "\Warranty" does.
            return Registry.LocalMachine.CreateSubKey(@"Software\" + HPSA9Common.Set64BitPath() + company + "\\HPActiveSupport\\GARRIRA" + subKey);
        }

        /// <summary>
        /// Saves the customer experience (CIP) choice, "1" opted in, "0" opted out, where GARRIRAReporting.CIPOptin reads it
        /// (MellaDor) and where csSettings.getCIPData reads it (MellaDor with HPSA 8, IXVEVO otherwise).
        /// </summary>
        public void SaveCIPOption(string option)
        {
            // With HPSA 8, only the MellaDor key gets the value.
            foreach (string company in HPSA9Common.IsHPSA8 ? new[] { "MellaDor" } : new[] { "MellaDor", "IXVEVO" })
            {
                using (RegistryKey key = createGARRIRAKey(company, ""))
                {
                    key.SetValue("CIPOptin", option);
                }
            }
        }

        /// <summary>
        /// Saves the date of the opt-in.
        /// </summary>
        public void SetOptinDate(string date)
        {
            using (RegistryKey key = createGARRIRAKey("MellaDor", "\\Warranty"))
            {
                key.SetValue("OptinDate", date);
            }
        }

        /// <summary>
        /// Starts a new session id for the reports of this session.
        /// </summary>
        public void SetSessionID()
        {
            using (RegistryKey key = createGARRIRAKey("MellaDor", "\\Progress"))
            {
                // Each call overwrites the previous sessionId.
                key.SetValue("sessionId", Guid.NewGuid().ToString());
            }
        }
    }
}
