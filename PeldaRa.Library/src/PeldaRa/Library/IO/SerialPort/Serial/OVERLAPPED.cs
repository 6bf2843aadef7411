/*
 * Managed mirror of the Win32 OVERLAPPED structure for overlapped I/O calls; field order must
 * follow the native layout.
 */
using System;

namespace PeldaRa.Library.IO.SerialPort.Serial
{
    internal struct OVERLAPPED
    {
        internal UIntPtr Internal;
        internal UIntPtr InternalHigh;
        internal uint Offset;
        internal uint OffsetHigh;
        internal IntPtr hEvent;
    }
}
