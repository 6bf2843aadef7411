/*
 * Holds the single settings object shared by all analysis views and stores it as XML in the
 * Plugins folder under the application's startup path. The static constructor creates defaults and
 * then tries to load the file, so settings are already loaded the first time Global is touched.
 * Settings panels write their fields into this object and then call SaveSettings. The two image
 * helpers build WPF Image elements from a URI for the user interface.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using System.Windows.Media;

namespace Analysis.DataView
{
    public static class Global
    {
        static public Settings Settings;

        static Global()
        {
            Settings = new Settings();
            LoadSettings();
        }

        /// <summary>
        /// Returns null for an empty URI. If loading fails, the URI is shown in a message box and
        /// null is returned.
        /// </summary>
        static internal Image GetImageFromURI(string uri)
        {
            try
            {
                Image returnImage = null; ;

                if (uri != "")
                {
                    returnImage = new Image();
                    returnImage.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                    returnImage.Stretch = Stretch.None;
                    returnImage.SnapsToDevicePixels = true;
                }
                return returnImage;
            }
            catch
            {
                MessageBox.Show(uri);
                return null;
            }
        }

        /// <summary>
        /// Always returns a sized Image that stretches to fill; if the URI is empty or cannot be
        /// loaded, its Source is simply left unset.
        /// </summary>
        static internal Image GetImageFromURI(string uri, double width, double height)
        {
            Image returnImage = new Image() { SnapsToDevicePixels = true, Stretch = Stretch.Fill, Width = width, Height = height };
            try
            {
                if (uri != "")
                {
                    returnImage.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                }
            }
            catch { }
            return returnImage;
        }

        static public void LoadSettings()
        {
            // The file name is appended to StartupPath without adding a separator.
            string fileName = PeldaRa.Library.Global.StartupPath + @"Plugins\Analysis.DataView.settings";

            if (System.IO.File.Exists(fileName))
            {
                   // This replaces the default instance as a whole. If the file cannot be read,
                   // the current settings are kept.
                   try
                   {
                       Settings = XmlSerializationHelper.Deserialize<Settings>(fileName);
                   }
                   catch { }
            }
        }

        static public void SaveSettings()
        {
            try
            {
                string fileName = PeldaRa.Library.Global.StartupPath + @"Plugins\Analysis.DataView.settings";
                XmlSerializationHelper.Serialize<Settings>(fileName, Settings);
            }
            catch (Exception ex)
            {
                // A failed write is reported in the application's message list instead of being
                // thrown to the caller.
                PeldaRa.Library.Global.application.UserInterface.AddErrorMessage("Failed to save settings-file.", ex.Message, "Analysis.DataView");
            }
        }
    }

}
