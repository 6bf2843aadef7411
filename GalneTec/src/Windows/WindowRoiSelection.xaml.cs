/*
 * Edits the first custom region of a Raptor detector in a dialog. Window_Loaded caps width and
 * height at the chip size and fills the editors from region 0. The save button turns origin and
 * size into inclusive bounds, replaces or adds region 0, sets isSaved and closes. Any other
 * detector type leaves the editors untouched and saves nothing.
 */
using System.Windows;
using PeldaRa.Hardware.Detector;

namespace GalneTec.Windows
{
    /// <summary>
    /// Edits the first custom region of the Raptor detector's settings (inclusive zero-based bounds,
    /// as SetupAcquisition reads them).
    /// </summary>
    public partial class WindowRoiSelection : Window
    {
        public bool isSaved = false;
        public DetectorBase detector = null;

        public WindowRoiSelection()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(detector is Raptor.Detector det))
                return;
            ctrlCustomW.Maximum = (int)det.Properties.ChipSize.Width;
            ctrlCustomH.Maximum = (int)det.Properties.ChipSize.Height;
            // Without a stored region the editors keep their defaults, but the chip maxima set
            // above still apply.
            if (det.Settings.RegionOfInterest.CustomRegionOfInterests.Count == 0)
                return;
            RegionDefinition region = det.Settings.RegionOfInterest.CustomRegionOfInterests[0];
            ctrlCustomX.Value = region.x1;
            ctrlCustomY.Value = region.y1;
            ctrlCustomW.Value = region.WidthRaw;
            ctrlCustomH.Value = region.HeightRaw;
            ctrlCustomBinWidth.Value = region.xbin;
            ctrlCustomBinHeight.Value = region.ybin;
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            if (!(detector is Raptor.Detector det))
                return;
            // End bounds are inclusive, so x 10 with width 100 gives columns 10 to 109.
            var region = new RegionDefinition((ushort)ctrlCustomX.Value, (ushort)(ctrlCustomX.Value + ctrlCustomW.Value - 1), (ushort)ctrlCustomBinWidth.Value,
                (ushort)ctrlCustomY.Value, (ushort)(ctrlCustomY.Value + ctrlCustomH.Value - 1), (ushort)ctrlCustomBinHeight.Value);
            var regions = det.Settings.RegionOfInterest.CustomRegionOfInterests;
            if (regions.Count == 0)
                regions.Add(region);
            else
                regions[0] = region;
            // isSaved stays false when the window closes any other way.
            isSaved = true;
            Close();
        }
    }
}
