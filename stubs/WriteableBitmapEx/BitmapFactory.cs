// Stand-in for WriteableBitmapEx's BitmapFactory: pixel format conversions through WPF's FormatConvertedBitmap.
namespace System.Windows.Media.Imaging
{
    public static class BitmapFactory
    {
        public static WriteableBitmap ConvertToPbgra32Format(BitmapSource source)
        {
            return ConvertTo(source, PixelFormats.Pbgra32);
        }

        public static WriteableBitmap ConvertToBgr24Format(BitmapSource source)
        {
            return ConvertTo(source, PixelFormats.Bgr24);
        }

        private static WriteableBitmap ConvertTo(BitmapSource source, PixelFormat format)
        {
            if (source.Format == format)
                return new WriteableBitmap(source);
            return new WriteableBitmap(new FormatConvertedBitmap(source, format, null, 0));
        }
    }
}
