using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Detector;

namespace DetectorGarrilia.Controls
{
    /// <summary>
    /// One row of the region list: origin, raw size and binning of a region.
    /// </summary>
    public class ROI : StackPanel
    {
        public ROI(RegionDefinition roi)
        {
            Orientation = Orientation.Horizontal;
            foreach (string text in new[] { "x " + roi.x1, "y " + roi.y1, "w " + roi.WidthRaw, "h " + roi.HeightRaw, "bin " + roi.xbin + "x" + roi.ybin })
                Children.Add(new TextBlock { Text = text, Margin = new Thickness(2) });
        }
    }
}
