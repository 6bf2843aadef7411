using System;
using System.Text;
using System.Runtime.InteropServices;


namespace DetectorZenvaLia
{
    /// <summary>
    /// Static bindings to dcc64.dll for both the card (DCCstd_*) and USB (DCCUSBstd_*) variants;
    /// each call returns a short status where OK (0) means success.
    /// </summary>
    public class DCC
    {

        #region DCC Constants and Dllimports

        /// <summary>
        /// All imports resolve against this 64-bit library, so the process must run as 64-bit.
        /// </summary>
        private const string dllName = "dcc64.dll";


        /// <summary>
        /// Constant values and declarations of function exported by dcc64.dll
        /// </summary>
        public const int MAX_NO_OF_DCC = 8;			// Max. number of DCC modules
        public const int MAX_NO_OF_DCCUSB = 4;			// Max. number of DCC modules



        public const int OK = 0;					// No error

        /// <summary>
        /// Values for Set_mode
        /// </summary>
        public const int DCC_HARD = 0;
        public const int DCC_SIMUL100 = 100;

        public const int DCC_SIMULUSB = 200;

        /// <summary>
        /// Values for Get_mode
        /// </summary>
        public const int M_WRONG_TYPE = -1;		// Software and module are not compatible 
        public const int M_DCC100 = 100;			// DCC-24/100 in use	
        public const int M_DCCUSB = 200;			// DCC-100-USB in use 


		/// <summary>
		/// Values for Get_init_status
		/// </summary>
		public const int INIT_DCC_OK = 0;			// initialized		
   	    /// <summary>
   	    /// The init status values are zero or negative; anything below INIT_DCC_OK tells why the
   	    /// module could not be opened.
   	    /// </summary>
   	    public const int INIT_DCC_NOT_DONE =      -1	;  // not done (module not found or simulations mode)               
  	    public const int INIT_DCC_WRONG_EEP_CHKSUM = -2;	// EEPROM - checksum wrong        
  	    public const int INIT_DCC_CANT_OPEN_PCI_CARD = -3;  	// cannot open bridge card        
  	    public const int INIT_DCC_MOD_IN_USE		= -4;   	// module already in use          
  	    public const int INIT_DCC_WRONG_LICENSE	= -5;	   // license is incompatible        
  	    public const int INIT_DCC_NO_LICENSE 	= -6;   	// key exists, but license empty  
  	    public const int INIT_DCC_LICENSE_NOT_VALID = -7;  // license found but not valid   
  	    public const int INIT_DCC_LICENSE_DATE_EXP  = -8;  // license valid, but exp. date  
  	    public const int INIT_DCC_CANT_OPEN_USB   = -9;   	// cannot open USB virt com port  



        /// <summary>
        /// Errors
        /// </summary>
        public enum DCC_ERRORS
        {
            DCC_NONE = 0,			//	no error
            DCC_OPEN_FILE,			//	Can't open dcc.ini file
            DCC_FILE_NVALID,		//	Wrong dcc.ini file content
            DCC_MEM_ALLOC,			//	Can't allocate memory
            DCC_READ_STR,			//	Can't read string from dcc.ini
            DCC_NO_ACT_MOD,			//	No DCC-8/5_P4 module found
            DCC_MOD_NO,				//	invalid module number
            DCC_NOT_INIT,			//	DCC not initialized
            DCC_NOT_ACTIVE,			//	module not active
            DCC_IN_USE,				//	module already in use
            DCC_EEPROM_READ,		//	can't read from EEPROM
            DCC_EEPROM_WRITE,		//	can't write to  EEPROM
            DCC_EEP_CHKSUM,			//	EEPROM - checksum wrong
            DCC_EEP_WR_DIS,			//	EEPROM - write operations disabled
            DCC_BAD_PAR_ID,			//	invalid parameter ID
            DCC_BAD_PAR_VAL,		//	invalid parameter value
            DCC_WINDRV_ERR,			// Error in windrvr.dll
            DCC_ERR_ID,				// Undefined error id in DCC_ERROR_TABLE
            DCC_WRONG_LICENSE,		// Wrong license in module
            DCC_NO_LICENSE,			// No license in module
            DCC_LICENSE_NOT_VALID,	// License not valid
            DCC_LICENSE_DATE_EXP,	// Valid licence but expired
            DCC_NO_USB_MOD,		    // No DCC-USB module found
            DCC_CONNECT_USB_MOD,	// Error for DCCUSBstd_reconnect
            DCC_ERR_USB				// USB communication error

        };

        /// <summary>
        /// Parameter IDs for DCC get_xxx set_xxx
        /// </summary>
        public enum DCC_PARAMETERS
        {
            /// <summary>
            /// The numbering differs from DCCUSB_PARAMETERS, so an ID from one enum must never be
            /// passed to the other variant's calls.
            /// </summary>
            DCC_ACTIVE = 0,	    // module activated by jumper: yes / no
            PCI_BUS_NO = 1, 	// PCI bus no       (read only)    
            C1_P5V = 2,	    // connector 1 +5V enable / disable
            C1_M5V = 3,	    // connector 1 -5V enable / disable
            C1_P12V = 4,	    // connector 1 +12V enable / disable
            /// <summary>
            /// FLOAT entries carry an analog value; the others carry 0 or 1 as a float, and the
            /// digout carries a byte value.
            /// </summary>
            C1_GAIN_HV = 5,	    // connector 1 gain HV  (FLOAT)
            C2_P5V = 6,	    // connector 2 +5V enable / disable
            C2_M5V = 7,	    // connector 2 -5V enable / disable
            C2_P12V = 8,	    // connector 2 +12V enable / disable
            C2_DIGOUT = 9,	    // connector 2 digout 00...FF (hex)
            C3_COOLING = 10,	// connector 3 cooling enable / disable
            C3_COOLVOLT = 11,	// connector 3 cooling voltage (FLOAT)
            C3_COOLCURR = 12,	// connector 3 current limit (FLOAT)
            C3_GAIN_HV = 13,	// connector 3 gain HV (FLOAT)
            C3_P5V = 14,	// connector 3 +5V enable / disable
            C3_M5V = 15,	// connector 3 -5V enable / disable
            C3_P12V = 16	// connector 3 +12V enable / disable
        };


        /// <summary>
        /// Parameter IDs for DCCUSB get_xxx set_xxx
        /// </summary>
        public enum DCCUSB_PARAMETERS
        {
            /// <summary>
            /// Starts at 0 implicitly, so C1U_P5V = 1 follows on without a gap.
            /// </summary>
            DCCUSB_ACTIVE,		//	module activated by jumper: yes / no

            C1U_P5V = 1,		//	connector 1 +5V enable / disable
            C1U_M5V = 2,		//	connector 1 -5V enable / disable
            C1U_P12V = 3,		//	connector 1 +12V enable / disable
            C1U_GAIN_HV = 4,	//	connector 1 gain HV  (FLOAT)
            C1U_COOLING = 5,	//	connector 1 cooling enable / disable
            C1U_COOLVOLT = 6,	//	connector 1 cooling voltage (FLOAT)
            C1U_COOLCURR = 7,	//	connector 1 current limit (FLOAT)

            C2U_P5V = 8,		//	connector 2 +5V enable / disable
            C2U_M5V = 9,		//	connector 2 -5V enable / disable
            C2U_P12V = 10,		//	connector 2 +12V enable / disable
            C2U_GAIN_HV = 11,	//	connector 2 gain HV  (FLOAT)
            C2U_COOLING = 12,	//	connector 2 cooling enable / disable
            C2U_COOLVOLT = 13,	//	connector 2 cooling voltage (FLOAT)
            C2U_COOLCURR = 14,	//	connector 2 current limit (FLOAT)

            C3U_P5V = 15,		//	connector 3 +5V enable / disable
            C3U_M5V = 16,		//	connector 3 -5V enable / disable
            C3U_P12V = 17,		//	connector 3 +12V enable / disable
            C3U_GAIN_HV = 18,	//	connector 3 gain HV  (FLOAT)
            C3U_COOLING = 19,	//	connector 3 cooling enable / disable
            C3U_COOLVOLT = 20,	//	connector 3 cooling voltage (FLOAT)
            C3U_COOLCURR = 21,	//	connector 3 current limit (FLOAT)

            C4U_P5V = 22,		//	connector 4 +5V enable / disable
            C4U_M5V = 23,		//	connector 4 -5V enable / disable
            C4U_P12V = 24,		//	connector 4 +12V enable / disable
            C4U_GAIN_HV = 25,	//	connector 4 gain HV  (FLOAT)
            C4U_COOLING = 26,	//	connector 4 cooling enable / disable
            C4U_COOLVOLT = 27,	//	connector 4 cooling voltage (FLOAT)
            C4U_COOLCURR = 28,	//	connector 4 current limit (FLOAT)

            C5U_DIGOUT = 29	    //	connector 5 digout 00...FF (hex)

        };


        /// <summary>
        /// Field order and types must match the native struct, since it is passed by ref to
        /// USB_get_parameters and USB_set_parameters; reordering would shift every value.
        /// </summary>
        public struct DCCUSBdata
        {
            public short c1_p5V;        	//	 Connector 1 +5V enable / disable
            public short c1_m5V;	    //	 Connector 1 -5V enable / disable	
            public short c1_p12V;       	//	 Connector 1 +12V enable / disable
            public short c1_cooling;	//	 Connector 1 cooling enable / disable
            public float c1_gain_HV;	//	 Connector 1 gain HV 
            public float c1_coolVolt;	//	 Connector 1 cooling voltage 
            public float c1_coolCurr;	//	 Connector 1 current limit 

            public short c2_p5V;		//	 Connector 2 +5V enable / disable
            public short c2_m5V;		//	 Connector 2 -5V enable / disable
            public short c2_p12V;		//	 Connector 2 +12V enable / disable
            public short c2_cooling;	//	 Connector 2 cooling enable / disable
            public float c2_gain_HV;	//	 Connector 2 gain HV 
            public float c2_coolVolt;	//	 Connector 2 cooling voltage
            public float c2_coolCurr;	//	 Connector 2 current limit

            public short c3_p5V;		//	 Connector 3 +5V enable / disable
            public short c3_m5V;		//	 Connector 3 -5V enable / disable
            public short c3_p12V;		//	Connector 3 +12V enable / disable
            public short c3_cooling;	//	 Connector 3 cooling enable / disable
            public float c3_gain_HV;	//	 Connector 3 gain HV 
            public float c3_coolVolt;	//	 Connector 3 cooling voltage 
            public float c3_coolCurr;	//	 Connector 3 current limit 

            public short c4_p5V;		//	 Connector 4 +5V enable / disable
            public short c4_m5V;		//	 Connector 4 -5V enable / disable
            public short c4_p12V;		//	 Connector 4 +12V enable / disable
            public short c4_cooling;	//	 Connector 4 cooling enable / disable
            public float c4_gain_HV;	//	 Connector 4 gain HV 
            public float c4_coolVolt;	//	 Connector 4 cooling voltage
            public float c4_coolCurr;	//	 Connector 4 current limit 

            public short c5_digout;	//	 Connector 5 digital output

            public short active;		//	 module activated by jumper: yes / no
        };

        /// <summary>
        /// The field order here differs from DCCUSBdata and must match the card driver's own struct
        /// layout, not the parameter ID order.
        /// </summary>
        public struct DCCdata
        {
            public ushort base_adr;	   //	PC base address 

            public short active;		//	module activated by jumper: yes / no

		    /// <summary>
		    /// Connector 1 +5V enable / disable
		    /// </summary>
            public short c1_p5V;		

		    /// <summary>
		    /// Connector 1 -5V enable / disable
		    /// </summary>
            public short c1_m5V;

		    /// <summary>
		    /// Connector 1 Gain HV
		    /// </summary>
            public float c1_gain_HV;

		    /// <summary>
		    /// Connector 1 +12V enable / disable
		    /// </summary>
            public short c1_p12V;		

		    /// <summary>
		    /// Connector 2 +5V enable / disable
		    /// </summary>
            public short c2_p5V;

		    /// <summary>
		    /// Connector 2 -5V enable / disable
		    /// </summary>
            public short c2_m5V;

		    /// <summary>
		    /// Connector 2 +12V enable / disable
		    /// </summary>
            public short c2_p12V;		

		    /// <summary>
		    /// Connector 2 Digout
		    /// </summary>
            public short c2_digout;

		    /// <summary>
		    /// Connector 3 +5V enable / disable
		    /// </summary>
            public short c3_p5V;		

		    /// <summary>
		    /// Connector 3 -5V enable / disable	
		    /// </summary>
            public short c3_m5V;

		    /// <summary>
		    /// Connector 3 +12V enable / disable
		    /// </summary>
            public short c3_p12V;		

		    /// <summary>
		    /// Connector 3 cooling voltage 
		    /// </summary>
            public float c3_coolVolt;	

		    /// <summary>
		    /// Connector 3 current limit 
		    /// </summary>
            public float c3_coolCurr;	

		    /// <summary>
		    /// Connector 3 Gain HV
		    /// </summary>
            public float c3_gain_HV;
        
		    /// <summary>
		    /// Connector 3 cooling enable / disable
		    /// </summary>
            public short c3_cooling;	
        };

        #region struct DCCModInfo

        /// <summary>
        /// struct DCC module info
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DCCModInfo
        {
            public short module_type;	// 2 byte
            public short bus_number; 	// 2 byte
            public short slot_number; 	// 2 byte
            public short in_use;		// 2 byte
            public short init; 			// 2 byte
            public ushort base_adr;		// 2 byte
            /// <summary>
            /// ByValTStr with SizeConst 12 marshals a fixed 12-byte inline char buffer; with Pack =
            /// 1 this gives a 24-byte struct in total.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string serial_no;	// 12 byte
        }
        #endregion


        #region struct DCCUSBModInfo
        /// <summary>
        ///  struct DCCUSB module info
        ///  com_port instead of slot_number
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct DCCUSBModInfo 
		{
		 	public short module_type;	//	2 byte
        	public short com_port_no;	//	2 byte
		 	public short in_use;		// 2 byte
		 	public short init; 			// 2 byte
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=12)]
			public string serial_no;	// 12 byte

		} 
		#endregion
		
		#region DCCUSB eeprom data struct
        // DCCUSB eeprom data struct

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct DCCUSB_EEP_Data  
		{
        	/// <summary>
        	/// Each string occupies exactly 16 bytes inline, so the struct is 48 bytes; longer
        	/// strings are truncated when marshalled.
        	/// </summary>
        	[MarshalAs(UnmanagedType.ByValTStr, SizeConst=16)]
			public string module_type;	// 16 byte					// have to be byte-aligned!!!
			
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=16)]
			public string serial_no;	// 16 byte					// have to be byte-aligned!!!

        	[MarshalAs(UnmanagedType.ByValTStr, SizeConst=16)]
			public string date;			// 16 byte					// have to be byte-aligned!!!

		}; 
		#endregion
		
		#region DCC eeprom data struct
        /// <summary>
        /// DCC eeprom data struct
        /// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct DCC_EEP_Data  
		{
			/// <summary>
			/// Two 12-byte inline strings give a 24-byte struct for the card EEPROM.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=12)]
			public string serial_no;	// 12 byte

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=12)]
			public string date;			// 12 byte
		}; 
		#endregion


        #endregion

        //---------------------------------------

        #region DCC Functions (extern "C")

        // ------------------------- initialisation, mode  ----------------------
        [DllImport(dllName, CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe short DCCstd_init(char* ini_file);

        /// <summary>
        /// EntryPoint maps the short managed name to the exported DCCstd_ symbol; changing the
        /// string breaks binding at the first call.
        /// </summary>
        [DllImport(dllName, EntryPoint = "DCCstd_test_if_active", CallingConvention = CallingConvention.StdCall)]
        public static extern short test_if_active(short mod_no);

        [DllImport(dllName, EntryPoint = "DCCstd_get_init_status", CallingConvention = CallingConvention.StdCall)]
        public static extern short get_init_status(short mod_no, ref short ini_status);

        [DllImport(dllName, EntryPoint = "DCCstd_get_mode", CallingConvention = CallingConvention.StdCall)]
        public static extern short get_mode();

        /// <summary>
        /// Private raw form; callers use the int[] overload, which copies the array into unmanaged
        /// memory first.
        /// </summary>
        [DllImport(dllName, EntryPoint = "DCCstd_set_mode", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe short set_mode(short mode, short force_use, int* in_use);

        // ------------------------- module  ----------------------

        [DllImport(dllName, EntryPoint = "DCCstd_get_module_info", CallingConvention = CallingConvention.StdCall)]
        public static extern short get_module_info(short mod_no, ref DCCModInfo mod_info);


        [DllImport(dllName, EntryPoint = "DCCstd_get_error_string", CallingConvention = CallingConvention.StdCall)]
        private static extern short get_error_string(short error_id, StringBuilder dest_string, short max_length);


        // ------------------------- get/set single parameter  ----------------------

        [DllImport(dllName, EntryPoint = "DCCstd_get_parameter", CallingConvention = CallingConvention.StdCall)]
        public static extern short get_parameter(short mod_no, short par_id, ref float value);

        /// <summary>
        /// send_to_hard picks whether the value is only stored in the driver or also written to the
        /// module.
        /// </summary>
        [DllImport(dllName, EntryPoint = "DCCstd_set_parameter", CallingConvention = CallingConvention.StdCall)]
        public static extern short set_parameter(short mod_no, short par_id, short send_to_hard, float value);



        // ------------------------- get/set all parameter  ----------------------

        [DllImport(dllName, EntryPoint = "DCCstd_get_parameters", CallingConvention = CallingConvention.StdCall)]
        public static extern short get_parameters(short mod_no, ref DCCdata dccdata);

        [DllImport(dllName, EntryPoint = "DCCstd_set_parameters", CallingConvention = CallingConvention.StdCall)]
        public static extern short set_parameters(short mod_no, short send_to_hard, ref DCCdata dccdata);


        // ------------------------- eeprom  ----------------------

        [DllImport(dllName, EntryPoint = "DCCstd_get_eeprom_data", CallingConvention = CallingConvention.StdCall)]
        public static extern short get_eeprom_data(short mod_no, ref DCC_EEP_Data eep_data);

        /// <summary>
        /// write_enable gates the EEPROM write; DCC_EEP_WR_DIS is the error for writes that are
        /// disabled.
        /// </summary>
        [DllImport(dllName, EntryPoint = "DCCstd_write_eeprom_data", CallingConvention = CallingConvention.StdCall)]
        public static extern short write_eeprom_data(short mod_no, ushort write_enable, ref DCC_EEP_Data eep_data);


        // ------------------------- gain hv limits  ----------------------

        [DllImport(dllName, EntryPoint = "DCCstd_get_gain_HV_limit", CallingConvention = CallingConvention.StdCall)]
        public static extern short get_gain_HV_limit(short mod_no, short lim_id, ref short value);

        [DllImport(dllName, EntryPoint = "DCCstd_set_gain_HV_limit", CallingConvention = CallingConvention.StdCall)]
        public static extern short set_gain_HV_limit(short mod_no, short lim_id, ref short value);




        // ------------------------- overload and outputs  ----------------------

        [DllImport(dllName, EntryPoint = "DCCstd_enable_outputs", CallingConvention = CallingConvention.StdCall)]
        public static extern short enable_outputs(short mod_no, short enable);

        [DllImport(dllName, EntryPoint = "DCCstd_clear_overload", CallingConvention = CallingConvention.StdCall)]
        public static extern short clear_overload(short mod_no);

        [DllImport(dllName, EntryPoint = "DCCstd_get_overload_state", CallingConvention = CallingConvention.StdCall)]
        public static extern short get_overload_state(short mod_no, ref short state);

        [DllImport(dllName, EntryPoint = "DCCstd_get_curr_lmt_state", CallingConvention = CallingConvention.StdCall)]
        public static extern short get_curr_lmt_state(short mod_no, ref short state);




        /*******  USB routines  ************/
        [DllImport(dllName, EntryPoint = "DCCUSBstd_init", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe short USB_init(char* ini_file);

        [DllImport(dllName, EntryPoint = "DCCUSBstd_test_if_active", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_test_if_active(short mod_no);

        [DllImport(dllName, EntryPoint = "DCCUSBstd_get_init_status", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_get_init_status(short mod_no, ref short ini_status);

        [DllImport(dllName, EntryPoint = "DCCUSBstd_get_mode", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_get_mode();

        [DllImport(dllName, EntryPoint = "DCCUSBstd_set_mode", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_set_mode(short mode, ref short in_use);

        [DllImport(dllName, EntryPoint = "DCCUSBstd_reconnect", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_reconnect(short mod_no);

        // ------------------------- module  ----------------------

        [DllImport(dllName, EntryPoint = "DCCUSBstd_get_module_info", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_get_module_info(short mod_no, ref DCCUSBModInfo mod_info);

        /// <summary>
        /// Takes a raw float pointer, unlike the card variant's ref float, so callers need an
        /// unsafe context or a fixed local.
        /// </summary>
        [DllImport(dllName, EntryPoint = "DCCUSBstd_get_parameter", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe short USB_get_parameter(short mod_no, short par_id, float* value);

        [DllImport(dllName, EntryPoint = "DCCUSBstd_set_parameter", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_set_parameter(short mod_no, short par_id, short send_to_hard, float value);


        // ------------------------- get/set all parameter  ----------------------

        [DllImport(dllName, EntryPoint = "DCCUSBstd_get_parameters", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_get_parameters(short mod_no, ref DCCUSBdata dccdata);

        [DllImport(dllName, EntryPoint = "DCCUSBstd_set_parameters", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_set_parameters(short mod_no, short send_to_hard, ref DCCUSBdata dccdata);


        // ------------------------- eeprom  ----------------------

        [DllImport(dllName, EntryPoint = "DCCUSBstd_get_eeprom_data", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_get_eeprom_data(short mod_no, ref DCCUSB_EEP_Data eep_data);

        [DllImport(dllName, EntryPoint = "DCCUSBstd_write_eeprom_data", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_write_eeprom_data(short mod_no, ushort write_enable, ref DCCUSB_EEP_Data eep_data);


        // -------------------------  gain hv limits  ----------------------

        [DllImport(dllName, EntryPoint = "DCCUSBstd_get_gain_HV_limit", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_get_gain_HV_limit(short mod_no, short lim_id, ref short value);

        [DllImport(dllName, EntryPoint = "DCCUSBstd_set_gain_HV_limit", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_set_gain_HV_limit(short mod_no, short lim_id, ref short value);


        // -------------------------  overload and outputs  ----------------------

        [DllImport(dllName, EntryPoint = "DCCUSBstd_enable_outputs", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_enable_outputs(short mod_no, short con_no, short enable);

        [DllImport(dllName, EntryPoint = "DCCUSBstd_clear_overload", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_clear_overload(short mod_no, short ov_no);

        [DllImport(dllName, EntryPoint = "DCCUSBstd_get_overload_state", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_get_overload_state(short mod_no, ref short state);

        [DllImport(dllName, EntryPoint = "DCCUSBstd_get_curr_lmt_state", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_get_curr_lmt_state(short mod_no, ref short state);


        /*********************** close ***************************/

        [DllImport(dllName, EntryPoint = "DCCstd_close", CallingConvention = CallingConvention.StdCall)]
        public static extern short close();

        [DllImport(dllName, EntryPoint = "DCCUSBstd_close", CallingConvention = CallingConvention.StdCall)]
        public static extern short USB_close();

        #endregion

        #region wrapper DCC Functions

        /// <summary>
        /// The driver expects an 8-bit ANSI path, so the string is copied into HGlobal memory and
        /// cast; the finally block frees it even if the native call throws.
        /// </summary>
        public static unsafe short init(string ini_file)
        {
            IntPtr ptr = Marshal.StringToHGlobalAnsi(ini_file);
            try
            {
                return DCCstd_init((char*)(void*)ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Copies in_use into a contiguous unmanaged int buffer of 4 bytes per element; for
        /// example, 8 entries take 32 bytes. The native side reads the buffer, and it is freed
        /// right after the call returns.
        /// </summary>
        public static unsafe short set_mode(short mode, short force_use, int[] in_use)
        {
            UnmanagedMemory um = new UnmanagedMemory();
            int* ptrStart = (int*)(void*)um.Allocate(4 * in_use.Length);
            int* ptrUsed = ptrStart;
            short result;

            for (int i = 0; i < in_use.Length; i++)
            {
                *ptrUsed = in_use[i];
                ptrUsed++;
            }

            result = set_mode(mode, force_use, ptrStart);
            um.FreeAll();
            return result;
        }

        /// <summary>
        /// Fills a 1024-character buffer with the driver's text for error_id; the native return
        /// code is ignored, and any exception yields an empty string.
        /// </summary>
        public static string get_error_string(short error_id)
        {
            try
            {
                StringBuilder sb = new StringBuilder(1024);
                short dw_ret = get_error_string(error_id, sb, 1024);
                return sb.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

    }
}
