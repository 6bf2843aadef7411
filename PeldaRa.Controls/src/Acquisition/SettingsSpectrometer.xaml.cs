/*
 * Shows and edits one stage's spectrometer settings: the wavelength offset, the stage's system
 * offset and the widths of the motorized entrance and exit slits. Init must run first. It stores
 * the spectrometer and the owning Settings control at once, but fills setup, stage and slit
 * references later on the dispatcher, so the handlers check for null before acting. Edits go
 * straight to the hardware through SetWavelength or a slit Position, and the save buttons write
 * values into the setup objects and persist hardware and setups. The system-offset search moves
 * the last used stage, acquiring frames and shifting the offset until a peak sits on a fixed
 * detector pixel; it shares the doLoop flag with a cancellable info window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Threading.Tasks;
using PeldaRa.Library;
using PeldaRa.Hardware;
using PeldaRa.Hardware.Setup;
using PeldaRa.Hardware.Spectrometer;
using State = PeldaRa.Hardware.Spectrometer.SlitState;
using VoidDelegate = PeldaRa.Library.VoidDelegate;
using Frame = PeldaRa.Document.Frame;
using PeldaRa.Document;


namespace PeldaRa.Controls.Acquisition
{
    /// <summary>
    /// Interaktionslogik für SettingsSpectrometer.xaml
    /// </summary>
	public partial class SettingsSpectrometer : UserControl
	{
		#region Private Members

		/// <summary>
		/// Spectrometer passed to Init; while it is null the control stays collapsed and every
		/// value handler returns without touching hardware.
		/// </summary>
		private Spectrometer       spec         = null;
        /// <summary>
        /// Owning Settings control, used for the current wavelength position, the acquisition
        /// control and enabling or disabling the stage controls around hardware moves.
        /// </summary>
        private Settings           settingsControl = null;

        /// <summary>
        /// Setup, stage and slit references are assigned only inside the deferred Init callback, so
        /// they stay null until the dispatcher reaches idle priority.
        /// </summary>
        private Setup              setup        = null;
        private Stage              stage        = null;
        /// <summary>
        /// Slits stay null when the port selected by the stage's mirror has no motorized slit; in
        /// that case the slit editor is collapsed.
        /// </summary>
        private Slit               entranceSlit = null;
		private Slit               exitSlit     = null;

        /// <summary>
        /// Ascending ladder of exposure times in milliseconds; TryToOptimizeExposureTime moves
        /// through it one index at a time.
        /// </summary>
        private double[]           possibleExposureTimes = new double[] { 0, 100, 1000, 2000, 3000 };
        // ExposureTime limits are governed by the combination of light source linearity + photodetector linearity(!)
        
        private bool               doLoop       = false;

		#endregion


		#region Construction

		/// <summary>
		/// Default constructor
		/// </summary>
        public SettingsSpectrometer()
		{
			this.InitializeComponent();
            // Loaded and Unloaded add and remove the global user-level subscription, which shows
            // or hides the admin-only offset editor.
            Loaded += new RoutedEventHandler(Settings_Loaded);
            Unloaded += new RoutedEventHandler(Settings_Unloaded);
        }

        /// <summary>
        /// Centres a spectral peak on the middle detector pixel by changing the last used stage's
        /// offset. It zeroes the offset, moves to the wavelength and acquires a frame. Then it
        /// corrects the offset by half-pixel steps until the peak reaches the centre, the run is
        /// cancelled, or 40 corrections have been made. It returns false when a peak or an
        /// acquisition is missing, and otherwise true, including after a cancel or the 40-step cap,
        /// both of which restore the old offset.
        /// </summary>
        private bool DoLastSpecJob(double wavelength)
        {
            if (setup == null || setup.UsedStages.Count == 0 || setup.UsedStages[setup.UsedStages.Count - 1].Spectrometer == null)
                return false;
            Stage lastStage = setup.UsedStages[setup.UsedStages.Count - 1];

            Spectrometer spec = lastStage.Spectrometer;
            if (spec == null)
                return false;

            // Reset the stage offset
            double? tmpOffset = lastStage.Offset;
            // The offset is zeroed so the first frame shows the uncorrected position; tmpOffset
            // keeps the old value for restoring on loss or cancel.
            lastStage.Offset = 0;

            // Running acquisition is stopped before the settings panel and the spectrometer itself
            // are driven to the target wavelength with zero offset.
            settingsControl.AcquisitionControl.AcquireStop();
            settingsControl.AcquisitionControl.SettingsControl.WavelengthPosition = wavelength;
            settingsControl.AcquisitionControl.SettingsControl.MoveToSelectedPosition();
            spec.SetWavelength(setup, wavelength, 0, true);

            if (!AcquireOneFrame() || settingsControl.AcquisitionControl.Document == null || !settingsControl.AcquisitionControl.Document.HasData)
                return false;

            // Example: with xDim 1024 the search pixel is 511, the pixel just left of the centre.
            int spectralSearchPixel = settingsControl.AcquisitionControl.Document.xDim / 2 - 1;
            settingsControl.AcquisitionControl.CursorPosition = new Point3D(spectralSearchPixel, 0, 0);

            // checkSignal rejects peaks that are too weak or close to saturation, so a bad
            // exposure shows up here as null.
            int? peakPosition = GetPeakPosition(spectralSearchPixel, true);
            if (peakPosition == null)
            {
                if (doLoop)                
                {
                    // Exposure tuning runs only while the search is active (not cancelled);
                    // otherwise a missing peak ends the job.
                    if (!TryToOptimizeExposureTime(spectralSearchPixel))
                        return false;
                }
                else
                    return false;
            }            

            // If the peak already sits on the search pixel, the method returns true and leaves the
            // stage offset at the zero set above.
            peakPosition = GetPeakPosition(spectralSearchPixel, true);
            if (peakPosition != null && peakPosition == spectralSearchPixel)
                return true;

            // The first offset guess is the calibration gap between centre and peak. Example:
            // centre 500.0 nm and peak pixel 500.4 nm give deltaCal -0.4 and a new offset of +0.4.
            double deltaCal = settingsControl.AcquisitionControl.Document.xCalibration.ValueArray[spectralSearchPixel] -
                              settingsControl.AcquisitionControl.Document.xCalibration.ValueArray[(int)peakPosition];
            double newOffsetValue = -deltaCal;

            // calc steps
            double xEndDelta = Math.Abs(settingsControl.AcquisitionControl.Document.xCalibration.ValueArray[spectralSearchPixel] -
                                         settingsControl.AcquisitionControl.Document.xCalibration.ValueArray[spectralSearchPixel + 1]);

            double xNegativeDelta = xEndDelta / 2;
            
            // The cap on correction steps keeps a peak that oscillates around the centre from
            // looping forever.
            int maxLoop = 40;

            int loopedSearch = 0;
            do
            {                
                // doLoop is checked before each hardware move, and a cancel from the info window
                // clears it between frames.
                if (!doLoop)  // Cancelled ?
                    break;

                // update spectrometer
                spec.SetWavelength(setup, wavelength, newOffsetValue, true);

                // aqcuire data
                if (!AcquireOneFrame() || settingsControl.AcquisitionControl.Document == null || !settingsControl.AcquisitionControl.Document.HasData)
                    return false;

                // No signal check here, so only a lost peak stops the loop; in that case the
                // original offset is restored.
                peakPosition = GetPeakPosition(spectralSearchPixel);
                if (peakPosition == null)
                {
                    if (tmpOffset != null)
                        lastStage.Offset = (double)tmpOffset;
                    return false;
                }

                if (peakPosition == spectralSearchPixel)
                    break;

                // correct offset
                loopedSearch++;
                // Reaching the cap clears doLoop, which both ends the loop and makes the code
                // below restore the original offset.
                if (loopedSearch >= maxLoop)
                {
                    doLoop = false;
                    break;
                }

                // A peak right of the centre raises the offset by half a pixel, and a peak to the
                // left lowers it.
                if (peakPosition > spectralSearchPixel)
                    newOffsetValue += xNegativeDelta;
                else
                    newOffsetValue -= xNegativeDelta;
            }
            while (peakPosition != spectralSearchPixel && doLoop);            

            // A centred peak keeps the found offset; a cancel or the cap then overrides it with
            // the stored original.
            if (peakPosition == spectralSearchPixel)
            {
                lastStage.Offset = newOffsetValue;
            }
            if (doLoop == false && tmpOffset != null)
            {
                lastStage.Offset = (double)tmpOffset;
            }

            // Refreshes the spectrometer displays so they show the new stage offset.
            settingsControl.AcquisitionControl.SettingsControl.UpdateSpectrometers();
            return true;
        }

        /// <summary>
        /// Starts a single-shot acquisition and pumps UI messages until the selected detector
        /// reports finished. That pumping also lets the cancel button run. In this code it returns
        /// true every time.
        /// </summary>
        private bool AcquireOneFrame()
        {
            settingsControl.AcquisitionControl.AcquireSingleShot(false);
            while (!settingsControl.AcquisitionControl.SelectedDetector.IsFinished)
            {
                PeldaRa.Library.Global.application.DoEvents(false);
            }
            return true;
        }

        /// <summary>
        /// Finds a peak near xPos in a background-subtracted clone of the first frame, so the
        /// document's data is not changed. The search returns -1 for no peak, which maps to null.
        /// With checkSignal, the peak height above the frame minimum must be from 150 to 55000
        /// counts, otherwise null.
        /// </summary>
        private int? GetPeakPosition(int xPos, bool checkSignal = false)
        { 
            if (settingsControl.AcquisitionControl.Document == null || !settingsControl.AcquisitionControl.Document.HasData)
                return null;


            int searchPixel = xPos;
            Frame newFrame = settingsControl.AcquisitionControl.Document.FirstFrame.Clone();
            newFrame.SubtractBackground(50, false, true, 5, 10, false);

            int peakPosition = newFrame.SearchPeakPosition(searchPixel, 0, 20, 0);
            if (peakPosition != -1)
            {
                if (checkSignal)
                {
                    double lowest = newFrame.MinValue;
                    double value = newFrame.GetValueAt(peakPosition, 0, double.NaN) - lowest;
                    if (value < 150) // Too LOW ?
                        return null; 
                    if (value > 55000) // 16 bit dector, 60.000 is almost allready oversaturation !
                        return null;
                }
                return peakPosition;
            }
            return null;
        }

        /// <summary>
        /// Finds the ladder index of the detector's current exposure time and then steps it up or
        /// down until the peak height is in range. Below the first entry maps to 0, above the last
        /// to the last index, and an exact match maps to its own index. Otherwise the lower
        /// neighbour is used, so 1500 ms gives index 1 (1000) and 2500 ms gives index 2.
        /// </summary>
        private bool TryToOptimizeExposureTime(int searchPixel)
        { 
            int? peakPosition = GetPeakPosition(searchPixel);
            if (peakPosition == null)
                return false;

            double? exposureTime = settingsControl.AcquisitionControl.SelectedDetector.ExposureTimeInMilliseconds;
            if (exposureTime == null)
                return false;

            int actIndex = -1;
            if (exposureTime <= possibleExposureTimes[0])
                actIndex = 0;
            
            if (exposureTime >= possibleExposureTimes[possibleExposureTimes.Length-1])
                actIndex = possibleExposureTimes.Length - 1;

            if (actIndex == -1)
            {
                for (int i = 0; i < possibleExposureTimes.Length-1; i++)
                {
                    if (exposureTime == possibleExposureTimes[i])
                    {
                        actIndex = i;
                        break;
                    }
                }
            }
            if (actIndex == -1)
            {
                for (int i = 0; i < possibleExposureTimes.Length - 1; i++)
                {
                    if (exposureTime > possibleExposureTimes[i] && exposureTime < possibleExposureTimes[i+1])
                    {
                        actIndex = i;
                        break;
                    }
                }
            }
            
            // Each pass measures the current document: the height comes from its own
            // background-subtracted clone and the position from GetPeakPosition.
            do 
            {
                Frame newFrame = settingsControl.AcquisitionControl.Document.FirstFrame.Clone();
                newFrame.SubtractBackground(50, false, true, 5, 10, false);

                peakPosition = GetPeakPosition(searchPixel);
                if (peakPosition == null)
                    return false;

                double lowest = newFrame.MinValue;
                double value = newFrame.GetValueAt((int)peakPosition, 0, double.NaN) - lowest;

                // The accepted band of 300 to 40000 lies inside the 150 to 55000 band that
                // GetPeakPosition checks, so a tuned exposure also passes that signal check.
                if( value < 300 )     // to LOW ?
                {
                    actIndex++;
                    // Stepping past either end of the ladder means no exposure fits, so the method
                    // gives up with false.
                    if (actIndex >= possibleExposureTimes.Length)
                        return false;
                }
                else if (value > 40000)  // to HIGH ?
                {
                    actIndex--;
                    if (actIndex < 0 )
                        return false;
                }
                else
                    return true;

                // New ExposureTime & try again
                settingsControl.AcquisitionControl.SelectedDetector.ExposureTimeInMilliseconds = possibleExposureTimes[actIndex];
                // A new frame is needed at the new exposure before the next height check.
                if (!AcquireOneFrame() || settingsControl.AcquisitionControl.Document == null || !settingsControl.AcquisitionControl.Document.HasData)
                    return false;

            } while (doLoop);

            return false;
        }
                
        #endregion

        #region Public Interface

        /// <summary>
        /// GroupBox header text
        /// </summary>
        public object Header
        {
            // Passes straight through to the group box header.
            get { return ctrlGroup.Header; }
            set { ctrlGroup.Header = value; }
        }

        /// <summary>
        /// Offset visibility flag
        /// </summary>
        public Boolean IsOffsetVisible
        {
            // Collapsed and Hidden both read as false; setting false always collapses.
            get 
            {
                if (ctrlOffset.Visibility == Visibility.Visible)
                    return true;
                return false; 
            }
            set 
            {
                if (value == true) 
                    ctrlOffset.Visibility = Visibility.Visible; 
                else
                    ctrlOffset.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Initializes the settings. This method has to be called to make the settings valid.
        /// </summary>
        /// <param name="stage">The stage connected with the spectrometer</param>
        /// <param name="spectrometer">spectrometer object connected with stage</param>
        /// <param name="StageNumber">The zero based number of the stage connected with the spectrometer</param>
        /// <param name="settingsControl">The settings control owning this control</param>
        public void Init(Stage stage, Spectrometer spectrometer, int StageNumber, Settings settingsControl)
        {
            // The spectrometer and owner are stored at once; if either is missing the control
            // hides and the deferred setup never runs.
            spec = spectrometer;
            this.settingsControl = settingsControl;
            if (spec == null || settingsControl == null)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            // The rest of the setup is queued at SystemIdle priority, so it runs after pending UI
            // work and after Init returns.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (Action)(() =>
            {
                Visibility = Visibility.Visible;
                setup = settingsControl.SelectedSetup;
                if (setup == null)
                    return;

                this.stage = stage;
                if (stage == null)
                    return;

                // The system-offset popup appears only for the stage whose number is the last
                // index of setup.Stages.
                if (StageNumber == setup.Stages.Count - 1)
                    ctrlPopupSystemOffset.Visibility = Visibility.Visible;
                else
                    ctrlPopupSystemOffset.Visibility = Visibility.Collapsed;

                ctrlSystemOffset.Value = stage.Offset;



                // Shows the linearized offset for this stage at the current wavelength, or 0 when
                // the setup has none.
                double? linearizedOffset = setup.GetLinearizedOffsetValue(StageNumber, settingsControl.WavelengthPosition);
                if (linearizedOffset != null)
                    ctrlOffset.Value = (double)linearizedOffset;
                else
                    ctrlOffset.Value = 0;

                // The offset editor is visible only to admin-level users; Global_UserLevelChanged
                // repeats this check when the level changes.
                if (Global.application.CheckUserLevel(PeldaRa.Library.PlugInSystem.UserLevels.Admin, false))
                    stackOffset.Visibility = Visibility.Visible;
                else
                    stackOffset.Visibility = Visibility.Collapsed;

                // The && parts bind tighter than ||, so each line is one port case: the editor
                // shows only if the mirror selects a port whose entrance slit is motorized. The
                // slit's MaxWidth then sets the editor's upper limit.
                if (stage.MirrorEntranceState == MirrorPosition.Front && spec.SlitEntranceFront.State == State.isMotorized ||
                    stage.MirrorEntranceState == MirrorPosition.Side && spec.SlitEntranceSide.State == State.isMotorized)
                {

                    switch (stage.MirrorEntranceState)
                    {
                        case MirrorPosition.Front:
                            entranceSlit = spec.SlitEntranceFront;
                            ctrlSlitEntrance.Value = stage.SlitEntranceFrontValue;
                            ctrlSlitEntrance.MaxValue = spectrometer.SlitEntranceFront.MaxWidth;
                            break;
                        case MirrorPosition.Side:
                            entranceSlit = spec.SlitEntranceSide;
                            ctrlSlitEntrance.Value = stage.SlitEntranceSideValue;
                            ctrlSlitEntrance.MaxValue = spectrometer.SlitEntranceSide.MaxWidth;
                            break;
                    }
                    stackSlitEntrance.Visibility = Visibility.Visible;
                }
                else
                {
                    entranceSlit = null;
                    stackSlitEntrance.Visibility = Visibility.Collapsed;
                }

                // Same port test and editor setup for the exit slit.
                if (stage.MirrorExitState == MirrorPosition.Front && spec.SlitExitFront.State == State.isMotorized ||
                    stage.MirrorExitState == MirrorPosition.Side && spec.SlitExitSide.State == State.isMotorized)
                {

                    switch (stage.MirrorExitState)
                    {
                        case MirrorPosition.Front:
                            exitSlit = spec.SlitExitFront;
                            ctrlSlitExit.Value = stage.SlitExitFrontValue;
                            ctrlSlitExit.MaxValue = spectrometer.SlitExitFront.MaxWidth;
                            break;
                        case MirrorPosition.Side:
                            exitSlit = spec.SlitExitSide;
                            ctrlSlitExit.Value = stage.SlitExitSideValue;
                            ctrlSlitExit.MaxValue = spectrometer.SlitExitSide.MaxWidth;
                            break;
                    }
                    stackSlitExit.Visibility = Visibility.Visible;
                }
                else
                {
                    exitSlit = null;
                    stackSlitExit.Visibility = Visibility.Collapsed;
                }
            }));
		}

        /// <summary>
        /// Saves the offset value 
        /// </summary>
        public void SaveOffsetValue()
        {
            // Stores the offset under the current wavelength rounded to 3 decimals, e.g. 532.04567
            // becomes 532.046, so nearby positions share one entry.
            if (setup == null || spec == null)
                return;

            double key = Math.Round(settingsControl.WavelengthPosition, 3);
            setup.SetOffsetValue(spec, key, ctrlOffset.Value);
        }

        /// <summary>
        /// Writes the system offset as a string into the setup object matching the spectrometer's
        /// hardware ID. Saving to disk is left to the button handler.
        /// </summary>
        public void SaveSystemOffsetValue()
        {
            if (setup == null || stage == null || spec == null)
                return;
            PeldaRa.Hardware.Setup.Object obj = setup.GetObjectByID(spec.HardwareID);

            if (obj != null)
            {
                obj.SetValue("Offset", ctrlSystemOffset.Value.ToString());
            }
        }
        /// <summary>
        /// Saves the slit settings
        /// </summary>
        public void SaveSlitValues()
        {
            if (setup == null || spec == null)
                return;

            // Slit widths go both into the setup object, keyed by mirror state, and into the stage
            // properties; any non-Front state is stored as Side.
            PeldaRa.Hardware.Setup.Object obj = setup.GetObjectByID(spec.HardwareID);
            if (obj != null)
            {
                if (stage.MirrorEntranceState == MirrorPosition.Front)
                    obj.SetValue("SlitEntranceFrontValue", ctrlSlitEntrance.Value.ToString());
                else
                    obj.SetValue("SlitEntranceSideValue", ctrlSlitEntrance.Value.ToString());

                if (stage.MirrorExitState == MirrorPosition.Front)
                    obj.SetValue("SlitExitFrontValue", ctrlSlitExit.Value.ToString());
                else
                    obj.SetValue("SlitExitSideValue", ctrlSlitExit.Value.ToString());
            }

            if (stage.MirrorEntranceState == MirrorPosition.Front)
                stage.SlitEntranceFrontValue = ctrlSlitEntrance.Value;
            else
                stage.SlitEntranceSideValue = ctrlSlitEntrance.Value;

            if (stage.MirrorExitState == MirrorPosition.Front)
                stage.SlitExitFrontValue = ctrlSlitExit.Value;
            else
                stage.SlitExitSideValue = ctrlSlitExit.Value;
        }
		#endregion

		#region Event Handling

		#region User Level

        private void Settings_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps repeated Loaded events from subscribing the handler
            // twice.
            Global.UserLevelChanged -= new RoutedEventHandler(Global_UserLevelChanged);
            Global.UserLevelChanged += new RoutedEventHandler(Global_UserLevelChanged);
        }

        private void Settings_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing on unload stops the static event from calling into this control once
            // it is gone.
            Global.UserLevelChanged -= new RoutedEventHandler(Global_UserLevelChanged);
        }

        private void Global_UserLevelChanged(object sender, RoutedEventArgs e)
        {
            if (Global.application.CheckUserLevel(PeldaRa.Library.PlugInSystem.UserLevels.Admin, false))
                stackOffset.Visibility = Visibility.Visible;
            else
                stackOffset.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Changing





        /// <summary>
        /// After storing the offset, the setup is marked for reset and both hardware and setups are
        /// written out.
        /// </summary>
        private void btnSaveOffset_Click(object sender, RoutedEventArgs e)
        {
            if (setup == null)
                return;

            SaveOffsetValue();

            setup.SetupShouldReset = true;
            PeldaRa.Hardware.Hardware.SaveHardware();
            PeldaRa.Hardware.Hardware.SaveSetups();
        }

        private void btnSaveSystemOffset_Click(object sender, RoutedEventArgs e)
        {
            if (setup == null)
                return;

            SaveSystemOffsetValue();

            setup.SetupShouldReset = true;
            PeldaRa.Hardware.Hardware.SaveHardware();
            PeldaRa.Hardware.Hardware.SaveSetups();
        }

        /// <summary>
        /// The new system offset goes to the stage, then the current wavelength is reapplied with
        /// the current offset. Stage controls stay disabled during the move.
        /// </summary>
        private void ctrlSystemOffset_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            if (spec != null && settingsControl!= null && setup != null)
            {
                settingsControl.SetStageControlsEnable(false);
                stage.Offset = ctrlSystemOffset.Value;
                spec.SetWavelength(setup, settingsControl.WavelengthPosition, ctrlOffset.Value, false);
                settingsControl.SetStageControlsEnable(true);
            }
        }

        /// <summary>
        /// Runs the system-offset search at wavelength 0. It clears the offset entry keyed at 0 and
        /// moves the panel to 0, narrows a visible entrance slit to 10, shows a cancellable window
        /// and runs DoLastSpecJob. Afterwards it restores the slit width and closes the window.
        /// </summary>
        private void btnSearchSystemOffset_Click(object sender, RoutedEventArgs e)
        {
            double destWavelengthPos = 0;
            int entranceSlitPos = ctrlSlitEntrance.Value;

            // 1. Set offset to zero
            setup.SetOffsetValue(spec, 0, 0);  // WavelengthValue's must match ! as e.g. WavelengthPosition is updated later !

            // 2. Set wavelength to zero
            settingsControl.WavelengthPosition = destWavelengthPos;    // Just for visual feedback !
            // The offset entry is reset before the move so the wavelength key 0 matches the
            // position set here.
            settingsControl.MoveToSelectedPosition();

            if (ctrlSlitEntrance.Visibility == Visibility.Visible)
            {
                ctrlSlitEntrance.Value = 10;
                ctrlSlitEntrance_ValueChanged(null, null);
            }

            // Setting doLoop enables exposure tuning and the correction loop; Wnd_Canceled clears
            // it.
            doLoop = true;
            PeldaRa.Controls.Windows.InfoWindowWithCancel infoWind = new PeldaRa.Controls.Windows.InfoWindowWithCancel();
            infoWind.Canceled += new VoidDelegate(Wnd_Canceled);
            infoWind.Text = "Calibrating System Offset ...";
            infoWind.Show();

            // 3. Search the peak position
            bool result = true;
            bool isFinished = false;
            // The task body marshals the search back onto the UI thread with Dispatcher.Invoke, so
            // DoLastSpecJob runs where it can touch controls. Setups are saved only when it
            // returns true.
            Task task = new Task(() =>
            {
                try
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (DoLastSpecJob(destWavelengthPos))
                            PeldaRa.Hardware.Hardware.SaveSetups();
                        else
                            result = false;
                    });

                }
                catch (Exception ex)
                {
                    // Any exception marks the run as failed.
                    string bl = ex.Message;
                    result = false;
                }
            });

            // The continuation runs on the UI synchronization context and signals the pumping loop
            // below.
            task.ContinueWith(t => {
                isFinished = true;
            }, TaskScheduler.FromCurrentSynchronizationContext());

            task.Start();

            // The handler pumps messages until the continuation sets isFinished, keeping the UI
            // and the cancel button responsive.
            while (!isFinished)
            {
                Global.application.DoEvents(false);
            }

            if (ctrlSlitEntrance.Visibility == Visibility.Visible)
            {
                ctrlSlitEntrance.Value = entranceSlitPos;
                ctrlSlitEntrance_ValueChanged(null, null);
            }            
            infoWind.Close();
            return;
        }

        /// <summary>
        /// A cancel takes effect at the next doLoop check in DoLastSpecJob or
        /// TryToOptimizeExposureTime, not in the middle of an acquisition.
        /// </summary>
        void Wnd_Canceled()
        {
            doLoop = false;
        }

        /// <summary>
        /// The offset is applied to the hardware live but is not saved; btnSaveOffset_Click does
        /// that.
        /// </summary>
        private void ctrlOffset_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            if (spec != null && settingsControl != null && setup != null)
            {
                settingsControl.SetStageControlsEnable(false);
                double newOffset = ctrlOffset.Value;
                spec.SetWavelength(setup, settingsControl.WavelengthPosition, newOffset, false);
                settingsControl.SetStageControlsEnable(true);
            }
        }

        /// <summary>
        /// Each change stores both slit values and then moves the entrance slit motor if a
        /// motorized slit was resolved in Init.
        /// </summary>
        private void ctrlSlitEntrance_ValueChanged(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            if (spec == null || settingsControl == null || setup == null)
                return;
            settingsControl.SetStageControlsEnable(false);
            SaveSlitValues();
            if (entranceSlit != null)
                entranceSlit.Position = ctrlSlitEntrance.Value;
            settingsControl.SetStageControlsEnable(true);
        }

        /// <summary>
        /// Stores slit values and moves the exit slit motor to the new width.
        /// </summary>
        private void ctrlSlitExit_ValueChanged(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            if (spec == null || settingsControl == null || setup == null)
                return;
            settingsControl.SetStageControlsEnable(false);
            SaveSlitValues();
            exitSlit.Position = ctrlSlitExit.Value;
            settingsControl.SetStageControlsEnable(true);
        }

		/// <summary>
		/// Unlike the offset save buttons, this does not mark the setup for reset before
		/// persisting.
		/// </summary>
		private void btnSaveSlit_Click(object sender, RoutedEventArgs e)
		{
			if (setup == null)
				return;
			
			SaveSlitValues();

			PeldaRa.Hardware.Hardware.SaveHardware();
			PeldaRa.Hardware.Hardware.SaveSetups();
		}
		#endregion

		#endregion
    }

}
