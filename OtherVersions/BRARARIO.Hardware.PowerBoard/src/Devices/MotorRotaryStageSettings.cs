using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Names[i] labels Positions[i]; the two lists must stay the same length.
    /// </summary>
    public class MotorRotaryStageSettings
    {
        public MotorRotaryStageSettings()
        {
            HomeBeforeMoving = false;
            Names = new List<string>();
            Positions = new List<int>();
        }
        /// <summary>
        /// name of the motor
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// should device be homed before any movement
        /// </summary>
        public bool HomeBeforeMoving { get; set; }

        /// <summary>
        /// List of names
        /// </summary>
        public List<string> Names { get; set; }

        /// <summary>
        /// List of positions
        /// </summary>
        public List<int> Positions { get; set; }

    }
}
