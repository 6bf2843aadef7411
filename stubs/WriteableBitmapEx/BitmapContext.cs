// Stand-in for WriteableBitmapEx's BitmapContext: the context that 057's GetBitmapContext returns; no caller reads from it.
namespace System.Windows.Media.Imaging
{
    public class BitmapContext
    {
        public BitmapContext(WriteableBitmap bmp) : this(bmp, null)
        {
        }

        /// <summary>
        /// mode is the ReadWriteMode that 057 defines, which this assembly cannot name.
        /// </summary>
        public BitmapContext(WriteableBitmap bmp, Enum mode)
        {
        }
    }
}
