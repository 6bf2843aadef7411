/*
 * Declares option enums and fixed-layout structs that map binary spectrum file headers byte for
 * byte through interop marshaling. The SPC structs (Header, LOGSTC, SubHeader, SSFSTC) use
 * sequential layout with natural alignment. The SPE Calib struct uses Pack = 1, so its fields sit
 * without gaps. Strings are ByValTStr fields of fixed ANSI width, and nested blocks with an
 * explicit Size reserve opaque runs of bytes. Changing any field type, order or SizeConst
 * therefore shifts every later offset.
 */
using System;
using PeldaRa.Document;
using System.Runtime.InteropServices;
using System.Windows;

namespace PeldaRa.PlugIns.ImExport
{
    /// <summary>
    /// Members take the implicit values 0, 1 and 2 in declaration order, so inserting or reordering
    /// members changes any numeric value stored for them; the same holds for the other option enums
    /// below.
    /// </summary>
    public enum eNewLine
    {
        CR,
        LF,
        CRLF
    }

    public enum eSeparator
    {
        Semicolon,
        Comma,
        Tab,
        Space
    }

    public enum eValueFormat
    {
        Standard,
        FullPrecision,
        Scienific
    }

    public enum eFileOptions
    {
        OneFileForAllFrames,
        OneFilePerFrame
    }

    public enum eOrientation
    {
        Horizontal,
        Vertical
    }

    //***************************************
    //* SPC Memmap
    //***************************************
    public enum FTFLGS
    {
        /// <summary>
        /// Each member is a distinct single bit from 1 to 128, so any combination fits in one byte
        /// such as Header.ftflgs and can be built with bitwise OR, e.g. TMULTI | TXVALS = 4 + 128 =
        /// 132.
        /// </summary>
        TSPREC = 1,
        TCGRAM = 2,
        TMULTI = 4,
        TRANDM = 8,
        TORDRD = 16,
        TALABS = 32,
        TXYXYS = 64,
        TXVALS = 128
    }

    /// <summary>
    /// Codes run implicitly by position from 0 (XARB) to 30 (XHOURS), all within byte range as
    /// needed for byte fields like fxtype; inserting a member renumbers every later one.
    /// </summary>
    public enum XUnit
    {
        XARB,
        XWAVEN,
        XUMETR,
        XNMETR,
        XSECS,
        XMINUTS,
        XHERTZ,
        XKHERTZ,
        XMHERTZ,
        XMUNITS,
        XPPM,
        XDAYS,
        XYEARS,
        XRAMANS,
        XEV,
        ZTEXTL,
        XDIODE,
        XCHANL,
        XDEGRS,
        XDEGRF,
        XDEGRC,
        XDEGRK,
        XPOINT,
        XMSEC,
        XUSEC,
        XNSEC,
        XGHERTZ,
        XCM,
        XMETERS,
        XMMETR,
        XHOURS
    }

    /// <summary>
    /// With sequential layout and default alignment every field here falls on its natural boundary,
    /// so there are no padding gaps and the marshaled size is 512 bytes, e.g. fnpts at offset 4,
    /// ffirst at 8, fspare at 56, fcmnt at 88 and freserv at 325.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct Header
    {
        [MarshalAs(UnmanagedType.U1)]
        public byte ftflgs;
        [MarshalAs(UnmanagedType.U1)]
        public byte fversn;
        [MarshalAs(UnmanagedType.U1)]
        public byte fexper;
        [MarshalAs(UnmanagedType.U1)]
        public byte fexp;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 fnpts;
        [MarshalAs(UnmanagedType.R8)]
        public double ffirst;
        [MarshalAs(UnmanagedType.R8)]
        public double flast;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 fnsub;
        [MarshalAs(UnmanagedType.U1)]
        public byte fxtype;
        [MarshalAs(UnmanagedType.U1)]
        public byte fytype;
        [MarshalAs(UnmanagedType.U1)]
        public byte fztype;
        [MarshalAs(UnmanagedType.U1)]
        public byte fpost;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 fdate;
        /// <summary>
        /// When marshaled out, a ByValTStr keeps at most SizeConst - 1 characters plus a
        /// terminating null, so fres and fsource carry up to 8 characters each and longer text is
        /// cut.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string fres;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string fsource;
        [MarshalAs(UnmanagedType.I2)]
        public Int16 fpeakpt;
        /// <summary>
        /// Size = 8 * 4 reserves 32 bytes, room for eight floats, although only FixedElementField
        /// is declared; the other 28 bytes exist only in the marshaled layout and cannot be reached
        /// as fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8 * 4)]
        public unsafe struct SpareBlock
        {
            [MarshalAs(UnmanagedType.R4)]
            public float FixedElementField;
        };
        public SpareBlock fspare;
        /// <summary>
        /// The 130-byte comment occupies offsets 88 to 217, directly after the 32-byte spare block.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 130)]
        public string fcmnt;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string fcatxt;

        [MarshalAs(UnmanagedType.I4)]
        public Int32 flogoff;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 fmods;
        [MarshalAs(UnmanagedType.U1)]
        public byte fprocs;
        [MarshalAs(UnmanagedType.U1)]
        public byte flevel;
        [MarshalAs(UnmanagedType.I2)]
        public short fsampin;
        [MarshalAs(UnmanagedType.R4)]
        public float ffactor;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        public string fmethod;
        [MarshalAs(UnmanagedType.R4)]
        public float fzinc;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 fwplanes;
        [MarshalAs(UnmanagedType.R4)]
        public float fwinc;
        [MarshalAs(UnmanagedType.U1)]
        public byte fwtype;
        /// <summary>
        /// The 187 reserved bytes fill offsets 325 to 511 and bring the header to exactly 512
        /// bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 187)]
        public string freserv;
    };

    /// <summary>
    /// Five 4-byte integers followed by 44 characters give a 64-byte marshaled block with no
    /// padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct LOGSTC
    {
        [MarshalAs(UnmanagedType.I4)]
        public Int32 logsizd;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 logsizm;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 logtxto;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 logbins;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 logdsks;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 44)]
        public string logspar;
    };

    /// <summary>
    /// Fields fall on natural boundaries (subindx at 2, subtime at 4, subresv at 28), so the
    /// marshaled size is 32 bytes with no gaps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct SubHeader
    {
        [MarshalAs(UnmanagedType.U1)]
        public byte subflgs;
        [MarshalAs(UnmanagedType.U1)]
        public byte subexp;
        [MarshalAs(UnmanagedType.I2)]
        public short subindx;
        [MarshalAs(UnmanagedType.R4)]
        public float subtime;
        [MarshalAs(UnmanagedType.R4)]
        public float subnext;
        [MarshalAs(UnmanagedType.R4)]
        public float subnois;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 subnpts;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 subscan;
        [MarshalAs(UnmanagedType.R4)]
        public float subwlevel;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string subresv;
    };

    /// <summary>
    /// Three 4-byte fields, 12 bytes in total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct SSFSTC
    {
        [MarshalAs(UnmanagedType.I4)]
        public Int32 ssfposn;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 ssfsize;
        [MarshalAs(UnmanagedType.R4)]
        public float ssftime;
    };

}

namespace PeldaRa.PlugIns.ImExport.SPE
{
    //***************************************
    //* SPE Memmap
    //***************************************
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct Calib
    {
        /// <summary>
        /// Pack = 1 removes all alignment padding, so offsets are plain running sums: 8 + 8 + 1 + 1
        /// + 40 + 40 + 5 puts pixel_position01 at byte 103 of the block, calib_value01 at 183, and
        /// the whole block is 489 bytes.
        /// </summary>
        public double offset;                      // offset for absolute data scaling
        public double factor;                      // factor for absolute data scaling
        public byte current_unit;                  // selected scaling unit
        /// <summary>
        /// With CharSet.Ansi a char field marshals as a single byte, which the running offsets of
        /// this block count on.
        /// </summary>
        public char reserved1;                     // reserved
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string scaling;                       // special scaling string
        public Reserved2Block reserved2;           // reserved
        public byte calib_valid;                   // flag if calibration is valid
        public byte input_unit;                    // current input units for axis calibration
        public byte polynom_unit;                  // polynom units for axis calibration
        public byte polynom_order;                 // order of calibration polynom
        public byte calib_count;                   // valid calibration data pairs
        /// <summary>
        /// The ten positions and ten values form parallel arrays: entry n of each makes one
        /// calibration pair, and calib_count gives how many leading pairs are read back.
        /// </summary>
        public double pixel_position01; //pixel pos. of calibration data
        public double pixel_position02; //pixel pos. of calibration data
        public double pixel_position03; //pixel pos. of calibration data
        public double pixel_position04; //pixel pos. of calibration data
        public double pixel_position05; //pixel pos. of calibration data
        public double pixel_position06; //pixel pos. of calibration data
        public double pixel_position07; //pixel pos. of calibration data
        public double pixel_position08; //pixel pos. of calibration data
        public double pixel_position09; //pixel pos. of calibration data
        public double pixel_position10; //pixel pos. of calibration data
        public double calib_value01; //calibration value for above pixel pos.
        public double calib_value02; //calibration value for above pixel pos.
        public double calib_value03; //calibration value for above pixel pos.
        public double calib_value04; //calibration value for above pixel pos.
        public double calib_value05; //calibration value for above pixel pos.
        public double calib_value06; //calibration value for above pixel pos.
        public double calib_value07; //calibration value for above pixel pos.
        public double calib_value08; //calibration value for above pixel pos.
        public double calib_value09; //calibration value for above pixel pos.
        public double calib_value10; //calibration value for above pixel pos.
        /// <summary>
        /// Six coefficient slots of 8 bytes each; Export fills the first five for its order-4 fit.
        /// </summary>
        public double polynom_coeff01;
        public double polynom_coeff02;
        public double polynom_coeff03;
        public double polynom_coeff04;
        public double polynom_coeff05;
        public double polynom_coeff06;
        public double laser_position;
        public char reserved3;                     // reserved
        public byte new_calib_flag;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 81)]
        public string calib_label;                  // Calibration label (NULL terminated)
        public ExpansionBlock expansion;            // Calibration Expansion area

        /// <summary>
        /// Size = 87 reserves 87 bytes with only the first reachable as a field; after the 81-byte
        /// label it ends the block at byte 489.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 87)]
        public unsafe struct ExpansionBlock
        {
            public byte FixedElementField;
        };

        /// <summary>
        /// Reserves 40 opaque bytes between scaling and calib_valid; only the first is a named
        /// field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 40)]
        public unsafe struct Reserved2Block
        {
            public byte FixedElementField;
        };
    }
}
