using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library.PlugInSystem;

using PeldaRa.Controls;
using PeldaRa.Controls.General;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;

using PeldaRa.Hardware.Detector;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Class AnalogToDigtitalConversion.
    /// Implements the <see cref="System.Windows.Controls.UserControl" />
    /// Implements the <see cref="System.Windows.Markup.IComponentConnector" />
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="System.Windows.Markup.IComponentConnector" />
    public partial class AnalogToDigitalConversion : UserControl
    {
        #region Properties
        /// <summary>
        /// Gets the application.
        /// </summary>
        /// <value>The application.</value>
        public IApplication Application
        {
            get { return PeldaRa.Library.Global.application; }
        }
        #endregion

        #region Declarations
        /// <summary>
        /// The detector
        /// </summary>
        public Detector detector = null;
        #endregion

        #region Constructors / Destructors / Clone
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogToDigitalConversion"/> class.
        /// </summary>
        public AnalogToDigitalConversion()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Events
        /// <summary>
        /// Handles the Loaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initializes the specified detector.
        /// </summary>
        /// <param name="detector">The detector.</param>
        public void Init(Detector detector)
        {
            this.detector = detector;
            
            // Nothing is loaded into the lists unless the detector is open, so the combo boxes
            // stay empty for a closed detector.
            if (this.detector == null || !this.detector.IsOpen) return;
            this.ctrlAdvanced.Init(detector);

            try
            {
                this.ctrlSpeed.Items.Clear();
                foreach (AD_Channel adc in detector.Properties.ADC_AD_Channels)
                {
                    ctrlSpeed.Items.Add(new ComboBoxItem()
                    {
                        Content = adc.ReadoutRate,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Tag = adc
                    });
                }
                // Setting the speed index raises SelectionChanged, which fills the gain list and
                // selects the stored gain; an index out of range leaves no selection, so the first
                // speed is selected.
                this.ctrlSpeed.SelectedIndex = detector.Settings.ADC.SelectedSpeedIndex;
                if (ctrlSpeed.SelectedIndex < 0 && ctrlSpeed.Items.Count > 0) ctrlSpeed.SelectedIndex = 0;
            }

            catch { if (ctrlSpeed.Items.Count > 0) ctrlSpeed.SelectedIndex = 0; if (ctrlGain.Items.Count > 0) ctrlGain.SelectedIndex = 0; }
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen) return;
            detector.Settings.ADC.SelectedSpeedIndex = ctrlSpeed.SelectedIndex;
            detector.Settings.ADC.SelectedGainIndex = ctrlGain.SelectedIndex;

            this.ctrlAdvanced.SaveSettings();
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Handles the SelectionChanged event of the ctrl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void ctrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == this.ctrlSpeed)
            {
                // The gain list depends on the chosen speed channel and is rebuilt each time,
                // offering gains 1..GainMax.
                this.ctrlGain.Items.Clear();
                if (ctrlSpeed.SelectedIndex == -1) return;

                int n = detector.Properties.ADC_AD_Channels[ctrlSpeed.SelectedIndex].GainMax;
                for (int i = 1; i <= n; i++)
                {
                    this.ctrlGain.Items.Add(new ComboBoxItem()
                    {
                        Content = i.ToString(),
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Tag = i
                    });
                }

                // Selecting the stored gain (or the highest one available) raises SelectionChanged
                // again, which calls SaveSettings, so both indices are written back immediately.
                this.ctrlGain.SelectedIndex = System.Math.Min(detector.Settings.ADC.SelectedGainIndex, n - 1);
            }

            else if (sender == this.ctrlGain)
            {
                if (this.ctrlGain.SelectedItem == null) return;
            }

            // Every change of speed or gain is saved at once; there is no separate apply step.
            this.SaveSettings();
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Handles the PopupClosed event of the ctrlAdvanced control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ctrlAdvanced_PopupClosed(object sender, RoutedEventArgs e)
        {
            // The advanced panel is saved first, and then SaveSettings saves it a second time
            // together with the speed and gain.
            this.ctrlAdvanced.SaveSettings();
            this.SaveSettings();
        }
        #endregion
    }
}
