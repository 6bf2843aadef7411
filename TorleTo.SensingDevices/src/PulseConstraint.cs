/*
 * Wraps a native pulse constraint record for pulse values. The constructor hands the record to the
 * base class and then copies its delay and width ranges, empty-set flag and duration bounds into
 * read-only properties. Those same values configure one private PulseValidator. DoIsValid depends
 * on that validator, so it is usable only after construction has finished.
 */
using System;
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Validation;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// PulseConstraint
    /// </summary>
    public class PulseConstraint : Constraint<Pulse>
    {
        public RangeConstraint<Double> DelayConstraint { get; private set; }
        public RangeConstraint<Double> WidthConstraint { get; private set; }
        public Boolean IsEmptySet { get; private set; }
        public Double MinimumDuration { get; private set; }
        public Double MaximumDuration { get; private set; }

        internal PulseConstraint(PulseConstraintStruct constraintStruct)
            : base(constraintStruct)
        {
            Initializer(constraintStruct);
        }

        private void Initializer(PulseConstraintStruct constraintStruct)
        {
            // Both ranges get the same fixed 0.0001 second argument.
            DelayConstraint = new RangeConstraint<Double>(constraintStruct.delayConstraint, 0.0001);
            WidthConstraint = new RangeConstraint<Double>(constraintStruct.widthConstraint, 0.0001);
            // Convert.ToBoolean on a number gives true for any nonzero value and false only for
            // zero.
            IsEmptySet = Convert.ToBoolean(constraintStruct.emptySet);
            MinimumDuration = constraintStruct.minDuration;
            MaximumDuration = constraintStruct.maxDuration;

            // The validator is built once, from the values already copied above. Its limits cannot
            // drift from the public properties, because their setters are private and run only
            // here.
            validator = new PulseValidator()
            {
                MinimumDelay = DelayConstraint.MinimumValue,
                MaximumDelay = DelayConstraint.MaximumValue,
                IncrementDelay = DelayConstraint.Increment,

                MinimumWidth = WidthConstraint.MinimumValue,
                MaximumWidth = WidthConstraint.MaximumValue,
                IncrementWidth = WidthConstraint.Increment,
                SubNanosecondWidths = WidthConstraint.OutlyingValues,

                MinimumDuration = MinimumDuration,
                MaximumDuration = MaximumDuration
            };
        }

        protected override bool DoIsValid(Pulse value)
        {
            // A null result from Validate means no rule was broken. Any non-null result makes the
            // pulse invalid.
            return (validator.Validate(value) == null);
        }

        /// <summary>
        /// PulseValidator
        /// </summary>
        private PulseValidator validator;
    }
}
