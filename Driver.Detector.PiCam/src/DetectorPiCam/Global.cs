/*
 * Holds the driver's shared state: a Settings object stored as XML beside the assembly, shortcuts
 * to the host library's application and camera-settings path, and helpers that build WPF Image
 * elements with a light-gray drop shadow. Settings keeps the defaults from its field initializers
 * until LoadSettings finds a stored file. SaveSettings writes the current object back to the same
 * path.
 */
using System;
using System.IO;
using File = System.IO.File;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using PeldaRa.Library.Tools;
using System.Windows.Controls;

namespace DetectorPiCam
{
    public static class Global
    {
        /// <summary>
        /// LoadSettings replaces this reference with a new object, so code that kept the earlier
        /// instance does not see loaded values.
        /// </summary>
        public static Settings Settings = new Settings();
        public static PeldaRa.Library.PlugInSystem.IApplication application => PeldaRa.Library.Global.application;
        public static string SettingsCamerasPath => PeldaRa.Library.Global.SettingsCamerasPath;
        public static void LoadSettings()
        {
            // The path is the assembly path with ".dll" replaced, so "...\DetectorPiCam.dll"
            // becomes "...\DetectorPiCam.xml".
            string pcLocalSettings = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (File.Exists(pcLocalSettings))
                Settings = XmlSerializationHelper.Deserialize<Settings>(pcLocalSettings);
        }


        public static void SaveSettings()
        {
            string pcLocalSettings = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize(pcLocalSettings, Settings);
        }

        public static Image GetImageFromURI(string uri)
        {
            Image pcImage = null;

            // An empty uri gives a null Image, so callers must check the result before use.
            if (uri != "")
            {
                DropShadowEffect viewShadow = new DropShadowEffect();
                viewShadow.Color = Colors.LightGray;
                viewShadow.Opacity = 0.9;
                viewShadow.ShadowDepth = 2;

                pcImage = new Image();
                pcImage.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                // Stretch.None shows the bitmap at its own pixel size, unlike the sized overload
                // below, which fills the given box.
                pcImage.Stretch = Stretch.None;
                pcImage.SnapsToDevicePixels = true;
                pcImage.Effect = viewShadow;
            }
            return pcImage;
        }
        public static Image GetImageFromURI(string uri, double width, double height)
        {
            Image pcImage = null;

            if (uri != "")
            {
                DropShadowEffect viewShadow = new DropShadowEffect();
                viewShadow.Color = Colors.LightGray;
                viewShadow.Opacity = 0.9;
                viewShadow.ShadowDepth = 2;

                pcImage = new Image();
                pcImage.SnapsToDevicePixels = true;
                pcImage.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                pcImage.Effect = viewShadow;
                pcImage.Stretch = System.Windows.Media.Stretch.Fill;
                
                // A NaN dimension is left unset, so layout sizes that side; setting both with Fill
                // can distort the aspect ratio.
                if (!Double.IsNaN(width)) pcImage.Width = width;
                if (!Double.IsNaN(height)) pcImage.Height = height;
            }
            return pcImage;
        }

    }
}
