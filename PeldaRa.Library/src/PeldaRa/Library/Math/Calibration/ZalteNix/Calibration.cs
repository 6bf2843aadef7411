/*
 * Maps detector pixel columns to wavelengths using a linear dispersion model centred on the
 * current center wavelength, with optional left and right stretch factors. Init reads the detector
 * size and the binning and start of the first exposure region. It then takes the pixel width and
 * detector angle of the last stage in the active mode and derives a per-pixel dispersion, which it
 * keeps in fields. GetValue depends on those fields, so Init has to succeed first.
 * CreateCalibration runs Init and fills a value for each document column, falling back to a manual
 * count axis when Init fails. Settings live in ZalteNixSettings, are edited through
 * SettingsControl and are persisted as an XML string on the Setup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.Setup;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.Library.Math.Calibration.ZalteNix {
  public class Calibration : CalibrationBase {

    /// <summary>
    /// Editor for the settings; both constructors point its parent back at this instance so its
    /// handlers can read and save the settings.
    /// </summary>
    internal SettingsControl control = new SettingsControl();
    internal ZalteNixSettings settings = new ZalteNixSettings();
    internal DetectorBase Detector;
    /// <summary>
    /// Set when a row is selected in the editor's list; while MultiEditMode is on, GetValue uses it
    /// instead of the item nearest the center wavelength.
    /// </summary>
    internal FactorItem SelectedEditItem = null;

    public Calibration() {
      control.parent = this;
    }

    public Calibration(Setup setup = null) {
      Setup = setup;
      control.parent = this;
    }

    /// <summary>
    /// The fields below are filled by Init and read by GetValue; until a successful Init they keep
    /// these defaults.
    /// </summary>
    int detectorSize = 100;
    double detectorWidth = 1.0;
    double detectorAngle = 0.0;
    double centerPixel = 0.0;
    double pixelWidth = -1;
    int pixelStart = 0;
    List<RegionDefinition> rois = null;
    double dispersion = 0;
    double dispersion_nm = 0;
    double pixelDispersion = 0.0;

    /// <summary>
    /// Chooses the front or side exit pixel width from the stage's exit mirror; a missing stage or
    /// spectrometer gives -1, which Init treats as failure.
    /// </summary>
    private double GetPixelWidthValue(Stage stage, Spectrometer spec) {
      if (stage == null) return -1;
      if (spec == null) return -1;
      if (stage.MirrorExitState == MirrorPosition.Front) {
        return spec.PixelWidthExitFront;
      } else {
        return spec.PixelWidthExitSide;
      }
    }

    public override string Name {
      get {
        return ("Advanced");
      }
    }

    public override UserControl SettingsControl {
      get {
        return (control);
      }
    }

    public override string SettingsString {
      get {
        return Tools.XmlSerializationHelper.SerializeToString<ZalteNixSettings>(settings);
      }
      set {
        // A null string leaves the current settings untouched; a string that deserializes to null
        // resets them to defaults.
        if (value != null)
          if (value != null) {
            settings = Tools.XmlSerializationHelper.DeserializeFromString<ZalteNixSettings>(value);
            if (settings == null) settings = new ZalteNixSettings();
          }
      }
    }

    /// <summary>
    /// Shortcut for Init(Setup.WavelengthCalculation)
    /// </summary>
    public override bool Init() {
      if (Setup == null) return false;
      return (Init(Setup.WavelengthCalculation));
    }

    /// <summary>
    /// Initialize calibration
    /// </summary>
    public override bool Init(double centerWavelength) {
      if (Setup == null) return false;
      if (Detector == null) Detector = Setup.Detector;
      // The center wavelength is written to the Setup before any detector check, so it is stored
      // even when Init returns false.
      CenterWavelength = centerWavelength;
      Setup.Wavelength = centerWavelength;
      Setup.WavelengthCalculation = centerWavelength;
      if (Detector == null) return false;
      if (Detector.Size == null) return false;
      if (Detector.Size.Width == -1) return false;

      detectorSize = (int)Detector.Size.Width;

      // Exposure ROIs rois is saved as property variable to get it later for image calibration.
      rois = (List<RegionDefinition>)Detector.GetParameterValue(eParameters.ExposureRegionOfInterests);
      if (rois == null)
        return false;
      if (rois.Count == 0)
        return false;

      // Only the first exposure region sets binning and start offset. Example: a detector 1024
      // pixels wide with xbin 2 gives centerPixel 256.
      BinningX = rois[0].xbin;
      pixelStart = rois[0].x1;
      centerPixel = (detectorSize / 2.0) / BinningX;

      List<Stage> stages = Setup.UsedStages;
      List<Spectrometer> specs = Setup.GetUsedSpectrometers();
      if (stages.Count != specs.Count) return false;
      detectorAngle = 0.0;
      // The pixel width and angle come from the last spectrometer in the chain: index 0 for
      // single-stage modes, 1 for double, 2 for triple. A mode not listed here leaves pixelWidth
      // as an earlier call set it, -1 at first.
      switch (Setup.Mode) {
        case Classes.Enumerations.ModeEnum.Stage_1:
        case Classes.Enumerations.ModeEnum.Stage_2:
        case Classes.Enumerations.ModeEnum.Stage_3:
          pixelWidth = GetPixelWidthValue(stages[0], specs[0]);
          detectorAngle = specs[0].DetectorAngle;
          break;
        case Classes.Enumerations.ModeEnum.Double_Additive:
          pixelWidth = GetPixelWidthValue(stages[1], specs[1]);
          detectorAngle = specs[1].DetectorAngle;
          break;
        case Classes.Enumerations.ModeEnum.Double_Subtractive:
          pixelWidth = GetPixelWidthValue(stages[1], specs[1]);
          detectorAngle = specs[1].DetectorAngle;
          break;
        case Classes.Enumerations.ModeEnum.Triple_Additive:
          pixelWidth = GetPixelWidthValue(stages[2], specs[2]);
          detectorAngle = specs[2].DetectorAngle;
          break;
        case Classes.Enumerations.ModeEnum.Triple_Subtractive:
          pixelWidth = GetPixelWidthValue(stages[2], specs[2]);
          detectorAngle = specs[2].DetectorAngle;
          break;
      }
      if (pixelWidth == -1) return false;

      // Example: 1024 pixels of width 26 give detectorWidth 26.624; with Setup.Dispersion 2,
      // dispersion_nm is 53.248 and pixelDispersion 0.052. The pixel count cancels, leaving
      // dispersion * pixelWidth / 1000.
      detectorWidth = detectorSize * pixelWidth / 1000.0;

      dispersion = Setup.Dispersion;
      dispersion_nm = dispersion * detectorWidth;
      pixelDispersion = dispersion_nm / detectorSize;
      if (settings.UseAbsValueForDispersion)
        pixelDispersion = System.Math.Abs(pixelDispersion);

      return true;
    }

    public override void Update() {
      control.Update();
    }

    public override void SaveSettings() {
      if (Setup == null) return;
      // Stores the XML in both places on the Setup, then persists all setups.
      Setup.CalibrationSettingsString = SettingsString;
      Setup.Calibration.SettingsString = SettingsString;
      PeldaRa.Hardware.Hardware.SaveSetups();
    }

    public override double? GetValue(int pixelPosition) {
      // The index is shifted by the first region's start and made 1-based before it is compared
      // with centerPixel. A negative result throws into the catch, which returns the shifted
      // position itself.
      pixelPosition += pixelStart;
      pixelPosition++;
      double result = -1;
      try {
        if (pixelPosition < 0) throw new Exception();

        // Example: index 9 with pixelStart 0 becomes 10; with centerPixel 256 and pixelDispersion
        // 0.052 this gives -12.792 before the angle correction.
        result = ((pixelPosition - centerPixel)) * pixelDispersion;
        if (settings.UseDetectorAngle)
          result /= Standard.cos(detectorAngle);

        double f_left = 1.0 + settings.FactorLeft;
        double f_right = 1.0 + settings.FactorRight;
        // With multiple items, the item nearest the current center wavelength replaces the global
        // factors; in edit mode the item selected in the editor is used instead. If no item is
        // found, the plain shifted pixel position is returned.
        if (settings.UseMultipleItems && settings.Items.Count > 0) {
          FactorItem fi = settings.SearchNearestItem(CenterWavelength);
          if (settings.MultiEditMode) {
            fi = SelectedEditItem;
          }
          if (fi == null) return (pixelPosition);
          f_left = 1.0 + fi.FactorLeft;
          f_right = 1.0 + fi.FactorRight;
        }            

        // Pixels left of center are scaled by f_left and pixels right of it by f_right; the center
        // pixel itself is scaled by neither. Example: -12.792 with FactorLeft 0.01 becomes about
        // -12.92, and with CenterWavelength 500 the result is about 487.08.
        if (pixelPosition < centerPixel) {
          result *= f_left;
        } else if (pixelPosition > centerPixel) {
          result *= f_right;
        }
        result += CenterWavelength;
      }
      catch {
        return ((double)pixelPosition);
      }
      return (result);
    }

    /// <summary>
    /// No inverse mapping is provided; the result is always null.
    /// </summary>
    public override int? GetPixelPosition(double calibrationPosition) {
      return (null);
    }
    public override xCalibration CreateCalibration(Setup setup, DetectorBase detector, Document.Document document) {
      if (document == null) return (null);
      Setup = setup;

      Detector = detector;

      // Copies the current wavelength so that the parameterless Init uses it as the center.
      setup.WavelengthCalculation = setup.Wavelength;

      xCalibration calib = new xCalibration(document, CalibType.ValueArray, Unit.Nanometer);
      if (Init()) {
        calib.LaserWave = setup.LaserWavelength;
        calib.ValueArray = new double[document.xDim];

        // Each column gets GetValue of its own index; a null value is stored as NaN.
        for (int i = 0; i < document.xDim; i++) {
          double? val = GetValue(i);
          if (val != null) calib.ValueArray[i] = (double)val; else calib.ValueArray[i] = double.NaN;
        }
      } else {
        // When Init fails, the axis falls back to a manual unit filled with the count array.
        calib.Unit = Unit.Manual;
        calib.ValueArray = calib.GetCountArray(raw: false);
      }
      document.xCalibration = calib;
      return (calib);
    }

  }
}
