/*
 * Controls one camera through the PvCam32 wrapper. It opens a handle, loads the per-camera XML
 * settings and reads the chip's capabilities into Settings.Properties. SetupAcquisition then
 * programs the exposure, the regions and a frame buffer, and AcquireLastFrame fills the data
 * array, which the public Acquire methods turn into bitmaps, Frames or per-region arrays. The
 * fields handle, usedROIs, frameSize, buffer, data and cycleBufferMode are written by setup and
 * read during acquisition, so a setup must succeed before any acquire call. Parameter changes
 * queued in ChangedParameters make AcquireLastFrame abort and set up again. A Name containing
 * "Demo" makes many calls return fixed or random values instead of talking to the driver.
 */
namespace Detector
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using File = System.IO.File;
  using FileInfo = System.IO.FileInfo;
  using Parameter = PeldaRa.Hardware.Detector.Parameter;
  using InfoWindow = PeldaRa.Controls.General.Windows.InfoWindow;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Threading;
  using System.Windows;
  using System.Windows.Interop;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;
  using System.Xml.Serialization;
  using PeldaRa.Controls;
  using PeldaRa.Controls.Editors;
  using PeldaRa.Controls.General;
  using PeldaRa.Controls.Windows;
  using PeldaRa.Document;
  using PeldaRa.Document.Serializable;
  using PeldaRa.Hardware;
  using PeldaRa.Hardware.Detector;
  using PeldaRa.Library;
  using PeldaRa.Library.Tools;

  /// <summary>
  /// Driver class on top of DetectorBase. Its parameter store (AddParameter, SetParameterValue,
  /// GetParameterValue) is the channel through which other code learns the chip geometry, the
  /// regions and the buffer mode. The PvCam32 static calls do the hardware work, and the fields
  /// below carry state from setup to acquisition.
  /// </summary>
  public class Detector : DetectorBase
  {
    #region Field

    /// <summary>
    /// Camera handle returned by PvCam32.CamOpen and passed to the PvCam32 calls that take one.
    /// Open and OpenFromDriver treat a negative value as a failed open. It stays 0 in demo mode
    /// because CamOpen is never called there.
    /// </summary>
    internal short handle = 0;
    /// <summary>
    /// Live, user-editable settings. They are replaced wholesale by LoadSettings or
    /// SetSettingsFromString, and written back by SaveSettings, which SetupAcquisition calls first.
    /// </summary>
    public DetectorSettings Settings = new DetectorSettings();
    /// <summary>
    /// Deep clone of Settings taken at the start of every SetupAcquisition. Acquire and
    /// AcquireFrames read its ROI flags, so they split the buffer the way it was configured even if
    /// Settings is edited afterwards.
    /// </summary>
    internal DetectorSettings usedSettings = null;
    /// <summary>
    /// Decides how AcquireLastFrame waits for a frame and whether Abort stops continuous mode or
    /// aborts a sequence. SetupAcquisition overwrites it, and AcquireLastFrame reloads it from the
    /// ExposureCycleBufferMode parameter.
    /// </summary>
    internal CycleBufferMode cycleBufferMode = CycleBufferMode.OVERWRITE;
    /// <summary>
    /// Size of one frame in bytes, as reported by Exp_SetupSequence or Exp_SetupContinious. The
    /// data array holds frameSize / 2 values because each pixel is a 16-bit word.
    /// </summary>
    internal uint frameSize = 0;
    /// <summary>
    /// Bytes allocated for the driver buffer. In sequence mode it equals frameSize; in continuous
    /// mode it is frameSize times the configured frame count.
    /// </summary>
    internal uint bufferSize = 0;
    /// <summary>
    /// Native buffer the driver writes frames into. It is allocated from memory during setup and
    /// released through memory.FreeAll in Abort or when setup fails.
    /// </summary>
    internal unsafe ushort* buffer = null;
    internal UnmanagedMemory memory = new UnmanagedMemory();
    /// <summary>
    /// Exit flag for the polling loops in AcquireLastFrame. Abort sets it, and SetupAcquisition
    /// clears it so a fresh acquisition can run.
    /// </summary>
    internal bool acqExit = false;
    /// <summary>
    /// Regions actually sent to the driver, in zero-based chip coordinates. The order of this list
    /// matches the order of the values in data.
    /// </summary>
    internal List<RegionDefinition> usedROIs = new List<RegionDefinition>();
    /// <summary>
    /// Managed copy of the last frame. It is sized to frameSize / 2 words and reused while that
    /// size stays the same.
    /// </summary>
    internal ushort[] data = null;
    internal bool RestartSetup = false;
    /// <summary>
    /// When non-null, the next SetupAcquisition only recomputes the exposure time and resolution
    /// and skips the rest of the camera configuration. The value is in milliseconds and is reset to
    /// null at the end of every setup.
    /// </summary>
    private double? changedExposureTime = null;
    /// <summary>
    /// Set to true only by the IsDemoCamera getter, so the plain field reads elsewhere depend on
    /// that getter having run first. Open and OpenFromDriver read it before doing anything else.
    /// </summary>
    internal bool isDemoCamera = false;
    /// <summary>
    /// Source of the random pixel values that demo mode returns in AcquireFrame and Acquire.
    /// </summary>
    Random random = new Random();

    #endregion Field

    #region Constructor

    /// <summary>
    /// Registers the default parameter list at construction, so parameter lookups made before any
    /// setup find a default value.
    /// </summary>
    public unsafe Detector()
    {
      this.SetDefaultParameters();
    }

    #endregion

    #region Methods

    #region Public Methods et. al.

    /// <summary>
    /// Loads the settings from dll path
    /// </summary>
    /// <returns>true=successfull</returns>
    public override bool LoadSettings()
    {
      // The serial number is read first because it is part of the settings file name.
      this.SerialNumber = this.GetSerialNumber();

      // Builds the default file name from the assembly path. For example, "Detector.dll" with Name
      // "Cam1" and serial "123" becomes "Detector_Cam1_123.xml" in the same folder.
      string settingsFile = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.Name + "_" + this.SerialNumber + ".xml");
      // An explicit SettingsFilename wins over the derived name. Only its file-name part is used
      // below, because the folder is replaced by Global.SettingsCamerasPath.
      if (!string.IsNullOrEmpty(this.SettingsFilename))
        settingsFile = this.SettingsFilename;
      FileInfo fileInfo = new FileInfo(settingsFile);
      // Moves a settings file found at the old location into the settings folder. If a file with
      // that name is already in the folder, the folder copy is kept and the old file is deleted
      // without being moved.
      if (File.Exists(settingsFile))
      {
        // move settings file to correct settings directory
        string newSettingsName = Global.SettingsCamerasPath + fileInfo.Name;
        if (!File.Exists(newSettingsName))
        {
          File.Move(settingsFile, newSettingsName);
        }

        // After a successful move this test fails. It only deletes the old copy in the case where
        // the move was skipped.
        if (File.Exists(settingsFile))
          File.Delete(settingsFile);
      }

      // get settings from directory
      settingsFile = Global.SettingsCamerasPath + fileInfo.Name;
      // Loads from the settings folder. If no file is found, Settings keeps its current values and
      // the method returns false.
      if (File.Exists(settingsFile))
      {
        this.Settings = XmlSerializationHelper.Deserialize<DetectorSettings>(settingsFile);

        return true;
      }

      return false;
    }

    /// <summary>
    /// Saves the settings in dll path
    /// </summary>
    public override void SaveSettings()
    {
      // Writes only while open, using the same naming rule as LoadSettings so that a save followed
      // by a load finds the same file. When closed, nothing is written.
      if (this.IsOpen)
      {
        string settingsFile = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.Name + "_" + this.SerialNumber + ".xml");
        if (!string.IsNullOrEmpty(this.SettingsFilename))
          settingsFile = this.SettingsFilename;
        FileInfo fileInfo = new FileInfo(settingsFile);
        // Keeps only the file name and always places the file in Global.SettingsCamerasPath, even
        // when SettingsFilename holds a full path.
        settingsFile = Global.SettingsCamerasPath + fileInfo.Name;
        XmlSerializationHelper.Serialize<DetectorSettings>(settingsFile, this.Settings);
      }
    }

    /// <summary>
    /// Functions reads out all necesarry properties of the connected camera
    /// </summary>
    public void ReadoutProperties()
    {
      // Rebuilds the camera description from the driver. It lists the available parameters, then
      // reads the serial number, chip geometry and temperature set point, then (for real cameras)
      // the trigger, gain, mode and custom-timing data.
      this.Settings.Properties.AvailableParameters = null;
      List<PvCam32.eParameters> availableParameters = new List<PvCam32.eParameters>();
      // Probes every value of the eParameters enum. In demo mode IsPvCamParamAvailable returns
      // true, so every value is recorded as available.
      foreach (int eElement in Enum.GetValues(typeof(PvCam32.eParameters)))
      {
        if (this.IsPvCamParamAvailable((PvCam32.eParameters)eElement))
          availableParameters.Add((PvCam32.eParameters)eElement);
      }

      this.Settings.Properties.AvailableParameters = availableParameters.ToArray();

      this.SerialNumber = this.GetSerialNumber();
      this.Settings.Serialnumber = this.SerialNumber;

      // The chip size also becomes the detector's base Size, which GetSerializableInfo reports.
      this.Settings.Properties.ChipInfo = this.GetChipInfo();
      this.Size = this.Settings.Properties.ChipInfo.Size;
      this.Settings.General.TemperatureSetPoint = this.GetTemperatureSetPoint();

      // demo camera need no proerpties!
      if (this.isDemoCamera)
      {
        // A demo camera stops here, so its trigger, EM gain, ADC mode and custom-timing properties
        // keep whatever values Settings already held.
        return;
      }

      // Reads the exposure modes the camera offers. Values 0 to 3 get fixed display names; any
      // other value keeps the name the driver returned.
      this.Settings.Properties.Trigger.Response = this.GetPvCamEnumerationObjects(PvCam32.eEnumerations.PARAM_EXPOSURE_MODE);
      // The list is null when the enumeration read threw an exception, in which case the renaming
      // is skipped.
      if (this.Settings.Properties.Trigger.Response != null)
      {
        foreach (EnumerationString trigger in this.Settings.Properties.Trigger.Response)
        {
          switch (trigger.Value)
          {
            case 0:
              trigger.Name = "Free Run";
              break;
            case 1:
              trigger.Name = "External Sync";
              break;
            case 2:
              trigger.Name = "Bulb Trigger";
              break;
            case 3:
              trigger.Name = "Single Trigger";
              break;
          }
        }
      }

      // The EM gain range is read only when the gain multiplier parameter exists. Otherwise the
      // stored range keeps its old values.
      if (this.Settings.Properties.AvailableParameters.Contains(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR))
      {
        this.Settings.Properties.ADC.EMGainRange.Minimum = (ushort)(double)this.GetPvCamParamMinValue(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR);
        this.Settings.Properties.ADC.EMGainRange.Maximum = (ushort)(double)this.GetPvCamParamMaxValue(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR);
      }

      this.Settings.Properties.Trigger.Determination = this.GetPvCamEnumerationObjects(PvCam32.eEnumerations.PARAM_EDGE_TRIGGER);

      // Reading the modes selects every readout port and speed index on the camera in turn. The
      // camera is left on the last ones visited, and SetupAcquisition selects the wanted ones
      // again.
      this.Settings.Properties.ADC.Modes = this.GetPvCamModes();

      // readout custom timings
      this.ReadoutPropertiesCustomTiming();
    }

    /// <summary>
    /// Copies the custom timing state and the shift-time limits from the camera into
    /// Settings.CustomTiming. The limits read here are used later in SetupAcquisition to clamp
    /// shift times before they are written. Open also calls this when the loaded settings hold no
    /// timing data.
    /// </summary>
    internal void ReadoutPropertiesCustomTiming()
    {
      this.Settings.CustomTiming.IsAvailable = this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_CUSTOM_TIMING);
      if (this.Settings.CustomTiming.IsAvailable)
      {
        // Custom timing is read as a boolean. The shift values arrive boxed as double, and the
        // (int)(double) pattern only succeeds on a boxed double.
        this.Settings.CustomTiming.IsEnabled = (bool)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_CUSTOM_TIMING);
        this.Settings.CustomTiming.ShiftTimeHorizontal = (int)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_SER_SHIFT_TIME);
        this.Settings.CustomTiming.ShiftTimeHorizontalMin = (int)(double)this.GetPvCamParamMinValue(PvCam32.eParameters.PARAM_SER_SHIFT_TIME);
        this.Settings.CustomTiming.ShiftTimeHorizontalMax = (int)(double)this.GetPvCamParamMaxValue(PvCam32.eParameters.PARAM_SER_SHIFT_TIME);
        this.Settings.CustomTiming.ShiftTimeHorizontalIncrement = (int)(double)this.GetPvCamParamIncrementValue(PvCam32.eParameters.PARAM_SER_SHIFT_TIME);
        this.Settings.CustomTiming.ShiftTimeHorizontalDefault = (int)(double)this.GetPvCamParamDefaultValue(PvCam32.eParameters.PARAM_SER_SHIFT_TIME);
      }

      // The vertical shift index has its own availability flag, because SetupAcquisition writes it
      // whenever custom timing is off.
      this.Settings.CustomTiming.IsVerticalShiftIndexAvailable = this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_PAR_SHIFT_INDEX);
      if (this.Settings.CustomTiming.IsVerticalShiftIndexAvailable)
      {
        this.Settings.CustomTiming.VerticalShiftIndex = (int)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_PAR_SHIFT_INDEX);
        this.Settings.CustomTiming.VerticalShiftIndexDefault = (int)(double)this.GetPvCamParamDefaultValue(PvCam32.eParameters.PARAM_PAR_SHIFT_INDEX);
        this.Settings.CustomTiming.VerticalShiftIndexMin = (int)(double)this.GetPvCamParamMinValue(PvCam32.eParameters.PARAM_PAR_SHIFT_INDEX);
        this.Settings.CustomTiming.VerticalShiftIndexMax = (int)(double)this.GetPvCamParamMaxValue(PvCam32.eParameters.PARAM_PAR_SHIFT_INDEX);
      }

      // The vertical shift time has no flag of its own in the settings. When the parameter is
      // missing, the stored vertical values stay unchanged.
      if (this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_PAR_SHIFT_TIME))
      {
        this.Settings.CustomTiming.ShiftTimeVertical = (int)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_PAR_SHIFT_TIME);
        this.Settings.CustomTiming.ShiftTimeVerticalMin = (int)(double)this.GetPvCamParamMinValue(PvCam32.eParameters.PARAM_PAR_SHIFT_TIME);
        this.Settings.CustomTiming.ShiftTimeVerticalMax = (int)(double)this.GetPvCamParamMaxValue(PvCam32.eParameters.PARAM_PAR_SHIFT_TIME);
        this.Settings.CustomTiming.ShiftTimeVerticalIncrement = (int)(double)this.GetPvCamParamIncrementValue(PvCam32.eParameters.PARAM_PAR_SHIFT_TIME);
        this.Settings.CustomTiming.ShiftTimeVerticalDefault = (int)(double)this.GetPvCamParamDefaultValue(PvCam32.eParameters.PARAM_PAR_SHIFT_TIME);
      }
    }

    /// <summary>
    /// Gets the serial number of the connected camera
    /// </summary>
    /// <returns>serial num</returns>
    public string GetSerialNumber()
    {
      // A demo camera gets a fixed serial string without any driver access.
      if (this.IsDemoCamera)
        return "0815";

      string serial = string.Empty;
      // The driver value is read only when a handle is open and the camera exposes a serial
      // parameter.
      if (this.IsOpen && this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_SERIAL_NUM))
      {
        ushort serialnum = (ushort)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_SERIAL_NUM);

        // A serial number of 0 counts as missing, so the ini fallback below is tried.
        if (serialnum > 0)
          serial = serialnum.ToString();
      }

      // Fallback for cameras without a serial parameter. The ini text is split at '[' into
      // sections. In each section whose text contains Name, the lines are split at CRLF and any
      // line starting with "ID=" supplies the serial. For example, "Cam1]\r\nID=77" yields "77".
      if (string.IsNullOrEmpty(serial))
      {
        // is old system? read num from pvcam.ini
        string info = @"c:\windows\pvcam.ini";
        if (File.Exists(info))
        {
          using (StreamReader reader = new StreamReader(info))
          {
            string stringInfo = reader.ReadToEnd();
            reader.Close();
            string[] sectionCameraSplit = stringInfo.Split('[');
            if (sectionCameraSplit.Length > 0)
            {
              for (int i = 0; i < sectionCameraSplit.Length; i++)
              {
                // This is a substring test, so a section matches whenever Name appears anywhere in
                // it. If several ID= lines match, the last one found wins.
                if (sectionCameraSplit[i].Contains(this.Name))
                {
                  string[] sections = sectionCameraSplit[i].Split(new[] { "\r\n" }, StringSplitOptions.None);
                  for (int secIndex = 0; secIndex < sections.Length; secIndex++)
                  {
                    if (sections[secIndex].StartsWith("ID="))
                      serial = sections[secIndex].Substring(3);
                  }
                }
              }
            }
          }
        }
      }

      // Returns an empty string when neither the driver nor the ini file gives a serial number.
      return serial;
    }

    /// <summary>
    /// Gets the informations related to the current chip
    /// </summary>
    /// <returns>chip</returns>
    internal Chip GetChipInfo()
    {
      // A demo camera reports a fixed 1024 x 100 chip with 16 x 16 pixels.
      if (this.isDemoCamera)
      {
        return new Chip
        {
          Size = new Size(1024, 100),
          PixelSize = new Size(16, 16),
          Name = "DemoChip",
        };
      }

      // A closed real camera returns null. ReadoutProperties reads the returned size without a
      // null check, so it needs an open camera.
      if (!this.IsOpen)
        return null;

      Chip chip = new Chip();
      chip.Name = (string)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_CHIP_NAME);
      // Width comes from the serial (horizontal) size and height from the parallel size.
      chip.Size = new Size((double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_SER_SIZE), (double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_PAR_SIZE));
      // The driver's pixel sizes are divided by 1000 before use; a value of 16000 becomes 16, the
      // unit named in the PropertyXPixelSize description.
      chip.PixelSize = new Size(((double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_PIX_SER_SIZE)) / 1000, ((double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_PIX_PAR_SIZE)) / 1000);
      // The pixel sizes are also published to the parameter store, where GetSerializableInfo reads
      // them.
      this.SetParameterValue(eParameters.PropertyXPixelSize, chip.PixelSize.Width);
      this.SetParameterValue(eParameters.PropertyYPixelSize, chip.PixelSize.Height);
      return chip;
    }

    /// <summary>
    /// Start the scanning or acquisition in continious mode.
    /// </summary>
    /// <returns>true = ok. false = error</returns>
    internal unsafe bool StartContinious()
    {
      // start continious acquisition
      if (this.cycleBufferMode != CycleBufferMode.NONE)
        return PvCam32.Exp_StartContinious(this.handle, this.buffer, this.bufferSize);

      // In sequence mode there is nothing to start, so success is reported. AcquireImageAsFrame
      // relies on this when it calls the method unconditionally.
      return true;
    }

    /// <summary>
    /// Stop the scanning or acquisition in continious mode.
    /// </summary>
    /// <returns>true = ok. false = error</returns>
    internal bool StopContinious()
    {
      // Only continuous modes are halted here. Sequence mode is ended through Abort, which calls
      // Exp_Abort instead.
      if (this.cycleBufferMode != CycleBufferMode.NONE)
        return PvCam32.Exp_StopContinious(this.handle, PvCam32.ENUM_ABORT_EXPOSURE.CCS_HALT);

      return true;
    }

    /// <summary>
    /// Setup the global settings and prepare the cameras global settings
    /// </summary>
    /// <param name="rois">User defined regions</param>
    /// <param name="onlyForShutter">true: Setup only for shutter mode else false</param>
    /// <param name="getImage">true: Get the whole chip as image. Additional check it is a ccd camera not a sddeded one</param>
    /// <returns>true=successfull</returns>
    public unsafe bool SetupAcquisition(RegionDefinition[] rois, bool onlyForShutter = false, bool getImage = false)
    {
      // Steps in order: save and snapshot the settings, configure the camera (or only the exposure
      // time), build the region list, publish it, choose sequence or continuous mode and allocate
      // the buffer, then write the remaining settings and publish the display parameters.
      bool result = true;
      // Clears the error text so that a non-null ErrorString after this call refers to the current
      // attempt.
      this.ErrorString = null;

      // Save and clone current camera setttings
      this.SaveSettings();
      // The snapshot is taken after SaveSettings, so it holds exactly what was just written to
      // disk.
      this.usedSettings = ObjectClone.Clone(this.Settings);
      // Resets the exit flag that a previous Abort left set; otherwise the polling loops in
      // AcquireLastFrame would exit at once.
      this.acqExit = false;

      // setup timing
      if (this.Settings.Timing.TriggerResponseIndex == -1)
        this.Settings.Timing.TriggerResponseIndex = 0;

      // setup other parameters, it is a ccd camera or getting image
      int port;
      // These defaults (strobed mode, millisecond resolution, zero exposure) are used as they
      // stand in demo mode, where the camera block below is skipped.
      PvCam32.ENUM_EXPOSURE_MODE expMode = PvCam32.ENUM_EXPOSURE_MODE.STROBED_MODE;
      PvCam32.ENUM_EXP_RES expRes = PvCam32.ENUM_EXP_RES.EXP_RES_ONE_MILLISEC;
      uint expMS = 0;
      if (this.isDemoCamera == false)
      {
        // The chosen exposure mode comes from the trigger list read by ReadoutProperties. Index -1
        // was already mapped to 0 above.
        expMode = (PvCam32.ENUM_EXPOSURE_MODE)this.Settings.Properties.Trigger.Response[this.Settings.Timing.TriggerResponseIndex].Value;
        expRes = PvCam32.ENUM_EXP_RES.EXP_RES_ONE_MILLISEC;


        // prepare acqusition detector regarding the user settings
        if (this.changedExposureTime == null)
        {
          // some cameras have this possibility
          this.SetupShutter(onlyForShutter);
          // Bias stabilisation is written as 1 or 0, and only on cameras that expose the
          // parameter.
          if (this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_PBC))
          {
            if (this.Settings.ADC.UseBiasStabilization)
              this.SetPvCamParamValue(PvCam32.eParameters.PARAM_PBC, 1d);
            else
              this.SetPvCamParamValue(PvCam32.eParameters.PARAM_PBC, 0d);
          }

          // ExposureTime is held in milliseconds. The microsecond units multiply it by 1000 at
          // microsecond resolution, so 2.5 becomes 2500. The millisecond units truncate it, so 2.5
          // becomes 2. Any other unit leaves the exposure at 0.
          switch (this.Settings.General.ExposureTimeUnit)
          {
            case TimeUnit.microsecond:
              expRes = PvCam32.ENUM_EXP_RES.EXP_RES_ONE_MICROSEC;
              expMS = (uint)(this.Settings.General.ExposureTime * 1000);
              break;
            case TimeUnit.microSecondsGreaterEqualThanMilliSeconds:
              expRes = PvCam32.ENUM_EXP_RES.EXP_RES_ONE_MICROSEC;
              expMS = (uint)(this.Settings.General.ExposureTime * 1000);
              break;
            case TimeUnit.microSecondsAndMilliSeconds:
              expRes = PvCam32.ENUM_EXP_RES.EXP_RES_ONE_MILLISEC;
              expMS = (uint)this.Settings.General.ExposureTime;
              break;
            case TimeUnit.millisecond:
              expRes = PvCam32.ENUM_EXP_RES.EXP_RES_ONE_MILLISEC;
              expMS = (uint)this.Settings.General.ExposureTime;
              break;
          }

          // Port, speed and gain are written only when modes were discovered and an ADC mode is
          // selected.
          if (this.Settings.Properties.ADC.Modes.Length > 0 && this.Settings.ADC.AdcIndex > -1)
          {
            Mode currentMode = this.Settings.Properties.ADC.Modes[this.Settings.ADC.AdcIndex];
            if (currentMode != null)
            {
              // Index -1 marks the synthetic "Normal" mode that GetPvCamModes creates when the
              // camera lists no ports. The port is not changed in that case.
              if (currentMode.Index != -1)
              {
                // The readout port is written only if it differs from the current one, which
                // avoids a needless driver write.
                port = (int)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_READOUT_PORT);
                if (port != currentMode.Index)
                  this.SetPvCamParamValue(PvCam32.eParameters.PARAM_READOUT_PORT, (double)currentMode.Index);
              }


              // Speed index
              if (getImage)
              {
                // For a full-chip image the last entry of the speed table is selected, whatever
                // speed the user chose.
                Speed fastestSpeed = currentMode.Speeds[currentMode.Speeds.Length - 1];
                this.SetPvCamParamValue(PvCam32.eParameters.PARAM_SPDTAB_INDEX, (double)(currentMode.Speeds.Length - 1));
              }
              else
              {
                // An unset speed index becomes 0, and this is stored back into Settings.
                if (this.Settings.ADC.SpeedIndex == -1)
                  this.Settings.ADC.SpeedIndex = 0;

                Speed currentSpeed = currentMode.Speeds[this.Settings.ADC.SpeedIndex];
                // The port variable is reused here to hold the current speed-table index, so the
                // index is written only when it changed.
                port = (int)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_SPDTAB_INDEX);
                if (port != this.Settings.ADC.SpeedIndex)
                  this.SetPvCamParamValue(PvCam32.eParameters.PARAM_SPDTAB_INDEX, (double)this.Settings.ADC.SpeedIndex);
              }

              // The settings keep a zero-based gain index, but the camera receives it plus one;
              // index 0 is written as 1.
              this.SetPvCamParamValue(PvCam32.eParameters.PARAM_GAIN_INDEX, this.Settings.ADC.GainIndex + 1d);
            }
          }

          // Clear cycles
          if (this.Settings.Timing.CleanUntilTrigger == false && this.Settings.Timing.ClearBeforeExposure == false)
            this.SetPvCamParamValue(PvCam32.eParameters.PARAM_CLEAR_MODE, 0d);
          else if (this.Settings.Timing.CleanUntilTrigger == true || this.Settings.Timing.ClearBeforeExposure == true)
            this.SetPvCamParamValue(PvCam32.eParameters.PARAM_CLEAR_MODE, 5d);

          // The clear cycle count comes from the settings, and the strips per clear equal the chip
          // height.
          this.SetPvCamParamValue(PvCam32.eParameters.PARAM_CLEAR_CYCLES, (double)this.Settings.Timing.ClearCounts);
          this.SetPvCamParamValue(PvCam32.eParameters.PARAM_NUM_OF_STRIPS_PER_CLR, this.Settings.Properties.ChipInfo.Size.Height);

          // custom timing made before?
          if (this.Settings.CustomTiming.IsAvailable && this.Settings.CustomTiming.IsEnabled)
          {
            result = this.SetPvCamParamValue(PvCam32.eParameters.PARAM_CUSTOM_TIMING, this.Settings.CustomTiming.IsEnabled);

            // write shift times here (needs to be activated here)
            if (this.Settings.CustomTiming.IsEnabled)
            {
              // Shift times are clamped into the range read by ReadoutPropertiesCustomTiming. For
              // example, 50 with a range of 100 to 2000 is written as 100, and 3000 is written as
              // 2000.
              int shiftTime = this.Settings.CustomTiming.ShiftTimeHorizontal;
              shiftTime = Math.Max(shiftTime, this.Settings.CustomTiming.ShiftTimeHorizontalMin);
              shiftTime = Math.Min(shiftTime, this.Settings.CustomTiming.ShiftTimeHorizontalMax);
              result = this.SetPvCamParamValue(PvCam32.eParameters.PARAM_SER_SHIFT_TIME, (double)shiftTime);
              shiftTime = this.Settings.CustomTiming.ShiftTimeVertical;
              shiftTime = Math.Max(shiftTime, this.Settings.CustomTiming.ShiftTimeVerticalMin);
              shiftTime = Math.Min(shiftTime, this.Settings.CustomTiming.ShiftTimeVerticalMax);
              result = this.SetPvCamParamValue(PvCam32.eParameters.PARAM_PAR_SHIFT_TIME, (double)shiftTime);
            }
          }
          else
            this.SetPvCamParamValue(PvCam32.eParameters.PARAM_PAR_SHIFT_INDEX, (double)this.Settings.CustomTiming.VerticalShiftIndex);
        }
        else // just a time change, no need to setup again
        {
          // On an exposure-only change, values below 1000 ms use microsecond resolution: 250.5 ms
          // is written as 250500. Larger values are truncated to whole milliseconds: 1500.7
          // becomes 1500.
          if (this.changedExposureTime < 1000)
          {
            expRes = PvCam32.ENUM_EXP_RES.EXP_RES_ONE_MICROSEC;
            expMS = (uint)(this.changedExposureTime * 1000);
          }
          else
          {
            expRes = PvCam32.ENUM_EXP_RES.EXP_RES_ONE_MILLISEC;
            expMS = (uint)this.changedExposureTime;
          }
        }

        // The resolution is written before Exp_InitSequence. A failed init returns false without
        // setting ErrorString or allocating a buffer.
        this.SetPvCamParamValue(PvCam32.eParameters.PARAM_EXP_RES_INDEX, (double)expRes);
        if (!PvCam32.Exp_InitSequence())
          return false;

        // take count of free rnning sensors
        if (this.Settings.Properties.AvailableParameters.Contains(PvCam32.eParameters.PARAM_CIRC_BUFFER))
          this.SetPvCamParamValue(PvCam32.eParameters.PARAM_CONT_CLEARS, true);
        else
          this.SetPvCamParamValue(PvCam32.eParameters.PARAM_CONT_CLEARS, false);
      }

      // setup region of interests
      this.usedROIs.Clear();
      // A full-chip image uses one region covering the whole chip with no binning.
      if (getImage)
      {
        this.usedROIs.Add(new RegionDefinition()
        {
          x1 = 0,
          x2 = (ushort)(this.Settings.Properties.ChipInfo.Size.Width - 1),
          xbin = 1,
          y1 = 0,
          y2 = (ushort)(this.Settings.Properties.ChipInfo.Size.Height - 1),
          ybin = 1,
        });
      }
      else
      {
        // The full-chip flag or a null region array yields one region covering the chip. In
        // spectroscopy, ybin equals the chip height, so a 1024 x 100 chip gives one binned row of
        // 1024 values. Any other acquisition mode adds no region.
        if (this.usedSettings.ROI.UseFullChip || rois == null)
        {
          switch (this.usedSettings.ROI.AcquisitionMode)
          {
            case eAcquisitionMode.Imaging:
              this.usedROIs.Add(new RegionDefinition()
              {
                x1 = 0,
                x2 = (ushort)(this.Settings.Properties.ChipInfo.Size.Width - 1),
                xbin = 1,
                y1 = 0,
                y2 = (ushort)(this.Settings.Properties.ChipInfo.Size.Height - 1),
                ybin = 1,
              });
              break;
            case eAcquisitionMode.Spectroscopy:
              this.usedROIs.Add(new RegionDefinition()
              {
                x1 = 0,
                x2 = (ushort)(this.Settings.Properties.ChipInfo.Size.Width - 1),
                xbin = 1,
                y1 = 0,
                y2 = (ushort)(this.Settings.Properties.ChipInfo.Size.Height - 1),
                ybin = (ushort)this.Settings.Properties.ChipInfo.Size.Height,
              });

              break;
          }
        }
        else
        {
          // An empty region array aborts setup with false before any buffer is allocated, which
          // leaves usedROIs empty.
          if (rois.Length == 0)
            return false;

          switch (this.usedSettings.ROI.AcquisitionMode)
          {
            case eAcquisitionMode.Imaging:
              // Imaging uses only the first region. User coordinates are one-based and become
              // zero-based here: x1 = 1 becomes 0. A coordinate of 0 would wrap to 65535 through
              // the ushort cast, so inputs must start at 1.
              this.usedROIs.Add(new RegionDefinition()
              {
                x1 = (ushort)(rois[0].x1 - 1),
                x2 = (ushort)(rois[0].x2 - 1),
                xbin = rois[0].xbin,
                y1 = (ushort)(rois[0].y1 - 1),
                y2 = (ushort)(rois[0].y2 - 1),
                ybin = rois[0].ybin,
              });
              break;
            case eAcquisitionMode.Spectroscopy:

              // In spectroscopy all regions share the first region's x range and x binning. Each
              // region then contributes its own y band.
              ushort x1 = (ushort)(rois[0].x1 - 1);
              ushort x2 = (ushort)(rois[0].x2 - 1);
              ushort xBin = rois[0].xbin;
              foreach (RegionDefinition roi in rois)
              {
                // With software binning the camera is asked for unbinned rows (ybin 1), and
                // AcquireFrames bins them after readout.
                var ybin = roi.ybin;
                // dont bin pixels if software has to do the binning
                if (this.usedSettings.ROI.UseSoftwareBinning)
                  ybin = 1;
                this.usedROIs.Add(new RegionDefinition()
                {
                  x1 = x1,
                  x2 = x2,
                  xbin = xBin,
                  y1 = (ushort)(roi.y1 - 1),
                  y2 = (ushort)(roi.y2 - 1),
                  ybin = ybin,
                });
              }
              break;
          }
        }
      }

      // make deep copy of the rois to hardware layer parameter.
      // make this, because the hardware layer change this Rect-s to his user coordinates! That is to much to change in every driver.
      // so here we make this width a deep copy
      List<RegionDefinition> ROIsToHardware = new List<RegionDefinition>();
      // Copies are published because the receiving layer converts the regions it gets into its own
      // coordinates. Publishing the list itself would change usedROIs, which acquisition still
      // needs in chip coordinates.
      foreach (RegionDefinition roi in this.usedROIs)
        ROIsToHardware.Add(new RegionDefinition(roi.x1, roi.x2, roi.xbin, roi.y1, roi.y2, roi.ybin));

      this.SetParameterValue(eParameters.ExposureRegionOfInterests, ROIsToHardware, true);

      // acquisition modes
      this.SetParameterValue(eParameters.DataUseSoftwareBinning, this.Settings.ROI.UseSoftwareBinning, true);
      // The acquisition mode and the software-binning flag are published for the consumers of the
      // frame data.
      this.SetParameterValue(eParameters.DataAcquisitionMode, this.Settings.ROI.AcquisitionMode, true);

      // pvcam cycle buffers, only if we dont need any software sided binning and correction
      if (this.isDemoCamera == false)
      {
        // These stored values, with their defaults, choose whether a cycle buffer is used, which
        // mode it runs in and how many frames it holds.
        bool usePVCamCycleBuffer = (bool)this.GetParameterValue(eParameters.ExposureUseCycleBuffer, true);
        this.cycleBufferMode = (CycleBufferMode)this.GetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.CCS_NO_CIRC_CONTINUOUS);
        int cycleBufferFrames = (int)this.GetParameterValue(eParameters.ExposureCycleBufferFrames, 16);

        // no cycle buffer if multiple return frames, set cycleBufferMode
        if (this.Settings.General.NumberOfFrames > 1 || this.Settings.General.NumberOfAccumulations > 1)
        {
          // More than one frame or accumulation forces sequence mode, and this is stored in the
          // parameter too, so AcquireLastFrame reads back NONE.
          this.SetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.NONE, true);
          this.cycleBufferMode = CycleBufferMode.NONE;
        }

        // no cycle buffer mode possible for this sensor? use normal mode
        if (this.Settings.Properties.AvailableParameters.Contains(PvCam32.eParameters.PARAM_CIRC_BUFFER) == false || this.Settings.General.UseSafeMode)
          usePVCamCycleBuffer = false;

        // The parameter store can ask for a cycle buffer, but it is used only if the camera has a
        // circular buffer and safe mode is off.
        if (usePVCamCycleBuffer)
        {
          // The no-overwrite buffer overrides the chosen trigger and always runs in strobed mode.
          if (this.cycleBufferMode == CycleBufferMode.NO_OVERWRITE)
          {
            expMode = PvCam32.ENUM_EXPOSURE_MODE.STROBED_MODE;
          }

          // no overwrite mode should be used for vertical fast cycle imaging
          if (this.Settings.Properties.ChipInfo.Name.Contains("CF-") || getImage)
          {
            // Chip names containing "CF-" and full-chip images fall back to sequence mode even
            // when a cycle buffer was requested.
            this.cycleBufferMode = CycleBufferMode.NONE;
          } // end of fast cycle bufer special modes
        }
        else
          this.cycleBufferMode = CycleBufferMode.NONE;

        // setup PVCam sequence or continious run
        switch (this.cycleBufferMode)
        {
          // Setup sequence
          case CycleBufferMode.NONE:

            // Sequence mode: the driver reports the bytes per frame, and exactly one frame is
            // allocated. A zero frame size counts as failure.
            result = PvCam32.Exp_SetupSequence(this.handle, this.usedROIs.ToArray(), (short)expMode, expMS, ref this.frameSize, this.Settings.ROI.UseSoftwareBinning);
            if (!result || this.frameSize == 0)
            {
              result = false;
            }
            else
            {
              this.bufferSize = this.frameSize;
              // A null allocation undoes the init so the driver is not left initialised without a
              // buffer.
              this.buffer = (ushort*)(void*)this.memory.Allocate((int)(this.bufferSize));
              if ((IntPtr)(void*)this.buffer == IntPtr.Zero)
              {
                PvCam32.Exp_UninitSequence();
                result = false;
              }
              else
                result = true;
            }

            break;

          // Setup continious run
          default:
            // The internal buffer modes are mapped to the mode values that Exp_SetupContinious
            // expects: the no-overwrite mode reads the oldest frame, the others the latest one of
            // an overwriting circular buffer.
            PvCam32.ENUM_CONT_MODE continiousMode = PvCam32.ENUM_CONT_MODE.CIRC_OVERWRITE;
            switch (this.cycleBufferMode)
            {
              case CycleBufferMode.NO_OVERWRITE:
                continiousMode = PvCam32.ENUM_CONT_MODE.CIRC_NO_OVERWRITE;
                break;
            }
            // Continuous mode uses the same regions and exposure, but selects a circular buffer
            // mode instead of a single sequence.
            result = PvCam32.Exp_SetupContinious(this.handle, this.usedROIs.ToArray(), (short)expMode, expMS, ref this.frameSize, continiousMode, this.Settings.ROI.UseSoftwareBinning);
            if (!result || this.frameSize == 0)
            {
              result = false;
            }
            else
            {
              // The ring holds cycleBufferFrames frames: 2048 bytes per frame with 16 frames
              // allocates 32768 bytes.
              this.bufferSize = this.frameSize * (uint)cycleBufferFrames;
              this.buffer = (ushort*)(void*)this.memory.Allocate((int)(this.bufferSize));
              if ((IntPtr)(void*)this.buffer == IntPtr.Zero)
                result = false;
              else
                result = true;
            }
            break;
        }
      }

      // The final block runs only for a full setup. A shutter-only setup or an exposure-only
      // change skips it, so data is not resized and the display parameters are not republished.
      if (result && onlyForShutter == false && this.changedExposureTime == null)
      {
        // prepare the acq. detector with the actual settings, other detector get prepared after the ok of the dialog
        if (this.isDemoCamera == false)
        {
          // The EM gain and edge trigger are written here, after the buffer exists. The trigger
          // edge is chosen through TriggerDeterminationIndex in the list read by
          // ReadoutProperties.
          if (this.Settings.Properties.AvailableParameters.Contains(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR))
            this.SetPvCamParamValue(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR, (double)this.Settings.ADC.EMGain);
          if (this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_EDGE_TRIGGER))
            this.SetPvCamParamValue(PvCam32.eParameters.PARAM_EDGE_TRIGGER, (double)this.Settings.Properties.Trigger.Determination[this.Settings.Timing.TriggerDeterminationIndex].Value);

          // continous clear or not? So that you know what happen snice the last exposure.
          if (this.Settings.Timing.ClearBeforeExposure)
            this.SetPvCamParamValue(PvCam32.eParameters.PARAM_CONT_CLEARS, true);
          else
            this.SetPvCamParamValue(PvCam32.eParameters.PARAM_CONT_CLEARS, false);

          // if nocirc buffer continious start now
          if (this.cycleBufferMode != CycleBufferMode.NONE && this.cycleBufferMode != CycleBufferMode.OVERWRITE)
            result = this.StartContinious();

          // On failure the driver error is captured, the sequence is released and the memory
          // freed. On success data is resized to frameSize / 2 words: 2048 bytes gives 1024
          // values. An array that already has that size is reused.
          if (!result)
          {
            this.ErrorCode = PvCam32.GetErrorCode();
            this.ErrorString = PvCam32.GetErrorMessage(this.ErrorCode);
            PvCam32.Exp_UninitSequence();
            this.memory.FreeAll();
          }
          else if (this.data == null || this.data.Length != this.frameSize / 2)
            this.data = new ushort[this.frameSize / 2];
        }

        // done above if no exception was called here again. alwas! take care about this by doing some changes! all copies of similar code must be changed, too.
        if (this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_READOUT_TIME) && !this.isDemoCamera)
        {
          // The readout time is published only for real cameras that report it. The parameter
          // keeps its previous value otherwise.
          double readoutTime = (double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_READOUT_TIME);
          this.SetParameterValue(eParameters.PropertyReadoutTime, readoutTime);
        }

        // Global acqusition settings
        this.SetParameterValue(eParameters.ExposureTimeMilliseconds, this.Settings.General.ExposureTime);
        // The display and accumulation values published here are what GetSerializableInfo later
        // writes out.
        this.SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, this.Settings.General.NumberOfFramesDelay);
        this.SetParameterValue(eParameters.ExposureTimeDisplay, this.Settings.General.ExposureTime);
        this.SetParameterValue(eParameters.ExposureTimeDisplayUnit, this.Settings.General.ExposureTimeUnit);
        // The exposure resolution is written to the camera a second time, now after the buffer
        // setup.
        this.SetPvCamParamValue(PvCam32.eParameters.PARAM_EXP_RES_INDEX, (double)expRes);

        // accumulations
        this.SetParameterValue(eParameters.ExposureNoOfAccumulations, this.Settings.General.NumberOfAccumulations);
        this.SetParameterValue(eParameters.ExposureAccumulationInBackground, this.Settings.General.AccumulationsInBackground);
        this.SetParameterValue(eParameters.ExposureAccumulationsCalcAverage, this.Settings.General.AccumulationsCalcAverage);
        this.SetParameterValue(eParameters.ExposureNoOfFrames, this.Settings.General.NumberOfFrames);

        // The ADC readout port, rate and gain are published as display strings. The gain is shown
        // one-based, the same value the camera received.
        if (!this.isDemoCamera && this.Settings.Properties.ADC.Modes.Length > 0 && this.Settings.ADC.AdcIndex > -1)
        {
          this.SetParameterValue(eParameters.PropertyADCReadoutPort, this.Settings.Properties.ADC.Modes[this.Settings.ADC.AdcIndex].Name);
          this.SetParameterValue(eParameters.PropertyADCRateResolution, this.Settings.Properties.ADC.Modes[this.Settings.ADC.AdcIndex].Speeds[this.Settings.ADC.SpeedIndex].ReadoutRate);
          this.SetParameterValue(eParameters.PropertyADCGain, (this.Settings.ADC.GainIndex + 1).ToString());
        }

        // The number of clear cycles is published as a string, which GetSerializableInfo reads
        // back through ValueAsString.
        this.SetParameterValue(eParameters.PropertyClearingCounts, this.Settings.Timing.ClearCounts.ToString());

        // set display flip and rotate for unc camera
        if (this.Settings.ADC.AdcIndex == 0)
          this.SetParameterValue(eParameters.DataFlipHorizontal, this.Settings.Image.FlipHorizontal, true);
        else
        {
          // For any ADC mode other than index 0 the published horizontal flip is the inverse of
          // the setting. For example, FlipHorizontal true with AdcIndex 1 is published as false.
          if (this.Settings.Image.FlipHorizontal)
            this.SetParameterValue(eParameters.DataFlipHorizontal, false, true);
          else
            this.SetParameterValue(eParameters.DataFlipHorizontal, true, true);
        }

        this.SetParameterValue(eParameters.DataFlipVertical, this.Settings.Image.FlipVertical, true);
        this.SetParameterValue(eParameters.DataRotate, this.Settings.Image.Rotate, true);

        // The mode the buffer was actually built for is stored, so AcquireLastFrame, which reloads
        // the parameter, polls in the matching way.
        if (this.Settings.General.NumberOfFrames > 1 || this.Settings.General.NumberOfAccumulations > 1)
          this.SetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.NONE, true);
        else
          this.SetParameterValue(eParameters.ExposureCycleBufferMode, this.cycleBufferMode, true);
      }

      // Changes queued before this setup are discarded, because the camera now reflects the
      // current settings.
      this.ChangedParameters.Clear();
      // The exposure-only shortcut lasts for one setup, so the next setup does the full
      // configuration again.
      this.changedExposureTime = null;

      return result;
    }

    /// <summary>
    /// Set the shutter mode at the camera
    /// </summary>
    /// <param name="stateClosed">Set the state always close</param>
    /// <returns>true=successfull</returns>
    internal bool SetupShutter(bool stateClosed = false)
    {
      // Returns false without writing when the camera is not open. When open it returns true
      // whatever the driver write reports.
      if (this.IsOpen)
      {
        // Shutter-only setups force the closed value, 0.
        if (stateClosed)
        {
          this.SetPvCamParamValue(PvCam32.eParameters.PARAM_SHTR_OPEN_MODE, 0d);
        }
        else
        {
          // ModeIndex 0 to 3 becomes driver values 1, 0, 2 and 4. Any other index leaves the
          // shutter setting unchanged.
          switch (this.Settings.Shutter.ModeIndex)
          {
            // normal
            case 0:
              this.SetPvCamParamValue(PvCam32.eParameters.PARAM_SHTR_OPEN_MODE, 1d);
              break;
            // close
            case 1:
              this.SetPvCamParamValue(PvCam32.eParameters.PARAM_SHTR_OPEN_MODE, 0d);
              break;
            // opened
            case 2:
              this.SetPvCamParamValue(PvCam32.eParameters.PARAM_SHTR_OPEN_MODE, 2d);
              break;
            // preopen
            case 3:
              this.SetPvCamParamValue(PvCam32.eParameters.PARAM_SHTR_OPEN_MODE, 4d);
              break;
          }
        }

        return true;
      }

      return false;
    }
    /// <summary>
    /// Acquire the last frame in separate style. this is called from the task driver!
    /// more than one detector frame can be aquired! In fullchip or software cut mode there are for ex. three gray values,
    /// so we have one x-depth and 3 y resolutions.
    /// </summary>
    /// <returns>the frames</returns>
    internal unsafe bool AcquireLastFrame()
    {
      // Reloads the mode from the parameter store, which SetupAcquisition set to the mode the
      // buffer was built for.
      this.cycleBufferMode = (CycleBufferMode)this.GetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.CCS_NO_CIRC_CONTINUOUS);
      bool result = true;
      PvCam32.ENUM_READOUT_STATUS status = PvCam32.ENUM_READOUT_STATUS.READOUT_NOT_ACTIVE;

      // Queued changes are applied only outside the no-overwrite mode. In that mode they wait in
      // the list until the next setup clears it.
      if (this.cycleBufferMode != CycleBufferMode.NO_OVERWRITE)
      {
        // Changes, alreay buffered and therefore avoid multiple pvcam_stops and pvcam_starts. important under slow system conditions
        lock (ChangedParametersLock)
        {
          // The first queued change of the listed kinds triggers one abort and re-setup, and the
          // loop then breaks. Other kinds are skipped. SetupAcquisition clears the collection
          // being enumerated, so the loop must not continue after it.
          bool dochanges = false;
          foreach (Parameter param in ChangedParameters)
          {
            switch (param.Type)
            {
              // new setup foir stability. but not for this inherited camera settings
              case eParameters.AcquisitionRestart:
                changedExposureTime = null;
                dochanges = true;
                break;
              // we need no new intialisation in this cases, becuase we reach "restart acquisition" below
              case eParameters.ExposureTimeMilliseconds:
                // An exposure-time change only records the new time, so the re-setup takes the
                // short path that recomputes exposure and resolution.
                changedExposureTime = (double)param.Value;
                dochanges = true;
                break;
              // we need no new intialisation in this cases, becuase we reach "restart acquisition" below
              case eParameters.ExposureUseFullChip:
                changedExposureTime = null;
                dochanges = true;
                // The full-chip change is copied into Settings before the re-setup, which reads it
                // from the snapshot it takes.
                this.Settings.ROI.UseFullChip = (bool)param.Value;
                break;
              // we need no new intialisation in this cases, becuase we reach "restart acquisition" below
              case eParameters.continuousRenderLoop:
                changedExposureTime = null;
                dochanges = true;
                break;
            }

            if (dochanges)
            {
              // Abort releases the sequence and buffer and sets acqExit. SetupAcquisition then
              // allocates a new buffer and clears acqExit.
              this.Abort();

              if (this.SetupAcquisition())
              {
                if (this.cycleBufferMode != CycleBufferMode.NONE && this.cycleBufferMode != CycleBufferMode.OVERWRITE)
                {
                  // Continuous modes other than overwrite are started right after setup. The
                  // overwrite mode starts per frame in the switch below.
                  if (this.StartContinious())
                    this.threadLoop = true;
                }
                else
                  this.threadLoop = true;
              }
              else
              {
                // A failed re-setup ends the call with false. The lock statement releases the lock
                // on this path too.
                return false;
              }

              break;
            }
          }
        }

        this.ChangedParameters.Clear();
      }

      // The result stays false unless a frame is actually copied into data.
      result = false;
      switch (this.cycleBufferMode)
      {
        // sequence
        case CycleBufferMode.NONE:
          {
            // Sequence mode starts one exposure into buffer and busy-polls the status. Polling
            // ends on completion, failure, Abort or threadLoop going false.
            PvCam32.Exp_StartSequence(this.handle, this.buffer);
            while (!this.acqExit && this.threadLoop &&
                  (status != PvCam32.ENUM_READOUT_STATUS.READOUT_COMPLETE && status != PvCam32.ENUM_READOUT_STATUS.READOUT_FAILED))
            {
              status = PvCam32.Exp_CheckStatus(this.handle);
            }

            if (status == PvCam32.ENUM_READOUT_STATUS.READOUT_FAILED || this.acqExit)
              break;

            // Only a completed readout is copied from the native buffer into data.
            result = PvCam32.Exp_GetFrameFromBuffer(this.buffer, ref this.data, 1);
          }
          break;
        // fastest mode
        case CycleBufferMode.OVERWRITE:
          {
            // Overwrite mode starts the continuous run for each frame and stops it afterwards.
            // While waiting it pumps UI events, so the interface stays responsive.
            if (!this.StartContinious())
            {
              result = false;
              return result;
            }

            while (!this.acqExit && this.threadLoop &&
                  (status != PvCam32.ENUM_READOUT_STATUS.READOUT_COMPLETE && status != PvCam32.ENUM_READOUT_STATUS.READOUT_FAILED &&
                  status != PvCam32.ENUM_READOUT_STATUS.STATUS_FAILED))
            {
              status = PvCam32.Exp_CheckStatusContinious(this.handle);
              this.Application.DoEvents(false);
            }

            if (status == PvCam32.ENUM_READOUT_STATUS.READOUT_FAILED || status == PvCam32.ENUM_READOUT_STATUS.STATUS_FAILED || this.acqExit)
            {
              this.StopContinious();
              break;
            }

            // The newest frame is taken from the ring before the run is stopped.
            result = PvCam32.Exp_GetLatestFrame(this.handle, ref this.data, 1);
            this.StopContinious();
          }
          break;
        // no overwrite mode, fifo, buffer cycle needs polling
        case CycleBufferMode.NO_OVERWRITE:
          {
            result = false;
            // No-overwrite mode also stops polling when it sees ACQUISITION_IN_PROGRESS. That
            // status is treated as no frame, so the call returns false.
            while (status != PvCam32.ENUM_READOUT_STATUS.ACQUISITION_IN_PROGRESS && !this.acqExit && this.threadLoop &&
                  (status != PvCam32.ENUM_READOUT_STATUS.READOUT_COMPLETE && status != PvCam32.ENUM_READOUT_STATUS.READOUT_FAILED && status != PvCam32.ENUM_READOUT_STATUS.STATUS_FAILED))
            {
              status = PvCam32.Exp_CheckStatusContinious(this.handle);
            }

            if (status == PvCam32.ENUM_READOUT_STATUS.READOUT_FAILED || status == PvCam32.ENUM_READOUT_STATUS.STATUS_FAILED || status == PvCam32.ENUM_READOUT_STATUS.ACQUISITION_IN_PROGRESS || this.acqExit)
            {
              break;
            }
            // The oldest unread frame in the ring is returned, which keeps frames in order.
            result = PvCam32.Exp_GetOldestFrame(this.handle, ref this.data, 1);
          }
          break;
        // clear overwrite in fast cycle mode
        default:
          // Any other mode, including the CCS_NO_CIRC_CONTINUOUS default, polls an already running
          // continuous acquisition. READOUT_NOT_ACTIVE counts as no frame.
          while (!this.acqExit && this.threadLoop)
          {
            status = PvCam32.Exp_CheckStatusContinious(this.handle);
            if (status == PvCam32.ENUM_READOUT_STATUS.READOUT_NOT_ACTIVE)
            {
              break;
            }

            if (status == PvCam32.ENUM_READOUT_STATUS.READOUT_COMPLETE || status == PvCam32.ENUM_READOUT_STATUS.READOUT_FAILED
              || status == PvCam32.ENUM_READOUT_STATUS.STATUS_FAILED)
              break;
          }

          if (status == PvCam32.ENUM_READOUT_STATUS.READOUT_FAILED || status == PvCam32.ENUM_READOUT_STATUS.STATUS_FAILED || status == PvCam32.ENUM_READOUT_STATUS.READOUT_NOT_ACTIVE || this.acqExit)
          {
            break;
          }

          result = PvCam32.Exp_GetLatestFrame(this.handle, ref this.data, 1);
          break;
      }

      // The driver gives the temperature in hundredths of a degree: -2500 is published as -25.0.
      if (result && this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_TEMP))
      {
        short temp = (short)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_TEMP);
        this.SetParameterValue(eParameters.PropertyTemperature, temp / 100.0);
      }

      // correct strange first pixel error
      if (result && this.Settings.CustomTiming.CorrectFirstPixel && this.data != null && this.data.Length > 2)
      {
        // Applies only with exactly one region. The first value of each row is overwritten with
        // its right neighbour. With a row width of 1024, indices 0, 1024, 2048 and so on take the
        // values at 1, 1025, 2049.
        if (this.usedROIs.Count == 1)
        {
          RegionDefinition roi = this.usedROIs[0];
          for (int i = 0; i < this.data.Length; i += roi.Width)
            this.data[i] = this.data[i + 1];
        }
      }

      return result;
    }

    #endregion

    /// <summary>
    /// Is the camera connected to a demo driver?
    /// </summary>
    public override bool IsDemoCamera
    {
      // The getter has a side effect: it sets the demo field when Name contains "Demo". Nothing
      // resets the field to false.
      get
      {
        if (this.Name.Contains("Demo"))
          this.isDemoCamera = true;

        return this.isDemoCamera;
      }
    }

    /// <summary>
    /// Gets the global detector settings. All driver have the same class so we make it generic.
    /// </summary>
    public override SettingsBase SettingsBase
    {
      get
      {
        return this.Settings;
      }
    }

    /// <summary>
    /// Gets the value of the exposure time in ms
    /// </summary>
    public override double? ExposureTimeInMilliseconds
    {
      // Values are in milliseconds, taken from the settings.
      get
      {
        return this.Settings.General.ExposureTime;
      }

      // Assigning null throws because Value is read on an empty nullable. The refresh of
      // SettingsControl needs the control to exist, which Open and OpenFromDriver ensure.
      set
      {
        this.Settings.General.ExposureTime = value.Value;
        this.SettingsControl.Init(this); // update
      }
    }

    /// <summary>
    /// Gets the number of accumulations
    /// </summary>
    public override int? Accumulations
    {
      get
      {
        return this.Settings.General.NumberOfAccumulations;
      }

      // Same pattern as the exposure setter: null throws, and SettingsControl must exist.
      set
      {
        this.Settings.General.NumberOfAccumulations = value.Value;
        this.SettingsControl.Init(this); // update
      }
    }

    /// <summary>
    /// Open the connection to the detector. No settings are changed!
    /// </summary>
    /// <returns>true=successfull</returns>
    public bool OpenFromDriver()
    {
      // Repeated calls on an open camera return true. Unlike Open, this path loads no settings and
      // writes nothing to the camera.
      if (this.IsOpen)
        return true;
      if (this.SettingsControl == null)
        this.SettingsControl = new SettingsControl();

      // A demo camera counts as open with no driver call.
      if (this.IsDemoCamera)
      {
        this.IsOpen = true;
        return true;
      }

      // CamOpen runs synchronously here. A non-negative handle means success.
      this.handle = PvCam32.CamOpen(this.Name);
      if (this.handle >= 0)
      {
        this.IsOpen = true;
        return true;
      }
      else
      {
        this.IsOpen = false;
        return false;
      }
    }

    /// <summary>
    /// Open the connection to the detector. User the stored settings to init the detector too.
    /// </summary>
    /// <returns>true=successfull</returns>
    public override bool Open()
    {
      // Calling Open on an already open camera returns true and does nothing else.
      if (this.IsOpen)
        return true;
      if (this.SettingsControl == null)
        this.SettingsControl = new SettingsControl();

      // A demo camera opens only if a settings file is found. Otherwise it stays closed and the
      // call returns false.
      if (this.IsDemoCamera)
      {
        if (this.LoadSettings())
        {
          this.IsOpen = true;
          return true;
        }

        return false;
      }

      // open with an info window. there is no DoEvent in there
      InfoWindow info = new InfoWindow();
      // The window is kept on top while the open runs. The loop below keeps it painted.
      info.Topmost = true;
      info.Text = "Open Camera\r\n" + this.DisplayName;
      info.Show();

      bool isFinished = false;
      // CamOpen runs on a worker task, and the continuation that sets the flag is queued on the
      // calling thread's context. The loop pumps events so that continuation can run; without the
      // pumping the flag would never be set. The continuation also runs when the task faults,
      // leaving handle at its previous value.
      System.Threading.Tasks.Task.Factory.StartNew(() => { this.handle = PvCam32.CamOpen(this.Name); })
                                          .ContinueWith(t => { isFinished = true; }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
      while (!isFinished)
      {
        Application.DoEvents(false);
      }

      info.Close();

      if (this.handle >= 0)
      {
        // A missing settings file still opens the camera, but no temperature or acquisition setup
        // is done.
        if (this.LoadSettings())
        {
          // needed since PVCam4. maybe mistake from Photometrics. Global Repetitions does not work after PvCam upgrade. Default (20% faster) timings on PVCam 4.
          if (!this.Settings.CustomTiming.IsEnabled && this.Settings.CustomTiming.ShiftTimeHorizontal == 0 && this.Settings.CustomTiming.ShiftTimeVertical == 0)
          {
            // Loaded settings with custom timing off and both shift times zero get their timing
            // data read fresh from the camera.
            this.ReadoutPropertiesCustomTiming();
          }

          // The pixel size is published from the loaded settings, because GetChipInfo is not
          // called on this path.
          if (this.Settings.Properties.ChipInfo != null)
          {
            // define pixel (for now exactly one pixel). In future support pixel binning
            this.SetParameterValue(eParameters.PropertyXPixelSize, this.Settings.Properties.ChipInfo.PixelSize.Width);
            this.SetParameterValue(eParameters.PropertyYPixelSize, this.Settings.Properties.ChipInfo.PixelSize.Height);
          }

          // write settings to camera
          this.WriteTemperature(this.Settings.General.TemperatureSetPoint);

          // set Exposure Mode and Setup Experiment (sets exposure etc. too). We need to pass the ROI parameter to setup. So try to restore it
          this.SetupAcquisitionAtStartup();
        }

        // IsOpen becomes true only here. The startup setup above ran while it was still false, so
        // its SaveSettings and SetupShutter steps did nothing.
        this.IsOpen = true;
        return true;
      }
      else
      {
        this.IsOpen = false;
        return false;
      }
    }

    /// <summary>
    /// Saves the settings in dll path.
    /// </summary>
    /// <returns>true=successfull</returns>
    public override bool Close()
    {
      // save Settings
      this.SaveSettings();

      // close camera
      if (!this.isDemoCamera)
        PvCam32.CamClose(this.handle);
      // IsOpen is cleared after the save, because SaveSettings writes only while the camera is
      // open. The method returns true in every case.
      this.IsOpen = false;

      return true;
    }

    /// <summary>
    /// Read the current temperature
    /// </summary>
    /// <returns>the temp. value</returns>
    public double ReadTemperature()
    {
      // A demo camera reports -120 without driver access.
      if (this.isDemoCamera)
        return -120;

      // The driver gives hundredths of a degree: -7000 becomes -70.0. Cameras without the
      // parameter report 0.
      if (this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_TEMP))
      {
        short temp = (short)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_TEMP);
        return temp / 100.0;
      }

      return 0;
    }

    /// <summary>
    /// Gets the temperature set point from the currect pvcam camera
    /// </summary>
    /// <returns>the temperature</returns>
    public double GetTemperatureSetPoint()
    {
      // Same conversion as ReadTemperature, but for the target value; 0 when the parameter is
      // missing.
      if (this.isDemoCamera)
        return -120;

      if (this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_TEMP_SETPOINT))
      {
        short temp = (short)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_TEMP_SETPOINT);
        return temp / 100.0;
      }

      return 0;
    }

    /// <summary>
    /// Writes the temperature to the pvcam comaera
    /// </summary>
    /// <param name="setPoint">the temperature</param>
    public void WriteTemperature(double setPoint)
    {
      // A demo camera only stores the set point.
      if (this.isDemoCamera)
      {
        this.Settings.General.TemperatureSetPoint = setPoint;
        return;
      }

      if (this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_TEMP_SETPOINT))
      {
        // The set point is scaled to hundredths and truncated: -70.257 is written as -7025.
        // Settings is updated only when the parameter exists.
        short temp = (short)(setPoint * 100);
        this.SetPvCamParamValue(PvCam32.eParameters.PARAM_TEMP_SETPOINT, (double)temp);
        this.Settings.General.TemperatureSetPoint = setPoint;
      }
    }

    /// <summary>
    /// Setups the aquisition at startup of the program
    /// </summary>
    /// <returns>true=successfull</returns>
    public bool SetupAcquisitionAtStartup()
    {
      // Shutter-only setup: the shutter is forced closed, and the final block that allocates data
      // and publishes display values is skipped.
      return this.SetupAcquisition(this.Settings.ROI.ROIs, true);
    }

    /// <summary>
    /// Setups the aquisition
    /// </summary>
    /// <returns>true=successfull</returns>
    public override bool SetupAcquisition()
    {
      // Uses the regions stored in the settings.
      return this.SetupAcquisition(this.Settings.ROI.ROIs);
    }

    /// <summary>
    /// Acquires the image.
    /// </summary>
    /// <returns>the image</returns>
    public override BitmapSource AcquireImage()
    {
      // The bitmap takes its size from the first region, and its stride is the width times 2 bytes
      // for Gray16: 1024 pixels give 2048 bytes per row. Failure returns null.
      bool result = this.AcquireLastFrame();
      if (result)
      {
        BitmapSource bitmapImage = BitmapSource.Create(this.usedROIs[0].Width, this.usedROIs[0].Height, 96, 96, PixelFormats.Gray16, null, this.data, this.usedROIs[0].Width * 2);
        return bitmapImage;
      }
      else
        return null;
    }

    /// <summary>
    /// Acquires the image.
    /// </summary>
    /// <returns>the image</returns>
    public override Frame AcquireImageAsFrame()
    {
      Frame frame = null;

      // A full-chip setup with the last speed entry. A failure is only reported as a message, and
      // the acquisition is still attempted.
      if (!this.SetupAcquisition(null, false, true))
        this.Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Camera-Setup failed", "AcquireImageAsFrame()", "PvCam Driver");
      // Full-chip setups end in sequence mode, where this start call does nothing. threadLoop must
      // be true for the polling loop to run.
      this.StartContinious();
      this.threadLoop = true;
      bool result = this.AcquireLastFrame();
      if (result)
      {
        // The frame is filled only when its size matches data. Otherwise an unfilled frame of the
        // region size is returned.
        frame = new Frame(this.usedROIs[0].Width, this.usedROIs[0].Height);
        if (frame.Data.Length == this.data.Length)
        {
          for (int i = 0; i < this.data.Length; i++)
            frame.Data[i] = this.data[i];
        }
      }
      else
        this.Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "No result", "AcquireImageAsFrame()", "PvCam Driver");
      this.StopContinious();

      return frame;
    }

    /// <summary>
    /// Acquires the frame.
    /// </summary>
    /// <returns>the frame</returns>
    public override Frame AcquireFrame()
    {
      if (this.isDemoCamera)
      {
        // Demo frames are as wide as the first region and have one row per region, filled with
        // random values from 400 to 799.
        Frame frame = new Frame(this.usedROIs[0].Width, this.usedROIs.Count);
        for (int i = 0; i < frame.Data.Length; i++)
        {
          frame.Data[i] = (ushort)this.random.Next(400, 800);
        }
        return frame;
      }

      bool result = this.AcquireLastFrame();
      if (result)
      {
        // Expects one row per region, which fits spectroscopy regions binned to one row. Returns
        // null when data has a different length.
        Frame frame = new Frame(this.usedROIs[0].Width, this.usedROIs.Count);

        if (frame.Data.Length != this.data.Length)
          return null;

        for (int i = 0; i < this.data.Length; i++)
          frame.Data[i] = this.data[i];

        return frame;
      }
      else
        return null;
    }
    /// <summary>
    /// Acquires the image in many rois.
    /// </summary>
    /// <returns>the image in rois</returns>
    public override List<ushort[]> Acquire()
    {
      bool result;

      // Demo camera creates random frames
      if (this.isDemoCamera)
      {
        // Demo output has one random array per region. It uses raw or binned byte lengths halved
        // into words, and sleeps for the exposure time in whole milliseconds.
        List<ushort[]> output = new List<ushort[]>();
        if (this.usedSettings.ROI.UseSoftwareBinning)
        {
          foreach (RegionDefinition roi in this.usedROIs)
          {
            int dataLengthWord = (int)roi.DataLengthRaw / 2;
            ushort[] outFrame = new ushort[dataLengthWord];
            for (int i = 0; i < dataLengthWord; i++)
              outFrame[i] = (ushort)this.random.Next(400, 800);

            output.Add(outFrame);
          }
        }
        else
        {
          foreach (RegionDefinition roi in this.usedROIs)
          {
            int dataLengthWord = (int)roi.DataLength / 2;
            ushort[] outFrame = new ushort[dataLengthWord];
            for (int i = 0; i < dataLengthWord; i++)
              outFrame[i] = (ushort)this.random.Next(400, 800);

            output.Add(outFrame);
          }
        }

        Thread.Sleep((int)this.Settings.General.ExposureTime);
        return output;
      }

      // Aquire from PVCam
      result = false;
      // This reload repeats the one AcquireLastFrame does itself.
      this.cycleBufferMode = (CycleBufferMode)this.GetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.CCS_NO_CIRC_CONTINUOUS);

      result = this.AcquireLastFrame();
      if (result)
      {
        // Create List of temporary sub frames
        long idx = 0;
        // Holds the end offset of each region in data. Byte lengths are halved into words: regions
        // of 2048 and 1024 bytes give 1024 and 512 words, so the ends are 1024 and 1536.
        long[] dataLengths = new long[this.usedROIs.Count];
        // With software binning the camera delivered unbinned rows, so the raw lengths describe
        // the layout of data.
        if (this.usedSettings.ROI.UseSoftwareBinning)
        {
          for (int i = 0; i < this.usedROIs.Count; i++)
          {
            long dataLengthWord = this.usedROIs[i].DataLengthRaw / 2;
            dataLengths[i] = idx + dataLengthWord;
            idx = idx + dataLengthWord;
          }
        }
        else
        {
          for (int i = 0; i < this.usedROIs.Count; i++)
          {
            long dataLengthWord = this.usedROIs[i].DataLength / 2;
            dataLengths[i] = idx + dataLengthWord;
            idx = idx + dataLengthWord;
          }
        }
        
        // Slices data in order. Each region's array runs from the previous end to its own end.
        idx = 0;
        List<ushort[]> outData = new List<ushort[]>(this.usedROIs.Count);
        for (int frameNo = 0; frameNo < this.usedROIs.Count; frameNo++)
        {
          long offset = idx;
          long maxCount = dataLengths[frameNo];
          long length = maxCount - offset;
          ushort[] outFrame = new ushort[length];

          for (int i = 0; i < length; i++)
            outFrame[i] = this.data[idx++];

          outData.Add(outFrame);
        }
        return outData;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Acquires the frames.
    /// </summary>
    /// <returns>the list of frames</returns>
    public override List<Frame> AcquireFrames()
    {
      // A null or empty result from Acquire gives null.
      List<ushort[]> data = this.Acquire();
      if (data == null || data.Count == 0)
        return null;

      List<Frame> output = new List<Frame>(this.usedROIs.Count);
      // Software binning builds a frame of raw size and bins it afterwards. Imaging uses the
      // region's x and y binning; spectroscopy bins the whole height into one row.
      if (this.usedSettings.ROI.UseSoftwareBinning)
      {
        for (int i = 0; i < this.usedROIs.Count; i++)
        {
          Frame newFrameTemp = new Frame(this.usedROIs[i].WidthRaw, this.usedROIs[i].HeightRaw);
          ushort[] frameData = data[i];
          for (int dataPos = 0; dataPos < frameData.Length; dataPos++)
            newFrameTemp.Data[dataPos] = frameData[dataPos];

          if (this.usedSettings.ROI.AcquisitionMode == eAcquisitionMode.Imaging)
            newFrameTemp.Binning((int)this.usedROIs[i].xbin, (int)this.usedROIs[i].ybin);
          else
            newFrameTemp.Binning((int)this.usedROIs[i].xbin, this.usedROIs[i].Height); // = spectralimging

          output.Add(newFrameTemp);
        }
      }
      else
      {
        for (int i = 0; i < this.usedROIs.Count; i++)
        {
          // Camera-side binning already gives the final size, so the values are copied as they
          // are.
          Frame newFrameTemp = new Frame(this.usedROIs[i].Width, this.usedROIs[i].Height);
          ushort[] frameData = data[i];
          for (int dataPos = 0; dataPos < frameData.Length; dataPos++)
            newFrameTemp.Data[dataPos] = frameData[dataPos];

          output.Add(newFrameTemp);
        }
      }

      return output;
    }

    /// <summary>
    /// Abort the current aquisition.
    /// </summary>
    public override unsafe void Abort()
    {
      // A demo camera has nothing to stop.
      if (this.isDemoCamera)
        return;

      // Setting the exit flag first makes the polling loops in AcquireLastFrame stop.
      this.acqExit = true;
      // The stop call is chosen by the current mode field: continuous runs are halted, sequences
      // aborted.
      if (this.cycleBufferMode != CycleBufferMode.NONE)
        PvCam32.Exp_StopContinious(this.handle, PvCam32.ENUM_ABORT_EXPOSURE.CCS_HALT);
      else
        PvCam32.Exp_Abort(this.handle, PvCam32.ENUM_ABORT_EXPOSURE.CCS_HALT);

      // Ends the sequence, uninitialises it and frees every allocation. A new SetupAcquisition is
      // needed before the next acquisition.
      PvCam32.Exp_FinishSequence(this.handle, (void*)this.buffer);
      PvCam32.Exp_UninitSequence();
      this.memory.FreeAll();
    }

    /// <summary>
    /// Is parameter available?
    /// </summary>
    /// <param name="param_id">the parameter id</param>
    /// <returns>value</returns>
    public bool IsPvCamParamAvailable(PvCam32.eParameters param_id)
    {
      // A demo camera reports every parameter as available, so availability checks never block its
      // code paths.
      if (this.isDemoCamera)
        return true;

      return PvCam32.IsParamAvailable(this.handle, param_id);
    }

    /// <summary>
    /// Gets the pv cam parameter min value
    /// </summary>
    /// <param name="param_id">the param id</param>
    /// <returns>the value</returns>
    internal object GetPvCamParamMinValue(PvCam32.eParameters param_id)
    {
      // The Min, Max, Default, Increment and current getters differ only in the attribute
      // requested. Numeric values come back boxed, and callers unbox them as double.
      return PvCam32.GetParamValue(this.handle, PvCam32.ENUM_PARAM_ID.ATTR_MIN, param_id);
    }


    /// <summary>
    /// Gets the pv cam parameter max value
    /// </summary>
    /// <param name="param_id">the param id</param>
    /// <returns>the value</returns>
    internal object GetPvCamParamMaxValue(PvCam32.eParameters param_id)
    {
      return PvCam32.GetParamValue(this.handle, PvCam32.ENUM_PARAM_ID.ATTR_MAX, param_id);
    }

    /// <summary>
    /// Gets the pv cam parameter default value
    /// </summary>
    /// <param name="param_id">the param id</param>
    /// <returns>the value</returns>
    internal object GetPvCamParamDefaultValue(PvCam32.eParameters param_id)
    {
      return PvCam32.GetParamValue(this.handle, PvCam32.ENUM_PARAM_ID.ATTR_DEFAULT, param_id);
    }

    /// <summary>
    /// Gets the pv cam parameter increment value
    /// </summary>
    /// <param name="param_id">the param id</param>
    /// <returns>the value</returns>
    internal object GetPvCamParamIncrementValue(PvCam32.eParameters param_id)
    {
      return PvCam32.GetParamValue(this.handle, PvCam32.ENUM_PARAM_ID.ATTR_INCREMENT, param_id);
    }


    /// <summary>
    /// Gets the pv cam parameter value
    /// </summary>
    /// <param name="param_id">the param id</param>
    /// <returns>the value</returns>
    public object GetPvCamParamValue(PvCam32.eParameters param_id)
    {
      return PvCam32.GetParamValue(this.handle, PvCam32.ENUM_PARAM_ID.ATTR_CURRENT, param_id);
    }

    /// <summary>
    /// Sets the pv cam parameter value
    /// </summary>
    /// <param name="param_id">the param id</param>
    /// <param name="value">the value</param>
    /// <returns>true = success</returns>
    public bool SetPvCamParamValue(PvCam32.eParameters param_id, object value)
    {
      // On a demo camera writes are ignored and reported as successful.
      if (this.isDemoCamera)
        return true;

      return PvCam32.SetParamValue(this.handle, param_id, value);
    }

    /// <summary>
    /// Gets the pv camera enum string length
    /// </summary>
    /// <param name="id">the enum type</param>
    /// <param name="index">the index</param>
    /// <returns>the value</returns>
    internal int GetPvCamEnumStringLength(PvCam32.eEnumerations id, int index)
    {
      return PvCam32.GetParamEnumStringLength(this.handle, id, index);
    }

    /// <summary>
    /// Gets the pv camera enumeration object
    /// </summary>
    /// <param name="id">the enum type</param>
    /// <param name="index">the index</param>
    /// <returns>the object</returns>
    internal EnumerationString GetPvCamEnumerationObject(PvCam32.eEnumerations id, int index)
    {
      // Only enumeration-type parameters are read. For any other type the result is null.
      if (PvCam32.GetParamType(this.handle, (PvCam32.eParameters)id) != PvCam32.eAttributeType.TYPE_ENUM)
        return null;

      // Gives the value and name of one entry. A failed read yields null, which
      // GetPvCamEnumerationObjects skips.
      if (PvCam32.GetParamEnumParams(this.handle, id, index, out int value, out string name))
      {
        EnumerationString enu = new EnumerationString();
        enu.Name = name;
        enu.Value = value;
        return enu;
      }

      return null;
    }

    /// <summary>
    /// Gets the pv camera enumeration objects
    /// </summary>
    /// <param name="id">the enum type</param>
    /// <returns>objects</returns>
    internal EnumerationString[] GetPvCamEnumerationObjects(PvCam32.eEnumerations id)
    {
      try
      {
        // The entry count comes from the count attribute. Any exception turns the whole result
        // into null instead of a partial list.
        int count = (int)(double)PvCam32.GetParamValue(this.handle, PvCam32.ENUM_PARAM_ID.ATTR_COUNT, (PvCam32.eParameters)id);
        List<EnumerationString> items = new List<EnumerationString>();
        for (int i = 0; i < count; i++)
        {
          EnumerationString item = this.GetPvCamEnumerationObject(id, i);
          if (item != null)
            items.Add(item);
        }
        return items.ToArray();
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Gets the pv cam modes
    /// </summary>
    /// <returns>list of objects</returns>
    internal Mode[] GetPvCamModes()
    {
      bool result = false;
      List<Mode> output = new List<Mode>();
      // A camera without ports gets one mode named "Normal" with index -1. That mode's speeds are
      // read through GetMode, which returns null when selecting the port fails.
      EnumerationString[] ports = this.GetPvCamEnumerationObjects(PvCam32.eEnumerations.PARAM_READOUT_PORT);
      if (ports.Length == 0)
      {
        Mode mode = this.GetMode(new EnumerationString { Name = "Normal", Value = -1 }, true);
        output.Add(mode);
      }
      else
      {
        // Get all supported modes for the ports
        foreach (EnumerationString port in ports)
        {
          Mode mode = new Mode();
          mode.Name = port.Name;
          mode.Index = port.Value;

          // Each port is selected before its speed table is read, because the table belongs to the
          // active port.
          result = this.SetPvCamParamValue(PvCam32.eParameters.PARAM_READOUT_PORT, (double)mode.Index);
          // With a single port the speeds are read even when the port write reported failure.
          if (ports.Length == 1)
            result = true;

          // get all speed indices (If actual speed index was changed, the count must be redetermined)
          if (result)
          {
            // get speedtable index
            short countMax = (short)(double)PvCam32.GetParamValue(this.handle, PvCam32.ENUM_PARAM_ID.ATTR_COUNT, PvCam32.eParameters.PARAM_SPDTAB_INDEX);
            // With no speed entries the mode is still added, but its Speeds stay unset.
            if (countMax > 0)
            {
              List<Speed> supportedSpeeds = new List<Speed>();
              // Each speed index is selected on the camera, then its bit depth, pixel time, gain
              // and EM gain are read.
              for (int i = 0; i < countMax; i++)
              {
                Speed speed = new Speed();
                result = this.SetPvCamParamValue(PvCam32.eParameters.PARAM_SPDTAB_INDEX, (double)i);

                // bit depth
                short bitDepth = (short)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_BIT_DEPTH);

                // pixel time
                ushort pixelTime = (ushort)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_PIX_TIME);

                // read and write gains
                short writeGain = 0;
                short maxWriteGain = 0;
                if (this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_GAIN_INDEX))
                {
                  writeGain = (short)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_GAIN_INDEX);
                  maxWriteGain = (short)(double)this.GetPvCamParamMaxValue(PvCam32.eParameters.PARAM_GAIN_INDEX);
                }

                // read and write emgain
                ushort maxEmGain = 0;
                ushort readEmGain = 0;
                if (this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR))
                {
                  maxEmGain = (ushort)(double)this.GetPvCamParamMaxValue(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR);
                  readEmGain = (ushort)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR);
                }

                speed.BitDepth = bitDepth;
                speed.PixelTime = pixelTime;
                speed.GainIndex = writeGain;
                speed.GainMax = maxWriteGain;
                speed.EMGainMax = maxEmGain;
                speed.EMGain = readEmGain;

                // Calculate readout rate
                double readoutRate = (1d / pixelTime) * 1000d;

                // The rate is 1000 divided by the pixel time, in MHz. A pixel time of 50 gives "20
                // MHz"; a pixel time of 10000 gives 0.1, shown as "100 KHz".
                if (readoutRate >= 1)
                {
                  readoutRate = Math.Round(readoutRate, 2);
                  speed.ReadoutRate = readoutRate.ToString() + " MHz";
                }
                else
                {
                  readoutRate = readoutRate * 1000d; // to KHz
                  readoutRate = Math.Round(readoutRate, 2);
                  speed.ReadoutRate = readoutRate.ToString() + " KHz";
                }

                supportedSpeeds.Add(speed);
              }

              mode.Speeds = supportedSpeeds.ToArray();
            }
          }

          // The camera is left on the last port and the last speed index visited.
          output.Add(mode);
        }
      }

      return output.ToArray();
    }

    /// <summary>
    /// Gets the pv cam mode state objects
    /// </summary>
    /// <param name="enumPort">the pv camera enum string state</param>
    /// <param name="checkSetMode">do check and setting?</param>
    /// <returns>the mode</returns>
    private Mode GetMode(EnumerationString enumPort, bool checkSetMode = true)
    {
      // Builds one mode with the same per-speed readout as the loop in GetPvCamModes. The port is
      // selected first when checkSetMode is true.
      bool result = true;
      Mode mode = new Mode();
      mode.Name = enumPort.Name;
      mode.Index = enumPort.Value;

      if (checkSetMode)
        result = this.SetPvCamParamValue(PvCam32.eParameters.PARAM_READOUT_PORT, (double)mode.Index);

      if (result)
      {
        // get speedtable index
        short countMax = (short)(double)PvCam32.GetParamValue(this.handle, PvCam32.ENUM_PARAM_ID.ATTR_COUNT, PvCam32.eParameters.PARAM_SPDTAB_INDEX);
        if (countMax > 0)
        {
          List<Speed> supportedSpeeds = new List<Speed>();
          for (int i = 0; i < countMax; i++)
          {
            Speed speed = new Speed();
            result = this.SetPvCamParamValue(PvCam32.eParameters.PARAM_SPDTAB_INDEX, (double)i);

            // bit depth
            short bitDepth = (short)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_BIT_DEPTH);

            // pixel time
            ushort pixelTime = (ushort)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_PIX_TIME);

            // read and write gains
            short writeGain = 0;
            short maxWriteGain = 0;
            if (this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_GAIN_INDEX))
            {
              writeGain = (short)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_GAIN_INDEX);
              maxWriteGain = (short)(double)this.GetPvCamParamMaxValue(PvCam32.eParameters.PARAM_GAIN_INDEX);
            }

            // read and write emgain
            ushort maxEmGain = 0;
            ushort readEmGain = 0;
            if (this.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR))
            {
              maxEmGain = (ushort)(double)this.GetPvCamParamMaxValue(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR);
              readEmGain = (ushort)(double)this.GetPvCamParamValue(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR);
            }

            speed.BitDepth = bitDepth;
            speed.PixelTime = pixelTime;
            speed.GainIndex = writeGain;
            speed.GainMax = maxWriteGain;
            speed.EMGainMax = maxEmGain;
            speed.EMGain = readEmGain;

            // Calculate readout rate
            double readoutRate = (1d / pixelTime) * 1000d;

            if (readoutRate >= 1)
            {
              readoutRate = Math.Round(readoutRate, 2);
              speed.ReadoutRate = readoutRate.ToString() + " MHz";
            }
            else
            {
              readoutRate = readoutRate * 1000d; // to KHz
              readoutRate = Math.Round(readoutRate, 2);
              speed.ReadoutRate = readoutRate.ToString() + " KHz";
            }

            supportedSpeeds.Add(speed);
          }

          mode.Speeds = supportedSpeeds.ToArray();
        }

        return mode;
      }

      // Returned when selecting the port failed. SetupAcquisition checks each mode for null before
      // using it.
      return null;
    }

    /// <summary>
    /// Sets the default parameter value list of this class
    /// </summary>
    public override void SetDefaultParameters()
    {
      // Description of the parameters
      this.AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 0d);
      // The defaults also fix the stored types, and readers cast to these types. For example,
      // ExposureCycleBufferFrames is an int, read as 16 by SetupAcquisition unless changed.
      this.AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 0d);
      this.AddParameter(eParameters.PropertyTemperature, "Detector Temperature in °C", 0d);
      this.AddParameter(eParameters.PropertyExposureMode, "Exposure Mode", "");
      this.AddParameter(eParameters.PropertyReadoutTime, "Readout Time in ms", 0d);
      this.AddParameter(eParameters.PropertyADCReadoutPort, "Readout Port", "");
      this.AddParameter(eParameters.PropertyADCRateResolution, "Rate Resolution", "");
      this.AddParameter(eParameters.PropertyADCGain, "Gain", "");
      this.AddParameter(eParameters.PropertyClearingMode, "Clearing Mode", "");
      this.AddParameter(eParameters.PropertyClearingCounts, "No of Cleans", "0");
      this.AddParameter(eParameters.AcquisitionRestart, "Restart Acquisition", false);
      this.AddParameter(eParameters.ExposureTimeDisplay, "Exposure Time set in Settings", 0d);
      this.AddParameter(eParameters.ExposureTimeDisplayUnit, "Exposure Time Unit", "msec");
      this.AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0d);
      this.AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
      this.AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", 0d);
      this.AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");
      this.AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 0d);
      this.AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
      this.AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
      this.AddParameter(eParameters.ExposureAccumulationsCalcAverage, "Calc average if Accumulations are used", false);
      this.AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
      this.AddParameter(eParameters.ExposureUseFullChip, "Use Full Chip", false);
      this.AddParameter(eParameters.ExposureBinningX, "Binning in x-Direction", 1);
      this.AddParameter(eParameters.DataUseSoftwareBinning, "Use Software Binning", false);
      // These three entries choose the cycle buffer use, its mode and its frame count in
      // SetupAcquisition.
      this.AddParameter(eParameters.ExposureUseCycleBuffer, "use CycleBuffer for fast acquisition", true);
      this.AddParameter(eParameters.ExposureCycleBufferMode, "CycleBuffer mode for some special acquisitions", CycleBufferMode.CCS_NO_CIRC_CONTINUOUS);
      this.AddParameter(eParameters.ExposureCycleBufferFrames, "No Of Frames for CycleBuffer", 16);
      this.AddParameter(eParameters.DataAcquisitionMode, "Acquisition Mode", eAcquisitionMode.Imaging);
      this.AddParameter(eParameters.DataColorMode, "Color Mode", ColorMode.Grayscale);
      this.AddParameter(eParameters.DataRotate, "Rotate 90°", false);
      this.AddParameter(eParameters.DataFlipHorizontal, "Flip Horizontal", false);
      this.AddParameter(eParameters.DataFlipVertical, "Flip Vertical", false);
    }

    /// <summary>
    /// Saves the value of one parameter
    /// </summary>
    /// <param name="param">the parameter</param>
    /// <param name="value">the value</param>
    /// <returns>true=successfull</returns>
    public override bool SaveParameterValue(eParameters param, object value)
    {
      // The base class stores the value first. The horizontal flip is also copied into Settings,
      // so the next full setup republishes it from there.
      bool response = base.SaveParameterValue(param, value);
      switch (param)
      {
        // Image settings
        case eParameters.DataFlipHorizontal:
          // The DataFlipHorizontal parameter is stored in the FlipHorizontal setting;
          // SetupAcquisition sets it from there.
          this.Settings.Image.FlipHorizontal = (bool)value;
          break;
      }

      return response;
    }

    /// <summary>
    /// Gets the settings of the detector as xml string
    /// </summary>
    /// <returns>the xml string</returns>
    public override string GetSettingsString()
    {
      try
      {
        // Returns the XML of the current Settings, or an empty string when serialization throws.
        XmlSerializer serializer = new XmlSerializer(typeof(DetectorSettings));
        TextWriter writer = new StringWriter();
        serializer.Serialize(writer, this.Settings);
        // Closing a StringWriter keeps its text, so ToString still returns it after Close.
        writer.Close();

        return writer.ToString();
      }
      catch
      {
        return "";
      }
    }

    /// <summary>
    /// Sets the parameters from external stored xml string
    /// </summary>
    /// <param name="settings">the xml string</param>
    /// <returns>true= recover success</returns>
    public override bool SetSettingsFromString(string settings)
    {
      // An empty string changes nothing and counts as success.
      if (string.IsNullOrEmpty(settings))
        return true;

      try
      {
        XmlSerializer serializer = new XmlSerializer(typeof(DetectorSettings));
        TextReader reader = new StringReader(settings);
        DetectorSettings outSettings = (DetectorSettings)serializer.Deserialize(reader);
        reader.Close();

        // only change if the same chip
        if (this.Settings.Serialnumber == outSettings.Serialnumber && this.Settings.Properties.ChipInfo.Name == outSettings.Properties.ChipInfo.Name)
        {
          // The stored settings are adopted only when the serial number and chip name match.
          // Otherwise the call still returns true and Settings stays unchanged. Malformed XML
          // returns false.
          this.Settings = outSettings;
        }

        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Gets the serializable information of this driver
    /// </summary>
    /// <returns>serializable group item</returns>
    public override Group GetSerializableInfo()
    {
      // Collects name, serial number, geometry, exposure, ADC, clearing and region values into a
      // Detector group, mostly from the parameter store. Each optional entry is added only when
      // its parameter exists.
      Group deviceInfos = new Group("Detector", true);

      // Camera Info:
      deviceInfos.AddItem("Name", this.Name, true);
      deviceInfos.AddItem("Serialnumber", this.SerialNumber, true);
      deviceInfos.AddItem("Detector_Size", XML.PointToString(new System.Windows.Point(this.Size.Width, this.Size.Height)), true);
      // Both pixel sizes go into one value, joined by a semicolon.
      deviceInfos.AddItem("Pixel_Size", XML.DoubleToString((double)this.GetParameterValue(eParameters.PropertyXPixelSize, 0d), false) + ";" + XML.DoubleToString((double)this.GetParameterValue(eParameters.PropertyYPixelSize, 0d), false), true);

      // Global CCD Settings
      if (this.IsParameterAvailable(eParameters.PropertyTemperature))
        deviceInfos.AddItem("Detector_Temperature", XML.DoubleToString((double)this.GetParameterValue(eParameters.PropertyTemperature, "0.00"), false), true);
      if (this.IsParameterAvailable(eParameters.ExposureTimeMilliseconds))
      {
        deviceInfos.AddItem("Exposure_Time_(ms)", XML.DoubleToString((double)this.GetParameterValue(eParameters.ExposureTimeMilliseconds, 0d), false), true);
      }

      if (this.IsParameterAvailable(eParameters.PropertyExposureMode))
        deviceInfos.AddItem("Exposure_Mode", (string)this.GetParameterValue(eParameters.PropertyExposureMode, ""), true);

      if (this.IsParameterAvailable(eParameters.ExposureNoOfAccumulations))
        deviceInfos.AddItem("No_of_Accumulations", ((int)this.GetParameterValue(eParameters.ExposureNoOfAccumulations, "1")).ToString(), true);
      if (this.IsParameterAvailable(eParameters.ExposureAccumulationsCalcAverage))
        deviceInfos.AddItem("Calc_Average", ((bool)this.GetParameterValue(eParameters.ExposureAccumulationsCalcAverage, "False")).ToString(), true);

      if (this.IsParameterAvailable(eParameters.ExposureNoOfFrames))
        deviceInfos.AddItem("No_of_Frames", ((int)this.GetParameterValue(eParameters.ExposureNoOfFrames, "1")).ToString(), true);

      // ADC
      if (this.IsParameterAvailable(eParameters.PropertyADCReadoutPort))
        deviceInfos.AddItem("ADC__Readout_Port", (string)this.GetParameterValue(eParameters.PropertyADCReadoutPort, ""), true);
      if (this.IsParameterAvailable(eParameters.PropertyADCRateResolution))
        deviceInfos.AddItem("ADC__Rate_Resolution", (string)this.GetParameterValue(eParameters.PropertyADCRateResolution, ""), true);
      if (this.IsParameterAvailable(eParameters.PropertyADCGain))
        deviceInfos.AddItem("ADC__Gain", (string)this.GetParameterValue(eParameters.PropertyADCGain, ""), true);

      // Clear
      if (this.IsParameterAvailable(eParameters.PropertyClearingMode))
        deviceInfos.AddItem("Clearing__Mode", (string)this.GetParameterValue(eParameters.PropertyClearingMode, ""), true);
      // The clear count is written as the parameter's string form, which is how SetupAcquisition
      // stored it.
      if (this.IsParameterAvailable(eParameters.PropertyClearingCounts) && this.GetParameter(eParameters.PropertyClearingCounts) != null)
      {
        deviceInfos.AddItem("Clearing__No_of_Cleans", this.GetParameter(eParameters.PropertyClearingCounts).ValueAsString, true);
      }

      // Region of Interest
      if (this.IsParameterAvailable(eParameters.ExposureRegionOfInterests))
      {
        List<RegionDefinition> currentROIs = (List<PeldaRa.Hardware.Detector.RegionDefinition>)this.GetParameterValue(eParameters.ExposureRegionOfInterests, null);
        if (currentROIs != null && currentROIs.Count > 0)
        {
          // The region string starts with the count, followed by each region's file-info string
          // after a "|". Two regions give "2|first|second".
          string stringROIs = currentROIs.Count.ToString();
          foreach (RegionDefinition roi in currentROIs)
          {
            stringROIs += "|" + roi.ToFileInfoString();
          }

          deviceInfos.AddItem("Region_of_Interests", stringROIs, true);
        }
      }

      return deviceInfos;
    }

    #endregion
  }
}
