/*
 * Fits a Gaussian instrument response to the peak of a document's first frame and supplies helpers
 * that the decay fits in derived classes share. The constructor records the document, its x
 * calibration and the peak position. CalcIRFValues then fits the Gaussian with a bounded
 * Levenberg–Marquardt solver and stores the evaluated curve in the static IRFDocument. That field
 * is shared by every instance and decides whether a derived Calc convolves with an IRF. GaussModel
 * is the model for that fit, and Convolve and Convolution give direct and FFT-based convolution of
 * sampled curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Media3D;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.Optimization;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.Math;
using VistaControl.Library;


namespace Analysis.TCSPC.Calc
{
    /// <summary>
    /// General TCSPC calculation.
    /// </summary>
    public class Base
    {
        /// <summary>
		/// Prepared IRF document to calculate the decay curve.
        /// If <c>null</c>, the decay is calculated without IRF.
		/// </summary>
        public static Document IRFDocument;
        
        /// <summary>
        /// Document of the decay curve.
        /// </summary>
        public Document DecayCurveDocument = null;
        /// <summary>
        /// Source document that all IRF work reads from; only the constructor sets it.
        /// </summary>
        internal Document _document = null;
        internal Calibration _xCalib;
        /// <summary>
        /// X is used as a sample index into the calibration array, and it is the centre of the IRF
        /// window.
        /// </summary>
        internal Point _peakPosition;

        public Base(Document document)
        {
            _document = document;
            _xCalib = _document.xCalibration;
            // A first frame without a peak gives the position (0, 0).
            Point? p = document.FirstFrame.SearchMaxPeakPosition(0);
            _peakPosition = p ?? new Point();
        }

        /// <summary>
        /// Uniform weighting: every sample counts equally in a fit.
        /// </summary>
        internal double GetSingleWeightValue(double val)
        {
            return 1;
        }

        /// <summary>
        /// Weight falls with the value: 0 gives 1, and 99 gives 0.01.
        /// </summary>
        internal double GetWeightValue(double val)
        {
            return 1 / (val + 1);
        }

        /// <summary>
        /// Virtual method for different TCSPC calculation.
        /// </summary>
        public virtual DecayResult? Calc(
            Document document,
            (DecayParameter, DecayParameter)[] initialValues)
        {
            // Base has no decay model, so this always yields null unless a derived class overrides
            // it.
            return null;
        }

        /// <summary>
        /// Calculate IRF
        /// </summary>
        public IRF_Result? CalcIRFValues()
        {
            double[] values = GetIRFCurveData(_document);
            int peak = (int)_peakPosition.X;
            Calibration calibration = _document.xCalibration;

            // Border points decide the window width. With none found, the user is told and no IRF
            // is made, so IRFDocument keeps its previous value.
            List<Point> peakBorderPoints = _document.FirstFrame.SearchPeakBorderPoints(peak, 0, 3);
            if (peakBorderPoints == null || peakBorderPoints.Count == 0)
            {
                MessageBox.Show("No peak borders found for calculating the IRF curve");
                return null;
            }


            // The window is the peak ± half the border-point count, clamped to the calibration
            // range. For example, peak 100 with 10 points gives 95..105, length 10, with the right
            // border itself excluded.
            int leftBorder = Math.Max(0, peak - (peakBorderPoints.Count / 2));
            int rightBorder = Math.Min(peak + (peakBorderPoints.Count / 2), calibration.ValueArray.Length - 1);
            int length = rightBorder - leftBorder;

            double[] xData = new double[length];
            double[] yData = new double[length];
            double[] weightData = new double[length];

            for (int i = 0; i < length; i++)
            {
                xData[i] = calibration.ValueArray[leftBorder + i];

                // The left half, up to the middle index, copies raw data and the right half
                // mirrors it, so the fitted profile is symmetric. For length 10, index 7 takes the
                // value at index 3.
                if (i <= (length / 2)) yData[i] = _document.FirstFrame.Data[leftBorder + i];
                else yData[i] = yData[(length / 2) - (i - (length / 2))];

                weightData[i] = GetWeightValue(yData[i]);
            }

            Vector<double> x = CreateVector.Dense(xData);
            Vector<double> y = CreateVector.Dense(yData);
            Vector<double> weight = CreateVector.Dense(weightData);

            // Initial guesses are built in the order center, height, width, offset, which is the
            // order GaussModel reads p.
            var initialCenter = xData[xData.Length / 2];
            var initialWidth = 5;
            var initialHeight = 50;
            var initialOffset = yData.Min();

            // The last argument is the accuracy order of the numerical derivatives.
            var func = ObjectiveFunction.NonlinearModel(GaussModel, x, y, weight, 2);
            // Bounds: center 0 to twice the last x, height 0 to the data maximum, width 0 to 500,
            // offset ±10000.
            double[] lowerConstraints = new double[] {
                0,
                0,
                0,
                -10000 };
            double[] upperConstraints = new double[] {
                (xData.Last() * 2),
                yData.Max(),
                500,
                10000
            };
            var solver = new LevenbergMarquardtMinimizer(0.001, 1e-15, 1e-15, 1e-15, 10000);
            // Center and offset are flagged fixed, so only height and width move. The center stays
            // at the window's middle x and the offset at the window minimum.
            var result = solver.FindMinimum(func, new DenseVector(new double[] { initialCenter, initialHeight, initialWidth, initialOffset }),
                new DenseVector(lowerConstraints), new DenseVector(upperConstraints), null, new List<bool> { true, false, false, true });

            IRF_Result irf_result = new IRF_Result()
            {
                Center = result.MinimizingPoint[0],
                Height = result.MinimizingPoint[1],
                Width = result.MinimizingPoint[2],
                Offset = result.MinimizingPoint[3]
            };
            // Setting the static field sends every later Single.Calc down the IRF path.
            IRFDocument = GetIRF_Document(irf_result);
            return irf_result;
        }

        public double[] GetIRFCurveData(Document doc)
        {
            SavitzkyGolayFilter filter = new SavitzkyGolayFilter(5, 1); // Smoothing filter
            double[] processed = filter.Process(doc.FirstFrame.Data);
            return processed;
        }

        


        /// <summary>
        /// From the IRF results to create the IRF document.
        /// </summary>
        public Document GetIRF_Document(IRF_Result irf_result)
        {
            Document irfDocument = _document.Clone();
            irfDocument.Label = "IRF";
            // The model is evaluated over the full calibration axis, so the IRF frame has the same
            // x samples as the source frame.
            Vector<double> x = CreateVector.Dense(_xCalib.ValueArray);
            Vector<double> y = GaussModel(CreateVector.Dense(new double[] { irf_result.Center, irf_result.Height, irf_result.Width, irf_result.Offset }), x);
            irfDocument.FirstFrame.Data = y.ToArray();

            return irfDocument;
        }

       
        /// <summary>
        /// Search the tail position from the IRF document
        /// </summary>
        public int SearchTailPosition(Document docIRF, double percentMinimum = 1.0)
        {
            //------------handle the tail part of the data------------
            double backgroundMin = docIRF.FirstFrame.MaxValue * percentMinimum / 100.0;

            // The threshold is percentMinimum percent of the frame maximum, so max 2000 at 1%
            // gives 20. The scan runs right from the peak to the first sample at or below it. A
            // result of 0 means either no peak or no sample that low.
            Point? peakPosition = docIRF.FirstFrame.SearchMaxPeakPosition(0);
            if (peakPosition == null) return 0;

            int peak = (int)((Point)peakPosition).X;

            for (int i = peak; i < docIRF.xDim; i++)
            {
                if (docIRF.FirstFrame.Data[i] <= backgroundMin)
                    return i;
            }
            return 0;
        }

        internal Vector<double> GaussModel(Vector<double> p, Vector<double> x)
        {
            Vector<double> fitted = CreateVector.Dense<double>(x.Count);

            double center = p[0];
            double height = p[1];
            double width = p[2];
            double offset = p[3];

            // The value is offset far from center and exactly height at x = center, because height
            // is blended against offset rather than added; width acts as the standard deviation.
            // Each index writes its own element, so the parallel loop needs no locking.
            Parallel.For(0, x.Count, (i) =>
            {
                var xi = x[i];
                fitted[i] = offset + (height - offset) * Math.Pow(Math.E, -Math.Pow(xi - center, 2) / ((2 * width) * width));
            });

            return fitted;
        }

        internal DoubleArray Convolution(double[] x, double[] h)
        {
            // Circular convolution via FFT: both inputs are transformed, multiplied pointwise and
            // transformed back, so the tail wraps onto the start. h must be at least as long as x,
            // the result has x's length, and values pass through single precision.
            Complex32[] cx = CreateComplexArray(x);
            Complex32[] ch = CreateComplexArray(h);

            Fourier.Forward(cx);
            Fourier.Forward(ch);

            Complex32[] c = MultiplyComplexArray(cx, ch);
            Fourier.Inverse(c);

            DoubleArray Y = new DoubleArray(c.Length);
            for (int i = 0; i < c.Length; i++)
                Y.Value[i] = c[i].Real;

            return Y;
        }

        internal double[] Convolve(double[] a, double[] kernel, bool trim = false)
        {
            double[] ret;
            // Half the kernel length, rounded up: 3 for a kernel of 5.
            int lenk2 = (int)Math.Ceiling(kernel.Length / 2.0);

            // Trimmed output has a's length with the kernel centred, and samples outside a are
            // read as zero. For a kernel of 5, ret[i] uses a[i+2] down to a[i-2].
            if (trim)
            {
                //trimmed by zero pad.
                ret = new double[a.Length];
                Parallel.For(0, ret.Length, (i) =>
                {
                    ret[i] = 0;
                    for (int k = 0; k < kernel.Length; k++)
                    {
                        if (i - k + lenk2 - 1 >= 0 && i - k + lenk2 - 1 < a.Length)
                        {
                            ret[i] += a[i - k + lenk2 - 1] * kernel[k];
                        }
                    }
                });
            }
            else
            {
                //not trimmed.
                ret = new double[a.Length + lenk2];
                // The untrimmed branch is a causal sum of a[i-k]*kernel[k] giving a.Length + lenk2
                // values. For example, a of 10 and a kernel of 5 yields 13.
                Parallel.For(0, ret.Length, (i) =>
                {
                    ret[i] = 0;
                    for (int k = 0; k < kernel.Length; k++)
                    {
                        if (i - k >= 0 && i - k < a.Length)
                        {
                            ret[i] += a[i - k] * kernel[k];
                        }
                    }
                });
            }

            return ret;
        }

        #region CreateComplexArray
        /// <summary>
        /// Only real parts are set, and values are cast to float, so precision drops to single.
        /// </summary>
        internal Complex32[] CreateComplexArray(double[] array)
        {
            Complex32[] carr = new Complex32[array.Length];
            for (int i = 0; i < array.Length; i++)
                carr[i] = new Complex32((float)array[i], 0);
            return carr;
        }

        /// <summary>
        /// Element-wise product. The length follows array1, so array2 must be at least as long.
        /// </summary>
        internal Complex32[] MultiplyComplexArray(Complex32[] array1, Complex32[] array2)
        {
            Complex32[] carr = new Complex32[array1.Length];
            for (int i = 0; i < carr.Length; i++)
                carr[i] = Complex32.Multiply(array1[i], array2[i]);
            return carr;
        }
        #endregion
    }
}
