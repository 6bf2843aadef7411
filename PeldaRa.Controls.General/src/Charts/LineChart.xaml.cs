/*
 * Plots point series as polylines and cursors as vertical lines on the Graph canvas, with
 * tick-labelled axes to the left and below. Callers fill Series and Cursors, then call Update,
 * which Loaded and SizeChanged also run. Update merges all series ranges, sizes both axes from
 * measured label text, forces layout, then draws axes, series and cursors. xRange, yRange, xDiff
 * and yDiff are written by Update and read by DataPointToViewPoint and every tick routine, so
 * those give meaningful positions only after Update.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PeldaRa.Controls.General.Charts {
  public partial class LineChart : UserControl {
    public (double, double) xRange = (0, 1);
    public (double, double) yRange = (0, 1);
    /// <summary>
    /// This is the span of xRange or yRange. While either span is zero, DataPointToViewPoint maps
    /// every point to (0, 0).
    /// </summary>
    private double xDiff = 0;
    private double yDiff = 0;

    public bool ShowHorizontalAxis { get; set; } = true;
    public bool ShowVerticalAxis { get; set; } = true;

    public List<LineChartCursor> Cursors = new List<LineChartCursor>();
    public List<LineChartSerie> Series = new List<LineChartSerie>();


    public LineChart() {
      InitializeComponent();

      LineColor = Colors.Gray;
      Loaded += LineChart_Loaded;
      SizeChanged += LineChart_SizeChanged;
    }


    public Color LineColor { get; set; }

    private void LineChart_Loaded(object sender, RoutedEventArgs e) {
      Update();
    }

    private void LineChart_SizeChanged(object sender, SizeChangedEventArgs e) {
      Update();
    }


    /// <summary>
    /// Clear only empties the lists, and the canvas keeps its old drawing until Update runs.
    /// </summary>
    public void Clear() {
      Cursors.Clear();
      Series.Clear();
    }


    public void AddCursor(Color color, double position) {
      Cursors.Add(new LineChartCursor { LineColor = color, Position = position });
    }

    public void AddData(Point[] points, Color color) {
      LineChartSerie serie = new LineChartSerie { Data = points, LineColor = color };
      Series.Add(serie);
    }

    public void Update() {
      // With no series the graph is emptied, but the axes keep their previous ticks and the ranges
      // keep their old values.
      Graph.Children.Clear();

      if (Series.Count == 0)
        return;

      // The range is seeded inverted so the first series replaces both ends. GetMinMaxX and
      // GetMinMaxY return (0, 0) for a series without data, so such a series pulls the range to
      // zero: x data 5..10 plus an empty series gives x 0..10.
      xRange = (double.MaxValue, double.MinValue);
      yRange = (double.MaxValue, double.MinValue);

      foreach (var serie in Series) {
        (double minX, double maxX)? minMaxX = serie.GetMinMaxX();
        (double minY, double maxY)? minMaxY = serie.GetMinMaxY();
        if (minMaxX.HasValue && minMaxY.HasValue) {
          xRange = (Math.Min(xRange.Item1, minMaxX.Value.minX), Math.Max(xRange.Item2, minMaxX.Value.maxX));
          yRange = (Math.Min(yRange.Item1, minMaxY.Value.minY), Math.Max(yRange.Item2, minMaxY.Value.maxY));
        }
      }
      xDiff = xRange.Item2 - xRange.Item1;
      yDiff = yRange.Item2 - yRange.Item1;

      if (ShowHorizontalAxis)
        HorizontalAxis.Height = CalcHorizontalAxisHeight();
      else
        HorizontalAxis.Height = 0;

      HorizontalAxis.Visibility = ShowHorizontalAxis ? Visibility.Visible : Visibility.Collapsed;

      if (ShowVerticalAxis)
        VerticalAxis.Width = CalcVerticalAxisWidth();
      else
        VerticalAxis.Width = 0;
      VerticalAxis.Visibility = ShowVerticalAxis ? Visibility.Visible : Visibility.Collapsed;


      // Forcing measure and arrange makes Graph's ActualWidth and ActualHeight reflect the new
      // axis sizes before any point is converted. The axis sizes themselves were computed from
      // Graph's size before this pass.
      this.UpdateLayout();

      UpdateVerticalAxis();
      UpdateHorizontalAxis();

      // Plot the lines
      var height = Graph.ActualHeight;
      var width = Graph.ActualWidth;
      foreach (var serie in Series) {
        if (serie.Data == null || serie.Data.Length == 0)
          continue;

        Path path = new Path { Stroke = new SolidColorBrush(serie.LineColor) };

        PathGeometry pathGeometry = new PathGeometry();
        // The first point starts the figure even if its Y is NaN. Later points with NaN Y are
        // dropped, so the line runs straight from the previous kept point to the next one.
        PathFigure pathFigure = new PathFigure {
          StartPoint = DataPointToViewPoint(serie.Data[0])
        };
        for (int i = 1; i < serie.Data.Length; i++) {
          if (!double.IsNaN(serie.Data[i].Y))
            pathFigure.Segments.Add(new LineSegment(DataPointToViewPoint(serie.Data[i]), true));
        }
        pathGeometry.Figures.Add(pathFigure);

        path.Data = pathGeometry;

        Graph.Children.Add(path);
        path.Width = width;
        path.Height = height;
      }

      // Plot the cursors
      foreach (var cursor in Cursors) {
        Line line = new Line();
        line.Stroke = new SolidColorBrush(cursor.LineColor);
        line.StrokeThickness = 2;
        // The cursor spans the whole y range at its x data position, using the same mapping as the
        // series.
        var p1 = DataPointToViewPoint(new Point(cursor.Position, yRange.Item1));
        var p2 = DataPointToViewPoint(new Point(cursor.Position, yRange.Item2));
        line.X1 = p1.X;
        line.X2 = p2.X;
        line.Y1 = p1.Y;
        line.Y2 = p2.Y;
        Graph.Children.Add(line);
      }
    }

    /// <summary>
    /// A linear map from data to canvas pixels that flips y, since canvas y grows downward. With
    /// xRange (0, 10), width 200, yRange (0, 4) and height 100, the point (5, 1) becomes (100, 75).
    /// </summary>
    private Point DataPointToViewPoint(Point point) {
      if (xDiff == 0 || yDiff == 0)
        return new Point();

      double width = Graph.ActualWidth;
      double height = Graph.ActualHeight;
      var x = (point.X - xRange.Item1) / xDiff * width;
      var y = (point.Y - yRange.Item1) / yDiff * height;
      return new Point(x, height - y);
    }


    private void UpdateVerticalAxis() {
      try {
        double height = Graph.ActualHeight;
        VerticalAxis.Children.Clear();

        VerticalAxis.Children.Add(new Line {
          X1 = VerticalAxis.ActualWidth,
          Y1 = 0,
          X2 = VerticalAxis.ActualWidth,
          Y2 = VerticalAxis.ActualHeight,
          Stroke = new SolidColorBrush(LineColor),
          SnapsToDevicePixels = true,
        });

        var stepSize = CalcVerticalStepSize();
        // The first tick is the next multiple of stepSize above the minimum, found by truncation.
        // A minimum of 0.3 with step 0.5 gives (int)1.6 = 1, so the first tick is 0.5, and a
        // minimum of exactly 0 gets no tick at 0.
        var startPos = ((int)(yRange.Item1 / stepSize + 1)) * stepSize;
        // Ticks stop within a quarter step of the maximum: with maximum 2.1 and step 0.5 the bound
        // is 1.975, so the last tick is 1.5. The stepSize > 0 test keeps a zero step from looping
        // forever.
        while (stepSize > 0 && startPos < yRange.Item2 - stepSize / 4) {
          var pos = DataPointToViewPoint(new Point(0, startPos));
          VerticalAxis.Children.Add(new Line {
            X1 = VerticalAxis.ActualWidth - 10,
            Y1 = pos.Y,
            X2 = VerticalAxis.ActualWidth,
            Y2 = pos.Y,
            Stroke = new SolidColorBrush(LineColor),
            SnapsToDevicePixels = true
          });

          TextBlock label = new TextBlock {
            Text = startPos.ToString(GetFormatStringFromValue(startPos)),
            Foreground = new SolidColorBrush(LineColor)
          };
          label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
          VerticalAxis.Children.Add(label);
          // The label is right-aligned 15 pixels left of the axis edge, clear of the 10-pixel
          // tick, and centred on it vertically.
          Canvas.SetLeft(label, VerticalAxis.ActualWidth - label.DesiredSize.Width - 15);
          Canvas.SetTop(label, pos.Y - label.DesiredSize.Height / 2);

          startPos += stepSize;
        }
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Walks the same ticks UpdateVerticalAxis will draw, measures each label, and returns the
    /// widest plus 20 pixels, never under 10.
    /// </summary>
    private double CalcVerticalAxisWidth() {
      try {
        var stepSize = CalcVerticalStepSize();
        if (stepSize <= 0)
          return 10;

        var startPos = ((int)(yRange.Item1 / stepSize + 1)) * stepSize;
        double width = 10;
        while (stepSize > 0 && startPos < yRange.Item2 - stepSize / 4) {

          TextBlock label = new TextBlock {
            Text = startPos.ToString(GetFormatStringFromValue(startPos)),
            Foreground = new SolidColorBrush(LineColor)
          };
          label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

          width = Math.Max(width, label.DesiredSize.Width + 20);
          startPos += stepSize;
        }

        return width;
      }
      catch (Exception) { return 10; }
    }

    /// <summary>
    /// Fits as many ticks as label heights with 40 percent spacing fit in the Graph height, at most
    /// 10, then rounds the span per tick. Height 300 and label height 20 give 10 ticks, and yDiff
    /// 37 then gives 3.7, rounded to 2.5. A Graph with no height gives a count of zero and a
    /// division by zero.
    /// </summary>
    private double CalcVerticalStepSize() {
      double height = Graph.ActualHeight;

      Label label = new Label { Content = "label" };
      label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

      int count = (int)(height / (label.DesiredSize.Height * 1.4));
      count = Math.Min(count, 10);
      double stepSize = yDiff / count;
      stepSize = RoundValue(stepSize);
      return stepSize;
    }


    private void UpdateHorizontalAxis() {
      try {
        HorizontalAxis.Children.Clear();

        HorizontalAxis.Children.Add(new Line {
          X1 = 0,
          Y1 = 0,
          X2 = HorizontalAxis.ActualWidth,
          Y2 = 0,
          Stroke = new SolidColorBrush(LineColor),
          SnapsToDevicePixels = true
        });

        // A zero step leaves only the baseline drawn.
        var stepSize = CalcHorizontalStepSize();
        if (stepSize == 0)
          return;

        var startPos = ((int)(xRange.Item1 / stepSize + 1)) * stepSize;
        while (stepSize > 0 && startPos < xRange.Item2 - stepSize / 4) {
          var pos = DataPointToViewPoint(new Point(startPos, 0));
          HorizontalAxis.Children.Add(new Line {
            X1 = pos.X,
            Y1 = 0,
            X2 = pos.X,
            Y2 = 10,
            Stroke = new SolidColorBrush(LineColor),
            SnapsToDevicePixels = true
          });

          TextBlock label = new TextBlock { Text = startPos.ToString("#0"), Foreground = Foreground = new SolidColorBrush(LineColor) };
          label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
          HorizontalAxis.Children.Add(label);
          Canvas.SetLeft(label, pos.X - label.DesiredSize.Width / 2);
          Canvas.SetTop(label, 5);

          startPos += stepSize;
        }
      }
      catch (Exception) { }
    }

    private double CalcHorizontalAxisHeight() {
      try {
        double height = 20;
        // The sample digits only set the text height, and the axis is at least 20 pixels tall.
        TextBlock label = new TextBlock { Text = "01234", Foreground = Foreground = new SolidColorBrush(LineColor) };
        label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        height = Math.Max(height, label.DesiredSize.Height + 2);

        return height;
      }
      catch (Exception) { return 20; }
    }

    /// <summary>
    /// The tick count is how many copies of the largest x value's label fit across the Graph width.
    /// Width 400 and label width 40 give 10 ticks, so xDiff 1000 gives 100, which RoundValue turns
    /// into 250.
    /// </summary>
    private double CalcHorizontalStepSize() {
      double width = Graph.ActualWidth;

      Label label = new Label { Content = xRange.Item2.ToString("#0.00") };
      label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

      int count = (int)(width / label.DesiredSize.Width);
      double stepSize = xDiff / count;
      stepSize = RoundValue(stepSize);
      return stepSize;
    }

    /// <summary>
    /// Picks the decimal count by magnitude. Zero, negative values and anything at or below 0.0001
    /// all get the no-decimal format.
    /// </summary>
    private string GetFormatStringFromValue(double value) {
      if (value >= 10)
        return "#0";
      else if (value >= 1)
        return "#0.0";
      else if (value >= 0.1)
        return "#0.00";
      else if (value > 0.01)
        return "#0.000";
      else if (value > 0.0001)
        return "#0.0000";
      else
        return "#0";
    }

    /// <summary>
    /// Truncates the value to a whole multiple of a magnitude-dependent step, never below one step.
    /// At 100000 and above the step stays 1. For example, 3.7 gives 2.5, 7 gives 5 and 0.34 gives
    /// 0.3.
    /// </summary>
    private double RoundValue(double value) {
      double step = 1;
      if (value < 0.01)
        step = 0.001;
      else if (value < 0.1)
        step = 0.001;
      else if (value < 0)
        step = 0.01;
      else if (value < 1)
        step = 0.1;
      else if (value < 5)
        step = 2.5;
      else if (value < 10)
        step = 5;
      else if (value < 50)
        step = 25;
      else if (value < 100)
        step = 50;
      else if (value < 500)
        step = 250;
      else if (value < 1000)
        step = 500;
      else if (value < 5000)
        step = 2500;
      else if (value < 10000)
        step = 5000;
      else if (value < 100000)
        step = 50000;

      var x = (int)(value / step);
      // A value smaller than its step is raised to one whole step, so 100 becomes 250.
      if (x == 0)
        x++;
      value = x * step;
      return value;
    }
  }
}
