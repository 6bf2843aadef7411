using TorleTo.Interop.PI;
using TorleTo.SupportServices;
using TorleTo.SupportServices.Threading;
using TorleTo.SupportServices.Validation;


namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Represents a <see cref="Constraint{T}"/> implementation for
    /// <see cref="ModulationCollection"/>.
    /// </summary>
    public class ModulationConstraint : Constraint<ModulationCollection>
    {
        /// <summary>
        /// Gets <see cref="RangeConstraint{T}"/> the constraint for the
        /// modulation durations.
        /// </summary>
        public RangeConstraint<double> DurationConstraint { get; private set; }

        /// <summary>
        /// Gets <see cref="RangeConstraint{T}"/> the constraint for the
        /// phases.
        /// </summary> 
        public RangeConstraint<double> PhaseConstraint { get; private set; }

        /// <summary>
        /// Gets <see cref="RangeConstraint{T}"/> the constraint for the
        /// frequencies.
        /// </summary> 
        public RangeConstraint<double> FrequencyConstraint { get; private set; }

        /// <summary>
        /// Gets <see cref="RangeConstraint{T}"/> the constraint for the
        /// output signal frequencies.
        /// </summary>
        public RangeConstraint<double> OutputSignalFrequencyConstraint { get; private set; }

        /// <summary>
        /// Upper bound on how many entries a modulation collection may hold; it is passed to the
        /// validator as MaximumModulationsCount.
        /// </summary>
        public int MaximumModulationCount { get; private set; }

        /// <summary>
        /// Gets the value specifying that the constraint is an empty set 
        /// meaning there are no valid values.
        /// </summary>
        public bool IsEmptySet { get; private set; }

        private ModulationsValidator validator;

        /// <summary>
        /// The base class is given the native struct too, so any shared state it reads from it is
        /// set before Initializer runs.
        /// </summary>
        internal ModulationConstraint(ModulationConstraintStruct constraintStruct)
            : base(constraintStruct)
        {
            Initializer(constraintStruct);
        }

        /// <summary>
        /// The four range constraints must be built before the validator, because its limits are
        /// copied from them as plain numbers rather than read live.
        /// </summary>
        private void Initializer(ModulationConstraintStruct constraintStruct)
        {
            // The second argument, 1e-06, is the same for every range here; it is passed on to
            // RangeConstraint with each native range.
            this.DurationConstraint = new RangeConstraint<double>(constraintStruct.duration_constraint,
                1e-06);
            this.FrequencyConstraint = new RangeConstraint<double>(constraintStruct.frequency_constraint,
                1e-06);
            this.PhaseConstraint = new RangeConstraint<double>(constraintStruct.phase_constraint,
                1e-06);
            OutputSignalFrequencyConstraint = new RangeConstraint<double>
                (constraintStruct.output_signal_frequency_constraint, 1e-06);
            // The native flag is an integer, and any non-zero value counts as an empty set.
            this.IsEmptySet = constraintStruct.emptySet != 0;
            this.MaximumModulationCount = constraintStruct.maximum_modulation_count;

            // The validator takes snapshots of each minimum, maximum and increment, so a later
            // change to a range constraint object is not seen by it.
            this.validator = new ModulationsValidator
            {
                MinimumDuration = this.DurationConstraint.MinimumValue,
                MaximumDuration = this.DurationConstraint.MaximumValue,
                IncrementDuration = this.DurationConstraint.Increment,
                MinimumFrequency = this.FrequencyConstraint.MinimumValue,
                MaximumFrequency = this.FrequencyConstraint.MaximumValue,
                IncrementFrequency = this.FrequencyConstraint.Increment,
                MinimumPhase = this.PhaseConstraint.MinimumValue,
                MaximumPhase = this.PhaseConstraint.MaximumValue,
                IncrementPhase = this.PhaseConstraint.Increment,
                MinimumOutputFrequency = this.OutputSignalFrequencyConstraint.MinimumValue,
                MaximumOutputFrequency = this.OutputSignalFrequencyConstraint.MaximumValue,
                IncrementOutputFrequency = this.OutputSignalFrequencyConstraint.Increment,
                MaximumModulationsCount = this.MaximumModulationCount,
            };
        }

        /// <summary>
        /// A collection is valid only when the validator returns null; any non-null result is
        /// treated as a failure.
        /// </summary>
        protected override bool DoIsValid(ModulationCollection value)
        {
            return validator.Validate(value) == null; 
        }
    }
}
