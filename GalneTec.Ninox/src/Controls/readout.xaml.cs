/*
 * Panel for the detector's readout settings, built around a readout-mode sub-control. Init stores
 * the detector and parent, returns unless the detector is open, then gives the readout-mode
 * control this panel and refreshes it. Update refreshes that control and the parent's
 * region-of-interest panel. SaveSettings writes nothing itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace GalneTec.Ninox.Controls
{
    public partial class ReadoutControl : UserControl
    {
        #region Constructors (2) 

        public ReadoutControl()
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

        // Public Methods (4) 

        /// <summary>
        /// Initializes the control
        /// </summary>
        public void Init(Detector detector, Settings parentControl)
        {
            parent = parentControl;
            this.detector = detector;
            if (this.detector == null || !this.detector.IsOpen)
                return;

            // The readout-mode control receives this panel rather than the detector.
            ctrlReadoutControlMode.Init(this);

            Update();
        }

        /// <summary>
        /// Updates the control display
        /// </summary>
        public void Update()
        {
            // Any exception from either refresh, including one from a null parent, is swallowed,
            // so Update never throws.
            try
            {
                ctrlReadoutControlMode.Update();
                parent.ctrlROI.Update();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Saves the current control settings
        /// </summary>
        public void SaveSettings()
        {
            // Only the open-detector check runs; no settings are written here.
            if (detector == null || !detector.IsOpen)
                return;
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
