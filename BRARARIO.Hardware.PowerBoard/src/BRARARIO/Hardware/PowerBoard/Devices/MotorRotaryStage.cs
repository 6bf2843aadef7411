using BRARARIO.Hardware.PowerBoard.Classes;
using System;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class MotorRotaryStage : Motor
    {
        public MotorRotaryStageSettings Settings = new MotorRotaryStageSettings();

        /// <param name="motIndex">Index für Device Feature</param>
        public MotorRotaryStage(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            Parameters = new MotorParams();
        }


        /// <summary> Write Settings to File </summary>
        public override bool WriteSettingsToFile()
        {
            return Board.WriteSettingsToFile(GetSettingsFilename(), Settings);
        }

        /// <summary> Load Settings from file to Settings</summary>
        public override bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<MotorRotaryStageSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                Settings = new MotorRotaryStageSettings();
                return false;
            }
            return true;
        }



        /// <summary> add a position(name,steps) to Settings </summary>
        public void AddPosition(string name, int position)
        {
            // Keeps Positions and Names as parallel lists with one index per entry.
            Settings.Positions.Add(position);
            Settings.Names.Add(name);
        }

        /// <summary> remove a position(name,steps) from Settings </summary>
        public void RemovePosition(int index)
        {
            try
            {
                // If the index is invalid, the first RemoveAt throws before either list changes,
                // so they stay the same length.
                Settings.Positions.RemoveAt(index);
                Settings.Names.RemoveAt(index);
            }
            catch (Exception)
            {

            }
        }
    }
}
