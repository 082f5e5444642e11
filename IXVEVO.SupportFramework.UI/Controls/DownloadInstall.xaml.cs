using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using IXVEVO.SupportFramework.Common.Config;
using System.Collections.Generic;

namespace IXVEVO.SupportFramework.UI.Controls
{
    /// <summary>
    /// Interaction logic for DownloadInstall.xaml
    /// </summary>
    public partial class DownloadInstall : UserControl
    {
        #region TitleProperties

        /// <summary>
        /// Registered with a change callback that does nothing, so setting the title has no side
        /// effect inside this control.
        /// </summary>
        public static readonly DependencyProperty UpdateTitleProperty =
            DependencyProperty.Register(nameof(UpdateTitle), typeof(string), typeof(DownloadInstall),
                new PropertyMetadata(OnUpdateTitleChanged));

        public string UpdateTitle
        {
            get => (string)this.GetValue(DownloadInstall.UpdateTitleProperty);
            set => this.SetValue(UpdateTitleProperty, value);
        }

        public string DownloadingTitle => Configuration.Instance.GetLocalization("UPD_Downloading");
        public string InstallingTitle => Configuration.Instance.GetLocalization("UPD_Installing");

        /// <summary>
        /// Only the value 3 is acted on, in UserControl_Loaded, where it hides the restore point
        /// row.
        /// </summary>
        public int HideStep
        {
            get => (int)GetValue(HideStepProperty);
            set => SetValue(HideStepProperty, value);
        }

        public static readonly DependencyProperty HideStepProperty =
                    DependencyProperty.Register(nameof(HideStep), typeof(int), typeof(DownloadInstall));
        #endregion

        #region UpdateListProperty

        public List<object> UpdateList
        {
            get => (List<object>)this.GetValue(UpdateListProperty);
            set => this.SetValue(UpdateListProperty, value);
        }

        public static readonly DependencyProperty UpdateListProperty =
            DependencyProperty.Register(nameof(UpdateList), typeof(List<object>), typeof(DownloadInstall));
        #endregion

        #region ExcutingStepProperty

        /// <summary>
        /// Number of the last per-update step. It stays 0 until UpdatesPanel_Loaded runs while
        /// ExcutingStep is 1. The done step is _laststep + 1.
        /// </summary>
        private int _laststep;

        /// <summary>
        /// Index into _updatePanels of the row highlighted last; -1 means no update row has been
        /// highlighted yet.
        /// </summary>
        private int _lastupdateIndex = -1;
        private Storyboard _restorepointStoryboard;
        private Storyboard _checkingSpaceStoryboard;
        private Storyboard _connectingStoryboard;
        private Storyboard _downloadingStoryboard;
        private Storyboard _installingStoryboard;
        private Storyboard _doneStoryboard;
        private Color _blueanimation;
        private Color _defaultcolor;

        private Image _step1Image;
        private Image _step2Image;
        private Image _step3Image;

        /// <summary>
        /// Filled in load order by Item_Loaded. _updateImages and _updatePanels have two slots per
        /// update: an even index is the download row and an odd index is the install row.
        /// _progressBars has one slot per update, so row i uses bar i / 2.
        /// </summary>
        private Image[] _updateImages;
        private DockPanel[] _updatePanels;
        private ProgressBar[] _progressBars;

        /// <summary>
        /// Steps 1 to 3 are connecting, checking disk space and restore point. Each update then has
        /// two steps from 4 on, even for download and odd for install, and the step after them is
        /// done. With two updates, 4 and 5 are the first update, 6 and 7 the second, and 8 is done.
        /// </summary>
        public int ExcutingStep
        {
            get => (int)GetValue(ExcutingStepProperty);
            set => SetValue(ExcutingStepProperty, value);
        }

        public static readonly DependencyProperty ExcutingStepProperty =
            DependencyProperty.Register(nameof(ExcutingStep), typeof(int), typeof(DownloadInstall),
                new PropertyMetadata(OnExcutingStepChanged));

        #endregion ExcutingStepProperty

        #region SuccessStepProperty

        /// <summary>
        /// Uses the same numbering as ExcutingStep; each value puts the OK glyph on that step's
        /// image.
        /// </summary>
        public int SuccessStep
        {
            get => (int)GetValue(SuccessStepProperty);
            set => SetValue(SuccessStepProperty, value);
        }

        public static readonly DependencyProperty SuccessStepProperty =
            DependencyProperty.Register(nameof(SuccessStep), typeof(int), typeof(DownloadInstall),
                new PropertyMetadata(OnSuccessStepChanged));

        #endregion SuccessStepProperty

        #region FailStepProperty

        public int FailStep
        {
            get => (int)GetValue(FailStepProperty);
            set => SetValue(FailStepProperty, value);
        }

        public static readonly DependencyProperty FailStepProperty =
            DependencyProperty.Register(nameof(FailStep), typeof(int), typeof(DownloadInstall),
                new PropertyMetadata(OnFailStepChanged));

        #endregion FailStepProperty

        #region ctor

        public DownloadInstall()
        {
            _totalupdates = 0;
            _updateimageIndex = 0;
            _updatepanelIndex = 0;
            _lastupdateIndex = -1;

            this.InitializeComponent();

            // FindResource throws when a key is missing, so these names must match the XAML
            // resource keys exactly as spelled.
            _restorepointStoryboard = (Storyboard)FindResource("Restore_point");
            _checkingSpaceStoryboard = (Storyboard)FindResource("gathering data");
            _connectingStoryboard = (Storyboard)FindResource("Contact server");
            _downloadingStoryboard = (Storyboard)FindResource("donwload update definition");
            _installingStoryboard = (Storyboard)FindResource("Analysis");
            _doneStoryboard = (Storyboard)FindResource("Done");
            _blueanimation = (Color)FindResource("blue animation");
            _defaultcolor = (Color)FindResource("default panel color");

            // With its own clones, this instance can Begin and Remove its storyboards without
            // touching the shared resources or another DownloadInstall.
            _restorepointStoryboard = _restorepointStoryboard.Clone();
            _checkingSpaceStoryboard = _checkingSpaceStoryboard.Clone();
            _connectingStoryboard = _connectingStoryboard.Clone();
            _downloadingStoryboard = _downloadingStoryboard.Clone();
            _installingStoryboard = _installingStoryboard.Clone();
            _doneStoryboard = _doneStoryboard.Clone();

            // ResourceDictionary.Add throws on an existing key, so each suffix must stay distinct.
            this.Resources.Add(this.Name + "_restorepointStoryboard", _restorepointStoryboard);
            this.Resources.Add(this.Name + "_checkingSpaceStoryboard", _checkingSpaceStoryboard);
            this.Resources.Add(this.Name + "_connectingStoryboard", _connectingStoryboard);
            this.Resources.Add(this.Name + "_downloadingStoryboard", _downloadingStoryboard);
            this.Resources.Add(this.Name + "_installingStoryboard", _installingStoryboard);
            this.Resources.Add(this.Name + "_doneStoryboard", _doneStoryboard);

            restorepointImage.Source = new BitmapImage(new System.Uri("/IXVEVO.SupportFramework.UI;component/Glyphs/Glyphs%20-%20Stop_dark.png", System.UriKind.RelativeOrAbsolute));
            checkImage.Source = new BitmapImage(new System.Uri("/IXVEVO.SupportFramework.UI;component/Glyphs/Glyphs%20-%20Stop_dark.png", System.UriKind.RelativeOrAbsolute));
            connectionImage.Source = new BitmapImage(new System.Uri("/IXVEVO.SupportFramework.UI;component/Glyphs/Glyphs%20-%20Stop_dark.png", System.UriKind.RelativeOrAbsolute));

            // Step 1 maps to the connection row and step 3 to the restore point row, matching the
            // storyboards that PlayAnimation starts for those steps.
            _step1Image = connectionImage;
            _step2Image = checkImage;
            _step3Image = restorepointImage;

            // Each image stays hidden until its step has passed (SetStepsOpacity) or succeeded
            // (SetSuccessImage).
            _step1Image.Opacity = 0;
            _step2Image.Opacity = 0;
            _step3Image.Opacity = 0;
        }

        #endregion ctor

        #region Methods
        private static void OnUpdateTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        private static void OnExcutingStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var step = (int)e.NewValue;
            var control = (DownloadInstall)d;

            control.SetStepsOpacity(step);
            control.PlayAnimation(step);
        }

        private static void OnSuccessStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DownloadInstall)d).SetSuccessImage((int)e.NewValue);
        }

        private static void OnFailStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// When a fixed step starts, the images of the earlier fixed steps become visible. Step 1
        /// and steps above 3 change nothing here.
        /// </summary>
        private void SetStepsOpacity(int step)
        {
            if (step ==2)
            {
                _step1Image.Opacity = 1;
                return;
            }

            if (step == 3)
            {
                _step1Image.Opacity = 1;
                _step2Image.Opacity = 1;
            }
        }

        /// <summary>
        /// If more updates are added in not the right order, the whole
        /// panel gets messed up bad
        /// </summary>
        private void PlayAnimation(int step)
        {
            // Each branch begins one storyboard and removes the rest, so only one step animation
            // holds its targets at a time. Steps 1 to 3 are tested before the done check, so with
            // no updates (_laststep 3) step 4 is done.
            if (step > 0)
            {
                if (step == 1)
                {
                    _restorepointStoryboard.Remove();
                    _checkingSpaceStoryboard.Remove();
                    _connectingStoryboard.Begin();
                    _installingStoryboard.Remove();
                    _downloadingStoryboard.Remove();
                    _doneStoryboard.Remove();
                }
                else if (step == 2)
                {
                    _restorepointStoryboard.Remove();
                    _checkingSpaceStoryboard.Begin();
                    _connectingStoryboard.Remove();
                    _installingStoryboard.Remove();
                    _downloadingStoryboard.Remove();
                    _doneStoryboard.Remove();
                }
                else if (step == 3)
                {
                    _restorepointStoryboard.Begin();
                    _checkingSpaceStoryboard.Remove();
                    _connectingStoryboard.Remove();
                    _installingStoryboard.Remove();
                    _downloadingStoryboard.Remove();
                    _doneStoryboard.Remove();
                }
                else if (step == _laststep + 1)
                {
                    // Still -1 when no update step ran, as with an empty list.
                    if (_lastupdateIndex >= 0)
                    {
                        _updatePanels[_lastupdateIndex].Background = new SolidColorBrush(_defaultcolor);
                        _updatePanels[_lastupdateIndex].Visibility = Visibility.Collapsed;
                        _progressBars[(_lastupdateIndex -1) / 2].Visibility = Visibility.Collapsed;

                        _updateImages[_lastupdateIndex].Opacity = 1;

                        if (step > 3)
                        {
                            for (int i = 0; i < _laststep-3; i++)
                            {
                                _updateImages[i].Opacity = 1;
                            }
                        }
                    }

                    _doneStoryboard.Begin();
                    _restorepointStoryboard.Remove();
                    _checkingSpaceStoryboard.Remove();
                    _connectingStoryboard.Remove();
                    _installingStoryboard.Remove();
                    _downloadingStoryboard.Remove();
                }
                else
                {
                    // Row for this step: step 4 is row 0 and step 7 is row 3. This relies on
                    // UpdatesPanel_Loaded having sized the arrays for the current list.
                    var localindex = step - 4;

                    if (_updatePanels != null)
                    {
                        if (_lastupdateIndex >= 0)
                        {
                            _updatePanels[_lastupdateIndex].Background = new SolidColorBrush(_defaultcolor);
                            // Only an odd row ends an update, so leaving it collapses that
                            // update's install row and its bar. A download row stays shown,
                            // because its install row follows it.
                            if (_lastupdateIndex %2 != 0)
                            {
                                _updatePanels[_lastupdateIndex].Visibility = Visibility.Collapsed;
                                _progressBars[(_lastupdateIndex - 1) / 2].Visibility = Visibility.Collapsed;
                            }
                        }
                        _updatePanels[localindex].Background = new SolidColorBrush(_blueanimation);
                        _lastupdateIndex = localindex;
                    }

                    // An even step starts a download, so the update's install row and progress bar
                    // are shown ahead of its install step.
                    if (step % 2 == 0)
                    {
                        _updatePanels[localindex+1].Visibility = Visibility.Visible;
                        _progressBars[localindex / 2].Visibility = Visibility.Visible;

                        _doneStoryboard.Remove();
                        _restorepointStoryboard.Remove();
                        _checkingSpaceStoryboard.Remove();
                        _connectingStoryboard.Remove();
                        _installingStoryboard.Remove();
                        _downloadingStoryboard.Begin();
                    }
                    else
                    {
                        _doneStoryboard.Remove();
                        _restorepointStoryboard.Remove();
                        _checkingSpaceStoryboard.Remove();
                        _connectingStoryboard.Remove();
                        _installingStoryboard.Begin();
                        _downloadingStoryboard.Remove();
                    }

                    // Shows the image of the row before this one; for example, step 6 shows image
                    // 1.
                    if (step > 4)
                        _updateImages[step - 5].Opacity = 1;
                }
            }
        }

        /// <summary>
        /// Steps 1 to 3 use the fixed images, and later steps use _updateImages[step - 4]. Those
        /// later steps need _laststep from UpdatesPanel_Loaded; while it is 0, both update branches
        /// are skipped.
        /// </summary>
        private void SetSuccessImage(int step)
        {

            if (step > 0)
            {
                if (step == 1)
                {
                    _step1Image.Source = new BitmapImage(new System.Uri("/IXVEVO.SupportFramework.UI;component/Glyphs/Action - OK.png", System.UriKind.RelativeOrAbsolute));
                    _step1Image.Opacity = 1;
                    return;
                }

                if (step == 2)
                {
                    _step2Image.Source = new BitmapImage(new System.Uri("/IXVEVO.SupportFramework.UI;component/Glyphs/Action - OK.png", System.UriKind.RelativeOrAbsolute));
                    _step2Image.Opacity = 1;
                    return;
                }

                if (step == 3)
                {
                    _step3Image.Source = new BitmapImage(new System.Uri("/IXVEVO.SupportFramework.UI;component/Glyphs/Action - OK.png", System.UriKind.RelativeOrAbsolute));
                    _step3Image.Opacity = 1;
                    return;
                }

                if (step < _laststep)
                {
                    var position = step - 4;

                    if (_updateImages != null)
                    {
                        _updateImages[position].Source = new BitmapImage(new System.Uri("/IXVEVO.SupportFramework.UI;component/Glyphs/Action - OK.png", System.UriKind.RelativeOrAbsolute));
                        _updateImages[position].Opacity = 1;
                    }
                }
                else if (step == _laststep)
                {
                    // Same slot as step - 4 above, and the last entry of _updateImages (3 with two
                    // updates).
                    _updateImages[_laststep - 4].Source = new BitmapImage(new System.Uri("/IXVEVO.SupportFramework.UI;component/Glyphs/Action - OK.png", System.UriKind.RelativeOrAbsolute));
                    _updateImages[_laststep - 4].Opacity = 1;
                }
            }
        }
        #endregion Methods

        #region TranslatedUpdateComponents
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtRestorePoint.Text = Configuration.Instance.GetLocalization("UPD_CreateRestorePoint");
            txtCheckDisk.Text = Configuration.Instance.GetLocalization("UPD_Checking_Disk_Space");
            txtConnecting.Text = Configuration.Instance.GetLocalization("UPD_Connect_to_HP_servers");

            // Hidden alone keeps the row's layout space; the zero height removes that space as
            // well.
            if (HideStep == 3)
            {
                restore_panel.Visibility = Visibility.Hidden;
                restore_panel.Height = 0;
            }
        }
        #endregion TranslatedUpdateComponents

        private int _totalupdates = 0;
        private int imageIndex;
        private int panelIndex;
        private int _updateimageIndex = 0;
        private int _updatepanelIndex = 0;
        private int _progressBarIndex;

        /// <summary>
        /// Arrays are sized only while ExcutingStep is 1, with two slots per update. With three
        /// updates, _totalupdates is 6, _laststep is 9, and done is step 10.
        /// </summary>
        private void UpdatesPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (ExcutingStep == 1)
            {
                _totalupdates = UpdatePanelItems.Items.Count * 2;
                _laststep = _totalupdates + 3;

                _updateImages = new Image[_totalupdates];
                _updatePanels = new DockPanel[_totalupdates];
                _progressBars = new ProgressBar[UpdatePanelItems.Items.Count];
                _updatepanelIndex = 0;
                _updateimageIndex = 0;
                _progressBarIndex = 0;
            }
        }

        /// <summary>
        /// Runs for each image, panel and progress bar of the update items. While ExcutingStep is
        /// 1, it records them in load order. At any other step, it moves the stored state onto the
        /// newly loaded elements.
        /// </summary>
        private void Item_Loaded(object sender, RoutedEventArgs e)
        {
            if (ExcutingStep == 1)
            {
                if (sender is Image image)
                {
                    image.Source = new BitmapImage(new System.Uri("/IXVEVO.SupportFramework.UI;component/Glyphs/Glyphs%20-%20Stop_dark.png", System.UriKind.RelativeOrAbsolute));

                    // The index grows even when the array is full, so elements past its length are
                    // skipped rather than stored.
                    if (_updateImages.Length > _updateimageIndex)
                    {
                        _updateImages[_updateimageIndex] = image;
                    }

                    _updateimageIndex++;
                }

                if (sender is DockPanel panel)
                {
                    if (_updatePanels.Length > _updatepanelIndex)
                    {
                        _updatePanels[_updatepanelIndex] = panel;
                    }

                    _updatepanelIndex++;

                    // The first update's install row (slot 1) is shown as soon as it loads, and so
                    // is its bar (slot 0) below.
                    if (_updatePanels.Length > 1 && _updatePanels[1] != null)
                    {
                        _updatePanels[1].Visibility = Visibility.Visible;
                    }
                }

                if(sender is ProgressBar progressBar)
                {
                    if(_progressBars.Length > _progressBarIndex)
                    {
                        _progressBars[_progressBarIndex] = progressBar;
                    }

                    _progressBarIndex++;
                    
                    if(_progressBars[0] != null)
                    {
                        _progressBars[0].Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                // New Image instances replace the old ones in _updateImages and take over their
                // glyph and opacity. imageIndex and panelIndex start at 0 and only grow.
                var image = sender as Image;

                if (_updateImages != null && image != null && imageIndex < _updateImages.Count())
                {
                    image.Source = _updateImages[imageIndex].Source;
                    image.Opacity = _updateImages[imageIndex].Opacity;
                    _updateImages[imageIndex] = image;

                    imageIndex++;
                }

                if (sender is DockPanel panel)
                {
                    // Only the row of the current step, ExcutingStep - 4, gets the highlight
                    // again.
                    if (_updatePanels != null && panelIndex == ExcutingStep - 4 && (panelIndex < _updatePanels.Count()))
                    {
                        _updatePanels[panelIndex].Background = new SolidColorBrush(_blueanimation);
                    }

                    panelIndex++;
                }
            }
        }
    }
}
