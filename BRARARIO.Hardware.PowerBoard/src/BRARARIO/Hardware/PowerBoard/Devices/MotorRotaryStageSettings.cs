using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Names[n] labels Positions[n]; both lists must stay the same length.
    /// </summary>
    public class MotorRotaryStageSettings
    {
        public MotorRotaryStageSettings()
        {
            HomeBeforeMoving = false;
            Names = new List<string>();
            Positions = new List<int>();
        }

        public string Name { get; set; }

        /// <summary> Flag to home before moving </summary>
        public bool HomeBeforeMoving { get; set; }        
        
        /// <summary> List of positions names</summary>
        public List<string> Names { get; set; }
        /// <summary> List of positions(steps)</summary>
        public List<int> Positions { get; set; }

    }
}
