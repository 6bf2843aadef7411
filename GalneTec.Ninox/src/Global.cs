/*
 * Holds the plug-in-wide Settings and shared helpers. LoadSettings and SaveSettings use an XML
 * file next to the assembly, with the .dll extension replaced by .xml, and LoadSettings keeps the
 * current object when that file is missing. The image helpers build WPF Images from a URI with a
 * light-gray drop shadow.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace GalneTec.Ninox
{
    public static class Global
    {
        public static Classes.Settings Settings = new Classes.Settings();
        public static PeldaRa.Library.PlugInSystem.IApplication application => PeldaRa.Library.Global.application;

        public static void LoadSettings()
        {
            string settingsFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            // Without a file, the Settings already held stay in use.
            if (System.IO.File.Exists(settingsFile))
                Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<Classes.Settings>(settingsFile);
        }

        public static void SaveSettings()
        {
            string settingsFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            PeldaRa.Library.Tools.XmlSerializationHelper.Serialize<Classes.Settings>(settingsFile, Settings);
        }

        public static Image GetImageFromURI(string uri)
        {
            Image img = null;
            // An empty URI returns null instead of an Image.
            if (uri != "")
            {
                DropShadowEffect dropShadow = new DropShadowEffect();
                dropShadow.Color = Colors.LightGray;
                dropShadow.Opacity = 0.9;
                dropShadow.ShadowDepth = 2;

                img = new Image();
                img.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                img.Stretch = System.Windows.Media.Stretch.None;
                img.SnapsToDevicePixels = true;
                img.Effect = dropShadow;
            }
            return img;
        }

        public static Image GetImageFromURI(string uri, double width, double height)
        {
            Image img = null;
            if (uri != "")
            {
                DropShadowEffect dropShadow = new DropShadowEffect();
                dropShadow.Color = Colors.LightGray;
                dropShadow.Opacity = 0.9;
                dropShadow.ShadowDepth = 2;

                img = new Image();
                img.SnapsToDevicePixels = true;
                img.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                img.Effect = dropShadow;
                // Fill stretches the image to the given size; a NaN width or height leaves that
                // dimension unset, so layout decides it.
                img.Stretch = Stretch.Fill;
                if (!double.IsNaN(width))
                    img.Width = width;
                if (!double.IsNaN(height))
                    img.Height = height;
            }
            return img;
        }

    }
}
