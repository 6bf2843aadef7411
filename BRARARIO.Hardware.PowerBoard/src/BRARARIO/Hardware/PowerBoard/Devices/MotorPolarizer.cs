using BRARARIO.Hardware.PowerBoard.Classes;
using System;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class MotorPolarizer : Motor
    {
        public MotorPolarizerSettings Settings = new MotorPolarizerSettings();

        /// <param name="motIndex">Index für Device Feature</param>
        public MotorPolarizer(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            Parameters = new MotorParams();
        }

        /// <summary> Write Settings to File </summary>
        public override bool WriteSettingsToFile()
        {
            return Board.WriteSettingsToFile(GetSettingsFilename(), this.Settings);
        }

        /// <summary> Load Setting from file to Settings</summary>
        public override bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<MotorPolarizerSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                Settings = new MotorPolarizerSettings();
                return false;
            }
            return true;
        }

        /// <summary> Moves to position * </summary>
        /// <param name="angle">angle in degree (0 ... 360)</param>
        /// <param name="waitForFinished" >true = blocking, false = non-blocking </param>
        /// <returns> true = success, false = error </returns>
        public bool MoveToAngle(double angle, bool waitForFinished = false)
        {
            // Degrees to steps, e.g. 90 degrees with 3200 steps per revolution gives 800; the
            // fraction is dropped, and angles outside 0 to 360 are passed on without wrapping.
            int position = (int)((double)Parameters.StepsPerRevolution / 360d * angle);

            return MoveTo(position, waitForFinished);
        }

        /// <summary> calculating angle by position </summary>
        /// <returns>angle in degree (0 ... 360), or NaN on error</returns>
        public double GetCurrentAngle()
        {
            var steps = this.GetPosition();
            if (steps == null)
                return double.NaN;

            // Not wrapped into 0 to 360; a position beyond one revolution gives more than 360
            // degrees.
            var angle = 360d * steps.Value / (double)Parameters.StepsPerRevolution;
            return angle;
        }
    }
}
