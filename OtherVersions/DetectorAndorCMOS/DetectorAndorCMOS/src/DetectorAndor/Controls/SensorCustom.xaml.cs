/*
 * Holds the detector for the custom sensor panel. Init stores it, and SaveSettings and the button
 * handler leave all state as it is.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaction logic for SensorCustom.xaml
    /// </summary>
    public partial class SensorCustom : UserControl
    {
        public IApplication Application
        {
            get
            {
                return PeldaRa.Library.Global.application;
            }
        }

        /// <summary>
        /// Stored by Init whatever its value. SaveSettings reads it only to test for null and
        /// IsOpen.
        /// </summary>
        public DetectorAndorCMOS.Detector detector = null;

        public SensorCustom()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The open check ends the method either way, so storing the detector is the only lasting
        /// effect.
        /// </summary>
        public void Init(DetectorAndorCMOS.Detector detector)
        {
            this.detector = detector;

            if (this.detector == null || (!this.detector.IsOpen))
                return;
        }

        public void SaveSettings()
        {
            if (detector == null || (!detector.IsOpen))
                return;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
