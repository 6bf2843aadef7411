/*
 * Exposes a native spectrometer control library to managed code through one static class. A
 * private block of DllImport declarations binds the native entry points, and a public API wraps
 * them mostly one to one. A caller counts and lists devices, opens one by its string to get an
 * integer id, and passes that id as the first argument to every device call until DeviceClose.
 * Most getters let the native call write into a local, copy it to an out parameter only when the
 * call reports success, and otherwise leave a preset default. String reads borrow a temporary
 * native buffer from UnmanagedMemory, copy the text out with Marshal.PtrToStringAnsi, then free
 * it.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Driver.Spectrometer.Valtato
{
    /// <summary>
    /// Holds no mutable fields, only constants, so no state is shared between calls on the managed
    /// side; anything a device remembers lives behind the native id. Methods wrapped in try/catch
    /// turn any exception, including a missing or unloadable DLL, into an empty string, false, null
    /// or -1. The plain pass-through methods have no try, so the same load failure surfaces to
    /// their caller as an exception.
    /// </summary>
    public static class wrapper
    {
        /// <summary>
        /// Mirrors a native device-information record byte for byte. StructLayout leaves CharSet at
        /// its Ansi default, so each ByValTStr field takes exactly SizeConst bytes. Pack = 1 keeps
        /// the fields back to back with no padding, giving offsets 0, 9, 33, 57 and 66 and a
        /// marshaled size of 9 + 24 + 24 + 9 + 9 = 75 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SPEC_INFO
        {
            /// <summary>
            /// Fixed 9-byte field at offset 0. A ByValTStr field keeps room for its terminating
            /// zero, so at most 8 characters survive StructureToPtr and longer text is cut. Reading
            /// back stops at the first zero byte or at the field width.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string manufacturer;

            /// <summary>
            /// Fixed 24-byte field at offset 9, so at most 23 characters round-trip through the
            /// marshaler.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
            public string model;

            /// <summary>
            /// Fixed 24-byte field at offset 33; like model, it holds at most 23 characters plus
            /// the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
            public string sn;

            /// <summary>
            /// Fixed 9-byte field at offset 57. The marshaler treats it as text only and applies no
            /// date parsing or validation.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string date;

            /// <summary>
            /// Fixed 9-byte field at offset 66 and the last field, so the record ends at byte 75.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string firmware_ver;
        }

        /// <summary>
        /// Each PERIPHERAL_ constant is a distinct single bit, from 0x0001 (bit 0) up to 0x2000
        /// (bit 13). As single bits they can be ORed into a UInt16 mask like the one
        /// SetInitPeripherals takes. For example, SHUTTER1 | SHUTTER2 gives 0x0300, and all
        /// fourteen together give 0x3FFF, which still fits in 16 bits.
        /// </summary>
        const int PERIPHERAL_FILTER_OUTSIDE = 0x0001;
        const int PERIPHERAL_EXPORT = 0x0002;
        const int PERIPHERAL_SLIT_SIDE_IN = 0x0004;
        const int PERIPHERAL_SLIT_SIDE_OUT = 0x0008;
        const int PERIPHERAL_SLIT_FRONT_OUT = 0x0010;
        const int PERIPHERAL_SLIT_FRONT_IN = 0x0020;
        const int PERIPHERAL_ENTRANCE = 0x0040;
        const int PERIPHERAL_FILTER_INSIDE = 0x0080;
        /// <summary>
        /// 0x0100 is bit 8 and 0x0200 below is bit 9. The two shutter flags have no matching MOTOR_
        /// constant in the list that follows.
        /// </summary>
        const int PERIPHERAL_SHUTTER1 = 0x0100;
        const int PERIPHERAL_SHUTTER2 = 0x0200;
        const int PERIPHERAL_FOCUS_MIRROR = 0x0400;
        const int PERIPHERAL_RESERVE = 0x0800;
        const int PERIPHERAL_DIAPHRAGM_SIDE = 0x1000;
        const int PERIPHERAL_DIAPHRAGM_FRONT = 0x2000;

        /// <summary>
        /// MOTOR_ constants are plain consecutive numbers from 2 to 13, not bit flags, so they
        /// cannot be ORed together. They cannot be derived from the PERIPHERAL_ bits by one rule
        /// either. FILTER_OUTSIDE is flag 0x0001 but number 2, while FOCUS_MIRROR is flag 0x0400
        /// but number 10, so map between the two sets by name.
        /// </summary>
        const int MOTOR_FILTER_OUTSIDE = 2;
        const int MOTOR_EXPORT = 3;
        const int MOTOR_SLIT_SIDE_IN = 4;
        const int MOTOR_SLIT_SIDE_OUT = 5;
        const int MOTOR_SLIT_FRONT_OUT = 6;
        const int MOTOR_SLIT_FRONT_IN = 7;
        const int MOTOR_ENTRANCE = 8;
        const int MOTOR_FILTER_INSIDE = 9;
        const int MOTOR_FOCUS_MIRROR = 10;
        const int MOTOR_RESERVE = 11;
        const int MOTOR_DIAPHRAGM_SIDE = 12;
        const int MOTOR_DIAPHRAGM_FRONT = 13;

        #region P/invokes.

        /// <summary>
        /// Every import binds to the same DLL with StdCall. SetLastError = true lets a caller read
        /// Marshal.GetLastWin32Error right after a call returns. CharSet.Unicode governs only
        /// marshaled string parameters; the char* buffers used here are raw pointers and are not
        /// converted. The first call into any import loads the DLL, so a missing or wrong-bitness
        /// file throws at that point.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe void spec_get_dll_ver(char* buff, int len);

        /// <summary>
        /// Takes no id, so the setting is not tied to any one opened device.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern void spec_set_usb_mode(bool usb);

        /// <summary>
        /// Returns the device count directly as an int, with no separate success flag.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern int spec_enum_dev_count();

        /// <summary>
        /// Writes a zero-terminated string for the device at index into buff. len is the capacity
        /// the caller gives the native side.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_enum_dev_sn(int index, char* buff, int len);

        /// <summary>
        /// The int returned is the id that the device calls below take as their first argument.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe int spec_open(char* info);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_close(int id);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_get_is_open(int id);

        /// <summary>
        /// Has a void return, so the only result is whatever text lands in buff.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe void spec_get_error(int id, char* buff, int len);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_timeout(int id, int ms_read, int ms_write);

        /// <summary>
        /// The record is passed as a raw IntPtr rather than by value. The managed side must lay the
        /// struct out in unmanaged memory first, as SetDeviceInfo does.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_dev_info(int id, IntPtr info);

        /// <summary>
        /// Fills caller-supplied memory at ptr. GetDeviceInfo then turns that memory back into a
        /// SPEC_INFO.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_get_dev_info(int id, IntPtr ptr);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_backup(int id);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_restore(int id);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_total_steps(int id, long steps);

        /// <summary>
        /// C# long is 64 bits, so the native side writes a 64-bit value through steps.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_total_steps(int id, long* steps);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_io_output(int id, Int16 val);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_io_output(int id, Int16* ptr);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_turret(int id, int num);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_turret(int id, int* num);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_zero_offset(int id, int grating, long step);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_zero_offset(int id, int grating, long* step);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_zero_pos(int id, int grating, int mirror, long step);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_zero_pos(int id, int grating, int mirror, long* step);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_adjustment(int id, int grating, float val);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_adjustment(int id, int grating, float* val);

        /// <summary>
        /// Uses ref instead of a pointer, so the wrapper needs no unsafe context. The marshaler
        /// passes the address of the float, and the native side can write through it.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_get_max_wavelength(int id, int grating, ref float val);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_adjusting(int id, int grating, float wave_set, float wave_real, float* result);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_grating_info(int id, int grating, int groove, long blaze);

        /// <summary>
        /// Both outputs are ref parameters, so the caller's variables must be definitely assigned
        /// before the call.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_get_grating_info(int id, int grating, ref int groove, ref long blaze);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_init_grating(int id, int grating);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_init_grating(int id, int* grating);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_init_wave(int id, int grating, float wave);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_init_wave(int id, int grating, float* wave);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_dispersion(int id, float val);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_dispersion(int id, float* val);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_grating_home(int id);

        /// <summary>
        /// The count comes back as a 16-bit value and is widened to int by GetGratingCount.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_grating_count(int id, Int16* count);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_grating(int id, int grating);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_grating(int id, int* grating);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_move_wave(int id, float wave);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_move_to_wave(int id, float wave);

        /// <summary>
        /// Steps are reported as a float here, while several other step quantities in this list use
        /// long or int.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_curr_steps(int id, float* steps);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_move_steps(int id, float steps);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_move_to_steps(int id, float steps);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_curr_wave(int id, float* wave);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_move_speed(int id, int grating, int speed);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_move_speed(int id, int grating, int* speed);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_filter_status(int id, int which, bool automatic);

        /// <summary>
        /// The pointer targets a one-byte managed bool. Unlike bool parameters passed by value,
        /// which are marshaled as 4-byte values, it goes through unconverted.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_filter_status(int id, int which, bool* automatic);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_filter(int id, int which, int index);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_filter(int id, int which, int* index);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_filter_home(int id, int which);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_set_filter_model(int id, char* model);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_filter_model(int id, char* model);

        /// <summary>
        /// The limit value is a double while the index is an Int16, unlike most other per-item
        /// calls here, which use int.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_filter_limit(int id, int grating, Int16 index, double val);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_filter_limit(int id, int grating, Int16 index, double* val);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_exit_port(int id, bool front);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_exit_port(int id, bool* front);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_side_exit_pos(int id, int step);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_side_exit_pos(int id, int* step);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_entrance_port(int id, bool front);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_entrance_port(int id, bool* front);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_side_entrance_pos(int id, int step);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_side_entrance_pos(int id, int* step);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_mirror_model(int id, char* model);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_set_mirror_model(int id, char* model);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_slit_width(int id, int index, int um);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_slit_width(int id, int index, int* um);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_slit_bandpass(int id, int index, float nm);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_slit_bandpass(int id, int index, float* nm);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_slit_zero_pos(int id, int index, int um);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_slit_zero_pos(int id, int index, int* um);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_slit_home(int id, int index);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_set_slit_model(int id, int index, char* model);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_slit_model(int id, int index, char* model);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_motor_steps(int id, int index, long steps);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_motor_steps(int id, int index, long* steps);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_motor_home(int id, int index);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_motor_speed(int id, int index, int speed);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_motor_speed(int id, int index, int* speed);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_motor_home_dir(int id, int index, int dir);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_motor_home_dir(int id, int index, int* dir);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_motor_total_steps(int id, int index, long total);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_motor_total_steps(int id, int index, long* total);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_shutter_status(int id, int port, bool status);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_shutter_status(int id, int port, bool* status);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_is_setup_filter(int id, int index, bool* setup);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_setup_filter(int id, int index, bool setup);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_is_setup_mirror(int id, int index, bool* setup);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_setup_mirror(int id, int index, bool setup);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_is_setup_slit(int id, int index, bool* setup);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_setup_slit(int id, int index, bool setup);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_is_setup_shutter(int id, int index, bool* setup);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_setup_shutter(int id, int index, bool setup);

        /// <summary>
        /// param is an untyped pointer whose layout depends on code. The managed side neither
        /// checks nor allocates it; the caller owns that memory.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_set_correct_params(int id, int turret, int grating, int code, void* param);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_correct_params(int id, int turret, int grating, int code, void* param);

        /// <summary>
        /// Returns the converted value directly, so there is no way to report failure through a
        /// bool.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern float spec_wave_to_step(int id, float wave);

        /// <summary>
        /// Writes through result, a float pointer supplied by the caller.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_pixels_to_waves(int id, int turret, int grating, float center_wave, int width, int count, int bin, float* result);

        /// <summary>
        /// Takes a 16-bit mask, the width that the PERIPHERAL_ bit values fit into.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_init_peripherals(int id, UInt16 peripherals);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_init_peripherals(int id, UInt16* peripherals);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_peripherals_init_pos(int id, UInt16 peripheral, byte pos);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_peripherals_init_pos(int id, UInt16 peripheral, byte* pos);

        /// <summary>
        /// The out-trigger interval is an unsigned 16-bit step count, so it ranges from 0 to 65535.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_trig_out_interval(int id, UInt16 steps);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_trig_out_interval(int id, UInt16* steps);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_trig_mode(int id, bool start);

        /// <summary>
        /// The in-trigger interval is expressed as a float, unlike the integer step interval above.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_trig_in_interval(int id, float nm);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_trig_in_interval(int id, float* nm);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_range_move(int id, float from_nm, float to_nm, float step_nm, int nm_s);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_range_move2(int id, float from_nm, float to_nm, float step_nm, int delay_ms);

        /// <summary>
        /// Entry point names must match the DLL exports exactly, so spellings here are kept as the
        /// library exports them.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_turret_enbale(int id, Int16 number);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_enbaled_turret(int id, Int16* number);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_ccd_mode(int id, bool ccd_mode);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_get_ccd_mode(int id);

        /// <summary>
        /// The last two arguments are caller-owned outputs: a float array for center_waves and an
        /// int for waves_count.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_init_spectral_splice(int id, float pixel_width, int pixel_count, int bin_x, float from, float to, float reference, int edge, float overlap, float* center_waves, int* waves_count);

        /// <summary>
        /// x1/y1 with size1 and x2/y2 with size2 take counts by value. x3/y3 take their count
        /// through the size3 pointer, so the native side can write that count back.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_spectral_splice(int id, float* x1, float* y1, int size1, float* x2, float* y2, int size2, float* x3, float* y3, int* size3);

        /// <summary>
        /// Takes an Int16 offset and an Int16 length, so a single call addresses at most 32767
        /// bytes.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_set_user_data(int id, Int16 offset, byte* data, Int16 len);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_user_data(int id, Int16 offset, byte* data, Int16 len);

        /// <summary>
        /// which selects the diaphragm and where its position, both as plain ints.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_diaphragm(int id, int which, int where);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_diaphragm(int id, int which, int* where);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_diaphragm_steps(int id, int which, int where, long steps);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_diaphragm_steps(int id, int which, int where, long* steps);

        /// <summary>
        /// The focus mirror has one position argument and no selector, unlike the diaphragm.
        /// </summary>
        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_focus_mirror(int id, int where);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_focus_mirror(int id, int* where);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool spec_set_focus_mirror_steps(int id, int where, long steps);

        [DllImport("valtato_spectrometer_x64.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern unsafe bool spec_get_focus_mirror_steps(int id, int where, long* steps);

        #endregion

        #region APIs.

        /// <summary>
        /// Reads the library version string into a borrowed 16-unit native buffer. Returns "" if
        /// anything throws, including a failed DLL load.
        /// </summary>
        public static unsafe string GetDllVersion()
        {
            // The try catches load errors such as DllNotFoundException or BadImageFormatException,
            // which appear on the first native call.
            try
            {
                UnmanagedMemory mem = new UnmanagedMemory();

                // Casting the IntPtr from Allocate to char* matches the native parameter type; the
                // memory is read back as single bytes later.
                char* ver = (char*)mem.Allocate(16).ToPointer();

                // The same 16 is passed as the capacity, so the native write is limited to what
                // was requested from Allocate.
                spec_get_dll_ver(ver, 16);

                // PtrToStringAnsi copies bytes up to the first zero into a new managed string.
                // After this line, the native buffer is no longer needed.
                string res = Marshal.PtrToStringAnsi((IntPtr)ver);

                // Freeing comes after the copy; freeing first would make the read above touch
                // released memory.
                mem.FreeAll();

                return res;
            }
            catch (Exception)
            {
                // An empty string means a failure happened, but it cannot tell a missing library
                // from any other exception.
                return "";
            }
        }

        /// <summary>
        /// No try here, so a DLL load failure throws to the caller instead of being swallowed.
        /// </summary>
        public static void SetUsbMode(bool usb)
        {
            spec_set_usb_mode(usb);
        }

        /// <summary>
        /// Returns the native count unchanged, with no exception guard.
        /// </summary>
        public static int GetDevicesNumber()
        {
            return spec_enum_dev_count();
        }

        /// <summary>
        /// Reads the string for device number index into a 256-unit buffer. Returns "" when the
        /// native call reports failure or anything throws. The text read here is stored in sn, the
        /// name DeviceOpen's parameter uses.
        /// </summary>
        public static unsafe string GetDeviceInformation(int index)
        {
            try
            {
                UnmanagedMemory mem = new UnmanagedMemory();

                char* buf = (char*)mem.Allocate(256).ToPointer();

                // The native bool says whether index produced an entry; the buffer is read only
                // when it is true.
                bool ok = spec_enum_dev_sn(index, buf, 256);

                if (!ok)
                {
                    // The failure path frees the buffer too before returning, so both exits
                    // release what this call borrowed.
                    mem.FreeAll();
                    return "";
                }

                // The string is copied into managed memory before FreeAll, for the same reason as
                // in GetDllVersion.
                string sn = Marshal.PtrToStringAnsi((IntPtr)buf);

                mem.FreeAll();

                return sn;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Opens a device by its string and returns the native id. The catch returns -1 on any
        /// managed exception, such as a failed DLL load.
        /// </summary>
        public static unsafe int DeviceOpen(string sn)
        {
            try
            {
                // StringToHGlobalAnsi makes a zero-terminated ANSI copy of sn in unmanaged memory.
                // Its address is cast to the char* the import expects.
                return spec_open((char*)Marshal.StringToHGlobalAnsi(sn));
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns the native close result directly; the id is not checked on the managed side.
        /// </summary>
        public static bool DeviceClose(int id)
        {
            return spec_close(id);
        }

        /// <summary>
        /// Lets a caller check whether an id is still usable before issuing device calls.
        /// </summary>
        public static bool IsDeviceOpen(int id)
        {
            return spec_get_is_open(id);
        }

        /// <summary>
        /// Fetches the native error text for an id into a 256-unit buffer. The import returns void,
        /// so there is no success flag and the buffer is always read.
        /// </summary>
        public static unsafe string GetErrorInformation(int id)
        {
            try
            {
                UnmanagedMemory mem = new UnmanagedMemory();

                char* buf = (char*)mem.Allocate(256).ToPointer();

                spec_get_error(id, buf, 256);

                // If the native side writes nothing but a leading zero byte, this yields "".
                string err = Marshal.PtrToStringAnsi((IntPtr)buf);

                mem.FreeAll();

                return err;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Passes separate read and write timeouts in milliseconds, unchanged.
        /// </summary>
        public static bool SetTimeouts(int id, int ms_read, int ms_write)
        {
            return spec_set_timeout(id, ms_read, ms_write);
        }

        /// <summary>
        /// Writes a SPEC_INFO to the device by laying it out in borrowed native memory. Returns
        /// false if the native call fails or anything throws.
        /// </summary>
        public static unsafe bool SetDeviceInfo(int id, SPEC_INFO info)
        {
            try
            {
                UnmanagedMemory mem = new UnmanagedMemory();

                // Marshal.SizeOf gives the marshaled size, 75 bytes for this layout, rather than
                // the managed size of a struct holding string references.
                IntPtr buf = mem.Allocate(Marshal.SizeOf(typeof(SPEC_INFO)));

                // StructureToPtr converts each string into its fixed ANSI field, truncating to
                // fit. fDeleteOld is false because the buffer is freshly allocated and holds no
                // earlier structure to release.
                Marshal.StructureToPtr(info, buf, false);

                // The buffer must stay allocated until the native call returns, so FreeAll comes
                // only afterwards.
                bool ok = spec_set_dev_info(id, buf);

                mem.FreeAll();

                return ok;
            }
            catch (Exception)
            {
                // Any exception, including a load failure, comes back as false, the same value as
                // a native failure.
                return false;
            }
        }

        /// <summary>
        /// Reads the device record into borrowed memory and converts it back to a SPEC_INFO.
        /// Returns null when the native call fails or anything throws, so callers must check
        /// HasValue.
        /// </summary>
        public static unsafe SPEC_INFO? GetDeviceInfo(int id)
        {
            try
            {
                UnmanagedMemory mem = new UnmanagedMemory();
                IntPtr buf = mem.Allocate(sizeof(SPEC_INFO) * 2);

                // The native bool is checked before any conversion, so a failed call never
                // produces a half-filled struct.
                if (!spec_get_dev_info(id, buf))
                {
                    mem.FreeAll();
                    return null;
                }

                // PtrToStructure rebuilds each string from its fixed ANSI field, stopping at the
                // first zero byte or the field width. The result is a managed copy that outlives
                // the buffer.
                var res = (SPEC_INFO)Marshal.PtrToStructure(buf, typeof(SPEC_INFO));

                mem.FreeAll();

                return res;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Forwards the native backup call for this id and returns its bool directly.
        /// </summary>
        public static bool Backup(int id)
        {
            return spec_backup(id);
        }

        /// <summary>
        /// Forwards the native restore call for this id and returns its bool directly.
        /// </summary>
        public static bool Restore(int id)
        {
            return spec_restore(id);
        }

        /// <summary>
        /// The value is sent as a 16-bit integer, unchanged.
        /// </summary>
        public static bool SetIO_Output(int id, Int16 val)
        {
            return spec_set_io_output(id, val);
        }

        /// <summary>
        /// Shows the getter pattern most methods below follow. The native call writes into a local,
        /// and the out value is copied only on success. On failure the out value keeps its preset
        /// default and the method returns false.
        /// </summary>
        public static unsafe bool GetIO_Output(int id, out Int16 output)
        {
            // An out parameter must be assigned on every return path, so it is preset before the
            // call that might fail.
            output = 0;
            Int16 val;

            // val is a stack local, so &val needs no fixed statement; the address stays valid for
            // the whole call.
            bool ok = spec_get_io_output(id, &val);

            if (!ok)
                return false;

            output = val;

            // Control reaches here only when ok is true, so this returns true.
            return ok;
        }

        /// <summary>
        /// num is passed to the native turret setter as given.
        /// </summary>
        public static bool SetCurrentTurret(int id, int num)
        {
            return spec_set_turret(id, num);
        }

        /// <summary>
        /// The default is -1 rather than 0. A failed read then yields -1, which is outside the
        /// non-negative turret values a successful call can be told apart by.
        /// </summary>
        public static unsafe bool GetCurrentTurret(int id, out int turret)
        {
            // Preset to -1, so a caller that ignores the bool result sees -1 rather than a
            // plausible turret number.
            turret = -1;
            int val;

            bool ok = spec_get_turret(id, &val);

            if (!ok)
                return false;

            turret = val;

            return ok;
        }

        /// <summary>
        /// Uses the turret-wide total-step import, separate from the per-motor SetMotorTotalSteps
        /// further down.
        /// </summary>
        public static bool SetTurretTotalSteps(int id, long steps)
        {
            return spec_set_total_steps(id, steps);
        }

        /// <summary>
        /// Reads the 64-bit step total; on failure totalSteps stays 0.
        /// </summary>
        public static unsafe bool GetTurretTotalSteps(int id, out long totalSteps)
        {
            totalSteps = 0;
            long val;

            bool ok = spec_get_total_steps(id, &val);

            if (!ok)
                return false;

            totalSteps = val;

            return ok;
        }

        /// <summary>
        /// Bound to the import exactly as the DLL spells it.
        /// </summary>
        public static bool SetTurretEnable(int id, Int16 num)
        {
            return spec_set_turret_enbale(id, num);
        }

        /// <summary>
        /// Like GetCurrentTurret, the default is -1, so a failed read is distinguishable from a
        /// returned 0.
        /// </summary>
        public static unsafe bool GetTurretEnable(int id, out Int16 num)
        {
            num = -1;
            Int16 val;

            bool ok = spec_get_enbaled_turret(id, &val);

            if (!ok)
                return false;

            num = val;

            return ok;
        }

        /// <summary>
        /// Stores a float for the given grating through the native adjustment setter.
        /// </summary>
        public static bool SetAdjustment(int id, int grating, float val)
        {
            return spec_set_adjustment(id, grating, val);
        }

        /// <summary>
        /// Reads back the per-grating float; it is 0 when the call fails.
        /// </summary>
        public static unsafe bool GetAdjustment(int id, int grating, out float coefficientParam)
        {
            coefficientParam = 0;
            float val;

            bool ok = spec_get_adjustment(id, grating, &val);

            if (!ok)
                return false;

            coefficientParam = val;

            return ok;
        }

        /// <summary>
        /// Sends a requested and a measured wavelength for a grating. It receives a float result
        /// computed by the native side, which is 0 on failure.
        /// </summary>
        public static unsafe bool Adjusting(int id, int grating, float wave_set, float wave_real, out float correctionParam)
        {
            correctionParam = 0;
            float val;

            bool ok = spec_adjusting(id, grating, wave_set, wave_real, &val);

            if (!ok)
                return false;

            correctionParam = val;

            return ok;
        }

        /// <summary>
        /// Passes the float to the native dispersion setter for this id.
        /// </summary>
        public static bool SetDispersion(int id, float value)
        {
            return spec_set_dispersion(id, value);
        }

        /// <summary>
        /// Reads the dispersion float; it is 0 when the call fails.
        /// </summary>
        public static unsafe bool GetDispersion(int id, out float dispersion)
        {
            dispersion = 0;
            float val;

            bool ok = spec_get_dispersion(id, &val);

            if (!ok)
                return false;

            dispersion = val;

            return ok;
        }

        /// <summary>
        /// The native count is Int16 and is widened to the int out parameter. For example, a native
        /// 3 arrives as int 3. Widening cannot overflow.
        /// </summary>
        public static unsafe bool GetGratingCount(int id, out int gratingsCount)
        {
            gratingsCount = 0;
            Int16 count;

            bool ok = spec_get_grating_count(id, &count);

            if (!ok)
                return false;

            gratingsCount = count;

            return ok;
        }

        /// <summary>
        /// groove is an int and blaze a long, matching the native signature.
        /// </summary>
        public static bool SetGratingInfo(int id, int grating, int groove, long blaze)
        {
            return spec_set_grating_info(id, grating, groove, blaze);
        }

        /// <summary>
        /// Reads both grating values through ref imports, so no unsafe context is needed.
        /// </summary>
        public static bool GetGratingInfo(int id, int grating, out int groove, out long blaze)
        {
            groove = 0;
            blaze = 0;
            // The ref arguments must be definitely assigned before the call, hence the zero
            // initializers on gv and bz.
            int gv = 0;
            long bz = 0;

            bool ok = spec_get_grating_info(id, grating, ref gv, ref bz);

            // Both outputs are copied together only on success, so a failed call never leaves one
            // updated and the other stale.
            if (ok)
            {
                groove = gv;
                blaze = bz;
            }

            return ok;
        }

        /// <summary>
        /// Sets which grating index the native side records as the initial one.
        /// </summary>
        public static bool SetInitGrating(int id, int grating)
        {
            return spec_set_init_grating(id, grating);
        }

        /// <summary>
        /// On failure index stays 0. Note that 0 could also be a real grating index, so check the
        /// bool.
        /// </summary>
        public static unsafe bool GetInitGrating(int id, out int index)
        {
            index = 0;
            int val;

            bool ok = spec_get_init_grating(id, &val);

            if (!ok)
                return false;

            index = val;

            return true;
        }

        /// <summary>
        /// Sends the grating index to the native grating setter; the result is the native bool.
        /// </summary>
        public static bool SetGrating(int id, int grating)
        {
            return spec_set_grating(id, grating);
        }

        /// <summary>
        /// gratingNumber is 0 on failure; rely on the returned bool, not the value.
        /// </summary>
        public static unsafe bool GetGrating(int id, out int gratingNumber)
        {
            gratingNumber = 0;
            int val;

            bool ok = spec_get_grating(id, &val);

            if (!ok)
                return false;

            gratingNumber = val;

            return true;
        }

        /// <summary>
        /// The offset is a 64-bit step count stored per grating.
        /// </summary>
        public static bool SetZeroOffset(int id, int grating, long step)
        {
            return spec_set_zero_offset(id, grating, step);
        }

        public static unsafe bool GetZeroOffset(int id, int grating, out long zeroOffset)
        {
            zeroOffset = 0;
            long val;

            bool ok = spec_get_zero_offset(id, grating, &val);

            if (!ok)
                return false;

            zeroOffset = val;

            return true;
        }

        /// <summary>
        /// The zero position is keyed by both grating and mirror, so each pair has its own step
        /// value.
        /// </summary>
        public static bool SetZeroPosition(int id, int grating, int mirror, long step)
        {
            return spec_set_zero_pos(id, grating, mirror, step);
        }

        /// <summary>
        /// step stays 0 when the pair is rejected or the call fails.
        /// </summary>
        public static unsafe bool GetZeroPosition(int id, int grating, int mirror, out long step)
        {
            step = 0;
            long val;

            bool ok = spec_get_zero_pos(id, grating, mirror, &val);

            if (!ok)
                return false;

            step = val;

            return true;
        }

        /// <summary>
        /// The speed is stored per grating as an int.
        /// </summary>
        public static bool SetMoveSpeed(int id, int grating, int speed)
        {
            return spec_set_move_speed(id, grating, speed);
        }

        public static unsafe bool GetMoveSpeed(int id, int grating, out int speed)
        {
            speed = 0;
            int val;

            bool ok = spec_get_move_speed(id, grating, &val);

            if (!ok)
                return false;

            speed = val;

            return true;
        }

        /// <summary>
        /// Forwards the grating home command; the result is the native bool.
        /// </summary>
        public static bool HomeGrating(int id)
        {
            return spec_set_grating_home(id);
        }

        /// <summary>
        /// Uses the ref import, so val is initialized to 0 first to satisfy definite assignment.
        /// </summary>
        public static bool GetMaxWavelength(int id, int grating, out float maxValue)
        {
            maxValue = 0;
            float val = 0;

            bool ok = spec_get_max_wavelength(id, grating, ref val);

            if (!ok)
                return false;

            maxValue = val;

            return true;
        }

        /// <summary>
        /// Reads the current wavelength. The default here is NaN instead of 0, so an unchecked
        /// failure cannot pass for a real reading of 0 nm.
        /// </summary>
        public static unsafe bool GetCurrentWavelength(int id, out float wave)
        {
            // Every comparison with NaN is false, so callers who test the value must use
            // float.IsNaN rather than ==.
            wave = Single.NaN;
            float val;

            bool ok = spec_get_curr_wave(id, &val);

            if (!ok)
                return false;

            wave = val;

            return true;
        }

        /// <summary>
        /// The initial wavelength is stored per grating as a float.
        /// </summary>
        public static bool SetInitWavelength(int id, int grating, float wavelength)
        {
            return spec_set_init_wave(id, grating, wavelength);
        }

        /// <summary>
        /// Reads the per-grating initial wavelength; it is 0 on failure.
        /// </summary>
        public static unsafe bool GetInitWavelength(int id, int grating, out float wave)
        {
            wave = 0;
            float val;

            bool ok = spec_get_init_wave(id, grating, &val);

            if (!ok)
                return false;

            wave = val;

            return true;
        }

        /// <summary>
        /// Calls spec_move_wave, the counterpart of spec_move_to_wave used by
        /// MoveWavelengthAbsolute.
        /// </summary>
        public static bool MoveWavelengthRelative(int id, float wavelength)
        {
            return spec_move_wave(id, wavelength);
        }

        /// <summary>
        /// Calls spec_move_to_wave; the argument is passed to the native side as given.
        /// </summary>
        public static bool MoveWavelengthAbsolute(int id, float wavelength)
        {
            return spec_move_to_wave(id, wavelength);
        }

        /// <summary>
        /// The current step position comes back as a float; it is 0 when the call fails.
        /// </summary>
        public static unsafe bool GetCurrentGratingSteps(int id, out float step)
        {
            step = 0;
            float val;

            bool ok = spec_get_curr_steps(id, &val);

            if (!ok)
                return false;

            step = val;

            return true;
        }

        /// <summary>
        /// Calls spec_move_steps, the counterpart of spec_move_to_steps below; steps is a float.
        /// </summary>
        public static bool MoveStepsRelative(int id, float steps)
        {
            return spec_move_steps(id, steps);
        }

        /// <summary>
        /// Calls spec_move_to_steps with the float step value as given.
        /// </summary>
        public static bool MoveStepsAbsolute(int id, float steps)
        {
            return spec_move_to_steps(id, steps);
        }

        /// <summary>
        /// index is passed to the native which parameter and selects the filter unit.
        /// </summary>
        public static bool SetFilterStatus(int id, int index, bool automatic)
        {
            return spec_set_filter_status(id, index, automatic);
        }

        /// <summary>
        /// automatic is false on failure, so it is only meaningful when the method returns true.
        /// </summary>
        public static unsafe bool GetFilterStatus(int id, int index, out bool automatic)
        {
            automatic = false;
            bool val;

            bool ok = spec_get_filter_status(id, index, &val);

            if (!ok)
                return false;

            automatic = val;

            return true;
        }

        /// <summary>
        /// index picks the unit and position the slot, both as plain ints.
        /// </summary>
        public static bool SetFilterPosition(int id, int index, int position)
        {
            return spec_set_filter(id, index, position);
        }

        /// <summary>
        /// position is 0 on failure.
        /// </summary>
        public static unsafe bool GetFilterPosition(int id, int index, out int position)
        {
            position = 0;
            int val;

            bool ok = spec_get_filter(id, index, &val);

            if (!ok)
                return false;

            position = val;

            return true;
        }

        /// <summary>
        /// Sends the home command for the filter unit selected by index.
        /// </summary>
        public static bool HomeFilter(int id, int index)
        {
            return spec_set_filter_home(id, index);
        }

        /// <summary>
        /// Converts model to a zero-terminated ANSI copy in unmanaged memory and passes its address
        /// as char*.
        /// </summary>
        public static unsafe bool SetFilterModel(int id, string model)
        {
            return spec_set_filter_model(id, (char*)Marshal.StringToHGlobalAnsi(model));
        }

        /// <summary>
        /// Reads the filter model text into a 256-unit buffer and copies it out. Returns "" on any
        /// exception.
        /// </summary>
        public static unsafe string GetFilterModel(int id)
        {
            try
            {
                UnmanagedMemory mem = new UnmanagedMemory();

                char* buf = (char*)mem.Allocate(256).ToPointer();

                spec_get_filter_model(id, buf);

                // The copy stops at the first zero byte, so an unwritten buffer that starts with
                // zero yields "".
                string model = Marshal.PtrToStringAnsi((IntPtr)buf);

                mem.FreeAll();

                return model;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The limit is a double keyed by grating and an Int16 index.
        /// </summary>
        public static bool SetFilterLimit(int id, int grating, Int16 index, double val)
        {
            return spec_set_filter_limit(id, grating, index, val);
        }

        /// <summary>
        /// wave is 0 when the call fails.
        /// </summary>
        public static unsafe bool GetFilterLimit(int id, int grating, Int16 index, out double wave)
        {
            wave = 0;
            double val;

            bool ok = spec_get_filter_limit(id, grating, index, &val);

            if (!ok)
                return false;

            wave = val;

            return true;
        }

        /// <summary>
        /// A bool picks the exit port: true passes front = true to the native side.
        /// </summary>
        public static bool SetExitMirrorPort(int id, bool front)
        {
            return spec_set_exit_port(id, front);
        }

        /// <summary>
        /// front is false on failure as well as for a real non-front reading, so check the bool
        /// result.
        /// </summary>
        public static unsafe bool GetExitMirrorPort(int id, out bool front)
        {
            front = false;
            bool val;

            bool ok = spec_get_exit_port(id, &val);

            if (!ok)
                return false;

            front = val;

            return true;
        }

        /// <summary>
        /// The side exit position is an int step count.
        /// </summary>
        public static bool SetExitMirrorSidePosition(int id, int step)
        {
            return spec_set_side_exit_pos(id, step);
        }

        /// <summary>
        /// step is 0 on failure.
        /// </summary>
        public static unsafe bool GetExitMirrorSidePosition(int id, out int step)
        {
            step = 0;
            int val;

            bool ok = spec_get_side_exit_pos(id, &val);

            if (!ok)
                return false;

            step = val;

            return true;
        }

        /// <summary>
        /// Same bool convention as the exit port, applied to the entrance.
        /// </summary>
        public static bool SetEntranceMirrorPort(int id, bool front)
        {
            return spec_set_entrance_port(id, front);
        }

        /// <summary>
        /// front defaults to false, as in GetExitMirrorPort.
        /// </summary>
        public static unsafe bool GetEntranceMirrorPort(int id, out bool front)
        {
            front = false;
            bool val;

            bool ok = spec_get_entrance_port(id, &val);

            if (!ok)
                return false;

            front = val;

            return true;
        }

        /// <summary>
        /// The side entrance position is an int step count.
        /// </summary>
        public static bool SetEntranceMirrorSidePosition(int id, int step)
        {
            return spec_set_side_entrance_pos(id, step);
        }

        /// <summary>
        /// step is 0 on failure.
        /// </summary>
        public static unsafe bool GetEntranceMirrorSidePosition(int id, out int step)
        {
            step = 0;
            int val;

            bool ok = spec_get_side_entrance_pos(id, &val);

            if (!ok)
                return false;

            step = val;

            return true;
        }

        /// <summary>
        /// Converts model to an ANSI copy in unmanaged memory, the same way SetFilterModel does.
        /// </summary>
        public static unsafe bool SetMirrorModel(int id, string model)
        {
            return spec_set_mirror_model(id, (char*)Marshal.StringToHGlobalAnsi(model));
        }

        /// <summary>
        /// Reads the mirror model into a 256-unit buffer, copies it, then frees the buffer. Returns
        /// "" on any exception.
        /// </summary>
        public static unsafe string GetMirrorModel(int id)
        {
            try
            {
                UnmanagedMemory mem = new UnmanagedMemory();

                char* buf = (char*)mem.Allocate(256).ToPointer();

                spec_get_mirror_model(id, buf);

                string model = Marshal.PtrToStringAnsi((IntPtr)buf);

                mem.FreeAll();

                return model;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The width is an int in the unit named by um, for the slit chosen by index.
        /// </summary>
        public static bool SetSlitWidth(int id, int index, int um)
        {
            return spec_set_slit_width(id, index, um);
        }

        /// <summary>
        /// um is 0 on failure.
        /// </summary>
        public static unsafe bool GetSlitWidth(int id, int index, out int um)
        {
            um = 0;
            int val;

            bool ok = spec_get_slit_width(id, index, &val);

            if (!ok)
                return false;

            um = val;

            return true;
        }

        /// <summary>
        /// The bandpass is a float per slit index.
        /// </summary>
        public static bool SetSlitBandpass(int id, int index, float nm)
        {
            return spec_set_slit_bandpass(id, index, nm);
        }

        /// <summary>
        /// nm is 0 when the call fails.
        /// </summary>
        public static unsafe bool GetSlitBandpass(int id, int index, out float nm)
        {
            nm = 0;
            float val;

            bool ok = spec_get_slit_bandpass(id, index, &val);

            if (!ok)
                return false;

            nm = val;

            return true;
        }

        /// <summary>
        /// The zero position is an int per slit index.
        /// </summary>
        public static bool SetSlitZeroPosition(int id, int index, int um)
        {
            return spec_set_slit_zero_pos(id, index, um);
        }

        /// <summary>
        /// um is 0 on failure.
        /// </summary>
        public static unsafe bool GetSlitZeroPosition(int id, int index, out int um)
        {
            um = 0;
            int val;

            bool ok = spec_get_slit_zero_pos(id, index, &val);

            if (!ok)
                return false;

            um = val;

            return true;
        }

        /// <summary>
        /// Sends the home command for the slit selected by index.
        /// </summary>
        public static bool HomeSlit(int id, int index)
        {
            return spec_set_slit_home(id, index);
        }

        /// <summary>
        /// Uses the same ANSI conversion as the other model setters, with the slit index added.
        /// </summary>
        public static unsafe bool SetSlitModel(int id, int index, string model)
        {
            return spec_set_slit_model(id, index, (char*)Marshal.StringToHGlobalAnsi(model));
        }

        /// <summary>
        /// Reads the model for the slit at index into a 256-unit buffer; returns "" on any
        /// exception.
        /// </summary>
        public static unsafe string GetSlitModel(int id, int index)
        {
            try
            {
                UnmanagedMemory mem = new UnmanagedMemory();

                char* buf = (char*)mem.Allocate(256).ToPointer();

                spec_get_slit_model(id, index, buf);

                string model = Marshal.PtrToStringAnsi((IntPtr)buf);

                mem.FreeAll();

                return model;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// index selects the motor and steps is a 64-bit target passed as given.
        /// </summary>
        public static bool SetMotorSteps(int id, int index, long steps)
        {
            return spec_set_motor_steps(id, index, steps);
        }

        /// <summary>
        /// steps is 0 on failure.
        /// </summary>
        public static unsafe bool GetMotorSteps(int id, int index, out long steps)
        {
            steps = 0;
            long val;

            bool ok = spec_get_motor_steps(id, index, &val);

            if (!ok)
                return false;

            steps = val;

            return true;
        }

        /// <summary>
        /// Sends the home command for the motor at index.
        /// </summary>
        public static bool HomeMotor(int id, int index)
        {
            return spec_set_motor_home(id, index);
        }

        /// <summary>
        /// The speed is an int per motor index.
        /// </summary>
        public static bool SetMotorSpeed(int id, int index, int speed)
        {
            return spec_set_motor_speed(id, index, speed);
        }

        /// <summary>
        /// speed is 0 when the call fails.
        /// </summary>
        public static unsafe bool GetMotorSpeed(int id, int index, out int speed)
        {
            speed = 0;
            int val;

            bool ok = spec_get_motor_speed(id, index, &val);

            if (!ok)
                return false;

            speed = val;

            return true;
        }

        /// <summary>
        /// The direction is a plain int passed through unchanged; no range is enforced here.
        /// </summary>
        public static bool SetMotorHomeDirection(int id, int index, int direction)
        {
            return spec_set_motor_home_dir(id, index, direction);
        }

        /// <summary>
        /// direction is 0 on failure.
        /// </summary>
        public static unsafe bool GetMotorHomeDirection(int id, int index, out int direction)
        {
            direction = 0;
            int val;

            bool ok = spec_get_motor_home_dir(id, index, &val);

            if (!ok)
                return false;

            direction = val;

            return true;
        }

        /// <summary>
        /// The total is a 64-bit step count per motor index.
        /// </summary>
        public static bool SetMotorTotalSteps(int id, int index, long total)
        {
            return spec_set_motor_total_steps(id, index, total);
        }

        /// <summary>
        /// total is 0 on failure.
        /// </summary>
        public static unsafe bool GetMotorTotalSteps(int id, int index, out long total)
        {
            total = 0;
            long val;

            bool ok = spec_get_motor_total_steps(id, index, &val);

            if (!ok)
                return false;

            total = val;

            return true;
        }

        /// <summary>
        /// port picks the shutter and status is passed as a bool, marshaled to the native side by
        /// value.
        /// </summary>
        public static bool SetShutterStatus(int id, int port, bool status)
        {
            return spec_set_shutter_status(id, port, status);
        }

        /// <summary>
        /// status is false on failure.
        /// </summary>
        public static unsafe bool GetShutterStatus(int id, int port, out bool status)
        {
            status = false;
            bool val;

            bool ok = spec_get_shutter_status(id, port, &val);

            if (!ok)
                return false;

            status = val;

            return true;
        }

        /// <summary>
        /// Two separate answers come back. The return value says whether the query succeeded, and
        /// setup says whether the unit is installed. A false return leaves setup false regardless
        /// of the hardware.
        /// </summary>
        public static unsafe bool IsFilterwheelInstalled(int id, int index, out bool setup)
        {
            setup = false;
            bool val;

            bool ok = spec_is_setup_filter(id, index, &val);

            if (!ok)
                return false;

            setup = val;

            return true;
        }

        /// <summary>
        /// Records whether the filter unit at index is present; the result is the native bool.
        /// </summary>
        public static bool SetupFilterwheel(int id, int index, bool setup)
        {
            return spec_setup_filter(id, index, setup);
        }

        /// <summary>
        /// Same two-answer pattern as IsFilterwheelInstalled, applied to mirrors.
        /// </summary>
        public static unsafe bool IsMirrorInstalled(int id, int index, out bool setup)
        {
            setup = false;
            bool val;

            bool ok = spec_is_setup_mirror(id, index, &val);

            if (!ok)
                return false;

            setup = val;

            return true;
        }

        /// <summary>
        /// Forwards the installed flag for the mirror at index.
        /// </summary>
        public static bool SetupMirror(int id, int index, bool setup)
        {
            return spec_setup_mirror(id, index, setup);
        }

        /// <summary>
        /// Same two-answer pattern, for slits.
        /// </summary>
        public static unsafe bool IsSlitInstalled(int id, int index, out bool setup)
        {
            setup = false;
            bool val;

            bool ok = spec_is_setup_slit(id, index, &val);

            if (!ok)
                return false;

            setup = val;

            return true;
        }

        /// <summary>
        /// Forwards the installed flag for the slit at index.
        /// </summary>
        public static bool SetupSlit(int id, int index, bool setup)
        {
            return spec_setup_slit(id, index, setup);
        }

        /// <summary>
        /// Same two-answer pattern, for shutters.
        /// </summary>
        public static unsafe bool IsShutterInstalled(int id, int index, out bool setup)
        {
            setup = false;
            bool val;

            bool ok = spec_is_setup_shutter(id, index, &val);

            if (!ok)
                return false;

            setup = val;

            return true;
        }

        /// <summary>
        /// Forwards the installed flag for the shutter at index.
        /// </summary>
        public static bool SetupShutter(int id, int index, bool setup)
        {
            return spec_setup_shutter(id, index, setup);
        }

        /// <summary>
        /// Passes param straight through. The caller must supply memory laid out as the native side
        /// expects for code, and must keep it pinned for the call.
        /// </summary>
        public static unsafe bool SetCorrectionParameters(int id, int turret, int grating, int code, void* param)
        {
            return spec_set_correct_params(id, turret, grating, code, param);
        }

        /// <summary>
        /// The native side writes into the caller's param memory. Its size and layout are up to the
        /// caller and code.
        /// </summary>
        public static unsafe bool GetCorrectionParameters(int id, int turret, int grating, int code, void* param)
        {
            return spec_get_correct_params(id, turret, grating, code, param);
        }

        /// <summary>
        /// Returns the native float directly. A failed conversion cannot be told apart from a
        /// result through this method alone.
        /// </summary>
        public static float ConvertWavelengthToMotorSteps(int id, float wave)
        {
            return spec_wave_to_step(id, wave);
        }

        /// <summary>
        /// Passes the turret, grating, center wavelength, pixel width, count and bin through, and
        /// copies the native float result only on success.
        /// </summary>
        public static unsafe bool ConvertPixelToWavelength(int id, int turret, int grating, float center_wave, int pixelwidth, int count, int bin, out float waveOut)
        {
            // waveOut is 0 when the native call returns false.
            waveOut = 0;
            float val;

            bool ok = spec_pixels_to_waves(id, turret, grating, center_wave, pixelwidth, count, bin, &val);

            if (!ok)
                return false;

            waveOut = val;

            return true;
        }

        /// <summary>
        /// peripherals is a 16-bit mask; no bits are checked or masked off here.
        /// </summary>
        public static bool SetInitPeripherals(int id, UInt16 peripherals)
        {
            return spec_set_init_peripherals(id, peripherals);
        }

        /// <summary>
        /// peripherals is 0 on failure, which reads the same as an empty mask.
        /// </summary>
        public static unsafe bool GetInitPeripherals(int id, out UInt16 peripherals)
        {
            peripherals = 0;
            UInt16 val;

            bool ok = spec_get_init_peripherals(id, &val);

            if (!ok)
                return false;

            peripherals = val;

            return true;
        }

        /// <summary>
        /// Pairs a 16-bit peripheral value with a byte position.
        /// </summary>
        public static bool SetPeripheralsInitPosition(int id, UInt16 peripherals, byte pos)
        {
            return spec_set_peripherals_init_pos(id, peripherals, pos);
        }

        /// <summary>
        /// pos is 0 when the call fails.
        /// </summary>
        public static unsafe bool GetPeripheralsInitPosition(int id, UInt16 peripherals, out byte pos)
        {
            pos = 0;
            byte val;

            bool ok = spec_get_peripherals_init_pos(id, peripherals, &val);

            if (!ok)
                return false;

            pos = val;

            return true;
        }

        /// <summary>
        /// The step interval is an unsigned 16-bit value, so any value up to 65535 passes
        /// unchanged.
        /// </summary>
        public static bool SetTriggerOutIntervall(int id, UInt16 steps)
        {
            return spec_set_trig_out_interval(id, steps);
        }

        /// <summary>
        /// steps is 0 on failure.
        /// </summary>
        public static unsafe bool GetTriggerOutIntervall(int id, out UInt16 steps)
        {
            steps = 0;
            UInt16 val;

            bool ok = spec_get_trig_out_interval(id, &val);

            if (!ok)
                return false;

            steps = val;

            return true;
        }

        /// <summary>
        /// The bool start is forwarded as given.
        /// </summary>
        public static bool SetTriggerMode(int id, bool start)
        {
            return spec_set_trig_mode(id, start);
        }

        /// <summary>
        /// The in-trigger interval is passed as a float.
        /// </summary>
        public static bool SetTriggerInIntervall(int id, float nm)
        {
            return spec_set_trig_in_interval(id, nm);
        }

        /// <summary>
        /// nm is 0 on failure.
        /// </summary>
        public static unsafe bool GetTriggerInIntervall(int id, out float nm)
        {
            nm = 0;
            float val;

            bool ok = spec_get_trig_in_interval(id, &val);

            if (!ok)
                return false;

            nm = val;

            return true;
        }

        /// <summary>
        /// nm_speed maps to the native nm_s parameter; all four values pass as given.
        /// </summary>
        public static bool RangeMove(int id, float from_nm, float to_nm, float step_nm, int nm_speed)
        {
            return spec_range_move(id, from_nm, to_nm, step_nm, nm_speed);
        }

        /// <summary>
        /// Same range arguments as RangeMove, but the last value goes to spec_range_move2 as a
        /// millisecond delay.
        /// </summary>
        public static bool RangeMoveWithDelay(int id, float from_nm, float to_nm, float step_nm, int delay_ms)
        {
            return spec_range_move2(id, from_nm, to_nm, step_nm, delay_ms);
        }

        /// <summary>
        /// Forwards the bool to the native CCD mode setter.
        /// </summary>
        public static bool SetCCDMode(int id, bool ccd_mode)
        {
            return spec_set_ccd_mode(id, ccd_mode);
        }

        /// <summary>
        /// The native bool is returned as is, so false can mean either the mode is off or the call
        /// failed.
        /// </summary>
        public static bool GetCCDMode(int id)
        {
            return spec_get_ccd_mode(id);
        }

        /// <summary>
        /// Every pointer comes from the caller. A managed array has to be pinned, for example with
        /// fixed, for the duration of the call.
        /// </summary>
        public static unsafe bool InitSpectralSplice(int id, float pixel_width, int pixel_count, int bin_x, float from, float to, float reference, int edge, float overlap, float* center_waves, int* waves_count)
        {
            return spec_init_spectral_splice(id, pixel_width, pixel_count, bin_x, from, to, reference, edge, overlap, center_waves, waves_count);
        }

        /// <summary>
        /// All six arrays and size3 are caller-owned and must stay pinned until the call returns.
        /// The native side reports the third pair's count through size3.
        /// </summary>
        public static unsafe bool SpectralSplice(int id, float* x1, float* y1, int size1, float* x2, float* y2, int size2, float* x3, float* y3, int* size3)
        {
            return spec_spectral_splice(id, x1, y1, size1, x2, y2, size2, x3, y3, size3);
        }

        /// <summary>
        /// Copies data into a borrowed native buffer and writes it at offset. A null data throws
        /// NullReferenceException here, because this method has no try block.
        /// </summary>
        public static unsafe bool SetUserData(int id, Int16 offset, byte[] data)
        {
            UnmanagedMemory mem = new UnmanagedMemory();

            IntPtr ptCh = mem.Allocate(data.Length);
            // Marshal.Copy moves the managed bytes into the unmanaged buffer, whose address is
            // what the import expects.
            Marshal.Copy(data, 0, ptCh, data.Length);

            // data.Length is cast to Int16 in the default unchecked context. A length of 40000
            // therefore arrives as 40000 - 65536 = -25536, and anything up to 32767 arrives
            // intact.
            bool ok = spec_set_user_data(id, offset, (byte*)ptCh.ToPointer(), (Int16)data.Length);

            // The buffer is freed only after the native call returns, since the call reads from
            // it.
            mem.FreeAll();

            return ok;
        }

        /// <summary>
        /// Reads len bytes from offset into a borrowed buffer and copies them into a new managed
        /// array.
        /// </summary>
        public static unsafe bool GetUserData(int id, Int16 offset, out byte[] data, int len)
        {
            // data is created before any native call, so the out parameter is always assigned. On
            // failure the caller gets len zero bytes. A negative len throws OverflowException
            // here.
            data = new byte[len];

            UnmanagedMemory mem = new UnmanagedMemory();

            IntPtr buf = mem.Allocate(len);

            // len is narrowed to Int16 the same way as in SetUserData. For example, 32768 arrives
            // as -32768.
            bool ok = spec_get_user_data(id, offset, (byte*)buf.ToPointer(), (Int16)len);

            if (!ok)
            {
                mem.FreeAll();
                return false;
            }

            // The copy back happens only on success and before FreeAll, while the buffer is still
            // valid.
            Marshal.Copy(buf, data, 0, len);

            mem.FreeAll();

            return true;
        }

        public static bool SetDiaphragm(int id, int which, int where)
        {
            return spec_set_diaphragm(id, which, where);
        }

        /// <summary>
        /// Unlike most getters, the caller supplies the where pointer directly, so there is no
        /// default and no copy on failure.
        /// </summary>
        public static unsafe bool GetDiaphragm(int id, int which, int* where)
        {
            return spec_get_diaphragm(id, which, where);
        }

        public static bool SetDiaphragmSteps(int id, int which, int where, long steps)
        {
            return spec_set_diaphragm_steps(id, which, where, steps);
        }

        /// <summary>
        /// steps is a caller-supplied pointer to a 64-bit value, written by the native side as is.
        /// </summary>
        public static unsafe bool GetDiaphragmSteps(int id, int which, int where, long* steps)
        {
            return spec_get_diaphragm_steps(id, which, where, steps);
        }

        public static bool SetFocusMirror(int id, int where)
        {
            return spec_set_focus_mirror(id, where);
        }

        /// <summary>
        /// where is a caller-supplied pointer, with no managed default on failure.
        /// </summary>
        public static unsafe bool GetFocusMirror(int id, int* where)
        {
            return spec_get_focus_mirror(id, where);
        }

        public static bool SetFocusMirrorSteps(int id, int where, long steps)
        {
            return spec_set_focus_mirror_steps(id, where, steps);
        }

        /// <summary>
        /// The caller owns the steps pointer; nothing is preset if the native call fails.
        /// </summary>
        public static unsafe bool GetFocusMirrorSteps(int id, int where, long* steps)
        {
            return spec_get_focus_mirror_steps(id, where, steps);
        }

        #endregion
    }
}
