/*
 * Builds the six ADC settings from a CameraComponentFactory the caller passes in. The constructor
 * calls the factory once per parameter, passing the parameter name, a dotted setting key, the
 * value type, and open generic wrapper and strategy types. It then casts each result to the
 * concrete setting type that the matching property exposes. The fields are readonly and set only
 * in that constructor, so an Adc keeps whatever objects the factory returned when it was created.
 */
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Groups the analog-to-digital converter settings built by the camera component factory. Each
    /// property returns the same setting object every time.
    /// </summary>
    public class Adc
    {
        /// <summary>
        /// Speed is the only double-valued setting, so it is the only one built with the double
        /// strategy; the other five use the int strategy.
        /// </summary>
        private readonly CollectionSetting<double> adcSpeed;
        private readonly CollectionSetting<int> adcBitWidth;
        private readonly CollectionSetting<AdcGain> adcGain;
        private readonly CollectionSetting<AdcQuality> adcQuality;
        /// <summary>
        /// EMGain is the only field built with the range wrapper; the other five use the collection
        /// wrapper.
        /// </summary>
        private readonly RangeSetting<int> adcEMGain;
        private readonly CollectionSetting<bool> correctPixelBias;

        /// <summary>
        /// Each setting's name, value type, wrapper and access strategy must match the parameter.
        /// Gain and quality are enums read and written as ints, and CorrectPixelBias is a bool also
        /// accessed through the int strategy.
        /// </summary>
        internal Adc(CameraComponentFactory creator)
        {
            // If the factory returns an object of another type, this explicit cast throws
            // InvalidCastException and no Adc is created.
            adcSpeed = (CollectionSetting<double>)creator.CreateObject(ParameterName.AdcSpeed,
                                                            "Camera.Adc.Speed",
                                                                       typeof(double),
                                                                       typeof(WrapperCollectionSetting<>),
                                                                       typeof(ReadWriteDoubleStrategy<>));

            // The parameter is AdcBitWidth, but the key and the property both say BitDepth, so a
            // lookup by key must use "Camera.Adc.BitDepth".
            adcBitWidth = (CollectionSetting<int>)creator.CreateObject(ParameterName.AdcBitWidth,
                                                            "Camera.Adc.BitDepth",
                                                                       typeof(int),
                                                                       typeof(WrapperCollectionSetting<>),
                                                                       typeof(ReadWriteIntStrategy<>));

            adcGain = (CollectionSetting<AdcGain>)creator.CreateObject(ParameterName.AdcGain,
                                                            "Camera.Adc.AnalogGain",
                                                                       typeof(AdcGain),
                                                                       typeof(WrapperCollectionSetting<>),
                                                                       typeof(ReadWriteIntStrategy<>));

            // This setting is built from ParameterName.AdcMode but is exposed as Quality, under
            // the key "Camera.Adc.Quality".
            adcQuality = (CollectionSetting<AdcQuality>)creator.CreateObject(ParameterName.AdcMode,
                                                              "Camera.Adc.Quality",
                                                                       typeof(AdcQuality),
                                                                       typeof(WrapperCollectionSetting<>),
                                                                       typeof(ReadWriteIntStrategy<>));

            adcEMGain = (RangeSetting<int>)creator.CreateObject(ParameterName.EMGain,
                                                             "Camera.Adc.EMGain",
                                                                       typeof(int),
                                                                       typeof(WrapperRangeSetting<>),
                                                                       typeof(ReadWriteIntStrategy<>));
 
            correctPixelBias = (CollectionSetting<bool>)creator.CreateObject(ParameterName.CorrectPixelBias,
                                                             "Camera.Adc.CorrectPixelBias",
                                                                       typeof(bool),
                                                                       typeof(WrapperCollectionSetting<>),
                                                                       typeof(ReadWriteIntStrategy<>));
        }


        /// <summary>
        /// None of these properties has a setter, and each returns its readonly field without
        /// checking it.
        /// </summary>
        public CollectionSetting<double> Speed
        { get { return adcSpeed; } }

        public CollectionSetting<int> BitDepth
        { get { return adcBitWidth; } }

        public CollectionSetting<AdcGain> Gain
        { get { return adcGain; } }

        public CollectionSetting<AdcQuality> Quality
        { get { return adcQuality; } }


        /// <summary>
        /// EMGain is typed as a RangeSetting, unlike the collection settings around it, so callers
        /// handle it through the range API.
        /// </summary>
        public RangeSetting<int> EMGain
        { get { return adcEMGain; } }

        public CollectionSetting<bool> CorrectPixelBias
        { get { return correctPixelBias; } }
        }
}
