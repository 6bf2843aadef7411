/*
 * Keeps the plug-in's workspace layout flags in one static Settings instance and stores them as
 * XML beside the plug-in assembly. It also builds WPF Image elements with a light-gray drop
 * shadow. Driver.Open calls Global.LoadSettings, which replaces the instance only when the file
 * exists and deserializes; on any other outcome the current values stay in place.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media.Effects;

using System.Reflection;
using PeldaRa.Library.Tools;

namespace DetectorAndor
{
    /// <summary>
    /// Global Class
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// Settings
        /// </summary>
        public static Settings Settings = new Settings();

        /// <summary>
        /// Loads the 'Global Settings'
        /// </summary>
        public static void LoadSettings()
        {
            // For "...\DetectorAndor.dll" this gives "...\DetectorAndor.xml"; Replace acts on
            // every ".dll" in the full path, not only the extension.
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            LoadSettings(path);
        }

        /// <summary>
        /// Loads the 'Global Settings'
        /// </summary>
        public static void LoadSettings(string filename)
        {
            try
            {
                if (System.IO.File.Exists(filename))
                {
                    Settings settings = XmlSerializationHelper.Deserialize<Settings>(filename);
                    // The field is assigned only after deserialization succeeds, so an exception
                    // leaves the previous object in use.
                    Settings = settings;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Saves the 'Global Settings'
        /// </summary>
        public static void SaveSettings()
        {
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            SaveSettings(path);
        }

        /// <summary>
        /// Saves the 'Global Settings'
        /// </summary>
        public static void SaveSettings(string filename)
        {
            try
            {
                // Errors are swallowed, so callers cannot tell whether the file was written.
                XmlSerializationHelper.Serialize<Settings>(filename, Settings);
            }
            catch
            {

            }
        }

        public static Image GetImageFromURI(String uri)
        {
            Image image = null;
            // An empty uri returns null instead of an Image, so callers must handle null.
            if (uri != "")
            {
                DropShadowEffect shadowEffect = new DropShadowEffect();
                shadowEffect.Color = Colors.LightGray;
                shadowEffect.Opacity = 0.9;
                shadowEffect.ShadowDepth = 2.0;

                image = new Image();
                image.Source = new BitmapImage(new System.Uri(uri, UriKind.RelativeOrAbsolute));
                // Stretch.None shows the bitmap at its native size.
                image.Stretch = Stretch.None;
                image.SnapsToDevicePixels = true;
                image.Effect = shadowEffect;
            }

            return image;
        }

        public static Image GetImageFromURI(String uri, double width, double height)
        {
            Image image = null;
            if (uri != "")
            {
                DropShadowEffect shadowEffect = new DropShadowEffect();
                shadowEffect.Color = Colors.LightGray;
                shadowEffect.Opacity = 0.9;
                shadowEffect.ShadowDepth = 2.0;

                image = new Image();
                image.SnapsToDevicePixels = true;
                image.Source = new BitmapImage(new System.Uri(uri, UriKind.RelativeOrAbsolute));
                image.Effect = shadowEffect;
                // Fill stretches the bitmap to the size given; a NaN width or height leaves that
                // dimension unset.
                image.Stretch = Stretch.Fill;

                if (!(double.IsNaN(width)))
                    image.Width = width;
                if (!(double.IsNaN(height)))
                    image.Height = height;
            }

            return image;
        }

    }


    /// <summary>
    /// By default only the region group is shown, and every group starts closed.
    /// </summary>
    public class Settings
    {
        #region workspace

        public bool ShowTimingGroup = false;
        public bool ShowADCGroup = false;
        public bool ShowImagingGroup = false;
        public bool ShowRegionGroup = true;
        public bool ShowCustomGroup = false;

        public bool IsTimingGroupOpen;
        public bool IsADCGroupOpen;
        public bool IsImagingGroupOpen;
        public bool IsRegionGroupOpen;
        public bool IsCustomGroupOpen;

        #endregion

    }

    /// <summary>
    /// A name/value pair, used by DetectorProperties for its timing and readout mode lists.
    /// </summary>
    public class EnumerationObject
    {
        public string Name = "";
        public int Value = 0;
    }
}
