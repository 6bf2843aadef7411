/*
 * A small panel that chooses between hardware and software binning for the region of interest.
 * Init checks one of two radio buttons from the UseSoftwareBinning setting and SaveSettings maps
 * the choice back. SaveSettings is called by the parent RegionOfInterest panel when this control's
 * popup closes.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Controls.General;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls.Acquisition;

namespace DetectorGarrilia.Controls
{
    /// <summary>
    /// Interaction logic for RegionOfInterestAdvanced.xaml
    /// </summary>
    public partial class RegionOfInterestAdvanced : UserControl
    {
        public IApplication Application
        {
            get
            {
                return Global.application;
            }
        }

        public Detector detector = null;

        public RegionOfInterestAdvanced()
        {
            InitializeComponent();
        }       
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Init(Detector detector)
        {
            this.detector = detector;
            if (this.detector == null || this.detector.IsOpen == false)
                return;

            if (!this.detector.Settings.ROI.UseSoftwareBinning)
                radioHardware.IsChecked = true;
            else
                radioSoftware.IsChecked = true;
        }

        public void SaveSettings()
        {
            if (detector == null || detector.IsOpen == false)
                return;

            // Software binning is stored as the negation of the hardware radio, so an unchecked
            // hardware radio means software binning.
            detector.Settings.ROI.UseSoftwareBinning = !radioHardware.IsChecked.Value;
        }
    }
}
