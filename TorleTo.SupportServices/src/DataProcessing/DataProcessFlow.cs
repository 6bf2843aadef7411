/*
 * Models a stage that emits one frame per N input frames after skipping some leading frames, some
 * of which are discarded; a null count means unknown. Combine chains two such flows in sequence,
 * and TryJoin aligns two flows through Numerics.IntersectRanges, returning null when that reports
 * no overlap. Both build new immutable instances and rely on value equality. DataProcessSource is
 * an abstract base whose equality operators and overrides defer to members each subclass must
 * supply.
 */
using System;
using System.Linq;

namespace TorleTo.DataProcessing
{
	public sealed class FrameFlow : IEquatable<FrameFlow>
	{
		public static FrameFlow Normal { get { return normal_; } }

		#region Construction
		/// <summary>
		/// Lifted comparisons against null are false, so each range check is skipped for an unknown
		/// value. Discard may be null only when skip is also null.
		/// </summary>
		public FrameFlow(long? inputFrames, long? initialSkipFrames = 0L, long? initialDiscardFrames = 0L)
		{
			if (inputFrames <= 0) throw new ArgumentOutOfRangeException("inputFrames", inputFrames, "Input frames must be positive.");
			if (initialSkipFrames < 0) throw new ArgumentOutOfRangeException("initialSkipFrames", initialSkipFrames, "Initial skip frames must be non-negative.");
			if (initialDiscardFrames < 0) throw new ArgumentOutOfRangeException("initialDiscardFrames", initialDiscardFrames, "Initial discard frames must be non-negative.");
			if (initialDiscardFrames > initialSkipFrames) throw new ArgumentOutOfRangeException("initialDiscardFrames", initialDiscardFrames, "Initial discard frames must be a subset of initial skip frames.");

			if (initialDiscardFrames == null && initialSkipFrames != null) throw new ArgumentException("Initial discard frames must be known if initial skip frames are known.", "initialDiscardFrames");

			InputFrames = inputFrames;
			InitialSkipFrames = initialSkipFrames;
			InitialDiscardFrames = initialDiscardFrames;
		}

		/// <summary>
		/// Counts from next are expressed in this flow's input frames. Example: 2:1 skip 1 followed
		/// by 3:1 skip 2 gives 6:1 skip 1+2*2=5. Any unknown operand makes that result unknown.
		/// </summary>
		public FrameFlow Combine(FrameFlow next)
		{
			if (next == null) throw new ArgumentNullException("next");

			long? combined_input = InputFrames * next.InputFrames;
			long? combined_skip = InitialSkipFrames + InputFrames * next.InitialSkipFrames;
			long? combined_discard = InitialDiscardFrames + InputFrames * next.InitialDiscardFrames;

			return new FrameFlow(combined_input, combined_skip, combined_discard);
		}

		private const long BigMod = 100000L;
		public FrameFlow TryJoin(FrameFlow other)
		{
			if (other == null) throw new ArgumentNullException("other");

			long? congruence_skips = null;
			long? overlaps = null;
			long? processed = null;

			//block propagating nulls from the start
			{
				var discard_a = InitialDiscardFrames;
				var discard_b = other.InitialDiscardFrames;

				// Starts as the larger discard count, or unknown if either side is unknown.
				processed = (discard_a == null || discard_b == null) ? null : (long?)Math.Max(discard_a.Value, discard_b.Value);
			}

			var output_a = InitialSkipFrames + InputFrames;
			var period_a = InputFrames;
			// delta and congruence give the largest value not above BigMod that is congruent to
			// output modulo period. Example: skip 1, input 2 gives output 3, delta 99997%2=1,
			// congruence 99999.
			var delta_a = (BigMod - output_a) % period_a;
			var congruence_a = BigMod - delta_a;

			var output_b = other.InitialSkipFrames + other.InputFrames;
			var period_b = other.InputFrames;
			var delta_b = (BigMod - output_b) % period_b;
			var congruence_b = BigMod - delta_b;

			// When either output is unknown, the result keeps unknown ratio and skip and carries
			// only the discard estimate.
			if (output_a != null && output_b != null)
			{
				{
					long intersect, quotient, remainder;

					bool nonempty = SupportServices.Utilities.Numerics.IntersectRanges(output_a.Value, congruence_a.Value, period_a.Value, output_b.Value, congruence_b.Value, period_b.Value, out intersect, out quotient, out remainder);

					if (!nonempty)
						return null;

					congruence_skips = remainder;
					overlaps = intersect - remainder;

					// The discard count is capped by the overlap.
					processed = Math.Min(processed.Value, overlaps.Value);
				}
			}

			// A 1:1 result with no overlap has processed forced to 0 by the Min above, so the
			// shared Normal instance is equal to what would be built.
			if (congruence_skips == 1 && overlaps == 0) return Normal;
			else return new FrameFlow(congruence_skips, overlaps, processed);
		}

		public long? InputFrames { get; private set; }
		public long? InitialSkipFrames { get; private set; }
		public long? InitialDiscardFrames { get; private set; }

		/// <summary>
		/// True only when all three counts are known.
		/// </summary>
		public bool IsDeterminate
		{
			get
			{
				if (InputFrames != null && InitialSkipFrames != null && InitialDiscardFrames != null) return true;
				return false;
			}
		}

		public static bool operator ==(FrameFlow a, FrameFlow b)
		{
			// Two nulls compare equal; one null never equals an instance.
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null)) return object.ReferenceEquals(a, b);
			return a.Equals(b);
		}
		public static bool operator !=(FrameFlow a, FrameFlow b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as FrameFlow);
		}
		public override int GetHashCode()
		{
			// Unknown counts hash as 0, the same as a known zero; equal flows still get equal
			// hashes.
			long hash = (InputFrames ?? 0L) ^ ((InitialSkipFrames ?? 0L) << 16) ^ ((InitialDiscardFrames ?? 0L) << 26);
			return (int)hash;
		}

		public override string ToString()
		{
			// Zero skip or discard parts are omitted and unknowns print as "?". Example: (2, 1, 0)
			// formats as "2:1 (skip 1)".
			return string.Format("{0}:1{1}",
				InputFrames == null ? "?" : InputFrames.ToString(),
				(InitialSkipFrames == 0 && InitialSkipFrames != null) ? string.Empty :
					string.Format(" (skip {0}{1})",
						InitialSkipFrames == null ? "?" : InitialSkipFrames.ToString(),
						(InitialDiscardFrames == 0 && InitialDiscardFrames != null) ? string.Empty :
								string.Format(", discard {0}",
									InitialDiscardFrames == null ? "?" : InitialDiscardFrames.ToString())));
		}

		public bool Equals(FrameFlow other)
		{
			if (object.ReferenceEquals(other, null)) return false;
			if (object.ReferenceEquals(this, other)) return true;

			// Nullable equality treats two unknowns as equal.
			return InputFrames == other.InputFrames && InitialSkipFrames == other.InitialSkipFrames && InitialDiscardFrames == other.InitialDiscardFrames;
		}
		#endregion

		/// <summary>
		/// One input frame per output with nothing skipped or discarded.
		/// </summary>
		private static readonly FrameFlow normal_ = new FrameFlow(1L, 0L, 0L);
	}

	/// <summary>
	/// Subclasses implement Equals(DataProcessSource) and GetHashCodeOverride; the operators and
	/// object overrides route to them.
	/// </summary>
	public abstract class DataProcessSource : IEquatable<DataProcessSource>
	{
		public static bool operator ==(DataProcessSource a, DataProcessSource b)
		{
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null)) return object.ReferenceEquals(a, b);
			return a.Equals(b);
		}
		public static bool operator !=(DataProcessSource a, DataProcessSource b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj) { return Equals(obj as DataProcessSource); }
		public override int GetHashCode() { return GetHashCodeOverride(); }

		public abstract bool Equals(DataProcessSource other);

		protected abstract int GetHashCodeOverride();
	}
}
