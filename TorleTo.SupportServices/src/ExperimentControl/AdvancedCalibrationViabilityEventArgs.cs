/*
 * Event data that carries three things: the viability of a fixed calibration, whether broad-range
 * calibration is viable along with a list of broad-range viabilities, and a value describing what
 * changed. All four are set once by the constructor and are read-only after that.
 */
namespace TorleTo.ExperimentControl
{
    #region Namespace Imports

    using System;
    using System.Collections.Generic;

    #endregion

    public class AdvancedCalibrationViabilityEventArgs : EventArgs
    {
        #region Public Constructors

        public AdvancedCalibrationViabilityEventArgs(
            CalibrationViability fixedCalibrationViability,
            bool broadRangeCalibrationViable,
            List<CalibrationViability> broadRangeCalibrationViabilities,
            AdvancedCalibrationViabilityChange viabilityChange)
        {
            this.FixedCalibrationViability = fixedCalibrationViability;
            this.BroadRangeCalibrationViable = broadRangeCalibrationViable;
            // The list is stored by reference, so later changes the caller makes to it show
            // through this property.
            this.BroadRangeCalibrationViabilities = broadRangeCalibrationViabilities;
            this.ViabilityChange = viabilityChange;
        }

        #endregion

        #region Public Properties

        public CalibrationViability FixedCalibrationViability { get; private set; }
        public bool BroadRangeCalibrationViable { get; private set; }
        public List<CalibrationViability> BroadRangeCalibrationViabilities { get; private set; }

        public AdvancedCalibrationViabilityChange ViabilityChange { get; private set; }
        #endregion
    }
}
