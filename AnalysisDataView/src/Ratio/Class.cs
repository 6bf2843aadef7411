/*
 * Computes, for each row, the ratio of the signal at two configured spectral positions. Init
 * stores the parent document and converts both positions from nanometres to pixel positions in the
 * calibration array; it fails if either lies outside the array. GetValue reads both values in row
 * yPos, or the maximum near each when searching is enabled, and returns the second divided by the
 * first. The column index xPos does not affect the result.
 */
using System;

namespace Analysis.DataView.Ratio
{
    public class Class : PeldaRa.Library.PlugInSystem.AnalysisDataViewBase
    {
        public Class()
        {
        }

        public override string Name
        {
            get { return "Ratio-Calc"; }
        }

        /* Create the settings-control containing commands. */
        private ClassControl control = new ClassControl();

        public override PeldaRa.Library.PlugInSystem.AnalysisDataViewUIBase SettingsControl
        {
            get
            {
                return control;
            }
        }

        /// <summary>
        /// Pixel columns of the reference and ratio positions, fixed by Init and read on every
        /// GetValue call.
        /// </summary>
        int x1InPixel, x2InPixel;
        internal double[] xCalibArray = null;

        public override bool Init(PeldaRa.Document.Document parentDocument, int xPosRef)
        {
            base.ParentDocument = parentDocument;

            if (ParentDocument == null)
                return false;

            xCalibArray = parentDocument.GetCalibrationArray();

            double quote1 = PeldaRa.Library.Math.Conversion.ChangeUnit(Global.Settings.Ratio.Pos1, PeldaRa.Library.Math.Unit.Nanometer, PeldaRa.Library.Math.Unit.Pixel, ParentDocument.xCalibration.LaserWave);
            double quote2 = PeldaRa.Library.Math.Conversion.ChangeUnit(Global.Settings.Ratio.Pos2, PeldaRa.Library.Math.Unit.Nanometer, PeldaRa.Library.Math.Unit.Pixel, ParentDocument.xCalibration.LaserWave);

            x1InPixel = (int)PeldaRa.Library.Tools.Arrays.GetCorrectArrayPosition(xCalibArray, quote1);
            x2InPixel = (int)PeldaRa.Library.Tools.Arrays.GetCorrectArrayPosition(xCalibArray, quote2);

            // Positions outside the calibration range make Init fail, so GetValue never reads
            // outside the data.
            if ((x1InPixel < 0) || (x1InPixel >= xCalibArray.Length))
                return false;
            if ((x2InPixel < 0) || (x2InPixel >= xCalibArray.Length))
                return false;

            return true;
        }

        public override bool Exit(PeldaRa.Document.Document sourceDocument, PeldaRa.Document.Document resultDocument)
        {
            resultDocument.Label = "Ratio";
            resultDocument.DataLabel = "Referenz / Ratio-Pos.";

            return true;
        }

        public override double GetValue(PeldaRa.Document.Frame frame, int xPos, int yPos, int xDest, int yDest)
        {
            try
            {
                double val1 = frame.GetValueAt(x1InPixel, yPos, double.NaN);
                double val2 = frame.GetValueAt(x2InPixel, yPos, double.NaN);

                // When searching is enabled, the search results replace the plain readings, each
                // taken within searchRange of its column.
                if (Global.Settings.Ratio.searchEnabled)
                {
                    val1 = frame.SearchMaximum(x1InPixel, Global.Settings.Ratio.searchRange, yPos);
                    val2 = frame.SearchMaximum(x2InPixel, Global.Settings.Ratio.searchRange, yPos);
                }

                // Double division does not throw, so a zero reference gives infinity or NaN here,
                // not the catch branch's 0.
                double ratio = val2 / val1;

                return ratio;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
