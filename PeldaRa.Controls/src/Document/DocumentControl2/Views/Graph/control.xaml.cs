/*
 * Code-behind for a WPF user control in the graph view; its only behavior here is building the
 * XAML-defined content when the control is constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Arction.WPF.LightningChartUltimate;
using Arction.WPF.LightningChartUltimate.Annotations;
using Arction.WPF.LightningChartUltimate.Axes;
using Arction.WPF.LightningChartUltimate.Views.ViewXY;
using Arction.WPF.LightningChartUltimate.SeriesXY;
using System.Windows.Threading;
using System.Drawing;
using Color = System.Windows.Media.Color;

namespace PeldaRa.Controls.Document.DocumentControl2.Views.Graph
{
    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class Control : UserControl
    {
        #region CTOR
        public Control()
        {
            // InitializeComponent is generated from the XAML and must run before any named element
            // of this control is used.
            InitializeComponent();

        }
        #endregion
    }
}
