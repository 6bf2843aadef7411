/*
 * Describes the sensor behind a frame by its size, orientation and list of regions, all checked at
 * construction and fixed afterwards. With derives a changed copy, or returns the same instance
 * when nothing differs. Equality, including the == and != operators, compares the regions element
 * by element in order.
 */
using System;
using System.Linq;

using TorleTo.DataProcessing;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Where the data of a frame comes from on the sensor: the sensor size, the orientation of the
    /// image relative to the readout, and the regions read out.
    /// </summary>
    public sealed class SensorDataFormat : IEquatable<SensorDataFormat>
    {
        public SensorDataFormat(int sensorWidth, int sensorHeight, ImageOrientation orientation, RegionOfInterestCollection regions)
        {
            // Sizes must be at least 1, orientation is not checked, and regions may be empty but
            // not null.
            if (sensorWidth < 1) { throw new ArgumentOutOfRangeException("sensorWidth", sensorWidth, "Sensor width must be positive."); }
            if (sensorHeight < 1) { throw new ArgumentOutOfRangeException("sensorHeight", sensorHeight, "Sensor height must be positive."); }
            if (regions == null) { throw new ArgumentNullException("regions"); }

            SensorWidth = sensorWidth;
            SensorHeight = sensorHeight;
            Orientation = orientation;
            Regions = regions;
        }

        public int SensorWidth { get; private set; }
        public int SensorHeight { get; private set; }
        public ImageOrientation Orientation { get; private set; }
        public RegionOfInterestCollection Regions { get; private set; }

        /// <summary>Returns a copy with the given properties replaced, or this instance when nothing changes.</summary>
        public SensorDataFormat With(ImageOrientation? orientation = null, RegionOfInterestCollection regions = null)
        {
            // A null argument keeps the current value, and regions are compared by content, so an
            // equal but distinct collection still returns this.
            if ((orientation == null || orientation == Orientation) && (regions == null || regions.SequenceEqual(Regions)))
            {
                return this;
            }
            // Unspecified arguments fall back to the current values; for example, With(regions: r)
            // keeps the size and orientation.
            return new SensorDataFormat(SensorWidth, SensorHeight, orientation ?? Orientation, regions ?? Regions);
        }

        public bool Equals(SensorDataFormat other)
        {
            if (ReferenceEquals(other, null)) { return false; }
            // The same instance short-circuits before the region lists are walked.
            if (ReferenceEquals(this, other)) { return true; }
            // Region order matters, so the same regions listed in another order are not equal.
            return SensorWidth == other.SensorWidth && SensorHeight == other.SensorHeight
                && Orientation == other.Orientation && Regions.SequenceEqual(other.Regions);
        }

        public override bool Equals(object obj) => Equals(obj as SensorDataFormat);

        /// <summary>
        /// Only the region count enters the hash, so formats that differ only in region contents
        /// hash alike yet stay unequal.
        /// </summary>
        public override int GetHashCode() => SensorWidth ^ (SensorHeight << 16) ^ (int)Orientation ^ Regions.Count;

        /// <summary>
        /// Two nulls are equal and a null never equals a format, so a null test on a
        /// SensorDataFormat goes through this operator.
        /// </summary>
        public static bool operator ==(SensorDataFormat a, SensorDataFormat b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);

        public static bool operator !=(SensorDataFormat a, SensorDataFormat b) => !(a == b);
    }
}
