/*
 * Edits a detector's general acquisition settings: exposure time, accumulations, frame count and
 * the delay between frames. Init loads detector.Settings.General into the editors and sets the
 * exposure limits from the detector's exposure feature. SaveSettings copies the editor values
 * back, and both methods return early for a null or closed detector. The file buttons import a
 * settings file into the detector and refresh its settings control, or export the detector's
 * settings to a file. Editor values reach detector.Settings only through SaveSettings, so an
 * export holds whatever was last saved there.
 */
using System;
using System.Windows;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General;
using Button = System.Windows.Controls.Button;
using PeldaRa.Controls.General.Editors;
using System.IO;
using System.Windows.Controls;

namespace DetectorAndor.Controls
{
    public partial class CommonAcquisitionSettings
    {
        // Singletons
        public IApplication Application => Global.application;

        // variables
        public DetectorAndorCMOS.Detector detector = null;

        // ------------------------------------------------------------------------
        public CommonAcquisitionSettings()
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

            // The value and its display unit are stored separately: the value is passed in
            // milliseconds, and Unit only picks how it is shown.
            ctrlExposureTime.ValueInMilliseconds = this.detector.Settings.General.ExposureTime;
            ctrlExposureTime.Unit = this.detector.Settings.General.ExposureTimeUnit;
            // The feature limits are multiplied by 1000 to fit the millisecond editor, so a
            // minimum of 0.00001 becomes 0.01 ms and a maximum of 30 becomes 30000 ms.
            ctrlExposureTime.MinimumValueInMilliseconds = this.detector.Properties.FeatureExposureTime.Minimum * 1000d;
            ctrlExposureTime.MaximumValueInMilliseconds = this.detector.Properties.FeatureExposureTime.Maximum * 1000d;
            ctrlNumberOfAccumulations.Value = this.detector.Settings.General.NumberOfAccumulations;
            ctrlAccumulationsBackground.IsChecked = this.detector.Settings.General.AccumulationsInBackground;
            ctrlAccumulationsAverage.IsChecked = this.detector.Settings.General.AccumulationsCalcAverage;
            ctrlNumberOfFrames.Value = this.detector.Settings.General.NumberOfFrames;
            ctrlNumberOfFramesDelay.ValueInMilliseconds = this.detector.Settings.General.NumberOfFramesDelay;
            ctrlNumberOfFramesDelay.Unit = this.detector.Settings.General.NumberOfFramesDelayUnit;
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        public void SaveSettings()
        {
            if ( detector == null  || !detector.IsOpen )  return;

            // Saved in the same pairs that Init reads, a value in milliseconds plus its unit, so a
            // reload shows the same unit.
            detector.Settings.General.ExposureTime = ctrlExposureTime.ValueInMilliseconds;
            detector.Settings.General.ExposureTimeUnit = ctrlExposureTime.Unit;
            detector.Settings.General.NumberOfAccumulations = ctrlNumberOfAccumulations.Value;
            detector.Settings.General.AccumulationsInBackground = ctrlAccumulationsBackground.IsChecked.Value;
            detector.Settings.General.AccumulationsCalcAverage = ctrlAccumulationsAverage.IsChecked.Value;
            detector.Settings.General.NumberOfFrames = ctrlNumberOfFrames.Value;
            detector.Settings.General.NumberOfFramesDelay = ctrlNumberOfFramesDelay.ValueInMilliseconds;
            detector.Settings.General.NumberOfFramesDelayUnit = ctrlNumberOfFramesDelay.Unit;
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        private void ctrlExposureTime_OnKeyReturn( object sender, DoubleValueChangedEventArgs e )
        {
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        private void ctrlNumberOfFrames_ValueChanged( object sender, IntegerValueChangedEventArgs e )
        {
            // stackDeltaT can still be null if the editor raises this event before the panel
            // exists, such as while the XAML is still loading.
            if ( stackDeltaT == null ) return;
            // The frame delay only matters between frames: 1 frame disables its panel, and 2 or
            // more frames enable it.
            if ( ctrlNumberOfFrames.Value > 1 )
                stackDeltaT.IsEnabled = true;
            else
                stackDeltaT.IsEnabled = false;
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        private void btnFile_Click( object sender, RoutedEventArgs e )
        {
            Button ctrl = sender as Button;
            if ( ctrl == null ) return;

            var fileName = "";

            var myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Builds a suggested file name from the plugin's own path. With a location of
            // C:\Plugins\DetectorAndor.dll and a detector named Cam1, this gives
            // C:\Plugins\DetectorAndor_Cam1.settings, and the next line strips the colon.
            string fileSpec = assemblyLocation.Replace(".dll", "_" + detector.Name + ".settings");
            fileSpec = fileSpec.Replace(":", "");
            // Only the name part is kept, with .settings appended and the camera settings folder
            // put in front; the result is the proposed name for import only.
            string fileNameOnly = PeldaRa.Library.File.Tools.GetFilenameWithoutExtension( fileSpec, false ) + ".settings";
            fileNameOnly = Global.SettingsCamerasPath + fileNameOnly;

            // The button's Tag picks the action; a Tag other than import or export does nothing.
            switch ( (string)ctrl.Tag )
            {
                case "import":
                    fileName = PeldaRa.Library.Tools.FileDialogs.OpenFileDialog( fileNameOnly, "*.settings", "Settings-File", Global.SettingsCamerasPath );
                    // An empty name means the dialog was cancelled, and nothing is loaded.
                    if ( string.IsNullOrEmpty( fileName ) ) break;
                    try
                    {
                        detector.LoadSettings( fileName );
                        // Running Init again on the detector's settings control refreshes the
                        // shown values from the loaded file.
                        detector.SettingsControl.Init( detector );
                    }
                    catch ( Exception )
                    {
                        // Any exception from loading or refreshing is reported with one generic
                        // message, without details.
                        MessageBox.Show( $"Failed to load settings!" );
                    }
                    break;
                case "export":
                    fileName = PeldaRa.Library.Tools.FileDialogs.SaveFileDialog( "", "*.settings", "Settings-File", Global.SettingsCamerasPath );
                    if ( string.IsNullOrEmpty( fileName ) ) break;
                    try
                    {
                        detector.SaveSettings( fileName );
                    }
                    catch ( Exception )
                    {
                        MessageBox.Show( $"Failed to save settings!" );
                    }
                    break;
            }
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
    }
}
