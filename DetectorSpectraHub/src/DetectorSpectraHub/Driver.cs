/*
 * Finds SpectraHub detectors on serial ports and keeps them in the inherited Detectors list.
 * SearchDetectors probes every port name the system reports, then stores the count and the
 * answering ports in Global.Settings and saves them. Open reloads that file and probes only the
 * stored ports. Each detector that opens is matched by name to a registered detector whose
 * identity is copied onto it. When no port answers, the registered demo entries for this driver
 * are rebuilt instead.
 */
using System;
using System.Linq;
using System.Threading;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.IO.SerialPort;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;

namespace DetectorSpectraHub
{
    /// <summary>
    /// Driver class contains the real communication to the physically attached camera.
    /// </summary>
    public class Driver : DetectorDriverBase
    {
        private UnmanagedMemory memory = new UnmanagedMemory();

        #region Override
        public Driver()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'Solratec SpectraHub' Driver");
        }

        /// <summary>
        /// Gets the name of the driver.
        /// </summary>
        public override string DriverName { get { return "SpectraHub-Driver"; } }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description { get { return "Driver for Solratec SpectraHub"; } }

        /// <summary>
        /// Opens the device(s).
        /// </summary>
        /// <returns>True if success, false if failed.</returns>
        public override bool Open()
        {
            // Global.Settings keeps its defaults of zero detectors and no ports when no settings
            // file exists, so Open then probes nothing.
            Global.LoadSettings();
            if (Global.Settings.numDetectors > 0 && Global.Settings.Ports != null )
               GetAvailableDetectors(Global.Settings.Ports.ToArray());
            // Returns true whether or not any detector was found.
            return true;
        }

        /// <summary>
        /// Closes the device(s).
        /// </summary>
        /// <returns>True if success, false if failed.</returns>
        public override bool Close()
        {
            foreach (Detector item in Detectors)
            {
                item.Close();
            }
            return true;
        }

        /// <summary>
        /// Get available serial ports.
        /// </summary>
        public override void GetAvailableDetectors()
        {
            GetAvailableDetectors(Port.GetPortNames());
            return;
        }

        /// <summary>
        /// Rebuilds the Detectors list from the given port names. The exception is a list holding
        /// exactly one detector named "SpectraHub Demo", which is kept as it is and nothing is
        /// probed.
        /// </summary>
        public void GetAvailableDetectors(string[] portNames)
        {
            // no need to retry if using just the demo camera
            if (Detectors.Count == 1 && Detectors.First().DisplayName == "SpectraHub Demo")
                return;

            // Exceptions while closing are swallowed, so one failing detector does not stop the
            // rescan.
            try { foreach (Detector detector in Detectors) detector.Close(); }
            catch { }

            Detectors.Clear();

            Thread.Sleep(500);

            foreach (string portName in portNames)
            {
                // A new Detector is made for each port name, and only those whose Open returns
                // true are added.
                Detector detector = new Detector { Parent = this, ComPort = portName };
                if (detector.Open())
                {
                    Detectors.Add(detector);

                    DetectorBase registeredDetector = null;
                    // The first registered detector with the same Name supplies the GUID, display
                    // name, serial number, type, size and usage, so the new object takes on the
                    // stored identity.
                    foreach (DetectorBase d in Application.Hardware.Detectors)
                    {
                        if (d.Name == detector.Name)
                        {
                            registeredDetector = d;
                            break;
                        }
                    }

                    if (registeredDetector != null)
                    {
                        detector.GUID = registeredDetector.GUID;
                        detector.DriverName = registeredDetector.DriverName;
                        detector.SerialNumber = registeredDetector.SerialNumber;
                        detector.DetectorType = registeredDetector.DetectorType;
                        detector.Size = registeredDetector.Size;
                        detector.Usage = registeredDetector.Usage;
                        detector.DisplayName = registeredDetector.DisplayName;
                    }
                }
            }

            // This fallback runs only when no port answered the probe.
            if (Detectors.Count == 0)
            {
                foreach (DetectorBase registeredDetector in Application.Hardware.Detectors)
                {
                    // Only entries of this driver that are flagged both as usable as a demo and as
                    // a demo camera are rebuilt.
                    if (registeredDetector.DriverName == DriverName && registeredDetector.CanUseAsDemoCamera && registeredDetector.IsDemoCamera)
                    {
                        try
                        {
                            // ComPort is the part of Name after the first underscore, so "X_COM3"
                            // gives "COM3". A name without an underscore makes Split('_')[1]
                            // throw, and the catch then skips that entry.
                            Detector demo = new Detector
                            {
                                Parent = this,
                                GUID = registeredDetector.GUID,
                                DriverName = registeredDetector.DriverName,
                                Name = registeredDetector.Name,
                                Usage = registeredDetector.Usage,
                                ComPort = registeredDetector.Name.Split('_')[1],
                                DisplayName = registeredDetector.DisplayName,
                                SerialNumber = registeredDetector.SerialNumber,
                                DetectorType = registeredDetector.DetectorType,
                                Size = registeredDetector.Size,
                                CanUseAsDemoCamera = registeredDetector.CanUseAsDemoCamera,
                                IsDemoCamera = registeredDetector.IsDemoCamera,
                            };
                            Detectors.Add(demo);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

        }



        /// <summary>
        /// Search for available attached camera, create <see cref="Detector"/>'s and add it to the list of detectors.
        /// </summary>
        public override void SearchDetectors()
        {
            GetAvailableDetectors();
            // Stores the outcome of the search so that later Open calls probe only these ports.
            Global.Settings.numDetectors = Detectors.Count;
            Global.Settings.Ports = new System.Collections.Generic.List<string>();
            foreach (Detector d in Detectors)
            {
                Global.Settings.Ports.Add(d.ComPort);
            }
            Global.SaveSettings();
            // Each detector that opens is asked to read out its properties and then saves its own
            // settings.
            foreach (Detector detector in Detectors)
            {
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
