/*
 * Shared static state and helpers for the plug-in. It holds the single Settings instance, loads
 * and saves it as XML beside the plug-in assembly, and builds WPF Image elements with a light drop
 * shadow. Loading and saving swallow every exception, so a bad file or a failed write leaves the
 * current settings in memory unchanged.
 */
using System;
using System.IO;
using File = System.IO.File;
using System.Reflection;

using PeldaRa.Library.Tools;

using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


namespace DetectorGarrilia
{
	public static class Global
    {		
        public static Settings Settings = new Settings();
        public static PeldaRa.Library.PlugInSystem.IApplication application { get { return PeldaRa.Library.Global.application; } }
        public static string SettingsCamerasPath { get { return PeldaRa.Library.Global.SettingsCamerasPath; } }
		
        public static void LoadSettings()
        {
            // The file sits beside the plug-in under the same name, e.g. DetectorGarrilia.dll
            // gives DetectorGarrilia.xml.
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
			LoadSettings(filename);
        }
        /// <summary>
        /// Settings is replaced only after deserialization succeeds, so a missing or unreadable
        /// file keeps the current instance, which is the defaults on first load.
        /// </summary>
        public static void LoadSettings(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    Settings instance = XmlSerializationHelper.Deserialize<Settings>(filename);
                    Settings = instance;
                }
            }
            catch (Exception)
            {
			}
        }
        public static void SaveSettings()
        {
            // Replace changes every ".dll" in the path, not only the extension, so a folder named
            // "x.dll" would change as well.
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
			SaveSettings(filename);
        }
        public static void SaveSettings(string filename)
        {
            try
            {
				// Any failure is swallowed, and the caller gets no sign that nothing was written.
				XmlSerializationHelper.Serialize<Settings>(filename, Settings);
			}
            catch (Exception)
            {
			}
        }

		/// <summary>
		/// An empty uri gives null. Otherwise the image is shown at its natural size with
		/// Stretch.None.
		/// </summary>
		public static Image GetImageFromURI(string uri)
		{
			Image image = null;
			if (uri != "")
			{
				// Light grey shadow at opacity 0.9, offset 2, the same in both overloads.
				System.Windows.Media.Effects.DropShadowEffect ef = new System.Windows.Media.Effects.DropShadowEffect();
				ef.Color = System.Windows.Media.Colors.LightGray;
				ef.Opacity = 0.9;
				ef.ShadowDepth = 2;

				image = new Image();
				image.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
				image.Stretch = System.Windows.Media.Stretch.None;
				image.SnapsToDevicePixels = true;
				image.Effect = ef;
			}
			return image;
		}

		/// <summary>
		/// The image fills the given size. A NaN width or height leaves that dimension unset for
		/// layout to decide, so (uri, 32, double.NaN) sets only Width.
		/// </summary>
		public static Image GetImageFromURI(string uri, double width, double height)
		{
			Image image = null;
			if (uri != "")
			{
				System.Windows.Media.Effects.DropShadowEffect ef = new System.Windows.Media.Effects.DropShadowEffect();
				ef.Color = System.Windows.Media.Colors.LightGray;
				ef.Opacity = 0.9;
				ef.ShadowDepth = 2;

				image = new Image();
				image.SnapsToDevicePixels = true;
				image.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
				image.Effect = ef;
				image.Stretch = System.Windows.Media.Stretch.Fill;
				if (!double.IsNaN(width))
					image.Width = width;
				if (!double.IsNaN(height))
					image.Height = height;
			}
			return image;
		}

	}
}
