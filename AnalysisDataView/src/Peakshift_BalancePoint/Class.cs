/*
 * Measures the peak shift at each pixel from the balance point that GetStressPoint finds in a
 * frame, compared with the balance point of the document's first frame. Init builds a linear map
 * from one-based pixel index to calibration value plus the inverse map, and stores the calibrated
 * position of the peak found near xPosRef. GetValue runs both balance points through the map, can
 * move both by a reference correction, and returns either their difference or the absolute
 * position. Either way the result is converted from nanometres into the calibration's display
 * unit.
 */
using System.Collections.Generic;
using System.Windows;
using PeldaRa.Library.Math;
using PeldaRa.Library.Math.Interpolation;
using PeldaRa.Library.PlugInSystem;

namespace Analysis.DataView.Peakshift_BalancePoint
{
    public class Class : AnalysisDataViewBase
    {
        /// <summary>
        /// Calibrated position of the peak that SearchPeak finds near xPosRef in Init.
        /// </summary>
        internal double peakShiftCursorPosition;
        internal ClassControl control = new ClassControl();
        internal Linear interpolation = new Linear();
        internal Linear interpolationBackwards = new Linear();
        internal double[] xCalibArray = null;

        public Class()
        {
        }

        public override string Name
        {
            get
            {
                return "Peakshift (balance point)";
            }
        }

        public override AnalysisDataViewUIBase SettingsControl
        {
            get
            {
                return control;
            }
        }

        public override bool Init(PeldaRa.Document.Document parentDocument, int xPosRef)
        {
            // Assigned before the null check, so a null document also clears it and GetValue then
            // returns 0.
            ParentDocument = parentDocument;
            if (parentDocument == null) return false;

            interpolation = new Linear();
            xCalibArray = parentDocument.GetCalibrationArray();
            List<Point> pointList = new List<Point>();
            for (int i = 0; i < xCalibArray.Length; i++)
            {
                // Pixel index i is stored as x = i + 1, so every lookup through this map uses
                // one-based pixel positions.
                pointList.Add(new Point(i + 1, xCalibArray[i]));
            }
            if (!interpolation.Initialize(pointList))
            {
                // A failed initialisation leaves interpolation null, yet Init still returns true.
                interpolation = null;
            }
            else
            {
                interpolationBackwards = new Linear();
                for (int i = 0; i < xCalibArray.Length; i++)
                {
                    // The same pairs with the axes swapped turn a calibration value back into a
                    // one-based pixel position.
                    interpolationBackwards.Points.Add(new Point(xCalibArray[i], i + 1));
                }
                interpolationBackwards.Initialize();

                int posIndex = parentDocument.SearchPeak(xPosRef, 0);
                // The peak index is zero-based, hence the + 1 before the lookup.
                peakShiftCursorPosition = interpolation.GetValue(posIndex + 1);
            }
            return true;
        }

        public override double GetValue(PeldaRa.Document.Frame frame, int xPos, int yPos, int xDest, int yDest)
        {
            if (ParentDocument == null) return 0;

            //clear peakposition documents
            if ((DestinationDocument != null)) DestinationDocument.ChildDocuments.Clear();

            //use integral threshold to avoid erroneous peak locations when there is no sufficient signal
            if (Global.Settings.Peakshift.UseIntegralThreshold)
            {
                // Below the threshold the pixel gets NaN instead of a peak position.
                if (frame.GetValueAt(xPos, yPos) <= Global.Settings.Peakshift.IntegralThreshold)
                {
                    return double.NaN;
                }
            }

            // Frame 0 is the reference against which every frame's shift is measured.
            double balancePointPositionReference = ParentDocument.Frames[0].GetStressPoint(xPos, yPos);
            double balancePointPosition = frame.GetStressPoint(xPos, yPos);

            double valueRef = interpolation.GetValue(balancePointPositionReference);
            double value = interpolation.GetValue(balancePointPosition);

            //calculate reference in calibration units
            if (Global.Settings.Peakshift.UseReference)
            {
                //the reference position according to the cursor in xPos relative position
                double refInUserUnit = Global.Settings.Peakshift.ReferencePosition;
                double refInCalibrationUnit = PeldaRa.Library.Math.Conversion.ChangeUnit(refInUserUnit, ParentDocument.xCalibration.DisplayUnit, ParentDocument.xCalibration.Unit, ParentDocument.xCalibration.LaserWave);
                // Finds the pixel where the user's reference position should sit, then the balance
                // point measured near that pixel in this frame.
                double refPixel = interpolationBackwards.GetValue(refInCalibrationUnit);

                refPixel = frame.GetStressPoint((int)refPixel, yPos);
                double refBalancePos = interpolation.GetValue(refPixel);

                // diffRef is how far the measured reference lies from its expected value; for
                // example an expected 500.0 and a measured 500.4 give diffRef = -0.4, so both
                // values move up by 0.4.
                double diffRef = refInCalibrationUnit - refBalancePos;
                valueRef = valueRef - diffRef;
                value = value - diffRef;
            }

            if (Global.Settings.Peakshift.modeIndex == 0) //relative (Stokes)
            {
                // An infinite difference, for example from an interpolation outside its range,
                // gives NaN instead of a result.
                if (double.IsInfinity(value - valueRef))
                {
                    return double.NaN;
                }
                else
                {
                    // Both positions are treated as nanometres and converted to the display unit
                    // before subtracting, so the shift is expressed in that unit.
                    double wave2 = PeldaRa.Library.Math.Conversion.ChangeUnit(value, PeldaRa.Library.Math.Unit.Nanometer, ParentDocument.xCalibration.DisplayUnit, ParentDocument.xCalibration.LaserWave);
                    double wave1 = PeldaRa.Library.Math.Conversion.ChangeUnit(valueRef, PeldaRa.Library.Math.Unit.Nanometer, ParentDocument.xCalibration.DisplayUnit, ParentDocument.xCalibration.LaserWave);
                    return wave2 - wave1;
                }
            }
            else //absolute
            {
                return PeldaRa.Library.Math.Conversion.ChangeUnit(value, PeldaRa.Library.Math.Unit.Nanometer, ParentDocument.xCalibration.DisplayUnit, ParentDocument.xCalibration.LaserWave);
            }
        }
    }
}
