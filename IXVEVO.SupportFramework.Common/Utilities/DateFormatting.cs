using System;
using System.Globalization;
using System.Threading;

namespace IXVEVO.SupportFramework.Common.Utilities
{
    /// <summary>
    /// A wrapper for all things date formatted.  Certain locales in .Net cause issues with dates - notably Arabic.
    /// This class handles dates that need to be specially formatted for local cultures.
    /// </summary>
    public class DateFormatting
    {
        /// <summary>
        /// The method will provide the localized expire date.
        /// </summary>
        /// <param name="strDate">usually it is Key.ExpireDate</param>
        public static string GetLocalizedExpireDate(string strDate)
        {
            string localizedDate = null;
            try
            {
                System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Globalization.DateTimeFormatInfo dateTimeFormatInfo = new System.Globalization.CultureInfo(cultureInfo.Name, false).DateTimeFormat;
                dateTimeFormatInfo.ShortDatePattern = cultureInfo.DateTimeFormat.ShortDatePattern;
                string strYear = strDate.Substring(0, 4);
                string strMonth = strDate.Substring(4, 2);
                // strDate must start with at least eight digits: four for the year, then two for
                // the month and two for the day.
                string strDay = strDate.Substring(6, 2);
                DateTime dt = new DateTime(Convert.ToInt32(strYear), Convert.ToInt32(strMonth), Convert.ToInt32(strDay));
                localizedDate = dt.Date.ToString("MMMM d, yyyy", dateTimeFormatInfo);
                return localizedDate;
            }
            catch
            {
                // Any failure returns null, because localizedDate is only assigned once parsing
                // and formatting succeed.
                return localizedDate;
            }
        }

        /// <summary>
        /// The method will provide the date, it supports all cultures but Arabic.  This issue was created by .Net Framework bug.
        /// </summary>
        public static string GetLocalizedDate(string dt)
        {
            try
            {
                // The current culture is tried first, then en-US; null is returned when neither
                // can parse the string.
                return GetLocalizedDate(System.DateTime.Parse(dt, Thread.CurrentThread.CurrentCulture));
            }
            catch
            {
                try
                {
                    return GetLocalizedDate(System.DateTime.Parse(dt, CultureInfo.CreateSpecificCulture("en-US")));
                }
                catch
                {
                }
                return null;
            }
        }

        public static string GetLocalizedDate(System.DateTime dt)
        {
            // Defaults to a date-only result with no special-date handling.
            return GetLocalizedDate(dt, true, false);
        }

        /// <summary>
        /// The method will provide the date, it supports all cultures but Arabic.  This issue was created by .Net Framework bug.
        /// </summary>
        public static string GetLocalizedDate(System.DateTime dt, bool isShortDatePattern, bool isSpecialDate)
        {
            string localizedDate = null;
            System.Globalization.CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;

            try
            {
                // Arabic is detected by the culture name prefix, so every "ar-*" culture takes
                // this branch.
                if (cultureInfo.ToString().StartsWith("ar"))
                {
                    // Arabic hack due to .Net Framework bug http://connect.microsoft.com/VisualStudio/feedback/details/461727/datetime-tostring-formats-date-incorrectly-for-arabic-cultures
                    string strTime = dt.ToShortTimeString(); //need this first

                    //switch dates around
                    string strShortDatePattern = cultureInfo.DateTimeFormat.ShortDatePattern;
                    // Reversing the whole pattern also reverses the order of its parts, e.g.
                    // "dd/MM/yyyy" becomes "yyyy/MM/dd". It is skipped only for a special date
                    // whose pattern has no '/'.
                    if (!isSpecialDate || strShortDatePattern.Contains(@"/"))
                    {
                        char[] charArray = strShortDatePattern.ToCharArray();
                        Array.Reverse(charArray);
                        strShortDatePattern = new string(charArray);
                    }
                    if (isShortDatePattern)
                        return dt.Date.ToString(strShortDatePattern);
                    else
                        return dt.Date.ToString(strShortDatePattern) + " " + strTime;
                }
                else
                {
                    // The culture is rebuilt without user overrides, then the current short date
                    // and time patterns are copied onto it, so "d" and "g" still follow the
                    // current settings.
                    System.Globalization.DateTimeFormatInfo dateTimeFormatInfo = new System.Globalization.CultureInfo(cultureInfo.Name, false).DateTimeFormat;
                    dateTimeFormatInfo.ShortDatePattern = cultureInfo.DateTimeFormat.ShortDatePattern;
                    dateTimeFormatInfo.ShortTimePattern = cultureInfo.DateTimeFormat.ShortTimePattern;

                    if (isShortDatePattern)
                        return dt.Date.ToString("d", dateTimeFormatInfo);
                    else
                        return dt.ToString("g", dateTimeFormatInfo);
                }
            }
            catch
            {
                // Any exception returns null.
                return localizedDate;
            }
        }

        public static string ConvertToEasternArabicNumerals(string input)
        {
            // Digits are swapped only for cultures whose name starts with "ar". Other cultures get
            // the input back unchanged, including null.
            if (Thread.CurrentThread.CurrentCulture.ToString().StartsWith("ar"))
            {
                input = input.Replace('0', '٠')
                               .Replace('1', '١')
                               .Replace('2', '٢')
                               .Replace('3', '٣')
                               .Replace('4', '٤')
                               .Replace('5', '٥')
                               .Replace('6', '٦')
                               .Replace('7', '٧')
                               .Replace('8', '٨')
                               .Replace('9', '٩');
            }
            return input;
        }
    }
}
