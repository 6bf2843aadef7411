/*
 * Connects Andor cameras to the host detector framework. Open initialises both SDK libraries,
 * loads the plug-in settings and enumerates cameras, and Close finalises both libraries.
 * GetAvailableDetectors opens each device by index only long enough to read its serial number and
 * model, then builds a Detector for it. It copies identity and usage from any matching detector
 * the application already knows, then closes the camera again. SearchDetectors closes open
 * detectors, re-enumerates, and opens each detector to read its properties and save its settings.
 * IsOpen is the flag that Open checks and sets and that Close clears.
 */
using PeldaRa.Hardware.Detector;
using System;
using System.IO;
using System.Text;
using System.Drawing;

using PeldaRa;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using File = System.IO.File;

namespace DetectorAndorCMOS
{
    public class Driver : DetectorDriverBase
    {
        /// <summary>
        /// Reports driver initialisation to the splash window when the driver is constructed.
        /// </summary>
        public Driver() :
            base()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'Andor CMOS' Driver");
        }


        public override string DriverName
        {
            get { return "Andor Driver"; }
        }

        public override string Description
        {
            get { return "Driver for Andor Cameras"; }
        }

        public override bool Open()
        {
            try
            {
                // Starts each session with an empty log. File.Delete does nothing when the file is
                // missing, and any other failure, such as a missing folder, is swallowed.
                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "PlugIns\\andor_logfile.txt");
            }
            catch (Exception)
            {
            }

            // Both libraries are initialised on every call, before the IsOpen check returns early.
            // The utility library signals success with 0.
            try
            {
                // initialize sdks
                if (AndorSDK.InitialiseLibrary() && (AndorSDK.AT_InitialiseUtilityLibrary() == 0))
                {
                    // if already opened
                    if (IsOpen)
                        return true;

                    // load driver settings
                    Global.LoadSettings();

                    // Enumeration runs before IsOpen is set, so an exception here reaches the
                    // catch block and leaves IsOpen false.
                    GetAvailableDetectors();

                    IsOpen = true;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Any failure during open is shown in the user interface and reported as false
                // instead of being thrown.
                Application.UserInterface.AddMessage(SystemIcons.Error, "Error 'Open Driver'", ex.Message, DriverName);
                return false;
            }

        }
        public override bool Close()
        {
             // Close does not check IsOpen. It finalises both libraries, clears the flag and
             // always returns true.
             AndorSDK.FinaliseLibrary();
             AndorSDK.AT_FinaliseUtilityLibrary();
             IsOpen = false;
             return true;
        }

        public override void GetAvailableDetectors()
        {
            // Every detector from the previous enumeration is closed and discarded, so Detector
            // objects are rebuilt on each call rather than reused.
            foreach (Detector detector in Detectors)
                detector.Close();
            Detectors.Clear();

            // The device count is read through handle 1. A count of zero or less leaves Detectors
            // empty.
            int device_count = AndorSDK.GetInt(1, "DeviceCount").Value;
            int result;
            if (device_count > 0)
            {
                for (int i = 0; i < device_count; i++)
                {
                    // A result of -1 is treated as failure and that index is skipped, so
                    // Detector.index can have gaps compared with positions in Detectors. Any other
                    // value is used as the camera handle.
                    result = AndorSDK.OpenCamera(i);
                    if (result != -1)
                    {
                        Logfile.AddString("andor_logfile.txt", String.Format("handle ({0}): {1} - ok", i, result));

                        string serialnumber = AndorSDK.GetString(result, "SerialNumber");

                        string model = AndorSDK.GetString(result, "CameraModel");

                        Logfile.AddString("andor_logfile.txt", String.Format("SerialNumber ({0}): {1} - ok", result, serialnumber));
                        Logfile.AddString("andor_logfile.txt", String.Format("Model ({0}): {1} - ok", result, model));

                        // The name is the key matched against known detectors. For example, model
                        // X and serial 123 give Andor_X_123.
                        string name = "Andor_" + model + "_" + serialnumber.ToString();

                        Detector detector = new Detector();

                        detector.handle = result;
                        detector.index = i;
                        detector.SerialNumber = serialnumber.ToString();
                        detector.Name = name;
                        detector.Type = model;
                        detector.Parent = this;
                        detector.DisplayName = detector.Name;

                        // determine size and update usage settings
                        DetectorBase found_detector = null;
                        // The first application detector with the same name wins, and later
                        // duplicates are ignored.
                        foreach (DetectorBase det in Application.Hardware.Detectors)
                        {
                            if (det.Name == detector.Name)
                            {
                                found_detector = det;
                                break;
                            }


                        }
                        if (found_detector != null)
                        {
                            // Copying identity, usage and display name lets user choices survive
                            // re-enumeration. Without a match, DriverName is not set here and
                            // DisplayName stays equal to Name.
                            detector.GUID = found_detector.GUID;
                            detector.DriverName = DriverName;
                            detector.SerialNumber = found_detector.SerialNumber;
                            detector.DetectorType = found_detector.DetectorType;
                            detector.Size = found_detector.Size;
                            detector.Usage = found_detector.Usage;
                            detector.DisplayName = found_detector.DisplayName;
                        }


                        Detectors.Add(detector);

                        // The camera is closed again right after its identity is read, so
                        // enumeration itself leaves no camera open.
                        AndorSDK.CloseCamera(result);
                    }
                }
            }
        }


        /// <summary>
        /// Closes all open detectors, searches for available detectors and opens them afterwards.
        /// </summary>
        public override void SearchDetectors()
        {
            // close all open detectors
            foreach (Detector detector in Detectors)
            {
                // Only detectors that report IsOpen are closed here, before GetAvailableDetectors
                // closes and clears the whole list.
                if (detector.IsOpen)
                    detector.Close();
            }

            // get the actual available detectors
            GetAvailableDetectors();

            // open detectors
            foreach (Detector detector in Detectors)
            {
                // open the detector
                if (detector.Open())
                {
                    // set the default name for the display name, because it will be overwritten during opening
                    detector.DisplayName = detector.Name;

                    // get some parameters on startup
                    detector.ReadoutProperties();

                    // save the settings
                    detector.SaveSettings();
                }
            }
        }
    }
}
