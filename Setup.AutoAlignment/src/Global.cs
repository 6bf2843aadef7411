/*
 * Holds settings and a pinhole device object that are shared by the whole plug-in, and saves the
 * settings as XML next to the assembly. LoadSettings replaces the Settings object only when that
 * file exists; otherwise the defaults set in the field initializers stay in place. SaveSettings
 * writes the current object back to the same path. Settings groups one SettingsUsage block per
 * alignment step, and the pinhole step adds two arrays to its block.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using File = System.IO.File;
using PeldaRa.Library.PlugInSystem;
using System.Windows.Controls;
using System.Windows;

namespace Setup.AutoAlignment
{
    public static class Global
    {
        /// <summary>
        /// LoadSettings reassigns this field, so a reference taken before loading still points to
        /// the old defaults.
        /// </summary>
        public static Settings Settings = new Settings();

        public static Pinhole.ThorlabsMPH16 ThorlabsPinhole = new Pinhole.ThorlabsMPH16();

        public static void LoadSettings()
        {
            // The XML path comes from the assembly path, for example Setup.AutoAlignment.dll
            // becomes Setup.AutoAlignment.xml; Replace changes every ".dll" in the full path, not
            // only the extension.
            string file = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (File.Exists(file)) Settings = XmlSerializationHelper.Deserialize<Settings>(file);
        }
        public static void SaveSettings()
        {
            string file = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize<Settings>(file, Settings);
        }


    }

    public class Settings
    {
        public Point WindowLocation = new Point();
        public Size WindowSize = new Size();

        /// <summary>
        /// This number is passed to ThorlabsPinhole.Open when the plug-in starts.
        /// </summary>
        public int PinholeComPort = 10;
        public string LinearStageMotorName = "";

        public SettingsUsage Align1 = new SettingsUsage();
        public SettingsUsage Align2 = new SettingsUsage();
        public SettingsAlignPinhole AlignPinhole = new SettingsAlignPinhole();
        public SettingsUsage AlignEntrance = new SettingsUsage();
    }
    public class SettingsUsage
    {
        public JobModes Mode = JobModes.Mapping;
        public string LinearStagePositionName = "";
        public bool FineIsEnabled = false;
        public bool IsEnabled = true;
        public string PowermeterSerial = "";
        public string MirrorName = "";
        public Int32 RangeRough = 500;
        public Int32 StepsRough = 20;
        public Int32 RangeFine = 50;
        public Int32 StepsFine = 20;
    }
    public class SettingsAlignPinhole: SettingsUsage
    {
        /// <summary>
        /// Both default arrays hold six entries in matching order.
        /// </summary>
        public int[] PinholeIndices = new int[] { 15, 14, 13, 12, 10, 5 };
        public int[] Ranges = new int[] { 2000, 1000, 300, 200, 100, 50 };
    }

}
