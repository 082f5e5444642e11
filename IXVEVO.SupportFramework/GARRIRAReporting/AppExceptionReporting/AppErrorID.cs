namespace IXVEVO.SupportFramework.GARRIRAReporting.AppExceptionReporting
{
   /// <summary>
   /// Plain string holder; HRESULT, dates and times are never parsed or checked here.
   /// </summary>
   internal class AppErrorID
   {
       public string HRESULT { get; set; }
       public string EndDate { get; set; }
       public string StartDate { get; set; }
       public string AppName { get; set; }
       public string StartTime { get; set; }
       public string EndTime { get; set; }        
   }
}
