/*
 * Fits time-resolved decay curves with MathNet's Levenberg–Marquardt minimizer, using a Document's
 * first frame as counts and its x calibration as the time axis. CalcIRFValues fits a Gaussian
 * around the frame's maximum and stores the fitted curve in the static IRFDocument, which every
 * instance shares. When IRFDocument is set, CalcSingle and GetSingle_DocumentWithIRF evaluate an
 * offset exponential convolved with it, so CalcIRFValues must run first to get the convolved
 * model; otherwise the plain exponential is used. CalcDouble and CalcTriple fit two or three
 * exponentials to the data from the peak onward, shifted to start at time zero and normalized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MathNet.Numerics.LinearAlgebra;
using PeldaRa.Document;
using VistaControl.Library;
using MathNet.Numerics.Optimization;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace Analysis.TCSPC
{
    /// <summary>
    /// Holds one source document per instance, but the IRF curve lives in a static field, so a new
    /// IRF fit from any instance changes the model that every other instance convolves with.
    /// </summary>
    public class Calculation
    {
        /// <summary>
        /// IRF評価時に作成される
        /// </summary>
        static public Document IRFDocument;

        //IRF評価時にデコード曲線から計算後に削除する
        public Document DecayCurveDocument = null;

        /// <summary>
        /// 演算の基となるドキュメント
        /// </summary>
        Document _document = null;

        //fixed x calibration throught the calculation
        Calibration _xCalib;

        //The position of the IRF peak
        Point _peakPosition;

        public Calculation(Document document)
        {
            _document = document;
            // Cached at construction; GetIRF_Document and GetSingle_DocumentWithIRF evaluate their
            // curves on this axis, not on the axis of the document they are given.
            _xCalib = _document.xCalibration;

            // A first frame without a peak gives the position (0, 0).
            Point? peak = document.FirstFrame.SearchMaxPeakPosition(0);
            _peakPosition = peak ?? new Point();


        }

        #region 指数関数 IRFの演算

        /// <summary>
        /// IRFの計算を行う
        /// </summary>
        public IRF_Result? CalcIRFValues()
        {
            double[] irfCurveData = GetIRFCurveData(_document);
            // The peak X is truncated to a whole pixel and becomes the centre of the fitting
            // window.
            int peakPositionPixel = (int)_peakPosition.X;

            Calibration timeAxis = _document.xCalibration;

            // Only the number of border points returned is used, and it sets the width of the
            // fitting window.
            List<Point> halfMaxList = _document.FirstFrame.SearchPeakBorderPoints(peakPositionPixel, 0, 3);
            // With no border points the method shows a message and returns null, leaving any
            // earlier IRFDocument in place.
            if (halfMaxList == null || halfMaxList.Count == 0)
            {
                MessageBox.Show("No peak borders found for calculating the IRF curve");
                return null;
            }

            // The window spans half the border count on each side of the peak, clamped to the
            // data. Example: peak at pixel 100 and 20 points give indices 90 to 110 and pixelCount
            // 20; the pixel at maximumIndex itself is not copied.
            int minimumIndex = Math.Max(0, peakPositionPixel - halfMaxList.Count / 2);
            int maximumIndex = Math.Min(peakPositionPixel + halfMaxList.Count / 2, timeAxis.ValueArray.Length - 1);

            //対象のピクセル数
            int pixelCount = maximumIndex - minimumIndex;
            double[] x = new double[pixelCount];
            double[] y = new double[pixelCount];
            double[] weights = new double[pixelCount];
            // 対象のデータをX値、Y値へセットする

            for (int i = 0; i < pixelCount; i++)
            {
                x[i] = timeAxis.ValueArray[minimumIndex + i];

                // Only the left half up to the middle index is read from the frame; the right half
                // mirrors it, so the fitted shape is symmetric. With pixelCount 20, i = 11 copies
                // y[9] and i = 19 copies y[1].
                if (i <= pixelCount / 2)
                {
                    y[i] = _document.FirstFrame.Data[minimumIndex + i];
                }
                else
                {
                    y[i] = y[(pixelCount / 2) - (i - (pixelCount / 2))];
                }
                // Weights come from the mirrored values, so the right half repeats the left half's
                // weights.
                weights[i] = GetWeightValue(y[i]);
            }

            //MathNetの配列へ変換する
            Vector<double> vx = Vector<double>.Build.Dense(x);
            Vector<double> vy = Vector<double>.Build.Dense(y);
            Vector<double> vweights = Vector<double>.Build.Dense(weights);


            // パラメータの初期化
            double init_center = x[x.Length / 2];
            double init_height = 0.5;
            double init_width = 5;
            double init_offset = y.Min();

            // 非線形最小二乗法
            IObjectiveModel objectiveFunction =
                ObjectiveFunction.NonlinearModel(GaussModel, vx, vy, vweights);
            var solver = new LevenbergMarquardtMinimizer(maximumIterations: 10000);
            // Center and offset are marked fixed, so the Gaussian stays centred on the window's
            // middle x value with its baseline at the smallest windowed count; only height (0 to
            // y.Max()) and width (0 to 500) are fitted.
            var result = solver.FindMinimum(objectiveFunction,
                new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { init_center, init_height, init_width, init_offset }),
                new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { 0, 0, 0, -10000 }),
                new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] {x.Last() * 2, y.Max(), 500, 10000 }),
                scales: null, isFixed: new List<bool>() { true, false, false, true });

            IRF_Result  irfResult = new IRF_Result()
            {
                Center = result.MinimizingPoint[0],
                Height = result.MinimizingPoint[1],
                Width = result.MinimizingPoint[2],
                Offset = result.MinimizingPoint[3],
            };
            // Replaces the shared curve that SingleModelWithIRF convolves with in every later
            // single-exponential fit.
            IRFDocument = GetIRF_Document(irfResult);
            return irfResult;
        }

        /// <summary>
        /// IRFカーブのデータを取得する
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public double[] GetIRFCurveData(Document doc)
        {
            //フィルターは5固定とする
            SavitzkyGolayFilter filter = new SavitzkyGolayFilter(5, 1);

            // Five side points give an 11-sample window with a first-order polynomial, so the
            // frame needs at least 11 samples.
            double[] filteredData = filter.Process(doc.FirstFrame.Data);

            return filteredData;
        }

        /// <summary>
        /// IRFの結果からドキュメントを生成する
        /// </summary>
        public Document GetIRF_Document(IRF_Result irf_result)
        {
            // The clone keeps the source document's settings; only label and data change, and the
            // Gaussian is evaluated at every point of the cached axis so the IRF matches the frame
            // length.
            Document doc = _document.Clone();
            doc.Label = "IRF";

            Vector<double> x = Vector<double>.Build.Dense(_xCalib.ValueArray);
            Vector<double> y = GaussModel
                (Vector<double>.Build.Dense(new double[] { irf_result.Center, irf_result.Height, irf_result.Width, irf_result.Offset }), x);
            doc.FirstFrame.Data = y.ToArray();

            return doc;
        }

        #endregion



        #region 指数関数 Decay　Single Model

        /// <summary>
        /// IRFのピークから指定した割合まで低下する位置を探索する
        /// </summary>
        public int SearchTailPosition(Document docIRF, double percentMinimum = 1)
        {

            //ピークの高さを取得する
            //ピークの高さから X％落ちるところを探索する
            //自動的に１％として途中で変更できるようにする。
            double thresHold = docIRF.FirstFrame.MaxValue * percentMinimum / 100;
            // Example: a maximum of 2000 with the default 1 % gives a threshold of 20; the scan
            // starts at the peak pixel and returns the first pixel at or below it.
            Point? peak = docIRF.FirstFrame.SearchMaxPeakPosition(0);

            if (peak == null) return 0;

            int peakPixel = (int)peak.Value.X;

            for (int i = peakPixel; i < docIRF.xDim; i++)
            {
                if (docIRF.FirstFrame.Data[i] <= thresHold) return i;
            }

            // Also reached when every value from the peak to the end stays above the threshold,
            // giving the same 0 as a missing peak.
            return 0;
        }

        /// <summary>
        /// ドキュメントと初期値を指示して計算する
        /// パラメータはそれぞれDecayParameter構造体
        /// A,τ1,τ2,τ3
        /// </summary>
        /// <param name="document">計算の基となるドキュメント</param>
        public DecayResult CalcSingle(Document document, DecayParameter initialA, DecayParameter initialTau)
        {
            Document doc = document.Clone();
            if (IRFDocument != null) doc.FirstFrame.SubtractFrame(IRFDocument.FirstFrame);

            //横軸の次元を取得する
            int elementCount = doc.xDim;
            Calibration xCalibration = doc.xCalibration;


            double[] x = new double[elementCount];
            double[] y = new double[elementCount];
            double[] weights = new double[elementCount];
            // 対象のデータをX値、Y値へセットする

            for (int i = 0; i < elementCount; i++)
            {
                x[i] = xCalibration.ValueArray[i];
                y[i] = document.FirstFrame.Data[i];
                // Each point is weighted by GetWeightValue, so high-count points count less in the
                // least-squares sum.
                weights[i] = GetWeightValue(y[i]);
            }

            //MathNetの配列へ変換する
            Vector<double> vx = Vector<double>.Build.Dense(x);
            Vector<double> vy = Vector<double>.Build.Dense(y);
            Vector<double> vweights = Vector<double>.Build.Dense(weights);

            // 非線形最小二乗法
            IObjectiveModel objectiveFunction =
                ObjectiveFunction.NonlinearModel(SingleModelWithIRF, vx, vy,vweights);

            var solver = new LevenbergMarquardtMinimizer(maximumIterations: 10000);

            // Parameter order is offset, amplitude, lifetime, as SingleModelWithIRF reads them.
            // The offset starts at the smallest count, is bounded to -10..1000 and is always free;
            // amplitude and lifetime take start, bounds and fixed flag from the caller.
            var result = solver.FindMinimum(objectiveFunction,
                new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { y.Min(), initialA.value, initialTau.value }),
                new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { -10, initialA.minimum, initialTau.minimum }),
                new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { 1000, initialA.maximum, initialTau.maximum }),
                scales: null, isFixed: new List<bool>() { false, initialA.isFixed, initialTau.isFixed });


            // First filled with the solver's model values at the minimum; when an IRF exists they
            // are replaced by the model re-evaluated at the fitted point.
            DecayCurveDocument = document.Clone();
            DecayCurveDocument.FirstFrame.Data = result.MinimizedValues.ToArray();

            if (IRFDocument != null) 
            {
                // IRFがある場合にはたたみこみをしたデータをDocumentへ格納する
                Vector<double> vModel2 = SingleModelWithIRF(Vector<double>.Build.Dense(new double[] { result.MinimizingPoint[0], result.MinimizingPoint[1], result.MinimizingPoint[2] }), vx);
                DecayCurveDocument.FirstFrame.Data = vModel2.ToArray();
            }


            // The fitted offset is not returned.
            return new DecayResult() { a = result.MinimizingPoint[1], tau = result.MinimizingPoint[2] };

        }

        /// <summary>
        /// Model for CalcSingle: p holds offset, amplitude and lifetime, x the time values; the
        /// result always has x.Count values.
        /// </summary>
        internal Vector<double> SingleModelWithIRF
            (MathNet.Numerics.LinearAlgebra.Vector<double> p, MathNet.Numerics.LinearAlgebra.Vector<double> x)
        {
            Vector<double> timeVector = Vector<double>.Build.Dense(x.Count);

            double y0 = p[0];
            double a = p[1];
            double tau = p[2];

            // Without a response the model is the plain exponential, which is what a convolution
            // with a unit impulse gives.
            if (IRFDocument == null) return Vector<double>.Build.Dense(x.Count, i => y0 + a * Math.Exp(-x[i] / tau));

            double[] timeArray = (double[])x.AsArray().Clone();
            double[] irfArray = (double[])IRFDocument.FirstFrame.Data.Clone();

            int arrayLength = timeArray.Length;

            MathNet.Numerics.LinearAlgebra.Vector<double> irf = Vector<double>.Build.Dense(irfArray);
            MathNet.Numerics.LinearAlgebra.Vector<double> vSample = Vector<double>.Build.Dense(timeArray);
            MathNet.Numerics.LinearAlgebra.Vector<double> vSignal = Vector<double>.Build.Dense(new double[arrayLength]);

            // The offset is added before convolving, so it is scaled by the IRF along with the
            // exponential rather than added afterwards.
            Parallel.For(0, arrayLength, i =>
            {
                vSignal[i] = y0 + a * Math.Exp(-vSample[i] / tau );
            });

            // The untrimmed Convolve is causal, output i summing signal[i−j]·irf[j], so each
            // signal point spreads forward in time; its result is longer than the input and only
            // the first arrayLength values are kept.
            double[] convolvedArray = Convolve(vSignal.ToArray(), irf.ToArray());

            for (int i = 0; i < arrayLength; i++)
            {
                timeVector[i] = convolvedArray[i];
            }

            return timeVector;
        }


        /// <summary>
        /// IRFデータを参照し、タイムゼロに対する減衰曲線のD
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public Document GetSingle_DocumentWithIRF(Document baseDocument, DecayResult result)
        {
            // The given document supplies the settings; label, name and data are then overwritten
            // with the fitted curve.
            Document doc = baseDocument.Clone();
            doc.Label = "Decay Single";
            doc.Name = "Decay Single";


            //時間軸の座標値を取得する
            Vector<double> x = Vector<double>.Build.Dense(_xCalib.ValueArray);
            // Offset 0 with the fitted amplitude and lifetime, convolved with the stored IRF.
            Vector<double> y = SingleModelWithIRF
                (Vector<double>.Build.Dense(new double[] { 0.0, result.a, result.tau }), x);

            doc.FirstFrame.Data = y.ToArray();


            return doc;


        }

        #endregion

        #region 指数関数 Decay Double Model
        /// <summary>
        /// ドキュメントと初期値を指示して計算する
        /// パラメータはそれぞれDecayParameter構造体
        /// A,τ1,τ2,τ3
        /// </summary>
        /// <param name="document">計算の基となるドキュメント</param>
        public (DecayResult, DecayResult) CalcDouble(Document document, DecayParameter initialA1, DecayParameter initialTau1, DecayParameter initialTau2)
        {
            //ピークポジションピクセルから横軸の次元を取得する
            int peakPosition = (int)document.FirstFrame.SearchMaxPeakPosition(0).Value.X;
            // Data before the peak is dropped and, because of the −1, so is the last pixel, which
            // CalcTriple keeps. A peak must exist, since .Value on a null result throws
            // InvalidOperationException.
            int elementCount = document.xDim - peakPosition - 1;
            Calibration xCalibration = document.xCalibration;

            double[] x = new double[elementCount];
            double[] y = new double[elementCount];
            double[] weights = new double[elementCount];

            // 対象のデータをX値、Y値へセットする
            for (int i = 0; i < elementCount; i++)
            {
                // Times are measured from the peak, so x[0] is 0 and x[i] is the time of pixel
                // peak+i minus the peak time.
                x[i] = xCalibration.ValueArray[i + peakPosition] - xCalibration.ValueArray[peakPosition];
                y[i] = document.FirstFrame.Data[i + peakPosition];
                // Weights use the raw counts, so they do not follow the 0..1 values the fit sees
                // after normalization.
                weights[i] = GetWeightValue(y[i]);
            }

            y = Arrays.Normalize(y, 0, 1);

            Vector<double> vx = Vector<double>.Build.Dense(x);
            Vector<double> vy = Vector<double>.Build.Dense(y);
            Vector<double> vweights = Vector<double>.Build.Dense(weights);

            // 非線形最小二乗法
            IObjectiveModel objectiveFunction =
                ObjectiveFunction.NonlinearModel(DoubleModel, vx, vy, vweights);

            int maxiterations = 10000;
            double gradientTolerance = 1e-08;
            double stepTolerance = 1e-07;
            double functionTolerance = 1e-08;
            var solver = new LevenbergMarquardtMinimizer(gradientTolerance: gradientTolerance, stepTolerance: stepTolerance, functionTolerance: functionTolerance, maximumIterations: maxiterations);



            // Parameters are a1, tau1, tau2; the second amplitude is derived, not fitted, so there
            // are three values, bounds and flags.
            var result = solver.FindMinimum(objectiveFunction,
                 new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { initialA1.value, initialTau1.value, initialTau2.value }),
                 new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { initialA1.minimum, initialTau1.minimum, initialTau2.minimum }),
                 new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { initialA1.maximum, initialTau1.maximum, initialTau2.maximum }),
                 scales: null, isFixed: new List<bool>() { initialA1.isFixed, initialTau1.isFixed, initialTau2.isFixed });

            //1個目
            DecayResult r1 = new DecayResult() { a = result.MinimizingPoint[0], tau = result.MinimizingPoint[1] };

            //2個目 Aは1−A1で求める
            DecayResult r2 = new DecayResult() { a = 1.0 - r1.a, tau = result.MinimizingPoint[2] };


            return (r1, r2);


        }

        /// <summary>
        /// ドキュメントと初期値を指示して計算する
        /// パラメータはそれぞれDecayParameter構造体
        /// A,τ1,τ2,τ3
        /// </summary>
        /// <param name="document">計算の基となるドキュメント</param>
        public (DecayResult, DecayResult, DecayResult) CalcTriple(Document document, DecayParameter initialA1, DecayParameter initialTau1, DecayParameter initialA2, DecayParameter initialTau2, DecayParameter initialA3, DecayParameter initialTau3)
        {
            //ピークポジションピクセルから横軸の次元を取得する
            int peakPosition = (int)document.FirstFrame.SearchMaxPeakPosition(0).Value.X;
            int elementCount = document.xDim - peakPosition;
            Calibration xCalibration = document.xCalibration;

            double[] x = new double[elementCount];
            double[] y = new double[elementCount];
            double[] weights = new double[elementCount];




            // 対象のデータをX値、Y値へセットする
            for (int i = 0; i < elementCount; i++)
            {
                x[i] = xCalibration.ValueArray[i + peakPosition] - xCalibration.ValueArray[peakPosition];
                y[i] = document.FirstFrame.Data[i + peakPosition];
                weights[i] = GetWeightValue(y[i]);
            }

            y = Arrays.Normalize(y, 0, 1);

            //MathNetの配列へ変換する
            Vector<double> vx = Vector<double>.Build.Dense(x);
            Vector<double> vy = Vector<double>.Build.Dense(y);
            Vector<double> vweights = Vector<double>.Build.Dense(weights);

            // 非線形最小二乗法
            IObjectiveModel objectiveFunction =
                ObjectiveFunction.NonlinearModel(TripleModel, vx, vy, vweights);

            int maxiterations = 10000;
            double gradientTolerance = 1e-15;
            double stepTolerance = 1e-06;
            double functionTolerance = 1e-15;
            var solver = new LevenbergMarquardtMinimizer(gradientTolerance: gradientTolerance, stepTolerance: stepTolerance, functionTolerance: functionTolerance, maximumIterations: maxiterations);




            // Six independent parameters in (A, τ) pairs; the amplitudes are not tied together,
            // and the tolerances above are stricter on gradient and function change than
            // CalcDouble's.
            var result = solver.FindMinimum(objectiveFunction,
                new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { initialA1.value, initialTau1.value, initialA2.value, initialTau2.value, initialA3.value, initialTau3.value }),
                 new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { initialA1.minimum, initialTau1.minimum, initialA2.minimum, initialTau2.minimum, initialA3.minimum, initialTau3.minimum }),
                 new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { initialA1.maximum, initialTau1.maximum, initialA2.maximum, initialTau2.maximum, initialA3.maximum, initialTau3.maximum }),
            scales: null, isFixed: new List<bool>() { initialA1.isFixed, initialTau1.isFixed, initialA2.isFixed, initialTau2.isFixed, initialA3.isFixed, initialTau3.isFixed });


            //1個目
            DecayResult r1 = new DecayResult() { a = result.MinimizingPoint[0], tau = result.MinimizingPoint[1] };
            //2個目
            DecayResult r2 = new DecayResult() { a = result.MinimizingPoint[2], tau = result.MinimizingPoint[3] };
            //3個目
            DecayResult r3 = new DecayResult() { a = result.MinimizingPoint[4], tau = result.MinimizingPoint[5] };


            return (r1, r2, r3);


        }



        #endregion

        /// <summary>
        /// Convolves through the FFT: both arrays are transformed, multiplied element by element
        /// and transformed back, giving a circular convolution of x's length; h must be at least as
        /// long as x, and values pass through single-precision Complex32.
        /// </summary>
        private PeldaRa.Library.Math.DoubleArray Convolution(double[] x, double[] h)
        {
            Complex32[] X = CreateComplexArray(x);
            Complex32[] H = CreateComplexArray(h);

            // FFTを適用
            Fourier.Forward(X);
            Fourier.Forward(H);

            // X * H (要素ごとの掛け算)
            Complex32[] Y = MultiplyComplexArray(X, H);

            Fourier.Inverse(Y);

            PeldaRa.Library.Math.DoubleArray da = new PeldaRa.Library.Math.DoubleArray(Y.Length);
            for (int i = 0; i < Y.Length; i++) da.Value[i] = Y[i].Real;

            return da;
        }

        /// <summary>
        /// Direct convolution. With trim the output has a's length and the kernel is centred: for
        /// three points (kernelRadius 2), output i = a[i+1]·k0 + a[i]·k1 + a[i−1]·k2, with
        /// out-of-range terms skipped.
        /// </summary>
        private double[] Convolve(double[] a, double[] kernel, bool trim = false)
        {
            var kernelRadius = (int)Math.Ceiling(kernel.Length / 2.0);
            double[] dataConvolved;
            if (trim)
            {
                dataConvolved = new double[a.Length];
                Parallel.For(0, dataConvolved.Length, i =>
                {
                    dataConvolved[i] = 0.0;
                    for (var j = 0; j < kernel.Length; j++)
                    {
                        var dataIdx = i - j + kernelRadius - 1;
                        if (dataIdx < 0 || dataIdx >= a.Length) continue;
                        dataConvolved[i] += a[dataIdx] * kernel[j];
                    }
                });
                return dataConvolved;
            }
            // Without trim the output is a.Length + kernelRadius long. Example: a of length 4 and
            // a kernel of length 3 give 6 values, output 1 being a[1]·k0 + a[0]·k1.
            dataConvolved = new double[a.Length + kernelRadius];
            Parallel.For(0, dataConvolved.Length, i =>
            {
                dataConvolved[i] = 0.0;
                for (var j = 0; j < kernel.Length; j++)
                {
                    var dataIdx = i - j;
                    if (dataIdx < 0 || dataIdx >= a.Length) continue;
                    dataConvolved[i] += a[dataIdx] * kernel[j];
                }
            });
            return dataConvolved;
        }

        private Complex32[] CreateComplexArray(double[] array)
        {
            // Imaginary parts are zero and each value is cast to float, keeping about seven
            // significant digits.
            Complex32[] complexArray = new Complex32[array.Length];
            for (int i = 0; i < array.Length; i++)
                complexArray[i] = new Complex32((float)array[i], 0);
            return complexArray;
        }

        // 複素数配列の乗算
        private Complex32[] MultiplyComplexArray(Complex32[] array1, Complex32[] array2)
        {
            // The length comes from array1; array2 must be at least as long.
            Complex32[] result = new Complex32[array1.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = Complex32.Multiply(array1[i], array2[i]);
            return result;
        }
        #region 関数の計算

        //ガウス関数の定義
        internal Vector<double> GaussModel(Vector<double> p, Vector<double> x)
        {
            // At x = center the value equals height and far away it approaches offset, so height
            // is the peak value, not the rise above the baseline; width acts as the standard
            // deviation. Each iteration writes only its own element.
            var y = Vector<double>.Build.Dense(x.Count);

            //初期値を設定する
            double center = p[0];
            double height = p[1];
            double width = p[2];
            double offset = p[3];

            Parallel.For(0, x.Count, i =>
            {
                var xi = x[i];
                y[i] = offset + (height - offset) * Math.Pow(Math.E, -Math.Pow((xi - center), 2) / (2 * width * width));
            });

            return y;
        }

        //ローレンツ分布関数の定義
        internal Vector<double> LorenzianModel(Vector<double> p, Vector<double> x)
        {
            // At x = center the value is (height/4)·w² / (w/2)² = height. The denominator is zero
            // only when x equals center and width is 0, and that element stays 0.
            var y = Vector<double>.Build.Dense(x.Count);

            //初期値を設定する
            double center = p[0];
            double height = p[1];
            double width = p[2];

            Parallel.For(0, x.Count, i =>
            {
                var xi = x[i];
                var heightRightSide = Math.Pow((center - xi), 2) + Math.Pow((0.5 * width), 2);

                if (heightRightSide != 0)
                    y[i] = (height / 4.0) * Math.Pow(width, 2) / heightRightSide;
            });

            return y;
        }



        /// <summary>
        /// モデル：指数関数
        /// 引数１はパラメータの配列,2は２次元配列のＸ
        /// </summary>
        internal Vector<double> SingleModel(Vector<double> p, Vector<double> x)
        {
            // p holds t0 in pixels (truncated to int), a factor, amplitude and lifetime. Pixels
            // before t0 stay 0, and pixel i uses the time of pixel i − t0, so the decay starts at
            // t0 with factor·a·exp(−x[0]/tau).
            Vector<double> y = Vector<double>.Build.Dense(x.Count);

            //初期値を設定する
            int t0Pixel = (int)p[0];
            double factor = p[1];
            double a = p[2];
            double tau = p[3];

            if (IRFDocument == null)
            {
                Parallel.For(t0Pixel, x.Count, i =>
                {
                    var xi = x[i - t0Pixel];
                    y[i] = factor * a * Math.Exp(-xi / tau);
                });
            }
            else
            {
                //IRFフレームがすでに生成されている時には
                Parallel.For(0, x.Count, i =>
                {
                    if (i >= t0Pixel)
                    {
                        var xi = x[i - t0Pixel];
                        y[i] = factor * a * Math.Exp(-xi / tau);
                    }

                    // With an IRF its data is added pixel by pixel rather than convolved, so that
                    // frame needs at least x.Count values.
                    y[i] += IRFDocument.FirstFrame.Data[i];
                });
            }

      
            return y;
        }

        internal Vector<double> DoubleModel(Vector<double> p, Vector<double> x)
        {
            var y = Vector<double>.Build.Dense(x.Count);

            //初期値を設定する
            double a1 = p[0];
            double tau1 = p[1];

            // With a2 = 1 − a1 the model equals 1 at x = 0 for any a1; a1 = 0.7 gives
            // 0.7·e^(−x/τ1) + 0.3·e^(−x/τ2).
            double a2 = 1.0 - a1;
            double tau2 = p[2];



            Parallel.For(0, x.Count, i =>
        {
            var xi = x[i];

            double heightFirst = a1 * Math.Exp(-xi / tau1);
            double heightSecond = a2 * Math.Exp(-xi / tau2);

            y[i] = heightFirst + heightSecond;
        });
            return y;

        }


        /// <summary>
        /// Three independent terms; at x = 0 the value is a1 + a2 + a3.
        /// </summary>
        internal Vector<double> TripleModel(Vector<double> p, Vector<double> x)
        {
            var y = Vector<double>.Build.Dense(x.Count);

            //初期値を設定する
            double a1 = p[0];
            double tau1 = p[1];

            double a2 = p[2];
            double tau2 = p[3];

            double a3 = p[4];
            double tau3 = p[5];


            Parallel.For(0, x.Count, i =>
            {
                var xi = x[i];

                double heightFirst = a1 * Math.Exp(-xi / tau1);
                double heightSecond = a2 * Math.Exp(-xi / tau2);
                double heightThird = a3 * Math.Exp(-xi / tau3);

                y[i] = heightFirst + heightSecond + heightThird;
            });
            return y;

        }

        #endregion


        /// <summary>
        /// Returns 1 for every value, giving uniform weights.
        /// </summary>
        double GetSingleWeightValue(double val)
        {
            return 1.0;
        }

        /// <summary>
        /// Weight falls as counts rise: 0 counts give 1, 99 give 0.01.
        /// </summary>
        double GetWeightValue(double val)
        {
            return 1.0 / (val + 1.0);
        }
    }

}
