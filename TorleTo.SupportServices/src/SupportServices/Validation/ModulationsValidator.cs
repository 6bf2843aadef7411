/*
 * Checks duration, frequency, phase and output frequency against configurable stepped ranges, and
 * caps how many modulations a list may hold. Each setter stores its value and re-runs
 * VerifyConstraints, which records the first configuration problem in cannotValidateError_. Every
 * Validate overload throws that message while it is non-empty. Single-modulation checks return
 * null or a list of ModulationError values, and the list overload groups these per modulation into
 * a ModulationsValidationFailure. Seal freezes the settings, so later setter calls throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Modulation = TorleTo.SensingDevices.Modulation;
using Numerics = TorleTo.SupportServices.Utilities.Numerics;

namespace TorleTo.SupportServices.Validation
{
	public class ModulationsValidator
	{
		/// <summary>
		/// Every setter below follows the same order: reject the call when sealed, return early
		/// when the value is unchanged, then store it and re-verify the whole configuration. One
		/// bad setting therefore leaves CanValidate false until it is corrected.
		/// </summary>
		public double MinimumDuration
		{
			get { return minimumDuration_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (minimumDuration_ == value)
				{
					return;
				}

				minimumDuration_ = value;

				// The problem is only recorded, not thrown, so settings can pass through invalid
				// combinations while they are assigned one at a time.
				VerifyConstraints();
			}
		}

		public double MaximumDuration
		{
			get { return maximumDuration_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (maximumDuration_ == value)
				{
					return;
				}

				maximumDuration_ = value;

				VerifyConstraints();
			}
		}

		public double IncrementDuration
		{
			get { return incrementDuration_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (incrementDuration_ == value)
				{
					return;
				}

				incrementDuration_ = value;

				VerifyConstraints();
			}
		}

		public double MinimumFrequency
		{
			get { return minimumFrequency_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (minimumFrequency_ == value)
				{
					return;
				}

				minimumFrequency_ = value;

				VerifyConstraints();
			}
		}

		public double MaximumFrequency
		{
			get { return maximumFrequency_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (maximumFrequency_ == value)
				{
					return;
				}

				maximumFrequency_ = value;

				VerifyConstraints();
			}
		}

		public double IncrementFrequency
		{
			get { return incrementFrequency_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (incrementFrequency_ == value)
				{
					return;
				}

				incrementFrequency_ = value;

				VerifyConstraints();
			}
		}

		public double MinimumPhase
		{
			get { return minimumPhase_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (minimumPhase_ == value)
				{
					return;
				}

				minimumPhase_ = value;

				VerifyConstraints();
			}
		}

		public double MaximumPhase
		{
			get { return maximumPhase_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (maximumPhase_ == value)
				{
					return;
				}

				maximumPhase_ = value;

				VerifyConstraints();
			}
		}

		public double IncrementPhase
		{
			get { return incrementPhase_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (incrementPhase_ == value)
				{
					return;
				}

				incrementPhase_ = value;

				VerifyConstraints();
			}
		}

		public double MinimumOutputFrequency
		{
			get { return minimumOutputFrequency_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (minimumOutputFrequency_ == value)
				{
					return;
				}

				minimumOutputFrequency_ = value;

				VerifyConstraints();
			}
		}

		public double MaximumOutputFrequency
		{
			get { return maximumOutputFrequency_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (maximumOutputFrequency_ == value)
				{
					return;
				}

				maximumOutputFrequency_ = value;

				VerifyConstraints();
			}
		}

		public double IncrementOutputFrequency
		{
			get { return incrementOutputFrequency_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationValidator is sealed.");
				}

				if (incrementOutputFrequency_ == value)
				{
					return;
				}

				incrementOutputFrequency_ = value;

				VerifyConstraints();
			}
		}

		/// <summary>
		/// A count of zero or below is recorded as invalid by VerifyConstraints; the list overload
		/// of Validate checks only this many leading modulations.
		/// </summary>
		public int MaximumModulationsCount
		{
			get { return maximumModulationsCount_; }
			set
			{
				if (IsSealed)
				{
					throw new InvalidOperationException("ModulationsValidator is sealed.");
				}

				if (maximumModulationsCount_ == value)
				{
					return;
				}

				maximumModulationsCount_ = value;

				VerifyConstraints();
			}
		}

		public bool IsSealed
		{
			get;
			private set;
		}

		/// <summary>
		/// Nothing in this class clears IsSealed, and sealing does not check CanValidate, so a
		/// validator can be sealed while its settings are still invalid.
		/// </summary>
		public void Seal()
		{
			IsSealed = true;
		}

		/// <summary>
		/// True only after the last VerifyConstraints run found every setting valid; a new instance
		/// starts with a non-empty message, so this stays false until some setter triggers a
		/// passing check.
		/// </summary>
		public bool CanValidate
		{
			get { return cannotValidateError_ == String.Empty; }
		}

		/// <summary>
		/// Returns null, not an empty sequence, when all four values are in range.
		/// </summary>
		public IEnumerable<ModulationError> Validate(double duration, double frequency, double phase, double outputFrequency)
		{
			if (!CanValidate)
			{
				throw new InvalidOperationException(cannotValidateError_);
			}

			return ValidateModulation(duration, frequency, phase, outputFrequency);
		}
		
		public IEnumerable<ModulationError> Validate(Modulation modulation)
		{
			if (modulation == null)
			{
				throw new ArgumentNullException("modulation");
			}
			if (!CanValidate)
			{
				throw new InvalidOperationException(cannotValidateError_);
			}
			
			return ValidateModulation(modulation);
		}

		/// <summary>
		/// Returns null when every checked modulation is in range and the count is within the
		/// limit; otherwise returns a failure carrying both facts.
		/// </summary>
		public ModulationsValidationFailure Validate(IEnumerable<Modulation> modulations)
		{
			if (modulations == null)
			{
				throw new ArgumentNullException("modulations");
			}
			if (!CanValidate)
			{
				throw new InvalidOperationException(cannotValidateError_);
			}

			// Verify there are not too many modulations.
			bool invalidCount;
			// Modulations beyond MaximumModulationsCount are not checked one by one; they only set
			// invalidCount. With a limit of 3 and five items, the first three are checked and
			// invalidCount is true.
			var validModulations = ValidateModulationsCount(modulations, out invalidCount);
		
			// ValidateModulation returns null for a valid modulation, so the null filter drops it;
			// errors are keyed by modulation, and modulations that compare equal share one group.
			var isolatedErrors = (from modulation in validModulations
			                      let errors = ValidateModulation(modulation)
			                      where errors != null
			                      from error in errors
			                      select new {m=modulation, e=error}).ToLookup(a => a.m, a => a.e);

			var failure = ((isolatedErrors.Count != 0) || invalidCount)
				? new ModulationsValidationFailure(isolatedErrors, invalidCount)
				: null;

			return failure;
		}

		/// <summary>
		/// Compares the thirteen settings, not IsSealed or the recorded error. Object.Equals covers
		/// two nulls and the same instance, so after it a single null means not equal.
		/// </summary>
		public static bool ValidatesEqually(ModulationsValidator x, ModulationsValidator y)
		{
			if (Equals(x, y))
			{
				return true;
			}

			if ((x == null) || (y == null))
			{
				return false;
			}

			return (x.MinimumDuration == y.MinimumDuration)
				&& (x.MaximumDuration == y.MaximumDuration)
				&& (x.IncrementDuration == y.IncrementDuration)
				&& (x.MinimumFrequency == y.MinimumFrequency)
				&& (x.MaximumFrequency == y.MaximumFrequency)
				&& (x.IncrementFrequency == y.IncrementFrequency)
				&& (x.MinimumPhase == y.MinimumPhase)
				&& (x.MaximumPhase == y.MaximumPhase)
				&& (x.IncrementPhase == y.IncrementPhase)
				&& (x.MinimumOutputFrequency == y.MinimumOutputFrequency)
				&& (x.MaximumOutputFrequency == y.MaximumOutputFrequency)
				&& (x.IncrementOutputFrequency == y.IncrementOutputFrequency)
				&& (x.MaximumModulationsCount == y.MaximumModulationsCount);
		}

		/// <summary>
		/// Checks the groups in a fixed order and keeps only the first failure: with
		/// MinimumDuration 0 and a bad phase range, the duration message is stored. Only clearing
		/// the message to empty enables validation.
		/// </summary>
		void VerifyConstraints()
		{
			if (!IsValidPositiveRange(MinimumDuration, MaximumDuration, IncrementDuration))
			{
				cannotValidateError_ = "Defined duration range is invalid.";
				return;
			}

			if (!IsValidPositiveRange(MinimumFrequency, MaximumFrequency, IncrementFrequency))
			{
				cannotValidateError_ = "Defined frequency range is invalid.";
				return;
			}

			if (!IsValidAngularRange(MinimumPhase, MaximumPhase, IncrementPhase))
			{
				cannotValidateError_ = "Defined phase range is invalid.";
				return;
			}

			if (!IsValidPositiveRange(MinimumOutputFrequency, MaximumOutputFrequency, IncrementOutputFrequency))
			{
				cannotValidateError_ = "Defined output frequency range is invalid.";
				return;
			}

			if (!IsValidMaximumModulationsCount(MaximumModulationsCount))
			{
				cannotValidateError_ = "Defined maximum modulations count is invalid.";
				return;
			}

			cannotValidateError_ = String.Empty;
		}
		
		/// <summary>
		/// The minimum must be strictly above zero, so a zero minimum fails whatever the other two
		/// values are.
		/// </summary>
		static bool IsValidPositiveRange(double minimum, double maximum, double increment)
		{
			return (minimum > 0.0) && Numerics.IsValidRange(minimum, maximum, increment, s_validationEpsilon);
		}
		
		/// <summary>
		/// Phase must lie within [0, 360): a maximum of 360 fails, while 359.9 can pass if the
		/// range check also agrees.
		/// </summary>
		static bool IsValidAngularRange(double minimum, double maximum, double increment)
		{
			return (minimum >= 0.0) && (maximum < 360.0) && Numerics.IsValidRange(minimum, maximum, increment, s_validationEpsilon);
		}
		
		static bool IsValidMaximumModulationsCount(int count)
		{
			return count > 0;
		}

		IEnumerable<ModulationError> ValidateModulation(Modulation modulation)
		{
			return ValidateModulation(modulation.Duration, modulation.Frequency, modulation.Phase, modulation.OutputFrequency);
		}

		/// <summary>
		/// The four checks run independently, so one call can report up to four errors, all tested
		/// with the same 1e-06 tolerance.
		/// </summary>
		IEnumerable<ModulationError> ValidateModulation(double duration, double frequency, double phase, double outputFrequency)
		{
			var errors = new ModulationErrorAccumulator();

			if (!Numerics.IsInRange(duration, MinimumDuration, MaximumDuration, IncrementDuration, s_validationEpsilon))
			{
				errors.Errors.Add(ModulationError.DurationOutOfRange);
			}

			if (!Numerics.IsInRange(frequency, MinimumFrequency, MaximumFrequency, IncrementFrequency, s_validationEpsilon))
			{
				errors.Errors.Add(ModulationError.FrequencyOutOfRange);
			}

			if (!Numerics.IsInRange(phase, MinimumPhase, MaximumPhase, IncrementPhase, s_validationEpsilon))
			{
				errors.Errors.Add(ModulationError.PhaseOutOfRange);
			}

			if (!Numerics.IsInRange(outputFrequency, MinimumOutputFrequency, MaximumOutputFrequency, IncrementOutputFrequency, s_validationEpsilon))
			{
				errors.Errors.Add(ModulationError.OutputFrequencyOutOfRange);
			}

			return errors.HasErrors ? errors.Errors : null;
		}

		/// <summary>
		/// Skip and Take each enumerate the sequence, so a lazy source is read twice; ToList fixes
		/// the kept items so the query in Validate does not read the source again.
		/// </summary>
		IEnumerable<Modulation> ValidateModulationsCount(IEnumerable<Modulation> modulations, out bool invalidCount)
		{
			invalidCount = modulations.Skip(MaximumModulationsCount).Any();

			return modulations.Take(MaximumModulationsCount).ToList();
		}

		/// <summary>
		/// Creates the list only when it is first requested, so HasErrors is false for an
		/// accumulator that was never written to.
		/// </summary>
		private sealed class ModulationErrorAccumulator
		{
			public bool HasErrors
			{
				get { return (errors_ != null) && (errors_.Count != 0); }
			}

			public List<ModulationError> Errors
			{
				get
				{
					if (errors_ == null)
					{
						errors_ = new List<ModulationError>();
					}

					return errors_;
				}
			}

			List<ModulationError> errors_;
		}
		
		const double s_validationEpsilon = 1e-06;

		double minimumDuration_;
		double maximumDuration_;
		double incrementDuration_;
		double minimumPhase_;
		double maximumPhase_;
		double incrementPhase_;
		double minimumFrequency_;
		double maximumFrequency_;
		double incrementFrequency_;
		double minimumOutputFrequency_;
		double maximumOutputFrequency_;
		double incrementOutputFrequency_;
		int maximumModulationsCount_;

		/// <summary>
		/// Starts non-empty so that a new validator, whose settings all default to zero, cannot
		/// validate until its setters produce a passing check.
		/// </summary>
		string cannotValidateError_ = "Defined duration range is invalid.";
	}
}
