using System;

namespace TorleTo.SensingDevices
{
  /// <summary>
  /// The information surrounding a DeviceFoundEvent event. <para></para> 
  /// is raised when a SensingDevice is located by the SensingDeviceLocator tool.
  /// </summary>
  public class DeviceFoundEventArgs : EventArgs
  {
    /// <summary>
    /// Gets the camera that SensingDeviceLocator found.
    /// </summary>
    public CameraDevice CameraDeviceFound { get; private set; }

    /// <summary>
    /// Gets the accessory that SensingDeviceLocator found.
    /// </summary>
    public AccessoryDevice AccessoryDeviceFound { get; private set; }

    /// <summary>
    /// The properties are assigned before the null check, but the exception means the object is
    /// never returned.
    /// </summary>
    internal DeviceFoundEventArgs(CameraDevice camera)
    {
      CameraDeviceFound = camera;
      AccessoryDeviceFound = null;
      if(camera == null)
        throw new ArgumentNullException("Can not create DeviceFoundEventArgs with null device!");
    }
    /// <summary>
    /// Exactly one of the two device properties is set; the other is always null.
    /// </summary>
    internal DeviceFoundEventArgs(AccessoryDevice accessory)
    {
      CameraDeviceFound = null;
      AccessoryDeviceFound = accessory;
      if(accessory == null)
        throw new ArgumentNullException("Can not create DeviceFoundEventArgs with null device!");
    }
  }
}
