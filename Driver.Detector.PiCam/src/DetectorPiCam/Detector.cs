/*
 * Drives a camera through the PiCam wrapper as a DetectorBase implementation. Open starts the
 * camera, loads or reads device Properties and user Settings, and SetupAcquisition pushes a
 * snapshot of those settings into camera parameters through the Setup* steps, commits them, sizes
 * an unmanaged acquisition buffer and, outside OVERWRITE cycle-buffer mode, starts a continuous
 * acquisition. Acquire first applies queued ChangedParameters, which may force a full re-setup,
 * then waits for a readout and slices it per region. AcquireSingleFrame and AcquireFramesOld turn
 * those arrays into Frames with bias subtraction, software binning and pixel-defect repair. The
 * calls share handle, usedSettings, cycleBufferMode, BIASValue, bufferPtr and acquisitionStopped,
 * so Open must succeed before any camera call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DetectorPiCam.Classes;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Windows;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using System.Drawing;

using PeldaRa.Document.Serializable;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using PeldaRa.Controls.Document;
using Task = System.Threading.Tasks.Task;
using System.Windows;
using Application = System.Windows.Application;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using Parameter = PeldaRa.Hardware.Detector.Parameter;
using InfoWindow = PeldaRa.Controls.General.Windows.InfoWindow;

namespace DetectorPiCam
{
	public class Detector : DetectorBase
	{
		#region Fields

		/// <summary>
		/// Each flag starts true and is cleared by its Setup* method on success: SetupCommon,
		/// SetupSensorCustom, SetupRegionOfInterest, SetupReadout and SetupADC clear theirs.
		/// SetupReadout keeps its flag when it returns early for ModeIndex -1.
		/// </summary>
		internal bool setupCommon = true;
		internal bool setupSensorCustom = true;
		internal bool setupSensorCleaning = true;
		internal bool setupRegionOfInterest = true;
		internal bool setupReadout = true;
		internal bool setupADC = true;
		internal bool setupShutter = true;
		internal bool setupTrigger = true;
		/// <summary>
		/// Abort sets this and SetupAcquisition clears it. While it is true, Acquire holds back its
		/// DataLost and error messages, so stopping during a wait does not surface as an error.
		/// AcquireCompleteBuffer does not check it.
		/// </summary>
		private bool acquisitionStopped = false;

		/// <summary>
		/// Device capabilities: ADC qualities with their speeds, gains and bias values, readout,
		/// shutter and trigger modes, sensor size and the AvailableParameters set that every PiCam
		/// SetParameterValue overload checks. LoadProperties sets it to null when no file exists,
		/// and Open then reads it from the detector.
		/// </summary>
		internal Classes.Properties Properties = new Classes.Properties();
		/// <summary>
		/// Snapshot of the settings for the current acquisition. SetupAcquisition replaces it with
		/// customSettings or a clone of Settings, so edits to Settings reach the camera only at the
		/// next setup. The exception is the exposure and shutter changes that Acquire applies live.
		/// </summary>
		internal Classes.Settings usedSettings = new Classes.Settings();

		/// <summary>
		/// Passed to PiCam.OpenCamera in Open.
		/// </summary>
		internal PiCam.PicamCameraID cameraID = new PiCam.PicamCameraID();
		/// <summary>
		/// IntPtr.Zero until Open gets a camera back. Open treats zero as failure.
		/// </summary>
		internal IntPtr handle = IntPtr.Zero;
		/// <summary>
		/// Reloaded from the ExposureCycleBufferMode parameter by SetupAcquisition, Acquire and
		/// AcquireCompleteBuffer. OVERWRITE means no continuous acquisition is started: each frame
		/// comes from a blocking PiCam.Acquire call. Any other mode runs a started acquisition that
		/// Acquire polls.
		/// </summary>
		internal CycleBufferMode cycleBufferMode = CycleBufferMode.NONE;
		/// <summary>
		/// Address of the acquisition buffer given to the device. Zero means none is attached,
		/// which makes CreateCycleBuffer allocate a new one and makes the stop-and-drain steps skip
		/// their wait.
		/// </summary>
		internal IntPtr bufferPtr = IntPtr.Zero;
		internal int bufferSize = 0;
		/// <summary>
		/// Owns the unmanaged memory behind bufferPtr. FreeAll on it releases every block it holds.
		/// </summary>
		private UnmanagedMemory bufferMemory = new UnmanagedMemory();

		/// <summary>
		/// CheckDisplayMode does nothing unless this is true.
		/// </summary>
		internal bool ROIMode_Changed = false;

		/// <summary>
		/// Offset subtracted from every raw pixel when frames are built. SetupADC resets it to 0
		/// and takes it from the selected speed's BIASValues at the gain index.
		/// </summary>
		internal int BIASValue = 0;

		internal bool isDemoCamera = false;

		/// <summary>
		/// Lock target for Open, so two callers cannot run the open sequence at the same time.
		/// </summary>
		internal string lockObject = "lock";

		/// <summary>
		/// Set by SetupAcquisition from the acquisition window. AcquireFrame and the progress
		/// handler dereference it, so SetupAcquisition must have found a window before they run.
		/// </summary>
		AcquisitionControl acqControl = null;

		/// <summary>
		/// User-editable settings, persisted by SaveSettings and LoadSettings and serialized by
		/// GetSettingsString. Open replaces it with defaults when no file loads.
		/// </summary>
		public Classes.Settings Settings = new Classes.Settings();

		#endregion

		#region Methods

		/// <summary>
		/// Releases the acquisition buffer: it detaches the buffer from the device, frees the
		/// memory and clears bufferPtr. It returns false only on an exception, and bufferPtr is
		/// cleared in that case too.
		/// </summary>
		public bool FreeCycleBuffer()
		{
			try
			{
				IntPtr deviceHandle = PiCam.Advanced_GetCameraDevice(handle);
				PiCam.PicamAcquisitionBuffer buffer = PiCam.Advanced_GetAcquisitionBuffer(deviceHandle);
				// The device is handed a null buffer of size 0 before the memory is freed, so the
				// device no longer refers to memory that is about to be released.
				var error = PiCam.Advanced_SetAcquisitionBuffer(deviceHandle, IntPtr.Zero, 0);

				bufferMemory.FreeAll();
				bufferPtr = IntPtr.Zero;

				return true;
			}
			catch (Exception ex)
			{
				bufferPtr = IntPtr.Zero;
				return false;
			}
		}

		/// <summary>
		/// Makes sure a buffer of the size needed for the committed readout is attached to the
		/// device. The size is the readout stride, read from the camera after commit, times a
		/// readout count. It returns false when the stride is unavailable, when
		/// SetAcquisitionBuffer fails or on an exception.
		/// </summary>
		public bool CreateCycleBuffer()
		{
			PiCam.PicamError error = PiCam.PicamError.PicamError_None;

			try
			{
				int? stride = PiCam.GetParameterIntegerValue(handle, PiCam.PicamParameter.PicamParameter_ReadoutStride);

				if (stride.HasValue)
				{
					// Custom or RowsBinned regions with hardware binning get room for 100000
					// readouts, and every other case gets 10. Example: a stride of 2048 gives
					// 204800000 bytes for a hardware-binned custom region, or 20480 otherwise.
					if (usedSettings.RegionOfInterest.Mode != Classes.RegionOfInterestMode.FullSensor && usedSettings.RegionOfInterest.Mode != Classes.RegionOfInterestMode.FullSensorBinned && usedSettings.RegionOfInterest.UseHardwareBinning)
					{
						bufferSize = stride.Value * 100000;
						// In C#'s default unchecked arithmetic a product past int.MaxValue can
						// wrap negative. Example: a stride of 30000 times 100000 is 3000000000,
						// which wraps negative, so the size falls back to 300000.
						if (bufferSize < 0) bufferSize = stride.Value * 10;
					}
					else
						bufferSize = stride.Value * 10;

					IntPtr deviceHandle = PiCam.Advanced_GetCameraDevice(handle);
					PiCam.PicamAcquisitionBuffer buffer = PiCam.Advanced_GetAcquisitionBuffer(deviceHandle);

					// An existing buffer is kept when the device already holds one of exactly this
					// size. Otherwise the old one is released first, so only one allocation is
					// ever attached.
					if (bufferPtr == IntPtr.Zero || buffer.memory_size != bufferSize)
					{
						FreeCycleBuffer();

						bufferPtr = bufferMemory.Allocate(bufferSize);
						error = PiCam.Advanced_SetAcquisitionBuffer(deviceHandle, bufferPtr, bufferSize);

						if (error != PiCam.PicamError.PicamError_None)
						{
							Application.UserInterface.AddMessage(SystemIcons.Error, "Parameter SetAcquisitionBuffer()", error.ToString().Replace("PicamError_", ""), "PiCam");
							return false;
						}

					}
				}
				else
					return false;

				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Saves Settings to disk, clears the external-trigger flag and runs the full setup on a
		/// clone of Settings.
		/// </summary>
		public override bool SetupAcquisition()
		{
			SaveSettings();
			SetParameterValue(eParameters.AcquisitionUseExternalTrigger, false);
			return SetupAcquisition(null, null);
		}

		/// <summary>
		/// Marks external triggering and Trigger cycle-buffer mode before the full setup. Trigger
		/// mode stops SetupAcquisition from forcing OVERWRITE even when safe mode is on.
		/// </summary>
		public override bool SetupAcquisitionTriggerMode()
		{
			SaveSettings();

			var setting = this.Settings.Clone<Classes.Settings>();
			setting.Common.UseSafeMode = false;

			SetParameterValue(eParameters.AcquisitionUseExternalTrigger, true);
			SetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.Trigger);
			return SetupAcquisition(null, null);
		}

		/// <summary>
		/// Applies a settings object to the camera in a fixed order: common, readout, ADC,
		/// cleaning, shutter, regions, corrections, trigger. It then commits and publishes the
		/// calculated timings. The first step that returns false is turned into an exception, so
		/// later steps are skipped and the method returns false. SetupSensorCustom is not part of
		/// this chain.
		/// </summary>
		public bool SetupDetectorParameters(Classes.Settings usedSettings)
		{
			try
			{
				if (!SetupCommon(usedSettings))
					throw new Exception();

				if (!SetupReadout(usedSettings))
					throw new Exception();

				if (!SetupADC(usedSettings))
					throw new Exception();

				if (!SetupSensorCleaning(usedSettings))
					throw new Exception();

				if (!SetupShutter(usedSettings))
					throw new Exception();

				if (!SetupRegionOfInterest(usedSettings))
					throw new Exception();

				if (!SetupCorrections(usedSettings))
					throw new Exception();

				if (!SetupTrigger(usedSettings))
					throw new Exception();

				// CalcFPS runs after the commit because it reads the camera's readout-time and
				// frame-rate calculations, which depend on the committed parameters.
				if (!CommitParameters())
					throw new Exception();

				CalcFPS(usedSettings);

				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Full acquisition setup. It picks the settings snapshot, resolves the cycle-buffer mode,
		/// stops any running acquisition, applies and commits all parameters, and sizes the buffer.
		/// Outside OVERWRITE it then starts acquiring and finally prepares the acquisition window
		/// on the UI thread. It returns false when a setup step fails, and when StartAcquisition or
		/// InitStepGlue fails it still finishes the remaining steps before returning false.
		/// </summary>
		public bool SetupAcquisition(List<RegionDefinition> extRois = null, Classes.Settings customSettings = null)
		{
			base.SetupAcquisition();
			acquisitionStopped = false;
			bool result = true;

			PiCam.PicamError error = PiCam.PicamError.PicamError_None;

			OnAcquisitionBeforeSetup(new AcquireBeginEventArgs(this));

			// A caller-provided settings object is used as is. Otherwise a clone is taken, so
			// later edits to Settings do not change the running acquisition.
			if (customSettings != null)
				usedSettings = customSettings;
			else
				usedSettings = this.Settings.Clone<Classes.Settings>();

			// Full vertical binning forces the RowsBinned mode on the snapshot, which
			// CreateCycleBuffer and CheckDisplayMode use. The region itself comes from the FVB
			// branch of GetRegionDefinitionsFromSettings.
			var fvbParam = GetParameter(eParameters.ExposureFullVerticalBinning);
			if (fvbParam != null && (bool)fvbParam.Value)
			{
				usedSettings.RegionOfInterest.Mode = Classes.RegionOfInterestMode.RowsBinned;
			}

			cycleBufferMode = (CycleBufferMode)GetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.NONE);

			// Safe mode switches to OVERWRITE unless Trigger mode was requested. The mode is
			// written back to the parameter because Acquire reloads it from there.
			if (usedSettings.Common.UseSafeMode && !(cycleBufferMode == CycleBufferMode.Trigger))
			{
				cycleBufferMode = CycleBufferMode.OVERWRITE;
				SetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.OVERWRITE);
			}

			// In the continuous modes a running acquisition is stopped before parameters change.
			// When a buffer is attached, one wait for an acquisition update follows.
			if (cycleBufferMode != CycleBufferMode.OVERWRITE)
			{
				if (PiCam.IsAcquisitionRunning(handle))
				{
					error = PiCam.StopAcquisition(handle);
				}

				PiCam.PicamAvailableData av = new PiCam.PicamAvailableData();
				PiCam.PicamAcquisitionStatus st = new PiCam.PicamAcquisitionStatus();

				if (bufferPtr != IntPtr.Zero) st = PiCam.WaitForAcquisitionUpdate(handle, 100, out av, false);
			}

			// The sensor temperature is published as a parameter on every setup.
			double temperatureVal = ReadTemperature();
			SetParameterValue(eParameters.PropertyTemperature, temperatureVal);

			if (!SetupDetectorParameters(usedSettings))
				return false;

			// External regions replace the ones the settings produced. This needs a second commit
			// and fresh timing values, and any failure there aborts the setup.
			if (extRois != null && (!SetupRegionOfInterest(usedSettings, extRois) || !CommitParameters() || !CalcFPS(usedSettings)))
				return false;

			// The buffer is sized after the commit because the stride it reads depends on the
			// committed regions and readout.
			if (!CreateCycleBuffer())
				return false;

			// Only the continuous modes start an acquisition here. In OVERWRITE each Acquire call
			// takes its own readout.
			if (cycleBufferMode != CycleBufferMode.OVERWRITE)
			{
				error = PiCam.StartAcquisition(handle);

				if (error != PiCam.PicamError.PicamError_None)
				{
					Application.UserInterface.AddMessage(SystemIcons.Error, "Parameter StartAcquisition()", error.ToString().Replace("PicamError_", ""), "PiCam");
					result = false;
				}
			}

			// Clearing the queue keeps Acquire from reapplying changes this setup already
			// includes, which would otherwise trigger another restart.
			ChangedParameters.Clear();

			CheckDisplayMode(usedSettings);

			// Runs synchronously on the UI thread. If no AcquisitionWindow is returned, acqControl
			// keeps its previous value.
			System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				AcquisitionWindow acqWin = Application.Acquisition.OpenAcquisitionWindow(true, false) as AcquisitionWindow;
				if (acqWin != null)
					acqControl = acqWin.AcquisitionControl;
				if (acqControl != null)
				{
					acqControl.ProgressBar.Value = 0;
					if (!base.InitStepGlue(acqControl.acquireSetup, this.Settings)) result = false;
				}
			}));

			return result;
		}

		/// <summary>
		/// Publishes the camera's readout-time and frame-rate calculations as parameters, writing
		/// -1 for each one the camera does not report. It returns false only on an exception.
		/// </summary>
		public bool CalcFPS(Classes.Settings settings)
		{
			try
			{
				double? evalTime = PiCam.GetParameterFloatingPointValue(handle, PiCam.PicamParameter.PicamParameter_ReadoutTimeCalculation);

				if (evalTime.HasValue) SetParameterValue(eParameters.PropertyReadoutTime, evalTime.Value);
				else SetParameterValue(eParameters.PropertyReadoutTime, -1);

				double? fps = PiCam.GetParameterFloatingPointValue(handle, PiCam.PicamParameter.PicamParameter_FrameRateCalculation);

				if (fps.HasValue) SetParameterValue(eParameters.PropertyFrameRateCalculated, fps.Value);
				else SetParameterValue(eParameters.PropertyFrameRateCalculated, -1);

				if (fps.HasValue)
				{
					System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
					{
					}));
				}

				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// When ROIMode_Changed is set, it queues a display-mode switch for the active acquisition
		/// document on the dispatcher of the calling thread. Full-sensor modes show an image and
		/// RowsBinned shows a graph. It always returns true.
		/// </summary>
		private bool CheckDisplayMode(Classes.Settings settings)
		{
			if (ROIMode_Changed)
			{
				Dispatcher.CurrentDispatcher.BeginInvoke(new VoidDelegate(() =>
				{
					if (Application.Document.ActiveDocumentControl != null && Application.Document.ActiveDocumentControl is AcquisitionControl)
					{
						var control = Application.Document.ActiveDocumentControl as AcquisitionControl;
						switch (settings.RegionOfInterest.Mode)
						{
							case RegionOfInterestMode.FullSensor:
							case RegionOfInterestMode.FullSensorBinned:
								control.DisplayMode = PeldaRa.Controls.Document.DisplayMode.ImageXY;
								break;
							case RegionOfInterestMode.RowsBinned:
								control.DisplayMode = PeldaRa.Controls.Document.DisplayMode.Graph;
								break;
							case RegionOfInterestMode.Custom:
								// A custom setup with no regions is shown as a graph. Otherwise
								// the first region decides: if its height equals its ybin, all its
								// rows are binned into one line and a graph is used. Example:
								// Height 100 with ybin 100 gives a graph, and ybin 1 gives an
								// image.
								if (settings.RegionOfInterest.CustomRegionOfInterests == null || settings.RegionOfInterest.CustomRegionOfInterests.Count < 1) control.DisplayMode = PeldaRa.Controls.Document.DisplayMode.Graph;
								else
								{
									var roi = settings.RegionOfInterest.CustomRegionOfInterests[0];
									if (roi.Height == roi.ybin) control.DisplayMode = PeldaRa.Controls.Document.DisplayMode.Graph;
									else control.DisplayMode = PeldaRa.Controls.Document.DisplayMode.ImageXY;
								}

								break;
						}
					}

				}));
			}

			return true;
		}

		/// <summary>
		/// Writes the exposure time to the camera and mirrors the common settings into the
		/// detector's parameter list, where Acquire and GetSerializableInfo read them.
		/// </summary>
		public bool SetupCommon(Classes.Settings settings)
		{
			try
			{
				SetParameterValue(PiCam.PicamParameter.PicamParameter_ExposureTime, settings.Common.ExposureTimeMilliseconds);

				// Written straight through PiCam, without the availability check that the
				// SetParameterValue overloads apply.
				PiCam.SetParameterLargeIntegerValue(handle, PiCam.PicamParameter.PicamParameter_ReadoutCount, 0);

				SetParameterValue(eParameters.ExposureTimeMilliseconds, settings.Common.ExposureTimeMilliseconds);
				SetParameterValue(eParameters.ExposureFramesInBackground, settings.Common.FramesInBackground);
				SetParameterValue(eParameters.ExposureNoOfFrames, settings.Common.NumberOfFrames);
				SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, settings.Common.NumberOfFramesDelay);
				SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplay, settings.Common.NumberOfFramesDelay);
				SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, settings.Common.NumberOfFramesDelayUnit);
				SetParameterValue(eParameters.ExposureNoOfAccumulations, settings.Common.NumberOfAccumulations);
				SetParameterValue(eParameters.ExposureAccumulationInBackground, settings.Common.AccumulationsInBackground);
				SetParameterValue(eParameters.ExposureAccumulationsCalcAverage, settings.Common.AccumulationsCalcAverage);

				setupCommon = false;
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Selects the ADC quality, speed and gain from the Properties tables by the indices in the
		/// settings and writes them to the camera. It publishes their names and sets BIASValue. Any
		/// out-of-range speed or gain index throws, and the method returns false.
		/// </summary>
		public bool SetupADC(Classes.Settings settings)
		{
			try
			{
				// A negative AdcIndex (no quality chosen, as on cameras without AdcQuality) uses
				// quality 0; any other invalid index makes the catch return false.
				Classes.Mode mode = Properties.ADC.Qualities[Math.Max(settings.ADC.AdcIndex, 0)];

				// AdcQuality is written only when the camera lists it and the quality entry has a
				// non-negative Index.
				if ((Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_AdcQuality)) && (mode.Index > -1))
				{
					SetParameterValue(PiCam.PicamParameter.PicamParameter_AdcQuality, mode.Index);
					SetParameterValue(eParameters.PropertyADCReadoutPort, mode.Name);
				}

				SetParameterValue(PiCam.PicamParameter.PicamParameter_AdcSpeed, mode.Speeds[settings.ADC.SpeedIndex].Value);
				SetParameterValue(eParameters.PropertyADCRateResolution, mode.Speeds[settings.ADC.SpeedIndex].Name);

				BIASValue = 0;

				// A negative GainIndex skips the gain and leaves BIASValue at 0. Example:
				// SpeedIndex 1 and GainIndex 2 select the gain and bias entry 2 of speed 1 in the
				// chosen quality.
				if (settings.ADC.GainIndex >= 0)
				{
					SetParameterValue(PiCam.PicamParameter.PicamParameter_AdcAnalogGain, mode.Speeds[settings.ADC.SpeedIndex].Gains[settings.ADC.GainIndex].Value);
					SetParameterValue(eParameters.PropertyADCGain, mode.Speeds[settings.ADC.SpeedIndex].Gains[settings.ADC.GainIndex].Name);
					BIASValue = mode.Speeds[settings.ADC.SpeedIndex].BIASValues[settings.ADC.GainIndex];
				}

				// EM gain and bias stabilization are written only when the camera lists them.
				if (Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_AdcEMGain))
					SetParameterValue(PiCam.PicamParameter.PicamParameter_AdcEMGain, settings.ADC.EMGain);

				if (Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_CorrectPixelBias))
					SetParameterValue(PiCam.PicamParameter.PicamParameter_CorrectPixelBias, settings.ADC.UseBiasStabilization);

				setupADC = false;
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Writes the readout control mode chosen by index from Properties.Readout.Modes.
		/// </summary>
		public bool SetupReadout(Classes.Settings settings)
		{
			try
			{
				// -1 means no readout mode is chosen. The camera keeps its current mode and the
				// method reports success.
				if (settings.Readout.ModeIndex == -1) return true;

				SetParameterValue(PiCam.PicamParameter.PicamParameter_ReadoutControlMode, Properties.Readout.Modes[settings.Readout.ModeIndex].Value);
				setupReadout = false;
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Sends the regions to the camera and stores them in ExposureRegionOfInterests, which
		/// Acquire and the frame builders read back. Without explicit regions they are derived from
		/// the settings without the full-chip override.
		/// </summary>
		public bool SetupRegionOfInterest(Classes.Settings settings, List<RegionDefinition> rois = null)
		{
			try
			{
				if (rois == null) rois = GetRegionDefinitionsFromSettings(settings, false);

				// The flag is true when hardware binning is off. In that case Acquire slices
				// WidthRaw by HeightRaw values per region and the frame builders bin in software.
				bool result = PiCam.SetParameterRoisValue(handle, rois, !settings.RegionOfInterest.UseHardwareBinning);

				SetParameterValue(eParameters.ExposureRegionOfInterests, rois);

				setupRegionOfInterest = false;
				return result;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Writes the sensor geometry and vertical shift rate from the settings. The result of each
		/// write is not used for the return value, which is true unless an exception occurs.
		/// </summary>
		public bool SetupSensorCustom(Classes.Settings settings)
		{
			try
			{
				bool result = SetParameterValue(PiCam.PicamParameter.PicamParameter_ActiveWidth, settings.Sensor.ActiveAreaWidth);
				result = SetParameterValue(PiCam.PicamParameter.PicamParameter_ActiveHeight, settings.Sensor.ActiveAreaHeight);
				result = SetParameterValue(PiCam.PicamParameter.PicamParameter_MaskedHeight, settings.Sensor.MaskedAreaHeight);
				result = SetParameterValue(PiCam.PicamParameter.PicamParameter_MaskedTopMargin, settings.Sensor.MaskedAreaTopMargin);
				result = SetParameterValue(PiCam.PicamParameter.PicamParameter_MaskedBottomMargin, settings.Sensor.MaskedAreaBottomMargin);
				result = SetParameterValue(PiCam.PicamParameter.PicamParameter_ActiveTopMargin, settings.Sensor.InactiveAreaTopMargin);
				result = SetParameterValue(PiCam.PicamParameter.PicamParameter_ActiveBottomMargin, settings.Sensor.InactiveAreaBottomMargin);
				result = SetParameterValue(PiCam.PicamParameter.PicamParameter_ActiveLeftMargin, settings.Sensor.InactiveAreaLeftMargin);
				result = SetParameterValue(PiCam.PicamParameter.PicamParameter_ActiveRightMargin, settings.Sensor.InactiveAreaRightMargin);
				SetParameterValue(PiCam.PicamParameter.PicamParameter_VerticalShiftRate, settings.Sensor.VerticalShiftTime);

				setupSensorCustom = false;
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Writes each sensor-cleaning option that the camera lists, plus the clean-cycle count. It
		/// returns true unless an exception occurs.
		/// </summary>
		public bool SetupSensorCleaning(Classes.Settings settings)
		{
			try
			{
				bool result;
				string text = "";

				if (Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_CleanBeforeExposure))
				{
					result = SetParameterValue(PiCam.PicamParameter.PicamParameter_CleanBeforeExposure, settings.Sensor.CleanBeforeExposure);
					text += "ClearBeforeExposure";
				}

				if (Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_CleanUntilTrigger))
				{
					result = SetParameterValue(PiCam.PicamParameter.PicamParameter_CleanUntilTrigger, settings.Sensor.CleanUntilTrigger);

					if (!text.EndsWith(";"))
						text += ";";

					text += "CleanUntilTrigger";
				}

				if (Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_CleanSerialRegister))
				{
					result = SetParameterValue(PiCam.PicamParameter.PicamParameter_CleanSerialRegister, settings.Sensor.CleanSerialRegister);

					if (!text.EndsWith(";"))
						text += ";";

					text += "CleanSerialRegister";
				}

				if (Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_CleanCycleCount))
				{
					result = SetParameterValue(PiCam.PicamParameter.PicamParameter_CleanCycleCount, settings.Sensor.CleanCycles);
					// The cycle count is also published as the PropertyClearingCounts parameter
					// for display.
					result = SetParameterValue(eParameters.PropertyClearingCounts, settings.Sensor.CleanCycles);
				}


				// CleanSerialRegister is written once more without the outer check. The overload
				// itself returns false without touching the camera when the parameter is not
				// listed.
				result = SetParameterValue(PiCam.PicamParameter.PicamParameter_CleanSerialRegister, settings.Sensor.CleanSerialRegister);

				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Sets the shutter timing mode and delays. When the AcquisitionShutterIsClosed flag is
		/// set, the mode is AlwaysClosed for a background exposure. Otherwise it is the mode the
		/// settings select. An out-of-range ModeIndex throws, and the method returns false.
		/// </summary>
		public bool SetupShutter(Classes.Settings settings)
		{
			try
			{
				bool result;

				if (Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_ShutterTimingMode))
				{
					bool isBgWhileAcq = (bool)GetParameterValue(eParameters.AcquisitionShutterIsClosed, false);

					if (isBgWhileAcq)
						result = SetParameterValue(PiCam.PicamParameter.PicamParameter_ShutterTimingMode, (int)PiCam.PicamShutterTimingMode.PicamShutterTimingMode_AlwaysClosed);
					else
						result = SetParameterValue(PiCam.PicamParameter.PicamParameter_ShutterTimingMode, Properties.Shutter.Modes[settings.Shutter.ModeIndex].Value);
				}

				// The closed request is one-shot: it is reset after being applied, so the next
				// setup uses the selected mode again.
				SetParameterValue(eParameters.AcquisitionShutterIsClosed, false);
				result = SetParameterValue(PiCam.PicamParameter.PicamParameter_ShutterOpeningDelay, settings.Shutter.OpeningDelay);
				result = SetParameterValue(PiCam.PicamParameter.PicamParameter_ShutterClosingDelay, settings.Shutter.ClosingDelay);

				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Derives the trigger behaviour from the selected trigger response. Only cameras that list
		/// TriggerResponse are affected.
		/// </summary>
		public bool SetupTrigger(Classes.Settings settings)
		{
			try
			{
				if (Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_TriggerResponse))
				{
					// A response whose Value is not 1 marks external triggering and sets
					// cycleBufferMode to NONE for this setup, so the current SetupAcquisition
					// starts a continuous acquisition. It also turns safe mode off on Settings,
					// not on the snapshot. Value 1 turns safe mode back on for later setups.
					if (Properties.Trigger.Response[settings.Trigger.TriggerResponseIndex].Value != 1)
					{
						SetParameterValue(eParameters.AcquisitionUseExternalTrigger, true);
						cycleBufferMode = CycleBufferMode.NONE;
						this.Settings.Common.UseSafeMode = false;
					}
					else
						this.Settings.Common.UseSafeMode = true;
				}
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Publishes the flip and rotate flags. The settings argument is not read; the values come
		/// from usedSettings.
		/// </summary>
		public bool SetupCorrections(Classes.Settings settings)
		{
			try
			{
				// With any ADC quality other than index 0 the horizontal flip is inverted.
				// Example: AdcIndex 1 with FlipHorizontal false publishes true.
				if (usedSettings.ADC.AdcIndex == 0)
					SetParameterValue(eParameters.DataFlipHorizontal, usedSettings.Data.FlipHorizontal);
				else
					SetParameterValue(eParameters.DataFlipHorizontal, !usedSettings.Data.FlipHorizontal);

				SetParameterValue(eParameters.DataFlipVertical, usedSettings.Data.FlipVertical);

				SetParameterValue(eParameters.DataRotate, usedSettings.Data.Rotate);
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// In the continuous modes it stops a running acquisition, waits for a pending update when
		/// a buffer is attached, and then releases the buffer. In OVERWRITE mode the buffer stays
		/// attached.
		/// </summary>
		public void Reset()
		{
			PiCam.PicamError error;
			IntPtr deviceHandle = PiCam.Advanced_GetCameraDevice(handle);

			if (cycleBufferMode != CycleBufferMode.OVERWRITE)
			{
				if (PiCam.IsAcquisitionRunning(handle))
				{
					error = PiCam.StopAcquisition(handle);
				}

				PiCam.PicamAvailableData av = new PiCam.PicamAvailableData();
				PiCam.PicamAcquisitionStatus st = new PiCam.PicamAcquisitionStatus();

				if (bufferPtr != IntPtr.Zero) st = PiCam.WaitForAcquisitionUpdate(handle, 100, out av, false);

				FreeCycleBuffer();
			}
		}

		/// <summary>
		/// Returns one readout as raw arrays, or null on failure. Pending parameter changes are
		/// applied first, unless the camera is externally triggered. The method then takes one of
		/// three paths: a single multi-frame read for background frames, a retried blocking read in
		/// OVERWRITE mode, or a wait on the running acquisition. Exceptions are logged and
		/// reported, and the method returns null.
		/// </summary>
		public override unsafe List<ushort[]> Acquire()
		{
			try
			{
				// External triggering skips the change queue and sets both wait timeouts to -1.
				bool simpleTriggering = (bool)GetParameterValue(eParameters.AcquisitionUseExternalTrigger, false);

				// Changes are processed under ChangedParametersLock. Exposure and shutter changes
				// are written to the camera at once and also request a restart.
				if (ChangedParameters.Count > 0 && !simpleTriggering)
				{
					lock (ChangedParametersLock)
					{
						bool restart = false;

						foreach (Parameter param in ChangedParameters)
						{
							switch (param.Type)
							{
								// The new exposure is written to the camera and stored in
								// Settings, so a later setup keeps it.
								case eParameters.ExposureTimeMilliseconds:
									double current = this.Settings.Common.ExposureTimeMilliseconds;
									if (param.Value != null && param.Value is double)
										current = (double)param.Value;

									if (Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_ExposureTime))
									{
										SetParameterValue(PiCam.PicamParameter.PicamParameter_ExposureTime, (double)param.Value);

										this.Settings.Common.ExposureTimeMilliseconds = (double)param.Value;

										restart = true;
									}
									break;
								case eParameters.AcquisitionRestart:
									restart = true;
									break;
								case eParameters.ExposureUseFullChip:
									restart = true;
									break;
								// The closed-shutter toggle applies the same mode choice as
								// SetupShutter, then restarts.
								case eParameters.AcquisitionShutterIsClosed:
									if (Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_ShutterTimingMode))
									{

										bool isBgWhileAcq = (bool)GetParameterValue(eParameters.AcquisitionShutterIsClosed, false);

										if (isBgWhileAcq)
											SetParameterValue(PiCam.PicamParameter.PicamParameter_ShutterTimingMode, (int)PiCam.PicamShutterTimingMode.PicamShutterTimingMode_AlwaysClosed);
										else
											SetParameterValue(PiCam.PicamParameter.PicamParameter_ShutterTimingMode, Properties.Shutter.Modes[this.Settings.Shutter.ModeIndex].Value);
									}
									restart = true;
									break;
							}
						}

						// Without a restart the changes are only committed, and a continuous
						// acquisition is started again. A failed commit escalates to a restart. A
						// failed StartAcquisition returns null while the queue is still filled, so
						// the next call tries again.
						if (!restart)
						{
							if (CommitParameters())
							{
								if (cycleBufferMode != CycleBufferMode.OVERWRITE)
								{
									PiCam.PicamError error = PiCam.StartAcquisition(handle);
									if (error != PiCam.PicamError.PicamError_None)
									{
										return null;
									}
									threadLoop = true;
								}
							}
							else restart = true;
						}

						// A restart aborts, runs the full setup and marks the settings control
						// active on the UI thread. Abort sets acquisitionStopped and
						// SetupAcquisition clears it again. The setup also clears the queue.
						if (restart)
						{
							Abort();

							restart = false;

							if (!SetupAcquisition(null, null))
								return null;

							System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
							{
								if (SettingsControl != null)
									SettingsControl.IsAcquisitionActive = true;
							}));
						}
					}

					ChangedParameters.Clear();
				}

				double? exposureTime;

				exposureTime = PiCam.GetParameterFloatingPointValue(handle, PiCam.PicamParameter.PicamParameter_ExposureTime);

				// The mode is reloaded because SetupAcquisition may have switched it to OVERWRITE.
				cycleBufferMode = (CycleBufferMode)GetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.NONE);

				double shutterOpenTime = (double)GetParameterValue(eParameters.ExposureTimeMilliseconds, 0);

				double? evalTimeMs = PiCam.GetParameterFloatingPointValue(handle, PiCam.PicamParameter.PicamParameter_ReadoutTimeCalculation);
				// Timeout is the calculated readout time plus the larger of exposure + 1000 and
				// 5000. Example: readout 50 ms and exposure 200 ms give 5050. Exposure 10000 gives
				// 11050. evalTimeMsDouble is then raised to at least 1000.
				double toleranceTime = Math.Max(shutterOpenTime + 1000, 5000);

				evalTimeMs = evalTimeMs + toleranceTime;

				if (!evalTimeMs.HasValue)
					evalTimeMs = -1;

				// When the camera gives no readout time, null plus a tolerance stays null.
				// evalTimeMs then becomes -1 for the OVERWRITE read, and evalTimeMsDouble becomes
				// 1000 for the continuous wait.
				double evalTimeMsDouble = Math.Max(evalTimeMs.Value, 1000);

				if (simpleTriggering)
				{
					evalTimeMsDouble = -1;
					evalTimeMs = -1;
				}

				// These are the regions stored by SetupRegionOfInterest. Without them no readout
				// can be sliced.
				var regionDefs = (List<RegionDefinition>)GetParameterValue(eParameters.ExposureRegionOfInterests, null);

				if (regionDefs == null) return null;

				PiCam.PicamAvailableData av = new PiCam.PicamAvailableData();
				PiCam.PicamAcquisitionStatus st = new PiCam.PicamAcquisitionStatus();

				// Background multi-frame mode without accumulation. One Acquire call collects
				// NumberOfFrames readouts with a -1 timeout. On success st.running is set to 1 so
				// the shared status check below can be reused.
				if (usedSettings.Common.NumberOfFrames > 1 && usedSettings.Common.FramesInBackground && usedSettings.Common.NumberOfAccumulations == 1)
				{
					var readError = PiCam.Acquire(handle, usedSettings.Common.NumberOfFrames, -1, out av);

					if (readError == PiCam.PicamAcquisitionErrorsMask.PicamAcquisitionErrorsMask_None) st.running = 1;

					if (readError != PiCam.PicamAcquisitionErrorsMask.PicamAcquisitionErrorsMask_None) st.errors = readError;

					if (readError == PiCam.PicamAcquisitionErrorsMask.PicamAcquisitionErrorsMask_DataLost && !acquisitionStopped)
					{
						Application.UserInterface.AddMessage(SystemIcons.Warning, "Error in Acquire() - DataLost", st.errors.ToString(), "PiCam Driver");
					}

					if (st.running == 1 && av.readout_count > 0)
					{
						// Each frame is copied out by its index after initial_readout. A frame
						// that cannot be read is replaced by zeros sized Width × Height of the
						// first region, so the list always has NumberOfFrames entries.
						List<ushort[]> dataSets = new List<ushort[]>(usedSettings.Common.NumberOfFrames);

						for (int r = 0; r < usedSettings.Common.NumberOfFrames; r++)
						{
							RegionDefinition def = regionDefs[0];

							int dat_Length = def.Width * def.Height;

							ushort[] dat = PiCam.AcquireGetFrameFromBuffer(handle, av.initial_readout, r);

							if (dat == null)
							{
								dat = new ushort[dat_Length];
							}

							dataSets.Add(dat);
						}

						return dataSets;
					}
				}
				else
				{
					// Up to three blocking single-readout reads. Only a DataLost result while not
					// stopped leads to another try. The third such result is shown as an error
					// instead of a warning. Success or any other error ends the loop.
					if (cycleBufferMode == CycleBufferMode.OVERWRITE)
					{
						PiCam.PicamAcquisitionErrorsMask readError;
						for (int i = 0; i < 3; i++)
						{
							readError = PiCam.Acquire(handle, 1, (int)evalTimeMs, out av);

							if (readError == PiCam.PicamAcquisitionErrorsMask.PicamAcquisitionErrorsMask_None) st.running = 1;

							if (readError != PiCam.PicamAcquisitionErrorsMask.PicamAcquisitionErrorsMask_None) st.errors = readError;

							if (readError == PiCam.PicamAcquisitionErrorsMask.PicamAcquisitionErrorsMask_DataLost && !acquisitionStopped)
							{
								Icon icon = SystemIcons.Warning;
								if (i == 2) icon = SystemIcons.Error;
								Application.UserInterface.AddMessage(icon, "Error in Acquire() - Try #" + (i + 1).ToString(), st.errors.ToString(), "PiCam Driver");
							}
							else
							{
								break;
							}
						}
					}
					else
					{
						// In the continuous modes this waits for the next readout of the running
						// acquisition.
						st = PiCam.WaitForAcquisitionUpdate(handle, (int)evalTimeMsDouble, out av, false);
					}

					// The readout holds all regions back to back, and posCounter runs across them.
					// Example: hardware-binned regions of 100×10 and 50×4 take values 0–999 and
					// 1000–1199. With software binning the raw sizes are used instead.
					if (st.running == 1 && av.readout_count > 0)
					{
						ushort[] dat = PiCam.AcquireGetFrameFromBuffer(handle, av.initial_readout, 0);

						List<ushort[]> result = new List<ushort[]>();

						int posCounter = 0;
						foreach (var def in regionDefs)
						{
							if (!usedSettings.RegionOfInterest.UseHardwareBinning)
							{
								int dat_Width = def.WidthRaw;
								int dat_Height = def.HeightRaw;

								int dat_Length = dat_Width * dat_Height;

								ushort[] imageData = new ushort[dat_Length];

								for (int j = 0; j < dat_Length; j++)
								{
									imageData[j] = dat[posCounter++];
								}

								result.Add(imageData);
							}
							else
							{
								int dat_Width = def.Width;
								int dat_Height = def.Height;

								int dat_Length = dat_Width * dat_Height;

								ushort[] imageData = new ushort[dat_Length];

								for (int j = 0; j < dat_Length; j++)
								{
									imageData[j] = dat[posCounter++];
								}

								result.Add(imageData);
							}
						}

						return result;
					}

					// Reached when no data arrived. An error is reported unless an abort caused
					// it, and the method falls through to return null.
					if (st.errors != PiCam.PicamAcquisitionErrorsMask.PicamAcquisitionErrorsMask_None && !acquisitionStopped)
						Application.UserInterface.AddMessage(SystemIcons.Error, "Error in Acquire()", st.errors.ToString(), "PiCam Driver");
				}
			}
			catch (Exception ex)
			{
				PeldaRa.Logfile.AddString("PiCam.Acquire() : " + ex.Message);
				Application.UserInterface.AddMessage(SystemIcons.Error, "Error in Acquire()", ex.Message, "PiCam Driver");
			}

			return null;
		}

		/// <summary>
		/// Drains every readout already available from the running acquisition into a list of
		/// whole, unsliced readouts. It returns null in OVERWRITE mode, when no regions are stored
		/// or when the status reports errors. Otherwise the list can be empty.
		/// </summary>
		public override unsafe List<ushort[]> AcquireCompleteBuffer()
		{
			bool simpleTriggering = (bool)GetParameterValue(eParameters.AcquisitionUseExternalTrigger, false);

			double? exposureTime;

			exposureTime = PiCam.GetParameterFloatingPointValue(handle, PiCam.PicamParameter.PicamParameter_ExposureTime);

			cycleBufferMode = (CycleBufferMode)GetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.NONE);

			if (cycleBufferMode == CycleBufferMode.OVERWRITE) return null;

			double shutterOpenTime = (double)GetParameterValue(eParameters.ExposureTimeMilliseconds, 0);

			double? evalTimeMs = PiCam.GetParameterFloatingPointValue(handle, PiCam.PicamParameter.PicamParameter_ReadoutTimeCalculation);
			double toleranceTime = shutterOpenTime + 500;

			evalTimeMs = evalTimeMs + toleranceTime;

			if (!evalTimeMs.HasValue)
				evalTimeMs = -1;

			double evalTimeMsDouble = Math.Max(evalTimeMs.Value, 1000);

			if (simpleTriggering)
			{
				evalTimeMsDouble = -1;
			}

			var regionDefs = (List<RegionDefinition>)GetParameterValue(eParameters.ExposureRegionOfInterests, null);

			if (regionDefs == null) return null;

			PiCam.PicamAvailableData av = new PiCam.PicamAvailableData();
			PiCam.PicamAcquisitionStatus st = new PiCam.PicamAcquisitionStatus();

			List<ushort[]> result = new List<ushort[]>();

			// Each pass waits briefly and copies every readout in the update. The loop ends on the
			// first update that brings no data or finds the acquisition stopped.
			do
			{
				st = PiCam.WaitForAcquisitionUpdate(handle, 10, out av, false);

				if (st.running == 1 && av.readout_count > 0)
				{
					for (int i = 0; i < av.readout_count; i++)
					{

						ushort[] dat = PiCam.AcquireGetFrameFromBuffer(handle, av.initial_readout, i);

						result.Add(dat);
					}
				}

			} while (st.running == 1 && av.readout_count > 0);

			if (st.errors != PiCam.PicamAcquisitionErrorsMask.PicamAcquisitionErrorsMask_None)
			{
				Application.UserInterface.AddMessage(SystemIcons.Error, "Error in Acquire()", st.errors.ToString(), "PiCam Driver");
				return null;
			}

			return result;
		}

		/// <summary>
		/// Builds one Frame from Acquire's first array. The raw values have BIASValue subtracted
		/// and are then binned in software or repaired for pixel defects as the snapshot requires.
		/// It returns null when Acquire gives nothing.
		/// </summary>
		public override Frame AcquireSingleFrame()
		{
			List<ushort[]> dat = Acquire();

			if (dat == null || dat.Count == 0) return null;

			var regionDefs = (List<RegionDefinition>)GetParameterValue(eParameters.ExposureRegionOfInterests, null);

			List<Frame> result = new List<Frame>();

			// In background multi-frame mode only the first frame is used, and exactly one region
			// must exist.
			if (usedSettings.Common.NumberOfFrames > 1 && usedSettings.Common.FramesInBackground && usedSettings.Common.NumberOfAccumulations == 1)
			{
				if (regionDefs == null || regionDefs.Count != 1)
					return null;

				ushort[] dat_i = dat[0];

				RegionDefinition def = regionDefs[0];

				Frame resultFrame = null;

				resultFrame = new Frame(def.Width, def.Height);

				for (int i = 0; i < dat_i.Length; i++)
					resultFrame.Data[i] = dat_i[i] - BIASValue;

				return resultFrame;
			}
			else
			{
				// Otherwise only the first array and first region are used, even when several
				// regions were read.
				ushort[] dat_i = dat[0];
				RegionDefinition def = regionDefs[0];

				Frame resultFrame = null;

				// Without hardware binning the frame is built at raw size and then binned by the
				// region's xbin and ybin.
				if (!usedSettings.RegionOfInterest.UseHardwareBinning)
				{
					resultFrame = new Frame(def.WidthRaw, def.HeightRaw);

					for (int i = 0; i < dat_i.Length; i++)
						resultFrame.Data[i] = dat_i[i] - BIASValue;

					if (usedSettings.RegionOfInterest.Mode == Classes.RegionOfInterestMode.FullSensor || usedSettings.RegionOfInterest.Mode == Classes.RegionOfInterestMode.FullSensorBinned)
						resultFrame.Binning((int)def.xbin, (int)def.ybin);
					else
						resultFrame.Binning((int)def.xbin, (int)def.ybin);
				}
				else
				{
					resultFrame = new Frame(def.Width, def.Height);
					for (int i = 0; i < dat_i.Length; i++)
						resultFrame.Data[i] = dat_i[i] - BIASValue;
				}

				#region Correction

				// Defect repair runs in two passes. The first pass keeps the defects that fall
				// inside the region. A pixel defect stays a single pixel only in the full-sensor
				// modes; in other modes the rows are binned or cropped, so it is repaired as a
				// whole column. Column defects are kept when their X lies within x1..x2.
				if (this.Settings.Corrections.PixelDefects != null && this.Settings.Corrections.PixelDefects.Length > 0)
				{
					var pixelsList = new List<PixelDefect>();

					foreach (var pixel in this.Settings.Corrections.PixelDefects)
					{
						Point pp = new Point((pixel.position.X - def.x1) / def.xbin, pixel.position.Y - def.y1);

						switch (pixel.type)
						{
							case PixelDefectType.pixel:
								if (pixel.position.X >= def.x1 && pixel.position.X <= def.x2 && pixel.position.Y >= def.y1 && pixel.position.Y <= def.y2)
								{
									if (usedSettings.RegionOfInterest.Mode == Classes.RegionOfInterestMode.FullSensor || usedSettings.RegionOfInterest.Mode == Classes.RegionOfInterestMode.FullSensorBinned)
										pixelsList.Add(pixel);
									else
										pixelsList.Add(new PixelDefect
										{
											position = pixel.position,
											type = PixelDefectType.column
										});
								}
								break;
							case PixelDefectType.column:
								if (pixel.position.X >= def.x1 && pixel.position.X <= def.x2)
								{
									pixelsList.Add(pixel);
								}
								break;
						}
					}

					if (pixelsList.Count > 0)
					{
						foreach (var pixel in pixelsList)
						{
							// Defect positions are mapped to frame coordinates by the region
							// offset and binning. Example: x1 100 and xbin 2 put X 151 in column
							// 25, and y1 20 with ybin 1 puts Y 30 in row 10.
							Point pp = new Point((pixel.position.X - def.x1) / def.xbin, (pixel.position.Y - def.y1) / def.ybin);
							int row;

							switch (pixel.type)
							{
								case PixelDefectType.pixel:

									row = (int)pp.Y;

									// Edge pixels copy their single inner neighbour. Interior
									// pixels get the truncated mean of their left and right
									// neighbours. Example: 120 and 131 give 125.
									if ((int)pp.X == 0)
									{
										resultFrame.SetValueAt(0, row, resultFrame.GetValueAt(1, row, double.NaN));
									}
									else if ((int)pp.X == resultFrame.xDim - 1)
									{
										resultFrame.SetValueAt(resultFrame.xDim - 1, row, resultFrame.GetValueAt(resultFrame.xDim - 2, row, double.NaN));
									}
									else
									{
										double val1 = resultFrame.GetValueAt((int)pp.X - 1, row, double.NaN);
										double val2 = resultFrame.GetValueAt((int)pp.X + 1, row, double.NaN);

										resultFrame.SetValueAt((int)pp.X, row, (int)((val1 + val2) / 2));
									}

									break;
								case PixelDefectType.column:

									// A column defect repeats the same neighbour repair on every
									// row of that column.
									for (row = 0; row < resultFrame.yDim; row++)
									{
										if ((int)pp.X == 0)
										{
											resultFrame.SetValueAt(0, row, resultFrame.GetValueAt(1, row, double.NaN));
										}
										else if ((int)pp.X == resultFrame.xDim - 1)
										{
											resultFrame.SetValueAt(resultFrame.xDim - 1, row, resultFrame.GetValueAt(resultFrame.xDim - 2, row, double.NaN));
										}
										else
										{
											double val1 = resultFrame.GetValueAt((int)pp.X - 1, row, double.NaN);
											double val2 = resultFrame.GetValueAt((int)pp.X + 1, row, double.NaN);

											resultFrame.SetValueAt((int)pp.X, row, (int)((val1 + val2) / 2));
										}
									}

									break;
							}
						}
					}
				}

				#endregion

				return resultFrame;
			}
		}

		/// <summary>
		/// With step-glue available and enabled, the frame comes from the base step-glue
		/// acquisition while the progress bar is shown and fed by Detector_OnProgressStatusChanged.
		/// Otherwise the bar is hidden and a single frame is taken. Both paths need acqControl from
		/// SetupAcquisition.
		/// </summary>
		public override Frame AcquireFrame()
		{
			if (this.Settings.StepGlue.IsAvailable && this.Settings.StepGlue.IsEnabled)
			{
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					acqControl.ProgressBar.Visibility = Visibility.Visible;
				}));

				// Removing the handler before adding it leaves exactly one subscription, even if
				// an earlier call ended before it unsubscribed.
				base.OnProgressStatusChanged -= Detector_OnProgressStatusChanged;
				base.OnProgressStatusChanged += Detector_OnProgressStatusChanged;

				Frame sgFrame = base.AcquireStepGlueFrame(acqControl.acquireSetup, this.Settings);

				base.OnProgressStatusChanged -= Detector_OnProgressStatusChanged;

				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					acqControl.ProgressBar.Visibility = Visibility.Hidden;
				}));

				return sgFrame;
			}
			else
			{
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					acqControl.ProgressBar.Visibility = Visibility.Hidden;
				}));

				return AcquireSingleFrame();
			}
		}

		/// <summary>
		/// Progress events are marshalled to the UI thread before the bar is updated.
		/// </summary>
		private void Detector_OnProgressStatusChanged(ProgressEventArgs e)
		{
			System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				acqControl.ProgressBar.Value = e.ProgressPercentValue;
			}));
		}

		/// <summary>
		/// Wraps AcquireFrame in a list, which is empty when no frame was acquired.
		/// </summary>
		public override List<Frame> AcquireFrames()
		{
			List<Frame> result = new List<Frame>();

			Frame frame = AcquireFrame();

			if (frame != null) result.Add(frame);

			return result;
		}

		/// <summary>
		/// Like AcquireSingleFrame, but converts every returned array. Background multi-frame data
		/// needs exactly one region. Otherwise there must be one region per array, in the same
		/// order, or the method returns null.
		/// </summary>
		public List<Frame> AcquireFramesOld()
		{
			List<ushort[]> dat = Acquire();

			if (dat == null || dat.Count == 0) return null;

			var regionDefs = (List<RegionDefinition>)GetParameterValue(eParameters.ExposureRegionOfInterests, null);

			List<Frame> result = new List<Frame>();

			if (usedSettings.Common.NumberOfFrames > 1 && usedSettings.Common.FramesInBackground && usedSettings.Common.NumberOfAccumulations == 1)
			{
				if (regionDefs == null || regionDefs.Count != 1)
					return null;

				for (int i = 0; i < dat.Count; i++)
				{
					ushort[] dat_i = dat[i];

					RegionDefinition def = regionDefs[0];

					Frame resultFrame = null;

					resultFrame = new Frame(def.Width, def.Height);

					for (int j = 0; j < dat_i.Length; j++)
						resultFrame.Data[j] = dat_i[j] - BIASValue;

					result.Add(resultFrame);
				}

				return result;
			}
			else
			{
				if (regionDefs == null || regionDefs.Count != dat.Count)
					return null;

				for (int i = 0; i < dat.Count; i++)
				{
					ushort[] dat_i = dat[i];
					RegionDefinition def = regionDefs[i];

					Frame resultFrame = null;

					if (!usedSettings.RegionOfInterest.UseHardwareBinning)
					{
						resultFrame = new Frame(def.WidthRaw, def.HeightRaw);
						for (int j = 0; j < dat_i.Length; j++)
							resultFrame.Data[j] = dat_i[j] - BIASValue;

						if (usedSettings.RegionOfInterest.Mode == Classes.RegionOfInterestMode.FullSensor || usedSettings.RegionOfInterest.Mode == Classes.RegionOfInterestMode.FullSensorBinned)
							resultFrame.Binning((int)def.xbin, (int)def.ybin);
						else
							resultFrame.Binning((int)def.xbin, (int)def.ybin);
					}
					else
					{
						resultFrame = new Frame(def.Width, def.Height);
						for (int j = 0; j < dat_i.Length; j++)
							resultFrame.Data[j] = dat_i[j] - BIASValue;
					}

					#region Correction

					if (this.Settings.Corrections.PixelDefects != null && this.Settings.Corrections.PixelDefects.Length > 0)
					{
						var pixelsList = new List<PixelDefect>();

						foreach (var pixel in this.Settings.Corrections.PixelDefects)
						{
							Point pp = new Point((pixel.position.X - def.x1) / def.xbin, pixel.position.Y - def.y1);

							switch (pixel.type)
							{
								case PixelDefectType.pixel:
									if (pixel.position.X >= def.x1 && pixel.position.X <= def.x2 && pixel.position.Y >= def.y1 && pixel.position.Y <= def.y2)
									{
										if (usedSettings.RegionOfInterest.Mode == Classes.RegionOfInterestMode.FullSensor || usedSettings.RegionOfInterest.Mode == Classes.RegionOfInterestMode.FullSensorBinned)
											pixelsList.Add(pixel);
										else
											pixelsList.Add(new PixelDefect
											{
												position = pixel.position,
												type = PixelDefectType.column
											});
									}
									break;
								case PixelDefectType.column:
									if (pixel.position.X >= def.x1 && pixel.position.X <= def.x2)
									{
										pixelsList.Add(pixel);
									}
									break;
							}
						}

						if (pixelsList.Count > 0)
						{
							foreach (var pixel in pixelsList)
							{
								Point pp = new Point((pixel.position.X - def.x1) / def.xbin, (pixel.position.Y - def.y1) / def.ybin);
								int row;

								switch (pixel.type)
								{
									case PixelDefectType.pixel:

										row = (int)pp.Y;

										if ((int)pp.X == 0)
										{
											resultFrame.SetValueAt(0, row, resultFrame.GetValueAt(1, row, double.NaN));
										}
										else if ((int)pp.X == resultFrame.xDim - 1)
										{
											resultFrame.SetValueAt(resultFrame.xDim - 1, row, resultFrame.GetValueAt(resultFrame.xDim - 2, row, double.NaN));
										}
										else
										{
											double val1 = resultFrame.GetValueAt((int)pp.X - 1, row, double.NaN);
											double val2 = resultFrame.GetValueAt((int)pp.X + 1, row, double.NaN);

											resultFrame.SetValueAt((int)pp.X, row, (int)((val1 + val2) / 2));
										}

										break;
									case PixelDefectType.column:

										for (row = 0; row < resultFrame.yDim; row++)
										{
											if ((int)pp.X == 0)
											{
												resultFrame.SetValueAt(0, row, resultFrame.GetValueAt(1, row, double.NaN));
											}
											else if ((int)pp.X == resultFrame.xDim - 1)
											{
												resultFrame.SetValueAt(resultFrame.xDim - 1, row, resultFrame.GetValueAt(resultFrame.xDim - 2, row, double.NaN));
											}
											else
											{
												double val1 = resultFrame.GetValueAt((int)pp.X - 1, row, double.NaN);
												double val2 = resultFrame.GetValueAt((int)pp.X + 1, row, double.NaN);

												resultFrame.SetValueAt((int)pp.X, row, (int)((val1 + val2) / 2));
											}
										}

										break;
								}
							}
						}
					}

					#endregion

					result.Add(resultFrame);
				}

				return result;
			}
		}

		/// <summary>
		/// Takes one unbinned full-chip image with the current settings. It aborts, saves settings
		/// and sets up with full-chip regions on a clone, then reads one readout. The raw values
		/// are copied without bias subtraction. A frame is still returned when the size does not
		/// match, but then its data is not filled.
		/// </summary>
		public override Frame AcquireImageAsFrame()
		{
			Abort();

			Frame result = null;

			var cSettings = this.Settings.Clone<Classes.Settings>();
			// The regions come from the clone, so the sensor area that
			// GetRegionDefinitionsFromSettings writes changes only the clone.
			var regions = GetRegionDefinitionsFromSettings(cSettings, true);

			SaveSettings();

			if (!SetupAcquisition(regions, cSettings))
			{
				base.Application.UserInterface.AddMessage(SystemIcons.Error, "Camera-Setup failed", "AcquireImageAsFrame()", "PiCam Driver");
				return null;
			}

			List<PiCam.PicamParameter> failedParams = PiCam.CommitParameters(handle);
			var commitErrors = PiCam.GetParameterRoisValue(handle);

			var dat = Acquire();

			if (dat != null)
			{
				result = new Frame(regions[0].Width, regions[0].Height);
				if (result.Data.Length == dat[0].Length)
				{
					for (int a = 0; a < dat[0].Length; a++)
					{
						result.Data[a] = dat[0][a];
					}
				}
			}
			else base.Application.UserInterface.AddMessage(SystemIcons.Error, "No result", "AcquireImageAsFrame()", "PiCam Driver");

			return result;
		}

		/// <summary>
		/// Same single-image flow as AcquireImageAsFrame. It forces FullSensor mode and picks the
		/// fastest ADC speed across all qualities, together with that speed's last gain.
		/// </summary>
		internal Frame AcquireImageAsFrameFast()
		{
			Abort();

			Frame result = null;

			SaveSettings();

			Classes.Settings cSettings = this.Settings.Clone<Classes.Settings>();
			cSettings.RegionOfInterest.Mode = Classes.RegionOfInterestMode.FullSensor;

			Classes.Mode fastestMode = null;
			Speed fastestSpeed = null;
			int fastestAdcIndex = 0;
			int fastestSpeedIndex = 0;

			for (int i = 0; i < Properties.ADC.Qualities.Length; i++)
			{
				Classes.Mode mode = Properties.ADC.Qualities[i];

				for (int j = 0; j < mode.Speeds.Length; j++)
				{
					Speed speed = mode.Speeds[j];

					if (fastestMode == null) fastestMode = mode;
					if (fastestSpeed == null) fastestSpeed = speed;

					// Ties go to the later entry because of >=. Example: speed values 1, 4, 4
					// select the third.
					if (speed.Value >= fastestSpeed.Value)
					{
						fastestMode = mode;
						fastestSpeed = speed;
						fastestAdcIndex = i;
						fastestSpeedIndex = j;
					}
				}
			}

			cSettings.ADC.AdcIndex = fastestAdcIndex;
			cSettings.ADC.SpeedIndex = fastestSpeedIndex;
			// A speed with no gains gives -1 here, which makes SetupADC skip the gain and leave
			// BIASValue at 0.
			cSettings.ADC.GainIndex = fastestSpeed.Gains.Length - 1;

			var regions = GetRegionDefinitionsFromSettings(cSettings, true);

			if (!SetupAcquisition(regions, cSettings))
			{
				base.Application.UserInterface.AddMessage(SystemIcons.Error, "Camera-Setup failed", "AcquireImageAsFrame()", "PiCam Driver");
				return null;
			}

			List<PiCam.PicamParameter> failedParams = PiCam.CommitParameters(handle);
			var commitErrors = PiCam.GetParameterRoisValue(handle);

			var dat = Acquire();

			if (dat != null)
			{
				result = new Frame(regions[0].Width, regions[0].Height);
				if (result.Data.Length == dat[0].Length)
				{
					for (int a = 0; a < dat[0].Length; a++)
					{
						result.Data[a] = dat[0][a];
					}
				}
			}
			else base.Application.UserInterface.AddMessage(SystemIcons.Error, "No result", "AcquireImageAsFrame()", "PiCam Driver");

			return result;
		}

		/// <summary>
		/// Stops the acquisition, releases the buffer through Reset and marks the settings control
		/// inactive.
		/// </summary>
		public override void Abort()
		{
			// This is set first, so an Acquire call that is still waiting does not report the
			// interrupted read as an error.
			acquisitionStopped = true;

			PiCam.PicamError error;

			if (cycleBufferMode != CycleBufferMode.OVERWRITE)
				error = PiCam.StopAcquisition(handle);
			else
				error = PiCam.StopAcquisition(handle);

			Reset();

			if (SettingsControl != null)
				SettingsControl.IsAcquisitionActive = false;
		}

		#endregion

		#region PiCam Calls

		/// <summary>
		/// Checks whether the specified parameter is available.
		/// </summary>
		/// <param name="param_id">Parameter ID</param>
		public bool IsParameterAvailable(PiCam.PicamParameter param_id)
		{
			// Checks the cached Properties.AvailableParameters rather than asking the camera, so
			// Properties must be loaded.
			if (Properties.AvailableParameters.Contains(param_id)) return true;
			return false;
		}

		/// <summary>
		/// Sets the value of the parameter specified.
		/// </summary>
		/// <param name="param_id">Parameter ID</param>
		/// <param name="value">Int type</param>
		public bool SetParameterValue(PiCam.PicamParameter param_id, int value)
		{
			// An unlisted parameter returns false without a call to the camera. Calls with an
			// eParameters key bind to the base-class overloads instead, so the enum type of the
			// first argument decides whether the camera or the detector's parameter list is
			// written.
			if (IsParameterAvailable(param_id))
			{
				if (PiCam.SetParameterIntegerValue(handle, param_id, value)) return true;
			}

			return false;
		}

		/// <summary>
		/// Sets the value of the parameter specified.
		/// </summary>
		/// <param name="param_id">Parameter ID</param>
		/// <param name="value">Large Integer type</param>
		public bool SetParameterValue(PiCam.PicamParameter param_id, long value)
		{
			// The long overload is chosen only for a long argument. An int argument binds to the
			// int overload.
			if (IsParameterAvailable(param_id))
			{
				if (PiCam.SetParameterLargeIntegerValue(handle, param_id, value)) return true;
			}

			return false;
		}

		/// <summary>
		/// Sets the value of the parameter specified.
		/// </summary>
		/// <param name="param_id">Parameter ID</param>
		/// <param name="value">Float type</param>
		public bool SetParameterValue(PiCam.PicamParameter param_id, double value)
		{
			// Any double value, such as exposure time in milliseconds, goes through the
			// floating-point setter.
			if (IsParameterAvailable(param_id))
			{
				if (PiCam.SetParameterFloatingPointValue(handle, param_id, value)) return true;
			}
			return false;
		}

		/// <summary>
		/// Sets the value of the parameter specified.
		/// </summary>
		/// <param name="param_id">Parameter ID</param>
		/// <param name="value">Float type</param>
		public bool SetParameterValue(PiCam.PicamParameter param_id, float value)
		{
			// A float goes through the same floating-point setter as a double.
			if (IsParameterAvailable(param_id))
			{
				if (PiCam.SetParameterFloatingPointValue(handle, param_id, value)) return true;
			}
			return false;
		}

		/// <summary>
		/// Sets the value of the parameter specified (online / real-time).
		/// </summary>
		/// <param name="param_id">Parameter ID</param>
		/// <param name="value">Float type</param>
		public bool SetParameterValueOnline(PiCam.PicamParameter param_id, float value)
		{
			// Same availability rule, but the value goes through the wrapper's online setter.
			if (IsParameterAvailable(param_id))
			{
				if (PiCam.SetParameterFloatingPointValueOnline(handle, param_id, value)) return true;
			}
			return false;
		}


		/// <summary>
		/// Sets the value of the parameter specified (online / real-time).
		/// </summary>
		/// <param name="param_id">Parameter ID</param>
		/// <param name="value">Float type</param>
		public bool SetParameterValueOnline(PiCam.PicamParameter param_id, double value)
		{
			if (IsParameterAvailable(param_id))
			{
				if (PiCam.SetParameterFloatingPointValueOnline(handle, param_id, value)) return true;
			}
			return false;
		}

		/// <summary>
		/// Sets the value of the parameter specified.
		/// </summary>
		/// <param name="param_id">Parameter ID</param>
		/// <param name="value">Boolean type</param>
		public bool SetParameterValue(PiCam.PicamParameter param_id, bool value)
		{
			// Bool settings, such as the cleaning and bias-stabilization flags, go through this
			// overload.
			if (IsParameterAvailable(param_id))
			{
				if (PiCam.SetParameterBooleanValue(handle, param_id, value)) return true;
			}
			return false;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Exposes Settings to the base class as its settings object.
		/// </summary>
		public override PeldaRa.Hardware.Detector.SettingsBase SettingsBase
		{
			get
			{
				return this.Settings;
			}
		}

		/// <summary>
		/// Reads and writes the sensor size held in Properties, so Properties must be loaded.
		/// </summary>
		public override Size Size
		{
			get
			{
				return Properties.Sensor.Size;
			}
			set
			{
				Properties.Sensor.Size = value;
			}
		}

		public override bool IsTriggerModeAvailable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Backed by Settings, so the value reaches the camera only at the next setup. The setter
		/// requires a non-null value and refreshes SettingsControl.
		/// </summary>
		public override double? ExposureTimeInMilliseconds
		{
			get
			{
				return Settings.Common.ExposureTimeMilliseconds;
			}
			set
			{
				Settings.Common.ExposureTimeMilliseconds = value.Value;
				SettingsControl.Init(this);
			}
		}

		public override int? Accumulations
		{
			get
			{
				return Settings.Common.NumberOfAccumulations;
			}
			set
			{
				// The value must not be null. SettingsControl is re-initialised so it shows the
				// new count.
				Settings.Common.NumberOfAccumulations = value.Value;
				SettingsControl.Init(this);
			}
		}

		/// <summary>
		/// Reports the isDemoCamera field, which starts false.
		/// </summary>
		public override bool IsDemoCamera
		{
			get
			{
				return isDemoCamera;
			}
		}


		#endregion

		#region Constructor

		/// <summary>
		/// Creates the settings control and registers every detector parameter with its label and
		/// default. Most of the class reads these values through GetParameterValue. For example,
		/// the cycle-buffer mode starts at NONE and external triggering at false until a setup
		/// changes them.
		/// </summary>
		public Detector()
		{
			SettingsControl = new Controls.Settings();

			AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 0.0);
			AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 0.0);
			AddParameter(eParameters.PropertyTemperature, "Detector Temperature in °C", 0.0);
			AddParameter(eParameters.PropertyExposureMode, "Exposure Mode", "");

			AddParameter(eParameters.PropertyReadoutTime, "Readout Time in ms", 0.0);
			AddParameter(eParameters.PropertyFrameRateCalculated, "Calculated frames/second", 0.0);
			AddParameter(eParameters.PropertyADCReadoutPort, "Readout Port", "");
			AddParameter(eParameters.PropertyADCRateResolution, "Rate Resolution", "");
			AddParameter(eParameters.PropertyADCGain, "Gain", "");

			AddParameter(eParameters.PropertyClearingMode, "Clearing Mode", "");
			AddParameter(eParameters.PropertyClearingCounts, "No of Cleans", "0");

			AddParameter(eParameters.AcquisitionRestart, "Restart Acquisition", false);

			AddParameter(eParameters.ExposureTimeDisplay, "Exposure Time set in Settings", 0.0);
			AddParameter(eParameters.ExposureTimeDisplayUnit, "Exposure Time Unit", "msec");
			AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0.0);
			AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);

			AddParameter(eParameters.ExposureFramesInBackground, "Frames in Background", false);

			AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", 0.0);
			AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");
			AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 0.0);

			AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
			AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
			AddParameter(eParameters.ExposureAccumulationsCalcAverage, "Calc average if Accumulations are used", false);

			AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
			AddParameter(eParameters.ExposureUseFullChip, "Use Full Chip", false);
			AddParameter(eParameters.ExposureBinningX, "Binning in x-Direction", 1);

			AddParameter(eParameters.DataUseSoftwareBinning, "Use Software Binning", false);

			AddParameter(eParameters.ExposureFullVerticalBinning, "Use FVB", false);

			AddParameter(eParameters.ExposureUseCycleBuffer, "use CycleBuffer for fast acquisition", true);
			AddParameter(eParameters.ExposureCycleBufferMode, "CycleBuffer mode for some special acquisitions", CycleBufferMode.NONE);
			AddParameter(eParameters.ExposureCycleBufferFrames, "No Of Frames for CycleBuffer", 16);
			
			AddParameter(eParameters.DataAcquisitionMode, "Acquisition Mode", eAcquisitionMode.Imaging);
			AddParameter(eParameters.DataColorMode, "Color Mode", ColorMode.Grayscale);

			AddParameter(eParameters.DataRotate, "Rotate 90°", false);
			AddParameter(eParameters.DataFlipHorizontal, "Flip Horizontal", false);
			AddParameter(eParameters.DataFlipVertical, "Flip Vertical", false);

			AddParameter(eParameters.AcquisitionShutterIsClosed, "Shutter is closed during acquisition", false);

			AddParameter(eParameters.AcquisitionUseExternalTrigger, "The camera is triggered by an external signal", false);
		}

		#endregion

		#region Default Methods

		internal bool LoadProperties()
		{
			// Derived name: the assembly path with ".dll" replaced by "_<Name>.properties" and
			// colons removed. Only its file-name part matters later. Example: "D:\app\Drv.dll"
			// with Name "Cam1" becomes "D\app\Drv_Cam1.properties", whose file name is
			// "Drv_Cam1.properties".
			string locFileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".properties");
			locFileName = locFileName.Replace(":", "");

			// An explicit SettingsFilename, with its extension changed to ".properties", replaces
			// the derived name; only its file name part is used below.
			if (!string.IsNullOrEmpty(SettingsFilename)) locFileName = Path.ChangeExtension(SettingsFilename, ".properties");

			FileInfo fi = new FileInfo(locFileName);

			// A file found at the derived or explicit location is copied to the cameras folder when
			// no copy exists there, then deleted. Only the copy under Global.SettingsCamerasPath is
			// read.
			if (File.Exists(locFileName))
			{
				string s = Global.SettingsCamerasPath + fi.Name;

				if (!File.Exists(s))
					File.Copy(locFileName, s);

				if (File.Exists(locFileName) && !string.Equals(Path.GetFullPath(locFileName), Path.GetFullPath(s), StringComparison.OrdinalIgnoreCase))
					File.Delete(locFileName);
			}

			locFileName = Global.SettingsCamerasPath + fi.Name;

			// The cameras-folder copy decides the result. Without it Properties becomes null and
			// Open reads the properties from the detector.
			if (File.Exists(locFileName))
			{
				Properties = Classes.Properties.LoadFromFile(locFileName);
				return true;
			}
			else
			{
				Properties = null;
				return false;
			}
		}

		internal void SaveProperties()
		{
			// Uses the same file-name rule as LoadProperties and writes into the cameras folder,
			// where LoadProperties reads.
			string locFileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".properties");
			locFileName = locFileName.Replace(":", "");

			if (!string.IsNullOrEmpty(SettingsFilename)) locFileName = Path.ChangeExtension(SettingsFilename, ".properties");

			FileInfo fi = new FileInfo(locFileName);

			locFileName = Global.SettingsCamerasPath + fi.Name;

			Properties.SaveToFile(locFileName);
		}

		/// <summary>
		/// Loads the device specific settings
		/// </summary>
		public override bool LoadSettings()
		{
			// The name is built like the properties file name but with ".settings". An explicit
			// SettingsFilename is used unchanged here, without an extension change.
			string locFileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".settings");
			locFileName = locFileName.Replace(":", "");

			if (!string.IsNullOrEmpty(SettingsFilename)) locFileName = SettingsFilename;

			FileInfo fi = new FileInfo(locFileName);

			// A settings file at the derived location is copied to the cameras folder when no copy
			// exists there, then deleted, and only the cameras folder copy is loaded.
			if (File.Exists(locFileName))
			{
				string s = Global.SettingsCamerasPath + fi.Name;

				if (!File.Exists(s))
					File.Copy(locFileName, s);

				if (File.Exists(locFileName) && !string.Equals(Path.GetFullPath(locFileName), Path.GetFullPath(s), StringComparison.OrdinalIgnoreCase))
					File.Delete(locFileName);
			}

			// Settings is replaced only when the cameras-folder file exists. A false result leaves
			// Settings as it was, and Open then builds defaults.
			locFileName = Global.SettingsCamerasPath + fi.Name;

			if (File.Exists(locFileName))
			{
				Settings = Classes.Settings.LoadFromFile(locFileName);
				return true;
			}
			else return false;
		}

		/// <summary>
		/// Saves the device specific settings
		/// </summary>
		public override void SaveSettings()
		{
			// Writes Settings to the cameras-folder file that LoadSettings reads, using the same
			// file-name rule.
			string locFileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".settings");
			locFileName = locFileName.Replace(":", "");

			if (!string.IsNullOrEmpty(SettingsFilename)) locFileName = SettingsFilename;

			FileInfo fi = new FileInfo(locFileName);

			locFileName = Global.SettingsCamerasPath + fi.Name;

			Settings.SaveToFile(locFileName);
		}

		/// <summary>
		/// Update/Set the device specific parameters
		/// </summary>
		public override void SetParametersFromSettings()
		{
			// Recomputes the regions from Settings and publishes them. This also writes the
			// sensor's active area into Settings.Sensor.
			var rois = GetRegionDefinitionsFromSettings(Settings);

			SetParameterValue(eParameters.ExposureRegionOfInterests, rois);
		}

		#region Person Specific Read/Write-Methoden

		/// <summary>
		/// Provides the settingsdata as a string, this to provide access to the methods without createing an acutal settings file
		/// </summary>
		public override string GetSettingsString()
		{
			// Serializes Settings to XML. Any failure yields an empty string.
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Classes.Settings));
				TextWriter writer = new StringWriter();
				serializer.Serialize(writer, this.Settings);
				writer.Close();
				return writer.ToString();
			}
			catch
			{
				return "";
			}
		}


		/// <summary>
		/// Sets the settings from the serialized data
		/// </summary>
		/// <param name="settings">Serialized settingsdata</param>
		/// <returns></returns>
		public override bool SetSettingsFromString(string settings)
		{
			// An empty or null string reports success and leaves Settings unchanged. Malformed XML
			// returns false, and Settings is untouched.
			if (string.IsNullOrEmpty(settings)) return true;

			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Classes.Settings));
				TextReader reader = new StringReader(settings);
				Settings = (Classes.Settings)serializer.Deserialize(reader);
				reader.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}

		#endregion Person Specific Read/Write-Methoden

		#endregion

		#region Interface Methods

		/// <summary>
		/// Linear search of the shutter modes by PiCam value. It returns -1 when no mode matches.
		/// </summary>
		public int GetShutterModeIndex(PiCam.PicamShutterTimingMode mode)
		{
			for (int i = 0; i < Properties.Shutter.Modes.Length; i++)
			{
				EnumerationString item = Properties.Shutter.Modes[i];
				if (item.Value == (int)mode)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Turns a settings object into 0-based, inclusive regions in (x1, x2, xbin, y1, y2, ybin)
		/// order. Full vertical binning wins over everything else, and useFullChipImaging wins over
		/// the settings' ROI mode.
		/// </summary>
		internal List<RegionDefinition> GetRegionDefinitionsFromSettings(Classes.Settings settings, bool useFullChipImaging = false)
		{
			List<RegionDefinition> regions = new List<RegionDefinition>();

			var sensorRoiConstraint = PiCam.GetParameterRoisConstraint(handle, PiCam.PicamParameter.PicamParameter_Rois,
				PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);

			// Kinetics readout mode is read from this.Settings, not from the settings argument. In
			// that mode the camera's recommended ROI maximum replaces the full sensor size.
			bool isCropMode = Settings.Readout.ModeIndex >= 0 && this.Properties.Readout.Modes[Settings.Readout.ModeIndex].Value == (int)PiCam.PicamReadoutControlMode.PicamReadoutControlMode_Kinetics;

			// The argument's active area is overwritten with the size used here.
			settings.Sensor.ActiveAreaWidth = (int)Properties.Sensor.Size.Width;
			settings.Sensor.ActiveAreaHeight = (int)Properties.Sensor.Size.Height;

			if (sensorRoiConstraint.HasValue && isCropMode)
			{
				settings.Sensor.ActiveAreaWidth = (int)sensorRoiConstraint.Value.width_constraint.maximum;
				settings.Sensor.ActiveAreaHeight = (int)sensorRoiConstraint.Value.height_constraint.maximum;
			}

			Size completeSensorSize = new Size(settings.Sensor.ActiveAreaWidth, settings.Sensor.ActiveAreaHeight);

			// FVB: one region over the whole sensor, with ybin equal to the full height, giving
			// one binned row. Example: 1024×256 gives x 0..1023, y 0..255, ybin 256.
			var fvbParam = GetParameter(eParameters.ExposureFullVerticalBinning);
			if (fvbParam != null && (bool)fvbParam.Value)
			{
				regions.Add(new RegionDefinition(0, (UInt16)(completeSensorSize.Width - 1), 1, 0, (UInt16)(completeSensorSize.Height - 1), (UInt16)completeSensorSize.Height));
				return regions;
			}

			// Full-chip imaging is unbinned in both axes.
			if (useFullChipImaging)
			{
				regions.Add(new RegionDefinition(0, (UInt16)(completeSensorSize.Width - 1), 1, 0, (UInt16)(completeSensorSize.Height - 1), 1));
			}
			else
			{

				switch (settings.RegionOfInterest.Mode)
				{
					case Classes.RegionOfInterestMode.FullSensor:
						regions.Add(new RegionDefinition(0, (UInt16)(completeSensorSize.Width - 1), 1, 0, (UInt16)(completeSensorSize.Height - 1), 1));
						break;
					// The sensor is binned by the FullSensorBinX and FullSensorBinY factors.
					case Classes.RegionOfInterestMode.FullSensorBinned:

						regions.Add(new RegionDefinition(0, (UInt16)(completeSensorSize.Width - 1), (UInt16)settings.RegionOfInterest.FullSensorBinX, 0, (UInt16)(completeSensorSize.Height - 1), (UInt16)settings.RegionOfInterest.FullSensorBinY));
						break;
					case Classes.RegionOfInterestMode.RowsBinned:

						// RowsBinned centres a band vertically. For a height of 400 and a band of
						// 100: start = max(0, 200 - 50) = 150, end = min(399, 150 + 99) = 249,
						// and all 100 rows are binned into one.
						int startY_new = (int)Math.Max(0, (completeSensorSize.Height / 2) - (settings.RegionOfInterest.RowsBinnedCenterHeight / 2));

						regions.Add(new RegionDefinition(0,

							(UInt16)(completeSensorSize.Width - 1), 1, (UInt16)startY_new, (UInt16)Math.Min(completeSensorSize.Height - 1, (startY_new + settings.RegionOfInterest.RowsBinnedCenterHeight - 1)),
							(UInt16)settings.RegionOfInterest.RowsBinnedCenterHeight));
						break;
					case Classes.RegionOfInterestMode.Custom:
						// Custom regions are stored 1-based and converted to 0-based. Example: x
						// 1..1024 becomes 0..1023, and the bin factors are kept.
						foreach (RegionDefinition def in settings.RegionOfInterest.CustomRegionOfInterests)
						{
							regions.Add(new RegionDefinition((UInt16)(def.x1 - 1), (UInt16)(def.x2 - 1), def.xbin, (UInt16)(def.y1 - 1), (UInt16)(def.y2 - 1), def.ybin));
						}
						break;
				}
			}

			return regions;
		}

		/// <summary>
		/// Commits pending parameters and then pushes the camera model to the device. Each rejected
		/// parameter is reported, and the method returns false. It returns true without any call
		/// when the parameters are already committed.
		/// </summary>
		internal bool CommitParameters()
		{
			PiCam.PicamError error = PiCam.PicamError.PicamError_None;

			if (!PiCam.AreParametersCommitted(handle))
			{
				List<PiCam.PicamParameter> failedParams = PiCam.CommitParameters(handle);
				if (failedParams != null && failedParams.Count > 0)
				{
					foreach (var failedParam in failedParams)
					{
						Application.UserInterface.AddMessage(SystemIcons.Error, "Parameter commitment error", failedParam.ToString(), "PiCam");
					}
					return false;
				}

				// Without a camera model the device step cannot run, so the commit counts as
				// failed.
				IntPtr model = PiCam.Advanced_GetCameraModel(handle);

				if (model == IntPtr.Zero) return false;

				error = PiCam.Advanced_CommitParametersToCameraDevice(model);

				if (error == PiCam.PicamError.PicamError_None) return true;

				return false;
			}
			else
				return true;
		}

		/// <summary>
		/// Runs the wrapper's validation and always returns true.
		/// </summary>
		private bool ValidateParameters()
		{
			PiCam.PicamError error = PiCam.PicamError.PicamError_None;

			PiCam.ValidateParameters(handle);

			return true;
		}

		/// <summary>
		/// Pulls the current parameter values from the device into the camera model. It returns
		/// false when there is no model or the refresh fails.
		/// </summary>
		private bool RefreshParameters()
		{
			PiCam.PicamError error = PiCam.PicamError.PicamError_None;

			IntPtr model = PiCam.Advanced_GetCameraModel(handle);

			if (model == IntPtr.Zero) return false;

			error = PiCam.Advanced_RefreshParametersFromCameraDevice(model);

			if (error == PiCam.PicamError.PicamError_None) return true;

			return false;
		}

		/// <summary>
		/// Opens the camera, loads or reads its properties, loads or creates settings and applies
		/// the temperature set point. It returns true at once when the camera is already open. It
		/// must run on a thread with a synchronization context, such as the UI thread, because
		/// TaskScheduler.FromCurrentSynchronizationContext throws without one.
		/// </summary>
		public override bool Open()
		{
			if (IsOpen && handle != IntPtr.Zero) return true;

			lock (lockObject)
			{
				InfoWindow iw = new InfoWindow();
				iw.Topmost = true;
				iw.Text = "Open Camera" + "\r\n" + DisplayName;
				iw.Show();

				bool isFinished = false;

				// OpenCamera runs on a worker task. The continuation on the calling context sets
				// isFinished, and the loop below keeps processing UI events until it does.
				System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
				{
					handle = PiCam.OpenCamera(cameraID);
				})).ContinueWith(t =>
				{
					isFinished = true;
				}, TaskScheduler.FromCurrentSynchronizationContext());

				while (!isFinished)
				{
					Application.DoEvents(false);
				}

				iw.Close();

				// A zero handle after the task means the camera did not open.
				if (handle == IntPtr.Zero)
					return false;

				// Properties come from the file when present. Otherwise they are read from the
				// detector, saved, and checked again; if they are still null, the open fails.
				LoadProperties();

				if (this.Properties == null)
				{
					if (Classes.Properties.ReadoutFromDetector(this) != null)
						SaveProperties();
				}

				if (this.Properties == null)
				{
					return false;
				}

				// When no settings file loads, defaults come from the sensor and its default
				// temperature set point.
				if (!LoadSettings() || this.Settings == null)
				{
					this.Settings = new Classes.Settings();

					this.Settings.Sensor.ReadoutDefaults(this);
					this.Settings.Sensor.TemperatureSetPoint = Properties.Sensor.TemperatureSetPoint.DefaultDouble;
				}

				// Safe mode is switched on at every open, whatever the loaded settings say, so the
				// first setup uses OVERWRITE unless Trigger mode is requested.
				this.Settings.Common.UseSafeMode = true;
				this.Settings.StepGlue.IsAvailable = true;

				// Without custom regions, a default one covers the whole sensor in 1-based,
				// inclusive coordinates. Example: a 1024×256 sensor gives x 1..1024 and y 1..256.
				if (this.Settings.RegionOfInterest.CustomRegionOfInterests.Count == 0) this.Settings.RegionOfInterest.CustomRegionOfInterests.Add(new RegionDefinition()
				{
					x1 = 1,
					x2 = (ushort)Properties.Sensor.Size.Width,
					xbin = 1,
					y1 = 1,
					y2 = (ushort)Properties.Sensor.Size.Height,
					ybin = 1,
				});


				SetParameterValue(eParameters.PropertyXPixelSize, Properties.Sensor.PixelSize.Width, false);
				SetParameterValue(eParameters.PropertyYPixelSize, Properties.Sensor.PixelSize.Height, false);

				// The set point is applied and committed at once, and stored back into Settings.
				WriteTemperature(this.Settings.Sensor.TemperatureSetPoint);
				IsOpen = true;

				return true;
			}
		}

		/// <summary>
		/// Stops the worker thread and releases the buffer before closing the camera. It then frees
		/// all unmanaged memory, so the buffer is also released in OVERWRITE mode.
		/// </summary>
		public override bool Close()
		{
			if (!IsOpen)
				return true;
			StopThread();

			Reset();
			PiCam.CloseCamera(handle);
			bufferMemory.FreeAll();

			IsOpen = false;
			return true;
		}

		public double ReadTemperature()
		{
			// The refresh makes the read return the device's current value rather than the cached
			// model value.
			RefreshParameters();

			if (IsParameterAvailable(PiCam.PicamParameter.PicamParameter_SensorTemperatureReading))
			{
				double? result = PiCam.GetParameterFloatingPointValue(handle, PiCam.PicamParameter.PicamParameter_SensorTemperatureReading);

				if (result.HasValue)
				{
					return result.Value;
				}

				return double.NaN;
			}

			// Cameras that do not list the temperature reading report 0. Those that list it but
			// return no value report NaN.
			return 0;
		}

		/// <summary>
		/// Writes and commits the set point only when the camera lists it. Only in that case is
		/// Settings updated.
		/// </summary>
		public void WriteTemperature(double setPoint)
		{
			if (IsParameterAvailable(PiCam.PicamParameter.PicamParameter_SensorTemperatureSetPoint))
			{
				PiCam.GetParameterFloatingPointValue(handle, PiCam.PicamParameter.PicamParameter_SensorTemperatureSetPoint);

				PiCam.SetParameterFloatingPointValue(handle, PiCam.PicamParameter.PicamParameter_SensorTemperatureSetPoint, (float)setPoint);
				List<PiCam.PicamParameter> failedParams = PiCam.CommitParameters(handle);

				this.Settings.Sensor.TemperatureSetPoint = setPoint;
			}
		}

		/// <summary>
		/// Builds the "Detector" info group from the name, serial number, sizes and published
		/// parameters. It adds the ADC quality, speed and gain names, the shutter state and the
		/// regions. Items whose parameter is not registered are left out.
		/// </summary>
		public override Group GetSerializableInfo()
		{
			Group info = new Group("Detector", true);
			info.AddItem("Name", Name, true);
			info.AddItem("Serialnumber", SerialNumber, true);
			info.AddItem("Detector_Size", XML.PointToString(new Point(Size.Width, Size.Height)), true);
			info.AddItem("Pixel_Size", XML.DoubleToString((double)GetParameterValue(eParameters.PropertyXPixelSize, 0.0), false) + ";" + XML.DoubleToString((double)GetParameterValue(eParameters.PropertyYPixelSize, 0.0), false), true);
			if (IsParameterAvailable(eParameters.PropertyTemperature)) info.AddItem("Detector_Temperature", XML.DoubleToString((double)GetParameterValue(eParameters.PropertyTemperature, "0.00"), false), true);
			if (IsParameterAvailable(eParameters.ExposureTimeMilliseconds))
			{
				info.AddItem("Exposure_Time_(ms)", XML.DoubleToString((double)GetParameterValue(eParameters.ExposureTimeMilliseconds, 0.0), false), true);
			}
			if (IsParameterAvailable(eParameters.PropertyExposureMode)) info.AddItem("Exposure_Mode", (string)GetParameterValue(eParameters.PropertyExposureMode, ""), true);
			if (IsParameterAvailable(eParameters.ExposureNoOfAccumulations)) info.AddItem("No_of_Accumulations", ((int)GetParameterValue(eParameters.ExposureNoOfAccumulations, "1")).ToString(), true);
			if (IsParameterAvailable(eParameters.ExposureAccumulationsCalcAverage)) info.AddItem("Calc_Average", ((bool)GetParameterValue(eParameters.ExposureAccumulationsCalcAverage, "False")).ToString(), true);

			if (IsParameterAvailable(eParameters.ExposureNoOfFrames)) info.AddItem("No_of_Frames", ((int)GetParameterValue(eParameters.ExposureNoOfFrames, "1")).ToString(), true);

			// A negative AdcIndex falls back to quality 0, as in SetupADC.
			int ADCIndex = 0;

			if (Settings.ADC.AdcIndex > -1) ADCIndex = Settings.ADC.AdcIndex;

			if (Properties.ADC.Qualities.Length > 0)
			{
				info.AddItem("ADC__Quality", Properties.ADC.Qualities[ADCIndex].Name, true);
			}

			// Speed and gain lookups are wrapped separately, so an out-of-range index drops only
			// that item.
			try
			{
				if ((Properties.ADC.Qualities.Length > 0) && Settings.ADC.SpeedIndex > -1)
				{
					info.AddItem("ADC__Speed", Speed.GetName(Properties.ADC.Qualities[ADCIndex].Speeds[Settings.ADC.SpeedIndex].Value), true);
				}
			}
			catch (Exception)
			{
			}

			try
			{
				if ((Properties.ADC.Qualities.Length > 0) && Settings.ADC.SpeedIndex > -1)
				{
					info.AddItem("ADC__Gain", Properties.ADC.Qualities[ADCIndex].Speeds[Settings.ADC.SpeedIndex].Gains[Settings.ADC.GainIndex].Name, true);
				}
			}
			catch (Exception)
			{
			}

			// The shutter item is written only for an index within the mode table, and it shows
			// "closed" only for AlwaysClosed.
			if (Settings.Shutter.ModeIndex >= 0 && Settings.Shutter.ModeIndex < Properties.Shutter.Modes.Length)
			{
				if (Properties.Shutter.Modes[Settings.Shutter.ModeIndex].Value == (int)PiCam.PicamShutterTimingMode.PicamShutterTimingMode_AlwaysClosed)
					info.AddItem("Shutter-Mode", "closed", true);
				else
					info.AddItem("Shutter-Mode", "open", true);
			}

			if (IsParameterAvailable(eParameters.ExposureRegionOfInterests))
			{
				var regions = (List<RegionDefinition>)GetParameterValue(eParameters.ExposureRegionOfInterests, null);
				if (regions != null && regions.Count > 0)
				{
					// The value is the region count followed by each region's file string,
					// separated by "|". Example: two regions give "2|<first>|<second>".
					string group = regions.Count.ToString();

					foreach (var region in regions)
					{
						group += "|" + region.ToFileInfoString();
					}

					info.AddItem("Region_of_Interests", group, true);
				}
			}

			return info;
		}

		#endregion
	}
}
