/*
 * Groups the sensor cleaning parameters of one camera into typed settings. The constructor asks
 * the factory for each one by native parameter id, naming string, value type, open generic wrapper
 * type and strategy type, then casts the result to the property's declared setting type. Every
 * setting here uses ReadWriteIntStrategy, including those exposed as bool. The object is complete
 * once its constructor returns.
 */
using System;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Holds all sensor cleaning information.
    /// </summary>
    public class SensorCleaning
    {
        /// <summary>
        /// Final Section Height
        /// </summary>
        public RangeSetting<int> FinalSectionHeight { get; private set; }
        /// <summary>
        /// Final Section Repeated
        /// </summary>
        public RangeSetting<int> FinalSectionRepeated { get; private set; }
        /// <summary>
        /// Clean Serial Register
        /// </summary>
        public CollectionSetting<bool> CleanSerialRegister { get; private set; }
        /// <summary>
        /// Cleaning Cycle Count
        /// </summary>
        public RangeSetting<int> CycleCount { get; private set; }
        /// <summary>
        /// Cleaning cycle row height
        /// </summary>
        public RangeSetting<int> CycleHeight { get; private set; }
        /// <summary>
        /// Clean before exposure is completed
        /// </summary>
        public CollectionSetting<bool> CleanBeforeExposure { get; private set; }
        /// <summary>
        /// Clean until trigger
        /// </summary>
        public CollectionSetting<bool> CleanUntilTrigger { get; private set; }
        /// <summary>
        /// Stop cleaning on pre-trigger
        /// </summary>
        public CollectionSetting<bool> StopCleaningOnPreTrigger { get; private set; }

        /// <summary>
        /// Each setting is created in a fixed order through the same factory. A cast failure or
        /// factory exception stops construction, and the caller gets no partly built object.
        /// </summary>
        internal SensorCleaning(CameraComponentFactory creator)
        {
            // Integer settings with a range use WrapperRangeSetting. Yes/no settings use
            // WrapperCollectionSetting.
            FinalSectionHeight = (RangeSetting<int>)creator.CreateObject(ParameterName.CleanChunkParallelStrips, "Camera.Sensor.Cleaning.FinalSectionHeight",
                       typeof(Int32), typeof(WrapperRangeSetting<>), typeof(ReadWriteIntStrategy<>));
            // The naming string passed here is the object's name and does not have to match the
            // parameter enum's name.
            FinalSectionRepeated = (RangeSetting<int>)creator.CreateObject(ParameterName.CleanChunkCount, "Camera.Sensor.Cleaning.FinalSectionCount",
                       typeof(Int32), typeof(WrapperRangeSetting<>), typeof(ReadWriteIntStrategy<>));
            // A bool setting is still read and written through the integer strategy, with bool as
            // the value type given to the factory.
            CleanSerialRegister = (CollectionSetting<bool>)creator.CreateObject(ParameterName.CleanSerialRegister, "Camera.Sensor.Cleaning.CleanSerialRegister",
                       typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            CycleCount = (RangeSetting<int>)creator.CreateObject(ParameterName.CleanCycleCount, "Camera.Sensor.Cleaning.CycleCount",
                       typeof(Int32), typeof(WrapperRangeSetting<>), typeof(ReadWriteIntStrategy<>));
            CycleHeight = (RangeSetting<int>)creator.CreateObject(ParameterName.CleanCycleParallelStrips, "Camera.Sensor.Cleaning.CycleHeight",
                       typeof(Int32), typeof(WrapperRangeSetting<>), typeof(ReadWriteIntStrategy<>));
            CleanBeforeExposure = (CollectionSetting<bool>)creator.CreateObject(ParameterName.CleanBeforeExposure, "Camera.Sensor.Cleaning.CleanBeforeExposure",
                       typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            CleanUntilTrigger = (CollectionSetting<bool>)creator.CreateObject(ParameterName.CleanUntilTrigger, "Camera.Sensor.Cleaning.CleanUntilTrigger",
                       typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            StopCleaningOnPreTrigger = (CollectionSetting<bool>)creator.CreateObject(ParameterName.StopCleaningOnPreTrigger, "Camera.Sensor.Cleaning.StopCleaningOnPreTrigger",
                       typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
        }
    }
}
