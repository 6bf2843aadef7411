using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VistaControl.Library.Math.CurveFitting
{
    /// <summary>
    /// Fits one Gaussian or Lorentzian peak with the MathNet Levenberg-Marquardt minimizer and
    /// evaluates fitted curves. Fit keeps its data and iteration list in fields, so one instance
    /// must not run Fit on two threads at once; CalcSingleCurve uses only locals.
    /// </summary>
    public class Fitting
    { 

        #region " Definitions " 
        /// <summary>
        /// The solver, model and options below serve only Fit; CalcSingleCurve builds its own
        /// minimizer on each call.
        /// </summary>
        private LevenbergMarquardtSolver nonlinearSolver = new LevenbergMarquardtSolver();
        private TrigonometricSumModel model = new TrigonometricSumModel();
        private List<Vector<double>> iterations = new List<Vector<double>>();
        private SolverOptions solverOptions = new SolverOptions(true, 0.0001, 0.0001, 50, new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { 1.8, 1.2 }));
        private Vector<double> datasetDataX;
        private Vector<double> datasetDataY;
        #endregion 

        #region " New "
        public Fitting()
        {
        }
        #endregion 

        #region " Public Methods "
        /// <summary>
        /// dataY must hold at least dataX.Length values or the copy throws; extra y values are
        /// ignored. Values are copied, so later changes to the caller's arrays do not reach the
        /// stored data set.
        /// </summary>
        public void Fit(double[] dataX, double[] dataY)
        {
            datasetDataX = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(dataX.Length);
            datasetDataY = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(dataY.Length);
            for (int i = 0; i < dataX.Length; i++)
            {
                datasetDataX[i] = dataX[i];
                datasetDataY[i] = dataY[i];
            }
            // Cleared before each estimate so the list holds no entries from an earlier call.
            iterations.Clear();
            // Estimate the solution
            nonlinearSolver.Estimate(model, solverOptions, dataX.Length, datasetDataX, datasetDataY, ref iterations);
        }

        /// <summary>
        /// Implements Levenberg-Marquardt optimization algorithm to obtain best fit parameters.
        /// </summary>
        /// <param name="xData">XData set to be fitted</param>
        /// <param name="yData">YData set to be fitted</param>
        /// <param name="CurveType">Type of the dataset</param>
        /// <param name="PeakPosition">Index of approximate peak position</param>
        /// <param name="Quality">Quality setting for LM optimizer: default is low</param>
        /// <param name="range">range in channels for LM optimizer: default is -1 (not used)</param>
        /// <param name="initialWidth">starting value for width of LM framework: default is 5</param>
        /// <param name="initialHeight">starting value for center of Height: default is 1000</param>
        /// <returns></returns>
        public Calculation_Result CalcSingleCurve(double[] xData, double[] yData, CurveType CurveType, int PeakPosition, Quality Quality = VistaControl.Library.Math.CurveFitting.Quality.Low, int range = -1, double initialWidth = 5, double initialHeight = 1000)
        {
            // Any exception, such as a peak index outside the window or empty input, makes the
            // method return null, so callers must check the result.
            try
            {
                int len = xData.Length;           // if no range the length og the LM range is the same as th input length
                int startIndex = 0;               // if no range the start is at index 0
                int stopIndex = xData.Length - 1; // if no range the stop is at the last input index

                // A non-negative range keeps PeakPosition ± range. Example: PeakPosition 10, range
                // 3 gives indices 7 to 13; range 0 keeps only the peak index.
                if (range > -1)                   // if range is given we only take a specif range as input set for curve fitting
                {
                    startIndex = PeakPosition - range;
                    stopIndex = PeakPosition + range;
                }

                // Clamping keeps the window inside the input near the edges. Example: PeakPosition
                // 1, range 3 gives indices 0 to 4.
                startIndex = System.Math.Max(startIndex, 0);
                stopIndex = System.Math.Min(stopIndex, xData.Length - 1);

                xData = Arrays.Crop(xData, startIndex, stopIndex);
                yData = Arrays.Crop(yData, startIndex, stopIndex);

                // Recomputed after cropping because the width upper bound below is len / 2, an
                // integer division. Example: 7 points give an upper width bound of 3.
                len = xData.Length;

                Vector<double> xData_ = MathNet.Numerics.LinearAlgebra.CreateVector.Dense(xData);
                Vector<double> yData_ = MathNet.Numerics.LinearAlgebra.CreateVector.Dense(yData);

                // PeakPosition indexes the full input, so it is shifted by startIndex into the
                // cropped arrays. The starting center and height come from the measured point at
                // the peak.
                double Position_Start = xData[PeakPosition - startIndex];
                initialHeight = yData[PeakPosition - startIndex];


                // The offset starts at 0 and is marked constant below, so the fit keeps it at 0.
                double offset__ = 0;

                // Any curve type other than the two below leaves this null.
                Func<Vector<double>, Vector<double>, Vector<double>> FitDataFunction = null;

                switch (CurveType)
                {
                    case VistaControl.Library.Math.CurveFitting.CurveType.Gaussian:
                        FitDataFunction = this.GaussianModel;
                        break;
                    case VistaControl.Library.Math.CurveFitting.CurveType.Lorenzian:
                        FitDataFunction = this.LorenzianModel;
                        break;
                }


                // These values apply only when Quality matches none of the cases. In MathNet's
                // constructor order they are the gradient, step and function tolerances; smaller
                // values and more iterations give a tighter but slower fit.
                double epsilon1_ = 0.0001;
                double epsilon2_ = 0.001;
                double epsilon3_ = 0.01;
                int maxIterations_ = 1000;

                switch (Quality)
                {
                    case VistaControl.Library.Math.CurveFitting.Quality.Low:
                        epsilon1_ = 0.1;
                        epsilon2_ = 0.1;
                        epsilon3_ = 0.1;
                        maxIterations_ = 50;
                        break;
                    case VistaControl.Library.Math.CurveFitting.Quality.Medium:
                        epsilon1_ = 0.000001;
                        epsilon2_ = 0.0001;
                        epsilon3_ = 0.001;
                        maxIterations_ = 2000;
                        break;
                    case VistaControl.Library.Math.CurveFitting.Quality.High:
                        epsilon1_ = 0.000000000000001;
                        epsilon2_ = 0.000000000000001;
                        epsilon3_ = 0.000000000000001;
                        maxIterations_ = 5000;
                        break;
                }

                var AdaptedFunction = MathNet.Numerics.Optimization.ObjectiveFunction.NonlinearModel(FitDataFunction, xData_, yData_);
                var nlls = new MathNet.Numerics.Optimization.LevenbergMarquardtMinimizer(0.001, epsilon1_, epsilon2_, epsilon3_, maxIterations_);
                // Start, lower and upper vectors share the order center, height, width, offset,
                // the same order the models read from p. The center is bounded by the first and
                // last x of the window, height and offset by 0 and the largest y, width by 0 and
                // len / 2.
                var xResult = nlls.FindMinimum(AdaptedFunction, new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { Position_Start, initialHeight, initialWidth, offset__ }),
                                                                new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { xData.First(), 0, 0, 0 }),
                                                                new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[] { xData.Last(), yData.Max(), len / 2, yData.Max() }),
                                                                null,
                                                                new List<bool> { false, false, false, true }); // the last list of boolean values [false, false, false, true] set the information whether the parameter vector is varied (false) or held constant (true)

                // ValueAtMinimum is the objective value MathNet reports at the found point.
                var cr = new Calculation_Result()
                {
                    CurveType = CurveType,
                    ValueAtMinimum = xResult.ModelInfoAtMinimum.Value
                };

                // Bounds are read back from the minimizer so the result shows the limits the fit
                // used.
                cr.Position = new ComponentParameter()
                {
                    Value = xResult.MinimizingPoint[0],
                    MinValue = nlls.LowerBound[0],
                    MaxValue = nlls.UpperBound[0],
                    IsFixed = false
                };

                cr.Height = new ComponentParameter()
                {
                    Value = xResult.MinimizingPoint[1],
                    MinValue = nlls.LowerBound[1],
                    MaxValue = nlls.UpperBound[1],
                    IsFixed = false
                };

                cr.Width = new ComponentParameter()
                {
                    Value = xResult.MinimizingPoint[2],
                    MinValue = nlls.LowerBound[2],
                    MaxValue = nlls.UpperBound[2],
                    IsFixed = false
                };

                // Marked fixed to match the true flag passed to FindMinimum.
                cr.Offset = new ComponentParameter()
                {
                    Value = xResult.MinimizingPoint[3],
                    MinValue = nlls.LowerBound[3],
                    MaxValue = nlls.UpperBound[3],
                    IsFixed = true
                };

                return cr;

            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Get calculated y Data from a calculation result and a start and stop point with xData given
        /// </summary>
        /// <param name="calcResult">Calculation result set of calculated curve </param>
        /// <param name="xData">Output xData of the computed curve</param>
        /// <returns>calculated yData array</returns>
        public double[] GetCurveIntensities(Calculation_Result calcResult, double[] xData)
        {
            // calcResult must not be null; CalcSingleCurve returns null when fitting fails. The
            // curve is evaluated at the given x points, which need not be the fitted ones.
            Vector<double> xData_ = MathNet.Numerics.LinearAlgebra.CreateVector.Dense(xData);

            // Order must match p[0..3] in the model functions: center, height, width, offset.
            double[] estimate_ = new double[] { calcResult.Position.Value, calcResult.Height.Value, calcResult.Width.Value, calcResult.Offset.Value };

            switch (calcResult.CurveType)
            {
                case VistaControl.Library.Math.CurveFitting.CurveType.Gaussian:

                    return this.GaussianModel(MathNet.Numerics.LinearAlgebra.CreateVector.Dense(estimate_), xData_).ToArray();

                case VistaControl.Library.Math.CurveFitting.CurveType.Lorenzian:

                    return this.LorenzianModel(MathNet.Numerics.LinearAlgebra.CreateVector.Dense(estimate_), xData_).ToArray();

            }
            // Reached for any curve type other than Gaussian and Lorentzian.
            return null;
        }



        #endregion 

        #region " Gaussian and Lorenzian Models "
        /// <summary>
        /// Calls the gaussian function. To be used in Lvemberg-Marquardt-Optimizer for fitting. The components Height, Width and Offset are representing the arguments list 
        /// to be used in computations. Incorporation the components leads to a more user-friendly approach.
        /// </summary>
        /// <param name="p">Vector of data value of dependent value</param>
        /// <param name="x">Vector of data value of independent value</param>
        /// <returns>double gaussValue</returns>
        /// 
        private Vector<double> GaussianModel(Vector<double> p, Vector<double> x)
        {
            // y = offset + (height - offset) * exp(-(x - center)^2 / (2 * width^2)), so the curve
            // equals height at the center, not offset plus height. Example: center 10, height 100,
            // width 2, offset 0, x 12 gives 100 * e^-0.5 ≈ 60.65. Width 0 gives NaN at x equal to
            // center and offset elsewhere.
            Vector<double> y = MathNet.Numerics.LinearAlgebra.CreateVector.Dense<double>(x.Count);


            // asigning single parameres to resemble local variables
            double center = p[0];
            double height = p[1];
            double width = p[2];
            double offset = p[3];


            // Each iteration writes only its own y[i] and only reads p and x, so the parallel loop
            // needs no locking.
            System.Threading.Tasks.Parallel.For(0, x.Count, (i) =>
            {
                double i_ = x[i];

                y[i] = offset + (height - offset) * System.Math.Pow(System.Math.E, -System.Math.Pow(i_ - center, 2) / (2 * width * width));
            });



            return y;
        }

        /// <summary>
        /// Calls the lorenzian function. To be used in Lvemberg-Marquardt-Optimizer for fitting. The components Height, Width and Offset are representing the arguments list 
        /// to be used in computations. Incorporation the components leads to a more user-friendly approach.
        /// (Source: http://www.originlab.com/doc/LabTalk/ref/Lorentz-func)
        /// </summary>
        /// <param name="p">Vector of data value of dependent value</param>
        /// <param name="x">Vector of data value of independent value</param>
        /// <returns>double gaussValue</returns>
        private Vector<double> LorenzianModel(Vector<double> p, Vector<double> x)
        {
            // y = offset + height * width^2 / (4 * ((x - center)^2 + (width / 2)^2)), which peaks
            // at offset + height and falls by half of height at center ± width / 2. Example: width
            // 2, height 100, offset 0, x one unit from center gives 100 / 4 * 4 / 2 = 50.
            Vector<double> y = MathNet.Numerics.LinearAlgebra.CreateVector.Dense<double>(x.Count);

            // asigning single parameres to resemble local variables
            double center = p[0];
            double height = p[1];
            double width = p[2];
            double offset = p[3];

            System.Threading.Tasks.Parallel.For(0, x.Count, (i) =>
            {
                double i_ = x[i];

                double divisor = System.Math.Pow((center - i_), 2) + System.Math.Pow(0.5 * width, 2);

                // The divisor is 0 only when x equals center and width is 0; that entry then keeps
                // its initial 0, without the offset.
                if (divisor != 0)
                    y[i] = offset + height / 4 * System.Math.Pow(width, 2) / divisor;
            });


            return y;
        }
        #endregion
    }



    /// <summary>
    /// Fit result; ValueAtMinimum is the objective value at the fitted parameters.
    /// </summary>
    public class Calculation_Result : Component
    {
        public double ValueAtMinimum { get; set; }
    }

    public class Component : System.Windows.DependencyObject
    {
        public CurveType CurveType = VistaControl.Library.Math.CurveFitting.CurveType.Lorenzian;

        public ComponentParameter Position = new ComponentParameter();
        public ComponentParameter Width = new ComponentParameter();
        public ComponentParameter Height = new ComponentParameter();
        /// <summary>
        /// Defaults to fixed at 0, the same constant offset CalcSingleCurve holds during fitting.
        /// </summary>
        public ComponentParameter Offset = new ComponentParameter() { Value = 0, MinValue = 0, MaxValue = 1, IsFixed = true };

    }

    /// <summary>
    /// A value together with the bounds it was fitted within; IsFixed marks a parameter held
    /// constant during the fit.
    /// </summary>
    public class ComponentParameter
    {
        public double Value = 0;
        public double MinValue = 0;
        public double MaxValue = 0;
        public bool IsFixed = false;
    }
}
