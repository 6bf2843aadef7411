using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library.PlugInSystem;

using PeldaRa.Controls;
using PeldaRa.Controls.General;

using PeldaRa.Hardware.Detector;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Class AdcAdvanced.
    /// Implements the <see cref="System.Windows.Controls.UserControl" />
    /// Implements the <see cref="System.Windows.Markup.IComponentConnector" />
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="System.Windows.Markup.IComponentConnector" />
    public partial class AdcAdvanced : UserControl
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
        /// Initializes a new instance of the <see cref="AdcAdvanced"/> class.
        /// </summary>
        public AdcAdvanced()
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

            // Bias settings are read only from an open detector; otherwise the controls keep their
            // defaults.
            if (this.detector == null || !this.detector.IsOpen) return;

            this.ctrlCorrectPixelBias.IsChecked = this.detector.Settings.General.CorrectBias;
            this.ctrlBiasValue.Value = this.detector.Settings.General.BiasValue;
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen) return;
            // IsChecked is nullable; with a two-state check box it holds a value once Init has set
            // it from a bool.
            detector.Settings.General.CorrectBias = this.ctrlCorrectPixelBias.IsChecked.Value;

            // The bias value is stored as typed, whether or not correction is switched on.
            detector.Settings.General.BiasValue = this.ctrlBiasValue.Value;
        }
        #endregion
    }
}
