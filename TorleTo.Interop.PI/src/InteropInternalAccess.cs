using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.PI
{
    /// <summary>
    /// Thin wrappers over the driver's internal and special entry points. Every method returns the
    /// driver status without throwing.
    /// </summary>
    public sealed class InteropInternalAccess
    {
        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_GetSystemID")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamInternal_GetSystemID(
            System.Int64 hcam,
            out System.Int32 systemID
            );

        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_GetLightSensingDeviceType")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamInternal_GetLightSensingDeviceType(
            System.Int64 hcam,
            out System.Int32 type
        );

        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_ResetCamera")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamInternal_ResetCamera(
            System.Int64 hcam
            );

        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_IsAddressable")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamInternal_IsAddressable(
            System.Int64 hcam,
            out int addressable
            );

        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_ReadRegister")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamInternal_ReadRegister(
            System.Int64 hcam,
            System.UInt32 address,
            out System.UInt32 value
            );

        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_WriteRegister")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamInternal_WriteRegister(
            System.Int64 hcam,
            System.UInt32 address,
            System.UInt32 value
            );

        /// <summary>
        /// Takes a raw pointer rather than an array, so the caller must pin the destination buffer
        /// for the duration of the call.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_ReadRam")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamInternal_ReadRam(
            System.Int64 handle,
            System.UInt32 address,
             IntPtr data,
            int byte_count
            );

        /// <summary>
        /// SizeParamIndex = 3 makes byte_count decide how many array elements are marshalled. The
        /// array is passed as input only, so nothing is copied back.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_WriteRam")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamInternal_WriteRam(
            System.Int64 handle,
            System.UInt32 address,
            [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 3)]byte[] data,
            int byte_count
            );

        /// <summary>
        /// Raw-pointer form, like ReadRam. The section selects the NVRAM page and offset is
        /// relative to that page.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_ReadNvram")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamInternal_ReadNvram(
            System.Int64 hcam,
            InteropNvramSection section,
            uint offset,
            IntPtr data,
            int byte_count
            );

        /// <summary>
        /// As with WriteRam, byte_count sets the marshalled length of data.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_WriteNvram")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamInternal_WriteNvram(
            System.Int64 hcam,
            InteropNvramSection section,
            uint offset,
            [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 4)]byte[] data,
            int byte_count
            );

        [DllImport("PiCam.Dll", EntryPoint = "PicamSpecial_EraseResidual")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamSpecial_EraseResidual(
            System.Int64 hcam
            );

        [DllImport("PiCam.Dll", EntryPoint = "PicamSpecial_CanEraseResidual")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamSpecial_CanEraseResidual(
            System.Int64 hcam,
            out int type
        );

        /// <summary>
        /// The returned pointer is a driver-allocated ANSI string. It must be released with
        /// DestroyString after it is copied.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_FindTotalRegisterProtectionFilePath")]
        private static extern PicamError PicamInternal_FindTotalRegisterProtectionFilePath(
            System.Int64 cameraHandle,
            out IntPtr total_protection_file_path
        );

        /// <summary>
        /// LPStr marshals the input path as an ANSI string. The out pointer is driver-owned, just
        /// like the path returned by the find call.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_ProtectRegisters")]
        private static extern PicamError PicamInternal_ProtectRegisters(
            System.Int64 cameraHandle,
            [In, MarshalAs(UnmanagedType.LPStr)] string input_file_path,
            [Out] out IntPtr parse_errors_file_path
        );

        /// <summary>
        /// Two driver-owned strings come back, and each needs its own DestroyString call.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_LogRegisters")]
        private static extern PicamError PicamInternal_LogRegisters(
            System.Int64 cameraHandle,
            [In, MarshalAs(UnmanagedType.LPStr)] string input_file_path,
            [Out] out IntPtr parse_errors_file_path,
            [Out] out IntPtr output_log_file_path
        );

        /// <summary>
        /// Writes the buffered register log to a new file at once, instead of waiting for the
        /// regular flush.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_FlushRegisterLog")]
        private static extern PicamError PicamInternal_FlushRegisterLog(
            System.Int64 cameraHandle
         );

        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_GetRegisterLogType")]
        private static extern PicamError PicamInternal_GetRegisterLogType(
            System.Int64 cameraHandle,
            [Out] out InteropRegisterLogType type
        );

        [DllImport("PiCam.Dll", EntryPoint = "PicamInternal_SetRegisterLogType")]
        private static extern PicamError PicamInternal_SetRegisterLogType(
            System.Int64 cameraHandle,
            InteropRegisterLogType type
        );

        /// <summary>
        /// Gets instrument platform type
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="systemID">system Id number</param>
        /// <returns></returns>
        public PicamError GetCameraPlatform(
            System.Int64 cameraHandle,
            out System.Int32 systemID
            )
        {
            string.Format("-> GetSystemID");
            return PicamInternal_GetSystemID(cameraHandle, out systemID);
        }

        /// <summary>
        /// Gets Instrument light sensing type
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="type">type sensing</param>
        /// <returns></returns>
        public PicamError GetLightSensingType(
            System.Int64 cameraHandle,
            out System.Int32 type
            )
        {
            string.Format("-> GetLightSensingType");
            return PicamInternal_GetLightSensingDeviceType(cameraHandle, out type);
        }

        /// <summary>
        /// Resets the camera device and reconnects to the camera library  
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <returns></returns>
        public PicamError ResetCamera(
            System.Int64 cameraHandle
        )
        {
            string.Format("-> ResetCamera");
            return PicamInternal_ResetCamera(cameraHandle);
        }

        /// <summary>
        /// Determine whether the camera is addressable  
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="addressable">is camera addressable</param>
        /// <returns></returns>
        public PicamError IsAddressable(
            System.Int64 cameraHandle,
            out int addressable
        )
        {
            string.Format("-> IsAddressable");
            return PicamInternal_IsAddressable(cameraHandle, out addressable);
        }

        /// <summary>
        /// Read a hardware register over the set data bus   
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="address">register address</param>
        /// <param name="value">return value</param>
        /// <returns></returns>
        public PicamError ReadRegister(
            System.Int64 cameraHandle,
            uint address,
            out uint value
        )
        {
            string.Format("-> ReadRegisterInternal {0} ", address.ToString());
            return PicamInternal_ReadRegister(cameraHandle, address, out value);
        }

        /// <summary>
        /// Write a hardware register
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="address">register address</param>
        /// <param name="value">value to write</param>
        /// <returns></returns>
        public PicamError WriteRegister(
            System.Int64 cameraHandle,
            uint address,
            uint value
        )
        {
            string.Format("-> WriteRegisterInternal {0} {1}", address.ToString(), value.ToString());
            return PicamInternal_WriteRegister(cameraHandle, address, value);
        }

        /// <summary>
        /// Read a range of registers
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="address">start address</param>
        /// <param name="buffer">buffer to return</param>
        /// <param name="count">number of registers to read</param>
        /// <returns></returns>
        public PicamError ReadRam(
            System.Int64 cameraHandle,
            uint address,
            ref Byte[] buffer,
            int count
        )
        {
            // Pinning stops the garbage collector from moving the array while the driver writes
            // into it through the raw pointer.
            GCHandle data_ptr_as_bytes = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            // Points at element 0, so the driver writes from the start of buffer.
            IntPtr pointer_of_data = Marshal.UnsafeAddrOfPinnedArrayElement(buffer, 0);

            // count is a byte count. It must not exceed buffer.Length, because the driver writes
            // count bytes from element 0.
            PicamError err = PicamInternal_ReadRam(cameraHandle, address, pointer_of_data, count);
            // Unpinned once the call returns. The driver must not keep the pointer beyond this
            // call.
            data_ptr_as_bytes.Free();
            return err;
        }

        /// <summary>
        /// Write a range of registers
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="addr">start address</param>
        /// <param name="buffer">buffer to write</param>
        /// <param name="count">number of registers to write</param>
        /// <returns></returns>
        public PicamError WriteRam(
            System.Int64 cameraHandle,
            uint addr,
            Byte[] buffer,
            int count
        )
        {
            return PicamInternal_WriteRam(cameraHandle, addr, buffer, count);
        }

        /// <summary>
        /// Read a range of registers from NVRAM  
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="section">NVRAM memory page from PicamNvramSection</param>
        /// <param name="offset">address</param>
        /// <param name="buffer">buffer to return</param>
        /// <param name="count">number to read</param>
        /// <returns></returns>
        public PicamError ReadNVRAM(
            System.Int64 cameraHandle,
            InteropNvramSection section,
            uint offset,
            ref Byte[] buffer,
            int count
        )
        {
            // Same pinning as ReadRam. The buffer stays pinned only while the NVRAM read runs.
            GCHandle data_ptr_as_bytes = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            IntPtr pointer_of_data = Marshal.UnsafeAddrOfPinnedArrayElement(buffer, 0);

            // count is in bytes and must fit in buffer, or the driver writes past the array.
            PicamError err = PicamInternal_ReadNvram(cameraHandle, section, offset, pointer_of_data, count);
            data_ptr_as_bytes.Free();
            return err;
        }

        /// <summary>
        /// Write a range of registers to NVRAM  
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="section">NVRAM memory page from PicamNvramSection</param>
        /// <param name="offset">start offset</param>
        /// <param name="buffer">buffer to write</param>
        /// <param name="count">number to write</param>
        /// <returns></returns>
        public PicamError WriteNVRAM(
            System.Int64 cameraHandle,
            InteropNvramSection section,
            uint offset,
            Byte[] buffer,
            int count
        )
        {
            // Only the first count bytes of buffer are marshalled. If count is larger than buffer,
            // more elements are requested than the array holds.
            return PicamInternal_WriteNvram(cameraHandle, section, offset, buffer, count);
        }

        /// <summary>
        /// Erase the residual CCD Charge   
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <returns></returns>
        public PicamError EraseResidual(
            System.Int64 cameraHandle
        )
        {
            string.Format("-> EraseResidual");
            return PicamSpecial_EraseResidual(cameraHandle);
        }

        /// <summary>
        /// Determine whether PicamSpecial_EraseResidual is supported  
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="type">is supported</param>
        /// <returns></returns>
        public PicamError CanEraseResidual(
            System.Int64 cameraHandle,
            out int type
        )
        {
            string.Format("-> CanEraseResidual");
            return PicamSpecial_CanEraseResidual(cameraHandle, out type);
        }

        /// <summary>
        /// Find the path to the Total Register Protect file  
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="total_protection_file_path">path if success</param>
        /// <returns></returns>
        public PicamError FindTotalRegisterProtectionFilePath(
            System.Int64 cameraHandle,
            out string total_protection_file_path
            )
        {
            // Supplies DestroyString, which returns strings allocated by the driver.
            NativeMethods native = new NativeMethods();

            IntPtr total_pth;

            PicamError err = PicamInternal_FindTotalRegisterProtectionFilePath(cameraHandle, out total_pth);
            // The text is copied into a managed string before the native copy is released. A null
            // pointer gives a null path.
            total_protection_file_path = Marshal.PtrToStringAnsi(total_pth);

            // Must run after the copy, because the native string is gone once it is destroyed.
            native.DestroyString(total_pth);
            return err;
        }

        /// <summary>
        ///  Protect Registers as specified in a .csv file  
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="input_file_path">path</param>
        /// <param name="parse_errors_file_path">returned path or null</param>
        /// <returns></returns>
        public PicamError ProtectRegisters(
            System.Int64 cameraHandle,
            [In, MarshalAs(UnmanagedType.LPStr)] string input_file_path,
            [Out] out string parse_errors_file_path
            )
        {
            NativeMethods native = new NativeMethods();

            IntPtr pth;

            // parse_errors_file_path comes back only as a driver-owned pointer. It is converted to
            // a managed string before release.
            PicamError err = PicamInternal_ProtectRegisters(cameraHandle, input_file_path, out pth);

            // A null pointer becomes a null string, which is the documented "no parse errors file"
            // case.
            parse_errors_file_path = Marshal.PtrToStringAnsi(pth);

            // The pointer is released whatever err is, after the path has been copied.
            native.DestroyString(pth);
            return err;
        }

        /// <summary>
        /// Log registers from reading every address specified in a .csv file  
        /// Results are stored in a timestamped file and may be collected at any time with PicamInternal_FlushRegisterLog  
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="input_file_path">path</param>
        /// <param name="parse_errors_file_path">returned parse file path or null</param>
        /// <param name="output_log_file_path">returned log file path or null</param>
        /// <returns></returns>
        public PicamError LogRegisters(
            System.Int64 cameraHandle,
            [In, MarshalAs(UnmanagedType.LPStr)] string input_file_path,
            [Out] out string parse_errors_file_path,
            [Out] out string output_log_file_path
        )
        {
            NativeMethods native = new NativeMethods();

            IntPtr pth;
            IntPtr opth;

            // Both out pointers are read regardless of err. A null pointer becomes a null string.
            PicamError err = PicamInternal_LogRegisters(cameraHandle, input_file_path, out pth, out opth);

            parse_errors_file_path = Marshal.PtrToStringAnsi(pth);
            output_log_file_path = Marshal.PtrToStringAnsi(opth);

            // Each returned pointer is destroyed separately, and only after both strings have been
            // copied.
            native.DestroyString(pth);
            native.DestroyString(opth);
            return err;
        }

        /// <summary>
        /// Normally registers are logged to the buffer 2 times per second or when the buffer is  
        /// filled. PicamInternal_FlushRegisterLog will flush the buffer to a new file immediately.  
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <returns></returns>
        public PicamError FlushRegisterLog(
            System.Int64 cameraHandle
        )
        {
            return PicamInternal_FlushRegisterLog(cameraHandle);
        }

        /// <summary>
        /// Get the current type of registers recorded in the register log.  
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="type">log register type</param>
        /// <returns></returns>
        public PicamError GetRegisterLogType(
            System.Int64 cameraHandle,
            out InteropRegisterLogType type
        )
        {
            // The log type is returned exactly as the driver reports it.
            return PicamInternal_GetRegisterLogType(cameraHandle, out type);
        }

        /// <summary>
        /// Set the type of registers to record in the register log.  
        /// </summary>
        /// <param name="cameraHandle">camera connected handle</param>
        /// <param name="type">log register type</param>
        /// <returns></returns>
        public PicamError SetRegisterLogType(
            System.Int64 cameraHandle,
            InteropRegisterLogType type
        )
        {
            // Changes which registers later log passes record. Registers already logged are not
            // affected.
            return PicamInternal_SetRegisterLogType(cameraHandle, type);
        }
    }
}
