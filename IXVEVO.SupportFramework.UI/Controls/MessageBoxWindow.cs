using System.Windows;

namespace IXVEVO.SupportFramework.UI.Controls
{
    /// <summary>
    /// The window that hosts a message box; its content moves it by dragging.
    /// </summary>
    public class MessageBoxWindow : Window
    {
    }
}
