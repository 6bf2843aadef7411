/*
 * Creates and manages Stage objects for this driver. The constructor takes over matching entries
 * of the global hardware stage list. It replaces each one with a Stage built from that entry and
 * from its per-serial settings file. SearchStages closes and drops the current stages, then
 * collects serial port names plus USB enumeration results. It tries to open a Stage on each and
 * keeps only stages whose serial number is new. Close copies every stage's settings into the
 * global settings and saves them, so it should run after all stages are final.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using MotorizedStage.PI;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;

namespace MotorizedStage.PI
{
    public class Driver : DriverBase
    {
        UnmanagedMemory memory = new UnmanagedMemory();

        public Driver()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'PI' Stage Driver");

            // An index loop is used because entry i is replaced in place in the same list.
            for (Int32 i = 0; i < PeldaRa.Library.Global.Hardware.MotorizedStages.Count; i++)
            {
                StageBase st = PeldaRa.Library.Global.Hardware.MotorizedStages[i];

                // Only entries whose DriverName equals this driver's name are taken over; other
                // entries stay as they are.
                if (st.DriverName == DriverName)
                {
                    Stage stage = new Stage();
                    stage.Serialnumber = st.Serialnumber;
                    // Settings.Serialnumber must be set before LoadSettings, because the settings
                    // file name is built from it.
                    stage.Settings.Serialnumber = st.Serialnumber;
                    stage.ConnectionString = st.ConnectionString;
                    stage.Settings.CommunicationPort = st.ConnectionString;
                    
                    stage.DriverName = DriverName;
                    stage.Name = st.Name;
                    // If the per-serial file exists, LoadSettings replaces the whole Settings
                    // object, including the port set just above. Model is therefore read from the
                    // loaded settings afterwards.
                    stage.LoadSettings();
                    stage.GUID = st.GUID; 
                    stage.Model = stage.Settings.Model;

                    // This checks the port from the loaded file if one existed; otherwise it is
                    // the connection string copied above.
                    if(stage.Settings.CommunicationPort == "Demo")
                        stage.IsDemoMode = true;

                    // The global entry now points to this Stage, so the rest of the program works
                    // with the driver's object.
                    PeldaRa.Library.Global.Hardware.MotorizedStages[i] = stage;
                    MotorizedStages.Add(stage);
                }
            }
        }

        public override string DriverName
        {
            get
            {
                return "PI Driver";
            }
        }

        public override string Description
        {
            get
            {
                return "Driver for piezo Stage from PI";
            }
        }

        public override Boolean Open()
        {

            return true;
        }

        public override bool Close()
        {
            // Clearing first makes the saved list match the current stages exactly, in their
            // order.
            Global.Settings.Stages.Clear();

            foreach (Stage st in MotorizedStages)
            {
                Global.Settings.Stages.Add(st.Settings);
            }
            Global.SaveSettings();

                return true;
        }

        public override List<StageBase> GetAvailableStages()
        {
            List<StageBase> stages = new List<StageBase>();

            foreach (Stage stage in MotorizedStages)
            {

            }
            
            return stages;
        }


        public override void SearchStages()
        {
            try
            {
                // Each stage is closed before the list is cleared, so its connection is released
                // before the same port is probed again.
                foreach (Stage stage in MotorizedStages)
                    stage.Close();
                MotorizedStages.Clear();

                foreach (Stage stage in MotorizedStages)
                    stage.Close();

                StringBuilder sb = new StringBuilder(1024);
                wrapper.GCS2_64.EnumerateUSB(sb, 1024, "PI");
                string s = sb.ToString();
                List<String> portNames = new List<string>(PeldaRa.Library.IO.SerialPort.Port.GetPortNames());
                
                if (!String.IsNullOrEmpty(s))
                {
                    // Splitting on CR and LF separately leaves empty entries; for example "A\r\nB"
                    // gives "A", "", "B". The empty check drops them, and trailing spaces are
                    // trimmed.
                    String[] searchResults = s.Split(new char[] { '\r', '\n' });
                    foreach (String ses in searchResults)
                    {
                        if(!String.IsNullOrEmpty(ses))
                            portNames.Add(ses.TrimEnd(' '));
                    }
                }
                
                // Serial port names come first, then USB results. Stage.Open connects by RS232
                // when the name starts with "com" and by USB otherwise.
                foreach (string st in portNames)
                {
                    Stage stage = new Stage();
                    stage.Settings.CommunicationPort = st;
                    if (stage.Open())
                    {
                        // ReadoutProperties fills Model and Serialnumber from the identification
                        // reply. They are copied into Settings and saved to that serial's file
                        // before the duplicate check.
                        stage.ReadoutProperties();
                        stage.GUID = Guid.NewGuid();
                        stage.DriverName = DriverName;
                        stage.Settings.Serialnumber = stage.Serialnumber;
                        stage.Settings.Model = stage.Model;
                        stage.Settings.GUID = stage.GUID;
                        stage.SaveSettings();
                        bool exists = false;
                        // Stages are matched by serial number, so a device found both as a serial
                        // port and over USB is kept once. The later connection is closed.
                        foreach (Stage st1 in MotorizedStages)
                        {
                            if (st1.Serialnumber == stage.Serialnumber)
                            {
                                exists = true;
                                break;
                            }
                        }
                        if (!exists)
                        {
                            // ShowButton is set only on stages that are newly added.
                            stage.ShowButton = true;
                            MotorizedStages.Add(stage);
                        }
                        else
                            stage.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception ends the search with a message box. Stages added before it stay in
                // the list.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
