/*
 * Registers a detector driver plug-in. The driver first checks that a native library call
 * succeeds, then probes up to wrapper.MAXDEVNUM device indices and keeps each detector whose Open
 * succeeds. Each detector found copies its identity and display data from the entry with the same
 * Name in Application.Hardware.Detectors. Each one is then opened again so that its settings can
 * be saved. Registration.main creates the driver and hands it to the plug-in system.
 */
using System;
using System.Text;

using PeldaRa.Library;
using PeldaRa.Hardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.PlugInSystem;

namespace Driver.Detector.PicoHarp260
{
    public class Driver : DetectorDriverBase
    {
        public Driver()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'TimeHarp 260' Driver");
        }

        public override string DriverName
        {
            get { return "PicoHarp260 Driver"; }
        }

        public override string Description
        {
            get { return DriverName; }
        }

        public override bool Open()
        {
            StringBuilder libv = new StringBuilder();
            int retcode = 0;

            // Only the status is used. A non-zero result means the call failed, so no device
            // search is attempted and Open returns false.
            retcode = wrapper.TH260_GetLibraryVersion(libv);
            if (retcode != 0)
                return false;

            SearchDetectors();

            return true;
        }

        public override bool Close()
        {
            return true;
        }

        public override void GetAvailableDetectors()
        {
            // Detectors from an earlier search are closed before the list is cleared, so each one
            // gets a Close call before it is dropped.
            foreach (Detector detector in this.Detectors)
            {
                detector.Close();
            }
            this.Detectors.Clear();

            try
            {
                // Indices 0 through 3 are probed. An index whose Open fails is skipped, so the
                // kept detectors can have gaps in deviceIndex, for example devices at 0 and 2
                // only.
                for (int dev = 0; dev < wrapper.MAXDEVNUM; dev++)
                {
                    Detector detector = new Detector() { Parent = this, deviceIndex = dev };
                    if (detector.Open() == true)
                    {
                        detector.DisplayName = detector.Name;
                        this.Detectors.Add(detector);
                        DetectorBase detector_base = null;
                        // The first hardware entry with the same Name is used. If none matches,
                        // the detector keeps its own Name as DisplayName.
                        foreach (DetectorBase e in Application.Hardware.Detectors)
                        {
                            if (e.Name == detector.Name)
                            {
                                detector_base = e;
                                break;
                            }
                        }
                        if (detector_base != null)
                        {
                            detector.GUID = detector_base.GUID;
                            detector.DriverName = detector_base.DriverName;
                            detector.SerialNumber = detector_base.SerialNumber;
                            detector.DetectorType = detector_base.DetectorType;
                            detector.Size = detector_base.Size;
                            detector.Usage = detector_base.Usage;
                            detector.DisplayName = detector_base.DisplayName;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the scan. Detectors added before it stay in the list.
                string mess = e.Message;
            }
        }

        public override void SearchDetectors()
        {
            GetAvailableDetectors();

            foreach (Detector detector in Detectors)
            {
                // Each detector found is opened a second time here, after GetAvailableDetectors
                // has already opened it. Only those that open again get SaveSettings.
                if (detector.Open() == true)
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
            Driver driver = new Driver();
            RegisterDriverDetectorPlugIn(driver);
        }
    }
}
