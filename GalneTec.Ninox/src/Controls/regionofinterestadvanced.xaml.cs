/*
 * Maps the detector's hardware-binning flag to two radio buttons. Init checks radioHardware when
 * the flag is set and radioSoftware otherwise, returning early for a missing or closed detector.
 * SaveSettings writes the flag back from radioHardware alone.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace GalneTec.Ninox.Controls
{
    public partial class RegionOfInterestAdvanced : UserControl
    {
        #region Constructors (1) 

        public RegionOfInterestAdvanced()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Properties (1) 

        public IApplication Application
        {
            get { return PeldaRa.Library.Global.application; }
        }

        #endregion Properties 

        #region Methods (4) 

        // Public Methods (2) 

        /// <summary>
        /// Initializes the control
        /// </summary>
        public void Init(Detector detector, Settings parentControl)
        {
            parent = parentControl;
            this.detector = detector;
            if (this.detector == null || !this.detector.IsOpen)
                return;

            // Only one radio button is set true here; the other is not cleared in code.
            if (this.detector.Settings.RegionOfInterest.UseHardwareBinning)
                radioHardware.IsChecked = true;
            else
                radioSoftware.IsChecked = true;
        }

        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;

            // radioSoftware is never read; the flag is true exactly when radioHardware is checked,
            // and a null IsChecked would fail the cast.
            detector.Settings.RegionOfInterest.UseHardwareBinning = (bool)radioHardware.IsChecked;
        }

        // Private Methods (2) 

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #endregion Methods 

        #region Fields (2) 

        public Detector detector = null;
        public Settings parent = null;

        #endregion Fields 
    }
}
