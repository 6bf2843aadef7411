/*
 * Shows and edits the detector's pixel bias correction. Init copies the CorrectBias flag and
 * BiasValue from detector.Settings.General into the check box and value editor, and SaveSettings
 * writes them back. Both methods do nothing when the detector is null or not open, so the editors
 * keep whatever they last held.
 */
using System.Windows;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;

namespace DetectorAndor.Controls
{
    public partial class AdcAdvanced
    {
        // Singletons
        public IApplication Application => Global.application;

        // variables
        public DetectorAndorCMOS.Detector detector = null;

        // ------------------------------------------------------------------------
        public AdcAdvanced()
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
			// The reference is kept even for a closed detector; SaveSettings then finds it closed
			// and writes nothing.
			this.detector = detector;
			if ( this.detector == null || !this.detector.IsOpen ) return;

            ctrlCorrectPixelBias.IsChecked = this.detector.Settings.General.CorrectBias;
            ctrlBiasValue.Value = this.detector.Settings.General.BiasValue;
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        public void SaveSettings()
        {
            if ( detector == null  || !detector.IsOpen )  return;

            // IsChecked is a nullable bool, so .Value needs the check box to hold true or false at
            // this point.
            detector.Settings.General.CorrectBias = ctrlCorrectPixelBias.IsChecked.Value;
            detector.Settings.General.BiasValue = ctrlBiasValue.Value;
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
    }
}
