/*
 * Drives a rotary stage motor that keeps named stop positions in its settings as two parallel
 * lists, one of names and one of step positions, sharing indexes.
 */
using System;

using BRARARIO.Hardware.PowerBoard.Classes;


namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class MotorRotaryStage : Motor
    {
        public MotorRotaryStageSettings Settings = new MotorRotaryStageSettings();

 
        public MotorRotaryStage(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            Parameters = new MotorParams();

        }

        public override bool WriteSettingsToFile()
        {
            return Board.WriteSettingsToFile(GetSettingsFilename(), Settings);
        }

        public override bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<MotorRotaryStageSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                // A missing or unreadable file gives default settings with empty lists and returns
                // false.
                Settings = new MotorRotaryStageSettings();
                return false;
            }
            else
                return true;
        }

        public void AddPosition(string name, int position)
        {
            // Appends to both lists, so a position and its name stay at the same index.
            Settings.Positions.Add(position);
            Settings.Names.Add(name);
        }

        public void RemovePosition(int index)
        {
            try
            {
                // Removes the same index from both lists; an index out of range throws and is
                // ignored by the empty catch.
                Settings.Positions.RemoveAt(index);
                Settings.Names.RemoveAt(index);
            }
            catch (Exception)
            {

            }
        }
    }
}
