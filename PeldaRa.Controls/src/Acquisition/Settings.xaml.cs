/*
 * Backs a WPF acquisition settings panel. In it the user picks a measurement setup, sets the
 * center wavelength, the linked excitation and subtractive-stage wavelengths, the display unit,
 * the spectral range and the shutter mode, and these choices are pushed to the setup's hardware.
 * Choosing a setup runs ctrlSetupSelection_SelectionChanged, which refreshes the panel's sections,
 * stage panels, calibration and corrections, then raises SetupChanged. A wavelength edit goes
 * through ctrlWavelength_ValueChanged into MoveToSelectedPosition, which disables the stage
 * controls, moves and saves the setup, and queues the refresh and re-enable on the dispatcher.
 * Editing a range edge runs an iterative search for the matching center wavelength.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Setup;
using PeldaRa.Hardware.LightSource;
using PeldaRa.Library;
using PeldaRa.Library.Math;
using PeldaRa.Controls.General.Editors;

namespace PeldaRa.Controls.Acquisition
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        public Settings()
        {
            this.InitializeComponent();

            this.Loaded += Settings_Loaded;
            this.Unloaded += Settings_Unloaded;

            // Subscribes to application-wide events; Settings_Unloaded detaches the user-mode
            // handler.
            Library.Global.SetupListChanged += Global_SetupListChanged;
            Library.Global.UserModeChanged += Global_UserModeChanged;

            ctrlSetupSelection.SelectionChanged += ctrlSetupSelection_SelectionChanged;

            // Restores the setup whose name is stored as active in the application settings. If no
            // setup has that name, the visibility set in the XAML stays as it is.
            Setup setup = Setup.ByName(Library.Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            if (setup != null)
            {
                // The excitation row is shown only when the setup has at least one excitation
                // stage; a null list counts as none.
                this.stackExcitationWavelength.Visibility = (setup.UsedExcitationStages != null) && (setup.UsedExcitationStages.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
                this.systemShutter = setup.GetSystemShutter();
                this.systemShutterState = setup.GetShutterState(this.systemShutter);
                // If assigning SelectedSetup raises SelectionChanged, the handler returns at once
                // here, because AcquisitionControl is still null during construction.
                this.ctrlSetupSelection.SelectedSetup = setup;
                if (this.systemShutter != null)
                {
                    try
                    {
                        // The combobox index is cast from the eShutterMode value, so the item
                        // order in the XAML must match the enum order. Any exception hides the
                        // shutter expander instead of failing construction.
                        this.ctrlShutterModeSelection.SelectedIndex = (int)setup.GetShutterMode(this.systemShutter);
                        this.ctrlExpanderShutter.Visibility = Visibility.Visible;
                    }
                    catch (Exception)
                    {
                        this.ctrlExpanderShutter.Visibility = Visibility.Hidden;
                    }

                }
                else this.ctrlExpanderShutter.Visibility = Visibility.Hidden;
            }
        }

        private void Global_SetupListChanged(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Recomputes the From/To fields and the focal-plane coverage for a center wavelength in
        /// nanometres. It uses the argument when one is given, as in the live preview from
        /// ctrlWavelength_ValueChanging, and otherwise the editor's committed Wavelength. After
        /// WavelengthCalculation is assigned, the code reads LowWavelength, HighWavelength and
        /// FocalPlaneCoverageAsPercent and relies on them following that value. The range edge
        /// handlers depend on the same behaviour.
        /// </summary>
        void UpdateRangeValues(double? wavelength = null)
        {
            try
            {
                if (this.ctrlSetupSelection.SelectedSetup != null)
                {
                    if (this.ctrlSetupSelection.SelectedSetup.Detector != null)
                    {
                        var low = ctrlCalib.SelectedCalibration.GetValue(0);
                        var high = ctrlCalib.SelectedCalibration.GetValue((int)this.ctrlSetupSelection.SelectedSetup.Detector.Size.Width);
                    }
                }
            }
            catch (Exception) { }

            try
            {
                if (this.ctrlSetupSelection.SelectedSetup != null)
                {
                    // The laser wavelength is copied first because ChangeUnit needs it for
                    // laser-relative units such as relative wavenumbers.
                    this.ctrlWavelength.Laserwave = this.ctrlSetupSelection.SelectedSetup.LaserWavelength;

                    if (wavelength != null)
                        this.ctrlSetupSelection.SelectedSetup.WavelengthCalculation = wavelength.Value;
                    else
                        this.ctrlSetupSelection.SelectedSetup.WavelengthCalculation = this.ctrlWavelength.Wavelength;

                    // The edges are read in nanometres and converted into whatever unit the main
                    // editor currently shows.
                    double low = Conversion.ChangeUnit(this.ctrlSetupSelection.SelectedSetup.LowWavelength, PeldaRa.Library.Math.Unit.Nanometer, this.ctrlWavelength.Unit, this.ctrlWavelength.Laserwave);
                    double high = Conversion.ChangeUnit(this.ctrlSetupSelection.SelectedSetup.HighWavelength, PeldaRa.Library.Math.Unit.Nanometer, this.ctrlWavelength.Unit, this.ctrlWavelength.Laserwave);
                    this.ctrlRangeFrom.Value = low;
                    this.ctrlRangeTo.Value = high;

                    // The coverage is truncated, not rounded: 87.9 is shown as "(87%)".
                    this.ctrlRangeCoverage.Text = "(" + ((int)this.ctrlSetupSelection.SelectedSetup.FocalPlaneCoverageAsPercent).ToString() + "%)";
                }
            }
            catch
            {
                // Any failure in the range lookup or the conversion becomes a user message rather
                // than an exception leaving the event handler.
                PeldaRa.Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Exclamation, "Calculating the range failed. Please make sure that the settings in 'System-Setup' are correct for this setup!");
            }
        }

        /// <summary>
        /// Binds up to three excitation panels and three detection panels to the setup's stages and
        /// spectrometers, by position. A panel with no matching entry gets Init(null, null, index),
        /// which clears it. For example, two stages with two spectrometers fill panels 1 and 2 and
        /// clear panel 3, and a fourth stage has no panel. The index passed to Init is the panel's
        /// fixed position 0 to 2.
        /// </summary>
        public void UpdateSpectrometers()
        {
            var setup = this.ctrlSetupSelection.SelectedSetup;
            if (setup != null)
            {
                var excitationStages = setup.UsedExcitationStages;
                var excitationSpectrometers = this.ctrlSetupSelection.SelectedSetup.GetUsedExitationSpectrometers();
                // Stages and spectrometers are paired by index only when both lists have the same
                // count; otherwise all three excitation panels are cleared.
                if (excitationStages.Count == excitationSpectrometers.Count)
                {
                    if (excitationSpectrometers.Count > 0) this.settingsExcitationStage1.Init(excitationStages[0], excitationSpectrometers[0], 0, this);
                    else this.settingsExcitationStage1.Init(null, null, 0, this);

                    if (excitationSpectrometers.Count > 1) this.settingsExcitationStage2.Init(excitationStages[1], excitationSpectrometers[1], 1, this);
                    else this.settingsExcitationStage2.Init(null, null, 1, this);

                    if (excitationSpectrometers.Count > 2) this.settingsExcitationStage3.Init(excitationStages[2], excitationSpectrometers[2], 2, this);
                    else this.settingsExcitationStage3.Init(null, null, 2, this);
                }
                else
                {
                    this.settingsExcitationStage1.Init(null, null, 0, this);
                    this.settingsExcitationStage2.Init(null, null, 1, this);
                    this.settingsExcitationStage3.Init(null, null, 2, this);
                }

                var stages = setup.UsedStages;
                var spectrometers = this.ctrlSetupSelection.SelectedSetup.GetUsedSpectrometers();
                // Applies the same count check and positional pairing to the detection stages.
                if (stages.Count == spectrometers.Count)
                {
                    if (spectrometers.Count > 0) this.settingsStage1.Init(stages[0], spectrometers[0], 0, this);
                    else this.settingsStage1.Init(null, null, 0, this);

                    if (spectrometers.Count > 1) this.settingsStage2.Init(stages[1], spectrometers[1], 1, this);
                    else this.settingsStage2.Init(null, null, 1, this);

                    if (spectrometers.Count > 2) this.settingsStage3.Init(stages[2], spectrometers[2], 2, this);
                    else this.settingsStage3.Init(null, null, 2, this);
                }
                else
                {
                    this.settingsStage1.Init(null, null, 0, this);
                    this.settingsStage2.Init(null, null, 1, this);
                    this.settingsStage3.Init(null, null, 2, this);
                }
            }
        }

        /// <summary>
        /// Shows the warning image only while the selected setup's SetupShouldReset flag is set.
        /// ctrlSetupSelection_SelectionChanged sets that flag to true, so the warning appears after
        /// every setup change until the flag is cleared again.
        /// </summary>
        void UpdateImageSetup()
        {
            if (this.imageSetupWarning == null)
                return;

            if ((this.ctrlSetupSelection == null) || (this.ctrlSetupSelection.SelectedSetup == null))
            {
                this.imageSetupWarning.Visibility = Visibility.Hidden;
                return;
            }

            if (this.ctrlSetupSelection.SelectedSetup.SetupShouldReset)
                this.imageSetupWarning.Visibility = Visibility.Visible;
            else
                this.imageSetupWarning.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Holds the shutter object returned by the selected setup; null means the setup has no
        /// shutter. While it is null, the shutter expander stays hidden and
        /// ctrlShutterMode_SelectionChanged does nothing. It is refreshed on each setup change,
        /// together with systemShutterState.
        /// </summary>
        object systemShutter = null;
        ShutterState systemShutterState = ShutterState.none;
        /// <summary>
        /// When true, a main wavelength change is copied into the excitation editor, and
        /// MoveToSelectedPosition also moves the excitation stages. It starts true and is toggled
        /// by clicking the link image.
        /// </summary>
        bool isExcitationWavelengthConnected = true;

        /// <summary>
        /// SetupChanged is raised at the end of a successful setup selection; UnitChanged is raised
        /// after the main editor's unit changes.
        /// </summary>
        public event SetupChangedEventHandler SetupChanged;
        public event UnitChangedEventHandler UnitChanged;

        /// <summary>
        /// Host control, assigned from outside. While it is null, setup selection is ignored.
        /// SaveSettings and ctrlWavelength_UnitChanged use it directly, so it must be set before
        /// those run.
        /// </summary>
        public AcquisitionControl AcquisitionControl = null;

        public Setup SelectedSetup
        {
            get { return this.ctrlSetupSelection.SelectedSetup; }
            set { this.ctrlSetupSelection.SelectedSetup = value; }
        }

        public Unit SelectedUnit
        {
            get { return this.ctrlWavelength.Unit; }
            set { this.ctrlWavelength.Unit = value; }
        }

        public double WavelengthPosition
        {
            get { return this.ctrlWavelength.Wavelength; }
            set { this.ctrlWavelength.Wavelength = value; }
        }

        public SettingsControlCalibration CalibrationControl
        {
            get { return this.ctrlCalib; }
        }

        /// <summary>
        /// Second-stage setup, meant to run once AcquisitionControl has been assigned. It gives the
        /// child controls a back-reference, attaches to detector changes, shows or hides the
        /// camera-dependent sections, loads the setup list, and then applies the warning and
        /// user-mode visibility.
        /// </summary>
        public void Init()
        {
            this.ctrlCalib.SettingsControl = this;
            this.ctrlDataFile.SettingsControl = this;
            this.ctrlCorrections.SettingsControl = this;

            if (this.AcquisitionControl != null)
            {
                // Removing the handler before adding it keeps repeated Init calls from attaching
                // it more than once.
                this.AcquisitionControl.OnActiveDetectorChanged -= AcquisitionControl_OnActiveDetectorChanged;
                this.AcquisitionControl.OnActiveDetectorChanged += AcquisitionControl_OnActiveDetectorChanged;

                // In camera-only mode, the system-setup section and the expert calibration section
                // are hidden.
                if (this.AcquisitionControl.UseOnlyCameraSettings)
                {
                    this.stackWithCamera1.Visibility = Visibility.Hidden; //System-Setup
                    this.stackWithCamera2.Visibility = Visibility.Hidden; //Expert Mode Calibration
                }
                else
                {
                    this.stackWithCamera1.Visibility = Visibility.Visible; //System-Setup
                    this.stackWithCamera2.Visibility = Visibility.Visible;  //Expert Mode Calibration
                }
            }

            if (PeldaRa.Library.Global.SetupFile != null)
                this.ctrlSetupSelection.Items = PeldaRa.Library.Global.SetupFile.Setups;

            UpdateImageSetup();
            UpdateAdvancedControls();

            // The acquisition-mode section starts hidden.
            // AcquisitionControl_OnActiveDetectorChanged shows it when the detector supports
            // step-glue or scanning, and SaveSettings saves it only while it is visible.
            this.ctrlAcquisitionMode.Visibility = Visibility.Hidden;
        }

        public void UpdateControls()
        {
            // Queued at Background priority, so pending UI work runs first. The method returns
            // before the reload and save happen, so callers cannot rely on them having finished.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                if (this.AcquisitionControl != null)
                    this.ctrlDataFile.LoadSettings(this.AcquisitionControl.SelectedDetector);
                SaveSettings();
            }));

        }

        public void UpdateLaserWavelength()
        {
            // Also queued, so the laser editor shows the setup's value once the dispatcher reaches
            // Background priority.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                this.ctrlLaserWavelength.Wavelength = this.ctrlSetupSelection.SelectedSetup.LaserWavelength;
            }));
        }

        /// <summary>
        /// Saves nothing in camera-only mode or when no setup is selected. The acquisition-mode
        /// settings are saved only while that section is visible, which means the current detector
        /// supports them.
        /// </summary>
        public void SaveSettings()
        {
            if (this.AcquisitionControl.UseOnlyCameraSettings) return;

            if (SelectedSetup != null)
            {
                this.ctrlDataFile.SaveSettings();

                if (this.ctrlAcquisitionMode.Visibility == Visibility.Visible)
                {
                    this.ctrlAcquisitionMode.SaveSettings();
                }
            }
        }

        /// <summary>
        /// The flags choose which detection stage panels write back their offsets. The hardware and
        /// setup files are saved afterwards in every case, even when all flags are false.
        /// </summary>
        public void SaveOffsetValues(bool stage1 = true, bool stage2 = true, bool stage3 = true)
        {
            if (stage1) this.settingsStage1.SaveOffsetValue();
            if (stage2) this.settingsStage2.SaveOffsetValue();
            if (stage3) this.settingsStage3.SaveOffsetValue();

            PeldaRa.Hardware.Hardware.SaveHardware();
            PeldaRa.Hardware.Hardware.SaveSetups();
        }

        /// <summary>
        /// Same pattern for slit values. MoveToSelectedPosition calls this with all three flags set
        /// before it reapplies a setup.
        /// </summary>
        public void SaveSlitValues(bool stage1 = true, bool stage2 = true, bool stage3 = true)
        {
            if (stage1) this.settingsStage1.SaveSlitValues();
            if (stage2) this.settingsStage2.SaveSlitValues();
            if (stage3) this.settingsStage3.SaveSlitValues();

            PeldaRa.Hardware.Hardware.SaveHardware();
            PeldaRa.Hardware.Hardware.SaveSetups();
        }

        /// <summary>
        /// Callers disable the controls, make synchronous hardware calls, and then enable them
        /// again, either directly or through queued dispatcher work.
        /// </summary>
        public void SetStageControlsEnable(bool isEnabled)
        {
            this.ctrlWavelength.IsEnabled = isEnabled;
            this.stackRange.IsEnabled = isEnabled;
            this.settingsExcitationStage1.IsEnabled = isEnabled;
            this.settingsExcitationStage2.IsEnabled = isEnabled;
            this.settingsExcitationStage3.IsEnabled = isEnabled;
            this.settingsStage1.IsEnabled = isEnabled;
            this.settingsStage2.IsEnabled = isEnabled;
            this.settingsStage3.IsEnabled = isEnabled;

            PeldaRa.Library.Global.application.DoEvents(false);
        }

        /// <summary>
        /// Moves the hardware to the main editor's wavelength. The new value is stored in the setup
        /// and the setups are saved before the move. The difference from the old value pans the
        /// view: moving from 500 to 520 gives deltaX 20, then PanView(20, 0).
        /// </summary>
        public void MoveToSelectedPosition()
        {
            SetStageControlsEnable(false);

            if (SelectedSetup != null)
            {
                double newX = this.ctrlWavelength.Wavelength;
                double deltaX = newX - SelectedSetup.Wavelength;
                SelectedSetup.Wavelength = newX;
                PeldaRa.Hardware.Hardware.SaveSetups();

                // A setup flagged for reset first has its slit values saved and the full setup
                // reapplied, then waits 500 ms before the wavelength move.
                if (SelectedSetup.SetupShouldReset)
                {
                    SaveSlitValues();
                    SelectedSetup.SetSetup(true);
                    Thread.Sleep(500);
                }

                // The excitation stages move with the main stages only when the setup has some and
                // the link is on.
                SelectedSetup.SetWavelength(newX, true, (SelectedSetup.UsedExcitationStages.Count > 0) && this.isExcitationWavelengthConnected);

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.AcquisitionControl != null)
                        this.AcquisitionControl.PanView(deltaX, 0);
                }), System.Windows.Threading.DispatcherPriority.SystemIdle);
            }

            // The refresh and re-enable are queued at ApplicationIdle, which has a higher priority
            // than the SystemIdle pan above, so they run first. Until then the controls stay
            // disabled, even after the calling handler has returned. This block is also queued
            // when no setup is selected, so the controls are always re-enabled.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateRangeValues();
                UpdateSpectrometers();
                UpdateImageSetup();
                SetStageControlsEnable(true);
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }
       

        /// <summary>
        /// The calibration expander is hidden only when the beginner/expert feature is on and the
        /// current user is a beginner. Otherwise it is made visible again, so repeated calls follow
        /// user-mode changes.
        /// </summary>
        void UpdateAdvancedControls()
        {
            this.expanderCalibration.Visibility = Visibility.Visible;

            if ((Library.Global.UseBeginnerExpertMode) && (PeldaRa.Library.Global.CurrentUserMode == Library.UserMode.Beginner))
            {
                this.expanderCalibration.Visibility = Visibility.Hidden;
            }
        }

        #region Private Methods
        /// <summary>
        /// Reruns the selection handler once the control is loaded, because the call made during
        /// construction returned early. Its exceptions are swallowed so that loading continues. It
        /// passes null arguments, which the handler does not read.
        /// </summary>
        private void Settings_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ctrlSetupSelection_SelectionChanged(null, null);
            }
            catch (Exception) { }

            this.ctrlRangeFrom.BorderThickness = new Thickness(0);
            this.ctrlRangeTo.BorderThickness = new Thickness(0);
        }

        /// <summary>
        /// Shows and initializes the acquisition-mode section when the selected detector reports
        /// step-glue or scanning as available. The laser wavelength and unit are passed for its
        /// unit conversions. Any exception, such as one from a missing setup or detector, is
        /// ignored.
        /// </summary>
        private void AcquisitionControl_OnActiveDetectorChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctrlSetupSelection.SelectedSetup.Detector.SettingsBase != null)
                {
                    bool useAsSG = (this.ctrlSetupSelection.SelectedSetup.Detector.SettingsBase.StepGlue != null) &&
                                                (this.ctrlSetupSelection.SelectedSetup.Detector.SettingsBase.StepGlue.IsAvailable);
                    bool useAsCS = (this.ctrlSetupSelection.SelectedSetup.Detector.SettingsBase.Scanning != null) &&
                                                (this.ctrlSetupSelection.SelectedSetup.Detector.SettingsBase.Scanning.IsAvailable);
                    if (useAsSG || useAsCS)
                    {
                        this.ctrlAcquisitionMode.Visibility = Visibility.Visible;
                        this.ctrlAcquisitionMode.Init(this.ctrlSetupSelection.SelectedSetup.Detector.SettingsBase,
                                                                    this.ctrlWavelength.Laserwave, this.ctrlWavelength.Unit);
                    }
                }
            }
            catch (Exception) { }

        }

        private void Settings_Unloaded(object sender, RoutedEventArgs e)
        {
            PeldaRa.Library.Global.UserModeChanged -= Global_UserModeChanged;
        }

        private void Global_UserModeChanged(object sender, RoutedEventArgs e)
        {
            UpdateAdvancedControls();
        }

        /// <summary>
        /// Applies a newly selected setup, or a cleared selection, to the whole panel. It does
        /// nothing until a host is assigned and the panel is not in camera-only mode.
        /// </summary>
        private void ctrlSetupSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.AcquisitionControl == null || this.AcquisitionControl.UseOnlyCameraSettings)
                return;

            // At this point the settings still hold the previous setup's name, because ActiveSetup
            // is overwritten further down, so this unlocks the setup being replaced.
            var previousSetup = Setup.ByName(Library.Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            if (previousSetup != null)
            {
                previousSetup.UnlockSetup();
            }

            // With no selection, the wavelength and stage sections are hidden, the detection
            // panels are cleared, and the active setup name is emptied.
            if (this.ctrlSetupSelection.SelectedSetup == null)
            {
                this.stackStages.Visibility = Visibility.Hidden;
                this.stackWavelength.Visibility = Visibility.Hidden;
                this.stackExcitationWavelength.Visibility = Visibility.Hidden;
                this.stackWavelength2.Visibility = Visibility.Hidden;
                this.settingsStage1.Init(null, null, 0, this);
                this.settingsStage2.Init(null, null, 1, this);
                this.settingsStage3.Init(null, null, 2, this);
                PeldaRa.Library.Global.application.ApplicationSettings.Settings.General.ActiveSetup = "";
            }
            else
            {
                this.stackStages.Visibility = Visibility.Visible;
                
                this.stackWavelength.Visibility = Visibility.Visible;
                this.stackExcitationWavelength.Visibility = (this.ctrlSetupSelection.SelectedSetup.UsedExcitationStages != null) && (this.ctrlSetupSelection.SelectedSetup.UsedExcitationStages.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
                this.stackWavelength2.Visibility = this.ctrlSetupSelection.SelectedSetup.UseSubtractiveStageSeparate ? Visibility.Visible : Visibility.Collapsed;

                this.systemShutter = this.ctrlSetupSelection.SelectedSetup.GetSystemShutter();
                this.systemShutterState = this.ctrlSetupSelection.SelectedSetup.GetShutterState(this.systemShutter);
                if (this.systemShutter != null)
                {
                    this.ctrlExpanderShutter.Visibility = Visibility.Visible;
                }
                else this.ctrlExpanderShutter.Visibility = Visibility.Hidden;

                // Flagging the new setup for reset makes the next MoveToSelectedPosition reapply
                // the full setup, and it shows the warning image.
                this.ctrlSetupSelection.SelectedSetup.SetupShouldReset = true;
                PeldaRa.Library.Global.application.ApplicationSettings.Settings.General.ActiveSetup = this.ctrlSetupSelection.SelectedSetup.Name;
                this.ctrlWavelength.Laserwave = this.ctrlSetupSelection.SelectedSetup.LaserWavelength;
                this.ctrlWavelength.Wavelength = this.ctrlSetupSelection.SelectedSetup.Wavelength;
                this.ctrlWavelength.Unit = PeldaRa.Library.Global.application.ApplicationSettings.DefaultUnit;

                // The excitation link image is hidden when the setup has no excitation stages.
                if (this.ctrlSetupSelection.SelectedSetup.UsedExcitationStages.Count == 0)
                {
                    this.stackWavelengthImageConnection.Visibility = Visibility.Hidden;
                }

                this.ctrlExcitationWavelength.Unit = PeldaRa.Library.Global.application.ApplicationSettings.DefaultUnit;
                this.ctrlExcitationWavelength.Wavelength = this.ctrlSetupSelection.SelectedSetup.WavelengthExitation;

                this.ctrlWavelength2.Unit = PeldaRa.Library.Global.application.ApplicationSettings.DefaultUnit;
                this.ctrlWavelength2.Wavelength = this.ctrlSetupSelection.SelectedSetup.WavelengthSubtractiveStage;
                this.ctrlWavelength2.Laserwave = this.ctrlSetupSelection.SelectedSetup.LaserWavelength;

                // The laser wavelength editor appears only when the setup's light source is found
                // by name and reports CanChange.
                this.stackLaserWavelength.Visibility = Visibility.Hidden;
                this.ctrlLaserWavelength.Wavelength = this.ctrlSetupSelection.SelectedSetup.LaserWavelength;
                LightSource lightSource = LightSource.ByName(ctrlSetupSelection.SelectedSetup.LightSource);
                if (lightSource != null)
                {
                    if (lightSource.CanChange)
                        this.stackLaserWavelength.Visibility = Visibility.Visible;
                }

                // These run after the editors have received the setup's values, because
                // UpdateRangeValues reads from ctrlWavelength.
                UpdateRangeValues();
                UpdateSpectrometers();
                UpdateImageSetup();

                // The calibration control is re-initialized for the new setup only when a
                // calibration is already selected.
                if (this.ctrlCalib.SelectedCalibration != null)
                {
                    this.ctrlCalib.Init(this.ctrlSetupSelection.SelectedSetup);
                }
                // The corrections control is un-initialized before its setup is swapped, then
                // initialized again.
                this.ctrlCorrections.UnInit();
                this.ctrlCorrections.Setup = this.ctrlSetupSelection.SelectedSetup;
                this.ctrlCorrections.Init();

                // A failure to open the spectrometers only adds a message; the remaining steps
                // still run.
                if (!this.ctrlSetupSelection.SelectedSetup.TryOpenSpecs())
                    PeldaRa.Library.Global.application.UserInterface.AddMessage("Failed to open spectrometers for this setup. Please make sure all used spectrometers are switched on!");

                // SetupChanged is raised before the detector is linked back to the setup and its
                // data-file settings are loaded.
                if (SetupChanged != null) SetupChanged(new SetupChangedEventArgs(this.ctrlSetupSelection.SelectedSetup));

                if ((this.ctrlSetupSelection.SelectedSetup != null) && (this.ctrlSetupSelection.SelectedSetup.Detector != null))
                {
                    this.ctrlSetupSelection.SelectedSetup.Detector.Setup = this.ctrlSetupSelection.SelectedSetup;
                    this.ctrlDataFile.LoadSettings(this.ctrlSetupSelection.SelectedSetup.Detector);
                }
            }
        }

        /// <summary>
        /// Sets the caption to match the new unit; units not listed leave the caption unchanged.
        /// The unit is then copied to the excitation and subtractive editors and stored as the
        /// default. After that the range is recomputed, the host's document status is updated,
        /// UnitChanged is raised, and the acquisition-mode units are updated when the detector
        /// supports step-glue or scanning.
        /// </summary>
        private void ctrlWavelength_UnitChanged(PeldaRa.Controls.Editors.UnitChangedEventArgs e)
        {
            switch (e.Unit)
            {
                case PeldaRa.Library.Math.Unit.Nanometer: this.ctrlWavelengthText.Text = "Wavelength"; break;
                case PeldaRa.Library.Math.Unit.absWavenumber: this.ctrlWavelengthText.Text = "Wavenumbers"; break;
                case PeldaRa.Library.Math.Unit.relWavenumber: this.ctrlWavelengthText.Text = "Wavenumbers"; break;
                case PeldaRa.Library.Math.Unit.ElectronVolt: this.ctrlWavelengthText.Text = "Energy"; break;
                case PeldaRa.Library.Math.Unit.Manual: this.ctrlWavelengthText.Text = "Numbers"; break;
            }
            this.ctrlExcitationWavelength.Unit = e.Unit;
            this.ctrlWavelength2.Unit = e.Unit;

            PeldaRa.Library.Global.application.ApplicationSettings.DefaultUnit = e.Unit;
            UpdateRangeValues();
            this.AcquisitionControl.UpdateDocumentStatus();
            UnitChanged?.Invoke(new UnitChangedEventArgs(this.ctrlWavelength.Unit));

            if ((this.ctrlSetupSelection.SelectedSetup != null) && (this.ctrlSetupSelection.SelectedSetup.Detector != null) && (this.ctrlSetupSelection.SelectedSetup.Detector.SettingsBase != null))
            {
                bool useAsSG = (this.ctrlSetupSelection.SelectedSetup.Detector.SettingsBase.StepGlue != null) &&
                                            (this.ctrlSetupSelection.SelectedSetup.Detector.SettingsBase.StepGlue.IsAvailable);
                bool useAsCS = (this.ctrlSetupSelection.SelectedSetup.Detector.SettingsBase.Scanning != null) &&
                                            (this.ctrlSetupSelection.SelectedSetup.Detector.SettingsBase.Scanning.IsAvailable);
                if (useAsSG || useAsCS)
                {
                    this.ctrlAcquisitionMode.UpdateUnits(this.ctrlWavelength.Laserwave, this.ctrlWavelength.Unit);
                }
            }
        }

        private void ctrlWavelength2_UnitChanged(PeldaRa.Controls.Editors.UnitChangedEventArgs e)
        {
           
        }

        /// <summary>
        /// Sets only the excitation caption; the unit itself is set by the main editor's handler.
        /// </summary>
        private void ctrlExcitationWavelength_UnitChanged(PeldaRa.Controls.Editors.UnitChangedEventArgs e)
        {
            switch (e.Unit)
            {
                case PeldaRa.Library.Math.Unit.Nanometer: this.ctrlExcitationWavelengthText.Text = "Exitation Wavelength"; break;
                case PeldaRa.Library.Math.Unit.absWavenumber: this.ctrlExcitationWavelengthText.Text = "Wavenumbers"; break;
                case PeldaRa.Library.Math.Unit.relWavenumber: this.ctrlExcitationWavelengthText.Text = "Wavenumbers"; break;
                case PeldaRa.Library.Math.Unit.ElectronVolt: this.ctrlExcitationWavelengthText.Text = "Energy"; break;
                case PeldaRa.Library.Math.Unit.Manual: this.ctrlExcitationWavelengthText.Text = "Numbers"; break;
            }
        }

        /// <summary>
        /// Handles committed edits from the three wavelength editors, told apart by sender.
        /// UseSpecSpecial is cleared first for each of them.
        /// </summary>
        private void ctrlWavelength_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            this.ctrlSetupSelection.SelectedSetup.UseSpecSpecial = false;

            if (sender == this.ctrlWavelength)
            {
                // The excitation editor receives Value, which is in the display unit, while the
                // subtractive editor receives Wavelength. The full move then follows.
                if (this.isExcitationWavelengthConnected) this.ctrlExcitationWavelength.Value = this.ctrlWavelength.Value;
                this.ctrlWavelength2.Wavelength = this.ctrlWavelength.Wavelength;
                MoveToSelectedPosition();
            }
            else if (sender == this.ctrlWavelength2)
            {
                SetStageControlsEnable(false);

                if (SelectedSetup != null)
                {
                    double newWavelength2 = this.ctrlWavelength2.Wavelength;
                    // Moves only the second detection stage, so the setup needs at least two used
                    // stages here.
                    SelectedSetup.SetWavelength(SelectedSetup.UsedStages[1], newWavelength2);
                    SelectedSetup.WavelengthSubtractiveStage = newWavelength2;

                    PeldaRa.Hardware.Hardware.SaveSetups();
                }

                SetStageControlsEnable(true);
            }
            else if (sender == this.ctrlExcitationWavelength)
            {
                SetStageControlsEnable(false);

                if (SelectedSetup != null)
                {
                    double newWavelengthExcitation = this.ctrlExcitationWavelength.Wavelength;
                    // Moves the excitation stages, then stores the value and saves the setups.
                    SelectedSetup.SetExitationWavelength(newWavelengthExcitation);
                    SelectedSetup.WavelengthExitation = newWavelengthExcitation;

                    PeldaRa.Hardware.Hardware.SaveSetups();
                }

                SetStageControlsEnable(true);
            }
        }

        /// <summary>
        /// Live preview while typing or dragging: the pending value is converted to nanometres,
        /// using the laser wavelength, and the range fields are updated without moving the
        /// hardware.
        /// </summary>
        private void ctrlWavelength_ValueChanging(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            double x = e.Value;
            UpdateRangeValues(Conversion.ChangeUnit(x, this.ctrlWavelength.Unit, PeldaRa.Library.Math.Unit.Nanometer, this.ctrlWavelength.Laserwave));
        }

        private void btnSaveLaserWavelength_Click(object sender, RoutedEventArgs e)
        {
            this.ctrlSetupSelection.SelectedSetup.LaserWavelength = this.ctrlLaserWavelength.Wavelength;
            PeldaRa.Hardware.Hardware.SaveHardware();
        }

        /// <summary>
        /// Stores the mode chosen in the combobox on the shutter and saves the hardware. The
        /// AlwaysOpen and AlwaysClosed modes also drive the shutter at once; other modes leave its
        /// state as it is. Exceptions are ignored.
        /// </summary>
        private void ctrlShutterMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.systemShutter != null)
            {
                try
                {
                    eShutterMode mode = (eShutterMode)this.ctrlShutterModeSelection.SelectedIndex;
                    this.ctrlSetupSelection.SelectedSetup.SetShutterMode(this.systemShutter, mode);

                    PeldaRa.Hardware.Hardware.SaveHardware();

                    switch (mode)
                    {
                        case eShutterMode.AlwaysOpen: this.ctrlSetupSelection.SelectedSetup.SetShutter(this.systemShutter, ShutterState.open, false); break;
                        case eShutterMode.AlwaysClosed: this.ctrlSetupSelection.SelectedSetup.SetShutter(this.systemShutter, ShutterState.closed, false); break;
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Pressing Enter in From or To searches for the center wavelength whose computed low or
        /// high edge equals the typed value. Each of 100 fixed passes sets WavelengthCalculation,
        /// measures the gap to the target edge, and moves the center by half that gap. For example,
        /// with a target low edge of 500 and a computed low of 480, the center moves from 500 to
        /// 510. If the edge follows one to one, the next gap is 10 and the center goes to 515,
        /// approaching 520.
        /// </summary>
        private void ctrlRange_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            if (sender == this.ctrlRangeFrom)
            {
                double low = Conversion.ChangeUnit(this.ctrlRangeFrom.Value, this.ctrlWavelength.Unit, PeldaRa.Library.Math.Unit.Nanometer, this.ctrlWavelength.Laserwave);

                int cycles = 100;
                double validWavelength = low;

                try
                {
                    if (this.ctrlSetupSelection.SelectedSetup != null)
                    {
                        this.ctrlWavelength.Laserwave = this.ctrlSetupSelection.SelectedSetup.LaserWavelength;
                        for (int i = 0; i < cycles; i++)
                        {
                            this.ctrlSetupSelection.SelectedSetup.WavelengthCalculation = validWavelength;

                            double calcRange = System.Math.Abs(this.ctrlSetupSelection.SelectedSetup.HighWavelength - this.ctrlSetupSelection.SelectedSetup.LowWavelength);
                            // A zero-width computed range aborts the search and leads to the
                            // message below.
                            if (calcRange == 0) throw new Exception();

                            double toMove = low - this.ctrlSetupSelection.SelectedSetup.LowWavelength;
                            validWavelength += toMove / 2;
                        }

                        // The found center is put into the editor, previewed, and then moved to.
                        this.ctrlWavelength.Wavelength = validWavelength;

                        UpdateRangeValues(validWavelength);
                        MoveToSelectedPosition();
                    }
                }
                catch
                {
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Exclamation, "Calculating the center position failed. Please make sure that the settings in 'System-Setup' are correct for this setup!");
                }
            }
            else if (sender == this.ctrlRangeTo)
            {
                // Mirror of the From branch, matching the computed high edge to the typed To
                // value.
                double high = Conversion.ChangeUnit(this.ctrlRangeTo.Value, this.ctrlWavelength.Unit, PeldaRa.Library.Math.Unit.Nanometer, this.ctrlWavelength.Laserwave);

                int cycles = 100;
                double validWavelength = high;

                try
                {
                    if (this.ctrlSetupSelection.SelectedSetup != null)
                    {
                        this.ctrlWavelength.Laserwave = this.ctrlSetupSelection.SelectedSetup.LaserWavelength;

                        for (int i = 0; i < cycles; i++)
                        {
                            this.ctrlSetupSelection.SelectedSetup.WavelengthCalculation = validWavelength;

                            double calcRange = System.Math.Abs(this.ctrlSetupSelection.SelectedSetup.HighWavelength - this.ctrlSetupSelection.SelectedSetup.LowWavelength);
                            if (calcRange == 0) throw new Exception();

                            double toMove = high - this.ctrlSetupSelection.SelectedSetup.HighWavelength;
                            validWavelength += toMove / 2;
                        }

                        this.ctrlWavelength.Wavelength = validWavelength;

                        UpdateRangeValues(validWavelength);
                        MoveToSelectedPosition();
                    }
                }
                catch
                {
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Exclamation, "Calculating the center position failed. Please make sure that the settings in 'System-Setup' are correct for this setup!");
                }
            }
        }

        private void ctrlRange_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ctrlRange_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {

            }
        }

        /// <summary>
        /// Toggles the link between the main and excitation wavelengths and swaps the icon between
        /// its closed and opened images.
        /// </summary>
        private void ctrlWavelengthImageConnection_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.isExcitationWavelengthConnected = !this.isExcitationWavelengthConnected;
            if (this.isExcitationWavelengthConnected) this.ctrlWavelengthImageConnection.Source = Library.Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionClosed.png").Source;
            else this.ctrlWavelengthImageConnection.Source = Library.Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionOpened.png").Source;
        }
        #endregion
    }
}
