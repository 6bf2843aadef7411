using PeldaRa.Library.Tools;

namespace PeldaRa.Math.CurveFitting
{
    public static class Global
    {
        public static Settings Settings = new Settings();

        public static void LoadSettings()
        {
            // The settings file sits beside the plug-in with the same name; without it the defaults stay.
            // An unreadable file falls back to defaults.
            var name = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (System.IO.File.Exists(name))
            {
                try
                {
                    Settings = XmlSerializationHelper.Deserialize<Settings>(name);
                }
                catch
                {
                    Settings = new Settings();
                }
            }
        }

        public static void SaveSettings()
        {
            var name = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize<Settings>(name, Settings);
        }
    }

    public class Settings
    {
        /// <summary>The constraints a curve added with "Add Curve" starts with.</summary>
        public SearchSettings CurveFittingDefaultSearchSettings = new SearchSettings();
    }

    public class SearchSettings
    {
        public SearchParameter Position = new SearchParameter { isFixed = false, useLimits = true, LimitValue = 50 };
        public SearchParameter Height = new SearchParameter { LimitValue = 100 };
        public SearchParameter Width = new SearchParameter { LimitValue = 100, StartValue = 10 };
    }

    public class SearchParameter
    {
        public bool isFixed = false;
        public bool useLimits = false;
        /// <summary>Allowed deviation from the start value while useLimits is set.</summary>
        public double LimitValue = 1;
        public double StartValue = 0;
    }
}
