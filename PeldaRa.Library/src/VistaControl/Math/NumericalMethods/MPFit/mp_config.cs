using System;
using System.Linq;

namespace VistaControl.Math.NumericalMethods.MPFit
{
    /* General input parameters for MPFIT */

    public class mp_config
    {
        public double ftol;		/* Relative chi-square convergence criterium  */
        public double xtol;		/* Relative parameter convergence criterium  */
        public double gtol;		/* Orthogonality convergence criterium  */
        public double epsfcn;		/* Finite derivative step size  */
        public double stepfactor;	/* Initial step bound  */
        public double covtol;		/* Range tolerance for covariance calculation  */
        public int maxiter;		/* Maximum number of iterations.  If maxiter == MP_NO_ITER,
			                   then basic error checking is done, and parameter
			                   errors/covariances are estimated based on input
			                   parameter values, but no fitting iterations are done. */
        public int maxfev;		/* Maximum number of function evaluations, or 0 for no limit */
        public int nprint;		/* Default: 1 */
        public int douserscale;	/* Scale variables by user values?
                                        1 = yes, user scale values in diag;
                                        0, NULL = no, variables scaled internally
                                        (Default) */
        public int nofinitecheck;	/* Disable check for infinite quantities from user?
                                        1 = do not perform check
                                        0 = perform check (default) */

        public static mp_config FromDefault()
        {
            // Every tolerance below is set explicitly, so a field added later stays 0 unless it is
            // also set here.
            mp_config config = new mp_config();
            config.ftol = 1e-10;
            config.xtol = 1e-10;
            config.gtol = 1e-10;
            config.stepfactor = 100;
            config.nprint = 1;
            // Roughly the double-precision machine epsilon, the smallest step the
            // finite-difference scheme is given by default.
            config.epsfcn = 2.220446e-16;
            config.maxiter = 200;
            config.douserscale = 0;
            // 0 means no limit on function evaluations, so only maxiter bounds the run.
            config.maxfev = 0;
            config.covtol = 1e-14;
            config.nofinitecheck = 0;
            return config;
        }
    }
}
