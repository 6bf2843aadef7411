/*
 * Region-of-interest panel with four mode controls (full sensor, full sensor binned, rows binned,
 * custom) and an advanced popup for the binning choice. Init gives each mode control this panel
 * and the advanced control the detector and parent, then refreshes all four modes. Selecting one
 * mode deselects the other three, so at most one stays selected. Closing the advanced popup saves
 * its setting at once; this panel's own SaveSettings writes nothing.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace GalneTec.Ninox.Controls
{
    public partial class RegionOfInterest : UserControl
    {
        #region Constructors (2) 

        public RegionOfInterest()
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

        #region Methods (6) 

        // Public Methods (3) 

        /// <summary>
        /// Initializes the control
        /// </summary>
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
            // The advanced control takes the detector and parent directly instead of this panel.
            ctrlAdvanced.Init(this.detector, this.parent);

            Update();
        }

        /// <summary>
        /// Updates the control display
        /// </summary>
        public void Update()
        {
            // Only the four mode controls are refreshed; the advanced control is set only in Init.
            ctrlFullSensor.Update();
            ctrlFullSensorBinned.Update();
            ctrlRowsBinned.Update();
            ctrlCustom.Update();
        }

        /// <summary>
        /// Saves the current control settings
        /// </summary>
        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen) 
                return;
        }

        // Private Methods (3) 

        private void ctrlRadio_OnSelected(object sender, RoutedEventArgs e)
        {
            // The selected sender itself is left as is; a sender that is not one of the four
            // changes nothing.
            if (sender == ctrlFullSensor)
            {
                ctrlFullSensorBinned.IsSelected = false;
                ctrlRowsBinned.IsSelected = false;
                ctrlCustom.IsSelected = false;
            }
            else if (sender == ctrlFullSensorBinned)
            {
                ctrlFullSensor.IsSelected = false;
                ctrlRowsBinned.IsSelected = false;
                ctrlCustom.IsSelected = false;
            }
            else if (sender == ctrlRowsBinned)
            {
                ctrlFullSensor.IsSelected = false;
                ctrlFullSensorBinned.IsSelected = false;
                ctrlCustom.IsSelected = false;
            }
            else if (sender == ctrlCustom)
            {
                ctrlFullSensor.IsSelected = false;
                ctrlFullSensorBinned.IsSelected = false;
                ctrlRowsBinned.IsSelected = false;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void ctrlAdvanced_PopupClosed(object sender, RoutedEventArgs e)
        {
            // The binning choice is written as soon as the popup closes, independent of
            // SaveSettings.
            ctrlAdvanced.SaveSettings();
        }

        #endregion Methods 

        #region Fields (3) 

        private int xMin;
        private int yMin;
        private int xMax;
        private int yMax = 0;
        public Detector detector = null;
        public Settings parent = null;

        #endregion Fields 
    }
}
