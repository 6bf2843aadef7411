using System.Windows.Controls;
using PeldaRa.Hardware.Detector;

namespace DetectorPiCam.Controls.ROI
{
    /// <summary>
    /// Read-only summary of one region: origin, raw size and bin factors, filled once.
    /// </summary>
    public partial class ROI : UserControl
    {
        public ROI(RegionDefinition roi)
        {
            InitializeComponent();

            this.labelX.Text = roi.x1.ToString();
            this.labelY.Text = roi.y1.ToString();
            this.labelW.Text = roi.WidthRaw.ToString();
            this.labelH.Text = roi.HeightRaw.ToString();
            this.labelBinX.Text = roi.xbin.ToString();
            this.labelBinY.Text = roi.ybin.ToString();
        }
    }
}
