/*
 * Carries the shutter mode choice between the detector's stored timing settings and the mode combo
 * box. Init remembers the detector, loads the stored index into the box and hides the opening and
 * closing delay panels. SaveSettings writes the box's current index back. Both steps stop early
 * unless the detector is present and open.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaction logic for shutter.xaml
    /// </summary>
    public partial class Shutter : UserControl
    {
        #region Globals

        public IApplication Application => PeldaRa.Library.Global.application;

        public Detector detector = null;

        #endregion

        #region Default Constructor

        public Shutter()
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

            // The stored value is a position in the combo box items, so it stays valid only while
            // the box keeps the same item order.
            ctrlMode.SelectedIndex = this.detector.Settings.Timing.SelectedShutterControlIndex;

            stackOpeningDelay.Visibility = Visibility.Collapsed;
            stackClosingDelay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Saves various settings that are not handled via PropertyManager.
        /// </summary>
        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;

            detector.Settings.Timing.SelectedShutterControlIndex = ctrlMode.SelectedIndex;
        }
        #endregion
    }
}
