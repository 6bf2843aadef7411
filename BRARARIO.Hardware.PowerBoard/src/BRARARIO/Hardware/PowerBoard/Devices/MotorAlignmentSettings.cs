namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Class of a PowerBoard Motor Alignment
    /// </summary>
    public class MotorAlignmentSettings
    {
        /// <summary>
        /// Name has no default and stays null until loaded from a file.
        /// </summary>
        public MotorAlignmentSettings()
        {
            HomeBeforeMoving = false;
        }
        public string Name { get; set; }
        public bool HomeBeforeMoving { get; set; }

    }
}
