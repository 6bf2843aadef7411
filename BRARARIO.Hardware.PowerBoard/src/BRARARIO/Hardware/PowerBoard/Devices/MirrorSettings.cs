/*
 * Per-mirror options saved to a file; output inversion is off by default.
 */
namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class MirrorSettings
    {
        public MirrorSettings()
        {
            InvertOutput = false;
        }

        public bool InvertOutput { get; set; }
    }
}
