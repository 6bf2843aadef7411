/*
 * Connects the stage hardware to the host. The constructor replaces each host stage entry whose
 * driver name matches this driver with a concrete Stage built from that entry and its stored
 * settings. SearchStages probes every serial port, adds newly found stages whose serial number is
 * not yet listed, and closes the duplicates. Close copies every listed stage's settings into the
 * shared Global.Settings and writes them to disk, so stages found or changed during a session
 * persist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Library.IO.SerialPort;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;

namespace MotorizedStage
{
    public class Driver : DriverBase
    {
        private UnmanagedMemory memory = new UnmanagedMemory();

        public Driver()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'Märzhäuser' Stage Driver");

            // An index loop is used instead of foreach because the body replaces entries of the
            // host list in place at position i.
            for (int i = 0; i < PeldaRa.Library.Global.Hardware.MotorizedStages.Count; i++)
            {
                StageBase stageBase = PeldaRa.Library.Global.Hardware.MotorizedStages[i];

                if (stageBase.DriverName == DriverName)
                {
                    Stage stage = new Stage();
                    stage.Serialnumber = stageBase.Serialnumber;
                    stage.Settings.Serialnumber = stageBase.Serialnumber;
                    stage.ConnectionString = stageBase.ConnectionString;
                    stage.Settings.CommunicationPort = stageBase.ConnectionString;
                    stage.DriverName = this.DriverName;
                    stage.Name = stageBase.Name;
                    // Serial number and port are put into Settings before LoadSettings runs, and
                    // Model is read from Settings only after it.
                    stage.LoadSettings();
                    stage.GUID = stageBase.GUID;
                    stage.Model = stage.Settings.Model;
                    // Reduces to: mark the stage as demo when the application is not in demo mode
                    // and either the port is "Demo" or the stored settings ask for demo; e.g.
                    // application not in demo with port "Demo" sets the flag, while an application
                    // in demo mode leaves the flag untouched here.
                    if (!(
                        (!PeldaRa.Library.Global.application.IsDemoMode && stage.Settings.CommunicationPort != "Demo" && !stage.Settings.IsDemoMode) ||
                          PeldaRa.Library.Global.application.IsDemoMode
                         )) stage.IsDemoMode = true;
                    PeldaRa.Library.Global.Hardware.MotorizedStages[i] = stage;
                    MotorizedStages.Add(stage);

                }

            }
        }

        #region Properties
        public override string DriverName
        {
            get
            {

                return "Tango Driver";
            }
        }
        public override string Description
        {
            get { return "Driver for motorized Stage from Märzhäuser"; }
        }

        #endregion
        #region Methods

        public override bool Open()
        {

            return true;
        }

        public override bool Close()
        {

            // Clearing first leaves exactly one entry per current stage, so repeated Close calls
            // do not pile up duplicates.
            Global.Settings.Stages.Clear();
            foreach (Stage stage in MotorizedStages)
            {
                Global.Settings.Stages.Add(stage.Settings);
            }
            // Global.SaveSettings has no exception handling, so a write failure propagates out of
            // Close.
            Global.SaveSettings();

            return true;
        }
        public override List<StageBase> GetAvailableStages()
        {
            List<StageBase> ret = new List<StageBase>();

            foreach (Stage stage in MotorizedStages)
            {

            }


            return ret;

        }
        public override void SearchStages()
        {
            // Every listed stage is closed before probing but stays in the list, so it can still
            // match a newly found serial number below.
            foreach (Stage stage in MotorizedStages) stage.Close();




                foreach (string port in Port.GetPortNames())
                {
                    Stage stage = new Stage();
                    stage.Settings.CommunicationPort = port;

                    // Only ports where Open succeeds count as stages; for the others the new
                    // object is simply discarded.
                    if (stage.Open())
                    {
                        stage.ReadoutProperties();
                        stage.GUID = Guid.NewGuid();
                        stage.DriverName = DriverName;

                        stage.Settings.Serialnumber = stage.Serialnumber;
                        stage.Settings.Model = stage.Model;
                        stage.Settings.GUID = stage.GUID;
                        // Settings are saved before the duplicate check, so a stage found again
                        // also has its settings written with the new GUID.
                        stage.SaveSettings();
                        bool isAvailable = false;
                        foreach (Stage s in MotorizedStages)
                        {
                            // The serial number is the identity test: on a match the listed stage
                            // is kept and the newly opened one is closed, e.g. two ports reporting
                            // the same serial yield one entry.
                            if (s.Serialnumber == stage.Serialnumber)
                            {
                                isAvailable = true;
                                break;
                            }

                        }

                        if (!isAvailable) MotorizedStages.Add(stage);
                        else stage.Close();
                    }
                }
            
        }

        #endregion

    }
}
