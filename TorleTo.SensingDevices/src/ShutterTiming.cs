/*
 * Groups one camera's shutter and exposure timing parameters into typed settings built through the
 * factory. Continuous numeric values pair WrapperRangeSetting with the double strategy. Enumerated
 * choices pair WrapperCollectionSetting with the integer strategy. Status and type values the
 * caller may only read pair WrapperReadOnlySetting with ReadIntStrategy. The constructor fills
 * every property once, and the private setters stop any later replacement.
 */
using System;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Holds all shutter timing information.
    /// </summary>
    public class ShutterTiming
    {
        /// <summary>
        /// Exposure Time
        /// </summary>
        public RangeSetting<Double> ExposureTime { get; private set; }
        /// <summary>
        /// Mode
        /// </summary>
        public CollectionSetting<ShutterTimingMode> Mode { get; private set; }
        /// <summary>
        /// Opening Delay
        /// </summary>
        public RangeSetting<Double> OpeningDelay { get; private set; }
        /// <summary>
        /// Closing Delay
        /// </summary>
        public RangeSetting<Double> ClosingDelay { get; private set; }
        /// <summary>
        /// DelayResolution
        /// </summary>
        public CollectionSetting<Double> DelayResolution { get; private set; }
        /// <summary>
        /// Internal Shutter Type
        /// </summary>
        public ReadOnlySetting<ShutterType> InternalShutterType { get; private set; }
        /// <summary>
        /// Internal Shutter Status
        /// </summary>
        public ReadOnlySetting<ShutterStatus> InternalShutterStatus { get; private set; }
        /// <summary>
        /// External Shutter Type
        /// </summary>
        public ReadOnlySetting<ShutterType> ExternalShutterType { get; private set; }
        /// <summary>
        /// External Shutter Status
        /// </summary>
        public ReadOnlySetting<ShutterStatus> ExternalShutterStatus { get; private set; }
        /// <summary>
        /// Active Shutter
        /// </summary>
        public CollectionSetting<ActiveShutter> ActiveShutter { get; private set; }
        /// <summary>
        /// Inactive Mode Result
        /// </summary>
        public ReadOnlySetting<ShutterTimingMode> InactiveModeResult { get; private set; }

        /// <summary>
        /// A wrong cast for any entry throws InvalidCastException during construction, so the
        /// object is never returned half-filled.
        /// </summary>
        internal ShutterTiming(CameraComponentFactory creator)
        {
            // The setting's value type, Double, must agree with the strategy's double read,
            // because ReadDoubleStrategy unboxes the native double straight into T.
            ExposureTime = (RangeSetting<Double>)creator.CreateObject(ParameterName.ExposureTime, "Camera.ShutterTiming.ExposureTime",
                          typeof(Double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            // An enum-valued setting is stored as an integer parameter, so it goes through the
            // integer read/write strategy.
            Mode = (CollectionSetting<ShutterTimingMode>)creator.CreateObject(ParameterName.ShutterTimingMode, "Camera.ShutterTiming.Mode",
                       typeof(ShutterTimingMode), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            
            OpeningDelay = (RangeSetting<Double>)creator.CreateObject(ParameterName.ShutterOpeningDelay, "Camera.ShutterTiming.OpeningDelay",
                       typeof(Double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            ClosingDelay = (RangeSetting<Double>)creator.CreateObject(ParameterName.ShutterClosingDelay, "Camera.ShutterTiming.ClosingDelay",
                       typeof(Double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            // DelayResolution is a set of allowed doubles rather than a range, so it uses the
            // collection wrapper with the double strategy.
            DelayResolution = (CollectionSetting<Double>)creator.CreateObject(ParameterName.ShutterDelayResolution, "Camera.ShutterTiming.DelayResolution",
                       typeof(Double), typeof(WrapperCollectionSetting<>), typeof(ReadWriteDoubleStrategy<>));
            // Read-only settings use read-only strategies, so they offer no write path.
            InternalShutterType = (ReadOnlySetting<ShutterType>)creator.CreateObject(ParameterName.InternalShutterType, "Camera.ShutterTiming.Shutter.Internal.Type",
                      typeof(ShutterType), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            InternalShutterStatus = (ReadOnlySetting<ShutterStatus>)creator.CreateObject(ParameterName.InternalShutterStatus, "Camera.ShutterTiming.Shutter.Internal.Status",
                      typeof(ShutterStatus), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));

            ExternalShutterType = (ReadOnlySetting<ShutterType>)creator.CreateObject(ParameterName.ExternalShutterType, "Camera.ShutterTiming.Shutter.External.Type",
                      typeof(ShutterType), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            ExternalShutterStatus = (ReadOnlySetting<ShutterStatus>)creator.CreateObject(ParameterName.ExternalShutterStatus, "Camera.ShutterTiming.Shutter.External.Status",
                      typeof(ShutterStatus), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));

            // ActiveShutter is the only writable shutter choice in the group. It pairs the
            // collection wrapper with the integer strategy.
            ActiveShutter = (CollectionSetting<ActiveShutter>)creator.CreateObject(ParameterName.ActiveShutter, "Camera.ShutterTiming.Shutter.Active",
                       typeof(ActiveShutter), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            // Reports a shutter timing mode through a read-only setting, created last in the
            // sequence.
            InactiveModeResult = (ReadOnlySetting<ShutterTimingMode>)creator.CreateObject(ParameterName.InactiveShutterTimingModeResult, "Camera.ShutterTiming.InactiveModeResult",
                       typeof(ShutterTimingMode), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
        }

    }
}
