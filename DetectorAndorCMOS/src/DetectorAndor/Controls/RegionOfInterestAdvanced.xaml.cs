/*
 * Lets the user choose hardware or software binning. Init checks the radio that matches
 * Settings.ROI.UseSoftwareBinning, and SaveSettings writes the choice back; both act only for an
 * open detector.
 */
using ActiproSoftware.Windows.Controls;
using DetectorAndor.Windows;
using System.Windows;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General.Editors;
using System.Windows.Controls;
using DetectorAndorCMOS;
using PeldaRa.Hardware.Detector;

namespace DetectorAndor.Controls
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
                return PeldaRa.Library.Global.application;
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

            if (this.detector == null || (!this.detector.IsOpen))
                return;

            // False selects hardware and true selects software, so one of the two radios is
            // checked after Init on an open detector.
            if (!this.detector.Settings.ROI.UseSoftwareBinning)
                radioHardware.IsChecked = true;
            else
                radioSoftware.IsChecked = true;
        }

        public void SaveSettings()
        {
            if (detector == null || (!detector.IsOpen))
                return;

            // Software binning is stored as the negation of the hardware radio, so software is
            // used whenever hardware is not checked. IsChecked must hold a value here, since
            // reading Value of a null bool? throws.
            detector.Settings.ROI.UseSoftwareBinning = !radioHardware.IsChecked.Value;
        }
    }
}
