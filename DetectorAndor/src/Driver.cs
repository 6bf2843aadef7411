/*
 * Connects Andor cameras to the host's detector framework through one SDK object held in a static
 * field, so every Driver instance shares it. Open initializes the SDK, loads the plug-in's global
 * settings and lists the cameras. GetAvailableDetectors walks the camera indices and selects and
 * initializes each handle. For each one it builds a Detector named from head model and serial
 * number, and copies saved identity from the host's detector database when the names match.
 * SearchDetectors lists the cameras again, then has each detector read its properties and save its
 * settings. Status of each step goes to andor_logfile.txt, which Open deletes first.
 */
using ATMCD64CS;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PeldaRa;

namespace DetectorAndor
{
    /// <summary>
    /// Driver class for Detectors from Andor
    /// </summary>
    public class Driver : PeldaRa.Hardware.Detector.DetectorDriverBase
    {
        #region properties
        /// <summary>
        /// SDK for 'Andor Detectors'
        /// </summary>
        public static ATMCD64CS.AndorSDK andor = new ATMCD64CS.AndorSDK();

        /// <summary>
        /// Override 'DriverName'
        /// </summary>
        public override string DriverName { get { return "Andor Driver"; } }

        /// <summary>
        /// Override 'Description'
        /// </summary>
        public override string Description { get { return "Driver for Andor Cameras"; } }

        #endregion

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public Driver() : base()
        {
            // Building a Driver, as Registration.main does, shows this text on the host's splash
            // window.
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'Andor' Driver");
        }
        #endregion

        #region methods
        /// <summary>
        /// Override 'Open'
        /// </summary>
        /// <returns>true if successful</returns>
        public override bool Open()
        {
            // Clear Logfile
            try
            {
                // Deleting the log on each Open keeps it to the current session; any exception
                // here, such as a locked file, is ignored.
                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "PlugIns\\andor_logfile.txt");
            }
            catch (Exception) { };

            try
            {
                // Initialize runs before the IsOpen check, so a repeated Open still calls the SDK
                // and returns true without reloading settings or listing cameras again.
                uint result = andor.Initialize(null);
                if (result == (uint)AndorSDK.DRV_SUCCESS)
                {
                    // Wichtig: Falls die Kamera schon offen ist nicht alles neu Intialisieren
                    if (IsOpen) return true;

                    // Load Settings
                    Global.LoadSettings();

                    // ask for available Devices
                    GetAvailableDetectors();

                    // Is open
                    IsOpen = true;
                    return true;
                }
                // A non-success SDK code gives false with no message to the user, unlike the
                // exception path below.
                return false;
            }
            catch (Exception ex)
            {
                // Exceptions from the SDK, settings loading or enumeration are shown as a UI
                // message, and IsOpen keeps its previous value.
                Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Error 'Open Driver'", ex.Message, DriverName);
                return false;
            }
        }

        /// <summary>
        /// Override 'Close'
        /// </summary>
        /// <returns>true if successful</returns>
        public override bool Close()
        {
            // The ShutDown result is not checked, so Close reports success whatever the SDK
            // returns.
            andor.ShutDown();
            IsOpen = false;
            return true;
        }

        /// <summary>
        /// Override 'GetAvailableDetectors'
        /// </summary>
        public override void GetAvailableDetectors()
        {
            // Close all known Detectors
            foreach (Detector detector in Detectors) detector.Close();

            // The old detectors are closed before the list is emptied, so enumeration always
            // rebuilds the list from scratch.
            Detectors.Clear();

            int numCameras = 0;
            // If this call leaves numCameras at 0, the loop below does not run and Detectors stays
            // empty.
            andor.GetAvailableCameras(ref numCameras);
            Logfile.AddString("andor_logfile.txt", String.Format("numCameras: {0}", numCameras));

            if (numCameras > 0)
            {
                int handle;
                for (int camNum = 0; camNum < numCameras; camNum++)
                {
                    // The handle is reset for each index; when GetCameraHandle fails, that index
                    // is skipped, so Detectors can hold fewer entries than numCameras.
                    handle = -1;
                    uint result = andor.GetCameraHandle(camNum, ref handle);
                    if (result == (uint)AndorSDK.DRV_SUCCESS)
                    {
                        Logfile.AddString("andor_logfile.txt", String.Format("handle ({0}): {1} - ok", camNum, handle));

                        result = andor.SetCurrentCamera(handle);
                        // The result from SetCurrentCamera is overwritten here, so the status
                        // logged as SetCurrentCamera is really the Initialize result.
                        result = andor.Initialize(null);
                        if (result == (uint)AndorSDK.DRV_SUCCESS)
                            Logfile.AddString("andor_logfile.txt", String.Format("SetCurrentCamera ({0}) - ok", handle));
                        else
                            Logfile.AddString("andor_logfile.txt", String.Format("SetCurrentCamera ({0}) - fault", handle));

                        // A failed serial lookup is only logged; the detector is still created
                        // with whatever value serialNumber holds, -1 if the SDK left it untouched.
                        int serialNumber = -1;
                        result = andor.GetCameraSerialNumber(ref serialNumber);
                        if (result == (uint)AndorSDK.DRV_SUCCESS)
                            Logfile.AddString("andor_logfile.txt", String.Format("serialNumber ({0}): {1} - ok", handle, serialNumber));
                        else
                            Logfile.AddString("andor_logfile.txt", String.Format("serialNumber ({0}): {1} - fault", handle, serialNumber));

                        String headmodel = "";
                        result = andor.GetHeadModel(ref headmodel);
                        // For serial 1234 the name becomes "Andor_<headmodel>_1234"; this string
                        // is the key for the database lookup below, so changing its format stops
                        // matches with detectors saved earlier.
                        String name = String.Format("Andor_{0}_{1}", headmodel, serialNumber);
                        if (result == (uint)AndorSDK.DRV_SUCCESS)
                            Logfile.AddString("andor_logfile.txt", String.Format("GetHeadModel ({0}): {1} - ok", handle, headmodel));
                        else
                            Logfile.AddString("andor_logfile.txt", String.Format("GetHeadModel ({0}): {1} - fault", handle, headmodel));

                        Detector detector = new Detector();
                        detector.handle = handle;
                        detector.SerialNumber = serialNumber.ToString();
                        detector.Name = name;
                        detector.Type = headmodel;

                        detector.Parent = this;
                        detector.DisplayName = detector.Name;

                        // check database if we have information
                        PeldaRa.Hardware.Detector.DetectorBase detectorDatabase = null;
                        // Linear search with exact name comparison; the first match wins.
                        foreach (PeldaRa.Hardware.Detector.DetectorBase d in Application.Hardware.Detectors)
                        {
                            if (d.Name == detector.Name)
                            {
                                detectorDatabase = d;
                                break;
                            }
                        }

                        if (detectorDatabase != null)
                        {
                            // A database match overrides the GUID, serial number, type, size,
                            // usage and display name; without one, the detector keeps the values
                            // read from the SDK.
                            detector.GUID = detectorDatabase.GUID;
                            detector.DriverName = DriverName;
                            detector.SerialNumber = detectorDatabase.SerialNumber;
                            detector.DetectorType = detectorDatabase.DetectorType;
                            detector.Size = detectorDatabase.Size;

                            detector.Usage = detectorDatabase.Usage;
                            detector.DisplayName = detectorDatabase.DisplayName;
                        }

                        Detectors.Add(detector);
                    }
                }
            }
        }

        /// <summary>
        /// Override 'SearchDetector'
        /// </summary>
        public override void SearchDetectors()
        {
            // Close all open Detectors
            foreach (Detector detector in Detectors)
            {
                // Only open detectors are closed here; GetAvailableDetectors then closes every
                // listed detector again before clearing the list.
                if (detector.IsOpen)
                    detector.Close();
            }

            // Detectors
            GetAvailableDetectors();

            // Detectors
            foreach (Detector detector in Detectors)
            {
                Logfile.AddString("andor_logfile.txt", String.Format("SearchDetectors ({0}) - Before Open", detector.handle));

                Logfile.AddString("andor_logfile.txt", String.Format("SearchDetectors - Cam is Open"));

                // Resetting DisplayName to Name drops any display name copied from the database
                // during enumeration.
                detector.DisplayName = detector.Name;

                // Readout Properties aus der Kamera 
                detector.ReadoutProperties();
                Logfile.AddString("andor_logfile.txt", String.Format("ReadoutProperties - ok"));

                // Settings that are not already saved by database have
                // to be saved the first time.
                detector.SaveSettings();
                Logfile.AddString("andor_logfile.txt", String.Format("SaveSettings - ok"));            
            }

        }
        #endregion
    }
}
