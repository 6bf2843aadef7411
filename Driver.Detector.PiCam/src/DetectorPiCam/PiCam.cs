/*
 * Exposes the native camera library as static managed methods, and mirrors the library's structs
 * and enums so they can be marshaled. Most wrappers first ask the library for a parameter's value
 * type and refuse a mismatch. They then call the typed native getter or setter through stack
 * locals or short-lived UnmanagedMemory blocks, which are released with FreeAll before returning.
 * Arrays handed out by the library are copied into managed lists and then passed to the matching
 * Destroy call, so the returned values stay valid after the native memory is gone. Commits, online
 * floating-point sets and device commits share one static lock, and library shutdown, camera close
 * and acquisition start each run as a task that is waited on for at most 2000 ms. Acquired data
 * flows from the readout pointer that Acquire returns into AcquireGetFrameFromBuffer, which copies
 * out one frame per call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using DetectorPiCam.Classes;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.Tools;

namespace DetectorPiCam
{
    public partial class PiCam
    {
        #region PicamStringSize_SensorName

        /// <summary>
        /// Byte length of the inline sensor name inside each marshaled camera ID. It is the
        /// SizeConst of the ByValTStr field, so it sets bytes 8 through 71 of the 136-byte ID.
        /// Changing it moves serial_number and changes the stride that every camera ID array walk
        /// uses.
        /// </summary>
        const Int32 PicamStringSize_SensorName = 64;

        #endregion

        #region PicamStringSize_SerialNumber

        /// <summary>
        /// Byte length of the inline serial number, which is the last field of the camera ID. It
        /// covers bytes 72 through 135. Changing it changes Marshal.SizeOf of the ID, and with it
        /// every allocation and stride that is derived from that size.
        /// </summary>
        const Int32 PicamStringSize_SerialNumber = 64;

        #endregion

        #region PicamcameraIDBits

        /// <summary>
        /// Field order and Pack = 1 must match the native camera ID layout byte for byte, because
        /// arrays of it are walked by stride. With no CharSet set, each ByValTStr takes one byte
        /// per char, so the marshaled size is 4 + 4 + 64 + 64 = 136 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PicamCameraID
        {
            /// <summary>
            /// Occupies bytes 0 to 3. An enum field marshals as its underlying Int32, so a model
            /// code that has no named member still round-trips as a plain number rather than
            /// failing.
            /// </summary>
            public PicamModel                                                   model;
            /// <summary>
            /// Occupies bytes 4 to 7, directly after the model, because Pack = 1 inserts no padding
            /// between fields.
            /// </summary>
            public PicamComputerInterface                                       computer_interface;

            /// <summary>
            /// The name is stored inline rather than as a pointer. On read, the marshaler takes
            /// characters up to the first zero byte within the 64 bytes. On write, a longer managed
            /// string is cut to fit, with room left for the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PicamStringSize_SensorName)]
            public string                                                       sensor_name;

            /// <summary>
            /// Starts at byte 72, that is 8 bytes of enums plus 64 bytes of sensor name. The same
            /// inline rules apply as for the sensor name.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PicamStringSize_SerialNumber)]
            public string                                                       serial_number;

            /// <summary>
            /// Copies the ID into memory owned by the given UnmanagedMemory. The pointer stays
            /// valid only until that object's FreeAll runs. It returns IntPtr.Zero if the
            /// allocation fails, and then nothing is written.
            /// </summary>
            public static nint                                                  ToUnmanagedMemory(UnmanagedMemory memory, PicamCameraID id)
            {
                // The size comes from Marshal.SizeOf rather than a literal, so any change to the
                // field layout is followed automatically. The block belongs to the caller's
                // UnmanagedMemory, which lets one FreeAll release this copy together with anything
                // else the caller allocated there.
                nint                                                            output = memory.Allocate(Marshal.SizeOf(typeof(PicamCameraID)));
                
                if (output != IntPtr.Zero)
                    Marshal.StructureToPtr(id, output, true);

                return output;
            }

            /// <summary>
            /// Reads one camera ID from native memory. The caller stays responsible for freeing or
            /// destroying that memory.
            /// </summary>
            public static PicamCameraID                                         FromUnmanagedMemory(IntPtr ptr)
            {
                // PtrToStructure builds new managed strings from the inline bytes. The returned
                // struct therefore holds no reference into native memory, and the source can be
                // destroyed or freed as soon as this returns.
                PicamCameraID                                                   info = (PicamCameraID)Marshal.PtrToStructure(ptr, typeof(PicamCameraID));

                return info;
            }
        }

        #endregion

        #region PicamStringSize_FirmwareName

        /// <summary>
        /// Byte length of the inline firmware name. It is the first field of each firmware entry
        /// and covers bytes 0 to 63.
        /// </summary>
        const Int32 PicamStringSize_FirmwareName = 64;
        
        #endregion

        #region PicamStringSize_FirmwareDetail

        /// <summary>
        /// Byte length of the inline firmware detail. It covers bytes 64 to 319, which is why each
        /// firmware entry is 320 bytes.
        /// </summary>
        const Int32 PicamStringSize_FirmwareDetail = 256;

        #endregion

        #region PicamFirmwareDetail

        /// <summary>
        /// The native firmware detail is a fixed 64-byte name followed by a fixed 256-byte detail,
        /// 320 bytes in all with Pack = 1. GetFirmwareDetails walks the native array with this size
        /// as its stride.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PicamFirmwareDetail
        {
            /// <summary>
            /// First inline field. Its 64 bytes put the detail text at offset 64.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PicamStringSize_FirmwareName)]
            // ReSharper disable once NotAccessedField.Local
            string                                                              name;

            /// <summary>
            /// Second inline field, bytes 64 through 319. Its size plus the name's size gives the
            /// 320-byte stride used when walking firmware arrays.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PicamStringSize_FirmwareDetail)]
            // ReSharper disable once NotAccessedField.Local
            string                                                              detail;

            /// <summary>
            /// Same ownership rule as the camera ID copy: the memory lives until the caller's
            /// UnmanagedMemory.FreeAll, and the result is IntPtr.Zero if allocation fails.
            /// </summary>
            public static nint ToUnmanagedMemory(UnmanagedMemory memory, PicamFirmwareDetail id)
            {
                // Allocates exactly one marshaled firmware entry, 320 bytes, from the caller's
                // UnmanagedMemory, so it goes away at that object's FreeAll.
                nint                                                            output = memory.Allocate(Marshal.SizeOf(typeof(PicamFirmwareDetail)));

                if (output != IntPtr.Zero)
                    Marshal.StructureToPtr(id, output, true);

                return output;
            }

            /// <summary>
            /// Reads one 320-byte entry. GetFirmwareDetails calls this at each stride offset. The
            /// result holds managed strings only, so the native array can be destroyed right after
            /// the walk.
            /// </summary>
            public static PicamFirmwareDetail                                   FromUnmanagedMemory(IntPtr ptr)
            {
                PicamFirmwareDetail                                             info = (PicamFirmwareDetail)Marshal.PtrToStructure(ptr, typeof(PicamFirmwareDetail));

                return info;
            }
        }

        #endregion

        #region MoveMemory

        /// <summary>
        /// Raw byte copy, used to pack separately marshaled structs into one contiguous native
        /// array.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        static extern void                                                      MoveMemory(IntPtr dest, IntPtr src, Int32 size);

        #endregion

        #region Picam_GetVersion

        /// <summary>
        /// Takes four raw Int32 pointers, so the runtime does no marshaling here. Each pointer must
        /// address writable 4-byte storage that does not move during the call.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void Picam_GetVersion(Int32* major, Int32* minor, Int32* distribution, Int32* release);

        /// <summary>
        /// The library writes into stack locals, whose addresses are fixed, and only then are the
        /// values copied to the out parameters.
        /// </summary>
        public unsafe void                                                      GetVersion(out Int32 major, out Int32 minor, out Int32 distribution, out Int32 released)
        {
            // Locals of an unmanaged type live on the stack and are never moved by the garbage
            // collector, so their addresses can be taken without a fixed statement.
            Int32                                                               tmpMajor;
            Int32                                                               tmpMinor;
            Int32                                                               tmpDistribution;
            Int32                                                               tmpReleased;

            // The native declaration returns nothing, so there is no status to check. The four
            // values are used exactly as the library left them.
            Picam_GetVersion(&tmpMajor, &tmpMinor, &tmpDistribution, &tmpReleased);

            // Out parameters may refer to heap storage. They are therefore filled only from the
            // stack copies and are never handed to native code directly.
            major                                                               = tmpMajor;
            minor                                                               = tmpMinor;
            distribution                                                        = tmpDistribution;
            released                                                            = tmpReleased;
        }
        #endregion

        #region Picam_IsLibraryInitialized

        /// <summary>
        /// Unlike most declarations in this class, this one uses an out Int32 and lets the runtime
        /// marshal the flag, instead of passing a pointer to a stack local.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern void Picam_IsLibraryInitialized(out Int32 inited);

        /// <summary>
        /// The native flag is an Int32 where any non-zero value means initialized.
        /// </summary>
        public static Boolean                                                   IsLibraryInitialized()
        {
            // Starts at 0, so a call that writes nothing reads as not initialized and the method
            // returns false.
            Int32                                                               inited = 0;
            Picam_IsLibraryInitialized(out inited);
            // Only exactly 0 counts as false. For example, 1, -1 or any other non-zero value all
            // return true.
            if (inited == 0)
                return false;
            else
                return true;
        }
        #endregion

        #region Picam_InitializeLibrary

        /// <summary>
        /// Takes no arguments and returns nothing. The managed wrapper therefore cannot report
        /// whether initialization succeeded, only call it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern void Picam_InitializeLibrary();

        /// <summary>
        /// Initializes only when the library is not already up, so this can be called more than
        /// once.
        /// </summary>
        public static void                                                      InitializeLibrary()
        {
            // The check and the initialize are two separate native calls. A second
            // InitializeLibrary in a row sees the flag already set and leaves the library as it
            // is.
            if (!IsLibraryInitialized())
                Picam_InitializeLibrary();
        }

        #endregion

        #region Picam_UninitializeLibrary

        /// <summary>
        /// Declared void, so the shutdown result is not visible to managed code.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern void Picam_UninitializeLibrary();

        /// <summary>
        /// Runs on a worker task and waits at most 2000 ms, so a hung native shutdown cannot block
        /// the caller forever. After the timeout the method returns while the native call may still
        /// be running in the background.
        /// </summary>
        public static void                                                      UninitializeLibrary()
        {
            // StartNew runs the native shutdown as a separate task. The lambda captures nothing
            // from the caller, so no state is shared between the task and this method.
            Task                                                                t = Task.Factory.StartNew(() =>
                                                                                {
                                                                                    Picam_UninitializeLibrary();
                                                                                });
            // Wait(2000) returns true if the task finished in time and false after 2000 ms, and
            // the method returns normally either way. If the native call throws before the
            // timeout, Wait rethrows it wrapped in an AggregateException.
            bool                                                                b = t.Wait(2000);
        }

        #endregion

        #region Picam_DestroyString

        /// <summary>
        /// Public, unlike most declarations here, so code outside this class can pass strings that
        /// the library allocated back to the library for release.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void
                                                                                Picam_DestroyString(char* s);

        #endregion

        #region Picam_GetEnumerationString

        /// <summary>
        /// The library writes into s a pointer to a string it owns. char in C# is 16 bits wide, so
        /// the pointer is read as UTF-16 text.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetEnumerationString(PicamEnumeratedType type, Int32 value, char** s);

        /// <summary>
        /// Returns null, not an empty array, when the parameter is not an enumeration, has no
        /// capable collection constraint, or reports enumerated type 0. Only values that the
        /// library can name are included.
        /// </summary>
        public static                                                           EnumerationString[] GetEnumerationObjects(nint handle, PicamParameter type)
        {
            // Collects only the values that get a name. The list grows one entry at a time and is
            // copied to an array at the end.
            List<EnumerationString>                                             list    = new List<EnumerationString>();
            // The value type is asked for first, because the constraint and enumerated-type
            // queries below only make sense for enumerations.
            PicamValueType                                                      pvt     = GetParameterValueType(handle, type);

            if (pvt != PicamValueType.PicamValueType_Enumeration)
                return null;

            // The Capable category lists every value the hardware supports for this parameter.
            // Those values become the entries of the list.
            PicamCollectionConstraintNet                                        pcc     = GetParameterCollectionConstraint(handle, type, PicamConstraintCategory.PicamConstraintCategory_Capable);
    
            if (pcc == null)
                return null;
            
            // The enumerated type is passed with every value, so each integer is named from this
            // parameter's own enumeration and not from another one that happens to share numbers.
            PicamEnumeratedType                                                 met     = GetParameterEnumeratedType(handle, type);

            // A zero enumerated type means no type was written; the getter starts from 0.
            if (met == 0)
                return null;

            // The constraint stores its values as doubles. Each cast to Int32 truncates toward
            // zero, so for example 3.0 becomes 3. The cast result is used both for the name lookup
            // and for Value.
            for (Int32 i = 0; i < pcc.values_array.Count; i++)
            {
                // The name lookup is done per value. A parameter whose capable set has five values
                // makes five native lookups.
                string                                                          val     = GetEnumerationString(met, (Int32)pcc.values_array[i]);

                // Values the library returns no name for are left out, so the array can be shorter
                // than the constraint's value list.
                if (!String.IsNullOrEmpty(val))
                {
                    // Value is the same truncated integer that was used for the lookup, so it can
                    // be passed straight back to SetParameterIntegerValue for this parameter.
                    list.Add(new EnumerationString()
                    {
                        Name    = val,
                        Value   = (Int32)pcc.values_array[i]
                    });
                }
            }

            // ToArray copies the list, so the array does not change if the list is touched later.
            // An enumeration whose values all fail to resolve returns an empty array here, not
            // null.
            return list.ToArray();
        }

        /// <summary>
        /// Copies each native camera ID into a managed struct before the native array is destroyed,
        /// so the returned list stays valid afterwards.
        /// </summary>
        public static unsafe List<PicamCameraID>                                GetAvailableCameraIDs()
        {
            // Built up entry by entry. An empty list is returned when the library reports no
            // cameras.
            List<PicamCameraID>                                                 output  = new List<PicamCameraID>();
            void*                                                               rawData;
            Int32                                                               count;

            // The library allocates the ID array, then writes its address into rawData and its
            // length into count. The array stays library-owned until Picam_DestroyCameraIDs is
            // called.
            Picam_GetAvailableCameraIDs(&rawData, &count);

            // With a count of 0 or less, nothing is read and the list comes back empty.
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // The stride is the marshaled size of one ID. For example, at 136 bytes per ID
                    // the third entry (i = 2) starts 272 bytes in.
                    IntPtr                                                      tmp     = (IntPtr)rawData + i * Marshal.SizeOf(typeof(PicamCameraID));
                    // Each PtrToStructure call copies the inline name and serial into managed
                    // strings, so the entry survives the destroy call below.
                    PicamCameraID                                               info    = (PicamCameraID)Marshal.PtrToStructure(tmp, typeof(PicamCameraID));

                    // Entries keep the library's order. Index i in the list matches entry i in the
                    // native array.
                    output.Add(info);
                }

                // The native array is released only when at least one ID came back.
                Picam_DestroyCameraIDs(rawData);
            }

            // The list is a managed copy. The caller can keep it, pass IDs to OpenCamera or
            // IsCameraIDConnected, and never has to release it.
            return output;
        }

        /// <summary>
        /// Same walk and release rule as the available list, over cameras the library reports as
        /// unavailable.
        /// </summary>
        public static unsafe List<PicamCameraID>                                GetUnavailableCameraIDs()
        {
            // Same shape as the available-camera list. The IDs are collected into managed copies
            // before the native array is released.
            List<PicamCameraID>                                                 output          = new List<PicamCameraID>();
            void*                                                               rawData;
            Int32                                                               count;

            // Same native contract as the available call: a library-allocated array plus a count
            // written through the two pointers.
            Picam_GetUnavailableCameraIDs(&rawData, &count);

            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // Stride is the 136-byte marshaled ID. For example, entry 1 starts 136 bytes
                    // past rawData.
                    IntPtr                                                      tmp     = (IntPtr)rawData + i * Marshal.SizeOf(typeof(PicamCameraID));
                    PicamCameraID                                               info    = (PicamCameraID)Marshal.PtrToStructure(tmp, typeof(PicamCameraID));

                    output.Add(info);
                }

                // Released through the same destroy call as the available list, because both
                // arrays come from the library in the same format.
                Picam_DestroyCameraIDs(rawData);
            }

            return output;
        }

        /// <summary>
        /// The ID is marshaled into temporary native memory for the call and freed before
        /// returning. If allocation fails, the query is skipped and the result is false.
        /// </summary>
        public static unsafe bool                                               IsCameraIDConnected(PicamCameraID id)
        {
            // Starts at 0, so a failed allocation, or a call that writes nothing, makes the method
            // return false.
            Int32                                                               connected   = 0;
            // Each call creates its own UnmanagedMemory. The temporary ID copy therefore belongs
            // to this call alone and cannot be freed by another caller's FreeAll.
            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            // One marshaled ID, 136 bytes. The native call reads the ID from here rather than
            // taking the struct by value.
            IntPtr                                                              ptr         = unmanaged.Allocate(Marshal.SizeOf(typeof(PicamCameraID)));

            if (ptr != IntPtr.Zero)
            {
                // Writes the model, the interface and both inline strings into the 136 bytes the
                // library will read.
                Marshal.StructureToPtr(id, ptr, true);

                // The ID goes in as a native pointer and the flag comes back through the address
                // of the stack local.
                Picam_IsCameraIDConnected(ptr, &connected);
            }

            // Runs on both paths, so the temporary ID memory is released whether or not the query
            // ran.
            unmanaged.FreeAll();

            // IntToBool maps any non-zero flag to true.
            return IntToBool(connected);
        }

        /// <summary>
        /// Same temporary-copy pattern. If allocation fails, the result is false.
        /// </summary>
        public static unsafe bool                                               IsCameraIDOpenElsewhere(PicamCameraID id)
        {
            // Starts at 0, so a failed allocation or a missing write reads as not open elsewhere.
            Int32                                                               elsewhere   = 0;
            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            // Same 136-byte temporary ID as the connected query. It is freed at FreeAll below.
            IntPtr                                                              ptr         = unmanaged.Allocate(Marshal.SizeOf(typeof(PicamCameraID)));

            if (ptr != IntPtr.Zero)
            {
                Marshal.StructureToPtr(id, ptr, true);

                // The flag is written through the address of the stack local. The ID is read from
                // native memory.
                Picam_IsCameraIDOpenElsewhere(ptr, &elsewhere);
            }

            // Releases the temporary ID on every path through the method.
            unmanaged.FreeAll();

            return IntToBool(elsewhere);
        }

        #endregion

        #region Picam_DestroyCameraIDs

        /// <summary>
        /// Takes the array pointer exactly as it came from the available or unavailable query.
        /// Entries are not released one by one.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DestroyCameraIDs(void* id);

        #endregion

        #region Picam_GetAvailableCameraIDs

        /// <summary>
        /// Both outputs are pointers to caller storage: one receives the array address and one the
        /// count.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetAvailableCameraIDs(void** id_array, Int32* id_count);

        #endregion

        #region Picam_GetUnavailableCameraIDs

        /// <summary>
        /// Same signature as the available-camera query. The wrapper treats both results the same
        /// way.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetUnavailableCameraIDs(void** id_array, Int32* id_count);

        #endregion

        #region Picam_IsCameraIDConnected

        /// <summary>
        /// The ID is passed as a pointer to its marshaled bytes, so callers must marshal it first,
        /// as IsCameraIDConnected does.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_IsCameraIDConnected(IntPtr id, Int32* connected);

        #endregion

        #region Picam_IsCameraIDOpenElsewhere

        /// <summary>
        /// Same calling pattern as the connected query: a marshaled ID pointer in and an Int32 flag
        /// out.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_IsCameraIDOpenElsewhere(IntPtr id, Int32* open_elsewhere);

        #endregion

        #region Picam_DestroyHandles

        /// <summary>
        /// Public, so other code can hand a library-allocated handle array back to the library.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void                                        Picam_DestroyHandles(IntPtr* handle_array);

        #endregion

        #region Picam_OpenFirstCamera

        /// <summary>
        /// The library writes the opened camera's handle through the pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_OpenFirstCamera(IntPtr* camera);

        /// <summary>
        /// The handle is written through a local whose address is fixed, then copied to the ref
        /// parameter.
        /// </summary>
        public static unsafe void                                               OpenFirstCamera(ref nint handle)
        {
            // The ref parameter may alias a field of a heap object, whose address is not fixed. So
            // only this stack local is handed to native code.
            IntPtr                                                              tmpHandle;

            Picam_OpenFirstCamera(&tmpHandle);

            // The handle is copied once, after the native call has finished.
            handle                                                              = tmpHandle;
        }

        #endregion

        #region Picam_OpenCamera

        /// <summary>
        /// Takes a pointer to a marshaled ID and writes the new handle through the second pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_OpenCamera(IntPtr id, IntPtr* camera);

        /// <summary>
        /// Returns IntPtr.Zero when the temporary ID copy cannot be allocated or the library opens
        /// nothing. The temporary ID memory is freed before returning.
        /// </summary>
        public static unsafe IntPtr                                             OpenCamera(PicamCameraID id)
        {
            // Stays IntPtr.Zero unless the library writes a handle, so callers can compare the
            // result against zero.
            IntPtr                                                              output     = IntPtr.Zero;
            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            // Temporary 136-byte ID buffer. It lives only until FreeAll below.
            IntPtr                                                              ptr         = unmanaged.Allocate(Marshal.SizeOf(typeof(PicamCameraID)));
            
            if (ptr != IntPtr.Zero)
            {
                // The ID bytes must be in place before the open call, because the library reads
                // the camera to open from them.
                Marshal.StructureToPtr(id, ptr, true);
                // The address of the stack local output receives the handle. output lives on the
                // stack, so no pinning is needed.
                Picam_OpenCamera(ptr, &output);
            }

            // The ID copy is released after the open. The returned handle does not point into this
            // memory.
            unmanaged.FreeAll();
            
            return output;
        }

        #endregion

        #region Picam_CloseCamera

        /// <summary>
        /// Declared void, so a failed close is not reported to managed code.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern void                                                      Picam_CloseCamera(IntPtr camera);

        /// <summary>
        /// Closing is bounded to 2000 ms, like library shutdown. After the timeout the method
        /// returns even if the native close has not finished.
        /// </summary>
        public static void                                                      CloseCamera(nint camera)
        {
            // The lambda captures the handle value, so the task closes exactly the handle that was
            // passed in, even if it finishes after this method has returned.
            Task                                                                t = Task.Factory.StartNew(() =>
                                                                                {
                                                                                    Picam_CloseCamera(camera);
                                                                                });
            // Returns after the task finishes or after 2000 ms, whichever comes first. A fault
            // that happens within the wait is rethrown as an AggregateException.
            bool                                                                b = t.Wait(2000);
        }

        #endregion

        #region Picam_GetOpenCameras

        /// <summary>
        /// The library writes the address of a handle array and its length into the two pointers.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetOpenCameras(IntPtr** camera_array, Int32* camera_count);

        /// <summary>
        /// Reads count handles straight out of the native array into the returned list.
        /// </summary>
        public static unsafe List<nint>                                         GetOpenCameras()
        {
            // Receives one entry per open camera handle.
            List<nint>                                                          output  = new List<nint>();
            IntPtr*                                                             rawData;
            Int32                                                               count;

            // rawData receives a library-owned array of handles, and count its length.
            Picam_GetOpenCameras(&rawData, &count);

            // With a count of 0 the loop does not run and rawData is never dereferenced. Otherwise
            // rawData[i] copies each handle value into the list.
            for (int i = 0; i < count; i++)
                output.Add(rawData[i]);

            // The list holds handle values only. These can be passed to any method here that takes
            // a camera handle.
            return output;
        }

        #endregion

        #region Picam_IsCameraConnected

        /// <summary>
        /// The flag comes back through a pointer to an Int32.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_IsCameraConnected(IntPtr camera, Int32* connected);

        /// <summary>
        /// Any non-zero native flag counts as connected.
        /// </summary>
        public static unsafe bool                                               IsCameraConnected(nint camera)
        {
            Int32                                                               connected;

            // The address of the stack local is passed directly, since stack locals cannot move.
            Picam_IsCameraConnected(camera, &connected);

            // Any non-zero value counts as connected.
            return IntToBool(connected);
        }

        #endregion

        #region Picam_GetCameraID

        /// <summary>
        /// The second argument is caller-supplied storage for the ID. The library fills it rather
        /// than allocating memory of its own.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern void                                                      Picam_GetCameraID(IntPtr camera, IntPtr id);

        /// <summary>
        /// Returns a default, all-zero ID when the temporary buffer cannot be allocated.
        /// </summary>
        public static PicamCameraID                                             GetCameraID(nint camera)
        {
            // A default ID has model and interface 0 and null strings. This is what the caller
            // gets if the buffer cannot be allocated.
            PicamCameraID                                                       output      = new PicamCameraID();
            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            // The 136-byte buffer the library writes the ID into.
            IntPtr                                                              ptr         = unmanaged.Allocate(Marshal.SizeOf(typeof(PicamCameraID)));

            if (ptr != IntPtr.Zero)
            {
                // The library writes the camera's ID into the temporary buffer.
                Picam_GetCameraID(camera, ptr);

                // The copy into managed strings has to happen before FreeAll, because the buffer
                // is released there.
                output                                                          = (PicamCameraID)Marshal.PtrToStructure(ptr, typeof(PicamCameraID));
            }

            // The buffer is released on both paths. output already holds its own managed copy.
            unmanaged.FreeAll();

            return output;
        }

        #endregion

        #region Picam_DestroyFirmwareDetails

        /// <summary>
        /// Takes the firmware array pointer exactly as the library returned it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DestroyFirmwareDetails(void* firmware_array);

        #endregion

        #region Picam_GetFirmwareDetails

        /// <summary>
        /// A marshaled ID goes in, and an array pointer and count come out through the last two
        /// arguments.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetFirmwareDetails(IntPtr id, void** firmware_array, Int32* firmware_count);

        /// <summary>
        /// Each firmware entry is copied into a managed struct before the native array is
        /// destroyed. The camera ID copy is freed last.
        /// </summary>
        public static unsafe List<PicamFirmwareDetail>                          GetFirmwareDetails(PicamCameraID CameraId)
        {
            // Receives one entry per firmware record that the library reports.
            List<PicamFirmwareDetail>                                           output  = new List<PicamFirmwareDetail>();
            void*                                                               rawData;
            Int32                                                               count;
            // Owns the temporary ID copy until FreeAll at the end of the method.
            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            // ToUnmanagedMemory allocates from the same UnmanagedMemory that is freed at the end,
            // which ties the ID copy's lifetime to this call.
            IntPtr                                                              ptr         = PicamCameraID.ToUnmanagedMemory(unmanaged, CameraId);

            // The library allocates the firmware array and reports count entries of 320 bytes
            // each.
            Picam_GetFirmwareDetails(ptr, &rawData, &count);

            // With a count of 0 nothing is read, and the empty list is returned after the destroy
            // and free calls below.
            if (count > 0)
            {
                for (Int32 i = 0; i < count; i++)
                {
                    // The stride is the 320-byte marshaled firmware detail. For example, entry 1
                    // starts 320 bytes in.
                    IntPtr                                                      tmp     = (IntPtr)rawData + i * Marshal.SizeOf(typeof(PicamFirmwareDetail));
                    // Each entry is copied into a managed struct, so the list does not depend on
                    // the native array.
                    PicamFirmwareDetail                                         info    = PicamFirmwareDetail.FromUnmanagedMemory(tmp);

                    output.Add(info);
                }
            }

            // Unlike the camera ID lists, the firmware array is passed to its destroy call
            // whatever the count is.
            Picam_DestroyFirmwareDetails(rawData);

            // The ID copy is released last, after the library is done with it.
            unmanaged.FreeAll();

            return output;
        }

        #endregion

        #region Picam_DestroyModels

        /// <summary>
        /// Takes the model array pointer as returned by the demo-model query.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DestroyModels(PicamModel* model_array);

        #endregion

        #region Picam_GetAvailableDemoCameraModels

        /// <summary>
        /// Each element of the returned array is one PicamModel, marshaled as a 4-byte Int32.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetAvailableDemoCameraModels(PicamModel** model_array, Int32* model_count);

        /// <summary>
        /// Models are copied out before the native model array is released.
        /// </summary>
        public static unsafe List<PicamModel>                                   GetAvailableDemoCameraModels()
        {
            // One entry per demo model that the library offers.
            List<PicamModel>                                                    output  = new List<PicamModel>();
            PicamModel*                                                         rawData;
            Int32                                                               count;

            // The library writes a pointer to its model array and the number of models.
            Picam_GetAvailableDemoCameraModels(&rawData, &count);

            if (count > 0)
            {
                // rawData[i] is C# pointer indexing, so each step moves 4 bytes, the size of the
                // Int32-backed enum, and no Marshal call is involved. For example, entry 3 is read
                // 12 bytes past rawData.
                for (int i = 0; i < count; i++)
                    output.Add(rawData[i]);
            }
            
            // The model array is released whatever the count is, after every entry has been
            // copied.
            Picam_DestroyModels(rawData);

            return output;
        }

        #endregion

        #region Picam_ConnectDemoCamera

        /// <summary>
        /// The serial number is passed as a raw char pointer. The library reads the bytes at that
        /// address and writes the resulting ID into the memory at id.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_ConnectDemoCamera(PicamModel model, char* serial_number, IntPtr id);

        /// <summary>
        /// The serial number is passed as a one-byte-per-char ANSI string. The resulting ID is read
        /// back out of the temporary buffer before FreeAll. The result is null only when that
        /// buffer cannot be allocated.
        /// </summary>
        public static unsafe PicamCameraID?                                     ConnectDemoCamera(PicamModel model, string serial_number)
        {
            // Starts as null. It only becomes a value once the library has had a buffer to write
            // the ID into.
            PicamCameraID?                                                      output      = null;
            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            // One 136-byte ID buffer, which the library fills in during the connect call.
            IntPtr                                                              ptr         = unmanaged.Allocate(Marshal.SizeOf(typeof(PicamCameraID)));

            if (ptr != IntPtr.Zero)
            {
                // A null serial_number gives IntPtr.Zero here, and that zero reaches the library
                // as a null pointer.
                IntPtr                                                          sn  = Marshal.StringToHGlobalAnsi(serial_number);

                // The cast only retypes the address to match the declaration. The bytes are still
                // the one-byte-per-character ANSI text.
                Picam_ConnectDemoCamera(model, (char*)sn, ptr);

                // The ID the library wrote is copied into managed strings before FreeAll releases
                // the buffer.
                output                                                          = PicamCameraID.FromUnmanagedMemory(ptr);
            }

            // Releases the ID buffer on both paths.
            unmanaged.FreeAll();

            return output;
        }

        #endregion

        #region Picam_DisconnectDemoCamera

        /// <summary>
        /// Takes a pointer to a marshaled ID of the demo camera to remove.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern void                                                      Picam_DisconnectDemoCamera(IntPtr CameraID);

        /// <summary>
        /// The ID is copied to native memory for the call and freed afterwards.
        /// </summary>
        public static void                                                      DisconnectDemoCamera(PicamCameraID id)
        {
            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            // The ID copy is allocated from the UnmanagedMemory that is freed right after the
            // call.
            IntPtr                                                              ptr         = PicamCameraID.ToUnmanagedMemory(unmanaged, id);

            // The library reads the ID from native memory for the disconnect.
            Picam_DisconnectDemoCamera(ptr);

            // The temporary ID is released once the disconnect has returned.
            unmanaged.FreeAll();
        }
        #endregion

        #region Picam_IsDemoCamera

        /// <summary>
        /// A marshaled ID pointer goes in and an Int32 flag comes out.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_IsDemoCamera(IntPtr CameraID, Int32* demo);

        /// <summary>
        /// The ID is copied to native memory for the call and freed afterwards. Any non-zero flag
        /// means a demo camera.
        /// </summary>
        public static unsafe bool                                               IsDemoCamera(PicamCameraID id)
        {
            // Starts at 0, so a call that writes nothing reads as not a demo camera.
            Int32                                                               demo        = 0;
            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            // The ID is written into temporary memory that lives until FreeAll below.
            IntPtr                                                              ptr         = PicamCameraID.ToUnmanagedMemory(unmanaged, id);

            // The library reads the ID and sets the flag through the address of the stack local.
            Picam_IsDemoCamera(ptr, &demo);

            // Released before the flag is converted. The flag is a stack value and does not depend
            // on that memory.
            unmanaged.FreeAll();

            return IntToBool(demo);
        }

        #endregion

        #region Picam_GetParameterIntegerValue

        /// <summary>
        /// The value is written through a pointer to an Int32. The same entry point serves
        /// integers, enumerations and booleans.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterIntegerValue(IntPtr camera, PicamParameter parameter, Int32* value);

        /// <summary>
        /// Booleans are read through the same Int32 call, so this also serves enumerations and
        /// booleans. Returns null only for other, non-zero value types.
        /// </summary>
        public static unsafe Int32?                                             GetParameterIntegerValue(IntPtr handle, PicamParameter parameter)
        {
            // Asked for first, because the native call would read any parameter as a plain Int32
            // whatever its real type.
            PicamValueType                                                      pvt = GetParameterValueType(handle, parameter);

            // Value types start at 1, so a value type of 0 does not match this rejection and the
            // read still goes ahead.
            if (pvt != PicamValueType.PicamValueType_Integer &&
                pvt != PicamValueType.PicamValueType_Enumeration &&
                pvt != PicamValueType.PicamValueType_Boolean &&
                pvt > 0)
                return null;

            // Starts at 0, so a call that writes nothing returns 0 rather than unset stack
            // contents.
            Int32                                                               val = 0;

            // The pointer targets a stack local, so the library's write cannot land in memory the
            // collector might move.
            Picam_GetParameterIntegerValue(handle, parameter, &val);

            // Int32 converts implicitly to Int32?, so once the type check passes the result always
            // has a value. Null comes only from the check above.
            return val;
        }

        #endregion

        #region Picam_SetParameterIntegerValue

        /// <summary>
        /// Returns a PicamError, which lets the integer setter report whether the library accepted
        /// the write.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern PicamError                                                Picam_SetParameterIntegerValue(IntPtr camera, PicamParameter parameter, Int32 value);

        /// <summary>
        /// Writes only after the library confirms the value is settable. Returns true only when the
        /// native set reports no error.
        /// </summary>
        public static unsafe bool                                               SetParameterIntegerValue(nint handle, PicamParameter parameter, Int32 value)
        {
            // The same number is used for the settable check and for the set, so the value that
            // was checked is the value that is written.
            Int32                                                               inValue     = value;
            // Starts at 0, so a check that writes nothing reads as not settable.
            Int32                                                               settable    = 0;
            // Value type is checked before anything is written, so a parameter of another type is
            // never touched.
            PicamValueType                                                      pvt         = GetParameterValueType(handle, parameter);

            // Booleans are not listed here, so a boolean parameter is refused and has to go
            // through SetParameterBooleanValue. A value type of 0 passes, just as it does in the
            // getter.
            if (pvt != PicamValueType.PicamValueType_Integer &&
                pvt != PicamValueType.PicamValueType_Enumeration &&
                pvt > 0)
                return false;

            // The settable check runs on the exact value, so an out-of-range value returns false
            // before any write happens.
            Picam_CanSetParameterIntegerValue(handle, parameter, value, &settable);
            
            // A refused value returns false without calling the setter.
            if (settable == 0)
                return false;

            // The returned code is the only failure signal. Any code other than None gives false.
            var                                                                 rc          = Picam_SetParameterIntegerValue(handle, parameter, inValue);

            if (rc == PicamError.PicamError_None)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Booleans are stored natively as integer 1 or 0. This returns true once the value type
        /// matches, whatever the native set does.
        /// </summary>
        public static Boolean                                                   SetParameterBooleanValue(IntPtr handle, PicamParameter parameter, Boolean value)
        {
            // Asked for once. Only a boolean-typed parameter reaches the native write.
            PicamValueType                                                      pvt = GetParameterValueType(handle, parameter);

            // Integer and enumeration parameters are refused here even though they share the same
            // native setter.
            if (pvt != PicamValueType.PicamValueType_Boolean)
                return false;

            // true maps to 1 and false to 0, the same convention that IntToBool reverses when
            // reading.
            if (value)
                Picam_SetParameterIntegerValue(handle, parameter, 1);
            else
                Picam_SetParameterIntegerValue(handle, parameter, 0);

            // Neither native call's PicamError is captured, so the result reflects only the type
            // check.
            return true;
        }

        /// <summary>
        /// Returns the type-specific getter's result boxed, or null for a value type not listed.
        /// Booleans and enumerations come back as Int32?.
        /// </summary>
        public static Object                                                    GetParameterValue(IntPtr handle, PicamParameter parameter)
        {
            // Asked for once to choose the getter. Each getter then asks again and checks the type
            // itself.
            PicamValueType                                                      pvt = GetParameterValueType(handle, parameter);

            switch (pvt)
            {
                // Booleans are read through the integer getter, so the result is a boxed Int32,
                // not a Boolean. Callers can pass it to IntToBool.
                case PicamValueType.PicamValueType_Boolean:                     return GetParameterIntegerValue(handle, parameter);
                // Enumerations also come back as a boxed Int32. GetEnumerationObjects can be used
                // to name the value.
                case PicamValueType.PicamValueType_Enumeration:                 return GetParameterIntegerValue(handle, parameter);
                // Boxed as a Double. A nullable with no value boxes to null.
                case PicamValueType.PicamValueType_FloatingPoint:               return GetParameterFloatingPointValue(handle, parameter);
                // Plain integers come back as a boxed Int32.
                case PicamValueType.PicamValueType_Integer:                     return GetParameterIntegerValue(handle, parameter);
                // 64-bit values come back as a boxed Int64, so callers must not cast them to
                // Int32.
                case PicamValueType.PicamValueType_LargeInteger:                return GetParameterLargeIntegerValue(handle, parameter);
                // Returns a List<PicamModulation>, which can be empty but is never null.
                case PicamValueType.PicamValueType_Modulations:                 return GetParameterModulationsValue(handle, parameter);
                // Returns a boxed PicamPulse, or null when the library gives no pulse.
                case PicamValueType.PicamValueType_Pulse:                       return GetParameterPulseValue(handle, parameter);
                // ROI values are read only through the fixed Rois parameter, whichever parameter
                // was passed in.
                case PicamValueType.PicamValueType_Rois:                        return GetParameterRoisValue(handle);
                // Covers value type 0 and any number outside the listed members, so an unknown
                // type returns null.
                default:                                                        return null;
            }
        }

        #endregion

        #region Picam_CanSetParameterIntegerValue

        /// <summary>
        /// Takes the exact candidate value and writes a non-zero flag through settable when that
        /// value is allowed.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_CanSetParameterIntegerValue(IntPtr camera, PicamParameter parameter, Int32 value, Int32* settable);

        #endregion

        #region Picam_GetParameterLargeIntegerValue

        /// <summary>
        /// The 64-bit value is written through a pointer to an Int64.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterLargeIntegerValue(IntPtr camera, PicamParameter parameter, Int64* value);

        /// <summary>
        /// Returns null unless the parameter really is a 64-bit integer.
        /// </summary>
        public static unsafe Int64?                                             GetParameterLargeIntegerValue(IntPtr handle, PicamParameter parameter)
        {
            // Only LargeInteger passes. A plain integer parameter is not widened through this
            // path.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_LargeInteger)
                return null;

            // Starts at 0, so a call that writes nothing returns 0.
            Int64                                                               val = 0;

            // The address of the stack local receives the 64-bit value.
            Picam_GetParameterLargeIntegerValue(handle, parameter, &val);

            return val;
        }

        #endregion

        #region Picam_SetParameterLargeIntegerValue

        /// <summary>
        /// Declared void, so no native error code is available to report.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern void                                                      Picam_SetParameterLargeIntegerValue(IntPtr camera, PicamParameter parameter, Int64 value);

        /// <summary>
        /// Returns false when the type does not match or the value is not settable. Otherwise it
        /// returns true after the set, without checking the native result.
        /// </summary>
        public static unsafe bool                                               SetParameterLargeIntegerValue(nint handle, PicamParameter parameter, Int64 value)
        {
            // Starts at 0, so a check that writes nothing refuses the value.
            Int32                                                               settable    = 0;

            // The type is checked before the settable query, so mismatched parameters never reach
            // the library.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_LargeInteger)
                return false;

            // The check uses the full 64-bit value. The same value is written below.
            Picam_CanSetParameterLargeIntegerValue(handle, parameter, value, &settable);

            if (settable == 0)
                return false;

            // Called only after the settable flag came back non-zero.
            Picam_SetParameterLargeIntegerValue(handle, parameter, value);
            
            return true;
        }

        #endregion

        #region Picam_CanSetParameterLargeIntegerValue

        /// <summary>
        /// Same pattern as the integer check, but with a 64-bit candidate value.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_CanSetParameterLargeIntegerValue(IntPtr camera, PicamParameter parameter, Int64 value, Int32* settable);

        #endregion

        #region Picam_GetParameterFloatingPointValue

        /// <summary>
        /// The value is written through a pointer to a Double.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterFloatingPointValue(IntPtr camera, PicamParameter parameter, Double* value);

        /// <summary>
        /// Returns null unless the parameter is floating point.
        /// </summary>
        public static unsafe Double?                                            GetParameterFloatingPointValue(nint handle, PicamParameter parameter)
        {
            // Only FloatingPoint passes. Integer parameters are not converted.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_FloatingPoint)
                return null;

            // Starts at 0.0, so a call that writes nothing returns 0.0.
            Double                                                              val = 0.0;

            // The address of the stack local receives the 8-byte double.
            Picam_GetParameterFloatingPointValue(handle, parameter, &val);

            return val;
        }

        #endregion

        #region Picam_SetParameterFloatingPointValue

        /// <summary>
        /// Returns a PicamError, so the floating-point setter can report whether the write was
        /// accepted.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern PicamError                                                Picam_SetParameterFloatingPointValue(IntPtr camera, PicamParameter parameter, Double value);

        /// <summary>
        /// The value is checked for settability first. Returns true only when the native set
        /// reports no error.
        /// </summary>
        public static unsafe bool                                               SetParameterFloatingPointValue(nint handle, PicamParameter parameter, Double value)
        {
            // The same double is used for the check and for the set.
            Double                                                              inValue     = value;
            // Starts at 0, so a check that writes nothing refuses the value.
            Int32                                                               settable    = 0;

            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_FloatingPoint)
                return false;

            // Checked on the exact double. A value the library does not allow returns false before
            // any write.
            Picam_CanSetParameterFloatingPointValue(handle, parameter, inValue, &settable);
            
            if (settable == 0)
                return false;

            // The returned code decides the result. Only None gives true.
            var                                                                 rc          = Picam_SetParameterFloatingPointValue(handle, parameter, inValue);
            
            if (rc == PicamError.PicamError_None)
                return true;
            else
                return false;
        }
        #endregion

        #region Picam_CanSetParameterFloatingPointValue

        /// <summary>
        /// Writes a non-zero settable flag when the given double is allowed for the parameter.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_CanSetParameterFloatingPointValue(IntPtr camera, PicamParameter parameter, Double value, Int32* settable);

        #endregion

        #region
        
        /// <summary>
        /// One region of interest as six Int32 fields, 24 bytes with Pack = 1. Width and height
        /// count pixels, and binning divides them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PicamRoi
        {
            /// <summary>
            /// Offsets follow declaration order with Pack = 1: x at 0, width at 4, x_binning at 8,
            /// y at 12, height at 16 and y_binning at 20. Reordering these fields changes what the
            /// library reads.
            /// </summary>
            public Int32                                                        x;
	        /// <summary>
	        /// A count of columns starting at x. For example, x = 10 with width = 10 covers columns
	        /// 10 through 19, which matches the inclusive conversion from regions.
	        /// </summary>
	        public Int32                                                        width;
	        /// <summary>
	        /// Horizontal binning factor. 1 means no binning, and it is forced to 1 when software
	        /// binning is chosen.
	        /// </summary>
	        public Int32                                                        x_binning;
	        /// <summary>
	        /// Starts the vertical half of the region, which mirrors x, width and x_binning.
	        /// </summary>
	        public Int32                                                        y;
	        /// <summary>
	        /// A count of rows starting at y. For example, y = 0 with height = 100 covers rows 0
	        /// through 99.
	        /// </summary>
	        public Int32                                                        height;
	        /// <summary>
	        /// Vertical binning factor. 1 means no binning.
	        /// </summary>
	        public Int32                                                        y_binning;
        }

        #endregion

        #region PicamRois

        /// <summary>
        /// The native ROI set: a pointer to a contiguous PicamRoi array plus its count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PicamRois
        {
            /// <summary>
            /// The address of the first of roi_count contiguous 24-byte entries. When built by the
            /// setter it points into memory that is freed once the native calls return.
            /// </summary>
            public unsafe PicamRoi*                                             roi_array;
            /// <summary>
            /// With Pack = 1 the count follows the pointer directly. The count decides how many
            /// 24-byte entries the library reads.
            /// </summary>
            public Int32                                                        roi_count;
        }

        #endregion

        #region Picam_DestroyRois

        /// <summary>
        /// Takes the set pointer exactly as the ROI getters received it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DestroyRois(PicamRois* rois);

        #endregion

        #region Picam_GetParameterRoisValue

        /// <summary>
        /// The library writes a pointer to a set it allocated. The set has to be passed back to
        /// Picam_DestroyRois.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterRoisValue(IntPtr camera, PicamParameter parameter, PicamRois** value);

        /// <summary>
        /// Returns an empty list, never null, when the parameter is not ROI-typed or the library
        /// returns no set. Entries are copied before the native set is destroyed.
        /// </summary>
        public static unsafe List<PicamRoi>                                     GetParameterRoisValue(nint handle)
        {
            // Returned as it is on every early exit, so callers can always iterate the result.
            List<PicamRoi>                                                      results     = new List<PicamRoi>();
            // This getter takes no parameter argument, so it always asks about
            // PicamParameter_Rois.
            PicamValueType                                                      pvt         = GetParameterValueType(handle, PicamParameter.PicamParameter_Rois);

            if (pvt != PicamValueType.PicamValueType_Rois)
                return results;

            PicamRois*                                                          pRois;

            // pRois receives the address of the library's ROI set.
            Picam_GetParameterRoisValue(handle, PicamParameter.PicamParameter_Rois, &pRois);

            if ((IntPtr)pRois == IntPtr.Zero)
                return results;

            // Copies only the header: the array pointer and the count. The pointer still refers to
            // library memory until the destroy call below.
            PicamRois                                                           rois = (PicamRois)Marshal.PtrToStructure((IntPtr)pRois, typeof(PicamRois));

            // roi_count drives the loop, so a count of 0 gives an empty list while the set is
            // still destroyed.
            for (int i = 0; i < rois.roi_count; i++)
            {
                // For example, with 24-byte ROIs the second entry (i = 1) starts 24 bytes past
                // roi_array.
                IntPtr                                                          ptr         = (IntPtr)rois.roi_array + i * Marshal.SizeOf(typeof(PicamRoi));
                // Each entry is copied into a managed struct before the set is released.
                PicamRoi                                                        info        = (PicamRoi)Marshal.PtrToStructure(ptr, typeof(PicamRoi));

                results.Add(info);
            }

            // Destroy takes the set pointer as received, not roi_array, and neither pointer is
            // used after this call.
            Picam_DestroyRois(pRois);

            return results;
        }

        #endregion

        #region Picam_SetParameterRoisValue

        /// <summary>
        /// Returns a PicamError, so the ROI setter can tell whether the library accepted the set.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         Picam_SetParameterRoisValue(IntPtr camera, PicamParameter parameter, PicamRois* value);

        /// <summary>
        /// Returns false for a wrong value type or a null or empty list. Otherwise it builds one
        /// contiguous native array, asks whether it is settable, sets it only if so, and frees the
        /// array afterwards.
        /// </summary>
        public static unsafe bool                                               SetParameterRoisValue(nint handle, List<PicamRoi> value)
        {
            // Starts at 0, so a check that writes nothing leaves the ROIs unapplied.
            int                                                                 settable    = 0;

            // A null or empty list is refused before any memory is allocated or any native call is
            // made.
            if (GetParameterValueType(handle, PicamParameter.PicamParameter_Rois) != PicamValueType.PicamValueType_Rois ||
                value == null || value.Count == 0)
                return false;

            // Owns both native blocks below, and releases them together at FreeAll.
            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            PicamRoi[]                                                          rois        = value.ToArray();
            // Each ROI is marshaled into a scratch slot and then copied to offset i * 24. For
            // example, three ROIs need 72 bytes, and the third starts at byte 48.
            int                                                                 uSize       = Marshal.SizeOf(typeof(PicamRoi));
            // The size of the whole array. For example, five ROIs need 5 × 24 = 120 bytes.
            int                                                                 totalSize   = uSize * value.Count;
            // Holds the final contiguous array that the library reads. If this pointer changes,
            // roi_array has to follow it.
            IntPtr                                                              ptr         = unmanaged.Allocate(totalSize);
            IntPtr                                                              ptr2        = unmanaged.Allocate(Marshal.SizeOf(typeof(PicamRoi)));

            // The scratch slot is overwritten on each pass, and MoveMemory copies the freshly
            // marshaled 24 bytes into place before the next pass overwrites it.
            for (int i = 0; i < value.Count; i++)
            {
                Marshal.StructureToPtr(value[i], ptr2, true);
                // IntPtr arithmetic counts bytes, so for example i = 2 writes bytes 48 through 71
                // of the array.
                MoveMemory(ptr + i * uSize, ptr2, uSize);
            }

            // actual lives on the stack and points at the array block, so &actual stays valid for
            // both native calls below.
            PicamRois                                                           actual = new PicamRois()
            {
                roi_array = (PicamRoi*)ptr,
                roi_count = value.Count,
            };

            // The same native set is passed to the check and to the set, so both see identical
            // data.
            Picam_CanSetParameterRoisValue(handle, PicamParameter.PicamParameter_Rois, &actual, &settable);

            // Stays false unless the set runs and reports no error.
            bool                                                                applied     = false;

            // A refused set skips the write and falls through to FreeAll with applied still false.
            if (settable != 0)
            {
                // Called with the same stack header and array that the check just approved.
                var                                                             rc  = Picam_SetParameterRoisValue(handle, PicamParameter.PicamParameter_Rois, &actual);

                // Only PicamError_None counts as applied.
                applied                                                         = rc == PicamError.PicamError_None;
            }

            // The native copy is freed after the call. From here the library's own ROI value is
            // what counts.
            unmanaged.FreeAll();

            // true only when the value was settable and the library reported no error on the set.
            return applied;
        }

        /// <summary>
        /// Region bounds are inclusive, so the width is x2 - x1 + 1. For example, x1 = 10 and x2 =
        /// 19 give a width of 10.
        /// </summary>
        public static bool                                                      SetParameterRoisValue(nint handle, List<RegionDefinition> rois, Boolean useSoftwareBinning = false)
        {
            // Regions are converted in order, so ROI i comes from region i. For example, y1 = 0
            // and y2 = 99 give a height of 100.
            List<PicamRoi>                                                      picamRois   = new List<PicamRoi>();

            // With software binning, the camera reads at binning 1 and any binning is left to
            // later processing. Otherwise the region's own binning goes to the hardware.
            if (useSoftwareBinning)
                foreach (RegionDefinition r in rois)
                    picamRois.Add(new PicamRoi() {
                                                    x           = r.x1,
                                                    width       = r.x2 - r.x1 + 1,
                                                    x_binning   = 1,
                                                    y           = r.y1,
                                                    height      = r.y2 - r.y1 + 1,
                                                    y_binning   = 1
                                                  });
            else
                foreach (RegionDefinition r in rois)
                    picamRois.Add(new PicamRoi() {
                                                    x           = r.x1,
                                                    width       = r.x2 - r.x1 + 1,
                                                    x_binning   = r.xbin,
                                                    y           = r.y1,
                                                    height      = r.y2 - r.y1 + 1,
                                                    y_binning   = r.ybin
                                                  });

            // An empty region list produces an empty ROI list, which the overload refuses with
            // false.
            return SetParameterRoisValue(handle, picamRois);
        }

        #endregion

        #region Picam_CanSetParameterRoisValue
        
        /// <summary>
        /// Takes a pointer to a ROI set header and writes a non-zero settable flag when the whole
        /// set is allowed.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_CanSetParameterRoisValue(IntPtr camera, PicamParameter parameter, PicamRois* value, Int32* settable);

        #endregion

        #region Picam_DestroyPulses

        /// <summary>
        /// Takes the pulse pointer as the library returned it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DestroyPulses(PicamPulse* pulses);

        #endregion

        #region Picam_GetParameterPulseValue

        /// <summary>
        /// The library writes a pointer to a pulse it allocated, which has to be passed back to
        /// Picam_DestroyPulses.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterPulseValue(IntPtr camera, PicamParameter parameter, PicamPulse** value);

        /// <summary>
        /// Returns null for a wrong type or a null native result. The pulse is copied before the
        /// native value is destroyed.
        /// </summary>
        public static unsafe PicamPulse?                                        GetParameterPulseValue(nint handle, PicamParameter parameter)
        {
            List<PicamPulse>                                                    results     = new List<PicamPulse>();

            // Only Pulse passes. Other types return null before any native memory is involved.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_Pulse)
                return null;

            PicamPulse*                                                         pulse;

            // pulse receives the library's pointer, or zero when it returns nothing.
            Picam_GetParameterPulseValue(handle, parameter, &pulse);

            if ((IntPtr)pulse == IntPtr.Zero)
                return null;

            // PtrToStructure copies both doubles, delay and then width, into a managed value.
            PicamPulse                                                          p           = (PicamPulse)Marshal.PtrToStructure((IntPtr)pulse, typeof(PicamPulse));

            // The pulse is released only after its values have been copied into p.
            Picam_DestroyPulses(pulse);

            return p;
        }

        #endregion

        #region Picam_SetParameterPulseValue

        /// <summary>
        /// Declared void, so the pulse setter has no native result to report.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_SetParameterPulseValue(IntPtr camera, PicamParameter parameter, PicamPulse* value);
        
        /// <summary>
        /// Marshals the pulse into temporary memory, asks the library whether it may be set, writes
        /// it only if so, then frees the memory. The returned true reflects only the value-type
        /// check, not whether the write happened.
        /// </summary>
        public static unsafe bool                                               SetParameterPulseValue(nint handle, PicamParameter parameter, PicamPulse value)
        {
            // Starts at 0, so a check that writes nothing skips the write.
            Int32                                                               settable    = 0;

            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_Pulse)
                return false;

            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            Int32                                                               size        = Marshal.SizeOf(typeof(PicamRoi));
            // The typed pointer lets the same block go to both the check and the set call.
            PicamPulse*                                                         actual      = (PicamPulse*)unmanaged.Allocate(size);

            // Writes delay and width into the block the library will read.
            Marshal.StructureToPtr(value, (IntPtr)actual, true);

            // The library checks the marshaled pulse as a whole.
            Picam_CanSetParameterPulseValue(handle, parameter, actual, &settable);

            // Only a non-zero settable flag leads to the write.
            if (settable != 0)
                Picam_SetParameterPulseValue(handle, parameter, actual);

            // The temporary pulse is released after both native calls have returned.
            unmanaged.FreeAll();

            return true;
        }

        #endregion

        #region Picam_CanSetParameterPulseValue

        /// <summary>
        /// Reads the pulse through the pointer and writes a non-zero flag when it is allowed.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_CanSetParameterPulseValue(IntPtr camera, PicamParameter parameter, PicamPulse* value, Int32* settable);

        #endregion

        #region PicamModulation

        /// <summary>
        /// Four doubles in native order. The struct is walked by its marshaled size of 32 bytes.
        /// </summary>
        public struct PicamModulation
        {
            /// <summary>
            /// Structs default to sequential layout, and four doubles need no padding: duration at
            /// 0, frequency at 8, phase at 16 and output_signal_frequency at 24.
            /// </summary>
            public Double                                                       duration;
            public Double                                                       frequency;
            public Double                                                       phase;
            public Double                                                       output_signal_frequency;
        }

        #endregion

        #region PicamModulations

        /// <summary>
        /// A pointer followed by a count, with default packing. This is the header that the
        /// modulation getters read and the setter builds.
        /// </summary>
        public struct PicamModulations
        {
            /// <summary>
            /// The address of modulation_count contiguous 32-byte entries.
            /// </summary>
            public unsafe PicamModulation*                                      modulation_array;
            /// <summary>
            /// The number of entries the library reads from or writes to modulation_array.
            /// </summary>
            public Int32                                                        modulation_count;
        }

        #endregion

        #region Picam_DestroyModulations

        /// <summary>
        /// Takes the header pointer exactly as a modulations getter received it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DestroyModulations(PicamModulations* modulations);

        #endregion

        #region Picam_GetParameterModulationsValue

        /// <summary>
        /// The library writes a pointer to a header it allocated, and that header has to be passed
        /// back to Picam_DestroyModulations.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterModulationsValue(IntPtr camera, PicamParameter parameter, PicamModulations** value);
        
        /// <summary>
        /// Returns an empty list, never null, when the type does not match or nothing is returned.
        /// Entries are copied before the native value is destroyed.
        /// </summary>
        public static unsafe List<PicamModulation>                              GetParameterModulationsValue(nint handle, PicamParameter parameter)
        {
            // Returned as is on every early exit.
            List<PicamModulation>                                               results     = new List<PicamModulation>();

            // Only Modulations passes. Other types never reach the native getter.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_Modulations)
                return results;

            PicamModulations*                                                   pModulations;

            // pModulations receives the library's header pointer, or zero.
            Picam_GetParameterModulationsValue(handle, parameter, &pModulations);

            if ((IntPtr)pModulations == IntPtr.Zero)
                return results;

            // Copies the header's pointer and count. The array it points to is still library
            // memory.
            PicamModulations                                                    modulations = (PicamModulations)Marshal.PtrToStructure((IntPtr)pModulations, typeof(PicamModulations));

            // A count of 0 leaves the list empty, while the header is still destroyed below.
            for (int i = 0; i < modulations.modulation_count; i++)
            {
                // The stride is the 32-byte marshaled modulation. For example, entry 2 starts 64
                // bytes past modulation_array.
                IntPtr                                                          ptr         = (IntPtr)modulations.modulation_array + i * Marshal.SizeOf(typeof(PicamModulation));
                // Each entry's four doubles are copied into a managed struct.
                PicamModulation                                                 info        = (PicamModulation)Marshal.PtrToStructure(ptr, typeof(PicamModulation));

                results.Add(info);
            }

            // Released only after every entry has been copied.
            Picam_DestroyModulations(pModulations);

            return results;
        }        

        #endregion

        #region Picam_SetparameterModulationsValue

        /// <summary>
        /// Declared void, so the modulation setter has no native result to check.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_SetParameterModulationsValue(IntPtr camera, PicamParameter parameter, PicamModulations* value);

        /// <summary>
        /// Builds one contiguous native modulation array the same way the ROI setter does, asks
        /// whether it may be set, and writes only if so. Returns false for a wrong type or a null
        /// or empty list, and otherwise true, whether or not the library accepted the write.
        /// </summary>
        public static unsafe bool                                               SetParameterModulationsValue(nint handle, PicamParameter parameter, List<PicamModulation> value)
        {
            // Starts at 0, so a check that writes nothing skips the write.
            int                                                                 settable    = 0;

            // A null or empty list is refused before any allocation.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_Modulations ||
                value == null || value.Count == 0)
                return false;

            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            PicamModulation[]                                                   modulations = value.ToArray();
            // 32 bytes per modulation. For example, three modulations need 96 bytes and the third
            // starts at byte 64.
            int                                                                 uSize       = Marshal.SizeOf(typeof(PicamModulation));
            int                                                                 totalSize   = uSize * value.Count;
            // The final contiguous array. The header below points at it.
            IntPtr                                                              ptr         = unmanaged.Allocate(totalSize);
            // A single scratch slot. Each modulation is marshaled here before being copied into
            // place.
            IntPtr                                                              ptr2        = unmanaged.Allocate(Marshal.SizeOf(typeof(PicamModulation)));

            // The slot is reused on each pass, so each copy has to finish before the next marshal
            // call.
            for (int i = 0; i < value.Count; i++)
            {
                Marshal.StructureToPtr(value[i], ptr2, true);
                // Byte offset i × 32 into the array. For example, i = 1 lands at byte 32.
                MoveMemory(ptr + i * uSize, ptr2, uSize);
            }

            // A stack header pointing at the array. Its address stays valid for both native calls.
            PicamModulations                                                    actual = new PicamModulations()
            {
                modulation_array = (PicamModulation*)ptr,
                modulation_count = value.Count,
            };

            // The library checks the whole modulation set through the header.
            Picam_CanSetParameterModulationsValue(handle, parameter, &actual, &settable);

            // The same header and array that the check approved are passed to the set.
            if (settable != 0)
                Picam_SetParameterModulationsValue(handle, parameter, &actual);

            // Both native blocks are released after the native calls have returned.
            unmanaged.FreeAll();

            return true;
        }

        #endregion

        #region Picam_CanSetParameterModulationsValue
        /// <summary>
        /// Public, so other code can run the modulation check on its own.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void                                        Picam_CanSetParameterModulationsValue(IntPtr camera, PicamParameter parameter, PicamModulations* value, Int32* settable);
        #endregion

        #region Picam_GetParameterIntegerDefaultValue

        /// <summary>
        /// The integer default is written through a pointer to an Int32.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterIntegerDefaultValue(IntPtr camera, PicamParameter parameter, Int32* value);

        /// <summary>
        /// Same dispatch as GetParameterValue, but over the library's default values instead of the
        /// current ones.
        /// </summary>
        public static Object                                                    GetParameterDefaultValue(nint handle, PicamParameter parameter)
        {
            // Asked for once to pick the default getter. Each getter asks again and checks the
            // type.
            PicamValueType                                                      pvt = GetParameterValueType(handle, parameter);

            switch (pvt)
            {
                // Boolean defaults come back as a boxed Int32, the same as current boolean values.
                case PicamValueType.PicamValueType_Boolean:                     return GetParameterIntegerDefaultValue(handle, parameter);
                case PicamValueType.PicamValueType_Enumeration:                 return GetParameterIntegerDefaultValue(handle, parameter);
                case PicamValueType.PicamValueType_FloatingPoint:               return GetParameterFloatingPointDefaultValue(handle, parameter);
                case PicamValueType.PicamValueType_Integer:                     return GetParameterIntegerDefaultValue(handle, parameter);
                case PicamValueType.PicamValueType_LargeInteger:                return GetParameterLargeIntegerDefaultValue(handle, parameter);
                // Returns a list that can be empty but is never null.
                case PicamValueType.PicamValueType_Modulations:                 return GetParameterModulationsDefaultValue(handle, parameter);
                case PicamValueType.PicamValueType_Pulse:                       return GetParameterPulseDefaultValue(handle, parameter);
                // ROI defaults always use PicamParameter_Rois, whatever parameter was passed.
                case PicamValueType.PicamValueType_Rois:                        return GetParameterRoisDefaultValue(handle);
                // Value type 0 and unlisted types return null.
                default:                                                        return null;
            }
        }

        /// <summary>
        /// Unlike the current-value getter, this one also accepts booleans explicitly and rejects
        /// every other type, including 0.
        /// </summary>
        public static unsafe Int32?                                             GetParameterIntegerDefaultValue(nint handle, PicamParameter parameter)
        {
            // Asked for once. Only the three Int32-backed types pass.
            PicamValueType                                                      pvt = GetParameterValueType(handle, parameter);

            if (pvt != PicamValueType.PicamValueType_Integer &&
                pvt != PicamValueType.PicamValueType_Enumeration &&
                pvt != PicamValueType.PicamValueType_Boolean)
                return null;

            // Starts at 0, so a call that writes nothing returns 0.
            Int32                                                               val = 0;

            // The address of the stack local receives the default value.
            Picam_GetParameterIntegerDefaultValue(handle, parameter, &val);

            return val;
        }

        #endregion

        #region Picam_GetParameterLargeIntegerDefaultValue

        /// <summary>
        /// The default is written through a pointer to an Int64.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterLargeIntegerDefaultValue(IntPtr camera, PicamParameter parameter, Int64* value);

        /// <summary>
        /// Reads the library's default for a 64-bit integer parameter, and returns null for any
        /// other value type. val starts at 0L, so a call that writes nothing returns 0.
        /// </summary>
        public static unsafe Int64?                                             GetParameterLargeIntegerDefaultValue(nint handle, PicamParameter parameter)
        {
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_LargeInteger)
                return null;

            Int64                                                               val = 0L;

            // The address of the stack local receives the 64-bit default.
            Picam_GetParameterLargeIntegerDefaultValue(handle, parameter, &val);

            return val;
        }

        #endregion

        #region Picam_GetParameterFloatingPointDefaultValue

        /// <summary>
        /// The default is written through a pointer to a Double.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterFloatingPointDefaultValue(IntPtr camera, PicamParameter parameter, Double* value);

        /// <summary>
        /// Reads the library's default for a floating-point parameter, and returns null for any
        /// other type. val starts at 0.0, so a call that writes nothing returns 0.0.
        /// </summary>
        public static unsafe Double?                                            GetParameterFloatingPointDefaultValue(nint handle, PicamParameter parameter)
        {
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_FloatingPoint)
                return null;

            Double                                                              val = 0.0;

            // The address of the stack local receives the default double.
            Picam_GetParameterFloatingPointDefaultValue(handle, parameter, &val);

            return val;
        }

        #endregion

        #region Picam_GetParameterRoisDefaultValue

        /// <summary>
        /// The library writes a pointer to a default ROI set it allocated, which goes back through
        /// Picam_DestroyRois.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterRoisDefaultValue(IntPtr camera, PicamParameter parameter, PicamRois** value);

        /// <summary>
        /// Returns an empty list when there is no default. The native default ROI set is destroyed
        /// after its entries are copied.
        /// </summary>
        public static unsafe List<PicamRoi>                                     GetParameterRoisDefaultValue(nint handle)
        {
            List<PicamRoi>                                                      results     = new List<PicamRoi>();
            // Always asks about PicamParameter_Rois, since this getter takes no parameter
            // argument.
            PicamValueType                                                      pvt         = GetParameterValueType(handle, PicamParameter.PicamParameter_Rois);

            if (pvt != PicamValueType.PicamValueType_Rois)
                return results;

            PicamRois*                                                          pRois;

            // pRois receives the default set's address, or zero.
            Picam_GetParameterRoisDefaultValue(handle, PicamParameter.PicamParameter_Rois, &pRois);

            if ((IntPtr)pRois == IntPtr.Zero)
                return results;

            // Copies the header only. roi_array still points into library memory.
            PicamRois                                                           rois = (PicamRois)Marshal.PtrToStructure((IntPtr)pRois, typeof(PicamRois));

            // roi_count drives the loop, and each 24-byte entry is copied in turn. For example,
            // entry 3 starts 72 bytes in.
            for (int i = 0; i < rois.roi_count; i++)
            {
                IntPtr                                                          ptr     = (IntPtr)rois.roi_array + i * Marshal.SizeOf(typeof(PicamRoi));
                PicamRoi                                                        info    = (PicamRoi)Marshal.PtrToStructure(ptr, typeof(PicamRoi));

                results.Add(info);
            }

            // The same destroy call as for current ROIs, given the set pointer as received.
            Picam_DestroyRois(pRois);

            return results;
        }

        #endregion

        #region Picam_GetParameterPulseDefaultValue

        /// <summary>
        /// The library writes a pointer to its default pulse.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterPulseDefaultValue(IntPtr camera, PicamParameter parameter, PicamPulse** value);

        /// <summary>
        /// Returns null for a wrong type or a null native result. Otherwise the default pulse is
        /// copied before the native value is freed.
        /// </summary>
        public static unsafe PicamPulse?                                        GetParameterPulseDefaultValue(nint handle, PicamParameter parameter)
        {
            List<PicamPulse>                                                    results = new List<PicamPulse>();

            // Only Pulse passes.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_Pulse)
                return null;

            PicamPulse*                                                         pulse;

            // pulse receives the library's pointer, or zero.
            Picam_GetParameterPulseDefaultValue(handle, parameter, &pulse);

            if ((IntPtr)pulse == IntPtr.Zero)
                return null;

            // Both doubles are copied before the pulse is released on the next line.
            PicamPulse                                                          p       = (PicamPulse)Marshal.PtrToStructure((IntPtr)pulse, typeof(PicamPulse));
            Picam_DestroyPulses(pulse);

            return p;
        }

        #endregion

        #region Picam_GetParameterModulationsDefaultValue

        /// <summary>
        /// The library writes a pointer to a default modulations header it allocated.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterModulationsDefaultValue(IntPtr camera, PicamParameter parameter, PicamModulations** value);

        /// <summary>
        /// Same copy-then-destroy rule as the current modulations getter.
        /// </summary>
        public static unsafe List<PicamModulation>                              GetParameterModulationsDefaultValue(nint handle, PicamParameter parameter)
        {
            List<PicamModulation>                                               results     = new List<PicamModulation>();

            // Only Modulations passes. The empty list is returned otherwise.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_Modulations)
                return results;

            PicamModulations*                                                   pModulations;

            // pModulations receives the default header, or zero.
            Picam_GetParameterModulationsDefaultValue(handle, parameter, &pModulations);

            if ((IntPtr)pModulations == IntPtr.Zero)
                return results;

            // Copies the pointer and the count. The entries are read through the pointer below.
            PicamModulations                                                    modulations = (PicamModulations)Marshal.PtrToStructure((IntPtr)pModulations, typeof(PicamModulations));

            for (int i = 0; i < modulations.modulation_count; i++)
            {
                // Stride of 32 bytes per modulation, as in the current-value getter.
                IntPtr                                                          ptr         = (IntPtr)modulations.modulation_array + i * Marshal.SizeOf(typeof(PicamModulation));
                PicamModulation                                                 info        = (PicamModulation)Marshal.PtrToStructure(ptr, typeof(PicamModulation));

                results.Add(info);
            }

            // Released only after every entry has been copied.
            Picam_DestroyModulations(pModulations);

            return results;
        }

        #endregion

        #region Picam_CanSetParameterOnline

        /// <summary>
        /// Writes a non-zero flag through onlineable when the parameter can be changed online.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_CanSetParameterOnline(IntPtr camera, PicamParameter parameter, Int32* onlineable);

        /// <summary>
        /// Onlineable parameters can be changed while an acquisition is running, without a commit.
        /// </summary>
        public static unsafe bool                                               CanSetParameterOnline(nint handle, PicamParameter parameter)
        {
            // Starts at 0, so a call that writes nothing reads as not onlineable.
            int                                                                 onlineable  = 0;

            // Only the flag is returned. No value is involved in this query.
            Picam_CanSetParameterOnline(handle, parameter, &onlineable);

            if (onlineable == 0)
                return false;
            else
                return true;
        }

        #endregion

        #region Picam_SetParameterIntegerValueOnline

        /// <summary>
        /// Declared void, so an online integer set has no native result.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern void                                                      Picam_SetParameterIntegerValueOnline(IntPtr camera, PicamParameter parameter, Int32 value);

        /// <summary>
        /// Accepts integer-typed parameters only, and writes only when the library reports the
        /// parameter onlineable.
        /// </summary>
        public static unsafe bool                                               SetParameterIntegerValueOnline(IntPtr handle, PicamParameter parameter, Int32 value)
        {
            // Starts at 0, so a query that writes nothing refuses the online set.
            Int32                                                               onlineable = 0;

            // Only Integer passes. Enumerations are refused here, although the regular setter
            // accepts them.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_Integer)
                return false;

            // Asks only whether the parameter is onlineable, not whether this value is allowed.
            Picam_CanSetParameterOnline(handle, parameter, &onlineable);

            if (onlineable == 0)
                return false;
            
            // Runs only after the onlineable check passes. The value is not checked against
            // constraints first.
            Picam_SetParameterIntegerValueOnline(handle, parameter, value);

            return true;
        }

        #endregion

        #region Picam_SetParameterFloatingPointValueOnline

        /// <summary>
        /// Declared void, so an online floating-point set has no native result.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern void                                                      Picam_SetParameterFloatingPointValueOnline(IntPtr camera, PicamParameter parameter, Double value);

        /// <summary>
        /// Holds the shared lock so an online change cannot interleave with a commit.
        /// </summary>
        public static unsafe bool                                               SetParameterFloatingPointValueOnline(nint handle, PicamParameter parameter, Double value)
        {
            // The lock is taken before the type check, so even a call that ends up refused waits
            // while a commit holds the lock.
            lock (lockObject)
            {
                // A copy used for the single native write.
                Double                                                          val         = value;
                // Starts at 0, so a query that writes nothing refuses the set.
                Int32                                                           onlineable  = 0;

                // Returning from inside the lock releases it, as lock does on any exit.
                if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_FloatingPoint)
                    return false;

                // Asks whether the parameter can change during a running acquisition.
                Picam_CanSetParameterOnline(handle, parameter, &onlineable);

                // IsFalse treats 0 as not onlineable, so any non-zero flag lets the write go
                // ahead.
                if (IsFalse(onlineable))
                    return false;

                // Still inside the lock, so it cannot overlap a commit on another thread.
                Picam_SetParameterFloatingPointValueOnline(handle, parameter, val);
            }

            // Reached only after the write, once the lock has been released.
            return true;
        }

        #endregion

        #region Picam_SetParameterPulseValueOnline

        /// <summary>
        /// The online pulse set reads the pulse through the pointer. It returns nothing.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_SetParameterPulseValueOnline(IntPtr camera, PicamParameter parameter, PicamPulse* value);

        /// <summary>
        /// The value is checked against the pulse constraint before the online set. Returns true
        /// once the type matches.
        /// </summary>
        public static unsafe bool                                               SetParameterPulseValueOnline(nint handle, PicamParameter parameter, PicamPulse value)
        {
            // Starts at 0, so a check that writes nothing skips the write.
            Int32                                                               settable    = 0;

            // Only Pulse passes, before any memory is allocated.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_Pulse)
                return false;

            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            Int32                                                               size        = Marshal.SizeOf(typeof(PicamRoi));
            // The same block goes to both the check and the online set.
            PicamPulse*                                                         actual      = (PicamPulse*)unmanaged.Allocate(size);

            // Writes delay and width into the block.
            Marshal.StructureToPtr(value, (IntPtr)actual, true);

            // This is the ordinary pulse check, not the onlineable query that the other online
            // setters use.
            Picam_CanSetParameterPulseValue(handle, parameter, actual, &settable);

            // IsTrue treats any non-zero flag as settable.
            if (IsTrue(settable))
                Picam_SetParameterPulseValueOnline(handle, parameter, actual);

            // Released after both native calls, on both paths.
            unmanaged.FreeAll();

            return true;
        }

        #endregion

        #region Picam_CanReadParameter

        /// <summary>
        /// Writes a non-zero flag when the parameter's value can be read from the hardware now.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_CanReadParameter(IntPtr camera, PicamParameter parameter, Int32* readable);

        #endregion

        #region Picam_ReadParameterIntegerValue

        /// <summary>
        /// Writes a live reading through a pointer to an Int32.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_ReadParameterIntegerValue(IntPtr camera, PicamParameter parameter, Int32* value);

        /// <summary>
        /// Returns null for a wrong type or when the parameter cannot be read from the hardware
        /// right now. Otherwise it returns a live reading, not the stored setting.
        /// </summary>
        public static unsafe Int32?                                             ReadParameterIntegerValue(nint handle, PicamParameter parameter)
        {
            // Only Integer passes. Other Int32-backed types are refused.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_Integer)
                return null;

            // Written only by the query on the next line, before it is read.
            Int32                                                               readable;

            // The readable check comes before the read, so the read call only runs for readable
            // parameters.
            Picam_CanReadParameter(handle, parameter, &readable);

            // A flag of 0 means not readable, which gives null.
            if (IsFalse(readable))
                return null;

            // Starts at 0, so a read that writes nothing returns 0.
            Int32                                                               val         = 0;

            // Takes the reading through the address of the stack local.
            Picam_ReadParameterIntegerValue(handle, parameter, &val);

            return val;
        }

        #endregion

        #region Picam_ReadParameterFloatingPointValue

        /// <summary>
        /// Writes a live floating-point reading through a pointer to a Double.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_ReadParameterFloatingPointValue(IntPtr camera, PicamParameter parameter, Double* value);

        /// <summary>
        /// Same rules as the integer read, for floating-point values such as a sensor temperature
        /// reading.
        /// </summary>
        public static unsafe Double?                                            ReadParameterFloatingPointValue(IntPtr handle, PicamParameter parameter)
        {
            // Only FloatingPoint passes.
            if (GetParameterValueType(handle, parameter) != PicamValueType.PicamValueType_FloatingPoint)
                return null;

            // Written only by the readable query on the next line.
            Int32                                                               readable;

            Picam_CanReadParameter(handle, parameter, &readable);
            
            // A flag of 0 gives null without a read.
            if (IsFalse(readable))
                return null;

            // Starts at 0.0, so a read that writes nothing returns 0.0.
            Double                                                              val = 0.0;

            // The reading goes through the address of the stack local.
            Picam_ReadParameterFloatingPointValue(handle, parameter, &val);

            return val;
        }

        #endregion

        #region Picam_DestroyParameters

        /// <summary>
        /// Releases a parameter array the library allocated. Both parameter listing and commit
        /// results go through it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         Picam_DestroyParameters(PicamParameter* parameter_array);

        #endregion

        #region Picam_GetParameters

        /// <summary>
        /// The library writes the address of a parameter array and its length.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameters(IntPtr camera, PicamParameter** parameter_array, Int32* parameter_count);

        /// <summary>
        /// The parameter IDs are copied before the native array is destroyed.
        /// </summary>
        public static unsafe List<PicamParameter>                               GetParameters(IntPtr handle)
        {
            // Receives one entry per parameter the camera reports.
            List<PicamParameter>                                                output          = new List<PicamParameter>();
            PicamParameter*                                                     dataArray;
            Int32                                                               count;

            // dataArray receives a library-owned array of count parameter IDs.
            Picam_GetParameters(handle, &dataArray, &count);

            // With a count of 0 or less nothing is read, but the array is still destroyed below.
            if (count > 0)
            {
                // Pointer indexing steps 4 bytes per Int32-backed parameter ID.
                for (int i = 0; i < count; i++)
                    output.Add(dataArray[i]);
            }

            // Released whatever the count is, unlike the failed-parameter array in
            // CommitParameters.
            Picam_DestroyParameters(dataArray);

            return output;
        }
        #endregion

        #region Picam_DoesParameterExist

        /// <summary>
        /// Writes a non-zero flag when the camera has the parameter.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DoesParameterExist(IntPtr camera, PicamParameter parameter, Int32* exists);

        /// <summary>
        /// Any non-zero native flag means the parameter exists for this camera. The flag starts at
        /// 0, so a call that writes nothing reads as absent.
        /// </summary>
        public static unsafe bool                                               DoesParameterExist(nint handle, PicamParameter parameter)
        {
            int                                                                 exists = 0;

            // The flag goes through the address of the stack local.
            Picam_DoesParameterExist(handle, parameter, &exists);

            return IntToBool(exists);
        }

        #endregion

        #region Picam_IsParameterRelevant

        /// <summary>
        /// Writes a non-zero flag when the parameter currently matters for the camera's settings.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_IsParameterRelevant(IntPtr camera, PicamParameter parameter, Int32* relevant);

        /// <summary>
        /// Any non-zero flag reads as relevant, and a flag that is never written stays 0 and reads
        /// as not relevant.
        /// </summary>
        public static unsafe Boolean                                            IsParameterRelevant(nint handle, PicamParameter parameter)
        {
            Int32                                                               relevant = 0;

            Picam_IsParameterRelevant(handle, parameter, &relevant);

            return IntToBool(relevant);
        }

        #endregion

        #region Picam_GetParameterValueType

        /// <summary>
        /// Writes the value type through a pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterValueType(IntPtr camera, PicamParameter parameter, PicamValueType* type);

        /// <summary>
        /// The local starts unset, so if the native call writes nothing, the value is whatever was
        /// on the stack.
        /// </summary>
        public static unsafe PicamValueType                                     GetParameterValueType(nint handle, PicamParameter parameter)
        {
            PicamValueType                                                      type;

            // Every typed getter and setter here calls this first, so its result decides which
            // native entry point runs.
            Picam_GetParameterValueType(handle, parameter, &type);

            return type;
        }

        #endregion

        #region Picam_GetParameterEnumeratedType

        /// <summary>
        /// Writes the enumerated type through a pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterEnumeratedType(IntPtr camera, PicamParameter parameter, PicamEnumeratedType* type);

        /// <summary>
        /// Starts at 0, so 0 means the library wrote no enumerated type.
        /// </summary>
        public static unsafe PicamEnumeratedType                                GetParameterEnumeratedType(nint handle, PicamParameter parameter)
        {
            PicamEnumeratedType                                                 type = 0;

            // The address of the zero-initialised local receives the type.
            Picam_GetParameterEnumeratedType(handle, parameter, &type);

            return type;
        }

        #endregion

        #region Picam_GetParameterValueAccess

        /// <summary>
        /// Writes the access level through a pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterValueAccess(IntPtr camera, PicamParameter parameter, PicamValueAccess* access);

        /// <summary>
        /// Defaults to ReadOnly in case the call writes nothing.
        /// </summary>
        public static unsafe PicamValueAccess                                   GetParameterValueAccess(nint handle, PicamParameter parameter)
        {
            // ReadOnly is 1. Starting from it means an unwritten result reads as not writable.
            PicamValueAccess                                                    access = PicamValueAccess.PicamValueAccess_ReadOnly;
            
            // The address of the preset local receives the access level.
            Picam_GetParameterValueAccess(handle, parameter, &access);

            return access;
        }

        #endregion

        #region Picam_GetParameterConstraintType

        /// <summary>
        /// Writes the constraint type through a pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterConstraintType(IntPtr camera, PicamParameter parameter, PicamConstraintType* type);

        /// <summary>
        /// Defaults to None in case the call writes nothing.
        /// </summary>
        public static unsafe PicamConstraintType                                GetParameterConstraintType(nint handle, PicamParameter parameter)
        {
            // None is 1, not 0, so the preset matches a real member of the enum.
            PicamConstraintType                                                 type = PicamConstraintType.PicamConstraintType_None;

            // The address of the preset local receives the constraint type.
            Picam_GetParameterConstraintType(handle, parameter, &type);

            return type;
        }

        #endregion

        #region Picam_DestroyCollectionConstraints
        
        /// <summary>
        /// Takes a collection constraint pointer as the library returned it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DestroyCollectionConstraints(PicamCollectionConstraint* constraint_array);

        #endregion

        #region GetCollectionConstraint

        /// <summary>
        /// Returns null when there is no capable collection. Each name uses the "#0.0" format; for
        /// example, 2 gives "2.0" and 100 gives "100.0".
        /// </summary>
        public static                                                           EnumerationStringDouble[] GetEnumerationFromCollection(nint handle, PicamParameter type)
        {
            // The same Capable collection that GetEnumerationObjects uses, but the values are kept
            // as doubles.
            PicamCollectionConstraintNet                                        pcc = GetParameterCollectionConstraint(handle, type, PicamConstraintCategory.PicamConstraintCategory_Capable);

            // Both checks are needed: the object can be absent, and its list can be null.
            if (pcc != null && pcc.values_array != null)
            {
                List<EnumerationStringDouble>                                   esd = new List<EnumerationStringDouble>();

                // Value keeps the full double, and only Name is rounded to one decimal. For
                // example, 12.34 gives Name "12.3" while Value stays 12.34.
                foreach (double d in pcc.values_array)
                    esd.Add(new EnumerationStringDouble() { Name = d.ToString("#0.0"), Value = d });

                // Entries keep the collection's order.
                return esd.ToArray();
            }

            // Reached only when there is no capable collection or it has no value list.
            return null;
        }

        #endregion

        #region Picam_GetParameterCollectionConstraint

        /// <summary>
        /// The library writes a pointer to a collection constraint it allocated for the given
        /// category.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterCollectionConstraint(IntPtr camera, PicamParameter parameter, PicamConstraintCategory category, PicamCollectionConstraint** constraint);
        #endregion

        /// <summary>
        /// Managed copy of a collection constraint, so the values outlive the native array.
        /// </summary>
        public class                                                            PicamCollectionConstraintNet
        {
            #region Members

            /// <summary>
            /// Copied from the native constraint.
            /// </summary>
            public PicamConstraintScope                                         scope;
            public PicamConstraintSeverity                                      severity;
            /// <summary>
            /// Starts as an empty list, so an instance that receives no values can still be
            /// iterated.
            /// </summary>
            public List<Double>                                                 values_array = new List<Double>();

            #endregion
        }

        #region Picam_DestroyRangeConstraints
        
        /// <summary>
        /// Takes a range constraint pointer as the library returned it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DestroyRangeConstraints(PicamRangeConstraint* constraint_array);

        #endregion

        #region Picam_GetParameterrangeConstraint
        
        /// <summary>
        /// The library writes a pointer to a range constraint it allocated for the given category.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterRangeConstraint(IntPtr camera, PicamParameter parameter, PicamConstraintCategory category, PicamRangeConstraint** constraint);

        #endregion

        /// <summary>
        /// Managed copy of a range constraint. Excluded and outlying values are copied into lists.
        /// </summary>
        public class                                                            PicamRangeConstraintNet
        {
            #region Members

            /// <summary>
            /// Plain copies of the native scalar fields, filled by FromUnmanaged.
            /// </summary>
            public PicamConstraintScope                                         scope;
            public PicamConstraintSeverity                                      severity;
            /// <summary>
            /// Kept as the native Int32. Non-zero means the allowed set is empty.
            /// </summary>
            public Int32                                                        empty_set;
            public Double                                                       minimum;
            public Double                                                       maximum;
            public Double                                                       increment;
            /// <summary>
            /// Start empty, so a native count of 0 leaves them empty rather than null.
            /// </summary>
            public List<Double>                                                 excluded_values_array = new List<Double>();
            public List<Double>                                                 outlying_values_array = new List<Double>();

            #endregion

            /// <summary>
            /// The pointer must be valid for the whole call. The copies let the native constraint
            /// be destroyed afterwards.
            /// </summary>
            public static unsafe                                                PicamRangeConstraintNet FromUnmanaged(PicamRangeConstraint* ptr)
            {
                // A fresh instance, so the result shares nothing with the native constraint.
                PicamRangeConstraintNet                                         output  = new PicamRangeConstraintNet();

                // Fields are read straight through the pointer with ->, so the managed
                // PicamRangeConstraint layout must match the native one. No marshaling step sits
                // between them.
                output.scope = ptr->scope;
                output.severity = ptr->severity;
                output.empty_set = ptr->empty_set;
                output.minimum = ptr->minimum;
                output.maximum = ptr->maximum;
                output.increment = ptr->increment;

                // The counts come from the native struct. A count of 0 leaves the list empty.
                for (int i = 0; i < ptr->excluded_values_count; i++)
                    output.excluded_values_array.Add(ptr->excluded_values_array[i]);

                // Outlying values are read the same way, one double at a time through the native
                // array pointer.
                for (int i = 0; i < ptr->outlying_values_count; i++)
                    output.outlying_values_array.Add(ptr->outlying_values_array[i]);
                
                // Holds only managed data, so it stays valid after the native constraint is
                // destroyed.
                return output;
            }
        }

        /// <summary>
        /// Managed form of a ROI constraint. Binning limits become Int32 lists.
        /// </summary>
        public class                                                            PicamRoisConstraintNet
        {
            #region Members

            /// <summary>
            /// Each range sub-constraint starts as an empty object, so its fields and lists can be
            /// read before anything fills them.
            /// </summary>
            public PicamRangeConstraintNet                                      x_constraint = new PicamRangeConstraintNet();
            public PicamRangeConstraintNet                                      width_constraint = new PicamRangeConstraintNet();
            /// <summary>
            /// Binning limits are Int32 values. The list starts empty.
            /// </summary>
            public List<Int32>                                                  x_binning_limits_array = new List<Int32>();
            public PicamRangeConstraintNet                                      y_constraint = new PicamRangeConstraintNet();
            public PicamRangeConstraintNet                                      height_constraint = new PicamRangeConstraintNet();
            public List<Int32>                                                  y_binning_limits_array = new List<Int32>();
            public PicamConstraintScope                                         scope;
            public PicamConstraintSeverity                                      severity;
            /// <summary>
            /// Boolean here, while the native struct holds an Int32 flag.
            /// </summary>
            public Boolean                                                      empty_set;
            /// <summary>
            /// A bit mask, so several rules can be set at once. For example, 3 means both binning
            /// alignment rules.
            /// </summary>
            public PicamRoisConstraintRulesMask                                 rules;
            public Int32                                                        maximum_roi_count;

            #endregion
        }

        #region PicamRoisConstraint

        /// <summary>
        /// Field order mirrors the native ROI constraint. It embeds four whole range constraints by
        /// value, each with its own pointers and counts.
        /// </summary>
        public struct PicamRoisConstraint
        {
            public PicamConstraintScope                                         scope;
            public PicamConstraintSeverity                                      severity;
            public Int32                                                        empty_set;
            public PicamRoisConstraintRulesMask                                 rules;
            public Int32                                                        maximum_roi_count;
            /// <summary>
            /// Embedded by value, so its size, pointers included, adds directly to this struct's
            /// size.
            /// </summary>
            public PicamRangeConstraint                                         x_constraint;
            public PicamRangeConstraint                                         width_constraint;
            /// <summary>
            /// Points at x_binning_limits_count Int32 values.
            /// </summary>
            public unsafe Int32*                                                x_binning_limits_array;
            public Int32                                                        x_binning_limits_count;
            public PicamRangeConstraint                                         y_constraint;
            public PicamRangeConstraint                                         height_constraint;
            /// <summary>
            /// Points at y_binning_limits_count Int32 values.
            /// </summary>
            public unsafe Int32*                                                y_binning_limits_array;
            public Int32                                                        y_binning_limits_count;
        }

        #endregion

        #region Picam_DestroyRoisConstraints

        /// <summary>
        /// Takes a ROI constraint pointer as the library returned it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DestroyRoisConstraints(PicamRoisConstraint* constraint_array);

        #endregion

        #region Picam_GetParameterRoisConstraint

        /// <summary>
        /// The library writes a pointer to a ROI constraint it allocated for the given category.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterRoisConstraint(IntPtr camera, PicamParameter parameter, PicamConstraintCategory category, PicamRoisConstraint** constraint);

        #endregion

        #region Picam_DestroyPulseConstraints

        /// <summary>
        /// Takes a pulse constraint pointer as the library returned it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DestroyPulseConstraints(PicamPulseConstraint* constraint_array);

        #endregion

        #region Picam_GetParameterPulseConstraint

        /// <summary>
        /// The library writes a pointer to a pulse constraint it allocated for the given category.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterPulseConstraint(IntPtr camera, PicamParameter parameter, PicamConstraintCategory category, PicamPulseConstraint** constraint);

        #endregion

        #region PicamPulseConstraint

        /// <summary>
        /// Two range constraints embedded by value, followed by the duration limits as doubles.
        /// </summary>
        public struct PicamPulseConstraint
        {
            public PicamConstraintScope                                         scope;
            public PicamConstraintSeverity                                      severity;
            public Int32                                                        empty_set;
            public PicamRangeConstraint                                         delay_constraint;
            public PicamRangeConstraint                                         width_constraint;
            /// <summary>
            /// Together with maximum_duration, bounds the total pulse length as plain doubles.
            /// </summary>
            public Double                                                       minimum_duration;
            public Double                                                       maximum_duration;
        }

        #endregion

        #region Picam_DestroyModulationsConstraints

        /// <summary>
        /// Takes a modulations constraint pointer as the library returned it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_DestroyModulationsConstraints(PicamModulationsConstraint* constraint_array);

        #endregion

        #region Picam_GetParameterModulationsConstraint

        /// <summary>
        /// The library writes a pointer to a modulations constraint it allocated for the given
        /// category.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_GetParameterModulationsConstraint(IntPtr camera, PicamParameter parameter, PicamConstraintCategory category, PicamModulationsConstraint** constraint);

        #endregion

        #region PicamModulationsConstraint

        /// <summary>
        /// A count limit followed by one range constraint per modulation field, in the same order
        /// as the fields of PicamModulation.
        /// </summary>
        public struct PicamModulationsConstraint
        {
            public PicamConstraintScope                                         scope;
            public PicamConstraintSeverity                                      severity;
            public Int32                                                        empty_set;
            /// <summary>
            /// The largest number of entries the modulation list may hold.
            /// </summary>
            public Int32                                                        maximum_modulation_count;
            public PicamRangeConstraint                                         duration_constraint;
            public PicamRangeConstraint                                         frequency_constraint;
            public PicamRangeConstraint                                         phase_constraint;
            public PicamRangeConstraint                                         output_signal_frequency_constraint;
        }

        #endregion

        #region Picam_AreParametersCommitted

        /// <summary>
        /// Writes a non-zero flag when the camera's parameters are committed.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_AreParametersCommitted(IntPtr camera, Int32* committed);

        /// <summary>
        /// Any non-zero flag means committed, and the flag starts at 0, so a call that writes
        /// nothing reads as not committed.
        /// </summary>
        public static unsafe bool                                               AreParametersCommitted(nint handle)
        {
            int                                                                 committed   = 0;

            Picam_AreParametersCommitted(handle, &committed);

            return IntToBool(committed);
        }

        #endregion

        #region Picam_CommitParameters

        /// <summary>
        /// Writes the address of an array of parameters that failed to commit, together with its
        /// length.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe void                                               Picam_CommitParameters(IntPtr camera, PicamParameter** failed_parameter_array, Int32* failed_parameter_count);

        /// <summary>
        /// Holds the shared lock. Returns the parameters that failed to commit, and an empty list
        /// means every change was accepted.
        /// </summary>
        public static unsafe List<PicamParameter>                               CommitParameters(IntPtr handle)
        {
            // Shared with the online floating-point setter and the device commit, so none of them
            // run at the same time.
            lock (lockObject)
            {
                // Receives the failed parameters in the library's order.
                List<PicamParameter>                                            outputParameters = new List<PicamParameter>();

                PicamParameter*     pTmpData;
                Int32               nCount;

                // The library writes the failed array and its count through the addresses of the
                // stack locals.
                Picam_CommitParameters(handle, &pTmpData, &nCount);

                // The failed-parameter array is destroyed only when it is not empty.
                if (nCount > 0)
                {
                    // Pointer indexing copies each failed parameter ID before the array is
                    // released.
                    for (int i = 0; i < nCount; i++)
                        outputParameters.Add(pTmpData[i]);

                    var rc = Picam_DestroyParameters(pTmpData);
                }

                // Returning from inside the lock releases it on exit.
                return outputParameters;
            }
        }

        #endregion

        #region Picam_Acquire

        /// <summary>
        /// Declared to return Int32 rather than PicamError. The decision below rests on the error
        /// mask and the readout count, not on this return value.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe Int32                                              Picam_Acquire(IntPtr camera, Int64 readout_count, Int32 readout_time_out, PicamAvailableData* available, PicamAcquisitionErrorsMask* errors);

        /// <summary>
        /// An acquisition counts as successful only when the error mask is clear and at least one
        /// readout arrived. Anything else, including a timeout with no data, comes back as DataLost
        /// with empty data.
        /// </summary>
        public static unsafe PicamAcquisitionErrorsMask                         Acquire(nint handle, Int64 numberOfFrames, Int32 readoutTimeOut, out PicamAvailableData availableData)
        {
            // Starts as None and is overwritten by the library through its address.
            PicamAcquisitionErrorsMask                                          mask        = PicamAcquisitionErrorsMask.PicamAcquisitionErrorsMask_None;
            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            // Temporary storage for the available-data result. It lives until FreeAll below.
            PicamAvailableData*                                                 pData       = (PicamAvailableData*)unmanaged.Allocate(Marshal.SizeOf(typeof(PicamAvailableData)));

            // numberOfFrames and readoutTimeOut are passed through unchanged. The library fills
            // pData and mask.
            Int32                                                               result      = Picam_Acquire(handle, numberOfFrames, readoutTimeOut, pData, &mask);
            
            // Only the pointer and the count are copied out before the temporary struct is freed.
            // The pointer still refers to library-owned readout memory.
            if (mask == 0 && pData->readout_count > 0)
            {
                // Only the pointer and the count are copied out. Frames are read later from
                // initial_readout with AcquireGetFrameFromBuffer.
                availableData = new PicamAvailableData()
                {
                    initial_readout = pData->initial_readout,
                    readout_count   = pData->readout_count
                };
            }
            else
            {
                // A default struct has a null pointer and a count of 0, which
                // AcquireGetFrameFromBuffer turns into null.
                availableData = new PicamAvailableData();
                // Whatever bits the library set are replaced, not combined. ConnectionLost alone,
                // for example, comes back as DataLost only.
                mask = PicamAcquisitionErrorsMask.PicamAcquisitionErrorsMask_DataLost;
            }

            // Frees the temporary struct. The readout memory it pointed to is not part of this
            // allocation.
            unmanaged.FreeAll();

            return mask;
        }

        /// <summary>
        /// Returns null when there is no data. The frame number is counted in readouts from
        /// initial_readout. Pixels are copied into a new array, so the result outlives the buffer.
        /// </summary>
        public static unsafe UInt16[]                                           AcquireGetFrameFromBuffer(nint handle, void* initial_readout, Int32 frameNumber)
        {
            if ((nint)initial_readout == IntPtr.Zero)
                return null;

            // Written by the native call on the next line.
            Int32                                                               frameStride;

            // The readout stride is in bytes and is re-queried on every call, so it follows the
            // latest committed settings.
            Picam_GetParameterIntegerValue(handle, PicamParameter.PicamParameter_ReadoutStride, &frameStride);

            // Pixels are 16-bit. For example, a stride of 2048 bytes gives 1024 pixels.
            int                                                                 frameSize = frameStride / 2;
            // The offset is counted in 16-bit elements. For example, with 1024 pixels per readout,
            // frame 3 starts at element 3072, which is byte 6144.
            UInt16*                                                             pFrame = (UInt16*)(((Int16*)initial_readout) + frameSize * frameNumber);
            // A new managed array holding exactly one frame of frameSize pixels.
            UInt16[]                                                            frame = new UInt16[frameSize];

            // Each 16-bit value is copied as is. Reading through UInt16* makes a stored bit
            // pattern of all ones read as 65535.
            for (int i = 0; i < frameSize; i++)
                frame[i] = pFrame[i];

            // The array is managed, so it stays valid after the readout memory changes.
            return frame;
        }
        #endregion

        #region Picam_StartAcquisition

        /// <summary>
        /// Returns a PicamError that the start wrapper passes back to the caller.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern PicamError                                                Picam_StartAcquisition(IntPtr camera);

        /// <summary>
        /// The start is bounded to 2000 ms. If it takes longer, this returns None while the native
        /// start may still be running.
        /// </summary>
        public static PicamError                                                StartAcquisition(nint handle)
        {
            // Starts as None, and the task overwrites it with the native result.
            PicamError  err             = PicamError.PicamError_None;
            CancellationTokenSource     cts = new CancellationTokenSource();
            CancellationToken           ct  = cts.Token;
            // err is captured by the closure. The task writes the native result into it, and the
            // method reads it after the wait.
            Task                        t   = Task.Factory.StartNew(() =>
                                                {
                                                    err = Picam_StartAcquisition(handle);
                                                });
            // Waits at most 2000 ms. A fault within that time is rethrown as an
            // AggregateException.
            bool                        b   = t.Wait(2000);

            // Holds the native result when the task finished in time.
            return err;
        }

        #endregion

        #region Picam_StopAcquisition

        /// <summary>
        /// Returns a PicamError that the stop wrapper keeps.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern PicamError                                                Picam_StopAcquisition(IntPtr camera);

        /// <summary>
        /// Stops, stops again if the acquisition is still running, then waits up to 1000 ms for a
        /// final update so the library can settle. The status from that wait is not used.
        /// </summary>
        public static PicamError StopAcquisition(nint handle)
        {
            PicamError                                                          err = PicamError.PicamError_None;

            // The first stop request. Its result is kept unless a second stop replaces it.
            err = Picam_StopAcquisition(handle);

            // If the run is still going after the first stop, a second stop is sent and its result
            // replaces the first.
            if (IsAcquisitionRunning(handle))
            {
                err = Picam_StopAcquisition(handle);
            }

            PicamAvailableData                                                  availableData;
            // With checkIsRunning set, a run that has already ended causes no native wait, and
            // this returns at once with a zeroed status.
            PicamAcquisitionStatus                                              status = WaitForAcquisitionUpdate(handle, 1000, out availableData, true);

            // Returns the result of the last stop call made.
            return err;
        }

        #endregion

        #region Picam_IsAcquisitionRunning

        /// <summary>
        /// Writes the running flag through a pointer and also returns a PicamError.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         Picam_IsAcquisitionRunning(IntPtr camera, Int32* running);

        /// <summary>
        /// running starts at 0, so a call that writes nothing reads as not running. The returned
        /// PicamError does not affect the result.
        /// </summary>
        public static unsafe bool                                               IsAcquisitionRunning(nint handle)
        {
            int                                                                 running = 0;

            // The flag goes through the address of the stack local.
            PicamError                                                          err = Picam_IsAcquisitionRunning(handle, &running);

            return IntToBool(running);

        }

        #endregion

        #region Picam_WaitForAcquisitionUpdate

        /// <summary>
        /// The library fills both out structs through pointers to stack locals, waiting up to
        /// readout_time_out.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         Picam_WaitForAcquisitionUpdate(IntPtr camera, Int32 readout_time_out, PicamAvailableData* available, PicamAcquisitionStatus* status);

        /// <summary>
        /// When checkIsRunning is set and nothing is running, no native wait happens. The result is
        /// then a zeroed status with running 0 and empty data.
        /// </summary>
        public static unsafe PicamAcquisitionStatus                             WaitForAcquisitionUpdate(nint handle, Int32 timeout, out PicamAvailableData availableData, Boolean checkIsRunning = true)
        {
            // Zeroed, so a skipped wait returns running 0, no errors and a rate of 0.
            PicamAcquisitionStatus                                              pOutStatus      = new PicamAcquisitionStatus();
            // Zeroed, so a skipped wait returns a null readout pointer and a count of 0.
            PicamAvailableData                                                  pOutAvailable   = new PicamAvailableData();
            PicamError                                                          err;

            // With the flag set, the native wait is only made while an acquisition is running.
            if (checkIsRunning)
            {
                if (IsAcquisitionRunning(handle))
                    err = Picam_WaitForAcquisitionUpdate(handle, timeout, &pOutAvailable, &pOutStatus);
            }
            else
                err = Picam_WaitForAcquisitionUpdate(handle, timeout, &pOutAvailable, &pOutStatus);
            
            // Copied out from the stack local, whether or not the wait ran.
            availableData = pOutAvailable;

            // Returned by value, so the caller gets a copy of the stack status.
            return pOutStatus;
        }
        #endregion

        #region Picam_WaitForAcquisitionUpdate

        /// <summary>
        /// A second binding to the same entry point that takes raw pointers instead of typed ones.
        /// </summary>
        [DllImport("picam.dll", EntryPoint = "Picam_WaitForAcquisitionUpdate", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern PicamError                                                Picam_WaitForAcquisitionUpdate2(IntPtr camera, Int32 readout_time_out, IntPtr available, IntPtr status);

        #endregion

        #region Utility Functions
        /// <summary>
        /// One shared lock serializes commits, online floating-point sets and device commits.
        /// </summary>
        static Object lockObject = "lock";

        /// <summary>
        /// Converts a native Int32 flag. Only exactly 0 gives false; for example, 1 and -1 both
        /// give true.
        /// </summary>
        public static Boolean IntToBool(Int32 val)
        {
            if (val == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// The same mapping as IntToBool, used where a check reads better as a question.
        /// </summary>
        public static Boolean IsTrue(Int32 source)
        {
            if (source == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// The inverse mapping: 0 gives true and any non-zero value gives false.
        /// </summary>
        public static Boolean IsFalse(Int32 source)
        {
            if (source == 0)
                return true;
            else
                return false;
        }

        #endregion

        #region PicamAcquisitionBuffer
        /// <summary>
        /// With Pack = 1 there is no padding, so the size is the pointer plus 8 bytes. That is 16
        /// bytes in a 64-bit process.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PicamAcquisitionBuffer
        {
            /// <summary>
            /// The start of a buffer that the caller owns. Advanced_SetAcquisitionBuffer puts the
            /// caller's address here.
            /// </summary>
            public unsafe void*                                                 memory;
            /// <summary>
            /// The buffer length in bytes, as a 64-bit value.
            /// </summary>
            public Int64                                                        memory_size;
        }

        #endregion

        #region PicamAcquisitionErrorsMask

        /// <summary>
        /// Bit flags; more than one error can be set at once.
        /// </summary>
        public enum                                                             PicamAcquisitionErrorsMask
        {
            /// <summary>
            /// 0 means no error. Acquire treats only this value as success.
            /// </summary>
            PicamAcquisitionErrorsMask_None                                     = 0,
            /// <summary>
            /// Bit 0. Acquire also uses it as the catch-all failure value.
            /// </summary>
            PicamAcquisitionErrorsMask_DataLost                                 = 1 << 0,
            /// <summary>
            /// Bit 1. A mask of 3 means both data lost and connection lost.
            /// </summary>
            PicamAcquisitionErrorsMask_ConnectionLost                           = 1 << 1,
        }

        #endregion

        #region PicamAcquisitionStatus

        /// <summary>
        /// Default sequential layout: running at 0, errors at 4 and readout_rate at 8, so the
        /// double falls on an 8-byte boundary without padding.
        /// </summary>
        public struct                                                           PicamAcquisitionStatus
        {
		    /// <summary>
		    /// A non-zero value means the acquisition is still running.
		    /// </summary>
		    public Int32                                                        running;
		    public PicamAcquisitionErrorsMask                                   errors;
		    /// <summary>
		    /// Reported by the library on each update. It is 0 when no wait ran.
		    /// </summary>
		    public Double                                                       readout_rate;
        }
        #endregion

        #region PicamAdcAnalogGain

        /// <summary>
        /// Values start at 1, so 0 matches no member.
        /// </summary>
        public enum                                                             PicamAdcAnalogGain
        {
            PicamAdcAnalogGain_Low                                              = 1,
            PicamAdcAnalogGain_Medium                                           = 2,
            PicamAdcAnalogGain_High                                             = 3,
        }

        #endregion

        #region PicamAdcQuality

        /// <summary>
        /// Values start at 1, so 0 matches no member.
        /// </summary>
        public enum                                                             PicamAdcQuality
        {
            PicamAdcQuality_LowNoise                                            = 1,
            PicamAdcQuality_HighCapacity                                        = 2,
            PicamAdcQuality_ElectronMultiplied                                  = 3,
        }

        #endregion

        #region PicamAvailableData

        /// <summary>
        /// readout_count readouts lie back to back starting at initial_readout.
        /// </summary>
        public struct                                                           PicamAvailableData
        {
            /// <summary>
            /// Points at the first readout in library-owned memory. It is null when Acquire reports
            /// a failure.
            /// </summary>
            public unsafe void*                                                 initial_readout;
            /// <summary>
            /// The number of back-to-back readouts. Acquire needs at least 1 to report success.
            /// </summary>
            public Int64                                                        readout_count;
        }

        #endregion

        #region PicamCcdCharacteristicsMask

        /// <summary>
        /// Single-bit flags, so several can be combined. For example, 3 means the first two flags
        /// together.
        /// </summary>
        public enum                                                             PicamCcdCharacteristicsMask
        {
            PicamCcdCharacteristicsMask_None                                    = 0,
            PicamCcdCharacteristicsMask_BackIlluminated                         = 1 << 0,
            PicamCcdCharacteristicsMask_DeepDepleted                            = 1 << 1,
            PicamCcdCharacteristicsMask_OpenElectrode                           = 1 << 2,
            PicamCcdCharacteristicsMask_UVEnhanced                              = 1 << 3,
            PicamCcdCharacteristicsMask_ExcelonEnabled                          = 1 << 4,
            PicamCcdCharacteristicsMask_SecondaryMask                           = 1 << 5,
            PicamCcdCharacteristicsMask_Multiport                               = 1 << 6,
        }

        #endregion

        #region PicamCollectionConstraint
        
        /// <summary>
        /// Native layout: the values pointer is followed by its count.
        /// </summary>
        public struct                                                           PicamCollectionConstraint
        {
            /// <summary>
            /// Default sequential layout. Two Int32 enums come first, then the values pointer and
            /// its count.
            /// </summary>
            public PicamConstraintScope                                         scope;
            public PicamConstraintSeverity                                      severity;
            /// <summary>
            /// Points at values_count doubles. The enumeration helpers read these through the
            /// managed copy.
            /// </summary>
            public unsafe Double*                                               values_array;
            public Int32                                                        values_count;
        }

        #endregion

        #region PicamColumnDefect

        /// <summary>
        /// With Pack = 1, this is 8 bytes: a 4-byte location followed by a 4-byte height.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct                                                           PicamColumnDefect
        {
            /// <summary>
            /// Two Int16 coordinates, 4 bytes in all.
            /// </summary>
            PicamPixelLocation                                                  start;
            Int32                                                               height;
        }

        #endregion

        #region PicamComputerInterface

        /// <summary>
        /// Values start at 1, so 0 matches no member.
        /// </summary>
        public enum                                                             PicamComputerInterface
        {
            PicamComputerInterface_Usb2                                         = 1,
            PicamComputerInterface_1394A                                        = 2,
            PicamComputerInterface_GigabitEthernet                              = 3,
        }

        #endregion

        #region PicamConstraintCategory

        /// <summary>
        /// Capable is the category the enumeration helpers pass when listing allowed values.
        /// </summary>
        public enum                                                             PicamConstraintCategory
        {
            PicamConstraintCategory_Capable                                     = 1,
            PicamConstraintCategory_Required                                    = 2,
            PicamConstraintCategory_Recommended                                 = 3,
        }

        #endregion

        #region PicamConstraintScope

        /// <summary>
        /// Values start at 1, so 0 matches no member.
        /// </summary>
        public enum                                                             PicamConstraintScope
        {
            PicamConstraintScope_Independent                                    = 1,
            PicamConstraintScope_Dependent                                      = 2,
        }

        #endregion

        #region PicamConstraintSeverity

        /// <summary>
        /// Values start at 1, so 0 matches no member.
        /// </summary>
        public enum                                                             PicamConstraintSeverity
        {
            PicamConstraintSeverity_Error                                       = 1,
            PicamConstraintSeverity_Warning                                     = 2,
        }

        #endregion

        #region PicamConstraintType

        /// <summary>
        /// None is 1, not 0, so a zeroed value is not equal to None.
        /// </summary>
        public enum                                                             PicamConstraintType
        {
            PicamConstraintType_None                                            = 1,
            PicamConstraintType_Range                                           = 2,
            PicamConstraintType_Collection                                      = 3,
            PicamConstraintType_Rois                                            = 4,
            PicamConstraintType_Pulse                                           = 5,
            PicamConstraintType_Modulations                                     = 6,
        }

        #endregion

        #region PicamDependentValidationResult

        /// <summary>
        /// With Pack = 1 the fields sit back to back: a flag, a parameter, an array pointer and its
        /// count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct                                                           PicamDependentValidationResult
        {
            Int32                                                               is_valid;
            PicamParameter                                                      constraining_parameter;
            unsafe PicamFailedDependentParameter*                               failed_dependent_parameter_array;
            Int32                                                               failed_dependent_parameter_count;
        }

        #endregion

        #region PicamDiscoveryAction

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamDiscoveryAction
        {
            PicamDiscoveryAction_Found                                          = 1,
            PicamDiscoveryAction_Lost                                           = 2,
        }

        #endregion

        #region PicamDynamicsMask

        /// <summary>
        /// Single-bit flags that can be combined. 0 means no flags.
        /// </summary>
        public enum                                                             PicamDynamicsMask
        {
            PicamDynamicsMask_None                                              = 0,
            PicamDynamicsMask_Value                                             = 1 << 0,
            PicamDynamicsMask_ValueAccess                                       = 1 << 1,
            PicamDynamicsMask_IsRelevant                                        = 1 << 2,
            PicamDynamicsMask_Constraint                                        = 1 << 3,
        }

        #endregion

        #region PicamEnumeratedType

        /// <summary>
        /// Members are not in numeric order. 0 matches no member, and GetParameterEnumeratedType
        /// relies on that to mean no type was written.
        /// </summary>
        public enum                                                             PicamEnumeratedType
        {
            PicamEnumeratedType_Error                                           = 1,
	        PicamEnumeratedType_EnumeratedType                                  = 29,
	        PicamEnumeratedType_Model                                           = 2,
	        PicamEnumeratedType_ComputerInterface                               = 3,
	        PicamEnumeratedType_DiscoveryAction                                 = 26,
	        PicamEnumeratedType_HandleType                                      = 27,
	        PicamEnumeratedType_ValueType                                       = 4,
	        PicamEnumeratedType_ConstraintType                                  = 5,
	        PicamEnumeratedType_Parameter                                       = 6,
	        PicamEnumeratedType_AdcAnalogGain                                   = 7,
	        PicamEnumeratedType_AdcQuality                                      = 8,
	        PicamEnumeratedType_CcdCharacteristicsMask                          = 9,
	        PicamEnumeratedType_GateTrackingMask                                = 36,
	        PicamEnumeratedType_GatingMode                                      = 34,
	        PicamEnumeratedType_GatingSpeed                                     = 38,
	        PicamEnumeratedType_IntensifierOptionsMask                          = 35,
	        PicamEnumeratedType_IntensifierStatus                               = 33,
	        PicamEnumeratedType_ModulationTrackingMask                          = 41,
	        PicamEnumeratedType_OrientationMask                                 = 10,
	        PicamEnumeratedType_OutputSignal                                    = 11,
	        PicamEnumeratedType_PhosphorType                                    = 39,
	        PicamEnumeratedType_PhotocathodeSensitivity                         = 40,
	        PicamEnumeratedType_PixelFormat                                     = 12,
	        PicamEnumeratedType_ReadoutControlMode                              = 13,
	        PicamEnumeratedType_SensorTemperatureStatus                         = 14,
	        PicamEnumeratedType_SensorType                                      = 15,
	        PicamEnumeratedType_ShutterTimingMode                               = 16,
	        PicamEnumeratedType_TimeStampsMask                                  = 17,
	        PicamEnumeratedType_TriggerCoupling                                 = 30,
	        PicamEnumeratedType_TriggerDetermination                            = 18,
	        PicamEnumeratedType_TriggerResponse                                 = 19,
	        PicamEnumeratedType_TriggerSource                                   = 31,
	        PicamEnumeratedType_TriggerTermination                              = 32,
	        PicamEnumeratedType_ValueAccess                                     = 20,
	        PicamEnumeratedType_DynamicsMask                                    = 28,
	        PicamEnumeratedType_ConstraintScope                                 = 21,
	        PicamEnumeratedType_ConstraintSeverity                              = 22,
	        PicamEnumeratedType_ConstraintCategory                              = 23,
	        PicamEnumeratedType_RoisConstraintRulesMask                         = 24,
	        PicamEnumeratedType_AcquisitionErrorsMask                           = 25,
	        PicamEnumeratedType_NvramSection                                    = 37,
        }

        #endregion

        #region PicamError

        /// <summary>
        /// None is 0 and the other codes are not contiguous, so code here compares against
        /// PicamError_None rather than testing ranges.
        /// </summary>
        public enum                                                             PicamError
        {
            PicamError_None                                                     = 0,
	        PicamError_UnexpectedError                                          = 4,
	        PicamError_UnexpectedNullPointer                                    = 3,
	        PicamError_InvalidPointer                                           = 35,
	        PicamError_InvalidCount                                             = 39,
	        PicamError_InvalidOperation                                         = 42,
	        PicamError_LibraryNotInitialized                                    = 1,
	        PicamError_LibraryAlreadyInitialized                                = 5,
	        PicamError_InvalidEnumeratedType                                    = 16,
	        PicamError_EnumerationValueNotDefined                               = 17,
	        PicamError_NotDiscoveringCameras                                    = 18,
	        PicamError_AlreadyDiscoveringCameras                                = 19,
	        PicamError_NoCamerasAvailable                                       = 34,
	        PicamError_CameraAlreadyOpened                                      = 7,
	        PicamError_InvalidCameraID                                          = 8,
	        PicamError_InvalidHandle                                            = 9,
	        PicamError_DeviceCommunicationFailed                                = 15,
	        PicamError_DeviceDisconnected                                       = 23,
	        PicamError_DeviceOpenElsewhere                                      = 24,
	        PicamError_InvalidDemoModel                                         = 6,
	        PicamError_InvalidDemoSerialNumber                                  = 21,
	        PicamError_DemoAlreadyConnected                                     = 22,
	        PicamError_DemoNotSupported                                         = 40,
	        PicamError_ParameterHasInvalidValueType                             = 11,
	        PicamError_ParameterHasInvalidConstraintType                        = 13,
	        PicamError_ParameterDoesNotExist                                    = 12,
	        PicamError_ParameterValueIsReadOnly                                 = 10,
	        PicamError_InvalidParameterValue                                    = 2,
	        PicamError_InvalidConstraintCategory                                = 38,
	        PicamError_ParameterValueIsIrrelevant                               = 14,
	        PicamError_ParameterIsNotOnlineable                                 = 25,
	        PicamError_ParameterIsNotReadable                                   = 26,
	        PicamError_InvalidParameterValues                                   = 28,
	        PicamError_ParametersNotCommitted                                   = 29,
	        PicamError_InvalidAcquisitionBuffer                                 = 30,
	        PicamError_InvalidReadoutCount                                      = 36,
	        PicamError_InvalidReadoutTimeOut                                    = 37,
	        PicamError_InsufficientMemory                                       = 31,
	        PicamError_AcquisitionInProgress                                    = 20,
	        PicamError_AcquisitionNotInProgress                                 = 27,
	        PicamError_TimeOutOccurred                                          = 32,
	        PicamError_AcquisitionUpdatedHandlerRegistered                      = 33,
	        PicamError_InvalidNvramSection                                      = 41,
        }

        #endregion

        #region PicamFailedDependentParameter

        /// <summary>
        /// Pack = 1: a parameter, then two pointers to constraint scopes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct                                                           PicamFailedDependentParameter
        {
            PicamParameter                                                      failed_parameter;
            unsafe PicamConstraintScope*                                        failed_error_constraint_scope;
            unsafe PicamConstraintScope*                                        failed_warning_constraint_scope;
        }

        #endregion

        #region PicamGateTrackingMask

        /// <summary>
        /// Flags that can be combined. 3 means both delay and width.
        /// </summary>
        public enum                                                             PicamGateTrackingMask
        {
            PicamGateTrackingMask_None                                          = 0,
            PicamGateTrackingMask_Delay                                         = 0x01,
            PicamGateTrackingMask_Width                                         = 0x02,
        }

        #endregion

        #region PicamGatingMode
        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamGatingMode
        {
            PicamGatingMode_Repetitive                                          = 1,
            PicamGatingMode_Sequential                                          = 2,
            PicamGatingMode_Custom                                              = 3,
        }

        #endregion

        #region PicamGatingSpeed

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamGatingSpeed
        {
            PicamGatingSpeed_Fast                                               = 1,
            PicamGatingSpeed_Slow                                               = 2,
        }

        #endregion

        #region PicamHandleType

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamHandleType
        {
            PicamHandleType_CameraDevice                                        = 1,
            PicamHandleType_CameraModel                                         = 2,
        }

        #endregion

        #region PicamIntensifierOptionsMask

        /// <summary>
        /// Single-bit flags that can be combined. 0 means no options.
        /// </summary>
        public enum                                                             PicamIntensifierOptionsMask
        {
            PicamIntensifierOptionsMask_None                                    = 0,
            PicamIntensifierOptionsMask_McpGating                               = 1 << 0,
            PicamIntensifierOptionsMask_SubNanosecondGating                     = 1 << 1,
            PicamIntensifierOptionsMask_Modulation                              = 1 << 2,
        }

        #endregion

        #region PicamIntensifierStatus

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamIntensifierStatus
        {
            PicamIntensifierStatus_PoweredOff                                   = 1,
            PicamIntensifierStatus_PoweredOn                                    = 2,
        }

        #endregion

        #region PicamModulationTrackingMask

        /// <summary>
        /// Single-bit flags. For example, 5 means duration and phase together.
        /// </summary>
        public enum                                                             PicamModulationTrackingMask
        {
            PicamModulationTrackingMask_None                                    = 0,
            PicamModulationTrackingMask_Duration                                = 1 << 0,
            PicamModulationTrackingMask_Frequency                               = 1 << 1,
            PicamModulationTrackingMask_Phase                                   = 1 << 2,
            PicamModulationTrackingMask_OutputSignalFrequency                   = 1 << 3,
        }

        #endregion

        #region PicamOrientationMask

        /// <summary>
        /// Normal is 0, and the two flips are separate bits. 3 has no name but means both flips.
        /// </summary>
        public enum                                                             PicamOrientationMask
        {
            PicamOrientationMask_Normal                                         = 0,
            PicamOrientationMask_FlippedHorizontally                            = 1,
            PicamOrientationMask_FlippedVertically                              = 2,
        }

        #endregion

        #region PicamOutputSignal

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamOutputSignal
        {
            PicamOutputSignal_NotReadingOut                                     = 1,
            PicamOutputSignal_ShutterOpen                                       = 2,
            PicamOutputSignal_Busy                                              = 3,
            PicamOutputSignal_AlwaysLow                                         = 4,
            PicamOutputSignal_AlwaysHigh                                        = 5,
            PicamOutputSignal_Acquiring                                         = 6,
            PicamOutputSignal_ShiftingUnderMask                                 = 7,
            PicamOutputSignal_Exposing                                          = 8,
            PicamOutputSignal_EffectivelyExposing                               = 9,
            PicamOutputSignal_ReadingOut                                        = 10,
            PicamOutputSignal_WaitingForTrigger                                 = 11,
        }

        #endregion

        #region PicamParameter

        /// <summary>
        /// The wrapper never looks inside these numbers. It only passes them to the library, and
        /// each parameter's value type comes from GetParameterValueType, not from this enum.
        /// </summary>
        public enum                                                             PicamParameter
        {
	        PicamParameter_ExposureTime                                         = 33685527,
	        PicamParameter_ShutterTimingMode                                    = 50593816,
	        PicamParameter_ShutterOpeningDelay                                  = 33685550,
	        PicamParameter_ShutterClosingDelay                                  = 33685529,
	        PicamParameter_ShutterDelayResolution                               = 50462767,
	        PicamParameter_EnableIntensifier                                    = 50528342,
	        PicamParameter_IntensifierStatus                                    = 17039447,
	        PicamParameter_IntensifierGain                                      = 33620056,
	        PicamParameter_EMIccdGain                                           = 33620092,
	        PicamParameter_EMIccdGainControlMode                                = 50593915,
	        PicamParameter_PhosphorDecayDelay                                   = 33685593,
	        PicamParameter_PhosphorDecayDelayResolution                         = 50462810,
	        PicamParameter_GatingMode                                           = 50593885,
	        PicamParameter_RepetitiveGate                                       = 84344926,
	        PicamParameter_SequentialStartingGate                               = 84344927,
	        PicamParameter_SequentialEndingGate                                 = 84344928,
	        PicamParameter_SequentialGateStepCount                              = 33947745,
	        PicamParameter_SequentialGateStepIterations                         = 33947746,
	        PicamParameter_DifStartingGate                                      = 84344934,
	        PicamParameter_DifEndingGate                                        = 84344935,
	        PicamParameter_BracketGating                                        = 50528356,
	        PicamParameter_IntensifierOptions                                   = 17039461,
	        PicamParameter_EnableModulation                                     = 50528367,
	        PicamParameter_ModulationDuration                                   = 33685622,
	        PicamParameter_ModulationFrequency                                  = 33685616,
	        PicamParameter_RepetitiveModulationPhase                            = 33685617,
	        PicamParameter_SequentialStartingModulationPhase                    = 33685618,
	        PicamParameter_SequentialEndingModulationPhase                      = 33685619,
	        PicamParameter_CustomModulationSequence                             = 101187703,
	        PicamParameter_PhotocathodeSensitivity                              = 17039467,
	        PicamParameter_GatingSpeed                                          = 17039468,
	        PicamParameter_PhosphorType                                         = 17039469,
	        PicamParameter_IntensifierDiameter                                  = 16908398,
	        PicamParameter_AdcSpeed                                             = 50462753,
	        PicamParameter_AdcBitDepth                                          = 50397218,
	        PicamParameter_AdcAnalogGain                                        = 50593827,
	        PicamParameter_AdcQuality                                           = 50593828,
	        PicamParameter_AdcEMGain                                            = 33620021,
	        PicamParameter_CorrectPixelBias                                     = 50528362,
	        PicamParameter_TriggerSource                                        = 50593871,
	        PicamParameter_TriggerResponse                                      = 50593822,
	        PicamParameter_TriggerDetermination                                 = 50593823,
	        PicamParameter_TriggerFrequency                                     = 33685584,
	        PicamParameter_TriggerTermination                                   = 50593873,
	        PicamParameter_TriggerCoupling                                      = 50593874,
	        PicamParameter_TriggerThreshold                                     = 33685587,
	        PicamParameter_OutputSignal                                         = 50593824,
	        PicamParameter_InvertOutputSignal                                   = 50528308,
	        PicamParameter_AuxOutput                                            = 84344923,
	        PicamParameter_EnableSyncMaster                                     = 50528340,
	        PicamParameter_SyncMaster2Delay                                     = 33685589,
	        PicamParameter_EnableModulationOutputSignal                         = 50528372,
	        PicamParameter_ModulationOutputSignalFrequency                      = 33685621,
	        PicamParameter_ModulationOutputSignalAmplitude                      = 33685624,
	        PicamParameter_ReadoutControlMode                                   = 50593818,
	        PicamParameter_ReadoutTimeCalculation                               = 16908315,
	        PicamParameter_ReadoutPortCount                                     = 50397212,
	        PicamParameter_ReadoutOrientation                                   = 17039414,
	        PicamParameter_KineticsWindowHeight                                 = 33620024,
	        PicamParameter_VerticalShiftRate                                    = 50462733,
	        PicamParameter_Accumulations                                        = 33947740,
	        /// <summary>
	        /// The fixed parameter that every ROI getter and setter here uses.
	        /// </summary>
	        PicamParameter_Rois                                                 = 67436581,
	        PicamParameter_NormalizeOrientation                                 = 50528295,
	        PicamParameter_DisableDataFormatting                                = 50528311,
	        PicamParameter_ReadoutCount                                         = 33947688,
	        PicamParameter_ExactReadoutCountMaximum                             = 17170509,
	        PicamParameter_PixelFormat                                          = 50593833,
	        PicamParameter_FrameSize                                            = 16842794,
	        PicamParameter_FrameStride                                          = 16842795,
	        PicamParameter_FramesPerReadout                                     = 16842796,
	        /// <summary>
	        /// Read by AcquireGetFrameFromBuffer to size and place each frame.
	        /// </summary>
	        PicamParameter_ReadoutStride                                        = 16842797,
	        PicamParameter_PixelBitDepth                                        = 16842800,
	        PicamParameter_ReadoutRateCalculation                               = 16908338,
	        PicamParameter_OnlineReadoutRateCalculation                         = 16908387,
	        PicamParameter_FrameRateCalculation                                 = 16908339,
	        PicamParameter_Orientation                                          = 17039398,
	        PicamParameter_TimeStamps                                           = 50593860,
	        PicamParameter_TimeStampResolution                                  = 50724933,
	        PicamParameter_TimeStampBitDepth                                    = 50397254,
	        PicamParameter_TrackFrames                                          = 50528327,
	        PicamParameter_FrameTrackingBitDepth                                = 50397256,
	        PicamParameter_GateTracking                                         = 50593896,
	        PicamParameter_GateTrackingBitDepth                                 = 50397289,
	        PicamParameter_ModulationTracking                                   = 50593913,
	        PicamParameter_ModulationTrackingBitDepth                           = 50397306,
	        PicamParameter_SensorType                                           = 17039417,
	        PicamParameter_CcdCharacteristics                                   = 17039418,
	        PicamParameter_SensorActiveWidth                                    = 16842811,
	        PicamParameter_SensorActiveHeight                                   = 16842812,
	        PicamParameter_SensorActiveLeftMargin                               = 16842813,
	        PicamParameter_SensorActiveTopMargin                                = 16842814,
	        PicamParameter_SensorActiveRightMargin                              = 16842815,
	        PicamParameter_SensorActiveBottomMargin                             = 16842816,
	        PicamParameter_SensorMaskedHeight                                   = 16842817,
	        PicamParameter_SensorMaskedTopMargin                                = 16842818,
	        PicamParameter_SensorMaskedBottomMargin                             = 16842819,
	        PicamParameter_SensorSecondaryMaskedHeight                          = 16842801,
	        PicamParameter_SensorSecondaryActiveHeight                          = 16842826,
	        PicamParameter_PixelWidth                                           = 16908297,
	        PicamParameter_PixelHeight                                          = 16908298,
	        PicamParameter_PixelGapWidth                                        = 16908299,
	        PicamParameter_PixelGapHeight                                       = 16908300,
	        PicamParameter_ActiveWidth                                          = 33619969,
	        PicamParameter_ActiveHeight                                         = 33619970,
	        PicamParameter_ActiveLeftMargin                                     = 33619971,
	        PicamParameter_ActiveTopMargin                                      = 33619972,
	        PicamParameter_ActiveRightMargin                                    = 33619973,
	        PicamParameter_ActiveBottomMargin                                   = 33619974,
	        PicamParameter_MaskedHeight                                         = 33619975,
	        PicamParameter_MaskedTopMargin                                      = 33619976,
	        PicamParameter_MaskedBottomMargin                                   = 33620041,
	        PicamParameter_SecondaryMaskedHeight                                = 33620043,
	        PicamParameter_SecondaryActiveHeight                                = 33620044,
	        PicamParameter_CleanSectionFinalHeight                              = 33619985,
	        PicamParameter_CleanSectionFinalHeightCount                         = 33619986,
	        PicamParameter_CleanSerialRegister                                  = 50528275,
	        PicamParameter_CleanCycleCount                                      = 33619988,
	        PicamParameter_CleanCycleHeight                                     = 33619989,
	        PicamParameter_CleanBeforeExposure                                  = 50528334,
	        PicamParameter_CleanUntilTrigger                                    = 50528278,
	        PicamParameter_SensorTemperatureSetPoint                            = 33685518,
	        PicamParameter_SensorTemperatureReading                             = 16908303,
	        PicamParameter_SensorTemperatureStatus                              = 17039376,
	        PicamParameter_DisableCoolingFan                                    = 50528285,
        }

        #endregion

        #region PicamPhosphorType

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamPhosphorType
        {
            PicamPhosphorType_P43                                               = 1,
            PicamPhosphorType_P46                                               = 2,
        }

        #endregion

        #region PicamPhotocathodeSensitivity

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamPhotocathodeSensitivity
        {
            PicamPhotocathodeSensitivity_RedBlue                                = 1,
            PicamPhotocathodeSensitivity_SuperBlue                              = 2,
            PicamPhotocathodeSensitivity_UV                                     = 3,
            PicamPhotocathodeSensitivity_Unigen2Filmless                        = 4,
            PicamPhotocathodeSensitivity_HighQEFilmless                         = 5,
            PicamPhotocathodeSensitivity_HighBlueFilmless                       = 6,
        }

        #endregion

        #region PicamPixelDefectMap

        /// <summary>
        /// Pack = 1: three pointer-and-count pairs, for column, row and point defects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct                                                           PicamPixelDefectMap
        {
            unsafe PicamColumnDefect*                                           column_defect_array;
            Int32                                                               column_defect_count;
            unsafe PicamRowDefect*                                              row_defect_array;
            Int32                                                               row_defect_count;
            unsafe PicamPixelLocation*                                          point_defect_array;
            Int32                                                               point_defect_count;
        }

        #endregion

        #region PicamPixelFormat

        /// <summary>
        /// Its only member is 16-bit, which matches the two-bytes-per-pixel division in
        /// AcquireGetFrameFromBuffer.
        /// </summary>
        public enum                                                             PicamPixelFormat
        {
            PicamPixelFormat_Monochrome16Bit                                    = 1,
        }

        #endregion

        #region PicamPixelLocation

        /// <summary>
        /// Pack = 1 with two Int16 coordinates, 4 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct                                                           PicamPixelLocation
        {
            Int16                                                               x;
            Int16                                                               y;
        }

        #endregion

        #region PicamPulse

        /// <summary>
        /// Default sequential layout: delay at 0 and width at 8, 16 bytes in all.
        /// </summary>
        public struct                                                           PicamPulse
        {
            public Double                                                       delay;
            public Double                                                       width;
        }

        #endregion
        
        #region PicamRangeConstraint

        /// <summary>
        /// Native range constraint. Each pointer is followed by its count.
        /// </summary>
        public struct                                                           PicamRangeConstraint
        {
            /// <summary>
            /// Default sequential layout. The fields are read one by one through a pointer in
            /// FromUnmanaged, so their order must match the native struct.
            /// </summary>
            public PicamConstraintScope                                         scope;
            public PicamConstraintSeverity                                      severity;
            /// <summary>
            /// Non-zero means the allowed set is empty.
            /// </summary>
            public Int32                                                        empty_set;
            public Double                                                       minimum;
            public Double                                                       maximum;
            public Double                                                       increment;
            /// <summary>
            /// Points at excluded_values_count doubles. FromUnmanaged copies them.
            /// </summary>
            public unsafe Double*                                               excluded_values_array;
            public Int32                                                        excluded_values_count;
            /// <summary>
            /// Points at outlying_values_count doubles. FromUnmanaged copies them.
            /// </summary>
            public unsafe Double*                                               outlying_values_array;
            public Int32                                                        outlying_values_count;
        }

        #endregion

        #region PicamReadoutControlMode
        /// <summary>
        /// Members are not in numeric order, so compare by name, not by position.
        /// </summary>
        public enum                                                             PicamReadoutControlMode
        {
            PicamReadoutControlMode_FullFrame                                   = 1,
            PicamReadoutControlMode_FrameTransfer                               = 2,
            PicamReadoutControlMode_Interline                                   = 5,
            PicamReadoutControlMode_Kinetics                                    = 3,
            PicamReadoutControlMode_SpectraKinetics                             = 4,
            PicamReadoutControlMode_Dif                                         = 6,
        }

        #endregion

        #region PicamRoisConstraintRulesMask

        /// <summary>
        /// Single-bit rule flags. For example, 12 means both symmetry rules.
        /// </summary>
        public enum                                                             PicamRoisConstraintRulesMask
        {
            PicamRoisConstraintRulesMask_None                                   = 0,
            PicamRoisConstraintRulesMask_XBinningAlignment                      = 1 << 0,
            PicamRoisConstraintRulesMask_YBinningAlignment                      = 1 << 1,
            PicamRoisConstraintRulesMask_HorizontalSymmetry                     = 1 << 2,
            PicamRoisConstraintRulesMask_VerticalSymmetry                       = 1 << 3,
            PicamRoisConstraintRulesMask_SymmetryBoundsBinning                  = 1 << 4,
        }

        #endregion

        #region PicamRowDefect

        /// <summary>
        /// With Pack = 1, this is 8 bytes: a 4-byte start location followed by a 4-byte width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct                                                           PicamRowDefect
        {
            PicamPixelLocation                                                  start;
            Int32                                                               width;
        }

        #endregion

        #region PicamSensorTemperatureStatus

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamSensorTemperatureStatus
        {
            PicamSensorTemperatureStatus_Unlocked                               = 1,
            PicamSensorTemperatureStatus_Locked                                 = 2,
        }

        #endregion

        #region PicamSensorType

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamSensorType
        {
            PicamSensorType_Ccd                                                 = 1,
            PicamSensorType_InGaAs                                              = 2,
        }

        #endregion

        #region PicamShutterTimingMode

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamShutterTimingMode
        {
            PicamShutterTimingMode_Normal                                       = 1,
            PicamShutterTimingMode_AlwaysClosed                                 = 2,
            PicamShutterTimingMode_AlwaysOpen                                   = 3,
            PicamShutterTimingMode_OpenBeforeTrigger                            = 4,
        }

        #endregion

        #region PicammodelNet

        /// <summary>
        /// Members are not in numeric order. Values marshal as Int32, so a model code that has no
        /// name here still passes through as a number.
        /// </summary>
        public enum                                                             PicamModel
        {
            PicamModel_PixisSeries                                              = 0,
	        PicamModel_Pixis100Series                                           = 1,
	        PicamModel_Pixis100F                                                = 2,
	        PicamModel_Pixis100B                                                = 6,
	        PicamModel_Pixis100R                                                = 3,
	        PicamModel_Pixis100C                                                = 4,
	        PicamModel_Pixis100BR                                               = 5,
	        PicamModel_Pixis100BExcelon                                         = 54,
	        PicamModel_Pixis100BRExcelon                                        = 55,
	        PicamModel_PixisXO100B                                              = 7,
	        PicamModel_PixisXO100BR                                             = 8,
	        PicamModel_PixisXB100B                                              = 68,
	        PicamModel_PixisXB100BR                                             = 69,
	        PicamModel_Pixis256Series                                           = 26,
	        PicamModel_Pixis256F                                                = 27,
	        PicamModel_Pixis256B                                                = 29,
	        PicamModel_Pixis256E                                                = 28,
	        PicamModel_Pixis256BR                                               = 30,
	        PicamModel_PixisXB256BR                                             = 31,
	        PicamModel_Pixis400Series                                           = 37,
	        PicamModel_Pixis400F                                                = 38,
	        PicamModel_Pixis400B                                                = 40,
	        PicamModel_Pixis400R                                                = 39,
	        PicamModel_Pixis400BR                                               = 41,
	        PicamModel_Pixis400BExcelon                                         = 56,
	        PicamModel_Pixis400BRExcelon                                        = 57,
	        PicamModel_PixisXO400B                                              = 42,
	        PicamModel_PixisXB400BR                                             = 70,
	        PicamModel_Pixis512Series                                           = 43,
	        PicamModel_Pixis512F                                                = 44,
	        PicamModel_Pixis512B                                                = 45,
	        PicamModel_Pixis512BUV                                              = 46,
	        PicamModel_Pixis512BExcelon                                         = 58,
	        PicamModel_PixisXO512F                                              = 49,
	        PicamModel_PixisXO512B                                              = 50,
	        PicamModel_PixisXF512F                                              = 48,
	        PicamModel_PixisXF512B                                              = 47,
	        PicamModel_Pixis1024Series                                          = 9,
	        PicamModel_Pixis1024F                                               = 10,
	        PicamModel_Pixis1024B                                               = 11,
	        PicamModel_Pixis1024BR                                              = 13,
	        PicamModel_Pixis1024BUV                                             = 12,
	        PicamModel_Pixis1024BExcelon                                        = 59,
	        PicamModel_Pixis1024BRExcelon                                       = 60,
	        PicamModel_PixisXO1024F                                             = 16,
	        PicamModel_PixisXO1024B                                             = 14,
	        PicamModel_PixisXO1024BR                                            = 15,
	        PicamModel_PixisXF1024F                                             = 17,
	        PicamModel_PixisXF1024B                                             = 18,
	        PicamModel_PixisXB1024BR                                            = 71,
	        PicamModel_Pixis1300Series                                          = 51,
	        PicamModel_Pixis1300F                                               = 52,
	        PicamModel_Pixis1300F_2                                             = 75,
	        PicamModel_Pixis1300B                                               = 53,
	        PicamModel_Pixis1300BR                                              = 73,
	        PicamModel_Pixis1300BExcelon                                        = 61,
	        PicamModel_Pixis1300BRExcelon                                       = 62,
	        PicamModel_PixisXO1300B                                             = 65,
	        PicamModel_PixisXF1300B                                             = 66,
	        PicamModel_PixisXB1300R                                             = 72,
	        PicamModel_Pixis2048Series                                          = 20,
	        PicamModel_Pixis2048F                                               = 21,
	        PicamModel_Pixis2048B                                               = 22,
	        PicamModel_Pixis2048BR                                              = 67,
	        PicamModel_Pixis2048BExcelon                                        = 63,
	        PicamModel_Pixis2048BRExcelon                                       = 74,
	        PicamModel_PixisXO2048B                                             = 23,
	        PicamModel_PixisXF2048F                                             = 25,
	        PicamModel_PixisXF2048B                                             = 24,
	        PicamModel_Pixis2KSeries                                            = 32,
	        PicamModel_Pixis2KF                                                 = 33,
	        PicamModel_Pixis2KB                                                 = 34,
	        PicamModel_Pixis2KBUV                                               = 36,
	        PicamModel_Pixis2KBExcelon                                          = 64,
	        PicamModel_PixisXO2KB                                               = 35,
	        PicamModel_QuadroSeries                                             = 100,
	        PicamModel_Quadro4096                                               = 101,
	        PicamModel_Quadro4096_2                                             = 103,
	        PicamModel_Quadro4320                                               = 102,
	        PicamModel_ProEMSeries                                              = 200,
	        PicamModel_ProEM512Series                                           = 203,
	        PicamModel_ProEM512B                                                = 201,
	        PicamModel_ProEM512BK                                               = 205,
	        PicamModel_ProEM512BExcelon                                         = 204,
	        PicamModel_ProEM512BKExcelon                                        = 206,
	        PicamModel_ProEM1024Series                                          = 207,
	        PicamModel_ProEM1024B                                               = 202,
	        PicamModel_ProEM1024BExcelon                                        = 208,
	        PicamModel_ProEM1600Series                                          = 209,
	        PicamModel_ProEM1600xx2B                                            = 212,
	        PicamModel_ProEM1600xx2BExcelon                                     = 210,
	        PicamModel_ProEM1600xx4B                                            = 213,
	        PicamModel_ProEM1600xx4BExcelon                                     = 211,
	        PicamModel_ProEMPlusSeries                                          = 600,
	        PicamModel_ProEMPlus512Series                                       = 603,
	        PicamModel_ProEMPlus512B                                            = 601,
	        PicamModel_ProEMPlus512BK                                           = 605,
	        PicamModel_ProEMPlus512BExcelon                                     = 604,
	        PicamModel_ProEMPlus512BKExcelon                                    = 606,
	        PicamModel_ProEMPlus1024Series                                      = 607,
	        PicamModel_ProEMPlus1024B                                           = 602,
	        PicamModel_ProEMPlus1024BExcelon                                    = 608,
	        PicamModel_ProEMPlus1600Series                                      = 609,
	        PicamModel_ProEMPlus1600xx2B                                        = 612,
	        PicamModel_ProEMPlus1600xx2BExcelon                                 = 610,
	        PicamModel_ProEMPlus1600xx4B                                        = 613,
	        PicamModel_ProEMPlus1600xx4BExcelon                                 = 611,
	        PicamModel_PIMax3Series                                             = 300,
	        PicamModel_PIMax31024I                                              = 301,
	        PicamModel_PIMax31024x256                                           = 302,
	        PicamModel_PIMax4Series                                             = 700,
	        PicamModel_PIMax41024ISeries                                        = 703,
	        PicamModel_PIMax41024I                                              = 701,
	        PicamModel_PIMax41024IRF                                            = 704,
	        PicamModel_PIMax41024x256Series                                     = 705,
	        PicamModel_PIMax41024x256                                           = 702,
	        PicamModel_PIMax41024x256RF                                         = 706,
	        PicamModel_PIMax41024BEM                                            = 714,
	        PicamModel_PylonSeries                                              = 400,
	        PicamModel_Pylon100Series                                           = 418,
	        PicamModel_Pylon100F                                                = 404,
	        PicamModel_Pylon100B                                                = 401,
	        PicamModel_Pylon100BR                                               = 407,
	        PicamModel_Pylon100BExcelon                                         = 425,
	        PicamModel_Pylon100BRExcelon                                        = 426,
	        PicamModel_Pylon256Series                                           = 419,
	        PicamModel_Pylon256F                                                = 409,
	        PicamModel_Pylon256B                                                = 410,
	        PicamModel_Pylon256E                                                = 411,
	        PicamModel_Pylon256BR                                               = 412,
	        PicamModel_Pylon400Series                                           = 420,
	        PicamModel_Pylon400F                                                = 405,
	        PicamModel_Pylon400B                                                = 402,
	        PicamModel_Pylon400BR                                               = 408,
	        PicamModel_Pylon400BExcelon                                         = 427,
	        PicamModel_Pylon400BRExcelon                                        = 428,
	        PicamModel_Pylon1024Series                                          = 421,
	        PicamModel_Pylon1024B                                               = 417,
	        PicamModel_Pylon1024BExcelon                                        = 429,
	        PicamModel_Pylon1300Series                                          = 422,
	        PicamModel_Pylon1300F                                               = 406,
	        PicamModel_Pylon1300B                                               = 403,
	        PicamModel_Pylon1300BR                                              = 432,
	        PicamModel_Pylon1300BExcelon                                        = 430,
	        PicamModel_Pylon1300BRExcelon                                       = 433,
	        PicamModel_Pylon2048Series                                          = 423,
	        PicamModel_Pylon2048F                                               = 415,
	        PicamModel_Pylon2048B                                               = 434,
	        PicamModel_Pylon2048BR                                              = 416,
	        PicamModel_Pylon2048BExcelon                                        = 435,
	        PicamModel_Pylon2048BRExcelon                                       = 436,
	        PicamModel_Pylon2KSeries                                            = 424,
	        PicamModel_Pylon2KF                                                 = 413,
	        PicamModel_Pylon2KB                                                 = 414,
	        PicamModel_Pylon2KBUV                                               = 437,
	        PicamModel_Pylon2KBExcelon                                          = 431,
	        PicamModel_PionirSeries                                             = 500,
	        PicamModel_Pionir640                                                = 501,
	        PicamModel_NirvanaSeries                                            = 800,
	        PicamModel_Nirvana640                                               = 801,
        }

        #endregion

        #region PicamTimeStampsMask

        /// <summary>
        /// Single-bit flags. 3 means both time stamps.
        /// </summary>
        public enum                                                             PicamTimeStampsMask
        {
            PicamTimeStampsMask_None                                            = 0,
            PicamTimeStampsMask_ExposureStarted                                 = 1 << 0,
            PicamTimeStampsMask_ExposureEnded                                   = 1 << 1,
        }

        #endregion

        #region PicamTriggerCoupling

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamTriggerCoupling
        {
            PicamTriggerCoupling_AC                                             = 1,
            PicamTriggerCoupling_DC                                             = 2,
        }

        #endregion

        #region PicamTriggerDetermination

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamTriggerDetermination
        {
            PicamTriggerDetermination_PositivePolarity                          = 1,
            PicamTriggerDetermination_NegativePolarity                          = 2,
            PicamTriggerDetermination_RisingEdge                                = 3,
            PicamTriggerDetermination_FallingEdge                               = 4,
        }

        #endregion

        #region PicamTriggerResponse

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamTriggerResponse
        {
            PicamTriggerResponse_NoResponse                                     = 1,
            PicamTriggerResponse_ReadoutPerTrigger                              = 2,
            PicamTriggerResponse_ShiftPerTrigger                                = 3,
            PicamTriggerResponse_ExposeDuringTriggerPulse                       = 4,
            PicamTriggerResponse_StartOnSingleTrigger                           = 5,
        }

        #endregion

        #region PicamTriggerSource

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamTriggerSource
        {
            PicamTriggerSource_External                                         = 1,
            PicamTriggerSource_Internal                                         = 2,
        }

        #endregion

        #region PicamTriggerTermination

        /// <summary>
        /// Values start at 1.
        /// </summary>
        public enum                                                             PicamTriggerTermination
        {
            PicamTriggerTermination_FiftyOhms                                   = 1,
            PicamTriggerTermination_HighImpedance                               = 2,
        }

        #endregion

        #region PicamValidationResult

        /// <summary>
        /// With Pack = 1 the validity flag is followed directly by pointers and counts.
        /// ValidateParameter copies this struct from the library's result.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct                                                           PicamValidationResult
        {
            public Int32                                                        is_valid;
            /// <summary>
            /// A pointer, not a value, so the parameter it refers to has to be read through it.
            /// </summary>
            public unsafe PicamParameter*                                       failed_parameter;
            public unsafe PicamConstraintScope*                                 failed_error_constraint_scope;
            public unsafe PicamConstraintScope*                                 failed_warning_constraint_scope;
            public unsafe PicamParameter*                                       error_constraining_parameter_array;
            public Int32                                                        error_constraining_parameter_count;
            public unsafe PicamParameter*                                       warning_constraining_parameter_array;
            public Int32                                                        warning_constraining_parameter_count;
        }

        #endregion

        #region PicamValidationResults

        /// <summary>
        /// Pack = 1: a flag, then a pointer to validation_result_count entries.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct                                                           PicamValidationResults
        {
            Int32                                                               is_valid;
            unsafe PicamValidationResult*                                       validation_result_array;
            Int32                                                               validation_result_count;
        }

        #endregion

        #region PicamValueAccess

        /// <summary>
        /// ReadWriteTrivial is 3 and ReadWrite is 2, so compare by name rather than assuming the
        /// order of declaration.
        /// </summary>
        public enum                                                             PicamValueAccess
        {
            PicamValueAccess_ReadOnly                                           = 1,
            PicamValueAccess_ReadWriteTrivial                                   = 3,
            PicamValueAccess_ReadWrite                                          = 2,
        }

        #endregion

        #region PicamValueType

        /// <summary>
        /// Values start at 1. A type of 0 matches no member, and some getters let 0 through.
        /// </summary>
        public enum                                                             PicamValueType
        {
            PicamValueType_Integer                                              = 1,
            PicamValueType_Boolean                                              = 3,
            PicamValueType_Enumeration                                          = 4,
            PicamValueType_LargeInteger                                         = 6,
            PicamValueType_FloatingPoint                                        = 2,
            PicamValueType_Rois                                                 = 5,
            PicamValueType_Pulse                                                = 7,
            PicamValueType_Modulations                                          = 8,
        }	
        
        #endregion

        #region Picam_DestroyValidationResult

        /// <summary>
        /// Takes a single validation result as the library returned it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         Picam_DestroyValidationResult(PicamValidationResult* result);

        #endregion

        #region Picam_DestroyValidationResults

        /// <summary>
        /// Takes a validation results set as the library returned it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         Picam_DestroyValidationResults(PicamValidationResults* results);

        #endregion

        #region PicamAdvanced_ValidateParameter

        /// <summary>
        /// Runs against a model handle, not a camera handle, and writes a pointer to a result it
        /// allocated.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_ValidateParameter(nint model, PicamParameter parameter, PicamValidationResult** result);

        /// <summary>
        /// Returns null when the camera has no model handle or the library returns no result. The
        /// native result is destroyed before returning.
        /// </summary>
        public static unsafe String                                             ValidateParameter(nint handle, PicamParameter parameter)
        {
            List<PicamPulse>                                                    results = new List<PicamPulse>();
            // Validation needs the model handle, so the camera handle is turned into one first.
            nint                                                                model   = Advanced_GetCameraModel(handle);

            // A zero model stops the method before any validation call.
            if (model == IntPtr.Zero)
                return null;

            PicamValidationResult*  pResult;

            // pResult receives the library's result, or zero.
            PicamAdvanced_ValidateParameter(model, parameter, &pResult);

            // A zero result returns before anything is read or destroyed.
            if ((IntPtr)pResult == IntPtr.Zero)
                return null;

            var                     pData   = (IntPtr)pResult->failed_parameter;
            
            // Copies the result's fields, pointers included, into a managed struct.
            PicamValidationResult   result  = (PicamValidationResult)Marshal.PtrToStructure((IntPtr)pResult, typeof(PicamValidationResult));
            Int64                   tmp     = (Int64)result.failed_parameter;
            PicamParameter          pp      = (PicamParameter)tmp;

            // The native result is released after it has been copied.
            Picam_DestroyValidationResult(pResult);

            return null;
        }

        #endregion

        #region PicamAdvanced_ValidateParameters

        /// <summary>
        /// Runs against a model handle and writes a pointer to a results set.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_ValidateParameters(nint model, PicamValidationResults** results);

        /// <summary>
        /// Validation runs against the model handle, not the device. Returns null when there is no
        /// model.
        /// </summary>
        public static unsafe List<PicamParameter>                               ValidateParameters(nint handle)
        {
            // Turns the camera handle into its model handle, which the validation call needs.
            nint                                                                model       = Advanced_GetCameraModel(handle);
            if (model == IntPtr.Zero)
                return null;

            PicamValidationResults*                                             pResults;
            PicamError                                                          err         = PicamAdvanced_ValidateParameters(model, &pResults);

            return null;
        }

        #endregion

        #region PicamAdvanced_ValidateDependentParameter

        /// <summary>
        /// Runs against a model handle and writes a pointer to a dependent result.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_ValidateDependentParameter(nint model, PicamParameter parameter, PicamDependentValidationResult** result);

        /// <summary>
        /// The result is read and then destroyed only when the native call reports no error.
        /// </summary>
        public static unsafe List<PicamDependentValidationResult>               Advanced_ValidateDependentParameter(nint model, PicamParameter parameter)
        {
            PicamDependentValidationResult                                      result;
            PicamDependentValidationResult*                                     pResult;
            // The PicamError decides whether the result pointer is read.
            PicamError                                                          err  = PicamAdvanced_ValidateDependentParameter(model, parameter, &pResult);

            if (err == PicamError.PicamError_None)
            {
                // Copied into a managed struct before the native result is destroyed.
                result = (PicamDependentValidationResult)Marshal.PtrToStructure((IntPtr)pResult, typeof(PicamDependentValidationResult));

                // Released right after the copy. pResult is not used after this call.
                Picam_DestroyDependentValidationResult(pResult);
            }
            else
            {
                return null;
            }

            return null;
        }

        #endregion

        #region Picam_DestroyDependentValidationResult

        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         Picam_DestroyDependentValidationResult(PicamDependentValidationResult* result);

        #endregion

        #region PicamAdvanced_CommitParametersToCameraDevice

        /// <summary>
        /// Returns a PicamError that the wrapper passes back unchanged.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern PicamError                                                PicamAdvanced_CommitParametersToCameraDevice(nint model);

        /// <summary>
        /// Holds the same lock as CommitParameters, so the two commit paths never overlap.
        /// </summary>
        public static PicamError                                                Advanced_CommitParametersToCameraDevice(nint model)
        {
            // The same lock as CommitParameters and the online floating-point set, so none of them
            // can overlap.
            lock (lockObject)
            {
                // Returning from inside the lock releases it on exit.
                return PicamAdvanced_CommitParametersToCameraDevice(model);
            }
        }

        #endregion

        #region PicamAdvanced_RefreshParameterFromCameraDevice

        /// <summary>
        /// Refreshes one parameter on a model handle and returns a PicamError.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern PicamError                                                PicamAdvanced_RefreshParameterFromCameraDevice(nint model, PicamParameter parameter);

        #endregion

        #region PicamAdvanced_RefreshParametersFromCameraDevice

        /// <summary>
        /// Refreshes all parameters on a model handle and returns a PicamError.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern PicamError                                                PicamAdvanced_RefreshParametersFromCameraDevice(nint model);

        /// <summary>
        /// Not taken under lockObject, unlike the two commit paths, so a refresh can run while a
        /// commit holds the lock.
        /// </summary>
        public static PicamError                                                Advanced_RefreshParametersFromCameraDevice(nint model)
        {
            return PicamAdvanced_RefreshParametersFromCameraDevice(model);
        }

        #endregion

        #region PicamAdvanced_GetAcquisitionBuffer

        /// <summary>
        /// Fills the buffer description through a pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetAcquisitionBuffer(IntPtr device, PicamAcquisitionBuffer* buffer);

        /// <summary>
        /// Returns whatever buffer description the library fills in, or an all-zero struct if it
        /// fills nothing.
        /// </summary>
        public static unsafe PicamAcquisitionBuffer                             Advanced_GetAcquisitionBuffer(IntPtr device)
        {
            // Zeroed, so an unfilled result has a null memory pointer and a size of 0.
            PicamAcquisitionBuffer                                              buffer = new PicamAcquisitionBuffer();

            // The address of the stack struct receives the description.
            PicamError                                                          err = PicamAdvanced_GetAcquisitionBuffer(device, &buffer);

            return buffer;
        }
        #endregion

        #region PicamAdvanced_SetAcquisitionBuffer

        /// <summary>
        /// Takes a pointer to a buffer description. A null pointer is passed through as is.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_SetAcquisitionBuffer(IntPtr device, PicamAcquisitionBuffer* buffer);

        /// <summary>
        /// A zero buffer is passed straight on as a null pointer, without building a descriptor.
        /// Otherwise the descriptor is copied into temporary memory and freed after the call. The
        /// buffer memory itself stays owned by the caller.
        /// </summary>
        public static unsafe PicamError                                         Advanced_SetAcquisitionBuffer(nint device, nint buffer, Int64 bufferSize)
        {
            if (buffer == IntPtr.Zero)
            {
                // The cast turns IntPtr.Zero into a null descriptor pointer for the library.
                return PicamAdvanced_SetAcquisitionBuffer(device, (PicamAcquisitionBuffer*)buffer);
            }

            // Holds the caller's buffer address and size until they are marshaled.
            PicamAcquisitionBuffer                                              validBuffer = new PicamAcquisitionBuffer();
            UnmanagedMemory                                                     unmanaged   = new UnmanagedMemory();
            // sizeof on this unmanaged struct gives 16 bytes in a 64-bit process, which equals the
            // marshaled size because the struct holds only a pointer and an Int64.
            IntPtr                                                              ptr         = unmanaged.Allocate(sizeof(PicamAcquisitionBuffer));

            // Stores the caller's address. The buffer memory itself is not copied.
            validBuffer.memory                                                  = (void*)buffer;
            // The caller's stated size in bytes, passed to the library unchanged.
            validBuffer.memory_size                                             = bufferSize;

            // Copies the descriptor into the temporary block the library reads.
            Marshal.StructureToPtr(validBuffer, ptr, true);

            // The library reads the descriptor during the call.
            PicamError                                                          err         = PicamAdvanced_SetAcquisitionBuffer(device, (PicamAcquisitionBuffer*)ptr);

            // Releases only the descriptor block. The buffer it described stays with the caller.
            unmanaged.FreeAll();

            // The native code is passed back to the caller.
            return err;
        }

        #endregion

        #region PicamAdvanced_HasAcquisitionBufferOverrun

        /// <summary>
        /// Writes a non-zero flag through overran when the acquisition buffer overran.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_HasAcquisitionBufferOverrun(IntPtr device, Int32* overran);

        #endregion

        #region PicamAdvanced_ClearReadoutCountOnline

        /// <summary>
        /// Writes a flag through cleared after the online readout count is cleared.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_ClearReadoutCountOnline(IntPtr device, Int32* cleared);

        #endregion

        #region PicamAdvanced_DiscoverCameras

        /// <summary>
        /// Starts camera discovery and returns a PicamError.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern PicamError                                                PicamAdvanced_DiscoverCameras();

        #endregion

        #region PicamAdvanced_StopDiscoveringCameras

        /// <summary>
        /// Stops camera discovery and returns a PicamError.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern PicamError                                                PicamAdvanced_StopDiscoveringCameras();

        #endregion

        #region PicamAdvanced_IsDiscoveringCameras

        /// <summary>
        /// Writes a non-zero flag while discovery is running.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_IsDiscoveringCameras(Int32* discovering);

        #endregion

        #region PicamAdvanced_OpenCameraDevice

        /// <summary>
        /// Takes a raw ID pointer and writes the device handle through the second pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_OpenCameraDevice(void* id, IntPtr* device);

        #endregion

        #region PicamAdvanced_CloseCameraDevice

        /// <summary>
        /// Closes a device handle and returns a PicamError.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern PicamError                                                PicamAdvanced_CloseCameraDevice(IntPtr device);

        #endregion

        #region PicamAdvanced_GetOpenCameraDevices

        /// <summary>
        /// Writes the address of a device handle array and its count.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetOpenCameraDevices(IntPtr** device_array, Int32* device_count);

        #endregion

        #region PicamAdvanced_GetCameraModel

        #region Private calls

        /// <summary>
        /// Writes the model handle for a camera handle through a pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetCameraModel(nint camera, nint* model);

        #endregion

        #region Public calls

        /// <summary>
        /// The model handle is the target for validation and for committing to the device.
        /// </summary>
        public static unsafe nint                                               Advanced_GetCameraModel(nint camera)
        {
            // Written by the native call on the next line, through its stack address.
            nint                                                                model;
            // The PicamError is kept, and the handle is returned as the library wrote it.
            PicamError                                                          err = PicamAdvanced_GetCameraModel(camera, &model);

            return model;
        }
        #endregion

        #endregion

        #region PicamAdvanced_GetCameraDevice

        #region Private calls

        /// <summary>
        /// Writes the device handle for a camera handle through a pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetCameraDevice(nint camera, nint* device);
        #endregion

        #region Public calls

        /// <summary>
        /// The device handle is the one used for acquisition buffer calls.
        /// </summary>
        public static unsafe nint                                               Advanced_GetCameraDevice(nint camera)
        {
            // Written by the native call on the next line, through its stack address.
            nint                                                                device;
            // The PicamError is kept, and the handle is returned as the library wrote it.
            PicamError                                                          err = PicamAdvanced_GetCameraDevice(camera, &device);

            return device;
        }

        #endregion

        #endregion

        #region PicamAdvanced_GetHandleType

        /// <summary>
        /// Writes the handle type through a pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetHandleType(nint camera, PicamHandleType* type);

        #endregion

        #region PicamAdvanced_GetUserState

        /// <summary>
        /// Writes back the user state pointer stored for the handle.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetUserState(nint camera, void** user_state);

        #endregion

        #region PicamAdvanced_SetUserState

        /// <summary>
        /// Stores a caller-supplied pointer as the handle's user state.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_SetUserState(nint camera, void* user_state);

        #endregion

        #region PicamAdvanced_DestroyPixelDefectMaps

        /// <summary>
        /// Takes a pixel defect map pointer as the library returned it.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_DestroyPixelDefectMaps(PicamPixelDefectMap* pixel_defect_map_array);

        #endregion

        #region PicamAdvanced_GetPixelDefectMap

        /// <summary>
        /// Writes a pointer to a pixel defect map the library allocated.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetPixelDefectMap(nint camera, PicamPixelDefectMap** pixel_defect_map);

        #endregion

        #region PicamAdvanced_GetParameterDynamics

        /// <summary>
        /// Writes the parameter's dynamics flags through a pointer.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetParameterDynamics(nint camera, PicamParameter parameter, PicamDynamicsMask* dynamics);

        #endregion

        #region PicamAdvanced_GetParameterCollectionConstraints

        /// <summary>
        /// Writes an array of collection constraints and its count.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetParameterCollectionConstraints(nint camera, PicamParameter parameter, PicamCollectionConstraint** constraint_array, Int32* constraint_count);

        #endregion

        #region PicamAdvanced_GetParameterRangeConstraints

        /// <summary>
        /// Writes an array of range constraints and its count.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetParameterRangeConstraints(nint camera, PicamParameter parameter, PicamRangeConstraint** constraint_array, Int32* constraint_count);

        #endregion

        #region PicamAdvanced_GetParameterRoisConstraints

        /// <summary>
        /// Writes an array of ROI constraints and its count.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetParameterRoisConstraints(nint camera, PicamParameter parameter, PicamRoisConstraint** constraint_array, Int32* constraint_count);

        #endregion

        #region PicamAdvanced_GetParameterPulseConstraints

        /// <summary>
        /// Writes an array of pulse constraints and its count.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetParameterPulseConstraints(nint camera, PicamParameter parameter, PicamPulseConstraint** constraint_array, Int32* constraint_count);

        #endregion

        #region PicamAdvanced_GetParameterModulationsConstraints

        /// <summary>
        /// Writes an array of modulations constraints and its count.
        /// </summary>
        [DllImport("picam.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern unsafe PicamError                                         PicamAdvanced_GetParameterModulationsConstraints(nint camera, PicamParameter parameter, PicamModulationsConstraint** constraint_array, Int32* constraint_count);

        #endregion
    }
}
