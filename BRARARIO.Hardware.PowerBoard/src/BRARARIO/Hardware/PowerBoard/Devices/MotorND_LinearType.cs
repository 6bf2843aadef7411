/*
 * Lists the two ND linear motor kinds: Linear and Segments.
 */
using BRARARIO.Hardware.PowerBoard.Classes;


namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public enum MotorND_LinearType
    {
        Linear,
        Segments
    }
}
