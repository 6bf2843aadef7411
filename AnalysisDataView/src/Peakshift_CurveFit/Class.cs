/*
 * Measures peak shift by fitting one Gaussian, plus a constant offset, across row 0 of a frame
 * with the LMFit Levenberg–Marquardt solver. Init builds the pixel-to-calibration map and its
 * inverse, and resets the stored reference position. GetValue fits a peak starting at xPos and
 * keeps the first fitted centre after Init as the reference. It returns the shift of each later
 * fit from that reference, or the fitted position, converted from nanometres into the display
 * unit. Calc and Optimize leave their result in the shared field p, which GetValue reads, so the
 * fit and the read run together under a lock.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General;
using PeldaRa.Library.Math;
using PeldaRa.Library.Math.Curves;
using PeldaRa.Library.Math.Interpolation;
using PeldaRa.Library.Math.NumericalMethods;
using PeldaRa.Library.PlugInSystem;
using VistaControl.Math.NumericalMethods.MPFit;

namespace Analysis.DataView.Peakshift_CurveFit
{
    public class Class : AnalysisDataViewBase
    {
        internal double peakShiftCursorPosition;
        internal ClassControl control = new ClassControl();
        internal Linear interpolation = new Linear();
        internal Linear interpolationBackwards = new Linear();
        /// <summary>
        /// Lock object that keeps one fit and its read of p together.
        /// </summary>
        private string DataLock = "";

        public Class()
        {
        }

        private void Calc(PeldaRa.Document.Frame frame, double PixelPosition, double WidthPixels, double Height)
        {
            int i = 0;
            // Four fit parameters: p[0] is the offset, then the centre, width and height of the
            // single curve (indices 1 to 3 with i = 0).
            mp_par[] pars = new mp_par[4];
            for (i = 0; i < pars.Length; i++) pars[i] = new mp_par();

            double offset = 0;

            List<double[]> parameters = new List<double[]>();
            parameters.Add(new double[4]);
            i = 0;
            // The centre may move at most 10 pixels either side of the starting guess, and width
            // and height are kept non-negative.
            pars[i * 3 + 1].limits[0] = PixelPosition - 10;
            pars[i * 3 + 1].useLimits[0] = 1;
            pars[i * 3 + 1].limits[1] = PixelPosition + 10;
            pars[i * 3 + 1].useLimits[1] = 1;
            pars[i * 3 + 2].limits[0] = 0;
            pars[i * 3 + 2].useLimits[0] = 1;
            pars[i * 3 + 3].limits[0] = 0;
            pars[i * 3 + 3].useLimits[0] = 1;

            // Element 0 is not copied into p; Optimize takes only elements 1 to 3 of each entry.
            parameters[i][0] = 0;
            parameters[i][1] = PixelPosition;
            parameters[i][2] = WidthPixels;
            parameters[i][3] = Height - offset;

            // The fitted values end up in the field p, which GetValue reads after this call.
            double[] p_local = Optimize(frame, 0, parameters, pars, CurveType.Gauss);
            offset = p_local[0];
        }

        private double[] p = null;
        private double[] Optimize(PeldaRa.Document.Frame frame, double offset, List<double[]> parameters, mp_par[] pars, CurveType curveType = CurveType.Gauss)
        {
            if (frame == null) return null;
            // Every column of row 0 is fitted; xEnd is exclusive in Function.
            int xStart = 0;
            int xEnd = frame.xDim;

            double[] X = new double[frame.xDim];
            double[] Y = new double[frame.xDim];
            double[] ey = new double[frame.xDim];
            double maximum = double.MinValue;
            for (int i = 0; i < frame.xDim; i++)
            {
                // One-based X values match the one-based pixel axis of the interpolation maps.
                X[i] = i + 1;
                Y[i] = frame.GetValueAt(i, 0) - offset;
                if (Y[i] > maximum) maximum = Y[i];
                // Every point gets the same uncertainty of 0.5.
                ey[i] = 0.5;
            }
            CustomUserVariable vars = new CustomUserVariable();
            vars.X = X;
            vars.Y = Y;
            vars.Ey = ey;
            vars.xStart = xStart;
            vars.xEnd = xEnd;
            vars.type = curveType;

            // Layout: p[0] is the offset, then three values per curve; one curve gives a length of
            // 4.
            p = new double[parameters.Count * 3 + 1];
            int cnt = 0;
            p[cnt++] = 0;
            for (int i = 0; i < parameters.Count; i++)
            {
                double[] aPar = parameters[i];
                p[cnt++] = aPar[1];
                p[cnt++] = aPar[2];
                p[cnt++] = aPar[3];
            }

            mp_result result = new mp_result(p.Length);
            DateTime now = DateTime.Now;

            mp_config config = new mp_config();
            config.maxiter = 50;
            config.maxfev = 200;

            // The solver refines p in place, and Optimize returns that same array.
            int status = LMFit.Solve(Function, frame.xDim, p.Length, p, pars, null, vars, ref result);

            TimeSpan localTimer = DateTime.Now.Subtract(now);
            return p;
        }

        /// <summary>
        /// Fills dy with the residual for each point: the data minus the offset minus the sum of
        /// all curves; with four parameters count is (4 - 1) / 3 = 1 curve.
        /// </summary>
        private static int Function(double[] p, double[] dy, System.Collections.Generic.IList<double>[] dvec, object vars, CurveType Type)
        {
            int i;
            CustomUserVariable mod = (CustomUserVariable)vars;
            double[] ydat = mod.Y;
            for (i = mod.xStart; i < mod.xEnd; i++)
            {
                dy[i] = ydat[i] - p[0];
                int count = (p.Length - 1) / 3;
                for (int opar = 0; opar < count; opar++)
                {
                    int pStart = opar * 3 + 1;
                    // The curve is evaluated at the one-based X value set up in Optimize.
                    dy[i] -= Methods.GetValue(mod.X[i], p[pStart], p[pStart + 1], p[pStart + 2], mod.type);
                }
            }
            return 0;
        }

        public override string Name
        {
            get
            {
                return "Peakshift (Curve-Fit)";
            }
        }

        /// <summary>
        /// Returns false for this fitting view.
        /// </summary>
        public override bool AutoUpdate
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Fitted centre of the first GetValue call since Init; null until then.
        /// </summary>
        private double? refStartPos = null;

        public override AnalysisDataViewUIBase SettingsControl
        {
            get
            {
                return control;
            }
        }

        public override bool Init(PeldaRa.Document.Document parentDocument, int xPosRef)
        {
            ParentDocument = parentDocument;
            if (parentDocument == null) return false;

            interpolation = new Linear();
            double[] xCalibArray = parentDocument.GetCalibrationArray();
            List<Point> pointList = new List<Point>();
            for (int i = 0; i < xCalibArray.Length; i++)
            {
                pointList.Add(new Point(i + 1, xCalibArray[i]));
            }
            if (!interpolation.Initialize(pointList))
            {
                interpolation = null;
            }
            else
            {
                interpolationBackwards = new Linear();
                for (int i = 0; i < xCalibArray.Length; i++)
                {
                    interpolationBackwards.Points.Add(new Point(xCalibArray[i], i + 1));
                }
                interpolationBackwards.Initialize();

                int posIndex = parentDocument.SearchPeak(xPosRef, 0);
                peakShiftCursorPosition = interpolation.GetValue(posIndex + 1);
            }
            // Clearing it makes the next fit the new reference.
            refStartPos = null;
            return true;
        }

        public override double GetValue(PeldaRa.Document.Frame frame, int xPos, int yPos, int xDest, int yDest)
        {
            if (ParentDocument == null) return 0;

            //clear peakposition documents
            if (DestinationDocument != null) DestinationDocument.ChildDocuments.Clear();

            //use integral threshold to avoid erroneous peak locations when there is no sufficient signal
            if (Global.Settings.Peakshift.UseIntegralThreshold)
            {
                if (frame.GetValueAt(xPos, yPos) <= Global.Settings.Peakshift.IntegralThreshold)
                {
                    return double.NaN;
                }
            }

            // Locking keeps another call from replacing p between Calc and the read of p[1].
            lock (DataLock)
            {
                double useXPos = xPos;

                // Starting guess: centre at xPos, width 10 pixels and height equal to the row 0
                // value at xPos.
                Calc(frame, xPos, 10, frame.GetValueAt(xPos, 0));
                double fitPosition = p[1];

                // The first fit after Init becomes the reference, so its relative shift is 0; if
                // it lands at 120.3 and a later fit at 121.1, the shift is the difference of their
                // calibrated values.
                if (!refStartPos.HasValue) refStartPos = fitPosition;

                useXPos = refStartPos.Value;

                double value1 = interpolation.GetValue(useXPos);
                double value2 = interpolation.GetValue(fitPosition);

                if (Global.Settings.Peakshift.modeIndex == 0) //relative (Stokes)
                {
                    // An infinite difference gives NaN instead of a result.
                    if (double.IsInfinity(value2 - value1))
                    {
                        return double.NaN;
                    }
                    // Both positions are converted from nanometres to the display unit before
                    // subtracting.
                    double wave2 = PeldaRa.Library.Math.Conversion.ChangeUnit(value2, PeldaRa.Library.Math.Unit.Nanometer, ParentDocument.xCalibration.DisplayUnit, ParentDocument.xCalibration.LaserWave);
                    double wave1 = PeldaRa.Library.Math.Conversion.ChangeUnit(value1, PeldaRa.Library.Math.Unit.Nanometer, ParentDocument.xCalibration.DisplayUnit, ParentDocument.xCalibration.LaserWave);
                    return wave2 - wave1;
                }
                else //absolute
                {
                    return PeldaRa.Library.Math.Conversion.ChangeUnit(value2, PeldaRa.Library.Math.Unit.Nanometer, ParentDocument.xCalibration.DisplayUnit, ParentDocument.xCalibration.LaserWave);
                }
            }
        }
    }
}
