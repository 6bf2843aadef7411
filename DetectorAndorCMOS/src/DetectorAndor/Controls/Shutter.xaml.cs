/*
 * Fills the shutter mode list from the detector's FeatureShutterMode enumerations and keeps the
 * selection in Settings.Timing.SelectedShutterControlIndex. Items are added in enumeration order,
 * and each keeps its EnumerationObject in Tag, so the saved index points back to the same mode.
 * Init must get an open detector; otherwise it returns before touching the list.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.Detector;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaction logic for Shutter.xaml
    /// </summary>
    public partial class Shutter : UserControl
    {
        #region Properties

        public IApplication Application
        {
            get
            {
                return Global.application;
            }
        }

        public DetectorAndorCMOS.Detector detector = null;
        #endregion

        #region Constructor

        public Shutter()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        { }
        #endregion

        public void Init(DetectorAndorCMOS.Detector detector)
        {
            this.detector = detector;

            if (this.detector == null) return;
            if (!this.detector.IsOpen) return;

            try
            {
                // Clearing first keeps a repeated Init from adding the items twice.
                ctrlMode.Items.Clear();
                foreach (DetectorAndorCMOS.EnumerationObject feature in detector.Properties.FeatureShutterMode.Enumerations)
                {
                    ctrlMode.Items.Add(new ComboBoxItem()
                    {
                        Content = feature.Name,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Tag = feature
                    }
                    );
                }
                ctrlMode.SelectedIndex = detector.Settings.Timing.SelectedShutterControlIndex;
            }
            catch
            {
                // Falls back to the first mode when filling the list or restoring the saved index
                // throws.
                if (ctrlMode.Items.Count > 0)
                    ctrlMode.SelectedIndex = 0;
            }

            // The delay panels are hidden whatever mode is chosen.
            stackOpeningDelay.Visibility = Visibility.Collapsed;
            stackClosingDelay.Visibility = Visibility.Collapsed;
        }

        public void SaveSettings()
        {
            if (detector == null) return;
            if (!detector.IsOpen) return;

            // Saves a position, not a mode, so it stays meaningful only while the enumeration
            // order is the same; -1 is saved when nothing is selected.
            detector.Settings.Timing.SelectedShutterControlIndex = ctrlMode.SelectedIndex;
        }
    }
}
