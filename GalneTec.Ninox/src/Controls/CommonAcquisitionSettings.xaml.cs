/*
 * Binds the detector's common acquisition settings (exposure, accumulations, frames and the delay
 * between frames) to editor controls, and lets the user import or export a whole settings file.
 * Init stores the detector and parent, returns early unless the detector is open, then copies
 * values from detector.Settings.Common into the editors. SaveSettings copies them back, so it
 * writes nothing until Init has stored an open detector. Exposure time is not copied in Init: its
 * editor is given this control and refreshed through Update. Import replaces detector.Settings
 * outright and then reinitialises the detector's settings control so the editors show the loaded
 * values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace GalneTec.Ninox.Controls
{
    /// <summary>
    /// Interaction logic for CommonAcquisitionSettings.xaml
    /// </summary>
    public partial class CommonAcquisitionSettings : UserControl
    {
        #region Fields (4) 

        /// <summary>
        /// Detector whose settings are read and written; null until Init, and stored even when Init
        /// then returns early for a closed detector.
        /// </summary>
        public Detector detector = null;
        /// <summary>
        /// Enclosing settings container passed in by Init.
        /// </summary>
        public Settings parent = null;

        #endregion Fields 

        #region Constructors (1) 

        public CommonAcquisitionSettings()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Properties (1) 

        /// <summary>
        /// Exposes the library-wide application object instead of holding a reference of its own.
        /// </summary>
        public IApplication Application
        {
            get
            {
                return PeldaRa.Library.Global.application;
            }
        }

        #endregion Properties 

        #region Methods (6) 

        // Private Methods (4) 

        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            // Both the import and export buttons route here; the button's Tag string picks the
            // action, and a sender that is not a Button is ignored.
            var tButton = sender as Button;
            if (tButton == null) return;

            var tAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Builds a default name from the assembly path with ".dll" replaced by "_<detector
            // name>.settings", e.g. Ninox.dll and detector "Cam1" give Ninox_Cam1.settings;
            // detector must already be set because its Name is read.
            var tProposedFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + detector.Name + ".settings");
            // Colons are stripped from the path before the bare filename is extracted on the next
            // line.
            tProposedFilePath = tProposedFilePath.Replace(":", "");
            // The extension is dropped and ".settings" appended again, so the name always ends in
            // that extension.
            var tFilename = PeldaRa.Library.File.Tools.GetFilenameWithoutExtension(tProposedFilePath, false) + ".settings";
            // The proposed path is the cameras settings folder plus that filename, whatever folder
            // the assembly sits in.
            tProposedFilePath = PeldaRa.Library.Global.SettingsCamerasPath + tFilename;

            // A Tag other than "import" or "export" matches no case and does nothing.
            switch ((string)tButton.Tag)
            {
                case("import"):
                    string tFileRead = PeldaRa.Library.Tools.FileDialogs.OpenFileDialog(tProposedFilePath, "*.settings", "Settings-File", PeldaRa.Library.Global.SettingsCamerasPath);
                    // A null or empty result means the dialog was cancelled, and the settings stay
                    // unchanged.
                    if (string.IsNullOrEmpty(tFileRead)) return;
                    // Any exception while loading or reinitialising shows the same failure
                    // message; if it occurs before the assignment, the previous settings remain in
                    // place.
                    try
                    {
                        var tLoadedSettings = Classes.Settings.LoadFromFile(tFileRead);
                        // A null result from the loader counts as a failure and leaves the current
                        // settings untouched.
                        if (tLoadedSettings == null) { MessageBox.Show("Failed to load settings!"); break; }
                        detector.Settings = tLoadedSettings;
                        // Reinitialising the detector's settings control with the new settings
                        // object makes the editors display what was loaded.
                        detector.SettingsControl.Init(detector);
                    }
                    catch (Exception) { MessageBox.Show("Failed to load settings!"); }
                    break;
                case("export"):
                    // Export suggests no filename, only the filter and the starting folder.
                    string tFileWrite = PeldaRa.Library.Tools.FileDialogs.SaveFileDialog("", "*.settings", "Settings-File", PeldaRa.Library.Global.SettingsCamerasPath);
                    if (string.IsNullOrEmpty(tFileWrite)) return;
                    try
                    {
                        // Both a false return from SaveToFile and a thrown exception produce the
                        // same message.
                        if (!detector.Settings.SaveToFile(tFileWrite)) MessageBox.Show("Failed to save settings!");
                    }
                    catch (Exception) { MessageBox.Show("Failed to save settings!"); }
                    break;
            }
        }

        /// <summary>
        /// Initializes the control
        /// </summary>
        public void Init(Detector detector, Settings parentControl)
        {
            this.detector = detector;
            parent = parentControl;
            // With a missing or closed detector, the editors keep their current values, but the
            // fields above are still updated.
            if (this.detector == null || !this.detector.IsOpen)
                return;

            ctrlExposureTime.Init(this);
            ctrlNumberOfAccumulations.Value = this.detector.Settings.Common.NumberOfAccumulations;
            ctrlAccumulationsBackground.IsChecked = this.detector.Settings.Common.AccumulationsInBackground;
            ctrlAccumulationsAverage.IsChecked = this.detector.Settings.Common.AccumulationsCalcAverage;
            ctrlNumberOfFrames.Value = this.detector.Settings.Common.NumberOfFrames;
            ctrlFramesBackground.IsChecked = this.detector.Settings.Common.FramesInBackground;
            // The delay is kept in milliseconds, with a separate display unit; the two are always
            // read and written together.
            ctrlNumberOfFramesDelay.ValueInMilliseconds = this.detector.Settings.Common.NumberOfFramesDelay;
            ctrlNumberOfFramesDelay.Unit = this.detector.Settings.Common.NumberOfFramesDelayUnit;

            Update();
        }

        /// <summary>
        /// Updates the control display
        /// </summary>
        public void Update()
        {
            ctrlExposureTime.Update();
        }

        /// <summary>
        /// Saves the control settings
        /// </summary>
        public void SaveSettings()
        {
            // Writes nothing unless Init stored an open detector.
            if (detector == null || !detector.IsOpen) return;

            // Exposure time is saved as milliseconds plus display unit, the same pattern as the
            // frame delay.
            detector.Settings.Common.ExposureTimeMilliseconds = ctrlExposureTime.ValueInMilliseconds;
            detector.Settings.Common.ExposureTimeUnit = ctrlExposureTime.Unit;
            detector.Settings.Common.NumberOfAccumulations = ctrlNumberOfAccumulations.Value;
            // The cast from bool? assumes each checkbox holds true or false, not null.
            detector.Settings.Common.AccumulationsInBackground = (bool)ctrlAccumulationsBackground.IsChecked;
            detector.Settings.Common.AccumulationsCalcAverage = (bool)ctrlAccumulationsAverage.IsChecked;
            detector.Settings.Common.NumberOfFrames = ctrlNumberOfFrames.Value;
            detector.Settings.Common.FramesInBackground = (bool)ctrlFramesBackground.IsChecked;
            detector.Settings.Common.NumberOfFramesDelay = ctrlNumberOfFramesDelay.ValueInMilliseconds;
            detector.Settings.Common.NumberOfFramesDelayUnit = ctrlNumberOfFramesDelay.Unit;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void ctrlNumberOfFrames_ValueChanged(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            // This handler can run while the XAML is still loading, before stackDeltaT is
            // assigned.
            if (stackDeltaT == null) return;
            // The delay controls only make sense between frames, so 2 or more frames enable them
            // and 1 or 0 disables them.
            if (ctrlNumberOfFrames.Value > 1) stackDeltaT.IsEnabled = true;
            else stackDeltaT.IsEnabled = false;
        }

        private void ctrlNumberOfAccumulations_ValueChanged(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {

        }

        #endregion Methods 
    }
}
