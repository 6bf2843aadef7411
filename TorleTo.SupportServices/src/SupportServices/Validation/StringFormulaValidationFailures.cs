using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TorleTo.SupportServices.Validation
{
    /// <summary>
    /// Representation of a programmatically minable string formula parser validation error.
    /// </summary>
    public class StringFormulaSyntaxErrorDetails
    {
        /// <summary>
        /// The error enumeration.
        /// </summary>
        public StringFormulaSyntaxError Error { get; private set; }
        /// <summary>
        /// The line number of the error.
        /// </summary>
        public int LineNumber { get; private set; }

        /// <summary>
        /// The function with the issue.
        /// </summary>
        public string Function { get; private set; }

        /// <summary>
        /// The Zero-Based Parameter Number of the error, as represented in the string formula, where applicable. Will be <code>null</code> for errors that do not pertain to individual parameters.
        /// </summary>
        public int? Parameter { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="code"><see cref="Error"/></param>
        /// <param name="line"><see cref="LineNumber"/></param>
        /// <param name="function"><see cref="Function"/></param>
        /// <param name="parameter"><see cref="Parameter"/></param>
        public StringFormulaSyntaxErrorDetails(StringFormulaSyntaxError code, int line, string function = null, int? parameter = null)
        {
            // Stored as given; line and parameter are not range-checked.
            Error = code;
            LineNumber = line;
            Function = function;
            Parameter = parameter;
        }
    }

    /// <summary>
    /// Representation of a programmatically minable string formula parser validation failure.
    /// </summary>
    public class StringFormulaSyntaxFailure
    {
        /// <summary>
        /// The list of every issue of this validation failure instance.
        /// </summary>
        public ReadOnlyCollection<StringFormulaSyntaxErrorDetails> Errors { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="formulaProblems"></param>
        public StringFormulaSyntaxFailure(List<StringFormulaSyntaxErrorDetails> formulaProblems)
        {
            // Wraps the caller's list without copying, so later changes to that list show through
            // Errors, and a null list makes the wrapper throw.
            Errors = new ReadOnlyCollection<StringFormulaSyntaxErrorDetails>(formulaProblems);
        }
    }

    /// <summary>
    /// Representation of a programmatically minable complex string formula validation failure.
    /// </summary>
    public class StringFormulaValidationFailure
    {
        /// <summary>
        /// The syntax/string parser validation issues for this instance.
        /// </summary>
        public StringFormulaSyntaxFailure SyntaxFailure { get; private set; }

        /// <summary>
        /// The string data processes validation issues for this instance.
        /// </summary>
        public StringDataProcessesValidationFailure DataProcessFailure { get; private set; }

        /// <summary>
        /// <br><c>true</c> when only warnings exist;</br>
        /// <br><c>false</c> when any errors exist;</br>
        /// <br><c>null</c> when there are neither warnings nor errors.</br>
        /// </summary>
        public bool? DataProcessWarningsOnly { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="formulaFailures">Failures of the string parser.</param>
        /// <param name="processFailures">Failures of the data processes.</param>
        /// <param name="processLineNumbers">Map for process validation failures back to their lines on the string formula</param>
        /// <param name="excludeWarnings">Whether or not to suppress warnings.</param>
        public StringFormulaValidationFailure(StringFormulaSyntaxFailure formulaFailures, DataProcessFormulaValidationFailure processFailures,
                                              Dictionary<int, int> processLineNumbers, bool excludeWarnings)
        {
            // Exactly one of the two failure kinds must be supplied.
            if (formulaFailures == null && processFailures == null)
                throw new InvalidProgramException("In order to create a failure, formula or process validation must not be null!");
            if (formulaFailures != null && processFailures != null)
                throw new InvalidProgramException("We can't have syntax errors and process errors simultaneously!");

            SyntaxFailure = formulaFailures;
            if (processFailures == null)
            {
                DataProcessFailure = null;
                // For a syntax-only failure, DataProcessWarningsOnly stays null even though
                // problems exist.
                return;
            }

            var problems = new List<StringDataProcessValidationFailure>();
            foreach (var dataProcessFailures in processFailures.Failures)
            {
                // Failures not tied to a specific data process are keyed at -1 and have no line number.
                int lineNumber = dataProcessFailures.Key == -1 ? -1 : processLineNumbers[dataProcessFailures.Key];

                var allErrors = new List<DataProcessError>();
                var allWarnings = new List<DataProcessWarning>();
                foreach (DataProcessValidationFailure dpFailure in dataProcessFailures)
                {
                    if (dpFailure.Errors.Count > 0)
                    {
                        allErrors.AddRange(dpFailure.Errors);
                        // Any error forces false, and later warnings cannot turn it back to true.
                        DataProcessWarningsOnly = false;
                    }

                    // Excluded warnings are neither collected nor counted towards
                    // DataProcessWarningsOnly.
                    if (dpFailure.Warnings.Count > 0 && !excludeWarnings)
                    {
                        allWarnings.AddRange(dpFailure.Warnings);
                        if (DataProcessWarningsOnly == null)
                            DataProcessWarningsOnly = true;
                    }
                }
                // Indices left with nothing to report after warnings are excluded produce no
                // entry.
                if (allWarnings.Count > 0 || allErrors.Count > 0)
                    problems.Add(new StringDataProcessValidationFailure(new ReadOnlyCollection<DataProcessWarning>(allWarnings),
                                                                        new ReadOnlyCollection<DataProcessError>(allErrors), lineNumber));
            }

            // Null, not an empty wrapper, when every failure was a suppressed warning.
            DataProcessFailure = problems.Count > 0 ? new StringDataProcessesValidationFailure(problems) : null;
        }
    }

}
