// The custom-region list entry that CustomRegion shows (missing from the part), as the Ninox part's ROI control.
using PeldaRa.Hardware.Detector;

namespace GalneTec.Controls.ROI
{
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
