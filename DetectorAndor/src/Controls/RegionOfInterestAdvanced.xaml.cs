/*
 * Lets the user choose hardware or software binning for a detector's region settings. Init stores
 * the detector and checks one of two radio buttons from the ROI settings. SaveSettings writes the
 * choice back, so Init must have run first to supply a detector. Both methods return early when
 * the detector is missing or not open.
 */
using ActiproSoftware.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using ATMCD64CS;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace DetectorAndor.Controls
{
    public partial class RegionOfInterestAdvanced : UserControl
    {
        #region IDE generated properties (XAML creator)

        public IApplication Application => PeldaRa.Library.Global.application;

        #endregion

        #region Member variables

        public Detector detector = null;

        #endregion

        #region Constructors / Destructor

        public RegionOfInterestAdvanced()
        {
            InitializeComponent();
        }

        #endregion

        #region Loaded events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Control initialise

        public void Init(Detector detector)
        {
            this.detector = detector;
            if ((this.detector == null) || (!this.detector.IsOpen)) return;

            if (!this.detector.Settings.ROI.UseSoftwareBinning) radioHardware.IsChecked = true;
                else radioSoftware.IsChecked = true;
        }

        public void SaveSettings()
        {
            if ((detector == null) || (!detector.IsOpen)) return;

            // Only the hardware radio is read; when it is not checked, the region uses software
            // binning.
            detector.Settings.ROI.UseSoftwareBinning = !radioHardware.IsChecked.Value;
        }

        #endregion
    }
}
