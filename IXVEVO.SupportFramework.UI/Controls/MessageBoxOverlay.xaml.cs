using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXVEVO.SupportFramework.UI.ViewModel;

namespace IXVEVO.SupportFramework.UI.Controls
{
    /// <summary>
    /// Interaction logic for MessageBoxOverlay.xaml
    /// </summary>
    public partial class MessageBoxOverlay : UserControl
    {
        private Window containerWindow;
        public MessageBoxOverlay()
        {
            InitializeComponent(); 
            // Only msContent gets the view model; the overlay itself keeps its inherited
            // DataContext.
            msContent.DataContext = new MessageBoxVM();
            this.Loaded += UserControl_Loaded;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Null unless hosted in a MessageBoxWindow, which turns dragging off.
            this.containerWindow = Window.GetWindow(this) as MessageBoxWindow;
        }

        private void Move_Main(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left mouse button is pressed.
                if (containerWindow != null)
                    containerWindow.DragMove();
            }
            catch
            { }
        }

        

    }
}
