namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Holds only metadata that is saved; no motion code in MotorPolarizer reads these flags.
    /// </summary>
    public class MotorPolarizerSettings
    {
        public MotorPolarizerSettings()
        {
            this.HomeBeforeMoving = false;
            ConnectedMotorID = "";
        }

        public string Name { get; set; }

        /// <summary> Flag to home before moving </summary>
        public bool HomeBeforeMoving { get; set; }

        /// <summary> connected motor </summary>
        public string ConnectedMotorID { get; set; }
    }
}
