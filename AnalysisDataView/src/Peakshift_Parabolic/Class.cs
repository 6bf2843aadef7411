/*
 * Measures, for each data point, how far a spectral peak has moved by fitting a parabola to the
 * maximum of a smoothed signal. GetValue can first reject weak points and then searches a window
 * around xPos in the current frame. When enabled, it shifts both the nominal and the found
 * position by a reference-peak offset. It returns either the shift or the absolute position in the
 * display unit. FindMaxPos finds the highest point of a moving average and refines it with the
 * vertex of a parabola through three neighbouring averaged blocks. The calibration arrays,
 * interpolations and documents it uses come from the inherited class.
 */
using System;
using System.Linq;

namespace Analysis.DataView.Peakshift_Parabolic
{
    public class Class : Peakshift_BalancePoint.Class
    {
        public Class()
        {
        }

        public override string Name
        {
            get { return "Peakshift (parabolic)"; }
        }

        /* Create the settings-control containing commands. */
        internal ClassControl control = new ClassControl();

        public override PeldaRa.Library.PlugInSystem.AnalysisDataViewUIBase SettingsControl
        {
            get
            {
                return control;
            }
        }

        public override bool Exit(PeldaRa.Document.Document sourceDocument, PeldaRa.Document.Document resultDocument)
        {
            // The result is labelled as a shift, and its data label is taken from the source
            // document's x calibration.
            resultDocument.Label = "Peakshift";
            resultDocument.DataLabel = sourceDocument.xCalibration.GetAutoLabel();

            return true;
        }

        public override double GetValue(PeldaRa.Document.Frame frame, int xPos, int yPos, int xDest, int yDest)
        {
            // Without a parent document, 0 is returned rather than NaN.
            if (ParentDocument == null)
                return 0;

            if (DestinationDocument != null)
                DestinationDocument.ChildDocuments.Clear();



            // Points whose value at (xPos, yPos) is at or below the threshold become NaN before
            // any peak search.
            if (Global.Settings.Parabolic.UseIntegralThreshold)
            {
                if (frame.GetValueAt(xPos, yPos, double.NaN) <= Global.Settings.Parabolic.IntegralThreshold)
                    return double.NaN;
            }

            double posReferenceStart = ParentDocument.Frames[0].GetPeakShiftPixelPosition(xPos, yPos);
            double posCurrentStart = frame.GetPeakShiftPixelPosition(xPos, yPos);
            // The search window is xPos ± CalcRange, clamped to the calibration array. For
            // example, xPos 5 with CalcRange 20 on a 100-point array gives indices 0 to 25. The
            // calibration values at those indices become the x bounds passed to FindMaxPos.
            int calcStart = Math.Max(0, xPos - Global.Settings.Parabolic.CalcRange);
            int calcEnd = Math.Min(this.xCalibArray.Length - 1, xPos + Global.Settings.Parabolic.CalcRange);
            int integrate = Global.Settings.Parabolic.CalcIntegral;

            sResult r1 = FindMaxPos(ParentDocument.Frames[0], xCalibArray[calcStart], xCalibArray[calcEnd], Global.Settings.Parabolic.CalcThreshold, calcStart - integrate, integrate);            
            sResult r2 = FindMaxPos(frame, xCalibArray[calcStart], xCalibArray[calcEnd], Global.Settings.Parabolic.CalcThreshold, calcStart - integrate, integrate);
            // The nominal position is the calibration value at xPos, in the calibration unit, and
            // the current position is the fitted peak; both are converted to the display unit
            // below.
            double positionReference = ParentDocument.xCalibration.ValueArray[xPos];
            double positionCurrent = r2.MaxPos;

            if (Global.Settings.Parabolic.UseReference)
            {
                // The entered reference position is converted from the display unit to the
                // calibration unit, mapped back to a pixel, replaced by the frame's stress point
                // there and mapped forward again. The difference from the entered value is
                // subtracted from both positions, so a drift of the reference peak cancels out.
                double stressPointTrans = PeldaRa.Library.Math.Conversion.ChangeUnit(Global.Settings.Parabolic.ReferencePosition, ParentDocument.xCalibration.DisplayUnit, ParentDocument.xCalibration.Unit, ParentDocument.xCalibration.LaserWave);
                double stressPointTrans2 = interpolationBackwards.GetValue(stressPointTrans, false);
                stressPointTrans2 = frame.GetStressPoint((int)stressPointTrans2, yPos);  // workaround
                double stressPointDest2 = interpolation.GetValue(stressPointTrans2, false);
                double diff = stressPointTrans - stressPointDest2;

                positionReference = positionReference - diff;
                positionCurrent = positionCurrent - diff;
            }
            
            // Mode 0 returns the current position minus the nominal position in the display unit,
            // and any other mode returns the current position alone. An infinite difference yields
            // NaN.
            if (Global.Settings.Parabolic.modeIndex == 0)
            {
                if (double.IsInfinity(positionCurrent - positionReference))
                    return double.NaN;
                else
                {
                    double pos1 = PeldaRa.Library.Math.Conversion.ChangeUnit(positionCurrent, ParentDocument.xCalibration.Unit, ParentDocument.xCalibration.DisplayUnit, ParentDocument.xCalibration.LaserWave);
                    double pos2 = PeldaRa.Library.Math.Conversion.ChangeUnit(positionReference, ParentDocument.xCalibration.Unit, ParentDocument.xCalibration.DisplayUnit, ParentDocument.xCalibration.LaserWave);

                    return pos1 - pos2;
                }
            }
            else
            {
                double pos1 = PeldaRa.Library.Math.Conversion.ChangeUnit(positionCurrent, ParentDocument.xCalibration.Unit, ParentDocument.xCalibration.DisplayUnit, ParentDocument.xCalibration.LaserWave);
                return pos1;
            }

        }


        /// <summary>
        /// Returns the x of the highest point in [startx, endx], together with the largest and
        /// smallest smoothed values found there. The scan starts integrate samples before
        /// startindex, clamped to 0; GetValue has already subtracted integrate once. This lets the
        /// moving average fill up before the window begins.
        /// </summary>
        private sResult FindMaxPos(PeldaRa.Document.Frame frame, double startx, double endx, double threshold,int startindex, int integrate)
        {
            double sumx = 0;
            double sumy = 0;
            double x;
            double y = 0;
            double ymax = 0;
            double ymin = Double.MaxValue;
            int xy_max = 0;
            double xMax = 0;
            double[] argx = ParentDocument.xCalibration.GetArray(PeldaRa.Library.Math.Unit.Pixel);
            double[] argy = frame.Data;
            int argCount = argx.Length;

            // Data selection
            startindex = startindex - integrate;
            startindex = Math.Max(0, startindex);
            int average_count = 0;
            int index1 = 0;

            for (int i = startindex; i < argCount; i++)
            {
                // For integrate > 1, a running sum keeps the last integrate samples. Nothing is
                // evaluated until integrate samples have been summed; after that, each step adds
                // sample i and drops sample i - integrate, so x and y are averages over i -
                // integrate + 1 .. i. With integrate 3, the first evaluated point is at startindex
                // + 2 and averages startindex to startindex + 2.
                if (integrate > 1)
                {
                    sumy += argy[i];
                    sumx += argx[i];

                    // Average old data.
                    average_count++;
                    if (average_count >= integrate)
                    {
                        if(average_count > integrate)
                        {
                            sumy -= argy[i - integrate];
                            sumx -= argx[i - integrate];
                        }
                        
                        x = sumx / integrate;
                        y = sumy / integrate;
                    }
                    else
                        continue;
                }
                else
                {
                    x = argx[i];
                    y = argy[i];
                }

                if (x >= startx && x <= endx)
                {
                    // Because of >=, a later equal value replaces an earlier one. ymax starts at
                    // 0, so if no value in the window reaches 0, xy_max and xMax stay 0.
                    if (y >= ymax)
                    {
                        xy_max = i;
                        xMax = x;
                        ymax = y;
                    }
                    ymin = Math.Min(ymin, y);
                }
                

                // Stops once the sample integrate steps back lies beyond endx, that is, once the
                // averaging block has fully left the window.
                if (i-integrate >= 0 && argx[i-integrate] > endx)
                {
                    break;
                }
            }

            // No distinct peak: if the maximum is below threshold times the minimum, startx is
            // returned. With threshold 1.2 and a minimum of 100, a maximum of 110 is rejected. If
            // no point fell in the window, ymin stays at double.MaxValue, and for a positive
            // threshold this branch is taken.
            if (ymax < threshold * ymin)
                return new sResult() { MaxPos = startx, MaxValue = ymax, MinValue = ymin };
            

            // Integrate 0 skips the refinement and returns the raw sample position of the maximum;
            // integrate 1 still goes on to the parabola.
            if (integrate == 0)
            {
                return new sResult() { MaxPos = argx[xy_max], MaxValue = ymax, MinValue = ymin };
            }
            // 
            // Find max position
            //

            double y21 = 0, y22 = ymax, y23 = 0;
            // The three parabola points are adjacent, non-overlapping blocks of integrate samples.
            // The centre is the moving average ending at xy_max. The left block averages xy_max -
            // 2·integrate + 1 .. xy_max - integrate, and the right block averages xy_max + 1 ..
            // xy_max + integrate.
            double x21 = 0, x22 = xMax, x23 = 0;

                                    int pos1 = xy_max - 2 * integrate + 1;
                                        int pos2 = xy_max + 1;

                                        int index = 0;
                                        for (int i = pos1; i <= xy_max - integrate; i++)
                                        { 
                                            // Indices before the start of the data are skipped, so
                                            // the left block may average fewer samples. If none
                                            // remain, x21 falls back to the peak sample's x and
                                            // y21 stays 0.
                                            if (i < 0)
                                                continue;

                                            y21 += argy[i];
                                            x21 += argx[i];
                                            index++;
                                        }
                                        
                                        if (index > 0)
                                        {
                                            x21 /= index;
                                            y21 /= index;
                                        }

                                        if (index == 0)
                                            x21 = argx[xy_max];

                                        index1 = 0;
                                        for (int i = pos2; i <= xy_max + integrate; i++)
                                        {
                                            // The right block is likewise cut at the end of the
                                            // data, with the same fallback for x23 when it is
                                            // empty.
                                            if (i >= argCount)
                                                break;
                                            
                                            y23 += argy[i];
                                            x23 += argx[i];
                                            index1++;
                                        }
                                        if (index1 > 0)
                                        {
                                            x23 /= index1;
                                            y23 /= index1;
                                        }

                                        if (index1 == 0)
                                            x23 = argx[xy_max];

                                        // The fit is abandoned, and startx returned, if the centre
                                        // is lower than either neighbour or if the vertex
                                        // denominator below would be zero.
                                        if (y22 < y21 || y22 < y23 || (2.0 * (x22 * (y23 - y21) - x21 * (y23 - y22) - x23 * (y22 - y21))) == 0)
                                            return new sResult() { MaxPos = startx, MaxValue = ymax, MinValue = ymin };

                                        double aparam = (x21 * (y22-y23)+x22*(y23-y21)+x23*(y21-y22))/((x21-x22)*(x21-x23)*(x23-x22));
                                        double bparam = (x21*x21*(y22-y23)+x22*x22*(y23-y21)+x23*x23*(y21-y22))/((x21-x22)*(x21-x23)*(x22-x23));
                                        double cparam = y23 - x23 * x23 * aparam - x23 * bparam;

                                        // This is the vertex of the parabola through the three
                                        // points. For (0,1), (1,3), (2,2) the numerator is 1·1 − 0
                                        // − 4·2 = −7 and the denominator is 2·(1·1 − 0 − 2·2) =
                                        // −6, so posx = 7/6 ≈ 1.17.
                                        double posx = (x22 * x22 * (y23 - y21) - x21 * x21 * (y23 - y22) - x23 * x23 * (y22 - y21)) / (2.0 * (x22 * (y23 - y21) - x21 * (y23 - y22) - x23 * (y22 - y21)));
                                        double posy = aparam * posx * posx + bparam * posx + cparam;

                                        // MaxValue is the largest averaged value, not the height
                                        // of the fitted parabola.
                                        return new sResult() { MaxPos = posx, MaxValue=ymax, MinValue=ymin};                                                      
        }
    }
}
