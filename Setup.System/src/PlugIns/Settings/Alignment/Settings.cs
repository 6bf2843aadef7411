/*
 * Alignment values stored as JSON: laser, camera settings, filter position, reference frame.
 */
using PeldaRa.Document;

namespace PeldaRa.PlugIns.Settings.Alignment
{
    public class Settings
    {
        public string Laser = "";
        public string CameraSettings = "";
        public int? FilterPosition = 11;
        public PeldaRa.Document.Frame FrameReferenceImage = null;
    }
}
