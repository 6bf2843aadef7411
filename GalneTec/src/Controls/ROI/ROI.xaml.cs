using PeldaRa.Hardware.Detector;

namespace GalneTec.Controls.ROI
{
    /// <summary>
    /// The list entry of one custom region: origin, raw size and bin factors.
    /// </summary>
    public partial class ROI : System.Windows.Controls.UserControl
    {
        public ROI(RegionDefinition roi)
        {
            InitializeComponent();
            labelX.Text = roi.x1.ToString();
            labelY.Text = roi.y1.ToString();
            labelW.Text = roi.WidthRaw.ToString();
            labelH.Text = roi.HeightRaw.ToString();
            labelBinX.Text = roi.xbin.ToString();
            labelBinY.Text = roi.ybin.ToString();
        }
    }
}
