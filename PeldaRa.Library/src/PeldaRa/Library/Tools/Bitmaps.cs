/*
 * WPF image helpers that build new BitmapSource objects from existing ones. Rotations, flips and
 * pixel format changes wrap the source in a transformed or format-converted bitmap configured
 * between BeginInit and EndInit. Resize goes through the WriteableBitmap extension helpers and
 * returns 24-bit BGR. Add and Multiply read both images as 3-byte pixels, combine them channel by
 * channel and rescale the result to 8 bits; the other members write a JPEG metadata entry in place
 * and copy an image to the clipboard.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PeldaRa.Library.Tools
{
	public class Bitmaps
    {
        /// <summary>
        /// Source and Transform must be set between BeginInit and EndInit; a 90 degree turn swaps
        /// width and height.
        /// </summary>
        public static BitmapSource RotateRight(BitmapSource bm)
        {
            Transform transform = new RotateTransform(90);

            TransformedBitmap tb = new TransformedBitmap();
            tb.BeginInit();
            tb.Source = bm;
            tb.Transform = transform;
            tb.EndInit();
            return tb;
        }

        public static BitmapSource RotateLeft(BitmapSource bm)
        {
            Transform transform = new RotateTransform(-90);

            TransformedBitmap tb = new TransformedBitmap();
            tb.BeginInit();
            tb.Source = bm;
            tb.Transform = transform;
            tb.EndInit();
            return tb;
        }

        /// <summary>
        /// A scale of -1 on x mirrors left to right; FlipVertical uses -1 on y instead.
        /// </summary>
        public static BitmapSource FlipHorizontal(BitmapSource bm)
        {
            Transform transform = new ScaleTransform(-1, 1);

            TransformedBitmap tb = new TransformedBitmap();
            tb.BeginInit();
            tb.Source = bm;
            tb.Transform = transform;
            tb.EndInit();
            return tb;
        }

        public static BitmapSource FlipVertical(BitmapSource bm)
        {
            Transform transform = new ScaleTransform(1, -1);

            TransformedBitmap tb = new TransformedBitmap();
            tb.BeginInit();
            tb.Source = bm;
            tb.Transform = transform;
            tb.EndInit();
            return tb;
        }

        /// <summary>
        /// Converts to premultiplied 32-bit BGRA, resizes to the truncated integer size with
        /// bilinear or nearest-neighbour sampling, then converts back to 24-bit BGR, dropping
        /// alpha.
        /// </summary>
        public static BitmapSource Resize(BitmapSource bm, double width, double height, bool useInterpolationNearestNeighbor = false)
        {
            WriteableBitmap wbmp = BitmapFactory.ConvertToPbgra32Format(bm);
            WriteableBitmapExtensions.Interpolation interpolationMode = WriteableBitmapExtensions.Interpolation.Bilinear;
            if (useInterpolationNearestNeighbor)
                interpolationMode = WriteableBitmapExtensions.Interpolation.NearestNeighbor;
            BitmapSource pbgraResized = wbmp.Resize((int)width, (int)height, interpolationMode);
            return BitmapFactory.ConvertToBgr24Format(pbgraResized);
        }

        /// <summary>
        /// Sums matching channel bytes of the two images and rescales so the largest sum lands at
        /// 90% of 255. Example: a largest sum of 400 gives scale 255 / 400 * 0.9 = 0.57375, so a
        /// sum of 200 becomes 114 after truncation. A null first image returns a clone of the
        /// second.
        /// </summary>
        public static BitmapSource Add(BitmapSource bm1, BitmapSource bm2)
        {
            if (bm1 == null)
                return bm2.Clone();

            // The stride assumes 3 bytes per pixel, and the output is written as Bgr24 with the
            // same stride.
            int stride1 = bm1.PixelWidth * 3;
            byte[] pixels1 = new byte[stride1 * bm1.PixelHeight];
            bm1.CopyPixels(pixels1, stride1, 0);

            byte[] pixels2 = new byte[stride1 * bm2.PixelHeight];
            bm2.CopyPixels(pixels2, stride1, 0);

            int[] pixels = new int[pixels1.Length];
            for (int n = 0; n < pixels1.Length; n++)
            {
                int pixel = pixels1[n] + pixels2[n];
                pixels[n] = pixel;
            }

            double maxPixel = double.MinValue;
            for (int n = 0; n < pixels.Length; n++)
            {
                if (pixels[n] > maxPixel)
                    maxPixel = pixels[n];
            }

            double scale = 255.0 / maxPixel * 0.9;

            for (int n = 0; n < pixels.Length; n++)
            {
                // pixels1 is reused as the output buffer; Min caps each value at 255 before the
                // byte cast.
                pixels1[n] = (byte)System.Math.Min(255, (pixels[n] * scale));
            }

            BitmapSource bmOut = BitmapSource.Create(bm1.PixelWidth, bm1.PixelHeight, 96, 96, PixelFormats.Bgr24, null, pixels1, stride1);
            return bmOut;
        }

        /// <summary>
        /// Same flow as Add, with products instead of sums. A product of two bytes is at most
        /// 65025, which the int buffer holds before the rescale to 90% of 255.
        /// </summary>
        public static BitmapSource Multiply(BitmapSource bm1, BitmapSource bm2)
        {
            if (bm1 == null)
                return bm2.Clone();

            int stride1 = bm1.PixelWidth * 3;
            byte[] pixels1 = new byte[stride1 * bm1.PixelHeight];
            bm1.CopyPixels(pixels1, stride1, 0);

            byte[] pixels2 = new byte[stride1 * bm2.PixelHeight];
            bm2.CopyPixels(pixels2, stride1, 0);

            int[] pixels = new int[pixels1.Length];
            for (int n = 0; n < pixels1.Length; n++)
            {
                int pixel = pixels1[n] *  pixels2[n];
                pixels[n] = pixel;
            }

            double maxPixel = double.MinValue;
            for (int n = 0; n < pixels.Length; n++)
            {
                if (pixels[n] > maxPixel)
                    maxPixel = pixels[n];
            }

            double scale = 255.0 / maxPixel * 0.9;

            for (int n = 0; n < pixels.Length; n++)
            {
                pixels1[n] = (byte)System.Math.Min(255, (pixels[n] * scale));
            }

            BitmapSource bmOut = BitmapSource.Create(bm1.PixelWidth, bm1.PixelHeight, 96, 96, PixelFormats.Bgr24, null, pixels1, stride1);
            return bmOut;
        }

        public static void CopyToClipboard(BitmapSource bitmap)
        {
            Clipboard.SetImage(bitmap);
            return;
        }

        /// <summary>
        /// Loads the first JPEG frame with OnLoad caching, so the read stream can close before the
        /// same file is reopened with FileMode.Create and overwritten. The metadata is cloned to
        /// get a writable copy, the query in 'type' is set to 'value', and the frame is re-encoded
        /// with its thumbnail and colour contexts.
        /// </summary>
        public static void SetJpegMetaTag(string filename, string type, string value)
        {
            BitmapFrame frame;
            using (FileStream fs = new FileStream(filename, FileMode.Open))
            {
                BitmapDecoder decoder = new JpegBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                frame = decoder.Frames[0];
            }

            BitmapMetadata metadata = (BitmapMetadata)frame.Metadata.Clone();
            metadata.SetQuery(type, value);
            
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(frame, frame.Thumbnail, metadata, frame.ColorContexts));

            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                encoder.Save(fs);
            }
        }

        public static BitmapSource ConvertPixelFormat(BitmapSource bitmap, PixelFormat pixelFormat)
        {
            FormatConvertedBitmap fcb = new FormatConvertedBitmap();
            fcb.BeginInit();
            fcb.Source = bitmap;
            fcb.DestinationFormat = pixelFormat;
            fcb.EndInit();
            return fcb;
        }
    }
}
