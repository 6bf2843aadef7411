using System;
using System.Collections.Generic;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;

namespace MotorizedStage.Custom
{
    public class Driver : DriverBase
    {
        private UnmanagedMemory memory = new UnmanagedMemory();

        /// <summary>
        /// Create driver and register the configured custom stages
        /// </summary>
        public Driver()
            : base()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'Custom-Stage' Driver");

            // Register stages
            for (int x = 0; x < PeldaRa.Library.Global.Hardware.MotorizedStages.Count; x++)
            {
                var stage = PeldaRa.Library.Global.Hardware.MotorizedStages[x];
                // Only stages registered under this driver's name are replaced by Stage instances,
                // in place, so their list position is kept.
                if (stage.DriverName == this.DriverName)
                {
                    Stage newStage = new Stage();
                    newStage.Serialnumber = stage.Serialnumber;
                    // Port and serial number are copied into Settings before LoadSettings, since
                    // they form the settings file name.
                    newStage.Settings.Serialnumber = stage.Serialnumber;
                    newStage.ConnectionString = stage.ConnectionString;
                    newStage.Settings.CommunicationPort = stage.ConnectionString;
                    newStage.DriverName = this.DriverName;
                    newStage.Name = stage.Name;
                    newStage.LoadSettings();
                    newStage.GUID = stage.GUID;
                    // Model is taken after loading, so it comes from the saved file when one
                    // exists.
                    newStage.Model = newStage.Settings.Model;

                    PeldaRa.Library.Global.Hardware.MotorizedStages[x] = newStage;
                    MotorizedStages.Add(newStage);
                }
            }
        }

        /// <summary>
        /// Get the name of this Driver
        /// </summary>
        public override string DriverName
        {
            get { return "Custom Stage Driver"; }
        }

        /// <summary>
        /// Get the description of this Driver
        /// </summary>
        public override string Description
        {
            get { return "Driver for custom defined stages"; }
        }

        /// <summary>
        /// Open the driver to provide the stage(s)
        /// </summary>
        /// <returns>true if OS, HW, and DLL support the stage(s)</returns>
        public override bool Open()
        {
            return true;
        }

        /// <summary>
        /// Close the driver
        /// </summary>
        /// <returns></returns>
        public override bool Close()
        {
            return true;
        }

        /// <summary>
        /// Get a list of available stages, that are not initialized yet
        /// </summary>
        /// <returns>List of stages</returns>
        public override List<StageBase> GetAvailableStages()
        {
            List<StageBase> list = new List<StageBase>();
            return list;
        }


        /// <summary>
        /// Search/Load stages
        /// </summary>
        public override void SearchStages()
        {
        }

        /// <summary>
        /// Create a new stage by specifying the settings
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public override StageBase CreateNewStage(string name)
        {
            Stage newStage = new Stage()
            {
                ConnectionString = string.Format("Custom{0}",MotorizedStages.Count+1),
                GUID = Guid.NewGuid(),
                DriverName = this.DriverName,
                Model = "Custom Stage"
            };
            newStage.Serialnumber = newStage.ConnectionString;
            newStage.Settings.CommunicationPort = newStage.ConnectionString;
            newStage.Settings.Serialnumber = newStage.Serialnumber;
            newStage.Settings.Model = "Custom Stage";
            newStage.Settings.GUID = newStage.GUID;
            // Saved at once so the stage's settings file exists for the next LoadSettings.
            newStage.SaveSettings();
            return newStage;
        }
    }
}
