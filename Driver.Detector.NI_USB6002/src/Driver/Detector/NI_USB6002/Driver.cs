using NationalInstruments.DAQmx;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.Tools;

namespace Driver.Detector.NI_USB6002
{
	public class Driver : DetectorDriverBase
	{
		#region Members
		UnmanagedMemory memory = new UnmanagedMemory();
		#endregion 

		#region Constructor
		/// <summary>
		///     Initializes a new instance of the Driver class.
		/// </summary>
		public Driver()
		{
			PeldaRa.Library.Global.SendTextToSplashWindow("Init 'NI USB6002' Driver");
		}
		#endregion

		#region Implements base class

		/// <summary>
		///     Gets the name of this drivers.
		/// </summary>
		public override string DriverName => "NI USB6002-Driver";

		/// <summary>
		///     Gets the description of this driver.
		/// </summary>
		public override string Description => "Driver for National Instruments USB6002 Datalogger";

		/// <summary>
		///     Open devices
		/// </summary>
		/// <returns></returns>
		public override bool Open()
		{
			// Loads the plug-in wide settings, such as the activation flag, once when the driver
			// opens.
			Global.LoadSettings();

			return true;
		}

		/// <summary>
		///     Closes (and unloads) drivers when application was closed.
		/// </summary>
		public override bool Close()
		{
			// close all devices
			foreach (var dev in this.Detectors)
			{
				dev.Close();
			}

			return true;
		}

		/// <summary>
		///     Get all Detectors that supported from currently loaded driver.
		///     Use this function to create instances of your currently attached and connected Detectors to the computer. A Camera is a representation of your real hardware device. It hasn't to exist when the driver is loaded.
		/// </summary>
		public override void GetAvailableDetectors()
		{
			// Rebuilds the detector list from the devices DAQmx currently reports; any exception
			// leaves the list in whatever state it had reached.
			try
			{
				// get all connected devices 
				string[] devs = DaqSystem.Local.Devices;

				// close all devices in case the device become disconnected
				foreach (Detector det in this.Detectors)
					det.Close();

				// Existing detectors are closed first so they save their settings before they are
				// discarded.
				this.Detectors.Clear(); // discard all devices

			

				// no device found with this driver anymore => so OK
				if (devs == null || devs.Length == 0) return;


				foreach (string devID in devs)
				{
					// load new device
					Device dev = DaqSystem.Local.LoadDevice(devID);

					// create new detector for our device
					Detector newDevice = new Detector
					{
						Parent = this, // important frame works a long a parental designer
						DevID = devID,
						device = dev
					};

					// Try to open camera
					if (newDevice.Open())
					{
						// add this camera to list
						this.Detectors.Add(newDevice);

						// try to load stored settings from XML-file in order to maintain GUID
						DetectorBase storedDetector = null;
						// Detectors are matched by name, built from the DAQmx device ID, so the
						// same ID keeps its stored GUID and display properties.
						foreach (DetectorBase det in this.Application.Hardware.Detectors)
						{
							if (det.Name == newDevice.Name)
							{
								storedDetector = det;
								break;
							}
						}

						// overwrite readouted properties with stored one from XML-file
						if (storedDetector != null)
						{
							newDevice.GUID = storedDetector.GUID;
							newDevice.DriverName = storedDetector.DriverName;
							newDevice.SerialNumber = storedDetector.SerialNumber;
							newDevice.DetectorType = storedDetector.DetectorType;
							newDevice.Size = storedDetector.Size;
							newDevice.Usage = storedDetector.Usage;
							newDevice.DisplayName = storedDetector.DisplayName;
						}
					}
				}
			}
			catch
			{
				// ignored
			}
		}

    /// <summary>
    ///     Search manually for your detector.
    /// </summary>
    public override void SearchDetectors()
		{
			// Rebuilds the list, then reads the properties of each opened device and writes them
			// to its settings file.
			this.GetAvailableDetectors();

			foreach (var det in this.Detectors)
			{
				if (det.Open())
				{
					(det as Detector).ReadoutProperties();
					det.SaveSettings();
				}
			}
		}

		#endregion

	}
}
