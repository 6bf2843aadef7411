/*
 * Plots the first frame of a Document against its x calibration values, redrawing whenever the
 * Document property changes, whether it is set in code or through a binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PeldaRa.Controls.Document
{
    /// <summary>
    /// Interaction logic for SimpleChart.xaml
    /// </summary>
    public partial class SimpleChart : UserControl
    {
        public SimpleChart()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(nameof(Document), typeof(PeldaRa.Document.Document), typeof(SimpleChart), new FrameworkPropertyMetadata(null, OnDocumentChanged));

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SimpleChart view = (SimpleChart)d;
            view.UpdateChart(view.Document);
        }

        public PeldaRa.Document.Document Document
        {
            get { return (PeldaRa.Document.Document)GetValue(DocumentProperty); }
            set
            {
                SetValue(DocumentProperty, value);
                // Redraws even when the same value is assigned, since the change callback fires
                // only on an actual change.
                UpdateChart(value);
            }
        }

        private void UpdateChart(PeldaRa.Document.Document? doc)
        {
            // Clears first, so a null or incomplete document leaves the chart empty, because the
            // accesses below throw and the empty catch absorbs it.
            chart.Clear();
            try
            {
                double[] xValues = doc!.xCalibration!.ValueArray;
                double[] yValues = doc.FirstFrame!.Data;

                Point[] data = new Point[xValues.Length];
                // Uses the x length: with 3 x values and 5 y values, only 3 points are plotted,
                // while fewer y than x values throws and plots nothing.
                for (int i = 0; i < xValues.Length; i++)
                {
                    data[i] = new Point(xValues[i], yValues[i]);
                }

                chart.AddData(data, Colors.Orange);
                chart.Update();
            }
            catch { }
        }
    }
}
