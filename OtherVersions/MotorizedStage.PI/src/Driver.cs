/*
 * Plugin driver for a serial-port piezo stage controller, plus the shared settings storage it
 * uses. At construction the driver walks the application's global stage list and swaps each entry
 * carrying its DriverName for a PI.Stage built from that entry, loading that stage's per-serial
 * settings file. SearchStages instead finds stages by trying to open every serial port, saving
 * settings for each one that answers and keeping one stage per serial number. Close gathers each
 * stage's StageSettings into Global.Settings and writes them to one XML file in the same plugin
 * settings folder. Global supplies the file-name rule that both kinds of file share.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Library.Tools;
using System.IO;
using System.Windows.Controls;
using PeldaRa.Library.IO.SerialPort;

namespace MotorizedStage.PI
{
    #region Globals
    public static class Global
    {
        /// <summary>
        /// Returns only the file name of the executing assembly, e.g. "Foo.dll" for a full path
        /// ending in that name; the settings file names are derived from it.
        /// </summary>
        public static string GetAssemblyName()
        {
            string _filename = System.Reflection.Assembly.GetExecutingAssembly().Location;

            FileInfo _fileInfo = new FileInfo(_filename);
            return _fileInfo.Name;
        }

        /// <summary>
        /// Holds the combined settings written by Close; LoadSettings replaces the whole object
        /// when the file exists and otherwise keeps the current one.
        /// </summary>
        public static Settings Settings = new Settings();

        public static void LoadSettings()
        {
            // Swaps the .dll extension for .xml, so "Foo.dll" maps to SettingsPluginsPath +
            // "Foo.xml".
            string _filename = PeldaRa.Library.Global.SettingsPluginsPath + Global.GetAssemblyName().Replace(".dll", ".xml");
            if (File.Exists(_filename)) Settings = XmlSerializationHelper.Deserialize<Settings>(_filename);
        }

        public static void SaveSettings()
        {
            string _filename = PeldaRa.Library.Global.SettingsPluginsPath + Global.GetAssemblyName().Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize<Settings>(_filename, Settings);
        }
    }
    #endregion

    #region XMLFiles
    public class Settings
    {
        public List<StageSettings> Stages = new List<StageSettings>();

        public Settings()
        {
        }
    }
    #endregion

    #region Driver
    public class Driver : DriverBase
    {
        #region member
        UnmanagedMemory memory = new UnmanagedMemory();
        #endregion

        public Driver()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'PI E727' Stage Driver");

            // Matching entries are replaced in place by index, so the global list keeps its order
            // and stages of other drivers are left as they are.
            for (int i = 0; i < PeldaRa.Library.Global.Hardware.MotorizedStages.Count; i++)
            {
                PeldaRa.Library.PlugInSystem.MotorizedStage.StageBase stagebase = PeldaRa.Library.Global.Hardware.MotorizedStages[i];

                if (stagebase.DriverName == DriverName)
                {
                    PI.Stage stage = new Stage();

                    stage.Serialnumber = stagebase.Serialnumber;
                    stage.Settings.Serialnumber = stagebase.Serialnumber;
                    stage.ConnectionString = stagebase.ConnectionString;
                    stage.Settings.CommunicationPort = stagebase.ConnectionString;
                    stage.DriverName = this.DriverName;
                    stage.Name = stagebase.Name;
                    // If a file exists for this serial number, LoadSettings replaces
                    // stage.Settings, so the serial and port just assigned are kept only if the
                    // file holds them; GUID is set afterwards and Model is read from the loaded
                    // settings.
                    stage.LoadSettings();
                    stage.GUID = stagebase.GUID;
                    stage.Model = stage.Settings.Model;
                    
                    // Demo mode is decided from the port in the settings as they stand after
                    // loading.
                    if (stage.Settings.CommunicationPort == "Demo") stage.IsDemoMode = true;

                    PeldaRa.Library.Global.Hardware.MotorizedStages[i] = stage;
                    this.MotorizedStages.Add(stage);
                }
            }
        }

        public override string DriverName
        {
            get { return "PI Driver"; }
        }

        public override string Description
        {
            get { return "Driver for piezo Stage from PI"; }
        }

        public override bool Open()
        {
            return true;
        }

        public override bool Close()
        {
            // The list is rebuilt from scratch, so afterwards Global.Settings holds exactly the
            // settings objects of the current stages, in list order.
            Global.Settings.Stages.Clear();
            foreach (Stage _stage in MotorizedStages)
            {
                Global.Settings.Stages.Add(_stage.Settings);
            }

            Global.SaveSettings();

            return true;
        }

        public override List<StageBase> GetAvailableStages()
        {
            List<StageBase> l = new List<StageBase>();
            foreach (Stage _stage in MotorizedStages)
            {
            }
            return l;
        }

        public override void SearchStages()
        {
            // Existing stages are closed and dropped; the list is then filled only from ports that
            // answer.
            foreach (Stage _stage in MotorizedStages)
                _stage.Close();
            MotorizedStages.Clear();

            foreach (Stage _stage in MotorizedStages)
                _stage.Close();


            foreach (string port in PeldaRa.Library.IO.SerialPort.Port.GetPortNames())
            {
                PI.Stage stage = new PI.Stage();

                stage.Settings.CommunicationPort = port;
                // Open succeeds only if the port connects and the identification string contains
                // the expected markers; ports that fail are skipped.
                if (stage.Open())
                {
                    stage.ReadoutProperties();

                    stage.GUID = Guid.NewGuid();
                    stage.DriverName = this.DriverName;
                    stage.Settings.Serialnumber = stage.Serialnumber;
                    stage.Settings.Model = stage.Model;
                    stage.Settings.GUID = stage.GUID;

                    // Settings are saved under the serial number before the duplicate check, so a
                    // stage found again on a second port still overwrites the same file.
                    stage.SaveSettings();

                    // Duplicates are matched by serial number; the first port reporting a serial
                    // wins, and later matches are closed.
                    bool found = false;
                    foreach (Stage _stage in MotorizedStages)
                    {
                        if (_stage.Serialnumber == stage.Serialnumber)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found) MotorizedStages.Add(stage);
                    else stage.Close();
                }
            }
        }
    }
    #endregion
}
