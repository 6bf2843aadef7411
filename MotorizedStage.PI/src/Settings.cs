/*
 * Describes the persisted plugin configuration: a Settings root holding StageSettings entries,
 * each carrying connection details plus parallel x, y and z axis values. The members are plain
 * public ones so the XML serializer used by Global can read and write them.
 */
using System;
using System.Collections.Generic;

namespace MotorizedStage.PI
{
    public class Settings
    {
        /// <summary>
        /// Starts empty, not null.
        /// </summary>
        public List<StageSettings> Stages = new List<StageSettings>();

        public Settings()
        {

        }
    }

    public class StageSettings
    {
        public Guid GUID = Guid.Empty;
        public StageSettings()
        {
            // A new entry starts with all three axes available in micrometers, velocity 5, factor
            // 1 and offset 0; fast mode is off, the SpeedNormal values stay 0 and the string
            // properties stay null.
            IsFastModeAvailable = false;
            xIsAvailable = true; yIsAvailable = true; zIsAvailable = true;
            xUnit = AxisUnit.micrometer; yUnit = AxisUnit.micrometer; zUnit = AxisUnit.micrometer;

            xVelocity = 5d; yVelocity = 5d; zVelocity = 5d;
            xFactor = 1; yFactor = 1; zFactor = 1;
            xOffset = 0.0d; yOffset = 0.0d; zOffset = 0.0d;
            
        }

        public string CommunicationPort { get; set; }
        public string Model { get; set; }
        public string Serialnumber { get; set; }

        public bool IsFastModeAvailable { get; set; }

        public bool xIsAvailable { get; set; }
        public double xFactor { get; set; }
        public double xOffset { get; set; }
        public double xSpeedNormal { get; set; }
        public double xVelocity { get; set; }
        public AxisUnit xUnit { get; set; }

        public bool yIsAvailable { get; set; }
        public double yFactor { get; set; }
        public double yOffset { get; set; }
        public double ySpeedNormal { get; set; }
        public double yVelocity { get; set; }
        public AxisUnit yUnit { get; set; }

        public bool zIsAvailable { get; set; }
        public double zFactor { get; set; }
        public double zOffset { get; set; }
        public double zSpeedNormal { get; set; }
        public double zVelocity { get; set; }
        public string zUseController { get; set; }
        public AxisUnit zUnit { get; set; }
    }
}
