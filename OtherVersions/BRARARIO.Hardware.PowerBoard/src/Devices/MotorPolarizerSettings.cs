namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Settings persisted per polarizer motor.
    /// </summary>
    public class MotorPolarizerSettings
    {
        public MotorPolarizerSettings()
        {
            // Defaults apply to new settings; values read from a loaded file replace them.
            HomeBeforeMoving = false;
            ConnectedMotorID = "";
        }
        /// <summary>
        /// name of the motor
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// should device be homed before any movement
        /// </summary>
        public bool HomeBeforeMoving { get; set; }

        public string ConnectedMotorID { get; set; }
    }
}
