/*
 * Holds device parameter sets in two versioned shapes of named entries, plus an id and unit pair
 * describing a data stream. The V1_23 shape keeps Offset and Size as WPF Point and Size values,
 * while the V1_33 shape keeps every entry as raw text, including three more: AfmMode, StartTime
 * and EndTime.
 */
using System.Windows;

namespace PeldaRa.PlugIns.ImExport.NAO
{
    public struct V1_23_Parameters
    {
        public string AcAmpl;
        public string AcEnable;
        public string AcFreq;
        public string Angle;
        public string Mode;
        /// <summary>
        /// A WPF Point, unlike the string Offset in V1_33_Parameters.
        /// </summary>
        public Point Offset;
        public string PidI;
        public string PidP;
        public string Resolution;
        public string SampBiasDC;
        public string SampBiasMode;
        public string SetPoint;
        public Size Size;
        public string Speed;
        public string TipBiasDC;
        public string TipBiasMode;
        public string UpDown;
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal to this assembly, unlike the two
    /// public parameter structs.
    /// </summary>
    struct V1_23_Stream
    {
        public string id;
        public string unit;
    }

    public struct V1_33_Parameters
    {
        public string AfmMode;
        public string StartTime;
        public string EndTime;
        public string AcAmpl;
        public string AcEnable;
        public string AcFreq;
        public string Angle;
        public string Offset;
        public string Size;
        public string PidI;
        public string PidP;
        public string Resolution;
        public string SampBiasDC;
        public string SampBiasMode;
        public string SetPoint;
        public string Speed;
        public string TipBiasDC;
        public string TipBiasMode;
        public string UpDown;
    }
}
