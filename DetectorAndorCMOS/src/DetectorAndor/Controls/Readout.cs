/*
 * Holds the readout panel for a detector. Init keeps the detector reference and, when the detector
 * is open, empties the mode list ctrlMode. SaveSettings returns without writing any setting. Both
 * methods stop early for a null or closed detector.
 */
using System.Windows;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;

namespace DetectorAndor.Controls
{
    public partial class Readout
    {
        // Singletons
        public IApplication Application => Global.application;

        // variables
        public DetectorAndorCMOS.Detector detector = null;

        // ------------------------------------------------------------------------
        public Readout()
        {
            InitializeComponent();
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        private void UserControl_Loaded( object sender, RoutedEventArgs e )
        {
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        public void Init( DetectorAndorCMOS.Detector detector )
        {
			this.detector = detector;
			if ( this.detector == null || !this.detector.IsOpen ) return;

            // The mode list is only cleared here, so it stays empty after Init on an open
            // detector; on a closed detector its items are left as they were.
            ctrlMode.Items.Clear();
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        public void SaveSettings()
        {
            if ( detector == null  || !detector.IsOpen )  return;

        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
    }
}
