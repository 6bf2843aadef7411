/*
 * Settings is a plain tree that Global stores as XML. It has one section for library management
 * and one for search, and each holds public fields with default values.
 */
using System.Windows;

namespace Project
{
    public class Settings
    {
        public SettingsManage Manage = new SettingsManage();
        public SettingsSearch Search= new SettingsSearch();
    }

    public class SettingsManage
    {
        public string LastLibrary = "";
    }

    public class SettingsSearch
    {
        /// <summary>
        /// This is kept apart from Manage.LastLibrary, so searching and managing can each remember
        /// a different library.
        /// </summary>
        public string LastLibrary = "";

        public bool PeakSearchIsEnabled = true;
        public bool PeakSearchInitial = true;
        public double PeakSearchMaxDiffPosition = 2;
        public double PeakSearchMaxDiffValuePercent = 10;
        public double PeakSearchTakeResultOverPercent = 10;
        public double PeakSearchMaximumResults = 200;

        /// <summary>
        /// The spectra check has its own enable flag, threshold and result cap, separate from the
        /// peak search values above.
        /// </summary>
        public bool CheckSpectraIsEnabled = true;
        public double CheckSpectraTakeResultOverPercent = 50;
        public double CheckSpectraMaximumResults = 100; 
    }
}
