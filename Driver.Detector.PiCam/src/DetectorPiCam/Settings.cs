/*
 * Flags for showing each settings group and remembering whether it is expanded; the region group
 * is shown by default, the others are hidden.
 */
namespace DetectorPiCam
{
    public class Settings
    {
        public bool ShowTimingGroup = false;
        public bool IsTimingGroupOpen;
        public bool ShowADCGroup = false;
        public bool IsADCGroupOpen;
        public bool ShowImagingGroup = false;
        public bool IsImagingGroupOpen;
        public bool ShowRegionGroup = true;
        public bool IsRegionGroupOpen;
        public bool ShowCustomTimingGroup = false;
        public bool IsCustomTimingGroupOpen;
    }
}
