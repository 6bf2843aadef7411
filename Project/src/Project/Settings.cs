/*
 * Plain data tree of public fields for the Manage and Search options, read and written as a whole
 * by Global.LoadSettings and Global.SaveSettings. The initial values here apply whenever no
 * settings file exists.
 */
#region Namespace. Using

namespace Project
{
    #endregion


    public class Settings
    {
        public SettingsManage Manage = new SettingsManage();
        public SettingsSearch Search = new SettingsSearch();
    }




    public class SettingsManage
    {

        public string LastLibrary = "";
    }



    public class SettingsSearch
    {

        public string LastLibrary = "";

        public bool PeakSearchIsEnabled = true;
        public double PeakSearchMaxDiffPosition = 2.0;
        public double PeakSearchMaxDiffValuePercent = 10.0;
        public double PeakSearchTakeResultOverPercent = 10.0;
        public double PeakSearchMaximumResults = 200;

        public bool CheckSpectraIsEnabled = true;
        public double CheckSpectraTakeResultOverPercent = 50.0;
        public double CheckSpectraMaximumResults = 100;
    }
}
