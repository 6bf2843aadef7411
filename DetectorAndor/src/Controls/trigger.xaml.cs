/*
 * Lists the detector's timing modes as trigger sources and keeps the chosen position in the
 * detector's timing settings. Init rebuilds the source combo box in Timing_Modes order, restores
 * the stored index and hides the response, determination and output-signal panels. SaveSettings
 * writes the selected index back. Both stop early unless the detector is present and open.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaction logic for trigger.xaml
    /// </summary>
    public partial class Trigger : UserControl
    {
        #region Globals

        public IApplication Application => PeldaRa.Library.Global.application;

        public Detector detector = null;

        #endregion

        #region Default Constructor

        public Trigger()
        {
            InitializeComponent();
        }

        #endregion

        #region Control Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region Public Functions

        public void Init(Detector detector)
        {
            this.detector = detector;
            if (this.detector == null || !this.detector.IsOpen)
                return;

            // Clearing first keeps a repeated Init from adding each mode twice.
            ctrlSource.Items.Clear();
            foreach (EnumerationObject mode in detector.Properties.Timing_Modes)
            {
                ComboBoxItem item = new ComboBoxItem()
                {
                    Content = mode.Name,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                    Tag = mode
                };
                ctrlSource.Items.Add(item);
            }
            // Since the items follow Timing_Modes order, the stored index picks the same mode it
            // named when saved, as long as the detector reports its modes in the same order.
            ctrlSource.SelectedIndex = this.detector.Settings.Timing.SelectedModeIndex;

            groupResponse.Visibility = Visibility.Collapsed;
            stackDetermination.Visibility = Visibility.Collapsed;
            groupOutputSignal.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Saves various settings that are not handled via PropertyManager.
        /// </summary>
        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;

            detector.Settings.Timing.SelectedModeIndex = ctrlSource.SelectedIndex;
        }
        #endregion

        #region Control Events

        private void ctrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the response box is handled here. Index 0 or no selection (-1) hides the
            // determination panel, while index 1 or higher shows it.
            if (sender == ctrlResponse)
            {
                if (ctrlResponse.SelectedIndex > 0)
                    stackDetermination.Visibility = System.Windows.Visibility.Visible;
                else
                    stackDetermination.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        #endregion
    }
}
