/*
 * Finds the uEye cameras connected to the system and wraps each one that is not in use in a
 * Detector with its camera handle and a name built from the serial number. When a detector of that
 * name is already known to the host hardware, its identity and display settings are copied over.
 * Open records this driver in the plug-in's global state and runs the enumeration. SearchDetectors
 * additionally opens each found detector, reads its properties from the hardware and saves them.
 */
using System;

using uEye;
using uEye.Types;
using uEye.Defines;
using uEye.Info;

using PeldaRa.Hardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;

namespace Detector
{
    /// <summary>
    /// Driver
    /// </summary>
    public class Driver : DetectorDriverBase
    {
        #region Constructor
        public Driver()
        {
            // Reports progress to the splash screen while the driver is constructed.
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'IDS' Driver");
        }

        #endregion

        /// <summary>
        /// 
        /// </summary>
        public override string DriverName
        {
            get
            {
                return "IDS Camera Driver";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override string Description
        {
            get
            {
                return "Driver for IDS Camera";
            }
        }

        #region Driver Open/Close

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override bool Open()
        {
            // Must run before any detector is used: it publishes this driver globally and builds
            // the detector list.
            Global.Driver = this;

            GetAvailableDetectors();

            return true;
        }
        
        public override bool Close()
        {
            Global.Driver = null;

            return true;
        }

        #endregion

        #region Basic Driver Methods

        #region Serch methods
        /// <summary>
        /// 
        /// </summary>
        public override void GetAvailableDetectors()
        {
            // Close all opened detectors
            try
            {
                // Previously found detectors are closed before the list is cleared; errors while
                // closing are ignored so enumeration still happens.
                foreach (Detector item in Detectors)
                {
                      item.Close();
                }
            }
            catch { }

            // Clear local detector list
            Detectors.Clear();

            try
            {
                // in this section we find running detectors
                CameraInformation[] cameraList;

                if (uEye.Info.Camera.GetCameraList(out cameraList) == Status.Success)
                {
                    foreach (CameraInformation detectorFound in cameraList)
                    {
                        // Cameras reported as in use are skipped, so they never appear in the
                        // list.
                        if (detectorFound.InUse == false)
                        {
                            // new created detector instance
                            Detector nDetector = new Detector();
                            // The UseDeviceID flag makes the number be read as the device ID
                            // reported in the enumeration, not as a user-assigned camera ID.
                            nDetector.cam = new uEye.Camera((int)detectorFound.DeviceID | (int)DeviceEnumeration.UseDeviceID);

                            // Init new instance parameters
                            nDetector.Name = "uEye_" + detectorFound.SerialNumber;

                            // Add new Detector to the base list
                            Detectors.Add(nDetector);

                            // is detector in peldara.application.hardware.detectors
                            DetectorBase savedDetector = null;
                            // Matching is by name only, so a camera keeps its stored identity as
                            // long as its serial number is the same.
                            foreach (DetectorBase tvDetector in Application.Hardware.Detectors)
                            {
                                if (tvDetector.Name == nDetector.Name)
                                {
                                    savedDetector = tvDetector;
                                    break;
                                }
                            }

                            // The identity and layout of the known detector are copied, while the
                            // camera handle and name stay those of the new instance.
                            if (savedDetector != null)
                            {
                                // copy variables
                                nDetector.GUID = savedDetector.GUID;
                                nDetector.DriverName = this.DriverName;
                                nDetector.SerialNumber = savedDetector.SerialNumber;
                                nDetector.DetectorType = savedDetector.DetectorType;
                                nDetector.Size = savedDetector.Size;
                                nDetector.Usage = savedDetector.Usage;
                                nDetector.DisplayName = savedDetector.DisplayName;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Enumeration errors are swallowed; the list then holds whatever was added before
                // the failure.
                string err = ex.Message;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override void SearchDetectors()
        {
            // Close all opened detectors
            foreach (Detector item in Detectors)
            {
                if(item.IsOpen)
                    item.Close();
            }

            GetAvailableDetectors();

            // Get unknown parameters of the new created and found detector
            foreach (Detector item in Detectors)
            {
                // Only detectors that open successfully get their properties refreshed; a
                // successful open already loaded properties, and those are replaced by a fresh
                // hardware readout that is then written to the properties file.
                if (item.Open())
                {
                    item.DisplayName = item.Name;
                    item.Properties = DetectorProperties.ReadoutFromDetector(item);

                    item.SaveProperties();
                }
            }
        }
        #endregion

        #endregion
    }
}
