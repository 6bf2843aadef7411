using System;
using System.Linq;
using System.Runtime.InteropServices;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.Tools;

namespace Detector
{
    public class PvCam32
    {
        private const int CLASS0 = 0;
        private const int CLASS1 = 1;
        private const int CLASS2 = 2;
        private const int CLASS3 = 3;
        private const int CLASS4 = 4;
        private const int CLASS5 = 5;
        private const int CLASS6 = 6;
        private const int CLASS29 = 29;
        private const int CLASS30 = 30;
        private const int CLASS31 = 31;
        private const int CLASS32 = 32;
        private const int CLASS90 = 90;
        private const int CLASS91 = 91;
        private const int CLASS92 = 92;
        private const int CLASS93 = 93;
        private const int CLASS94 = 94;
        private const int CLASS95 = 95;
        private const int CLASS96 = 96;
        private const int CLASS97 = 97;
        private const int CLASS98 = 98;
        private const int CLASS99 = 99;

        private const int ERROR_MSG_LEN = 255;
        public const int CCD_NAME_LEN = 17;
        public const int MAX_ALPHA_SER_NUM_LEN = 32;

        public enum ENUM_ABORT_EXPOSURE
        {
            CCS_NO_CHANGE = 0,
            CCS_HALT = 1,
            CCS_HALT_CLOSE_SHTR = 2,
            CCS_CLEAR = 3,
            CCS_CLEAR_CLOSE_SHTR = 4,
            CCS_OPEN_SHTR = 5,
            CCS_CLEAR_OPEN_SHTR = 6
        }

        public enum ENUM_ANTI_BLOOMING
        {
            ANTIBLOOM_NOTUSED = 0,
            ANTIBLOOM_INACTIVE = 1,
            ANTIBLOOM_ACTIVE = 2
        }

        public enum ENUM_BOF_EOF_ENABLE
        {
            NO_FRAME_IRQS = 0,
            BEGIN_FRAME_IRQS = 1,
            END_FRAME_IRQS = 2,
            BEGIN_END_FRAME_IRQS = 3
        }

        public enum ENUM_BUFFER_BIT_DEPTH_PRECISION
        {
            PRECISION_INT8 = 0,
            PRECISION_UNS8 = 1,
            PRECISION_INT16 = 2,
            PRECISION_UNS16 = 3,
            PRECISION_INT32 = 4,
            PRECISION_UNS32 = 5
        }

        public enum ENUM_CLEAR_MODE
        {
            CLEAR_NEVER = 0,
            CLEAR_PRE_EXPOSURE = 1,
            CLEAR_PRE_SEQUENCE = 2,
            CLEAR_POST_SEQUENCE = 3,
            CLEAR_PRE_POST_SEQUENCE = 4,
            CLEAR_PRE_EXPOSURE_POST_SEQ = 5
        }

        public enum ENUM_COLOR_MODE
        {
            COLOR_NONE = 0,
            COLOR_RGGB = 2
        }

        public enum ENUM_CONT_MODE
        {
            CIRC_NONE = 0,
            CIRC_OVERWRITE = 1,
            CIRC_NO_OVERWRITE = 2
        }

        public enum ENUM_COOLING_FAN_CTRL
        {
            COOLING_FAN_CTRL_NA = 0,
            COOLING_FAN_CTRL_ON = 1,
            COOLING_FAN_CTRL_OFF = 2
        }

        public enum ENUM_COOLING_MODE
        {
            NORMAL_COOL = 0,
            CRYO_COOL = 1
        }

        public enum ENUM_EDGE_TRIGGER
        {
            EDGE_TRIG_POS = 2,
            EDGE_TRIG_NEG = 3
        }

        public enum ENUM_EVENT_CONSTANTS
        {
            EVENT_START_READOUT = 0,
            EVENT_END_READOUT = 1
        }

        public enum ENUM_EXPOSURE_MODE
        {
            TIMED_MODE = 0,
            STROBED_MODE = 1,
            BULB_MODE = 2,
            TRIGGER_FIRST_MODE = 3,
            FLASH_MODE = 4,
            VARIABLE_TIMED_MODE = 5,
            INT_STROBE_MODE = 6
        }

        public enum ENUM_EXP_RES
        {
            EXP_RES_ONE_MILLISEC = 0,
            EXP_RES_ONE_MICROSEC = 1,
            EXP_RES_ONE_SEC = 2
        }

        public enum ENUM_HEAD_COOLING_CTRL
        {
            HEAD_COOLING_CTRL_NA = 0,
            HEAD_COOLING_CTRL_ON = 1,
            HEAD_COOLING_CTRL_OFF = 2
        }

        public enum ENUM_IO_ATTRIBUTE
        {
            IO_ATTR_DIR_FIXED = 0,
            IO_ATTR_DIR_VARIABLE_ALWAYS_READ = 1
        }

        public enum ENUM_IO_DIRECTION
        {
            IO_DIR_INPUT = 0,
            IO_DIR_OUTPUT = 1,
            IO_DIR_INPUT_OUTPUT = 2
        }

        public enum ENUM_IO_SCRIPT_LOCATION
        {
            SCR_PRE_OPEN_SHTR = 0,
            SCR_POST_OPEN_SHTR = 1,
            SCR_PRE_FLASH = 2,
            SCR_POST_FLASH = 3,
            SCR_PRE_INTEGRATE = 4,
            SCR_POST_INTEGRATE = 5,
            SCR_PRE_READOUT = 6,
            SCR_POST_READOUT = 7,
            SCR_PRE_CLOSE_SHTR = 8,
            SCR_POST_CLOSE_SHTR = 9
        }

        public enum ENUM_IO_TYPE
        {
            IO_TYPE_TTL = 0,
            IO_TYPE_DAC = 1
        }

        public enum ENUM_LOGIC_OUTPUT
        {
            OUTPUT_NOT_SCAN = 0,
            OUTPUT_SHUTTER = 1,
            OUTPUT_NOT_RDY = 2,
            OUTPUT_LOGIC0 = 3,
            OUTPUT_CLEARING = 4,
            OUTPUT_NOT_FT_IMAGE_SHIFT = 5,
            OUTPUT_RESERVED = 6,
            OUTPUT_LOGIC1 = 7,
            OUTPUT_EXPOSE_PROG = 8,
            OUTPUT_EXPOSE = 9,
            OUTPUT_IMAGE_SHIFT = 10,
            OUTPUT_READOUT = 11,
            OUTPUT_ACQUIRING = 12,
            OUTPUT_WAIT_FOR_TRIG = 13
        }

        public enum ENUM_MPP_CAPABLE
        {
            MPP_UNKNOWN = 0,
            MPP_ALWAYS_OFF = 1,
            MPP_ALWAYS_ON = 2,
            MPP_SELECTABLE = 3
        }

        public enum ENUM_OPEN_MODE
        {
            OPEN_EXCLUSIVE = 0
        }

        public enum ENUM_PARAM_ACCESS
        {
            ACC_ERROR = 0,
            ACC_READ_ONLY = 1,
            ACC_READ_WRITE = 2,
            ACC_EXIST_CHECK_ONLY = 3,
            ACC_WRITE_ONLY = 4
        }

        /// <summary>
        /// This enum is backed by short so that its size matches the 16-bit attribute argument the
        /// library expects.
        /// </summary>
        public enum ENUM_PARAM_ID : short
        {
            ATTR_CURRENT = 0,
            ATTR_COUNT = 1,
            ATTR_TYPE = 2,
            ATTR_MIN = 3,
            ATTR_MAX = 4,
            ATTR_DEFAULT = 5,
            ATTR_INCREMENT = 6,
            ATTR_ACCESS = 7,
            ATTR_AVAIL = 8
        }

        public enum ENUM_PBC
        {
            PBC_DISABLED = 0,
            PBC_ENABLED = 1
        }

        public enum ENUM_PMODE
        {
            PMODE_NORMAL = 0,
            PMODE_FT = 1,
            PMODE_MPP = 2,
            PMODE_FT_MPP = 3,
            PMODE_ALT_NORMAL = 4,
            PMODE_ALT_FT = 5,
            PMODE_ALT_MPP = 6,
            PMODE_ALT_FT_MPP = 7,
            PMODE_INTERLINE = 8,
            PMODE_KINETICS = 9,
            PMODE_DIF = 10,
            PMODE_SPECTRA_KINETICS = 11
        }

        public enum ENUM_READOUT_PORT
        {
            READOUT_PORT_MULT_GAIN = 0,
            READOUT_PORT_NORMAL = 1,
            READOUT_PORT_LOW_NOISE = 2,
            READOUT_PORT_HIGH_CAP = 3,
            /// <summary>
            /// The port numbers overlap the named ports. READOUT_PORT1 is 0 and READOUT_PORT2 is 1.
            /// </summary>
            READOUT_PORT1 = 0,
            READOUT_PORT2 = 1
        }

        public enum ENUM_READOUT_STATUS
        {
            READOUT_NOT_ACTIVE = 0,
            EXPOSURE_IN_PROGRESS = 1,
            READOUT_IN_PROGRESS = 2,
            READOUT_COMPLETE = 3,
            /// <summary>
            /// FRAME_AVAILABLE and READOUT_COMPLETE share the value 3, so a switch on this enum
            /// cannot tell them apart.
            /// </summary>
            FRAME_AVAILABLE = 3,
            READOUT_FAILED = 4,
            ACQUISITION_IN_PROGRESS = 5,
            MAX_CAMERA_STATUS = 6,
            /// <summary>
            /// STATUS_FAILED is never produced by the library. The status wrappers return it when
            /// the status call itself fails.
            /// </summary>
            STATUS_FAILED = -1
        }

        public enum ENUM_SHTR_CLOSE_DELAY_UNIT
        {
            TU_DAY = 10,
            TU_HOUR = 5,
            TU_MINUTE = 4,
            TU_SEC = 3,
            TU_MSEC = 2,
            TU_USEC = 1,
            TU_NSEC = 7,
            TU_PSEC = 8,
            TU_FSEC = 9
        }

        public enum ENUM_SHTR_GATE_MODE
        {
            INTENSIFIER_SAFE = 0,
            INTENSIFIER_GATING = 1,
            INTENSIFIER_SHUTTER = 2
        }

        public enum ENUM_SHTR_OPEN_MODE
        {
            OPEN_NEVER = 0,
            OPEN_PRE_EXPOSURE = 1,
            OPEN_PRE_SEQUENCE = 2,
            OPEN_PRE_TRIGGER = 3,
            OPEN_NO_CHANGE = 4
        }

        public enum ENUM_SHTR_RES
        {
            SHTR_RES_100_NANO_SEC = 1,
            SHTR_RES_100_MICRO_SEC = 2,
            SHTR_RES_1_MILLI_SEC = 3
        }

        public enum ENUM_SHTR_STATUS
        {
            SHTR_FAULT = 0,
            SHTR_OPENING = 1,
            SHTR_OPEN = 2,
            SHTR_CLOSING = 3,
            SHTR_CLOSED = 4,
            SHTR_UNKNOWN = 5
        }

        public enum ENUM_TG_OPTION_BD_TYPE
        {
            OPTN_BD_NONE = 0,
            OPTN_BD_PTG_FAST_GATE = 1,
            OPTN_BD_SS_FAST_GATE = 2,
            OPTN_BD_SS_RF_MOD = 3,
            OPTN_BD_FOR_SPR = 100,
            OPTN_BD_SPR_3917 = 101,
            OPTN_BD_END = 999
        }

        public enum eAttributeType
        {
            TYPE_CHAR_PTR = 13,
            TYPE_INT8 = 12,
            TYPE_UNS8 = 5,
            TYPE_INT16 = 1,
            TYPE_UNS16 = 6,
            TYPE_INT32 = 2,
            TYPE_UNS32 = 7,
            TYPE_UNS64 = 8,
            TYPE_FLT64 = 4,
            TYPE_ENUM = 9,
            TYPE_BOOLEAN = 11,
            TYPE_VOID_PTR = 14,
            TYPE_VOID_PTR_PTR = 15
        }

        /// <summary>
        /// These IDs repeat the matching entries in eParameters. They are kept separate so that the
        /// enum-query methods accept only enumeration-type parameters.
        /// </summary>
        public enum eEnumerations
        {
            PARAM_PBC = 151126367,
            PARAM_ANTI_BLOOMING = 151126309,
            PARAM_LOGIC_OUTPUT = 151126082,
            PARAM_EDGE_TRIGGER = 151126122,
            PARAM_SHTR_GATE_MODE = 151126233,
            PARAM_TG_OPTION_BD_TYPE = 151126369,
            PARAM_COOLING_MODE = 151126230,
            PARAM_HEAD_COOLING_CTRL = 151126354,
            PARAM_COOLING_FAN_CTRL = 151126355,
            PARAM_COLOR_MODE = 151126520,
            PARAM_MPP_CAPABLE = 151126240,
            PARAM_CLEAR_MODE = 151126539,
            PARAM_PMODE = 151126540,
            PARAM_EXPOSURE_MODE = 151126551,
            PARAM_READOUT_PORT = 151126263,
            PARAM_SHTR_OPEN_MODE = 151126537,
            PARAM_SHTR_STATUS = 151126538,
            PARAM_SHTR_CLOSE_DELAY_UNIT = 151126559,
            PARAM_SHTR_RES = 151126359,
            PARAM_IO_TYPE = 151126544,
            PARAM_IO_DIRECTION = 151126545,
            PARAM_EXP_RES = 151191554,
            PARAM_BOF_EOF_ENABLE = 151191557
        }

        /// <summary>
        /// Each value is a parameter ID passed as UInt32 to the get and set calls.
        /// </summary>
        public enum eParameters
        {
            PARAM_DD_INFO_LENGTH = 16777217,
            PARAM_DD_VERSION = 100663298,
            PARAM_DD_RETRIES = 100663299,
            PARAM_DD_TIMEOUT = 100663300,
            PARAM_DD_INFO = 218103813,

            PARAM_CAMERA_TYPE = 33685854,

            PARAM_PBC = 151126367,
            PARAM_SKIP_SREG_CLEAN = 184680778,
            PARAM_MIN_BLOCK = 16908348,
            PARAM_NUM_MIN_BLOCK = 16908349,
            PARAM_SKIP_AT_ONCE_BLK = 33686040,
            PARAM_NUM_OF_STRIPS_PER_CLR = 16908386,
            PARAM_CONT_CLEARS = 184680988,
            PARAM_CLN_WHILE_EXPO = 184680800,
            PARAM_PREEXP_CLEANS = 184680802,
            PARAM_ANTI_BLOOMING = 151126309,
            PARAM_LOGIC_OUTPUT = 151126082,
            PARAM_LOGIC_OUTPUT_INVERT = 184680996,
            PARAM_EDGE_TRIGGER = 151126122,
            PARAM_INTENSIFIER_GAIN = 16908504,
            PARAM_SHTR_GATE_MODE = 151126233,
            PARAM_TG_OPTION_BD_TYPE = 151126369,
            PARAM_ADC_OFFSET = 16908483,

            PARAM_CHIP_NAME = 218235009,
            PARAM_COOLING_MODE = 151126230,
            PARAM_HEAD_COOLING_CTRL = 151126354,
            PARAM_COOLING_FAN_CTRL = 151126355,
            PARAM_PREAMP_DELAY = 100794870,
            PARAM_PREFLASH = 100794871,
            PARAM_COLOR_MODE = 151126520,
            PARAM_MPP_CAPABLE = 151126240,
            PARAM_PREAMP_OFF_CONTROL = 117572091,
            PARAM_SERIAL_NUM = 100794876,
            PARAM_PREMASK = 100794421,
            PARAM_PRESCAN = 100794423,
            PARAM_POSTMASK = 100794422,
            PARAM_POSTSCAN = 100794424,
            PARAM_PIX_PAR_DIST = 100794868,
            PARAM_PIX_PAR_SIZE = 100794431,
            PARAM_PIX_SER_DIST = 100794869,
            PARAM_PIX_SER_SIZE = 100794430,
            PARAM_SUMMING_WELL = 184680953,
            PARAM_FWELL_CAPACITY = 117572090,
            PARAM_PAR_SIZE = 100794425,
            PARAM_SER_SIZE = 100794426,
            PARAM_ACCUM_CAPABLE = 184680986,
            PARAM_FTSCAN = 100794427,
            PARAM_CUSTOM_CHIP = 184680535,
            PARAM_CUSTOM_TIMING = 184680536,
            PARAM_PAR_SHIFT_TIME = 117572129,
            PARAM_SER_SHIFT_TIME = 117572130,
            PARAM_PAR_SHIFT_INDEX = 117572131,
            PARAM_KIN_WIN_SIZE = 100794494,
            PARAM_CONTROLLER_ALIVE = 184680616,
            PARAM_READOUT_TIME = 67240115,

            PARAM_CLEAR_CYCLES = 100794465,
            PARAM_CLEAR_MODE = 151126539,
            PARAM_FRAME_CAPABLE = 184680957,
            PARAM_PMODE = 151126540,
            PARAM_CCS_STATUS = 16908798,
            PARAM_TEMP = 16908813,
            PARAM_TEMP_SETPOINT = 16908814,
            PARAM_CAM_FW_VERSION = 100794900,
            PARAM_HEAD_SER_NUM_ALPHA = 218235413,
            PARAM_PCI_FW_VERSION = 100794902,
            PARAM_CAM_FW_FULL_VERSION = 218235414,
            PARAM_EXPOSURE_MODE = 151126551,
            PARAM_BIT_DEPTH = 16908799,
            PARAM_GAIN_INDEX = 16908800,
            PARAM_SPDTAB_INDEX = 16908801,
            PARAM_READOUT_PORT = 151126263,
            PARAM_PIX_TIME = 100794884,
            PARAM_SHTR_CLOSE_DELAY = 100794887,
            PARAM_SHTR_OPEN_DELAY = 100794888,
            PARAM_SHTR_OPEN_MODE = 151126537,
            PARAM_SHTR_STATUS = 151126538,
            PARAM_SHTR_CLOSE_DELAY_UNIT = 151126559,
            PARAM_SHTR_RES = 151126359,
            PARAM_IO_ADDR = 100794895,
            PARAM_IO_TYPE = 151126544,
            PARAM_IO_DIRECTION = 151126545,
            PARAM_IO_STATE = 67240466,
            PARAM_IO_BITDEPTH = 100794899,

            PARAM_DIAG = 117571764,
            PARAM_DIAG_P1 = 117571765,
            PARAM_DIAG_P2 = 117571766,
            PARAM_DIAG_P3 = 117571767,
            PARAM_DIAG_P4 = 117571768,
            PARAM_DIAG_P5 = 117571769,
            PARAM_GAIN_MULT_FACTOR = 100794905,
            PARAM_GAIN_MULT_ENABLE = 184680989,

            PARAM_EXP_TIME = 100859905,
            PARAM_EXP_RES = 151191554,
            PARAM_EXP_MIN_TIME = 67305475,
            PARAM_EXP_RES_INDEX = 100859908,
            PARAM_BOF_EOF_ENABLE = 151191557,
            PARAM_BOF_EOF_COUNT = 117637126,
            PARAM_BOF_EOF_CLR = 184745991,
            PARAM_CIRC_BUFFER = 184746283,

            PARAM_HW_AUTOSTOP = 16973990,
            PARAM_HW_AUTOSTOP32 = 33751206
        }

        #region imported functions


        #region camera functions

        /// <summary>
        /// A library interface that initializes PVCAM and the underlying DLL. Must be called before
        ///   any other library functions are called. Once the library has been successfully initialized,
        ///   any subsequent calls to pl_pvcam_init() will return an error of OS_CALL_FAILED, "Runtime 
        ///   library already initialized". pl_pvcam_init returns TRUE when PVCAM has been successfully 
        ///   initialized or will return FALSE if the call to the function failed. In this case it 
        ///   is necessary to call pl_error_code to find out the cause of the failure. 
        /// </summary>
        /// <returns>
        /// true when PVCAM has been successfully initialized or will return false if the call to the function failed. 
        /// In this case it is necessary to call pl_error_code to find out the cause of the failure.</returns>
        [DllImport("pvcam32.dll", EntryPoint = "pl_pvcam_init", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool pl_pvcam_init();


        [DllImport("pvcam32.dll", EntryPoint = "pl_pvcam_get_ver", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_pvcam_get_ver(ushort* pvcam_version);


        [DllImport("pvcam32.dll", EntryPoint = "pl_pvcam_uninit", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool pl_pvcam_uninit();


        [DllImport("pvcam32.dll", EntryPoint = "pl_cam_check", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool pl_cam_check(short hcam);


        [DllImport("pvcam32.dll", EntryPoint = "pl_cam_close", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool pl_cam_close(short hcam);


        [DllImport("pvcam32.dll", EntryPoint = "pl_cam_get_diags", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool pl_cam_get_diags(short hcam);


        [DllImport("pvcam32.dll", EntryPoint = "pl_cam_get_name", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_cam_get_name(short cam_num, char* camera_name);


        [DllImport("pvcam32.dll", EntryPoint = "pl_cam_get_total", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_cam_get_total(short* totl_cams);


        [DllImport("pvcam32.dll", EntryPoint = "pl_cam_open", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_cam_open(char* camera_name, short* hcam, short o_mode);



        /// <summary>
        /// Returns the current version of the PVCAM library.
        /// </summary>
        /// <param name="major">major version</param>
        /// <param name="minor">minor version</param>
        /// <param name="trivial">trivial version</param>
        public static unsafe void GetVersion(out int major, out int minor, out int trivial)
        {
            
            ushort pv = 0;
            
            if (pl_pvcam_get_ver(&pv))
            {
                // The version word packs three fields: the trivial number in the low 4 bits, the
                // minor number in the next 4, and the major number in everything above bit 8. For
                // example, 0x0213 gives major 2, minor 1 and trivial 3.
                major = (pv >> 8);
                minor = (pv >> 4) & 0xF;
                trivial = pv & 0xF;
            }
            else
            {
                // If the query fails, all three outputs are 0, so a caller cannot tell a failed
                // query from a reported version of 0.0.0.
                major =0;
                minor = 0;
                trivial = 0;
            }
        }
        /// <summary>
        /// A library interface that initializes PVCAM and the underlying DLL.
        /// </summary>
        /// <returns>Returns TRUE when PVCAM has been successfully initialized or will return FALSE if the call to the function failed. In this case it is necessary to call pl_error_code to find out the cause of the failure. </returns>
        public static bool Init()
        {
            return pl_pvcam_init();
        }
        /// <summary>
        /// A library interface that uninitializes PVCAM and the underlying DLL.
        /// </summary>
        /// <returns>Returns TRUE when PVCAM has been successfully uninitialized or will return FALSE if the call to the function failed. In this case it is necessary to call pl_error_code to find out the cause of the failure. </returns>
        public static bool UnInit()
        {
            return pl_pvcam_uninit();
        }
        /// <summary>
        /// pl_cam_check returns TRUE if the camera with specified handle is operational. 
        /// </summary>
        /// <param name="handle"></param>
        /// <returns>pl_cam_check returns TRUE if the camera with specified handle is operational. 
        /// Otherwise it returns FALSE and it is necessary to call pl_error_code to know the cause of the error.</returns>
        public static bool CamCheck(short handle)
        {
            return pl_cam_check(handle);
        }

        /// <summary>
        /// Closes a camera specified by its handle.
        /// </summary>
        /// <param name="handle"></param>
        /// <returns>Otherwise it returns FALSE and it is necessary to call pl_error_code to know the cause of the error.</returns>
        public static bool CamClose(short handle)
        {
            return pl_cam_close(handle);
        }

        public static bool CamGetDiags(short handle)
        {
            return pl_cam_get_diags(handle);
        }
        /// <summary>
        /// Returns the camera name for the specified camera. 
        /// </summary>
        /// <param name="camNumber"></param>
        /// <returns>
        /// Returns the camera name for the specified camera. 
        /// This allows the user to obtain the camera names without knowing the actual number of connected cameras.
        /// </returns>
        public static unsafe string CamGetName(int camNumber)
        {
            string result = null;
            char* buffer;

            // The name is read as single-byte ANSI text even though the pointer is typed char*.
            // The buffer holds ERROR_MSG_LEN bytes.
            UnmanagedMemory m  = new UnmanagedMemory();

            buffer = (char*)m.Allocate(ERROR_MSG_LEN);

            pl_cam_get_name((short)camNumber,buffer);

            // The result stops at the first zero byte. If the library call fails, the result is
            // whatever the buffer holds.
            result = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(buffer));
            // The unmanaged buffer is freed only after the string has been copied into managed
            // memory.
            m.FreeAll();
            return result;
        }
        /// <summary>
        /// Returns the number of installed cameras.
        /// </summary>
        /// <returns>the number of installed cameras </returns>
        public static unsafe int CamGetTotal()
        {
            short camTotal = 0;

            // A failed query and a system with no cameras both return 0.
            if (pl_cam_get_total(&camTotal))
                return camTotal;
            else 
                return 0;
        }
        /// <summary>
        /// Opens a specified camera for access. Before accessing a camera the pl_cam_open is called in order to initiate the camera, 
        /// enumerate the serial table and check for possible incompatibility.
        /// </summary>
        /// <param name="name">The name to open returned from pl_cam_get_name</param>
        /// <returns>Returns -1 if unsccussfully. Otherwise returns a positive cammera handle</returns>
        public static unsafe short CamOpen(string name)
        {
            // -1 is the failure value. A handle is returned only when the open succeeds.
            short hCam = -1;
            // The name is marshaled to ANSI by hand because the import takes a raw pointer. The
            // copy is freed on both paths.
            IntPtr ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            // OPEN_EXCLUSIVE is the only open mode this class defines.
            if (pl_cam_open((char*)ptr, &hCam,(short) ENUM_OPEN_MODE.OPEN_EXCLUSIVE))
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                return hCam;
            }
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            return -1;
        }
        
        [DllImport("pvcam32.dll", EntryPoint = "pl_ddi_get_ver", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_ddi_get_ver(ushort* ddi_version);

        /// <summary>
        /// Returns information regarding the device driver interface. 
        /// </summary>
        public static unsafe void GetDeviceDriverInterfaceVersion(out int major, out int minor, out int trivial)
        {
           
            ushort pv = 0;
        
            if (pl_ddi_get_ver(&pv))
            {
                // This uses the same packing as GetVersion. For example, 0x0105 gives major 1,
                // minor 0 and trivial 5.
                major = (pv >> 8);
                minor = (pv >> 4) & 0xF;
                trivial = pv & 0xF;
            }
            else
            {
                // If the query fails, every field is 0.
                major = 0;
                minor = 0;
                trivial = 0;
            }
        }

        [DllImport("pvcam32.dll", EntryPoint = "pl_error_code", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern Int16 pl_error_code();

        /// <summary>
        /// TPVCAM also manages a thread list, so if an error occurs, the user at any point can take the error code and read the corresponding message code.
        ///  This code is returned by pl_error_code.
        /// </summary>
        /// <returns>the last error code for the current thread</returns>
        public static Int32 GetErrorCode()
        {
            // The library's Int16 code is widened to Int32. GetErrorMessage narrows it back, so
            // only values in the Int16 range survive the round trip.
            return pl_error_code();
        }


        [DllImport("pvcam32.dll", EntryPoint = "pl_error_message", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_error_message(Int16 err_code, char* msg);

        /// <summary>
        /// Obtains the error message for a given error code. This message is generated by TPVCAM.
        /// </summary>
        /// <param name="err_code">Error message for a given error code retrieved via pl_error_code </param>
        /// <returns>Error message that describes the error. the Maximum length you may need for the "msg" buffer is ERROR_MSG_LEN+1</returns>
        public static unsafe String GetErrorMessage(Int32 err_code)
        {
            char* message;
            UnmanagedMemory m = new UnmanagedMemory();

            // The message buffer holds ERROR_MSG_LEN bytes and is read as ANSI text.
            message = (char*)m.Allocate(ERROR_MSG_LEN);

            pl_error_message((Int16)err_code, message);

            string result = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(message));
            m.FreeAll();
            return result;
        }

        /// <summary>
        /// instruct the TPVCAM to retrieve from the camera information about the specified parameter and store it in an 
        /// internal table.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="id"></param>
        /// <param name="attr_param"></param>
        /// <param name="param_value"></param>
        /// <returns></returns>
        [DllImport("pvcam32.dll", EntryPoint = "pl_get_param", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_get_param(Int16 handle, UInt32 id, ENUM_PARAM_ID attr_param, void* param_value);
        /// <summary>
        /// PL_GET_PARAM provides the current value of a camera parameter if such a parameter exists on the currently selected camera. 
        /// (Note: The specified value of ATTR_AVAIL returned by PL_GET_PARAM is valid only if the function returns TRUE indicating a function call success.)
        /// </summary>
        /// <param name="id"></param>
        /// <returns>returns true if hcam specifies a valid and open camera, id specifies a valid and available parameter</returns>
        public static unsafe bool IsParamAvailable(Int16 handle,eParameters id)
        {
            bool result;
            // The availability flag is written only when the call succeeds, so the return value is
            // meaningful only in that case.
            pl_get_param( handle, (UInt32)id,ENUM_PARAM_ID.ATTR_AVAIL, &result);
            return result;
        }
        
        /// <summary>
        /// Returns available properties on the param ID
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="id"></param>
        /// <returns>returns available properties on the param ID</returns>
        public static unsafe eAttributeType GetParamType(Int16 handle, eParameters id)
        {
            eAttributeType type ;
            // The type code selects which native width GetParamValue and SetParamValue use. A code
            // not listed in eAttributeType falls to their default paths.
            pl_get_param( handle, (UInt32)id,ENUM_PARAM_ID.ATTR_TYPE, &type);
            return type;

        }
   
        /// <summary>
        /// PL_GET_PARAM provides the current value of a camera parameter if such a parameter exists on the currently selected camera. 
        /// (Note: The specified value of ATTR_AVAIL returned by PL_GET_PARAM is valid only if the function returns TRUE indicating a function call success.)
        /// </summary>
        /// <param name="id">The parameter id</param>
        /// <returns>returns the requested attribute of the parameter, or null if its type is not supported</returns>
        public static  unsafe Object GetParamValue(Int16 handle, ENUM_PARAM_ID attr_id, eParameters id)
        {
            bool result;

            // The parameter is queried for its type first, because the size of the value the
            // library writes depends on it.
            eAttributeType type = GetParamType(handle, id);

            switch (type)
            {
                // Every numeric type is returned boxed as Double, so callers can unbox with a
                // single (Double) cast. A failed read returns 0.0.
                case eAttributeType.TYPE_INT8:
                    SByte val;
                    result = pl_get_param(handle, (UInt32)id, attr_id, &val);
                    if (result)
                        return (Double)val;
                    return (Double)0;

                case eAttributeType.TYPE_UNS8:
                    Byte bval;
                    result = pl_get_param(handle, (UInt32)id, attr_id, &bval);
                    if (result)
                        return (Double)bval;
                    return (Double)0;

                case eAttributeType.TYPE_INT16:
                    Int16 val16;
                    result = pl_get_param(handle, (UInt32)id, attr_id, &val16);
                    if (result)
                        return (Double)val16;
                    return (Double)0;

                case eAttributeType.TYPE_UNS16:
                    UInt16 val16U;
                    result = pl_get_param(handle, (UInt32)id, attr_id, &val16U);
                    if (result)
                        return (Double)val16U;
                    return (Double)0;

                case eAttributeType.TYPE_INT32:
                    Int32 val32i;
                    result = pl_get_param(handle, (UInt32)id, attr_id, &val32i);
                    if (result)
                        return (Double)val32i;
                    return (Double)0;

                case eAttributeType.TYPE_UNS32:
                    UInt32 val32;
                    result = pl_get_param(handle, (UInt32)id, attr_id, &val32);
                    if (result)
                        return (Double)val32;
                    return (Double)0;

                case eAttributeType.TYPE_UNS64:
                    UInt64 val64;
                    result = pl_get_param(handle, (UInt32)id, attr_id, &val64);
                    if (result)
                        return (Double)val64;
                    return (Double)0;

                case eAttributeType.TYPE_FLT64:
                    double val64d ;
                    result = pl_get_param(handle, (UInt32)id, attr_id, &val64d);
                    if (result)
                        return val64d;
                    return (Double)0;
                
                // On success an enum value comes back as a boxed Double. On failure it comes back
                // as a boxed Int32 zero.
                case eAttributeType.TYPE_ENUM:
                    Int32 enumVal32;
                    result = pl_get_param(handle, (UInt32)id, attr_id, &enumVal32);
                    if (result)
                        return (Double)enumVal32;
                    return 0;

                // A boolean parameter is returned as a boxed bool, not a Double, and false on
                // failure.
                case eAttributeType.TYPE_BOOLEAN:
                    bool boolValue;
                    result = pl_get_param(handle, (UInt32)id, attr_id, &boolValue);
                    if (result)
                        return boolValue;
                    return false;

                // String parameters are read into a 256-byte ANSI buffer. The result is null on
                // failure.
                case eAttributeType.TYPE_CHAR_PTR:
                    char* str;

                     UnmanagedMemory m = new UnmanagedMemory();

                    str = (char*)m.Allocate(256);

                    if (pl_get_param(handle, (UInt32)id, attr_id, str))
                     {
                         string strres = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(str));
                         m.FreeAll();
                            return strres;
                     }
                    m.FreeAll();
                    return null;
            }
            // Types with no case here, such as the pointer types, return null.
            return null;

        }
        /// <summary>
        /// Sets current values of camera parameters. 
        /// It can be used to turn on and off post-processing features like GainMultFactor and GainMultEnable. 
        /// A significant difference between the two camera “turn on” type of parameter control features ( i.e. A/D offset in this subroutine versus CCD cooling described in the next section) is that for “middle of exposure tweak” the new setting must be a read-only parameter in PVCAM, therefore provides no user subroutine to set it. 
        /// The total number of parameters is listed in PVCAM library source file pvcam_fields.xls. A header file generated from this spreadsheet is pvcam_fields.h. Please consult this source file for all the camera parameters that could be set with pl_set_param subroutine call. 
        /// Caution: there are parameters that require modifications via supervisory level driver operation only. Therefore, not all parameters could be set by users. Please consult the source code for the list of read-only parameter.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="id"></param>
        /// <param name="param_value"></param>
        /// <returns></returns>
        [DllImport("pvcam32.dll", EntryPoint = "pl_set_param", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_set_param(Int16 handle, UInt32 id, void* param_value);

        /// <summary>
        /// Sets current values of camera parameters. 
        /// It can be used to turn on and off post-processing features like GainMultFactor and GainMultEnable. 
        /// A significant difference between the two camera “turn on” type of parameter control features ( i.e. A/D offset in this subroutine versus CCD cooling described in the next section) is that 
        /// for “middle of exposure tweak” the new setting must be a read-only parameter in PVCAM, therefore provides no user subroutine to set it. 
        /// The total number of parameters is listed in PVCAM library source file pvcam_fields.xls. 
        /// A header file generated from this spreadsheet is pvcam_fields.h. Please consult this source file for all the camera parameters that could be set with pl_set_param subroutine call. 
        /// Caution: there are parameters that require modifications via supervisory level driver operation only. Therefore, not all parameters could be set by users. Please consult the source code for the list of read-only parameter.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static unsafe bool SetParamValue(Int16 handle, eParameters id, Object value)
        {
            bool result;

            // The target width is chosen from the camera's reported type, not from the runtime
            // type of value.
            eAttributeType type = GetParamType(handle, id);

            switch (type)
            {
                case eAttributeType.TYPE_INT8:
                    // Most cases unbox value as Double, so value must be a boxed double. Any other
                    // boxed type throws InvalidCastException. Fractions are truncated, so 3.9
                    // becomes 3.
                    SByte valueI8 = (SByte)(Double)value;
                    result = pl_set_param( handle, (UInt32)id, &valueI8);
                    return result;

                case eAttributeType.TYPE_UNS8:
                    Byte bval = (Byte)(Double)value;
                    result = pl_set_param( handle, (UInt32)id, &bval);
                    return result;

                case eAttributeType.TYPE_INT16:
                    Int16 valInt16 = (Int16)(Double)value;
                    result = pl_set_param( handle, (UInt32)id, &valInt16);
                    return result;

                case eAttributeType.TYPE_UNS16:
                    UInt16 val16U = (UInt16)(Double)value;
                    result = pl_set_param( handle, (UInt32)id, &val16U);
                    return result;

                case eAttributeType.TYPE_INT32:
                    // INT32 alone accepts any object whose text parses as a number. For example,
                    // "12.7" is sent as 12. Text that does not parse falls through and returns
                    // false.
                    string strNumber = value.ToString();
                    double valueNumber;
                    if (double.TryParse(strNumber, out valueNumber))
                    {
                        Int32 valInt32 = (Int32)valueNumber;
                        result = pl_set_param(handle, (UInt32)id, &valInt32);
                        return result;
                    }
                    break;
                case eAttributeType.TYPE_UNS32:
                    UInt32 val32 = (UInt32)(Double)value;
                    result = pl_set_param(handle, (UInt32)id, &val32);
                    return result;

                case eAttributeType.TYPE_UNS64:
                    UInt64 val64 = (UInt64)(Double)value;
                    result = pl_set_param( handle, (UInt32)id, &val64);
                    return result;

                case eAttributeType.TYPE_FLT64:
                    Double val64d = (Double)value;
                    result = pl_set_param( handle, (UInt32)id, &val64d);
                    return result;
                
                case eAttributeType.TYPE_ENUM:
                    Int32 enumval32d = (Int32)(Double)value;
                    result = pl_set_param( handle, (UInt32)id, &enumval32d);
                    return result;

                case eAttributeType.TYPE_BOOLEAN:
                    // A boolean parameter requires value to be a boxed bool.
                    bool valuebool = (bool)value;
                    result = pl_set_param( handle, (UInt32)id, &valuebool);
                    return result;
            }
            // Unsupported types and unparsable INT32 input end here without calling the library.
            return false;
        }

        /// <summary>
        /// Returns an enumeration parameter
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="id"></param>
        /// <param name="index"></param>
        /// <param name="value"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [DllImport("pvcam32.dll", EntryPoint = "pl_get_enum_param", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_get_enum_param(Int16 handle, UInt32 id, UInt32 index,
                                   Int32* value, char* desc, UInt32 length);

        /// <summary>
        /// Retrieves a description and the value for a given parameter index.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="id"></param>
        /// <param name="index"></param>
        /// <param name="value"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static unsafe bool GetParamEnumParams(Int16 handle, eEnumerations id, Int32 index, out Int32 value, out string name)
        {
            Int32 valueRes = 0;
            UnmanagedMemory m = new UnmanagedMemory();
            // The 256-byte buffer size is also passed as the length limit, so the library cannot
            // write past it.
            char* ptr = (char*)m.Allocate(256);

            if (pl_get_enum_param(handle, (UInt32)id, (UInt32)index, &valueRes, ptr, 256))
            {
                name = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(ptr));
                value = valueRes;
                m.FreeAll();
                return true;
            }
            else
            {
                // On failure the outputs are an empty name and 0.
                name = "";
                value = 0;
                m.FreeAll();
                return false;
            }
        }

        [DllImport("pvcam32.dll", EntryPoint = "pl_enum_str_length", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_enum_str_length(Int16 h_cam, UInt32 param_id, UInt32 index, UInt32* length);

        /// <summary>
        /// .The PL_ENUM_STR_LENGTH provides the exact length of a string buffer that has to be allocated for
        ///   the name returned for a given enumeration index.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="id"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static unsafe Int32 GetParamEnumStringLength(Int16 handle, eEnumerations id, Int32 index)
        {
            UInt32 length;
            // The reported length is the buffer size needed for the name at this index.
            bool result = pl_enum_str_length(handle, (UInt32)id, (UInt32)index, &length);
            if (result)
                return (Int32)length;
            // 0 means the length query failed.
            return 0;
        }


         #endregion
        #region acquisition functions

        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_init_seq", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool pl_exp_init_seq();

        /// <summary>
        /// initializes an acquisition sequence. Depending on the server side implementation this may cause a sequence
        /// to be loaded to an IO processor. It returns T,RUE if it succeeds. Otherwise it returns FALSE and it is necessary to call
        /// pl_error_code to know the cause of the error.
        /// </summary>
        /// <returns></returns>
        public static bool Exp_InitSequence()
        {
            return pl_exp_init_seq();
        }

        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_uninit_seq", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool pl_exp_uninit_seq();

        /// <summary>
        /// uninitializes an acquisition sequence and frees up all resources used by this sequence.
        ///  It returns TRUE if it succeeds. Otherwise it returns FALSE and it is necessary to call pl_error_code to know the cause of the error.
        ///  The function should be used after all pl_exp_start_cont calls for a sequence and after circular
        ///  buffer is disabled by pl_exp_abort to freeup the buffer memory.
        /// </summary>
        /// <returns></returns>
        public static bool Exp_UninitSequence()
        {
            return pl_exp_uninit_seq();
        }

        /// <summary>
        /// The library fills in both the buffer pointer and the byte count.
        /// </summary>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_get_driver_buffer", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe bool pl_exp_get_driver_buffer(Int16 hcam, void** pixel_stream, UInt32* byte_cnt);
        /// <summary>
        /// starts an acquisition sequence. It
        /// returns TRUE if it succeeds. Otherwise it returns FALSE and it is necessary to call fp_err_code to know the cause
        /// of the error.
        /// </summary>
        /// <returns></returns>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_setup_seq", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_setup_seq(Int16 hcam, UInt16 exp_total, UInt16 rgn_total,
                                   void* rgn_array, Int16 exp_mode, UInt32 exposure_time, UInt32* exp_bytes);


        /// <summary>
        /// starts an acquisition sequence. It
        /// returns TRUE if it succeeds. Otherwise it returns FALSE and it is necessary to call fp_err_code to know the cause
        /// of the error.
        /// </summary>
        /// <returns></returns>
        public static unsafe bool Exp_SetupSequence(Int16 hcam, RegionDefinition[] rois, Int16 exp_mode, UInt32 exposureTime, ref UInt32 expSize, Boolean useSoftwareBinning = false)
        {
            // The library writes 1 into exp_total below, so each setup describes exactly one
            // exposure covering every region in rois.
            bool result = false;
            UnmanagedMemory m = new UnmanagedMemory();
            // The regions are copied into unmanaged memory so the library gets a stable,
            // contiguous array, laid out the same way as RegionDefinition.
            RegionDefinition* ptrRois = (RegionDefinition*)m.Allocate(rois.Length * sizeof(RegionDefinition));
            UInt32 expBytes;

            // copy the ROI information to the unmanaged array
            for (int n = 0; n < rois.Length; n++)
            {
                ptrRois[n].x1 = rois[n].x1;
                ptrRois[n].x2 = rois[n].x2;
                ptrRois[n].y1 = rois[n].y1;
                ptrRois[n].y2 = rois[n].y2;

                // With software binning, the camera reads every pixel at 1x1, and any binning is
                // left to the caller after readout.
                if (useSoftwareBinning)
                {
                    // Not support binning
                    ptrRois[n].xbin = 1;
                    ptrRois[n].ybin = 1;
                }
                else
                {
                    ptrRois[n].xbin = rois[n].xbin;
                    ptrRois[n].ybin = rois[n].ybin; 
                }

            }

            // expBytes is cleared before the call so that a failed call never exposes a stale
            // size.
            expBytes = 0;
            // The region count is narrowed to UInt16, so rois must hold fewer than 65536 entries.
            result = pl_exp_setup_seq(hcam, 1,(UInt16) rois.Length, ptrRois, exp_mode, exposureTime,&expBytes);
            // expSize is the byte count the library needs for one exposure. A caller sizes its
            // pixel buffer from this value and must treat 0 as a failed setup.
            if (result)
                expSize = expBytes;
            else
                expSize = 0;
            // The unmanaged region array is released right after setup returns, on both success
            // and failure.
            m.FreeAll();
            return result;
        }

        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_start_seq", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_start_seq(Int16 hcam, void* pixel_stream);


        /// <summary>
        /// pixel_stream must point to at least the expSize bytes reported by Exp_SetupSequence, and
        /// it must stay in place until the sequence finishes.
        /// </summary>
        public static unsafe bool Exp_StartSequence(Int16 hcam, UInt16* pixel_stream)
        {
            return pl_exp_start_seq(hcam, pixel_stream);
        }




        /// <summary>
        /// initializes an acquisition sequence. Depending on the
        /// server side implementation this may cause a sequence to be loaded to an IO processor. This function is used to
        /// setup circular sequence. It returns TRUE if it succeeds. Otherwise it returns FALSE and it is necessary to call
        /// fp_err_code to know the sequence of the error.
        /// </summary>
        /// <param name="hcam"></param>
        /// <param name="rgn_total"></param>
        /// <param name="rgn_array"></param>
        /// <param name="exp_mode"></param>
        /// <param name="exposure_time"></param>
        /// <param name="exp_bytes"></param>
        /// <param name="buffer_mode"></param>
        /// <returns></returns>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_setup_cont", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_setup_cont(Int16 hcam, UInt16 rgn_total, void* rgn_array, Int16 exp_mode, UInt32 exposure_time, UInt32* exp_bytes, Int16 buffer_mode);





        /// <summary>
        /// initializes an acquisition sequence. Depending on the
        /// server side implementation this may cause a sequence to be loaded to an IO processor. This function is used to
        /// setup circular sequence. It returns TRUE if it succeeds. Otherwise it returns FALSE and it is necessary to call
        /// fp_err_code to know the sequence of the error.
        /// </summary>
        /// <param name="hcam"></param>
        /// <param name="rois"></param>
        /// <param name="exp_mode"></param>
        /// <param name="exposureTime"></param>
        /// <param name="expSize"></param>
        /// <param name="buffer_mode"></param>
        /// <returns></returns>
        public static unsafe bool Exp_SetupContinious(Int16 hcam, RegionDefinition[] rois, Int16 exp_mode, UInt32 exposureTime, ref UInt32 expSize, ENUM_CONT_MODE buffer_mode, Boolean useSoftwareBinning = false)
        {
            // This mirrors Exp_SetupSequence, but it uses the continuous call, which takes a
            // circular-buffer mode and has no exposure count.
            bool result = false;
            UnmanagedMemory m = new UnmanagedMemory();
            RegionDefinition* ptrRois = (RegionDefinition*)m.Allocate(rois.Length * sizeof(RegionDefinition));
            UInt32 expBytes;

            // copy the ROI information to the unmanaged array
            for (int n = 0; n < rois.Length; n++)
            {
                ptrRois[n].x1 = rois[n].x1;
                ptrRois[n].x2 = rois[n].x2;
                ptrRois[n].y1 = rois[n].y1;
                ptrRois[n].y2 = rois[n].y2;

                // With software binning, the camera reads every pixel at 1x1, and any binning is
                // left to the caller after readout.
                if (useSoftwareBinning)
                {
                    // Not support binning
                    ptrRois[n].xbin = 1;
                    ptrRois[n].ybin = 1;
                }
                else
                {
                    ptrRois[n].xbin = rois[n].xbin;
                    ptrRois[n].ybin = rois[n].ybin;
                }

            }

            expBytes = 0;
            // buffer_mode is passed as Int16, which matches the native signature.
            result = pl_exp_setup_cont(hcam,(UInt16)rois.Length, ptrRois, exp_mode, exposureTime,&expBytes, (Int16)buffer_mode);
            if (result)
                expSize = expBytes;
            else
                expSize = 0;
            // The unmanaged region array is released on both success and failure.
            m.FreeAll();
            return result;

        }
        /// <summary>
        /// starts an acquisition sequence. It returns TRUE
        /// if it succeeds. Otherwise it returns FALSE and it is necessary to call fp_err_code to know the cause of the error
        /// </summary>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_start_cont", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_start_cont(Int16 hcam, void* pixel_stream, UInt32 size);

        /// <summary>
        /// bufferSize is passed through unchanged. It is the byte size of the caller-owned buffer
        /// at pixel_stream, and that buffer must stay in place while acquisition runs.
        /// </summary>
        public static unsafe bool Exp_StartContinious(Int16 hcam, UInt16* pixel_stream, UInt32 bufferSize)
        {
            return pl_exp_start_cont(hcam, pixel_stream, bufferSize);
        }


        /// <summary>
        /// Checks the current status of data acquisition
        /// </summary>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_check_status", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_check_status(Int16 hcam, Int16* status, UInt32* bytes_arrived);


        /// <summary>
        /// Checks the current status of data acquisition
        /// </summary>
        public static unsafe ENUM_READOUT_STATUS Exp_CheckStatus(Int16 hcam)
        {
            Int16 status;
            UInt32 bytes_arrived;
            

            // Only the status is used here. The byte count that also arrives is discarded.
            bool result = pl_exp_check_status(hcam, &status, &bytes_arrived);

            // The raw status is cast without a range check. Values 3 map to both READOUT_COMPLETE
            // and FRAME_AVAILABLE, because those two names share a value.
            if (result)
                return (ENUM_READOUT_STATUS)status;
            
            // STATUS_FAILED (-1) means the status query itself failed. It does not mean the
            // readout failed.
            return ENUM_READOUT_STATUS.STATUS_FAILED;
        }

        /// <summary>
        /// Checks the current status of data acquisition
        /// </summary>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_check_cont_status", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_check_cont_status(Int16 hcam, Int16* status, UInt32* bytes_arrived, UInt32* buffer_cnt);


        /// <summary>
        /// Checks the current status of data acquisition
        /// </summary>
        public static unsafe ENUM_READOUT_STATUS Exp_CheckStatusContinious(Int16 hcam)
        {
            Int16 status;
            UInt32 bytes_arrived;
            UInt32 bufferCount;

            // The byte count and buffer count are read but not returned.
            bool result = pl_exp_check_cont_status(hcam, &status, &bytes_arrived, &bufferCount);

            if (result)
                return (ENUM_READOUT_STATUS)status;

            return ENUM_READOUT_STATUS.STATUS_FAILED;
        }

        /// <summary>
        /// Retrieves a pointer to the most current data frame in circular buffer with data in chronological order. Allows to get a 
        /// pointer to the most current exposure when one is in circular buffer mode. BX: the returned data are in chronological order
        /// with the last exposure last. Therefore, it may not be the most current exposure acquired at the time the function is called. 
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static unsafe bool Exp_GetLatestFrame(Int16 handle, ref UInt16[] data, Double multFactor = 1.0)
        {
                    
            // The returned pointer addresses a frame inside the library's circular buffer, so the
            // pixels are copied out at once.
            UInt16* ptr = null;
            bool result = pl_exp_get_latest_frame(handle, (void**)&ptr);

            if (result)
            {
                // data.Length sets how many 16-bit pixels are copied. The caller must size data to
                // no more than one frame.
                Int32 n = data.Length;
                // An exact factor of 1.0 takes a plain copy with no floating-point work.
                if (multFactor == 1.0)
                {
                    for (int i = 0; i < n; i++)
                        data[i] = ptr[i];
                }
                else
                {
                    // Scaled values are truncated toward zero when cast back to UInt16. For
                    // example, 1000 * 1.5 gives 1500 and 3 * 0.5 gives 1. A product above 65535
                    // does not fit in UInt16.
                    for (int i = 0; i < n; i++)
                        data[i] = (UInt16)((double)(ptr[i]) * multFactor);
                }
                
            }
            else
                return false;

            return true;
        }

        public static unsafe bool Exp_GetFrameFromBuffer(UInt16* source, ref UInt16[] data, Double multFactor = 1.0)
        {
            // source must hold at least data.Length pixels. No size is checked here, and the
            // method always returns true.
            Int32 n = data.Length;
            if (multFactor == 1.0)
            {
                for (int i = 0; i < n; i++)
                    data[i] = source[i];
            }
            else
            {
                // Scaling truncates toward zero here, the same way as in Exp_GetLatestFrame.
                for (int i = 0; i < n; i++)
                    data[i] = (UInt16)((double)(source[i]) * multFactor);
            }
            return true;
        }


        /// <summary>
        /// Retrieves a pointer to the oldest data frame in circular buffer with data in chronological order. Unlike pl_exp_get_latest_frame 
        /// pl_exp_get_oldest_frame returns chronologically the oldest data in circular buffer. 
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="data"></param>
        /// <param name="multFactor"></param>
        /// <returns></returns>
        public static unsafe bool Exp_GetOldestFrame(Int16 handle, ref UInt16[] data, Double multFactor = 1.0)
        {

            // The oldest frame stays locked in the circular buffer until it is unlocked, so it is
            // copied out before the unlock.
            UInt16* ptr = null;

            bool result = pl_exp_get_oldest_frame(handle, (void**)&ptr);
            if (result)
            {
                // A successful call can still yield no frame. In that case nothing is copied and
                // the lock is not released here.
                if (ptr != null)
                {
                    Int32 n = data.Length;
                    if (multFactor == 1.0)
                    {
                        for (int i = 0; i < n; i++)
                            data[i] = ptr[i];
                    }
                    else
                    {
                        // Scaling truncates toward zero, the same way as the other frame copies.
                        for (int i = 0; i < n; i++)
                            data[i] = (UInt16)((double)(ptr[i]) * multFactor);
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false ;
            }
            // The unlock is reached only after a successful copy, and it lets the library reuse
            // that slot. Its return value is ignored.
            Exp_UnlockOldestFrame(handle);
            return true;

        }
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_get_latest_frame", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_get_latest_frame(Int16 hcam, void** pp_frame);

        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_get_oldest_frame", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_get_oldest_frame(Int16 hcam, void** pp_frame);


        /// <summary>
        /// Indicates that the oldest frame is ready for use. The BX functions that deal with data in circular buffer mode set a "lock" 
        /// on the circular buffer and allow user to read data in circular buffer. This function call is used to reset the lock on the circular 
        /// buffer and notify the data acquisition server side that the oldest data in circular buffer have been read and that if necessary they 
        /// may be overwritten.
        /// You must call this function every time when you call pl_exp_get_oldest_frame function in order to avoid overwriting of the buffer.
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_unlock_oldest_frame", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_unlock_oldest_frame(Int16 hcam);

        public static bool Exp_UnlockOldestFrame(Int16 handle)
        {
            return pl_exp_unlock_oldest_frame(handle);
        }




        /// <summary>
        /// Stops acquisition in continuous mode. If acquisition is not in progress this function will can return error.
        /// </summary>
        /// <param name="hcam"></param>
        /// <param name="cam_state"></param>
        /// <returns></returns>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_stop_cont", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_stop_cont(Int16 hcam, Int16 cam_state);


        /// <summary>
        /// Stops acquisition in continuous mode. If acquisition is not in progress this function will can return error.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static bool Exp_StopContinious(Int16 handle, ENUM_ABORT_EXPOSURE state)
        {
            // The library's boolean result is discarded. This returns false only if the call
            // throws, so a false result from the library still reports true.
            try
            {
                pl_exp_stop_cont(handle,(Int16)state);
                return true;

            }
            catch
            {
                return false;
            }

        }


        /// <summary>
        /// Terminates the data acquisition.
        /// </summary>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_abort", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_abort(Int16 hcam, Int16 cam_state);

        /// <summary>
        /// Terminates the data acquisition.
        /// </summary>
        public static bool Exp_Abort(Int16 handle, ENUM_ABORT_EXPOSURE state)
        {
           return pl_exp_abort(handle, (Int16)state);
        }

        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_finish_seq", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private unsafe static extern bool pl_exp_finish_seq(Int16 hcam, void* pixel_stream, Int16 hbuf);


        public static unsafe bool Exp_FinishSequence(Int16 handle, void* buffer)
        {
            // The buffer handle is fixed at 0. buffer must be the same pixel stream that was given
            // to Exp_StartSequence.
            return pl_exp_finish_seq(handle, buffer, 0);
        }

        /// <summary>
        /// array_list receives per-region pointers. rgn_array must describe the same regions that
        /// were used at setup.
        /// </summary>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_unravel", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern unsafe static bool pl_exp_unravel(Int16 hcam, UInt16 exposure, void* pixel_stream, UInt16 rgn_total, void* rgn_array, UInt16** array_list);

        #endregion


        #region acquisition XFER and EOF interrupt handling 



        /// <summary>
        /// Resets the event used  to signal that the XFER has completed.
        /// <see cref="pl_exp_wait_end_xfer"/>
        /// </summary>
        /// <param name="h_cam"></param>
        /// <param name="tlimit"></param>
        /// <returns></returns>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_wait_start_xfer", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static bool pl_exp_wait_start_xfer(Int16 h_cam, UInt32 tlimit);

        /// <summary>
        /// Puts calling thread into sleep state until the event indicating the camera has
        ///   completed the XFER of the current CCD image is signalled. This event needs to be reset before calling this
        ///   function. Otherwise the thread will not sleep and checking will occur immediately.
        /// <see cref="pl_exp_wait_start_xfer"/>
        /// </summary>
        /// <param name="h_cam"></param>
        /// <param name="tlimit"></param>
        /// <returns></returns>
        [DllImport("pvcam32.dll", EntryPoint = "pl_exp_wait_end_xfer", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static bool pl_exp_wait_end_xfer(Int16 h_cam, UInt32 tlimit);




        #endregion





        #region I/O ports functions


        [DllImport("pvcam32.dll", EntryPoint = "pl_io_script_control", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static bool pl_io_script_control(Int16 hcam, UInt16 addr, Double state, UInt32 location);

        [DllImport("pvcam32.dll", EntryPoint = "pl_io_clear_script_control", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static bool pl_io_clear_script_control(Int16 hcam);
        
        #endregion

        #region buffer functions
        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_init", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static bool pl_buf_init();

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_uninit", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static bool pl_buf_uninit();


        /// <summary>
        /// hbuf receives the handle of the new buffer. That handle is what pl_buf_free takes later.
        /// </summary>
        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_alloc", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern unsafe static bool pl_buf_alloc(Int16* hbuf, Int16 exp_total,
                            Int16 bit_depth, Int16 rgn_total, void* rgn_array);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_get_bits", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern unsafe static bool pl_buf_get_bits( Int16 hbuf,  Int16* bit_depth);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_get_exp_date", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern unsafe static bool pl_buf_get_exp_date( Int16 hbuf, Int16 exp_num,
                   Int16* year, byte* month, byte* day, byte* hour,  byte* min,  byte* sec,  UInt16* msec);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_set_exp_date", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static bool pl_buf_set_exp_date( Int16 hbuf, Int16 exp_num,
                  Int16 year, byte month, byte day, byte hour,  byte min,  byte sec,  UInt16 msec);

        /// <summary>
        /// This entry point is exposed under the name pl_buf_get_exp_date, but it takes a single
        /// millisecond output.
        /// </summary>
        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_get_exp_time", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern unsafe static bool pl_buf_get_exp_date(Int16 hbuf, Int16 exp_num, UInt16* exp_msec);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_get_exp_total", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static unsafe bool pl_buf_get_exp_total( Int16 hbuf,  Int16* total_exps);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_get_img_bin", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static unsafe bool pl_buf_get_img_bin(Int16 himg,  Int16* ibin,  Int16* jbin);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_get_img_handle", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static unsafe bool pl_buf_get_img_handle( Int16 hbuf, Int16 exp_num, Int16 img_num,
                        Int16* himg);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_get_img_ofs", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static unsafe bool pl_buf_get_img_ofs( Int16 himg,  Int16* s_ofs,  Int16* p_ofs);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_get_img_ptr", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static unsafe bool pl_buf_get_img_ptr( Int16 himg,  void** img_addr);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_get_img_size", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static unsafe bool pl_buf_get_img_size( Int16 himg,  Int16* x_size,  Int16* y_size);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_get_img_total", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static unsafe bool pl_buf_get_img_total( Int16 hbuf,  Int16* totl_imgs);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_get_size", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static unsafe bool pl_buf_get_size(Int16 hbuf, Int32* buf_size);

        [DllImport("pvcam32.dll", EntryPoint = "pl_buf_free", ExactSpelling = true, CharSet = CharSet.Unicode,SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static bool pl_buf_free(Int16 hbuf);
        #endregion

        #endregion
    }
}
