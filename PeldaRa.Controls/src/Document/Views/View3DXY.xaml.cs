/*
 * Shows one frame of the current document, chosen by the cursor's z index, as a 3D surface in a
 * LightningChart view. The x calibration runs along the chart's X axis, the y calibration along
 * its Z axis, and data values set the height on the Y axis. DocumentChanged caches the document's
 * min/max and sizes the 3D box. UpdateData rebuilds the axes and fills the grid series on the UI
 * thread while holding the document's data lock; UpdateCursor, HandleKeyDown and UpdateColorFilter
 * all call it. Point colors come from a child "ColorData" document, from several documents packed
 * into RGB channels, from a second document overlaid through a palette, or from the contour
 * palette that UpdateColorFilter builds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using LightningChartLib.WPF.Charting;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.Series;
using LightningChartLib.WPF.Charting.Titles;
using PeldaRa.Controls.Classes;
using PeldaRa.Document;
using PeldaRa.Library.Math.Interpolation;
using PeldaRa.Library.Tools;
using PeldaRa.Resources;
using LightningChartLib.WPF.Charting.Series3D;
using PeldaRa.Controls.Windows;
using ActiproSoftware.Windows.Themes;
using LightningChartLib.WPF.Charting.Editors;
using LightningChartLib.WPF.Charting.Views.View3D;
using PeldaRa.Resources.Classes;
using System.Windows.Ink;

namespace PeldaRa.Controls.Document.Views
{
    /// <summary>
    /// Interaktionslogik für View3DXY.xaml
    /// </summary>
    [View(DisplayMode.Image3DXY, "3D-Image (XY)", "pack://application:,,,/PeldaRa.Controls;component/Resources/Images/DisplayMode/image3D.png")]
    public class View3DXY : ViewBase3D
    {
        #region Member Variables

        /// <summary>
        /// Scale from data pixels to 3D box size. DocumentChanged sets it to the smaller of the x
        /// and y factors, and UpdateData later overwrites it with the x factor alone.
        /// </summary>
        private float factor;

        #endregion

        #region Constructor

        public View3DXY()
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// One X coordinate per column, filled by UpdateXAxis. UpdateData indexes it per column, so
        /// the axis helpers must run before the grid is filled.
        /// </summary>
        private double[] xAxisValues;
        /// <summary>
        /// One Z coordinate per row, filled by UpdateZAxis from the y calibration or from pixel
        /// indices.
        /// </summary>
        private double[] zAxisValues;
        /// <summary>
        /// Document min/max cached by DocumentChanged. UpdateYAxis uses it for the height range and
        /// the single-row waterfall uses it as its base level, so it is stale until DocumentChanged
        /// runs for a new document.
        /// </summary>
        private MinMax minmaxValues;

        #endregion

        #region OverrideProperties

        private bool isLegendBoxVisible = true;
        /// <summary>
        /// The setter writes straight through to the chart's legend box, so ChartControl must exist
        /// whenever this is assigned.
        /// </summary>
        public override bool IsLegendBoxVisible
        {
            get
            {
                return isLegendBoxVisible;
            }
            set
            {
                isLegendBoxVisible = value;
                ChartControl.View3D.LegendBox.Visible = value;
            }
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Refreshes the cached min/max right away, then posts the box sizing to the dispatcher, so
        /// the dimensions change after this method returns.
        /// </summary>
        public override void DocumentChanged()
        {
            base.DocumentChanged();

            if (Document == null)
                return;

            minmaxValues = Document.GetMinMax();

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {


            int xSize = Document.xDim;


            int ySize = Document.yDim;

            // The larger dimension is scaled to 256 and the other keeps its proportion. For
            // example, xSize 512 and ySize 128 give factors 0.5 and 2, so factor is 0.5, width 256
            // and depth 64.
            float factorX = (float)(256.0 / (double)xSize);
            float factorY = (float)(256.0 / (double)ySize);
            factor = Math.Min(factorX, factorY);


            ChartControl.View3D.Dimensions.Width = xSize * factor;
            // A single-row document gets a fixed depth of 5 instead of ySize * factor, which keeps
            // the strip drawn by UpdateData visible.
            if (ySize == 1)
                ChartControl.View3D.Dimensions.Depth = 5;
            else
                ChartControl.View3D.Dimensions.Depth = ySize * factor;
   }
            ));

        }

        /// <summary>
        /// Does nothing unless display is enabled, a chart exists and the document has data. Chart
        /// work runs through the synchronous Dispatcher.Invoke, so the view-changed notification at
        /// the end fires only after the surface is filled.
        /// </summary>
        public override void UpdateData()
        {
            if (DocumentControl == null || !DocumentControl.DisplayEnabled)
                return;

            if (ChartControl == null)
                return;

            if (DocumentControl.Document != null && Document.HasData)
            {
                // The multi-document toolbar controls are shown only when two or more documents
                // are loaded.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (DocumentControl.Documents.Count < 2)
                    {
                        toolBar.sepMulti.Visibility = Visibility.Collapsed;
                        toolBar.ctrlMultiMode.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        toolBar.sepMulti.Visibility = Visibility.Visible;
                        toolBar.ctrlMultiMode.Visibility = Visibility.Visible;
                    }
                }));

                int xSize = Document.xDim;
                int ySize = Document.yDim;

                //Solves Problem Set Z-Cursor To Zero When first Time Selecting Document
                DocumentControl.cursorPosition.Z = Math.Min(DocumentControl.CursorPosition.Z, Document.zDim - 1);
                // Truncated to an int, this becomes the frame index passed to every GetDataValue
                // call below.
                int zPos = (int)DocumentControl.cursorPosition.Z;

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                {
                    // All series and axis changes sit between BeginUpdate and EndUpdate, so the
                    // chart redraws once rather than after each point.
                    ChartControl.BeginUpdate();

                    // The lock covers both the axis arrays and the data reads, so the values shown
                    // all come from one consistent state of the document.
                    lock (Document.DataLock)
                    {
                        factor = (float)(256.0 / (double)Document.xDim);

                        AxisZ3D zAxis = ChartControl.View3D.ZAxisPrimary3D;
                        // These calls must come first because they set xAxisValues and
                        // zAxisValues, which the loops below index.
                        UpdateXAxis();
                        UpdateYAxis();
                        UpdateZAxis();

                        // sameSize stays true only if every non-null document has this document's
                        // x and y size. The combined-color branch needs this because it indexes
                        // every frame with this document's xDim.
                        bool sameSize = true;

                        foreach (PeldaRa.Document.Document doc in DocumentControl.Documents)
                        {
                            if (doc != null)
                            {
                                if (doc.xDim != xSize || doc.yDim != ySize)
                                {
                                    sameSize = false;
                                    break;
                                }
                            }
                        }

                        // A single row is drawn as a two-row strip at Z 0 and 1 that repeats the
                        // same values. The Z axis title is cleared and its range fixed to 0..1.
                        if (Document.yDim == 1)
                        {
                            zAxis.Title.Text = "";
                            if (gridSeries.SizeX != Document.xDim || gridSeries.SizeZ != 2) gridSeries.SetSize(Document.xDim, 2);
                            zAxis.SetRange(0, 1);

                            // The bound is the smaller of xDim and the calibration length, so a
                            // shorter x array is never read past its end.
                            for (int j = 0; j < Math.Min(Document.xDim, xAxisValues.Length); j++)
                            {
                                gridSeries.Data[j, 0].X = xAxisValues[j];
                                gridSeries.Data[j, 0].Y = Document.GetDataValue(j, 0, zPos);
                                gridSeries.Data[j, 0].Z = 0;
                                gridSeries.Data[j, 1].X = xAxisValues[j];
                                gridSeries.Data[j, 1].Y = Document.GetDataValue(j, 0, zPos);
                                gridSeries.Data[j, 1].Z = 1;
                            }

                            // The waterfall series gets the same duplicated row, with its base at
                            // the cached minimum.
                            waterfallSeries3D.SetSize(Document.xDim, 2);
                            waterfallSeries3D.BaseLevel = minmaxValues.MinValue;
                            SurfacePoint[,] point = new SurfacePoint[Document.xDim, 2];
                            for (int j = 0; j < Math.Min(Document.xDim, xAxisValues.Length); j++)
                            {
                                point[j, 0].X = xAxisValues[j];
                                point[j, 0].Z = 0;
                                point[j, 0].Y = Document.GetDataValue(j, 0, zPos);

                                point[j, 1].X = xAxisValues[j];
                                point[j, 1].Z = 1;
                                point[j, 1].Y = Document.GetDataValue(j, 0, zPos);
                            }
                            waterfallSeries3D.Data = point;
                        }
                        else
                        {
                            // The grid is resized only when its dimensions differ, so repeated
                            // updates reuse the existing Data array.
                            if (gridSeries.SizeX != Document.xDim || gridSeries.SizeZ != Document.yDim) gridSeries.SetSize(Document.xDim, Document.yDim);

                            // If the first child is labelled "ColorData" and matches the frame
                            // length, its value at the same x, y and frame is read as an RGB
                            // integer and used for each point's color. The legend is hidden
                            // because the palette does not apply.
                            if (Document.ChildDocuments != null && Document.ChildDocuments.Count > 0 && Document.ChildDocuments[0].FirstFrame.Data.Length == Document.FirstFrame.Data.Length && Document.ChildDocuments[0].Label == "ColorData")
                            {
                                for (int y = 0; y < Document.yDim; y++)
                                {
                                    for (int x = 0; x < Document.xDim; x++)
                                    {
                                        gridSeries.Data[x, y].X = xAxisValues[x];
                                        gridSeries.Data[x, y].Y = Document.GetDataValue(x, y, zPos);
                                        gridSeries.Data[x, y].Z = zAxisValues[y];
                                        gridSeries.Data[x, y].Color = PeldaRa.Library.Tools.ColorExtensions.FromRGBValue((int)Document.ChildDocuments[0].GetDataValue(x, y, zPos));
                                    }
                                }

                                gridSeries.ShowInLegendBox = false;
                            }
                            else if (DocumentControl.Documents.Count > 1 & sameSize && (multiMode == MultiMode.Off || multiMode == MultiMode.Additive || multiMode == MultiMode.MaxValue))
                            {
                                //Color Palette Additive
                                PeldaRa.Document.Frame doc1 = null, doc2 = null, doc3 = null, doc4 = null;
                                // Documents that are absent keep 0 for their max, min and
                                // per-pixel value.
                                double max1 = 0, max2 = 0, max3 = 0, max4 = 0;
                                double min1 = 0, min2 = 0, min3 = 0, min4 = 0;

                                if (DocumentControl.Documents[0] != null)
                                {
                                    doc1 = DocumentControl.Documents[0].FirstFrame;
                                    max1 = doc1.MaxValue;
                                    min1 = doc1.MinValue;
                                }

                                if (DocumentControl.Documents.Count > 1 && DocumentControl.Documents[1] != null)
                                {
                                    doc2 = DocumentControl.Documents[1].FirstFrame;
                                    max2 = doc2.MaxValue;
                                    min2 = doc2.MinValue;
                                }

                                if (DocumentControl.Documents.Count > 2 && DocumentControl.Documents[2] != null)
                                {
                                    doc3 = DocumentControl.Documents[2].FirstFrame;
                                    max3 = doc3.MaxValue;
                                    min3 = doc3.MinValue;
                                }

                                if (DocumentControl.Documents.Count > 3 && DocumentControl.Documents[3] != null)
                                {
                                    doc4 = DocumentControl.Documents[3].FirstFrame;
                                    max4 = doc4.MaxValue;
                                    min4 = doc4.MinValue;
                                }

                                // The shared max is the largest of the four frame maxima; it
                                // scales every channel in the packed color below.
                                double max = max1;
                                max = Math.Max(max, max2);
                                max = Math.Max(max, max3);
                                max = Math.Max(max, max4);

                                double min = min1;
                                min = Math.Max(min, min2);
                                min = Math.Max(min, min3);
                                min = Math.Max(min, min4);

                                double docValue1 = 0, docValue2 = 0, docValue3 = 0, docValue4 = 0;
                                for (int y = 0; y < Document.yDim; y++)
                                {
                                    for (int x = 0; x < Document.xDim; x++)
                                    {
                                        // Row-major offset into FirstFrame.Data. For example, xDim
                                        // 100 with x 3 and y 2 gives 203. This branch always reads
                                        // the first frame, not the frame at zPos.
                                        int dataPos = y * Document.xDim + x;

                                        if (doc1 != null) docValue1 = doc1.Data[dataPos];
                                        if (doc2 != null) docValue2 = doc2.Data[dataPos];
                                        if (doc3 != null) docValue3 = doc3.Data[dataPos];
                                        if (doc4 != null) docValue4 = doc4.Data[dataPos];

                                        // Each value is scaled to 0..255 by the shared max and
                                        // clamped. For example, max 1000 and value 500 give 127.5,
                                        // which becomes 127.
                                        int rValue = TrimAsByte(docValue1 / max * 255);
                                        int gValue = TrimAsByte(docValue2 / max * 255);
                                        int bValue = TrimAsByte(docValue3 / max * 255);
                                        int aValue = TrimAsByte(docValue4 / max * 255);


                                        // In MaxValue mode the first matching branch picks a
                                        // winning document. Its value becomes the height and its
                                        // channel is the only one lit: red, green or blue. The
                                        // final else shows the fourth document's value as gray.
                                        if(multiMode == MultiMode.MaxValue)
                                        {
                                            if (docValue1 == docValue2 || docValue1 == docValue3 || docValue1 > docValue2 && docValue1 > docValue3 && docValue1 > docValue4)
                                            {
                                                max = docValue1;
                                                rValue = TrimAsByte((docValue1 - min) / (max1 - min) * 255);
                                                gValue = 0;
                                                bValue = 0;
                                            }
                                            else if (docValue2 > docValue1 && docValue2 > docValue3 && docValue2 > docValue4)
                                            {
                                                max = docValue2;
                                                rValue = 0;
                                                gValue = TrimAsByte((docValue2 - min) / (max2 - min) * 255);
                                                bValue = 0;
                                            }
                                            else if (docValue3 > docValue1 && docValue3 > docValue2 && docValue3 > docValue4)
                                            {
                                                max = docValue3;
                                                rValue = 0;
                                                gValue = 0;
                                                bValue = TrimAsByte((docValue3 - min) / (max3 - min) * 255);
                                            }
                                            else
                                            {
                                                max = docValue4;
                                                rValue = TrimAsByte((docValue4 - min) / (max4 - min) * 255);
                                                gValue = rValue;
                                                bValue = rValue;
                                            }

                                            // Packs the channels as 0xRRGGBB. For example, r 255,
                                            // g 0 and b 128 give 16711808.
                                            int dataColor = (rValue << 16) | (gValue << 8) | bValue;

                                            gridSeries.Data[x, y].X = xAxisValues[x];
                                            // max holds the winning document's value, assigned in
                                            // the branch above.
                                            gridSeries.Data[x, y].Y = max;
                                            gridSeries.Data[x, y].Z = zAxisValues[y];
                                            gridSeries.Data[x, y].Color = PeldaRa.Library.Tools.ColorExtensions.FromRGBValue(dataColor);
                                        }
                                        else
                                        {
                                            int dataColor = (rValue << 16) | (gValue << 8) | bValue;

                                            gridSeries.Data[x, y].X = xAxisValues[x];
                                            // In Off and Additive modes the height is the sum of
                                            // the first three documents' values, and the color
                                            // packs their three scaled channels.
                                            gridSeries.Data[x, y].Y = docValue1 + docValue2 + docValue3;
                                            gridSeries.Data[x, y].Z = zAxisValues[y];
                                            gridSeries.Data[x, y].Color = PeldaRa.Library.Tools.ColorExtensions.FromRGBValue(dataColor);
                                        }
                                    }
                                }
                                gridSeries.ShowInLegendBox = false;
                            }
                            else if (DocumentControl.Documents.Count == 2 && multiMode == MultiMode.Overlay)
                            {
                                //Color Palette Overlay
                                PeldaRa.Document.Document document2 = DocumentControl.Documents[1];
                                // In Overlay mode the height comes from this document and the
                                // color from document2, sampled at the same calibrated position
                                // shifted by offsetOverlay.
                                MinMax minmax2 = document2.GetMinMax();
                                double[] document2XArray = document2.xCalibration.ValueArray;
                                double[] document2YArray = document2.yCalibration.ValueArray;

                                // The palette uses the toolbar's selected colors, falling back to
                                // black-to-white when none are set, and is expanded into a
                                // 4096-entry lookup table.
                                ColorFilter palette = new ColorFilter(toolBar.colorFilterSelection.SelectedColorFilter.Colors.ToArray());
                                if (palette.ColorTable == null || palette.ColorTable.Length == 0)
                                {
                                    palette.ColorTable = new Color[] { System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White };
                                }
                                palette.GenerateLookupTable(palette.ColorTable, 4096);

                                for (int y = 0; y < Document.yDim; y++)
                                {
                                    for (int x = 0; x < Document.xDim; x++)
                                    {
                                        gridSeries.Data[x, y].X = xAxisValues[x];
                                        gridSeries.Data[x, y].Y = Document.GetDataValue(x, y, zPos);
                                        gridSeries.Data[x, y].Z = zAxisValues[y];

                                        try
                                        {
                                            // Each result is cast to an int and used as a column
                                            // or row index into document2. A NaN from either
                                            // lookup colors the point white.
                                            double xCosValue = PeldaRa.Library.Tools.Arrays.GetCorrectArrayPosition(document2XArray, xAxisValues[x] + offsetOverlay.X);
                                            double yCosValue = PeldaRa.Library.Tools.Arrays.GetCorrectArrayPosition(document2YArray, zAxisValues[y] + offsetOverlay.Y);


                                            if (double.IsNaN(xCosValue) || double.IsNaN(yCosValue))
                                                gridSeries.Data[x, y].Color = Colors.White;
                                            else
                                            {
                                                double colorValue = document2.FirstFrame.GetValueAt((int)xCosValue, (int)yCosValue);
                                                // The value is normalised over document2's range and
                                                // scaled to 4096 entries, then clamped to 0..4095.
                                                // For example, with range 0..100, a value of 25
                                                // gives index 1024, and 100 gives 4096, which is
                                                // clamped to 4095.
                                                int indexValue = (int)(((colorValue - minmax2.MinValue) / (minmax2.MaxValue - minmax2.MinValue)) * (double)4096);
                                                if (indexValue < 0)
                                                    indexValue = 0;
                                                if (indexValue > 4096 - 1)
                                                    indexValue = 4096 - 1;
                                                gridSeries.Data[x, y].Color = palette.LookupTable[indexValue];
                                            }
                                        }
                                        catch (Exception e)
                                        {

                                        }
                                    }
                                }
                                gridSeries.ShowInLegendBox = true;
                            }
                            else
                            {
                                // The default case sets plain heights and no point colors, so the
                                // contour palette from UpdateColorFilter colors the surface and
                                // the legend is shown.
                                for (int y = 0; y < Document.yDim; y++)
                                {
                                    for (int x = 0; x < Document.xDim; x++)
                                    {
                                        gridSeries.Data[x, y].X = xAxisValues[x];
                                        gridSeries.Data[x, y].Y = Document.GetDataValue(x, y, zPos);
                                        gridSeries.Data[x, y].Z = zAxisValues[y];
                                    }
                                }
                                gridSeries.ShowInLegendBox = true;
                            }
                        }
                    }

                    // Data was edited in place, so InvalidateData is needed for the chart to pick
                    // up the new values.
                    gridSeries.InvalidateData();
                    gridSeries.WireframeType = SurfaceWireframeType3D.None;

                    ChartControl.View3D.YAxisPrimary3D.Units.Text = Document.DataLabel;

                    if (string.IsNullOrEmpty(Document.Label))
                        gridSeries.Title.Text = "3D-Image";
                    else
                        gridSeries.Title.Text = Document.Label;

                    ChartControl.EndUpdate();
                }));

                // Runs after the synchronous Invoke, so listeners see the finished surface.
                DocumentControl?.DoDocumentViewChanged(this);
            }
        }
        /// <summary>
        /// Clamps to 0..255 and truncates toward zero. For example, 300.7 gives 255, 12.9 gives 12
        /// and -3 gives 0.
        /// </summary>
        private int TrimAsByte(double v)
        {
            if (v < 0) v = 0;
            if (v > 255) v = 255;
            return (int)v;
        }
        /// <summary>
        /// The surface shows a whole frame, so only a z change, which selects a different frame,
        /// triggers a rebuild.
        /// </summary>
        public override void UpdateCursor(bool xChanged = false, bool yChanged = false, bool zChanged = false)
        {
            if(zChanged)
                UpdateData();
        }

        /// <summary>
        /// Builds a gradient contour palette whose steps are spread evenly over the document's
        /// value range. Cases whose colors come from the points themselves skip the palette.
        /// </summary>
        public override void UpdateColorFilter(SettingsColorFilter filter)
        {
            ValueRangePalette palette = new ValueRangePalette(gridSeries);
            // Overlay mode replaces the requested filter with black-to-white before the base class
            // and the step loop see it.
            if(multiMode == MultiMode.Overlay)
            {
                palette.Type = PaletteType.Gradient;
                filter = new SettingsColorFilter() { Colors = new System.Collections.Generic.List<Color>() { System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White } };
            }
            base.UpdateColorFilter(filter);

            MinMax minmax = Document.GetMinMax();

            // With no filter, a ColorData child or multiple documents switch to per-point fill and
            // return without a palette. Otherwise a black-to-white gradient is used.
            if (filter == null)
            {
                if (Document.ChildDocuments != null && Document.ChildDocuments.Count > 0 && Document.ChildDocuments[0].FirstFrame.Data.Length == Document.FirstFrame.Data.Length && Document.ChildDocuments[0].Label == "ColorData")
                {
                    gridSeries.Fill = SurfaceFillStyle.FromSurfacePoints;
                    return;
                }
                else if (DocumentControl.Documents.Count > 1)
                {
                    gridSeries.Fill = SurfaceFillStyle.FromSurfacePoints;
                    return;
                }
                else
                {
                    palette.Type = PaletteType.Gradient;
                    filter = new SettingsColorFilter() { Colors = new System.Collections.Generic.List<Color>() { System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White } };
                }
            }

            palette.MinValue = minmax.MinValue;
            palette.Type = PaletteType.Gradient;
            double start = minmax.MinValue;
            // Steps are evenly spaced from min. For example, range 0..100 with three colors gives
            // steps at 0, 50 and 100. With one color the step length divides by zero, but only the
            // step at min is added.
            double steplength = (minmax.MaxValue - minmax.MinValue) / (filter.Colors.Count - 1);
            palette.Steps.Clear();
            for (int i = 0; i < filter.Colors.Count; i++)
            {
                palette.Steps.Add(new PaletteStep(palette, filter.Colors[i], start));
                start += steplength;
            }
            gridSeries.ContourPalette = palette;

            // Overlay colors are written per point, so the fill switches to surface points and
            // UpdateData recomputes them.
            if(multiMode == MultiMode.Overlay)
            {
                gridSeries.Fill = SurfaceFillStyle.FromSurfacePoints;
                palette.Type = PaletteType.Gradient;
                UpdateData();
            }
        }

        #endregion

        #region PrivateMethods
        /// <summary>
        /// Dark themes reuse the X axis title's current color; every other theme gets black.
        /// </summary>
        private System.Windows.Media.Color GetAxisLabelColor()
        {
            switch (ThemeManager.CurrentTheme)
            {
                case "MetroDark":
                case "OfficeBlack":
                    return ChartControl.View3D.XAxisPrimary3D.Title.Color;
                case "MetroLight":
                case "OfficeBlue":
                    return System.Windows.Media.Colors.Black;
                default:
                    return System.Windows.Media.Colors.Black;

            }
        }
        /// <summary>
        /// Tries the calibration's value array first, then a linear array for PixelItem
        /// calibrations, then a count array. If all three are null it returns without touching the
        /// axis.
        /// </summary>
        private void UpdateXAxis()
        {
            AxisX3D xAxis = ChartControl.View3D.XAxisPrimary3D;

            xAxisValues = Document.xCalibration.GetArrayByValueArray();
            if (xAxisValues == null && Document.xCalibration.Type == CalibType.PixelItem)
                xAxisValues = Document.xCalibration.GetLinearArray();
            if (xAxisValues == null)
                xAxisValues = Document.xCalibration.GetCountArray();
            if (xAxisValues == null)
                return;

            // Min and Max scan the whole array, so the range follows the data even if the
            // calibration runs in descending order.
            xAxis.SetRange(xAxisValues.Min(), xAxisValues.Max());
            xAxis.AutoFormatLabels = true;
            xAxis.Title.Text = Document.xCalibration.GetAutoLabel();

            xAxis.Title.DistanceToAxis = 12;
            xAxis.Title.Color = GetAxisLabelColor();
        }

        /// <summary>
        /// The range comes from the cached minmaxValues, so it reflects the last DocumentChanged
        /// rather than the current frame.
        /// </summary>
        private void UpdateYAxis()
        {
            AxisY3D yAxis = ChartControl.View3D.YAxisPrimary3D;

            if (Document != null)
                yAxis.Title.Text = Document.DataLabel;

            yAxis.SetRange(minmaxValues.MinValue, minmaxValues.MaxValue);

            yAxis.Title.Color = GetAxisLabelColor();
            yAxis.Title.DistanceToAxis = 15;
        }

        /// <summary>
        /// DefaultLambda calibrations use their value array and PixelItem calibrations a linear
        /// array of yDim points. Any other type, or a length that differs from yDim, falls back to
        /// pixel indices from 0 to yDim - 1, titled "Pixel".
        /// </summary>
        private void UpdateZAxis()
        {
            AxisZ3D zAxis = ChartControl.View3D.ZAxisPrimary3D;

            zAxis.Title.Text = Document.yCalibration.GetAutoLabel();

            switch (Document.yCalibration.Type)
            {
                case CalibType.DefaultLambda:
                    zAxisValues = Document.yCalibration.ValueArray;
                    break;
                case CalibType.PixelItem:
                    zAxisValues = Document.yCalibration.GetLinearArray(Document.yDim);
                    break;
                default:
                    zAxisValues = null;
                    break;
            }

            if (zAxisValues == null || zAxisValues.Length != Document.yDim)
            {
                zAxisValues = Linear.GetLinearArray(0, Document.yDim - 1, Document.yDim);
                zAxis.Title.Text = "Pixel";
            }
            else
                zAxis.Title.Text = Document.yCalibration.Label;

            zAxis.Title.DistanceToAxis = 12;
            zAxis.Title.Color = GetAxisLabelColor();

            // LINQ Min and Max throw on an empty array, so the range is set only when there is at
            // least one row.
            if (zAxisValues.Length > 0)
                zAxis.SetRange(zAxisValues.Min(), zAxisValues.Max());
            zAxis.AutoFormatLabels = true;

        }

        /// <summary>
        /// When the overlay toggle is checked in Overlay mode, each arrow key moves the overlay
        /// offset by 0.1 calibrated units and redraws. Up lowers Y, Down raises it, Left raises X
        /// and Right lowers it.
        /// </summary>
        public override void HandleKeyDown(KeyEventArgs e)
        {
            base.HandleKeyDown(e);

            if(multiMode == MultiMode.Overlay && toolBar.ctrlMultiOverlay.IsChecked.GetValueOrDefault())
            {
                switch (e.Key)
                {
                    case Key.Up:
                        offsetOverlay.Y -= 0.1;
                        UpdateData();
                        break;
                    case Key.Down:
                        offsetOverlay.Y += 0.1;
                        UpdateData();
                        break;
                    case Key.Left:
                        offsetOverlay.X += 0.1;
                        UpdateData();
                        break;
                    case Key.Right:
                        offsetOverlay.X -= 0.1;
                        UpdateData();
                        break;
                }
            }
        }

        #endregion
        /// <summary>
        /// Added to this document's calibrated X and Z coordinates before document2 is sampled. The
        /// offset persists across updates until changed by the arrow keys.
        /// </summary>
        System.Windows.Point offsetOverlay = new System.Windows.Point();
    }
}
