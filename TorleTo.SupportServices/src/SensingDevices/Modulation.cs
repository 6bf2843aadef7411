/*
 * Holds modulation steps as immutable four-number values with value equality, and a read-only
 * sequence of them that copies its input when built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TorleTo.SensingDevices
{
    /// <summary>One step of an intensifier modulation sequence.</summary>
    public sealed class Modulation : IEquatable<Modulation>
    {
        public Modulation(double duration, double frequency, double phase, double outputFrequency)
        {
            Duration = duration;
            Frequency = frequency;
            Phase = phase;
            OutputFrequency = outputFrequency;
        }

        public double Duration { get; private set; }
        public double Frequency { get; private set; }
        public double Phase { get; private set; }
        public double OutputFrequency { get; private set; }

        public bool Equals(Modulation other)
        {
            // All four fields are compared exactly with ==, with no tolerance, so steps that
            // differ only by rounding are not equal.
            return !ReferenceEquals(other, null) && Duration == other.Duration && Frequency == other.Frequency
                && Phase == other.Phase && OutputFrequency == other.OutputFrequency;
        }

        public override bool Equals(object obj) => Equals(obj as Modulation);

        /// <summary>
        /// XOR of the field hashes keeps equal steps hashing alike, but it ignores field order, so
        /// steps with swapped values can collide.
        /// </summary>
        public override int GetHashCode() => Duration.GetHashCode() ^ Frequency.GetHashCode() ^ Phase.GetHashCode() ^ OutputFrequency.GetHashCode();
    }

    /// <summary>A modulation sequence.</summary>
    public sealed class ModulationCollection : ReadOnlyCollection<Modulation>
    {
        /// <summary>
        /// ToList copies the sequence, so later changes to the source do not show; a null sequence
        /// reaches the base constructor as null, which throws ArgumentNullException.
        /// </summary>
        public ModulationCollection(IEnumerable<Modulation> modulations)
            : base(modulations == null ? null : modulations.ToList())
        {
        }
    }
}
