/*
 * Plain data holder for a device's ID, name and serial number strings.
 */
namespace BRARARIO.Hardware.PowerBoard.Classes
{
    public class DeviceObject
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Serialnumber { get; set; }
    }
}
