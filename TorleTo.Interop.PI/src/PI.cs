/*
 * Declares the structs and enums that mirror a native library's data layouts, so values can be
 * marshaled by P/Invoke between managed and unmanaged memory. Each struct is laid out
 * sequentially, so field order and the MarshalAs sizes fix the byte offsets that the native side
 * expects. Enumerations travel as 4-byte integers. Variable-length data is not copied inline: it
 * is carried as an IntPtr to native memory plus a count of elements, and reading those elements is
 * left to the code that receives the struct.
 */
using System;
using System.Runtime.InteropServices;
namespace TorleTo.Interop.PI
{
	/// <summary>
	/// Its layout is sequential, which is the default for C# structs. With the default ANSI
	/// character set, the two enums take 4 bytes each and the serial number takes a 64-byte inline
	/// buffer, 72 bytes in all. A serial number longer than 63 characters is cut off so that the
	/// terminator fits.
	/// </summary>
	public struct AccessoryIDStruct
	{
		//Declaring one parameter of the structure as Model structure that is Enumeration.
		[MarshalAs(UnmanagedType.I4)]
		public Model model;
		// Declaring one parameter of the structure as ComputerInterface structure that is Enumeration.
		[MarshalAs(UnmanagedType.I4)]
		public ComputerInterface computerInterface;
		//Declaring one parameter of the structure as a String.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public String serialNumber;
    }
    /// <summary>
    /// Pack = 16 only caps alignment, so every field keeps its natural alignment; it does not pad
    /// each field out to 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 16)]
    public struct CollectionConstraintStruct
	{
        [MarshalAs(UnmanagedType.I4)]
		public ConstraintScope	scope;
        [MarshalAs(UnmanagedType.I4)]
        public ConstraintSeverity severity;
        /// <summary>
        /// ByValArray with SizeConst = 1 embeds exactly one double inline, so this struct carries a
        /// single value whatever valueCount says.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
		public double[]			valuesArray;
        [MarshalAs(UnmanagedType.I4)]
		public int              valueCount;
	}
	/// <summary>
	/// Numbering starts at 1, so default(ComputerInterface), which is 0, matches no named member;
	/// the same holds for every enum here except DynamicsMask.
	/// </summary>
	public enum ComputerInterface : int
    {
        USB2 = 1 ,
        IEEE_1394A = 2,
        GigE = 3,
        USB3 = 4,
        Coaxpress12 = 5,
    }
	public enum ConstraintCategory : int
	{
		LoosestError	= 1,
		TightestError	= 2,
		Tightest		= 3,
	}
	public enum ConstraintScope : int
	{
		Independent = 1,
		Dependent   = 2,
	}
	public enum ConstraintSeverity : int
	{
		Error	= 1,
		Warning = 2,
	}
	public enum ConstraintType : int
	{
		None                = 1,
		Range               = 2,
		Collector           = 3,
		RegionOfInterest    = 4,
		Pulse               = 5,
		Modulation          = 6,
	}
	/// <summary>
	/// Both strings are 64-byte inline buffers, giving 4 + 4 + 64 + 64 = 136 bytes under ANSI;
	/// field order must match the native struct exactly.
	/// </summary>
	public struct DeviceIdStruct
	{
		//Declaring one parameter of the structure as Model structure that is Enumeration.
		[MarshalAs(UnmanagedType.I4)]
		public Model model;
		// Declaring one parameter of the structure as ComputerInterface structure that is Enumeration.
		[MarshalAs(UnmanagedType.I4)]
		public ComputerInterface ComputerInterface;
		//Declaring one parameter of the structure as a String.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public String sensorName;
		//Declaring one parameter of the structure as a String.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public String serialNumber;
    }
	public enum DiscoveryAction : int
	{
		Found   = 1,
		Lost    = 2,
        Faulted = 3,
	}
	/// <summary>
	/// Each member is a distinct bit, so members can be OR-ed together; for example Value |
	/// Constraint is 1 + 8 = 9, and None (0) means no bits set.
	/// </summary>
	public enum DynamicsMask : int
	{
		None				= 0,
		Value
                    			= 1 << 0,
        ValueAccess
                    			= 1 << 1,
        IsRelevant
            				= 1 << 2,
        Constraint
            				= 1 << 3,
	}
    /// <summary>
    /// The name buffer holds up to 63 characters and the detail buffer up to 255, each keeping one
    /// slot for the terminator.
    /// </summary>
    public struct FirmwareDetailStruct
    {
        //Declaring one parameter of the structure as a String.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public String name;
        //Declaring one parameter of the structure as a String.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public String detail;
    }
    public enum HandleType : int
	{
		CameraDevice 	= 1,
		CameraModel	    = 2,
		EMCalibration	= 3,
        Accessory	    = 4,
		ReadOnlyHandle  = 5,
	}
    /// <summary>
    /// memorySize is fixed at 8 bytes while the memory pointer follows the process bitness, so the
    /// struct is 12 bytes in a 32-bit process and 16 in a 64-bit one.
    /// </summary>
    public struct InteropAcquisitionBufferStruct
	{
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr memory;
		[MarshalAs(UnmanagedType.I8)]
        public Int64 memorySize;
    }
    /// <summary>
    /// Two 4-byte fields followed by an 8-byte double give 16 bytes with no padding, because the
    /// double already starts at offset 8.
    /// </summary>
    public struct InteropAcquisitionStatusDataStruct
	{
		[MarshalAs(UnmanagedType.I4)]
		public Int32 running;
		[MarshalAs(UnmanagedType.I4)]
        public PicamAcquisitionErrorMask errors;
		[MarshalAs(UnmanagedType.R8)]
        public Double ReadoutRate;
    }
    [StructLayout(LayoutKind.Sequential, Pack=16)]
    public struct InteropCollectionConstraintStructs
	{
        /// <summary>
        /// U4 and I4 are both 4 bytes, so using U4 here keeps the same offsets as the I4 fields in
        /// the other constraint structs.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]        
        public ConstraintScope	scope;
        [MarshalAs(UnmanagedType.U4)]
		public ConstraintSeverity severity;
		/// <summary>
		/// Unlike CollectionConstraintStruct, the values are not inline here; only the address and
		/// valueCount are marshaled, and the doubles stay in native memory.
		/// </summary>
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr	valuesArray;
        [MarshalAs(UnmanagedType.I4)]
		public int              valueCount;
	}
    /// <summary>
    /// failedDependentParameterArray points to failedDependentParameterCount elements, which are
    /// presumably laid out as InteropFailedDependentParameter; only the pointer is copied.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 16)]
    public struct InteropDependentValidationResult
	{
        [MarshalAs(UnmanagedType.I4)]
        public Int32    isValid;
        [MarshalAs(UnmanagedType.I4)]
        public ParameterName constrainingParameter;
        [MarshalAs(UnmanagedType.SysInt)]
		public IntPtr   failedDependentParameterArray;
        [MarshalAs(UnmanagedType.I4)]
		public System.Int32 failedDependentParameterCount;
	}
    /// <summary>
    /// ResultsArray and ResultCount form a pointer and element count pair; isValid is a plain
    /// 4-byte integer, not a marshaled bool.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 16)]
    public struct InteropDependentValidationResults
	{
        [MarshalAs(UnmanagedType.I4)]
		public Int32    isValid;
        [MarshalAs(UnmanagedType.SysInt)]
		public IntPtr   ResultsArray;
        [MarshalAs(UnmanagedType.I4)]
		public System.Int32 ResultCount;
	}
    /// <summary>
    /// Both scopes are raw addresses, so the native data they point to is not copied when this
    /// struct is marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 16)]
    public struct InteropFailedDependentParameter
	{
        [MarshalAs(UnmanagedType.I4)]
        public ParameterName failedParameterId;
        [MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr failedErrorScope;
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr failedWarningScope;
	}	
	public enum InteropNvramSection : int
	{
		General						= 1,
		FactoryTables				= 2,
		Absolute					= 3,
		Control						= 4,
		Code						= 5,
		FactoryTablesFooter			= 6,
		EMGainCalibrationTables	    = 7,
		CameraInformation			= 8,
		IntrapixelCodes				= 9,
		TimingGeneratorCalibrationTables	  = 10,
		SubNanosecondCalibrationTables		  = 11,
		DefectTables						  = 12,
		RFModulationCalibrationTables		  = 13,
		SpectrographInformation				  = 14,
		Identification						  = 15,
		ManufacturingInformation			  = 16,
		StarDefectMaps						  = 17,
	}	
    /// <summary>
    /// readout_count is fixed at 8 bytes, while initial_readout changes size with the process
    /// bitness.
    /// </summary>
    public struct InteropPicamAvailableDataStruct
	{
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr 		initial_readout;
		[MarshalAs(UnmanagedType.I8)]
        public long             			readout_count;
	}
    /// <summary>
    /// The two strings are 64 and 512 bytes inline under ANSI. group_ids_array is only an address,
    /// and group_ids_count gives how many entries it holds.
    /// </summary>
    public struct InteropPicamDiagnostic
	{
		[MarshalAs(UnmanagedType.I4)]
		public Int32 				id;
		//Declaring one parameter of the structure as a String.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public String name;
		//Declaring one parameter of the structure as a String.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
		public String description;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 				type;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 				access;
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr group_ids_array;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 group_ids_count;
	}    
    public struct InteropPicamDiagnosticItem
	{
		[MarshalAs(UnmanagedType.I4)]
		public Int32 id;
		//Declaring one parameter of the structure as a String.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public String name;
		//Declaring one parameter of the structure as a String.
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
		public String description;
	}
    public struct InteropPicamModulation
	{
		[MarshalAs(UnmanagedType.R8)]
        public Double duration;
		[MarshalAs(UnmanagedType.R8)]
        public Double frequency;
		[MarshalAs(UnmanagedType.R8)]
        public Double phase;
		[MarshalAs(UnmanagedType.R8)]
        public Double output_signal_frequency;
	}
    /// <summary>
    /// modulation_array holds modulation_count entries, presumably laid out as
    /// InteropPicamModulation; they stay in native memory.
    /// </summary>
    public struct InteropPicamModulations
	{
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr		modulation_array;
		[MarshalAs(UnmanagedType.I4)]
		public Int32					modulation_count;
	}
    /// <summary>
    /// The four range constraints are embedded by value, one after another, and each one carries
    /// its own pointer and count pairs.
    /// </summary>
    public struct InteropPicamModulationsConstraint
	{
        [MarshalAs(UnmanagedType.I4)]
		public ConstraintScope	scope;
        [MarshalAs(UnmanagedType.I4)]
		public ConstraintSeverity severity;
		[MarshalAs(UnmanagedType.I4)]
		public System.Int32          emptySet;
		[MarshalAs(UnmanagedType.I4)]
		public System.Int32          maximum_modulation_count;
		[MarshalAs(UnmanagedType.Struct)]
		public InteropRangeConstraint duration_constraint;
		[MarshalAs(UnmanagedType.Struct)]
		public InteropRangeConstraint frequency_constraint;
		[MarshalAs(UnmanagedType.Struct)]
		public InteropRangeConstraint phase_constraint;
		[MarshalAs(UnmanagedType.Struct)]
		public InteropRangeConstraint output_signal_frequency_constraint;
	}	
    /// <summary>
    /// This struct has no MarshalAs attributes, so the defaults apply: a pointer-sized address
    /// followed by a 4-byte count.
    /// </summary>
    public struct InteropPicamStatusPurview
    {
        public System.IntPtr      valuesArray;
        public int                valueCount;
    }
    /// <summary>
    /// This struct holds three independent pointer and count pairs, one each for column, row and
    /// point defects; any count may be zero.
    /// </summary>
    public struct InteropPixelDefectMap
	{
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr columnDefects;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 columnDefectCount;
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr rowDefects;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 rowDefectCount;
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr pointDefects;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 pointDefectCount;
	}
    /// <summary>
    /// delayConstraint and widthConstraint are embedded by value, so this struct's size includes
    /// both range structs in full.
    /// </summary>
    public struct InteropPulseConstraint
	{
        [MarshalAs(UnmanagedType.I4)]
        public ConstraintScope	scope;
        [MarshalAs(UnmanagedType.I4)]
		public ConstraintSeverity severity;
		[MarshalAs(UnmanagedType.I4)]
		public System.Int32          emptySet;
		[MarshalAs(UnmanagedType.Struct)]
        public InteropRangeConstraint delayConstraint;
		[MarshalAs(UnmanagedType.Struct)]
        public InteropRangeConstraint widthConstraint;
        [MarshalAs(UnmanagedType.R8)]
		public double minDuration;
        [MarshalAs(UnmanagedType.R8)]
        public double maxDuration;
	}
    public struct InteropPulseStruct
	{
		[MarshalAs(UnmanagedType.R8)]
		public double delay;
		[MarshalAs(UnmanagedType.R8)]
        public double width;

    }
    /// <summary>
    /// On a 64-bit process, three 4-byte fields end at 12, so minimum is padded to offset 16. The
    /// doubles end at 40, then excludedValues runs 40–48 and its count 48–52. outlyingValues is
    /// padded to 56, and its count ends at 68, which is rounded up to a 72-byte size.
    /// </summary>
    public struct InteropRangeConstraint
	{
        [MarshalAs(UnmanagedType.I4)]
        public ConstraintScope	scope;
        [MarshalAs(UnmanagedType.I4)]
		public ConstraintSeverity severity;
		[MarshalAs(UnmanagedType.I4)]
		public System.Int32          emptySet;
        [MarshalAs(UnmanagedType.R8)]
		public double           minimum;
        [MarshalAs(UnmanagedType.R8)]
		public double           maximum;
        [MarshalAs(UnmanagedType.R8)]
		public double           increment;
        [MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr	excludedValues;
		[MarshalAs(UnmanagedType.I4)]
		public System.Int32          excludedValueCount;
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr	outlyingValues;
		[MarshalAs(UnmanagedType.I4)]
		public System.Int32          outlyingValueCount;
	}
    public struct InteropRegionOfInterestStruct
	{
        [MarshalAs(UnmanagedType.I4)]
		public Int32 serialOffset;
        [MarshalAs(UnmanagedType.I4)]
		public Int32 serialLength;
        [MarshalAs(UnmanagedType.I4)]
		public Int32 serialBinning;
        [MarshalAs(UnmanagedType.I4)]
		public Int32 parallelOffset;
        [MarshalAs(UnmanagedType.I4)]
		public Int32 parallelLength;
        [MarshalAs(UnmanagedType.I4)]
		public Int32 parallelBinning;
	}
    /// <summary>
    /// Offset and length limits are embedded by value, while the binning limits for each axis are
    /// only a pointer and a count.
    /// </summary>
    public struct InteropRegionsOfInterestConstraint
	{
        [MarshalAs(UnmanagedType.I4)]
        public ConstraintScope	scope;
        [MarshalAs(UnmanagedType.I4)]
		public ConstraintSeverity severity;
		[MarshalAs(UnmanagedType.I4)]
		public System.Int32          emptySet;
        [MarshalAs(UnmanagedType.I4)]
		public InteropConstraints.RoisConstraintRulesMask rules;
        [MarshalAs(UnmanagedType.I4)]
		public System.Int32          maxroiCount;
        [MarshalAs(UnmanagedType.Struct)]
		public RangeConstraintStruct serialOffsetConstraint;
        [MarshalAs(UnmanagedType.Struct)]
		public RangeConstraintStruct serialLengthConstraint;
        [MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr	serialBinningLimitsArray;
        [MarshalAs(UnmanagedType.I4)]
		public System.Int32          serialBinningLimitsCount;
		[MarshalAs(UnmanagedType.Struct)]
		public RangeConstraintStruct      parallelOffsetConstraint;
		[MarshalAs(UnmanagedType.Struct)]
		public RangeConstraintStruct      parallelLengthConstraint;
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr      parallelBinningLimitsArray;
		[MarshalAs(UnmanagedType.I4)]
		public System.Int32          parallelBinningLimitsCount;
	}	
	public struct InteropRegionsOfInterestStructs
	{
		/// <summary>
		/// This field shares its name with the struct type InteropRegionOfInterestStruct; it is a
		/// pointer to count region entries.
		/// </summary>
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr    InteropRegionOfInterestStruct;
		[MarshalAs(UnmanagedType.I4)]
		public System.Int32            count;
	}
    public enum InteropRegisterLogType : int
 	{
		Buffered	= 1,
		RealTime	= 2,
		Dump		= 3,
	}
    /// <summary>
    /// starDefects holds starDefectCount entries that live in native memory; id is marshaled as a
    /// 4-byte int.
    /// </summary>
    public struct InteropStarDefectMap
	{
		[MarshalAs(UnmanagedType.I4)]
		public int id;
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr starDefects;
		[MarshalAs(UnmanagedType.I4)]
		public int starDefectCount;
	}
    /// <summary>
    /// Every pointer here refers to native data. errorCount and warningCount size the arrays behind
    /// errorParameterId and warningParameterId.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 16)]
    public struct InteropValidationResult
	{
        [MarshalAs(UnmanagedType.I4)]
        public Int32    isValid;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr   failedParameterId;
        [MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr failedErrorScope;
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr failedWarningScope;
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr errorParameterId;
		[MarshalAs(UnmanagedType.I4)]
        public Int32    errorCount;
		[MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr warningParameterId;
		[MarshalAs(UnmanagedType.I4)]
        public Int32    warningCount;
	}
    /// <summary>
    /// resultArray holds resultCount entries, presumably laid out as InteropValidationResult; the
    /// top-level isValid is stored separately from each entry's own isValid.
    /// </summary>
    public struct InteropValidationResults
	{
        [MarshalAs(UnmanagedType.I4)]
		public Int32    isValid;
        [MarshalAs(UnmanagedType.SysInt)]
		public System.IntPtr     resultArray;
		[MarshalAs(UnmanagedType.I4)]
        public Int32    resultCount;
	}
    
}
