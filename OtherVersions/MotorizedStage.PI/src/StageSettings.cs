/*
 * Per-stage settings saved as XML, one file per serial number through Stage.SaveSettings, and also
 * collected into the driver's combined file. The constructor's defaults are: all axes available,
 * micrometre units, factors of 1.0 and statistics at zero.
 */
using System;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace MotorizedStage.PI
{
    public class StageSettings
    {
        // Added for multi motorized stage plug-in
        public Guid GUID = Guid.Empty;
        /// <summary>
        /// A value of "Demo" or "None" puts the stage in demo mode; any other value must contain a
        /// COM port number.
        /// </summary>
        public string CommunicationPort { get; set; }
        public string Model { get; set; }        
        public string Serialnumber { get; set; }

        public bool IsFastModeAvailable { get; set; }

        public bool ShowWobble { get; set; }

        public bool xIsAvailable { get; set; }
        /// <summary>
        /// Each factor multiplies the axis target in StageAxis before clamping and divides the
        /// reading in the getter; with 1.0 the target is sent unchanged.
        /// </summary>
        public double xFactor { get; set; }
        public double xSpeedNormal { get; set; }
        public AxisUnit xUnit { get; set; }

        public bool yIsAvailable { get; set; }
        public double yFactor { get; set; }
        public double ySpeedNormal { get; set; }
        public AxisUnit yUnit { get; set; }

        public bool zIsAvailable { get; set; }
        public double zFactor { get; set; }
        public double zSpeedNormal { get; set; }
        public string zUseController { get; set; }
        public AxisUnit zUnit { get; set; }

        //StatisticData
        public long statNumOfMoves { get; set; }
        /// <summary>
        /// Together with statNumOfMoves this counts only X and Y moves made through the position
        /// setter, so dividing the two gives the mean move time in milliseconds.
        /// </summary>
        public long statMovesCompleteMilliseconds { get; set; }
        

        public StageSettings()
        {
            IsFastModeAvailable = false;
            ShowWobble = false;

            xIsAvailable = true;
            yIsAvailable = true;
            zIsAvailable = true;

            xUnit = AxisUnit.micrometer;
            yUnit = AxisUnit.micrometer;
            zUnit = AxisUnit.micrometer;

            xFactor = 1.0;
            yFactor = 1.0;
            zFactor = 1.0;

            statNumOfMoves = 0;
            statMovesCompleteMilliseconds = 0;
        }
    }
}
