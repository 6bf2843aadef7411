using System;
using System.Linq;

namespace VistaControl.Math.NumericalMethods.MPFit
{
    /* Results structure: meant to be passed to mpfit by reference.
	The result structure from the previous fit can be passed back
	to mpfit for another fitting attempt, starting with the
	previously determined best parameters.
	If used in this way, the contents of the structure must not
	be changed by the user.
	*/

    public class mp_result
    {
        public double bestnorm;/* Final chi^2 */
        public double orignorm;	/* Starting value of chi^2 */
        public int niter;		/* Number of iterations */
        public int nfev;		/* Number of function evaluations */
        public int status;		/* Fitting status code */

        public int npar;		/* Total number of parameters */
        public int nfree;		/* Number of free parameters */
        public int npegged;		/* Number of pegged parameters */
        public int nfunc;		/* Number of residuals (= num. of data points) */

        public double[] resid;	/* Final residual vector */
        public double[] xerror;	/* Final parameter uncertainties (1-sigma) */
        public double[] covar;	/* Final parameter covariance matrix */
        public string version;	/* MPFIT version string */

        /// <summary>
        /// Only xerror is allocated here; resid and covar stay null until filled, so callers must
        /// check them before use.
        /// </summary>
        public mp_result(int numParameters)
        {
            xerror = new double[numParameters];
        }
    }
}
