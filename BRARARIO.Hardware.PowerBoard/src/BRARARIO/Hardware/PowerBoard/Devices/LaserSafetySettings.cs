/*
 * Holds the options of a laser safety shutter as plain properties; the constructor sets the
 * defaults that apply when nothing else assigns them.
 */
namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class LaserSafetySettings
    {
        public LaserSafetySettings()
        {
            Name = "System Shutter";
            ShutterMode = LaserSafetyShutterMode.OpenForExposure;
            CloseForFilterMovement = true;
            CloseForSystemMovement = true;
            // Closing on laser crossing starts out disabled, so the crossing value of 0 and the
            // nanometer unit are defaults only.
            CloseForLaserCrossing = false;
            CloseForLaserCrossingValue = 0;
            CloseForLaserCrossingUnit = LaserSafetyUnit.Nanometer;
        }
        public string Name
        {
            get; set;
        }
        public LaserSafetyShutterMode ShutterMode
        {
            get; set;
        }
        public bool CloseForFilterMovement
        {
            get; set;
        }
        public bool CloseForSystemMovement
        {
            get; set;
        }
        public bool CloseForLaserCrossing
        {
            get; set;
        }
        public double CloseForLaserCrossingValue
        {
            get; set;
        }
        public LaserSafetyUnit CloseForLaserCrossingUnit
        {
            get; set;
        }
    }
}
