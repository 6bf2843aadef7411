/*
 * Wraps the PiCam camera library as a detector driver. The constructor starts the library, and
 * Open succeeds only once the library reports itself initialized; it then loads settings and
 * builds the detector list. GetAvailableDetectors closes and clears the current detectors and
 * lists the connected camera IDs, adding three demo cameras for a super-admin when none are found.
 * It creates one Detector per camera and copies saved identity and settings from any application
 * detector with the same name. SearchDetectors rebuilds that list, then opens each detector to
 * read its properties and save them. Close marks the driver closed and shuts the library down.
 */
using DetectorPiCam.Classes;
using TorleTo.Interop.PI;
using PicamError = TorleTo.Interop.PI.PicamError;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.Math;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using static DetectorPiCam.PiCam;
using static PeldaRa.Library.Global;

namespace DetectorPiCam
{
    public class Driver : DetectorDriverBase
    {
        /// <summary>
        /// Holds unmanaged allocations for this driver; SearchForCameras releases them all at once
        /// through FreeAll.
        /// </summary>
        UnmanagedMemory memory = new UnmanagedMemory();
        PicamCameraID? DemoCameraID = null;

        public Driver() : base()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'PiCam' Driver");
            // The library is started here so that Open can later decide success by asking whether
            // it is initialized.
            DetectorPiCam.PiCam.InitializeLibrary();
        }

        public override string DriverName => "PiCam Driver";
        /// <summary>
        /// Open the driver.
        /// </summary>
        /// <returns>True or False</returns>
        public override bool Open()
        {
            try
            {
                PicamError e = PI.NativeMethods.Initialize();
                // Success depends on the library's initialized state; the code returned by
                // Initialize plays no part in the decision.
                if (PiCam.IsLibraryInitialized())
                {
                    // A second Open on an already open driver returns true without reloading
                    // settings or rescanning cameras.
                    if (IsOpen) return true;
                    Global.LoadSettings();
                    GetAvailableDetectors();
                    IsOpen = true;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Errors are shown to the user instead of being thrown, so the caller only sees
                // false.
                Application.UserInterface.AddMessage(SystemIcons.Error, "Error 'Open Driver'", ex.Message, DriverName);
                return false;
            }
        }

        public override bool Close()
        {
            // IsOpen is cleared first, so the driver reports closed even if uninitializing throws
            // and Close returns false.
            IsOpen = false;
            try
            {
                PiCam.UninitializeLibrary();
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Get all available detectors which are connected to the computer.
        /// </summary>
        public override void GetAvailableDetectors()
        {
            bool isDemoCamera = false;

            // Failures while closing old detectors are ignored so the list can still be cleared
            // and rebuilt.
            try
            {
                foreach (Detector detector in Detectors)
                    detector.Close();
            }
            catch { }
            
            Detectors.Clear();

            //Get demo cameras if wanted
            List<PicamModel> demoCameras = PiCam.GetAvailableDemoCameraModels();

            List<PicamCameraID> availableCameras = PiCam.GetAvailableCameraIDs();
            // Demo cameras are connected only when no camera was found and the user is a
            // super-admin. The IDs are fetched again afterwards so the demo cameras are included.
            if (availableCameras.Count == 0 && Application.UserLevel == UserLevels.SuperAdmin) // add demo camera
            {
                isDemoCamera = true;
                PiCam.ConnectDemoCamera(PicamModel.PicamModel_Pixis1024BRExcelon, "0008675306");
                PiCam.ConnectDemoCamera(PicamModel.PicamModel_Pylon1024BExcelon, "0008675309");
                PiCam.ConnectDemoCamera(PicamModel.PicamModel_PIMax41024BEM, "0008675307");
            }
            availableCameras = PiCam.GetAvailableCameraIDs();

            if (availableCameras.Count > 0)
            {
                foreach (PicamCameraID camerasID in availableCameras)
                {
                    string cameraName;

                    PicamModel model = camerasID.model;
                    // For example, a camera with model PicamModel_Pixis1024BRExcelon and serial
                    // 0008675306 gets the name "PicamModel_Pixis1024BRExcelon_0008675306".
                    cameraName = model.ToString() + "_" + camerasID.serial_number;

                    if (cameraName != null)
                    {

                        DetectorBase detectorExist = null;

                        // Matching is by name against every detector the application knows. The
                        // first match supplies the GUID, usage, display name and other saved
                        // values.
                        foreach (DetectorBase det in Application.Hardware.Detectors)
                        {
                            if (det.Name == cameraName)
                            {
                                detectorExist = det;
                                break;
                            }
                        }
                        //Add Detector
                        Detector detector = new Detector()
                        {
                            Name = cameraName,
                            Parent = this,
                            cameraID = camerasID
                        };

                        if (detectorExist != null)
                        {
                            detector.GUID = detectorExist.GUID;
                            detector.DriverName = detectorExist.DriverName;
                            detector.SerialNumber = detectorExist.SerialNumber;
                            detector.DetectorType = detectorExist.DetectorType;
                            detector.Size = detectorExist.Size;
                            detector.OpenAtStartup = detectorExist.OpenAtStartup;
                            detector.Usage = detectorExist.Usage;
                            detector.DisplayName = detectorExist.DisplayName;
                        }

                        // Each detector gets its demo flag only from whether its name contains
                        // "Demo".
                        if (detector.Name.Contains("Demo"))
                            detector.isDemoCamera = true;
                    
                        Detectors.Add(detector);
                    }
                }
            }
        }

        /// <summary>
        /// Search for detectors
        /// </summary>
        public override void SearchDetectors()
        {
            // Open detectors are closed before the list is rebuilt, because GetAvailableDetectors
            // replaces every entry.
            foreach (Detector detector in Detectors)
            {
                if (detector.IsOpen)
                    detector.Close();
            }
            GetAvailableDetectors();
            foreach (Detector detector in Detectors)
            {
                // Only detectors that open are set up. For those, DisplayName is reset to Name,
                // which replaces any display name copied from a saved detector, and the properties
                // read from the hardware are saved.
                if (detector.Open()) // setup detector
                {
                    detector.DisplayName = detector.Name;

                    detector.Properties = DetectorPiCam.Classes.Properties.ReadoutFromDetector(detector);
                    detector.SaveSettings();
                }

            }
        }

        void SearchForCameras()
        {
            // Clears the list without closing the detectors and frees all unmanaged memory held by
            // the driver.
            Detectors.Clear();
            memory.FreeAll();
        }
    }
}
