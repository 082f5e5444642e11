using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Globalization;

namespace IXVEVO.SupportFramework.GARRIRACustomResource.DialogWindows
{
    /// <summary>
    /// Interaction logic for template2_CustomerExperience.xaml
    /// </summary>
    public partial class template2_CustomerExperience : Window
    {
        /// <summary>
        /// rep holds the customer experience choice. The constructor reads it through getCIP and
        /// btnOk_Click writes it through setCIP.
        /// </summary>
        IXVEVO.SupportFramework.GARRIRAReporting.Reporting rep = new IXVEVO.SupportFramework.GARRIRAReporting.Reporting();
        csSettings SFSettings = new csSettings();

        public template2_CustomerExperience()
        {
            InitializeComponent();

            // The window is mirrored before any text is set. windowControlBarThumb_DragDelta reads
            // this same FlowDirection to decide which way to move the window.
            if(SFSettings.isBidirectionalLanguage()){this.FlowDirection = System.Windows.FlowDirection.RightToLeft;}

            //These values are passed from the method call via SFSettings
            //This is to allow string translation
            txtTitle.Text = SFSettings.getResourceTranslation("IMPROVE_Title");
            txtCustExpQuestion.Text = SFSettings.getResourceTranslation("SET_GEN_HPCustExp_Ques");
            // The Yes label joins two translations with a space, so both keys must exist in every
            // language.
            rbCEIYes.Content = SFSettings.getResourceTranslation("COMMON_Yes") + " " + SFSettings.getResourceTranslation("COMMON_Reccomened");
            rbCEINo.Content = SFSettings.getResourceTranslation("COMMON_No");            
            txtPrivacy.Text = SFSettings.getResourceTranslation("GA_HPPrivacy");
            txtCollected.Text = SFSettings.getResourceTranslation("SET_GEN_HPCustExp_View");
            btnCancel.Content = SFSettings.getResourceTranslation("COMMON_Cancel");
            btnOk.Content = SFSettings.getResourceTranslation("strHealthValueOK");
            Back.Content = SFSettings.getResourceTranslation("COMMON_Back");
            Back1.Content = SFSettings.getResourceTranslation("COMMON_Back");

            improveIntro.Text = SFSettings.getResourceTranslation("IMPROVE_Intro");
            improveFAQ.Text = SFSettings.getResourceTranslation("IMPROVE_FAQTitle");
            improveQuestion.Text = SFSettings.getResourceTranslation("IMPROVE_FAQQuestion");
            improveAnswer.Text = SFSettings.getResourceTranslation("IMPROVE_FAQAnswer");

            txtPrivacy1.Text = SFSettings.getResourceTranslation("GA_HPPrivacy");
            Data1.Text = SFSettings.getResourceTranslation("COLLECTED_DATA1");
            Data2.Text = SFSettings.getResourceTranslation("COLLECTED_DATA2");
            Data3.Text = SFSettings.getResourceTranslation("COLLECTED_DATA3");
            Data4.Text = SFSettings.getResourceTranslation("COLLECTED_DATA4");
            Data5.Text = SFSettings.getResourceTranslation("COLLECTED_DATA5");
            Data6.Text = SFSettings.getResourceTranslation("COLLECTED_DATA6");
            Data7.Text = SFSettings.getResourceTranslation("COLLECTED_DATA7");
            Data8.Text = SFSettings.getResourceTranslation("COLLECTED_DATA8");
            Data9.Text = SFSettings.getResourceTranslation("COLLECTED_DATA9");
            Data10.Text = SFSettings.getResourceTranslation("COLLECTED_DATA10");
            Data11.Text = SFSettings.getResourceTranslation("COLLECTED_DATA11");
            Data12.Text = SFSettings.getResourceTranslation("COLLECTED_DATA12");
            Data13.Text = SFSettings.getResourceTranslation("COLLECTED_DATA13");
            Data14.Text = SFSettings.getResourceTranslation("COLLECTED_DATA14");
            Data15.Text = SFSettings.getResourceTranslation("COLLECTED_DATA15");
            Data16.Text = SFSettings.getResourceTranslation("COLLECTED_DATA16");
            Data17.Text = SFSettings.getResourceTranslation("COLLECTED_DATA17");
            Data18.Text = SFSettings.getResourceTranslation("COLLECTED_DATA18");
            copyright1.Text = SFSettings.getResourceTranslation("COMMON_Copyright");
            copyright2.Text = SFSettings.getResourceTranslation("COMMON_Copyright");

            // getCIP is compared as text. "1" preselects Yes and "2" preselects No, the same codes
            // btnOk_Click stores. Any other value checks neither button and leaves btnOk.IsEnabled
            // as the markup sets it.
            string showAlert = rep.getCIP().ToString();


            if (showAlert == "1")
            {
                btnOk.IsEnabled = true;
                rbCEIYes.IsChecked = true;
            }
            else if (showAlert == "2")
            {
                btnOk.IsEnabled = true;
                rbCEINo.IsChecked = true;                
            }


            this.windowControlBarThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.windowControlBarThumb_DragDelta);         
        }
        /// <summary>
        /// In a right-to-left window the thumb's horizontal axis is mirrored, but Left is in screen
        /// coordinates. Dragging 10 pixels right reports -10, and Left - (-10) moves the window 10
        /// pixels right.
        /// </summary>
        private void windowControlBarThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {

            if (this.FlowDirection == System.Windows.FlowDirection.RightToLeft)
            {                
                this.Left = this.Left - e.HorizontalChange;

            }
            else
            {

                this.Left = this.Left + e.HorizontalChange;
            }

            // Vertical movement is the same in both flow directions.
            base.Top = base.Top + e.VerticalChange;
            
        }

        private void close_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            // The three middle panels switch together so exactly one is visible. Hidden keeps
            // their layout space, so the window does not resize when switching.
            Middle_default.Visibility = System.Windows.Visibility.Visible;
            Middle_View_info.Visibility = System.Windows.Visibility.Hidden;
            Middle_Improvement_program.Visibility = System.Windows.Visibility.Hidden;

            
        }

        private void hypPrivacy_Click(object sender, RoutedEventArgs e)
        {
            // If the browser fails to open, the error is ignored and the dialog stays open.
            try
            {
                System.Diagnostics.Process.Start("http://privacy.example/country/us/en/wwprivacy.html");
            }
            catch { }
        }

        private void hypCollected_Click(object sender, RoutedEventArgs e)
        {

            Middle_default.Visibility = System.Windows.Visibility.Hidden;
            Middle_View_info.Visibility = System.Windows.Visibility.Visible;
            Middle_Improvement_program.Visibility = System.Windows.Visibility.Hidden;
        }

        private void hypInfo_Click(object sender, RoutedEventArgs e)
        {              
              Middle_default.Visibility = System.Windows.Visibility.Hidden;
              Middle_View_info.Visibility = System.Windows.Visibility.Hidden;
              Middle_Improvement_program.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // No stores 2 and Yes stores 1, matching what the constructor reads back. If neither
            // is checked, nothing is stored, but firstLaunch is still set and the dialog closes.
            if (rbCEINo.IsChecked == true) { rep.setCIP(2); }

            else if (rbCEIYes.IsChecked == true) { rep.setCIP(1); }
            SFSettings.firstLaunch = true;
            this.Close();
        }

        private void rb_Click(object sender, RoutedEventArgs e)
        {
            // Both radio buttons share this handler, so any explicit choice enables OK.
            btnOk.IsEnabled = true;
        }

    }


    /// <summary>
    /// Binding converter that returns the reciprocal in both directions, for example 4 becomes 0.25
    /// and 0.25 becomes 4.
    /// </summary>
    internal class InvertValue : System.Windows.Data.IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double. An input of 0 gives positive infinity, because
            // double division does not throw.
            double d = (double)value;
            d = 1 / d;
            return d;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {

            // If the value is not a boxed double the cast fails, and 0 is returned instead.
            try
            {
                Double d = (Double)value;
                d = 1 / d;
                return d;
            }
            catch
            {
                return 0;
            }
        }
 }
}
