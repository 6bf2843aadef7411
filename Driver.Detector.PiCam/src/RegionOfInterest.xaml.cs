/*
 * Lets the user pick how much of the sensor is read out. There are four choices (full sensor, full
 * sensor binned, rows binned and custom) plus an advanced popup. Init hands this panel to the four
 * choices, and gives the advanced control the detector and the parent Settings. Update hides two
 * choices in Kinetics readout mode. Selecting a choice clears the other three, sets the ADC speed
 * through the parent, and switches the acquisition view to an image or a graph. Closing the
 * advanced popup saves its settings.
 */
using ActiproSoftware.Windows.Controls;
using DetectorPiCam.Controls.ROI;
using PeldaRa.Controls;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.General;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using System.Windows;
using System.Windows.Controls;
using ROI = DetectorPiCam.Controls.ROI;

namespace DetectorPiCam.Controls
{
    /// <summary>
    /// Interaction logic for RegionOfInterest.xaml
    /// </summary>
    public partial class RegionOfInterest : UserControl
    {
        public IApplication Application => Global.application;
        
        public Detector detector = null;
        public Settings parent = null;
        
        private int yMax = 0;
        private int xMin, yMin, xMax;
        public RegionOfInterest()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Init(Detector detector, Settings parentControl)
        {
            parent = parentControl;
            this.detector = detector;

            if (this.detector == null || !this.detector.IsOpen)
                return;

            ctrlFullSensor.Init(this);
            ctrlFullSensorBinned.Init(this);
            ctrlRowsBinned.Init(this);
            ctrlCustom.Init(this);
            // The advanced control gets the detector and parent directly rather than this panel.
            ctrlAdvanced.Init(this.detector, this.parent);
            Update();
        }

        /// <summary>
        /// A negative ModeIndex means no readout mode is chosen, so all choices stay visible. When
        /// the mode is Kinetics, the binned full-sensor and custom choices are hidden.
        /// </summary>
        public void Update()
        {
            // There is no null check on detector here, so Update may run only after Init stored a
            // detector; ReadoutControl.Update calls it inside its catch.
            bool isIsolatedCrops = false;
            if (detector.Settings.Readout.ModeIndex >= 0)
            {
                // The mode is looked up by ModeIndex in the detector's Modes list and its Value is
                // compared, as an int, with the Kinetics enum value.
                isIsolatedCrops = detector.Properties.Readout.Modes[detector.Settings.Readout.ModeIndex].Value ==
                                  (int)PiCam.PicamReadoutControlMode.PicamReadoutControlMode_Kinetics;
            }

            // Collapsed also removes the two hidden choices from the layout, so the remaining ones
            // close up.
            ctrlFullSensorBinned.Visibility = isIsolatedCrops ? Visibility.Collapsed : Visibility.Visible;
            ctrlCustom.Visibility = isIsolatedCrops ? Visibility.Collapsed : Visibility.Visible;

            // All four choices are refreshed, including any that were just hidden.
            ctrlFullSensor.Update();
            ctrlFullSensorBinned.Update();
            ctrlRowsBinned.Update();
            ctrlCustom.Update();
        }

        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;

            detector.setupRegionOfInterest = true;
            detector.SetupDetectorParameters(detector.Settings);
        }

        private void ctrlRadio_OnSelected(object sender, RoutedEventArgs e)
        {
            AcquisitionControl acquisitionControl = null;
            // This is a direct cast, so a window of another type would throw, while a null result
            // falls through to the check below.
            var acqWindow =
                (AcquisitionWindow)Application.Acquisition.OpenAcquisitionWindow(true, true);
            // The display mode is changed only when the window's selected detector is this one;
            // the speed changes below happen either way.
            if (acqWindow != null && acqWindow.AcquisitionControl != null
                && acqWindow.AcquisitionControl.SelectedDetector == this.detector)
                acquisitionControl = acqWindow.AcquisitionControl;

            if (sender == ctrlFullSensor)
            {
                // The four choices are kept mutually exclusive here, by clearing the other three
                // each time one is selected.
                ctrlFullSensorBinned.IsSelected = false;
                ctrlRowsBinned.IsSelected = false;
                ctrlCustom.IsSelected = false;
                // Both full-sensor choices pick the highest ADC speed and the XY image view.
                parent.ctrlADC.ctrlSpeed.SelectHighestSpeed();
                if (acquisitionControl != null)
                {
                    acquisitionControl.DisplayMode = DisplayMode.ImageXY;
                }
            }
            else if (sender == ctrlFullSensorBinned)
            {
                ctrlFullSensor.IsSelected = false;
                ctrlRowsBinned.IsSelected = false;
                ctrlCustom.IsSelected = false;
                parent.ctrlADC.ctrlSpeed.SelectHighestSpeed();
                if (acquisitionControl != null)
                {
                    acquisitionControl.DisplayMode = DisplayMode.ImageXY;
                }
            }
            else if (sender == ctrlRowsBinned)
            {
                ctrlFullSensor.IsSelected = false;
                ctrlFullSensorBinned.IsSelected = false;
                ctrlCustom.IsSelected = false;
                // Both rows binned and custom pick the lowest ADC speed and the graph view.
                parent.ctrlADC.ctrlSpeed.SelectLowestSpeed();
                if (acquisitionControl != null)
                {
                    acquisitionControl.DisplayMode = DisplayMode.Graph;
                }
            }
            else if (sender == ctrlCustom)
            {
                ctrlFullSensor.IsSelected = false;
                ctrlFullSensorBinned.IsSelected = false;
                ctrlRowsBinned.IsSelected = false;
                parent.ctrlADC.ctrlSpeed.SelectLowestSpeed();
                if (acquisitionControl != null)
                {
                    acquisitionControl.DisplayMode = DisplayMode.Graph;
                }
            }
        }

        private void ctrlAdvanced_PopupClosed(object sender, RoutedEventArgs e)
        {
            // Advanced changes are committed when the popup closes, without waiting for this
            // panel's SaveSettings.
            ctrlAdvanced.SaveSettings();
        }
    }
}
