/*
 * Copies the general acquisition values between a detector's SettingsGeneral and this panel's
 * editors: exposure time and its unit, accumulation count and options, frame count, and frame
 * delay and its unit. Init loads them and SaveSettings writes them back, and both skip a null or
 * closed detector.
 */
using System.Windows.Controls;

namespace DetectorGarrilia.Controls
{
  /// <summary>
  /// Exposure, accumulations and frames of the general settings.
  /// </summary>
  public partial class CommonAcquisitionSettings : UserControl
  {
    public Detector detector = null;

    public CommonAcquisitionSettings()
    {
      InitializeComponent();
    }

    public void Init(Detector detector)
    {
      this.detector = detector;
      if (this.detector == null || detector.IsOpen == false) return;
      SettingsGeneral general = this.detector.Settings.General;
      // The time is held in milliseconds and its unit is kept separately, so both are restored.
      ctrlExposureTime.ValueInMilliseconds = general.ExposureTime;
      ctrlExposureTime.Unit = general.ExposureTimeUnit;
      ctrlNumberOfAccumulations.Value = general.NumberOfAccumulations;
      ctrlAccumulationsBackground.IsChecked = general.AccumulationsInBackground;
      ctrlAccumulationsAverage.IsChecked = general.AccumulationsCalcAverage;
      ctrlNumberOfFrames.Value = general.NumberOfFrames;
      ctrlNumberOfFramesDelay.ValueInMilliseconds = general.NumberOfFramesDelay;
      ctrlNumberOfFramesDelay.Unit = general.NumberOfFramesDelayUnit;
    }

    public void SaveSettings()
    {
      if (detector == null || detector.IsOpen == false) return;
      SettingsGeneral general = detector.Settings.General;
      general.ExposureTime = ctrlExposureTime.ValueInMilliseconds;
      general.ExposureTimeUnit = ctrlExposureTime.Unit;
      general.NumberOfAccumulations = ctrlNumberOfAccumulations.Value;
      // Comparing with true turns an unchecked or indeterminate box into false, so no null reaches
      // the bool settings.
      general.AccumulationsInBackground = ctrlAccumulationsBackground.IsChecked == true;
      general.AccumulationsCalcAverage = ctrlAccumulationsAverage.IsChecked == true;
      general.NumberOfFrames = ctrlNumberOfFrames.Value;
      general.NumberOfFramesDelay = ctrlNumberOfFramesDelay.ValueInMilliseconds;
      general.NumberOfFramesDelayUnit = ctrlNumberOfFramesDelay.Unit;
    }
  }
}
