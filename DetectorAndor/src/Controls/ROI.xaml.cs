/*
 * Read-only display of one region definition. The second constructor copies the region's start
 * corner, raw width and height, and x and y binning into six labels as text, once at construction.
 * Later changes to the region are not shown.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Detector;

namespace DetectorAndor.Controls
{
    public partial class ROI : UserControl
    {
        #region Constructors / destructor

        public ROI()
        {
            InitializeComponent();
        }

        public ROI(RegionDefinition roi)
        {
            InitializeComponent();
            labelX.Content = roi.x1.ToString();
            labelY.Content = roi.y1.ToString();
            labelW.Content = roi.WidthRaw.ToString();
            labelH.Content = roi.HeightRaw.ToString();
            labelBinX.Content = roi.xbin.ToString();
            labelBinY.Content = roi.ybin.ToString();
        }

        #endregion

	}
}
