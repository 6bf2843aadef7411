/*
 * Maps each pixel of a frame to an integral value, either alone or minus the integral at a
 * reference pixel in the same row. In "freeway" mode GetValue returns that value and clears the
 * destination document's child documents. In "constrain" mode Init first scans every frame of the
 * document for the largest integral at each enabled red, green, blue and gray pixel position.
 * GetValue then picks the strongest enabled channel for the frame, scales it against that
 * channel's maximum into 0..255, writes it as a packed RGB colour into the first child document
 * and returns the channel's raw value. Init must therefore run before GetValue in constrain mode,
 * since the scaling divides by the maxima it fills.
 */
using PeldaRa.Library.PlugInSystem;

namespace Analysis.DataView.Integral
{
    public class Class : AnalysisDataViewBase
    {
        /// <summary>
        /// Settings panel handed out through SettingsControl.
        /// </summary>
        private ClassControl control = new ClassControl();        

        /// <summary>
        /// Filled in Init from the document's GetMinMax result.
        /// </summary>
        private double minValue = 0;
        private double maxValue = 0;

        /// <summary>
        /// Per-channel maxima over all frames, filled only in constrain mode and used as the
        /// divisors that scale each channel to 0..255 in GetValue.
        /// </summary>
        private double maxValueRedPos = 0;
        private double maxValueGreenPos = 0;
        private double maxValueBluePos = 0;
        private double maxValueGrayPos = 0;

        public Class()
        {
        }

        public override string Name
        {
            get
            {
                return "Integral";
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
            // Without a document no maxima are computed, and Init reports failure without calling
            // the base.
            if (parentDocument == null) return false;
            
            var minMax = parentDocument.GetMinMax();
            minValue = minMax.MinValue;
            maxValue = minMax.MaxValue;

            //search the max value if selection mode is defined as constrain
            if (Global.Settings.Integral.SelectionMode == SettingsIntegral.SelectionModes.constrain)
            {
                // Starting at double.MinValue lets the first frame's value always win; a channel
                // that stays disabled keeps double.MinValue.
                maxValueRedPos = double.MinValue;
                maxValueGreenPos = double.MinValue;
                maxValueBluePos = double.MinValue;
                maxValueGrayPos = double.MinValue;

                SettingsIntegral aSettings = Global.Settings.Integral;
                var PixelPositionRed = aSettings.PixelPositionRed;
                var PixelPositionGreen = aSettings.PixelPositionGreen;
                var PixelPositionBlue = aSettings.PixelPositionBlue;
                var PixelPositionGray = aSettings.PixelPositionGray;

                foreach (var frame in parentDocument.Frames)
                {
                    double calc0 = 0;
                    // Baseline subtracted from every channel; it stays 0 when no relative pixel
                    // position is used, so the raw integrals are compared.
                    if (aSettings.UseRelativePixelPosition) calc0 = frame.GetValueWithIntegral(aSettings.RelativePixelPosition, 0, aSettings.integral, true);

                    double calc;
                    if (aSettings.IsRedEnabled)
                    {
                        calc = frame.GetValueWithIntegral(PixelPositionRed, 0, aSettings.integral, true) - calc0;
                        if (calc > maxValueRedPos) maxValueRedPos = calc;
                    }
                    if (aSettings.IsGreenEnabled)
                    {
                        calc = frame.GetValueWithIntegral(PixelPositionGreen, 0, aSettings.integral, true) - calc0;
                        if (calc > maxValueGreenPos) maxValueGreenPos = calc;
                    }
                    if (aSettings.IsBlueEnabled)
                    {
                        calc = frame.GetValueWithIntegral(PixelPositionBlue, 0, aSettings.integral, true) - calc0;
                        if (calc > maxValueBluePos) maxValueBluePos = calc;
                    }
                    if (aSettings.IsGrayEnabled)
                    {
                        calc = frame.GetValueWithIntegral(PixelPositionGray, 0, aSettings.integral, true) - calc0;
                        if (calc > maxValueGrayPos) maxValueGrayPos = calc;
                    }
                }
            }

            // Runs after the scan, whatever the selection mode, and its result becomes Init's
            // result.
            return base.Init(parentDocument, xPosRef);
        }

        public override double GetValue(PeldaRa.Document.Frame frame, int xPos, int yPos, int xDest, int yDest)
        {
            SettingsIntegral settings = Global.Settings.Integral;
            double result = 0;
            // Integral at the requested pixel; in relative mode the integral at the reference
            // column of the same row is subtracted.
            double value = frame.GetValueWithIntegral(xPos, yPos, settings.integral);
            if (settings.UseRelativePixelPosition)
            {
                double Value0 = frame.GetValueWithIntegral(settings.RelativePixelPosition, yPos, settings.integral);
                result = value - Value0;
            }
            else result = value;

            if (settings.SelectionMode == SettingsIntegral.SelectionModes.freeway)
            {
                //clear peakposition documents
                if ((DestinationDocument != null))
                    DestinationDocument.ChildDocuments.Clear();
            }
            else //constrain
            {
                double calc0 = 0;
                // Constrain mode reads the fixed channel positions in row 0 with the same
                // arguments as Init, so these values are on the same scale as the stored maxima;
                // xPos and yPos only choose where the colour is written.
                if (settings.UseRelativePixelPosition) calc0 = frame.GetValueWithIntegral(settings.RelativePixelPosition, 0, settings.integral, true);
                double red = 0.0;
                double green = 0.0;
                double blue = 0.0;
                double gray = 0.0;

                if (settings.IsRedEnabled) red = frame.GetValueWithIntegral(settings.PixelPositionRed, 0, settings.integral, true) - calc0;
                if (settings.IsGreenEnabled) green = frame.GetValueWithIntegral(settings.PixelPositionGreen, 0, settings.integral, true) - calc0;
                if (settings.IsBlueEnabled) blue = frame.GetValueWithIntegral(settings.PixelPositionBlue, 0, settings.integral, true) - calc0;
                if (settings.IsGrayEnabled) gray = frame.GetValueWithIntegral(settings.PixelPositionGray, 0, settings.integral, true) - calc0;

                eMaxColor IsMax = eMaxColor.none;
                // Shadows the maxValue field. The strict comparison means ties go to the earliest
                // channel in the order red, green, blue, gray; with no channel enabled IsMax stays
                // none and every colour component stays 0.
                double maxValue = double.MinValue;
                if (settings.IsRedEnabled && red > maxValue) { IsMax = eMaxColor.red; maxValue = red; }
                if (settings.IsGreenEnabled && green > maxValue) { IsMax = eMaxColor.green; maxValue = green; }
                if (settings.IsBlueEnabled && blue > maxValue) { IsMax = eMaxColor.blue; maxValue = blue; }
                if (settings.IsGrayEnabled && gray > maxValue) { IsMax = eMaxColor.gray; maxValue = gray; }

                int iRed = 0;
                int iGreen = 0;
                int iBlue = 0;
                int single = 0;
                switch (IsMax)
                {
                    case eMaxColor.red:
                        // Example: red = 50 and maxValueRedPos = 200 give 0.25 * 255 = 63.75,
                        // which TrimAsByte cuts to 63.
                        single = TrimAsByte((red / maxValueRedPos) * 255);
                        iRed = single;
                        break;
                    case eMaxColor.green:
                        single = TrimAsByte((green / maxValueGreenPos) * 255);
                        iGreen = single;
                        break;
                    case eMaxColor.blue:
                        single = TrimAsByte((blue / maxValueBluePos) * 255);
                        iBlue = single;
                        break;
                    case eMaxColor.gray:
                        // Gray is written to all three components, giving a grey colour.
                        single = TrimAsByte((gray / maxValueGrayPos) * 255);
                        iRed = single;
                        iGreen = single;
                        iBlue = single;
                        break;
                }
                // Packs the components as 0xRRGGBB; red 63 alone gives 63 << 16 = 0x3F0000.
                int useValue = (iRed << 16) | (iGreen << 8) | iBlue;

                // Requires a destination document that already has at least one child document.
                DestinationDocument.ChildDocuments[0].SetDataValue(useValue, xDest, yDest);
                // Returns the winning channel's unscaled value, or double.MinValue when no channel
                // is enabled.
                return maxValue;
            }
            return result;
        }

        /// <summary>
        /// Clamps to 0..255 and truncates the fraction when casting.
        /// </summary>
        private int TrimAsByte(double v)
        {
            if (v < 0) v = 0;
            if (v > 255) v = 255;
            return (int)v;
        }

        private enum eMaxColor
        {
            red,
            green,
            blue,
            gray,
            none
        }
    }
}
