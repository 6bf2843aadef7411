/*
 * A WPF panel for choosing the detector's trigger mode. Init must run first: it stores the
 * detector, fills the source combo box from the detector's trigger-mode enumerations and selects
 * the index kept in the timing settings. SaveSettings later copies the combo's current index back
 * into those settings. Both return early when the detector is null or not open.
 */
using System.Windows;
using System.Windows.Controls;
using DetectorAndorCMOS;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace DetectorAndor.Controls
{
    public partial class Trigger : UserControl
    {
        #region Properties
        public IApplication Application
        {
            get { return PeldaRa.Library.Global.application; }
        }
        #endregion

        #region Fields
        public Detector detector = null;
        #endregion
        #region Constructors
        public Trigger()
        {
            InitializeComponent();
        }
        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region Public Methods
        public void Init(Detector detector)
        {
            this.detector = detector;
            // The field is assigned before this check, so a closed detector is still kept while
            // the combo stays unfilled.
            if (detector == null || !detector.IsOpen)
                return;


            ctrlSource.Items.Clear();
            foreach (EnumerationObject enumeration in detector.Properties.TriggerModes.Enumerations)
            {
                // Items are added in enumeration order, so the saved index maps to the same
                // enumeration.
                ctrlSource.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = enumeration.Name,  VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Tag = enumeration });
            }

            ctrlSource.SelectedIndex = this.detector.Settings.Timing.SelectedTriggerModeIndex;


            groupResponse.Visibility = Visibility.Collapsed;
            stackDetermination.Visibility = Visibility.Collapsed;
            groupOutputSignal.Visibility = Visibility.Collapsed;
            
        }

        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;
            this.detector.Settings.Timing.SelectedTriggerModeIndex = ctrlSource.SelectedIndex;

        }

        #endregion
        private void ctrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == ctrlResponse)
            {
                // Index 0 hides the determination panel, and any later choice shows it.
                if (ctrlResponse.SelectedIndex > 0)
                    stackDetermination.Visibility = Visibility.Visible;
                else
                    stackDetermination.Visibility = Visibility.Collapsed;
            }
        }

    }
}
