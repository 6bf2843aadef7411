/*
 * Plug-in-wide preferences saved as XML by Global: which settings groups are shown and expanded,
 * and fast startup.
 */
namespace DetectorGarrilia
{
	public class Settings
	{
		public bool IsTimingGroupOpen = false;
		public bool IsADCGroupOpen = false;
		public bool IsImagingGroupOpen = false;
		public bool IsRegionGroupOpen = false;
		public bool IsCustomGroupOpen = false;

        /// <summary>
        /// FastBoot true skips the 22-second wait before camera polling.
        /// </summary>
        public bool FastBoot = true;
        public bool ShowTimingGroup = false;
        public bool ShowADCGroup = false;
        public bool ShowImagingGroup = false;
        public bool ShowRegionGroup = true;
        public bool ShowCustomGroup = false;
    }
}
