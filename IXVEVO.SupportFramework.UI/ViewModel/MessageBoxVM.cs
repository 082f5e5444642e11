namespace IXVEVO.SupportFramework.UI.ViewModel
{
    /// <summary>
    /// View model of the message box content.
    /// </summary>
    public class MessageBoxVM : ViewModelBase
    {
    }
}
