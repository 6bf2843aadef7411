/*
 * Mirrors the fixed binary header of an SPE file so it can be marshalled to and from its 4100
 * bytes in one step. Pack = 1 removes all padding, so each field lands at the byte offset given in
 * its comment. The fixed byte gaps fill the stretches between the fields that are used. Text
 * fields are fixed-length ANSI blocks, and ROI and Calib are embedded inline.
 */
using System.Runtime.InteropServices;

namespace PeldaRa.PlugIns.ImExport.SPE
{
    /// <summary>
    /// The 4100-byte header of an SPE file (version 2.x layout), with the fields Import and Export use;
    /// the gaps hold the fields that neither reads. The data follows at 4100, the x calibration
    /// block starts at 3000 and the y calibration block at 3489.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public unsafe struct Header
    {
        public short ControllerVersion;             // 0
        /// <summary>
        /// Each gap is named after its start offset and sized to reach the next field. When a field
        /// is added or resized, the neighbouring gap must shrink by the same amount, or every later
        /// offset moves and the struct no longer measures 4100 bytes.
        /// </summary>
        fixed byte gap4[4];
        public ushort xDimDet;                      // 6
        fixed byte gap8[2];
        public float exp_sec;                       // 10
        fixed byte gap14[4];
        public ushort yDimDet;                      // 18
        /// <summary>
        /// ByValTStr with CharSet.Ansi stores the string inline as 10 single-byte characters. The
        /// string fields make this a managed type, so the header converts through the Marshal class
        /// and not through a pointer cast.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string date;                         // 20
        fixed byte gap30[4];
        public short noscan;                        // 34
        public float DetTemperature;                // 36
        fixed byte gap40[2];
        public ushort xdim;                         // 42
        fixed byte gap44[28];
        public float SpecCenterWlNm;                // 72
        public short SpecGlueFlag;                  // 76
        public float SpecGlueStartWlNm;             // 78
        public float SpecGlueEndWlNm;               // 82
        fixed byte gap86[12];
        public short XPrePixels;                    // 98
        public short XPostPixels;
        public short YPrePixels;
        public short YPostPixels;
        fixed byte gap106[2];
        public short datatype;                      // 108
        fixed byte gap110[62];
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
        public string ExperimentTimeLocal;          // 172
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
        public string ExperimentTimeUTC;            // 179
        fixed byte gap186[14];
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string Comment1;                     // 200
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string Comment2;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string Comment3;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string Comment4;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string Comment5;
        fixed byte gap600[56];
        public ushort ydim;                         // 656
        public short scramble;                      // 658
        fixed byte gap660[4];
        public int lnoscan;                         // 664
        public int lavgexp;                         // 668
        public float ReadoutTime;                   // 672
        fixed byte gap676[12];
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string sw_version;                   // 688
        public short type;                          // 704
        fixed byte gap706[716];
        public uint NumExpAccums;                   // 1422
        fixed byte gap1426[20];
        public int NumFrames;                       // 1446
        fixed byte gap1450[56];
        public ushort controllerNum;                // 1506
        public ushort SWmade;                       // 1508
        fixed byte gap1510[2];
        /// <summary>
        /// ROI takes 12 bytes, six ushorts. The gap after it covers the other nine regions and the
        /// fields up to offset 1992.
        /// </summary>
        public ROI ROI1;                            // 1512, the first of ten regions
        fixed byte gap1524[468];
        public float file_header_ver;               // 1992
        fixed byte gap1996[1000];
        public int WinView_id;                      // 2996
        /// <summary>
        /// The offsets 3000 and 3489 leave 489 bytes for each Calib, and the last gap closes the
        /// header at 4100 bytes.
        /// </summary>
        public Calib xCalibration;                  // 3000
        public Calib yCalibration;                  // 3489
        fixed byte gap3978[122];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ROI
    {
        public ushort startx;
        public ushort endx;
        public ushort groupx;
        public ushort starty;
        public ushort endy;
        public ushort groupy;
    }
}
