/*
 * Plots one data line from each loaded document as a line chart in the chart's XY view, with a
 * crosshair cursor, a drag selection rectangle, peak markers and an optional half-width overlay.
 * Init must run first: it wires the toolbars, configures the single x and y axis, creates the
 * series, the selection annotation and the cursor, and hooks the mouse handlers. UpdateData is the
 * main refresh path: it takes x values from the main document's calibration, rebuilds the series
 * when the document count changes, sets axis ranges from GetMinMaxX and GetMinMaxY unless the user
 * has zoomed, and then fills the main and child series, the half width, the value window and the
 * peaks. Mouse handlers share mouseDownPosition, doSelection and the selection annotation. A plain
 * left click moves the cursor through xAxisLinearInterpolation, which maps an axis value back to a
 * column number.
 */
namespace PeldaRa.Controls.Document.Views {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    using PeldaRa.Controls;
    using PeldaRa.Controls.Selection;
    using PeldaRa.Document;
    using PeldaRa.Library.Hardware;
    using PeldaRa.Library.Math;
    using PeldaRa.Library.Math.Interpolation;
    using PeldaRa.Library.PlugInSystem;
    using PeldaRa.Library.Tools;
    using PeldaRa.Library;
    using static PeldaRa.Library.Global;
    
    using LightningChartLib.WPF.Charting;
    using LightningChartLib.WPF.Charting.Axes;
    using LightningChartLib.WPF.Charting.Annotations;
    using LightningChartLib.WPF.Charting.SeriesXY;
    using LightningChartLib.WPF.Charting.Views.ViewXY;
    

    /// <summary>
    /// View graph class.
    /// </summary>
    [View(DisplayMode.Graph, "Graph", "pack://application:,,,/PeldaRa.Controls;component/Resources/Images/DisplayMode/graph.png")]
    public class ViewGraph : ViewBase {
        /// <summary>
        /// Crosshair created in Init. GetMinMaxX and GetMinMaxY stretch its horizontal and vertical
        /// lines across the data range, and SetCursor moves it to the plotted value at the cursor
        /// column. It stays null until Init runs with a chart, and each use of it checks for that.
        /// </summary>
        public Cursor2D cursor; // The cursor.

        private string lockObject = "lock";

        /// <summary>
        /// One series per document. With MainDocumentInForeground the main series sits at index 0
        /// and child i at index i; otherwise the children fill the front and the main series is
        /// last, so child i is at index i - 1. UpdateMainDocumentData and UpdateChildDocumentData
        /// both rely on this layout.
        /// </summary>
        private List<PointLineSeries> pointLineSeriesList = new List<PointLineSeries>(); // The PointLineSeries
        /// <summary>
        /// Shared scratch reference. Each update allocates a fresh array, fills it and hands it to
        /// one series, so a later update does not overwrite points already given to another series.
        /// </summary>
        private SeriesPoint[] points; // The xy coordinates
        internal double FontSize = 10d;

        /// <summary>
        /// Red series with visible points that shows the samples around the peak nearest the
        /// cursor. CheckPointLineSeries creates a new one on each rebuild, so it is null until the
        /// first rebuild.
        /// </summary>
        private PointLineSeries pointLineSeriesHalfWidth;
        /// <summary>
        /// X coordinate of each column of the main document, in ascending order after UpdateData. A
        /// descending calibration is reversed here and flagged through xCalibration.IsReversed.
        /// </summary>
        private double[] xAxisValues;

        /// <summary>
        /// Maps an x-axis value back to a one-based column number. UpdateMainDocumentData builds it
        /// from the pairs (xAxisValues[i], i + 1), and clicks and the selection use it to turn
        /// chart positions into columns.
        /// </summary>
        private Linear xAxisLinearInterpolation = new Linear();

        private List<AnnotationXY> annotationsPeaks = new List<AnnotationXY>();

        private ViewGraphToolBar toolBar; // The tool bar control
        private ZoomToolBar zoomToolBar;

        /// <summary>
        /// Rectangle the user drags over the chart. Its axis-value bounds are the source from which
        /// UpdateSelectionFromAnnotation fills DocumentControl.selectedRectangle.
        /// </summary>
        private AnnotationXY annotationSelection;
        /// <summary>
        /// True from a left press that starts a new rectangle until the next click, or until a
        /// press on a visible selection. While it is true, MouseMove grows the rectangle.
        /// </summary>
        private bool doSelection = false;
        /// <summary>
        /// Screen point of the last press. MouseMove uses the vector from this point to decide
        /// which edge of the rectangle to move, and MouseUp uses the distance from it to tell a
        /// click from a drag.
        /// </summary>
        private Point mouseDownPosition; // Position where the left mouse button is pressed down
        private Point currentMousePosition; // Current position of the mouse cursor
        /// <summary>
        /// Set only by a right press, in axis values, and only when both axes could convert the
        /// point.
        /// </summary>
        private Point? mouseDownPositionInAxisValues; // The position where it was pressed down

        private Point? currentMousePositionInAxisValues; // Current position of the mouse in axis values

        /// <summary>
        /// Set by wheel zooming or by zooming into the selection with Return. While it is true,
        /// UpdateData keeps the current axis ranges. ResetZoom clears it.
        /// </summary>
        private bool IsZoomed = false;
        /// <summary>
        /// Last index read from the image mode selector in UpdateData, for documents with more than
        /// one line.
        /// </summary>
        private int imageModeSelectionIndex = 1;
        /// <summary>
        /// Document snapshot taken in UpdateData; the rendering steps there read this field instead
        /// of the Document property.
        /// </summary>
        private PeldaRa.Document.Document document = null;

        /// <summary>
        /// Set by UpdateData. When it is false, every method that reads the factor first resets it
        /// to 1, so a factor left over from an earlier scaled update is not applied.
        /// </summary>
        bool UseMultiplicationFactor = false;
        double MultiplicationFactor = 1d;
        /// <summary>
        /// Forces CheckPointLineSeries to rebuild every series even when the series count already
        /// matches the document count. It is cleared after the rebuild.
        /// </summary>
        bool doCheckPointLineSeries = false;

        /// <summary>
        /// autoscale fits the y-axis to the data on each update, while minmax only ever widens the
        /// current y range. A single-column document switches this to minmax.
        /// </summary>
        public ViewGraphMode ViewMode = ViewGraphMode.autoscale;

        /// <summary>
        /// First x and y axis of the chart. Init removes all other axes so these are the only ones,
        /// and both Init and UpdateChart refresh the references.
        /// </summary>
        private AxisX xAxis;
        private AxisY yAxis;

        // Properties

        bool isLegendBoxVisible = false;

        /// <summary>
        /// Only the first legend box is toggled, and the half-width overlay is kept out of the
        /// legend either way.
        /// </summary>
        public override bool IsLegendBoxVisible {
            get => isLegendBoxVisible;
            set {
                isLegendBoxVisible = value;
                if (ChartControl != null && ChartControl.ViewXY.LegendBoxes.Count > 0) ChartControl.ViewXY.LegendBoxes.First().Visible = value;
                pointLineSeriesHalfWidth.ShowInLegendBox = false;
            }
        }

        bool mShowHistoricData = false;
        /// <summary>
        /// Only marks the series for a rebuild. The new main color appears on the next
        /// CheckPointLineSeries, and only when the chart uses the dark theme.
        /// </summary>
        public bool ShowHistoricData { 
            get => mShowHistoricData; 
            set { 
                mShowHistoricData = value; 
                doCheckPointLineSeries = true; 
            }
        }

        bool mShowPeaks = false;
        /// <summary>
        /// Show peaks property.
        /// </summary>
        public bool ShowPeaks { 
            get => mShowPeaks;
            set { 
                mShowPeaks = value;
                // Keeps the toolbar check box in step with the property, so this setter needs the
                // toolbar that Init creates.
                toolBar.graphShowPeaks.IsChecked = value;
            }
        }

        /// <summary>
        /// When true, UpdateData searches 10 columns either side of mTrackPeakPosition for the
        /// highest value on the current line and moves the cursor there.
        /// </summary>
        bool mTrackPeak = false;
        /// <summary>
        /// Column of the tracked peak. It is updated by each successful search and by each plain
        /// left click.
        /// </summary>
        internal int mTrackPeakPosition = 0;
        public bool TrackPeak {
            get => mTrackPeak;
            set {
                mTrackPeak = value;
                // Seeds the search at the current cursor column.
                mTrackPeakPosition = (int)DocumentControl.CursorPosition.X;
            }
        }        

        /// <summary>
        /// Width given to every child series at rebuild; a document's bold flag or its own
        /// LineWidth can still override it.
        /// </summary>
        public double ChildDocumentsLineWidth = 1;
        /// <summary>
        /// When set, replaces the palette color of all child series, but a document's own
        /// SpectraColor still takes precedence.
        /// </summary>
        public System.Windows.Media.Color? ChildDocumentsColor = null;
        /// <summary>
        /// Decides whether the main series comes first or last in pointLineSeriesList and whether
        /// it gets the thicker line.
        /// </summary>
        public bool MainDocumentInForeground = true;

        bool showHalfWidth = false;
        /// <summary>
        /// Turning this on opens the floating half-width window once, placed 100 px right of and 50
        /// px below the chart's top-left corner in screen coordinates, and only when a chart
        /// exists. Turning it off closes the window and drops the reference. Either way,
        /// UpdateCursor(true) reruns UpdateHalfWidth so the overlay appears or hides at once.
        /// </summary>
        public override bool ShowHalfWidth {
            get => showHalfWidth;
            set {
                showHalfWidth = value;
                if (value) {
                    if (windowHalfWidth == null && ChartControl != null) {
                        windowHalfWidth = new WindowHalfWidth();
                        windowHalfWidth.WindowStartupLocation = WindowStartupLocation.Manual;
                        windowHalfWidth.Left = ChartControl.PointToScreen(new Point()).X + 100;
                        windowHalfWidth.Top = ChartControl.PointToScreen(new Point()).Y + 50;
                        windowHalfWidth.parent = this;
                        windowHalfWidth.Show();
                    }
                    DocumentControl.menuView_ShowHalfWidth.IsChecked = true;
                } else {
                    if (windowHalfWidth != null) windowHalfWidth.Close();
                    windowHalfWidth = null;
                    DocumentControl.menuView_ShowHalfWidth.IsChecked = false;
                }
                UpdateCursor(true);
            }
        }

        bool showValueWindow = false;
        /// <summary>
        /// Same pattern as ShowHalfWidth, with the value window placed 200 px right of the chart
        /// corner, 100 px further than the half-width window. Opening it reads the chart position,
        /// so ChartControl must exist at that point.
        /// </summary>
        public override bool ShowValueWindow {
            get => showValueWindow; 
            set {
                showValueWindow = value;
                if (value) {
                    if (windowValue == null) {
                        windowValue = new WindowValue();
                        windowValue.WindowStartupLocation = WindowStartupLocation.Manual;
                        windowValue.Left = ChartControl.PointToScreen(new Point()).X + 200;
                        windowValue.Top = ChartControl.PointToScreen(new Point()).Y + 50;
                        windowValue.parent = this;
                        windowValue.Show();
                    }
                    DocumentControl.menuView_ShowValue.IsChecked = true;
                } else {
                    if (windowValue != null) windowValue.Close();
                    windowValue = null;
                    DocumentControl.menuView_ShowValue.IsChecked = false;
                }
                UpdateCursor(true);
            } 
        }

        bool isSelectionVisible = false;
        /// <summary>
        /// Interaction and visibility always change together, so a hidden selection cannot be
        /// dragged or resized.
        /// </summary>
        public bool AllowSelection {
            get => isSelectionVisible; 
            set {
                isSelectionVisible = value;
                annotationSelection.AllowUserInteraction = value;
                annotationSelection.Visible = value; 
            }
        }

        /// <summary>
        /// Updates the selection from the annotation object.
        /// </summary>
        private void UpdateSelectionFromAnnotation() {
            // HideSelection forces the annotation hidden, which skips every update of the
            // document's selection below.
            if (HideSelection) annotationSelection.Visible = false;
            if (annotationSelection.Visible) {
                Point p1, p2;

                // Convert the absolute axis coordinates to a pixel value.
                p1 = new Point(annotationSelection.AxisValuesBoundaries.XMin, annotationSelection.AxisValuesBoundaries.YMin);
                p2 = new Point(annotationSelection.AxisValuesBoundaries.XMax, annotationSelection.AxisValuesBoundaries.YMax);
                // The first rectangle keeps the raw axis values unchanged.
                DocumentControl.selectedRectangle.RectangleAxisCoordinates = new Rect(p1, p2);

                // Screen rectangle: ValueToCoord gives chart pixel positions. Screen y grows
                // downward, so YMax maps to the smaller coordinate, and the y pair is sorted
                // before the rectangle is built.
                var x1 = xAxis.ValueToCoord(annotationSelection.AxisValuesBoundaries.XMin, true);
                var x2 = xAxis.ValueToCoord(annotationSelection.AxisValuesBoundaries.XMax, true);
                var y1 = yAxis.ValueToCoord(annotationSelection.AxisValuesBoundaries.YMin, true);
                var y2 = yAxis.ValueToCoord(annotationSelection.AxisValuesBoundaries.YMax, true);

                p1 = new Point(x1, Math.Min(y1, y2));
                p2 = new Point(x2, Math.Max(y1, y2));

                DocumentControl.selectedRectangle.RectangleScreenCoordinates = new Rect(p1, p2);

                // Column rectangle: x bounds go through the value-to-column mapping and are
                // truncated to whole columns, while y stays in data values. For example, with
                // pairs (400, 1), (410, 2) and (420, 3), an XMin of 410 becomes column number 2.
                x1 = xAxisLinearInterpolation.GetValue(annotationSelection.AxisValuesBoundaries.XMin, false);
                x2 = xAxisLinearInterpolation.GetValue(annotationSelection.AxisValuesBoundaries.XMax, false);

                y1 = annotationSelection.AxisValuesBoundaries.YMin;
                y2 = annotationSelection.AxisValuesBoundaries.YMax;

                p1 = new Point((int)x1, Math.Min(y1, y2));
                p2 = new Point((int)x2, Math.Max(y1, y2));

                DocumentControl.selectedRectangle.RectanglePixelCoordinates = new Rect(p1, p2);
                // Marks the selection as usable and refreshes the document info, so the rest of
                // the document window sees the new bounds.
                DocumentControl.selectedRectangle.IsValid = true;

                DocumentControl.UpdateDocumentInfo();
            }
        }


        /// <summary>
        /// Get minmax y.
        /// </summary>
        private MinMax GetMinMaxY() {
            // Resets a stale factor before it scales the cursor line below.
            if (!UseMultiplicationFactor) MultiplicationFactor = 1d;

            // Starts from inverted sentinels, with MaxValue as the minimum and the most negative
            // double as the maximum, so the first contributing document replaces both. Callers
            // compare against these sentinels to tell whether any document contributed.
            MinMax minmax = new MinMax(Double.MaxValue, Double.MinValue);

            // Any exception is swallowed, and the range collected so far is returned.
            try {
                foreach (PeldaRa.Document.Document doc in DocumentControl.Documents) {
                    if (doc.xDim > 1) {
                        int yCursorPos = Math.Min((int)DocumentControl.CursorPosition.Y, doc.yDim - 1);
                        int zCursorPos = Math.Min((int)DocumentControl.CursorPosition.Z, doc.zDim - 1);

                        MinMax minmaxDoc = doc.GetMinMax(yCursorPos, zCursorPos);
                        // An all-zero line counts as 0 to 1, so the y-axis does not collapse to a
                        // single value.
                        if (minmaxDoc.MinValue == 0 && minmaxDoc.MaxValue == 0) {
                            minmax.MinValue = Math.Min(minmax.MinValue, 0);
                            minmax.MaxValue = Math.Max(minmax.MaxValue, 1);
                        } else {
                            minmax.MinValue = Math.Min(minmax.MinValue, minmaxDoc.MinValue);
                            minmax.MaxValue = Math.Max(minmax.MaxValue, minmaxDoc.MaxValue);
                        }
                    } else if (doc.xDim == 1) {
                        // A single-column document replaces the running range with 0 up to its
                        // maximum instead of merging with it; CheckMinMax then adjusts the pair.
                        minmax.MinValue = 0;
                        minmax.MaxValue = doc.GetMinMax().MaxValue;
                        minmax.CheckMinMax();
                    }
                }

                // The vertical cursor line spans the scaled y range, so it reaches across the
                // plotted data.
                if (cursor != null) {
                    cursor.cursorVerticalLine.AxisValuesBoundaries.YMin = minmax.MinValue * MultiplicationFactor;
                    cursor.cursorVerticalLine.AxisValuesBoundaries.YMax = minmax.MaxValue * MultiplicationFactor;
                }
            } catch { }

            return minmax;
        }

        /// <summary>
        /// Get minmax x.
        /// </summary>
        private MinMax GetMinMaxX(double[] arr = null) {
            // When arr is given, the same array is used for every document; UpdateData passes the
            // main document's x values. Without it, each document uses its own calibration values
            // and falls back to plain column counts.
            double[] calibrationArray = null;
            MinMax minmax = new MinMax(Double.MaxValue, Double.MinValue);

            foreach (var doc in DocumentControl.Documents) {
                calibrationArray = null;
                if (doc.xDim > 1) {
                    if (arr == null) {
                        calibrationArray = doc.xCalibration.GetArrayByValueArray();
                        if (calibrationArray == null) calibrationArray = doc.xCalibration.GetCountArray();
                    } else calibrationArray = arr;

                    if (calibrationArray != null) {
                        // Only the first and last entries are used, so the array is taken to be
                        // monotonic. Taking the smaller and larger of the two covers ascending and
                        // descending calibrations alike.
                        double start = calibrationArray[0];
                        double end = calibrationArray[calibrationArray.Length - 1];
                        MinMax minmaxX = new MinMax(Math.Min(start, end), Math.Max(start, end));
                        // A range of exactly 0 to 0 is skipped as empty.
                        if (minmaxX.MinValue != 0 || minmaxX.MaxValue != 0) {
                            minmax.MinValue = Math.Min(minmax.MinValue, minmaxX.MinValue);
                            minmax.MaxValue = Math.Max(minmax.MaxValue, minmaxX.MaxValue);
                        }
                    }
                } else if (doc.xDim == 1) {
                    // Single-column documents get a fixed range of -3 to 3 around the three-point
                    // spike that is plotted at x = -1, 0 and 1.
                    minmax.MinValue = -3;
                    minmax.MaxValue = 3;
                }
            }

            // If no document contributed, the range falls back to 1 through the length of arr.
            if (minmax.MinValue == Double.MaxValue && minmax.MaxValue == minmax.MinValue) minmax = new MinMax(1, (double)arr.Length);

            // The horizontal cursor line spans the whole x range.
            if (cursor != null) {
                cursor.cursorHorizontalLine.AxisValuesBoundaries.XMin = minmax.MinValue;
                cursor.cursorHorizontalLine.AxisValuesBoundaries.XMax = minmax.MaxValue;
            }

            return minmax;
        }        

        /// <summary>
        /// Create point line series.
        /// </summary>
        private PointLineSeries CreatePointLineSeries(string name, Color color, LineAntialias antiAliasing = LineAntialias.Normal) {
            // Series bound to the view's first axes, with user interaction and highlighting off.
            // The 0.1 width is a default that callers overwrite. The title text is what the legend
            // box shows.
            PointLineSeries pointLineSeries = new PointLineSeries(ChartControl.ViewXY, xAxis, yAxis);
            pointLineSeries.AllowUserInteraction = false;
            pointLineSeries.Title.Text = name;
            pointLineSeries.Title.Visible = false;

            pointLineSeries.LineStyle.Color = color;
            pointLineSeries.Title.Color = color;
            pointLineSeries.LineStyle.Width = 0.1d;
            pointLineSeries.LineStyle.AntiAliasing = antiAliasing;
            pointLineSeries.Highlight = Highlight.Off;

            return pointLineSeries;
        }


        /// <summary>
        /// Rebuilds every series when the document count changed or doCheckPointLineSeries is set;
        /// otherwise the existing series and their styles are left alone. A rebuild clears the
        /// chart's whole PointLineSeries collection, including the half-width series, which is
        /// recreated at the end.
        /// </summary>
        private void CheckPointLineSeries() {
            if (ChartControl == null) return;

            if (pointLineSeriesList.Count != DocumentControl.Documents.Count || doCheckPointLineSeries) {
                pointLineSeriesList.Clear();
                ChartControl.ViewXY.PointLineSeries.Clear();

                Color color = ApplicationColors.GraphPrimaryDocument;
                // The outer if has no else, so outside the dark theme the main color stays
                // GraphPrimaryDocument. Under the dark theme, historic data is shown in red, and a
                // main document kept in the background is shown in dark gray.
                if (ChartControl.ColorTheme == LightningChartLib.WPF.Charting.ColorTheme.Dark) if (ShowHistoricData) {
                        color = Colors.Red;
                    } else {
                        if (MainDocumentInForeground) color = ApplicationColors.GraphPrimaryDocument;
                        else
                            color = Colors.DarkGray;
                    }

                var ps = CreatePointLineSeries("Graph0", color, LineAntialias.Normal);
                // The main line is 1.5 wide when it is in the foreground or is the only document,
                // and 1 otherwise.
                if (MainDocumentInForeground || DocumentControl.Documents.Count < 2) ps.LineStyle.Width = 1.5;
                else ps.LineStyle.Width = 1d;
                // The main series goes first when it is in the foreground; otherwise it is
                // appended after all children.
                if (MainDocumentInForeground) pointLineSeriesList.Add(ps);

                if (DocumentControl.Documents.Count > 1) {
                    for (int i = 1; i < DocumentControl.Documents.Count; ++i) {
                        var doc = DocumentControl.Documents[i];

                        // Children cycle through eight palette colors: child 1 takes entry 0,
                        // child 8 takes entry 7, and child 9 takes (9 - 1) & 7 = 0 again.
                        int map = ((i - 1) & 7);
                        color = ApplicationColors.GraphChildren[map];

                        var psa = CreatePointLineSeries("Graph" + i.ToString(), color, LineAntialias.None);
                        psa.LineStyle.Width = (float)ChildDocumentsLineWidth;
                        // Color precedence, lowest to highest: palette, ChildDocumentsColor, then
                        // the document's SpectraColor unless it is Transparent. Bold documents get
                        // width 2.5 and antialiasing.
                        if (ChildDocumentsColor.HasValue) psa.LineStyle.Color = ChildDocumentsColor.Value;
                        
                        if (doc != null) {
                            if (doc.SpectraColor != Colors.Transparent) psa.LineStyle.Color = doc.SpectraColor;
                            if (doc.SpectraLineBold) {
                                psa.LineStyle.Width = 2.5d;
                                psa.LineStyle.AntiAliasing = LineAntialias.Normal;
                            }
                            
                        }
                        
                        
                        // The document's SpectraAlpha is applied last, to whichever color won.
                        color = psa.LineStyle.Color;
                        if (doc != null) color.A = doc.SpectraAlpha;
                        psa.LineStyle.Color = color;

                        pointLineSeriesList.Add(psa);
                    }
                }

                if (!MainDocumentInForeground) pointLineSeriesList.Add(ps);

                // Series are added in reverse, so the list's first entry ends up last in the
                // chart's collection.
                for (int i = pointLineSeriesList.Count - 1; i >= 0; i--) {
                    ChartControl.ViewXY.PointLineSeries.Add(pointLineSeriesList[i]);
                }

                // The half-width series is bound to the first axes and added after all document
                // series.
                pointLineSeriesHalfWidth = new PointLineSeries(ChartControl.ViewXY, ChartControl.ViewXY.XAxes[0], ChartControl.ViewXY.YAxes[0]);
                pointLineSeriesHalfWidth.AllowUserInteraction = false;
                pointLineSeriesHalfWidth.Title.Text = "HalfWidth";
                pointLineSeriesHalfWidth.Title.Visible = false;
                pointLineSeriesHalfWidth.LineStyle.Color = Colors.Red;
                pointLineSeriesHalfWidth.Title.Color = Colors.Red;
                pointLineSeriesHalfWidth.LineStyle.Width = 0.1d;
                pointLineSeriesHalfWidth.LineStyle.AntiAliasing = LineAntialias.Normal; // The antialias render option
                pointLineSeriesHalfWidth.Highlight = Highlight.Off; // No highlighting when hovering over the series
                pointLineSeriesHalfWidth.PointsVisible = true;

                ChartControl.ViewXY.PointLineSeries.Add(pointLineSeriesHalfWidth);

                // The flag is cleared only after a completed rebuild.
                doCheckPointLineSeries = false;
            }
        }


        /// <summary>
        /// Fills the main series for the cursor line and frame, rebuilds the value-to-column
        /// mapping and places the cursor. It needs xAxisValues and the reversed flag from
        /// UpdateData and the series layout from CheckPointLineSeries.
        /// </summary>
        private void UpdateMainDocumentData() {
            List<Point> points2 = new List<Point>();

            if (Document != null) {
                if (DocumentControl.CursorPosition.Y >= Document.yDim) DocumentControl.cursorPosition.Y = 0;

                if (!UseMultiplicationFactor) MultiplicationFactor = 1d;

                if (Document.xDim > 1) {
                    points = new SeriesPoint[Document.xDim];
                    int points_length = Document.xDim;

                    // With a descending calibration, UpdateData has already reversed xAxisValues,
                    // so the data line is reversed too to keep each value with its x. For original
                    // x [600, 590, 580] and data [a, b, c], the plot pairs are (580, c), (590, b)
                    // and (600, a).
                    if (Document.xCalibration.IsReversed) {
                        var data = Document.Frames[(int)DocumentControl.CursorPosition.Z].GetLine((int)DocumentControl.CursorPosition.Y);
                        data = Enumerable.Reverse(data).ToArray();

                        for (int i = 0; i < points_length; ++i) {
                            points[i].X = xAxisValues[i];
                            points[i].Y = data[i] * MultiplicationFactor;

                            // Mapping pairs use one-based column numbers in display order.
                            points2.Add(new Point(xAxisValues[i], (double)(i + 1)));
                        }
                    } else {
                        // Reads sample by sample. An exception ends the loop and leaves the
                        // remaining points at their default of (0, 0).
                        try {
                            for (int i = 0; i < points_length; ++i) {
                                points[i].X = xAxisValues[i];
                                points[i].Y = Document.GetDataValue(i, (int)DocumentControl.CursorPosition.Y, (int)DocumentControl.CursorPosition.Z) * MultiplicationFactor;

                                points2.Add(new Point(xAxisValues[i], (double)(i + 1)));
                            }
                        } catch (Exception ex) { }
                    }
                } else if (Document.xDim == 1) {
                    // A single column is drawn as a spike from (-1, 0) up to (0, value) and back
                    // to (1, 0); the mapping receives no pairs in this case.
                    points = new SeriesPoint[3];
                    points[0] = new SeriesPoint(-1, 0);
                    points[1] = new SeriesPoint(0, Document.GetDataValue(0, (int)DocumentControl.CursorPosition.Y, (int)DocumentControl.CursorPosition.Z));
                    points[2] = new SeriesPoint(1, 0);


                    // Forces minmax mode, so the y range only widens for this document.
                    ViewMode = ViewGraphMode.minmax;
                }

                xAxisLinearInterpolation.Initialize(points2);

                // The document's alpha is applied to the foreground series before the data. The
                // title is the file name without extension, or else the document name.
                if (MainDocumentInForeground) {
                    Color c = pointLineSeriesList[0].LineStyle.Color;
                    c.A = Document.SpectraAlpha;
                    pointLineSeriesList[0].LineStyle.Color = c;

                    pointLineSeriesList[0].Points = points;
                    try {
                        if (Document != null && Document.DocFile != null) pointLineSeriesList[0].Title.Text = File.GetFilenameWithoutExtension(Document.DocFile.Filename);
                        else if (Document != null && !String.IsNullOrEmpty(Document.Name)) pointLineSeriesList[0].Title.Text = Document.Name;
                    } catch (Exception ex) { }
                } else {
                    // A main series kept in the background is the last entry in the list.
                    pointLineSeriesList[pointLineSeriesList.Count - 1].Points = points;
                    if (Document != null && Document.DocFile != null) {
                        try {
                            pointLineSeriesList[pointLineSeriesList.Count - 1].Title.Text = File.GetFilenameWithoutExtension(Document.DocFile.Filename);
                        } catch (Exception ex) { }
                    }
                }

                // The dotted pattern and DisplayColor go to whichever index holds the main series.
                // DisplayColor replaces the alpha-adjusted color set above.
                int mainIndex = MainDocumentInForeground ? 0 : pointLineSeriesList.Count - 1;
                if (Document.DisplayDotted) pointLineSeriesList[mainIndex].LineStyle.Pattern = LinePattern.Dot;
                else pointLineSeriesList[mainIndex].LineStyle.Pattern = LinePattern.Solid;

                if (Document.DisplayColor.HasValue) pointLineSeriesList[mainIndex].LineStyle.Color = Document.DisplayColor.Value;
                if (cursor != null) cursor.IsVisible = true;

                // SetCursor reads xAxisValues and the reversed flag prepared by UpdateData.
                SetCursor();
            }
        }


        /// <summary>
        /// Fills each child series at the shared cursor line and frame. Child values are not scaled
        /// by MultiplicationFactor, and child arrays are not reversed.
        /// </summary>
        private void UpdateChildDocumentData() {
            if (DocumentControl.Documents.Count < 2) return;

            for (int i = 1; i < DocumentControl.Documents.Count; ++i) {
                PeldaRa.Document.Document doc = DocumentControl.Documents[i];

                // Series index follows the layout built by CheckPointLineSeries: i in the
                // foreground layout, i - 1 otherwise.
                PointLineSeries ps = (pointLineSeriesList[i]);
                if (!MainDocumentInForeground) ps = (pointLineSeriesList[i - 1]);

                try {
                    if (doc.DocFile != null) ps.Title.Text = File.GetFilenameWithoutExtension(doc.DocFile.Filename);
                    else if (!String.IsNullOrEmpty(doc.Name)) ps.Title.Text = doc.Name;
                } catch (Exception ex) { }

                // Cursor line and frame are clamped to each child's own size.
                int yCursorPos = Math.Min((int)DocumentControl.CursorPosition.Y, doc.yDim - 1);
                int zCursorPos = Math.Min((int)DocumentControl.CursorPosition.Z, doc.zDim - 1);

                if (doc != null) {
                    if (doc.xDim > 1) {
                        points = new SeriesPoint[doc.xDim];

                        // The calibration is requested in the main document's display unit, so
                        // every series shares one x unit; the child's default calibration is used
                        // when that request gives no array.
                        double[] cal = doc.GetCalibrationArray(Document.xCalibration.DisplayUnit, false, false, 1);
                        if (cal == null) cal = doc.GetCalibrationArray();

                        if (cal != null) {
                            for (int i2x = 0; i2x < doc.xDim; ++i2x) {
                                points[i2x].X = cal[i2x];
                                points[i2x].Y = (doc.GetDataValue(i2x, yCursorPos, zCursorPos));
                            }

                            ps.Points = points;
                            if (doc.DisplayDotted) ps.LineStyle.Pattern = LinePattern.Dot;
                            else ps.LineStyle.Pattern = LinePattern.Solid;
                            // Per-document overrides for line width and color are applied after
                            // the data.
                            if (doc.LineWidth.HasValue) ps.LineStyle.Width = (float)doc.LineWidth.Value;
                            if (doc.DisplayColor.HasValue) ps.LineStyle.Color = doc.DisplayColor.Value;
                        }
                    } else if (doc.xDim == 1) {
                        points = new SeriesPoint[3];
                        points[0] = new SeriesPoint(-1, 0);
                        points[1] = new SeriesPoint(0, doc.GetDataValue(0, yCursorPos, zCursorPos));
                        points[2] = new SeriesPoint(1, 0);
                    }
                }
            }
        }


        /// <summary>
        /// Update the half width curve.
        /// </summary>
        private void UpdateHalfWidth() {
            try {
                // When the overlay is switched off or the series does not exist yet, the series is
                // hidden and nothing is computed.
                if (!showHalfWidth || pointLineSeriesHalfWidth == null) {
                    if (pointLineSeriesHalfWidth != null) pointLineSeriesHalfWidth.Visible = false;
                    return;
                }

                int x, y, z;
                double minHeight = Double.MaxValue;

                x = (int)DocumentControl.CursorPosition.X;
                y = (int)DocumentControl.CursorPosition.Y;
                z = (int)DocumentControl.CursorPosition.Z;

                var frame = Document.Frames[z];

                // Searches for a peak near the cursor column on the cursor line, then collects the
                // points around that peak.
                var maxPeakX = frame.SearchPeakPosition(x, y, 3, 0);
                var pointsSurroundingPeak = PeldaRa.Document.Tools.Math.GetPoints(frame, maxPeakX, y, 0);

                // With at least three points, an end point higher than its inner neighbour is
                // dropped, so each end falls away from the peak. For heights [5, 3, 8, 12, 7, 2],
                // the leading 5 is removed and the trailing 2 is kept.
                if (pointsSurroundingPeak != null && pointsSurroundingPeak.Count >= 3) {
                    if (pointsSurroundingPeak[0].Y > pointsSurroundingPeak[1].Y) pointsSurroundingPeak.RemoveAt(0);
                }
                if (pointsSurroundingPeak != null && pointsSurroundingPeak.Count >= 3) {
                    if (pointsSurroundingPeak[pointsSurroundingPeak.Count - 1].Y > pointsSurroundingPeak[pointsSurroundingPeak.Count - 2].Y)
                        pointsSurroundingPeak.RemoveAt(pointsSurroundingPeak.Count - 1);
                }
                double? halfWidthValue = null, halfWidthUnitValue = null, halfHeight = null;
                // Calibration in the display unit, used both for the unit width and for the
                // overlay's x positions.
                double[] calibrationArray = Document.GetCalibrationArray(Document.xCalibration.DisplayUnit, false, false, 1);
                if (pointsSurroundingPeak != null) {
                    var halfWidth = PeldaRa.Document.Tools.Math.GetHalfWidthValues(pointsSurroundingPeak);
                    // A missing half width is treated as a failure, and the catch then writes "No
                    // value" to the window.
                    if (halfWidth.halfWidth == null) throw new Exception();
                    halfWidthValue = halfWidth.halfWidth;
                    halfHeight = PeldaRa.Document.Tools.Math.GetHalfHeight(pointsSurroundingPeak);

                    // Now interpolate between pixels
                    var interpolatedValueX1 = Library.Tools.Arrays.GetInterpolatedValue(calibrationArray, halfWidth.left.Value);
                    var interpolatedValueX2 = Library.Tools.Arrays.GetInterpolatedValue(calibrationArray, halfWidth.right.Value);
                    // The width in units is the difference between the calibration values
                    // interpolated at the fractional left and right edges. For example, if the
                    // calibration rises 2 units per column from 500 at column 10, edges at 10.5
                    // and 14.0 give roughly 501 and 508, a width of 7.
                    halfWidthUnitValue = interpolatedValueX2 - interpolatedValueX1;
                }

                if (pointsSurroundingPeak != null && halfWidthValue != null && halfHeight != null) {
                    // Overlay points use the calibration value at each truncated column and the
                    // raw point heights.
                    SeriesPoint[] peakPoints = new SeriesPoint[pointsSurroundingPeak.Count];
                    for (int i = 0; i < pointsSurroundingPeak.Count; i++) {
                        peakPoints[i].X = calibrationArray[(int)pointsSurroundingPeak[i].X];
                        peakPoints[i].Y = pointsSurroundingPeak[i].Y;
                        if (pointsSurroundingPeak[i].Y < minHeight) minHeight = pointsSurroundingPeak[i].Y;
                    }

                    pointLineSeriesHalfWidth.Points = peakPoints;
                    pointLineSeriesHalfWidth.Visible = true;
                } else pointLineSeriesHalfWidth.Visible = false;

                if (windowHalfWidth != null) {
                    // The window shows the pixel width with two decimals plus " px", and the unit
                    // width with three decimals plus the display unit's description, or "No value"
                    // for either.
                    windowHalfWidth.ValuePixelsString = halfWidthValue != null ? halfWidthValue.Value.ToString("#0.00") + " px" : "No value";
                    windowHalfWidth.ValueUnitString = halfWidthUnitValue != null ? halfWidthUnitValue.Value.ToString("#0.000") + " " + Library.Tools.Enumerations.GetEnumDescription(Document.xCalibration.DisplayUnit) : "No value";
                }

            } catch (Exception ex) {
                windowHalfWidth.ValuePixelsString = "No value";
                windowHalfWidth.ValueUnitString = "No value";
            }
        }


        /// <summary>
        /// Shows the raw value at the cursor column, line and frame, without MultiplicationFactor.
        /// A failed lookup is ignored and leaves the previous value shown.
        /// </summary>
        private void UpdateValueWindow() {
            if (DocumentControl == null || DocumentControl.Document == null || !showValueWindow || windowValue == null) return;
            try {
                windowValue.Value = DocumentControl.Document.GetDataValue((int)DocumentControl.CursorPosition.X, (int)DocumentControl.CursorPosition.Y, (int)DocumentControl.CursorPosition.Z);
            } catch { }
        }

        /// <summary>
        /// Update peaks
        /// </summary>
        public void UpdatePeaks() {
            // Old peak markers are collected first and removed afterwards, so the annotation
            // collection is not changed while it is being enumerated.
            List<AnnotationXY> annotations = new List<AnnotationXY>();
            foreach(AnnotationXY axy in ChartControl.ViewXY.Annotations) if (axy.Tag != null && (string)axy.Tag == "peak") annotations.Add( axy );

            foreach (AnnotationXY axy in annotations) ChartControl.ViewXY.Annotations.Remove( axy );

            // The cursor frame is clamped into the document before it indexes Frames.
            DocumentControl.cursorPosition.Z = Math.Min(DocumentControl.CursorPosition.Z, Document.zDim - 1);

            // Removal happens before this check, so turning peaks off, or moving to a frame
            // without peaks, clears the old markers.
            if (ChartControl == null || Document == null || Document.Frames[(int)DocumentControl.CursorPosition.Z].Peaks == null || Document.Frames[(int)DocumentControl.CursorPosition.Z].Peaks.Count == 0 || !ShowPeaks) return;

            foreach (var peak in Document.Frames[(int)DocumentControl.CursorPosition.Z].Peaks) {
                var anno = new AnnotationXY(ChartControl.ViewXY, xAxis, yAxis);
                    anno.Tag = "peak";
                    // Each label is the peak's pixel position converted to the display unit with
                    // three decimals, and the down arrow targets that x value at the peak's
                    // height.
                    anno.Text = Document.xCalibration.GetValueAtPositionInDisplayUnit(peak.PixelPosition).Value.ToString("#0.000");
                    anno.Style = AnnotationStyle.ArrowDown;
                    anno.AllowRotate = false;
                    anno.AllowResize = false;
                    anno.AllowDragging = false;
                    anno.LocationCoordinateSystem = CoordinateSystem.RelativeCoordinatesToTarget;
                    anno.TargetAxisValues = new PointDoubleXY(Document.xCalibration.GetValueAtPositionInDisplayUnit(peak.PixelPosition).Value, peak.Value);

                ChartControl.ViewXY.Annotations.Add(anno);
            }
        }


        private void ClearHistoricLayer() {
        }

        /// <summary>
        /// Normalizes the current view to scale the current spectra from 0 to 1.
        /// </summary>
        public void NormalizeView() {
            // Works on clones, so the displayed documents stay unchanged, and opens the results in
            // a new window. Any failure is reported as an error message instead of being thrown.
            try {
                DocumentControl docWindow = DocumentControl;
                if (docWindow == null) throw new Exception("No active document window");

                int index = (int)docWindow.CursorPosition.X;

                PeldaRa.Document.Document doc = docWindow.Document.Clone();
                // X value at the cursor column, used to find the same position in each child.
                double valueX = doc.xCalibration.ValueArray[index];

                // Scales the main frame to 0..1 and then divides by the value at the cursor, so
                // the cursor sample becomes 1. If that sample is 0.25 after the first step,
                // everything is multiplied by 4.
                doc.FirstFrame.Normalize(0d, 1d);
                doc.FirstFrame.MultiplyValue(1d / doc.FirstFrame.Data[index]);

                if (docWindow.Document.DocFile != null) doc.Name = File.GetFilenameWithoutExtension(docWindow.Document.DocFile.Filename);

                List<PeldaRa.Document.Document> docList = new List<PeldaRa.Document.Document>();
                if (docWindow.Documents.Count > 1) {
                    for (int i = 1; i < docWindow.Documents.Count; ++i) {
                        var doc2 = docWindow.Documents[i].Clone();

                        // Each child is scaled so that its own sample at the same x becomes 1. The
                        // returned position is treated as one-based, then clamped into the array.
                        var pos = doc2.xCalibration.GetPixelPositionFromValue(doc2.xCalibration.ValueArray, valueX) - 1;
                        int index2 = (int)pos;
                        if (index2 < 0) index2 = 0;
                        if (index2 >= doc2.xCalibration.ValueArray.Length) index2 = doc2.xCalibration.ValueArray.Length - 1;

                        // Children get an extra Normalize() with no arguments before the 0..1
                        // scaling.
                        doc2.FirstFrame.Normalize();
                        doc2.FirstFrame.Normalize(0d, 1d);
                        doc2.FirstFrame.MultiplyValue(1d / doc2.FirstFrame.Data[index2]);

                        if (docWindow.Documents[i].DocFile != null) doc2.Name = File.GetFilenameWithoutExtension(docWindow.Documents[i].DocFile.Filename);

                        docList.Add(doc2);
                    }
                }

                // The new window is titled "Normalized View"; if it cannot be created, the error
                // path reports it.
                IDocumentControl docControl = (IDocumentControl)Global.application.UserInterface.CreateEmptyDocumentWindow("Normalized View");
                if (docControl == null) throw new Exception("No new document window");

                DocumentControl newDocWindow = (DocumentControl)docControl;
                if (newDocWindow == null) throw new Exception("No new document window");

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (Action)delegate () {
                });

                newDocWindow.Document = doc;
                foreach (PeldaRa.Document.Document docX in docList) {
                    newDocWindow.Documents.Add(docX);
                }

                // The new window's cursor goes to the same column as in the source window.
                newDocWindow.CursorPosition = new Point3D((double)index, 0, 0);
                newDocWindow.Update(false);
            } catch (Exception ex) {
                Global.application.UserInterface.AddErrorMessage(ex.Message, "", "Normalize View");
            }
        }



        /// <summary>
        /// Initializes the view.
        /// </summary>
        public override void Init() {
            // Clears the document control before building this view. Init must run before the
            // methods that use toolBar, annotationSelection or the axes.
            DocumentControl.CleanUp();

            toolBar = new ViewGraphToolBar(); // Create the tool bar
            // Navigation, add and peaks buttons share one handler, which branches on the sender.
            toolBar.arrowPreviousLine.Click += new RoutedEventHandler(toolBarButton_Click);
            toolBar.arrowNextLine.Click += new RoutedEventHandler(toolBarButton_Click);
            toolBar.arrowPreviousFrame.Click += new RoutedEventHandler(toolBarButton_Click);
            toolBar.arrowNextFrame.Click += new RoutedEventHandler(toolBarButton_Click);
            toolBar.graphAdd.Click += new RoutedEventHandler(toolBarButton_Click);
            toolBar.graphShowPeaks.Click += new RoutedEventHandler(toolBarButton_Click);
            DocumentControl.ToolBarTray.ToolBars.Add(toolBar); // Add tool bar to the tray
            // Detaching here, and attaching again after UpdateChart at the end, means a repeated
            // Init leaves one subscription and setup does not trigger UpdateData through this
            // selector.
            toolBar.ctrlImageModeSelection.SelectionChanged -= new SelectionChangedEventHandler(CtrlImageModeSelection_SelectionChanged);

            zoomToolBar = new ZoomToolBar(); // Create the tool bar
            zoomToolBar.zoom100.Click += new RoutedEventHandler(zoomToolBar_Click);
            zoomToolBar.fixHorizontal.Click += new RoutedEventHandler(zoomToolBar_Click);
            zoomToolBar.fixVertical.Click += new RoutedEventHandler(zoomToolBar_Click);
            DocumentControl.ToolBarTray.ToolBars.Add(zoomToolBar); // Add tool bar to the tray

            if (ChartControl != null) {
                // Axis references are taken before the axes are configured below.
                xAxis = ChartControl.ViewXY.XAxes[0];
                yAxis = ChartControl.ViewXY.YAxes[0];

                ChartControl.ActiveView = LightningChartLib.WPF.Charting.ActiveView.ViewXY;

                ChartControl.Options.ShowDebugData = false;

                ChartControl.ActiveView = LightningChartLib.WPF.Charting.ActiveView.ViewXY;
                // The antialias level comes from the application settings.
                ChartControl.ChartRenderOptions.AntiAliasLevel = (uint)Global.application.ApplicationSettings.Settings.DocControlView.AntialiasingFactor;

                // Each handler is removed before it is added, so a repeated Init leaves exactly
                // one subscription.
                ChartControl.Unloaded -= ChartControl_Unloaded;
                ChartControl.Unloaded += ChartControl_Unloaded;

                // Views
                ChartControl.ChartBackground.Color = ApplicationColors.GraphChartBackground[0];
                ChartControl.ChartBackground.GradientColor = ApplicationColors.GraphChartBackground[0];
                ChartControl.ViewXY.GraphBackground.Color = ApplicationColors.GraphBackground[0];
                ChartControl.ViewXY.GraphBackground.GradientColor = ApplicationColors.GraphBackground[0];

                // The wheel zooms both axes, and the primary button pans.
                ChartControl.ViewXY.ZoomPanOptions.WheelZooming = WheelZooming.Horizontal | WheelZooming.Vertical;
                ChartControl.ViewXY.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.PanAndScroll;
                ChartControl.ViewXY.DropOldSeriesData = false;
                // Titles
                ChartControl.Title.Visible = false;
                ChartControl.Title.Text = "Graph";
                
                // LegendBoxes
                ChartControl.ViewXY.LegendBoxes.Clear();
                // A single legend box, hidden at start, anchored bottom right and using the view's
                // font size.
                ChartControl.ViewXY.LegendBoxes.Add(new LegendBoxXY(ChartControl.ViewXY)
                {
                    Visible = false,
                    Layout = LegendBoxLayout.FlexibleGrid,
                    Position = LegendBoxPositionXY.RightBottom,
                });
                ChartControl.ViewXY.LegendBoxes.First().Visible = false;
                ChartControl.ViewXY.LegendBoxes.First().Layout = LegendBoxLayout.FlexibleGrid;
                ChartControl.ViewXY.LegendBoxes.First().SeriesTitleFont.Size = FontSize;
                ChartControl.ViewXY.LegendBoxes.First().UnitsFont.Size = FontSize;
                ChartControl.ViewXY.LegendBoxes.First().ValueLabelFont.Size = FontSize;
                ChartControl.ViewXY.LegendBoxes.First().CategoryFont.Size = FontSize;

                // Axes
                while (ChartControl.ViewXY.XAxes.Count > 1) {
                    ChartControl.ViewXY.XAxes.RemoveAt(1);
                }

                // The dark theme gets a lighter axis color.
                var AxisColor = Color.FromRgb(32, 32, 32);
                if (ChartControl.ColorTheme == LightningChartLib.WPF.Charting.ColorTheme.Dark) {
                    AxisColor = Color.FromRgb(160, 160, 160);
                }

                xAxis.LabelsFont.Size = FontSize;
                // 0 to 1000 is only the starting range; ResetZoom at the end of this block or
                // UpdateData sets it from the data.
                xAxis.SetRange(0, 1000);
                xAxis.Reversed = false;
                xAxis.ValueType = AxisValueType.Number;
                xAxis.CustomTicksEnabled = false;
                xAxis.AutoFormatLabels = true; 
                xAxis.AutoDivSpacing = true;
                xAxis.Visible = true;
                xAxis.MajorDivCount = 5;
                xAxis.MajorDiv = 1;
                xAxis.MinorDivCount = 5;
                xAxis.Title.Font.Bold = false;
                xAxis.ScaleNibs.Color = AxisColor;
                xAxis.MajorDivTickStyle.Color = AxisColor;
                xAxis.MinorDivTickStyle.Color = AxisColor;

                xAxis.AxisThickness = 1.0d;
                xAxis.Title.Shadow.Style = TextShadowStyle.None;

                while (ChartControl.ViewXY.YAxes.Count > 1) {
                    ChartControl.ViewXY.YAxes.RemoveAt(1);
                }
                yAxis.LabelsFont.Size = FontSize;
                yAxis.SetRange(0, 1000);
                // "Counts" stays until UpdateData sets the title from the document's data label.
                yAxis.Title.Text = "Counts";
                yAxis.Reversed = false;
                yAxis.ValueType = AxisValueType.Number;
                yAxis.CustomTicksEnabled = false;
                yAxis.AutoFormatLabels = true;
                yAxis.Title.Font.Bold = false;
                yAxis.AxisThickness = 1.0d;
                yAxis.Title.Shadow.Style = TextShadowStyle.None;
                

                // Series must exist before UpdateData fills them.
                CheckPointLineSeries();

                // Clearing annotations also removes any old peak markers and an earlier selection.
                ChartControl.ViewXY.Annotations.Clear();
                annotationSelection = new AnnotationXY(ChartControl.ViewXY, xAxis, yAxis);
                annotationSelection.LocationCoordinateSystem = CoordinateSystem.AxisValues;
                annotationSelection.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
                annotationSelection.Style = AnnotationStyle.Arrow;
                annotationSelection.AllowUserInteraction = true;
                annotationSelection.AllowResize = true;
                annotationSelection.AllowAnchorAdjust = false;
                annotationSelection.AllowDragging = true;
                annotationSelection.AllowRotate = false;
                annotationSelection.Visible = false;                
                annotationSelection.Tag = "selection";
                annotationSelection.Highlight = Highlight.Off;

                annotationSelection.Shadow.Visible = false;
                annotationSelection.TextStyle.Visible = false;
                annotationSelection.Fill.Style = RectFillStyle.ColorOnly;
                annotationSelection.Fill.GradientFill = GradientFill.Solid;
                annotationSelection.BorderVisible = true;
                // Translucent blue fill with a dotted white border.
                annotationSelection.Fill.Color = Color.FromArgb(30, 0, 148,255);
                annotationSelection.Fill.GradientColor = Color.FromArgb(30, 0, 127, 127);
                annotationSelection.BorderLineStyle.AntiAliasing = LineAntialias.None;
                annotationSelection.BorderLineStyle.Color = Colors.White;
                annotationSelection.BorderLineStyle.Width = 1;
                annotationSelection.BorderLineStyle.Pattern = LinePattern.Dot;

                // Dragging or resizing the rectangle keeps the document's selection in sync.
                annotationSelection.DraggedByUser += annotationSelection_MovedByMouse;
                annotationSelection.ResizedByUser += annotationSelection_ResizedByMouse;
                ChartControl.ViewXY.Annotations.Add(this.annotationSelection);

                AllowSelection = true;

                // The cursor is created after the axes are configured and bound to them.
                cursor = new Cursor2D(this, ChartControl, xAxis, yAxis, ApplicationColors.GraphCrosshair);

                ChartControl.MouseUp -= ChartControl_MouseButtonUp;
                ChartControl.MouseUp += ChartControl_MouseButtonUp;

                ChartControl.MouseMove -= ChartControl_MouseMove;
                ChartControl.MouseMove += ChartControl_MouseMove;

                ChartControl.MouseDown -= ChartControl_MouseButtonDown;
                ChartControl.MouseDown += ChartControl_MouseButtonDown;
                ChartControl.PreviewMouseWheel -= ChartControl_MouseWheel;
                ChartControl.PreviewMouseWheel += ChartControl_MouseWheel;

                // Fits the axes to the current data before the first update.
                ResetZoom();
            }

            UpdateChart();

            // Attached after UpdateChart; setting index 1 then triggers UpdateData when the index
            // actually changes.
            toolBar.ctrlImageModeSelection.SelectionChanged += new SelectionChangedEventHandler(CtrlImageModeSelection_SelectionChanged);
            toolBar.ctrlImageModeSelection.SelectedIndex = 1;

        }


        /// <summary>
        /// Update chart.
        /// </summary>
        private void UpdateChart() {
            // Refreshes the axis references and reapplies the theme; it does nothing without a
            // chart.
            if (ChartControl == null) return;

            xAxis = ChartControl.ViewXY.XAxes[0];
            yAxis = ChartControl.ViewXY.YAxes[0];

            ChartControl.Options.ShowDebugData = false;

            ChartControl.ActiveView = LightningChartLib.WPF.Charting.ActiveView.ViewXY;

            UpdateTheme();
        }


        /// <summary>
        /// Sets the x range directly; does nothing before the axes exist.
        /// </summary>
        public void SetRangeX(double minimum, double maximum) {
            if (xAxis == null) return;
            xAxis.SetRange(minimum, maximum);
        }

        /// <summary>
        /// Returns (0, 0) before the axes exist.
        /// </summary>
        public (double, double) GetRangeX() {
            if (xAxis == null) return (0, 0);
            return (xAxis.Minimum, xAxis.Maximum);
        }


        /// <summary>
        /// Dark theme: lighter axis text and darker grid. The grid color is also used for scale
        /// nibs and tick marks.
        /// </summary>
        public override void UpdateTheme() {
            if (ChartControl == null) return;

            Color AxisColor = Color.FromRgb(32, 32, 32);
            Color GridColor = Color.FromRgb(192, 192, 192);

            if (ChartControl.ColorTheme == LightningChartLib.WPF.Charting.ColorTheme.Dark) {
                AxisColor = Color.FromRgb(160, 160, 160);
                GridColor = Color.FromRgb(48, 48, 48);
            }

            ChartControl.ChartBackground.Color = ApplicationColors.GraphChartBackground[0];
            ChartControl.ChartBackground.GradientColor = ApplicationColors.GraphChartBackground[0];
            ChartControl.ViewXY.GraphBackground.Color = ApplicationColors.GraphBackground[0];
            ChartControl.ViewXY.GraphBackground.GradientColor = ApplicationColors.GraphBackground[0];
            ChartControl.ViewXY.GraphBackground.GradientFill = GradientFill.Linear;

            if (xAxis != null) {
                xAxis.LabelsFont.Size = FontSize;
                xAxis.LabelsColor = AxisColor;
                xAxis.GridStripColor = GridColor;
                xAxis.AxisColor = AxisColor;
                xAxis.Title.Color = AxisColor;
                xAxis.ScaleNibs.Color = GridColor;
                xAxis.MajorDivTickStyle.Color = GridColor;
                xAxis.MinorDivTickStyle.Color = GridColor;
                xAxis.MajorGrid.Visible = true;
                xAxis.MajorGrid.Color = GridColor;
            }
            if (yAxis != null) {
                yAxis.LabelsFont.Size = FontSize;
                yAxis.LabelsColor = AxisColor;
                yAxis.GridStripColor = GridColor;
                yAxis.AxisColor = AxisColor;
                yAxis.Title.Color = AxisColor;
                yAxis.ScaleNibs.Color = GridColor;
                yAxis.MajorDivTickStyle.Color = GridColor;
                yAxis.MinorDivTickStyle.Color = GridColor;
                yAxis.MajorGrid.Visible = true;
                yAxis.MajorGrid.Color = GridColor;
            }
        }


        /// <summary>
        /// Closing the floating windows through their setters also unchecks the matching menu
        /// entries.
        /// </summary>
        private void ChartControl_Unloaded(object sender, RoutedEventArgs e) {
            ShowHalfWidth = false;
            ShowValueWindow = false;
        }


        /// <summary>
        /// Changing the image mode reloads the data.
        /// </summary>
        private void CtrlImageModeSelection_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            UpdateData();
        }


        /// <summary>
        /// Resets the current view back to normal display mode.
        /// </summary>
        public override void Reset() {
            // Returns the y-axis to fitting the data on each update.
            ClearHistoricLayer();
            ViewMode = ViewGraphMode.autoscale;
        }


        /// <summary>
        /// Pans the current view.
        /// </summary>
        /// <param name="deltaX">X distance to pan</param>
        /// <param name="deltaY">Y distance to pan</param>
        public override void PanView(double deltaX, double deltaY) {
            // Panning applies only while zoomed, and only the x-axis is shifted, by deltaX in axis
            // units.
            if (ChartControl == null || ChartControl.ViewXY == null) return;

            if (IsZoomed) {
                AxisX axisX = ChartControl.ViewXY.XAxes[0];

                axisX.Minimum = axisX.Minimum + deltaX;
                axisX.Maximum = axisX.Maximum + deltaX;
            }
        }


        /// <summary>
        /// Callback when closing the control.
        /// </summary>
        public override void CleanUp() {
            if (ChartControl == null) {


            }
        }


        /// <summary>
        /// Resets all events.
        /// </summary>
        public override void ResetEvents() {
            // Detaches the four mouse handlers that Init attaches.
            if (ChartControl == null) return;

            ChartControl.MouseUp -= ChartControl_MouseButtonUp;
            ChartControl.MouseMove -= ChartControl_MouseMove;
            ChartControl.MouseDown -= ChartControl_MouseButtonDown;
            ChartControl.PreviewMouseWheel -= ChartControl_MouseWheel;
        }


        /// <summary>
        /// Updates the toolbar.
        /// </summary>
        public override void UpdateToolbar() {
            // Deferred at Background priority. All arrows are disabled first; line arrows are
            // re-enabled for more than one line and frame arrows for more than one frame.
            if (toolBar == null) return;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)delegate () {
                toolBar.arrowNextLine.IsEnabled = false;
                toolBar.arrowPreviousLine.IsEnabled = false;
                toolBar.arrowNextFrame.IsEnabled = false;
                toolBar.arrowPreviousFrame.IsEnabled = false;

                if (toolBar == null) {
                    return;
                }

                if (Document != null) {
                    if (Document.yDim > 1) {
                        toolBar.arrowNextLine.IsEnabled = true;
                        toolBar.arrowPreviousLine.IsEnabled = true;
                    }
                    if (Document.zDim > 1) {
                        toolBar.arrowNextFrame.IsEnabled = true;
                        toolBar.arrowPreviousFrame.IsEnabled = true;
                    }
                }
            });
        }

        /// <summary>
        /// Updates the view.
        /// </summary>
        public override void UpdateData() {
            // Plain update without scaling.
            UpdateData(false, 1d);
        }

        /// <summary>
        /// Updates the view.
        /// </summary>
        public override void UpdateData(bool UseMultiplicationFactor, double MultiplicationFactor) {
            // Parameter names match the fields, so this. stores them. The parameter is then reset
            // to 1 when scaling is off, and that value scales the y range below.
            this.UseMultiplicationFactor = UseMultiplicationFactor;
            this.MultiplicationFactor = MultiplicationFactor;

            if (!UseMultiplicationFactor) MultiplicationFactor = 1d;

            // Nothing is drawn while the document control is missing or its display is disabled.
            if (DocumentControl == null || !DocumentControl.DisplayEnabled) return;

            // When already rendering or not ready, only the document snapshot is taken.
            if (Application.Current == null || State == ViewState.IsRendering || Document == null || ChartControl == null) {

                Application.Current.Dispatcher.Invoke(new Action(() => {
                    document = Document;
                }));
            } else {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    if (Document.yDim > 1) {
                        imageModeSelectionIndex = toolBar.ctrlImageModeSelection.SelectedIndex;
                        // Only image mode indices 1 and 3 keep the snapshot for documents with
                        // several lines.
                        if (imageModeSelectionIndex == 1 || imageModeSelectionIndex == 3) {
                            document = Document;
                        } else document = null;
                    } else {
                        document = Document;
                    }

                    // Peak tracking: with a previous position of 200, columns 190 to 210 of the
                    // current line are searched, and the cursor moves to the highest point found.
                    if (mTrackPeak) {
                        PeldaRa.Document.Frame frame = Document.Frames[(int)DocumentControl.CursorPosition.Z];
                        var posNew = frame.SearchMaxPeakPosition(mTrackPeakPosition - 10, mTrackPeakPosition + 10, (int)DocumentControl.CursorPosition.Y);
                        if (posNew != null) {
                            mTrackPeakPosition = (int)posNew.Value.X;
                            DocumentControl.SetCursorPosition(new Point3D(mTrackPeakPosition, DocumentControl.CursorPosition.Y, DocumentControl.CursorPosition.Z));
                        }
                    }
                }));

                document = Document;

                // Only Idle or None starts rendering. State is IsRendering for the duration and
                // returns to Idle afterwards, even after an error.
                if (document != null && document.HasData && (State == ViewState.Idle || State == ViewState.None)) {
                    State = ViewState.IsRendering;

                    // The cursor frame is clamped before anything reads it.
                    DocumentControl.cursorPosition.Z = Math.Min(DocumentControl.CursorPosition.Z, document.zDim - 1);

                    try {
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            // X values come from the calibration's value array, falling back to
                            // column counts.
                            xAxisValues = document.xCalibration.GetArrayByValueArray();
                            if (xAxisValues == null) xAxisValues = document.xCalibration.GetCountArray();
                            if (xAxisValues == null) return;

                            // A NaN or infinite first value also falls back to column counts.
                            if (double.IsInfinity(xAxisValues[0]) || double.IsNaN(xAxisValues[0])) {
                                xAxisValues = document.xCalibration.GetCountArray();
                            }

                            // Descending values are reversed and the calibration is flagged, so
                            // data and cursor lookups mirror their column index: [600, 590, 580]
                            // becomes [580, 590, 600].
                            if (xAxisValues.First() > xAxisValues.Last()) {
                                xAxisValues = Enumerable.Reverse(xAxisValues).ToArray();
                                document.xCalibration.IsReversed = true;
                            } else {
                                document.xCalibration.IsReversed = false;
                            }

                            if (ChartControl == null) { 
                                State = ViewState.Idle;
                                return; 
                            }

                            // Updates are batched, and EndUpdate sits in finally, so the chart is
                            // released even when a step throws.
                            ChartControl.BeginUpdate();
                            try {

                            // Series are rebuilt first, because both data methods index
                            // pointLineSeriesList.
                            CheckPointLineSeries();
                            UpdateChildDocumentData();

                            // The x range is measured with the main document's values for every
                            // document and is left alone while zoomed. Infinite bounds fall back
                            // to 1 through xDim.
                            MinMax minmaxX = GetMinMaxX(xAxisValues);
                            if (!IsZoomed) {
                                if (double.IsInfinity(minmaxX.MinValue) || double.IsInfinity(minmaxX.MaxValue)) ChartControl.ViewXY.XAxes[0].SetRange(1, (double)Document.xDim);
                                else ChartControl.ViewXY.XAxes[0].SetRange(minmaxX.MinValue, minmaxX.MaxValue);
                            }

                            ChartControl.ViewXY.XAxes[0].Title.Text = document.xCalibration.GetAutoLabel();
                            ChartControl.ViewXY.XAxes[0].Title.Visible = true;
                            ChartControl.ViewXY.XAxes[0].Title.Font.Size = FontSize + 2;

                            // The y range is scaled by the same factor as the plotted main series.
                            MinMax minmaxY = GetMinMaxY();
                            minmaxY.MinValue *= MultiplicationFactor;
                            minmaxY.MaxValue *= MultiplicationFactor;
                            if (!IsZoomed) {
                                switch (this.ViewMode) {
                                    case ViewGraphMode.autoscale:
                                        // The sentinel check skips an empty range, and an equal
                                        // minimum and maximum are padded by one: 5 to 5 becomes 4
                                        // to 6.
                                        if (minmaxY.MinValue != Double.MaxValue && minmaxY.MaxValue != Double.MinValue) {

                                            if (minmaxY.MinValue == minmaxY.MaxValue) {
                                                yAxis.SetRange(minmaxY.MinValue - 1, minmaxY.MaxValue + 1);
                                            } else {
                                                yAxis.SetRange(minmaxY.MinValue, minmaxY.MaxValue);
                                            }
                                        }
                                        break;
                                    case ViewGraphMode.minmax:
                                        // minmax uses the union of the data range and the current
                                        // axis range, so it can only grow.
                                        yAxis.SetRange(Math.Min(minmaxY.MinValue, yAxis.Minimum), Math.Max(minmaxY.MaxValue, yAxis.Maximum));
                                        break;
                                }
                            }
                            if (document.yCalibration.DisplayUnit == PeldaRa.Library.Math.Unit.cts) yAxis.Title.Text = document.DataLabel;
                            yAxis.Title.Text = document.DataLabel;
                            yAxis.Title.Font.Size = FontSize + 2;
                            // Falls back to "Intensity" when the document has no data label.
                            if (String.IsNullOrEmpty(yAxis.Title.Text)) yAxis.Title.Text = "Intensity";

                            // The chart title is hidden when there is no label or the y title fell
                            // back to "Intensity"; otherwise only its text is set here.
                            if (String.IsNullOrEmpty(document.Label) || yAxis.Title.Text == "Intensity") ChartControl.Title.Visible = false;
                            else {
                                ChartControl.Title.Text = document.Label;
                            }

                            // Main data comes after the axis setup. The half width, value window
                            // and peaks then read the cursor state that SetCursor leaves.
                            UpdateMainDocumentData();
                            UpdateHalfWidth();
                            UpdateValueWindow();
                            UpdatePeaks();

                            } finally {
                                ChartControl.EndUpdate();
                            }
                        }));
                    } catch (Exception ex) {
                        // Errors are reported under "ViewGraph" with their stack trace.
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            Global.application.UserInterface.AddErrorMessage("UpdateData: " + ex.Message, ex.StackTrace, "ViewGraph");
                        }));
                    }
                    State = ViewState.Idle;
                } else {
                    // Without data, or while busy, the cursor is hidden.
                    if (cursor != null) cursor.IsVisible = false;
                }

                // The theme is reapplied after every update.
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    UpdateTheme();
                }));
            }
        }


        /// <summary>
        /// Updates the view while keeping the current zoom level.
        /// </summary>
        public override void UpdateCursor(bool xChanged = false, bool yChanged = false, bool zChanged = false) {
            // A line or frame change replaces the plotted data, so it needs a full reload. A
            // column change only moves the cursor and refreshes the half width and the value
            // window in one batch.
            if (ChartControl == null) return;

            if (yChanged || zChanged) UpdateData();
            else {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    try {
                        if (ChartControl != null) {
                            ChartControl.BeginUpdate();

                            SetCursor();

                            UpdateHalfWidth();
                            UpdateValueWindow();

                            ChartControl.EndUpdate();
                        }
                    } catch (Exception ex) {
                        Global.application.UserInterface.AddErrorMessage(ex.Message, "", "ViewGraph");
                    }

                }));
            }

            // The document status is refreshed for every kind of cursor change.
            DocumentControl.UpdateDocumentStatus();
        }


        /// <summary>
        /// Resets the current zoom level so that the whole document is displayed (autoscale).
        /// </summary>
        public override void ResetZoom() {
            // Zoom is cleared first, so the checks below always pass. Without a chart or data,
            // nothing changes.
            IsZoomed = false;

            if (ChartControl == null || Document == null || !Document.HasData) return;

            // Without an array, each document's own calibration sets the x range, unlike
            // UpdateData, which measures every document with the main document's x values.
            MinMax minmaxX = GetMinMaxX();
            MinMax minmaxY = GetMinMaxY();

            // A NaN x range leaves the axes unchanged.
            if (Double.IsNaN(minmaxX.MinValue)) return;

            Application.Current.Dispatcher.Invoke(new Action(() => {
                ChartControl.BeginUpdate();

                if (!IsZoomed) {
                    if (Double.IsInfinity(minmaxX.MinValue) || Double.IsInfinity(minmaxX.MaxValue)) xAxis.SetRange(1, (double)Document.xDim);
                    else xAxis.SetRange(minmaxX.MinValue, minmaxX.MaxValue);
                }
                if (!IsZoomed && minmaxY.MinValue != Double.MaxValue && minmaxY.MaxValue != Double.MinValue) {
                    if (minmaxY.MinValue == minmaxY.MaxValue) yAxis.SetRange(minmaxY.MinValue - 1, minmaxY.MaxValue + 1);
                    else yAxis.SetRange(minmaxY.MinValue, minmaxY.MaxValue);
                }

                ChartControl.EndUpdate();
            }));
        }


        /// <summary>
        /// Sets the cursor.
        /// </summary>
        public void SetCursor() {
            // Returns when there is no data, the x values do not cover every column, the cursor
            // column is outside the document, or no cursor exists.
            if (Document == null || Document.xDim == 0 || xAxisValues == null || xAxisValues.Length < Document.xDim || DocumentControl.CursorPosition.X < 0 || DocumentControl.CursorPosition.X >= Document.xDim || cursor == null) return;
            if (!UseMultiplicationFactor) MultiplicationFactor = 1d;

            double value = DocumentControl.Document.GetDataValue((int)DocumentControl.CursorPosition.X, (int)DocumentControl.CursorPosition.Y, (int)DocumentControl.CursorPosition.Z);
            value = value * MultiplicationFactor;
            if (Document.xDim > 1) {

                // With a reversed calibration the cursor column counts in display order, so the
                // data is read from the mirrored index: with 100 columns, cursor column 10 reads
                // sample 89.
                if (Document.xCalibration.IsReversed) {
                    value = DocumentControl.Document.GetDataValue(DocumentControl.Document.xDim - 1 - (int)DocumentControl.CursorPosition.X, (int)DocumentControl.CursorPosition.Y, (int)DocumentControl.CursorPosition.Z);
                    value = value * MultiplicationFactor;
                }

                // The cursor sits at the displayed x of its column and at the scaled value.
                cursor.SetPosition(xAxisValues[(int)DocumentControl.CursorPosition.X], value);
            } else if (Document.xDim == 1) {
                // A single-column document puts the cursor on the spike at x = 0.
                cursor.SetPosition(0, value);
            }

            // Listeners are notified before visibility is applied; HideCursor keeps the cursor
            // hidden.
            DocumentControl.DoCursorPositionChanged();

            cursor.IsVisible = !HideCursor;
        }


        /// <summary>
        /// Tool bar button callback.
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Contains the event data</param>
        private void toolBarButton_Click(object sender, RoutedEventArgs e) {
            // Ignored until the toolbar, the chart and a document exist. Navigation is delegated
            // to the document control.
            if (toolBar == null || ChartControl == null) return;
            var doc = DocumentControl.Document;
            if (doc == null) return;

            if (sender == toolBar.arrowPreviousLine) {
                DocumentControl.SetPreviousCursorPositionY();
            } else if (sender == toolBar.arrowNextLine) {
                DocumentControl.SetNextCursorPositionY();
            } else if (sender == toolBar.arrowPreviousFrame) {
                DocumentControl.SetPreviousCursorPositionZ();
            } else if (sender == toolBar.arrowNextFrame) {
                DocumentControl.SetNextCursorPositionZ();
            } else if (sender == toolBar.graphShowPeaks) {
                // The peaks flag follows the button, and UpdateData redraws or clears the markers.
                ShowPeaks = toolBar.graphShowPeaks.IsChecked.Value;
                UpdateData();
            }
        }


        /// <summary>
        /// Zoom tool bar call back.
        /// </summary>
        private void zoomToolBar_Click(object sender, RoutedEventArgs e) {
            // Ignored until the zoom toolbar and the chart exist.
            if (zoomToolBar == null || ChartControl == null) return;

            if (sender == zoomToolBar.zoom100) {
                ResetZoom();
            }

            if (sender == zoomToolBar.fixHorizontal || sender == zoomToolBar.fixVertical) {
                // Wheel zooming is rebuilt from both check boxes. With fixHorizontal checked and
                // fixVertical unchecked, only vertical wheel zoom remains.
                ChartControl.ViewXY.ZoomPanOptions.WheelZooming = LightningChartLib.WPF.Charting.WheelZooming.Off;
                if (zoomToolBar.fixHorizontal.IsChecked == false) ChartControl.ViewXY.ZoomPanOptions.WheelZooming |= LightningChartLib.WPF.Charting.WheelZooming.Horizontal;
                if (zoomToolBar.fixVertical.IsChecked == false) ChartControl.ViewXY.ZoomPanOptions.WheelZooming |= LightningChartLib.WPF.Charting.WheelZooming.Vertical;
            }
        }


        /// <summary>
        /// Mouse move event handler.
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Contains the event data</param>
        private void ChartControl_MouseMove(object sender, MouseEventArgs e) {
            // The direction from the press point decides which edge each move changes.
            currentMousePosition = Mouse.GetPosition(ChartControl);
            Vector direction = Point.Subtract(currentMousePosition, mouseDownPosition);

            // The rectangle grows only while the left button is held, a new selection was started
            // and selections are not hidden.
            if (e.LeftButton == MouseButtonState.Pressed && doSelection && !HideSelection) {
                double valueX, valueY;

                bool successX = xAxis.CoordToValue((int)currentMousePosition.X, out valueX, true, true);
                bool successY = yAxis.CoordToValue((int)currentMousePosition.Y, out valueY, true);

                if (successX && successY) {
                    // Rectangle mode: moving right sets XMax and moving left sets XMin. Screen y
                    // grows downward, so moving up sets YMax.
                    switch (toolBar.ctrlSelection.Selection) {
                        case PeldaRa.Controls.Selection.eMouseSelection.Rectangle:
                            if (direction.X > 0) annotationSelection.AxisValuesBoundaries.XMax = valueX;
                            else annotationSelection.AxisValuesBoundaries.XMin = valueX;

                            if (direction.Y < 0) annotationSelection.AxisValuesBoundaries.YMax = valueY;
                            else annotationSelection.AxisValuesBoundaries.YMin = valueY;
                            break;
                        case PeldaRa.Controls.Selection.eMouseSelection.Horizontal:
                            // Horizontal mode spans the full visible x range, and only y follows
                            // the mouse.
                            annotationSelection.AxisValuesBoundaries.XMin = xAxis.Minimum;
                            annotationSelection.AxisValuesBoundaries.XMax = xAxis.Maximum;

                            if (direction.Y < 0) annotationSelection.AxisValuesBoundaries.YMax = valueY;
                            else annotationSelection.AxisValuesBoundaries.YMin = valueY;
                            break;
                        case PeldaRa.Controls.Selection.eMouseSelection.Vertical:
                            // Vertical mode spans the full visible y range, and only x follows the
                            // mouse.
                            if (direction.X > 0) annotationSelection.AxisValuesBoundaries.XMax = valueX;
                            else annotationSelection.AxisValuesBoundaries.XMin = valueX;

                            annotationSelection.AxisValuesBoundaries.YMin = yAxis.Minimum;
                            annotationSelection.AxisValuesBoundaries.YMax = yAxis.Maximum;
                            break;
                    }
                }

                // The rectangle is shown only after the mouse has moved more than 5 px, so a plain
                // click does not show it.
                if (direction.Length > 5) {
                    AllowSelection = true;
                    annotationSelection.ResetLocation();

                    UpdateSelectionFromAnnotation();
                }
            }
        }



        /// <summary>
        /// Mouse button pressed event handler.
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Contains the event data</param>
        private void ChartControl_MouseButtonDown(object sender, MouseButtonEventArgs e) {
            // The press point is recorded for every button.
            mouseDownPosition = Mouse.GetPosition(ChartControl);

            if (e.ChangedButton == MouseButton.Left) {
                // With no visible selection, a left press seeds a zero-size rectangle at the press
                // point, keeps it hidden and starts a new selection.
                if (!annotationSelection.Visible) {
                    double valueX, valueY;
                    bool successX = xAxis.CoordToValue((int)mouseDownPosition.X, out valueX, true, true);
                    bool successY = yAxis.CoordToValue((int)mouseDownPosition.Y, out valueY, true);
                    if (successX && successY) {
                        annotationSelection.AxisValuesBoundaries.XMin = valueX;
                        annotationSelection.AxisValuesBoundaries.YMin = valueY;

                        annotationSelection.AxisValuesBoundaries.XMax = valueX;
                        annotationSelection.AxisValuesBoundaries.YMax = valueY;

                        AllowSelection = false;
                        doSelection = true;
                    }
                } else {
                    // With a selection visible, the press is left to the annotation's own dragging
                    // and resizing.
                    doSelection = false;
                }
            } else if (e.ChangedButton == MouseButton.Right) {
                // A right press only records its axis position.
                double valueX, valueY;
                bool successX = xAxis.CoordToValue((int)mouseDownPosition.X, out valueX, true, true);
                bool successY = yAxis.CoordToValue((int)mouseDownPosition.Y, out valueY, true);
                if (successX && successY) {
                    mouseDownPositionInAxisValues = new Point(valueX, valueY);
                }
            }
        }

        /// <summary>
        /// Mouse button up event handler.
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Contains the event data</param>
        private void ChartControl_MouseButtonUp(object sender, MouseButtonEventArgs e) {
            // Clicks need a document, because the click path clamps to its width.
            if (Document == null) return;

            Point p = Mouse.GetPosition(ChartControl);

            if (e.ChangedButton == MouseButton.Left) {
                // A release 5 px or more from the press is a drag, not a click.
                if (Point.Subtract(p, mouseDownPosition).Length >= 5) return;
                
                double valueX;
                bool successX = xAxis.CoordToValue((int)p.X, out valueX, true, true);

                if (successX) { 

                    // A click clears the selection to zero size and marks the document's selection
                    // invalid.
                    AllowSelection = false;
                    annotationSelection.AxisValuesBoundaries.XMin = 0;
                    annotationSelection.AxisValuesBoundaries.YMin = 0;
                    annotationSelection.AxisValuesBoundaries.XMax = 0;
                    annotationSelection.AxisValuesBoundaries.YMax = 0;
                    annotationSelection.ResetLocation(); // Reset relative location and size
                    
                    DocumentControl.selectedRectangle.IsValid = false;
                    doSelection = false;

                    // The axis value maps to a one-based column, then shifts to zero-based and is
                    // clamped. A value that maps to column number 1 moves the cursor to column 0.
                    int pixelX = (int)(xAxisLinearInterpolation.GetValue(valueX, false) - 1);
                    DocumentControl.cursorPosition.X = (double)Library.Math.Functions.limit(pixelX, 0, Document.xDim - 1);
                    // Tracking restarts from the clicked column.
                    mTrackPeakPosition = (int)DocumentControl.cursorPosition.X;

                    UpdateCursor();
                }
            } else if (e.ChangedButton == MouseButton.Right) {
            }
        }

        /// <summary>
        /// Mouse wheel event handler.
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Contains the event data</param>
        private void ChartControl_MouseWheel(object sender, MouseWheelEventArgs e) {
            // Marks the view as zoomed, so later updates keep the range the wheel set.
            IsZoomed = true;
        }

        /// <summary>
        /// Keeps the document's selection in sync after a drag.
        /// </summary>
        private void annotationSelection_MovedByMouse(object sender, MouseEventArgs e) {
            UpdateSelectionFromAnnotation();
        }

        /// <summary>
        /// Keeps the document's selection in sync after a resize.
        /// </summary>
        private void annotationSelection_ResizedByMouse(object sender, AnnotationResizedByUserXYEventArgs e) {
            UpdateSelectionFromAnnotation();
        }


        /// <summary>
        /// Return zooms to the visible selection's screen rectangle, marks the view zoomed and
        /// hides the selection. Left Ctrl+C copies the value at the cursor in exponential format
        /// with six decimals, so 1234.5 becomes "1.234500e+003".
        /// </summary>
        public override void HandleKeyDown(KeyEventArgs e) {
            switch (e.Key) {
                case Key.Return:
                    if (annotationSelection.Visible) {
                        int x1 = (int)xAxis.ValueToCoord(annotationSelection.AxisValuesBoundaries.XMin, true);
                        int x2 = (int)xAxis.ValueToCoord(annotationSelection.AxisValuesBoundaries.XMax, true);
                        int y1 = (int)yAxis.ValueToCoord(annotationSelection.AxisValuesBoundaries.YMin, true);
                        int y2 = (int)yAxis.ValueToCoord(annotationSelection.AxisValuesBoundaries.YMax, true);

                        ChartControl.BeginUpdate();
                        ChartControl.ViewXY.Zoom(x1, y1, x2, y2);
                        IsZoomed = true;
                        AllowSelection = false;

                        ChartControl.EndUpdate();
                        e.Handled = true;
                    }
                    break;
                case Key.C:
                    if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl)) {
                        if (DocumentControl != null) {
                            var v = GetDataValue((int)DocumentControl.CursorPosition.X, (int)DocumentControl.CursorPosition.Y, (int)DocumentControl.CursorPosition.Z);
                            Clipboard.SetText(v.ToString("e6"));
                        }
                    }
                    break;
            }

            // The base handling runs after the view's own keys.
            base.HandleKeyDown(e);
        }

        public override void HandleKeyUp(KeyEventArgs e) {
            // Key releases go straight to the base handler.
            base.HandleKeyUp(e);
        }
    }
}
