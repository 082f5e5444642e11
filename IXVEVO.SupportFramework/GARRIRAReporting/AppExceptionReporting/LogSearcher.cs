using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Globalization;
using IXVEVO.SupportFramework.Common.AppProperties;


namespace IXVEVO.SupportFramework.GARRIRAReporting.AppExceptionReporting
{
    internal class LogSearcher
    {
       /// <summary>
       /// Returns true only when an entry matches both app name and HRESULT, ignoring case, and now
       /// lies inside its window. Any exception returns false.
       /// </summary>
       internal Boolean ReportMetaErrorStack(string currenthresult, string currentReportAppName)
       {
           try
           {
            
                    //find the app AND currentHresult
                    XmlFileReader xrm = new XmlFileReader();
                    List<AppErrorID> fErrors = xrm.GetAppErrorIDs();
                    bool shouldReport = false;

                    if (fErrors.Count() > 0)
                    {
                        foreach (AppErrorID a in fErrors)
                        {
                            if (!string.IsNullOrEmpty(a.AppName) && a.AppName.ToLower() == currentReportAppName.ToLower())
                            {
                                if (!string.IsNullOrEmpty(a.HRESULT) && a.HRESULT.ToLower() == currenthresult.ToLower())
                                {
                                    CultureInfo enUS = new CultureInfo("en-US"); //en-US
                                    DateTime dt = Convert.ToDateTime(DateTime.Now, enUS);
                                    

                                    // if it meets criteria NOW then you should report 
                                    //NOTE - time format = HHmmss
                                    //SEE if date is there
                                    if (!string.IsNullOrEmpty(a.StartDate) && a.StartDate.Length == 8 && a.StartTime.Length == 6 && !string.IsNullOrEmpty(a.EndDate) && a.EndDate.Length == 8 && a.EndTime.Length == 6)
                                    {
                                        // Dates are MMddyyyy and times HHmmss, so "134500" is
                                        // 13:45:00.
                                        DateTime starttime = ConvertTime(a.StartDate, a.StartTime);
                                        DateTime endtime = ConvertTime(a.EndDate, a.EndTime);

                                        // MinValue marks a window that ConvertTime could not
                                        // build, and such entries never match.
                                        if (starttime != DateTime.MinValue && endtime != DateTime.MinValue)
                                        {

                                            // Both ends are inclusive.
                                            if (dt >= starttime && dt <= endtime)
                                            {
                                                shouldReport = true;
                                            }

                                        }

                                    }

                                   
                                }
                            }
                            
                        }

                        // Later entries never clear shouldReport, so one matching window is
                        // enough.
                        return shouldReport;

                    }
                    return shouldReport;
               
                }
                    
              

            catch 
            {
                
            }

            return false;
       }

       internal String EncodeErrorID(string errorID)
       {
           return ConvertToHex(errorID);
       }

       /// <summary>
       /// Each char becomes its code in lowercase hex, at least two digits, e.g. "AB" gives "4142".
       /// Codes above 0xFF give more digits, so the width per char is not fixed.
       /// </summary>
       private String ConvertToHex(string asciiString)
       {
           string hex = "";
           string s = asciiString;
           foreach (char c in s)
           {
               int tmp = c;
               hex += String.Format("{0:x2}", Convert.ToUInt32(tmp.ToString()));

           }
           return hex;
       }

       /// <summary>
       /// Substring runs outside the try, so short strings throw to the caller. Only bad digits or
       /// out-of-range values return MinValue.
       /// </summary>
       public DateTime ConvertTime(string date, string time)
       {
           CultureInfo enUS = new CultureInfo("en-US"); //en-US
           string sMonth = string.Empty;
           string sDay = string.Empty;
           string sYear = string.Empty;
           string sHour = string.Empty;
           string sMinute = string.Empty;
           string sSecond = string.Empty;

           sMonth = date.Substring(0, 2);
           sDay = date.Substring(2, 2);
           sYear = date.Substring(4, 4);

           sHour = time.Substring(0, 2);
           sMinute = time.Substring(2, 2);
           sSecond = time.Substring(4, 2);

           try
           {
               return Convert.ToDateTime(new DateTime(Int32.Parse(sYear), Int32.Parse(sMonth), Int32.Parse(sDay), Int32.Parse(sHour), Int32.Parse(sMinute), Int32.Parse(sSecond)), enUS);
           }
           catch
           {

           }

           return DateTime.MinValue;

       }

       /// <summary>
       /// Returns false only for a don't-report entry matching both name and HRESULT, ignoring
       /// case. An empty list always reports.
       /// </summary>
       public Boolean IsErrorReportNeeded(string HRESULT, string AppName)
       {
           
           XmlFileReader reader = new XmlFileReader();
           List<AppErrorID> DontReportErrors = reader.GetAppDontReportErrorIDs();
           foreach (AppErrorID a in DontReportErrors)
           {
               if (a.AppName.ToLower() == AppName.ToLower() &&  a.HRESULT.ToLower() == HRESULT.ToLower())
               {
                   return false;
               }
           }

           return true;

       }

      
    }



}
