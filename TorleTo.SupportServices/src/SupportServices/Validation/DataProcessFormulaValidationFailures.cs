namespace TorleTo.SupportServices.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Representation of a programmatically minable data process validation failure.
    /// </summary>
    public class DataProcessValidationFailure
    {
        /// <summary>
        /// A collection of warnings that were encountered during validation of the data process.
        /// </summary>
        public ReadOnlyCollection<DataProcessWarning> Warnings { get; private set; }

        /// <summary>
        /// A collection of errors that were encountered during validation of the data process.
        /// </summary>
        public ReadOnlyCollection<DataProcessError> Errors { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="warnings"><see cref="Warnings"/></param>
        /// <param name="errors"><see cref="Errors"/></param>
        internal DataProcessValidationFailure(ReadOnlyCollection<DataProcessWarning> warnings, ReadOnlyCollection<DataProcessError> errors)
        {
            // Both collections are required non-null; an empty collection means none of that kind.
            if (warnings == null)
                throw new ArgumentNullException("warnings");

            if (errors == null)
                throw new ArgumentNullException("errors");

            // The collections are kept as given, so callers should not modify the lists behind
            // them.
            Warnings = warnings;
            Errors = errors;
        }
    }

    /// <summary>
    /// Representation of a programmatically minable string data process validation failure.
    /// </summary>
    public class StringDataProcessValidationFailure : DataProcessValidationFailure
    {
        /// <summary>
        /// The string formula line number that this validation failure corresponds to.
        /// </summary>
        public int LineNumber { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="warnings"><see cref="DataProcessValidationFailure.Warnings"/></param>
        /// <param name="errors"><see cref="DataProcessValidationFailure.Errors"/></param>
        /// <param name="lineNumber"><see cref="LineNumber"/></param>
        internal StringDataProcessValidationFailure(ReadOnlyCollection<DataProcessWarning> warnings, ReadOnlyCollection<DataProcessError> errors, int lineNumber)
            : base(warnings, errors)
        {
            // May be -1 for failures not tied to a specific data process.
            LineNumber = lineNumber;
        }
    }

    /// <summary>
    /// Representation of a programmatically minable string data process collection validation failure.
    /// </summary>
    public class StringDataProcessesValidationFailure
    {
        /// <summary>
        /// The list of every issue of this validation failure instance.
        /// </summary>
        public ReadOnlyCollection<StringDataProcessValidationFailure> Errors { get; private set; }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="processProblems"><see cref="Errors"/></param>
        internal StringDataProcessesValidationFailure(List<StringDataProcessValidationFailure> processProblems)
        {
            // Wraps the given list without copying, so later changes to that list show through
            // Errors.
            Errors = new ReadOnlyCollection<StringDataProcessValidationFailure>(processProblems);
        }
    }

    /// <summary>
    /// Representation of a programmatically minable blemish correction data process validation failure.
    /// </summary>
    public class BlemishCorrectionDataProcessValidationFailure : DataProcessValidationFailure
    {
        /// <summary>
        /// The line number of the defect map file that the error was encountered while reading.
        /// </summary>
        public int DefectMapFileLineNumber { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="warnings"><see cref="DataProcessValidationFailure.Warnings"/></param>
        /// <param name="errors"><see cref="DataProcessValidationFailure.Errors"/></param>
        /// <param name="defectMapFileLineNumber"><see cref="DefectMapFileLineNumber"/></param>
        internal BlemishCorrectionDataProcessValidationFailure(ReadOnlyCollection<DataProcessWarning> warnings, ReadOnlyCollection<DataProcessError> errors, int defectMapFileLineNumber)
            : base(warnings, errors)
        {
            // Recorded as given, with no range check.
            DefectMapFileLineNumber = defectMapFileLineNumber;
        }
    }

    /// <summary>
    /// Representation of a programmatically minable validation error of a data process formula.
    /// </summary>
    public class DataProcessFormulaValidationFailure
    {
        /// <summary>
        /// A dictionary of data-process failures in a lookup hash keyed by data-process index. Any failure which is not directly tied to a specific data-process will be keyed at <c>-1</c>.
        /// </summary>
        public ILookup<int, DataProcessValidationFailure> Failures { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="failures"><see cref="Failures"/></param>
        internal DataProcessFormulaValidationFailure(ILookup<int, DataProcessValidationFailure> failures)
        {
            // A lookup returns an empty sequence for a missing key, so a null lookup is the only
            // invalid input.
            if (failures == null)
                throw new ArgumentNullException("failures");
            Failures = failures;
        }
    }
}
