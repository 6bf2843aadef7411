using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Text.Json.Serialization;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// With UseFactor set, positions given and returned by the double methods are motor steps times
    /// CorrectionFactor; the int and named-position moves use raw steps.
    /// </summary>
    public class MotorLinearStage : Motor
    {
        public MotorLinearStageSettings Settings = new MotorLinearStageSettings();

        /// <param name="motIndex">Index für Device Feature</param>
        public MotorLinearStage(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            Parameters = new MotorParams();
        }

        /// <summary> Reads the Position of this Motor </summary>
        /// <returns>position of this motor</returns>
        public override double? GetPosition()
        {
            double? ret = base.GetPosition();

            if (!Settings.UseFactor)
                return ret;

            if (ret == null)
                return null;

            // For example 1000 steps with factor 0.005 gives 5.0.
            double d = ret.Value * Settings.CorrectionFactor;
            return d;
        }

        /// <summary> sets the current position </summary>
        /// <param name="position">position per direct input </param>
        /// <returns> true = success, false = error </returns>
        public bool SetCurrentPosition(double position)
        {
            // The reverse of GetPosition: 5.0 / 0.005 = 1000 steps; the cast drops the fraction,
            // so 999.9 becomes 999.
            if (Settings.UseFactor)
                position = position / Settings.CorrectionFactor;

            long p = (long)position;

            return base.SetCurrentPosition(p);
        }


        public bool MoveToDouble(double position, bool waitForFinished = false)
        {
            if (Settings.UseFactor)
                position = position / Settings.CorrectionFactor;

            long p = (long)position;

            return MoveTo(p, waitForFinished);
        }


        /// <summary> Moves to position </summary>
        /// <param name="positionName">name of a stored position (factor is void)</param>
        /// <param name="waitForFinished" >true = blocking, false = non-blocking </param>
        /// <returns> true = success, false = error </returns>
        public bool MoveTo(string positionName, bool waitForFinished = false)
        {
            if (Settings == null)
                return false;

            int position = Settings.GetPositionByName(positionName);
            // -1 means the name was not found, so a stored position of exactly -1 steps can never
            // be reached by name.
            if (position == -1)
                return false;

            return MoveTo(position, waitForFinished);
        }

        /// <summary> Write Settings to File </summary>
        public override bool WriteSettingsToFile()
        {
            return Board.WriteSettingsToFile(GetSettingsFilename(), Settings);
        }

        /// <summary> Load Settings from file to Settings</summary>
        public override bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<MotorLinearStageSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                this.Settings = new MotorLinearStageSettings();
                return false;
            }
            return true;
        }

        /// <summary> add a position(name,steps) to Settings </summary>
        public void AddPosition(string name, int position)
        {
            // Positions and Names are parallel lists: the same index in both is one entry, so they
            // must always grow and shrink together.
            Settings.Positions.Add(position);
            Settings.Names.Add(name);
        }

        /// <summary> remove a position(name,steps) from Settings </summary>
        public void RemovePosition(int index)
        {
            try
            {
                // An index out of range throws before anything is removed, so the two lists stay
                // the same length; the exception is swallowed.
                Settings.Positions.RemoveAt(index);
                Settings.Names.RemoveAt(index);
            }
            catch (Exception)
            {

            }
        }

    }
}
