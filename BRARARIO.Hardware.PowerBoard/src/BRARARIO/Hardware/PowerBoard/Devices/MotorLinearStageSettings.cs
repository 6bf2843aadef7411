using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Names[n] is the label of Positions[n]; lookups rely on both lists having the same length.
    /// </summary>
    public class MotorLinearStageSettings
    {
        public MotorLinearStageSettings()
        {
            HomeBeforeMoving = false;
            Names = new List<string>();
            Positions = new List<int>();
            ConnectedMotorID = "";
        }



        /// <summary> Search for first entry in Settings.Names with equal name. 
        ///  If the positionName starts with '*', only a part of the name must be equal</summary>
        /// <param name="positionName">name of the position</param>
        /// <returns> 0.. x = position  or  -1 if not found</returns>
        public int GetPositionByName(string positionName)
        {
            // If the lists differ in length, every lookup fails rather than pairing a name with
            // the wrong position.
            if (Names.Count != Positions.Count)
                return -1;

            for (int n = 0; n < Names.Count; n++)
            {
                // "*abc" matches the first name that contains "abc"; "*" alone matches the first
                // entry, since every string contains "".
                if (positionName.StartsWith("*"))
                {
                    string substring = positionName.TrimStart('*');
                    if (Names[n].Contains(substring))
                    {
                        return (Positions[n]);
                    }
                }
                else if (Names[n] == positionName)
                {
                    return (Positions[n]);
                }

            }

            return -1;
        }

        /// <summary> Name of this device </summary>
        public string Name { get; set; }
        /// <summary> Flag to home before moving </summary>
        public bool HomeBeforeMoving { get; set; }

        
        
        /// <summary> Use Position correction factor </summary>
        public bool UseFactor { get; set; }
        /// <summary> The Position value read from this motor is multiplied with this factor </summary>
        public double CorrectionFactor { get; set; }

        
        /// <summary> List of positions names</summary>
        public List<string> Names { get; set; }
        /// <summary> List of positions(steps)</summary>
        public List<int> Positions { get; set; }
        /// <summary> connected motor </summary>
        public string ConnectedMotorID { get; set; }

    }
}
