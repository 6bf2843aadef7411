/*
 * Holds the plug-in's display state for five option groups, each with one flag for whether it is
 * expanded and one for whether it is shown. Only the region group is shown by default. Global
 * loads and saves this object as XML beside the plug-in DLL.
 */
using System.Xml.Serialization;

using PeldaRa.Library.Tools;
using PeldaRa.Controls.Editors;
using PeldaRa.Hardware.Detector;

namespace DetectorAndorCMOS
{
    public class Settings
    {
        public bool IsTimingGroupOpen = false;
        public bool ShowTimingGroup = false;

        public bool IsADCGroupOpen = false;
        public bool ShowADCGroup = false;

        public bool IsImagingGroupOpen = false;
        public bool ShowImagingGroup = false;

        public bool IsRegionGroupOpen = false;
        public bool ShowRegionGroup = true;

        public bool IsCustomGroupOpen = false;
        public bool ShowCustomGroup = false;
    }
}
