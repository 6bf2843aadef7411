/*
 * Static holder of the driver-wide Settings, loaded from and saved to the assembly path with
 * ".dll" replaced by ".xml". LoadSettings keeps the current object when that file is missing.
 */
using System;

using Microsoft.Win32;
using System.IO;
using System.Reflection;
using PeldaRa.Library.Tools;
using File = System.IO.File;

namespace Detector
{
	public static class Global
	{

        public static void LoadSettings()
        {
            String filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (File.Exists(filename))
                Settings = XmlSerializationHelper.Deserialize<Settings>(filename);
        }

        public static void SaveSettings()
        {
            String filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize<Settings>(filename, Settings);
        }

        // settings
		public static Settings Settings = new Settings();
	}
}
