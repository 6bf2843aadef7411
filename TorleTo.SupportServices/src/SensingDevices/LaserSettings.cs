/*
 * Declares laser setting names with a "Laser." prefix, plus the enumerations for output mode and
 * status. Each enumeration reserves a hidden 0, so an unset value is UninitializedEnum.
 */
using System.ComponentModel;

namespace TorleTo.SensingDevices
{
    public enum LaserOutputMode
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Disabled = 1,
        ContinuousWave = 2,
        Pulsed = 3,
    }

    /// <summary>
    /// Setting names are plain strings, so a misspelled literal still compiles; referencing these
    /// constants avoids that.
    /// </summary>
    public static class LaserSettingNames
    {
        public const string OutputMode    = "Laser.Output.Mode";
        public const string OutputPower   = "Laser.Output.Power";
        public const string OutputStatus  = "Laser.Output.Status";
        public const string TriggerInputStatus = "Laser.Trigger.InputStatus";
    }

    public enum LaserStatus
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Disarmed = 1,
        Off = 2,
        Arming = 3,
        Armed = 4,
    }
}
