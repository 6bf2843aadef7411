/*
 * Drives a polarizer motor by angle, converting between degrees and steps with
 * Parameters.StepsPerRevolution, and saves and loads its own settings object through Board.
 */
using BRARARIO.Hardware.PowerBoard.Classes;


namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class MotorPolarizer: Motor
    {
        public MotorPolarizerSettings Settings = new MotorPolarizerSettings();

        public MotorPolarizer(DeviceMotorCard parentDevice, int motIndex)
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
            Settings = Board.LoadSettingsFromFile<MotorPolarizerSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                Settings = new MotorPolarizerSettings();
                return false;
            }
            else
                return true;
        }

        public bool MoveToAngle(double angle, bool waitForFinished = false)
        {
            // The step count is truncated toward zero. With 200 steps per revolution, 45 degrees
            // gives 25 steps and 10 degrees gives 5.
            int position = (int)((Parameters.StepsPerRevolution / 360.0) * angle);
            return MoveTo(position, waitForFinished);
        }

        public double GetCurrentAngle()
        {
            var raw = GetPosition();
            // An unreadable position gives NaN. Angles are not wrapped, so positions beyond one
            // revolution give values above 360.
            if(raw == null)
                return double.NaN;
            double angle = 360 * (double)(raw) / Parameters.StepsPerRevolution;
            return angle;
        }
    }
}
