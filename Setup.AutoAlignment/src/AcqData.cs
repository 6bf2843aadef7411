/*
 * Holds a square grid of NumSteps by NumSteps measured values, sampled around CenterPosition and
 * stored row by row in ValueArray, and renders that grid as a grayscale image.
 * GetPositionsFromArrayIndex maps a grid cell back to absolute x/y coordinates. CreateBitmap
 * copies the values into a Frame and scales the positive ones to 0–255 gray. The constructor sizes
 * ValueArray once, so later changes to NumSteps no longer match it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PeldaRa.Document;

namespace Setup.AutoAlignment
{
    public class AcqData
    {
        public double[] ValueArray;
        public Point CenterPosition = new Point();
        public int Range = 500;
        public int NumSteps = 10;

        public AcqData(int range, int numSteps, Point centerPos)
        {
            Range = range;
            NumSteps = numSteps;
            CenterPosition = centerPos;

            ValueArray = new double[Stride * Stride];
        }

        /// <summary>
        /// This is integer division: with Range 500 and NumSteps 10, StepSize is 1000 / 9 = 111, so
        /// the cells run from -500 to 499 around the center.
        /// </summary>
        public int StepSize => CompleteRange / (NumSteps - 1);
        public int CompleteRange => Range * 2;

        public int Stride => NumSteps;

        public void SelectAllPositions()
        {
            for (int i = 0; i < ValueArray.Length; i++)
            {
                // -1 is not positive, so the min/max search skips these cells and they map to
                // black.
                ValueArray[i] = -1;
            }
        }

        private double GetMinWithoutZero()
        {
            double min = double.MaxValue;

            foreach (double value in ValueArray)
            {
                if (value > 0 && value < min) min = value;
            }

            return min;
        }

        private double GetMaxWithoutZero()
        {
            double max = 0;

            foreach (double value in ValueArray)
            {
                if (value > 0 && value > max) max = value;
            }

            return max;
        }

        public (int xPos, int yPos) GetPositionsFromArrayIndex(int arrayIndex)
        {
            // The layout is row-major: with Stride 10 and StepSize 111, index 23 gives row 2 and
            // column 3, so x = 3*111-500 = -167 and y = -278 before the center is added.
            int yIndex = arrayIndex / Stride;
            int xIndex = arrayIndex - yIndex * Stride;
            int xPos = xIndex * StepSize - Range;
            int yPos = yIndex * StepSize - Range;
            xPos += (int)CenterPosition.X;
            yPos += (int)CenterPosition.Y;

            return (xPos, yPos);
        }

        public Frame GetSmoothedFrame()
        {
            Frame frame = new Frame(Stride, Stride);
            frame.Data = (double[])ValueArray.Clone();
            return frame;
        }

        public BitmapSource CreateBitmap()
        {
            byte[] grayArray = new byte[ValueArray.Length];
            double min = GetMinWithoutZero();
            double max = GetMaxWithoutZero();
            double diff = max - min;
            // When every positive value is equal, diff is zero and the factor is zero, so those cells map to black.
            double factor = diff != 0 ? 255.0 / diff : 0;
            Frame blurred = GetSmoothedFrame();
            int dataIndex = 0;

            for (int yIndex = 0; yIndex < Stride; yIndex++)
            {
                for (int xIndex = 0; xIndex < Stride; xIndex++)
                {
                    double value = blurred.Data[dataIndex];
                    value -= min;
                    value *= factor;
                    // Cells below min, such as zeros and -1 markers, clamp to 0. With min 2 and
                    // max 6 the factor is 63.75, so a value of 4 becomes byte 127.
                    if (value < 0) value = 0;
                    if (value > 255) value = 255;
                    grayArray[dataIndex] = (byte)value;
                    dataIndex++;
                }
            }

            var smoothedBitmap = BitmapSource.Create(Stride, Stride, 300, 300, PixelFormats.Indexed8, BitmapPalettes.Gray256, grayArray, Stride);
            smoothedBitmap.Freeze();
            return smoothedBitmap;
        }
    }
}
