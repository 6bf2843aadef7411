/*
 * Plugs the PicoHarp 300 into the host as a detector driver. Registration.main hands a new Driver
 * to the plug-in system. Open first checks that the native library answers a version query, then
 * enumerates hardware. GetAvailableDetectors rebuilds the detector list from scratch and copies
 * identity fields from matching detectors already configured in the application. SearchDetectors
 * reopens the listed detectors and saves their settings.
 */
using System;
using System.Text;
using System.Timers;
using PeldaRa.Controls.Editors;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
namespace Detector.PicoHarp300
{
    public class Driver : DetectorDriverBase
    {
        public Driver()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'PicoHarp 300' Driver");
        }

        public override string DriverName
        {
            get { return "PicoHarp300 Driver"; }
        }

        public override string Description
        {
            get { return DriverName; }
        }

        public override bool Open()
        {
            StringBuilder libvers = new StringBuilder();
            int retcode = 0;
            // A nonzero status means the native library cannot be used, so Open returns false and
            // enumerates nothing; the version text itself is not kept.
            retcode = wrapper.PH_GetLibraryVersion(libvers);
            if (retcode == 0)
            {
                GetAvailableDetectors();
                return true;
            }
            return false;
        }

        public override bool Close()
        {
            // Nothing is released here; detectors are closed only when GetAvailableDetectors
            // rebuilds the list.
            return true;
        }

        public override void GetAvailableDetectors()
        {
            // Closing and clearing the previous detectors first keeps repeated calls from leaving
            // stale or duplicate entries.
            foreach (Detector detector in base.Detectors)
            {
                detector.Close();
            }
            base.Detectors.Clear();
            try
            {
                // Probes indices 0 through 7, since MAXDEVNUM is 8; only detectors whose Open
                // succeeds are listed.
                for (int devidx = 0; devidx < wrapper.MAXDEVNUM; devidx++)
                {
                    Detector detector = new Detector
                    {
                        Parent = this,
                        deviceIndex = devidx
                    };
                    if (detector.Open())
                    {
                        detector.DisplayName = detector.Name;
                        base.Detectors.Add(detector);
                        DetectorBase existingDetector = null;
                        // Matches by Name; the first configured detector with that name supplies
                        // GUID, type, size, usage and display name, so its configured identity
                        // survives re-enumeration.
                        foreach (DetectorBase configuredDetector in base.Application.Hardware.Detectors)
                        {
                            if (configuredDetector.Name == detector.Name)
                            {
                                existingDetector = configuredDetector;
                                break;
                            }
                        }
                        if (existingDetector != null)
                        {
                            detector.GUID = existingDetector.GUID;
                            detector.DriverName = existingDetector.DriverName;
                            detector.SerialNumber = existingDetector.SerialNumber;
                            detector.DetectorType = existingDetector.DetectorType;
                            detector.Size = existingDetector.Size;
                            detector.Usage = existingDetector.Usage;
                            detector.DisplayName = existingDetector.DisplayName;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the scan: detectors added before it stay listed, and the
                // message is discarded.
                string msg = e.Message;
            }
        }

        public override void SearchDetectors()
        {
            foreach (Detector detector in base.Detectors)
            {
                if (detector.Open())
                {
                    detector.SaveSettings();
                }
            }
        }
    }
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            RegisterDriverDetectorPlugIn(new Driver());
        }

    }
}
