/*
 * Edits the sensor's active area and its four inactive margins. Init copies the six values from
 * the detector's sensor settings into the editor controls. SaveSettings writes the margins back
 * and derives the active width and height from the chip size, not from the two active-area
 * editors. The reset button changes only the editors, so nothing reaches the detector until
 * SaveSettings runs while the detector is open.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls;
using PeldaRa.Controls.General;
using GalneTec.Ninox.Controls.Sensor;

namespace GalneTec.Ninox.Controls.Sensor
{
    /// <summary>
    /// Interaction logic for SensorCustom.xaml
    /// </summary>
    public partial class SensorCustom : UserControl
    {
        public IApplication Application
        {
            get { return Global.application; }
        }

        public Detector detector = null;
        public Settings parent = null;

        //**************************************************************************************

        public SensorCustom()
        {
            InitializeComponent();
        }

        //**************************************************************************************

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        //**************************************************************************************

        public void Init(Detector detector, Settings parentControl)
        {
            parent = parentControl;
            this.detector = detector;

            // Init has no null guard, so it expects a valid detector.
            ctrlActiveAreaWidth.Value = this.detector.Settings.Sensor.ActiveAreaWidth;
            ctrlActiveAreaHeight.Value = this.detector.Settings.Sensor.ActiveAreaHeight;
            ctrlInactiveAreaTopMargin.Value = this.detector.Settings.Sensor.InactiveAreaTopMargin;
            ctrlInactiveAreaBottomMargin.Value = this.detector.Settings.Sensor.InactiveAreaBottomMargin;
            ctrlInactiveAreaLeftMargin.Value = this.detector.Settings.Sensor.InactiveAreaLeftMargin;
            ctrlInactiveAreaRightMargin.Value = this.detector.Settings.Sensor.InactiveAreaRightMargin;
        }

        //**************************************************************************************

        public void Update()
        {

        }

        //**************************************************************************************

        public void SaveSettings()
        {
            // Make sure the detector is open.
            if (detector == null) return;
            // When the detector is closed, the editor values are not written to any settings.
            if (!detector.IsOpen) return;

            // Need to get the Active & Inactive Parameters
            detector.Settings.Sensor.InactiveAreaTopMargin = ctrlInactiveAreaTopMargin.Value;
            detector.Settings.Sensor.InactiveAreaBottomMargin = ctrlInactiveAreaBottomMargin.Value;
            detector.Settings.Sensor.InactiveAreaLeftMargin = ctrlInactiveAreaLeftMargin.Value;
            detector.Settings.Sensor.InactiveAreaRightMargin = ctrlInactiveAreaRightMargin.Value;
            // The margins must be stored first, because these lines read them back from the
            // settings. For example, a chip width of 2048 with a left margin of 10 and a right
            // margin of 6 gives 2048 - 10 - 6 = 2032; the active-area editors play no part.
            detector.Settings.Sensor.ActiveAreaWidth =
                (int)(detector.Properties.ChipSize.Width - detector.Settings.Sensor.InactiveAreaLeftMargin - detector.Settings.Sensor.InactiveAreaRightMargin);
            detector.Settings.Sensor.ActiveAreaHeight =
                (int)(detector.Properties.ChipSize.Height - detector.Settings.Sensor.InactiveAreaTopMargin - detector.Settings.Sensor.InactiveAreaBottomMargin);
           
        }

        //**************************************************************************************

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Restores the full-chip geometry in the editors only: the active area equals the chip
            // size and every margin is zero. The detector settings change only when SaveSettings
            // runs, and detector must already be set by Init.
            ctrlActiveAreaWidth.Value = (int)detector.Properties.ChipSize.Width;
            ctrlActiveAreaHeight.Value = (int)detector.Properties.ChipSize.Height;
            ctrlInactiveAreaTopMargin.Value = 0;
            ctrlInactiveAreaBottomMargin.Value = 0;
            ctrlInactiveAreaLeftMargin.Value = 0;
            ctrlInactiveAreaRightMargin.Value = 0;
        }
    }
}
