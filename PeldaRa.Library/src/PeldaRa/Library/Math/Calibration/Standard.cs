/*
 * Derives a wavelength for every detector column from spectrometer geometry. Init must run first.
 * It reads the detector width and the first region of interest's binning and start column. Then,
 * depending on the setup's mode, it combines grating groove density, focal length, inclusion and
 * detector angles, exit pixel width and diffraction order from the used stages and spectrometers
 * into instance fields. GetValue evaluates the grating equation for one column from those fields
 * and the stored centre wavelength. CreateCalibration binds a setup and detector, runs Init and
 * fills the document's value array column by column, or falls back to a count array marked Manual
 * when Init fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeldaRa.Library.Math.Calibration
{
    using System;
    using PeldaRa.Document;
    using PeldaRa.Hardware.Detector;
    using PeldaRa.Hardware.Setup;
    using PeldaRa.Hardware.Spectrometer;
    using PeldaRa.Library.Classes.Enumerations;
    using PeldaRa.Library.PlugInSystem;
    using PeldaRa.Library.Tools;
    using System.Windows.Controls;

    public class Standard : CalibrationBase
    {
        #region Ads
        /// <summary>
        /// Cached between calls: Init fills it from Setup.Detector only when it is empty, and
        /// CreateCalibration overwrites it with the detector passed in.
        /// </summary>
        DetectorBase Detector;
        private StandardControl control = new StandardControl();
        private StandardSettings settings = new StandardSettings();

        /// <summary>
        /// Assigned by Init only when exactly one spectrometer is in use; otherwise it keeps its
        /// earlier value.
        /// </summary>
        private double[] calibFromSpec = null;

        /// <summary>
        /// Full detector width in pixels, overwritten by Init from the detector size; CenterPixel
        /// divides it by the binning.
        /// </summary>
        int DetectorWidth = 100;
        /// <summary>
        /// Start column of the first exposure region; GetValue adds it so that document indices map
        /// to detector pixels.
        /// </summary>
        int PixelStart = 0;

        /// <summary>
        /// Effective groove density for the active mode. Init turns 0 into 1, and a value of 1
        /// makes GetValue return plain pixel numbers.
        /// </summary>
        double Grating = 0;
        /// <summary>
        /// Geometry values filled per mode by Init; the angles are in degrees, as the trig helpers
        /// below expect.
        /// </summary>
        double? Focallength = 0;
        double? InclusionAngle = 0;
        double? DetectorAngle = 0;
        double PixelWidth = 0;
        /// <summary>
        /// Centre of the binned detector row, set by Init.
        /// </summary>
        double CenterPixel = 0;
        double Order = 1;

        List<RegionDefinition> rois = null;

        public Standard()
        {

        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor above, so only this
        /// overload assigns Setup.
        /// </summary>
        public Standard(Setup setup = null)
        {
            Setup = setup;
        }

        /// <summary>
        /// Returns 0 for a missing stage or spectrometer, a grating index out of range or a
        /// non-positive groove density; Init later maps 0 to 1.
        /// </summary>
        internal double GetGratingValue(Stage stage, Spectrometer spec)
        {
            if (stage == null || spec == null)
                return 0;

            if (stage.GratingIndex < 0 || stage.GratingIndex >= spec.Gratings.Count
                || spec.Gratings[stage.GratingIndex].GrooveDensityValue <= 0)
                return 0;

            return spec.Gratings[stage.GratingIndex].GrooveDensityValue;
        }

        /// <summary>
        /// Picks the front or side exit pixel width from the stage's exit mirror position; returns
        /// -1 when the stage or spectrometer is missing.
        /// </summary>
        internal double GetPixelWidthValue(Stage stage, Spectrometer spec)
        {
            if (stage == null || spec == null)
                return -1;

            if (stage.MirrorExitState == MirrorPosition.Front)
                return spec.PixelWidthExitFront;
            return spec.PixelWidthExitSide;
        }
        #endregion

        #region Mathml functions
        /// <summary>
        /// Trig helpers work in degrees. The forward functions convert their argument from degrees
        /// and the inverse functions return degrees, e.g. cos(60) = 0.5 and asin(0.5) = 30.
        /// </summary>
        public static double cos(double angle)
        {
            return Math.Cos(angle * Math.PI / 180);
        }

        public static double sin(double angle)
        {
            return Math.Sin(angle * Math.PI / 180);
        }

        public static double tan(double angle)
        {
            return Math.Tan(angle * Math.PI / 180);
        }

        public static double asin(double angle)
        {
            return Math.Asin(angle) * 180 / Math.PI;
        }

        public static double acos(double angle)
        {
            return Math.Acos(angle) * 180 / Math.PI;
        }

        public static double atan(double angle)
        {
            return Math.Atan(angle) * 180 / Math.PI;
        }

        public static double abs(double value)
        {
            return Math.Abs(value);
        }
        #endregion

        #region Overwrite

        public override string Name
        {
            get
            {
                return "Standard";
            }
        }

        public override System.Windows.Controls.UserControl SettingsControl
        {
            get
            {
                return control;
            }
        }

        public override string SettingsString
        {
            get
            {
                return XmlSerializationHelper.SerializeToString<StandardSettings>(settings);
            }
            set
            {
                // A null string leaves the settings unchanged, and a failed deserialization falls
                // back to a fresh empty settings object.
                if (value != null)
                    if (value!=null)
                    {
                        settings = XmlSerializationHelper.DeserializeFromString<StandardSettings>(value);
                        if (settings == null)
                            settings = new StandardSettings();
                    }
            }
        }
        public override bool Init()
        {
            // Uses the setup's current wavelength as the centre; without a setup no geometry can
            // be derived.
            if (Setup == null)
                return false;
            return Init(Setup.Wavelength);

        }
        public override bool Init(double centerWavelength)
        {
            if (Setup == null)
                return false;

            // A detector already handed in by CreateCalibration takes precedence over the setup's
            // own detector.
            if (Detector == null)
                Detector = Setup.Detector;
            // Stored before any check, so even a failing Init leaves the new centre wavelength in
            // place.
            CenterWavelength = centerWavelength;

            // A width of -1 marks an unknown size. Each of these conditions ends with false before
            // any geometry is read.
            if (Detector == null || Detector.Size == null || Detector.Size.Width == -1)
                return false;

            DetectorWidth = (int)Detector.Size.Width;
            // Only the first region of interest counts: its horizontal binning and start column
            // feed CenterPixel and GetValue's pixel offset.
            rois = (List<RegionDefinition>)Detector.GetParameterValue(eParameters.ExposureRegionOfInterests);

            if (rois == null || rois.Count == 0)
                return false;

            BinningX = rois[0].xbin;

            PixelStart = rois[0].x1;

            List<Stage> stages = Setup.UsedStages;

            List<Spectrometer> specs = Setup.GetUsedSpectrometers();

            // The stage and spectrometer lists are indexed in parallel below, so their lengths
            // must match. A mode that needs more stages than are present throws inside the try,
            // and Init returns false.
            if (stages.Count != specs.Count)
                return false;

            try
            {
                // A mode without a case leaves every geometry field at its previous value, and
                // Init still returns true.
                switch (Setup.Mode)
                {
                    // Single-stage modes use only the first stage and spectrometer.
                    case ModeEnum.Stage_1:
                    case ModeEnum.Stage_2:
                    case ModeEnum.Stage_3:
                        {
                            Grating = GetGratingValue(stages[0], specs[0]);

                            // Custom stage values replace the spectrometer's own focal length and
                            // angles.
                            if (Setup.UseCustomSettings)
                            {
                                Focallength = new double?(stages[0].CustomFocallength);
                                InclusionAngle = new double?(stages[0].CustomInclusionAngle);
                                DetectorAngle = new double?(stages[0].CustomDetectorAngle);
                            }
                            else
                            {
                                Focallength = new double?((double)specs[0].FocalLength);
                                InclusionAngle = new double?(specs[0].InclusionAngle);
                                DetectorAngle = new double?(specs[0].DetectorAngle);
                            }

                            PixelWidth = GetPixelWidthValue(stages[0], specs[0]);
                            Order = stages[0].Order;
                        }
                        break;
                    // Two stages in series: the groove densities are averaged and the focal
                    // lengths and inclusion angles summed, while detector angle, pixel width and
                    // order come from the second stage.
                    case ModeEnum.Double_Additive:
                        {
                            Grating = GetGratingValue(stages[0], specs[0]) + GetGratingValue(stages[1], specs[1]);
                            Grating /= 2;

                            if (Setup.UseCustomSettings)
                            {
                                Focallength = new double?(stages[0].CustomFocallength + stages[1].CustomFocallength);
                                InclusionAngle = new double?(stages[0].CustomInclusionAngle + stages[1].CustomInclusionAngle);
                                DetectorAngle = new double?(stages[1].CustomDetectorAngle);
                            }
                            else
                            {
                                Focallength = new double?((double)(specs[0].FocalLength + specs[1].FocalLength));
                                InclusionAngle = new double?(specs[0].InclusionAngle + specs[1].InclusionAngle);
                                DetectorAngle = new double?(specs[1].DetectorAngle);
                            }

                            PixelWidth = GetPixelWidthValue(stages[1], specs[1]);
                            Order = stages[1].Order;
                        }
                        break;
                    case ModeEnum.Double_Subtractive:
                        {
                            var grating1 = GetGratingValue(stages[0], specs[0]);
                            var grating2 = GetGratingValue(stages[1], specs[1]);

                            // Equal gratings cancel to 1, which GetValue turns into plain pixel
                            // numbers; otherwise the absolute difference is used.
                            if (grating1 == grating2)
                                Grating = 1;
                            else
                                Grating = Math.Abs(grating1 - grating2);

                            if (Setup.UseCustomSettings)
                            {
                                // Custom subtractive setups use a focal length of 1 whatever the
                                // stage values are.
                                Focallength = new double?(1);
                                InclusionAngle = new double?(stages[0].CustomInclusionAngle + stages[1].CustomInclusionAngle);
                                DetectorAngle = new double?(stages[1].CustomDetectorAngle);
                            }
                            else
                            {
                                // A focal length of 1 is used when the first grating lookup gave
                                // exactly 1; otherwise the first spectrometer's focal length is
                                // used.
                                if (grating1 == 1)
                                    Focallength = new double?(1);
                                else
                                    Focallength = new double?((double)specs[0].FocalLength);
                                InclusionAngle = new double?(specs[0].InclusionAngle + specs[1].InclusionAngle);
                                DetectorAngle = new double?(specs[1].DetectorAngle);
                            }

                            PixelWidth = GetPixelWidthValue(stages[1], specs[1]);
                            Order = stages[1].Order;
                        }
                        break;
                    // Three stages: the groove densities are averaged and the focal lengths and
                    // inclusion angles summed, while the detector-side values come from the third
                    // stage.
                    case ModeEnum.Triple_Additive:
                        {
                            Grating = GetGratingValue(stages[0], specs[0]) + GetGratingValue(stages[1], specs[1]) + GetGratingValue(stages[2], specs[2]);
                            Grating /= 3;

                            if (Setup.UseCustomSettings)
                            {
                                Focallength = new double?(stages[0].CustomFocallength + stages[1].CustomFocallength + stages[2].CustomFocallength);
                                InclusionAngle = new double?(stages[0].CustomInclusionAngle + stages[1].CustomInclusionAngle + stages[2].CustomInclusionAngle);
                                DetectorAngle = new double?(stages[2].CustomDetectorAngle);
                            }
                            else
                            {
                                Focallength = new double?((double)(specs[0].FocalLength + specs[1].FocalLength + specs[2].FocalLength));
                                InclusionAngle = new double?(specs[0].InclusionAngle + specs[1].InclusionAngle + specs[2].InclusionAngle);
                                DetectorAngle = new double?(specs[2].DetectorAngle);
                            }

                            PixelWidth = GetPixelWidthValue(stages[2], specs[2]);
                            Order = stages[2].Order;
                        }
                        break;
                    case ModeEnum.Triple_Subtractive:
                        {
                            // Only the third stage and spectrometer determine the geometry.
                            Grating = GetGratingValue(stages[2], specs[2]);

                            if (Setup.UseCustomSettings)
                            {
                                Focallength = new double?(stages[2].CustomFocallength);
                                InclusionAngle = new double?(stages[2].CustomInclusionAngle);
                                DetectorAngle = new double?(stages[2].CustomDetectorAngle);
                            }
                            else
                            {
                                Focallength = new double?((double)specs[2].FocalLength);
                                InclusionAngle = new double?(specs[2].InclusionAngle);
                                DetectorAngle = new double?(specs[2].DetectorAngle);
                            }

                            PixelWidth = GetPixelWidthValue(stages[2], specs[2]);
                            Order = stages[2].Order;
                        }
                        break;
                }

                // GetValue casts this value directly, so a null angle is replaced by 0 here.
                if (DetectorAngle == null)
                    DetectorAngle = new double?(0);

                // A missing grating ends up as 1, which GetValue treats as the cue to return pixel
                // numbers.
                if (Grating == 0)
                    Grating = 1;

                // Example: 1024 pixels with binning 2 gives CenterPixel = 1024 / 2.0 / 2 = 256,
                // the middle of the binned row.
                CenterPixel = DetectorWidth / 2.0 / BinningX;
                // The pixel width is scaled by 1/1000 here, e.g. 26 becomes 0.026; GetValue uses
                // the scaled value.
                PixelWidth /= 1000.0;

                xCalibration calibrationPos = new xCalibration();

                calibrationPos.Unit = Unit.Nanometer;
            
                calibrationPos.LaserWave = Setup.LaserWavelength;

                calibrationPos.Type = CalibType.ValueArray;

                if (specs.Count == 1)
                {
                    // With a single spectrometer, its device is also asked for a calibration sized
                    // to the detector width and the scaled pixel width.
                    calibFromSpec = specs[0].device.GetCalibration(DetectorWidth, PixelWidth);
                }

            }
            catch
            {
                // Any exception during the geometry lookup, such as an index past the end of the
                // stage list, counts as failure.
                return false;
            }

            return true;
        }

        public override double? GetValue(int pixelPosition)
        {
            // Document index 0 maps to detector pixel PixelStart + 1, e.g. PixelStart 100 turns 0
            // into 101. The shift happens before the checks, so the Grating shortcut below also
            // returns shifted numbers.
            pixelPosition += PixelStart+1;

            double f = -1;

            try
            {
                if (Setup == null )
                    return null;

                // Grating 1 means there is no usable dispersion data, so the axis value is the
                // detector pixel number itself.
                if (Grating == 1)
                    return pixelPosition;

                if (pixelPosition < 0)
                    return null;

                double incl = (double)InclusionAngle;
                double dAngle = (double)DetectorAngle;

                // x2 is order times groove density, and b is the angle whose sine is
                // x2·λc/(2·1e6·cos(incl)). y0 and y3 are the two angles whose sines the grating
                // equation adds, with y3 specific to this pixel. The 1e6 factor scales between the
                // nanometre result and the groove density.
                double x2 = (Order * Grating);
                // F and y1 split the focal length by the detector angle: F lies along the axis and
                // y1 is the sideways shift of the detector centre.
                double F = (double)Focallength * cos(dAngle);

                double y1 = (double)Focallength * sin(dAngle);
                double x0 = x2 * CenterWavelength / (2 * 1e+06 * cos(incl));
                double b = asin(x0);
                double y0 = b - incl;
                double y2 = incl + dAngle;
                // x1 is this pixel's distance from the centre along the detector, in pixel-width
                // units times binning, plus y1; atan(x1/F) turns that distance into an angle.
                double x1 = PixelWidth * BinningX * (CenterPixel - pixelPosition) + y1;
                double y3 = b + y2 - atan(x1 / F);
                // Worked case: at pixel = CenterPixel with detector angle 0, x1 = 0 and y3 = b +
                // incl, so sin(y0) + sin(y3) = 2·sin b·cos incl and f equals CenterWavelength
                // exactly. If asin's argument leaves [-1, 1], Math.Asin gives NaN and so does f,
                // without reaching the catch.
                f = (double)(1.0E+06 * (sin(y0) + sin(y3)) / x2);

                return new double?(f);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same formula as GetValue, but it takes the pixel number as given: there is no PixelStart
        /// + 1 shift, no Setup check and no Grating == 1 shortcut.
        /// </summary>
        public double? GetValueAt(int pixelPosition)
        {
            
            double f = -1;

            try
            {
                if (pixelPosition < 0)
                    return null;                

                double incl = (double)InclusionAngle;
                double dAngle = (double)DetectorAngle;

                double x2 = (Order * Grating);
                double F = (double)Focallength * cos(dAngle);

                double y1 = (double)Focallength * sin(dAngle);
                double x0 = x2 * CenterWavelength / (2 * 1e+06 * cos(incl));
                double b = asin(x0);
                double y0 = b - incl;
                double y2 = incl + dAngle;
                double x1 = PixelWidth * BinningX * (CenterPixel - pixelPosition) + y1;
                double y3 = b + y2 - atan(x1 / F);
                f = (double)(1.0E+06 * (sin(y0) + sin(y3)) / x2);

                return new double?(f);
            }
            catch
            {
                return null;
            }
        }

        public override int? GetPixelPosition(double calibrationPosition)
        {


            return null;
        }

        public override xCalibration CreateCalibration(Setup setup, DetectorBase detector, Document document)
        {
            if (document == null)
                return null;

            // Setup and detector are stored before Init, so Init uses these and not ones from an
            // earlier call.
            Setup = setup;
            Detector = detector;

            xCalibration result = new xCalibration(document, CalibType.ValueArray, Unit.Nanometer);

            if (Init())
            {
                result.LaserWave = setup.LaserWavelength;
                result.ValueArray = new double[document.xDim];
                for (int i = 0; i < document.xDim; i++)
                {
                    // Each document column is mapped through GetValue, and columns that give null
                    // become NaN, so the array keeps one entry per column.
                    double? cal = GetValue(i);
                    if (cal.HasValue)

                        result.ValueArray[i] = cal.Value;
                    else
                        result.ValueArray[i] = double.NaN;
                }
            }
            else
            {
                // A failed Init falls back to the count array and relabels the unit Manual,
                // although the object was created as Nanometer.
                result.Unit = Unit.Manual;
                result.ValueArray = result.GetCountArray(false);
            }

            // The document keeps this object as its x-axis calibration, and the same object is
            // also returned.
            document.xCalibration = result;
                        
            return result;
        }
        #endregion
    }

    /// <summary>
    /// Carries no values, so nothing stored through SettingsString affects the geometry, which
    /// comes entirely from the setup and detector.
    /// </summary>
    public class StandardSettings
    {
    }
}
