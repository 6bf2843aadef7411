/*
 * Settings panel for the integral view that mirrors the shared Integral settings. Init copies the
 * point count and the relative pixel position options into the controls and reads the active
 * document's x calibration. SaveSettings writes the controls back, rereads the calibration and
 * persists everything. Cursors from CreateCursor save settings on every move and hide the document
 * selection until mouse-up. Unloading the panel clears the chart's line series cursors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Document;
using Library = PeldaRa.Library;

namespace Analysis.DataView.Integral
{
    /// <summary>
    /// Interaktionslogik für ClassControl.xaml
    /// </summary>
    public partial class ClassControl : AnalysisDataViewUIBase
    {
        /// <summary>
        /// Calibrated x values of the active document in its display unit, refreshed by Init and
        /// SaveSettings; it stays null until a document with a calibration array is active.
        /// </summary>
        private double[] xValues;
        public ClassControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ClassControl_Loaded);
        }

        private void ClassControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public override bool Init(AnalysisDataViewBase analysisDataViewBase)
        {
            // With no active document control, Init fails before touching the controls, so they
            // keep their earlier values.
            if (Library.Global.application.Document.ActiveDocumentControl == null) return false;

            if (Library.Global.application.Document.ActiveDocumentControl is PeldaRa.Controls.Document.DocumentControl)
            {
                PeldaRa.Controls.Document.DocumentControl documentControl = (Library.Global.application.Document.ActiveDocumentControl as PeldaRa.Controls.Document.DocumentControl);
                // The array is read only when an x calibration array exists; otherwise xValues
                // keeps its previous contents.
                if (documentControl != null && documentControl.Document != null && documentControl.Document.xCalibration.ValueArray != null)
                    xValues = documentControl.Document.GetCalibrationArray(documentControl.Document.xCalibration.DisplayUnit, false, false, 1);
            }

            ctrlNumPoints.Value = Global.Settings.Integral.integral;
            ctrlIntegralUseRelativePosition.IsChecked = Global.Settings.Integral.UseRelativePixelPosition;
            ctrlIntegralRelPosition.Value = Global.Settings.Integral.RelativePixelPosition;
            // Removing before adding leaves exactly one Unloaded handler even when Init runs
            // several times on the same control.
            this.Unloaded -= new RoutedEventHandler(ClassControl_Unloaded);
            this.Unloaded += new RoutedEventHandler(ClassControl_Unloaded);
            return true;
        }

        /// <summary>
        /// Clears every line series cursor on the active chart, including those not created by
        /// CreateCursor, when the panel is unloaded.
        /// </summary>
        private void ClassControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Library.Global.application.Document.ActiveDocumentControl == null) return;
            if (!(Library.Global.application.Document.ActiveDocumentControl is PeldaRa.Controls.Document.DocumentControl)) return;
            PeldaRa.Controls.Document.DocumentControl documentControl = (Library.Global.application.Document.ActiveDocumentControl as PeldaRa.Controls.Document.DocumentControl);
            if (documentControl.ChartControl == null) return;
            documentControl.ChartControl.ViewXY.LineSeriesCursors.Clear();
        }

        public override void SaveSettings()
        {
            Global.Settings.Integral.integral = ctrlNumPoints.Value;
            Global.Settings.Integral.UseRelativePixelPosition = ctrlIntegralUseRelativePosition.IsChecked.Value;
            Global.Settings.Integral.RelativePixelPosition = ctrlIntegralRelPosition.Value;

            // The settings fields are already updated at this point, but with no active document
            // control the method returns before Global.SaveSettings, so nothing is persisted.
            if (Library.Global.application.Document.ActiveDocumentControl == null) return;
            PeldaRa.Controls.Document.DocumentControl documentControl = (Library.Global.application.Document.ActiveDocumentControl as PeldaRa.Controls.Document.DocumentControl);
            if (documentControl != null && documentControl.Document != null && documentControl.Document.xCalibration.ValueArray != null)
            {
                xValues = documentControl.Document.GetCalibrationArray(documentControl.Document.xCalibration.DisplayUnit, false, false, 1);
            }
            else Global.Settings.Integral.SelectionMode = 0;
            Global.SaveSettings();
        }

        #region Cursor

        /// <summary>
        /// Fügt dem Chart einen neuen verschiebbaren Cursour hinzu
        /// </summary>
        public LightningChartLib.WPF.Charting.Views.ViewXY.LineSeriesCursor CreateCursor(LightningChartLib.WPF.Charting.LightningChart chart, System.Windows.Media.Color color)
        {
            LightningChartLib.WPF.Charting.Views.ViewXY.LineSeriesCursor result = new LightningChartLib.WPF.Charting.Views.ViewXY.LineSeriesCursor();
            // Binds the cursor to the chart's first x axis and starts it at that axis's minimum,
            // so the chart needs at least one x axis.
            result = new LightningChartLib.WPF.Charting.Views.ViewXY.LineSeriesCursor(chart.ViewXY, chart.ViewXY.XAxes[0]);
            result.LineStyle.Color = color;
            result.LineStyle.Width = 2;
            result.SnapToPoints = true;
            result.ValueAtXAxis = chart.ViewXY.XAxes[0].Minimum;
            // While the cursor is dragged, each move saves and hides the selection, and releasing
            // the mouse shows it again.
            result.PositionChanged += new LightningChartLib.WPF.Charting.Views.ViewXY.LineSeriesCursor.PositionChangedEventHandler(Result_PositionChanged);
            result.MouseUp += new MouseEventHandler(Result_MouseUp);
            return result;
        }

        #endregion

        private void Result_PositionChanged(object sender, LightningChartLib.WPF.Charting.Views.ViewXY.PositionChangedEventArgs e)
        {
            // Runs on every position change, so dragging repeatedly persists settings and rereads
            // the calibration.
            SaveSettings();

            if (Library.Global.application.Document.ActiveDocumentControl == null) return;
            if (!(Library.Global.application.Document.ActiveDocumentControl is PeldaRa.Controls.Document.DocumentControl)) return;
            PeldaRa.Controls.Document.DocumentControl documentControl = (Library.Global.application.Document.ActiveDocumentControl as PeldaRa.Controls.Document.DocumentControl);
            if (documentControl != null)
            {
                documentControl.CurrentView.HideSelection = true;
            }
        }

        private void Result_MouseUp(object sender, MouseEventArgs e)
        {
            if (Library.Global.application.Document.ActiveDocumentControl == null) return;
            if (!(Library.Global.application.Document.ActiveDocumentControl is PeldaRa.Controls.Document.DocumentControl)) return;
            PeldaRa.Controls.Document.DocumentControl documentControl = (Library.Global.application.Document.ActiveDocumentControl as PeldaRa.Controls.Document.DocumentControl);
            if (documentControl != null)
            {
                // Shows the selection that was hidden during the drag.
                documentControl.CurrentView.HideSelection = false;
            }
        }
    }
}
