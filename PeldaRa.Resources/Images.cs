/*
 * Hands out the shared icon images, each built from a PNG resource compiled into the
 * PeldaRa.Resources assembly. The nested classes only group the properties. Every property calls
 * Get with a relative path, and Get turns that path into a pack URI. Global.GetImageFromURI then
 * builds the image at its bitmap size with a light drop shadow.
 */
using System.Windows.Controls;

namespace PeldaRa.Resources
{
    /// <summary>
    /// The shared icons. Each get returns a new Image, since one element can have only one parent;
    /// Images.Group.Name loads Images/Group/Name.png of this assembly.
    /// </summary>
    public static class Images
    {
        private static Image Get(string path)
        {
            // For Images.Motors.ND_Linear the path becomes Images/Motors/ND_Linear.png inside
            // PeldaRa.Resources. The PNG must be a resource of that assembly at that path for the
            // bitmap to load.
            return Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/" + path + ".png");
        }

        public static class Acquisition
        {
            /// <summary>
            /// Expression-bodied properties run Get on every read, so two reads give two separate
            /// Image elements that can sit in different parents.
            /// </summary>
            public static Image Start => Get("Acquisition/Start");
            public static Image Calibration => Get("Acquisition/Calibration");
        }

        public static class Action
        {
            public static Image Move => Get("Action/Move");
        }

        public static class Devices
        {
            public static Image Camera => Get("Devices/Camera");
            public static Image Spectrometer => Get("Devices/Spectrometer");
        }

        public static class Edit
        {
            public static Image Close => Get("Edit/Close");
            public static Image New => Get("Edit/New");
            public static Image Rename => Get("Edit/Rename");
        }

        public static class File
        {
            public static Image Open => Get("File/Open");
        }

        public static class Motors
        {
            public static Image Collection => Get("Motors/Collection");
            public static Image FilterWheel => Get("Motors/FilterWheel");
            public static Image LaserSafetyShutter => Get("Motors/LaserSafetyShutter");
            public static Image LinearStage => Get("Motors/LinearStage");
            public static Image LinearStageLong => Get("Motors/LinearStageLong");
            public static Image MirrorAlignment => Get("Motors/MirrorAlignment");
            public static Image ND_Linear => Get("Motors/ND_Linear");
            public static Image Polarizer => Get("Motors/Polarizer");
            public static Image RotaryStage => Get("Motors/RotaryStage");
            public static Image Shutter => Get("Motors/Shutter");
            public static Image WhiteLight => Get("Motors/WhiteLight");
        }
    }
}
