/*
 * Hosts the custom-sensor editing panel for a PiCam detector. Init stores the detector and parent
 * Settings control, passes this panel to each child editor, and shows or hides each group box
 * depending on whether one key parameter exists on the camera handle. Update and the reset button
 * then call every child editor in the same fixed order. SaveSettings marks the sensor setup as
 * changed and asks the detector to apply its stored settings. Init must run before Update,
 * IsEditable or SaveSettings, since they all read the detector field it sets.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace DetectorPiCam.Controls
{
    /// <summary>
    /// Interaction logic for SensorCustom.xaml
    /// </summary>
    public partial class SensorCustom : UserControl
    {
        /// <summary>
        /// Returns the shared application object held in Global rather than a per-control instance.
        /// </summary>
        public IApplication Application { get { return Global.application; } }
        // Information
        public Detector detector = null;        // Detector             
        public Settings parent = null;          // Parent Settings control (for parent window)
        public SensorCustom()
        {
            InitializeComponent();
        }
        /// <summary>
        /// User Control Loaded
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// True when the detector's available-parameter list holds any one of masked height, active
        /// width, active left margin or vertical shift rate. These are the same four parameters
        /// Init uses to decide group visibility. Needs Init to have set detector.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return (detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_MaskedHeight) ||
                    detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_ActiveWidth) ||
                    detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_ActiveLeftMargin)) || 
                    detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_VerticalShiftRate);
            }
        }
        /// <summary>
        /// Initialise Controls
        /// </summary>
        public void Init(Detector detector, Settings parentControl)
        {
            this.parent = parentControl;
            this.detector = detector;
            //
            // Sensor properties
            //
            ctrlMaskedAreaHeight.Init(this);
            ctrlMaskedAreaTopMargin.Init(this);
            ctrlMaskedAreaBottomMargin.Init(this);

            // Each group is shown only if its key parameter exists. The group's child editors are
            // initialised first either way, so they are set up even when the group ends up hidden.
            if(!PiCam.DoesParameterExist(parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_MaskedHeight))
                groupMaskedArea.Visibility = Visibility.Collapsed;
            else groupMaskedArea.Visibility = Visibility.Visible;

            ctrlActiveAreaWidth.Init(this);
            ctrlActiveAreaHeight.Init(this);

            if (!PiCam.DoesParameterExist(parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_ActiveWidth))
                groupActiveArea.Visibility = Visibility.Collapsed;
            else groupActiveArea.Visibility = Visibility.Visible;

            ctrlInactiveAreaTopMargin.Init(this);
            ctrlInactiveAreaBottomMargin.Init(this);
            ctrlInactiveAreaLeftMargin.Init(this);
            ctrlInactiveAreaRightMargin.Init(this);

            if (!PiCam.DoesParameterExist(parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_ActiveLeftMargin))
                groupInactiveArea.Visibility = Visibility.Collapsed;
            else groupInactiveArea.Visibility = Visibility.Visible;

            ctrlCustomTimingVerticalShiftTime.Init(this);

            if (!PiCam.DoesParameterExist(parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_VerticalShiftRate))
                groupCustomTiming.Visibility = Visibility.Collapsed;
            else groupCustomTiming.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Set each controls IsEnabled property according to the availability of the parameters
        /// </summary>
        public void Update()
        {
            // Delegates to each child editor's Update; the panel itself keeps no per-parameter
            // state.
            ctrlMaskedAreaHeight.Update();
            ctrlMaskedAreaTopMargin.Update();
            ctrlMaskedAreaBottomMargin.Update();
            ctrlActiveAreaWidth.Update();
            ctrlActiveAreaHeight.Update();
            ctrlInactiveAreaTopMargin.Update();
            ctrlInactiveAreaBottomMargin.Update();
            ctrlInactiveAreaLeftMargin.Update();
            ctrlInactiveAreaRightMargin.Update();
            
            ctrlCustomTimingVerticalShiftTime.Update();
        }
       /// <summary>
       /// Does nothing when no detector is set or it is closed. Otherwise it raises the
       /// custom-sensor flag before calling SetupDetectorParameters with the detector's current
       /// Settings, so the flag is already set when that call runs.
       /// </summary>
       public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen) return;

            // Tell the detector that the parameter editor window has opened and that the controls should be written to 
            // the detector and the file ie Global.controlSettings
            detector.setupSensorCustom = true;               // we have changed the settings
            detector.SetupDetectorParameters(detector.Settings);      // setup the detector
        }
        /// <summary>
        /// Resets every child editor to its default, covering the same ten controls that Init and
        /// Update handle.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ctrlMaskedAreaHeight.SetDefault();
            ctrlMaskedAreaTopMargin.SetDefault();
            ctrlMaskedAreaBottomMargin.SetDefault();
            ctrlActiveAreaWidth.SetDefault();
            ctrlActiveAreaHeight.SetDefault();
            ctrlInactiveAreaTopMargin.SetDefault();
            ctrlInactiveAreaBottomMargin.SetDefault();
            ctrlInactiveAreaLeftMargin.SetDefault();
            ctrlInactiveAreaRightMargin.SetDefault();
            ctrlCustomTimingVerticalShiftTime.SetDefault();
        }
    }
}
