/*
 * Public fields hold the config path and which parameter groups are shown or expanded, and Global
 * reads and writes them as XML.
 */
namespace Detector
{
    public class Settings
    {
        public string RsConfigPath = "";

        //Visibility Settings
        public bool ShowTimingGroup = false;
        public bool ShowADCGroup = false;
        public bool ShowImagingGroup = false;
        /// <summary>
        /// By default only the region group is visible.
        /// </summary>
        public bool ShowRegionGroup = true;
        public bool ShowCustomTimingGroup = false;

        //IsExpanded Settings
        public bool IsDetectorGroupOpen;
        /// <summary>
        /// Expanded flags with no initializer start as false.
        /// </summary>
        public bool IsTimingGroupOpen;
        public bool IsADCGroupOpen;
        public bool IsImagingGroupOpen;
        public bool IsRegionGroupOpen;
        public bool IsCustomTimingGroupOpen = false;
    }
}
