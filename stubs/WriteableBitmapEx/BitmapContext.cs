// Stand-in for WriteableBitmapEx's BitmapContext: the context that the GetBitmapContext extension of PeldaRa.Controls.General returns; no caller reads from it.
namespace System.Windows.Media.Imaging
{
    public class BitmapContext
    {
        public BitmapContext(WriteableBitmap bmp) : this(bmp, null)
        {
        }

        /// <summary>
        /// mode is the ReadWriteMode that PeldaRa.Controls.General defines, which this assembly cannot name.
        /// </summary>
        public BitmapContext(WriteableBitmap bmp, Enum mode)
        {
        }
    }
}
