/*
 * Turns raw sensor buffers into displayable images and per-pixel frame values, and builds colour
 * gradient lookup tables. Both RawDataToBitmapSource paths follow the same steps: they check
 * dimensions and buffer length for the colour mode, find the darkest and brightest samples,
 * stretch that range onto 0–255 and pack 24-bit BGR rows for BitmapSource.Create. Packed RGB input
 * is copied without stretching. RawDataToArray copies row-major samples into a Frame through
 * SetValueAt. ColorFilter expands a short list of colours into a linearly interpolated table,
 * which GenerateBitmap then renders as a 4096-pixel strip, so GenerateLookupTable must succeed
 * first.
 */
using System;
using System.Windows.Media.Imaging;
using PeldaRa.Library.General;

namespace PeldaRa.Document
{
    public static class Conversion
    {
        /// <summary>
        /// Returns null on zero or negative dimensions, a null buffer, a length that does not match
        /// the mode, or an unknown mode. When brightRect is given, only samples inside it set the
        /// stretch range, so samples outside it can land beyond 0..255; the clamps below absorb
        /// that.
        /// </summary>
        public static BitmapSource RawDataToBitmapSource(ushort[] rawData, int xDim, int yDim, ColorMode mode, Rect brightRect = null)
        {
            // Zero is rejected here; negative sizes fall through to the per-mode width and height
            // checks.
            if (xDim == 0 || yDim == 0 || rawData == null) return null;

            int width, height, i, j, k;
            byte[] ImageArray;
            double divFactor;
            ushort aPixel = 0;
            // Starting at opposite extremes makes the first scanned sample both the minimum and
            // the maximum.
            int lower = int.MaxValue, upper = int.MinValue;

            switch (mode)
            {
                case ColorMode.Grayscale:
                    width = xDim;
                    if (width < 1) return null;
                    height = yDim;
                    if (height < 1) return null;
                    // Stride in bytes: three bytes per output pixel, matching Bgr24.
                    k = width * 3;

                    if (rawData.Length != width * height) return null;

                    if (brightRect == null)
                    {
                        for (i = 0; i < rawData.Length; i++)
                        {
                            aPixel = rawData[i];
                            // Lookup bright and dark levels
                            if (aPixel < lower) lower = aPixel;
                            if (aPixel > upper) upper = aPixel;
                        }
                    }
                    else
                    {
                        // Clamps the caller's rectangle in place so the scan stays inside the
                        // image; rows run from Top up to but not including Bottom.
                        if (brightRect.Right >= width) brightRect.Right = width - 1;
                        if (brightRect.Bottom >= height) brightRect.Bottom = height - 1;
                        for (int y = (int)brightRect.Top; y < (int)brightRect.Bottom; y++)
                        {
                            // Row-major offset of the rectangle's left edge in this row; the inner
                            // loop then walks Width samples to the right.
                            int index = y * width + (int)brightRect.Left;
                            for (int x = 0; x < (int)brightRect.Width; x++)
                            {
                                aPixel = rawData[index];
                                // Lookup bright and dark levels
                                if (aPixel < lower) lower = aPixel;
                                if (aPixel > upper) upper = aPixel;
                                index++;
                            }
                        }
                    }

                    // Scale that maps the found range onto 255 steps. With lower 100 and upper 610
                    // it is 2, so a sample of 355 becomes 127.5 and is stored as 127.
                    divFactor = (upper - lower) / 255.0;

                    i = 0;
                    ImageArray = new byte[height * k];
                    for (int y = 0; y < height; y++)
                    {
                        int a = y * k;
                        for (int x = 0; x < width; x++)
                        {
                            double bright = ((rawData[i++] - lower) / divFactor);
                            // Samples outside the measured range, which occur when only brightRect
                            // was scanned, are clamped to 0..255 before the byte cast.
                            bright = Math.Max(0, Math.Min(bright, 255));
                            byte aTemp = (byte)bright;
                            // Writing the same value to blue, green and red gives a grey pixel.
                            ImageArray[a++] = aTemp;
                            ImageArray[a++] = aTemp;
                            ImageArray[a++] = aTemp;
                        }
                    }
                    break;

                case ColorMode.Color_RGGB:
                    // Each 2x2 filter block (red, green over green, blue) becomes one output
                    // pixel, so the image is half size in each direction; an odd last row or
                    // column is dropped.
                    width = xDim / 2;
                    if (width < 1) return null;
                    height = yDim / 2;
                    if (height < 1) return null;
                    k = width * 3;

                    // Length is checked against the full sensor size, not the halved output.
                    if (rawData.Length != xDim * yDim) return null;

                    if (brightRect == null)
                    {
                        for (i = 0; i < rawData.Length; i++)
                        {
                            aPixel = rawData[i];
                            // Lookup bright and dark levels
                            if (aPixel < lower) lower = aPixel;
                            if (aPixel > upper) upper = aPixel;
                        }
                    }
                    else
                    {
                        // The rectangle is converted to block coordinates so that clamping uses
                        // the halved size, then scaled back by two to index the raw sensor rows.
                        Rect aRect = new Rect() { Left = brightRect.Left / 2, Right = brightRect.Right / 2, Top = brightRect.Top / 2, Bottom = brightRect.Bottom / 2 };
                        if (aRect.Right >= width) aRect.Right = width - 1;
                        if (aRect.Bottom >= height) aRect.Bottom = height - 1;
                        for (int y = (int)aRect.Top * 2; y < (int)aRect.Bottom * 2; y++)
                        {
                            int index = y * xDim + (int)aRect.Left * 2;
                            for (int x = 0; x < (int)aRect.Width * 2; x++)
                            {
                                aPixel = rawData[index];
                                // Lookup bright and dark levels
                                if (aPixel < lower) lower = aPixel;
                                if (aPixel > upper) upper = aPixel;
                                index++;
                            }
                        }
                    }

                    divFactor = (upper - lower) / 255.0;

                    i = 0;
                    ImageArray = new byte[height * k];
                    for (int y = 0; y < height; y++)
                    {
                        // Index of the top-left sample of block row y, since each block row spans
                        // two sensor rows. For xDim 4, block (1,1) has aa 8 and l 10, so it reads
                        // red at 10, green at 11, the second green at 14 and blue at 15.
                        int aa = y * 2 * xDim;
                        j = y * k;
                        for (int x = 0; x < width; x++)
                        {
                            int l = aa + x * 2;
                            ushort red = rawData[l];           // Position 0 in filter
                            ushort green = rawData[l + 1];      // Position 1

                            l += xDim;
                            ushort aGreen = rawData[l];         // Position 2
                            ushort blue = rawData[l + 1];       // Position 3

                            // After stretching, red is damped by 0.8 and blue boosted by 1.2; the
                            // two greens are averaged with integer division before stretching.
                            double aRed = (red - lower) / divFactor * 0.8f;
                            double pureGreen = (((green + aGreen) / 2) - lower) / divFactor;
                            double aBlue = (blue - lower) / divFactor * 1.2f;
                            if (aRed > 255) aRed = 255; else if (aRed < 0) aRed = 0;
                            if (pureGreen > 255) pureGreen = 255; else if (pureGreen < 0) pureGreen = 0;
                            if (aBlue > 255) aBlue = 255; else if (aBlue < 0) aBlue = 0;
                            // Blue is written first because Bgr24 stores each pixel's bytes in
                            // blue, green, red order.
                            ImageArray[j++] = (byte)aBlue;
                            ImageArray[j++] = (byte)pureGreen;
                            ImageArray[j++] = (byte)aRed;
                        }
                    }
                    break;

                case ColorMode.Color_RGB:
                    width = xDim;
                    if (width < 1) return null;
                    height = yDim;
                    if (height < 1) return null;
                    k = width * 3;

                    // Expects three samples per pixel, already in output byte order; no stretching
                    // is applied.
                    if (rawData.Length != width * height * 3) return null;

                    ImageArray = new byte[rawData.Length];
                    for (int x = 0; x < rawData.Length; x++)
                    {
                        // The cast keeps only the low eight bits of each sample, so only values
                        // 0..255 pass through unchanged.
                        ImageArray[x] = (byte)(rawData[x]);
                    }
                    break;

                default:
                    return null;
            }

            // Uses 96 DPI in both directions; Bgr24 needs no palette.
            BitmapSource aBitmapSource = BitmapSource.Create(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgr24, null, ImageArray, k);

            return aBitmapSource;
        }
        /// <summary>
        /// Byte-buffer shortcut with no brightness change and neutral red and blue gains, while
        /// green is scaled to 0.7.
        /// </summary>
        public static BitmapSource RawDataToBitmapSource(byte[] rawData, int xDim, int yDim, ColorMode mode)
        {
            return RawDataToBitmapSource(rawData, xDim, yDim, mode, 1, 1, 0.7f, 1);
        }

        /// <summary>
        /// Follows the same layout rules as the ushort overload, but the stretch range always comes
        /// from the whole buffer. The stretched value is multiplied by BrightFactor and, for colour
        /// input, by the per-channel factor.
        /// </summary>
        public static BitmapSource RawDataToBitmapSource(byte[] rawData, int xDim, int yDim, ColorMode mode, double BrightFactor, double ColorRedFactor, double ColorGreenFactor, double ColorBlueFactor)
        {
            if (xDim == 0 || yDim == 0 || rawData == null) return null;

            int width, height, i, j, k;
            byte[] ImageArray;
            double divFactor;
            ushort aPixel = 0;
            int lower = int.MaxValue, upper = int.MinValue;

            switch (mode)
            {
                case ColorMode.Grayscale:
                    width = xDim;
                    if (width < 1) return null;
                    height = yDim;
                    if (height < 1) return null;
                    k = width * 3;

                    if (rawData.Length != width * height) return null;

                    for (i = 0; i < rawData.Length; i++)
                    {
                        aPixel = rawData[i];
                        // Lookup bright and dark levels
                        if (aPixel < lower) lower = aPixel;
                        if (aPixel > upper) upper = aPixel;
                    }

                    divFactor = (upper - lower) / 255.0;

                    i = 0;
                    ImageArray = new byte[height * k];
                    for (int y = 0; y < height; y++)
                    {
                        int a = y * k;
                        for (int x = 0; x < width; x++)
                        {
                            // BrightFactor applies after the stretch, so with 1 the darkest sample
                            // maps to 0 and the brightest to 255.
                            double bright = ((rawData[i++] - lower) / divFactor) * BrightFactor;
                            byte aTemp = (byte)(bright);
                            ImageArray[a++] = aTemp;
                            ImageArray[a++] = aTemp;
                            ImageArray[a++] = aTemp;
                        }
                    }
                    break;

                case ColorMode.Color_RGGB:
                    width = xDim / 2;
                    if (width < 1) return null;
                    height = yDim / 2;
                    if (height < 1) return null;
                    k = width * 3;

                    if (rawData.Length != xDim * yDim) return null;

                    for (i = 0; i < rawData.Length; i++)
                    {
                        aPixel = rawData[i];
                        // Lookup bright and dark levels
                        if (aPixel < lower) lower = aPixel;
                        if (aPixel > upper) upper = aPixel;
                    }

                    divFactor = (upper - lower) / 255.0;

                    i = 0;
                    ImageArray = new byte[height * k];
                    for (int y = 0; y < height; y++)
                    {
                        int aa = y * 2 * xDim;
                        j = y * k;
                        for (int x = 0; x < width; x++)
                        {
                            int l = aa + x * 2;
                            ushort red = rawData[l];           // Position 0 in filter
                            ushort green = rawData[l + 1];      // Position 1

                            l += xDim;
                            ushort aGreen = rawData[l];         // Position 2
                            ushort blue = rawData[l + 1];       // Position 3

                            double aRed = (red - lower) / divFactor * ColorRedFactor * BrightFactor;
                            double pureGreen = (((green + aGreen) / 2) - lower) / divFactor * ColorGreenFactor * BrightFactor;
                            double aBlue = (blue - lower) / divFactor * ColorBlueFactor * BrightFactor;
                            // Only the upper bound is clamped. Every sample is at least lower, so
                            // no value falls below 0 while the factors are non-negative.
                            if (aRed > 255) aRed = 255;
                            if (pureGreen > 255) pureGreen = 255;
                            if (aBlue > 255) aBlue = 255;
                            ImageArray[j++] = (byte)aBlue;
                            ImageArray[j++] = (byte)pureGreen;
                            ImageArray[j++] = (byte)aRed;
                        }
                    }
                    break;

                case ColorMode.Color_RGB:
                    width = xDim;
                    if (width < 1) return null;
                    height = yDim;
                    if (height < 1) return null;
                    k = width * 3;

                    if (rawData.Length != width * height * 3) return null;

                    ImageArray = new byte[rawData.Length];
                    for (int x = 0; x < rawData.Length; x++)
                    {
                        ImageArray[x] = rawData[x];
                    }
                    break;

                default:
                    return null;
            }

            BitmapSource aBitmapSource = BitmapSource.Create(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgr24, null, ImageArray, k);

            return aBitmapSource;
        }
        
        /// <summary>
        /// Copies xDim*yDim samples row by row, advancing one index per column. Only an empty
        /// buffer is rejected, so the buffer must hold at least that many samples.
        /// </summary>
        public static void RawDataToArray(uint[] rawData, ref Frame frame)
        {
            int x, y, i;
            int xDim = frame.xDim;
            int yDim = frame.yDim;

            if (rawData.Length == 0) return;

            i = 0;
            for (y = 0; y < yDim; y++)
            {
                for (x = 0; x < xDim; x++)
                {
                    double aData = rawData[i];
                    frame.SetValueAt(x, y, aData);
                    i++;
                }
            }
        }
        
        /// <summary>
        /// Same row-major copy, but each sample is divided by divFactor first; for example, 4096
        /// with divFactor 16 stores 256.
        /// </summary>
        public static void RawDataToArray(uint[] rawData, ref Frame frame, double divFactor)
        {
            int x, y, i;
            int xDim = frame.xDim;
            int yDim = frame.yDim;

            if (rawData.Length == 0) return;

            i = 0;
            for (y = 0; y < yDim; y++)
            {
                for (x = 0; x < xDim; x++)
                {
                    double aData = rawData[i] / divFactor;
                    frame.SetValueAt(x, y, aData);
                    i++;
                }
            }
        }

        /// <summary>
        /// Fills only row yIndex from the first xDim samples and leaves other rows untouched.
        /// </summary>
        public static void RawDataToArray(uint[] rawData, ref Frame frame, int yIndex)
        {
            int x, i;
            int xDim = frame.xDim;
            int yDim = frame.yDim;

            if (rawData.Length == 0) return;

            i = 0;
            for (x = 0; x < xDim; x++)
            {
                double aData = rawData[i];
                frame.SetValueAt(x, yIndex, aData);
                i++;
            }
        }

        /// <summary>
        /// Twelve fixed colours. Passed to GenerateLookupTable with length 4096, they give eleven
        /// interpolated segments of about 372 entries each.
        /// </summary>
        public static System.Windows.Media.Color[] ColorFilterArray = new System.Windows.Media.Color[]
        {
        System.Windows.Media.Color.FromRgb(120, 0, 175),   //Color 00
        System.Windows.Media.Color.FromRgb(178, 0, 255),       //Color 01
        System.Windows.Media.Color.FromRgb(0, 21, 218),    //Color 02
        System.Windows.Media.Color.FromRgb(0, 210, 181),      //color 03
        System.Windows.Media.Color.FromRgb(0, 218, 140),      //color 04
        System.Windows.Media.Colors.Lime,     //color 05 lime
        System.Windows.Media.Colors.Yellow,        //color 06 yellow
        System.Windows.Media.Colors.Orange,     //color 07
        System.Windows.Media.Color.FromRgb(255, 0, 28),    //Color 08
        System.Windows.Media.Color.FromRgb(166, 0, 58),      //color 09
        System.Windows.Media.Color.FromRgb(155, 11, 57),      //color 10
        System.Windows.Media.Color.FromRgb(255, 255, 255),    //Color 11 white
        };
    }


    /// <summary>
    /// Holds a colour table, the lookup table interpolated from it, and the last strip bitmap built
    /// from that lookup table.
    /// </summary>
    public class ColorFilter
    {

        public System.Windows.Media.Imaging.BitmapSource ColoredBitmap = null;
        public System.Windows.Media.Color[] LookupTable = null;
        /// <summary>
        /// Black-to-white default; the parameterless constructor leaves LookupTable null until
        /// GenerateLookupTable is called.
        /// </summary>
        public System.Windows.Media.Color[] ColorTable = new System.Windows.Media.Color[] { System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White };

        public ColorFilter()
        {
        }

        public ColorFilter(System.Windows.Media.Color[] colorTable)
        {
            GenerateLookupTable(colorTable, 4096);
        }

        public ColorFilter(System.Windows.Media.Color[] colorTable, int length)
        {
            GenerateLookupTable(colorTable, length);
        }

        /// <summary>
        /// Splits length evenly into colorTable.Length - 1 segments and fades linearly from each
        /// colour to the next, alpha included. With two colours and 4096 entries, chunk is 4096 and
        /// entry j gets multiplier j/4095, so entry 0 is the first colour and entry 4095 the
        /// second. With fewer than two colours, or on any error, LookupTable is set to null and the
        /// method returns false; ColorTable is still replaced.
        /// </summary>
        public bool GenerateLookupTable(System.Windows.Media.Color[] colorTable, int length)
        {
            try
            {
                ColorTable = colorTable;
                if (colorTable.Length < 2) throw new System.Exception();
                LookupTable = new System.Windows.Media.Color[length];

                double chunk = (double)length / (colorTable.Length - 1);
                double startPos = 0;
                double stopPos = chunk;

                int counter = colorTable.Length - 1;
                for (int i = 0; i < counter; i++)
                {
                    System.Windows.Media.Color startcolor = colorTable[i];
                    System.Windows.Media.Color stopcolor = colorTable[i + 1];

                    // With a fractional chunk, j starts at a fractional position and (int)j
                    // truncates, so neighbouring segments meet with no unfilled index; a shared
                    // boundary index is overwritten by the later segment.
                    for (double j = startPos; j < stopPos; j++)
                    {
                        // Dividing by the segment width minus one makes the last step of an
                        // integer-width segment land exactly on the stop colour.
                        double multiplier = (double)(j - startPos) / (double)(stopPos - startPos - 1);
                        byte alpha = (byte)(startcolor.A * (1 - multiplier) + stopcolor.A * multiplier);
                        byte red = (byte)(startcolor.R * (1 - multiplier) + stopcolor.R * multiplier);
                        byte green = (byte)(startcolor.G * (1 - multiplier) + stopcolor.G * multiplier);
                        byte blue = (byte)(startcolor.B * (1 - multiplier) + stopcolor.B * multiplier);

                        LookupTable[(int)j] = System.Windows.Media.Color.FromArgb(alpha, red, green, blue);
                    }

                    startPos = stopPos;
                    stopPos += chunk;
                }

                // Sets the final entry to the last colour explicitly, because interpolation over a
                // fractional last segment may not reach it exactly. The array element is modified
                // in place.
                LookupTable[LookupTable.Length - 1].A = colorTable[colorTable.Length - 1].A;
                LookupTable[LookupTable.Length - 1].R = colorTable[colorTable.Length - 1].R;
                LookupTable[LookupTable.Length - 1].G = colorTable[colorTable.Length - 1].G;
                LookupTable[LookupTable.Length - 1].B = colorTable[colorTable.Length - 1].B;
                return true;
            }
            catch (System.Exception ex)
            {
                string s = ex.Message;
                LookupTable = null;
                return false;
            }
        }

        /// <summary>
        /// Needs a LookupTable with at least 4096 entries; otherwise the exception is caught and
        /// null is returned. On success the result is also stored in ColoredBitmap.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource GenerateBitmap()
        {
            try
            {
                // One row of 4096 pixels at three bytes each, in R, G, B order to match Rgb24;
                // alpha is dropped.
                byte[] ImageArray = new byte[4096 * 3];
                int aI = 0;

                for (int i = 0; i < 4096; i++)
                {
                    ImageArray[aI++] = LookupTable[i].R;
                    ImageArray[aI++] = LookupTable[i].G;
                    ImageArray[aI++] = LookupTable[i].B;
                }

                ColoredBitmap = System.Windows.Media.Imaging.BitmapSource.Create(4096, 1, 96, 96, System.Windows.Media.PixelFormats.Rgb24, null, ImageArray, 4096 * 3);
                return ColoredBitmap;
            }
            catch { return null; }
        }
    }
}
