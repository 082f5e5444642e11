using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Reflection;
using IXVEVO.SupportFramework.GARRIRABasicResource;

namespace IXVEVO.SupportFramework.GARRIRACustomResource.DialogWindows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        private csSettings SFSettings = new csSettings();

        public AboutWindow(String title, String about1, String about2, String version)
        {
            InitializeComponent();
            
            // Bidirectional languages mirror the whole window.
            if (SFSettings.isBidirectionalLanguage())
                this.FlowDirection = FlowDirection.RightToLeft;

            txtWelcome1.Text = about1;
            txtWelcome2.Text = about2;
            lblAppName.Text = title;
            txtBCVerion.Text = "Version: " + version;
            // Lets the user move the window by dragging the control bar thumb.
            windowControlBarThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(windowControlBarThumb_DragDelta);
        }
       
        #region Events
        private void windowControlBarThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // In right-to-left flow the horizontal change arrives mirrored, so it is subtracted to
            // keep the window following the pointer.
            if (this.FlowDirection == FlowDirection.RightToLeft)
            {
                Left -= e.HorizontalChange;
            }
            else
            {
                Left += e.HorizontalChange;
            }
            
            // Flow direction never mirrors the vertical axis.
            Top += e.VerticalChange;
        }
        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
        private void hypMoreWelcome_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            String BasicResourceVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            txtCopyright.Text = getResourceTrans("COMMON_Copyright");
        }

        private string getResourceTrans(string trans)
        {
            if (trans == "COMMON_Copyright")
                return "©" + DateTime.Now.Year.ToString() + " Velvito-Calmelix Development Company, L.P.";

            // All other keys go to the shared settings translation lookup.
            return SFSettings.getResourceTranslation(trans);
        }
    }
}
