/*
 * Finds the connected cameras for the host application and wraps each one as a Detector. Open
 * opens the vendor driver once, loads global XML settings and builds the detector list.
 * GetAvailableDetectors closes and drops the current detectors and briefly opens each device to
 * read its serial number. It carries identity and startup fields over from a host detector with
 * the same "Raptor_<serial>" name. SearchDetectors rebuilds the list and regenerates each
 * detector's properties file from a dialog and the device-reported sizes.
 */
using System;
using System.IO;
using PeldaRa.Library.Tools;
using PeldaRa.Library;

using PeldaRa.Hardware;
using PeldaRa.Hardware.Detector;
using GalneTec.Raptor.Classes;

namespace GalneTec.Raptor;

public class Driver : DetectorDriverBase
{
	UnmanagedMemory memory = new UnmanagedMemory();
	bool isOpen = false;
	MeldaRia.Driver raptor = new MeldaRia.Driver();

	public Driver() { }

	public override string  DriverName
	{
		get { return "Raptor Photonics Driver"; }
	}
	public override string Description
	{
		get { return DriverName; }
	}
	public override bool Open()
	{
		// Once open, later calls return true without enumerating devices again.
		if( isOpen) return true;

		// Get driver and hardware info
		raptor.Open();

		Raptor.Global.LoadSettings();

		GetAvailableDetectors();

        isOpen = true;
		return true;
	}
	public override bool Close()
	{
		// Close driver
		try
		{
			// Close errors are swallowed, so the driver is always marked closed.
			foreach (Detector det in Detectors)
				if (det.IsOpen)
					det.Close();
		}
		catch { }

		isOpen = false;
		return true;
	}
	public override void GetAvailableDetectors()
	{
        // Close all allocated detectors
        try
        {
            foreach (Detector det in Detectors)
                det.Close();
        }
        catch { }

        Detectors.Clear();

        // read detectors in application
        foreach (MeldaRia.Device device in raptor.Devices)
        {
            // Devices that fail to open are skipped. Each device is closed again after its
            // detector is built, and Detector.Open reopens it.
            if (device.Open() == true)
            {
                string detName = "Raptor_" + device.CameraInfo.Serialnumber.ToString();

                DetectorBase det = null;

                foreach (DetectorBase detApp in Application.Hardware.Detectors)
                {
                    if (detApp.Name == detName)
                    {
                        det = detApp; break;
                    }
                }

                // Create detector object
                Detector detNew = new Detector()
                {
                    Name = detName,
                    DisplayName = detName,
                    Parent = this,
                    device = device
                };

                // The new object takes over the matching host detector's GUID, display name, usage
                // and startup options; the copied Size is dropped by Detector's empty setter.
                if (det!=null)
                {
                    detNew.device = device;
                    detNew.GUID = det.GUID;
                    detNew.DriverName = det.DriverName;
                    detNew.SerialNumber = det.SerialNumber;
                    detNew.DetectorType = det.DetectorType;
                    detNew.Size = det.Size;
                    detNew.OpenAtStartup = det.OpenAtStartup;
                    detNew.Usage = det.Usage;
                    detNew.DisplayName = det.DisplayName;
                }

                Detectors.Add(detNew);
                device.Close();
            }
        }
    }

    public override void SearchDetectors()
    {
        foreach (Detector det in Detectors)
        {
            if (det.IsOpen)
                det.Close();
        }

        GetAvailableDetectors();

        foreach (Detector det in Detectors)
        {
            // Deleting the file makes Open create fresh properties stamped with the serial number.
            // After the modal dialog, ChipSize and PixelSize are overwritten from the device info
            // and saved again.
            try // Delete the properties file
            {
                System.IO.File.Delete(det.propertiesFileName);
            }
            catch (Exception)
            {
            }

            if (det.Open())
            {
                det.DisplayName = det.Name;
                var chipSize = new GalneTec.Windows.WindowCameraType(det);
                chipSize.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                chipSize.ShowDialog();

                det.Properties.ChipSize =
                    new System.Windows.Size(det.device.CameraInfo.XSize, det.device.CameraInfo.YSize);
                det.Properties.PixelSize =
                    new System.Windows.Size(det.device.CameraInfo.PixelSize, det.device.CameraInfo.PixelSize);
                det.Properties.SaveToFile(det.propertiesFileName);
            }
        }
    }
}
