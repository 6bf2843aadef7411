/*
 * Plugs the IDS peak camera library into the host as a detector driver. Construction initializes
 * the peak library and takes the device manager. GetAvailableDetectors closes existing Detector
 * objects, rescans devices and builds one Detector per device that can be opened for control. It
 * reuses identity fields from any host detector with the same name. SearchDetectors rescans, then
 * opens each found camera to read and save its properties. Close shuts the library down and clears
 * the shared Global.Driver reference that Open sets.
 */
using System;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using System.Windows;
using peak;
using peak.core.nodes;

namespace DetectorIdsPeak
{	
	public class Driver : DetectorDriverBase
	{
		/// <summary>
		/// Set once in the constructor and used by every later scan.
		/// </summary>
		internal peak.DeviceManager deviceManager = null;

		public Driver()
		{
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'IDS Peak' Driver");
            // The library must be initialized before DeviceManager.Instance is requested.
            peak.Library.Initialize();

            deviceManager = peak.DeviceManager.Instance();
        }

		public override string DriverName
		{
			get
			{
				return "IDS-peak Camera Driver";
			}
		}

		public override string Description
		{
			get
			{
				return "Driver for IDS Camera";
			}
		}
              

        public override bool Open()
        {
            // Publishes this driver through the static Global class before the first scan runs.
            Global.Driver = this;

            GetAvailableDetectors();

            return true;
        }

        public override bool Close()
		{
            // Shuts down the peak library that the constructor initialized.
            peak.Library.Close();

            Global.Driver = null;

			return true;
		}

        /// <summary>
        /// Find all Available Systems
        /// </summary>
        public override void GetAvailableDetectors()
		{
            // Errors from closing old cameras are ignored so that the list is still cleared and
            // rebuilt.
            try
            {
                // close all cameras
                foreach (Detector d in this.Detectors) d.Close();
            }
            catch { }

            this.Detectors.Clear();

            try
            {
                // Refreshes the device list before enumerating it. Any exception during the scan
                // is caught below, and the cameras added so far stay in the list.
                deviceManager.Update();

                // The index only advances for openable devices, so listed cameras are numbered
                // without gaps. Devices A (not openable), B and C give B index 0 and C index 1.
                int camIdx = 0;
                foreach(peak.core.DeviceDescriptor dd in deviceManager.Devices())
                {
                    bool isAvailable = dd.IsOpenable(peak.core.DeviceAccessType.Control);

                    if (isAvailable)
                    {
                        // init camera
                        Detector cam = new Detector();
                        cam.deviceDescriptor = dd;
                        cam.camIndex = camIdx++;
                        // This name is what ties the new object to an earlier host detector in the
                        // loop below.
                        cam.Name = "uEye_" + dd.SerialNumber();

                        // add camera to detector list
                        this.Detectors.Add(cam);

                        // search if camera serial number is already known
                        DetectorBase camExisting = null;

                        foreach (DetectorBase d in base.Application.Hardware.Detectors)
                        {
                            if (d.Name == cam.Name)
                            {
                                camExisting = d;
                                break;
                            }
                        }

                        // Copying the GUID and stored details keeps the host's saved identity and
                        // settings for a camera it has seen before. DriverName is always taken
                        // from this driver.
                        if (camExisting != null)
                        {
                            // overwrite camera class
                            cam.GUID = camExisting.GUID;
                            cam.DriverName = this.DriverName;
                            cam.SerialNumber = camExisting.SerialNumber;
                            cam.DetectorType = camExisting.DetectorType;
                            cam.Size = camExisting.Size;
                            cam.Usage = camExisting.Usage;
                            cam.DisplayName = camExisting.DisplayName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }      

		public override void SearchDetectors()
		{
            // close all cameras
            foreach (Detector d in this.Detectors)
            {
                // Only open cameras are closed here. GetAvailableDetectors then tries to close
                // every camera again anyway.
                if (d.IsOpen) d.Close();
            }

            // do a scan for all available cameras
            GetAvailableDetectors();

            // read out and save detector properties
            foreach (Detector d in this.Detectors)
            {
                // Properties are only read for cameras that open successfully, and DisplayName is
                // reset to the serial-based Name for each of them.
                if (d.Open())
                {
                    d.DisplayName = d.Name;

                    d.Properties = DetectorProperties.ReadoutFromDetector(d);
                    d.SaveProperties();
                }
            }
        }
	}
}
