// Stand-in for WriteableBitmapEx's Resize extension: nearest-neighbour or bilinear resampling of 32-bit pixels.
namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        public enum Interpolation
        {
            NearestNeighbor,
            Bilinear
        }

        /// <summary>
        /// Returns a new Pbgra32 bitmap of the given size; a source in another format is converted first.
        /// </summary>
        public static WriteableBitmap Resize(this WriteableBitmap bmp, int width, int height, Interpolation interpolation)
        {
            if (bmp.Format != PixelFormats.Pbgra32)
                bmp = BitmapFactory.ConvertToPbgra32Format(bmp);
            int sw = bmp.PixelWidth, sh = bmp.PixelHeight;
            int[] src = new int[sw * sh];
            bmp.CopyPixels(src, sw * 4, 0);

            int[] dst = Resample(src, sw, sh, width, height, interpolation);
            WriteableBitmap result = new WriteableBitmap(width, height, bmp.DpiX, bmp.DpiY, PixelFormats.Pbgra32, null);
            result.WritePixels(new Int32Rect(0, 0, width, height), dst, width * 4, 0);
            return result;
        }

        private static int[] Resample(int[] src, int sw, int sh, int dw, int dh, Interpolation interpolation)
        {
            int[] dst = new int[dw * dh];
            double xs = (double)sw / dw, ys = (double)sh / dh;
            for (int y = 0; y < dh; y++)
            {
                for (int x = 0; x < dw; x++)
                {
                    if (interpolation == Interpolation.NearestNeighbor)
                    {
                        dst[y * dw + x] = src[Math.Min((int)(y * ys), sh - 1) * sw + Math.Min((int)(x * xs), sw - 1)];
                        continue;
                    }
                    // Pixel centres are aligned; positions outside the source are clamped to its edge.
                    double fx = Math.Max(0, Math.Min(sw - 1, (x + 0.5) * xs - 0.5));
                    double fy = Math.Max(0, Math.Min(sh - 1, (y + 0.5) * ys - 0.5));
                    int x0 = (int)fx, y0 = (int)fy;
                    int x1 = Math.Min(x0 + 1, sw - 1), y1 = Math.Min(y0 + 1, sh - 1);
                    double ax = fx - x0, ay = fy - y0;
                    int c00 = src[y0 * sw + x0], c10 = src[y0 * sw + x1], c01 = src[y1 * sw + x0], c11 = src[y1 * sw + x1];
                    int pixel = 0;
                    for (int shift = 0; shift < 32; shift += 8)
                    {
                        double top = ((c00 >> shift) & 0xFF) * (1 - ax) + ((c10 >> shift) & 0xFF) * ax;
                        double bottom = ((c01 >> shift) & 0xFF) * (1 - ax) + ((c11 >> shift) & 0xFF) * ax;
                        pixel |= (int)Math.Round(top * (1 - ay) + bottom * ay) << shift;
                    }
                    dst[y * dw + x] = pixel;
                }
            }
            return dst;
        }
    }
}
