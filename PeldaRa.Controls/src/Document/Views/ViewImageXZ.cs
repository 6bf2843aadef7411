/*
 * Shows an XZ slice of the document as a LightningChart intensity grid, with one row per frame of
 * the first frame of the document that GenerateDocumentXZ returns. Init builds the toolbars, the
 * chart, the grid series, the selection annotation and the crosshair, then hooks the mouse
 * handlers. UpdateData regenerates the slice and stores its first frame in the shared frame field,
 * which the zoom, cursor, key and mouse code reads and which stays null until then. It also builds
 * the axis ticks from the calibrations and fills either a packed-colour buffer or a value buffer.
 * UpdateColorFilter builds the gradient palette from the frame's min/max, and a mouse drag draws a
 * rectangle whose bounds are mirrored into DocumentControl.selectedRectangle.
 */
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Documents;
using LightningChartLib.WPF.Charting;
using LightningChartLib.WPF.Charting.Annotations;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.LegendBox;
using LightningChartLib.WPF.Charting.Palettes;
using LightningChartLib.WPF.Charting.SeriesXY;
using LightningChartLib.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Controls.Classes;
using PeldaRa.Controls.General;
using Point = System.Windows.Point;
using Global = PeldaRa.Library.Global;

namespace PeldaRa.Controls.Document.Views
{
    /// <summary>
    /// The View attribute ties this class to DisplayMode.ImageXZ, with the caption "Image (XZ)" and
    /// a pack URI for its icon.
    /// </summary>
    [View(DisplayMode.ImageXZ, "Image (XZ)", "pack://application:,,,/PeldaRa.Controls;component/Resources/Images/DisplayMode/image.png")]
    public class ViewImageXZ : ViewBase
    {
        /// <summary>
        /// Grid series that draws the slice. It stays null until Init runs with a chart control,
        /// and the Mode setter does nothing while it is null.
        /// </summary>
        LightningChartLib.WPF.Charting.SeriesXY.IntensityGridSeries imageMap;
        /// <summary>
        /// Crosshair created in Init. SetCursor returns at once while it is null.
        /// </summary>
        Cursor2D cursor;
        /// <summary>
        /// First frame of the generated XZ document, assigned only in UpdateData. DocumentChanged's
        /// queued action reads it, while ResetZoom, HandleKeyDown and the mouse-up handler return
        /// early when it is null.
        /// </summary>
        PeldaRa.Document.Frame frame = null;
        /// <summary>
        /// The getter and setter are not symmetric. The getter derives the mode from the filter
        /// name and the document colour mode, and the setter only pushes a fill style to the
        /// series. Callers therefore write "this.Mode = Mode.X" after testing the getter, so the
        /// derived mode is applied.
        /// </summary>
        Mode Mode
        {
            get
            {
                // Surface is chosen only when no colour filter is active and the colour mode is
                // Grayscale or FALSE_COLOR. Any other filter name, or any other colour mode, falls
                // back to palette mapping.
                if (filterName == "None" && (this.Document.ColorMode == ColorMode.Grayscale || this.Document.ColorMode == ColorMode.FALSE_COLOR))
                    return Mode.Surface;
                else
                    return Mode.Paletted;
            }
            set
            {
                if (imageMap == null) return;
                switch (value)
                {
                    case Mode.Surface:
                        // FromSurfacePoints draws the per-cell colours that UpdateData supplies
                        // through SetColorsData, not the palette.
                        imageMap.Fill = IntensityFillStyle.FromSurfacePoints;
                        imageMap.PixelRendering = true;
                        break;
                    case Mode.Paletted:
                        // Paletted maps each cell value through the ValueRangePalette built in
                        // UpdateColorFilter. PixelRendering is left at whatever it was last set
                        // to.
                        imageMap.Fill = IntensityFillStyle.Paletted;
                        break;
                }
            }
        }
        ViewImageXZToolBar toolBar;
        ZoomToolBar zoomToolBar;
        /// <summary>
        /// Name of the active colour filter, starting as "None". It is only overwritten when
        /// UpdateColorFilter receives a non-null filter, and the Mode getter reads it.
        /// </summary>
        string filterName = "None";
        /// <summary>
        /// Value buffer laid out as [row][column], that is [yDim][xDim]. It is reused between
        /// updates and reset to null when the grid size changes, so it gets reallocated at the new
        /// size.
        /// </summary>
        double[][] m_data = null;
        /// <summary>
        /// Packed-colour buffer laid out as [column][row], that is [xDim][yDim], to match
        /// IntensityGridValuesDataOrder.ColumnsRows. Like m_data, it is cleared on a size change.
        /// </summary>
        int[][] fastColorData = null;
        /// <summary>
        /// Calibrated value of each column, taken from the document's x calibration in UpdateData.
        /// </summary>
        double[] xAxisValues;
        /// <summary>
        /// Tick values for the rows: either the z calibration array or the frame positions.
        /// </summary>
        double[] yAxisValues;
        /// <summary>
        /// Fitted in UpdateData with points (calibrated x value, column index + 1) for every
        /// column.
        /// </summary>
        PeldaRa.Library.Math.Interpolation.Linear xAxisLinearInterpolation = new PeldaRa.Library.Math.Interpolation.Linear();
        AnnotationXY annotationSelection;
        Point mouseDownPosition;
        Point currentMousePosition;
        /// <summary>
        /// True from a left press on a valid chart point while no selection is shown, until a click
        /// or a press on an already visible selection. While it is set, mouse moves resize the
        /// annotation.
        /// </summary>
        bool doSelection = false;
        /// <summary>
        /// Set by DocumentChanged. UpdateData reapplies the palette and clears the flag only once
        /// the frame has a non-zero value range.
        /// </summary>
        bool updateColorFilter = false;
        /// <summary>
        /// Selects which component of the frames' ValuePosition supplies the y-axis tick values.
        /// </summary>
        enum ePositionAxis
        {
            none,
            x,
            y,
            z
        }

        Stopwatch sw = new Stopwatch();
        /// <summary>
        /// Chosen in Init from which frame coordinates vary between frames. It stays none when Init
        /// finds nothing to pick.
        /// </summary>
        ePositionAxis positionAxis = ePositionAxis.none;
        /// <summary>
        /// True only while the second entry of the y-axis unit combo is selected, meaning positions
        /// are used instead of frame numbers.
        /// </summary>
        bool positionAxisValid = false;

        public ViewImageXZ()
            :base()
        {

        }

        /// <summary>
        /// Rebuilds the series palette. It returns without data or a frame, and it only acts when
        /// there is no DocumentImage or a filter other than "None" is active. In Paletted mode the
        /// filter colours become evenly spaced gradient steps from min to max. For example, min 0,
        /// max 300 and four colours give a step of 100 and steps at 0, 100, 200 and 300. The
        /// min/max comes from the selected pixel rectangle when useSelectionForMinMax is set and a
        /// valid selection exists; otherwise it is the whole frame's.
        /// </summary>
        void UpdateColorFilter(SettingsColorFilter filter, bool useSelectionForMinMax = false)
        {
            // The name is stored even when the method returns just below, so the Mode getter
            // already sees the new filter.
            if (filter != null)
                filterName = filter.Name;

            if (this.Document?.HasData != true
                || frame == null)
                return;

            if ((DocumentControl.DocumentImage == null
                || filterName != "None"))
            {
                PeldaRa.Document.MinMax minmax = new MinMax();
                if (useSelectionForMinMax && DocumentControl.selectedRectangle.IsValid)
                {
                    PeldaRa.Library.PlugInSystem.Selection sel = DocumentControl.selectedRectangle;
                    minmax = frame.GetMinMax(sel.RectanglePixelCoordinates);
                }
                else
                    minmax = frame.MinMax;

                int xDim = frame.xDim;
                int yDim = frame.yDim;

                LightningChartLib.WPF.Charting.ValueRangePalette newPalette = new LightningChartLib.WPF.Charting.ValueRangePalette(this.imageMap);
                // Without a filter, a two-colour black-to-white gradient is used.
                if (filter == null)
                {
                    filter = new SettingsColorFilter();
                    filter.Colors = new List<Color>() { Colors.Black, Colors.White };
                }

                if (this.Mode == Mode.Surface)
                {
                    // In Surface mode only the fill style is reapplied; the palette assigned below
                    // then carries no steps from this call.
                    this.Mode = Mode.Surface;
                }
                else
                {
                    this.Mode = Mode.Paletted;
                    newPalette.MinValue = minmax.MinValue;
                    newPalette.Type = LightningChartLib.WPF.Charting.PaletteType.Gradient;
                    double value = minmax.MinValue;
                    double step = (minmax.MaxValue - minmax.MinValue) / (filter.Colors.Count - 1);
                    newPalette.Steps.Clear();
                    for (int t = 0; t < filter.Colors.Count; t++)
                    {
                        newPalette.Steps.Add(new LightningChartLib.WPF.Charting.PaletteStep(newPalette, filter.Colors[t], value));
                        value += step;
                    }
                }
                // The new palette replaces the old one in both modes.
                imageMap.ValueRangePalette = newPalette;
            }
        }

        /// <summary>
        /// Copies the visible annotation's bounds into the three rectangles of
        /// DocumentControl.selectedRectangle: axis values, screen coordinates and pixel
        /// coordinates. It then marks the selection valid and refreshes the document info. It does
        /// nothing while the annotation is hidden.
        /// </summary>
        private void UpdateSelectionFromAnnotation()
        {
            if (annotationSelection.Visible == true)
            {
                Point pMin = new Point(this.annotationSelection.AxisValuesBoundaries.XMin, this.annotationSelection.AxisValuesBoundaries.YMin);
                Point pMax = new Point(this.annotationSelection.AxisValuesBoundaries.XMax, this.annotationSelection.AxisValuesBoundaries.YMax);
                DocumentControl.selectedRectangle.RectangleAxisCoordinates = new Rect(pMin, pMax);
                double xs1 = this.ChartControl.ViewXY.XAxes[0].ValueToCoord(this.annotationSelection.AxisValuesBoundaries.XMin, true);
                double xs2 = this.ChartControl.ViewXY.XAxes[0].ValueToCoord(this.annotationSelection.AxisValuesBoundaries.XMax, true);
                double ys1 = this.ChartControl.ViewXY.YAxes[0].ValueToCoord(this.annotationSelection.AxisValuesBoundaries.YMin, true);
                double ys2 = this.ChartControl.ViewXY.YAxes[0].ValueToCoord(this.annotationSelection.AxisValuesBoundaries.YMax, true);
                // The y axis is reversed, so YMin can map to the larger screen coordinate. Min/Max
                // reorders the two so the rectangle has a positive height.
                pMin = new Point(xs1, Math.Min(ys1, ys2));
                pMax = new Point(xs2, Math.Max(ys1, ys2));
                DocumentControl.selectedRectangle.RectangleScreenCoordinates = new Rect(pMin, pMax);

                double x1 = this.annotationSelection.AxisValuesBoundaries.XMin;
                double x2 = this.annotationSelection.AxisValuesBoundaries.XMax;
                double y1 = this.annotationSelection.AxisValuesBoundaries.YMin;
                double y2 = this.annotationSelection.AxisValuesBoundaries.YMax;
                // The x bounds are truncated to whole columns, for example 12.7 becomes 12. The y
                // bounds keep their fractions and are only ordered.
                pMin = new Point((int)x1, Math.Min(y1, y2));
                pMax = new Point((int)x2, Math.Max(y1, y2));
                DocumentControl.selectedRectangle.RectanglePixelCoordinates = new Rect(pMin, pMax);

                DocumentControl.selectedRectangle.IsValid = true;
                DocumentControl.UpdateDocumentInfo();
            }
        }

        /// <summary>
        /// Forwards to the toolbar's filter selector, so it needs Init to have created toolBar.
        /// </summary>
        public string SelectedColorFilterName
        {
            get
            {
                return toolBar.colorFilterSelection.SelectedItemName;
            }
            set
            {
                toolBar.colorFilterSelection.SelectedItemName = value;
            }
        }

        /// <summary>
        /// Kept in a field so that Init can apply it when it creates the legend box.
        /// </summary>
        bool isLegendBoxVisible = true;
        public override bool IsLegendBoxVisible
        {
            get
            {
                return isLegendBoxVisible;
            }
            set
            {
                isLegendBoxVisible = value;
                // The setter also updates the first legend box if the chart already has one.
                if (ChartControl != null && ChartControl.ViewXY.LegendBoxes.Count > 0)
                    ChartControl.ViewXY.LegendBoxes.First().Visible = value;
            }
        }

        /// <summary>
        /// Clears the document control, builds and wires both toolbars, and decides from the frame
        /// positions whether the y axis may show scan positions. It then configures the chart, the
        /// grid series, the selection annotation and the crosshair inside one BeginUpdate/EndUpdate
        /// pair. It finishes with DocumentChanged, ResetZoom and UpdateCursor, and because frame is
        /// normally still null at that point, UpdateCursor ends up running UpdateData.
        /// </summary>
        public override void Init()
        {
            DocumentControl.CleanUp();
            toolBar = new ViewImageXZToolBar();
            toolBar.autoscale.Click += new RoutedEventHandler(toolBarButton_Click);
            toolBar.colorFilterSelection.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(toolBar_ColorFilterChanged);
            toolBar.ctrlUnitFor_yAxis.SelectedIndex = 0;
            toolBar.ctrlUnitPositions.Visibility = System.Windows.Visibility.Visible;
            // The handler is detached while the position checks run and reattached below, and the
            // -=/+= pair also prevents a double subscription when Init runs again.
            toolBar.ctrlUnitFor_yAxis.SelectionChanged -= ctrlUnitFor_yAxis_SelectionChanged;

            // Starts with frame numbers on the y axis until the user picks positions in the combo.
            positionAxisValid = false;
            //Check Frames for same xyz values
            if (Document != null && Document.Frames != null && Document.Frames.Count > 0)
            {
                // Every image frame's position is compared against the first frame's.
                Point3D? firstFrameValue = Document.FirstFrame.ValuePosition;
                bool sameValuesX = false;
                bool sameValuesY = false;
                bool sameValuesZ = false;

                foreach (var item in Document.Frames)
                {
                    // Any non-image frame hides both position controls, but the remaining frames
                    // are still checked.
                    if (item.Type != FrameType.Image)
                    {
                        toolBar.ctrlUnitPositions.Visibility = Visibility.Collapsed;
                        toolBar.ctrlUnitFor_yAxis.Visibility = Visibility.Collapsed;
                        continue;
                    }
                    if (firstFrameValue != null && item.ValuePosition != null)
                    {
                        // Despite their names, the sameValues flags become true when a coordinate
                        // differs from the first frame's, so they mean "this axis varies".
                        if (item.ValuePosition.Value.X != firstFrameValue.Value.X)
                            sameValuesX = true;
                        if (item.ValuePosition.Value.Y != firstFrameValue.Value.Y)
                            sameValuesY = true;
                        if (item.ValuePosition.Value.Z != firstFrameValue.Value.Z)
                            sameValuesZ = true;
                    }
                }

                // When all three coordinates vary, no single scan axis exists and the combo is
                // hidden; positionAxis keeps its current value.
                if (sameValuesX && sameValuesY && sameValuesZ)
                {
                    toolBar.ctrlUnitFor_yAxis.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // When more than one but not all axes vary, the later test wins. For example,
                    // if X and Z vary, positionAxis ends as z.
                    if (sameValuesX)
                        positionAxis = ePositionAxis.x;
                    if (sameValuesY)
                        positionAxis = ePositionAxis.y;
                    if (sameValuesZ)
                        positionAxis = ePositionAxis.z;
                }
            }
            toolBar.ctrlUnitFor_yAxis.SelectionChanged += ctrlUnitFor_yAxis_SelectionChanged;
            // The toolbar is added to the document control's tray.
            DocumentControl.ToolBarTray.ToolBars.Add(toolBar);


            zoomToolBar = new ZoomToolBar();
            // All three zoom buttons share one handler, which tells them apart by sender.
            zoomToolBar.zoom100.Click += new RoutedEventHandler(zoomToolBar_Click);
            zoomToolBar.fixHorizontal.Click += new RoutedEventHandler(zoomToolBar_Click);
            zoomToolBar.fixVertical.Click += new RoutedEventHandler(zoomToolBar_Click);
            DocumentControl.ToolBarTray.ToolBars.Add(zoomToolBar);

            if (ChartControl != null)
            {
                // Init de chart control
                this.ChartControl.ChartRenderOptions.AntiAliasLevel = (uint)Global.application.ApplicationSettings.Settings.DocControlView.AntialiasingFactor;
                // The chart and graph backgrounds use the same colour for both gradient ends, so
                // each is filled with a solid colour.
                this.ChartControl.ChartBackground.Color = Global.ApplicationColors.ImageChartBackground[0];
                this.ChartControl.ChartBackground.GradientColor = Global.ApplicationColors.ImageChartBackground[0];
                this.ChartControl.ViewXY.GraphBackground.Color = Global.ApplicationColors.ImageBackground[0];
                this.ChartControl.ViewXY.GraphBackground.GradientColor = Global.ApplicationColors.ImageBackground[0];

                // Clean du Chart
                this.ChartControl.ViewXY.Annotations.Clear();
                this.ChartControl.ViewXY.PointLineSeries.Clear();
                this.ChartControl.ViewXY.IntensityGridSeries.Clear();
                // A right-to-left drag zooms out, the wheel zooms both axes, and the primary
                // button drags a zoom rectangle.
                this.ChartControl.ViewXY.ZoomPanOptions.RightToLeftZoomAction = RightToLeftZoomActionXY.ZoomOut;
                this.ChartControl.ViewXY.ZoomPanOptions.WheelZooming = LightningChartLib.WPF.Charting.WheelZooming.HorizontalAndVertical;
                this.ChartControl.ViewXY.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.Zoom;

                // Mise à jour du Chart
                this.ChartControl.BeginUpdate();
                this.ChartControl.ActiveView = ActiveView.ViewXY;
                this.ChartControl.ViewXY.DropOldSeriesData = false;

                // Title
                ChartControl.Title.Visible = false;
                ChartControl.Title.Text = "Image";

                // Cleaning LegendBox
                this.ChartControl.ViewXY.LegendBoxes.Clear();

                // Creating LegendBox
                this.ChartControl.ViewXY.LegendBoxes.Add(new LegendBoxXY(this.ChartControl.ViewXY)
                {
                    Visible = this.isLegendBoxVisible,
                    Layout = LegendBoxLayout.Auto,
                    Position = LegendBoxPositionXY.BottomRight
                });

                // Parameters des Axes
                AxisX xAxis = this.ChartControl.ViewXY.XAxes[0];
                // Tick spacing is fixed rather than automatic. UpdateData later replaces these
                // ticks with custom ones built from the calibration.
                xAxis.ScrollMode = XAxisScrollMode.None;
                xAxis.LabelsAngle = 0;
                xAxis.Title.Visible = true;
                xAxis.AutoDivSpacing = false;
                xAxis.MajorDiv = 2;
                xAxis.ValueType = AxisValueType.Number;

                AxisY yAxis = this.ChartControl.ViewXY.YAxes[0];
                yAxis.ValueType = AxisValueType.Number;
                // The y title comes from the z calibration label when it has one; otherwise it
                // reads "Frame Nr.".
                if (this.Document.zCalibration != null && !string.IsNullOrEmpty(this.Document.zCalibration.Label))
                    yAxis.Title.Text = this.Document.zCalibration.Label;
                else
                    yAxis.Title.Text = "Frame Nr.";
                // Reversed so that row 0, the first frame, is drawn at the top.
                yAxis.Reversed = true;

                //Create Series
                this.imageMap = new IntensityGridSeries(this.ChartControl.ViewXY, this.ChartControl.ViewXY.XAxes[0], this.ChartControl.ViewXY.YAxes[0])
                {
                    PixelRendering = true,
                    Optimization = LightningChartLib.WPF.Charting.IntensitySeriesOptimization.DynamicValuesData,
                    Fill = LightningChartLib.WPF.Charting.IntensityFillStyle.Paletted,
                    WireframeType = LightningChartLib.WPF.Charting.SurfaceWireframeType.None,
                    ContourLineType = LightningChartLib.WPF.Charting.ContourLineTypeXY.None,
                    TraceCell = false,
                    AllowUserInteraction = false,
                    Visible = false
                };
                // The series is added to the chart view.
                this.ChartControl.ViewXY.IntensityGridSeries.Add(this.imageMap);

                // The palette is only built when the document already has data; UpdateColorFilter
                // also returns while frame is null.
                if (this.Document?.HasData == true)
                {
                    UpdateColorFilter(toolBar.colorFilterSelection.SelectedColorFilter, false);
                }

                this.ChartControl.ViewXY.Annotations.Clear();
                // The selection rectangle is placed in axis values so that it follows zooming. It
                // can be dragged and resized but not rotated, and it stays hidden until a drag
                // moves more than 5 pixels.
                AnnotationXY annot_selection = new AnnotationXY(this.ChartControl.ViewXY, this.ChartControl.ViewXY.XAxes[0], this.ChartControl.ViewXY.YAxes[0])
                {
                    LocationCoordinateSystem = CoordinateSystem.AxisValues,
                    Sizing = AnnotationXYSizing.AxisValuesBoundaries,
                    Style = AnnotationStyle.Rectangle,
                    AllowUserInteraction = true,
                    AllowResize = true,
                    AllowAnchorAdjust = false,
                    AllowDragging = true,
                    AllowRotate = false,
                    Visible = false,
                    Tag = "selection",
                    Highlight = LightningChartLib.WPF.Charting.Highlight.Off
                };
                this.annotationSelection = annot_selection;
                this.annotationSelection.Shadow.Visible = false;
                this.annotationSelection.TextStyle.Visible = false;
                this.annotationSelection.Fill.Style = RectFillStyle.ColorOnly;
                this.annotationSelection.Fill.GradientFill = GradientFill.Solid;
                this.annotationSelection.BorderVisible = true;
                // Translucent fill with an alpha of 30 keeps the image visible under the
                // selection.
                this.annotationSelection.Fill.Color = Color.FromArgb(30, 0, 148, 255);
                this.annotationSelection.Fill.GradientColor = Color.FromArgb(30, 0, 127, 127);
                this.annotationSelection.BorderLineStyle.AntiAliasing = LightningChartLib.WPF.Charting.LineAntialias.None;
                this.annotationSelection.BorderLineStyle.Color = Colors.White;
                this.annotationSelection.BorderLineStyle.Width = 1;
                this.annotationSelection.BorderLineStyle.Pattern = LinePattern.Dash;
                // Dragging or resizing the annotation keeps selectedRectangle in sync.
                this.annotationSelection.DraggedByUser += annotationSelection_MovedByMouse;
                this.annotationSelection.ResizedByUser += annotationSelection_ResizedByMouse;
                this.ChartControl.ViewXY.Annotations.Add(this.annotationSelection);

                // Crosshair bound to the same axes and coloured with the application's image
                // crosshair colour.
                cursor = new Cursor2D(this, this.ChartControl, this.ChartControl.ViewXY.XAxes[0], this.ChartControl.ViewXY.YAxes[0], Global.ApplicationColors.ImageCrosshair);
                SetCursor();

                this.ChartControl.EndUpdate();

                // Removing each handler before adding it avoids duplicate calls when Init runs
                // again on the same chart.
                this.ChartControl.MouseUp -= ChartControl_MouseButtonUp;
                this.ChartControl.MouseUp += new MouseButtonEventHandler(ChartControl_MouseButtonUp);
                this.ChartControl.MouseMove -= ChartControl_MouseMove;
                this.ChartControl.MouseMove += ChartControl_MouseMove;
                this.ChartControl.MouseDown += ChartControl_MouseButtonDown;
                this.ChartControl.MouseDown += ChartControl_MouseButtonDown;

                // After setup, DocumentChanged queues the axis ranges, ResetZoom queues the zoom
                // reset, and UpdateCursor loads the data.
                DocumentChanged();
                ResetZoom();
                UpdateCursor(false, false, false);
            }
        }

        /// <summary>
        /// Index 1 switches the y axis to frame positions and any other index to frame numbers. The
        /// data is reloaded so that the ticks and title follow the change.
        /// </summary>
        private void ctrlUnitFor_yAxis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (toolBar.ctrlUnitFor_yAxis.SelectedIndex == 1)
                positionAxisValid = true;
            else
                positionAxisValid = false;
            UpdateData();
        }


        /// <summary>
        /// Calls the base class first, then generates the XZ document only to check that it has
        /// frames. The range reset is queued at Send priority, and the queued action reads the
        /// stored frame rather than the new document, so it relies on UpdateData having set frame
        /// before it runs. When UpdateData calls this method inside its own dispatcher action, the
        /// queued work runs after that action returns.
        /// </summary>
        public override void DocumentChanged()
        {
            base.DocumentChanged();
            if (this.Document == null)
                return;

            PeldaRa.Document.Document doc = this.Document.GenerateDocumentXZ();
            if (doc == null || doc.Frames.Count == 0)
                return;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {

                int xDim = frame.xDim;
                int yDim = frame.yDim;

                try
                {
                }
                catch (Exception ex)
                {
                    Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, ex.Message, ex.Source.ToString(), "ViewImage - DocumentChanged()");
                    return;
                }


                //setting visible x range
                this.ChartControl.ViewXY.XAxes[0].SetRange(0, xDim - 1);

                //setting visible y range
                this.ChartControl.ViewXY.YAxes[0].SetRange(0, yDim - 1);

                // Makes the next UpdateData reapply the palette once the new data has a usable
                // range.
                updateColorFilter = true;
                UpdateColorFilter(toolBar.colorFilterSelection.SelectedColorFilter);
            }));
        }

        public override void CleanUp()
        {

        }

        /// <summary>
        /// Detaches the three mouse handlers that Init attached.
        /// </summary>
        public override void ResetEvents()
        {
            this.ChartControl.MouseUp -= ChartControl_MouseButtonUp;
            this.ChartControl.MouseMove -= ChartControl_MouseMove;
            this.ChartControl.MouseDown -= ChartControl_MouseButtonDown;
        }

        public override void UpdateToolbar()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {

            }));
        }

        /// <summary>
        /// Regenerates the XZ slice, stores its first frame and redraws it synchronously on the
        /// dispatcher. A size change resets the buffers. The x ticks come from the x calibration,
        /// and the y ticks from the z calibration or from the frame positions. The pixels are
        /// copied into the colour or value buffer depending on Mode. It does nothing while the
        /// document control is missing or display is disabled, and it ends by raising
        /// DoDocumentViewChanged.
        /// </summary>
        public override void UpdateData()
        {
            if (this.DocumentControl == null || !this.DocumentControl.DisplayEnabled)
                return;

            sw.Stop();
            sw.Restart();

            if (Document != null && Document.HasData)
            {
                PeldaRa.Document.Document doc = Document.GenerateDocumentXZ();
                if (doc == null || doc.Frames.Count == 0)
                    return;
                // Stored for the cursor, zoom, key and mouse handlers, which all read frame.
                frame = doc.Frames[0];

                PeldaRa.Document.MinMax minmax = frame.MinMax;

                int xDim = frame.xDim;
                int yDim = frame.yDim;
                // Invoke blocks until the chart update finishes, so DoDocumentViewChanged below
                // runs after the new data is drawn.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    if (ChartControl == null)
                        return;

                    this.ChartControl.BeginUpdate();

                    try
                    {
                        // Update size
                        if (this.imageMap.SizeX != xDim
                                                            || this.imageMap.SizeY != yDim)
                        {

                            DocumentChanged();
                            this.imageMap.SetSize(xDim, yDim);
                            this.imageMap.SetRangesXY(0, xDim - 1, 0, yDim);

                            fastColorData = null;
                            m_data = null;
                        }

                        // Prefers the calibrated value array and falls back to plain counts. If
                        // both are null, the image is left as it was.
                        xAxisValues = Document.xCalibration.GetArrayByValueArray(false);
                        if (xAxisValues == null)
                            xAxisValues = Document.xCalibration.GetCountArray(false);
                        if (xAxisValues == null)
                        {
                            // EndUpdate is needed here because the return skips the EndUpdate at
                            // the end of this action.
                            this.ChartControl.EndUpdate();
                            return;
                        }

                        // Update calibrations
                        AxisX xAxis = this.ChartControl.ViewXY.XAxes[0];
                        AxisY yAxis;

                        if (xAxisValues != null)
                        {
                            xAxis.CustomTicksEnabled = true;
                            xAxis.AutoFormatLabels = false;
                            xAxis.LabelsAngle = 0;
                            if (this.Document.xCalibration != null && !string.IsNullOrEmpty(Document.xCalibration.Label))
                                xAxis.Title.Text = Document.xCalibration.Label;
                            else
                                xAxis.Title.Text = Document.xCalibration.GetAutoLabel();

                            // Ticks start at the middle column and step outward both ways, every
                            // tenth of the width, and sit at +0.5 so they are centred on cells.
                            // For example, 100 columns give mid 50 and divLength 10, so ticks fall
                            // at 50.5 through 90.5 and 40.5 through 10.5, labelled with three
                            // decimals. For 5 columns, divLength is raised to 1, giving ticks at
                            // 2.5, 3.5 and 1.5.
                            int mid = xAxisValues.Length / 2;
                            int divLength = Math.Max(1, xAxisValues.Length / 10);
                            xAxis.CustomTicks.Clear();
                            for (int n = 0; n < xAxisValues.Length / 2; n += divLength)
                            {
                                xAxis.CustomTicks.Add(new CustomAxisTick(xAxis, (double)mid + n + 0.5, xAxisValues[mid + n].ToString("#0.000")));
                                if (n != 0)
                                    xAxis.CustomTicks.Add(new CustomAxisTick(xAxis, (double)mid - n + 0.5, xAxisValues[mid - n].ToString("#0.000")));
                            }
                            xAxis.InvalidateCustomTicks();

                            // Maps each calibrated x value to a 1-based column number. xAxisValues
                            // must hold at least xDim entries, or the loop throws and the outer
                            // catch reports the error.
                            List<Point> points = new List<Point>();
                            for (int n = 0; n < xDim; n++)
                            {
                                points.Add(new Point(xAxisValues[n], n + 1));
                            }

                            xAxisLinearInterpolation.Initialize(points);
                        }
                        else
                        {
                            xAxis.CustomTicksEnabled = false;
                        }

                        yAxis = this.ChartControl.ViewXY.YAxes[0];

                        yAxis.Title.Text = "Frame Nr.";

                        // In position mode, each frame's X, Y or Z position becomes the y value of
                        // its row. The label and values are written into the generated document's
                        // z calibration. Any exception, such as a frame without a position, is
                        // swallowed, and the ticks then use whatever ValueArray that calibration
                        // already holds.
                        if (positionAxis != ePositionAxis.none && positionAxisValid == true)
                        {
                            try
                            {
                                yAxisValues = new double[Document.Frames.Count];
                                switch (positionAxis)
                                {
                                    case ePositionAxis.x:
                                        doc.zCalibration.Label = "X-Scan [µm]";
                                        for (int i = 0; i < yAxisValues.Length; i++)
                                        {
                                            yAxisValues[i] = Document.Frames[i].ValuePosition.Value.X;
                                        }
                                        break;
                                    case ePositionAxis.y:
                                        doc.zCalibration.Label = "Y-Scan [µm]";
                                        for (int i = 0; i < yAxisValues.Length; i++)
                                        {
                                            yAxisValues[i] = Document.Frames[i].ValuePosition.Value.Y;
                                        }
                                        break;
                                    case ePositionAxis.z:
                                        doc.zCalibration.Label = "Z-Scan [µm]";
                                        for (int i = 0; i < yAxisValues.Length; i++)
                                        {
                                            yAxisValues[i] = Document.Frames[i].ValuePosition.Value.Z;
                                        }
                                        break;
                                }
                                doc.zCalibration.ValueArray = yAxisValues;
                            }
                            catch (Exception)
                            {

                            }
                        }

                        // One y tick is placed every tenth of the rows, at +0.5 to centre it on
                        // the row. For example, 25 rows give divLength 2 and ticks at rows 0, 2,
                        // …, 24. With fewer than 10 rows divLength is 0 and the custom ticks are
                        // left as they were. With one row or none, custom ticks are turned off.
                        yAxisValues = doc.zCalibration.ValueArray;
                        if (yAxisValues != null && yAxisValues.Length > 1)
                        {
                            int divLength = yAxisValues.Length / 10;
                            if (divLength != 0)
                            {
                                yAxis.CustomTicksEnabled = true;
                                yAxis.AutoFormatLabels = false;

                                if (positionAxis != ePositionAxis.none && positionAxisValid == true)
                                {
                                    yAxis.Title.Text = doc.zCalibration.Label;
                                }
                                else
                                {
                                    if (this.Document.zCalibration != null && !string.IsNullOrEmpty(Document.zCalibration.Label))
                                        yAxis.Title.Text = Document.zCalibration.Label;
                                    else
                                        yAxis.Title.Text = "Frame Nr.";

                                    // A calibration label of "Auto" is shown as "Pixel".
                                    if (yAxis.Title.Text == "Auto")
                                        yAxis.Title.Text = "Pixel";
                                }
                                yAxis.Title.Visible = true;

                                yAxis.CustomTicks.Clear();
                                for (int n = 0; n < yAxisValues.Length; n += divLength)
                                {
                                    yAxis.CustomTicks.Add(new CustomAxisTick(yAxis,
                                        n + 0.5, yAxisValues[n].ToString("#0.000")));
                                }
                                yAxis.InvalidateCustomTicks();
                            }
                        }
                        else
                        {
                            yAxis.CustomTicksEnabled = false;
                        }


                        this.imageMap.Visible = true;
                        // Surface needs a colour mode other than NONE. The frame values are then
                        // drawn as packed colours rather than mapped through the palette.
                        if (this.Mode == Mode.Surface && this.Document.ColorMode != ColorMode.NONE)
                        {
                            this.Mode = Mode.Surface;
                            // fast data conversion
                            if (fastColorData == null)
                            {
                                fastColorData = new int[xDim][];
                                for (int i = 0; i < xDim; i++)
                                    fastColorData[i] = new int[yDim];
                            }
                            // Rows are filled in parallel, and each task writes only its own y
                            // column of cells, so no two tasks touch the same element. Source
                            // index y*xDim + i walks the frame row by row. A one-row frame
                            // restarts at 0 for every row. OR-ing with 0xFF000000 sets the alpha
                            // byte, so for example 0x00123456 becomes the opaque 0xFF123456.
                            Parallel.For(0, yDim, y =>
                                {
                                    int cnt = (y) * xDim;
                                    if (frame.yDim == 1)
                                        cnt = 0;
                                    for (int i = 0; i < xDim; i++)
                                    {
                                        fastColorData[i][y] = (int)(0xFF000000 | (int)frame.Data[cnt++]);
                                    }
                                });

                            // ColumnsRows matches the [x][y] layout of fastColorData. Only the
                            // colours are invalidated, not the value data.
                            imageMap.SetColorsData(fastColorData, IntensityGridValuesDataOrder.ColumnsRows);

                            imageMap.InvalidateColorsOnly();
                        }
                        else
                        {
                            this.Mode = Mode.Paletted;

                            if (m_data == null)
                            {
                                m_data = new double[yDim][];
                                for (int i = 0; i < yDim; i++)
                                {
                                    m_data[i] = new double[xDim];
                                }
                            }
                            // Each parallel task fills one row of m_data from the row-major frame
                            // data, so the tasks never overlap. The RowsColumns order below
                            // matches this [y][x] layout.
                            Parallel.For(0, yDim, iRow =>
                            {
                                int cnt = (iRow) * xDim;
                                if (frame.yDim == 1)
                                    cnt = 0;
                                for (int iCol = 0; iCol < xDim; iCol++)
                                {
                                    m_data[iRow][iCol] = frame.Data[cnt++];
                                }
                            });

                            imageMap.SetValuesData(m_data, IntensityGridValuesDataOrder.RowsColumns);

                            this.imageMap.InvalidateValuesDataOnly();
                        }

                        // The palette is only rebuilt when the frame range is non-zero. Otherwise
                        // the flag stays set, so a later update retries with real data.
                        if (updateColorFilter)
                        {
                            if (minmax.MinValue != minmax.MaxValue)
                            {
                                UpdateColorFilter(toolBar.colorFilterSelection.SelectedColorFilter);
                                updateColorFilter = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown in the application's message list, and EndUpdate below
                        // still runs.
                        Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Error updating ViewXZ", ex.Message, "ViewXZ");
                    }

                    this.ChartControl.EndUpdate();
                }));
                this.DocumentControl.DoDocumentViewChanged(this);
            }
        }

        /// <summary>
        /// A z change, or a missing frame, forces a full data reload. Otherwise only the crosshair
        /// is moved, queued at ApplicationIdle. The document status is refreshed in both cases.
        /// </summary>
        public override void UpdateCursor(bool xChanged = false, bool yChanged = false, bool zChanged = false)
        {

            if (zChanged || frame == null)
                UpdateData();
            else
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    ChartControl.BeginUpdate();
                    SetCursor();
                    ChartControl.EndUpdate();
                }));

            this.DocumentControl.UpdateDocumentStatus();

        }

        /// <summary>
        /// Restores the full x range of 0 to xDim-1 and a y range of 0 to yDim. Without a frame
        /// there are no dimensions, so it does nothing.
        /// </summary>
        public override void ResetZoom()
        {
            if (frame == null)
                return;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                {
                    this.ChartControl.BeginUpdate();
                    int xDim = frame.xDim;
                    int yDim = frame.yDim;
                    this.ChartControl.ViewXY.XAxes[0].SetRange(0, xDim - 1);
                    this.ChartControl.ViewXY.YAxes[0].SetRange(0, yDim);
                    this.ChartControl.EndUpdate();
                }));

        }

        /// <summary>
        /// Up is delegated to the document control. Down moves the cursor one row, clamped to the
        /// last row; for example, with yDim 50 and Y at 49, Y stays 49. Return zooms to the visible
        /// selection, converting its axis bounds to screen pixels, then hides the selection. The
        /// base handler runs after every key.
        /// </summary>
        public override void HandleKeyDown(KeyEventArgs e)
        {
            if (frame == null)
                return;
            switch (e.Key)
            {
                case Key.Up:
                    this.DocumentControl.SetPreviousCursorPositionY();
                    e.Handled = true;
                    break;
                case Key.Down:
                    this.DocumentControl.cursorPosition.Y =
                        Math.Min(frame.yDim - 1,
                        this.DocumentControl.CursorPosition.Y + 1);
                    UpdateCursor(false, true, false);
                    e.Handled = true;
                    break;
                case Key.Return:
                    if (annotationSelection.Visible)
                    {
                        int x1 = (int)ChartControl.ViewXY.XAxes[0].ValueToCoord(this.annotationSelection.AxisValuesBoundaries.XMin, true);
                        int x2 = (int)ChartControl.ViewXY.XAxes[0].ValueToCoord(this.annotationSelection.AxisValuesBoundaries.XMax, true);
                        int y1 = (int)ChartControl.ViewXY.YAxes[0].ValueToCoord(this.annotationSelection.AxisValuesBoundaries.YMin, true);
                        int y2 = (int)ChartControl.ViewXY.YAxes[0].ValueToCoord(this.annotationSelection.AxisValuesBoundaries.YMax, true);
                        ChartControl.BeginUpdate();
                        ChartControl.ViewXY.Zoom(x1, y1, x2, y2);
                        this.annotationSelection.Visible = false;
                        ChartControl.EndUpdate();
                        e.Handled = true;
                    }
                    break;
                default:
                    break;
            }
            base.HandleKeyDown(e);
        }

        public void SetCursor()
        {
            if (cursor == null) return;
            // The row is offset by 0.5 so that the crosshair sits in the middle of the cursor row,
            // in line with the centred ticks.
            cursor.SetPosition((int)this.DocumentControl.CursorPosition.X, (int)this.DocumentControl.CursorPosition.Y + 0.5);
            cursor.IsVisible = !HideCursor;
            this.DocumentControl.DoCursorPositionChanged();
        }

        /// <summary>
        /// yPos picks the frame, because each row of this view is one frame, and xPos and zPos are
        /// read inside that frame. It returns NaN without frames, when zPos exceeds zDim, or when
        /// the frame supplies NaN as its default.
        /// </summary>
        public override double GetDataValue(int xPos, int yPos = 0, int zPos = 0)
        {
            if (Document == null || Document.Frames.Count == 0 || zPos > Document.zDim)
                return double.NaN;
            double data = double.NaN;

            data = Document.Frames[yPos].GetValueAt(xPos, zPos, double.NaN);

            return data;
        }

        private void toolBarButton_Click(object sender, RoutedEventArgs e)
        {
            if (toolBar == null || ChartControl == null)
                return;

            if (Document == null)
                return;

            // Autoscale rebuilds the palette using the selected rectangle's min/max when a valid
            // selection exists, then refreshes the cursor.
            if (sender == toolBar.autoscale)
            {
                this.ChartControl.BeginUpdate();
                UpdateColorFilter(toolBar.colorFilterSelection.SelectedColorFilter, true);
                this.ChartControl.EndUpdate();
                UpdateCursor(false, false, false);
            }


        }

        /// <summary>
        /// Applies the new filter to the palette and reloads the data within one chart update
        /// batch. Any exception from EndUpdate is swallowed so that the cursor still gets
        /// refreshed.
        /// </summary>
        private void toolBar_ColorFilterChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ChartControl.BeginUpdate();
            UpdateColorFilter(toolBar.colorFilterSelection.SelectedColorFilter);
            UpdateData();
            try
            {
                this.ChartControl.EndUpdate();
            }
            catch
            {
            }
            UpdateCursor(false, false, false);
        }

        private void zoomToolBar_Click(object sender, RoutedEventArgs e)
        {
            if (zoomToolBar == null || ChartControl == null)
                return;

            if (sender == zoomToolBar.zoom100)
            {
                ResetZoom();
            }

            // The wheel zoom flags are rebuilt from scratch: Off, then each direction that is not
            // fixed is OR-ed back in. With both fixes checked, the wheel stays Off.
            if (sender == zoomToolBar.fixHorizontal ||
                sender == zoomToolBar.fixVertical)
            {
                ChartControl.ViewXY.ZoomPanOptions.WheelZooming = LightningChartLib.WPF.Charting.WheelZooming.Off;
                if (zoomToolBar.fixHorizontal.IsChecked == false)
                    ChartControl.ViewXY.ZoomPanOptions.WheelZooming |= LightningChartLib.WPF.Charting.WheelZooming.Horizontal;
                if (zoomToolBar.fixVertical.IsChecked == false)
                    ChartControl.ViewXY.ZoomPanOptions.WheelZooming |= LightningChartLib.WPF.Charting.WheelZooming.Vertical;

            }
        }

        /// <summary>
        /// While a drag started by the down handler is in progress, the edge nearest the mouse
        /// follows it. Moving right sets XMax and moving left sets XMin. Moving up, a negative
        /// diff.Y, sets YMin, otherwise YMax. The rectangle appears only after more than 5 pixels
        /// of travel; for example, a (3,4) move is exactly 5 and stays hidden.
        /// </summary>
        private void ChartControl_MouseMove(object sender, MouseEventArgs e)
        {
            currentMousePosition = Mouse.GetPosition(ChartControl);
            Vector diff = Point.Subtract(currentMousePosition, mouseDownPosition);
            if ((e.LeftButton == MouseButtonState.Pressed) && doSelection)
            {
                double x, y;
                bool XValid = ChartControl.ViewXY.XAxes[0].CoordToValue((int)currentMousePosition.X, out x, true, true);
                bool YValid = ChartControl.ViewXY.YAxes[0].CoordToValue((int)currentMousePosition.Y, out y, true);
                if (XValid && YValid)
                {
                    if (diff.X > 0) annotationSelection.AxisValuesBoundaries.XMax = x;
                    else annotationSelection.AxisValuesBoundaries.XMin = x;
                    if (diff.Y < 0) annotationSelection.AxisValuesBoundaries.YMin = y;
                    else annotationSelection.AxisValuesBoundaries.YMax = y;
                }

                // check if annotation is big enough to be actually visible
                if (diff.Length > 5)
                {
                    annotationSelection.Visible = true;
                    annotationSelection.ResetLocation();
                    UpdateSelectionFromAnnotation();
                }
            }
        }
        /// <summary>
        /// A left press with no selection shown collapses the annotation onto the pressed point and
        /// starts a drag. A press while a selection is visible only ends drag mode. The position is
        /// stored for the move and up handlers in every case.
        /// </summary>
        private void ChartControl_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseDownPosition = Mouse.GetPosition(ChartControl);
            if (e.ChangedButton == MouseButton.Left)
            {
                if (!annotationSelection.Visible)
                {
                    double x, y;
                    bool XValid = ChartControl.ViewXY.XAxes[0].CoordToValue((int)mouseDownPosition.X, out x, true, true);
                    bool YValid = ChartControl.ViewXY.YAxes[0].CoordToValue((int)mouseDownPosition.Y, out y, true);
                    if (XValid && YValid)
                    {
                        annotationSelection.AxisValuesBoundaries.XMin = x;
                        annotationSelection.AxisValuesBoundaries.YMin = y;
                        annotationSelection.AxisValuesBoundaries.XMax = x;
                        annotationSelection.AxisValuesBoundaries.YMax = y;
                        annotationSelection.Visible = false;
                        doSelection = true;
                    }
                }
                else
                {
                    doSelection = false;
                }
            }
        }

        /// <summary>
        /// A left release within 5 pixels of the press counts as a click. It hides the selection,
        /// invalidates selectedRectangle and moves the cursor to the clicked cell. Functions.limit
        /// is passed bounds of 0 and the last column or row. Longer drags return early and keep the
        /// selection.
        /// </summary>
        private void ChartControl_MouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Document == null || frame == null)
                return;

            Point hitPoint = Mouse.GetPosition(ChartControl);

            // Check for a single-click
            if (e.ChangedButton == MouseButton.Left)
            {
                if (Point.Subtract(hitPoint, mouseDownPosition).Length >= 5) return;

                double x, y;
                bool XValid = ChartControl.ViewXY.XAxes[0].CoordToValue((int)hitPoint.X, out x, true,true);
                bool YValid = ChartControl.ViewXY.YAxes[0].CoordToValue((int)hitPoint.Y, out y,true);
                if (XValid && YValid)
                {
                    annotationSelection.Visible = false;
                    DocumentControl.selectedRectangle.IsValid = false;
                    doSelection = false;
                    DocumentControl.cursorPosition.X = PeldaRa.Library.Math.Functions.limit((int)x, 0, frame.xDim - 1);
                    DocumentControl.cursorPosition.Y = PeldaRa.Library.Math.Functions.limit((int)y, 0, frame.yDim - 1);
                    UpdateCursor(false, false, false);
                }
            }


        }
        /// <summary>
        /// Keeps selectedRectangle in step with the annotation while the user drags it.
        /// </summary>
        private void annotationSelection_MovedByMouse(object sender, MouseEventArgs e)
        {
            UpdateSelectionFromAnnotation();
        }

        /// <summary>
        /// Keeps selectedRectangle in step with the annotation while the user resizes it.
        /// </summary>
        private void annotationSelection_ResizedByMouse(object sender, LightningChartLib.WPF.Charting.Annotations.AnnotationResizedByUserXYEventArgs e)
        {
            UpdateSelectionFromAnnotation();
        }

    }
}
