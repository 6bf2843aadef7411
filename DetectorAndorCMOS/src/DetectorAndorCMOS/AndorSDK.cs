/*
 * Wraps the Andor SDK native libraries atcore.dll and atutility.dll for a CMOS detector. Raw
 * P/Invoke declarations sit beside static helpers that turn SDK return codes into bools, nullables
 * or plain int codes. A caller initialises the library, opens a camera to get an integer handle,
 * and passes that handle with a feature-name string to every getter, setter and command. The
 * GetFeature* helpers chain several native queries into descriptor objects holding range, access
 * flags and current value. SetImage, SetSingleTrack and SetFVB turn pixel ranges into the four AOI
 * feature writes on a Detector.
 */
using System;
using System.Runtime.InteropServices;
using PeldaRa.Library.Tools;

namespace DetectorAndorCMOS
{
    public unsafe partial class AndorSDK
    {
        /// <summary>
        /// Largest 32-bit unsigned value. It matches the uint Timeout parameter of AT_WaitBuffer,
        /// so passing it as the timeout makes the wait unbounded.
        /// </summary>
        public const long AT_INFINITE             = 0xffffffffL;
        public const long AT_CALLBACK_SUCCESS     = 0L;
        public const long AT_TRUE                 = 1L;
        public const long AT_FALSE                = 0L;

        /// <summary>
        /// Return codes of the native calls. They are declared as long, but every native function
        /// returns int, so comparisons such as retCode != AT_SUCCESS widen the int to long before
        /// comparing.
        /// </summary>
        public const long AT_SUCCESS = 0L;
        public const long AT_ERR_NOTINITIALISED = 1L;
        public const long AT_ERR_NOTIMPLEMENTED = 2L;
        public const long AT_ERR_READONLY = 3L;
        public const long AT_ERR_NOTREADABLE = 4L;
        public const long AT_ERR_NOTWRITABLE = 5L;
        public const long AT_ERR_OUTOFRANGE = 6L;
        public const long AT_ERR_INDEXNOTAVAILABLE = 7L;
        public const long AT_ERR_INDEXNOTIMPLEMENTED = 8L;
        public const long AT_ERR_EXCEEDEDMAXSTRINGLENGTH = 9L;
        public const long AT_ERR_CONNECTION = 10L;
        public const long AT_ERR_NODATA = 11L;
        public const long AT_ERR_INVALIDHANDLE = 12L;
        public const long AT_ERR_TIMEDOUT = 13L;
        public const long AT_ERR_BUFFERFULL = 14L;
        public const long AT_ERR_INVALIDSIZE = 15L;
        public const long AT_ERR_INVALIDALIGNMENT = 16L;
        public const long AT_ERR_COMM = 17L;
        public const long AT_ERR_STRINGNOTAVAILABLE = 18L;
        public const long AT_ERR_STRINGNOTIMPLEMENTED = 19L;
        public const long AT_ERR_NULL_FEATURE = 20L;
        public const long AT_ERR_NULL_HANDLE = 21L;
        public const long AT_ERR_NULL_IMPLEMENTED_VAR = 22L;
        public const long AT_ERR_NULL_READABLE_VAR = 23L;
        public const long AT_ERR_NULL_READONLY_VAR = 24L;
        public const long AT_ERR_NULL_WRITABLE_VAR = 25L;
        public const long AT_ERR_NULL_MINVALUE = 26L;
        public const long AT_ERR_NULL_MAXVALUE = 27L;
        /// <summary>
        /// Only AT_ERR_NULL_IMPLEMENTED_VAR (22) is used by the helpers below: SetEnumeratedString
        /// returns it when the feature is not implemented, so callers see a non-zero code without a
        /// native call.
        /// </summary>
        public const long AT_ERR_NULL_VALUE = 28L;
        public const long AT_ERR_NULL_STRING = 29L;
        public const long AT_ERR_NULL_COUNT_VAR = 30L;
        public const long AT_ERR_NULL_ISAVAILABLE_VAR = 31L;
        public const long AT_ERR_NULL_MAXSTRINGLENGTH = 32L;
        public const long AT_ERR_NULL_EVCALLBACK = 33L;
        public const long AT_ERR_NULL_QUEUE_PTR = 34L;
        public const long AT_ERR_NULL_WAIT_PTR = 35L;
        public const long AT_ERR_NULL_PTRSIZE = 36L;
        public const long AT_ERR_NOMEMORY = 37L;
        public const long AT_ERR_DEVICEINUSE = 38L;
        public const long AT_ERR_DEVICENOTFOUND = 39L;
        public const long AT_ERR_HARDWARE_OVERFLOW = 100L;

        /// <summary>
        /// OpenCamera returns -1 on failure, which equals this uninitialised-handle value. Callers
        /// can therefore test an opened handle against this constant.
        /// </summary>
        public const long AT_HANDLE_UNINITIALISED = (-1);
        public const long AT_HANDLE_SYSTEM = (1);


        /// <summary>
        /// SetImage returns DRV_P1INVALID (1) when any AOI write is rejected. These constants are
        /// plain int codes, separate from the AT_ERR_* family.
        /// </summary>
        public const int DRV_P1INVALID = 1;
        public const int DRV_P2INVALID = 2;
        public const int DRV_P3INVALID = 3;
        public const int DRV_P4INVALID = 4;
        public const int DRV_P5INVALID = 5;
        public const int DRV_P6INVALID = 6;

        /// <summary>
        /// Signature the native side calls when a registered feature changes. A delegate instance
        /// handed to AT_RegisterFeatureCallback must be kept referenced by the caller for as long
        /// as it stays registered, because the garbage collector cannot see the native copy.
        /// </summary>
        public delegate int FeatureCallback(int Hndl, [MarshalAs(UnmanagedType.LPWStr)]string Feature, void* Context);




        /// <summary>
        /// Registration and unregistration take the same handle, feature, delegate and context, so
        /// unregistering needs the same delegate instance that was registered.
        /// </summary>
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_RegisterFeatureCallback(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, FeatureCallback EvCallback, void* Context);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_UnregisterFeatureCallback(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, FeatureCallback EvCallback, void* Context);


        /// <summary>
        /// The four Is* queries write 1 or 0 (AT_TRUE / AT_FALSE) into the pointed-to int. The
        /// returned code only says whether the query itself worked.
        /// </summary>
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsImplemented(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int* Implemented);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsReadable(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int* Readable);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsWritable(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int* Writable);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsReadOnly(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int* ReadOnly);

        /// <summary>
        /// Runs a command feature such as "AcquisitionStart" with no value; see AcquisitionStart
        /// and AcquisitionStop below.
        /// </summary>
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_Command(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature);


        /// <summary>
        /// The native side keeps the pointer after this call returns. The memory must stay
        /// allocated and at a fixed address until AT_WaitBuffer hands it back or AT_Flush discards
        /// the queue.
        /// </summary>
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_QueueBuffer(int Hndl, byte* Ptr, int PtrSize);
        /// <summary>
        /// On success the SDK writes the address and size of a filled buffer through the two out
        /// pointers. Timeout is unsigned, so AT_INFINITE fits it exactly.
        /// </summary>
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_WaitBuffer(int Hndl, byte** Ptr, int* PtrSize, uint Timeout);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_Flush(int Hndl);

        /// <summary>
        /// Kept private so the rest of the program reaches it only through the bool wrappers
        /// InitialiseLibrary and FinaliseLibrary.
        /// </summary>
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int AT_InitialiseLibrary();
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int AT_FinaliseLibrary();

        /// <summary>
        /// Private as well: OpenCamera and CloseCamera are the public entry points, and they reduce
        /// the return code to -1 or a bool.
        /// </summary>
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int AT_Open(int CameraIndex, int* Hndl);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int AT_Close(int Hndl);

        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetFloat(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, double Value);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetFloat(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, double* Value);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetFloatMax(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, double* MaxValue);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetFloatMin(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, double* MinValue);

        /// <summary>
        /// Integer features are 64-bit on the native side. The GetInt and GetFeatureInt helpers
        /// narrow them to int.
        /// </summary>
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetInt(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, Int64 Value);

        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetInt(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, Int64* Value);

        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetIntMax(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, Int64* MaxValue);

        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetIntMin(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, Int64* MinValue);

        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetBool(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int Value);

        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetBool(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int* Value);




        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetString(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, [MarshalAs(UnmanagedType.LPWStr)] string String);
        /// <summary>
        /// StringLength counts UTF-16 chars, not bytes. GetString and GetEnumStringByIndex allocate
        /// 2 bytes per char to match.
        /// </summary>
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetString(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, char* String, int StringLength);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetStringMaxLength(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int* MaxStringLength);

        /// <summary>
        /// Two families of enum calls exist, Enumerated* and Enum*, with the same shapes. The
        /// helpers below use AT_SetEnumeratedString, AT_GetEnumerated and AT_GetEnumStringByIndex.
        /// </summary>
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetEnumerated(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int Value);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetEnumeratedString(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, [MarshalAs(UnmanagedType.LPWStr)] string String);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumerated(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int* Value);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumeratedCount(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int* Count);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsEnumeratedIndexAvailable(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int Index, int* Available);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsEnumeratedIndexImplemented(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int Index, int* Implemented);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumeratedString(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int Index, char* String, int StringLength);

        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetEnumIndex(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int Value);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetEnumString(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, [MarshalAs(UnmanagedType.LPWStr)] string String);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumIndex(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int* Value);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumCount(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int* Count);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsEnumIndexAvailable(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int Index, int* Available);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsEnumIndexImplemented(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int Index, int* Implemented);
        [DllImport("atcore.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumStringByIndex(int Hndl, [MarshalAs(UnmanagedType.LPWStr)] string Feature, int Index, char* String, int StringLength);

        /// <summary>
        /// The utility library is initialised and finalised separately from atcore, through its own
        /// pair of calls.
        /// </summary>
        [DllImport("atutility.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_InitialiseUtilityLibrary();
        [DllImport("atutility.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_FinaliseUtilityLibrary();

        /// <summary>
        /// Converts one frame from inputPixelEncoding to outputPixelEncoding. width, height and
        /// stride describe the input buffer, and outputBuffer must be large enough for the
        /// converted frame.
        /// </summary>
        [DllImport("atutility.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_ConvertBuffer(byte* inputBuffer,
                                                   byte* outputBuffer,
                                                   Int64 width,
                                                   Int64 height,
                                                   Int64 stride,
                                                   [MarshalAs(UnmanagedType.LPWStr)] string inputPixelEncoding,
                                                   [MarshalAs(UnmanagedType.LPWStr)] string outputPixelEncoding);





        /// <summary>
        /// Any non-zero SDK code becomes false. The specific error is not kept, so a caller that
        /// needs it must call the native function directly.
        /// </summary>
        public static bool InitialiseLibrary()
        {
            int retCode = AT_InitialiseLibrary();
            if (retCode != AT_SUCCESS)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Any exception thrown by the native call, such as the DLL failing to load, is reported as
        /// true, as if finalising had succeeded. Only a non-zero return code gives false.
        /// </summary>
        public static bool FinaliseLibrary()
        {
            try
            {
                int retCode = AT_FinaliseLibrary();

                if (retCode != AT_SUCCESS)


                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true only when the query succeeds and the flag is exactly 1. A failed query and
        /// a not-implemented feature both give false.
        /// </summary>
        public static bool IsImplemented(int handle, string Feature)
        {
            int Imp = 0;
            long retCode = AT_IsImplemented(handle, Feature, &Imp);

            if (retCode != AT_SUCCESS) return false;
            else            
                if (Imp == 1)  return true;
                else return false;

        }


        /// <summary>
        /// On success returns the handle the SDK wrote. On any failure returns -1, and Hndl is
        /// never read.
        /// </summary>
        public static int OpenCamera(int index)
        {
            int Hndl;
            long retCode = AT_Open(index, &Hndl);
            if (retCode != AT_SUCCESS) return -1;
            else
                return Hndl;
        }

        public static bool CloseCamera(int handle)
        {
            long retCode = AT_Close(handle);
            if (retCode != AT_SUCCESS) 
                return false;
            else
                return true;
        }


        /// <summary>
        /// Makes two native calls: an implementation check, then the read. null means either the
        /// feature is not implemented or the read failed; the two cases are not distinguished.
        /// </summary>
        public static double? GetFloat(int handle, string Feature)
        {
            if(IsImplemented(handle,Feature))
            {
                double value;
                int retCode = AT_GetFloat(handle, Feature, &value);
                if (retCode != AT_SUCCESS) return null;
                else
                    return value;
            }
            return null;
        }

        /// <summary>
        /// Builds a FeatureFloat descriptor. Only when the feature is implemented are min and max
        /// read, and Default starts at the minimum. The access flags are filled in next. If the
        /// feature is readable, Default is replaced by the current value from the feature's own
        /// GetValue. When not implemented, only Name and IsAvailable are set.
        /// </summary>
        public static FeatureFloat GetFeatureFloat(int Hndl, string Feature)
        {
            FeatureFloat feature = new FeatureFloat();
            feature.Name = Feature;
            int IntValue;
            int retCode = AT_IsImplemented(Hndl, Feature, &IntValue);
            feature.IsAvailable = IntValue == 1;
            if (feature.IsAvailable)
            {
                double minimum;
                double maximum;
                AT_GetFloatMin(Hndl, Feature, &minimum);
                AT_GetFloatMax(Hndl, Feature, &maximum);
                feature.Minimum = minimum;
                feature.Maximum = maximum;
                // The minimum is a fallback default. It is kept only when the feature is
                // unreadable or its GetValue returns null.
                feature.Default = minimum;
                int readable, writable;
                AT_IsReadable(Hndl, Feature, &readable);
                AT_IsWritable(Hndl, Feature, &writable);
                feature.IsReadable = readable == 1;
                feature.IsWritable = writable == 1;
                if (feature.IsAvailable && feature.IsReadable)
                {
                    double? value = feature.GetValue(Hndl);
                    if (value != null) feature.Default = (double)value;
                }
            }
            return feature;
        }

        /// <summary>
        /// Same two-step pattern as GetFloat. The 64-bit result is narrowed by an unchecked cast,
        /// so a value outside the Int32 range wraps; for example, 2^32 + 5 becomes 5.
        /// </summary>
        public static int? GetInt(int handle, string Feature)
        {
            int Imp;
            int retCode = AT_IsImplemented(handle, Feature, &Imp);
            if (retCode != AT_SUCCESS || Imp != AT_TRUE) return null;
            Int64 value;
            retCode = AT_GetInt(handle, Feature, &value);
            if (retCode != AT_SUCCESS) return null;
            return (int)value;
        }


        /// <summary>
        /// Integer counterpart of GetFeatureFloat. Minimum, maximum and the fallback Default are
        /// narrowed from Int64 to int with the same wrapping cast as GetInt.
        /// </summary>
        public static FeatureInt GetFeatureInt(int Hndl, string Feature)
        {
            FeatureInt feature = new FeatureInt();
            feature.Name = Feature;
            int intvalue;
            int retCode = AT_IsImplemented(Hndl, Feature, &intvalue);
            feature.IsAvailable = intvalue == 1;
            if (feature.IsAvailable)
            {
                Int64 minimum;
                Int64 maximum;
                AT_GetIntMin(Hndl, Feature, &minimum);
                AT_GetIntMax(Hndl, Feature, &maximum);
                feature.Minimum = (int)minimum;
                feature.Maximum = (int)maximum;
                feature.Default = (int)minimum;
                int readable, writable;
                AT_IsReadable(Hndl, Feature, &readable);
                AT_IsWritable(Hndl, Feature, &writable);
                feature.IsReadable = readable == 1;
                feature.IsWritable = writable == 1;
                if (feature.IsAvailable && feature.IsReadable)
                {
                    int? value = feature.GetValue(Hndl);
                    if (value != null) feature.Default = (int)value;
                }
            }
            return feature;
        }

        /// <summary>
        /// false covers three cases: the implementation query failed, the feature is not
        /// implemented, or the write failed. The bool is sent as 1 for true and 0 for false.
        /// </summary>
        public static bool SetBool(int handle,string Feature, bool value)
        {
            int Imp;
            int retCode = AT_IsImplemented(handle, Feature,&Imp);
            if (retCode != AT_SUCCESS || Imp  != AT_TRUE) return false;
            int Value = 0;
            if (value) Value = 1;
            retCode = AT_SetBool(handle, Feature, Value);

            if (retCode != AT_SUCCESS) return false;
            return true;
        }

        /// <summary>
        /// Returns null when the feature is not implemented or cannot be read. Otherwise returns
        /// true only for exactly 1, so any other non-zero value reads as false.
        /// </summary>
        public static bool? GetBool(int handle, string Feature)
        {
                int Imp;
                int retCode = AT_IsImplemented(handle, Feature, &Imp);
                if (retCode != AT_SUCCESS || Imp != AT_TRUE) return null;
                Int32 value;
                retCode = AT_GetBool(handle, Feature, &value);
                if (retCode != AT_SUCCESS) return null;
                return value == 1;          
        }

        /// <summary>
        /// Booleans carry no range or default here. Only availability and the read/write flags are
        /// filled, and the current value is not read.
        /// </summary>
        public static FeatureBool GetFeatureBool(int Hndl, string Feature)
        {
            FeatureBool feature = new FeatureBool();
            feature.Name = Feature;
            int intvalue;
            int retCode = AT_IsImplemented(Hndl, Feature, &intvalue);
            feature.IsAvailable = intvalue == 1;
            if (feature.IsAvailable)
            {
                int readable, writable;
                AT_IsReadable(Hndl, Feature, &readable);
                AT_IsWritable(Hndl, Feature, &writable);
                feature.IsReadable = readable == 1;
                feature.IsWritable = writable == 1;
            }
            return feature;
        }

        /// <summary>
        /// Returns the raw SDK code from the write, so 0 means success. A non-implemented feature
        /// returns AT_ERR_NULL_IMPLEMENTED_VAR (22) without calling the SDK.
        /// </summary>
        public static int SetEnumeratedString(int handle,string Feature, string String)
        {
            if (IsImplemented(handle, Feature))
            {
                return  AT_SetEnumeratedString(handle, Feature, String);
            }
            else
                return (int)AT_ERR_NULL_IMPLEMENTED_VAR;
        }

        /// <summary>
        /// Fills Enumerations from GetEnumerationObjects, which is defined elsewhere in this
        /// partial class. Default starts at index 0 and is replaced by the current index from
        /// GetIndex when the feature is readable.
        /// </summary>
        public static FeatureEnumerated GetFeatureEnumerated(int Hndl, string Feature)
        {
            FeatureEnumerated feature = new FeatureEnumerated();
            feature.Name = Feature;
            int intvalue;
            int retCode = AT_IsImplemented(Hndl, Feature, &intvalue);
            feature.IsAvailable = intvalue == 1;

            if (feature.IsAvailable)
            {
                feature.Enumerations = GetEnumerationObjects(Hndl, Feature).ToArray();
                // Index 0 is the fallback default when the current index cannot be read.
                feature.Default = 0;
                int readable, writable;
                AT_IsReadable(Hndl, Feature, &readable);
                AT_IsWritable(Hndl, Feature, &writable);
                feature.IsReadable = readable == 1;
                feature.IsWritable = writable == 1;

                if (feature.IsAvailable && feature.IsReadable)
                {
                    int? value = feature.GetIndex(Hndl);
                    if (value != null) feature.Default = (int)value;
                }
            }

            return feature;
        }

        /// <summary>
        /// Returns the current enum index, not its text. Use GetEnumStringByIndex with this index
        /// to get the string. Here the implementation flag is compared with the literal 1, equal to
        /// AT_TRUE.
        /// </summary>
        public static int? GetEnumerated(int handle, string Feature)
        {
            int Imp;
            int retCode = AT_IsImplemented(handle, Feature, &Imp);
            if (retCode != AT_SUCCESS || Imp != 1) return null;
            int value;
            retCode = AT_GetEnumerated(handle, Feature, &value);
            if (retCode != AT_SUCCESS) return null;
            return value;
        }

        /// <summary>
        /// Allocates a 256-char UTF-16 buffer (512 bytes) and passes the char count to the SDK. On
        /// success the text is read up to its terminating null. On failure null is returned. The
        /// buffer is freed in both cases.
        /// </summary>
        public static string GetEnumStringByIndex(int Hndl, string Feature, int Index)
        {
            string sensor = null;
            int sensorlength = 256;
            UnmanagedMemory m_pUnmanagedMemory = new UnmanagedMemory();
            IntPtr data = m_pUnmanagedMemory.Allocate(sensorlength * 2);

            int retCode = AT_GetEnumStringByIndex(Hndl, Feature, Index, (char*)data, sensorlength);
            bool success = retCode == AT_SUCCESS ? true : false;

            if (success)
            {
                // PtrToStringAuto reads the buffer as UTF-16 on Windows, which is the platform
                // these DLLs are loaded on, so it matches the char* the SDK filled.
                sensor = Marshal.PtrToStringAuto(data);
            }

            m_pUnmanagedMemory.FreeAll();
            return sensor;
        }

        /// <summary>
        /// Same buffer scheme as GetEnumStringByIndex. A value longer than 255 chars plus its
        /// terminator does not fit, and the SDK's non-success code then makes this return null.
        /// </summary>
        public static string GetString(int Hndl, string Feature)
        {
            string value = null;
            int stringlength = 256;
            UnmanagedMemory m_pUnmanagedMemory = new UnmanagedMemory();
            IntPtr data = m_pUnmanagedMemory.Allocate(stringlength*2);

            int retCode = AT_GetString(Hndl, Feature, (char*)data, stringlength);
            bool success = retCode == AT_SUCCESS ? true : false;
            
            if (success)
            {
                value = Marshal.PtrToStringAuto(data);
            }
            
            m_pUnmanagedMemory.FreeAll();
            return value;
        }

        /// <summary>
        /// Both acquisition helpers return the raw SDK code from AT_Command, 0 on success, rather
        /// than a bool.
        /// </summary>
        public static int AcquisitionStart(int handle)
        {
                        return AT_Command(handle, "AcquisitionStart");
        }

        
        public static int AcquisitionStop(int handle)
        {
            return AT_Command(handle, "AcquisitionStop");

        }

        /// <summary>
        /// Returns the raw code. Call it after AcquisitionStop to release buffers still queued with
        /// AT_QueueBuffer.
        /// </summary>
        public static int Flush(int handle)
        {
            return AT_Flush(handle);
        }

        /// <summary>
        /// hstart..hend and vstart..vend are inclusive pixel ranges. For example, hstart 1 and hend
        /// 2048 give an AOIWidth of 2048 and an AOILeft of 1. The writes happen in the order width,
        /// left, height, top. The first rejected write stops the sequence, so earlier writes stay
        /// applied. hbin and vbin are not read.
        /// </summary>
        public static int SetImage(Detector detector, int hbin, int vbin, int hstart, int hend, int vstart, int vend)
        {
            try
            {
                // A rejected write throws with the message "1". The catch block parses that
                // message back, so the method returns DRV_P1INVALID for every rejected AOI write
                // and 0 when all four succeed.
                if (!detector.AOIWidth.SetValue(detector.handle, hend - hstart + 1)) throw new Exception(DRV_P1INVALID.ToString());
                if (!detector.AOILeft.SetValue(detector.handle, hstart)) throw new Exception(DRV_P1INVALID.ToString());
                
                // The requested row count is raised to the detector's minimum AOI height. For
                // example, with a minimum of 8, vstart 100 and vend 102 ask for 3 rows but 8 are
                // written. AOITop is still set to vstart.
                int hgth = Math.Max(vend - vstart + 1, detector.AOIHeight.Minimum);
                if (!detector.AOIHeight.SetValue(detector.handle, hgth)) throw new Exception(DRV_P1INVALID.ToString());

                if (!detector.AOITop.SetValue(detector.handle, vstart)) throw new Exception(DRV_P1INVALID.ToString());

                return 0;
            }
            catch (Exception ex)
            {
                // Only exceptions whose message is a number become a return code here. The
                // DRV_P1INVALID messages thrown above give 1.
                return Int32.Parse(ex.Message);
            }         
        }

        /// <summary>
        /// Uses the full chip width and a band of rows around centre. Integer division makes the
        /// band odd-sized: centre 100 with height 20 gives rows 90..110, which is 21 rows, and
        /// height 21 gives the same band.
        /// </summary>
        public static int SetSingleTrack(Detector detector, int centre, int height)
        {
            return SetImage(detector, 1, 1, 1, (int)detector.Properties.ChipInfo.Size.Width, centre - height / 2, centre + height / 2);

        }

        /// <summary>
        /// Selects the whole chip, with columns 1..Width and rows 1..Height, both from the
        /// detector's ChipInfo and 1-based as SetImage expects.
        /// </summary>
        public static int SetFVB(Detector detector)
        {
            return SetImage(detector, 1, 1, 1, (int)detector.Properties.ChipInfo.Size.Width, 1, (int)detector.Properties.ChipInfo.Size.Height );

        }



    }
}
