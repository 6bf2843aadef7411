/*
 * Exposes the native functions of MUCam32.dll to managed code as static extern methods, each bound
 * by its exact exported name with the cdecl calling convention. FindCamera is the only entry point
 * that yields an IntPtr, and every other one takes an IntPtr as its first argument, so that handle
 * is what ties the calls together. Scalar results come back as return values, while lists, frames
 * and ranges come back through pointer or ref parameters that the caller must supply. SetLastError
 * is set on every binding, so Marshal.GetLastWin32Error can be read straight after any call.
 */
using System;
using System.Runtime.InteropServices;

namespace DetectorSyvator
{
    /// <summary>
    /// Holds no state of its own: each method forwards directly into the native library, and the
    /// DLL is loaded on the first call to any of them.
    /// </summary>
    public static class wrapper
    {


        // -----------------------------------------------------------------------------
        // CAMERA CONTROL
        // -----------------------------------------------------------------------------

        [DllImport("MUCam32.dll", EntryPoint = "MUCam_findCamera", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern IntPtr
            FindCamera();

        /// <summary>
        /// Takes the same IntPtr form as the other calls, and the binding does nothing to stop a
        /// handle from being used after this call.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_releaseCamera", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern void
            ReleaseCamera(IntPtr  handle);


        /// <summary>
        /// Receives its result by value, so the managed MUCam_Type must match the layout the native
        /// function returns; a mismatch corrupts the value rather than raising an error. Being
        /// static with an IntPtr parameter, this is a separate overload, not the instance GetType
        /// inherited from object.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getType", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern MUCam_Type
            GetType(IntPtr handle);


        /// <summary>
        /// Like the other bool results here, the return is marshalled as a 4-byte Win32 BOOL, so
        /// any nonzero native value reads as true.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_openCamera", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern bool
            OpenCamera(IntPtr handle);

        [DllImport("MUCam32.dll", EntryPoint = "MUCam_closeCamera", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern void
            CloseCamera(IntPtr handle);


        /// <summary>
        /// The MUCam_Format returned by value must match the native layout exactly, as with
        /// GetType.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getFrameFormat", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern MUCam_Format
            GetFrameFormat(IntPtr handle);

        /// <summary>
        /// buf and ts are passed as raw addresses with no length, so buf must already point at
        /// memory large enough for a whole frame and ts at a writable UInt32. A managed array has
        /// to stay pinned with fixed for the whole call, or the garbage collector could move it
        /// while native code writes.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getFrame", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public unsafe static extern Boolean
            GetFrame(IntPtr handle, byte* buf, UInt32* ts);


        /// <summary>
        /// The int is passed through unchanged; the binding does not check which bit counts are
        /// acceptable.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_setBitCount", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern bool
            SetBitCount(IntPtr handle, int bits);


        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getBinningCount", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern int
            GetBinningCount(IntPtr handle);

        /// <summary>
        /// w and h receive two parallel lists. Each must address an int buffer the caller
        /// allocates, and GetBinningCount is the only visible source of a suitable length.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getBinningList", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public unsafe static extern bool
            GetBinningList(IntPtr handle, int* w, int* h);

        /// <summary>
        /// typePnt is an out-pointer to a single int that the native call fills.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getBinningType", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public unsafe static extern bool
            GetBinningType(IntPtr handle, int* typePnt);

        [DllImport("MUCam32.dll", EntryPoint = "MUCam_setBinningIndex", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern bool
            SetBinningIndex(IntPtr handle, int index);

        /// <summary>
        /// The four ints are passed by reference, so native code gets their addresses and any value
        /// it writes back replaces the caller's variable.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_setROI", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern bool
            SetROI(IntPtr handle, ref int top, ref int left, ref int bottom, ref int right);


        [DllImport("MUCam32.dll", EntryPoint = "MUCam_setFlip", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern bool
            SetFlip(IntPtr handle, bool b);

        [DllImport("MUCam32.dll", EntryPoint = "MUCam_setMirror", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern bool
            SetMirror(IntPtr handle, bool b);


        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getGainCount", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern int
            GetGainCount(IntPtr handle);

        /// <summary>
        /// list must point at a caller-owned float buffer; GetGainCount is the visible way to size
        /// it before this call.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getGainList", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public unsafe static extern bool
            GetGainList(IntPtr handle, float* list);

        [DllImport("MUCam32.dll", EntryPoint = "MUCam_setRGBGainIndex", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            SetRGBGainIndex(IntPtr handle, int r, int g, int b);

        /// <summary>
        /// The floats go in by value, while ri, gi and bi are passed by reference so the native
        /// side can write one int per channel back to the caller.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_setRGBGainValue", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            SetRGBGainValue(IntPtr handle, float r, float g, float b, ref int ri, ref int gi, ref int bi);


        /// <summary>
        /// min and max are filled through references, so their values before the call can be
        /// anything.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getOffsetRange", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            GetOffsetRange(IntPtr handle, ref int min, ref int max);

        [DllImport("MUCam32.dll", EntryPoint = "MUCam_setRGBOffset", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            SetRGBOffset(IntPtr handle, int r, int g, int b);


        /// <summary>
        /// Like GetOffsetRange, min and max come back through references, here as floats.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getExposureRange", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            GetExposureRange(IntPtr handle, ref float min, ref float max);

        [DllImport("MUCam32.dll", EntryPoint = "MUCam_setExposure", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            SetExposure(IntPtr handle, float time);


        /// <summary>
        /// A managed bool argument or result crosses as a 4-byte BOOL.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_isConnected", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            IsConnected(IntPtr handle);


        [DllImport("MUCam32.dll", EntryPoint = "MUCam_isCoolerAvailable", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            IsCoolerAvailable(IntPtr handle);

        /// <summary>
        /// The Boolean parameter is marshalled as a 4-byte BOOL, with true sent as 1 and false as
        /// 0.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_activateCooler", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            ActivateCooler(IntPtr handle, Boolean act);


        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getFrequencyCount", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern int
            GetFrequencyCount(IntPtr handle);

        [DllImport("MUCam32.dll", EntryPoint = "MUCam_setFrequencyIndex", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            SetFrequencyIndex(IntPtr handle, int level);

        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getFrequencyIndex", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern int
            GetFrequencyIndex(IntPtr handle);



        /// <summary>
        /// The MUCam_Trigger_Type argument is passed by value, so its underlying size must match
        /// what the native signature expects.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_setTriggerType", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            SetTriggerType(IntPtr handle, MUCam_Trigger_Type type);



        /// <summary>
        /// st, at and rh are three float references, each written by the native call; the caller
        /// reads them only after a true result.
        /// </summary>
        [DllImport("MUCam32.dll", EntryPoint = "MUCam_getTemperature", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern Boolean
            GetTemperature(IntPtr handle, ref float st, ref float at, ref float rh);

    }
}
