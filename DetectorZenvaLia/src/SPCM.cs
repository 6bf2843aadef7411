/*
 * Declares managed bindings to the native spcm64.dll photon-counting module library: named
 * constants and enums for module types, status bits, init and error codes, parameter ids and
 * stream types, byte-packed structs that mirror the library's records, and static extern entry
 * points. Nearly every import takes a module number or a stream handle and returns a short status,
 * which get_error_string can turn into text. Structs cross the boundary by ref so the library
 * reads or fills them in place, which is why their field order and packing must stay fixed. A few
 * public wrappers stage a string or an array in unmanaged memory or a StringBuilder before calling
 * the matching raw import.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using PeldaRa;

namespace DetectorZenvaLia
{
    /// <summary>
    /// Marked unsafe because two private imports and their wrappers work with raw pointers; every
    /// method is static, so the class is used without creating an instance.
    /// </summary>
    public unsafe class SPCM
    {
        /// <summary>
        /// Library file name as a constant; each DllImport attribute below names the same file with
        /// its own literal.
        /// </summary>
        private const string SPCMLib = "spcm64.dll";

        public const int MAX_NO_OF_SPC = 32;  /* max. number of simultaneously open SPC modules*/

        /* SPC module types ID */
        public const int SPC400_ID = 8;
        public const int SPC_HARD = 0;
        /// <summary>
        /// Each simulation code equals the model number in its name, for example SPC_SIMUL830 is
        /// 830, and equals the matching M_ module type further down, so one value can be compared
        /// against either list.
        /// </summary>
        public const int SPC_SIMUL600 = 600;
        public const int SPC_SIMUL630 = 630;
        public const int SPC_SIMUL700 = 700;
        public const int SPC_SIMUL730 = 730;
        public const int SPC_SIMUL130 = 130;
        public const int SPC_SIMUL830 = 830;
        public const int SPC_SIMUL140 = 140;
        public const int SPC_SIMUL930 = 930;
        public const int DPC_SIMUL230 = 230;
        public const int SPC_SIMUL150 = 150;
        public const int SPC_SIMUL151 = 151;
        public const int SPC_SIMUL152 = 152;
        public const int SPC_SIMUL131 = 131;
        public const int SPC_SIMUL132 = 132;
        public const int SPC_SIMUL160 = 160;
        public const int SPC_SIMUL161 = 161;
        public const int SPC_SIMUL162 = 162;
        public const int SPC_SIMUL180 = 180;
        public const int SPC_SIMUL181 = 181;
        public const int SPC_SIMUL182 = 182;
        public const int SPC_SIMUL185 = 185;
        public const int DPC_SIMUL330 = 330;
        public const int DPC_SIMUL590 = 590;
        /// <summary>
        /// Negative, so it can never collide with a model number; every M_ constant after it is
        /// positive.
        /// </summary>
        public const int M_WRONG_TYPE = -1;
        public const int M_SPC600 = 600;
        public const int M_SPC630 = 630;
        public const int M_SPC700 = 700;
        public const int M_SPC730 = 730;
        public const int M_SPC130 = 130;
        public const int M_SPC830 = 830;
        public const int M_SPC140 = 140;
        public const int M_SPC930 = 930;
        public const int M_DPC230 = 230;
        public const int M_SPC150 = 150;
        public const int M_SPC151 = 151;
        public const int M_SPC152 = 152;
        public const int M_SPC131 = 131;
        public const int M_SPC132 = 132;
        public const int M_SPC160 = 160;
        public const int M_SPC161 = 161;
        public const int M_SPC162 = 162;
        public const int M_SPC180 = 180;
        public const int M_SPC181 = 181;
        public const int M_SPC182 = 182;
        public const int M_SPC185 = 185;
        public const int M_DPC330 = 330;
        public const int M_DPC590 = 590;

        /// <summary>
        /// Bit masks for a 16-bit module status word; test them with a bitwise AND. Many masks
        /// share a value: 0x0800 is SPC_FEMPTY, SPC_FBRDY and SPC_FOVFL2, 0x0400 is SPC_FOVFL,
        /// SPC_SCRDY and SPC_FOVFL1, 0x0040 is SPC_SEQ_GAP and SPC_MEASURE, 0x4000 is SPC_SEQ_STOP
        /// and SPC_ARMED2. The mask alone cannot tell these meanings apart.
        /// </summary>
        public const int SPC_OVERFL = 0x0001;
        public const int SPC_OVERFLOW = 0x0002;
        public const int SPC_TIME_OVER = 0x0004;
        public const int SPC_COLTIM_OVER = 0x0008;
        public const int SPC_CMD_STOP = 0x0010;
        public const int SPC_ARMED = 0x0080;
        public const int SPC_REPTIM_OVER = 0x0020;
        public const int SPC_COLTIM_2OVER = 0x0100;
        public const int SPC_REPTIM_2OVER = 0x0200;
        public const int SPC_SEQ_GAP = 0x0040;
        public const int SPC_FOVFL = 0x0400;
        public const int SPC_FEMPTY = 0x0800;
        public const int SPC_FBRDY = 0x0800;
        public const int SPC_SCRDY = 0x0400;
        public const int SPC_MEASURE = 0x0040;
        public const int SPC_WAIT_TRG = 0x1000;
        /// <summary>
        /// Bit 15 is the sign bit of a short. A short holding only this bit reads as -32768 and
        /// sign-extends to 0xFFFF8000 as an int. So test it with (state &amp; SPC_HFILL_NRDY) != 0,
        /// which yields 0x8000, rather than comparing the state to 0x8000.
        /// </summary>
        public const int SPC_HFILL_NRDY = 0x8000;
        public const int SPC_SEQ_STOP = 0x4000;
        public const int SPC_SEQ_GAP150 = 0x2000;
        public const int SPC_WAIT_FR = 0x2000;
        public const int SPC_FOVFL2 = 0x0800;
        public const int SPC_FOVFL1 = 0x0400;
        public const int SPC_FEMPTY2 = 0x0200;
        public const int SPC_FEMPTY1 = 0x0100;
        public const int SPC_ARMED1 = 0x0080;
        public const int SPC_ARMED2 = 0x4000;
        public const int SPC_CTIM_OVER2 = 0x0020;
        public const int SPC_CTIM_OVER1 = 0x0008;

        /// <summary>
        /// A separate set of masks whose values 0x0001, 0x0002 and 0x0004 overlap SPC_OVERFL,
        /// SPC_OVERFLOW and SPC_TIME_OVER above, so a word must be tested only against the set it
        /// belongs to.
        /// </summary>
        public const int SPC_SEQ_ENABLE = 0x0001;
        public const int SPC_SEQ_RUNNING = 0x0002;
        public const int SPC_SEQ_GAP_BANK = 0x0004;

        /// <summary>
        /// Zero is success and every failure is negative. These numbers differ from the similarly
        /// named spcdll_error_enum values: INIT_SPC_MOD_IN_USE is -6 while SPC_IN_USE is -34, and
        /// INIT_SPC_XILINX_ERR is -100 while SPC_XILINX_ERR is -40. Never compare a value from one
        /// list against the other.
        /// </summary>
        public const int INIT_SPC_OK = 0;
        public const int INIT_SPC_NOT_DONE = -1;
        public const int INIT_SPC_WRONG_EEP_CHKSUM = -2;
        public const int INIT_SPC_WRONG_MOD_ID = -3;
        public const int INIT_SPC_HARD_TEST_ERR = -4;
        public const int INIT_SPC_CANT_OPEN_PCI_CARD = -5;
        public const int INIT_SPC_MOD_IN_USE = -6;
        public const int INIT_SPC_WINDRVR_VER = -7;
        public const int INIT_SPC_WRONG_LICENSE = -8;
        public const int INIT_SPC_FIRMWARE_VER = -9;
        public const int INIT_SPC_NO_LICENSE = -10;
        public const int INIT_SPC_LICENSE_NOT_VALID = -11;
        public const int INIT_SPC_LICENSE_DATE_EXP = -12;
        public const int INIT_SPC_CANT_OPEN_USB_CARD = -13;
        public const int INIT_SPC_XILINX_ERR = -100;

        public const int ROUT_IN = 0;
        public const int ROUT_OUT = 1;
        public const int SCAN_IN = 2;
        public const int SCAN_OUT = 3;

        /// <summary>
        /// OK and SPC_NONE are both 0, so ToString on a zero value may print either name. A short
        /// status can be cast to this enum to name it, and an enum value must be cast back to short
        /// for get_error_string.
        /// </summary>
        public enum spcdll_error_enum
        {
            OK = 0,
            SPC_NONE = 0,
            SPC_OPEN_FILE = (-1),
            SPC_FILE_NVALID = (-2),
            SPC_MEM_ALLOC = (-3),
            SPC_READ_STR = (-4),
            SPC_WRONG_ID = (-5),
            SPC_EEP_CHKSUM = (-6),
            SPC_EEPROM_READ = (-7),
            SPC_EEPROM_WRITE = (-8),
            SPC_EEP_WR_DIS = (-9),
            SPC_BAD_PAR_ID = (-10), 
            SPC_BAD_PAR_VAL = (-11),
            SPC_HARD_TEST = (-12), 
            SPC_BAD_PARA1 = (-13),
            SPC_BAD_PARA2 = (-14),
            SPC_BAD_PARA3 = (-15), 
            SPC_BAD_PARA4 = (-16),
            SPC_BAD_PARA5 = (-17),
            SPC_BAD_PARA6 = (-18), 
            SPC_BAD_PARA7 = (-19),
            SPC_CANT_ARM = (-20),
            SPC_CANT_STOP = (-21),
            SPC_INV_REPT = (-22), 
            SPC_NO_SEQ = (-23),
            SPC_SEQ_RUN = (-24), 
            SPC_FILL_TOUT = (-25),
            SPC_BAD_FUNC = (-26),
            SPC_WINDRV_ERR = (-27),
            SPC_NOT_INIT = (-28),
            SPC_ERR_ID = (-29),
            SPC_RATES_NOT_RDY = (-30),
            SPC_NO_ACT_MOD = (-31), 
            SPC_MOD_NO = (-32), 
            SPC_NOT_ACTIVE = (-33),
            SPC_IN_USE = (-34),
            SPC_WINDRV_VER = (-35),
            SPC_DMA_ERR = (-36),
            SPC_WRONG_LICENSE = (-37),
            SPC_WRITE_STR = (-38),
            SPC_MAX_STREAM = (-39),
            SPC_XILINX_ERR = (-40),
            SPC_DET_NFOUND = (-41),
            SPC_FIRMWARE_VER = (-42),
            SPC_NO_LICENSE = (-43),
            SPC_LICENSE_NOT_VALID = (-44), 
            SPC_LICENSE_DATE_EXP = (-45), 
            SPC_DEEP_CHKSUM = (-46),
            SPC_DEEPROM_READ = (-47),
            SPC_DEEPROM_WRITE = (-48),
            SPC_RAM_BUSY = (-49), 
            SPC_STR_TYPE = (-50),
            SPC_STR_SIZE = (-51),
            SPC_STR_BUF_NO = (-52),
            SPC_STR_NO_START = (-53),
            SPC_STR_NO_STOP = (-54),
            SPC_USBDRV_ERR = (-55) 
        }

        /// <summary>
        /// Values run 0 to 3 by declaration order. The mode field in SPCdata is a ushort, so
        /// storing a member there needs an explicit cast.
        /// </summary>
        public enum ModesSPC6xx
        {
            NORMAL,
            WIDE,
            FIFO_48,
            FIFO_32
        }

        /// <summary>
        /// Shares 0 and 1 with ModesSPC6xx, but FIFO130 is 2, the same number as FIFO_48 there, so
        /// the meaning of a numeric mode depends on which enum it is read through.
        /// </summary>
        public enum ModesSPC130
        {
            NORMAL,
            WIDE,
            FIFO130
        }

        public enum ModesSPC930
        {
            CAMERA_MODE = 4
        }

        /// <summary>
        /// Values follow from the explicit start: FIFO_TCSPC 6, FIFO_TCSPC_IMG 7, FIFO_ABS_TIME 8,
        /// FIFO_ABS_IMG 9 and HW_TCSPC 10 by implicit increment. HW_MULTISCALER is then set to 12,
        /// so 11 has no name.
        /// </summary>
        public enum ModesDPC230
        {
            FIFO_TCSPC = 6, /* internal use only */
            FIFO_TCSPC_IMG,     /* internal use only */
            FIFO_ABS_TIME,      /* internal use only */
            FIFO_ABS_IMG,       /* internal use only */
            HW_TCSPC,
            HW_MULTISCALER = 12
        }

        /// <summary>
        /// Numbered 4 through 10 in order: FIFO_130 4, FIFO_830 5, FIFO_140 6, FIFO_150 7,
        /// FIFO_D230 8, FIFO_IMG 9, FIFO_D590 10. The fifo_type parameters of the imports are
        /// short, so a member must be cast when passed. FIFO_32M below is also 5.
        /// </summary>
        public enum FifoTypes
        {
            FIFO_130 = 4,
            FIFO_830,
            FIFO_140,
            FIFO_150,
            FIFO_D230,
            FIFO_IMG,
            FIFO_D590
        }

        //for test in read_fifo (since SPCM 3.30)
        public const int FIFO_32M = 5;

        //for input in init_phot_stream
        public const int BH_STREAM = 1;
        /// <summary>
        /// BH_STREAM, DPC1_DATA, DPC2_DATA and DPC_TTL are 1, 2, 4 and 8, distinct single bits, so
        /// OR-ing any of them leaves each one recoverable from the result.
        /// </summary>
        public const int DPC1_DATA = 2;
        public const int DPC2_DATA = 4;
        public const int DPC_TTL = 8;

        //stream types returned by get_fifo_init_vars  and get_phot_stream_info and used in init_buf_stream
        public const int REF_STREAM = 128;
        /// <summary>
        /// REF_STREAM 128, DPC_STREAM 256, MARK_STREAM 512, RAW_STREAM 1024, BUF_STREAM 4096 and
        /// FREE_BUF_STREAM 8192 are single bits too. None overlaps the 1 to 8 values above, no
        /// constant here uses 2048, and all fit in the short stream_type parameters.
        /// </summary>
        public const int DPC_STREAM = 256;
        public const int MARK_STREAM = 512;
        public const int RAW_STREAM = 1024;

        public const int BUF_STREAM = 4096;
        public const int FREE_BUF_STREAM = 8192;


        /* buffer must have at least 16 MB for 1:1 files and min(1GB/no of files, 300 Mb) 
                /             for other mode */
        public const int STREAM_MIN_BUF_SIZE = 16777218;
        /// <summary>
        /// Both limits are a power-of-two size plus 2 bytes: 16777218 is 16777216 + 2 and 67108866
        /// is 67108864 + 2.
        /// </summary>
        public const int STREAM_MAX_BUF_SIZE = 67108866; /* 64 MB + 2 for 1:1 files */

        /* stream size is in bytes in the functions SPCstd_add_data_to_stream
                / and SPCstd_get_stream_buffer_size. The maximum size of a stream buffer is 
                / STREAM_MAX_SIZE32 for SPCM32/SPCM16 and STREAM_MAX_SIZE64 for SPCM64
                / These maximum sizes are 128 and 32 times the maximum module buffer size */
        public const int STREAM_MAX_SIZE32 = (STREAM_MAX_BUF_SIZE - 2) * 4 + 2;
        /// <summary>
        /// Both maxima strip the 2 extra bytes, scale the 67108864-byte core and add 2 back:
        /// 67108864 × 4 + 2 = 268435458 and 67108864 × 16 + 2 = 1073741826. Both stay below
        /// int.MaxValue, so these constant expressions compile. A multiplier of 32 or more would
        /// exceed int range and be rejected at compile time.
        /// </summary>
        public const int STREAM_MAX_SIZE64 = (STREAM_MAX_BUF_SIZE - 2) * 16 + 2;

        //enum which identifies parameters by their id
        public enum spc_parameters_enum
        {
            /// <summary>
            /// Members are ids 0 to 55 for the short par_id of get_parameter and set_parameter, so
            /// cast each when passing. Values cross as float even where the SPCdata field is a
            /// short or uint. The ids do not follow SPCdata field order: SYNC_FREQ_DIV is 5, while
            /// sync_freq_div comes after tac_range in the struct. So never map an id to a struct
            /// position.
            /// </summary>
            CFD_LIMIT_LOW,   /*0*/
            CFD_LIMIT_HIGH,  /*1*/
            CFD_ZC_LEVEL,    /*2*/
            CFD_HOLDOFF,     /*3*/

            SYNC_ZC_LEVEL,   /*4*/
            SYNC_FREQ_DIV,   /*5*/
            SYNC_HOLDOFF,    /*6*/
            SYNC_THRESHOLD,  /*7*/

            TAC_RANGE,       /*8*/
            TAC_GAIN,        /*9*/
            TAC_OFFSET,      /*10*/
            TAC_LIMIT_LOW,   /*11*/
            TAC_LIMIT_HIGH,  /*12*/

            ADC_RESOLUTION,  /*13*/
            EXT_LATCH_DELAY, /*14*/

            COLLECT_TIME,    /*15*/
            DISPLAY_TIME,    /*16*/
            REPEAT_TIME,     /*17*/
            STOP_ON_TIME,    /*18*/
            STOP_ON_OVFL,    /*19*/

            DITHER_RANGE,    /*20*/
            COUNT_INCR,      /*21*/
            MEM_BANK,        /*22*/
            DEAD_TIME_COMP,  /*23*/

            SCAN_CONTROL,    /*24*/
            ROUTING_MODE,    /*25*/
            /* -> should be set explicitly, since it is parameter 
             * type between two different types A and B 
             * Keep in mind: scan_control can influence values for scan_flyback,
             * scan_border and ext_pixclk_div ! */

            TAC_ENABLE_HOLD,  /*26*/

            MODE,             /*27*/
            SCAN_SIZE_X,      /*28*/
            SCAN_SIZE_Y,      /*29*/
            SCAN_ROUT_X,      /*30*/
            SCAN_ROUT_Y,      /*31*/
            SCAN_POLARITY,    /*32*/
            SCAN_FLYBACK,     /*33*/
            SCAN_BORDERS,     /*34*/
            PIXEL_TIME,       /*35*/
            PIXEL_CLOCK,      /*36*/
            LINE_COMPRESSION, /*37*/
            TRIGGER,          /*38*/
            EXT_PIXCLK_DIV,   /*39*/
            RATE_COUNT_TIME,  /*40*/
            MACRO_TIME_CLK,   /*41*/

            ADD_SELECT,       /*42*/
            ADC_ZOOM,         /*43*/
            XY_GAIN,          /*44*/
            IMG_SIZE_X,       /*45*/
            IMG_SIZE_Y,       /*46*/
            IMG_ROUT_X,       /*47*/
            IMG_ROUT_Y,       /*48*/
            MASTER_CLOCK,     /*49*/
            ADC_SAMPLE_DELAY, /*50*/
            DETECTOR_TYPE,    /*51*/
            X_AXIS_TYPE,      /*52*/
            CHAN_ENABLE,      /*53*/
            CHAN_SLOPE,       /*54*/
            /// <summary>
            /// Last id, 55. The enum has no count member, so a loop over ids must end at
            /// (int)CHAN_SPEC_NO inclusive.
            /// </summary>
            CHAN_SPEC_NO      /*55*/
        };

        /***********************************************************************
        / struct for SPCInit to open SPC module
        / Bit definition for scan_control:
        /  bit 0 : scan enable - scan clock only is generated as long as this bit is set
        /  bit 1 : sync enable - SYNC marker only is generated when sync in is attached
        /                        from adc resolution 13 bit
        /  bit 2 : stop if scan_in = 'L' 
        /  bit 3 : stop if scan_in = 'H'
        /  bit 4 : router present (usage is optional and only for display)
        /*********************************************************************/
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SPCdata
        {
            /// <summary>
            /// With sequential layout and Pack = 1, each field starts right after the previous one
            /// with no padding; cfd_limit_low sits at byte 4, after the 2-byte base_adr and the
            /// 2-byte init. get_parameters, set_parameters and the ini-file imports copy the record
            /// by ref. Reordering or retyping any field shifts every later value to the wrong
            /// offset.
            /// </summary>
            public ushort base_adr;/* PCI base adress */
            public short init;/* used as return value of functions SPCInit or SPCGetInitStatus */
            public float cfd_limit_low;/* frame (CFD) discriminator low level */
            public float cfd_limit_high;/* frame (CFD) discriminator high level */
            public float cfd_zc_level;/* frame (CFD) zero cross level */
            public float cfd_holdoff;/* frame (CFD) hold off time */

            public float sync_zc_level;/* sync discriminator zero cross level */
            public float sync_holdoff;/* sync discriminator hold off time */ /* obsolete, do not use anymore */
            public float sync_threshold;/* sync discriminator threshold level */

            public float tac_range;/* in ps -> 50ns.....1500 ns*/ /* not used in simulation */ /* CFD time window or 1st Latched input */
            public short sync_freq_div;/* sync pulse frequency divider (for zx325, zx350 and zx500) */ /* not used in simulation */
            public short tac_gain;/* TAC gain for zx325, zx350 and zx500 */
            public float tac_offset;/* TAC offset (set when calling SPEInit) */
            public float tac_limit_low;/* CFD timing window low limit 0 - 100 % of range */
            public float tac_limit_high;/* CFD timing window high limit 0 - 100 % of range */

            public short adc_resolution;/* for zx325, zx350 and zx500 */
            public short ext_latch_delay;/* Delay of 2nd Latched input for routing */

            public float collect_time;/* collection time in seconds */
            public float display_time;/* not used in SPCLib */
            public float repeat_time;/* time between repeats in seconds */
            public short stop_on_time;/* stop if collection time is reached */  /* is handled by SPCM but not simulation */
            public short stop_on_ovfl;/* stop if memory overflow for any segment */ /* is handled by SPCM but not simulation */

            public short dither_range;/* time spreading width */
            public short count_incr;/* counter increment value */
            public short mem_bank;/* 0 = first 2 MByte segments, 1 = second 6 MByte segments */ /* should be made obsolete in the long run */ /* handled implicitly in later versions */
            public short dead_time_comp;/* 0 = off, 1 = on, compensate sync dead time by subtracting dither rand */

            /// <summary>
            /// Built from the bit list above the struct: enabling scan (bit 0) and stopping on
            /// scan_in low (bit 2) gives 0b101, which is 5.
            /// </summary>
            public ushort scan_control;/* see below "scan_control-structure" */
            public ushort routing_mode;/* 0 = normal, 1 = routing */
            public float tac_enable_hold;/*  import for setting the Latched threshold in routing mode */

            public short pci_card_no; /* not used any more -> PCI cards are set by SPCSetMode */
            public ushort mode;/* selects mode of operation */
            public uint scan_size_x;/* x-size of the fifo scan area */
            public uint scan_size_y;/* y-size of the fifo scan area */
            public uint scan_rout_x;/* x-size of the scan for routed channels only (hardware) */
            public uint scan_rout_y;/* y-size of the scan for routed channels only (hardware) */
            public uint scan_flyback;/* scan flyback time (pixels) */
            public uint scan_borders;/* scan borders (lines) */
            public ushort scan_polarity;/* scan clk polarity settings */
            public ushort pixel_clock;/* pixel clock divider: 0 = 100 MHz, 1 = 50 MHz ...  0xffff = EXT */
            public ushort line_compression;/* line clock divider: 0 = pixel clock, 1 = pixel clock /2, 2 = /4, 3 = /8 */
            public ushort trigger;    /* defines the pixel sequence start */
            /// <summary>
            /// In units of 0.1 microseconds, so a 5 microsecond dwell is stored as 50.
            /// </summary>
            public float pixel_time;/* dwell time of one pixel in 0.1 microsec 0 = no dwell time*/
            public uint ext_pixclk_div;/* external pixel clock divider */
            public float rate_count_time;/* 1/rate_count_time = measuring frequency for update of count rates */
            public short macro_time_clk;/*  clock for macro time = (2^(macro_time_clk/2))*12.5ns = 6.25, 12.5, 25,...1600ns */

            public short add_select;/* additional option selector */ /* 0 = none */
            public short test_eep;/* 0 = no simulation, SPC_SIMUL6xx = simulation */
            public short adc_zoom;/* additional ADC zoom for ADCs > 8 bit */
            public uint img_size_x;/* x-size of the recording scan area, 1,2,4,....0 = no frame clock */
            public uint img_size_y;/* y-size of the recording scan area, 1,2,4,....0 = no frame clock */
            public uint img_rout_x;/* x-size of the recording scan area for routed channels only (hardware), 1,2,4,....0 */
            public uint img_rout_y;/* y-size of the recording scan area for routed channels only (hardware), 1,2,4,....0 */
            public short xy_gain;	/* XY Detector defaul gain */
            public short master_clock;/* set to SPC_MASTER_CLOCK for master clock mode */
            public short adc_sample_delay;/* additional delay for ADCs introduced for compatibility with old eep's */
            public short detector_type;/* defines some default values for the different rooters */
            public uint chan_enable;	/* channel enable for multidetector mode */
            public uint chan_slope;	/* channel slope for multidetector mode */
            public uint chan_spec_no;	/* channel spectroscopy page for multidetectro mode */
            public short x_axis_type;	/* specifies the default data type for x-axis */
        }
        
        //function imports from spcm64.dll
        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_init")]
        private static extern unsafe short std_init(char* ini_file);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_init_status")]
        public static extern short get_init_status(short mod_no);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_parameters")]
        public static extern short get_parameters(short mod_no, ref SPCdata data);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_set_parameters")]
        public static extern short set_parameters(short mod_no, ref SPCdata data);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_parameter")]
        public static extern short get_parameter(short mod_no, short par_id, ref float value);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_set_parameter")]
        public static extern short set_parameter(short mod_no, short par_id, float value);

        /**********************************************************************
        / struct for reading info from SPC's EEPROM
        /*********************************************************************/
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SPC_EEP_Data
        {
            /// <summary>
            /// The three ByValTStr fields are buffers of 16 characters stored inside the struct, so
            /// at most 15 characters plus the terminator fit, and longer managed strings are cut
            /// when marshalled out. With the default ANSI character set each takes 16 bytes, so the
            /// three together occupy bytes 0 to 47.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string module_type;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string serial_no;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string date;
            /// <summary>
            /// Embedded by value at byte 48, so the packed 46 bytes of SPC_Adjust_Para are part of
            /// this record, 94 bytes in all. Any change to that struct changes the size
            /// get_eeprom_data and write_eeprom_data exchange.
            /// </summary>
            public SPC_Adjust_Para adj_para;
        }

        /// <summary>
        /// Has no StructLayout attribute, so the C# default for structs applies: sequential layout
        /// with natural alignment. All six fields are 2 bytes wide, so there is no padding, and the
        /// record is 12 bytes, the same as it would be with Pack = 1.
        /// </summary>
        public struct SPCModInfo
        {
            public short module_type; /*  SPC600, SPC640,.... */
            public short bus_number;
            public short slot_number;
            public short in_use;
            public short init;           /*  0 = not initialized, 1 = ok */
            public ushort base_adr;
        }

        /**********************************************************************
        / struct for parameters which usually should not be changed, 
        / except after checking in hardware,  cf. Tech Note TN-126.doc
        /*********************************************************************/
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SPC_Adjust_Para
        {
            /// <summary>
            /// Packed offsets: vrt1, vrt2, vrt3 and dith_g take bytes 0 to 7, the four gain floats
            /// 8 to 23, the five tac floats 24 to 43 and sync_div 44 to 45, 46 bytes in all.
            /// </summary>
            public short vrt1;
            public short vrt2;
            public short vrt3;

            public short dith_g; /* dither gain, not used yet */
            public float gain_1;
            public float gain_2;
            public float gain_4;
            public float gain_8;

            public float tac_r0;
            public float tac_r1;
            public float tac_r2;
            public float tac_r4;
            public float tac_r8;

            public short sync_div;
        }

        /**********************************************************************
        / struct for reading rates from SPC when acquisition is running
        /*********************************************************************/
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SPCRateValues
        {
            /// <summary>
            /// Four packed floats, 16 bytes, written by read_rates through its ref argument.
            /// </summary>
            public float sync_rate; /* Hz */
            public float cfd_rate;  /* Hz */
            public float tac_rate;  /* Hz */
            public float adc_rate;  /* Hz */
        }



        //========== functions ==========

        /****************************************
        / search and initialize all SPC-modules
        /***************************************/
        public static unsafe short init(string ini_file)
        {
            // StringToHGlobalAnsi copies the path as single-byte characters with a terminating
            // zero into unmanaged memory, so the buffer does not move while the library reads it.
            // A null path becomes a null pointer. The char* cast only carries that address; the
            // library still sees ANSI bytes. The short status from the library is returned
            // unchanged.
            IntPtr str_ptr = Marshal.StringToHGlobalAnsi(ini_file);
            char* ini_file_ptr = (char*)str_ptr;
            return std_init(ini_file_ptr);
        }

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_configure_memory")]
        public static extern short configure_memory(short mod_no, short adc_resolution,
                               short no_of_routing_bits, ref SPCMemConfig mem_info);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_fill_memory")]
        public static extern short fill_memory(short mod_no, long block, long page, ushort fill_value);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_clear_mom_memory")]
        public static extern short clear_mom_memory(short mod_no);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_prepare_time_gates")]
        public static extern short prepare_time_gates(short mod_no, short gates_no, short rchan_no, ref int gates, short equal_rchan);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_read_block")]
        public static extern short read_block(short mod_no, long block, long frame, long page, short from, short to, ref ushort data);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_read_data_block")]
        private static extern unsafe short read_data_block(short mod_no, long block, long page, short reduction_factor, short from, short to, ushort* data);
        /// <summary>
        /// Overload for managed arrays: C# picks it over the pointer import because the last
        /// argument is ushort[] rather than ushort*. The library gets no length, so data.Length
        /// must cover every value it writes for the from..to range and reduction factor.
        /// </summary>
        public static unsafe short read_data_block(short mod_no, long block, long page, short reduction_factor, short from, short to, ref ushort[] data)
        {
            UnmanagedMemory um = new UnmanagedMemory();
            // Size is in bytes, two per ushort: a 1024-element array asks for 2048 bytes.
            ushort* ptrData = (ushort*)um.Allocate(2 * data.Length);
            short res = read_data_block(mod_no, block, page, reduction_factor, from, to, ptrData);
            // The copy-back runs whatever res holds, so after a failed read the array receives
            // whatever the staging buffer contained.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = *ptrData;
                ptrData++;
            }
            // Releases the staging memory once the values are copied out, so no pointer into it
            // may outlive this method.
            um.FreeAll();
            return res;
        }

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_write_data_block")]
        public static extern short write_data_block(short mod_no, long block, long page, short from, short to, ref ushort data);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_read_data_frame")]
        public static extern short read_data_frame(short mod_no, long frame, long page, ref ushort data);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_read_data_page")]
        public static extern short read_data_page(short mod_no, long first_page, long last_page, ref ushort data);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_read_mom_data")]
        public static extern short read_mom_data(short mod_no, short with_counters, short first_chan, short last_chan, ref ulong data);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_set_page")]
        public static extern short set_page(short mod_no, long page);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_sync_state")]
        public static extern short get_sync_state(short mod_no, ref short sync_state);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_fifo_usage")]
        public static extern short get_fifo_usage(short mod_no, ref float usage_degree);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_scan_clk_state")]
        public static extern short get_scan_clk_state(short mod_no, ref short scan_state);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_clear_rates")]
        public static extern short clear_rates(short mod_no);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_read_rates")]
        public static extern short read_rates(short mod_no, ref SPCRateValues rates);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_time_from_start")]
        public static extern short get_time_from_start(short mod_no, ref float time);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_break_time")]
        public static extern short get_break_time(short mod_no, ref float time);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_actual_coltime")]
        public static extern short get_actual_coltime(short mod_no, ref float time);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_test_state")]
        public static extern short test_state(short mod_no, ref short state);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_start_measurement")]
        public static extern short start_measurement(short mod_no);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_pause_measurement")]
        public static extern short pause_measurement(short mod_no);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_restart_measurement")]
        public static extern short restart_measurement(short mod_no);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_stop_measurement")]
        public static extern short stop_measurement(short mod_no);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_enable_sequencer")]
        public static extern short enable_sequencer(short mod_no, short enable);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_sequencer_state")]
        public static extern short get_sequencer_state(short mod_no, ref short state);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_read_gap_time")]
        public static extern short read_gap_time(short mod_no, ref float time);

        /***************************
        / read all data from EEPROM
        /*************************/
        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_eeprom_data")]
        public static extern short get_eeprom_data(short mod_no, ref SPC_EEP_Data eep_data);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_write_eeprom_data")]
        public static extern short write_eeprom_data(short mod_no, ushort write_enable, ref SPC_EEP_Data eep_data);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_adjust_parameters")]
        public static extern short get_adjust_parameters(short mod_no, ref SPC_Adjust_Para adjpara);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_set_adjust_parameters")]
        public static extern short set_adjust_parameters(short mod_no, ref SPC_Adjust_Para adjpara);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_read_fifo")]
        public static extern short read_fifo(short mod_no, ref ulong count, ref ushort data);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_start_offset")]
        public static extern short get_start_offset(short mod_no, short bank, ref ulong ticks);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "DPCstd_fill_memory")]
        public static extern short DPCstd_fill_memory(short mod_no, short page, short bank, ulong fill_value);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "DPCstd_read_rates")]
        public static extern short DPCstd_read_rates(short mod_no, ref SPCRateValuesDPC rates);
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SPCRateValuesDPC
        {
            /// <summary>
            /// ByValArray with SizeConst 8 places eight floats inline for each of the two arrays,
            /// so the record is 8 × 4 + 8 × 4 + 3 × 4 = 76 bytes. When the record is read back, the
            /// marshaler creates fresh 8-element arrays.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[] tdc1_rate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[] tdc2_rate;
            public float sync_rate;
            public float tdc1_total;
            public float tdc2_total;
        }

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_test_id")]
        public static extern short test_id(short mod_no);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_version")]
        public static extern short get_version(short mod_no, ref ushort version);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_clear_status_flags")]
        public static extern short clear_status_flags(short mod_no, ushort flags);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_module_info")]
        public static extern short get_module_info(short mod_no, ref SPCModInfo mod_info);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_close")]
        public static extern short close();

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_set_mode")]
        private static extern unsafe short set_mode(short mode, short force_use, int* in_use);
        /// <summary>
        /// Managed overload, chosen over the int* import because its argument is int[]. The array's
        /// length alone decides how many ints are staged, since the library receives no count.
        /// </summary>
        public static unsafe short set_mode(short mode, short force_use, int[] in_use)
        {
            UnmanagedMemory um = new UnmanagedMemory();
            // Four bytes per int: a 32-entry array asks for 128 bytes.
            int* ptrData = (int*)um.Allocate(4 * in_use.Length);
            // Keeps the buffer's start because ptrData walks forward during the copy and ends one
            // past the last element. Passing ptrData would hand the library the wrong address.
            int* ptrStart = ptrData;
            for (int i = 0; i < in_use.Length; i++)
            {
                *ptrData = in_use[i];
                ptrData++;
            }
            short res = set_mode(mode, force_use, ptrStart);
            // Freed immediately after the call returns, so the pointer is valid only for the
            // duration of the call.
            um.FreeAll();
            return res;
        }

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_mode")]
        public static extern short get_mode();

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_error_string")]
        private static extern short get_error_string(short error_id, StringBuilder dest_string, short max_length);
        /// <summary>
        /// Allocates a 256-character StringBuilder and passes the same 256 as max_length, so the
        /// library is never told it has more room than the builder provides. The builder is
        /// marshalled as a writable ANSI buffer, and its text is returned.
        /// </summary>
        public static string get_error_string(short error_id)
        {
            try
            {
                StringBuilder sb = new StringBuilder(256);
                short res = get_error_string(error_id, sb, 256);
                return sb.ToString();
            }
            catch (Exception)
            {
                // Any exception from the native call, for instance when the DLL or entry point
                // cannot be loaded, becomes an empty return value instead of propagating.
                return "";
            }
        }

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_read_parameters_from_inifile")]
        public static extern short read_parameters_from_inifile(ref SPCdata data, StringBuilder inifile);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_save_parameters_to_inifile")]
        public static extern short save_parameters_to_inifile(ref SPCdata data, StringBuilder dest_inifile, StringBuilder source_inifile, int with_comments);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_save_data_to_sdtfile")]
        public static extern short save_data_to_sdtfile(short mod_no, ref ushort data_buf, ulong bytes_no, StringBuilder sdt_file);

        /**********************************************************************
         / parameter structures for the different FiFo streams
         / initStructure
         / contains information about the state of the FiFo stream
         /********************************************************************/
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PhotStreamInfo
        {
            /// <summary>
            /// Packed record that get_phot_stream_info fills by ref. The seven leading fields take
            /// 16 bytes, so base_name starts at byte 16 and cur_name at 280. With ANSI marshalling
            /// each inline name buffer is 264 bytes, which places first_no at byte 544. Every later
            /// offset depends on that buffer size.
            /// </summary>
            public short fifo_type;
            public short stream_type;
            public int mt_clock;
            public short rout_chan;
            public short what_to_read;
            public short no_of_files;
            public short no_of_ready_files;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 264)]
            public string base_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 264)]
            public string cur_name;
            public short first_no;
            public short cur_no;
            public int fifo_overruns;
            public ulong stream_size;
            public ulong cur_stream_offs;
            public ulong cur_file_offs;
            public ulong invalid_phot;
            public ulong read_photons;
            public ulong read_0_mark;
            public ulong read_1_mark;
            public ulong read_2_mark;
            public ulong read_3_mark;
            public uint start01_offs;

            public short no_of_buf;
            public short no_of_ready_buf;
            public uint cur_buf_offs;

            public uint start_OR_mask;
            public uint start_AND_mask;
            public uint stop_OR_mask;
            public uint stop_AND_mask;

            public short start_found;
            public short stop_reached;
            public double start_time;
            public double stop_time;
            public double curr_time;
            public uint start_found_chan;
            public uint stop_found_chan;
        };

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_init_phot_stream")]
        public static extern short init_phot_stream(short fifo_type, StringBuilder spc_file, short files_to_use, short stream_type,
            short what_to_read);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_close_phot_stream")]
        public static extern short close_phot_stream(short stream_hndl);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_phot_stream_info")]
        public static extern short get_phot_stream_info(short stream_hndl, ref PhotStreamInfo stream_info);

        /***********************************************************
         / Photon data record
         / and used functions
         /********************************************************/

        /* Bits set in the flags record by the resp. functions */
        public enum PhotonFlags
        {
            /// <summary>
            /// Flag bits for the flags field of a photon record. ANY_MARK sums the four mark bits
            /// to 0xF000, and NOT_PHOTON adds INV_PH for 0xF001. FI_OVR (0x02) is in neither, so a
            /// record with only that bit still passes a (flags &amp; NOT_PHOTON) == 0 test. Cast
            /// the enum to int when masking the ushort field.
            /// </summary>
            INV_PH = 0x01,
            FI_OVR = 0x02,

            MARK_0 = 0x1000,
            MARK_1 = 0x2000,
            MARK_2 = 0x4000,
            MARK_3 = 0x8000,

            /// <summary>
            /// P_MARK, L_MARK, F_MARK and R_MARK are aliases of MARK_0 to MARK_3, so ToString may
            /// print either name for the same bit.
            /// </summary>
            P_MARK = MARK_0,
            L_MARK = MARK_1,
            F_MARK = MARK_2,
            R_MARK = MARK_3,
            ANY_MARK = (MARK_0 + MARK_1 + MARK_2 + MARK_3),

            NOT_PHOTON = (INV_PH + ANY_MARK)
        };

        /* Record returned by get_photon for FIFO modes{ */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PhotInfo
        {
            /// <summary>
            /// Packed to 14 bytes: two uints, then three ushorts, with no padding.
            /// </summary>
            public uint mtime_lo;
            public uint mtime_hi;
            public ushort micro_time;
            public ushort rout_chan;
            public ushort flags;
        };

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_photon")]
        public static extern short get_photon(short stream_hndl, ref PhotInfo phot_info);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_detector_info")]
        public static extern short get_detector_info(short previous_type, ref short det_type, StringBuilder fname);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_convert_dpc_raw_data")]
        public static extern short convert_dpc_raw_data(short tdc1_stream_hndl, short tdc2_stream_hndl, short init, StringBuilder spc_file, int max_per_call);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_fifo_init_vars")]
        public static extern short get_fifo_init_vars(short mod_no, ref short fifo_type, ref short stream_type,
             ref int mt_clock, ref uint spc_header);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_init_buf_stream")]
        public static extern short init_buf_stream(short fifo_type, short stream_type, short what_to_read, int mt_clock,
             uint start01_offs);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_add_data_to_stream")]
        public static extern short add_data_to_stream(short stream_hndl, IntPtr buffer, uint bytes_no);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_read_fifo_to_stream")]
        public static extern short read_fifo_to_stream(short stream_hndl, short mod_no, ref ulong count);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_data_from_stream")]
        public static extern short get_data_from_stream(short stream_hndl, IntPtr data_buf, ref ulong count);

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PhotInfo64
        {
            /// <summary>
            /// Also 14 bytes with Pack = 1: a single 64-bit mtime followed by the same three
            /// ushorts. Because every field is a primitive, an array of these passed by its first
            /// element is pinned and read by the library with a 14-byte stride.
            /// </summary>
            public ulong mtime;
            public ushort micro_time;
            public ushort rout_chan;
            public ushort flags;
        };

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_photons_from_stream")]
        public static extern short get_photons_from_stream(short stream_hndl, ref PhotInfo64 phot_info, ref int phot_no);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_stream_start_condition")]
        public static extern short stream_start_condition(short stream_hndl, double start_time, uint start_OR_mask, uint start_AND_mask);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_stream_stop_condition")]
        public static extern short stream_stop_condition(short stream_hndl, double stop_time, uint stop_OR_mask, uint stop_AND_mask);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_stream_reset")]
        public static extern short stream_reset(short stream_hndl);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_stream_buffer_size")]
        public static extern short get_stream_buffer_size(short stream_hndl, ushort buf_no, ref uint buf_size);

        [DllImport("spcm64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SPCstd_get_buffer_from_stream")]
        public static extern short get_buffer_from_stream(short stream_hndl, ushort buf_no, ref uint buf_size,
                                            StringBuilder data_buf, short free_buf);
        /*********************************************************************
        / struct for holding memory specific module parameters
        /********************************************************************/
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SPCMemConfig
        {
            /// <summary>
            /// Five packed ints, 20 bytes, written by configure_memory through its ref argument.
            /// </summary>
            public int max_block_no;
            public int blocks_per_frame;
            public int frames_per_page; /*this value does not contain SCAN-RETRACE */
            public int maxpage;
            public int block_length;
        }
    }
}
