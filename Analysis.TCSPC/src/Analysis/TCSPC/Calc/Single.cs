/*
 * Fits a single exponential decay to a document's first frame with a bounded Levenberg–Marquardt
 * solver. Calc takes the first pair of initial values and checks whether CalcIRFValues has set the
 * static IRFDocument. If it has, Calc fits height + A·e^(−t/tau) convolved causally with the IRF
 * over the full axis. If not, it fits a plain A·e^(−t/tau) to normalised data from the peak
 * onward. Both paths return the fitted A and tau, and the IRF path also stores the fitted curve in
 * DecayCurveDocument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.Optimization;
using VistaControl.Library;
using PeldaRa.Document;

namespace Analysis.TCSPC.Calc
{
    /// <summary>
    /// Calculation of single exponential decay curve, A1*e^(-t/tau1).
    /// 1) Decay with IRF: Fitting TCSPC decay with the single exponential model involving IRF (or the instrument response function).
    /// 2) Decay without IRF: Fitting TCSPC decay with the single exponential model not involving IRF.
    /// </summary>
    public class Single : Base
    {
        public Single(Document document) : base(document) { }

        public override DecayResult? Calc(
            Document document,
            (DecayParameter, DecayParameter)[] initialValues)
        {
            // Only the first tuple is read, with Item1 as amplitude and Item2 as lifetime; an
            // empty array makes First throw.
            DecayParameter initialA = initialValues.First().Item1;
            DecayParameter initialTau = initialValues.First().Item2;

            if (IRFDocument != null)
                return CalcWithIRF(document, initialA, initialTau);
            else return CalcWithoutIRF(document, initialA, initialTau);
        }

        /// <summary>
        /// Calculate decay by using the IRF.
        /// </summary>
        public DecayResult CalcWithIRF(Document document, DecayParameter initialA, DecayParameter initialTau)
        {
            // Length and calibration come from this clone, while yData below is read from
            // document's own frame.
            Document tmpDoc = document.Clone();
            if (IRFDocument != null) tmpDoc.FirstFrame.SubtractFrame(IRFDocument.FirstFrame);

            int frameLength = tmpDoc.xDim;
            Calibration calibration = tmpDoc.xCalibration;

            double[] xData = new double[frameLength];
            double[] yData = new double[frameLength];
            double[] weight = new double[frameLength];

            for (int i = 0; i < frameLength; i++)
            {
                xData[i] = calibration.ValueArray[i];
                yData[i] = document.FirstFrame.Data[i];
                weight[i] = GetWeightValue(yData[i]);
            }

            Vector<double> x = CreateVector.Dense(xData);        //axis1
            Vector<double> y = CreateVector.Dense(yData);        //axis2
            Vector<double> w = CreateVector.Dense(weight);

            var func = ObjectiveFunction.NonlinearModel(ModelWithIRF, x, y, w, 2);
            var solver = new LevenbergMarquardtMinimizer(0.001, 1e-15, 1e-15, 1e-15, 10000);

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            // Parameter order is height, A, tau, matching ModelWithIRF. Height starts at the data
            // minimum within -10..1000 and is never fixed, while A and tau use the caller's bounds
            // and fixed flags.
            MathNet.Numerics.Optimization.NonlinearMinimizationResult result = solver.FindMinimum(func,
                new DenseVector(new double[] { yData.Min(), initialA.value, initialTau.value }),
                new DenseVector(new double[] { -10, initialA.minimum, initialTau.minimum }), //The minimum values
                new DenseVector(new double[] { 1000, initialA.maximum, initialTau.maximum }), // The maximum values
                null, new List<bool> { false, initialA.isFixed, initialTau.isFixed });

            // When an IRF exists, the solver's values are replaced by the model evaluated at the
            // fitted point over the whole axis.
            DecayCurveDocument = document.Clone();
            DecayCurveDocument.FirstFrame.Data = result.MinimizedValues.ToArray();
            if (IRFDocument != null)
            {
                var tmpData = ModelWithIRF(
                    CreateVector.Dense(new double[] { result.MinimizingPoint[0], result.MinimizingPoint[1], result.MinimizingPoint[2] }), x);
                DecayCurveDocument.FirstFrame.Data = tmpData.ToArray();
            }

            stopwatch.Stop();

            // Height is fitted but not returned.
            return new DecayResult()
            {
                a = result.MinimizingPoint[1],
                tau = result.MinimizingPoint[2]
            };
        }

        internal Vector<double> ModelWithIRF(Vector<double> p, Vector<double> x)
        {
            Vector<double> fitted = CreateVector.Dense<double>(x.Count);

            double height = p[0];   //Height
            double A = p[1];        //A1
            double tau = p[2];      //tau1

            // Without an IRF the model is the plain exponential, which is what a convolution with
            // a unit impulse gives.
            if (IRFDocument == null) return CreateVector.Dense<double>(x.Count, i => height + A * Math.Exp(-x[i] / tau));

            double[] sampleData = (double[])x.AsArray().Clone();
            double[] irfData = (double[])IRFDocument.FirstFrame.Data.Clone();

            int count = sampleData.Length;

            Vector<double> irfResponse = CreateVector.Dense(irfData);
            Vector<double> vSample = CreateVector.Dense(sampleData);
            Vector<double> vSignal = CreateVector.Dense<double>(count);

            Parallel.For(0, count, (i) =>
            {
                // Time is the absolute axis value, not shifted to the peak as in CalcWithoutIRF.
                vSignal[i] = height + A * Math.Exp(-vSample[i] / tau);
            });
            // Untrimmed Convolve gives a causal sum, and only the first count values are kept.
            // With s the exponential, fitted[0] = s[0]·irf[0] and fitted[1] = s[1]·irf[0] +
            // s[0]·irf[1]. The IRF is not normalised, so its total area scales the fitted A.
            double[] fitResult = Convolve(vSignal.ToArray(), irfResponse.ToArray());

            for (int i = 0; i < count; i++)
            {
                fitted[i] = fitResult[i];
            }
            return fitted;
        }


        public Document GetSingle_DocumentWithIRF(Document baseDocument, DecayResult result)
        {
            Document singleDocument = baseDocument.Clone();
            singleDocument.Label = "Decay Single";
            singleDocument.Name = "Decay Single";
            // The axis comes from the constructor's document, not from baseDocument.
            Vector<double> x = CreateVector.Dense(_xCalib.ValueArray);
            // Height 0 with the fitted A and tau, convolved with the static IRF.
            Vector<double> y = ModelWithIRF(CreateVector.Dense(
                new double[] { 0.0, result.a, result.tau }), x);
            singleDocument.FirstFrame.Data = y.ToArray();
            return singleDocument;
        }



        /// <summary>
        /// Calculate decay without IRF.
        /// </summary>
        public DecayResult? CalcWithoutIRF(Document document, DecayParameter initialA1, DecayParameter initialTau1)
        {
            // Value throws if the frame has no peak. The span runs from the peak to the
            // second-last sample, so xDim 1024 with peak 100 gives 923 points. x is shifted so the
            // peak sits at t = 0.
            int peak = (int)document.FirstFrame.SearchMaxPeakPosition(0).Value.X;
            int frameLength = document.xDim - peak - 1;
            Calibration calibration = document.xCalibration;

            double[] xData = new double[frameLength];
            double[] yData = new double[frameLength];
            double[] weight = new double[frameLength];

            for (int i = 0; i < frameLength; i++)
            {
                xData[i] = calibration.ValueArray[i + peak] - calibration.ValueArray[peak];
                yData[i] = document.FirstFrame.Data[i + peak];
                // Weights use the raw values, computed before normalisation.
                weight[i] = GetWeightValue(yData[i]);
            }

            // The fit runs on the normalised values, so A is on that scale rather than in raw
            // counts.
            yData = Arrays.Normalize(yData, 0, 1);

            Vector<double> x = CreateVector.Dense(xData);        //axis1
            Vector<double> y = CreateVector.Dense(yData);        //axis2
            Vector<double> w = CreateVector.Dense(weight);

            var func = ObjectiveFunction.NonlinearModel(ModelWithoutIRF, x, y, w, 2);

            int maxIter = 10000;
            double gradientTolerance = 1e-8;
            double stepTolerance = 1e-7;
            double functionTolerance = 1e-8;
            Double initialDamping = 1e-3;
            // These tolerances are looser than the 1e-15 used in the IRF path.
            var solver = new LevenbergMarquardtMinimizer(initialDamping, gradientTolerance, stepTolerance, functionTolerance, maxIter);

            // Two parameters, A then tau, both using the caller's bounds and fixed flags. Unlike
            // the IRF model, there is no background term.
            MathNet.Numerics.Optimization.NonlinearMinimizationResult result = solver.FindMinimum(func,
                new DenseVector(new double[] { initialA1.value, initialTau1.value }),
                new DenseVector(new double[] { initialA1.minimum, initialTau1.minimum }), //The minimum values
                new DenseVector(new double[] { initialA1.maximum, initialTau1.maximum }), // The maximum values
                null, new List<bool> { initialA1.isFixed, initialTau1.isFixed});

            DecayResult decayResult1 = new DecayResult()
            {
                a = result.MinimizingPoint[0],
                tau = result.MinimizingPoint[1]
            };            

            return decayResult1;
        }

        internal Vector<double> ModelWithoutIRF(Vector<double> p, Vector<double> x)
        {
            Vector<double> fitted = CreateVector.Dense<double>(x.Count);

            double a1 = p[0];    
            double tau1 = p[1];

            Parallel.For(0, x.Count, (i) =>
            {
                var x1 = x[i];
                // At x = tau1 this gives a1/e, about 0.368·a1.
                double y = a1 * Math.Exp(-x1 / tau1);
                fitted[i] = y;
            });

            return fitted;
        }
    }
}
