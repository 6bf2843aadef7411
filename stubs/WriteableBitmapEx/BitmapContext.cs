// Stand-in for WriteableBitmapEx's BitmapContext: holds the bitmap that 057's GetBitmapContext wraps.
namespace System.Windows.Media.Imaging
{
    public class BitmapContext
    {
        public BitmapContext(WriteableBitmap bmp) : this(bmp, null)
        {
        }

        /// <summary>
        /// mode is the ReadWriteMode that 057 defines, which this assembly cannot name; null means writable.
        /// </summary>
        public BitmapContext(WriteableBitmap bmp, Enum mode)
        {
            WriteableBitmap = bmp;
            IsReadOnly = mode != null && mode.ToString() == "ReadOnly";
        }

        public WriteableBitmap WriteableBitmap { get; }

        public bool IsReadOnly { get; }
    }
}
