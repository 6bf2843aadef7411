/*
 * A WPF user control that shows one detector region's origin, size and binning as text, copied in
 * at construction.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Detector;


namespace GalneTec.Ninox.Controls.ROI
{
    /// <summary>
    /// Interaction logic for ROI control
    /// </summary>
    public partial class ROI : UserControl
    {
        #region Constructor / Destructor
        /// <summary>
        /// Leaves the labels as the XAML defines them.
        /// </summary>
        public ROI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the labels once from roi, after InitializeComponent has created them; later
        /// changes to roi do not update the text.
        /// </summary>
        public ROI(RegionDefinition roi)
        {
            InitializeComponent();

            this.labelX.Text = roi.x1.ToString();
            this.labelY.Text = roi.y1.ToString();
            this.labelW.Text = roi.Width.ToString();
            this.labelH.Text = roi.HeightRaw.ToString();
            this.labelBinX.Text = roi.xbin.ToString();
            this.labelBinY.Text = roi.ybin.ToString();

        }
        #endregion
    }
}
