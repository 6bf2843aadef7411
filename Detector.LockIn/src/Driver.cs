/*
 * Finds lock-in instruments by probing each serial port: a Detector is built for the port, opened
 * and read out, and if the host's hardware list holds a detector with the same Name it takes over
 * that entry's GUID, DisplayName and Usage. Open runs this probe, and Close closes each detector
 * the probe kept. SearchDetectors probes again and then stores each instrument's current settings.
 * Registration registers a Driver only when the key check passes.
 */
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.IO.SerialPort;
using PeldaRa.Library.PlugInSystem;

namespace Detector
{
    /// <summary>
    /// Driver of the SR8xx lock-in amplifiers: probes the serial ports.
    /// </summary>
    public class Driver : DetectorDriverBase
    {
        public Driver()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'SR8xx Lock-In' Driver");
        }

        public override string DriverName { get { return "SR8xx-Driver"; } }

        public override string Description { get { return "Driver for SR8xx lock-in amplifiers"; } }

        public override bool Open()
        {
            GetAvailableDetectors();
            return true;
        }

        public override bool Close()
        {
            foreach (Detector detector in Detectors)
                detector.Close();
            return true;
        }

        /// <summary>Keeps every port whose instrument answers *IDN? as an SR8xx; a detector the host knows by name keeps its identity.</summary>
        public override void GetAvailableDetectors()
        {
            // Detectors from an earlier probe are closed before the list is cleared. Any exception
            // during closing is swallowed, so the list is still cleared and rebuilt.
            try { foreach (Detector detector in Detectors) detector.Close(); }
            catch { }
            Detectors.Clear();

            foreach (string portName in Port.GetPortNames())
            {
                Detector detector = new Detector { Parent = this, ComPort = portName };
                // A port whose Detector fails to open is skipped and never added to Detectors.
                if (!detector.Open())
                    continue;
                detector.ReadoutProperties();
                detector.DriverName = DriverName;
                // The first registered detector with an equal Name wins. If none matches, the
                // detector keeps the identity it was given when it was read out.
                foreach (DetectorBase registered in Application.Hardware.Detectors)
                {
                    if (registered.Name == detector.Name)
                    {
                        detector.GUID = registered.GUID;
                        detector.DisplayName = registered.DisplayName;
                        detector.Usage = registered.Usage;
                        break;
                    }
                }
                Detectors.Add(detector);
            }
        }

        /// <summary>Finds the instruments again and stores the settings each one holds.</summary>
        public override void SearchDetectors()
        {
            GetAvailableDetectors();
            foreach (Detector detector in Detectors)
            {
                // The readout must come before the save so the stored file holds the values read
                // from the instrument.
                detector.ReadoutFromHardware();
                detector.SaveSettings();
            }
        }
    }

    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            // Without the key, no driver is registered and no lock-in detector becomes available.
            if (!Application.IsKeyAvailableWithoutCameraCheck)
                return;

            RegisterDriverDetectorPlugIn(new Driver());
        }
    }
}
