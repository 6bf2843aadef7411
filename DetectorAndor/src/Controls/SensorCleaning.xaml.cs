/*
 * Sensor-cleaning sub-control that follows the same Init and SaveSettings pattern as the other
 * detector panels. Init stores the detector reference whether or not it is open. SaveSettings
 * checks for an open detector but writes no settings. The button and load handlers contain no
 * code, so the detector reference is the only state this control holds.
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
    public partial class SensorCleaning : UserControl
    {
        #region IDE generated properties (XAML creator)

        public IApplication Application => PeldaRa.Library.Global.application;

        #endregion

        #region Member variables

        public Detector detector = null;

        #endregion

        #region Constructors / Destructor

        public SensorCleaning()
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
        }

        public void SaveSettings()
        {
            if ((detector == null) || (!detector.IsOpen)) return;
        }

        #endregion

        #region General events

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
