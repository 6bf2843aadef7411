/*
 * Declares enumerations for shutter choice, ADC gain and ADC quality, each with a hidden
 * UninitializedEnum at zero so a field left at its default reads as uninitialized and named
 * members count up from one. It also declares AccessorySettingNames, a static class of constant
 * keys under the Accessory root, whose member names are the key text without Accessory. and with
 * the remaining dots dropped, as Accessory.Laser.Power gives LaserPower.
 */
using System;

namespace TorleTo.SensingDevices
{
    /// <summary>Enumeration of active shutters.</summary>
    public enum ActiveShutter
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>None.</summary>
        None ,
        /// <summary>Internal.</summary>
        Internal ,
        /// <summary>External.</summary>
        External
    };
    /// <summary>Enumeration of analog-to-digital converter gains.</summary>
    public enum AdcGain
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>Low gain.</summary>
        Low ,
        /// <summary>Medium gain.</summary>
        Medium ,
        /// <summary>High gain.</summary>
        High
    };
    /// <summary>Enumeration of analog-to-digital converter qualities.</summary>
    public enum AdcQuality
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Low noise.</summary>
        LowNoise,
        /// <summary>High capacity.</summary>
        HighCapacity,
        /// <summary>Electron-multiplied.</summary>
        ElectronMultiplied,
        /// <summary>High speed.</summary>
        HighSpeed
    };
    /// <summary>Enumeration of accessory parameter keys.</summary>
    public static class AccessorySettingNames
    {
        /// <summary>
        /// Selected and Status are sibling leaves under Lamp.LightSource, the only two lamp keys.
        /// </summary>
        public const System.String LampLightSourceSelected =
            "Accessory.Lamp.LightSource.Selected";
        public const System.String LampLightSourceStatus =
            "Accessory.Lamp.LightSource.Status";
        /// <summary>
        /// The Laser group has three keys; its Status leaf also appears under Lamp.LightSource, so
        /// only the full key tells them apart.
        /// </summary>
        public const System.String LaserOutputMode =
            "Accessory.Laser.OutputMode";
        public const System.String LaserPower =
            "Accessory.Laser.Power";
        public const System.String LaserStatus =
            "Accessory.Laser.Status";
        /// <summary>
        /// Lifetime has Age and LifeExpectancy leaves, and the class gives no units for either.
        /// </summary>
        public const System.String LifetimeAge =
            "Accessory.Lifetime.Age";
        public const System.String LifetimeLifeExpectancy =
            "Accessory.Lifetime.LifeExpectancy";
        /// <summary>
        /// Trigger has a single key, the last of the eight accessory keys.
        /// </summary>
        public const System.String TriggerInputStatus =
            "Accessory.Trigger.InputStatus";
    }
}
