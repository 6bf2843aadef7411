using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.PI
{
    /// <summary>
    /// The general native calls of the camera library that the other interop classes share.
    /// </summary>
    public sealed class NativeMethods
    {
        [DllImport("PiCam.Dll", EntryPoint = "Picam_DestroyString")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyString(IntPtr s);

        /// <summary>Releases a string that the driver allocated.</summary>
        public PicamError DestroyString(IntPtr s)
        {
            return Picam_DestroyString(s);
        }
    }
}
