using System;
using VistaControl.Math.Curves;

namespace VistaControl.Math.NumericalMethods.MPFit
{
    /* Parameter constraints */

    public class mp_par
    {
        public int isFixed;	/* 1 = fixed; do not fit parameter */
        public int[] useLimits = new int[2]; /* 1 = use upper/lower limit, 0 = ignore */
        public double[] limits = new double[2]; /* Lower/upper limits if above */
        public string parname;       /* Name of parameter, or NULL */
        public double step;		/* Step size for finite difference */
        public double relstep;	/* Relative step size for finite difference */
        public int side;			/* Sidedness of finite difference derivative
			                   0 - one-sided derivative computed automatically
			                   1 - one-sided derivative (f(x+h) - f(x)  )/h
			                  -1 - one-sided derivative (f(x)   - f(x-h))/h
			                   2 - two-sided derivative (f(x+h) - f(x-h))/(2*h) */
        public int deriv_debug;	/* Derivative debug mode: 1 = Yes, 0 = No */

        public double deriv_reltol;    /* Relative tolerance for derivative debug printout */
        public double deriv_abstol;    /* Absolute tolerance for derivative debug printout */
        /// <summary>
        /// Each parameter carries its own curve instance; the default Base curve yields 0 from
        /// ValueAt.
        /// </summary>
        public Base Curve = new Base();

        /// <summary>
        /// Maps the bool onto the 1/0 convention the fitter reads from isFixed.
        /// </summary>
        public mp_par(bool IsFixed)
        {
            if (IsFixed) isFixed = 1; else isFixed = 0;
        }

        public mp_par() { }
    }
}
