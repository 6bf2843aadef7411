/*
 * Plugin driver that finds detectors by trying every serial port. Open loads the driver-wide
 * settings. GetAvailableDetectors closes and drops the current detectors, waits 500 ms, creates
 * one Detector per port name, and keeps those whose Open succeeds. For each kept detector, it
 * copies identity fields from the application's hardware entry that has the same Name.
 * SearchDetectors runs that scan and then reads out properties and saves settings for each
 * detector. Close closes every detector and always reports success.
 */
using System;
using System.IO.Ports;
using System.Threading;

using PeldaRa.Hardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.Tools;
using PeldaRa.Library;

namespace Detector
{
    /// <summary>
    /// NCL Device Driver Class
    /// </summary>
    public class Driver : DetectorDriverBase
    {
        // memory manager, to allocate and release unmanaged memory
        UnmanagedMemory memory = new UnmanagedMemory();


        public Driver()
        {
			PeldaRa.Library.Global.SendTextToSplashWindow("Init 'Solratec NCL' Driver");
		}

        /// <summary>
        /// Name of the whole driver
        /// </summary>
        public override String DriverName
        {
            get { return "NCL-Driver"; }
        }

        /// <summary>
        /// Description text
        /// </summary>
        public override String Description
        {
            get { return "Driver for Solratec NCL"; }
        }

        #region Driver Startup and Shutdown methods
        /// <summary>
        /// Open the driver
        /// </summary>
        public override Boolean Open()
        {
			Global.LoadSettings();

			return true;
        }

        /// <summary>
        /// Close the driver
        /// </summary>
        public override Boolean Close()
        {
			foreach (Detector detector in Detectors)
			{
				detector.Close();
			}

			return true;
        }

        #endregion

        #region AvailableCamera

        /// <summary>
        /// This method is used to get a list of available detectors
        /// </summary>
        public override void GetAvailableDetectors()
        {
            // Errors while closing the old detectors are ignored so that the scan still runs.
            try
            {
                foreach (Detector detector in Detectors)
                    detector.Close();
            }
            catch {; }

            Detectors.Clear();
            Thread.Sleep(500);

            String[] _PortNames = PeldaRa.Library.IO.SerialPort.Port.GetPortNames();
            foreach (string ComPort in _PortNames)
            {
                Detector NewDetector = new Detector();
                NewDetector.Parent = this;
                NewDetector.ComPort = ComPort;


                // Open rejects ports with no device or a different model, so only matching devices
                // are added.
                if (NewDetector.Open())
                {
                    Detectors.Add(NewDetector);

                    DetectorBase Pref = null;
                    // The match is by Name, which is "ncl_<port>", so stored identity follows the
                    // port. The first match wins.
                    foreach (DetectorBase d in Application.Hardware.Detectors)
                    {
                        if (d.Name == NewDetector.Name)
                        {
                            Pref = d;
                            break;
                        }
                    }

                    if (Pref != null)
                    {
                        NewDetector.GUID = Pref.GUID;
                        NewDetector.DriverName = Pref.DriverName;
                        NewDetector.SerialNumber = Pref.SerialNumber;
                        NewDetector.DetectorType = Pref.DetectorType;
                        NewDetector.Size = Pref.Size;
                        NewDetector.Usage = Pref.Usage;
                        NewDetector.DisplayName = Pref.DisplayName;
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to get a complete list of available detectors
        /// </summary>
        public override void SearchDetectors()
        {
            GetAvailableDetectors();
            foreach (Detector detector in Detectors)
            {
                // Detectors kept by the scan are already open, so Open returns true at once for
                // them.
                if (detector.Open())
                {
                    detector.ReadoutProperties();
                    detector.SaveSettings();
                }
            }
        }

        #endregion

    }
}
