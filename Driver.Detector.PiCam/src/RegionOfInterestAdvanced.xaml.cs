/*
 * Lets the user choose hardware or software binning for the region of interest. Init copies
 * Settings.RegionOfInterest.UseHardwareBinning into two radio buttons. SaveSettings writes the
 * hardware radio's state back, raises the ROI setup flag and pushes the Settings to the detector.
 * Both methods do nothing when the detector is missing or not open.
 */
using System.Windows;
using System.Windows.Controls;


using static DetectorPiCam.PiCam;

using DetectorPiCam.Classes;

using PeldaRa.Library.PlugInSystem;

using PeldaRa.Hardware.Detector;

using PeldaRa.Library;

namespace DetectorPiCam.Controls
{
    /// <summary>
    /// Interaction logic for regionofinterestadvanced.xaml
    /// </summary>
    public partial class RegionOfInterestAdvanced : UserControl
    {
        #region Constructor/Destructor
        public RegionOfInterestAdvanced()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns our application reference
        /// </summary>
        public IApplication Application
        {
            get
            {
                return Global.application;
            }
        }
        #endregion

        #region Member Variables
        public global::DetectorPiCam.Detector detector = null;
        public global::DetectorPiCam.Controls.Settings parent = null;
        #endregion

        #region Methods
        /// <summary>
        /// The fields are stored before the open check, so a later SaveSettings can test them even
        /// when the radios were never set.
        /// </summary>
        public void Init(global::DetectorPiCam.Detector detector, global::DetectorPiCam.Controls.Settings parentControl)
        {
            this.parent = parentControl;
            this.detector = detector;

            if ((this.detector == null) || (!this.detector.IsOpen))
                return;

            // True checks the hardware radio and false checks the software radio. The stored value
            // therefore always decides which of the two is selected.
            if (this.detector.Settings.RegionOfInterest.UseHardwareBinning)
                this.radioHardware.IsChecked = true;
            else
                this.radioSoftware.IsChecked = true;
        }

        public void SaveSettings()
        {
            if ((this.detector == null) || (!this.detector.IsOpen))
                return;

            // Only the hardware radio is read, so selecting software binning stores false.
            this.detector.Settings.RegionOfInterest.UseHardwareBinning = (bool)this.radioHardware.IsChecked;
            // The ROI setup flag is raised before the updated Settings are pushed to the detector.
            this.detector.setupRegionOfInterest = true;
            this.detector.SetupDetectorParameters(this.detector.Settings);
        }
        #endregion
    }
}
