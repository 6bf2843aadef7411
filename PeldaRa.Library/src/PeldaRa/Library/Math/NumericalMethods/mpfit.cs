/*
 * Delegate in the MPFIT user-function form: parameters a, residuals written to fvec, derivatives
 * to dvec, private data, curve shape.
 */
using System;
using System.Collections.Generic;
using PeldaRa.Library.Math.Curves;

namespace PeldaRa.Library.Math.NumericalMethods
{
    public delegate int mp_func(double[] a, double[] fvec, IList<double>[] dvec, object prv, CurveType Type = CurveType.Gauss);
}
