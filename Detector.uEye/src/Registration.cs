using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

using PeldaRa.Document;

namespace Detector
{
    /// <summary>
    /// Main plug in class
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        #region Main

        /// <summary>
        /// Main method
        /// </summary>
        /// <returns></returns>
        public void main()
        {
            // check if we should run the key testing code
            if (Application.IsKeyAvailableWithoutCameraCheck == false)
                return;

            // register driver
            RegisterDriverDetectorPlugIn(new Driver());

            // Register acquisition method
            RegisteredPlugIn ok = RegisterPlugIn("IDS Imaging", "Standard", "CCD", "Imaging with IDS cameras", false, true, MethodAcquisition, null, PlugInType.Acquisition);
            // Shown in the main menu and usable without an open document.
            ok.ShowIn = PlugInType.Acquisition;
            ok.IsDocumentNeeded = false;
        }

        #endregion

        /// <summary>
        /// Image for plug in browser
        /// </summary>
        public override Image Icon
        {
            get 
            {
                return GetImageFromResource("Detector.control.png", double.NaN, double.NaN);
            }
        }

        #region Main Entry Acquisition handler

        /// <summary>
        /// Acquisition method
        /// The job to get data from detector is done here
        /// To access to the driver use the property:"PlugInBaseRegister.Application.Hardware.Detectors" that holds a list of all registered detectors
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="docWindow"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool MethodAcquisition(Document doc, IDocumentControl docWindow, Object data)
        {
            // The window is non-modal, so this returns at once and always reports success.
            ControlAcquisition ctrl = new ControlAcquisition();
            ctrl.Show();

            return true;
        }

     #endregion
    }

    /// <summary>
    /// Alle globalen Funktionen und Variablen des Plug-ins
    /// </summary>
    public static class Global
    {
        public    static Settings         Settings = new Settings();
        public    static Driver           Driver = null;
        public    static PeldaRa.Hardware.Hardware Hardware { get { return PeldaRa.Library.Global.Hardware; } }

        /// <summary>
        /// lädt die Einstellungen aus der Datei mit der Endung ".properties", falls vorhanden
        /// </summary>
        public static void LoadProperties()
        {
            // These files sit beside the plug-in assembly, unlike the per-camera files that live
            // in the cameras settings path.
            string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".properties");
            if (System.IO.File.Exists(filename))
                Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<Settings>(filename);
        }

        /// <summary>
        /// speichert die Einstellungen in der Datei mit der Endung ".properties"
        /// </summary>
        public static void SaveProperties()
        {
            string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".properties");

            PeldaRa.Library.Tools.XmlSerializationHelper.Serialize<Settings>(filename, Settings);
        }
        /// <summary>
        /// lädt die Einstellungen aus der Datei mit der Endung ".settings", falls vorhanden
        /// </summary>
        public static void LoadSettings()
        {
            // A corrupt settings file falls back to defaults; the properties load has no such
            // guard.
            try
            {
                string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".settings");
                if (System.IO.File.Exists(filename))
                    Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<Settings>(filename);
            }
            catch (Exception )
            {
                Settings = new Settings();

            }
        }

        /// <summary>
        /// speichert die Einstellungen in der Datei mit der Endung ".settings"
        /// </summary>
        public static void SaveSettings()
        {
            string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".settings");


            PeldaRa.Library.Tools.XmlSerializationHelper.Serialize<Settings>(filename, Settings);
        }
    }
}
