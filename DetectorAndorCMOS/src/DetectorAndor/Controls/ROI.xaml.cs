/*
 * Shows one region definition's origin, raw width and height, and X and Y binning as label text,
 * filled in once by the constructor that takes the region.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Detector;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaction logic for ROI.xaml
    /// </summary>
    public partial class ROI : System.Windows.Controls.UserControl
    {
        public ROI()
        {
            this.InitializeComponent();
        }

        public ROI(RegionDefinition roi)
        {
            InitializeComponent();

            // The labels hold string copies taken here, so later changes to the region are not
            // shown unless a new control is built.
            labelX.Content = roi.x1.ToString();
            labelY.Content = roi.y1.ToString();
            labelW.Content = roi.WidthRaw.ToString();
            labelH.Content = roi.HeightRaw.ToString();
            labelBinX.Content = roi.xbin.ToString();
            labelBinY.Content = roi.ybin.ToString();
        }
    }
}
