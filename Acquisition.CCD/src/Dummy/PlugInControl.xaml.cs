/*
 * Runs a test CCD acquisition from a plug-in panel, driving an acquisition control taken from the
 * acquisition window that the constructor opens. The Start button saves settings, attaches begin,
 * end and exit acquisition handlers, and asks for a run; if that succeeds it sets the detector
 * parameters, starts the acquisition thread and locks the settings panel. Detector events are
 * passed to the UI thread, and the exit handler restores the buttons, detaches the handlers and
 * unlocks the settings. Scanning settings round-trip as XML through the shared Global settings;
 * they are loaded on Loaded and saved on Unloaded and before each start.
 */
namespace PeldaRa.PlugIns.Acquisition.CCD.Dummy
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Xml.Serialization;

    using Microsoft.Win32;

    using PeldaRa.Controls.Acquisition;
    using PeldaRa.Document;
    using PeldaRa.Hardware.Detector;
    using PeldaRa.Hardware.Setup;
    using PeldaRa.Hardware.Spectrometer;
    using PeldaRa.Library;
    using PeldaRa.Library.PlugInSystem;
    using PeldaRa.PlugIns.Acquisition.CCD.Dummy;
    using Global = PeldaRa.PlugIns.Acquisition.CCD.Global;
    using SettingsScanning = PeldaRa.PlugIns.Acquisition.CCD.SettingsScanning;

    /// <summary>
    /// Interaction logic for PlugInControl.xaml
    /// </summary>
    public partial class PlugInControl : PlugInBase
    {
        // Variables
        private AcquisitionControl acqControl = null;

        private Setup setup = null;

        private Document newDoc = null;

        private int posCnt = 0;

        // Constructors
        public PlugInControl(IAcquisitionControl docWindow) : base()
        {
            // Builds the XAML-declared elements, such as the buttons and progress bar that the
            // handlers below touch.
            InitializeComponent();

            // Creation of the acquisition window
            AcquisitionWindow window = Application.Acquisition.OpenAcquisitionWindow(true, true) as AcquisitionWindow;
            // If the window is null or not an AcquisitionWindow, acqControl stays null, so Loaded
            // skips its subscriptions and the experiment buttons return early.
            if (window != null)
            {
                this.acqControl = window.AcquisitionControl;
            }
        }

        // Properties
        #region PlugInBase

        public override string Identifier
        {
            get
            {
                // SetSettingsFromString compares this value with the Identifier inside incoming
                // settings, so only settings tagged "CCD_Dummy" are applied.
                return "CCD_Dummy";
            }
        }

        #endregion

        // Methods
        #region Form Methods

        private void UpdateControls()
        {
            if (this.acqControl == null)
            {
            }
        }

        /// <summary>
        /// Called before every start and on every unload, so the stored settings match the panel at
        /// those points.
        /// </summary>
        private void SaveControlsSettings()
        {
            Global.SaveSettings();
        }

       /// <summary>
        /// The Init Experiment Method.
        /// </summary>
        private bool InitExperiment()
        {
             // The handlers are attached before the run is requested so that no event from this
             // run is missed; they are detached again either below on failure or in the exit
             // handler.
             this.acqControl.OnBeginAcquire += new AcquireBeginEventHandler(this.SelectedCamera_OnBeginAcquire);
            this.acqControl.OnEndAcquire += new AcquireEndEventHandler(this.SelectedDetector_OnEndAcquire);
            this.acqControl.OnExitAcquire += new DefaultEventHandler(this.SelectedCamera_OnExitAcquire);

            // Only a true result lets the caller lock the buttons and call StartExperiment.
            bool result = this.acqControl.AcquireStartRunFocus(true, true, false);

            if (result)
            {
                return true;
            }
            
            // Removing through new delegate instances works because delegates compare equal by
            // target and method; without this, a failed start would leave handlers attached, and
            // the next start would add a second set that fires twice.
            this.acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(this.SelectedCamera_OnBeginAcquire);
            this.acqControl.OnEndAcquire -= new AcquireEndEventHandler(this.SelectedDetector_OnEndAcquire);
            this.acqControl.OnExitAcquire -= new DefaultEventHandler(this.SelectedCamera_OnExitAcquire);
            return false;
        }


        /// <summary>
        /// The Start Experiment Method.
        /// </summary>
        private bool StartExperiment()
        {
            // The run focus is already requested by InitExperiment, so these parameters are set
            // between the request and StartThread.
            this.acqControl.SelectedDetector.SetParameterValue(eParameters.Iterations, 1, true);

            // [4] Crop 모드 On
            this.acqControl.SelectedDetector.SetParameterValue(eParameters.CropMode, true, true);

            // [5] Start Acquisition
            this.acqControl.StartThread();

            // Always returns true, and the caller does not check the result.
            return true;
        }

        #endregion

        #region Accessing Event
        private void SelectedCamera_OnBeginAcquire(AcquireBeginEventArgs e)
        {
            // Invoke blocks the calling acquisition thread until the UI-thread handler has
            // finished; Send is the highest dispatcher priority.
            this.Dispatcher.Invoke(new PeldaRa.Hardware.Spectrometer.VoidDelegate(() => { this.OnBeginAcquire(e); }), DispatcherPriority.Send);
        }

        private void SelectedDetector_OnEndAcquire(AcquireEventArgs e)
        {
            this.Dispatcher.Invoke(new PeldaRa.Hardware.Spectrometer.VoidDelegate(() => { this.OnEndAcquire(e); }), DispatcherPriority.Send);
        }

        private void SelectedCamera_OnExitAcquire()
        {
            // BeginInvoke only queues the work, so the acquisition thread raising the exit event
            // does not wait for the UI updates.
            this.Dispatcher.BeginInvoke(new PeldaRa.Library.VoidDelegate(() =>
            {
                this.btnStartExperiment.IsEnabled = true;
                this.btnStopExperiment.IsEnabled = false;
                this.btnFileSave.IsEnabled = true;

                // These removals target the acquisition control, where InitExperiment attached the
                // handlers.
                this.acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(this.SelectedCamera_OnBeginAcquire);
                this.acqControl.OnEndAcquire -= new AcquireEndEventHandler(this.SelectedDetector_OnEndAcquire);
                this.acqControl.OnExitAcquire -= new DefaultEventHandler(this.SelectedCamera_OnExitAcquire);

                // Undoes the lock that btnExperiment_Click set after starting the thread.
                this.acqControl.SettingsControl.IsEnabled = true;

                this.OnExitAcquire();
            }));
        }

        /// <summary>
        /// These hooks are empty; the Dispatcher wrappers above call the acquisition ones on the UI
        /// thread.
        /// </summary>
        private void OnBeginAcquire(AcquireBeginEventArgs e)
        {
        }

        private void OnEndAcquire(AcquireEventArgs e)
        {
        }

        private void OnExitAcquire()
        {
        }

        private void SetupChanged(SetupChangedEventArgs e)
        {
        }

        private void UnitChanged(UnitChangedEventArgs e)
        {
        }

        #endregion

        #region PlugInBase

        public override string GetSettingsString()
        {
            try
            {
                XmlSerializer settingsSerializer = new XmlSerializer(typeof(SettingsScanning));
                TextWriter textWriter = new StringWriter();
                settingsSerializer.Serialize(textWriter, Global.Settings.Scanning);
                // Closing a StringWriter keeps its buffer, so ToString below still returns the
                // serialized XML.
                textWriter.Close();

                return textWriter.ToString();
            }
            catch
            {
                // Any serialization failure yields an empty string, which SetSettingsFromString
                // accepts as a no-op returning true.
                return "";
            }
        }

        public override bool SetSettingsFromString(string settings)
        {
            // Null or empty input counts as success and leaves the current settings untouched.
            if (string.IsNullOrEmpty(settings))
            {
                return true;
            }

            try
            {
                XmlSerializer settingsSerializer = new XmlSerializer(typeof(SettingsScanning));
                TextReader reader = new StringReader(settings);
                SettingsScanning newSettings = (SettingsScanning)settingsSerializer.Deserialize(reader);
                reader.Close();

                // Well-formed settings from another plug-in are parsed but ignored, and the method
                // still returns true.
                if (this.Identifier == newSettings.Identifier)
                {
                    Global.Settings.Scanning = newSettings;
                    this.UpdateControls();
                }

                return true;
            }
            catch
            {
                // Malformed XML returns false; Global.Settings.Scanning is unchanged because it is
                // assigned only after Deserialize succeeds.
                return false;
            }
        }
        #endregion

        #region Form Events

        #region UserControl Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Settings are loaded before UpdateControls so that the controls reflect the stored
            // values.
            Global.LoadSettings();
            this.UpdateControls();

            // Unloaded removes these same subscriptions under the same null check.
            if (this.acqControl != null)
            {
                this.acqControl.SettingsControl.SetupChanged += this.SettingsControl_SetupChanged;
                this.acqControl.SettingsControl.UnitChanged += this.SettingsControl_UnitChanged;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.acqControl != null)
            {
                this.acqControl.SettingsControl.SetupChanged -= this.SettingsControl_SetupChanged;
                this.acqControl.SettingsControl.UnitChanged -= this.SettingsControl_UnitChanged;
            }

            this.SaveControlsSettings();
        }

        #endregion Accessing Events

        #region SettingsControl Events

        private void SettingsControl_SetupChanged(SetupChangedEventArgs e)
        {
            this.SetupChanged(e);
        }

        private void SettingsControl_UnitChanged(UnitChangedEventArgs e)
        {
            this.UnitChanged(e);
        }

        #endregion

        #region Scanning Tab

        private void btnExperiment_Click(object sender, RoutedEventArgs e)
        {
            // Without an acquisition window there is nothing to start or stop.
            if (this.acqControl == null)
            {
                return;
            }

            if (sender == this.btnStartExperiment)
            {
                this.statusProgressBar.Value = 0;
                this.SaveControlsSettings();

                // Initialize and Start Experiment
                if (this.InitExperiment())
                {
                    // These states stay in place until the exit handler restores them.
                    this.btnStartExperiment.IsEnabled = false;
                    this.btnStopExperiment.IsEnabled = true;
                    this.btnFileSave.IsEnabled = false;

                    this.StartExperiment();    
                    this.acqControl.SettingsControl.IsEnabled = false;                
                }
            }
            else if (sender == this.btnStopExperiment)
            {
                // Only requests the stop; the start, stop and save buttons are reset later by the
                // exit-acquisition handler, not here.
                acqControl.AcquireStop();
                this.acqControl.SettingsControl.IsEnabled = true;
            }
        }
        #endregion

        #region Save File

        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            if (sender == this.btnFileSave)
            {
                // Saving is skipped when there is no document or it holds no data.
                if (this.docControl.Document != null && this.docControl.Document.HasData)
                {
                    this.Application.Document.SaveFileAs(this.docControl.Document, true);
                }
            }
        }
        #endregion 

        #endregion
    }
}
