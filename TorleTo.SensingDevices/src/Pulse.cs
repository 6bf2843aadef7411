/*
 * Represents one gate pulse as a delay and a width that only the constructor sets, with value
 * equality: two pulses are equal, and hash alike, when both numbers match exactly.
 */
using System;

namespace TorleTo.SensingDevices
{
    /// <summary>A gate pulse: the delay before it opens and how long it stays open.</summary>
    public sealed class Pulse : IEquatable<Pulse>
    {
        public Pulse(double delay, double width)
        {
            Delay = delay;
            Width = width;
        }

        public double Delay { get; private set; }

        public double Width { get; private set; }

        public bool Equals(Pulse other)
        {
            // The doubles are compared with ==, so a pulse holding NaN is never equal, even to
            // itself.
            return !ReferenceEquals(other, null) && Delay == other.Delay && Width == other.Width;
        }

        public override bool Equals(object obj) => Equals(obj as Pulse);

        public override int GetHashCode() => Delay.GetHashCode() ^ Width.GetHashCode();

        public override string ToString() => string.Format("Delay {0}, Width {1}", Delay, Width);
    }
}
