using Microsoft.VisualBasic.Devices;


namespace IXVEVO.SupportFramework.GARRIRAReporting.AppExceptionReporting
{
    internal class MachineInformation
    {

        /// <summary>
        /// Returns 0 when the memory query fails.
        /// </summary>
        private ulong GetTotalPhysicalRam()
        {
            try
            {
                ComputerInfo inVB = new ComputerInfo();
                // 1024 * 1024 = 1048576 bytes per unit, so 8589934592 bytes gives 8192. Integer
                // division rounds down.
                ulong Mo = 1024 * 1024;

                return inVB.TotalPhysicalMemory / ((ulong)Mo);
            }
            catch
            {
            }

            return 0;
        }

        private ulong GetAvailableRam()
        {
            try
            {
                ComputerInfo inVB = new ComputerInfo();
                ulong Mo = 1024 * 1024;

                return inVB.AvailablePhysicalMemory / ((ulong)Mo);
            }
            catch
            {
            }

            return 0;
        }

        internal string GetTotalMachineRam()
        {
            try
            {
                ulong totalRam = this.GetTotalPhysicalRam();
                return totalRam.ToString(); 
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Returns used memory as a percentage rounded down to tens, e.g. 73.4% used gives "70".
        /// Returns "" on failure.
        /// </summary>
        internal string MachineRamUtilization()
        {
            try
            {
                // If total is 0, the division yields NaN or infinity, no bucket matches, and "" is
                // returned.
                double TotalRam = this.GetTotalPhysicalRam();
                double memmory = ((double)GetAvailableRam() / TotalRam) * 100;

                memmory  = 100 - memmory;

                if (memmory <= 100 && memmory >= 90)
                { 
                    //more 90 
                     return "90";
                }

                if (memmory < 90 && memmory >= 80)
                {
                    return "80";
                }
        
                   if (memmory < 80 && memmory >= 70)
                   {
                    return "70";
                }

                   if (memmory < 70 && memmory >= 60)
                   {
                    return "60";
                   }

                   if (memmory < 60 && memmory >= 50)
                   {
                    return "50";
                }

                    if (memmory < 50 && memmory >= 40)
                    {
                    return "40";
                    }

                    if (memmory < 40 && memmory >= 30)
                    {
                    return "30";
                    }

                    if (memmory < 30 && memmory >= 20)
                    {
                    return "20";
                    }

                    if (memmory < 20 && memmory >= 10)
                    {
                    return "10";
                    }

                    // "0" stands for anything under 10%.
                    if (memmory < 10 && memmory >= 0) // only used As Under 10% 
                    {
                    return "0";
                }

            }
            catch
            { }

            return "";
    }
    }
}
