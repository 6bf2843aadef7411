/*
 * Holds the header records for the library's index, peak and spectrum files. SpectrumFile reads
 * and writes SpectrumFileHeader's four fields one by one in declaration order, which takes 20
 * bytes on disk.
 */
using System.Runtime.InteropServices;

namespace Project.library
{
    public struct IndexFileHeader
    {
        public byte libraryVersion;

        /// <summary>
        /// When marshaled, for example through STJ_Library.CopyToByteArray, each of these strings
        /// takes a fixed 160-character inline buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 160)]
        public string manufacturer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 160)]
        public string description;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 160)]
        public string copyright;

        public byte isEditable;
        public uint numberOfSpectra;

        public byte yUnit;
        public byte yresolution;
    };

    public struct PeakFileHeader
    {
        /// <summary>
        /// This is a single byte, so the header can count at most 255 peaks.
        /// </summary>
        public byte NoOfPeaks;
    };

    public struct SpectrumFileHeader
    {
        public double LaserWavelength;
        public uint NoOfDataPoints;
        public uint FromWavenumbers;
        public uint ToWavenumbers;
    };
}
