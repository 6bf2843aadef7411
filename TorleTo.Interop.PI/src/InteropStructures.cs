/*
 * Declares more sequential-layout structs exchanged with native code: a calibration header holding
 * a raw pointer and count, a calibration point, a region of interest, a pulse, and composite
 * constraint structs that embed RangeConstraintStruct values by value.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using TorleTo.Interop.PI;

namespace TorleTo.Interop.PI
{
    [StructLayout(LayoutKind.Sequential)]
    public struct PicamCalibration
    {
        /// <summary>
        /// IntPtr leaves the point array in unmanaged memory, so marshalling copies only the
        /// pointer; the elements must be read one by one, bounded by point_count.
        /// </summary>
        public IntPtr point_array;
        public int point_count;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PicamCalibrationPoint
    {
        public double x;
        public double y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RegionOfInterestStruct
    {
        public int serialOffset;
        public int serialLength;
        public int serialBinning;
        public int parallelOffset;
        public int parallelLength;
        public int parallelBinning;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PulseStruct
    {
        public double delay;
        public double width;
    }

    /// <summary>
    /// Embeds four RangeConstraintStruct values inline, so its size and field offsets depend on
    /// that struct's layout, including its one-element inline arrays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ModulationConstraintStruct
    {
        public ConstraintScope scope;
        public ConstraintSeverity severity;
        public int emptySet;
        public int maximum_modulation_count;
        public RangeConstraintStruct duration_constraint;
        public RangeConstraintStruct frequency_constraint;
        public RangeConstraintStruct phase_constraint;
        public RangeConstraintStruct output_signal_frequency_constraint;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PulseConstraintStruct
    {
        public ConstraintScope scope;
        public ConstraintSeverity severity;
        public int emptySet;
        public RangeConstraintStruct delayConstraint;
        public RangeConstraintStruct widthConstraint;
        public double minDuration;
        public double maxDuration;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RegionsOfInterestConstraintStruct
    {
        public ConstraintScope scope;
        public ConstraintSeverity severity;
        public int emptySet;
        public InteropConstraints.RoisConstraintRulesMask rules;
        public int maxroiCount;

        public RangeConstraintStruct serialOffsetConstraint;
        public RangeConstraintStruct serialLengthConstraint;
        /// <summary>
        /// Each binning array is paired with a separate count field; that count is its own int and
        /// is not derived from the array's Length.
        /// </summary>
        public int[] serialBinningLimitsArray;
        public int serialBinningLimitsCount;

        public RangeConstraintStruct parallelOffsetConstraint;
        public RangeConstraintStruct parallelLengthConstraint;
        public int[] parallelBinningLimitsArray;
        public int parallelBinningLimitsCount;
    }
}
