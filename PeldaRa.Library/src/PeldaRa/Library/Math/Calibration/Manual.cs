/*
 * Supplies a calibration built from points the user enters. The points live in a settings object,
 * which SettingsString converts to and from XML and SaveSettings writes back to the setup.
 * CreateCalibration uses Init to check that at least two points exist. If so, it gives them to the
 * xCalibration as interpolation points and takes its polynomial array; if not, it falls back to
 * the count array. In both cases the result has unit Manual and replaces the document's
 * x-calibration.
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
    using PeldaRa.Library.PlugInSystem;
    using PeldaRa.Library.Tools;
    using System.Windows.Controls;
    using System.Windows;

    public class Manual : CalibrationBase
    {
        #region Ads
        /// <summary>
        /// Settings UI returned by SettingsControl; the constructor gives it a back-reference to
        /// this instance.
        /// </summary>
        private ManualControl control = new ManualControl();
        /// <summary>
        /// Internal so other code in this assembly can reach the points; the whole object is
        /// replaced whenever SettingsString is assigned.
        /// </summary>
        internal ManualSettings settings = new ManualSettings();

        public Manual()
        {
            control.parent = this;
        }
        #endregion
        #region Overwrite
        public override string Name
        {
            get
            {
                return "Manual";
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
                return XmlSerializationHelper.SerializeToString<ManualSettings>(settings);
            }
            set
            {
                // A null string leaves the current settings untouched, and a string that
                // deserializes to null resets to an empty point list rather than leaving settings
                // null.
                if (value != null)
                    if (value != null)
                    {
                        settings = XmlSerializationHelper.DeserializeFromString<ManualSettings>(value);
                        if (settings == null)
                            settings = new ManualSettings();
                    }
            }
        }
        public override bool Init()
        {
            // A missing list or fewer than two points fails the check, and CreateCalibration then
            // uses the count array instead.
            if (settings.Points == null || settings.Points.Count < 2)
                return false;
            return true;
        }
        public override bool Init(double centerWavelength)
        {
            // The centre wavelength plays no part in a point-based calibration, so this only
            // repeats the point check.
            return Init();
        }
        public override void Update()
        {
            this.control.Update();
        }
        public override void SaveSettings()
        {
            if (Setup == null)
                return;
            // The setup's stored string and its current calibration get the same serialized points
            // before the setups are persisted; with no setup attached, nothing is saved.
            Setup.CalibrationSettingsString = SettingsString;
            this.Setup.Calibration.SettingsString = SettingsString;
            PeldaRa.Hardware.Hardware.SaveSetups();
        }
        public override xCalibration CreateCalibration(Setup setup, DetectorBase detector, Document document)
        {
            if (document == null)
                return null;
            xCalibration result = new xCalibration(document, CalibType.ValueArray, Unit.Manual);

            if (Init())
            {
                // The points become the interpolation nodes, and GetPolynomialArray(false) derives
                // the per-column values from them.
                result.InterpolationPointArray = settings.Points;
                result.ValueArray = result.GetPolynomialArray(false);
            }
            else
            {
                // The unit is already Manual from the constructor; the fallback only swaps in the
                // count array.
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
    public class ManualSettings
    {
        public List<Point> Points = new List<Point>();
    }
}
