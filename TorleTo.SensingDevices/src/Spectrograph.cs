using System;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Holds all spectrograph information.
    /// </summary>
    public class Spectrograph
    {
        /// <summary>
        /// Property showing the center wavelength.
        /// </summary>
        public RangeSetting<double> CenterWavelengthSetpoint { get; private set; }
        /// <summary>
        /// Property showing the center wavelength.
        /// </summary>
        public ReadOnlySetting<double> CenterWavelengthReading { get; private set; }
        /// <summary>
        /// Property showing the focal length.
        /// </summary>
        public ReadOnlySetting<double> FocalLength { get; private set; }

        /// <summary>
        /// Property showing the inclusion angle (gamma). Trigonometric functions should be able
        /// to compute the spectroscopic information using this parameter.
        /// </summary>
        public ReadOnlySetting<double> Gamma { get; private set; }
        /// <summary>
        /// Property showing the detector angle (phi). Trigonometric functions should be able
        /// to compute the spectroscopic information using this parameter. 
        /// </summary>
        public ReadOnlySetting<double> DetectorAngle { get; private set; }
        /// <summary>
        /// Property providing the effective blaze wavelength in nanometers. If the spectrograph does not have all information about its gratings configuration,
        /// this parameter can be &lt; blaze wavelength &gt; in the laser region. Hard coding this value is not suggested and should be set by
        /// the user if required. 
        /// </summary>
        public ReadOnlySetting<double> Blazing { get; private set; }
        /// <summary>
        /// Property providing the groove density. 
        /// </summary>
        public ReadOnlySetting<double> GroovesPerMM { get; private set; }
        /// <summary>
        /// Property providing the grating type - Ruled or Holographic.
        /// </summary>
        public ReadOnlySetting<GratingType> Grating { get; private set; }
        /// <summary>
        /// Property providing the grating coating information - Aluminum or Gold.
        /// </summary>
        public ReadOnlySetting<GratingCoating> Coating { get; private set; }

        /// <summary>
        /// Property showing the status of the spectromete.
        /// </summary>
        public ReadOnlySetting<CenterWavelengthStatus> CenterWavelengthStatus { get; private set; }

        /// <summary>
        /// Only the center wavelength setpoint is writable; every other spectrograph value is
        /// created read-only.
        /// </summary>
        internal Spectrograph(CameraComponentFactory creator)
        {
            // The setpoint uses the targeted wavelength, while the reading below uses the current
            // wavelength, so the two can differ while the grating moves.
            CenterWavelengthSetpoint = (RangeSetting<double>)creator.CreateObject(ParameterName.CenterWavelengthSetPoint, "Camera.Spectrograph.CenterWavelength.SetPoint",
                       typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));

            CenterWavelengthReading = (ReadOnlySetting<double>)creator.CreateObject(ParameterName.CenterWavelengthReading, "Camera.Spectrograph.CenterWavelength.Reading",
                      typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));

            // The status is an enum read through the integer strategy, so the driver integer
            // values must match the CenterWavelengthStatus members.
            this.CenterWavelengthStatus = (ReadOnlySetting<CenterWavelengthStatus>)creator.CreateObject(ParameterName.CenterWavelengthStatus, "Camera.Spectrograph.CenterWavelength.Status",
                      typeof(CenterWavelengthStatus), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));

            FocalLength = (ReadOnlySetting<double>)creator.CreateObject(ParameterName.FocalLength, "Camera.Spectrograph.CalibrationInformation.FocalLength",
                      typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));

            // Gamma and the detector angle are published under calibration information names
            // rather than the property names.
            Gamma = (ReadOnlySetting<double>)creator.CreateObject(ParameterName.InclusionAngle, "Camera.Spectrograph.CalibrationInformation.InclusionAngle",
                      typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));

            DetectorAngle = (ReadOnlySetting<double>)creator.CreateObject(ParameterName.SensorAngle, "Camera.Spectrograph.CalibrationInformation.SensorAngle",
                      typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));

            Blazing = (ReadOnlySetting<double>)creator.CreateObject(ParameterName.GratingBlazingWavelength, "Camera.Spectrograph.Grating.BlazingWavelength",
                      typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));
            GroovesPerMM = (ReadOnlySetting<double>)creator.CreateObject(ParameterName.GratingGrooveDensity, "Camera.Spectrograph.Grating.GrooveDensity",
                      typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));
            // Grating type and coating are also enums carried as integers by the read strategy.
            Grating = (ReadOnlySetting<GratingType>)creator.CreateObject(ParameterName.GratingType, "Camera.Spectrograph.Grating.Type",
                      typeof(GratingType), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            Coating = (ReadOnlySetting<GratingCoating>)creator.CreateObject(ParameterName.GratingCoating, "Camera.Spectrograph.Grating.Coating",
                      typeof(GratingCoating), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
        }
    }
}
