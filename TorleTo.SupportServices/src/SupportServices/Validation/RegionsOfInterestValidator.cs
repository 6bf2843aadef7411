/*
 * Checks camera regions of interest (offset, size and binning on each axis) against limits that
 * callers configure through properties, and reports per-region errors and errors across several
 * regions. Every property setter re-runs VerifyConstraints, which stores either an empty string or
 * a message describing the first inconsistent limit, and CanValidate reads that stored message.
 * The two Validate overloads refuse to run while the limits are inconsistent. For a collection,
 * the count check trims the list first, then each region is checked alone, and only regions with
 * no isolated errors go on to the binning-alignment checks across regions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using TorleTo.SensingDevices;
using TorleTo.SupportServices.Utilities;

namespace TorleTo.SupportServices.Validation
{
	/// <summary>
	/// Configure all limits first, then optionally call Seal to freeze them; setters never throw on
	/// inconsistent values, and only Validate does.
	/// </summary>
	public class RegionsOfInterestValidator
	{
		/// <summary>
		/// The offset and length limits come in triples of minimum, maximum and increment, and are
		/// checked together by VerifyConstraints.
		/// </summary>
		private int minimumX_;
		private int maximumX_;
		private int incrementX_;
		private int minimumY_;
		private int maximumY_;
		private int incrementY_;
		private int minimumWidth_;
		private int maximumWidth_;
		private int incrementWidth_;
		private int minimumHeight_;
		private int maximumHeight_;
		private int incrementHeight_;
		/// <summary>
		/// Null or empty means any binning from 1 up to the maximum length is accepted; otherwise a
		/// binning must appear in the list.
		/// </summary>
		private IEnumerable<int> xBinningLimits_;
		private IEnumerable<int> yBinningLimits_;
		/// <summary>
		/// Collections longer than this are trimmed, and the surplus regions are reported as a
		/// single group error.
		/// </summary>
		private int maximumRegionsCount_;
		/// <summary>
		/// Flags are tested with bitwise AND, so several rules can be active together; IsValidRules
		/// rejects some combinations.
		/// </summary>
		private RegionsOfInterestValidationRules rules_;
		/// <summary>
		/// Starts non-empty so that a fresh validator, whose limits are all zero, reports
		/// CanValidate as false; this is the same message VerifyConstraints gives for a zero
		/// minimum width.
		/// </summary>
		private string cannotValidateError_ = "Defined width range is invalid.";

		#region RegionsOfInterestValidation Properties
		/// <summary>
		/// Every setter follows the same pattern: it throws once sealed, ignores a value equal to
		/// the current one, and otherwise stores the value and recomputes the consistency message.
		/// </summary>
		public int MinimumX
		{
			get { return minimumX_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (minimumX_ == value)
				{
					return;
				}
				minimumX_ = value;
				VerifyConstraints();
			}
		}

		public int MaximumX
		{
			get { return maximumX_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (maximumX_ == value)
				{
					return;
				}
				maximumX_ = value;
				VerifyConstraints();
			}
		}

		public int IncrementX
		{
			get { return incrementX_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (incrementX_ == value)
				{
					return;
				}
				incrementX_ = value;
				VerifyConstraints();
			}
		}

		public int MinimumY
		{
			get { return minimumY_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (minimumY_ == value)
				{
					return;
				}
				minimumY_ = value;
				VerifyConstraints();
			}
		}

		public int MaximumY
		{
			get { return maximumY_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (maximumY_ == value)
				{
					return;
				}
				maximumY_ = value;
				VerifyConstraints();
			}
		}

		public int IncrementY
		{
			get { return incrementY_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (incrementY_ == value)
				{
					return;
				}
				incrementY_ = value;
				VerifyConstraints();
			}
		}

		public int MinimumWidth
		{
			get { return minimumWidth_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (minimumWidth_ == value)
				{
					return;
				}
				minimumWidth_ = value;
				VerifyConstraints();

			}
		}

		public int MaximumWidth
		{
			get { return maximumWidth_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (maximumWidth_ == value)
				{
					return;
				}
				maximumWidth_ = value;
				VerifyConstraints();
			}
		}

		public int IncrementWidth
		{
			get { return incrementWidth_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (incrementWidth_ == value)
				{
					return;
				}
				incrementWidth_ = value;
				VerifyConstraints();
			}
		}

		public int MinimumHeight
		{
			get { return minimumHeight_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (minimumHeight_ == value)
				{
					return;
				}
				minimumHeight_ = value;
				VerifyConstraints();
			}
		}

		public int MaximumHeight
		{
			get { return maximumHeight_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (maximumHeight_ == value)
				{
					return;
				}
				maximumHeight_ = value;
				VerifyConstraints();
			}
		}

		public int IncrementHeight
		{
			get { return incrementHeight_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (incrementHeight_ == value)
				{
					return;
				}
				incrementHeight_ = value;
				VerifyConstraints();
			}
		}

		public IEnumerable<int> XBinningLimits
		{
			get { return xBinningLimits_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (ReferenceEquals(xBinningLimits_, value))
				{
					return;
				}
				// The values are copied into a read-only list, so later changes to the caller's
				// sequence have no effect; assigning the getter's own result back hits the
				// reference check above and does nothing.
				xBinningLimits_ = (value == null) ? null : new ReadOnlyCollection<int>(value.ToList());
				VerifyConstraints();
			}
		}

		public IEnumerable<int> YBinningLimits
		{
			get { return yBinningLimits_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (ReferenceEquals(yBinningLimits_, value))
				{
					return;
				}
				yBinningLimits_ = (value == null) ? null : new ReadOnlyCollection<int>(value.ToList());
				VerifyConstraints();
			}
		}

		public int MaximumRegionsCount
		{
			get { return maximumRegionsCount_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (maximumRegionsCount_ == value)
				{
					return;
				}
				maximumRegionsCount_ = value;
				VerifyConstraints();
			}
		}

		public RegionsOfInterestValidationRules Rules
		{
			get { return rules_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("RegionsOfInterestValidator is sealed.");
				}
				if (rules_ == value)
				{
					return;
				}
				rules_ = value;
				VerifyConstraints();
			}
		}
		#endregion

		#region Condition Information
		/// <summary>
		/// The setter is private, so Seal is the only way to set this, and nothing clears it again.
		/// </summary>
		public bool IsSealed
		{
			get;
			private set;
		}

		public void Seal()
		{
			IsSealed = true;
		}

		/// <summary>
		/// True only when VerifyConstraints last found every limit consistent and stored an empty
		/// message.
		/// </summary>
		public bool CanValidate
		{
			get { return (cannotValidateError_ == String.Empty); }
		}
		#endregion

		/// <summary>
		/// Returns null rather than an empty sequence when the region has no errors. A null region
		/// is not handled here.
		/// </summary>
		public IEnumerable<RegionOfInterestError> Validate(RegionOfInterest region)
		{
			if (!CanValidate)
			{
				throw new InvalidOperationException(cannotValidateError_);
			}
			return ValidateRegion(region);
		}

		/// <summary>
		/// Returns null when no region has any error. Otherwise it returns a failure that holds
		/// per-region errors keyed by region, together with the group errors.
		/// </summary>
		public RegionsOfInterestValidationFailure Validate(RegionOfInterestCollection regions)
		{
			if (!CanValidate)
			{
				throw new InvalidOperationException(cannotValidateError_);
			}

			// A null collection is treated as empty, which yields no errors and a null result.
			IEnumerable<RegionOfInterest> candidateRegions = (regions == null) ? Enumerable.Empty<RegionOfInterest>() : regions;

			GroupErrorAccumulator groupAccumulator = new GroupErrorAccumulator();

			// The count check runs first so the surplus regions are left out of every later check;
			// only the first MaximumRegionsCount regions stay as candidates.
			candidateRegions = ValidateRegionsCount(candidateRegions, groupAccumulator);

			// The lookup holds one key for each region with at least one isolated error; regions
			// with none drop out at the Where because ValidateRegion returns null for them.
			ILookup<RegionOfInterest, RegionOfInterestError> isolatedErrors = candidateRegions.Select(r => new { r, errors = ValidateRegion(r) })
																							  .Where(a => a.errors != null)
																							  .SelectMany(a => a.errors,
																								 (a, e) => new
																								 {
																									 a.r,
																									 Error = e
																								 })
																							.ToLookup(a => a.r, a => a.Error);

			// Regions with isolated errors are excluded from the alignment checks. Materialising
			// the list here stops the alignment queries, which enumerate the list many times, from
			// re-running this filter.
			candidateRegions = candidateRegions.Where(r => !isolatedErrors.Contains(r))
											   .ToList();

			// The same accumulator that may already hold the count error is passed on, so the
			// returned group errors include it along with any misalignment errors.
			IEnumerable<KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>> groupErrors = ValidateRegions(candidateRegions, groupAccumulator);
			if (groupErrors == null)
			{
				groupErrors = Enumerable.Empty<KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>>();
			}

			// isolatedErrors.Count counts regions, not errors, so a result is built as soon as any
			// region or group has an error.
			RegionsOfInterestValidationFailure result = ((isolatedErrors.Count == 0) && !groupErrors.Any()) ? null
																										   : new RegionsOfInterestValidationFailure(isolatedErrors, groupErrors);
			return result;
		}

		/// <summary>
		/// Two validators compare equal when they are the same instance or when every limit
		/// matches. Binning lists are compared element by element and in order, and two null lists
		/// count as equal.
		/// </summary>
		public static bool ValidatesEqually(RegionsOfInterestValidator x, RegionsOfInterestValidator y)
		{
			return (ReferenceEquals(x, y)) || ((x != null) && (y != null) && (x.MinimumX == y.MinimumX) && (x.MaximumX == y.MaximumX) && (x.IncrementX == y.IncrementX)
										 && (x.MinimumY == y.MinimumY) && (x.MaximumY == y.MaximumY) && (x.IncrementY == y.IncrementY)
										 && (x.MinimumWidth == y.MinimumWidth) && (x.MaximumWidth == y.MaximumWidth) && (x.IncrementWidth == y.IncrementWidth)
										 && (x.MinimumHeight == y.MinimumHeight) && (x.MaximumHeight == y.MaximumHeight) && (x.IncrementHeight == y.IncrementHeight)
										 && (ReferenceEquals(x.XBinningLimits, y.XBinningLimits) || ((x.XBinningLimits != null) && (y.XBinningLimits != null) && (x.XBinningLimits.SequenceEqual(y.XBinningLimits))))
										 && (ReferenceEquals(x.YBinningLimits, y.YBinningLimits) || ((x.YBinningLimits != null) && (y.YBinningLimits != null) && (x.YBinningLimits.SequenceEqual(y.YBinningLimits))))
										 && (x.MaximumRegionsCount == y.MaximumRegionsCount) && (x.Rules == y.Rules));
		}

		/// <summary>
		/// The checks run in a fixed order and stop at the first failure, so the message names only
		/// the first problem. Offset, binning and count checks rely on MaximumWidth and
		/// MaximumHeight, which the first two checks verify.
		/// </summary>
		private void VerifyConstraints()
		{
			if (!IsValidLength(MinimumWidth, MaximumWidth, IncrementWidth))
			{
				cannotValidateError_ = "Defined width range is invalid.";
				return;
			}

			if (!IsValidLength(MinimumHeight, MaximumHeight, IncrementHeight))
			{
				cannotValidateError_ = "Defined height range is invalid.";
				return;
			}

			if (!IsValidOffset(MinimumX, MaximumX, IncrementX, MaximumWidth))
			{
				cannotValidateError_ = "Defined x range is invalid.";
				return;
			}

			if (!IsValidOffset(MinimumY, MaximumY, IncrementY, MaximumHeight))
			{
				cannotValidateError_ = "Defined y range is invalid.";
				return;
			}

			if (!IsValidBinningLimits(XBinningLimits, MaximumWidth))
			{
				cannotValidateError_ = "Defined x binning limits are invalid.";
				return;
			}

			if (!IsValidBinningLimits(YBinningLimits, MaximumHeight))
			{
				cannotValidateError_ = "Defined y binning limits are invalid.";
				return;
			}

			if (!IsValidMaximumRegionsCount(MaximumRegionsCount, MaximumWidth, MaximumHeight))
			{
				cannotValidateError_ = "Defined maximum regions count is invalid.";
				return;
			}

			if (!IsValidRules(Rules, MinimumWidth, MaximumWidth, IncrementWidth, MinimumHeight, MaximumHeight, IncrementHeight, MaximumRegionsCount))
			{
				cannotValidateError_ = "Defined constraint rules are invalid.";
				return;
			}

			cannotValidateError_ = String.Empty;
		}

		/// <summary>
		/// A length range must also start above zero, so a zero-width or zero-height region can
		/// never pass the final size checks.
		/// </summary>
		private static bool IsValidLength(int minimum, int maximum, int increment)
		{
			return ((Numerics.IsValidRange(minimum, maximum, increment)) && (minimum > 0));
		}

		/// <summary>
		/// Offsets may start at 0, but the largest offset must be smaller than the maximum length;
		/// for example, MaximumWidth 100 allows MaximumX up to 99.
		/// </summary>
		private static bool IsValidOffset(int minimum, int maximum, int increment, int maximumLength)
		{
			return ((Numerics.IsValidRange(minimum, maximum, increment)) && (minimum > -1) && (maximum < maximumLength));
		}

		/// <summary>
		/// Only the smallest and largest entries are checked. For example, limits {1, 2, 4} with
		/// MaximumWidth 100 pass, while {0, 2} fails because 0 is below 1.
		/// </summary>
		private static bool IsValidBinningLimits(IEnumerable<int> limits, int maximumLength)
		{
			if ((limits == null) || (!limits.Any()))
			{
				return true;
			}

			int minimumLimit = limits.Min();
			int maximumLimit = limits.Max();

			return ((minimumLimit >= 1) && (maximumLimit <= maximumLength));
		}

		/// <summary>
		/// The count must be positive and no larger than MaximumWidth * MaximumHeight; for example,
		/// 640 by 480 allows up to 307200 regions.
		/// </summary>
		private static bool IsValidMaximumRegionsCount(int count, int maximumWidth, int maximumHeight)
		{
			return ((count > 0) && (count <= (maximumWidth * maximumHeight)));
		}

		/// <summary>
		/// Returns false when SymmetryBoundsBinning is set without any symmetry rule, when a
		/// symmetric axis has an odd minimum, maximum or increment length, or when both symmetries
		/// are set and more than one region is allowed.
		/// </summary>
		private static bool IsValidRules(RegionsOfInterestValidationRules rules, int minimumWidth, int maximumWidth, int incrementWidth, int minimumHeight, int maximumHeight, int incrementHeight, int maximumRegionsCount)
		{
			//Binning must fit within the bounds of symmetry (horizontal and/or vertical) rules.
			bool horizontalSymmetry = (rules & RegionsOfInterestValidationRules.HorizontalSymmetry) != RegionsOfInterestValidationRules.None;
			bool verticalSymmetry = (rules & RegionsOfInterestValidationRules.VerticalSymmetry) != RegionsOfInterestValidationRules.None;

			// SymmetryBoundsBinning has no meaning unless at least one symmetry rule is also set.
			if (((rules & RegionsOfInterestValidationRules.SymmetryBoundsBinning) != RegionsOfInterestValidationRules.None) && (!horizontalSymmetry) && (!verticalSymmetry))
			{
				return false;
			}

			// Horizontal symmetry needs every permitted width to be even, so all three width
			// values must be even; for example, an increment of 3 makes the rules invalid.
			if (horizontalSymmetry)
			{
				if ((minimumWidth % 2 != 0) || (maximumWidth % 2 != 0) || (incrementWidth % 2 != 0))
				{
					return false;
				}
			}

			if (verticalSymmetry)
			{
				if ((minimumHeight % 2 != 0) || (maximumHeight % 2 != 0) || (incrementHeight % 2 != 0))
				{
					return false;
				}
			}

			// When both axes must be symmetric, each region must sit centered on both axes, so
			// MaximumRegionsCount must be exactly 1.
			if (horizontalSymmetry)
			{
				if (verticalSymmetry)
				{
					if (maximumRegionsCount != 1)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Each check records the members it found invalid in the accumulator, and later checks
		/// skip members that are already flagged, so one bad value does not produce a chain of
		/// follow-on errors.
		/// </summary>
		private IEnumerable<RegionOfInterestError> ValidateRegion(RegionOfInterest region)
		{
			RegionErrorAccumulator accumulator = new RegionErrorAccumulator();

			// For each axis, the basic range checks run first, then the combined
			// offset-plus-length check and the binning divisibility check, which both depend on
			// their flags.
			ValidateBasicX(region.X, accumulator);
			ValidateBasicWidth(region.Width, accumulator);
			ValidateXBinning(region.XBinning, accumulator);
			ValidateColumns(region.X, region.Width, accumulator);
			ValidateBinnedWidth(region.Width, region.XBinning, accumulator);

			ValidateBasicY(region.Y, accumulator);
			ValidateBasicHeight(region.Height, accumulator);
			ValidateYBinning(region.YBinning, accumulator);
			ValidateRows(region.Y, region.Height, accumulator);
			ValidateBinnedHeight(region.Height, region.YBinning, accumulator);

			//Note: Here we can only do isolated symmetry validation (e.g. horizontally symmetric).
			ValidateIsolatedHorizontalSymmetry(region, accumulator);

			ValidateIsolatedVerticalSymmetry(region, accumulator);

			// These final checks apply the configured minimum, maximum and increment, and only to
			// members that no earlier check flagged, so a member already out of bounds is not
			// reported a second time.
			ValidateX(region.X, accumulator);
			ValidateWidth(region.Width, accumulator);
			ValidateY(region.Y, accumulator);
			ValidateHeight(region.Height, accumulator);

			// Returns null instead of an empty list, which the collection overload's Where relies
			// on to drop regions with no errors.
			return (accumulator.HasErrors) ? accumulator.Errors : null;
		}

		/// <summary>
		/// An offset must lie between 0 and one less than the maximum length, as worked out by
		/// Numerics.IsInRange.
		/// </summary>
		private void ValidateBasicX(int x, RegionErrorAccumulator accumulator)
		{
			if (!Numerics.IsInRange(x, 0, (MaximumWidth - 1)))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.X;
				accumulator.Errors.Add(RegionOfInterestError.XOutOfRange);
			}
		}

		private void ValidateBasicY(int y, RegionErrorAccumulator accumulator)
		{
			if (!Numerics.IsInRange(y, 0, (MaximumHeight - 1)))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.Y;
				accumulator.Errors.Add(RegionOfInterestError.YOutOfRange);
			}
		}

		private void ValidateBasicWidth(int width, RegionErrorAccumulator accumulator)
		{
			if (!Numerics.IsInRange(width, 1, MaximumWidth))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.Width;
				accumulator.Errors.Add(RegionOfInterestError.WidthOutOfRange);
			}
		}

		private void ValidateBasicHeight(int height, RegionErrorAccumulator accumulator)
		{
			if (!Numerics.IsInRange(height, 1, MaximumHeight))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.Height;
				accumulator.Errors.Add(RegionOfInterestError.HeightOutOfRange);
			}
		}

		/// <summary>
		/// A binning fails if it is outside 1 to MaximumWidth, or if a non-empty limit list is set
		/// and does not contain it.
		/// </summary>
		private void ValidateXBinning(int xBinning, RegionErrorAccumulator accumulator)
		{
			if ((!Numerics.IsInRange(xBinning, 1, MaximumWidth)) || ((XBinningLimits != null) && (XBinningLimits.Any()) && (!XBinningLimits.Contains(xBinning))))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.XBinning;
				accumulator.Errors.Add(RegionOfInterestError.XBinningOutOfRange);
			}
		}

		private void ValidateYBinning(int yBinning, RegionErrorAccumulator accumulator)
		{
			if ((!Numerics.IsInRange(yBinning, 1, MaximumHeight)) || ((YBinningLimits != null) && (YBinningLimits.Any()) && (!YBinningLimits.Contains(yBinning))))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.YBinning;
				accumulator.Errors.Add(RegionOfInterestError.YBinningOutOfRange);
			}
		}

		/// <summary>
		/// Skips the check when X or Width is already flagged, so only members that passed the
		/// basic checks are combined.
		/// </summary>
		private void ValidateColumns(int x, int width, RegionErrorAccumulator accumulator)
		{
			if (((accumulator.InvalidMembers & InvalidRegionMembers.X) != 0) || ((accumulator.InvalidMembers & InvalidRegionMembers.Width) != 0))
			{
				return;
			}

			// The sum is taken in double so that large x and width values cannot overflow int.
			// Example: MaximumWidth 100, x 90, width 20 gives 110 > 100, so both members are
			// flagged and ColumnsOutOfRange is added.
			if (((double)x + width) > MaximumWidth)
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.X;
				accumulator.InvalidMembers |= InvalidRegionMembers.Width;
				accumulator.Errors.Add(RegionOfInterestError.ColumnsOutOfRange);
			}
		}

		private void ValidateRows(int y, int height, RegionErrorAccumulator accumulator)
		{
			if (((accumulator.InvalidMembers & InvalidRegionMembers.Y) != 0) || ((accumulator.InvalidMembers & InvalidRegionMembers.Height) != 0))
			{
				return;
			}

			if (((double)y + height) > MaximumHeight)
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.Y;
				accumulator.InvalidMembers |= InvalidRegionMembers.Height;
				accumulator.Errors.Add(RegionOfInterestError.RowsOutOfRange);
			}
		}

		/// <summary>
		/// Skips the check when the width or binning is already flagged, so a binning that failed
		/// its own check is never used as the divisor below.
		/// </summary>
		private void ValidateBinnedWidth(int width, int xBinning, RegionErrorAccumulator accumulator)
		{
			if (((accumulator.InvalidMembers & InvalidRegionMembers.Width) != 0) || ((accumulator.InvalidMembers & InvalidRegionMembers.XBinning) != 0))
			{
				return;
			}

			// Example: width 30 with XBinning 4 leaves a remainder of 2, so WidthCannotBeBinned is
			// reported; XBinning 5 divides 30 exactly and passes.
			if ((width % xBinning) != 0)
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.Width;
				accumulator.Errors.Add(RegionOfInterestError.WidthCannotBeBinned);
			}
		}

		private void ValidateBinnedHeight(int height, int yBinning, RegionErrorAccumulator accumulator)
		{
			if (((accumulator.InvalidMembers & InvalidRegionMembers.Height) != 0) || (accumulator.InvalidMembers & InvalidRegionMembers.YBinning) != 0)
			{
				return;
			}

			if ((height % yBinning) != 0)
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.Height;
				accumulator.Errors.Add(RegionOfInterestError.HeightCannotBeBinned);
			}
		}

		/// <summary>
		/// Runs only under the HorizontalSymmetry rule. Centering is checked first, and the binning
		/// check runs only when the region is centered and SymmetryBoundsBinning is set.
		/// </summary>
		private void ValidateIsolatedHorizontalSymmetry(RegionOfInterest region, RegionErrorAccumulator accumulator)
		{
			if ((Rules & RegionsOfInterestValidationRules.HorizontalSymmetry) == 0)
			{
				return;
			}

			//Don't validate binning if there is nothing to state binning breaks our symmetry
			bool validateBinning = (Rules & RegionsOfInterestValidationRules.SymmetryBoundsBinning) != RegionsOfInterestValidationRules.None;

			InvalidRegionMembers horizontalErrorTarget = InvalidRegionMembers.X | InvalidRegionMembers.Width;
			// X or Width that is already invalid makes a centering test meaningless, so the
			// symmetry check is skipped.
			if ((accumulator.InvalidMembers & horizontalErrorTarget) != 0)
			{
				return;
			}
			// A binning that is already invalid could be zero or otherwise unusable in the modulo
			// test, so only the centering part runs.
			if ((accumulator.InvalidMembers & InvalidRegionMembers.XBinning) != 0)
			{
				validateBinning = false;
			}

			// Centering is always blamed on X, and on Width only when the width is odd.
			if (!region.IsCenteredHorizontally(MaximumWidth))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.X;
				if (region.Width % 2 != 0)
				{
					accumulator.InvalidMembers |= InvalidRegionMembers.Width;
				}
				accumulator.Errors.Add(RegionOfInterestError.ColumnsAssymmetric);
			}
			else if (validateBinning)
			{
				if (XBinningBreaksSymmetry(region))
				{
					accumulator.InvalidMembers |= InvalidRegionMembers.XBinning;
					accumulator.Errors.Add(RegionOfInterestError.XBinningBreaksSymmetry);
				}
			}
		}

		private void ValidateIsolatedVerticalSymmetry(RegionOfInterest region, RegionErrorAccumulator accumulator)
		{
			if ((Rules & RegionsOfInterestValidationRules.VerticalSymmetry) == 0)
			{
				return;
			}

			//Don't validate binning if there is nothing to state binning breaks our symmetry
			bool validateBinning = (Rules & RegionsOfInterestValidationRules.SymmetryBoundsBinning) != RegionsOfInterestValidationRules.None;

			InvalidRegionMembers verticalErrorTarget = InvalidRegionMembers.Y | InvalidRegionMembers.Height;
			if ((accumulator.InvalidMembers & verticalErrorTarget) != 0)
			{
				return;
			}
			if ((accumulator.InvalidMembers & InvalidRegionMembers.YBinning) != 0)
			{
				validateBinning = false;
			}

			if (!region.IsCenteredVertically(MaximumHeight))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.Y;
				if (region.Height % 2 != 0)
				{
					accumulator.InvalidMembers |= InvalidRegionMembers.Height;
				}
				accumulator.Errors.Add(RegionOfInterestError.RowsAssymmetric);
			}
			else if (validateBinning)
			{
				if (YBinningBreaksSymmetry(region))
				{
					accumulator.InvalidMembers |= InvalidRegionMembers.YBinning;
					accumulator.Errors.Add(RegionOfInterestError.YBinningBreaksSymmetry);
				}
			}
		}

		/// <summary>
		/// The 4-argument IsInRange also applies IncrementX, so an offset inside the bounds can
		/// still fail when it is off the configured step.
		/// </summary>
		private void ValidateX(int x, RegionErrorAccumulator accumulator)
		{
			if ((accumulator.InvalidMembers & InvalidRegionMembers.X) != 0)
			{
				return;
			}

			if (!Numerics.IsInRange(x, MinimumX, MaximumX, IncrementX))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.X;
				accumulator.Errors.Add(RegionOfInterestError.XOutOfRange);
			}
		}

		private void ValidateY(int y, RegionErrorAccumulator accumulator)
		{
			if ((accumulator.InvalidMembers & InvalidRegionMembers.Y) != 0)
			{
				return;
			}

			if (!Numerics.IsInRange(y, MinimumY, MaximumY, IncrementY))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.Y;
				accumulator.Errors.Add(RegionOfInterestError.YOutOfRange);
			}
		}

		private void ValidateWidth(int width, RegionErrorAccumulator accumulator)
		{
			if ((accumulator.InvalidMembers & InvalidRegionMembers.Width) != 0)
			{
				return;
			}

			if (!Numerics.IsInRange(width, MinimumWidth, MaximumWidth, IncrementWidth))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.Width;
				accumulator.Errors.Add(RegionOfInterestError.WidthOutOfRange);
			}
		}

		private void ValidateHeight(int height, RegionErrorAccumulator accumulator)
		{
			if ((accumulator.InvalidMembers & InvalidRegionMembers.Height) != 0)
			{
				return;
			}

			if (!Numerics.IsInRange(height, MinimumHeight, MaximumHeight, IncrementHeight))
			{
				accumulator.InvalidMembers |= InvalidRegionMembers.Height;
				accumulator.Errors.Add(RegionOfInterestError.HeightOutOfRange);
			}
		}

		/// <summary>
		/// Binning keeps symmetry only when the distance from the region's left edge to the sensor
		/// midline is a whole number of bins. Example: MaximumWidth 100 gives a middle of 50; X 20
		/// with XBinning 4 gives 30 % 4 = 2, which breaks symmetry, while XBinning 5 gives 0, which
		/// keeps it.
		/// </summary>
		private bool XBinningBreaksSymmetry(RegionOfInterest region)
		{
			int unbinnedMiddleX = MaximumWidth / 2;
			return ((unbinnedMiddleX - region.X) % region.XBinning != 0);
		}

		private bool YBinningBreaksSymmetry(RegionOfInterest region)
		{
			int unbinnedMiddleY = MaximumHeight / 2;
			return ((unbinnedMiddleY - region.Y) % region.YBinning != 0);
		}

		/// <summary>
		/// Returns null when the accumulator is still empty. The accumulator can already hold a
		/// count error added earlier by the caller.
		/// </summary>
		private IEnumerable<KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>> ValidateRegions(IEnumerable<RegionOfInterest> regions, GroupErrorAccumulator accumulator)
		{
			ValidateXBinningAlignment(regions, accumulator);
			ValidateYBinningAlignment(regions, accumulator);

			return (accumulator.HasErrors) ? accumulator.Errors : null;
		}

		/// <summary>
		/// Regions past MaximumRegionsCount, in collection order, are reported together under one
		/// RegionsCountOutOfRange entry. Example: 5 regions with a maximum of 3 reports the last 2
		/// and returns the first 3.
		/// </summary>
		private IEnumerable<RegionOfInterest> ValidateRegionsCount(IEnumerable<RegionOfInterest> regions, GroupErrorAccumulator accumulator)
		{
			IEnumerable<RegionOfInterest> excessRegions = regions.Skip(MaximumRegionsCount);

			if (excessRegions.Any())
			{
				accumulator.Errors.Add(new KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>(RegionOfInterestGroupError.RegionsCountOutOfRange, excessRegions.ToList()));
			}

			return regions.Take(MaximumRegionsCount).ToList();
		}

		/// <summary>
		/// Finds every pair of regions that share columns but whose X binning does not line up, and
		/// turns each pair's overlapping columns into a full-height area of binning 1. Touching or
		/// overlapping areas are then merged, and one XBinningMisalignment error is reported for
		/// each merged area.
		/// </summary>
		private void ValidateXBinningAlignment(IEnumerable<RegionOfInterest> regions, GroupErrorAccumulator accumulator)
		{
			if ((rules_ & RegionsOfInterestValidationRules.XBinningAlignment) == 0)
			{
				return;
			}

			// The counter is incremented inside the query, so each region is paired only with the
			// regions after it, and each unordered pair is visited once. This holds only because
			// the query is enumerated a single time.
			int queryCounter = 0;
			// Example of an area: r1 at X 10 with width 30 covers 10 to 40, and r2 at X 30 with
			// width 20 covers 30 to 50, so the area starts at 30 with width min(40, 50) - 30 = 10.
			// Regions whose areas are equal under RegionOfInterest's own equality share a group,
			// and the groups are ordered by area X so the merge loop sees them from left to right.
			IOrderedEnumerable<IGrouping<RegionOfInterest, RegionOfInterest>> groups = regions.Select(r1 => new { r1, skip = ++queryCounter })
																							  .SelectMany(a => regions.Skip(a.skip), (a, r2) => new { a.r1, r2 })
																							  .Where(pair => (pair.r1.SharesColumns(pair.r2)) && !(pair.r1.IsXBinningAligned(pair.r2)))
																							  .Select(pair => new
																									  {
																										  pair,
																										  x = Math.Max(pair.r1.X, pair.r2.X)
																									  })
																							  .Select(a => new
																									  {
																										  a.pair,
																										  invalidArea = new RegionOfInterest(a.x, Math.Min(a.pair.r1.X + a.pair.r1.Width, a.pair.r2.X + a.pair.r2.Width) - a.x, 1, minimumY_, maximumHeight_, 1)
																									  })
																							  .SelectMany(a => new[]
																											   {
																												   a.pair.r1,
																												   a.pair.r2
																											   },
																										  (a, r) => new
																												  {
																													  a.invalidArea,
																													  r
																												  })
																							  .GroupBy(a => a.invalidArea, a => a.r)
																							  .OrderBy(g => g.Key.X);

			// Holds the merged area grown so far, as a grouping whose key is the area and whose
			// members are the offending regions.
			IGrouping<RegionOfInterest, RegionOfInterest> previousRegionGroup = null;
			foreach (IGrouping<RegionOfInterest, RegionOfInterest> regionGroup in groups)
			{
				if (previousRegionGroup == null)
				{
					previousRegionGroup = regionGroup;
					continue;
				}

				RegionOfInterest previousRegion = previousRegionGroup.Key;
				RegionOfInterest currentRegion = regionGroup.Key;
				// When the next area does not share columns with the merged one, the merged area
				// is complete. It is emitted and the next area starts a new run.
				if (!previousRegion.SharesColumns(currentRegion))
				{
					// The reported list starts with the area itself and is followed by the regions
					// involved; Union removes duplicate regions.
					accumulator.Errors.Add(new KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>(RegionOfInterestGroupError.XBinningMisalignment, new[] { previousRegion }.Union(previousRegionGroup).ToList()));
					previousRegionGroup = regionGroup;
					continue;
				}

				// The merged area spans from the leftmost start to the rightmost end of the two
				// areas and keeps the full-height rows of the earlier one.
				int combinedX = Math.Min(previousRegion.X, currentRegion.X);
				RegionOfInterest combinedInvalidArea = new RegionOfInterest(combinedX, Math.Max(previousRegion.X + previousRegion.Width, currentRegion.X + currentRegion.Width) - combinedX, 1, previousRegion.Y, previousRegion.Height, 1);
				IEnumerable<RegionOfInterest> combinedGroup = previousRegionGroup.Union(regionGroup);
				// Regrouping all members under a single constant key is how a grouping is rebuilt
				// with the new merged area as its key; Single cannot fail because both groups
				// contribute members.
				previousRegionGroup = combinedGroup.GroupBy(r => combinedInvalidArea).Single();
			}

			// The loop emits an area only when a gap follows it, so the last merged area is
			// emitted here; with no misaligned pairs this variable stays null and nothing is
			// added.
			if (previousRegionGroup != null)
			{
				accumulator.Errors.Add(new KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>(RegionOfInterestGroupError.XBinningMisalignment, new[] { previousRegionGroup.Key }.Union(previousRegionGroup).ToList()));
			}
		}

		/// <summary>
		/// Works like the X version but on rows: the areas span the full sensor width, are ordered
		/// by Y, are merged when they share rows, and are reported as YBinningMisalignment.
		/// </summary>
		private void ValidateYBinningAlignment(IEnumerable<RegionOfInterest> regions, GroupErrorAccumulator accumulator)
		{
			if ((rules_ & RegionsOfInterestValidationRules.YBinningAlignment) == 0)
			{
				return;
			}

			int queryCounter = 0;
			// The counter makes each region pair only with the regions after it, which is valid
			// only for the single enumeration made by the loop below.
			IOrderedEnumerable<IGrouping<RegionOfInterest, RegionOfInterest>> groups = regions.Select(r1 => new { r1, skip = ++queryCounter })
																							  .SelectMany(a => regions.Skip(a.skip), (a, r2) => new { a.r1, r2 })
																							  .Where(pair => (pair.r1.SharesRows(pair.r2)) && !(pair.r1.IsYBinningAligned(pair.r2)))
																							  .Select(pair => new
																									  {
																										  pair,
																										  y = Math.Max(pair.r1.Y, pair.r2.Y)
																									  })
																							  .Select(a => new
																									  {
																										  a.pair,
																										  invalidArea = new RegionOfInterest(minimumX_, maximumWidth_, 1, a.y, Math.Min(a.pair.r1.Y + a.pair.r1.Height, a.pair.r2.Y + a.pair.r2.Height) - a.y, 1)
																									  })
																							  .SelectMany(a => new[]
																											   {
																												   a.pair.r1,
																												   a.pair.r2
																											   },
																										  (a, r) => new
																												  {
																													  a.invalidArea,
																													  r
																												  })
																							  .GroupBy(a => a.invalidArea, a => a.r)
																							  .OrderBy(g => g.Key.Y);

			IGrouping<RegionOfInterest, RegionOfInterest> previousRegionGroup = null;
			foreach (IGrouping<RegionOfInterest, RegionOfInterest> regionGroup in groups)
			{
				if (previousRegionGroup == null)
				{
					previousRegionGroup = regionGroup;
					continue;
				}

				RegionOfInterest previousRegion = previousRegionGroup.Key;
				RegionOfInterest currentRegion = regionGroup.Key;
				if (!previousRegion.SharesRows(currentRegion))
				{
					accumulator.Errors.Add(new KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>(RegionOfInterestGroupError.YBinningMisalignment, new[] { previousRegion }.Union(previousRegionGroup).ToList()));
					previousRegionGroup = regionGroup;
					continue;
				}

				int combinedY = Math.Min(previousRegion.Y, currentRegion.Y);
				RegionOfInterest combinedInvalidArea = new RegionOfInterest(previousRegion.X, previousRegion.Width, 1, combinedY, Math.Max(previousRegion.Y + previousRegion.Height, currentRegion.Y + currentRegion.Height) - combinedY, 1);
				IEnumerable<RegionOfInterest> combinedGroup = previousRegionGroup.Union(regionGroup);
				previousRegionGroup = combinedGroup.GroupBy(r => combinedInvalidArea).Single();
			}

			if (previousRegionGroup != null)
			{
				accumulator.Errors.Add(new KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>(RegionOfInterestGroupError.YBinningMisalignment, new[] { previousRegionGroup.Key }.Union(previousRegionGroup).ToList()));
			}
		}

		/// <summary>
		/// Bit flags that record which members of the region under check are already known to be
		/// invalid, so later checks can skip them.
		/// </summary>
		[Flags]
		private enum InvalidRegionMembers
		{
			None = 0,

			X = 1 << 0,
			Y = 1 << 1,

			Width = 1 << 2,
			Height = 1 << 3,

			XBinning = 1 << 4,
			YBinning = 1 << 5
		}

		/// <summary>
		/// Collects the errors for one region, plus the flags that the dependent checks read; one
		/// instance is created for each region.
		/// </summary>
		private sealed class RegionErrorAccumulator
		{
			private List<RegionOfInterestError> errors_;

			public InvalidRegionMembers InvalidMembers
			{
				get;
				set;
			}

			public bool HasErrors
			{
				get { return (errors_ != null) && (errors_.Count != 0); }
			}

			public List<RegionOfInterestError> Errors
			{
				// The list is created only on first access, so HasErrors can report false without
				// allocating.
				get { return errors_ ?? (errors_ = new List<RegionOfInterestError>()); }
			}
		}

		/// <summary>
		/// Collects group errors across one call to the collection overload; it has no member flags
		/// because group checks do not depend on each other.
		/// </summary>
		private sealed class GroupErrorAccumulator
		{
			private List<KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>> errors_;

			public bool HasErrors
			{
				get { return (errors_ != null) && (errors_.Count != 0); }
			}

			public List<KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>> Errors
			{
				get { return errors_ ?? (errors_ = new List<KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>>()); }
			}
		}
	}
}
