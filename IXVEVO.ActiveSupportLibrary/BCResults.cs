namespace IXVEVO.ActiveSupportLibrary
{
    /// <summary>
    /// Represents the result of a battery check
    /// </summary>
    public class BCResults : BCResultsBase
    {
    }
}
