using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using IXVEVO.SupportFramework.Common.Config;

namespace IXVEVO.SupportFramework.UI.Controls
{
    /// <summary>
    /// Interaction logic for HealthScan.xaml
    /// </summary>
    public partial class HealthScan : UserControl
    {
        #region Fields
        private Storyboard _contactStoryboard;
        private Storyboard _donwloadStoryboard;
        private Storyboard _gatheringStoryboard;
        private Storyboard _analysisStoryboard;
        private Storyboard _reportStoryboard;
        private Storyboard _doneStoryboard;
        
        private Image _step1Image;
        private Image _step2Image;
        private Image _step3Image;
        private Image _step4Image;
        private Image _step5Image;
        #endregion

        /// <summary>
        /// Loads the six step storyboards and puts the stop glyph on the five step images.
        /// </summary>
        public HealthScan()
        {
            this.InitializeComponent();
            this.Loaded += HealthScan_Loaded; 
            
            // FindResource throws when a key is missing, so these names must match the XAML
            // resource keys exactly as spelled.
            _contactStoryboard = ((Storyboard)this.FindResource("Contact server"));

            _donwloadStoryboard = ((Storyboard)this.FindResource("donwload update definition"));

            _gatheringStoryboard = ((Storyboard)this.FindResource("gathering data"));

            _analysisStoryboard = ((Storyboard)this.FindResource("Analysis"));

            _reportStoryboard = ((Storyboard)this.FindResource("Report"));

            _doneStoryboard = ((Storyboard)this.FindResource("Done"));
            
            // Important to clone the storyboard
            _contactStoryboard = _contactStoryboard.Clone();
            // Each HealthScan then begins and removes its own copies rather than the shared
            // resources.
            _donwloadStoryboard = _donwloadStoryboard.Clone();
            _gatheringStoryboard = _gatheringStoryboard.Clone();
            _analysisStoryboard = _analysisStoryboard.Clone();
            _reportStoryboard = _reportStoryboard.Clone();
            _doneStoryboard = _doneStoryboard.Clone();

            // ResourceDictionary.Add throws on an existing key, so each suffix must stay distinct.
            this.Resources.Add(this.Name + "_contactStoryboard", _contactStoryboard);
            this.Resources.Add(this.Name + "_donwloadStoryboard", _donwloadStoryboard);
            this.Resources.Add(this.Name + "_gatheringStoryboard", _gatheringStoryboard);
            this.Resources.Add(this.Name + "_analysisStoryboard", _analysisStoryboard);
            this.Resources.Add(this.Name + "_doneStoryboard", _doneStoryboard);
            this.Resources.Add(this.Name + "_reportStoryboard", _reportStoryboard);

            image5.Source = new BitmapImage(new Uri("/IXVEVO.SupportFramework.UI;component/ImageLibrary/glyphs/Glyphs%20-%20Stop_dark.png", UriKind.RelativeOrAbsolute));
            image6.Source = new BitmapImage(new Uri("/IXVEVO.SupportFramework.UI;component/ImageLibrary/glyphs/Glyphs%20-%20Stop_dark.png", UriKind.RelativeOrAbsolute)); 
            image7.Source = new BitmapImage(new Uri("/IXVEVO.SupportFramework.UI;component/ImageLibrary/glyphs/Glyphs%20-%20Stop_dark.png", UriKind.RelativeOrAbsolute));
            image8.Source = new BitmapImage(new Uri("/IXVEVO.SupportFramework.UI;component/ImageLibrary/glyphs/Glyphs%20-%20Stop_dark.png", UriKind.RelativeOrAbsolute));
            image9.Source = new BitmapImage(new Uri("/IXVEVO.SupportFramework.UI;component/ImageLibrary/glyphs/Glyphs%20-%20Stop_dark.png", UriKind.RelativeOrAbsolute));
            
            // Step n maps to image n + 4, so step 1 is image5 and step 5 is image9. Step 6 has no
            // image.
            _step1Image = image5;
            _step2Image = image6; 
            _step3Image = image7;
            _step4Image = image8;
            _step5Image = image9;


        }

        private void HealthScan_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtActionList.Text = Configuration.Instance.GetLocalization("UPD_Prepareing_Action_list");
            this.txtConnect.Text = Configuration.Instance.GetLocalization("UPD_Connect_to_HP_servers");
            this.txtDownload.Text = Configuration.Instance.GetLocalization("UPD_Downloading_Messages_Updates");
            this.txtGathering.Text = Configuration.Instance.GetLocalization("UPD_Gathering_infromation");
            this.txtSystemAnalysis.Text = Configuration.Instance.GetLocalization("UPD_Analysis_your_system");


            // A local value here replaces a one-way binding on these properties. The callbacks run
            // only for a value that was not already 0. Since 0 matches no case in the switches, no
            // image or storyboard changes here.
            this.FailStep = 0;
            this.SuccessStep = 0;
            this.ExcutingStep = 0;
        }

        #region ExcutingStep
        /// <summary>
        /// Steps are 1 contact server, 2 download, 3 gathering data, 4 analysis, 5 report and 6
        /// done.
        /// </summary>
        public static readonly DependencyProperty ExcutingStepProperty = DependencyProperty.Register(
        "ExcutingStep", typeof(int), typeof(HealthScan), new PropertyMetadata(OnExcutingStepChanged));

        private static void OnExcutingStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HealthScan)d).PlayAnimation((int)e.NewValue);

        }

        public int ExcutingStep
        {
            get { return (int)GetValue(ExcutingStepProperty); }
            set { SetValue(ExcutingStepProperty, value); }
        }

        #endregion

        #region SuccessStep
        public static readonly DependencyProperty SuccessStepProperty = DependencyProperty.Register(
            "SuccessStep", typeof(int), typeof(HealthScan), new PropertyMetadata(OnSuccessStepChanged));

        private static void OnSuccessStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HealthScan)d).SetSuccessImage((int)e.NewValue); 

        }

        public int SuccessStep
        {
            get { return (int)GetValue(SuccessStepProperty); }
            set { SetValue(SuccessStepProperty, value); }
        }

        #endregion

        #region FailStep
        public static readonly DependencyProperty FailStepProperty = DependencyProperty.Register(
            "FailStep",  typeof(int), typeof(HealthScan), new PropertyMetadata(OnFailStepChanged));

        private static void OnFailStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HealthScan)d).SetFailImage((int)e.NewValue);
        }

        public int FailStep
        {
            get { return (int)GetValue(FailStepProperty); }
            set { SetValue(FailStepProperty, value); }
        }

        #endregion



        #region Animation
        /// <summary>
        /// change the step animation
        /// </summary>
        /// <param name="step"></param>
        private void PlayAnimation( int step)
        {
           
            // Each case removes the other five storyboards before beginning its own, so one step
            // animation runs at a time. A value outside 1 to 6 leaves whatever storyboard is
            // running as it is.
            switch (step)
            {
                # region contact serve
                case 1:
                    _donwloadStoryboard.Remove();
                    _gatheringStoryboard.Remove();
                    _analysisStoryboard.Remove();
                    _reportStoryboard.Remove();
                    _doneStoryboard.Remove();
                    _contactStoryboard.Begin();
                    break;
                #endregion
                #region donwload
                case 2:
                    _contactStoryboard.Remove();
                    _gatheringStoryboard.Remove();
                    _analysisStoryboard.Remove();
                    _reportStoryboard.Remove();
                    _doneStoryboard.Remove();
                    _donwloadStoryboard.Begin();
                    break;
                #endregion
                #region gathering data
                case 3:
                    _contactStoryboard.Remove();
                    _donwloadStoryboard.Remove();
                    _analysisStoryboard.Remove();
                    _reportStoryboard.Remove();
                    _doneStoryboard.Remove();
                    _gatheringStoryboard.Begin();
                    break;
                #endregion
                #region  Analysis
                case 4:
                    _contactStoryboard.Remove();
                    _donwloadStoryboard.Remove();
                    _gatheringStoryboard.Remove();
                    _reportStoryboard.Remove();
                    _doneStoryboard.Remove();
                    _analysisStoryboard.Begin();
                    break;
                #endregion
                #region  Report
                case 5:
                    _contactStoryboard.Remove();
                    _donwloadStoryboard.Remove();
                    _gatheringStoryboard.Remove();
                    _analysisStoryboard.Remove();
                    _doneStoryboard.Remove();
                    _reportStoryboard.Begin();
                    break;
                #endregion
                #region Done
                case 6:
                    _contactStoryboard.Remove();
                    _donwloadStoryboard.Remove();
                    _gatheringStoryboard.Remove();
                    _analysisStoryboard.Remove();
                    _reportStoryboard.Remove();
                    _doneStoryboard.Begin();
                    break;
                    #endregion
            }

        }

        /// <summary>
        /// Puts the stop glyph on the image of a failed step; values outside 1 to 5 are ignored.
        /// </summary>
        private void SetFailImage(int step)
        {
            switch (step)
            {
                case 1:
                    _step1Image.Source = new BitmapImage(new Uri(@"/IXVEVO.SupportFramework.UI;component/Glyphs/Glyphs%20-%20Stop_dark.png", UriKind.RelativeOrAbsolute));
                    break;
                case 2:
                    _step2Image.Source = new BitmapImage(new Uri(@"/IXVEVO.SupportFramework.UI;component/Glyphs/Glyphs%20-%20Stop_dark.png", UriKind.RelativeOrAbsolute));
                    break;
                case 3:
                    _step3Image.Source = new BitmapImage(new Uri(@"/IXVEVO.SupportFramework.UI;component/Glyphs/Glyphs%20-%20Stop_dark.png", UriKind.RelativeOrAbsolute));
                    break;
                case 4:
                    _step4Image.Source = new BitmapImage(new Uri(@"/IXVEVO.SupportFramework.UI;component/Glyphs/Glyphs%20-%20Stop_dark.png", UriKind.RelativeOrAbsolute));
                    break;
                case 5:
                    _step5Image.Source = new BitmapImage(new Uri(@"/IXVEVO.SupportFramework.UI;component/Glyphs/Glyphs%20-%20Stop_dark.png", UriKind.RelativeOrAbsolute));
                    break;

            }
        }

        /// <summary>
        /// Puts the OK glyph on the image of a finished step from 1 to 5; other values change
        /// nothing. A later FailStep for the same step replaces this glyph, since both set the same
        /// Source.
        /// </summary>
        private void SetSuccessImage(int step)
        {
            switch (step)
            {
                case 1:
                    _step1Image.Source = new BitmapImage(new Uri(@"/IXVEVO.SupportFramework.UI;component/Glyphs/Action - OK.png", UriKind.RelativeOrAbsolute));
                    break;
                case 2:
                    _step2Image.Source = new BitmapImage(new Uri(@"/IXVEVO.SupportFramework.UI;component/Glyphs/Action - OK.png", UriKind.RelativeOrAbsolute));
                    break;
                case 3:
                    _step3Image.Source = new BitmapImage(new Uri(@"/IXVEVO.SupportFramework.UI;component/Glyphs/Action - OK.png", UriKind.RelativeOrAbsolute));
                    break;
                case 4:
                    _step4Image.Source = new BitmapImage(new Uri(@"/IXVEVO.SupportFramework.UI;component/Glyphs/Action - OK.png", UriKind.RelativeOrAbsolute));
                    break;
                case 5:
                    _step5Image.Source = new BitmapImage(new Uri(@"/IXVEVO.SupportFramework.UI;component/Glyphs/Action - OK.png", UriKind.RelativeOrAbsolute));
                    break;
            }
        }

        #endregion

    }
}
