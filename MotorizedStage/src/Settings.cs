/*
 * Persisted configuration for this driver. Settings holds the list that Global saves as one XML
 * file beside the assembly, and Driver.Close refills it from the open stages before saving. Each
 * Stage keeps its own StageSettings and serializes it to a separate XML file named after its port
 * and serial number. Stage.Open and SettingsControl both read and write these values, and most
 * Stage properties pass straight through to them.
 */
using System;
using System.Collections.Generic;
using PeldaRa.Controls;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace MotorizedStage
{
    /// <summary>
    /// Driver.Close clears Stages and adds each stage's StageSettings before Global.SaveSettings
    /// writes this object, so the list only reflects the stages open at that moment.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Created empty so Driver.Close can call Clear and Add without a null check.
        /// </summary>
        public List<StageSettings> Stages = new List<StageSettings>();
    }

    /// <summary>
    /// Stage.SaveSettings and Stage.LoadSettings build the file name from CommunicationPort and
    /// Serialnumber. Changing either one makes the stage use a different file.
    /// </summary>
    public class StageSettings
    {
        /// <summary>
        /// Defaults: X and Y use the normal-closed limit switch and open loop. Z is closed loop,
        /// normally opened, and slower at 2, 2 and 1.
        /// </summary>
        public StageSettings()
        {
            // ShowButton is assigned twice; both assignments set true.
            ShowButton = true;
            UseSerialPort = false;
            ShowButton = true;
            IsFastModeAvailable = true;
            TriggerDelayTimeMicroseconds = 20;
            this.BacklashValue = 10;

            this.xIsAvailable = true;
            this.xClosedLoopMode = false;
            this.xUseBacklash = false;
            this.xFactor = 1;
            this.xSpeedNormal = 5;
            this.xSpeedFast = 10;
            this.xSpeedJoystick = 10;
            this.xLimitSwitch = MicroscopeLimitSwitchType.NormallyClosed;
            this.xUnit = MicroscopeAxisUnit.microm;

            this.yIsAvailable = true;
            this.yClosedLoopMode = false;
            this.yUseBacklash = false;
            this.yFactor = 1;
            this.ySpeedNormal = 5;
            this.ySpeedFast = 10;
            this.ySpeedJoystick = 10;
            this.yLimitSwitch = MicroscopeLimitSwitchType.NormallyClosed;
            this.yUnit = MicroscopeAxisUnit.microm;

            this.zIsAvailable = true;
            this.zClosedLoopMode = true;
            this.zUseBacklash = false;
            this.zFactor = 1;
            this.zSpeedNormal = 2;
            this.zSpeedFast = 2;
            this.zSpeedJoystick = 1;
            this.zLimitSwitch = MicroscopeLimitSwitchType.NormallyOpened;
            this.zUnit = MicroscopeAxisUnit.microm;
        }

        /// <summary>
        /// Guid.Empty until Driver.SearchStages assigns a new Guid to a stage it finds.
        /// </summary>
        public Guid GUID = Guid.Empty;

        /// <summary>
        /// Stage.Open treats the values "Demo" and "None" as demo mode and makes no controller
        /// calls.
        /// </summary>
        public string CommunicationPort
        { get; set; }
        public bool IsDemoMode
        { get; set; }

        public bool UseSerialPort
        { get; set; }

        public string Model
        { get; set; }
        public string Serialnumber
        { get; set; }

        public bool ShowButton
        { get; set; }
        public bool IsFastModeAvailable
        { get; set; }
        public int TriggerDelayTimeMicroseconds
        { get; set; }
        public bool PowerSwitchesAvailable
        { get; set; }
        public bool AutofocusAvailable
        { get; set; }

        /// <summary>
        /// Stage.EnableAFC passes AFC_IP to the LF210 sensor's OpenPort.
        /// </summary>
        public bool AFCAvailable
        { get; set; }
        public string AFC_IP
        { get; set; }
        /// <summary>
        /// Used only in Raman wait mode. The laser is switched off while the focus loop waits for
        /// the external go-ahead, and switched on again afterwards.
        /// </summary>
        public bool AFC_RamanSwitchOffLaser = true;
        /// <summary>
        /// In microns. It is divided by 1000 and added to Z during the Raman wait. For example, 5
        /// moves Z by +0.005 mm.
        /// </summary>
        public double AFC_RamanOffset = 0;

        /// <summary>
        /// Stage.Open splits this on '\n' and sends each non-empty line to the controller.
        /// </summary>
        public string InitStrings = "";

        // Common Settings
        public int BacklashValue = 10;

        // X Axis Settings
        public bool xIsAvailable
        { get; set; }
        public bool xClosedLoopMode
        { get; set; }
        public bool xUseBacklash
        { get; set; }
        /// <summary>
        /// SetPositions multiplies the logical millimetres by this factor before adding the axis
        /// offset. For example, 10 mm with factor 2 is sent as 20 mm plus the offset.
        /// </summary>
        public double xFactor
        { get; set; }
        public MicroscopeLimitSwitchType xLimitSwitch
        { get; set; }
        public MicroscopeAxisUnit xUnit
        { get; set; }
        public double xSpeedNormal
        { get; set; }
        public double xSpeedFast
        { get; set; }
        /// <summary>
        /// Stage.Open uses this as the axis speed, and Stage.Close restores it before
        /// disconnecting.
        /// </summary>
        public double xSpeedJoystick
        { get; set; }

        // Y Axis Settings
        public bool yIsAvailable
        { get; set; }
        public bool yClosedLoopMode
        { get; set; }
        public bool yUseBacklash
        { get; set; }
        public double yFactor
        { get; set; }
        public MicroscopeLimitSwitchType yLimitSwitch
        { get; set; }
        public MicroscopeAxisUnit yUnit
        { get; set; }
        public double ySpeedNormal
        { get; set; }
        public double ySpeedFast
        { get; set; }
        public double ySpeedJoystick
        { get; set; }

        // Z Axis Settings
        public bool zIsAvailable
        { get; set; }
        public bool zClosedLoopMode
        { get; set; }
        public bool zUseBacklash
        { get; set; }
        public double zFactor
        { get; set; }
        public MicroscopeLimitSwitchType zLimitSwitch
        { get; set; }
        public MicroscopeAxisUnit zUnit
        { get; set; }
        public double zSpeedNormal
        { get; set; }
        public double zSpeedFast
        { get; set; }
        public double zSpeedJoystick
        { get; set; }
    }

}
