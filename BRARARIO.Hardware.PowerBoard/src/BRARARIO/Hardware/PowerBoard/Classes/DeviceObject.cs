namespace BRARARIO.Hardware.PowerBoard.Classes
{
    /// <summary>
    /// Plain data holder describing a device by ID, name and serial number.
    /// </summary>
    public class DeviceObject
    {
        /// <summary>
        /// Uniwue Identifier of the Device
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Name of the Device
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Serialnumber of the device
        /// </summary>
        public string Serialnumber { get; set; }

        public DeviceObject() { }
    }

}
