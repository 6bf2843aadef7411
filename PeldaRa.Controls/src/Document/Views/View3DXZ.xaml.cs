/*
 * Shows a document's XZ projection as a 3D surface in a LightningChart View3D. X and Z come from
 * the document's calibrations, and the height comes from the data values. DocumentChanged sizes
 * the 3D box and the Y range from the whole document. UpdateData then builds the XZ document,
 * copies its first frame into gridSeries and draws the first and last Z rows as a two-row
 * waterfall. UpdateColorFilter spreads a list of colors evenly over the value range. Chart work in
 * DocumentChanged and UpdateData runs through the application dispatcher, and the data fill is
 * wrapped in BeginUpdate and EndUpdate.
 */
using LightningChartLib.WPF.Charting;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.Views.View3D;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PeldaRa.Controls.Classes;
using PeldaRa.Document;

namespace PeldaRa.Controls.Document.Views
{
    /// <summary>
    /// Registers the view for DisplayMode.Image3DXZ with its label and icon, which
    /// DisplayModeSelectionItem reads to build its combo box entry.
    /// </summary>
    [View(DisplayMode.Image3DXZ, "3D-Image (XZ)", "pack://application:,,,/PeldaRa.Controls;component/Resources/Images/DisplayMode/image3D.png")]
    public class View3DXZ : ViewBase3D
    {
        double[] xAxisValues;
        double[] yAxisValues;
        /// <summary>
        /// This is the scale from data points to 3D box units, chosen so the X dimension becomes
        /// 256 units wide.
        /// </summary>
        float factor;
        bool isLegendBoxVisible = true;
        public View3DXZ() : base()
        {
        }
        public override bool IsLegendBoxVisible
        {
            get => isLegendBoxVisible;
            set
            {
                isLegendBoxVisible = value;
                // Writes straight to the chart, so ChartControl must exist before this property is
                // set.
                ChartControl.View3D.LegendBox.Visible = value;
            }
        }
        public override void DocumentChanged()
        {
            base.DocumentChanged();
            if (Document == null) return;

            var minMax = Document.GetMinMax();
            Application.Current.Dispatcher.Invoke(() =>
            {
                var xDim = Document.xDim;
                var zDim = Document.zDim;

                // Both factors come out as 256 / xDim, so the box width is 256 units. For xDim =
                // 512 and zDim = 100 the factor is 0.5, and the depth is max(50, 256 / 3), which
                // is about 85.3. Because of Math.Max the depth never drops below a third of the
                // width.
                var wFactor = 256f / xDim;
                var dFactor = 256f / xDim;
                factor = Math.Min(wFactor, dFactor);

                ChartControl.View3D.Dimensions.Width = xDim * factor;
                ChartControl.View3D.Dimensions.Depth = Math.Max(zDim * factor, ChartControl.View3D.Dimensions.Width / 3f);

                var axisX = ChartControl.View3D.XAxisPrimary3D;
                var axisY = ChartControl.View3D.YAxisPrimary3D;
                var axisZ = ChartControl.View3D.ZAxisPrimary3D;

                // The lower bound is one below the minimum, so the smallest values sit one unit
                // above the floor of the box.
                axisY.SetRange(minMax.MinValue - 1, minMax.MaxValue);

                try
                {
                    // Failures while resizing are reported as user messages instead of leaving the
                    // dispatcher call as exceptions.
                    gridSeries.SetSize(xDim, zDim);
                }
                catch (Exception ex)
                {
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(SystemIcons.Error, "Error updating View3DXZ", ex.Message, "View3DXZ");
                }
            });
        }

        /// <summary>
        /// Nothing happens unless the document has data and GenerateDocumentXZ returns at least one
        /// frame. Only Frames[0] is drawn.
        /// </summary>
        public override void UpdateData()
        {
            if (DocumentControl.Document != null && Document.HasData)
            {
                var doc = Document.GenerateDocumentXZ();
                if (doc == null || doc.Frames.Count == 0) return;
                var frame = doc.Frames[0];
                var minMax = doc.GetMinMax();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ChartControl.BeginUpdate();

                    factor = 256f / frame.xDim;

                    Axis3DBase axis;
                    axis = ChartControl.View3D.XAxisPrimary3D;
                    var axisX = (AxisX3D)axis;

                    axis = ChartControl.View3D.YAxisPrimary3D;
                    var axisY = (AxisY3D)axis;
                    var axisY2 = ChartControl.View3D.YAxisSecondary3D;

                    axis = ChartControl.View3D.ZAxisPrimary3D;
                    var axisZ = (AxisZ3D)axis;

                    // X values come from the original document's calibration, with point counts
                    // from the XZ document as the fallback. If both are empty, the update is ended
                    // before throwing so the chart is not left inside BeginUpdate, and the
                    // exception leaves through Dispatcher.Invoke.
                    xAxisValues = Document.xCalibration.GetArrayByValueArray(false);

                    if (xAxisValues == null || xAxisValues.Length == 0)
                        xAxisValues = doc.xCalibration.GetCountArray(false);
                    if (xAxisValues == null || xAxisValues.Length == 0)
                    {
                        ChartControl.EndUpdate();
                        throw new Exception("No x-Axis values");
                    }
                    axisX.SetRange(xAxisValues.Min(), xAxisValues.Max());
                    axisX.AutoFormatLabels = true;
                    if (Document.xCalibration != null && !string.IsNullOrEmpty(Document.xCalibration.Label))
                        axisX.Title.Text = Document.xCalibration.Label;
                    else
                        axisX.Title.Text = Document.xCalibration.GetAutoLabel();

                    axisY.Title.Text = "Intensity";
                    axisY.ValueType = AxisValueType.Number;
                    axisY.AutoDivSpacing = false;
                    axisY.DivisionReduction = true;

                    axisY2.Visible = false;

                    axisY.SetRange(minMax.MinValue - 1, minMax.MaxValue);

                    // The frame's Y dimension becomes the chart's Z direction. Without calibration
                    // values it is numbered 1 to yDim.
                    yAxisValues = doc.zCalibration.ValueArray;
                    if (yAxisValues == null)
                    {
                        yAxisValues = new double[frame.yDim];
                        for (int i = 0; i < frame.yDim; i++)
                            yAxisValues[i] = i + 1;
                    }
                    if (yAxisValues == null) throw new Exception("No y-Axis values");
                    axisZ.SetRange(yAxisValues.Min(), yAxisValues.Max());
                    axisZ.AutoFormatLabels = true;
                    axisZ.Title.Text = doc.zCalibration.Label;
                    try
                    {
                        // The grid is resized only when the frame shape differs, so repeated
                        // updates of the same shape skip SetSize.
                        if (gridSeries.SizeX != frame.xDim || gridSeries.SizeZ != frame.yDim)
                            gridSeries.SetSize(frame.xDim, frame.yDim);

                        // The two axis arrays must hold at least xDim and yDim entries; otherwise
                        // the exception is caught below and reported as a message. Points without
                        // a value get NaN as their height.
                        for (int y = 0; y < frame.yDim; y++)
                        {
                            for (int x = 0; x < frame.xDim; x++)
                            {
                                gridSeries.Data[x, y].X = xAxisValues[x];
                                gridSeries.Data[x, y].Z = yAxisValues[y];
                                gridSeries.Data[x, y].Y = frame.GetValueAt(x, y, Double.NaN);
                            }
                        }
                        gridSeries.WireframeType = SurfaceWireframeType3D.None;

                        gridSeries.InvalidateData();

                        // The waterfall has two rows, the first and last Z rows of the frame, and
                        // its base sits one above the data minimum.
                        waterfallSeries3D.SetSize(frame.xDim, 2);
                        waterfallSeries3D.BaseLevel = minMax.MinValue + 1;
                        SurfacePoint[,] arrMesh = new SurfacePoint[frame.xDim, 2];
                        for (int x = 0; x < frame.xDim; x++)
                        {
                            arrMesh[x, 0].X = xAxisValues[x];
                            arrMesh[x, 0].Z = yAxisValues[0];
                            arrMesh[x, 0].Y = frame.GetValueAt(x, 0, Double.NaN);
                            arrMesh[x, 1].X = xAxisValues[x];
                            arrMesh[x, 1].Z = yAxisValues[frame.yDim - 1];
                            arrMesh[x, 1].Y = frame.GetValueAt(x, frame.yDim - 1, Double.NaN);
                        }
                        waterfallSeries3D.Data = arrMesh;
                    }
                    catch (Exception ex)
                    {
                        PeldaRa.Library.Global.application.UserInterface.AddMessage(SystemIcons.Error, "Error updating View3DXZ", ex.Message, "View3DXZ");
                    }
                    ChartControl.EndUpdate();
                });
                // Notifies the DocumentControl after the dispatcher call has finished drawing.
                DocumentControl.DoDocumentViewChanged(this);
            }
        }

        public override void UpdateColorFilter(SettingsColorFilter filter)
        {
            // The base class receives the filter exactly as passed, before the black-to-white
            // fallback below replaces a null filter.
            base.UpdateColorFilter(filter);
            var minMax = Document.GetMinMax();
            var xDim = Document.xDim;
            var zDim = Document.zDim;

            // Builds a uniform palette whose steps are spread evenly from the minimum to the
            // maximum value. With min 0, max 100 and three colors, the step size c is 50, so steps
            // fall at 0, 50 and 100.
            ValueRangePalette palette = new ValueRangePalette(gridSeries);
            if (filter == null)
            {
                filter = new SettingsColorFilter()
                {
                    Colors = new List<System.Windows.Media.Color>() { System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White }
                };
            }
            palette.MinValue = minMax.MinValue;
            palette.Type = PaletteType.Uniform;
            double d = minMax.MinValue;
            double c = (minMax.MaxValue - minMax.MinValue) / (filter.Colors.Count - 1);

            palette.Steps.Clear();
            for (var i = 0; i < filter.Colors.Count; i++)
            {
                palette.Steps.Add(new PaletteStep(palette, filter.Colors[i], d));
                d += c;
            }
            gridSeries.ContourPalette = palette;
        }

    }
}
