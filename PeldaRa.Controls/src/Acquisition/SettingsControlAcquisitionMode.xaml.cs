/*
 * Shows and edits the acquisition-mode part of a detector settings object. Init copies the values
 * into the editors, the mode combo box and the scanning radio buttons switch which panels are
 * visible, and SaveSettings writes the editor values back into the same object. Init must run
 * before SaveSettings, because SaveSettings works on the object that Init stored. Mode index 0
 * enables neither step-glue nor scanning, 1 enables step-glue and 2 enables scanning. Both public
 * methods report failure by returning false instead of throwing.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Controls.General;

using PeldaRa.Hardware;
using PeldaRa.Hardware.Setup;

using PeldaRa.Library;
using PeldaRa.Library.Math;

#endregion


namespace PeldaRa.Controls.Acquisition
{
  /// <summary>
  /// Settings UserControl
  /// </summary>
  public partial class SettingsControlAcquisitionMode : UserControl
  {


    #region Fields

    /// <summary>
    /// Reference passed to Init, and SaveSettings writes straight into this same object, so the
    /// caller sees the changes in the instance it passed in. It is null until Init runs.
    /// </summary>
    private PeldaRa.Hardware.Detector.SettingsBase detectorSettings = null;

    #endregion


    #region Constructor

    public SettingsControlAcquisitionMode()
    {

      InitializeComponent();

      // The expander starts collapsed each time the control is created.
      this.ctrlExpander.IsExpanded = false;
    }
    #endregion


    #region Properties

    #endregion


    #region Methods

    /// <summary>
    /// Init Control
    /// </summary>
    /// <param name="DetectorSettings">detector settings to show and edit</param>
    /// <param name="laserwave">laser wavelength used for unit conversion</param>
    /// <param name="unit">unit of the wavelength editors</param>
    /// <returns>true if the settings were applied</returns>
    public bool Init(PeldaRa.Hardware.Detector.SettingsBase DetectorSettings, double laserwave, Unit unit)
    {
      // Any exception while reading the settings is swallowed and shows up only as a false return,
      // which can leave the editors partly filled.
      try
      {
        this.detectorSettings = DetectorSettings;

        this.UpdateUnits(laserwave, unit);

        // Modes the detector does not offer are collapsed in the mode list, but
        // AcquisitionModeIndex is still applied to SelectedIndex below.
        this.itemStepGlue.Visibility = (detectorSettings.StepGlue.IsAvailable ? Visibility.Visible : Visibility.Collapsed);
        this.itemScanning.Visibility = (detectorSettings.Scanning.IsAvailable ? Visibility.Visible : Visibility.Collapsed);

        this.ctrlMode.SelectedIndex = this.detectorSettings.AcquisitionModeIndex;

        this.ctrlFrom.Wavelength = this.detectorSettings.StepGlue.WavelengthFrom;
        this.ctrlTo.Wavelength = this.detectorSettings.StepGlue.WavelengthTo;
        // The stored overlap is cast to int for the editor, so any fractional part is dropped when
        // it is shown.
        this.ctrlOverlap.Value = (int)this.detectorSettings.StepGlue.Overlap;
        this.ctrlSkipLeft.Value = this.detectorSettings.StepGlue.SkipLeftPixels;
        this.ctrlSkipRight.Value = this.detectorSettings.StepGlue.SkipRightPixels;

        this.ctrlCorrectBaseline.IsChecked = this.detectorSettings.StepGlue.CorrectBaseline;
        this.ctrlCorrectGlue.IsChecked = this.detectorSettings.StepGlue.CorrectGlue;

        // Any scanning mode other than Absolute selects the relative radio button.
        if (this.detectorSettings.Scanning.ScanningMode == PeldaRa.Hardware.Detector.ScanningMode.Absolute)
          this.radioScanningAbsolute.IsChecked = true;
        else
          this.radioScanningRelative.IsChecked = true;


        this.ctrlScanningAbsoluteFrom.Wavelength = this.detectorSettings.Scanning.AbsoluteFrom;
        this.ctrlScanningAbsoluteTo.Wavelength = this.detectorSettings.Scanning.AbsoluteTo;

        this.ctrlScanningRelativeFrom.Value = this.detectorSettings.Scanning.RelativeFrom;
        this.ctrlScanningRelativeTo.Value = this.detectorSettings.Scanning.RelativeTo;
        this.ctrlScanningStep.Value = this.detectorSettings.Scanning.StepSize;
        
        return true;
      }
      catch (Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// Only the four wavelength editors take the laser wavelength and unit, while the relative
    /// scanning limits and the step size stay plain numbers. Calling this again after Init changes
    /// units without reloading any values.
    /// </summary>
    public void UpdateUnits(double laserwave, Unit unit)
    {
      this.ctrlFrom.Laserwave = laserwave;
      this.ctrlFrom.Unit = unit;

      this.ctrlTo.Laserwave = laserwave;
      this.ctrlTo.Unit = unit;

      this.ctrlScanningAbsoluteFrom.Laserwave = laserwave;
      this.ctrlScanningAbsoluteFrom.Unit = unit;

      this.ctrlScanningAbsoluteTo.Laserwave = laserwave;
      this.ctrlScanningAbsoluteTo.Unit = unit;
    }

    public bool SaveSettings()
    {
      try
      {
        this.detectorSettings.AcquisitionModeIndex = this.ctrlMode.SelectedIndex;


        // Only the chosen mode's values are written. The other mode is just disabled and keeps its
        // previous values in the settings object.
        this.detectorSettings.StepGlue.IsEnabled = (this.ctrlMode.SelectedIndex == 1);
        if (this.detectorSettings.StepGlue.IsEnabled)
        {
          this.detectorSettings.StepGlue.WavelengthFrom = ctrlFrom.Wavelength;
          this.detectorSettings.StepGlue.WavelengthTo = ctrlTo.Wavelength;
          this.detectorSettings.StepGlue.Overlap = ctrlOverlap.Value;
          this.detectorSettings.StepGlue.SkipLeftPixels = ctrlSkipLeft.Value;
          this.detectorSettings.StepGlue.SkipRightPixels = ctrlSkipRight.Value;
          // IsChecked.Value throws on an indeterminate (null) check box, and the catch below turns
          // that into a false return after the earlier fields have already been written.
          this.detectorSettings.StepGlue.CorrectBaseline = ctrlCorrectBaseline.IsChecked.Value;
          this.detectorSettings.StepGlue.CorrectGlue = ctrlCorrectGlue.IsChecked.Value;
        }

        this.detectorSettings.Scanning.IsEnabled = (this.ctrlMode.SelectedIndex == 2);
        if (this.detectorSettings.Scanning.IsEnabled)
        {
          this.detectorSettings.Scanning.StepSize = this.ctrlScanningStep.Value;
          // These are two separate checks, and whichever radio button is checked decides
          // ScanningMode and which pair of limits is written.
          if (this.radioScanningAbsolute.IsChecked.Value)
          {
            this.detectorSettings.Scanning.ScanningMode = PeldaRa.Hardware.Detector.ScanningMode.Absolute;
            this.detectorSettings.Scanning.AbsoluteFrom = this.ctrlScanningAbsoluteFrom.Wavelength;
            this.detectorSettings.Scanning.AbsoluteTo = this.ctrlScanningAbsoluteTo.Wavelength;
          }
          if (this.radioScanningRelative.IsChecked.Value)
          {
            this.detectorSettings.Scanning.ScanningMode = PeldaRa.Hardware.Detector.ScanningMode.Relative;
            this.detectorSettings.Scanning.RelativeFrom = this.ctrlScanningRelativeFrom.Value;
            this.detectorSettings.Scanning.RelativeTo = this.ctrlScanningRelativeTo.Value;
          }
        }

     

        return true;

      }
      catch (Exception)
      {
      }
      return false;
    }

    #endregion


    #region Event Handling

    /// <summary>
    /// Collapses both option panels first, then shows only the one for the selected mode. Index 0,
    /// or -1 with nothing selected, leaves both hidden.
    /// </summary>
    private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      this.stackStepGlue.Visibility = Visibility.Collapsed;
      this.stackScanning.Visibility = Visibility.Collapsed;

      switch (this.ctrlMode.SelectedIndex)
      {
        case 0: break;
        case 1:
          this.stackStepGlue.Visibility = Visibility.Visible;
          break;
        case 2:
          this.stackScanning.Visibility = Visibility.Visible;
          break;

      }
    }

    /// <summary>
    /// Shows the panel of the radio button that raised the event, and any other sender leaves both
    /// panels hidden.
    /// </summary>
    private void ScanningMode_Changed(object sender, RoutedEventArgs e)
    {
      this.stackScanningAbsolute.Visibility = Visibility.Collapsed;
      this.stackScanningRelative.Visibility = Visibility.Collapsed;
      if (sender == this.radioScanningAbsolute)
      {
        this.stackScanningAbsolute.Visibility = Visibility.Visible;
      }
      else if (sender == this.radioScanningRelative)
      {
        this.stackScanningRelative.Visibility = Visibility.Visible;
      }

    }
    #endregion
  }
}
