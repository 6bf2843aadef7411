/*
 * Declares a plain value struct whose fields keep a fixed memory layout, so it can be passed to or
 * from unmanaged code.
 */
using System;
using System.Runtime.InteropServices;

namespace Detector
{
    /// <summary>
    /// Each field is aligned to its own size, so max_inten starts at offset 12 after two padding
    /// bytes, and the struct is 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct ExportControl
    {
        public ushort rotate;
        public ushort x_flip;
        public ushort y_flip;
        public Int16 precision;
        public Int16 windowing;
        public Int32 max_inten;
        public Int32 min_inten;
        public Int16 output_x_size;
        public Int16 output_y_size;
    }
}
