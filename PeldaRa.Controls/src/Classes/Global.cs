using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml.Serialization;
using PeldaRa.Library.Tools;

namespace PeldaRa.Controls.Classes
{
    /// <summary>
    /// Settings of the document views (chosen colour filter, 3D cube) shared by every view. The
    /// static constructor reads them once from "PeldaRa.Controls.settings" in the settings folder;
    /// without the file the defaults hold.
    /// </summary>
    public static class Global
    {
        public static ControlSettings Settings = new ControlSettings();

        private static string FileName
        {
            get { return PeldaRa.Library.Global.SettingsPath + "PeldaRa.Controls.settings"; }
        }

        static Global()
        {
            try
            {
                if (System.IO.File.Exists(FileName)) Settings = XmlSerializationHelper.Deserialize<ControlSettings>(FileName);
            }
            catch
            {
            }
        }

        public static void SaveSettings()
        {
            try
            {
                XmlSerializationHelper.Serialize<ControlSettings>(FileName, Settings);
            }
            catch (Exception ex)
            {
                if (PeldaRa.Library.Global.application != null)
                    PeldaRa.Library.Global.application.UserInterface.AddErrorMessage("Failed to save settings-file.", ex.Message, "PeldaRa.Controls");
            }
        }

        public static Image GetImageFromURI(string uri, double width, double height)
        {
            return PeldaRa.Resources.Global.GetImageFromURI(uri, width, height);
        }
    }

    public class ControlSettings
    {
        private List<PeldaRa.SettingsColorFilter> colorFilters = new List<PeldaRa.SettingsColorFilter>();

        /// <summary>The colour filters of the application settings (Colors.ColorFilters), saved with them.</summary>
        [XmlIgnore]
        public List<PeldaRa.SettingsColorFilter> SettingsColorFilters
        {
            get
            {
                if (PeldaRa.Library.Global.application == null || PeldaRa.Library.Global.application.ApplicationSettings == null) return colorFilters;
                return PeldaRa.Library.Global.application.ApplicationSettings.Settings.Colors.ColorFilters;
            }
        }

        public string SelectedColorFilterName = "";
        public SettingsViewImageXYZ ViewImageXYZ = new SettingsViewImageXYZ();
    }

    /// <summary>Display of the 3D cube (View3DXYZ): points below Threshold are hidden, Intensity scales the rest.</summary>
    public class SettingsViewImageXYZ
    {
        public int Intensity = 1;
        public int Threshold = 0;
        public bool HideWalls = false;
        public bool HideAxis = false;
    }
}
