/*
 * Registers the custom stage driver with the plug-in host and keeps plug-in-wide state: the stage
 * used for autofocus moves and a settings object stored as XML beside the assembly.
 * Global.LoadSettings replaces Settings from that file when it exists, and SaveSettings writes the
 * current object back to the same path. StageSettings holds one stage's port, model, serial number
 * and button flags. For each axis it also holds the source device, the axis index and the motor
 * calibration that Stage.Open reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Library.Tools;

namespace MotorizedStage.Custom
{
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            RegisterDriverMotorizedStagePlugIn(new Driver());
        }

    }
    public static class Global
    {
        /// <summary>
        /// Stage's FCS methods move this stage's z axis under its lockObject; while it is null,
        /// GetZPosition returns NaN and SetZPosition returns false.
        /// </summary>
        public static Stage AFC_Stage=null;

        public static Settings Settings = new Settings();
        public static void LoadSettings()
        {
            // One shared file for the plug-in, e.g. "Plugin.dll" becomes "Plugin.xml"; a missing
            // file keeps defaults.
            string fileName = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (System.IO.File.Exists(fileName))
            {
                // The whole object is replaced, so any stage entries held in memory before loading
                // are dropped.
                Settings = XmlSerializationHelper.Deserialize<Settings>(fileName);
            }
        }

        public static void SaveSettings()
        {
            string fileName = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize<Settings>(fileName, Settings);
        }
    }
    public class Settings
    {
        public List<StageSettings> Stages = new List<StageSettings>();
    }
    public class StageSettings
    {
        public Guid GUID = Guid.Empty;
        /// <summary>
        /// Defaults apply to new stages and to fields absent from an older XML file, leaving all
        /// three axes available.
        /// </summary>
        public StageSettings()
        {
            UseSerialPort = false;
            ShowButton = true;
            ShowWobble = false;
            xIsAvailable = true;
            yIsAvailable = true;
            zIsAvailable = true;
        }
        public string CommunicationPort { get; set; }

        public bool UseSerialPort { get; set; }

        public string Model { get; set; }

        public string Serialnumber { get; set; }

        public bool ShowButton { get; set; }

        public bool ShowWobble { get; set; }

        public bool xIsAvailable { get; set; }
        /// <summary>
        /// Stage.Open first looks this ID up as a stage GUID, then as a power-board motor ID; if
        /// neither matches, the axis is marked unavailable whatever xIsAvailable says.
        /// </summary>
        public string xDevice { get; set; }

        /// <summary>
        /// 0 means an unconnected axis; 1, 2, 3 pick the source stage's x, y, z.
        /// </summary>
        public int xDeviceAxisIndex { get; set; }

        /// <summary>
        /// Used only when the axis resolves to a power-board motor, together with
        /// xZeroPositionOffset.
        /// </summary>
        public int xStepsPerMillimeter { get; set; }

        public int xZeroPositionOffset { get; set; }

        public bool yIsAvailable { get; set; }
        public string yDevice { get; set; }

        public int yDeviceAxisIndex { get; set; }

        public int yStepsPerMillimeter { get; set; }

        public int yZeroPositionOffset { get; set; }

        public bool zIsAvailable { get; set; }
        public string zDevice { get; set; }

        public int zDeviceAxisIndex { get; set; }

        public bool zAutofocusAvailable { get; set; }

        public int zStepsPerMillimeter { get; set; }

        public int zZeroPositionOffset { get; set; }
    }
}
