/*
 * Shows the frame at the cursor's Z position as a paletted intensity grid on the chart's XY view.
 * Init builds the tool bars, grid, selection annotation and cursor, then hooks the mouse handlers
 * and runs DocumentChanged, UpdateData and ResetZoom in that order. UpdateData samples the frame
 * into view pixels and rebuilds the grid and palette, and it returns early until Init has created
 * the grid. The shared field step converts between frame pixels and view pixels in UpdateData,
 * SetCursor, the autoscale button and the mouse-up handler. A left drag longer than 5 units
 * becomes the selection, while a shorter click clears it and moves the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using LightningChartLib.WPF.Charting;
using LightningChartLib.WPF.Charting.Annotations;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.SeriesXY;
using LightningChartLib.WPF.Charting.Views.ViewXY;
using PeldaRa.Document;
using PeldaRa.Library;
using Global = PeldaRa.Library.Global;

namespace PeldaRa.Controls.Document.Views
{
    /// <summary>
    /// Image view (XY) of the frame at the cursor's Z position, drawn through a colour filter
    /// (the tool bar's, or FixedFilter when set). The axes count view pixels: with ReducedSize
    /// every "step"-th pixel of large frames is shown (xDimView wide), and the selection and the
    /// cursor are taken in view pixels. A rectangle dragged with the left button is the selection;
    /// it raises OnMouseSelectionChanged.
    /// </summary>
    [View(DisplayMode.ImageXY, "Image (XY)", "pack://application:,,,/PeldaRa.Controls;component/Resources/Images/DisplayMode/image.png")]
    public class ViewImage : ViewBase
    {
        /// <summary>Largest width or height shown with ReducedSize.</summary>
        const int ReducedMaxSize = 1024;

        ViewImageToolBar toolBar;
        ZoomToolBar zoomToolBar;
        IntensityGridSeries imageMap;
        AnnotationXY annotationSelection;
        Cursor2D cursor;
        /// <summary>
        /// Last frame drawn; null until UpdateData gets past its early returns, and the tool bar
        /// and mouse-up handlers do nothing while it is null.
        /// </summary>
        Frame frame = null;
        /// <summary>
        /// Divisor from frame pixels to view pixels; stays 1 unless ReducedSize shrinks a large
        /// frame.
        /// </summary>
        int step = 1;
        bool isLegendBoxVisible = true;
        /// <summary>
        /// Position of the last button press in chart coordinates; the move and up handlers measure
        /// the drag from it.
        /// </summary>
        Point mouseDownPosition;
        /// <summary>
        /// True from a left-button press until the mouse-up that ends it; a press of any other
        /// button clears it.
        /// </summary>
        bool doSelection = false;

        public event DefaultArgsHandler OnMouseSelectionChanged;

        /// <summary>Shows large frames reduced to at most 1024 pixels across.</summary>
        public bool ReducedSize { get; set; }

        /// <summary>Colour filter used instead of the tool bar's while set.</summary>
        public PeldaRa.Controls.Classes.SettingsColorFilter FixedFilter { get; set; }

        /// <summary>The colour filter the image is drawn with.</summary>
        internal SettingsColorFilter selectedColorFilter
        {
            get
            {
                // Without FixedFilter the tool bar's selection is used, so this needs the tool bar
                // that Init creates.
                if (FixedFilter == null) return toolBar.colorFilterSelection.SelectedColorFilter;
                return new SettingsColorFilter { Name = FixedFilter.Name, Colors = FixedFilter.Colors, CanEdit = FixedFilter.CanEdit };
            }
        }

        /// <summary>Width of the image in view pixels.</summary>
        public int xDimView { get; private set; }
        /// <summary>
        /// Height in view pixels; it and xDimView stay 0 until the first UpdateData, which
        /// ResetZoom checks.
        /// </summary>
        public int yDimView { get; private set; }

        public string SelectedColorFilterName
        {
            get { return toolBar.colorFilterSelection.SelectedItemName; }
            set { toolBar.colorFilterSelection.SelectedItemName = value; }
        }

        public override bool IsLegendBoxVisible
        {
            get { return isLegendBoxVisible; }
            set
            {
                isLegendBoxVisible = value;
                // The value is stored even without a chart, so Init can apply it when it creates
                // the legend box.
                if (ChartControl != null && ChartControl.ViewXY.LegendBoxes.Count > 0)
                    ChartControl.ViewXY.LegendBoxes.First().Visible = value;
            }
        }

        public override void Init()
        {
            DocumentControl.CleanUp();
            toolBar = new ViewImageToolBar();
            toolBar.autoscale.Click += toolBarButton_Click;
            toolBar.arrowPreviousFrame.Click += toolBarButton_Click;
            toolBar.arrowNextFrame.Click += toolBarButton_Click;
            // A new filter redraws through UpdateData, which rebuilds the palette from the whole
            // frame's MinMax, so any autoscaled range is dropped.
            toolBar.colorFilterSelection.SelectionChanged += (s, e) => UpdateData();
            // cross sections, XZ, pixel ratio, distance and multi-document modes are not part of this view
            foreach (UIElement element in new UIElement[] { toolBar.btnKeepRatio, toolBar.crossSections, toolBar.btnPixel, toolBar.viewXZ, toolBar.ctrlSelection, toolBar.btnToggleDistance, toolBar.sepMulti, toolBar.popupMulti })
                element.Visibility = Visibility.Collapsed;
            DocumentControl.ToolBarTray.ToolBars.Add(toolBar);

            zoomToolBar = new ZoomToolBar();
            zoomToolBar.zoom100.Click += (s, e) => ResetZoom();
            DocumentControl.ToolBarTray.ToolBars.Add(zoomToolBar);

            // The tool bars exist even without a chart, but the grid stays null, so UpdateData and
            // SetCursor then do nothing.
            if (ChartControl == null) return;

            ChartControl.BeginUpdate();
            ChartControl.ChartRenderOptions.AntiAliasLevel = (uint)Global.application.ApplicationSettings.Settings.DocControlView.AntialiasingFactor;
            ChartControl.ChartBackground.Color = Global.ApplicationColors.ImageChartBackground[0];
            ChartControl.ViewXY.GraphBackground.Color = Global.ApplicationColors.ImageBackground[0];
            ChartControl.ViewXY.Annotations.Clear();
            ChartControl.ViewXY.PointLineSeries.Clear();
            ChartControl.ViewXY.IntensityGridSeries.Clear();
            ChartControl.ViewXY.LegendBoxes.Clear();
            ChartControl.ViewXY.ZoomPanOptions.WheelZooming = WheelZooming.HorizontalAndVertical;
            ChartControl.ActiveView = ActiveView.ViewXY;
            ChartControl.Title.Visible = false;
            ChartControl.ViewXY.LegendBoxes.Add(new LegendBoxXY(ChartControl.ViewXY) { Visible = isLegendBoxVisible, Position = LegendBoxPositionXY.BottomRight });

            AxisX xAxis = ChartControl.ViewXY.XAxes[0];
            AxisY yAxis = ChartControl.ViewXY.YAxes[0];
            xAxis.ScrollMode = XAxisScrollMode.None;
            xAxis.Title.Text = "Pixel";
            yAxis.Title.Text = "Pixel";
            // row 0 at the top, as the camera reads it
            yAxis.Reversed = true;

            // Hidden until UpdateData has filled it with data.
            imageMap = new IntensityGridSeries(ChartControl.ViewXY, xAxis, yAxis)
            {
                PixelRendering = true,
                Fill = IntensityFillStyle.Paletted,
                AllowUserInteraction = false,
                Visible = false
            };
            ChartControl.ViewXY.IntensityGridSeries.Add(imageMap);

            annotationSelection = new AnnotationXY(ChartControl.ViewXY, xAxis, yAxis)
            {
                LocationCoordinateSystem = CoordinateSystem.AxisValues,
                Sizing = AnnotationXYSizing.AxisValuesBoundaries,
                Style = AnnotationStyle.Rectangle,
                AllowUserInteraction = false,
                Visible = false
            };
            // A mostly transparent fill keeps the image visible under the selection.
            annotationSelection.Fill.Color = Color.FromArgb(30, 0, 148, 255);
            annotationSelection.BorderLineStyle.Color = Colors.White;
            ChartControl.ViewXY.Annotations.Add(annotationSelection);

            cursor = new Cursor2D(this, ChartControl, xAxis, yAxis, Global.ApplicationColors.ImageCrosshair);
            ChartControl.EndUpdate();

            // Removing the handlers first keeps a repeated Init from attaching them twice.
            ResetEvents();
            ChartControl.MouseDown += ChartControl_MouseDown;
            ChartControl.MouseMove += ChartControl_MouseMove;
            ChartControl.MouseUp += ChartControl_MouseUp;

            // UpdateData sets xDimView and yDimView, which ResetZoom needs for the axis ranges.
            DocumentChanged();
            UpdateData();
            ResetZoom();
        }

        public override void ResetEvents()
        {
            if (ChartControl == null) return;
            ChartControl.MouseDown -= ChartControl_MouseDown;
            ChartControl.MouseMove -= ChartControl_MouseMove;
            ChartControl.MouseUp -= ChartControl_MouseUp;
        }

        public override void UpdateData()
        {
            if (DocumentControl == null || !DocumentControl.DisplayEnabled || ChartControl == null || imageMap == null) return;
            if (Document == null || !Document.HasData) return;

            // Z is clamped to the frame list, e.g. Z = 7 with 5 frames shows frame 4, and a
            // negative Z shows frame 0.
            int z = Math.Max(0, Math.Min((int)DocumentControl.CursorPosition.Z, Document.Frames.Count - 1));
            frame = Document.Frames[z];
            // Example: a 3000 × 2000 frame gives 3000 / 1024 = 2.93, which rounds up to step 3. A
            // frame at most 1024 pixels across keeps step 1.
            step = ReducedSize ? Math.Max(1, (int)Math.Ceiling(Math.Max(frame.xDim, frame.yDim) / (double)ReducedMaxSize)) : 1;
            // Integer division drops leftover pixels (3000 / 3 = 1000, 2000 / 3 = 666), and Max
            // keeps at least one pixel.
            int xDim = Math.Max(1, frame.xDim / step);
            int yDim = Math.Max(1, frame.yDim / step);

            double[][] data = new double[yDim][];
            for (int y = 0; y < yDim; y++)
            {
                data[y] = new double[xDim];
                // Each view pixel takes frame pixel (y·step, x·step) from the row-major data, with
                // the row clamped to the last one. With step 3, view (x 2, y 1) reads index 3·xDim
                // + 6.
                for (int x = 0; x < xDim; x++)
                    data[y][x] = frame.Data[Math.Min(y * step, frame.yDim - 1) * frame.xDim + x * step];
            }

            ChartControl.BeginUpdate();
            try
            {
                // This is compared before the sizes are overwritten, so only a size change resets
                // the zoom and stepping between equal-sized frames keeps the user's zoom.
                bool sizeChanged = xDim != xDimView || yDim != yDimView;
                xDimView = xDim;
                yDimView = yDim;
                // The grid is resized only when needed, and its ranges 0..xDim-1 make each axis
                // value equal to one view pixel.
                if (imageMap.SizeX != xDim || imageMap.SizeY != yDim)
                {
                    imageMap.SetSize(xDim, yDim);
                    imageMap.SetRangesXY(0, xDim - 1, 0, yDim - 1);
                }
                // RowsColumns matches the data[y][x] layout built above.
                imageMap.SetValuesData(data, IntensityGridValuesDataOrder.RowsColumns);
                // The palette always spans the whole frame here, so it replaces an autoscaled
                // range.
                imageMap.ValueRangePalette = CreatePalette(frame.MinMax);
                imageMap.Visible = true;
                imageMap.InvalidateValuesDataOnly();
                if (sizeChanged) ResetZoom();
                SetCursor();
            }
            catch (Exception ex)
            {
                // EndUpdate and the view-changed notice below still run after an error caught
                // here.
                Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Error updating ViewImage", ex.Message, "ViewImage");
            }
            ChartControl.EndUpdate();
            DocumentControl.DoDocumentViewChanged(this);
        }

        /// <summary>Gradient over the filter's colours from the minimum to the maximum (black to white without a filter).</summary>
        ValueRangePalette CreatePalette(MinMax minmax)
        {
            SettingsColorFilter filter = selectedColorFilter;
            // A filter with fewer than two colours falls back to a black-to-white gradient.
            List<Color> colors = filter != null && filter.Colors.Count > 1 ? filter.Colors : new List<Color> { Colors.Black, Colors.White };
            ValueRangePalette palette = new ValueRangePalette(imageMap) { Type = PaletteType.Gradient, MinValue = minmax.MinValue };
            // Example: min 0, max 300 and 4 colours place the steps at 0, 100, 200 and 300. When
            // min equals max, all steps sit at min.
            double stepValue = (minmax.MaxValue - minmax.MinValue) / (colors.Count - 1);
            for (int i = 0; i < colors.Count; i++)
                palette.Steps.Add(new PaletteStep(palette, colors[i], minmax.MinValue + i * stepValue));
            return palette;
        }

        public override void ResetZoom()
        {
            // Before the first UpdateData there is no image size to zoom to.
            if (ChartControl == null || xDimView == 0) return;
            ChartControl.BeginUpdate();
            // Matches the grid's SetRangesXY, so the whole image fills the view.
            ChartControl.ViewXY.XAxes[0].SetRange(0, xDimView - 1);
            ChartControl.ViewXY.YAxes[0].SetRange(0, yDimView - 1);
            ChartControl.EndUpdate();
        }

        public override void UpdateCursor(bool xChanged = false, bool yChanged = false, bool zChanged = false)
        {
            // A Z change or a missing frame reloads the data, which sets the cursor itself; X or Y
            // changes only move the crosshair.
            if (zChanged || frame == null) UpdateData();
            else SetCursor();
            DocumentControl.UpdateDocumentStatus();
        }

        void SetCursor()
        {
            if (cursor == null) return;
            // Cursor positions are in frame pixels, so they are divided into view pixels, e.g. X
            // 10 with step 3 gives 3.
            cursor.SetPosition((int)DocumentControl.CursorPosition.X / step, (int)DocumentControl.CursorPosition.Y / step);
            cursor.IsVisible = !HideCursor;
            DocumentControl.DoCursorPositionChanged();
        }

        /// <summary>Shows the rectangle (axis values = view pixels) as the selection and reports it.</summary>
        public override void SetSelectionRectangleAxisBased(Rect rect)
        {
            if (annotationSelection == null) return;
            annotationSelection.AxisValuesBoundaries.XMin = rect.Left;
            annotationSelection.AxisValuesBoundaries.XMax = rect.Right;
            annotationSelection.AxisValuesBoundaries.YMin = rect.Top;
            annotationSelection.AxisValuesBoundaries.YMax = rect.Bottom;
            annotationSelection.Visible = true;
            annotationSelection.ResetLocation();

            // The rectangle is in view pixels; the pixel form only truncates its corners, and
            // autoscale later multiplies it by step.
            DocumentControl.selectedRectangle.RectangleAxisCoordinates = rect;
            DocumentControl.selectedRectangle.RectanglePixelCoordinates = new Rect(new Point((int)rect.Left, (int)rect.Top), new Point((int)rect.Right, (int)rect.Bottom));
            DocumentControl.selectedRectangle.IsValid = true;
            if (UpdateDocumentInfo) DocumentControl.UpdateDocumentInfo();
            if (OnMouseSelectionChanged != null) OnMouseSelectionChanged();
        }

        void toolBarButton_Click(object sender, RoutedEventArgs e)
        {
            if (Document == null || frame == null) return;
            if (sender == toolBar.autoscale)
            {
                // the palette spans the selection's values when there is one
                Rect pixels = DocumentControl.selectedRectangle.RectanglePixelCoordinates;
                // Example: a view selection at x 10, width 10 with step 2 reads the frame over x
                // 20, width 20.
                MinMax minmax = DocumentControl.selectedRectangle.IsValid
                    ? frame.GetMinMax(new Rect(pixels.X * step, pixels.Y * step, pixels.Width * step, pixels.Height * step))
                    : frame.MinMax;
                ChartControl.BeginUpdate();
                imageMap.ValueRangePalette = CreatePalette(minmax);
                ChartControl.EndUpdate();
            }
            else
            {
                // Previous and next stop at the first and last frame, and zChanged makes
                // UpdateCursor reload the image.
                int z = (int)DocumentControl.CursorPosition.Z + (sender == toolBar.arrowNextFrame ? 1 : -1);
                DocumentControl.SetCursorPosition(z: Math.Max(0, Math.Min(z, Document.Frames.Count - 1)));
                UpdateCursor(false, false, true);
            }
        }

        bool AxisValues(Point position, out double x, out double y)
        {
            // With && the Y conversion may not run, so y is set first because an out parameter
            // must be assigned.
            y = 0;
            return ChartControl.ViewXY.XAxes[0].CoordToValue((int)position.X, out x, true, true)
                && ChartControl.ViewXY.YAxes[0].CoordToValue((int)position.Y, out y, true);
        }

        void ChartControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mouseDownPosition = e.GetPosition(ChartControl);
            // Only the left button starts a selection; any other press ends one.
            doSelection = e.ChangedButton == MouseButton.Left;
        }

        void ChartControl_MouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(ChartControl);
            double x0, y0, x1, y1;
            // Moves of 5 units or less from the press draw nothing, so a click does not flash a
            // rectangle.
            if (!doSelection || e.LeftButton != MouseButtonState.Pressed || (position - mouseDownPosition).Length <= 5) return;
            if (!AxisValues(mouseDownPosition, out x0, out y0) || !AxisValues(position, out x1, out y1)) return;
            // Min and Max let the rectangle be dragged in any direction.
            annotationSelection.AxisValuesBoundaries.XMin = Math.Min(x0, x1);
            annotationSelection.AxisValuesBoundaries.XMax = Math.Max(x0, x1);
            annotationSelection.AxisValuesBoundaries.YMin = Math.Min(y0, y1);
            annotationSelection.AxisValuesBoundaries.YMax = Math.Max(y0, y1);
            annotationSelection.Visible = true;
            annotationSelection.ResetLocation();
        }

        /// <summary>A drag ends the selection; a click clears it and moves the cursor to the pixel.</summary>
        void ChartControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Document == null || frame == null || e.ChangedButton != MouseButton.Left || !doSelection) return;
            // Cleared first so a later release without a new press does nothing.
            doSelection = false;
            Point position = e.GetPosition(ChartControl);
            double x0, y0, x1, y1;
            if (!AxisValues(mouseDownPosition, out x0, out y0) || !AxisValues(position, out x1, out y1)) return;

            // Same threshold as MouseMove; WPF's Rect(Point, Point) orders the corners of the
            // final selection.
            if ((position - mouseDownPosition).Length > 5)
            {
                SetSelectionRectangleAxisBased(new Rect(new Point(x0, y0), new Point(x1, y1)));
                return;
            }
            // A click drops the selection and moves the cursor instead.
            annotationSelection.Visible = false;
            DocumentControl.selectedRectangle.IsValid = false;
            // Converts back to frame pixels and clamps: a click at view x 400.7 with step 3 gives
            // 400 · 3 = 1200.
            DocumentControl.cursorPosition.X = PeldaRa.Library.Math.Functions.limit((int)x1 * step, 0, frame.xDim - 1);
            DocumentControl.cursorPosition.Y = PeldaRa.Library.Math.Functions.limit((int)y1 * step, 0, frame.yDim - 1);
            // With no change flags this only moves the crosshair, since frame is set.
            UpdateCursor(false, false, false);
        }
    }
}
