using System.Windows;
using System.Windows.Controls;

namespace DetectorSYSALIO.Controls.ROI
{
    /// <summary>
    /// Interaction logic for ROI.xaml
    /// </summary>
    public partial class ROI : UserControl
    {
        public ROI()
        {
            // Until this runs, labelX and the other named TextBlocks are null.
            InitializeComponent();
        }
    }
}
