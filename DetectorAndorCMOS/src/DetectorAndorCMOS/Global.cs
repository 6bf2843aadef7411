using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using PeldaRa.Controls.Editors;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.Tools;
using File = System.IO.File;
using System.IO;

namespace DetectorAndorCMOS
{
    /// <summary>
    /// Holds the Settings shared by all detectors of this plug-in.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// Gets or sets the object which holds all preferences for all drivers.
        /// </summary>
        public static Settings Settings = new Settings();

        /// <summary>
        /// Loads the main application control preferences from within the applications working directory (executing driver .dll path).
        /// </summary>
        public static void LoadSettings()
        {
            // The file sits beside the assembly, e.g. DetectorAndorCMOS.dll becomes
            // DetectorAndorCMOS.xml. Replace changes every ".dll" in the whole path.
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            LoadSettings(filename);
        }

        /// <summary>
        /// Loads preferences from file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public static void LoadSettings(string filename)
        {
            try
            {
                // A missing file or a failed read keeps the current Settings, which are the
                // defaults on first load. Errors are swallowed.
                if (File.Exists(filename))
                {
                    Settings = XmlSerializationHelper.Deserialize<Settings>(filename);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves the main application control preferences  to within the applications working directory (executing driver .dll path).
        /// </summary>
        public static void SaveSettings()
        {
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            SaveSettings(filename);
        }

        /// <summary>
        /// Saves preferences to file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public static void SaveSettings(string filename)
        {
            // Write errors are swallowed, so the caller cannot tell whether the file was saved.
            try
            {
                XmlSerializationHelper.Serialize<Settings>(filename, Settings);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates an image from a URI.
        /// </summary>
        /// <param name="uri">The URI to the image.</param>
        /// <returns>An image with default size.</returns>
        public static Image GetImageFromURI(string uri)
        {
            Image img = null;
            // Only an empty string returns null. A null uri reaches the Uri constructor, which
            // throws.
            if (uri != "")
            {
                DropShadowEffect effect = new DropShadowEffect();
                effect.Color = Colors.LightGray;
                effect.Opacity = 0.9;
                effect.ShadowDepth = 2;

                //	create the image
                img = new Image();
                // Stretch.None shows the bitmap at its own pixel size.
                img.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                img.Stretch = Stretch.None;
                img.SnapsToDevicePixels = true;
                img.Effect = effect;
            }
            return img;
        }

        /// <summary>
        /// Creates an image from a URI.
        /// </summary>
        /// <param name="uri">The URI to the image.</param>
        /// <param name="width">Image with. Has no impact if width is NaN.</param>
        /// <param name="height">Image height. Has no impact if height is NaN.</param>
        /// <returns>An image with specified sizes.</returns>
        public static Image GetImageFromURI(string uri, double width, double height)
        {
            Image img = null;
            if (uri != "")
            {
                DropShadowEffect effect = new DropShadowEffect();
                effect.Color = Colors.LightGray;
                effect.Opacity = 0.9;
                effect.ShadowDepth = 2;

                //	create the image
                img = new Image();
                img.SnapsToDevicePixels = true;
                img.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                img.Effect = effect;
                // Fill stretches the bitmap to the given size. A NaN width or height leaves that
                // dimension to layout.
                img.Stretch = Stretch.Fill;
                if (!double.IsNaN(width)) img.Width = width;
                if (!double.IsNaN(height)) img.Height = height;
            }
            return img;
        }


    }
}
