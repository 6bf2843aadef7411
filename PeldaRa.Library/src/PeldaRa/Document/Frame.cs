using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Xml;

namespace PeldaRa.Document
{
    /// <summary>
    /// One frame of a document: xDim * yDim values stored row by row (index = y * xDim + x),
    /// with the time stamp and the optional value (number, position, temperature, ...) the frame
    /// was taken at. Colour frames hold one packed 0xRRGGBB value per pixel.
    /// </summary>
    [Serializable]
    public class Frame
    {
        #region Members
        public int xDim = 0;
        public int yDim = 0;
        public double[] Data = new double[0];
        /// <summary>DateTime.ToBinary of the acquisition time.</summary>
        public long TimeStamp = DateTime.Now.ToBinary();
        public FrameType Type = FrameType.Default;
        public int? ValueNumber = null;
        /// <summary>The stage position (x, y, z) of the frame, or null.</summary>
        public Point3D? ValuePosition
        {
            get { return position == null ? (Point3D?)null : new Point3D(position[0], position[1], position[2]); }
            set { position = value.HasValue ? new[] { value.Value.X, value.Value.Y, value.Value.Z } : null; }
        }
        // kept apart from the WPF type, so that the frame's other members work without WPF
        private double[] position = null;
        public double? ValueTemperature = null;
        public double? ValueWavelength = null;
        public double? ValueAngle = null;
        public double? ValueCustom = null;
        public string UnitCustom = "";
        public List<Peak> Peaks = new List<Peak>();
        #endregion

        #region Construction
        public Frame() { }

        public Frame(int xDim, int yDim = 1)
        {
            this.xDim = xDim;
            this.yDim = yDim;
            Data = new double[System.Math.Max(0, xDim * yDim)];
        }

        /// <summary>A one-line frame holding the given values (not copied).</summary>
        public Frame(double[] data)
        {
            xDim = data.Length;
            yDim = 1;
            Data = data;
        }

        /// <summary>A deep copy: data, values and peaks.</summary>
        public Frame Clone()
        {
            Frame frame = CloneAsNull();
            frame.Data = (double[])Data.Clone();
            frame.Peaks = Peaks.Select(p => p.Clone()).ToList();
            return frame;
        }

        /// <summary>A copy of the frame's size and values with all data zero and no peaks.</summary>
        public Frame CloneAsNull()
        {
            Frame frame = (Frame)MemberwiseClone();
            frame.Data = new double[Data.Length];
            frame.Peaks = new List<Peak>();
            return frame;
        }

        public void Clear()
        {
            Array.Clear(Data, 0, Data.Length);
        }
        #endregion

        #region Single values
        public double GetValueAt(int xPos, int yPos = 0)
        {
            return Data[yPos * xDim + xPos];
        }

        /// <summary>The value, or defaultValue when the position lies outside the frame.</summary>
        public double GetValueAt(int xPos, int yPos, double defaultValue)
        {
            if (xPos < 0 || yPos < 0 || xPos >= xDim || yPos >= yDim) return defaultValue;
            return Data[yPos * xDim + xPos];
        }

        public void SetValueAt(int xPos, int yPos, double value) { Data[yPos * xDim + xPos] = value; }
        public void AddValueAt(int xPos, int yPos, double value) { Data[yPos * xDim + xPos] += value; }
        public void SubtractValueAt(int xPos, int yPos, double value) { Data[yPos * xDim + xPos] -= value; }
        public void MultiplyValueAt(int xPos, int yPos, double value) { Data[yPos * xDim + xPos] *= value; }
        public void DivideValueAt(int xPos, int yPos, double value) { Data[yPos * xDim + xPos] /= value; }

        /// <summary>
        /// The value at xPos; with integral > 0 the sum of the 2 * integral + 1 values around it
        /// (inside the frame), or their mean when mean is set.
        /// </summary>
        public double GetValueWithIntegral(int xPos, int yPos, int integral, bool mean = false)
        {
            double sum = 0;
            int count = 0;
            for (int x = xPos - System.Math.Max(0, integral); x <= xPos + System.Math.Max(0, integral); x++)
            {
                if (x < 0 || x >= xDim) continue;
                sum += GetValueAt(x, yPos);
                count++;
            }
            if (count == 0) return double.NaN;
            return mean ? sum / count : sum;
        }

        /// <summary>A copy of the line yPos, from..to inclusive (default: the whole line).</summary>
        public double[] GetLine(int yPos, int? from = null, int? to = null)
        {
            int start = System.Math.Max(0, from ?? 0);
            int end = System.Math.Min(xDim - 1, to ?? xDim - 1);
            double[] line = new double[System.Math.Max(0, end - start + 1)];
            Array.Copy(Data, yPos * xDim + start, line, 0, line.Length);
            return line;
        }

        /// <summary>The values inside the rectangle (pixel coordinates, clipped to the frame).</summary>
        private IEnumerable<double> Values(Rect rect)
        {
            for (int y = System.Math.Max(0, (int)rect.Top); y <= System.Math.Min(yDim - 1, (int)rect.Bottom); y++)
                for (int x = System.Math.Max(0, (int)rect.Left); x <= System.Math.Min(xDim - 1, (int)rect.Right); x++)
                    yield return GetValueAt(x, y);
        }
        #endregion

        #region Statistics
        public double MaxValue { get { return Data.Length == 0 ? 0 : Data.Max(); } }
        public double MinValue { get { return Data.Length == 0 ? 0 : Data.Min(); } }
        public double Average { get { return Data.Length == 0 ? 0 : Data.Average(); } }
        public MinMax MinMax { get { return new MinMax(MinValue, MaxValue); } }

        private static MinMax GetMinMax(IEnumerable<double> values)
        {
            double[] v = values.ToArray();
            return v.Length == 0 ? new MinMax(0, 0) : new MinMax(v.Min(), v.Max());
        }

        private static double StandardDeviation(IEnumerable<double> values)
        {
            double[] v = values.ToArray();
            if (v.Length == 0) return 0;
            double mean = v.Average();
            return System.Math.Sqrt(v.Sum(x => (x - mean) * (x - mean)) / v.Length);
        }

        public MinMax GetMinMax(int yPos) { return GetMinMax(GetLine(yPos)); }
        public MinMax GetMinMax(int yPos, int from, int to) { return GetMinMax(GetLine(yPos, from, to)); }
        public MinMax GetMinMax(Rect rect) { return GetMinMax(Values(rect)); }
        public double GetAverage(int yPos) { double[] line = GetLine(yPos); return line.Length == 0 ? 0 : line.Average(); }
        public double GetAverage(Rect rect) { double[] v = Values(rect).ToArray(); return v.Length == 0 ? 0 : v.Average(); }
        public double GetStandardDeviation(int yPos) { return StandardDeviation(GetLine(yPos)); }
        public double GetStandardDeviation(Rect rect) { return StandardDeviation(Values(rect)); }

        /// <summary>Mean squared gradient of the grey values: grows the sharper an image is.</summary>
        public double GetSharpness(ColorMode mode)
        {
            double[] gray = GetDataAsGrayscale(mode);
            double sum = 0;
            int count = 0;
            for (int y = 0; y < yDim - 1; y++)
                for (int x = 0; x < xDim - 1; x++)
                {
                    double dx = gray[y * xDim + x + 1] - gray[y * xDim + x];
                    double dy = gray[(y + 1) * xDim + x] - gray[y * xDim + x];
                    sum += dx * dx + dy * dy;
                    count++;
                }
            return count == 0 ? 0 : sum / count;
        }
        #endregion

        #region Arithmetic
        public void AddValue(double value) { for (int i = 0; i < Data.Length; i++) Data[i] += value; }
        public void SubtractValue(double value) { for (int i = 0; i < Data.Length; i++) Data[i] -= value; }
        public void MultiplyValue(double value) { for (int i = 0; i < Data.Length; i++) Data[i] *= value; }
        public void DivideValue(double value) { for (int i = 0; i < Data.Length; i++) Data[i] /= value; }

        public void AddFrame(Frame frame) { for (int i = 0; i < Data.Length; i++) Data[i] += frame.Data[i]; }
        public void SubtractFrame(Frame frame) { for (int i = 0; i < Data.Length; i++) Data[i] -= frame.Data[i]; }
        public void MultiplyFrame(Frame frame) { for (int i = 0; i < Data.Length; i++) Data[i] *= frame.Data[i]; }
        /// <summary>Value by value into a new frame; a zero divisor gives infinity or NaN.</summary>
        public static Frame operator /(Frame a, Frame b) { Frame f = a.Clone(); for (int i = 0; i < f.Data.Length; i++) f.Data[i] /= b.Data[i]; return f; }
        public static Frame operator *(Frame a, Frame b) { Frame f = a.Clone(); f.MultiplyFrame(b); return f; }
        public static Frame operator +(Frame a, Frame b) { Frame f = a.Clone(); f.AddFrame(b); return f; }
        public static Frame operator -(Frame a, Frame b) { Frame f = a.Clone(); f.SubtractFrame(b); return f; }

        /// <summary>Divides value by value; where the divisor is zero the result is valueOnZero.</summary>
        public void DivideFrame(Frame frame, double valueOnZero = 0.0)
        {
            for (int i = 0; i < Data.Length; i++)
                Data[i] = frame.Data[i] == 0 ? valueOnZero : Data[i] / frame.Data[i];
        }

        /// <summary>Divides all values by the maximum, so the maximum becomes 1.</summary>
        public void Normalize()
        {
            Normalize(MaxValue);
        }

        /// <summary>Divides all values by the given maximum (nothing happens for 0).</summary>
        public void Normalize(double maxValue)
        {
            if (maxValue != 0) DivideValue(maxValue);
        }

        /// <summary>Scales the values linearly so that the minimum becomes min and the maximum max.</summary>
        public void Normalize(double min, double max)
        {
            double lo = MinValue, range = MaxValue - lo;
            for (int i = 0; i < Data.Length; i++)
                Data[i] = range == 0 ? min : min + (Data[i] - lo) * (max - min) / range;
        }
        #endregion

        #region Geometry
        /// <summary>Sums xBin * yBin blocks into one pixel; the frame shrinks accordingly.</summary>
        public void Binning(int xBin, int yBin)
        {
            if (xBin < 1) xBin = 1;
            if (yBin < 1) yBin = 1;
            if (xBin == 1 && yBin == 1) return;
            int newX = xDim / xBin, newY = yDim / yBin;
            double[] data = new double[newX * newY];
            for (int y = 0; y < newY * yBin; y++)
                for (int x = 0; x < newX * xBin; x++)
                    data[(y / yBin) * newX + x / xBin] += GetValueAt(x, y);
            xDim = newX;
            yDim = newY;
            Data = data;
        }

        public void FlipVertical()
        {
            double[] data = new double[Data.Length];
            for (int y = 0; y < yDim; y++) Array.Copy(Data, y * xDim, data, (yDim - 1 - y) * xDim, xDim);
            Data = data;
        }

        public void FlipHorizontal()
        {
            for (int y = 0; y < yDim; y++) Array.Reverse(Data, y * xDim, xDim);
        }

        /// <summary>Turns the frame by 90 degrees clockwise; xDim and yDim change places.</summary>
        public void RotateRight()
        {
            double[] data = new double[Data.Length];
            for (int y = 0; y < yDim; y++)
                for (int x = 0; x < xDim; x++)
                    data[x * yDim + (yDim - 1 - y)] = GetValueAt(x, y);
            int h = xDim; xDim = yDim; yDim = h;
            Data = data;
        }

        /// <summary>
        /// Resamples every line linearly onto an evenly spaced axis from the first to the last
        /// x value with the given step. With check set, an axis that is already even stays as it is
        /// and false is returned.
        /// </summary>
        public bool Linearize(double[] xArray, double step, bool checkLinearizationBefore = true)
        {
            if (xArray == null || xArray.Length < 2 || step == 0) return false;
            return Linearize(xArray, (int)System.Math.Floor((xArray.Last() - xArray[0]) / step) + 1, checkLinearizationBefore, step);
        }

        /// <summary>As above, onto counts evenly spaced points from the first to the last x value.</summary>
        public bool Linearize(double[] xArray, int counts, bool checkLinearizationBefore = true)
        {
            if (xArray == null || xArray.Length < 2 || counts < 2) return false;
            return Linearize(xArray, counts, checkLinearizationBefore, (xArray.Last() - xArray[0]) / (counts - 1));
        }

        private bool Linearize(double[] xArray, int counts, bool check, double step)
        {
            if (check)
            {
                double d = xArray[1] - xArray[0];
                bool even = true;
                for (int i = 1; i < xArray.Length - 1 && even; i++) even = System.Math.Abs(xArray[i + 1] - xArray[i] - d) < 1E-7;
                if (even && counts == xArray.Length) return false;
            }
            PeldaRa.Library.Math.Interpolation.Linear linear = new PeldaRa.Library.Math.Interpolation.Linear();
            double[] data = new double[counts * yDim];
            for (int y = 0; y < yDim; y++)
            {
                linear.Initialize(xArray, GetLine(y));
                for (int i = 0; i < counts; i++) data[y * counts + i] = linear.GetValue(xArray[0] + i * step, true);
            }
            xDim = counts;
            Data = data;
            return true;
        }
        #endregion

        #region Filters
        /// <summary>
        /// Moving average of 2 * windowsize2D + 1 values, repeated 'iteration' times, on the line
        /// 'transform' or (null) on all lines; filter also averages along y.
        /// </summary>
        public void Smoothing(int? transform, int windowsize2D, int iteration, bool filter = false)
        {
            if (windowsize2D < 1) return;
            for (int it = 0; it < iteration; it++)
            {
                for (int y = 0; y < yDim; y++)
                    if (transform == null || transform == y) SmoothLine(y * xDim, 1, xDim, windowsize2D);
                if (filter && transform == null)
                    for (int x = 0; x < xDim; x++) SmoothLine(x, xDim, yDim, windowsize2D);
            }
        }

        private void SmoothLine(int start, int stride, int length, int radius)
        {
            double[] line = new double[length];
            for (int i = 0; i < length; i++) line[i] = Data[start + i * stride];
            for (int i = 0; i < length; i++)
            {
                int a = System.Math.Max(0, i - radius), b = System.Math.Min(length - 1, i + radius);
                double sum = 0;
                for (int j = a; j <= b; j++) sum += line[j];
                Data[start + i * stride] = sum / (b - a + 1);
            }
        }

        /// <summary>
        /// Subtracts a background estimated per line as the moving minimum over 2 * radius + 1
        /// values, optionally smoothed. calcBackgroundOnly keeps the background instead of the
        /// corrected data; with onlyFirstLine only line 0 is treated.
        /// </summary>
        public void SubtractBackground(int radius, bool calcBackgroundOnly, bool useSmoothing, int smoothingRadius = 5, int smoothingIterations = 10, bool onlyFirstLine = false)
        {
            Frame background = new Frame(xDim, yDim);
            for (int y = 0; y < (onlyFirstLine ? System.Math.Min(1, yDim) : yDim); y++)
                for (int x = 0; x < xDim; x++)
                {
                    double min = double.MaxValue;
                    for (int j = System.Math.Max(0, x - radius); j <= System.Math.Min(xDim - 1, x + radius); j++) min = System.Math.Min(min, GetValueAt(j, y));
                    background.SetValueAt(x, y, min);
                }
            if (useSmoothing) background.Smoothing(null, smoothingRadius, smoothingIterations);
            if (calcBackgroundOnly) Data = background.Data;
            else SubtractFrame(background);
        }

        /// <summary>
        /// Replaces values that exceed the reference by more than the threshold (default: five
        /// standard deviations of the difference) by the reference value.
        /// </summary>
        public void RemoveCosmicRays(Frame reference, double? threshold = null)
        {
            if (reference == null || reference.Data.Length != Data.Length) return;
            double[] diff = Data.Select((v, i) => v - reference.Data[i]).ToArray();
            double limit = threshold ?? 5 * StandardDeviation(diff);
            for (int i = 0; i < Data.Length; i++)
                if (diff[i] > limit) Data[i] = reference.Data[i];
        }
        #endregion

        #region Peaks
        /// <summary>Pixel (X) and value (Y) of the maximum of the line, or null for an empty line.</summary>
        public Point? SearchMaxPeakPosition(int yPos = 0)
        {
            return SearchMaxPeakPosition(0, xDim - 1, yPos);
        }

        /// <summary>The maximum between the pixels from and to (inclusive, clipped to the line).</summary>
        public Point? SearchMaxPeakPosition(int from, int to, int yPos = 0)
        {
            from = System.Math.Max(0, from);
            to = System.Math.Min(xDim - 1, to);
            if (from > to || yPos < 0 || yPos >= yDim) return null;
            int best = from;
            for (int x = from + 1; x <= to; x++)
                if (GetValueAt(x, yPos) > GetValueAt(best, yPos)) best = x;
            return new Point(best, GetValueAt(best, yPos));
        }

        /// <summary>The maximum within +-range/2 of xPos, values taken with the integral (see GetValueWithIntegral).</summary>
        public Point? SearchPeak(int xPos, int yPos, int range, int integral = 0)
        {
            int from = System.Math.Max(0, xPos - range / 2), to = System.Math.Min(xDim - 1, xPos + range / 2);
            if (from > to || yPos < 0 || yPos >= yDim) return null;
            int best = from;
            for (int x = from + 1; x <= to; x++)
                if (GetValueWithIntegral(x, yPos, integral) > GetValueWithIntegral(best, yPos, integral)) best = x;
            return new Point(best, GetValueWithIntegral(best, yPos, integral));
        }

        /// <summary>The pixel of SearchPeak, or -1 when there is none.</summary>
        public int SearchPeakPosition(int xPos, int yPos, int range, int integral = 0)
        {
            Point? p = SearchPeak(xPos, yPos, range, integral);
            return p.HasValue ? (int)p.Value.X : -1;
        }

        /// <summary>The highest value within +-range of xPos (NaN outside the frame).</summary>
        public double SearchMaximum(int xPos, int range, int yPos)
        {
            Point? p = SearchMaxPeakPosition(xPos - range, xPos + range, yPos);
            return p.HasValue ? p.Value.Y : double.NaN;
        }

        /// <summary>The points of the peak at peakPosition down to its borders (see Tools.Math.GetPoints).</summary>
        public List<Point> SearchPeakBorderPoints(int peakPosition, int yPos, int maxFails)
        {
            return PeldaRa.Document.Tools.Math.GetPoints(this, peakPosition, yPos, maxFails);
        }

        /// <summary>Every local maximum of the line (higher than both neighbours; plateaus count once).</summary>
        public List<Point> SearchAllPeaks(int yPos)
        {
            double[] line = GetLine(yPos);
            return LocalMaxima(line).Select(x => new Point(x, line[x])).ToList();
        }

        private static List<int> LocalMaxima(double[] line)
        {
            List<int> maxima = new List<int>();
            for (int x = 1; x < line.Length - 1; x++)
            {
                if (line[x] <= line[x - 1]) continue;
                int end = x;
                while (end < line.Length - 1 && line[end + 1] == line[x]) end++;
                if (end < line.Length - 1 && line[end + 1] < line[x]) maxima.Add(x);
                x = end;
            }
            return maxima;
        }

        /// <summary>
        /// The local maxima of the line (optionally smoothed first) that rise above the line's
        /// median by more than threshold times its noise; noise is the standard deviation of the
        /// differences of neighbouring values divided by sqrt(2).
        /// </summary>
        public List<Peak> SearchPeaks(int yPos, double threshold, bool useSmoothing, int smoothingRadius, int smoothingIterations)
        {
            Frame work = new Frame(GetLine(yPos));
            if (useSmoothing) work.Smoothing(0, smoothingRadius, smoothingIterations);
            double[] line = work.Data;
            double[] sorted = line.OrderBy(v => v).ToArray();
            double median = sorted.Length == 0 ? 0 : sorted[sorted.Length / 2];
            double noise = StandardDeviation(GetLine(yPos).Zip(GetLine(yPos).Skip(1), (a, b) => b - a)) / System.Math.Sqrt(2);
            List<Peak> peaks = new List<Peak>();
            foreach (int x in LocalMaxima(line))
                if (line[x] - median > threshold * noise)
                    peaks.Add(new Peak { PixelPosition = x, Position = x, Value = GetValueAt(x, yPos) });
            return peaks;
        }

        /// <summary>
        /// SearchPeaks with threshold 3, light smoothing, keeping the maxPeaks highest peaks
        /// (all when maxPeaks is negative) in pixel order.
        /// </summary>
        public List<Peak> SearchPeaksAutomatic(int yPos, int maxPeaks)
        {
            List<Peak> peaks = SearchPeaks(yPos, 3, true, 2, 2);
            if (maxPeaks >= 0) peaks = peaks.OrderByDescending(p => p.Value).Take(maxPeaks).ToList();
            return peaks.OrderBy(p => p.PixelPosition).ToList();
        }

        /// <summary>
        /// Balance point (centroid) of the peak around xPos: the value-weighted mean pixel over the
        /// peak's points down to its borders, measured above the lower border.
        /// </summary>
        public double GetStressPoint(int xPos, int yPos)
        {
            List<Point> points = SearchPeakBorderPoints(xPos, yPos, 0);
            if (points == null || points.Count == 0) return xPos;
            double floor = points.Min(p => p.Y);
            double weight = points.Sum(p => p.Y - floor);
            return weight == 0 ? xPos : points.Sum(p => p.X * (p.Y - floor)) / weight;
        }

        /// <summary>
        /// Sub-pixel position of the maximum next to xPos: vertex of the parabola through the
        /// maximum and its two neighbours.
        /// </summary>
        public double GetPeakShiftPixelPosition(int xPos, int yPos)
        {
            Point? p = SearchMaxPeakPosition(xPos - 1, xPos + 1, yPos);
            if (!p.HasValue) return xPos;
            int x = (int)p.Value.X;
            if (x <= 0 || x >= xDim - 1) return x;
            double l = GetValueAt(x - 1, yPos), c = GetValueAt(x, yPos), r = GetValueAt(x + 1, yPos);
            double d = l - 2 * c + r;
            return d == 0 ? x : x + 0.5 * (l - r) / d;
        }

        /// <summary>True when the value stands above the mean of its neighbours, false below, null outside.</summary>
        public bool? IsPeakPositive(int xPos, int yPos)
        {
            if (xPos < 0 || xPos >= xDim || yPos < 0 || yPos >= yDim || xDim < 2) return null;
            double left = GetValueAt(xPos - 1, yPos, GetValueAt(xPos + 1, yPos));
            double right = GetValueAt(xPos + 1, yPos, left);
            return GetValueAt(xPos, yPos) >= (left + right) / 2;
        }
        #endregion

        #region Images
        private static bool IsColor(ColorMode mode)
        {
            return mode == ColorMode.Color_RGB || mode == ColorMode.Color_RGB24 || mode == ColorMode.ColorWithValue;
        }

        /// <summary>The grey value of each pixel: colour pixels (0xRRGGBB) give the mean of R, G and B.</summary>
        public double[] GetDataAsGrayscale(ColorMode mode)
        {
            if (mode == ColorMode.Blue) return Data.Select(v => (double)((uint)v & 0xFF)).ToArray();
            if (!IsColor(mode)) return (double[])Data.Clone();
            return Data.Select(v => { uint c = (uint)v; return ((c >> 16 & 0xFF) + (c >> 8 & 0xFF) + (c & 0xFF)) / 3.0; }).ToArray();
        }

        /// <summary>
        /// An image of the frame: grey values scaled from min to max (default: the frame's range),
        /// or the colour pixels as they are.
        /// </summary>
        public BitmapSource ToBitmapSource(ColorMode mode, double min = double.NaN, double max = double.NaN)
        {
            if (xDim < 1 || yDim < 1) return null;
            if (IsColor(mode))
            {
                int[] pixels = Data.Select(v => (int)((uint)v | 0xFF000000)).ToArray();
                return BitmapSource.Create(xDim, yDim, 96, 96, PixelFormats.Bgr32, null, pixels, xDim * 4);
            }
            if (double.IsNaN(min)) min = MinValue;
            if (double.IsNaN(max)) max = MaxValue;
            double scale = max == min ? 0 : 255.0 / (max - min);
            byte[] gray = Data.Select(v => (byte)System.Math.Max(0, System.Math.Min(255, (v - min) * scale))).ToArray();
            return BitmapSource.Create(xDim, yDim, 96, 96, PixelFormats.Gray8, null, gray, xDim);
        }

        /// <summary>The grey image coloured through the filter's lookup table.</summary>
        public BitmapSource ToBitmapSource(ColorMode mode, ColorFilter filter)
        {
            if (filter == null || filter.LookupTable == null || filter.LookupTable.Length == 0 || xDim < 1 || yDim < 1) return ToBitmapSource(mode);
            double[] gray = GetDataAsGrayscale(mode);
            double min = gray.Min(), range = gray.Max() - min;
            int last = filter.LookupTable.Length - 1;
            int[] pixels = gray.Select(v =>
            {
                Color c = filter.LookupTable[range == 0 ? 0 : (int)((v - min) / range * last)];
                return (int)(0xFF000000 | (uint)(c.R << 16 | c.G << 8 | c.B));
            }).ToArray();
            return BitmapSource.Create(xDim, yDim, 96, 96, PixelFormats.Bgr32, null, pixels, xDim * 4);
        }
        #endregion

        #region Files
        internal static string ToBase64(double[] values)
        {
            byte[] bytes = new byte[values.Length * sizeof(double)];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return Convert.ToBase64String(bytes);
        }

        internal static double[] FromBase64(string text)
        {
            byte[] bytes = Convert.FromBase64String(text);
            double[] values = new double[bytes.Length / sizeof(double)];
            Buffer.BlockCopy(bytes, 0, values, 0, values.Length * sizeof(double));
            return values;
        }

        private FrameHeaderVersion3 Header
        {
            get
            {
                return new FrameHeaderVersion3
                {
                    xDim = xDim, yDim = yDim, TimeStamp = TimeStamp, Type = (int)Type,
                    IsValueNumberValid = ValueNumber.HasValue, ValueNumber = ValueNumber ?? 0,
                    IsValuePositionValid = position != null, ValuePositionX = position?[0] ?? 0, ValuePositionY = position?[1] ?? 0, ValuePositionZ = position?[2] ?? 0,
                    IsValueTemperatureValid = ValueTemperature.HasValue, ValueTemperature = ValueTemperature ?? 0,
                    IsValueWavelengthValid = ValueWavelength.HasValue, ValueWavelength = ValueWavelength ?? 0,
                    IsValueAngleValid = ValueAngle.HasValue, ValueAngle = ValueAngle ?? 0,
                    IsValueCustomValid = ValueCustom.HasValue, ValueCustom = ValueCustom ?? 0,
                    UnitCustom = UnitCustom ?? ""
                };
            }
            set
            {
                xDim = value.xDim; yDim = value.yDim; TimeStamp = value.TimeStamp; Type = (FrameType)value.Type;
                ValueNumber = value.IsValueNumberValid ? value.ValueNumber : (int?)null;
                position = value.IsValuePositionValid ? new[] { value.ValuePositionX, value.ValuePositionY, value.ValuePositionZ } : null;
                ValueTemperature = value.IsValueTemperatureValid ? value.ValueTemperature : (double?)null;
                ValueWavelength = value.IsValueWavelengthValid ? value.ValueWavelength : (double?)null;
                ValueAngle = value.IsValueAngleValid ? value.ValueAngle : (double?)null;
                ValueCustom = value.IsValueCustomValid ? value.ValueCustom : (double?)null;
                UnitCustom = value.UnitCustom ?? "";
            }
        }

        private static byte[] ToBytes<T>(T header) where T : struct
        {
            byte[] bytes = new byte[Marshal.SizeOf(typeof(T))];
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try { Marshal.StructureToPtr(header, handle.AddrOfPinnedObject(), false); }
            finally { handle.Free(); }
            return bytes;
        }

        private static T FromBytes<T>(BinaryReader br) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] bytes = br.ReadBytes(size);
            if (bytes.Length != size) throw new EndOfStreamException("Frame header is incomplete");
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try { return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T)); }
            finally { handle.Free(); }
        }

        /// <summary>Writes the header version (3), the marshalled header and the values.</summary>
        public void WriteToBinaryWriter(BinaryWriter bw)
        {
            bw.Write((UInt16)3);
            bw.Write(ToBytes(Header));
            foreach (double v in Data) bw.Write(v);
        }

        /// <summary>Reads a frame written with header version 1, 2 or 3.</summary>
        public static Frame FromBinaryReader(BinaryReader br)
        {
            Frame frame = new Frame();
            int version = br.ReadUInt16();
            switch (version)
            {
                case 1:
                    FrameHeaderVersion1 h1 = FromBytes<FrameHeaderVersion1>(br);
                    frame.Header = new FrameHeaderVersion3 { xDim = h1.xDim, yDim = h1.yDim, TimeStamp = h1.TimeStamp, Type = h1.Type, IsValueNumberValid = h1.IsValueNumberValid, ValueNumber = h1.ValueNumber, IsValuePositionValid = h1.IsValuePositionValid, ValuePositionX = h1.ValuePositionX, ValuePositionY = h1.ValuePositionY, ValuePositionZ = h1.ValuePositionZ, IsValueTemperatureValid = h1.IsValueTemperatureValid, ValueTemperature = h1.ValueTemperature };
                    break;
                case 2:
                    FrameHeaderVersion2 h2 = FromBytes<FrameHeaderVersion2>(br);
                    frame.Header = new FrameHeaderVersion3 { xDim = h2.xDim, yDim = h2.yDim, TimeStamp = h2.TimeStamp, Type = h2.Type, IsValueNumberValid = h2.IsValueNumberValid, ValueNumber = h2.ValueNumber, IsValuePositionValid = h2.IsValuePositionValid, ValuePositionX = h2.ValuePositionX, ValuePositionY = h2.ValuePositionY, ValuePositionZ = h2.ValuePositionZ, IsValueTemperatureValid = h2.IsValueTemperatureValid, ValueTemperature = h2.ValueTemperature, IsValueWavelengthValid = h2.IsValueWavelengthValid, ValueWavelength = h2.ValueWavelength, IsValueAngleValid = h2.IsValueAngleValid, ValueAngle = h2.ValueAngle, IsValueCustomValid = h2.IsValueCustomValid, ValueCustom = h2.ValueCustom };
                    break;
                case 3:
                    frame.Header = FromBytes<FrameHeaderVersion3>(br);
                    break;
                default:
                    throw new InvalidDataException("Unknown frame version " + version);
            }
            if (frame.xDim < 0 || frame.yDim < 0) throw new InvalidDataException("Damaged frame header");
            frame.Data = new double[frame.xDim * frame.yDim];
            for (int i = 0; i < frame.Data.Length; i++) frame.Data[i] = br.ReadDouble();
            return frame;
        }

        public bool WriteBinaryFile(string filename)
        {
            try
            {
                using (BinaryWriter bw = new BinaryWriter(new FileStream(filename, FileMode.Create)))
                    WriteToBinaryWriter(bw);
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>The frame of the file, or null when it is missing or damaged.</summary>
        public static Frame FromBinaryFile(string filename)
        {
            try
            {
                using (BinaryReader br = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read)))
                    return FromBinaryReader(br);
            }
            catch (Exception) { return null; }
        }

        /// <summary>Writes the frame as an empty "Frame" element whose attributes hold header and data.</summary>
        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Frame");
            xmlOut.WriteAttributeString("Header", Convert.ToBase64String(ToBytes(Header)));
            xmlOut.WriteAttributeString("Data", ToBase64(Data));
            xmlOut.WriteEndElement();
        }

        /// <summary>Reads the attributes of the current "Frame" element.</summary>
        public void ReadXml(XmlTextReader xmlIn)
        {
            using (BinaryReader br = new BinaryReader(new MemoryStream(Convert.FromBase64String(xmlIn.GetAttribute("Header")))))
                Header = FromBytes<FrameHeaderVersion3>(br);
            Data = FromBase64(xmlIn.GetAttribute("Data"));
            if (Data.Length != xDim * yDim) throw new InvalidDataException("Frame data do not match its size");
        }
        #endregion
    }
}
