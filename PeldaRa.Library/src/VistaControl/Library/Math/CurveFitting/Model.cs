using System;
using MathNet.Numerics.LinearAlgebra;
using System.Collections.ObjectModel;

namespace VistaControl.Library.Math.CurveFitting
{
    /// <summary>
    /// Base class for the models. The model is a function, for example
    /// a trigonometric sum, with one or more parameters to be determined.
    /// Each model consists on the function itself and the partial derivative
    /// of the function by each of the parameters.
    /// </summary>
    public abstract class Model
    {
        private readonly ReadOnlyCollection<string> parameterNames;

        /// <summary>
        /// Gets the name of the model.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the parameter names.
        /// </summary>
        /// <value>The parameter names.</value>
        public ReadOnlyCollection<string> ParameterNames
        {
            get { return parameterNames; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Model"/> class.
        /// </summary>
        /// <param name="parameterNames">Parameter names.</param>
        protected Model(string[] parameterNames)
        {
            // ReadOnlyCollection wraps the array without copying it, so later changes to the
            // passed array show through ParameterNames.
            this.parameterNames = new ReadOnlyCollection<string>(parameterNames);
        }

        /// <summary>
        /// Returns an instance of the trigonometric sum model.
        /// </summary>
        /// <returns>Returns the trigonometric sum model.</returns>
        public static Model FromType()
        {
            // Always returns the trigonometric sum model; no other type can be chosen here.
            return new TrigonometricSumModel();
        }

        /// <summary>
        /// Gets the value of the function.
        /// </summary>
        /// <param name="x">The x-value.</param>
        /// <param name="parameters">The list of coefficients of the function.</param>
        /// <param name="y">Returns the calculated y-value of the function.</param>
        public abstract void GetValue(double x, Vector<double> parameters, out double y);

        /// <summary>
        /// Gets the gradient of the function.
        /// </summary>
        /// <param name="x">The x-value.</param>
        /// <param name="parameters">The list of coefficients of the function.</param>
        /// <param name="gradient">Returns the gradient vector of the function.</param>
        public abstract void GetGradient(double x, Vector<double> parameters, ref Vector<double> gradient);

        /// <summary>
        /// Gets the residual vector, i.e. the model function value minus the data
        /// value, for the specific data set.
        /// </summary>
        /// <param name="pointCount">The number of points in the set.</param>
        /// <param name="dataX">The data set x-values.</param>
        /// <param name="dataY">The data set y-values.</param>
        /// <param name="parameters">The list of coefficients of the function.</param>
        /// <param name="residual">The resulting residual vector.</param>
        public void GetResidualVector(int pointCount, Vector<double> dataX, Vector<double> dataY,
            Vector<double> parameters, ref Vector<double> residual)
        {
            // pointCount must not exceed the lengths of dataX, dataY and residual. Only the first
            // pointCount entries are written, in place, each as model value minus data value, so a
            // positive entry means the model lies above the data.
            for (int i = 0; i < pointCount; i++)
            {
                double y;
                GetValue(dataX[i], parameters, out y);
                residual[i] = y - dataY[i];
            }
        }
    }

    /// <summary>
    /// The trigonometric model, a sum of two trigonometric functions.
    /// </summary>
    internal sealed class TrigonometricSumModel : Model
    {
        /// <summary>
        /// Gets the name of the model.
        /// </summary>
        public override string Name
        {
            // Display text only; GetValue holds the formula actually evaluated.
            get { return "y = a * cos(b * x) + b * sin(a * x)"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrigonometricSumModel"/> class.
        /// </summary>
        public TrigonometricSumModel()
            : base(new[] { "a", "b" })
        {
        }

        /// <summary>
        /// Gets the value of the function.
        /// </summary>
        /// <param name="x">The x-value.</param>
        /// <param name="parameters">Vector of parameter</param>
        /// <param name="y">The calculated y-value of the function.</param>
        public override void GetValue(double x, Vector<double> parameters, out double y)
        {
            // parameters[0] is a and parameters[1] is b, in the order of ParameterNames.
            y = parameters[0] * System.Math.Cos(parameters[1] * x) + parameters[1] * System.Math.Sin(parameters[0] * x);
        }

        /// <summary>
        /// Gets the gradien of the function.
        /// </summary>
        /// <param name="x">The x-value.</param>
        /// <param name="parameters">The coefficients of the function.</param>
        /// <param name="gradient">Returns the gradient vector of the function.</param>
        public override void GetGradient(double x, Vector<double> parameters, ref Vector<double> gradient)
        {
            // gradient must already hold at least two entries; it is written in place, one entry
            // per parameter in the same order.
            gradient[0] = System.Math.Cos(parameters[1] * x) + parameters[1] * System.Math.Cos(parameters[0] * x) * x;
            gradient[1] = -parameters[0] * System.Math.Sin(parameters[1] * x) * x + System.Math.Sin(parameters[0] * x);
        }
    }
}
