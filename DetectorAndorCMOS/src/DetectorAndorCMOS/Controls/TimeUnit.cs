using System.ComponentModel;
namespace DetectorAndorCMOS.Controls
{
    /// <summary>
    /// The unit of a time value.
    /// </summary>
    public enum TimeUnit
    {
        /// <summary>
        /// s - Seconds 
        /// </summary>
        [Description("s")]
        second = 0,
        /// <summary>
        /// ms - Milliseconds
        /// </summary>
        [Description("ms")]
        millisecond = 1,
        /// <summary>
        /// µs - Microseconds 
        /// </summary>
        [Description("µs")]
        microsecond = 2,
        /// <summary>
        /// ns - Nanoseconds
        /// </summary>
        [Description("ns")]
        nanosecond = 3,
        /// <summary>
        /// ps - Picoseconds 
        /// </summary>
        [Description("ps")]
        picosecond = 4
    }
}
