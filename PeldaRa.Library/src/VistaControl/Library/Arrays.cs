/*
 * Helpers for one-dimensional numeric arrays: convolution, derivative, cropping, linear grids,
 * interpolation between index and value, cosine-window smoothing, finite min/max, normalization
 * and contrast. Every method is static and keeps no state, so each call stands alone. Methods that
 * return an array build a new one and leave the input untouched, while CopyTo writes into the
 * destination it is given. GetContrastValue builds on Normalize, and MinimaMaxima.SearchMaxima
 * runs SmoothingArray before searching for peaks. Bad arguments give null or NaN in some methods
 * and an exception in others.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VistaControl.Library
{
    public class Arrays
    {
        /// <summary>
        /// With trim the result has a.Length entries and the kernel is centred on each sample;
        /// without it the result also holds the tails where the kernel only partly overlaps a. Each
        /// output entry depends only on the inputs, so Parallel.For can fill the entries
        /// independently.
        /// </summary>
        public static double[] Convolve(double[] a, double[] kernel, bool trim = false)
        {
            double[] c;
            int kernelHalfSize = (int)System.Math.Ceiling(kernel.Length / 2.0);
            if (trim)
            {
                c = new double[a.Length];
                Parallel.For(0, c.Length, i =>
                {
                    c[i] = 0;
                    for (int j = 0; j < kernel.Length; j++)
                    {
                        // kernelHalfSize is rounded up, so a 3-tap kernel gives k = i - j + 1,
                        // reading a[i+1], a[i], a[i-1] for j = 0, 1, 2; indices outside a are
                        // skipped, which acts as zero padding.
                        var k = i - j + kernelHalfSize - 1;
                        if (k >= 0 && k < a.Length)
                        {
                            c[i] += a[k] * kernel[j];
                        }
                    }
                });
            }
            else
            {
                // The untrimmed result holds the full convolution (a.Length + kernel.Length - 1),
                // and is never shorter than a.Length + kernelHalfSize.
                c = new double[a.Length + System.Math.Max(kernelHalfSize, kernel.Length - 1)];
                Parallel.For(0, c.Length, k =>
                {
                    c[k] = 0;
                    for (int j = 0; j < kernel.Length; j++)
                    {
                        // Full convolution: c[k] sums a[k-j]*kernel[j], so a = {1,2} with kernel =
                        // {1,1} gives {1,3,2}.
                        var i = k - j;
                        if (i >= 0 && i < a.Length)
                        {
                            c[k] += a[i] * kernel[j];
                        }
                    }
                });
            }
            return c;
        }

        /// <summary>
        /// result[i] is the mean of the slopes from point i to i+1 and from i+1 to i+2, i.e. the
        /// slope around point i+1 stored at index i; the last two entries stay 0. Example: x =
        /// {0,1,2}, y = {0,1,4} gives (3 + 1)/2 = 2. Repeated x values divide by zero.
        /// </summary>
        public static double[] Differentiate(double[] xValues, double[] yValues)
        {
            double[] result = new double[xValues.Length];

            for (int i = 0; i < xValues.Length - 2; i++)
            {
                double x1 = xValues[i];
                double y1 = yValues[i];
                double x2 = xValues[i + 1];
                double y2 = yValues[i + 1];
                double x3 = xValues[i + 2];
                double y3 = yValues[i + 2];

                result[i] = (y3 - y2) / (x3 - x2);
                result[i] += (y2 - y1) / (x2 - x1);
                result[i] /= 2;
            }
            return result;
        }

        public static double[] Invert(double[] array)
        {
            double[] result = new double[array.Length];
            for (int p = 0; p < array.Length; p++)
            {
                result[p] = array[p] * -1;
            }
            return result;
        }

        /// <summary>
        /// Ties keep the first index because only a strictly larger value replaces max; an empty
        /// array throws on arr[0], and a NaN at index 0 makes every comparison fail, so 0 is
        /// returned.
        /// </summary>
        public static int GetMaximumPeakPosition(double[] arr)
        {
            int lambda = 0;
            double max = arr[0];
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] > max)
                {
                    max = arr[i];
                    lambda = i;
                }
            }
            return lambda;
        }

        /// <summary>
        /// Inclusive range, so (array, 2, 4) yields three elements; reversed or out-of-range
        /// indices give null instead of throwing.
        /// </summary>
        public static double[] Crop(double[] array, int leftIndex, int rightIndex)
        {
            if (leftIndex < 0) return null;
            if (rightIndex < leftIndex) return null;
            if (rightIndex >= array.Length) return null;

            int length = rightIndex - leftIndex + 1;
            double[] result = new double[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = array[i + leftIndex];
            }
            return result;
        }

        /// <summary>
        /// Reads arr at a fractional index, clamping to the end values: arr[2] = 10, arr[3] = 14,
        /// pos = 2.25 gives 10 + 4 * 0.25 = 11. GetCorrectArrayPosition maps the other way, from
        /// value to index.
        /// </summary>
        public static double GetInterpolatedValue(double[] arr, double pos)
        {
            if (arr == null || arr.Length == 0)
                return double.NaN;

            if (pos < 0) return arr[0];
            if (pos >= arr.Length - 1) return arr[arr.Length - 1];

            int integerPart = (int)pos;

            double fractionalPart = pos - integerPart;

            double value1 = arr[integerPart];
            double value2 = arr[integerPart + 1];

            double interpolatedValue = value1 + (value2 - value1) * fractionalPart;

            return interpolatedValue;
        }

        /// <summary>
        /// (1, 4, 0.5) gives {1, 1.5, 2, 2.5}.
        /// </summary>
        public static double[] GetLinearArray(double startValue, int length, double stepValue)
        {
            if (length < 1)
                return null;
            if (stepValue == 0)
                return null;

            double[] result = new double[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = startValue + i * stepValue;
            }
            return result;
        }

        /// <summary>
        /// Both ends are included: (0, 10, 5) uses step 2.5 and gives {0, 2.5, 5, 7.5, 10}.
        /// </summary>
        public static double[] GetLinearArray(double startValue, double endValue, int length)
        {
            if (length < 1)
                return null;
            if (startValue == endValue)
                return null;

            double step = (endValue - startValue) / (length - 1);
            double[] result = new double[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = startValue + i * step;
            }
            return result;
        }

        /// <summary>
        /// The count is truncated, so endValue appears only when the span is a whole multiple of
        /// the step: (0, 1, 0.3) gives (int)3.33 + 1 = 4 values, {0, 0.3, 0.6, 0.9}.
        /// </summary>
        public static double[] GetLinearArray(double startValue, double endValue, double stepValue)
        {
            if (endValue <= startValue)
                return null;
            if (stepValue == 0)
                return null;

            int length = (int)((endValue - startValue) / stepValue) + 1;
            double[] result = new double[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = startValue + i * stepValue;
            }
            return result;
        }

        /// <summary>
        /// Assumes arr ascends and interpolates inside the first pair that brackets value: arr =
        /// {0, 10, 20} with value 15 returns 1 + 5/10 = 1.5. Values outside [arr[0], arr[last]]
        /// give NaN.
        /// </summary>
        public static double GetCorrectArrayPosition(double[] arr, double value)
        {
            if (arr == null || arr.Length == 0 || value < arr[0] || value > arr[arr.Length - 1])
                return double.NaN;

            if (value == arr[0])
                return 0; // exaktly the first element

            if (value == arr[arr.Length - 1])
                return arr.Length - 1; // exaktly the last element

            for (int i = 0; i < arr.Length - 1; i++)
            {
                double val1 = arr[i];
                double val2 = arr[i + 1];

                if (value == val1)
                    return i;

                if (value == val2)
                    return i+1;

                if (value > val1 && value < val2)
                {
                    double pos1 = value - val1;
                    double percent = pos1 / (val2 - val1);
                    return i + percent;
                }
            }
            // Reached when no adjacent pair brackets value, as with a NaN value or an array that
            // does not ascend.
            return double.NaN;
        }

        public static float GetCorrectArrayPosition(float[] arr, float value)
        {
            if (arr == null || arr.Length == 0 || value < arr[0] || value > arr[arr.Length - 1])
                return float.NaN;

            if (value == arr[0])
                return 0; // exaktly the first element

            if (value == arr[arr.Length - 1])
                return arr.Length - 1; // exaktly the last element

            for (int i = 0; i < arr.Length - 1; i++)
            {
                float val1 = arr[i];
                float val2 = arr[i + 1];

                if (value == val1)
                    return i;

                if (value == val2)
                    return i + 1;

                if (value > val1 && value < val2)
                {
                    float pos1 = value - val1;
                    float percent = pos1 / (val2 - val1);
                    return i + percent;
                }
            }
            return float.NaN;
        }

        /// <summary>
        /// Applies a raised-cosine weighted average iterations times to a clone of arr. A radius of
        /// 0 or a null array gives null, and zero iterations return an unchanged copy.
        /// </summary>
        public static double[] SmoothingArray (double[] arr, int radius, int iterations)
        {
            if (arr == null) return null;
            double[] result = null;
            if (radius == 0) return null;
            result = (double[])arr.Clone();
           
            // Kurbenglättung berechnen
            double sum = 0;
            // 2*radius-1 weights of 1 - cos(i/radius * 90°) rise to 1 at the centre and fall back
            // symmetrically: radius 2 gives about {0.293, 1, 0.293}, and radius 1 gives {1}. A
            // negative radius makes the size negative and throws.
            double[] curve = new double[radius * 2 -1];
            for (int i = 1; i <= radius; i++)
            {
                double val = ((double)i / radius) * 90.0;
                double y = 1 - System.Math.Cos((val * System.Math.PI) / 180);
                curve[i - 1] = y;
                sum += y;
            }

            for (int i = 1; i < radius; i++)
            {
                double val = (1.0 - (double)i / radius) * 90.0;
                double y = 1 - System.Math.Cos((val * System.Math.PI) / 180);
                curve[radius + i-1] = y;
                sum += y;
            }

            if (curve.Length == 0) return null;

            // Glättungsvorgang durchführen (alle x/radius-te Pixel rechnet)
            int s = 1;
            if (radius > 10) s = 2;
            if (radius > 20) s = 5;
            if (radius > 100) s = 10;

            for (int iter = 0; iter < iterations; iter++)
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    double value = 0;
                    int count = 0;
                    sum = 0;
                    if (curve != null)
                    {
                        int f = curve.Length;
                        // Starting f/2 = radius-1 samples to the left puts the peak weight on
                        // sample i.
                        int s1 = i - f / 2;
                        for (int j = 0; j < f; j += s)
                        {
                            int k = s1 + j;
                            if ((k >= 0) && (k < arr.Length))
                            {
                                double factor = curve[j];
                                // result is overwritten in place, so samples left of i already
                                // hold this pass's output.
                                value += result[k] * factor;
                                sum += factor;
                                count++;
                            }
                        }
                    }
                    // Dividing by the weights actually used keeps edge samples, whose windows
                    // extend past the array, on the interior scale.
                    result[i] = value / sum;
                }
            }
            return result;
        }

        public static bool IsValue(double val)
        {
            if (Double.IsInfinity(val) || Double.IsNaN(val))
                return false;
            return true;
        }

        /// <summary>
        /// Skips NaN and infinities; if nothing is finite the result is Double.MaxValue, and
        /// defaultValue is returned only when the loop throws, as with a null array.
        /// </summary>
        public static double GetMinValue(double[] array, double defaultValue =0)
        {
            try
            {
                double minValue = Double.MaxValue;
                foreach (double val in array)
                {
                    if (IsValue(val))
                    {
                        if (val < minValue)
                        {
                            minValue = val;
                        }
                    }
                }
                return minValue;
            }
            catch (Exception ex)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Mirrors GetMinValue, giving Double.MinValue (the most negative double) when no entry is
        /// finite.
        /// </summary>
        public static double GetMaxValue(double[] array, double defaultValue = 0)
        {
            try
            {
                double maxValue = Double.MinValue;
                foreach (double val in array)
                {
                    if (IsValue(val))
                    {
                        if (val > maxValue)
                        {
                            maxValue = val;
                        }
                    }
                }
                return maxValue;
            }
            catch (Exception ex)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Maps the array's own range linearly onto [min, max]: {2, 4, 6} onto [0, 1] gives {0,
        /// 0.5, 1}. A constant array divides 0 by 0 and gives NaN everywhere; an empty array throws
        /// in Min().
        /// </summary>
        public static double[] Normalize(double[] array, double min, double max)
        {
            double[] normalized = new double[array.Length];

            double originalMin = array.Min();
            double originalMax = array.Max();
            double originalRange = originalMax - originalMin;
            double targetRange = max - min;

            for (int i = 0; i < array.Length; i++)
            {
                normalized[i] = ((array[i] - originalMin) / originalRange) * targetRange + min;
            }

            return normalized;
        }

        public static float[] Normalize(float[] array, float min, float max)
        {
            float[] normalized = new float[array.Length];

            float originalMin = array.Min();
            float originalMax = array.Max();
            float originalRange = originalMax - originalMin;
            float targetRange = max - min;

            for (int i = 0; i < array.Length; i++)
            {
                normalized[i] = ((array[i] - originalMin) / originalRange) * targetRange + min;
            }

            return normalized;
        }

        /// <summary>
        /// Scales by maxDest / max, so {1, 2, 4} with maxDest 100 gives {25, 50, 100}.
        /// </summary>
        public static float[] NormalizeToMax(float[] array, float maxDest)
        {
            float[] normalized = new float[array.Length];

            float originalMin = array.Min();
            float originalMax = array.Max();

            for (int i = 0; i < array.Length; i++)
            {
                normalized[i] = (array[i] / originalMax) * maxDest;
            }
            return normalized;
        }

        /// <summary>
        /// Mean squared deviation, over only the normalized values above threshold, from the mean
        /// of all normalized values. Example: {0, 1, 2, 3} becomes {0, 1/3, 2/3, 1} with mean 0.5,
        /// and threshold 0 gives (1/36 + 1/36 + 1/4)/3 ≈ 0.102. If no value passes, count is 0 and
        /// the result is NaN.
        /// </summary>
        public static double GetContrastValue(double[] array, double threshold = 0)
        {
            double diff = 0;
            double[] res = Arrays.Normalize(array, 0, 1);
            double mean = res.Average();
            int count = 0;
            double sum = 0;
            double sumx = 0;
            foreach (double val in res)
            {
                if (val > threshold)
                {
                    diff = val - mean;
                    sumx += System.Math.Pow(diff, 2);
                    count++;
                }
            }
            sum = sumx / count;
            return sum;
        }

        /// <summary>
        /// Drops leading and trailing entries not above threshold and keeps interior ones: {0, 5,
        /// 0, 7, 0} with threshold 1 gives {5, 0, 7}. If no entry passes, the whole array is
        /// copied.
        /// </summary>
        public static double[] GetBoundsArray(double[] array, double threshold)
        {
            int min = 0;

            int max = array.Length - 1;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] > threshold)
                {
                    min = i;
                    break;
                }

            }

            for (int i = (array.Length - 1); i >= 0; i--)
            {
                if (array[i] > threshold)
                {
                    max = i;
                    break;
                }

            }

            int length = max - min + 1;
            double[] res = new double[length];
            for (int i = 0; i < length; i++)
                res[i] = array[i + min];
            return res;
        }

        /// <summary>
        /// Signed, so for an ascending grid this is the tightest spacing: {0, 2, 3, 7} gives 1.
        /// </summary>
        public static double GetMinDistance(double[] array)
        {
            if (array.Length < 2) return double.NaN;
            double min = double.MaxValue;
            for (int i = 0; i < array.Length - 1; i++)
            {
                double diff = array[i + 1] - array[i];
                if (diff < min)
                {
                    min = diff;
                }
            }
            return min;
        }

        /// <summary>
        /// Stops at the end of destination, so a longer source is truncated instead of throwing.
        /// </summary>
        public static void CopyTo (double[] source, double[] destination, int index =0)
        {
            for (int i = 0; i < source.Length; i++)
            {
                if (i + index >= destination.Length) return;
                destination[i+index] = source[i];
            }
        }
    }
}
