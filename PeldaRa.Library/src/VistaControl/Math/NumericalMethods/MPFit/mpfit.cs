/*
 * MPFIT user-function form: parameters a in, residuals to fvec, derivatives to dvec, private data
 * prv.
 */
using System.Collections.Generic;

namespace VistaControl.Math.NumericalMethods.MPFit
{
    public delegate int mp_func(double[] a, double[] fvec, IList<double>[] dvec, object prv);
}
